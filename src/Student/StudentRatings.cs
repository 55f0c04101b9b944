/*
 * Draws the student's ratings screen on top of the shared rating logic in RatingsBase. Start fixes
 * the scaler and exit window, then lets the base start, then applies the student layout.
 * GuiCorrector fills every rectangle, size and font size the base reads, and then hands over to
 * the base. Update keeps the network-driven singletons ticking once a participator exists. OnGUI
 * draws the ratings only in the student rating state, and toggles a scene line texture so that it
 * never overlaps them.
 */
using Assets.common;
using Assets.Teacher.scripts;

using UnityEngine;
using Assets.common.draw;

namespace Assets.Student
{
    public class StudentRatings : RatingsBase
    {
        GameObject _verticalLine;

        /// <summary>
        /// The scaler must be assigned before ExitWnd.Init and before any layout code, because all
        /// of them use m_slcr. The back-button skin is loaded before base.Start so the base can use
        /// it.
        /// </summary>
        protected override void Start()
        {
            m_slcr = ScaleCoordinates.Instance; 
            ExitWnd.Instance.Init(m_slcr);
            BackButtonSkin = Resources.Load <GUISkin>("common/skins/rating/BackButtonSkin");
            base.Start();
           
            GuiCorrector();
            // The alpha button is shaped after GuiCorrector has run. It takes the race tab's width
            // and a top-anchored height of 60 scaled units, just below the top edge.
            m_rectAlphaBtn.width = m_raceQuestionRect.width;
			m_rectAlphaBtn.height = m_slcr.GetScaleY (ANCHOR.TOP, 60);
			m_rectAlphaBtn.y = 1;

            // The line can be absent from the scene, which is why OnGUI checks it for null before
            // each use.
            _verticalLine = GameObject.Find("verticalLine");
        }

        /// <summary>
        /// Sets the student layout in unscaled reference units and scaled values, then calls the
        /// base version last so that it sees all of them.
        /// </summary>
        protected override void GuiCorrector()
        {
            // The three question tabs sit side by side, 147 wide with a 1-unit gap: race spans
            // 347–494, common 495–642 and last starts at 643.
            m_raceQuestionRect = new Rect(347, 15, 147, 36);
            m_lastQuestionRect = new Rect(643, 15, 147, 36);
            m_commonQuestionRect = new Rect(495, 15, 147, 36);
            m_ratingGroup = new Rect(0, 97, 800, 380);
            m_backButtonRect = new Rect(0, 0, 65, 65);
            m_placesPlaceRect = new Rect(2, 70, 65, 25);
            m_placesNameRect = new Rect(68, 70, 253, 25);
            m_placesLineRect = new Rect(0, 65, 800, 1);
            m_placesScoreRect = new Rect(325, 70, 64, 25);
            m_placesAchRect = new Rect(399, 70, 167, 25);
            m_questioningResultsRect = new Rect(100, 5, 185, 55);
            m_progressBarRect = new Rect(0,420,800,60);
            m_numberOfPlaces = 0;
            m_flagRect = new Rect(32, 55, 30, 30);
            m_finishRect = new Rect(757, 58, 30, 30);
            m_horizLineRect = new Rect(0, 86, 723, 2);
            m_vertLineRect = new Rect(93, 77, 2, 10);

            m_raceRect = new Rect(0, 118, 800, 293);
            m_unitRect = new Rect(0,0,63,51);

            m_raceStatRect = new Rect(0,443,800,25);
            m_unitStatRect = new Rect(0,0,36,29);

            m_nameRect = new Rect (0, 0, 93, 20);

            // Widths, heights and offsets are converted here, once, through the scaler rather than
            // per frame; X/Y values are anchored to the left/top edges.
            m_questionH = m_slcr.GetScaleH(66, true);
            m_questionW = m_slcr.GetScaleW(53, true);

            PLACE_STRING_LENGHT = m_slcr.GetScaleW(70, true);
            m_orange60 = m_slcr.GetScaleW(66, true);
            m_medalW = m_slcr.GetScaleW(51, true);
            m_medalDw = m_slcr.GetScaleW(7, true);
            m_medalH = m_slcr.GetScaleH(53, true);
            RESULT_TITLE_W = m_slcr.GetScaleW(64, true);
            m_numberRectX = m_slcr.GetScaleX(ANCHOR.LEFT, 578);
            m_numberRectX1 = m_slcr.GetScaleX(ANCHOR.LEFT, 220);
            m_numberRectY = m_slcr.GetScaleY(ANCHOR.TOP, 70);
            m_numberRectWidth = m_slcr.GetScaleW(220, false);
            m_numberRectHeight = m_slcr.GetScaleH(25, false);
            m_labelScrollRectX2 = m_slcr.GetScaleX(ANCHOR.LEFT, 325);
            m_labelMedalScrollRectX = m_slcr.GetScaleX(ANCHOR.LEFT, 398);
            m_lineRectHeight = m_slcr.GetScaleH(66, false);
            m_medalNumberRadius = m_slcr.GetScaleH(15, false);

            // The second argument is the font size passed to the scaler for each skin's style.
            m_slcr.ScaledStyle(PlacesTopSkin.label, 18);
            m_slcr.ScaledStyle(ScrollRatingPlaceSkin.label, 45);
            m_slcr.ScaledStyle(ScrollRatingNameSkin.label, 28);
            m_slcr.ScaledStyle(ScrollRatingScoreSkin.label, 45);
            m_slcr.ScaledStyle(ScrollRatingNameSkinAct.label, 28);
            m_slcr.ScaledStyle(ScrollRatingScoreSkinAct.label, 45);
            m_slcr.ScaledStyle(ScrollRatingPlaceSkinAct.label, 45);
            m_slcr.ScaledStyle(CommonQuestionSkin.button, 16);
            m_slcr.ScaledStyle(CommonQuestionActSkin.button, 16);
            m_slcr.ScaledStyle(medalSkin.box, 16);
            m_slcr.ScaledStyle(QuestioningResultSkin.label, 37);
            m_slcr.ScaledStyle(RightSkin.label, 0);
            m_slcr.ScaledStyle(WrongSkin.label, 0);
            m_slcr.ScaledStyle(ButtonSkin.button, 0);
            m_slcr.ScaledStyle(PlacesTopSkinSmall.label, 12);

            m_slcr.ScaledStyle(stepSkin.label, 30);
            m_slcr.ScaledStyle(inactiveStepSkin.label, 30);
            m_slcr.ScaledStyle(unitNumberSkin.label, 24);
            m_slcr.ScaledStyle(unitNameSkin.label, 18);
            base.GuiCorrector();
        }

        protected override void Update()
        {
            base.Update();
            // Participator, key and binary-state updates are skipped until login has produced a
            // participator.
            if (Login.participator != null)
            {
                Login.participator.Update();
                KeyClosedHandler.Instance.Update();
                BinaryStateManager.Instance.Update();
            }
        }

        protected override void OnGUI()
        {
            // In the rating state the vertical line is hidden and the base draws the ratings; in
            // any other state the line is shown again and nothing else is drawn.
            if (Assets.Teacher.scripts.presentation.state == presentation.STUDENT_SHOW_RATING_STATE)
            {
                if (_verticalLine != null)
                {
                    _verticalLine.GetComponent<GUITexture>().enabled = false;
                }
                base.OnGUI();
            }
            else
            {
                if (_verticalLine != null)
                {
                    _verticalLine.GetComponent<GUITexture>().enabled = true;
                }
            }
        }
    }
}
