/*
 * Runs the student screen of a presentation session: a left toolbar with back, four colour-pen,
 * clear and "Send answer" buttons, a slide area, and popups for waiting, quiz end and erasing.
 * Awake collects scene objects, skins and icon textures and prepares the slide loader. Start
 * scales the layout, builds the popups and hooks question, preload-slide and participator events.
 * Each frame, Update polls shared singletons, consumes one-shot flags on SlideLoaderStudent and
 * shows or hides scene objects according to the shared presentation.state. OnGUI draws the toolbar
 * and turns clicks into pen state, while sticker-board and feedback packets are applied through
 * main-thread coroutines.
 */
using Assets.Teacher.scripts;
using System;
using AssemblyCSharp;
using Assets.common;
using Assets.common.draw;
using Assets.Proektor;
using Assets.Server;
using UnityEngine;

namespace Assets.Student
{
    /// <summary>
    /// Unity runs Awake before Start, and Start depends on m_sl, the skins and
    /// m_touchDrawerStudent, which Awake sets.
    /// </summary>
    public class DrawTouch : MonoBehaviour
    {
        private const int _WIDTH_BTN_C = 75;
        private const int _HEIGHT_BTN_C = 57;
        private const int _X_BTN_C = 0;
        private const int _Y_BTN_C = 80;
        private const int _Y_GAP_BTN_C = 65;

        /// <summary>
        /// Selected pen from 1 to 4, equal to the colour-array index plus one. It is static so the
        /// static ReturnNeedColor can read it, which also means every instance of this component
        /// shares it.
        /// </summary>
        static private int m_activeButton = 0;

        /// <summary>
        /// Used only in Start, where Next(1, 5) returns a value from 1 to 4, so the first pen is
        /// chosen at random.
        /// </summary>
        private readonly System.Random m_randomButton = new System.Random();
        private Rect m_rectBackButton;

        private Rect m_rectBtnAnswer;
        private Rect m_rect4Btn;
        private Rect m_rectBtnClear;
        private Rect m_rectBoxBtns;
        private ScaleCoordinates m_sl;

        /// <summary>
        /// Starts true so the first Update disables drawing once. OnQuestionStarted and
        /// ActivateStickersBoardFunc clear it, which skips that one-off disable if they run first.
        /// </summary>
        private volatile bool m_bNeedDisDraw = true;
        /// <summary>
        /// Set by OnShowRating or by an aborted question in OnQuestionEnded. The next Update
        /// consumes it by moving to ENDED and hiding both quiz popups.
        /// </summary>
        private bool m_needSwitchToRating;

        /// <summary>
        /// Idle pen icons; index i belongs to button i + 1.
        /// </summary>
        private readonly Texture2D[] m_colorImages = new Texture2D[4] {
            null, null, null, null
        };

        /// <summary>
        /// Active pen icons. Update swaps them between pencil and circle variants when the answer
        /// mode changes.
        /// </summary>
        private readonly Texture2D[] m_colorImagesAct = new Texture2D[4] {
            null, null, null, null
        };

        /// <summary>
        /// Icons the selection grid actually draws: a copy of m_colorImages where only the selected
        /// slot may hold its active icon. Copying m_colorImages over it resets every slot to idle.
        /// </summary>
        private readonly Texture[] m_colorImagesWorking = new Texture[4] {
            null, null, null, null
        };

        private GUISkin m_guiSkinBackButton;
        private GUISkin m_guiSkinBtnAnswer;
        private GUISkin m_guiSkinBtnClear;
        private GUISkin m_guiSkinBtnC1;
        private GUISkin m_guiSkinBtnC2;
        private GUISkin m_guiSkinBtnC3;
        private GUISkin m_guiSkinBtnC4;
        private GUISkin m_guiSkinBoxBtns;

        private Participator m_participator;

        private GUISkin m_questionSkin;
        private GUISkin m_guiSkinButton;

        private SlideLoaderStudent m_slideLoader;
        private TouchDrawerStudent m_touchDrawerStudent;

        private EventHandler m_questionStarted;
        private EventHandler m_questionEnded;
        private EventHandler m_preloadSlide;

        private PopupWnd m_waitWnd;
        private PopupWnd m_endQuezWnd;
        /// <summary>
        /// Popup that Update shows while the student is idle on a private slide. It points at
        /// m_waitWnd, or at m_endQuezWnd after a question ends.
        /// </summary>
        private PopupWnd m_currWnd;
        private PopupWnd m_eraseWnd;
        private ScaleObjects m_scaleObjects;

        /// <summary>
        /// While true, Update enables the drawer and applies the selected colour each frame.
        /// m_scaleObjects.Update only runs while it is false.
        /// </summary>
        private bool m_bActivePen;

