/*
 * Shows the help selection screen while help mode is on in presentationLeftPanel and the moving
 * help is off. The "process" button starts the moving Help component. Teachers also get an
 * "interface" button that shows a full-screen static image, and students get a back button that
 * leaves help mode. Both roles get a site button and a store button for the other role's app. The
 * visibility flags and the Help reference are static, so the static getters and setters work from
 * anywhere once an instance has run Init. Init builds the rectangles in reference units per role
 * and then scales them; OnGUI creates the styles lazily.
 */
using UnityEngine;
using System;
using SmartLocalization;
using Assets.common;
using Assets.common.draw;
using AssemblyCSharp;

namespace Assets.Teacher.scripts
{
    public class HelpStartScreen : MonoBehaviour
    {
        ScaleCoordinates2 scl;

        /// <summary>
        /// Assigned only in Init; the static SetHelpMovingVisibility dereferences it, so it needs
        /// an instance to have started first.
        /// </summary>
        static Help  m_help;

        /// <summary>
        /// Raw flags; the getters also require presentationLeftPanel.bActHelp, so both read false
        /// whenever help mode is off.
        /// </summary>
        static bool bActHelpStatic;
        static bool bActHelpMoving;

        // Rect-ы помощи при статическом объяснении
        private Rect backButtonRect;
        private Rect backStaticButtonRect;
        private Rect fullScreenRect;

        // Rect-ы помощи при динамическом объяснении
        private Rect staticRatingButtonRect;
        private Rect movingRatingButtonRect;

        private Rect labelTopLeftRect;
        private Rect labelTopRightRect;
        private Rect labelBottomLeftRect;
        private Rect labelBottomRightRect;

        private Rect m_siteBtnRect;
        private Rect m_applicationBtnRect;
        private Rect m_studentBackRect;

        private int buttonsHeight;
        private int buttonsWidth;
        private int buttonsY;
        private int firstButtonX;
        private int buttonsXDelta;
        private int labelsHeight;

        private Texture2D staticHelpTex;
        private GUISkin backStaticButtonSkin;
        private GUISkin helpSkin1;
        private GUISkin helpSkin2;

        private Texture2D helpButtonTexture1;
        private Texture2D helpButtonTexture2;

        private Texture2D m_appIconTex;

        private GUIStyle helpButtonStyle1;
        private GUIStyle helpButtonStyle2;
        private GUIStyle helpFullScreenStyle;

        private GUIStyle m_siteBtnStyle;
        private GUIStyle m_applicationBtnStyle;
        private GUIStyle m_applicationLabelStyle;
        private GUIStyle m_studentBackStyle;

        private GUIButton m_siteBtn;
        private GUIButton m_applicationBtn;
        // Use this for initialization
        void Start()
        {
            Init();
        }

        public static bool GetHelpStaticVisibility()
        {
            return (presentationLeftPanel.bActHelp && bActHelpStatic);
        }

        public static bool GetHelpMovingVisibility()
        {
            return (presentationLeftPanel.bActHelp && bActHelpMoving);
        }

        public static void SetHelpStaticVisibility(bool aVisibility)
        {
            bActHelpStatic = aVisibility;
        }

        /// <summary>
        /// Instance wrapper around the static setter, to hide the moving help.
        /// </summary>
        public void HideHelpMoving()
        {
            SetHelpMovingVisibility(false);
        }


        /// <summary>
        /// Keeps the flag and Help.isVisible in step. PrepareForShow is called only when showing,
        /// not when hiding.
        /// </summary>
        public static void SetHelpMovingVisibility(bool aVisibility)
        {
            bActHelpMoving = aVisibility;
            m_help.isVisible = aVisibility;
            if (bActHelpMoving == true)
            {
                m_help.PrepareForShow();
            }
        }

