/*
 * Keeps the local set of sticker objects keyed by id, sends every local create, edit and delete to
 * the tests session, and applies the same changes when they arrive as packets. The packet handlers
 * only enqueue actions on DoOnMainThread's queue, so the map and scene objects change when that
 * queue is drained. The component also runs the sticker test. Starting a test, locally or from a
 * start packet, sets the static test flags and the mode. OnGUI then toggles buttons, the
 * placeholder, the background image and the edit window to match those flags. ShowLeaderboard
 * records results for non-teacher stickers by their screen side and closes the test.
 */
using SmartLocalization;
using AssemblyCSharp;
using Assets.FileBrowser.Script;
using Assets.Server;
using Assets.Teacher.scripts;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.common {
    public class StickersManager : MonoBehaviour
    {
        /// <summary>
        /// Static, so every instance and the packet handlers share the test state. OnGUI clears
        /// m_isAnswered whenever no test is running.
        /// </summary>
        public static bool m_isStickerTest = false;
        public static bool m_isAnswered = false; // Flag needed to show buttons
        // Bootstrap
        public GameObject sticker;
        public GameObject canvas;
        public GameObject allStickers;
        public GameObject signboard;
        public GameObject bottomStickerQuizPanel;
        public GameObject topStickerQuizPanel;
        public GameObject seeResultsButton;
        public GameObject showLeaderboardButton;
        public GameObject createStickerButton;
        public Sprite StickerBackGroundSprite; // Settable in inspector
        public ModalWindow modalWindow;
        public GameObject backGroundStickerObj;
        public GameObject placeHolderObj;
        /// <summary>
        /// Set once OnGUI has built the background for the current test, so it is not rebuilt every
        /// call.
        /// </summary>
        private bool backGroundShown;

        public static readonly Color yellow = new Color(0.95686275f, 0.92156863f, 0.48235294f, 1);

        // Map of existing stickers
        private Dictionary<string, GameObject> _mStickers = null;

        // Start position for new sticker
        private float _newX = 0;
        /// <summary>
        /// Start point for the next local sticker. Start centres it on the slide area, and each
        /// CreateSticker adds _OFFSET_X to x and subtracts _OFFSET_Y from y, so new stickers
        /// cascade instead of stacking.
        /// </summary>
        private float _newY = 0;

        //is the sticker window created
        private bool m_StickerWindowCreated;

        // Sticker's offset
        private const float _OFFSET_X = 10;
        private const float _OFFSET_Y = 10;

        // Link to participator;
        private Participator _mParticipator;

        // Language
        private static string _mLanguageCode;

        /// <summary>
        /// A value of 1 makes OnGUI use the inspector background sprite; any other value, such as
        /// 2, uses the current slide image.
        /// </summary>
        private int m_mode;

        Assets.FileBrowser.Script.FileBrowser fileBrowser;
        ScaleCoordinates2 slc;
        Rect m_loadDiskBackRect;
        Rect m_loadDiskTopRect;
        Rect m_loadDiskContentRect;
        Rect m_loadDiskExitRect;
        Rect m_loadDiskLoadBtnRect;
        Rect m_loadDiskCancelBtnRect;

        Rect m_loadWndHLineRect;
        Rect m_loadWndVLineRect;
        GUISkin popupWndPart1Skin;
        GUISkin guiFonLoad;

        // Called by unity
        void Awake ()
        {
            // When none is set in the inspector, falls back to the ModalWindow on the object named
            // Managers.
            if(!modalWindow)
            {
                modalWindow = GameObject.Find ("Managers").GetComponent<ModalWindow> ();
            }
            _mParticipator = AssemblyCSharp.Participator.Instance;
            Initialization();
        }

        // Local initializations
        void Initialization()
        {

            // Any system language other than Russian gives English. The teacher author label is
            // chosen from this code.
            _mLanguageCode = Application.systemLanguage == SystemLanguage.Russian ? "Ru" : "En";

            // The null check lets the second call from Start keep the stickers already added.
            if(_mStickers == null)
            {
                _mStickers = new Dictionary<string, GameObject>();
            }
        }

        // Adds sticker to all stickers and to map
        public void AddSticker(GameObject newSticker, string id)
        {
            // Awake creates the map, so this guard only matters before Awake has run.
            if(_mStickers == null)
            {
                // Не удалось инициализировать стикеры
                return;
            }

            newSticker.transform.SetParent(allStickers.transform, false);
            newSticker.GetComponent<BaseSticker>().m_id = id;
            // Dictionary.Add throws on a duplicate id, and the new object is already parented by
            // then.
            _mStickers.Add(id, newSticker);
        }

        // Client deletes sticker
        // Delete sticker in allStickers map and send packet
        public void DeleteSticker(string id)
        {
            // The id must exist, because the indexer throws before anything is sent. The delete
            // packet goes out before the local removal.
            _mParticipator.GetTestsSession().SendDeleteSticker(id, true, _mStickers[id].GetComponent<BaseSticker>().GetAuthor());

            DeleteStickerIn(id);
        }

        // Delete sticker by his id
        public void DeleteStickerIn(string id)
        {
            // Unknown ids are tolerated, so a repeated delete for the same id does nothing.
            if (_mStickers.ContainsKey(id))
            {
                GameObject go = _mStickers[id];
                _mStickers.Remove(id);
                Destroy(go);
            }
        }

        // Delete all stickers
        public void DeleteAllStickers()
        {
            if (_mStickers == null)
                return;

            int numberOfStickers = 0;
            // Keys are copied first because DeleteSticker removes entries, and changing a
            // dictionary while enumerating its keys throws.
            List<string> STICKERIDs = new List<string>();

            foreach (string STICKERID in _mStickers.Keys)
            {
                STICKERIDs.Add (STICKERID);
                Debug.Log ("Try to delete all stickers... " + STICKERID);
                ++numberOfStickers;
            }

            for (int i = 0; i < numberOfStickers; ++i)
            {
                Debug.Log ("Try to delete  sticker # " + i.ToString ());
                // Goes through DeleteSticker, so one delete packet is sent per sticker.
                DeleteSticker(STICKERIDs [i]);
            }
        }

        // Create sticker with certain text and color
        public void CreateSticker(string text, Color color)
        {
            GameObject newSticker = Instantiate (sticker);
            if (!newSticker)
            {
                Debug.LogError ("StickersManager.CreateSticker: newSticker - can't to copy gameObject");
                return;
            }

            newSticker.SetActive (true);
            newSticker.GetComponent<BaseSticker> ().Initialize (presentation.IsStudent ());

            // Teachers sign with a fixed label in the chosen language. ShowLeaderboard skips
            // stickers whose dialog text equals either label.
            string author = presentation.IsTeacher() ? (_mLanguageCode.Equals("Ru") ? "Преподаватель" : "Teacher") :
                _mParticipator.GetStudent().GetName();

            newSticker.GetComponent<BaseSticker>().SetAuthor(author);
            newSticker.GetComponent<BaseSticker>().m_isStudent = presentation.IsStudent();


            // Registered before UpdateSticker, which looks the sticker up by id.
            AddSticker(newSticker, GetUniqueId());

            // The offset is applied before first use, so even the first sticker sits one step away
            // from the start point.
            _newX += _OFFSET_X;
            _newY -= _OFFSET_Y;

            newSticker.GetComponent<BaseSticker>().SetColor(color);
            // UpdateSticker ends with SendSticker, so creating a sticker also sends its full info
            // to the session.
            UpdateSticker(newSticker.GetComponent<BaseSticker>().m_id, text, color, new Vector3(_newX, _newY));
        }

        private IEnumerator WaitSeconds(float aTime)
        {
            yield return new WaitForSeconds(aTime );
        }

        public void ActivateModeSelect()
        {
            StartJustStickerTest();
        }

        /// <summary>
        /// Marks the test as mode 1 and sends that mode. It then clears local stickers, each with
        /// its own delete packet, and opens the save/delete/cancel window itself, setting
        /// m_StickerWindowCreated so OnGUI does not open it again.
        /// </summary>
        public void StartJustStickerTest()
        {
            Debug.Log("Sticker Test started");
            m_isStickerTest = true;
            bottomStickerQuizPanel.SetActive(true);
            topStickerQuizPanel.SetActive(true);
            seeResultsButton.SetActive(true);
            presentation.questionID++;
            m_mode = 1;
            _mParticipator.GetTestsSession().SendStickerTestStart(1);
            Debug.Log("StickerTest start sent");
            DeleteAllStickers();
            modalWindow.CreateSaveDeleteCancel();
            m_StickerWindowCreated = true;
        }



        /// <summary>
        /// Mode 2 uses the slide as background. Unlike mode 1, it keeps existing stickers, leaves
        /// the quiz panels hidden, and lets OnGUI open the save/delete/cancel window.
        /// </summary>
        public void StartSlideStickerTest()
        {
            Debug.Log("Sticker Test started");
            m_isStickerTest = true;
            seeResultsButton.SetActive(true);
            presentation.questionID++;
            m_mode = 2;
            _mParticipator.GetTestsSession().SendStickerTestStart(2);
            Debug.Log("StickerTest start sent");
        }

        /// <summary>
        /// The id must already be in the map. An omitted position is the zero vector. Applies text,
        /// colour and position locally, clears the edited flag, then sends the full sticker info.
        /// </summary>
        public void UpdateSticker(string id, string newText,Color newColor, Vector3 position = default(Vector3))
        {
            BaseSticker sTs = _mStickers[id].GetComponent<BaseSticker>();
            sTs.SetColor(newColor);
            sTs.SetTextColorOfAuthor(Color.black);
            sTs.SetText(newText);
            sTs.SetPosition(position);
            sTs.m_isEdited = false;
            _mParticipator.GetTestsSession().SendSticker(sTs.GetStickerInfo());
        }

        public void SetEditedSticker(string id, bool isEdited)
        {
            // Unknown ids are ignored and nothing is sent.
            if(!_mStickers.ContainsKey(id))
                return;
            _mStickers[id].GetComponent<BaseSticker>().m_isEdited = isEdited;
            _mParticipator.GetTestsSession().SendEditSticker(id, isEdited, _mStickers[id].GetComponent<BaseSticker>().GetAuthor());
        }

        /// <summary>
        /// Incoming counterpart of SetEditedSticker: it sets the same flag but sends no packet, so
        /// a received edit is not sent out again.
        /// </summary>
        public void SetEditedStickerIn(string id, bool isEdited)
        {
            if (!_mStickers.ContainsKey(id))
                return;
            _mStickers[id].GetComponent<BaseSticker>().m_isEdited = isEdited;

        }

        //Tutor updates sticker with new text
        public void UpdateStickerIn(BaseSticker.StickerInfo sInfo)
        {
            // An unknown id is first built from the prefab, so an incoming update also creates
            // stickers.
            if(!_mStickers.ContainsKey(sInfo.stickerId))
            {
                GameObject newSticker = Instantiate(sticker);
                if(!newSticker)
                {
                    return;
                }
                newSticker.GetComponent<BaseSticker> ().Initialize (sInfo.isStudent);

                AddSticker(newSticker, sInfo.stickerId);
            }
            GameObject obj = _mStickers [sInfo.stickerId];
            BaseSticker t_sticker = obj.GetComponent<BaseSticker>();

            t_sticker.m_isStudent = sInfo.isStudent;
            t_sticker.m_isEdited = sInfo.isEdited;
            t_sticker.SetOverlapping(sInfo.isOverlapping);
            t_sticker.SetColor(sInfo.color);
            t_sticker.SetTextColorOfAuthor(Color.black);
            t_sticker.SetText(sInfo.text);

            t_sticker.SetAuthor(sInfo.author);
            // Incoming positions are percentages, unlike the value passed to SetPosition for local
            // stickers.
            t_sticker.SetPositionInPercentage(sInfo.pos);

            obj.SetActive (true);
        }

        void Start()
        {
            // Centres the start point on the area left over after the left and top panels. For
            // example, a 1920x1080 screen with a 320 panel and an 80 top bar gives 1600x1000, so
            // _newX = 790 and _newY = 500.
            float newCanvasWidth_pix = Screen.width - presentationLeftPanel.GetLeftPanelScaledWidth();
            float newCanvasHeight_pix = (float) (Screen.height - presentationTopPanel.GeTopPanelHeight());

            _newX = newCanvasWidth_pix / 2 - _OFFSET_X;
            _newY = newCanvasHeight_pix / 2;
            Initialization();
        }

        // Called by unity
        void OnGUI()
        {
            // Runs at least once per frame. Each block reads the static flags and brings buttons,
            // background and window into line with them.
            if (m_isStickerTest && createStickerButton != null)
                createStickerButton.SetActive(false);
            // Once a student has answered during a test, SlideLoaderStudent's end flag is the
            // inverse of the show-answers mode.
            if (m_isAnswered && m_isStickerTest)
            {
                if (!presentation.isStickersShowMode)
                {
                    Assets.Student.SlideLoaderStudent.bShowEnd = true;
                }
                else
                {
                    Assets.Student.SlideLoaderStudent.bShowEnd = false;
                }
            }


            if (!m_isStickerTest)
            {
                m_isAnswered = false;
                if (placeHolderObj != null) {
                    placeHolderObj.SetActive(false);
                }
            }

            // Reaching the student start state while a test is flagged closes the test locally:
            // the create button returns, the background is dropped and both test flags are
            // cleared.
            if (m_isStickerTest && presentation.state == presentation.STUDENT_START_STATE && createStickerButton != null)
            {
                if (createStickerButton != null) {
                    createStickerButton.SetActive(true);
                }
                backGroundStickerObj.transform.GetComponent<Image>().sprite = null;
                backGroundShown = false;

                m_isStickerTest = false;
                m_StickerWindowCreated = false;
            }


            // Builds the background once per test, guarded by backGroundShown.
            if (backGroundStickerObj.transform.GetComponent<Image>().sprite == null && !backGroundShown && m_isStickerTest)
            {

                Debug.Log("adding background");
                if (m_mode == 1)
                {
                    backGroundStickerObj.transform.GetComponent<Image>().sprite = StickerBackGroundSprite;
                }
                else
                {
                    // Needs an object named SlideObject whose GUITexture holds a Texture2D; the
                    // as-cast gives null for any other texture type.
                    GameObject slideObj = GameObject.Find("SlideObject");
                    Texture2D slideTexture = slideObj.transform.GetComponent<GUITexture>().texture as Texture2D;
                    backGroundStickerObj.transform.GetComponent<Image>().sprite = Sprite.Create(slideTexture, new Rect(0.0f, 0.0f, slideTexture.width, slideTexture.height), new Vector2(slideTexture.width / 2, slideTexture.height / 2), 100.0f);
                }
                backGroundShown = true;

            }

            // Clears the background once the test flag drops, whichever path cleared it.
            if (backGroundStickerObj.transform.GetComponent<Image>().sprite != null && backGroundShown && !m_isStickerTest) {
                Debug.Log("Deleting background");
                backGroundStickerObj.transform.GetComponent<Image>().sprite = null;
                backGroundShown = false;

            }

            // Opens the window once per test, for starts that did not already open it, such as
            // StartSlideStickerTest or a start packet.
            if (m_isStickerTest && !m_StickerWindowCreated && createStickerButton != null && !presentation.isStickersShowMode) {
                modalWindow.CreateSaveDeleteCancel();
                m_StickerWindowCreated = true;
                placeHolderObj.SetActive(true);
            }
            if (m_isStickerTest && presentation.isStickersShowMode) {
                placeHolderObj.SetActive(false);
            }
        }

        /// <summary>
        /// Sends show-answers with true. ShowLeaderboard later sends false.
        /// </summary>
        public void CheckResult() {

            Debug.Log("checking result");
            seeResultsButton.SetActive(false);
            showLeaderboardButton.SetActive(true);
            Assets.Student.SlideLoaderStudent.bShowEnd = false;
            _mParticipator.GetTestsSession().SendStickerTestShowAnswers(true);


        }

        public void ShowLeaderboard()
        {
            // The state passes through three values in this method; only the last one remains
            // afterwards.
            presentation.state = presentation.TEACHER_QUESTION_END_STATE;
            List<string> STICKERIDs = new List<string>();
            int numberOfStickers = 0;
            _mParticipator.GetTestsSession().SendStickerTestShowAnswers(false);
            foreach (string STICKERID in _mStickers.Keys)
            {
                STICKERIDs.Add(STICKERID);
                Debug.Log("Try to assess all stickers... " + STICKERID);
                ++numberOfStickers;
            }

            for (int i = 0; i < numberOfStickers; ++i)
            {
                // Stickers whose dialog text equals the teacher label in either language get no
                // result.
                if (_mStickers[STICKERIDs[i]].transform.Find("Dialog").GetComponentInChildren<Text>().text == "Преподаватель" ||
                    _mStickers[STICKERIDs[i]].transform.Find("Dialog").GetComponentInChildren<Text>().text == "Teacher")
                {

                }
                else
                {
                    // Left of screen centre records true, otherwise false. For example, x = 400 on
                    // a 1920-wide screen is true. The position passed is the sibling index plus
                    // one, so it is 1-based.
                    if (_mStickers[STICKERIDs[i]].transform.position.x < Screen.width/2)
                    {
                        Debug.Log(_mStickers[STICKERIDs[i]].transform.Find("Dialog").GetComponentInChildren<Text>().text);
                        ResultKeeper.Instance.AddResult(_mStickers[STICKERIDs[i]].transform.Find("Dialog").GetComponentInChildren<Text>().text,
                            presentation.questionID, _mStickers[STICKERIDs[i]].transform.GetSiblingIndex() + 1, true);
                    }
                    else
                    {
                        ResultKeeper.Instance.AddResult(_mStickers[STICKERIDs[i]].transform.Find("Dialog").GetComponentInChildren<Text>().text,
                            presentation.questionID, _mStickers[STICKERIDs[i]].transform.GetSiblingIndex() + 1, false);

                    }
                }

            }
            presentation.state = presentation.TEACHER_QUESTION_SHOW_RESULT_STATE;

            // Ends the test, hands the left panel back to questions, and hides the sticker canvas
            // and panels.
            m_isStickerTest = false;
            presentationLeftPanel.bActStickers = false;
            presentationLeftPanel.bActQuestion = true;

            canvas.SetActive(false);
            showLeaderboardButton.SetActive(false);
            bottomStickerQuizPanel.SetActive(false);
            topStickerQuizPanel.SetActive(false);

            presentation.state = presentation.TEACHER_QUESTION_SHOW_RATING_STATE;
        }


        /// <summary>
        /// Sets the flags directly, not through the queue. The packet's question number becomes the
        /// mode that OnGUI uses to pick the background.
        /// </summary>
        public void OnStickerTestStarted(object sender, EventArgs e)
        {
            StickersTestActivateIn packet = (StickersTestActivateIn)sender;
            m_isStickerTest = true;
            m_mode = packet.QuestionNumber();
        }


        public void OnStickerTestShowAnswers(object sender, EventArgs e)

        {
            Assets.Server.StickersTestShowAnswersIn packet = (Assets.Server.StickersTestShowAnswersIn)sender;

            // OnGUI reads this flag to hide the placeholder and to set the student end flag.
            presentation.isStickersShowMode = packet.needToShowAnswers();
        }


        //is called when client receives StickerIn packet
        public void OnStickerUpdate(object sender, EventArgs e)
        {
            StickerIn packetIn = (StickerIn)sender;
            BaseSticker.StickerInfo sInfo = packetIn.GetStackerInfo();
            

            // sInfo is read now, but the sticker is changed only when a DoOnMainThread component's
            // Update drains the queue.
            Action ActionUpdateSticker = () =>
            {
                UpdateStickerIn(sInfo);
            };
            DoOnMainThread.ExecuteOnMainThread.Enqueue(ActionUpdateSticker);
        }

        // Is called when client recieves StickerDeleteIn packet
        public void OnStickerDelete(object sender, EventArgs e)
        {
            StickerDeleteIn packetIn = (StickerDeleteIn)sender;

            // The packet is captured, and its id is read only when the action runs.
            Action ActionDeleteSticker = () =>
            {
                DeleteStickerIn(packetIn.GetStickerID());
            };
            DoOnMainThread.ExecuteOnMainThread.Enqueue(ActionDeleteSticker);
        }

        // Is called when client recieves StickerEditIn packet
        public void OnStickerEdit(object sender, EventArgs e)
        {
            StickerEditIn packetIn = (StickerEditIn)sender;

            Action ActionEditSticker = () =>
            {
                SetEditedStickerIn (packetIn.GetStickerID(), packetIn.IsEdit ());

            };
            DoOnMainThread.ExecuteOnMainThread.Enqueue(ActionEditSticker);
        }

        /// <summary>
        /// Joins the hex hashes of the device id and of the current UTC time with an underscore,
        /// e.g. 1A2B3C4D_5E6F7A8B. Two calls on one device with an equal DateTime value give the
        /// same id, which AddSticker then rejects.
        /// </summary>
        private static string GetUniqueId()
        {
            string uniqueId =
                string.Format(
                    "{0:X}", SystemInfo.deviceUniqueIdentifier.GetHashCode()) + "_" +
                    string.Format("{0:X}", System.DateTime.UtcNow.GetHashCode()
                              );

            return uniqueId;
        }
    }
}
