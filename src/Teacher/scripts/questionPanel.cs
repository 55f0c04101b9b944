/*
 * Draws the teacher's bottom row of five quiz-stage buttons over a white background strip. Start
 * scales the button rectangles, two button styles and the "horizontalLine" object. On each OnGUI
 * pass the strip is sized from that object's pixel inset, and nothing is drawn while a left-panel
 * tab is active. Which button gets guiSkinBtn12 depends on presentation.state, and the others get
 * guiSkinBtn11. The start-state row is drawn even while a modal window is displayed. Rows for the
 * later states are skipped in that case.
 */
using UnityEngine;
using Assets.common;
using SmartLocalization;
using Assets.Teacher.scripts;

namespace Assets.Teacher.scripts
{
    public class questionPanel : MonoBehaviour
    {
        public GUISkin guiSkinBtn11 = null;
        public GUISkin guiSkinBtn12 = null;

        /// <summary>
        /// Built lazily by InitStyles; null means it has not been created yet.
        /// </summary>
        private GUIStyle m_fonStyle = null;
        ScaleCoordinates2 scl;
 
        /// <summary>
        /// Recomputed on every OnGUI pass from the line object and the left panel width.
        /// </summary>
        Rect rectBack = new Rect(0f, 0f, 0f, 0f);

        /// <summary>
        /// Buttons are 142 wide and start 150 apart (140, 290, 440, 590, 740), leaving an 8-unit
        /// gap between neighbours.
        /// </summary>
        Rect rectBtnPodgotovka = new Rect(140, 684, 142, 75);
        Rect rectBtnOpros = new Rect(290, 684, 142, 75);
        Rect rectBtnProverka = new Rect(440, 684, 142, 75);
        Rect rectBtnResult = new Rect(590, 684, 142, 75);
        Rect rectBtnRating = new Rect(740, 684, 142, 75);

        void Start()
        {
            scl = ScaleCoordinates2.Instance;

            // Reset so InitStyles creates the white style on the first OnGUI pass.
            m_fonStyle = null;

            GuiCorector();
        }
    