        /// <summary>
        /// True from a question start until that question ends or Send answer is clicked. While
        /// false, OnGUI still draws the pen grid and Clear but ignores their clicks.
        /// </summary>
        private bool m_isShowBtn;

        public GameObject stickersBoard, feedback;

        private RemoteDrawHandler m_remoteDrawer;

        void Awake()
        {
            // Inspector values take priority; scene lookup by name is only the fallback when a
            // field is empty.
            if (!stickersBoard)
            {
                stickersBoard = GameObject.Find("StickersBoard");
            }
            if (!feedback)
            {
                feedback = GameObject.Find("Feedback");
            }
            // Slide, remote drawing, touch drawing and both sticker parts share one list so
            // m_scaleObjects scales them together.
            m_scaleObjects = new ScaleObjects();
            m_scaleObjects.m_objectsList.Add(GameObject.Find("SlideObject").GetComponent<SlideImage>());
            m_scaleObjects.m_objectsList.Add(GameObject.Find("RemoteDrawObject").GetComponent<ResultsDrawer>());
            m_scaleObjects.m_objectsList.Add(GameObject.Find("touchDraw").GetComponent<TouchDrawerStudent>());
            m_scaleObjects.m_objectsList.Add(stickersBoard.GetComponent<StickersManager>().canvas);
            m_scaleObjects.m_objectsList.Add(stickersBoard.GetComponent<StickersManager>().sticker);

            m_remoteDrawer = GameObject.Find("RemoteDrawObject").GetComponent<RemoteDrawHandler>();
            m_bActivePen = false;
            m_participator = Participator.Instance;

            m_sl = ScaleCoordinates.Instance;

            m_touchDrawerStudent = GameObject.Find("touchDraw").GetComponent<TouchDrawerStudent>();

            m_guiSkinBackButton = Resources.Load("common/skins/GUISkinBackButton") as GUISkin;

            m_guiSkinBtnAnswer = Resources.Load("Student/skins/GUISkinBtnAnswer") as GUISkin;
            m_guiSkinBtnClear = Resources.Load("Student/skins/GUISkinBtnClear1") as GUISkin;

            m_guiSkinBtnC1 = Resources.Load("Student/skins/GUISkinBtnC1") as GUISkin;
            m_guiSkinBtnC2 = Resources.Load("Student/skins/GUISkinBtnC2") as GUISkin;
            m_guiSkinBtnC3 = Resources.Load("Student/skins/GUISkinBtnC3") as GUISkin;
            m_guiSkinBtnC4 = Resources.Load("Student/skins/GUISkinBtnC4") as GUISkin;

            m_guiSkinButton = Resources.Load("Student/skins/GUISkinButton") as GUISkin;

            m_questionSkin = Resources.Load("common/skins/GUISkinQuestionText") as GUISkin;

            m_guiSkinBoxBtns = Resources.Load("Student/skins/GUISkinBoxBtns") as GUISkin;

            // Reuses the loader SlideManager already holds, if any, and otherwise creates one. A
            // held loader of another type makes the cast throw.
            m_slideLoader = (SlideLoaderStudent)SlideManager.Instance.GetLoader() ?? new SlideLoaderStudent();
            m_slideLoader.SetSlideObjects(GameObject.Find("SlideObject").GetComponent<SlideImage>(), null, null);
            SlideManager.Instance.Init(ROLE.STUDENT, m_slideLoader);
            m_slideLoader.LoadAndSetSlide(1);

            m_colorImages[0] = Resources.Load("Student/img/c1") as Texture2D;
            m_colorImages[1] = Resources.Load("Student/img/c2") as Texture2D;
            m_colorImages[2] = Resources.Load("Student/img/c3") as Texture2D;
            m_colorImages[3] = Resources.Load("Student/img/c4") as Texture2D;

            m_colorImagesAct[0] = Resources.Load("Student/img/c1act_pencil") as Texture2D;
            m_colorImagesAct[1] = Resources.Load("Student/img/c2act_pencil") as Texture2D;
            m_colorImagesAct[2] = Resources.Load("Student/img/c3act_pencil") as Texture2D;
            m_colorImagesAct[3] = Resources.Load("Student/img/c4act_pencil") as Texture2D;

            // The grid starts with idle icons only; Update puts the selected active icon in place
            // once the pen becomes active.
            m_colorImages.CopyTo(m_colorImagesWorking, 0);
        }

