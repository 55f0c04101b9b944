/*
 * Draws a full-screen rating view with Unity's immediate-mode GUI and lets the user switch between
 * three panels: an overall score table, a last-question table and an animated race track. Update
 * runs every frame: while the rating is visible it turns mouse drags into inertial vertical
 * scrolling of the table, and it always ticks the question-state handler and the participant.
 * Start loads the skins and subscribes OnQuestionStarted to question-start events, and OnDestroy
 * removes that same delegate. OnGUI detects the frame on which the rating becomes visible and
 * resets the panel settings through OnChangeRatingPanel. It then draws the header tabs and either
 * DrawRaceRating or DrawLastOrCommonRating. The current panel and the column counts are static
 * fields, so every instance of the class shares them.
 */
using System;
using System.Collections.Generic;
using AssemblyCSharp;
using Assets.common;
using Assets.common.draw;
using Assets.Student;
using Assets.Teacher.scripts;
using Assets.Proektor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.common
{
    public class RatingsBase: MonoBehaviour
    {
        /// <summary>
        /// Height in pixels of one table row. Row positions are multiples of it (row i starts at
        /// PLACE_STRING_LENGHT * (i - 1)), and Update multiplies it by the student count to get the
        /// content height for scrolling, so 10 students give 700.
        /// </summary>
        protected int PLACE_STRING_LENGHT = 70;

        /// <summary>
        /// Upper bound on how many question result columns the overall panel shows at once.
        /// </summary>
        protected static int MAX_QUESTIONS_ON_SCREEN = 16;

        /// <summary>
        /// How many of the most recent questions are shown as columns: 16 on the overall panel and
        /// 1 on the other panels. DrawLastOrCommonRating derives m_firstQuestionId from it.
        /// </summary>
        private static int m_curNumberOfQuestions = MAX_QUESTIONS_ON_SCREEN;

        /// <summary>
        /// Number of equal slots that the question strip width m_numberRectX1 is divided into. Each
        /// column is m_numberRectX1 / m_countCeils wide, so fewer slots give wider cells.
        /// </summary>
        private static int m_countCeils = MAX_QUESTIONS_ON_SCREEN;

        /// <summary>
        /// Fixed width of the score label, which is centred inside m_placesScoreRect.
        /// </summary>
        protected static int RESULT_TITLE_W = 70;

        //================================================
        public Texture2D ProgressBar;
        protected GUISkin RightSkin;
        protected GUISkin WrongSkin;
        protected GUISkin ScrollRatingScoreSkin;
        protected GUISkin ScrollRatingPlaceSkin;
        protected GUISkin ScrollRatingNameSkin;
        protected GUISkin ScrollRatingScoreSkinAct;
        protected GUISkin ScrollRatingPlaceSkinAct;
        protected GUISkin ScrollRatingNameSkinAct;
        protected GUISkin ButtonSkin;
        protected GUISkin TopPlacesSkin;
        protected GUISkin TopPlacesLabelSkin;
        protected GUISkin topBlueSkin;
        protected GUISkin QuestioningResultSkin;
        protected GUISkin SlideSkin;

        protected GUISkin PlacesTopSkin;
        protected GUISkin PlacesTopSkinSmall;
        protected GUISkin myMarkerSkin;

        protected GUISkin CommonQuestionSkin;
        protected GUISkin CommonQuestionActSkin;

        protected GUISkin SlideShowSkin;
        protected GUISkin BackButtonSkin;
        protected GUISkin SettingsButtonSkin;

        protected GUISkin FirstPlaceSkin;
        protected GUISkin SecondPlaceSkin;
        protected GUISkin ThirdPlaceSkin;
        protected GUISkin FastPlaceSkin;
        protected GUISkin ProgressBarSkin;
        protected GUISkin lineSkin;
        protected GUISkin medalSkin;
        protected GUISkin flagSkin;
        protected GUISkin finishSkin;
        protected GUISkin lineGraySkin;
        protected GUISkin lineGreenSkin;
        protected GUISkin stepSkin;
        protected GUISkin unitSkin;
        protected GUISkin inactiveStepSkin;
        protected GUISkin unitNumberSkin;
        protected GUISkin unitNameSkin;
        protected GUISkin finishStudentSkin;
        protected GUISkin AlphaBtnSkin;

        public static Texture2D t2d;

        /// <summary>
        /// The race track shows 8 segments, so 9 vertical lines are drawn (indices 0 to 8), and
        /// m_vertLineRect.x serves as the spacing between neighbouring lines.
        /// </summary>
        protected const int VERT_LINES_COUNT = 8;

        //================================================

        protected Rect m_raceQuestionRect;
        protected Rect m_lastQuestionRect;
        protected Rect m_commonQuestionRect;
        protected Rect m_lastAnswersRect;
        protected Rect m_emailResultsRect;
        protected Rect m_ratingGroup;
        protected Rect m_backButtonRect;
        protected Rect m_placesPlaceRect;
        protected Rect m_placesNameRect;
        protected Rect m_placesLineRect;
        protected Rect m_placesScoreRect;
        protected Rect m_placesAchRect;
        protected Rect m_settingsButtonRect;
        protected Rect m_questioningResultsRect;
        protected Rect m_progressBarRect;

        protected Rect m_rectAlphaBtn;
        protected Rect m_flagRect;
        protected Rect m_finishRect;
        protected Rect m_horizLineRect;
        protected Rect m_vertLineRect;
        protected Rect m_raceRect;
        protected Rect m_unitRect;
        protected Rect m_raceStatRect;
        protected Rect m_unitStatRect;
        protected Rect m_nameRect;

        protected Rect m_backToLectureBtnRect;

        /// <summary>
        /// Student count, refreshed every frame in Update while the rating is visible; it sets the
        /// scrollable height.
        /// </summary>
        protected int m_numberOfPlaces;
        /// <summary>
        /// Height used for the place, name and score labels in each row.
        /// </summary>
        protected int m_orange60;
        protected int m_medalW;
        protected int m_medalDw;
        protected int m_questionW;

        protected int m_medalH;
        protected int m_questionH;
        /// <summary>
        /// Unscaled top offset of the race area; CorrectSizeForTeacher adds 88 to it for the
        /// teacher layout.
        /// </summary>
        protected int m_beginY = 101;

        /// <summary>
        /// Left x of the question strip. m_numberRectX1 is its total width, which is split into
        /// m_countCeils columns for both the header numbers and the result cells.
        /// </summary>
        protected int m_numberRectX;
        protected int m_numberRectX1;
        protected int m_numberRectY;
        protected int m_numberLineY;
        protected int m_numberRectWidth;
        protected int m_numberRectHeight;

        protected int m_labelScrollRectY;
        protected int m_labelScrollRectX2;
        protected int m_labelMedalScrollRectX;

        protected int m_lineRectHeight;
        /// <summary>
        /// First and last question ids of the visible column window. The race panel reuses
        /// m_lastQuestionId as its animated step count.
        /// </summary>
        protected int m_firstQuestionId = 1;
        protected int m_lastQuestionId = 1;

        protected int m_medalNumberRadius;

        protected ScaleCoordinates m_slcr;
        protected Participator m_participator;

        /// <summary>
        /// Step applied to m_scrollPosition on each frame after the drag ends; it shrinks until the
        /// list stops.
        /// </summary>
        protected float m_scrollSpeed = 0;

        protected Vector3 m_lastMousePos = Vector3.zero;
        protected Vector3 m_touchDelta = new Vector3(0, 0, 0);

        /// <summary>
        /// Current vertical offset subtracted from every row's y. It is kept within [0,
        /// m_maxScroll].
        /// </summary>
        public float m_scrollPosition = 0;

        /// <summary>
        /// Target the list coasts toward after release; it is clamped to the same range as
        /// m_scrollPosition.
        /// </summary>
        public float m_scrollPositionReq = 0;

        protected bool m_isScrolling = false;

        /// <summary>
        /// Largest allowed scroll offset: content height minus visible group height, and never
        /// below 0.
        /// </summary>
        protected float m_maxScroll = 0;

        protected Rect topBlue = new Rect(0, 0, 1024, 35);

        protected Texture2D unitTexture;

        /// <summary>
        /// Start time of the current panel. The race animation measures elapsed time from it, so
        /// resetting it replays the race from the start.
        /// </summary>
        public DateTime m_panelStartTime;
        /// <summary>
        /// Visibility on the previous OnGUI call, used to detect the frame on which the rating
        /// first appears.
        /// </summary>
        private bool m_lastVisibleState = false;

        /// <summary>
        /// Stored so that OnDestroy can unsubscribe the same delegate instance that Start
        /// subscribed.
        /// </summary>
        protected EventHandler m_questionStarted;

        /// <summary>
        /// Panel identifiers. m_curPanel is static and holds the panel shown by every instance; it
        /// starts on the overall table.
        /// </summary>
        public static int PANEL_COMMON = 1;
        public static int PANEL_LAST = 2;
        public static int PANEL_RACE = 3;
        public static int m_curPanel = PANEL_COMMON;

        /// <summary>
        /// Name of the student whose label is shown on the race track; the empty string means
        /// nobody is selected.
        /// </summary>
        protected string m_selectedStudent = string.Empty;

        private Texture2D m_whiteBackTex;
        private Texture2D m_grayBackTex;

        private GUIStyle m_backToLectureBtnStyle;
        private GUIStyle m_emailResultBtnStyle;

        private PopupEmailWnd m_emailWnd;

        private QuizzesListController m_QuizzesListController;
        private QuizTotalsInfo m_quizTotals;
        /// <summary>
        /// Mode passed to the quiz totals window when the teacher opens it; Start sets it to
        /// CSender.SAVE_MODE.
        /// </summary>
        private int m_sendTotalsMode;
        
        //=============================================

        protected virtual void Update()
        {
            // Scrolling is handled only while a rating state is active, but the two Update calls
            // at the end of the method run in every state.
            if (CanShowRating())
            {
                m_numberOfPlaces = ResultKeeper.Instance.GetCountStudents();
                if (Input.GetMouseButtonDown(0))
                {
                    m_lastMousePos = Input.mousePosition;
                    // Input.mousePosition has y growing upward from the bottom, so only presses
                    // below the top fifth of the screen start a drag. Presses on the header tabs
                    // therefore do not scroll the list.
                    if (m_lastMousePos.y < Screen.height * 0.8)
                    {
                        m_isScrolling = true;
                        m_touchDelta = Vector3.zero;
                    }
                }

                // Example: 10 students at 70 pixels is 700 of content; with a 500 pixel group the
                // list can scroll 200, and with 5 students the negative result is clamped to 0.
                m_maxScroll = PLACE_STRING_LENGHT * m_numberOfPlaces - m_ratingGroup.height;
                if (m_maxScroll < 0)
                {
                    m_maxScroll = 0;
                }

                // Releasing the button ends the drag. From the next frame on, the else branch
                // below coasts the list toward m_scrollPositionReq.
                if (Input.GetMouseButtonUp(0))
                {
                    m_isScrolling = false;
                    m_touchDelta = Vector3.zero;
                    m_lastMousePos = Vector3.zero;
                }

                Vector3 mouseCurrentPos = Input.mousePosition;

                if (m_isScrolling)
                {
                    // Because mouse y grows upward, dragging up gives a positive delta, raises the
                    // offset and moves the rows up.
                    m_touchDelta = mouseCurrentPos - m_lastMousePos;
                    m_lastMousePos = mouseCurrentPos;
                    m_scrollPosition += m_touchDelta.y;
                    // The target is pushed 1000 times the last delta ahead, so after release the
                    // list keeps coasting in the drag direction until it reaches the clamped end.
                    // For example, a delta of 3 sets the target 3000 further on, which is then
                    // clamped to m_maxScroll.
                    m_scrollPositionReq = m_scrollPosition + m_touchDelta.y*1000;
                    // Coasting speed is a fifth of the absolute drag delta plus a screen-dependent
                    // base. Screen.width / 100 is integer division, so a delta of 10 on a
                    // 1024-wide screen gives 2 + 10 = 12 per frame.
                    m_scrollSpeed = m_touchDelta.y / 5;
                    if (m_scrollSpeed < 0)
                    {
                        m_scrollSpeed = -m_scrollSpeed;
                    }
                    m_scrollSpeed += Screen.width / 100;
                }
                else
                {
                    // After release the speed drops by the scale proportion on each frame. Once it
                    // is no longer positive it is set to 0, so the list eventually stops short of
                    // the target.
                    if (m_scrollSpeed > 0)
                    {
                        m_scrollSpeed -= m_slcr.GetScaleByProportion();
                    }
                    else
                    {
                        m_scrollSpeed = 0;
                    }

                    // Both checks run on every frame, so the position moves toward the target from
                    // either side, one speed step per frame.
                    if (m_scrollPosition < m_scrollPositionReq)
                    {
                        m_scrollPosition += m_scrollSpeed;
                    }
                    if (m_scrollPosition > m_scrollPositionReq)
                    {
                        m_scrollPosition += -m_scrollSpeed;
                    }
                }

                // Both the position and the target are clamped to [0, m_maxScroll]. Without
                // clamping the target, the inflated target from the drag would keep the list
                // pushing against the end.
                if (m_scrollPosition < 0)
                {
                    m_scrollPosition = 0;
                }
                if (m_scrollPositionReq < 0)
                {
                    m_scrollPositionReq = 0;
                }

                if (m_scrollPosition > m_maxScroll)
                {
                    m_scrollPosition = m_maxScroll;
                }
                if (m_scrollPositionReq > m_maxScroll)
                {
                    m_scrollPositionReq = m_maxScroll;
                }
            }

            // The question-state handler and participant advance on every frame, even when the
            // rating is hidden.
            QuestionStateHandler.Instance.Update();
            m_participator.Update();
        }

        protected virtual void Start()
        {
            // Participator.Instance is cached here; Update, ChangeRating and OnGUI use it, so
            // Start must run before them.
            m_participator = Participator.Instance;
           
            if (m_participator.IsTeacher())
            {
                // Teacher only: ?? keeps a controller that is already assigned, otherwise it looks
                // up the scene object named QuizzesTotals. The teacher's save button in
                // DrawCommonHeader depends on this controller.
                m_QuizzesListController = m_QuizzesListController ?? GameObject.Find("QuizzesTotals").GetComponent<QuizzesListController>();
                m_sendTotalsMode = CSender.SAVE_MODE;
            }
            // The handler is kept in a field so that OnDestroy unsubscribes the identical
            // delegate.
            m_questionStarted = new EventHandler(OnQuestionStarted);
            QuestionStateHandler.Instance.Subscribe(m_questionStarted);
            
            RightSkin = Resources.Load<GUISkin>("common/skins/rating/RightSkin");
            WrongSkin = Resources.Load<GUISkin>("common/skins/rating/WrongSkin");
            // The projector loads its own name skins; every other role uses the common ones.
            if (presentation.IsProjector())
            {
                ScrollRatingNameSkin = Resources.Load<GUISkin>("Proektor/skins/rating/ScrollRatingName");
                ScrollRatingNameSkinAct = Resources.Load<GUISkin>("Proektor/skins/rating/ScrollRatingNameAct");
            }
            else
            {
                ScrollRatingNameSkin = Resources.Load<GUISkin>("common/skins/rating/ScrollRatingName");
                ScrollRatingNameSkinAct = Resources.Load<GUISkin>("common/skins/rating/ScrollRatingNameAct");
            }
            ScrollRatingScoreSkin = Resources.Load<GUISkin>("common/skins/rating/ScrollRatingScore");
            ScrollRatingPlaceSkin = Resources.Load<GUISkin>("common/skins/rating/ScrollRatingPlaceSkin");
            ScrollRatingScoreSkinAct = Resources.Load<GUISkin>("common/skins/rating/ScrollRatingScoreAct");
            ScrollRatingPlaceSkinAct = Resources.Load<GUISkin>("common/skins/rating/ScrollRatingPlaceSkinAct");
            ButtonSkin = Resources.Load<GUISkin>("common/skins/rating/ButtonGUISkin");
            TopPlacesSkin = Resources.Load<GUISkin>("common/skins/rating/TopPlacesSkin");
            TopPlacesLabelSkin = Resources.Load<GUISkin>("common/skins/rating/TopPlacesLabelSkin");
            QuestioningResultSkin = Resources.Load<GUISkin>("common/skins/rating/QuestionResult");
            
            SlideSkin = Resources.Load<GUISkin>("common/skins/rating/SlideAnnounceSkin");

            // Students get their own column-header skin; teachers and the projector share the
            // common one.
            PlacesTopSkin = Resources.Load<GUISkin>(presentation.IsStudent() ? "student/skins/rating/PlacesTopSkin" : "common/skins/rating/PlacesTopSkin");
            PlacesTopSkinSmall = Resources.Load<GUISkin>("common/skins/rating/PlacesTopSkinSmall");

            CommonQuestionSkin = Resources.Load<GUISkin>("common/skins/rating/CommonQuestionSkin");
            CommonQuestionActSkin = Resources.Load<GUISkin>("common/skins/rating/CommonQuestionActSkin");

            SlideShowSkin = Resources.Load<GUISkin>("common/skins/rating/SlideShowSkin");

            FirstPlaceSkin = Resources.Load<GUISkin>("common/skins/rating/FirstPlaceSkin");
            SecondPlaceSkin = Resources.Load<GUISkin>("common/skins/rating/SecondPlaceSkin");
            ThirdPlaceSkin = Resources.Load<GUISkin>("common/skins/rating/ThirdPlaceSkin");
            FastPlaceSkin = Resources.Load<GUISkin>("common/skins/rating/FastPlaceSkin");
            ProgressBarSkin = Resources.Load<GUISkin>("common/skins/rating/ProgressBarSkin");
            lineSkin = Resources.Load<GUISkin>("common/skins/rating/GUISkinLine");
            medalSkin = Resources.Load<GUISkin>("common/skins/rating/GUIMedalGreenRound");
            flagSkin = Resources.Load<GUISkin>("common/skins/rating/GUISkinFlag");
            finishSkin = Resources.Load<GUISkin>("common/skins/rating/GUISkinFinish");
            lineGraySkin = Resources.Load<GUISkin>("common/skins/rating/LineGray");
            lineGreenSkin = Resources.Load<GUISkin>("common/skins/rating/LineGreen");
            stepSkin = Resources.Load<GUISkin>("common/skins/rating/Step");
            inactiveStepSkin = Resources.Load<GUISkin>("common/skins/rating/InactiveStep");
            unitSkin = Resources.Load<GUISkin>("common/skins/rating/Unit");
            unitTexture = Resources.Load<Texture2D>("common/img/unit");
            unitNumberSkin = Resources.Load<GUISkin>("common/skins/rating/UnitNumber");
            unitNameSkin = Resources.Load<GUISkin>("common/skins/rating/NameLabel");
            AlphaBtnSkin = Resources.Load<GUISkin>("common/skins/GUISkinAlphaBtn");
            finishStudentSkin = Resources.Load<GUISkin>("common/skins/rating/FinishStudent");
            myMarkerSkin = Resources.Load<GUISkin>("common/skins/rating/MyMarker");
            //*******************
            m_panelStartTime = System.DateTime.Now;
        }
        
        private void OnDestroy()
        {
            // Removes the handler subscribed in Start, so question-start events no longer reach
            // this destroyed component.
            QuestionStateHandler.Instance.Unsubscribe(m_questionStarted);
        }

        private void SendMail()
        {
            // Sends the full and short CSV exports of the results to the address typed into the
            // email window.
            CMailer.GetInstance().SendMailTo(m_emailWnd.GetEnteredAdress(), ResultKeeper.Instance.GetCSVString(), ResultKeeper.Instance.GetCSVStringShort());
        }
        
        private void SendResults()
        {
            if (!m_participator.IsTeacher())
            {
                return;
            }
        }
        
        /// <summary>
        /// Only acts while a student is viewing the rating; in every other state the event is just
        /// logged.
        /// </summary>
        protected void OnQuestionStarted(object sender, EventArgs e)
        {
            Debug.Log(DateTime.Now + "____________OnQuestionStarted____________");
            if (presentation.state == presentation.STUDENT_SHOW_RATING_STATE)
            {
                SlideLoaderStudent.OnQuestionStarted(sender);

            }
        }



        /// <summary>
        /// Called on every panel switch and when the rating first becomes visible. It also restarts
        /// the race animation clock. The overall panel shows 16 question columns, while the other
        /// panels show 1 question and start with 4 slots for a student or 6 otherwise.
        /// </summary>
        public void OnChangeRatingPanel()
        {
            m_panelStartTime = System.DateTime.Now;           
            if (m_curPanel == PANEL_COMMON)
            {
                m_curNumberOfQuestions = MAX_QUESTIONS_ON_SCREEN;
                m_countCeils = MAX_QUESTIONS_ON_SCREEN;
            }
            else
            {
                m_curNumberOfQuestions = 1;
                m_countCeils = presentation.IsStudent() ? 4 : 6;
            }
        }

        /// <summary>
        /// Does nothing if the requested panel is already shown or the participant is the
        /// projector. A teacher's switch is also sent through the tests session as the new panel
        /// number.
        /// </summary>
        private void ChangeRating(int mode)
        {
            if (m_curPanel == mode || m_participator.IsProjecter())
            {
                return;
            }

            m_curPanel = mode;
            OnChangeRatingPanel();

            if (m_participator.IsTeacher())
            {
                m_participator.GetTestsSession().SendChangeRatingPanel(m_curPanel);
            }
        }
        
        /// <summary>
        /// Each layout rectangle is passed by ref, so the field itself is replaced with its scaled
        /// version. Every rect gets its own horizontal and vertical anchor pair; the flag, finish
        /// and unit rects also pass a trailing true.
        /// </summary>
        protected virtual void GuiCorrector()
        {
            m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref topBlue);
            m_slcr.GetScaleRect(ANCHOR.LEFT, ANCHOR.CENTER, ref m_ratingGroup);
            m_slcr.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_backButtonRect);
            m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref m_placesPlaceRect);
            m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref m_placesNameRect);
            m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref m_placesLineRect);
            m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref m_placesScoreRect);
            m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref m_placesAchRect);
            m_slcr.GetScaleRect(ANCHOR.RIGHT, ANCHOR.TOP, ref m_settingsButtonRect);
            m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref m_questioningResultsRect);
            m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.BOTTOM, ref m_progressBarRect);
           
            //цевая полоса
            m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref m_raceQuestionRect);
            m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref m_lastQuestionRect);
            m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref m_commonQuestionRect);
            m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref m_lastAnswersRect);
            m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref m_emailResultsRect);
           
            //гонка
            m_slcr.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_flagRect, true);
            m_slcr.GetScaleRect(ANCHOR.RIGHT, ANCHOR.TOP, ref m_finishRect, true);
            
            m_slcr.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_horizLineRect);           
            m_slcr.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_vertLineRect);
            m_slcr.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_raceRect);
            m_slcr.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_raceStatRect);
            m_slcr.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_unitRect, true);
            m_slcr.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_unitStatRect, true);
            m_slcr.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_nameRect);
            m_slcr.GetScaleRect(ANCHOR.LEFT, ANCHOR.BOTTOM, ref m_backToLectureBtnRect);          
        }

        private bool CanShowRating()
        {
            // The rating counts as visible in any of the three rating states, or whenever the left
            // panel's rating flag is set, whatever the state.
            if (presentation.state == presentation.TEACHER_QUESTION_SHOW_RATING_STATE 
                || presentation.state == presentation.PROJECTOR_SHOW_RATING_STATE
                || presentation.state == presentation.STUDENT_SHOW_RATING_STATE) return true;
            if (presentationLeftPanel.bActRating) return true;
            return false;
        }

        private void DrawCommonHeader()
        {
            // Only students get the back button, which opens the exit window.
            if (presentation.IsStudent())
            {
                if (GUI.Button(m_backButtonRect, string.Empty, BackButtonSkin.button))
                {
                    ExitWnd.Instance.Show();
                }
            }

            GUI.Label(m_questioningResultsRect, Translate.Instance.T("Rating"), QuestioningResultSkin.label);

            if (presentation.IsStudent())
            {
                // Students get extra buttons drawn with AlphaBtnSkin at the x of each tab, reusing
                // the y and size of m_rectAlphaBtn. They switch panels just like the labelled tabs
                // below.
                m_rectAlphaBtn.x = m_raceQuestionRect.x;
                if (GUI.Button(m_rectAlphaBtn, string.Empty, AlphaBtnSkin.button))
                {
                    ChangeRating(PANEL_RACE);
                }
                m_rectAlphaBtn.x = m_lastQuestionRect.x;
                if (GUI.Button(m_rectAlphaBtn, string.Empty, AlphaBtnSkin.button))
                {
                    ChangeRating(PANEL_LAST);
                }
                m_rectAlphaBtn.x = m_commonQuestionRect.x;
                if (GUI.Button(m_rectAlphaBtn, string.Empty, AlphaBtnSkin.button))
                {
                    ChangeRating(PANEL_COMMON);
                }
            }

            // Rect is a struct, so these are copies. The per-frame x shifts below therefore never
            // add up on the stored fields across frames.
            Rect raceRect = m_raceQuestionRect;
            Rect lastRect = m_lastQuestionRect;
            Rect commonRect = m_commonQuestionRect;
            Rect lastAnswersRect = m_lastAnswersRect;

            // A teacher gets a save/email button that fills the quiz totals with all four TSV/CSV
            // exports before opening the totals window. The three tabs shift left by 68 scaled
            // units to make room.
            if (presentation.IsTeacher())
            {
                if (GUI.Button(m_emailResultsRect, Translate.Instance.T(string.Empty), m_emailResultBtnStyle))
                {
                    m_quizTotals.TSVString = ResultKeeper.Instance.GetTSVString();
                    m_quizTotals.TSVStringShort = ResultKeeper.Instance.GetTSVStringShort();
                    m_quizTotals.CSVString = ResultKeeper.Instance.GetCSVString();
                    m_quizTotals.CSVStringShort = ResultKeeper.Instance.GetCSVStringShort();
                    m_QuizzesListController.QuizTotalsListWindow(m_sendTotalsMode, m_quizTotals);
                }
                //корректировка положения контролов, так как добавляется еще кнопка "Отправить"
                int delW = m_slcr.GetScaleW(68);
                raceRect.x -= delW;
                lastRect.x -= delW;
                commonRect.x -= delW;
            }

            // This applies when a teacher reaches the rating from the question flow rather than
            // from the left panel. An Answers button sends the teacher drawer's full binary state
            // and switches to the result state, and the tabs shift a further 159 units, 227 in
            // total.
            if (presentation.IsTeacher() && !presentationLeftPanel.bActRating)
            {
                int delW = m_slcr.GetScaleW(68);
                lastAnswersRect.x -= delW;
                if (GUI.Button(lastAnswersRect, Translate.Instance.T("Answers"), CommonQuestionSkin.button))
                {
                    presentationLeftPanel.bActRating = false;
                    BinaryStateGenerator binaryState = GameObject.Find("teachDraw").GetComponent<TeachDrawer>().GetFullBinaryState();
                    Participator.Instance.GetTestsSession().SendTecherSelectedZonesBinaryState(binaryState.GetBuffer(), binaryState.GetBufferSize());
                    presentation.state = presentation.TEACHER_QUESTION_SHOW_RESULT_STATE;
                }

                //корректировка положения контролов, так как добавляется еще кнопка "Последние ответы"
                delW = m_slcr.GetScaleW(159);
                raceRect.x -= delW;
                lastRect.x -= delW;
                commonRect.x -= delW;
            }

            if (GUI.Button(raceRect, Translate.Instance.T("Race"), m_curPanel == PANEL_RACE ? CommonQuestionActSkin.button : CommonQuestionSkin.button))
            {
                ChangeRating(PANEL_RACE);
            }

            if (GUI.Button(lastRect, Translate.Instance.T("Last"), m_curPanel == PANEL_LAST ? CommonQuestionActSkin.button : CommonQuestionSkin.button))
            {
                ChangeRating(PANEL_LAST);
            }

            if (GUI.Button(commonRect, Translate.Instance.T("Overall"), m_curPanel == PANEL_COMMON ? CommonQuestionActSkin.button : CommonQuestionSkin.button))
            {
                ChangeRating(PANEL_COMMON);
            }
        }

        private void DrawLastOrCommonRating()
        {
            // The full-width separator under the question numbers is drawn for teachers and the
            // projector only.
            if (!presentation.IsStudent())
            {
                GUI.Box(new Rect(0, m_numberLineY, Screen.width, 1), string.Empty, lineSkin.box);
            }

            GUI.Label(m_placesPlaceRect, Translate.Instance.T("Place"), PlacesTopSkin.label);
            GUI.Label(m_placesNameRect, Translate.Instance.T("Name"), PlacesTopSkin.label);
            GUI.Label(m_placesScoreRect, Translate.Instance.T("Score"), PlacesTopSkin.label);
            GUI.Label(m_placesAchRect, Translate.Instance.T("Awards"), PlacesTopSkin.label);

            GUI.Box(m_placesLineRect, string.Empty, lineSkin.box);

            // The column window ends at the current question and covers m_curNumberOfQuestions
            // ids, clamped at 1. For example, question 20 on the overall panel shows 5 to 20, on
            // the last panel only 20, and question 3 on the overall panel shows 1 to 3.
            m_lastQuestionId = presentation.questionID;

            m_firstQuestionId = m_lastQuestionId - m_curNumberOfQuestions + 1;
            if (m_firstQuestionId < 1)
            {
                m_firstQuestionId = 1;
            }

            // Slot count: 1 on the last panel. While fewer than 4 (student) or 6 (others)
            // questions exist, the slot count is fixed at that minimum so the few columns are not
            // stretched; after that it is the question count capped at 16. A teacher at question
            // 10 gets 10 slots, and at question 3 gets 6.
            if (m_curPanel == PANEL_LAST )
            {
                m_countCeils = 1;
            }
            else if (presentation.IsStudent() && m_lastQuestionId < 4)
            {
                m_countCeils = 4;
            }
            else if (!presentation.IsStudent() && m_lastQuestionId < 6)
            {
                m_countCeils = 6;
            }
            else
            {
                m_countCeils = m_lastQuestionId < MAX_QUESTIONS_ON_SCREEN ? m_lastQuestionId : MAX_QUESTIONS_ON_SCREEN;
            }

            //рисуем верхнюю строку с номерами вопросов
            int ind = 0;
            // A smaller header font is used once there are more than 9 columns.
            GUISkin currentSkin = m_countCeils > 9 ? PlacesTopSkinSmall : PlacesTopSkin;

            if (m_curPanel != PANEL_LAST)
            {
                // The question numbers are drawn only on the overall panel; the last panel shows a
                // single unnumbered column.
                for (int i = m_firstQuestionId; i <= m_lastQuestionId; i++)
                {
                    Vector2 size = currentSkin.label.CalcSize(new GUIContent(i.ToString()));
                    // Column width uses integer division minus 5 pixels of padding, for example
                    // 800 / 16 - 5 = 45. It is widened to the measured text width if the number
                    // would not fit.
                    float width = m_numberRectX1 / m_countCeils - 5;
                    if (size.x > width)
                    {
                        width = size.x;
                    }
                    GUI.Label(new Rect(m_numberRectX + m_numberRectX1 * ind / m_countCeils, m_numberRectY, width, m_numberRectHeight), i + string.Empty, currentSkin.label);
                    ind ++;
                }
            }

            // BeginGroup makes the row coordinates relative to m_ratingGroup and clips them to it,
            // so rows scrolled outside the group are hidden. This is also why the name x subtracts
            // m_ratingGroup.xMin.
            GUI.BeginGroup(m_ratingGroup);
            //создаем отсортированный список
            List<StudentTestsResult> orderedList = ResultKeeper.Instance.GetOrderedList(m_curPanel == PANEL_COMMON);

            // Place numbers are list positions starting at 1. A null entry is logged and skipped,
            // but it still uses up its place number and row slot.
            for (int i = 1; i <= orderedList.Count; i++)
            {
                string indexString = i.ToString();

                StudentTestsResult str = orderedList[i - 1];
                if (str == null)
                {
                    Debug.Log("STUDTESTRESULT == NULL");
                }
                else
                {
                    // Example: row 3 with a scroll offset of 50 is drawn at 70 * 2 - 50 = 90
                    // within the group.
                    int y = PLACE_STRING_LENGHT * (i - 1) - (int)m_scrollPosition;

                    GUISkin placeSkin;
                    GUISkin nameSkin;
                    GUISkin scoreSkin;
                    // The logged-in user's own row is drawn with the active skins.
                    if (Login.userName == str.StudentName)
                    {
                        placeSkin = ScrollRatingPlaceSkinAct;
                        nameSkin = ScrollRatingNameSkinAct;
                        scoreSkin = ScrollRatingScoreSkinAct;
                    }
                    else
                    {
                        placeSkin = ScrollRatingPlaceSkin;
                        nameSkin = ScrollRatingNameSkin;
                        scoreSkin = ScrollRatingScoreSkin;
                    }
                    //номер в таблице
                    GUI.Label(new Rect(0, y, m_placesPlaceRect.width, m_orange60), indexString, placeSkin.label);


                    //имя 
                    string inscribedName = GlobalManager.InscribeString(str.StudentName, 15);

                    GUI.Label(new Rect(m_placesNameRect.xMin - m_ratingGroup.xMin, y, m_placesNameRect.width, m_orange60), inscribedName, nameSkin.label);

                    //сумма баллов или отметка за последний вопрос
                    string scoreCount = m_curPanel == PANEL_COMMON ? str.GradeSum.ToString() : str.GetLastResult.ToString();
                    GUI.Label(new Rect(m_placesScoreRect.x  + m_placesScoreRect.width * 0.5f - RESULT_TITLE_W * 0.5f, y, RESULT_TITLE_W, m_orange60), scoreCount, scoreSkin.label);

                    //Рисуем правильные и неправильные ответы
                    ind = 0;
                    int titleY = y;
                    // For teachers and the projector, the result cells are centred vertically in
                    // the 70 pixel row; students keep them at the row top.
                    if (!presentation.IsStudent())
                    {
                        titleY += (PLACE_STRING_LENGHT - m_questionH) / 2;
                    }
                    for (int j = m_firstQuestionId; j <= m_lastQuestionId; j++)
                    {
                        ind ++;
                        
                        TestResultEnum stdResults = str.GetTestResult(j);

                        // Cell x uses the same formula as the header numbers, so each result sits
                        // under its question number. Any result other than Pass is drawn with the
                        // wrong skin.
                        int x = m_numberRectX + m_numberRectX1 * (ind - 1) / m_countCeils;
                        int r = m_numberRectX1 / m_countCeils - 5;
                        

                        GUI.Label(new Rect(x, titleY, r, m_questionH), string.Empty,
                            stdResults == TestResultEnum.Pass ? RightSkin.label : WrongSkin.label);
                        
                    }
                    // The own-row highlight spans the screen width, at the height of the result
                    // cells.
                    if (Login.userName == str.StudentName)
                    {
                        GUI.Box(new Rect(0, y, Screen.width - 1, m_questionH), string.Empty, lineSkin.button);
                    }

                    // The medal area is centred on the awards column as if three medals and two
                    // gaps were present. Each medal that is shown advances x by one medal plus one
                    // gap, so the medals that are present pack to the left. A student with no
                    // first place but 2 fast answers shows the fast medal in the first slot.
                    int medalX = (int) (m_placesAchRect.x + m_placesAchRect.width * 0.5f -
                                        (m_medalW * 3 + m_medalDw * 2) * 0.5f);
                    int medalY = y;
                    if (presentation.IsStudent())
                    {
                        medalY += (m_questionH - m_medalH) / 2;
                    }
                    else
                    {
                        medalY += (PLACE_STRING_LENGHT - m_medalH) / 2;
                    }

                    if (ResultKeeper.Instance.IsFirstPlace(str.StudentName))
                    {
                        int firstX = medalX;
                        GUI.Label(new Rect(firstX, medalY, m_medalW, m_medalH), string.Empty,
                            FirstPlaceSkin.label);
                        medalX += m_medalW + m_medalDw;
                    }

                    int countFast = str.CountFast;
                    if (countFast > 0)
                    {
                        int firstX = medalX;
                        GUI.Label(new Rect(firstX, medalY, m_medalW, m_medalH), string.Empty,
                            FastPlaceSkin.label);
                        // The count badge is 2 radii wide and inset 1.6 radii from the medal's
                        // bottom-right corner, so it overlaps that corner.
                        GUI.Label(
                            new Rect(firstX + m_medalW - (int) (m_medalNumberRadius*1.6f),
                                medalY + m_medalH - (int) (m_medalNumberRadius*1.6f), m_medalNumberRadius*2,
                                m_medalNumberRadius*2), string.Empty + countFast, medalSkin.box);
                        medalX += m_medalW + m_medalDw;
                    }

                    int countRight = ResultKeeper.Instance.GetCountRight(str.StudentName);
                    if (countRight > 0)
                    {
                        int firstX = medalX;
                        GUI.Label(new Rect(firstX, medalY, m_medalW, m_medalH), string.Empty,
                            ThirdPlaceSkin.label);
                        GUI.Label(
                            new Rect(firstX + m_medalW - (int) (m_medalNumberRadius*1.6f),
                                medalY + m_medalH - (int) (m_medalNumberRadius*1.6f), m_medalNumberRadius*2,
                                m_medalNumberRadius*2), string.Empty + countRight, medalSkin.box);
                    }

                    // A one-pixel separator is drawn at the bottom of each row for teachers and
                    // the projector.
                    if (!presentation.IsStudent())
                    {
                        GUI.Box(new Rect(0, y + m_lineRectHeight - 1, Screen.width, 1), string.Empty,
                            lineSkin.box);
                    }
                }
            }
            GUI.EndGroup();
        }

        /// <summary>
        /// The race area and its statistics row are rebuilt from fixed unscaled numbers on each
        /// call before scaling. Because of this the scaling never compounds across frames. The
        /// teacher's track is 80 units taller when the rating was opened from the left panel.
        /// </summary>
        private void CorrectSizeForTeacher()
        {
            if (presentation.IsTeacher())
            {
                if (presentationLeftPanel.bActRating)
                {
                    m_raceRect = new Rect(0, m_beginY + 88, 1024, 571 - m_beginY);
                    m_raceStatRect = new Rect(0, 709, 1024, 41);
                } else{
                    m_raceRect = new Rect(0, m_beginY + 88, 1024, 491 - m_beginY);
                    m_raceStatRect = new Rect(0, 629, 1024, 41);
                }
                m_slcr.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_raceRect);
                m_slcr.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_raceStatRect);
            }
        }

        private void DrawRaceRating()
        {
            CorrectSizeForTeacher();

            // Elapsed time in quarter seconds, rounded by Convert.ToInt32; 1.3 seconds gives 5.
            // The race reveals one more step every 250 ms.
            int t = Convert.ToInt32((System.DateTime.Now - m_panelStartTime).TotalMilliseconds / 250d);
            
            m_lastQuestionId = ResultKeeper.Instance.GetMaxStudentScore();
            // The shown step is the smaller of the elapsed steps and the top student score, so the
            // animation grows until the leader's score is reached and then stays.
            m_lastQuestionId = t <= m_lastQuestionId ? t : m_lastQuestionId;

            // The track shows an 8-segment window. Once the shown step passes 7, the window slides
            // so that the leader stays near the right end: step 10 gives startPos 3, and the
            // segment labels run 4 to 10.
            int startPos = m_lastQuestionId > 7 ? m_lastQuestionId - 7 : 0;

            // The start flag is shown only while the window still begins at zero.
            if (startPos == 0)
            {
                GUI.Box(m_flagRect, string.Empty, flagSkin.box);
            }
            if (presentation.IsStudent())
            {
                GUI.Box(m_finishRect, string.Empty, finishStudentSkin.box);
            }
            else
            {
                GUI.Box(m_finishRect, string.Empty, finishSkin.box);
            }
            
            // The track line spans 8 spacings plus one line width, because line i is drawn at
            // m_vertLineRect.x * i.
            m_horizLineRect.width = VERT_LINES_COUNT * m_vertLineRect.x + m_vertLineRect.width;
            GUI.Box(m_horizLineRect, string.Empty, lineGreenSkin.box);

            // The part of the track not yet reached is overdrawn in gray from the fraction (step +
            // 1) / 8. At step 2 the gray starts at 3/8 of the width. From step 7 onward the whole
            // line stays green.
            if (m_lastQuestionId < VERT_LINES_COUNT - 1)
            {
                Rect notDrawLineRect = new Rect(m_horizLineRect);
                float correcterForDisks = (m_lastQuestionId + 1) / (8f);
                notDrawLineRect.x = m_horizLineRect.width * correcterForDisks;                
                notDrawLineRect.width = m_horizLineRect.width - notDrawLineRect.x;
                GUI.Box(notDrawLineRect, string.Empty, lineGraySkin.box);
            }

            float dx = 0;
            for (int i = 0; i <= VERT_LINES_COUNT; i++)
            {
                Rect lineRect = new Rect(m_vertLineRect);
                lineRect.x *= i;
                // Lines up to step + 1 are green and later ones gray.
                GUI.Box(lineRect, string.Empty, i <= m_lastQuestionId + 1 ? lineGreenSkin.box : lineGraySkin.box);

                if (dx == 0)
                {
                    Rect nextRect = new Rect(m_vertLineRect);
                    nextRect.x *= i + 1;
                    dx = nextRect.x - lineRect.x;
                }

                // Below each of the 8 segments, the number of students whose right answers equal
                // that segment's step is shown, counted up to the shown step.
                if (i != VERT_LINES_COUNT)
                {
                    Rect unitRect = new Rect(lineRect.x + (dx - m_unitStatRect.width) / 2.0f, m_raceStatRect.y, m_unitStatRect.width, m_unitStatRect.height);
                    int countStd = ResultKeeper.Instance.GetStudentsCountByRightAnswerCount(i + startPos, m_lastQuestionId);
                    GUI.Box(unitRect, string.Empty, unitNumberSkin.box);
                    unitRect.width = unitRect.height;
                    GUI.Label(unitRect,  countStd + string.Empty, unitNumberSkin.label);
                }

                if (i == 0 && startPos == 0 || (i == VERT_LINES_COUNT))
                {
                    continue;
                }
                Rect stepLabel = new Rect(lineRect.x, m_flagRect.y, dx, m_flagRect.height);
                GUI.Label(stepLabel, (i + startPos) + string.Empty, i <= m_lastQuestionId ? stepSkin.label : inactiveStepSkin.label);
            }
            
            // Offsets that centre a unit horizontally in its segment and vertically on its lane
            // line.
            float xunit = (dx - m_unitRect.width) / 2.0f;
            float yunit = - m_unitRect.height / 2.0f;

            // The unordered list is used here, apparently so that each student keeps the same lane
            // as scores change.
            List<StudentTestsResult> unorderedList = ResultKeeper.Instance.GetUnorderedList(true);
            Rect nameRect = new Rect();
            nameRect.width = 0;
            for (int j = 1; j <= unorderedList.Count; j++)
            {
                StudentTestsResult str = unorderedList[j - 1];
                if (str == null)
                {
                    Debug.Log("STUDTESTRESULT == NULL");
                }
                else
                {
                    int result = str.GetGradeSum(m_lastQuestionId);
                    float yPos = 0f;
                    if (unorderedList.Count != 1)
                    {
                        // Lanes are spread evenly from the top to the bottom of the race area. For
                        // 5 students in 400 pixels they sit 100 apart; a single student is
                        // centred, which also avoids dividing by zero.
                        yPos = m_raceRect.y + m_raceRect.height * (j - 1)/(unorderedList.Count - 1) + yunit;                        
                    }
                    else
                    {
                         yPos = m_raceRect.y + m_raceRect.height/2f + yunit;      
                    }
                    // x comes from the grade sum at the shown step relative to the window start.
                    // Students who fall behind the sliding window get x at or below 0 and are not
                    // drawn.
                    float xPos = (result - startPos) * m_vertLineRect.x + xunit;
                    if (xPos > 0)
                    {
                        Rect unitPosRect = new Rect(xPos, yPos, m_unitRect.width, m_unitRect.height);

                        // The unit is tinted with the student's 0–255 colour. GUI.color is reset
                        // afterwards so later controls are not tinted.
                        GUI.color = new Color(str.r / 255f, str.g / 255f, str.b / 255f, 1);

                        GUI.DrawTexture(unitPosRect, unitTexture);
                        GUI.color = new Color(1, 1, 1);

                        if (presentation.IsStudent() && Login.userName == str.StudentName)
                        {
                            GUI.Box(unitPosRect, string.Empty, myMarkerSkin.box);    
                        }

                        // Clicking a unit selects that student or, on a second click, clears the
                        // selection; either way SendShowRaceStudent is called.
                        if (GUI.Button(unitPosRect, string.Empty, AlphaBtnSkin.button))
                        {
                            if (m_selectedStudent != str.StudentName)
                            {
                                m_selectedStudent = str.StudentName;
                                SendShowRaceStudent();
                            }
                            else
                            {
                                m_selectedStudent = string.Empty;
                                SendShowRaceStudent();
                            }
                        }
                     
                        // The selected name label sits to the right of units in the first 7
                        // segments and to the left beyond them, so it stays on the track. The
                        // width of "00" adds room next to the name.
                        if (m_selectedStudent == str.StudentName)
                        {
                            Vector2 labelSize = unitNameSkin.label.CalcSize(new GUIContent(str.StudentName));
                            Vector2 unitNumSize = unitNameSkin.label.CalcSize(new GUIContent("00"));
                            nameRect.width = labelSize.x + unitNumSize.x;
                            nameRect.height = m_nameRect.height;
                            if (result - startPos <= 6)
                            {
                                nameRect.x = unitPosRect.x + unitPosRect.width + 10;
                            }
                            else
                            {
                                nameRect.x = unitPosRect.x - nameRect.width - 10;
                            }
                            nameRect.y = unitPosRect.y;
                        }
                    }
                }
            }
            // The label is drawn after the loop so it lies above every unit, and only when the
            // selected student's unit was drawn this frame.
            if (nameRect.width != 0)
            {
                GUI.Box(nameRect, string.Empty, unitNameSkin.box);
                string shortStudent = GlobalManager.InscribeString(m_selectedStudent, 50);
                GUI.Label(nameRect, shortStudent, unitNameSkin.label);
            }

        }

        /// <summary>
        /// Hook called when the race selection changes; the base class does nothing.
        /// </summary>
        protected virtual void SendShowRaceStudent()
        {
        }

        /// <summary>
        /// Background textures and button styles are created once on the first visible frame and
        /// reused; the null checks keep them from being rebuilt on every OnGUI call.
        /// </summary>
        private void InitStyle()
        {
            if (m_whiteBackTex == null)
            {
                m_whiteBackTex = GlobalManager.MakeTex(2, 2, new Color32(0xff, 0xff, 0xff, 0xff));
            }
            if (m_grayBackTex == null)
            {
                m_grayBackTex = GlobalManager.MakeTex(2, 2, new Color32(0xf7, 0xf8, 0xf9, 0xff));
            }
            if (m_backToLectureBtnStyle == null)
            {
                m_backToLectureBtnStyle = GlobalManager.CreateButtonStyle(Resources.Load<Font>("common/font/HelveticaNeueCyr-Medium"), 18, new Color32(0xff, 0xff, 0xff, 0xff), Resources.Load<Texture2D>("Teacher/img/blueBtnTex"), TextAnchor.MiddleCenter, m_slcr);
            }
            if (m_emailResultBtnStyle == null)
            {
                m_emailResultBtnStyle = GlobalManager.CreateButtonStyle(
                    Resources.Load<Texture2D>("Teacher/img/b_save"),
                    new RectOffset(0, 0, 0, 0));
            }
        }

        protected virtual void OnGUI()
        {
            bool canShowRating = CanShowRating();
            // On the frame the rating first appears, the panel settings are reset. A teacher also
            // sends the current panel and selected student so that the other participants match
            // this view.
            if (!m_lastVisibleState && canShowRating)
            {
                OnChangeRatingPanel();

                if (m_participator.IsTeacher())
                {
                    m_participator.GetTestsSession().SendChangeRatingPanel(m_curPanel);
                    m_participator.GetTestsSession().SendShowRaceStudent(m_selectedStudent);
                }
            }
            m_lastVisibleState = canShowRating;

            if (canShowRating)
            {
                InitStyle();
                // Students see a gray background on the table panels; the race and every other
                // role use white.
                if (presentation.IsStudent() && m_curPanel != PANEL_RACE)
                {
                    GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_grayBackTex);
                }
                else
                {
                    GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_whiteBackTex);
                }

                
                DrawCommonHeader();

                if (m_curPanel == PANEL_RACE)
                {
                    DrawRaceRating();
                }
                else
                {
                    DrawLastOrCommonRating();
                }

                if (presentation.IsProjector())
                {
                    // The projector additionally draws its key through the Proektor component on
                    // the same object.
                    gameObject.GetComponent<Proektor.Proektor>().DrawKey();
                }

                if (presentation.IsTeacher())
                {
                    // Back to lecture always clears the left panel rating flag. Only when a
                    // question is active and the state is the teacher's question rating does it
                    // also close the question, return to the start state, re-enable drawing and
                    // send the current slide to the participants.
                    if (GUI.Button(m_backToLectureBtnRect, Translate.Instance.T("Back to lecture"), m_backToLectureBtnStyle))
                    {
                        presentationLeftPanel.bActRating = false;
                        if (presentationLeftPanel.bActQuestion && presentation.state == presentation.TEACHER_QUESTION_SHOW_RATING_STATE)
                        {
                            presentationLeftPanel.bActQuestion = false;
                            presentation.state = presentation.TEACHER_START_STATE;
                            GameObject.Find("touchDraw").GetComponent<TouchDrawerTeacher>().SetEnabled(true);
                            Participator.Instance.GetTestsSession().SendShowSlide(presentation.currentSlidePath);
                        }
                    }
                }
            }
        }
    }
}
