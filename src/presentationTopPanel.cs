/*
 * Draws the top bar of the teacher and projector screens with Unity's immediate-mode GUI. Start
 * creates the widgets and sets every rect in unscaled units, with widths up to 1024; GuiCorector
 * then scales them in place through ScaleCoordinates2. Each OnGUI call builds missing styles, then
 * chooses what to draw from the loaded scene name, the role and static flags on presentation and
 * presentationLeftPanel. Back and exit buttons go through PressBackButton, which closes one open
 * layer per press before falling back to ExitWnd. Menu callbacks forward to the scene's teacherKey
 * controller or toggle the tour and help, and Update only advances the tour.
 */
using UnityEngine;
using AssemblyCSharp;
using Assets.Teacher.scripts;
using Assets.common;
// The controller of the "teacherKey" scene, on its "Main Camera".
using teacherKey = Assets.Teacher.scripts.LoginControllerTeacher;

public class presentationTopPanel : MonoBehaviour
{
    /// <summary>
    /// Unscaled height of the whole bar; GeTopPanelHeight scales it, and rectTopBox takes that
    /// value.
    /// </summary>
    private static int m_topHeightUnscaled = 48;
    /// <summary>
    /// Unscaled height given to buttons and labels inside the bar, 4 units less than the bar
    /// itself.
    /// </summary>
    private static int m_topHeightForBtnUnscaled = 44;

    protected Rect presentNameRect = new Rect();
    protected Rect m_backButtonRect = new Rect();
    protected Rect rectBtnProp = new Rect();
    protected Rect m_studentsCountImgRect = new Rect();
    protected Rect txKeyTeacher = new Rect();
    protected Rect txKeyTeacherRating = new Rect();
    protected Rect rectTopBox = new Rect();
    protected Rect rectTxtSlide = new Rect();
    
    private Rect m_rightMenuRect = new Rect();
    private Rect m_loadPresetnBtnRect = new Rect();
    private Rect m_appIconRect = new Rect();

    private Rect m_skipBtnRect = new Rect();
    private Rect m_joinBtnRect = new Rect();
    
    Rect labelCountStudentRect = new Rect();

    protected GUISkin topBox;
    protected GUISkin guiSkinBtn;
    protected ScaleCoordinates scl;

    private GUIStyle m_studentCountStyle;
    private Texture2D m_studentCountImgTex;
    private GUIStyle m_joinBtnStyle;
    
    private GUIImage m_iconImg = null;
    private GUIImage m_topBgImg = null;
    private GUIButton m_exitBtn = null;
    private GUIButton m_backBtn = null;
    private RightMenu m_rightMenu = null;
    private LeftMenu m_leftMenu = null;
    private GUIButton m_rightMenuBtn = null;
    private GUIButton m_skipBtn = null;
    private GUIStyle m_skipBtnStyle = null;
    private GUIStyle m_topLabelStyle = null;
    private GUIStyle m_keyStrLabelStyle = null;

    //teacher start top panel:
    private GUIButton m_loadPresentBtn = null;
    private GUIButton m_joinLessonBtn = null;
    private GUIBox m_backBox = null;
    private TourScreens m_tour = null;

    public presentationTopPanel() { }

    /// <summary>
    /// Static, so other code can read the scaled bar height without a reference to this component.
    /// </summary>
    public static int GeTopPanelHeight()
    {
        return ScaleCoordinates2.Instance.GetScaleH(m_topHeightUnscaled, true);
    }