        private void Start()
        {
            // This random pen also determines the first colour, through ReturnNeedColor further
            // down.
            m_activeButton = m_randomButton.Next(1, 5);

            // These rects use a reference layout. GuiCorector rescales them in place, so they must
            // be assigned before it runs.
            m_rectBtnAnswer = new Rect(295, 400, 220, 70);

            PreloaderCenter.visible = false;

            m_rectBackButton = new Rect(0, 0, 75, 75);
            m_rect4Btn = new Rect(0, 63, 75f, 260f);
            m_rectBtnClear = new Rect(0, 320, 75, 57);
            m_rectBoxBtns = new Rect(0, 0, 75, 480);
            m_needSwitchToRating = false;

            GuiCorector();
            ExitWnd.Instance.Init(m_sl);

            m_waitWnd = new PopupWnd();
            m_waitWnd.SetParams(
                m_sl,
                656,
                233,
                "Quiz hasn't been started",
                "Wait for the quiz.",
                0,
                ANSWER.OK,
                null
                );

            m_currWnd = m_waitWnd;
            // On a slide shared with everyone the wait popup stays hidden here; Update re-checks
            // this every frame.
            if (!presentation.isSlideForAll)
            {
                m_currWnd.Show();
            }

            m_endQuezWnd = new PopupWnd();
            m_endQuezWnd.SetParams(
                m_sl,
                656,
                233,
                "Quiz has been ended",
                "Wait for results.",
                0,
                ANSWER.OK,
                null
                );

            m_eraseWnd = new PopupWnd();
            // The only popup with both OK and Cancel and a callback. Its callback is Clear, which
            // wipes the student's strokes.
            m_eraseWnd.SetParams(
                m_sl,
                606,
                269,
                "Cleaning the slide",
                "Is it remove the changes?",
                181,
                ANSWER.OK | ANSWER.CANCEL,
                Clear
                );

            // The delegates are stored so OnDestroy can unsubscribe the same instances it
            // subscribed.
            m_questionStarted = OnQuestionStarted;
            m_questionEnded = OnQuestionEnded;
            QuestionStateHandler.Instance.Subscribe(m_questionStarted, m_questionEnded);
            m_preloadSlide = OnPreloadSlide;
            PreloadSlideHandler.Instance.Subscribe(m_preloadSlide);

            m_touchDrawerStudent.SetColor(ReturnNeedColor());

            // If a slide path is already set, it is loaded now rather than waiting for the next
            // show-slide event.
            if (presentation.currentSlidePath != string.Empty)
            {
                LoadSlide(presentation.currentSlidePath);
            }

            // Plain assignment replaces any handler set earlier; OnDestroy sets each of these back
            // to null.
            m_participator.evOnShowSlide = OnShowSlide;
            m_participator.evOnSlideForAll = OnSlideForAll;
            m_participator.evOnMessageFeedbackActivate = OnMessageFeedbackActivate;
            m_participator.evOnStickersBoardActivate = OnStickersBoardActivate;
            // Sticker events are forwarded only if the board is active at this point.
            OpenBoardStickers();

            m_participator.evOnTeacherSelectZones = OnTeacherSelectZones;
            // Adds the rating scene on top of this one.
            Application.LoadLevelAdditive("StudentRating");
        }

        void OnDestroy()
        {
            // Reverses Start: unsubscribes both handler sets and clears each participator callback
            // set by Start or OpenBoardStickers.
            QuestionStateHandler.Instance.Unsubscribe(m_questionStarted, m_questionEnded);
            PreloadSlideHandler.Instance.Unsubscribe(m_preloadSlide);
            Resources.UnloadUnusedAssets();

            m_participator.evOnShowSlide = null;
            m_participator.evOnSlideForAll = null;
            m_participator.evOnTeacherSelectZones = null;
            m_participator.evOnMessageFeedbackActivate = null;
            m_participator.evOnStickersBoardActivate = null;
            m_participator.evOnStickerEdit = null;
            m_participator.evOnStickerUpdate = null;
            m_participator.evOnStickerDelete = null;
            m_participator.evOnStickerTestStarted = null;
            m_participator.evOnStickerTestShowAnswers = null;

            // The popups are removed from the window manager so it no longer draws them after this
            // object is gone.
            CWindowManager.GetInstance().RemoveWnd(m_waitWnd);
            CWindowManager.GetInstance().RemoveWnd(m_endQuezWnd);
            CWindowManager.GetInstance().RemoveWnd(m_eraseWnd);
        }

