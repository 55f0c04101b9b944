using System;
using UnityEngine;
using UnityEngine.UI;

using AssemblyCSharp;
using Assets.common;
using Assets.common.draw;
using Assets.Server;
using Assets.Student;
using Assets.Teacher.scripts;

namespace Assets.Proektor
{
    /// <summary>
    /// The projector's controller, on the "Main Camera" of its scenes. On "proectorKey" it opens a
    /// new lesson (the server gives the key) or joins one by its key, and goes on to the projector's
    /// screen once logged in. There, on the same GameObject as RatingsProektor (which has it draw
    /// the key over the rating), it shows what the teacher shows: the upload screen while the
    /// lesson has no presentation, the slides, the correct zones, the rating, the sticker board,
    /// the students' messages and the question with its timer.
    /// </summary>
    public class Proektor : MonoBehaviour
    {
        private const string _KEY_LEVEL_NAME = "proectorKey";
        private const string _LEVEL_NAME = "proectorScene";
        private const string _LOAD_LEVEL_NAME = "proectorLoad";

        public IpController ipController;
        public GameObject stickersBoard;
        public Messages messages;
        public Scrollbar messagesScrollBar;

        // The band under the rating header: RatingsProektor moves the rating down to y 135 (the
        // teacher's starts at 101), which leaves this line free.
        private Rect m_keyRect = new Rect(0, 92, 1024, 40);
        private Rect m_questionRect = new Rect(0, 52, 874, 40);
        private Rect m_timeRect = new Rect(874, 52, 150, 40);
        private GUIStyle m_keyStyle = null;

        private ProektorPopupPinWnd m_pinWnd;
        private Participator m_participator;
        private SlideLoaderProektor m_slideLoader;
        private RemoteDraw m_remoteDraw;
        private EventHandler m_questionStarted;
        private EventHandler m_questionEnded;
        // The question shown on the projector; null when none is.
        private string m_question = null;
        // The upload screen draws the popups once it is loaded.
        private bool m_loadScreen = false;

        void Awake()
        {
            if (Application.loadedLevelName != _KEY_LEVEL_NAME)
                return;
            // As on the other roles' key screens: what a closed lesson or session left is
            // dropped, and the role is set before anything asks for it.
            GlobalManager.ResetAllManagersIfNeeded();
            // A session left behind (the reset let it go) is no longer pumped, so it cannot dial again.
            Login.participator = null;
            presentation.state = presentation.PROJECTOR_START_STATE;
            // The slide takes the whole screen under the 48-unit top panel.
            DrawSizeShared.Instance.InitParameters(0f, 0.0625f, 1f, 1f, ScaleCoordinates2.Instance);
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        void Start()
        {
            ScaleCoordinates2.Instance.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref m_keyRect);
            ScaleCoordinates2.Instance.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_questionRect);
            ScaleCoordinates2.Instance.GetScaleRect(ANCHOR.RIGHT, ANCHOR.TOP, ref m_timeRect);
            Application.LoadLevelAdditive("topPanelScene");
            PreloaderCenter.visible = false;

            if (Application.loadedLevelName == _KEY_LEVEL_NAME)
            {
                // Yes joins the lesson of the typed key, No opens a new one. The window hides while
                // connecting and comes back with a refused login's error.
                m_pinWnd = new ProektorPopupPinWnd();
                m_pinWnd.bKeyBoxClose = false;
                m_pinWnd.SetParams(ScaleCoordinates2.Instance, 351, 180, "Enter the lesson's pin", string.Empty, 0, 2, null, () => Connect(null), "Join", "New lesson");
                m_pinWnd.evOnYes = (sender, e) => Connect((string)sender);
                m_pinWnd.Show();
                return;
            }

            m_participator = Participator.Instance;
            m_remoteDraw = GetComponent<RemoteDraw>();
            m_slideLoader = new SlideLoaderProektor();
            m_slideLoader.SetSlideObjects(GameObject.Find("SlideObject").GetComponent<SlideImage>(), null, null);
            SlideManager.Instance.Init(TestsSession.TYPE_PROJECTER, m_slideLoader);