    protected virtual void Start()
    {
        // scl must be set before GuiCorector and InitStyles, which both use it; ExitWnd is
        // initialised with the same scaler.
        scl = ScaleCoordinates2.Instance;
        ExitWnd.Instance.Init(scl);

        m_leftMenu = new LeftMenu(PopupLeftMenuSelected);
        m_backBox = new GUIBox();
        m_tour = new TourScreens();
        m_iconImg = new GUIImage();
        m_topBgImg = new GUIImage();
        m_exitBtn = new GUIButton();
        m_backBtn = new GUIButton();
        m_rightMenuBtn = new GUIButton();
        m_skipBtn = new GUIButton();
        m_joinLessonBtn = new GUIButton();
        m_loadPresentBtn = new GUIButton();
        
        m_rightMenu = new RightMenu(PopupRightMenuSelected);
        
        guiSkinBtn = (GUISkin)Resources.Load("Teacher/skins/GUISkinBtnSettings");
        m_studentCountImgTex = (Texture2D)Resources.Load("Teacher/img/microManBlue");

        // The rects below are in unscaled units and must all be assigned before GuiCorector
        // converts them in place.
        presentNameRect = new Rect(0, 2, 1024, m_topHeightForBtnUnscaled);
        m_backButtonRect = new Rect(0, 0, 50, m_topHeightForBtnUnscaled);
        rectBtnProp = new Rect(945, 0, 35, m_topHeightForBtnUnscaled);
        // Starts at 52, just right of the 50-wide back button at x 0.
        txKeyTeacher = new Rect(0+52, 4, 125, m_topHeightForBtnUnscaled);
        m_studentsCountImgRect = new Rect(930, 10, 15, 15);
        m_rightMenuRect = new Rect(975, 0, 44, m_topHeightForBtnUnscaled);
        m_skipBtnRect = new Rect(880, 2, 144, m_topHeightForBtnUnscaled); 
        m_appIconRect = new Rect(408, 0, 39, m_topHeightForBtnUnscaled);
        m_loadPresetnBtnRect = new Rect(0, 0, 44, m_topHeightForBtnUnscaled);
        // Starts at 80, to the right of the 44-wide load button at x 0.
        m_joinBtnRect = new Rect(0 + 80, 0, 100, m_topHeightForBtnUnscaled);

        // When the translation of "en" is "ru", the Join button widens from 100 to 170 units.
        if (Translate.Instance.T("en") == "ru")
        {
            m_joinBtnRect = new Rect(0 + 80, 0, 170, m_topHeightForBtnUnscaled); 
        }
        
        rectTopBox = new Rect(0, 0, 1024, m_topHeightForBtnUnscaled);
        rectTxtSlide = new Rect(765, 2, 164, m_topHeightForBtnUnscaled);


        GuiCorector();

        // The tour opens by itself only when the first-start flag is set and the scene is
        // presentationScene; the flag is cleared and the firstStart pref is stored before showing
        // it.
        if ((GlobalManager.IsFirstStartApp() == true) && (Application.loadedLevelName == "presentationScene"))
        {
            GlobalManager.SetFirstStartApp(false);
            PlayerPrefs.SetInt("firstStart", 1);
            m_tour.Show();
        }
    }

    protected void OnDestroy()
    {
        // Unity's UnloadUnusedAssets frees assets that nothing references any more, such as
        // textures loaded through Resources for this panel.
        Resources.UnloadUnusedAssets();
        if (m_tour != null)
            m_tour.OnDestroy();
    }

    private void Update()
    {
        // m_tour is created in Start, which Unity runs before the first Update.
        m_tour.Update();
    }