        void GuiCorector()
        {
            // Each rectangle is scaled in place using the left and bottom anchors.
            scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.BOTTOM, ref rectBtnPodgotovka);
            scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.BOTTOM, ref rectBtnOpros);
            scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.BOTTOM, ref rectBtnProverka);
            scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.BOTTOM, ref rectBtnResult);
            scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.BOTTOM, ref rectBtnRating);

            // Right padding takes the left-anchored scaled X of 18. It is set before ScaledStyle
            // runs on the same style.
            guiSkinBtn11.button.padding.right = scl.GetScaleX(ANCHOR.LEFT, 18);
            
            scl.ScaledStyle(guiSkinBtn11.button, 20);
            scl.ScaledStyle(guiSkinBtn12.button, 20);

            scl.ScaleObject("horizontalLine", false, ANCHOR.LEFT, ANCHOR.BOTTOM);
        }

        void InitStyles()
        {
            if (m_fonStyle == null)
            {
                // Created only once; later passes reuse the same style.
                m_fonStyle = GlobalManager.CreateBoxColorStyle(new Color32(255, 255, 255, 255));
            }
        }

        void OnGUI()
        {
            InitStyles();
 
            // Looked up on every OnGUI call. If no object has this name, obj is null and the next
            // statement throws.
            GameObject obj = GameObject.Find("horizontalLine");

            // The strip runs from the left panel's right edge to the screen's right edge, with
            // height equal to the line's inset y, measured from the bottom. Example: with a screen
            // height of 768 and an inset y of 93, the strip starts at y 675 and is 93 high.
            rectBack = new Rect(
                presentationLeftPanel.GetLeftPanelScaledWidth(),
                Screen.height - obj.GetComponent<GUITexture>().pixelInset.y,
                Screen.width - presentationLeftPanel.GetLeftPanelScaledWidth(),
                obj.GetComponent<GUITexture>().pixelInset.y);

            // Returns before drawing anything while any left-panel tab is active, although
            // rectBack has already been updated.
            if (presentationLeftPanel.bActHelp ||
                presentationLeftPanel.bActMoney ||
                presentationLeftPanel.bActRating ||
                presentationLeftPanel.bActTour)
                return;

            // fon
            if (presentation.state != presentation.TEACHER_QUESTION_SHOW_RATING_STATE && presentation.state != presentation.TEACHER_STICKERS_BOARD_SHOW_STATE && presentation.state != presentation.TEACHER_MESSAGES_SHOW_STATE)
            {
                // Drawn in every state except rating, stickers board and messages.
                GUI.Box(rectBack, string.Empty, m_fonStyle);
            }
            // These buttons are drawn before the modal check, so they stay visible under a modal
            // window. Their click results are ignored.
            if (presentation.state == presentation.TEACHER_QUESTION_START_STATE)
            {
                GUI.Button(rectBtnPodgotovka, Translate.Instance.T("Quizcreation1") + "\n" + Translate.Instance.T("Quizcreation2"), guiSkinBtn12.button);
                GUI.Button(rectBtnOpros, Translate.Instance.T("Quiz"), guiSkinBtn11.button);
                GUI.Button(rectBtnProverka, Translate.Instance.T("Check"), guiSkinBtn11.button);
                GUI.Button(rectBtnResult, Translate.Instance.T("Results"), guiSkinBtn11.button);
                GUI.Button(rectBtnRating, Translate.Instance.T("Rating"), guiSkinBtn11.button);
            }
                      
            // From here on, the state rows are hidden while the teacher app shows a modal window.
            if (presentation.isTeachersAppModalWindowDisplaying)
            {
                return;
            }

            // In this state Quiz uses guiSkinBtn12. Each click branch below is empty, so pressing
            // a button changes nothing in this script.
            if (presentation.state == presentation.TEACHER_QUESTION_STATE)
            {
                if (GUI.Button(rectBtnPodgotovka, Translate.Instance.T("Quizcreation1") + "\n" + Translate.Instance.T("Quizcreation2"), guiSkinBtn11.button))
                {

                }
                if (GUI.Button(rectBtnOpros, Translate.Instance.T("Quiz"), guiSkinBtn12.button))
                {

                }
                if (GUI.Button(rectBtnProverka, Translate.Instance.T("Check"), guiSkinBtn11.button))
                {

                }
                if (GUI.Button(rectBtnResult, Translate.Instance.T("Results"), guiSkinBtn11.button))
                {

                }
                if (GUI.Button(rectBtnRating, Translate.Instance.T("Rating"), guiSkinBtn11.button))
                {

                }
            }

            // In this state Check uses guiSkinBtn12.
            if (presentation.state == presentation.TEACHER_QUESTION_END_STATE)
            {
                if (GUI.Button(rectBtnPodgotovka, Translate.Instance.T("Quizcreation1") + "\n" + Translate.Instance.T("Quizcreation2"), guiSkinBtn11.button))
                {

                }
                if (GUI.Button(rectBtnOpros, Translate.Instance.T("Quiz"),  guiSkinBtn11.button))
                {

                }
                if (GUI.Button(rectBtnProverka, Translate.Instance.T("Check"), guiSkinBtn12.button))
                {

                }
                if (GUI.Button(rectBtnResult, Translate.Instance.T("Results"), guiSkinBtn11.button))
                {

                }
                if (GUI.Button(rectBtnRating, Translate.Instance.T("Rating"), guiSkinBtn11.button))
                {

                }
            }

            // In this state Results uses guiSkinBtn12.
            if (presentation.state == presentation.TEACHER_QUESTION_SHOW_RESULT_STATE)
            {
                if (GUI.Button(rectBtnPodgotovka, Translate.Instance.T("Quizcreation1") + "\n" + Translate.Instance.T("Quizcreation2"), guiSkinBtn11.button))
                {

                }
                if (GUI.Button(rectBtnOpros, Translate.Instance.T("Quiz"), guiSkinBtn11.button))
                {

                }
                if (GUI.Button(rectBtnProverka, Translate.Instance.T("Check"), guiSkinBtn11.button))
                {

                }
                if (GUI.Button(rectBtnResult, Translate.Instance.T("Results"), guiSkinBtn12.button))
                {

                }
                if (GUI.Button(rectBtnRating, Translate.Instance.T("Rating"), guiSkinBtn11.button))
                {

                }
            }

            // In this state Rating uses guiSkinBtn12, and the background strip is not drawn.
            if (presentation.state == presentation.TEACHER_QUESTION_SHOW_RATING_STATE)
            {
                if (GUI.Button(rectBtnPodgotovka, Translate.Instance.T("Quizcreation1") + "\n" + Translate.Instance.T("Quizcreation2"), guiSkinBtn11.button))
                {

                }
                if (GUI.Button(rectBtnOpros, Translate.Instance.T("Quiz"), guiSkinBtn11.button))
                {

                }
                if (GUI.Button(rectBtnProverka, Translate.Instance.T("Check"), guiSkinBtn11.button))
                {

                }
                if (GUI.Button(rectBtnResult, Translate.Instance.T("Results"), guiSkinBtn11.button))
                {

                }
                if (GUI.Button(rectBtnRating, Translate.Instance.T("Rating"), guiSkinBtn12.button))
                {

                }
            }
        }
    }
}