            m_participator.evOnShowSlide = OnShowSlide;
            m_participator.evOnTeacherSelectZones = OnTeacherSelectZones;
            m_participator.evOnStickersBoardActivate = OnStickersBoardActivate;
            StickersManager stickers = stickersBoard.GetComponent<StickersManager>();
            m_participator.evOnStickerUpdate = stickers.OnStickerUpdate;
            m_participator.evOnStickerDelete = stickers.OnStickerDelete;
            m_participator.evOnStickerEdit = stickers.OnStickerEdit;
            m_participator.evOnStickerTestStarted = stickers.OnStickerTestStarted;
            m_participator.evOnStickerTestShowAnswers = stickers.OnStickerTestShowAnswers;
            m_participator.evOnSendMessageToTeacher = messages.OnSendMessageToTeacher;
            m_participator.evOnShowMessagesOnProjector = OnShowMessages;
            m_participator.evOnShowOneMessageOnProjector = OnShowOneMessage;
            m_participator.evOnEnqueueMessageNumber = OnEnqueueMessageNumber;
            m_participator.evOnMessagesScrolled = OnMessagesScrolled;
            m_participator.evOnQuestionStarted += OnNewQuestion;
            m_questionStarted = OnQuestionStarted;
            m_questionEnded = OnQuestionEnded;
            QuestionStateHandler.Instance.Subscribe(m_questionStarted, m_questionEnded);

            // A lesson joined by its key may be showing a presentation already; otherwise one is
            // uploaded first (loadPresent, state 102), and IN 9 then brings its first slide.
            if (presentation.currentSlidePath != string.Empty)
            {
                LoadSlide(presentation.currentSlidePath);
            }
            else
            {
                presentation.state = presentation.PROJECTOR_LOAD_PRESENT_STATE;
                Application.LoadLevelAdditive(_LOAD_LEVEL_NAME);
                m_loadScreen = true;
            }
        }

        void OnDestroy()
        {
            QuestionStateHandler.Instance.Unsubscribe(m_questionStarted, m_questionEnded);
            // The key screen has no participator.
            if (m_participator != null)
                m_participator.evOnQuestionStarted -= OnNewQuestion;
            CWindowManager.GetInstance().RemoveWnd(m_pinWnd);
        }

        private void Connect(string aKey)
        {
            PreloaderCenter.visible = true;
            ipController.GetIp(ip =>
            {
                TestsSession.SetIp(ip);
                if (aKey == null)
                {
                    Login.ConnectProjector();
                }
                else
                {
                    // No IN 2 comes for a typed key: it is the lesson's key, as on the teacher.
                    presentation.key = aKey;
                    Login.ConnectProjectorWithKey(aKey);
                }
            }, Debug.Log);
        }

        void Update()
        {
            if (Application.loadedLevelName == _KEY_LEVEL_NAME)
            {
                if (Login.participator != null)
                    Login.participator.Update();
                if (Login.bLoginError != LoginError.NO_ERROR)
                {
                    // As on the student's login screen: the refused session is no longer pumped, so it
                    // does not dial the same key again.
                    Login.participator = null;
                    m_pinWnd.Show();
                    PreloaderCenter.visible = false;
                }
                if (Login.bLoginSuccess)
                    Application.LoadLevel(_LEVEL_NAME);
                return;
            }

            // The rating data (IN 10), parked by ProektorManager; RatingsProektor takes the panel
            // and the race student, and pumps the session.
            if (ProektorManager.Instance.m_ratingPacket != null)
            {
                byte[] rawData = ProektorManager.Instance.m_ratingPacket.GetData();
                ProektorManager.Instance.m_ratingPacket = null;
                ResultKeeper.Instance.Import(rawData, (uint)rawData.Length);
                presentation.state = presentation.PROJECTOR_SHOW_RATING_STATE;
            }
            presentation.ShowObject("RemoteTeachDraw", presentation.state == presentation.PROJECTOR_SHOW_TEACHER_ZONES_STATE);
            SlideManager.Instance.Update();
        }

        void OnGUI()
        {
            if (presentation.state == presentation.PROJECTOR_LOAD_PRESENT_STATE)
            {
                DrawKey();
            }
            if (m_question != null && presentation.state == presentation.PROJECTOR_SHOW_PRESENT_STATE)
            {
                GUI.Label(m_questionRect, m_question, KeyStyle());
                GUI.Label(m_timeRect, CTimer.GetInstance().GetMinutes().ToString("00") + ":" + CTimer.GetInstance().GetSeconds().ToString("00"), KeyStyle());
            }
            if (!m_loadScreen)
            {
                CWindowManager.GetInstance().OnGUI();
            }
        }

        /// <summary>
        /// IN 9, on the network thread: the slide the teacher shows (null: the same slide again,
        /// which ends the rating, zones or messages). A new slide clears the answers, the zones and
        /// the ink that came before it.
        /// </summary>
        private void OnShowSlide(object sender, EventArgs e)
        {
            if (sender != null)
                m_remoteDraw.Clear(true);
            LoadSlide(sender == null ? null : ((ShowSlideIn)sender).GetFileName());
        }