    protected void GuiCorector()
    {
        scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref presentNameRect);
        scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref rectTopBox);
        // The height is replaced with the scaled full bar height (from 48), not the 44 the rect
        // was set up with.
        rectTopBox.height = GeTopPanelHeight();
        scl.GetScaleRect(ANCHOR.RIGHT, ANCHOR.TOP, ref rectBtnProp, true);
        scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_backButtonRect, true);
        scl.GetScaleRect(ANCHOR.RIGHT, ANCHOR.TOP, ref rectTxtSlide);
        scl.GetScaleRect(ANCHOR.RIGHT, ANCHOR.TOP, ref m_studentsCountImgRect);
        scl.ScaledStyle(guiSkinBtn.button, 0);
        scl.ScaledStyle(guiSkinBtn.label, 16);
        scl.GetScaleRect(ANCHOR.RIGHT, ANCHOR.TOP, ref m_rightMenuRect, true);
        scl.GetScaleRect(ANCHOR.RIGHT, ANCHOR.TOP, ref m_skipBtnRect, true);
        scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref m_appIconRect, true);
        scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.CENTER, ref txKeyTeacher);
        scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_loadPresetnBtnRect, true);
        scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_joinBtnRect, true);
    }

    /// <summary>
    /// The whole bar is hidden while help mode is on and either help screen is visible.
    /// </summary>
    private bool CanShowTopPanel()
    {
        if (presentationLeftPanel.bActHelp)
        {
            if (HelpStartScreen.GetHelpMovingVisibility() || HelpStartScreen.GetHelpStaticVisibility())
                return false;
        }
        return true;
    }

    /// <summary>
    /// Gates the presentation name, student count, key and slide counter: hidden with no name,
    /// after the trial ends, or for a teacher in the load or key scenes.
    /// </summary>
    private bool CanShowTopLabel()
    {
        if (presentation.presentationName == string.Empty)
            return false;

        if (Application.loadedLevelName == "loadPresentation" && presentation.IsTeacher())
            return false;

        if (Application.loadedLevelName == "loadPresentationFindFile" && presentation.IsTeacher())
            return false;

        if (Application.loadedLevelName == "teacherKey" && presentation.IsTeacher())
            return false;

        if (Application.loadedLevelName == "teacherKeySkipToPPT" && presentation.IsTeacher())
            return false;

        if (presentation.bTrialOver)
            return false;

        return true;
    }

    /// <summary>
    /// Order matters: a visible tour shows the back button even after the trial ends.
    /// </summary>
    private bool ShowBackBtn()
    {
        if (m_tour.Visible)
            return true;

        if (presentation.bTrialOver == true)
            return false;

        if (presentation.IsTeacher() && Application.loadedLevelName == "loadPresentation")
            return true;

        if (presentation.IsTeacher() 
            && Application.loadedLevelName == "loadPresentationFindFile")
            return true;
        
        if (presentation.state == presentation.TEACHER_QUESTION_SHOW_RATING_STATE ||
            presentationLeftPanel.bActRating == true ||
            presentationLeftPanel.bActMoney == true ||
            presentationLeftPanel.bActHelp == true ||
            presentation.state == presentation.TEACHER_QUESTION_START_STATE)
            return true;

        return false;
    }

    /// <summary>
    /// Branches in order: a teacher in a load scene returns to teacherKey, and a teacher in a key
    /// scene only clears help and money. Next comes a pending Android popup action. Then one open
    /// layer is closed per press, in the order rating, money, help, question, tour; otherwise the
    /// state is reset. When none of these apply, the exit window opens.
    /// </summary>
    private void PressBackButton()
    {
        if (presentation.IsTeacher())
        {
            if (Application.loadedLevelName == "loadPresentation" || Application.loadedLevelName == "loadPresentationFindFile")
            {
                Application.LoadLevel("teacherKey");
                return;
            }
        }
        if (presentation.IsTeacher())
        {
            if (Application.loadedLevelName == "teacherKey" || Application.loadedLevelName == "teacherKeySkipToPPT")
            {
                presentationLeftPanel.bActHelp = false;
                presentationLeftPanel.bActMoney = false;
                return;
            }
        }

        // The stored action runs once and is cleared, so a second press falls through to the
        // checks below.
        if (false == ReferenceEquals(presentation.androidBackButtonPopupWndAction, null))
        {
            presentation.androidBackButtonPopupWndAction();
            presentation.androidBackButtonPopupWndAction = null;
            return;
        }

        if (ShowBackBtn())
        {
            if (presentationLeftPanel.bActRating)
            {
                presentationLeftPanel.bActRating = false;
            }
            else if (presentationLeftPanel.bActMoney)
            {
                presentationLeftPanel.bActMoney = false;
            }
            else if (presentationLeftPanel.bActHelp)
            {
                // Help closes in steps: the static screen first, then the moving one, and only
                // then help mode itself.
                if (HelpStartScreen.GetHelpStaticVisibility())
                {
                    HelpStartScreen.SetHelpStaticVisibility(false);
                } 
                else if (HelpStartScreen.GetHelpMovingVisibility())
                {
                    HelpStartScreen.SetHelpMovingVisibility(false);
                } 
                else
                {
                    presentationLeftPanel.bActHelp = false;
                }
            }
            else
                if (presentationLeftPanel.bActQuestion)
                {
                    presentationLeftPanel.bActQuestion = false;
                    presentation.state = presentation.TEACHER_START_STATE;

                    // Leaving question mode turns drawing back on for the TouchDrawerTeacher on
                    // the touchDraw object.
                    GameObject.Find("touchDraw").GetComponent<TouchDrawerTeacher>().SetEnabled(true); 
                }
                else if (m_tour.Visible)
                {
                    m_tour.Hide();
                }
                else
                {
                    presentation.state = presentation.TEACHER_START_STATE;
                    presentationLeftPanel.bActQuestion = false;
                }

            // Runs after whichever layer was closed, so the current slide path is sent to the test
            // session again.
            Participator.Instance.GetTestsSession().SendShowSlide(presentation.currentSlidePath);
            return;
        }

        ExitWnd.Instance.Show();
    }

    private void InitStyles()
    {
        // Each style is built only while its field is null, so calling InitStyles every frame
        // costs just these checks after the first call.
        if (m_joinBtnStyle == null)
        {
            m_joinBtnStyle = GlobalManager.CreateButtonStyle(
                Resources.Load<Font>("common/font/HelveticaNeueCyr-Thin"),
                18,
                new Color32(0, 0, 0, 0xff),
                Resources.Load<Texture2D>("Teacher/img/login/b_join"),
                TextAnchor.MiddleCenter,
                scl);
        }

        if (m_keyStrLabelStyle == null)
        {
            m_keyStrLabelStyle = GlobalManager.CreateLabelStyle(
                Resources.Load<Font>("common/font/HelveticaNeueCyr-Medium"),
                22,
                new Color32(70, 175, 237, 0xff),
                TextAnchor.MiddleCenter,
                scl);
        }

        if (m_studentCountStyle == null)
        {
            m_studentCountStyle = GlobalManager.CreateLabelStyle(
                Resources.Load<Font>("common/font/HelveticaNeueCyr-Medium"),
                22,
                new Color32(70, 175, 237, 0xff),
                TextAnchor.LowerCenter,
                scl);
        }

        if (m_skipBtnStyle == null)
        {
            m_skipBtnStyle = GlobalManager.CreateButtonStyle(
                Resources.Load<Font>("common/font/HelveticaNeueCyr-Thin"),
                22,
                new Color32(0, 0, 0, 0xff),
                null,
                TextAnchor.MiddleCenter,
                scl);
        }

        if (m_topLabelStyle == null)
        {
            m_topLabelStyle = GlobalManager.CreateButtonStyle(
                Resources.Load<Font>("common/font/HelveticaNeueCyr-Thin"),
                24,
                new Color32(0, 0, 0, 0xff),
                null,
                TextAnchor.MiddleCenter,
                scl);
        }
    }
   
    private void DrawTeacherStartScene()
    {
        // The grey background covers everything below the bar, except when money or help is open.
        if (!(presentationLeftPanel.bActMoney || presentationLeftPanel.bActHelp))
        {
            m_backBox.DrawBox(
                new Rect(0, GeTopPanelHeight(), Screen.width, Screen.height),
                new Color32(229, 229, 229, 0xff));
        }

        m_leftMenu.Draw();

        GUI.Label(presentNameRect, "Lecture Racing", m_topLabelStyle);

        // Puts the logo just left of the centred title: with a 1024-wide screen and a 200-wide
        // title, half is 100, so x = 512 - 100 - icon width.
        float appTextWidthHalf = m_topLabelStyle.CalcSize(new GUIContent("Lecture Racing")).x / 2.0f;
        m_appIconRect.x = (Screen.width / 2.0f) - appTextWidthHalf - m_appIconRect.width;

        m_iconImg.DrawImage(m_appIconRect, "Teacher/img/login/logo");

        DrawTeacherCommon();

        // During the tour or with money or help open, the load and join buttons are hidden; the
        // back button appears only for money or help.
        if (m_tour.Visible || presentationLeftPanel.bActMoney || presentationLeftPanel.bActHelp)
        {
            if (presentationLeftPanel.bActMoney || presentationLeftPanel.bActHelp)
            {
                if (m_backBtn.DrawButton(m_backButtonRect, "Teacher/img/login/b_back"))
                {
                    PressBackButton();
                }
            }
        }
        else
        {
            if (m_loadPresentBtn.DrawButton(m_loadPresetnBtnRect, "Teacher/img/login/b_add"))
            {
                m_leftMenu.Visible = true;
            }

            if (m_joinLessonBtn.DrawButton(m_joinBtnRect, Translate.Instance.T("Join"), m_joinBtnStyle))
            {
                // The Join press is passed to the teacherKey controller on the Main Camera, if it
                // has one.
                teacherKey tKeyClass = GameObject.Find("Main Camera").GetComponent<teacherKey>();

                if (tKeyClass != null)
                    tKeyClass.JoinPressed();    
            }
        }
    }
    
    private void DrawTeacherCommon()
    {
        // The settings menu is offered only in presentationScene and not during the tour; during
        // the tour, the tour and its Skip button are drawn instead.
        if (!m_tour.Visible)
        {
            if (Application.loadedLevelName == "presentationScene")
            {
                if (m_rightMenuBtn.DrawButton(m_rightMenuRect, "Teacher/img/login/b_settings"))
                {
                    m_rightMenu.Visible = true;
                }

                m_rightMenu.Draw();
            }
        }
        else
        {
            m_tour.Draw();

            if (m_skipBtn.DrawButton(m_skipBtnRect, Translate.Instance.T("Skip Tour"), m_skipBtnStyle))
            {
                m_tour.Hide();
            }
        }
    }

    private void DrawTeacherWorkScene()
    {
        // Stays empty when there is no key, so the key label draws nothing.
        string teacherKeyStr = "";

        if (presentation.key != string.Empty)
            teacherKeyStr = Translate.Instance.T("Pin") + ": <b>" + presentation.key + "</b>";
            
        // The back or exit button share one rect and both lead to PressBackButton, which decides
        // what the press does.
        if (ShowBackBtn())
        {
            if (m_backBtn.DrawButton(m_backButtonRect, "Teacher/img/login/b_back"))
            {
                PressBackButton();
            }
        }
        else
        {
            if (m_exitBtn.DrawButton(m_backButtonRect, "Teacher/img/login/b_exit"))
            {
                PressBackButton();
            }
        }

        if (CanShowTopLabel() && !m_tour.Visible)
        {
            GUI.Label(txKeyTeacher, teacherKeyStr, m_keyStrLabelStyle);
        }

        DrawTeacherCommon();
    }

    protected void OnGUI()
    {
        InitStyles();
        // if no topPanel
        if (CanShowTopPanel() == false)
            return;

        // The key scenes get the start-screen layout; every other teacher scene gets the
        // work-scene controls further down.
        bool isTeacherStartedScreen = (Application.loadedLevelName == "teacherKey" || Application.loadedLevelName == "teacherKeySkipToPPT");

        m_topBgImg.DrawImage(rectTopBox, "Teacher/img/login/top_bg");

        if (CanShowTopLabel() && !m_tour.Visible)
        {
            GUI.Label(presentNameRect, Translate.Instance.T("Presentation: ") + "<b>" + GlobalManager.InscribeString(presentation.presentationName, 28) + "</b>", m_topLabelStyle);

                // Centres the icon vertically in the bar, then raises it by 2 scaled units.
                m_studentsCountImgRect.y = rectTopBox.height / 2 - m_studentsCountImgRect.height / 2 - scl.GetScaleH(2, false);
                GUI.DrawTexture(m_studentsCountImgRect, m_studentCountImgTex);

                // Places the count just right of the icon: its right edge, minus 5, plus 5 scaled
                // units.
                labelCountStudentRect.x = m_studentsCountImgRect.x + m_studentsCountImgRect.width - 5 + scl.GetScaleW(5, false);

                // Measured from the count plus a space; for 7 it measures "7 ", while the "00"
                // format draws "07".
                labelCountStudentRect.width = m_topLabelStyle.CalcSize(new GUIContent(presentation.totalStudentsCount + " ")).x;
                labelCountStudentRect.height = m_topLabelStyle.CalcSize(new GUIContent(presentation.totalStudentsCount + " ")).y;
                labelCountStudentRect.y = rectTopBox.height / 2 - labelCountStudentRect.height / 2;
                GUI.Label(labelCountStudentRect, presentation.totalStudentsCount.ToString("00"), m_studentCountStyle);
        }
        else
        {
            // Fallback titles when the name label is hidden: the app name for the projector, then
            // the expired-tariff notice or teacher screens.
            if (presentation.IsProjector())
            {
                GUI.Label(presentNameRect, "Lecture Racing", m_topLabelStyle);
            }

            if (presentation.bTrialOver)
            {
                GUI.Label(presentNameRect, Translate.Instance.T("Tariff expired"), m_topLabelStyle);
            }
            else
            {
                if (presentation.IsTeacher())
                {
                    if (isTeacherStartedScreen)
                    {
                        DrawTeacherStartScene();
                    }
                    else if (Application.loadedLevelName == "loadPresentation" || Application.loadedLevelName == "loadPresentationFindFile")
                    {
                        GUI.Label(presentNameRect, Translate.Instance.T("Upload the presentation"), m_topLabelStyle);
                    }
                }
            }
        }

        // Teacher controls are drawn in every non-key scene, including the load scenes, regardless
        // of the label branch above.
        if (!isTeacherStartedScreen && presentation.IsTeacher())
        {
            DrawTeacherWorkScene();
        }

        // The counter shows GetSlideNumber against slideCount, and only when there is at least one
        // slide.
        if (CanShowTopLabel() && !m_tour.Visible && presentation.slideCount > 0)
        {
            GUI.Label(rectTxtSlide, Translate.Instance.T("Slide") + ": <b>" + presentation.GetSlideNumber() + " " + Translate.Instance.T("of") + " " + presentation.slideCount + "</b>", m_skipBtnStyle);
        }

        // ExitWnd is drawn last so it lies over the rest of the bar.
        DrawExitWnd();
    }
    
    private void DrawExitWnd()
    {
        // The projector gets a back button in the rating state and an exit button otherwise; both
        // open ExitWnd.
        if (presentation.IsProjector())
        {
            if (presentation.state == presentation.PROJECTOR_SHOW_RATING_STATE)
            {
                if (m_backBtn.DrawButton(m_backButtonRect, "Teacher/img/login/b_back"))
                {
                    ExitWnd.Instance.Show();
                }
            }
            else
            {
                if (m_exitBtn.DrawButton(m_backButtonRect, "Teacher/img/login/b_exit"))
                {
                    ExitWnd.Instance.Show();
                }
            }
        }

        // Runs every frame for every role, so the window can draw whenever it was shown.
        ExitWnd.Instance.OnGUI();
    }

    public void PopupLeftMenuSelected(int anItemNum)
    {
        // Closes the menu, then passes the item number to the teacherKey controller on the Main
        // Camera, if it has one.
        m_leftMenu.Visible = false;
        teacherKey tKeyClass = GameObject.Find("Main Camera").GetComponent<teacherKey>();

        if (tKeyClass != null)
            tKeyClass.PopupLeftMenuSelected(anItemNum);
    }

    protected void PopupRightMenuSelected(int anItemNum)
    {
        m_rightMenu.Visible = false;

        // Item 0 shows the tour and item 1 turns help on; any other number only closes the menu.
        if (anItemNum == 0)
        {
            m_tour.Show();
        }
        else if (anItemNum == 1)
        {
            presentationLeftPanel.bActHelp = true;            
        }
    }

    /// <summary>
    /// Lets other components check the tour state, which the back-button logic also depends on.
    /// </summary>
    public bool TourIsVisible()
    {
        return m_tour.Visible;
    }
}