        private void GuiCorector()
        {
            Debug.Log("DrawTouch::GuiCorector");

            // The toolbar box is anchored left and centre, then forced to the full screen height
            // whatever height scaling produced.
            m_sl.GetScaleRect(ANCHOR.LEFT, ANCHOR.CENTER, ref m_rectBoxBtns, true);
            m_rectBoxBtns.height = Screen.height;

            m_sl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_rectBtnClear, true);
            m_sl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_rectBackButton, true);
            m_sl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_rect4Btn, true);
            // The Send answer rect is anchored to the bottom centre, unlike the toolbar rects,
            // which are anchored to the top left.
            m_sl.GetScaleRect(ANCHOR.CENTER, ANCHOR.BOTTOM, ref m_rectBtnAnswer);

            m_sl.ScaledStyle(m_guiSkinBtnC1.button);
            m_sl.ScaledStyle(m_guiSkinBtnC2.button);
            m_sl.ScaledStyle(m_guiSkinBtnC3.button);
            m_sl.ScaledStyle(m_guiSkinBtnC4.button);
            m_sl.ScaledStyle(m_guiSkinBtnAnswer.button, 26);
            m_sl.ScaledStyle(m_questionSkin.label, 20);
            m_sl.ScaledStyle(m_guiSkinBtnAnswer.box, 36);
            m_sl.ScaledStyle(m_guiSkinBtnClear.button);
            m_sl.ScaledStyle(m_guiSkinButton.button);

            m_sl.ScaleObject("StudentSlideFon");

            m_sl.ScaleObject("verticalLine");
            GameObject verticalLine = GameObject.Find("verticalLine");
            // Moves the divider to the toolbar's right edge and keeps its other inset values.
            verticalLine.GetComponent<GUITexture>().pixelInset = new Rect(m_rectBoxBtns.x + m_rectBoxBtns.width,
                verticalLine.GetComponent<GUITexture>().pixelInset.y,
                verticalLine.GetComponent<GUITexture>().pixelInset.width,
                verticalLine.GetComponent<GUITexture>().pixelInset.height);

            GameObject StudentSlideFon = GameObject.Find("StudentSlideFon");
            // The background begins after the divider and fills the remaining width. For example,
            // a toolbar at x 0 with width 75 and a 2-wide divider on an 800-wide screen gives x 77
            // and width 723.
            StudentSlideFon.GetComponent<GUITexture>().pixelInset = new Rect(m_rectBoxBtns.x + m_rectBoxBtns.width + verticalLine.GetComponent<GUITexture>().pixelInset.width,
                verticalLine.GetComponent<GUITexture>().pixelInset.y,
                Screen.width - m_rectBoxBtns.x - m_rectBoxBtns.width - verticalLine.GetComponent<GUITexture>().pixelInset.width,
                verticalLine.GetComponent<GUITexture>().pixelInset.height);

            // Passes the drawer the already-scaled Send answer rect as its ignore area, so this
            // must stay after the scaling above.
            m_touchDrawerStudent.SetIgnoreRect(m_rectBtnAnswer);
        }

        void Update()
        {
            PreloadSlideHandler.Instance.Update();
            // A rating packet posted on ProektorManager is handled once and then cleared so the
            // next frame does not process it again.
            if (ProektorManager.Instance.m_ratingPacket != null)
            {
                OnShowRating(ProektorManager.Instance.m_ratingPacket);
                ProektorManager.Instance.m_ratingPacket = null;
            }

            // The current popup is visible only when the slide is private, the pen is off, and the
            // state is not ended, stickers or feedback.
            if (!presentation.isSlideForAll && !m_bActivePen && presentation.state != (int)STATE.ENDED &&
                presentation.state != (int)STATE.STICKERS && presentation.state != (int)STATE.FEEDBACK)
            {
                m_currWnd.Show();
            }
            else
            {
                m_currWnd.Hide();
            }

            // The remote drawing layer is visible exactly when the slide is shared.
            presentation.ShowObject("RemoteDrawObject", presentation.isSlideForAll);

            if (m_needSwitchToRating)
            {
                SlideLoaderStudent.endTestMsgVisible = false;
                m_needSwitchToRating = false;
                presentation.state = (int)STATE.ENDED;
                m_endQuezWnd.Hide();
                m_waitWnd.Hide();

                Debug.Log("m_needSwitchToRating ");
            }

            // bShowEnd is consumed here. In stickers show mode the end popup is hidden, on a
            // private slide it is shown, and on a shared slide it is left unchanged.
            if (SlideLoaderStudent.bShowEnd)
            {
                SlideLoaderStudent.bShowEnd = false;
                if (!presentation.isSlideForAll && !presentation.isStickersShowMode)
                {
                    m_endQuezWnd.Show();
                }

                if (presentation.isStickersShowMode)
                {
                    m_endQuezWnd.Hide();
                }
            }

            // Mode 0 selects pencil icons and line figures; any other mode selects circle icons
            // and point figures. The grid picks up the new icon the next time the pen branch below
            // copies it.
            if (SlideLoaderStudent.bChangeMode)
            {
                if (presentation.studentAnswerMode == 0)
                {
                    m_colorImagesAct[0] = Resources.Load("Student/img/c1act_pencil") as Texture2D;
                    m_colorImagesAct[1] = Resources.Load("Student/img/c2act_pencil") as Texture2D;
                    m_colorImagesAct[2] = Resources.Load("Student/img/c3act_pencil") as Texture2D;
                    m_colorImagesAct[3] = Resources.Load("Student/img/c4act_pencil") as Texture2D;
                    m_touchDrawerStudent.SetFigureType(DrawInfo.FIGURE_LINE);
                }
                else
                {
                    m_colorImagesAct[0] = Resources.Load("Student/img/c1act_circle") as Texture2D;
                    m_colorImagesAct[1] = Resources.Load("Student/img/c2act_circle") as Texture2D;
                    m_colorImagesAct[2] = Resources.Load("Student/img/c3act_circle") as Texture2D;
                    m_colorImagesAct[3] = Resources.Load("Student/img/c4act_circle") as Texture2D;
                    m_touchDrawerStudent.SetFigureType(DrawInfo.FIGURE_POINT);
                }
                SlideLoaderStudent.bChangeMode = false;
            }

            if (m_bActivePen)
            {
                GameObject.Find("touchDraw").GetComponent<TouchDrawerStudent>().SetEnabled(true);

                // Applies the selected button's colour each frame; a value outside 1 to 4 leaves
                // the colour unchanged.
                switch (m_activeButton)
                {
                    case 1:
                        m_touchDrawerStudent.SetColor(DrawColors.DRAW_RED_COLOR);
                        break;
                    case 2:
                        m_touchDrawerStudent.SetColor(DrawColors.DRAW_YELLOW_COLOR);
                        break;
                    case 3:
                        m_touchDrawerStudent.SetColor(DrawColors.DRAW_GREEN_COLOR);
                        break;
                    case 4:
                        m_touchDrawerStudent.SetColor(DrawColors.DRAW_BLUE_COLOR);
                        break;
                }

                if (m_activeButton != 5)
                {

                    m_colorImages.CopyTo(m_colorImagesWorking, 0);
                    // For example, m_activeButton 3 puts m_colorImagesAct[2] into slot 2 and
                    // leaves the other three slots idle.
                    m_colorImagesWorking[m_activeButton - 1] = m_colorImagesAct[m_activeButton - 1];
                    GameObject.Find("touchDraw").GetComponent<TouchDrawerStudent>().SetEnabled(true);
                }
                else
                {
                    GameObject.Find("touchDraw").GetComponent<TouchDrawerStudent>().SetEnabled(false);
                }
            }
            else
            {
                GameObject.Find("touchDraw").GetComponent<TouchDrawerStudent>().SetEnabled(false);
            }

            // ENDED and FEEDBACK hide the whole slide view, STICKERS hides only the student's
            // drawing, and START and RESULT show the slide with the student's layer.
            if (presentation.state == (int)STATE.ENDED || presentation.state == (int)STATE.FEEDBACK)
            {
                presentation.ShowObject("SlideObject", false);
                presentation.ShowObject("RemoteDrawObject", false);
                presentation.ShowObject("StudentSlideFon", false);
                presentation.ShowObject("RemoteTeachDraw", false);
                presentation.ShowObject("RemoteTouchPointer", false);
            }
            else if (presentation.state == (int)STATE.STICKERS)
            {
                m_touchDrawerStudent.HideTexture();
                presentation.ShowObject("touchDraw", false);
            }
            else if (presentation.state == (int)STATE.START || presentation.state == (int)STATE.RESULT)
            {
                presentation.ShowObject("SlideObject", true);
                presentation.ShowObject("StudentSlideFon", true);
                presentation.ShowObject("touchDraw", true);
                presentation.ShowObject("RemoteTeachDraw", false);
                if (presentation.isSlideForAll)
                {
                    presentation.ShowObject("RemoteTouchPointer", true);
                }
                else
                {
                    GameObject.Find("RemoteTouchPointer").GetComponent<TouchPointerProjector>().SetEnabled(false);
                }

                // Scaling is applied only when the student is not drawing and neither quiz popup
                // is open.
                if (!m_bActivePen && !m_waitWnd.IsShow() && !m_endQuezWnd.IsShow())
                {
                    m_scaleObjects.Update();
                }
                // In these states the teacher's drawing layer is cleared every frame.
                GameObject.Find("RemoteTeachDraw").GetComponent<TeachDrawer>().ClearAll();
            }
            else if (presentation.state == (int)STATE.RESULT_ALL)
            {
                presentation.ShowObject("SlideObject", true);
                presentation.ShowObject("RemoteDrawObject", false);
                presentation.ShowObject("RemoteTeachDraw", true);
                presentation.ShowObject("RemoteTouchPointer", false);
                presentation.ShowObject("touchDraw", true);
                // RESULT_ALL is entered from OnTeacherSelectZones and shows the teacher's and
                // students' layers over the slide.
                presentation.ShowObject("RemoteStudentsDraw", true);
                m_touchDrawerStudent.ShowTexture();
            }

            QuestionStateHandler.Instance.Update();
            KeyClosedHandler.Instance.Update();
            m_slideLoader.Update();
            m_participator.Update();
            BinaryStateManager.Instance.Update();
            SlideManager.Instance.Update();

            // Runs once, unless a question start or sticker activation cleared the flag first.
            if (m_bNeedDisDraw == true)
            {
                m_bNeedDisDraw = false;
                m_touchDrawerStudent.SetEnabled(false);
            }

            // If the loader starts its timer while the wait popup is open, the question is treated
            // as running: drawing is enabled and the popup closed.
            if (m_waitWnd.IsShow())
            {
                if (SlideLoaderStudent.bShowTimer)
                {
                    m_touchDrawerStudent.SetEnabled(true);
                    m_waitWnd.Hide();

                    Debug.Log("SlideLoaderStudent");
                }
            }
        }

        void OnGUI()
        {
            if (presentation.state != (int)STATE.ENDED)
            {
                // The preloader is drawn until the loader's slide number matches the number parsed
                // from the current path. It covers everything right of the back button and is
                // skipped when the wait popup is showing.
                if (m_slideLoader.GetSlideNumber() !=
                        presentation.GetSlideNumberFromPath(presentation.currentSlidePath))
                {
                    if (!m_waitWnd.IsShow())
                    {
                        PreloaderCenter.DrawPreloaderSlide(
                            new Rect(
                                m_rectBackButton.width + 1,
                                0,
                                Screen.width - m_rectBackButton.width - 1,
                                Screen.height
                            )
                        );
                    }
                }

                GUI.Box(m_rectBoxBtns, string.Empty, m_guiSkinBoxBtns.box);

                if (GUI.Button(m_rectBackButton, string.Empty, m_guiSkinBackButton.button))
                {
                    ExitWnd.Instance.Show();
                }

                // Outside a question the controls are drawn but their return values are discarded,
                // so clicks have no effect.
                if (!m_isShowBtn)
                {
                    GUI.SelectionGrid(m_rect4Btn, m_activeButton - 1, m_colorImagesWorking, 1, m_guiSkinButton.button);
                    GUI.Button(m_rectBtnClear, string.Empty, m_guiSkinBtnClear.button);
                }
                else
                {
                    // SelectionGrid returns a zero-based index, and adding 1 maps it back to
                    // buttons 1 to 4. Because no grid result can equal 5 here, every grid call in
                    // this branch turns the pen on.
                    m_activeButton = GUI.SelectionGrid(m_rect4Btn, m_activeButton - 1, m_colorImagesWorking, 1, m_guiSkinButton.button) + 1;
                    if (m_activeButton != 5)
                    {
                        m_bActivePen = true;
                    }

                    if (GUI.Button(m_rectBtnClear, string.Empty, m_guiSkinBtnClear.button))
                    {
                        m_eraseWnd.Show();
                    }

                    // Send answer appears only during a question, outside feedback and stickers,
                    // and while the end message is not shown. Clicking it runs OnQuestionEnded
                    // with a null sender, which counts as not aborted and sends the answer.
                    if (!SlideLoaderStudent.endTestMsgVisible && m_isShowBtn &&
                        presentation.state != (int)STATE.FEEDBACK &&
                        presentation.state != (int)STATE.STICKERS &&
                        GUI.Button(m_rectBtnAnswer, Translate.Instance.T("Send answer"), m_guiSkinBtnAnswer.button))
                    {
                        OnQuestionEnded(null, null);
                        m_endQuezWnd.Show();
                        m_isShowBtn = false;
                        m_colorImages.CopyTo(m_colorImagesWorking, 0);
                        m_bActivePen = false;
                    }
                }
            }

            // The popups are drawn after the toolbar in every state, including ENDED.
            CWindowManager.GetInstance().OnGUI();
        }

        public void Clear()
        {
            m_touchDrawerStudent.ClearAll();
        }

        private void OnShowRating(object sender)
        {
            // Imports the rating data into ResultKeeper; the actual switch to ENDED happens on the
            // next Update.
            var showRatingInPacket = (ShowRatingIn)sender;
            byte[] rawData = showRatingInPacket.GetData();
            ResultKeeper.Instance.Import(rawData, (uint)rawData.Length);
            m_needSwitchToRating = true;
            m_currWnd = m_waitWnd;
        }

        private void SendAnswer()
        {
            // Sends the drawer's current state tagged with the loader's current question and
            // question id.
            m_touchDrawerStudent.SendBinState(SlideLoaderStudent.question, SlideLoaderStudent.questionID);
        }

        private void OnQuestionEnded(object sender, EventArgs e)
        {
            // The scale is reset before anything else, so a question never ends in a zoomed view.
            m_scaleObjects.SetNullScale();
            m_scaleObjects.Update();

            bool bAborted = false;
            // A null sender means the local Send answer button and is never treated as aborted.
            if (sender != null)
            {
                var questEndIn = (QuestionEndedIn)sender;
                if (questEndIn.IsAborted())
                {
                    // An abort packet is ignored entirely if this student was never shown the
                    // question.
                    if (!SlideLoaderStudent.iWasQuestion)
                    {
                        return;
                    }
                    bAborted = true;
                    // The question id is stored as one below the packet's id; for example, an
                    // aborted id of 7 stores 6 in both places. The answer is not sent, and the
                    // rating switch is requested.
                    presentation.questionID = questEndIn.GetQuestionID() - 1;
                    SlideLoaderStudent.questionID = presentation.questionID;
                    m_needSwitchToRating = true;
                }
            }

            SlideLoaderStudent.bShowTimer = false;
            m_isShowBtn = false;
            presentation.ShowObject("touchDraw", false);
            SlideLoaderStudent.endTestMsgVisible = true;
            m_waitWnd.Hide();
            Debug.Log("endTestMsgVisible");
            m_currWnd = m_endQuezWnd;
            m_touchDrawerStudent.SetEnabled(false);
            if (!bAborted)
            {
                SendAnswer();
            }

            // On a private slide the strokes are erased. On a shared slide they are only hidden,
            // and OnQuestionStarted or RESULT_ALL show them again.
            if (!presentation.isSlideForAll)
            {
                m_touchDrawerStudent.ClearAll();
            }
            else
            {
                m_touchDrawerStudent.HideTexture();
            }

            m_colorImages.CopyTo(m_colorImagesWorking, 0);
            m_bActivePen = false;
        }

        private void OnQuestionStarted(object sender, EventArgs e)
        {
            // SlideLoaderStudent decides whether the packet really starts a question; if it
            // returns false, nothing here changes.
            if (!SlideLoaderStudent.OnQuestionStarted(sender))
            {
                return;
            }
            m_isShowBtn = true;
            m_bNeedDisDraw = false;
            m_endQuezWnd.Hide();
            SlideLoaderStudent.endTestMsgVisible = false;
            m_touchDrawerStudent.SetEnabled(true);
            m_touchDrawerStudent.ClearAll();
            m_waitWnd.Hide();
            Debug.Log("OnQuestionStarted");
            m_touchDrawerStudent.ShowTexture();

            // Enabling the pen last means the next Update applies the colour and active icon for
            // the current button.
            m_bActivePen = true;
        }

        void OnPreloadSlide(object sender, EventArgs e)
        {
            // The sender is the slide number as a boxed int, narrowed to ushort to build the path.
            var nSlideNo = (int)sender;
            m_slideLoader.LoadSlide(presentation.GetSlidePath((ushort)(nSlideNo)));
        }


        /// <summary>
        /// Maps 1 to red, 2 to yellow and 3 to green; 4 and any other value give blue.
        /// </summary>
        private static Color32 ReturnNeedColor()
        {
            Color32 c = DrawColors.DRAW_BLUE_COLOR;
            switch (m_activeButton)
            {
                case 1:
                    c = DrawColors.DRAW_RED_COLOR;
                    break;
                case 2:
                    c = DrawColors.DRAW_YELLOW_COLOR;
                    break;
                case 3:
                    c = DrawColors.DRAW_GREEN_COLOR;
                    break;
            }

            return c;
        }

        protected void OnShowSlide(object sender, EventArgs e)
        {
            Debug.Log("OnShowSlide projector");
            // A null sender loads no slide and only sets the state to RESULT, through LoadSlide.
            if (sender == null)
            {
                LoadSlide(null);
            }
            else
            {
                var showSlideIn = (ShowSlideIn)sender;
                LoadSlide(showSlideIn.GetFileName());
            }
        }

        protected void OnSlideForAll(object sender, EventArgs e)
        {
            // A null packet leaves the shared-slide flag unchanged.
            if (sender == null)
            {
                return;
            }

            var slideForAllIn = (SlideForAllIn)sender;
            presentation.isSlideForAll = slideForAllIn.Is_SlideForAll();
            Debug.Log("OnSlideForAll DrawTouch " + slideForAllIn.Is_SlideForAll());
        }

        /// <summary>
        /// Both branches end in the RESULT state. A non-null url first records the path and slide
        /// number and re-initialises SlideManager before loading. Until the loader reports the same
        /// number, OnGUI shows the preloader.
        /// </summary>
        private void LoadSlide(string aUrl)
        {
            if (aUrl == null)
            {
                presentation.state = (int)STATE.RESULT;
            }
            else
            {
                Debug.Log("Proektor::LoadSlide aUrl == " + aUrl + " presentation.state = " + presentation.state);
                presentation.currentSlidePath = aUrl;
                presentation.SetSlideNumber(presentation.GetSlideNumberFromPath(presentation.currentSlidePath));
                SlideManager.Instance.Init(ROLE.STUDENT, m_slideLoader);
                presentation.state = (int)STATE.RESULT;
                m_slideLoader.LoadAndSetSlide(presentation.GetSlideNumberFromPath(aUrl));
            }
        }

        protected void OnTeacherSelectZones(object sender, EventArgs e)
        {
            var inData = (TeacherSelectedZonesIn)sender;
            // The teacher's zones go to the remote drawer first; RESULT_ALL then makes Update show
            // the combined view.
            m_remoteDrawer.OnTeacherSelectZones(inData);
            presentation.state = (int)STATE.RESULT_ALL;
        }

        private void OnStickersBoardActivate(object sender, EventArgs e)
        {
            var packetIn = (StickersBoardActivateIn)sender;
            // Queues the work on DoOnMainThread.ExecuteOnMainThread, and StartCoroutine is called
            // inside the queued action rather than here.
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                StartCoroutine(ActivateStickersBoardFunc(packetIn));
            });
        }
        private void OnMessageFeedbackActivate(object sender, EventArgs e)
        {
            var packetIn = (MessageActivateIn)sender;
            // Handled the same way as the sticker-board packet: queued, then started as a
            // coroutine from the queued action.
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                StartCoroutine(ActivateMessageFeedbackFunc(packetIn));
            });
        }

        public void OpenBoardStickers()
        {
            // Forwards the five sticker events to the board's StickersManager, but only while the
            // board is active. Start calls this once, and OnDestroy clears these handlers.
            if (stickersBoard.activeSelf)
            {
                m_participator.evOnStickerEdit = new EventHandler(stickersBoard.GetComponent<StickersManager>().OnStickerEdit);
                m_participator.evOnStickerUpdate = new EventHandler(stickersBoard.GetComponent<StickersManager>().OnStickerUpdate);
                m_participator.evOnStickerDelete = new EventHandler(stickersBoard.GetComponent<StickersManager>().OnStickerDelete);
                m_participator.evOnStickerTestStarted = new EventHandler(stickersBoard.GetComponent<StickersManager>().OnStickerTestStarted);
                m_participator.evOnStickerTestShowAnswers = new EventHandler(stickersBoard.GetComponent<StickersManager>().OnStickerTestShowAnswers);
            }
        }

        System.Collections.IEnumerator ActivateStickersBoardFunc(StickersBoardActivateIn packetIn)
        {
            // Activation enters STICKERS, closes the end message and stops drawing. Deactivation
            // returns to START with the slide shown and pen 1 selected. The sticker canvas follows
            // the packet flag in both cases.
            if (packetIn.IsActivate())
            {
                presentation.state = (int)STATE.STICKERS;
                m_bNeedDisDraw = false;
                m_endQuezWnd.Hide();
                SlideLoaderStudent.endTestMsgVisible = false;
                m_touchDrawerStudent.SetEnabled(false);
                Debug.Log("ActivateStickersBoardFunc");
            }
            else
            {
                presentation.ShowObject("SlideObject", true);
                presentation.state = (int)STATE.START;
                m_activeButton = 1;
            }
            stickersBoard.GetComponent<StickersManager>().canvas.SetActive(packetIn.IsActivate());
            // All the work happens before this single yield, so the coroutine finishes on the next
            // frame.
            yield return null;
        }

        System.Collections.IEnumerator ActivateMessageFeedbackFunc(MessageActivateIn packetIn)
        {
            // Activation enters FEEDBACK, which makes Update hide the slide view. Deactivation
            // returns to START and shows the slide again. The feedback canvas follows the packet
            // flag.
            if (packetIn.IsActivate())
            {
                presentation.state = (int)STATE.FEEDBACK;
            }
            else
            {
                presentation.state = (int)STATE.START;
                presentation.ShowObject("SlideObject", true);
            }
            feedback.GetComponent<FeedBack>().canvas.SetActive(packetIn.IsActivate());
            yield return null;
        }
    }
}