        private void LoadSlide(string aUrl)
        {
            presentation.state = presentation.PROJECTOR_SHOW_PRESENT_STATE;
            if (aUrl != null)
            {
                presentation.SetSlideNumber(presentation.GetSlideNumberFromPath(aUrl));
                m_slideLoader.LoadAndSetSlide(presentation.GetSlideNumber());
            }
        }

        private void OnTeacherSelectZones(object sender, EventArgs e)
        {
            m_remoteDraw.OnTeacherSelectZones((TeacherSelectedZonesIn)sender);
            presentation.state = presentation.PROJECTOR_SHOW_TEACHER_ZONES_STATE;
        }

        private void OnStickersBoardActivate(object sender, EventArgs e)
        {
            bool isActivate = ((StickersBoardActivateIn)sender).IsActivate();
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                presentation.state = isActivate ? presentation.PROJECTOR_SHOW_STICKERS_BOARD_STATE : presentation.PROJECTOR_SHOW_PRESENT_STATE;
                stickersBoard.GetComponent<StickersManager>().canvas.SetActive(isActivate);
                // The board going off ends a sticker test, as on the students' devices.
                if (!isActivate)
                    StickersManager.m_isStickerTest = false;
            });
        }

        // IN 35: all the messages.
        private void OnShowMessages(object sender, EventArgs e)
        {
            bool isActivate = ((MessageActivateIn)sender).IsActivate();
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() => messages.backgroundaAllMessages.SetActive(isActivate));
        }

        // IN 38: the messages mode, one message at a time.
        private void OnShowOneMessage(object sender, EventArgs e)
        {
            bool isActivate = ((OneMessageOnProjectorIn)sender).IsActivate();
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                presentation.state = isActivate ? presentation.PROJECTOR_SHOW_MESSAGES_STATE : presentation.PROJECTOR_SHOW_PRESENT_STATE;
                messages.oneMessage.SetActive(isActivate);
            });
        }

        // IN 39: the message the teacher's ticker shows (the projector's ticker does not cycle itself).
        private void OnEnqueueMessageNumber(object sender, EventArgs e)
        {
            int index = ((MessageChangeIn)sender).EnqueueMessageNumber();
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() => messages.oneMessage.GetComponent<OneMessageController>().OnNewMessage(messages.GetStudentMessageByIndex(index)));
        }

        // IN 37: 0 is the top, as the teacher's scrollbar sends it.
        private void OnMessagesScrolled(object sender, EventArgs e)
        {
            float value = ((MessagesScrollIn)sender).ScrollValue();
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() => messagesScrollBar.value = 1f - value);
        }

        /// <summary>
        /// IN 5, on the network thread, in its place among the draws: the students' answers and
        /// the teacher's zones go, the teacher's ink stays.
        /// </summary>
        private void OnNewQuestion(object sender, EventArgs e)
        {
            m_remoteDraw.Clear(false);
        }

        private void OnQuestionStarted(object sender, EventArgs e)
        {
            QuestionStartedIn packetIn = (QuestionStartedIn)sender;
            presentation.state = presentation.PROJECTOR_SHOW_PRESENT_STATE;
            if (packetIn.IsShowOnProjector())
            {
                m_question = packetIn.GetQuestion();
                CTimer.GetInstance().SetTimeLimit(packetIn.GetTimeout());
                CTimer.GetInstance().RestartTimer();
            }
        }

        private void OnQuestionEnded(object sender, EventArgs e)
        {
            m_question = null;
        }

        /// <summary>
        /// Called from OnGUI. The key is the one the server gave this lecture (presentation.key,
        /// set on IN 2); until it has come, nothing is drawn, as on the teacher's top bar.
        /// </summary>
        public void DrawKey()
        {
            if (presentation.key == string.Empty)
                return;

            GUI.Label(m_keyRect, Translate.Instance.T("Pin") + ": <b>" + presentation.key + "</b>", KeyStyle());
        }

        /// <summary>
        /// Built on first use because a GUIStyle made from GUI.skin needs OnGUI.
        /// </summary>
        private GUIStyle KeyStyle()
        {
            if (m_keyStyle == null)
            {
                m_keyStyle = GlobalManager.CreateLabelStyle(
                    Resources.Load<Font>("common/font/HelveticaNeueCyr-Medium"),
                    30,
                    new Color32(70, 175, 237, 0xff),
                    TextAnchor.MiddleCenter,
                    ScaleCoordinates2.Instance);
            }
            return m_keyStyle;
        }
    }
}