        private void Init()
        {
            scl = ScaleCoordinates2.Instance;

            // Tries the lowercase object name first and falls back to the capitalized one;
            // GetComponent below needs one of them to exist.
            GameObject helpObject = GameObject.Find("help");
            if(!helpObject)
            {
                helpObject = GameObject.Find("Help");
            }
            m_help = helpObject.GetComponent<Help>();

            // The teacher and student layouts use different button sizes and positions, given in
            // reference units before scaling.
            if (presentation.IsTeacher())
            {
                buttonsHeight = 280;
                buttonsWidth = 375;
                firstButtonX = 65;
                buttonsY = 200;
            }
            else
            {
                buttonsHeight = 350;
                buttonsWidth = 465;
                firstButtonX = 264;
                buttonsY = 80;
            }
            
            buttonsXDelta = 140;
            labelsHeight = 100;

            // The process button is on the left, and the interface button sits to its right after
            // a 140-unit gap. For the teacher that is x = 65 + 375 + 140 = 580.
            movingRatingButtonRect = new Rect(firstButtonX, buttonsY, buttonsWidth, buttonsHeight);
            staticRatingButtonRect = new Rect(firstButtonX + buttonsWidth + buttonsXDelta, buttonsY, buttonsWidth, buttonsHeight);

            // Labels are 100 units high, placed just above and just below each button. For the
            // teacher, top labels start at y = 100 and bottom labels at y = 480.
            labelTopLeftRect = new Rect(movingRatingButtonRect.x, movingRatingButtonRect.y - labelsHeight, movingRatingButtonRect.width, labelsHeight);
            labelTopRightRect = new Rect(staticRatingButtonRect.x, staticRatingButtonRect.y - labelsHeight, staticRatingButtonRect.width, labelsHeight);

			labelBottomLeftRect = new Rect(movingRatingButtonRect.x, movingRatingButtonRect.y + movingRatingButtonRect.height, movingRatingButtonRect.width, labelsHeight);
			labelBottomRightRect = new Rect(staticRatingButtonRect.x, staticRatingButtonRect.y + staticRatingButtonRect.height, staticRatingButtonRect.width, labelsHeight);

            m_studentBackRect = new Rect(0, 0, 100, 106);

            backStaticButtonRect = new Rect(362, 344, 300, 80);

            // The full-screen rectangle uses real screen pixels and is not scaled.
            fullScreenRect = new Rect(0, 0, Screen.width, Screen.height);

            // Resource paths go through Translate, so each language can load its own images.
            staticHelpTex = Resources.Load(Translate.Instance.T("Teacher/img/help/interface_big"), typeof(Texture2D)) as Texture2D;
            backStaticButtonSkin = Resources.Load("Student/skins/GUISkinBtn", typeof(GUISkin)) as GUISkin;
            helpSkin1 = Resources.Load("Teacher/skins/helpSkin1", typeof(GUISkin)) as GUISkin;
            helpSkin2 = Resources.Load("Teacher/skins/helpSkin2", typeof(GUISkin)) as GUISkin;

            helpButtonTexture1 = Resources.Load(Translate.Instance.T("Teacher/img/help/process"), typeof(Texture2D)) as Texture2D;
            helpButtonTexture2 = Resources.Load(Translate.Instance.T("Teacher/img/help/interface"), typeof(Texture2D)) as Texture2D;
            // The icon belongs to the other role's app, matching the store button it decorates.
            String appIconStr = presentation.IsTeacher() ? "Student/img/Icon-72@2x" : "Teacher/img/Icon-72@2x";
            m_appIconTex = Resources.Load(Translate.Instance.T(appIconStr), typeof(Texture2D)) as Texture2D;

            // Runs after all reference rectangles exist and before the teacher branch copies the
            // button rectangles, so the copies are already scaled.
            GuiCorector();

            if (presentation.IsTeacher())
            {
                // The teacher's site and store buttons reuse the scaled x and width of the two
                // help buttons. They take a bottom-anchored y from 604 and a scaled height of 70.
                m_siteBtnRect = new Rect(movingRatingButtonRect);
                m_applicationBtnRect = new Rect(staticRatingButtonRect);
                float yCoord = scl.GetScaleY(ANCHOR.BOTTOM, 604);
                m_siteBtnRect.y = m_applicationBtnRect.y = yCoord;

                yCoord = scl.GetScaleH(70, true);
                m_siteBtnRect.height = m_applicationBtnRect.height = yCoord;
            }
            else
            {
                // The student's store button has the same y, width and height as the site button,
                // offset to x = 530, before both are scaled.
                m_siteBtnRect = new Rect(20, 595, 470, 86);
                m_applicationBtnRect = new Rect(530, m_siteBtnRect.y, m_siteBtnRect.width, m_siteBtnRect.height);

                scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref m_siteBtnRect, true);
                scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref m_applicationBtnRect, true);

            }

            m_siteBtn = new GUIButton();
            m_applicationBtn = new GUIButton();
        }

        //изменяет от размеров экрана координаты top, left, width и height Rect при рисовании
        private void GuiCorector()
        {
            scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref staticRatingButtonRect, true);
            scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref movingRatingButtonRect, true);
            scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref backStaticButtonRect, true);

            scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref labelTopLeftRect, true);
            scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref labelTopRightRect, true);
            scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref labelBottomLeftRect, true);
            scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref labelBottomRightRect, true);

            scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref m_studentBackRect, true);

            scl.ScaledStyle(backStaticButtonSkin.button, 20);

            scl.ScaledStyle(helpSkin1.label, 36);
            scl.ScaledStyle(helpSkin2.label, 26);
        }

        /// <summary>
        /// Each style is created only while it is still null, so calling this every OnGUI builds
        /// them once.
        /// </summary>
        private void InitStyles()
        {
            if(m_siteBtnStyle == null)
            {
                m_siteBtnStyle = GlobalManager.CreateButtonStyle(Resources.Load<Font>("common/font/HelveticaNeueCyr-Light"),
                    26, new Color32(255, 255, 255, 255), Resources.Load<Texture2D>("Teacher/img/blueBtnTex"), TextAnchor.MiddleCenter, scl);
            }

            if (m_applicationBtnStyle == null)
            {
                m_applicationBtnStyle = GlobalManager.CreateButtonStyle(Resources.Load<Font>("common/font/HelveticaNeueCyr-Light"),
                    26, new Color32(255, 255, 255, 255), Resources.Load<Texture2D>("Teacher/img/blueBtnTex"), TextAnchor.MiddleCenter, scl);
            }

            if (m_applicationLabelStyle == null)
            {
                m_applicationLabelStyle = GlobalManager.CreateLabelStyle(Resources.Load<Font>("common/font/HelveticaNeueCyr-Light"),
                    26, new Color32(255, 255, 255, 255), TextAnchor.MiddleLeft, scl);
            }

            if(m_studentBackStyle == null)
            {
                m_studentBackStyle = GlobalManager.CreateButtonStyle(Resources.Load<Texture2D>("Student/img/b_logout"), new RectOffset(0, 0, 0, 0));
            }
        }

        /// <summary>
        /// The selection screen is hidden while the moving help runs or when help mode is off.
        /// </summary>
        private bool CanShowHelpSelect()
        {
            return !GetHelpMovingVisibility() && presentationLeftPanel.bActHelp;
        }
        //GUI.DrawTexture для отображения
        void OnGUI()
        {
            InitStyles();

            if (!CanShowHelpSelect())
            {
                return;
            }

            // Called on every GUI pass that reaches the selection screen, before anything is
            // drawn.
            m_help.ClearOnClose();

            if (GetHelpStaticVisibility())
            {
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), staticHelpTex);
                //пользователь кликает по выбранной кнопке, флаг помощи для данной кнопки переключается, тем самым закрывая Help.
                if (GUI.Button(fullScreenRect, string.Empty, new GUIStyle()) || GUI.Button(backStaticButtonRect, Translate.Instance.T("Close help window"), backStaticButtonSkin.button))
                {
                    bActHelpStatic = false;
                }
            }
            else
            {
                // Starts the moving help; on the next GUI pass CanShowHelpSelect fails, so this
                // screen stops drawing.
                if (GUI.Button(movingRatingButtonRect, helpButtonTexture1, new GUIStyle()))
                {
                    SetHelpMovingVisibility(true);
                }

                // Only teachers get the static interface help and the four labels. Students get a
                // back button instead, which turns off help mode entirely.
                if (presentation.IsTeacher())
                {
                    if (GUI.Button(staticRatingButtonRect, helpButtonTexture2, new GUIStyle()))
                    {
                        SetHelpStaticVisibility(true);
                    }

                    
                    GUI.Label(labelTopLeftRect, Translate.Instance.T("Process"), helpSkin1.label);
                    GUI.Label(labelTopRightRect, Translate.Instance.T("Interface"), helpSkin1.label);

					GUI.Label(labelBottomLeftRect, Translate.Instance.T("labelBottomLeftRect1") + "\n" + Translate.Instance.T("labelBottomLeftRect2"), helpSkin2.label);
					GUI.Label(labelBottomRightRect, Translate.Instance.T("labelBottomRightRect1") + "\n" + Translate.Instance.T("labelBottomRightRect2"), helpSkin2.label);
                }
                else
                {
                    if (GUI.Button(m_studentBackRect, string.Empty, m_studentBackStyle))
                    {
                        presentationLeftPanel.bActHelp = false;
                    }
                }

                if (m_siteBtn.DrawButton(m_siteBtnRect, Translate.Instance.T("www.LectureRacing.com"), m_siteBtnStyle))
                {
                    Application.OpenURL(Translate.Instance.T("http://www.lectureracing.com/?lang=en"));
                }

                // Opens the store page of the other role's app: teacher builds link to the student
                // app and student builds to the teacher app.
                if (m_applicationBtn.DrawButton(m_applicationBtnRect, string.Empty, m_applicationBtnStyle))
                {
                    if (presentation.IsTeacher())
                    {
                        Application.OpenURL(Translate.Instance.T("https://itunes.apple.com/us/app/lecture-racing.-student/id932339879?ls=1&mt=8"));
                    }
                    else
                    {
                        Application.OpenURL(Translate.Instance.T("https://itunes.apple.com/us/app/lecture-racing.-teacher/id927405291?ls=1&mt=8"));
                    }
                }

                // The icon is a square inset 3 pixels inside the store button, with side height −
                // 6; a 70-pixel-high button gets a 64×64 icon.
                Rect imgR = new Rect();
                imgR.x = m_applicationBtnRect.x + 3;
                imgR.y = m_applicationBtnRect.y + 3;
                imgR.height = m_applicationBtnRect.height - 6;
                imgR.width = m_applicationBtnRect.height - 6;

                GUI.DrawTexture(imgR, m_appIconTex);

                Rect applicationLabelRect = new Rect(m_applicationBtnRect);
                // The label starts a scaled 20 units to the right of the icon and keeps the
                // button's y and height.
                applicationLabelRect.x = imgR.x + imgR.width + scl.GetScaleW(20, true);
                String application = presentation.IsTeacher() == true ? "Application for student" : "Application for teacher";
                GUI.Label(applicationLabelRect, Translate.Instance.T(application), m_applicationLabelStyle);
            }
        }
    }
}
