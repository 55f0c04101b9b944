/*
 * Teacher-side rating screen built on RatingsBase. Start fetches the scaling singleton before base
 * startup, loads topBlueSkin, and then runs the layout. GuiCorrector sets fixed layout rectangles
 * on a 1024-wide grid, converts sizes and positions through ScaleCoordinates2, rescales the skin
 * styles, and calls base.GuiCorrector last. Update drives the logged-in participant and two shared
 * singletons each frame, but only once a participant exists. SendShowRaceStudent forwards the
 * selected student to the tests session for teachers only.
 */
using UnityEngine;
using Assets.common;
using Assets.common.draw;
using Assets.Student;
using SmartLocalization;
using AssemblyCSharp;

namespace Assets.Teacher.scripts
{
    public class Ratings : RatingsBase
    {
        protected override void Start()
        {
            // Assigned before base.Start so the scaler is already set for GuiCorrector and for
            // anything the base startup reaches.
            m_slcr = ScaleCoordinates2.Instance;

            base.Start();

            // This must load before GuiCorrector, which rescales topBlueSkin.label. If the load
            // returns null, that call throws.
            topBlueSkin = Resources.Load<GUISkin>("common/skins/rating/topBlueSkin");

            GuiCorrector();
        }

        protected override void GuiCorrector()
        {

            // These rectangles are plain layout units on a 1024-wide grid and are not passed
            // through m_slcr here. The values from the dashed line onward are.
            m_raceQuestionRect = new Rect(533, 52, 157, 36);
            m_lastQuestionRect = new Rect(851, 52, 157, 36);
            m_commonQuestionRect = new Rect(692, 52, 157, 36);
            m_lastAnswersRect = new Rect(853, 52, 157, 36);
            m_emailResultsRect = new Rect(956, 52, 50, 36);

            // The top is m_beginY + 45 in both cases, so the bottom edge does not depend on
            // m_beginY. For teachers it is 626 + 45 = 671, just above the progress bar at y 675.
            // For others it is 740 + 45 = 785.
            if (presentation.IsTeacher())
                m_ratingGroup = new Rect(0, m_beginY + 45, 1024, 626 - m_beginY);
            else
                m_ratingGroup = new Rect(0, m_beginY + 45, 1024, 740 - m_beginY);

            m_backButtonRect = new Rect(0, 0, 65, 65);
            m_placesPlaceRect = new Rect(0, m_beginY, 80, 45);
            m_placesNameRect = new Rect(80, m_beginY, 220, 45);
            m_placesLineRect = new Rect(0, m_beginY + 44, 1024, 1);
            m_placesScoreRect = new Rect(320, m_beginY, 70, 45);
            m_placesAchRect = new Rect(417, m_beginY, 200, 45);
            

            m_settingsButtonRect = new Rect(985, 0, 39, 35);

            m_questioningResultsRect = new Rect(30, 45,330, 50);

            m_progressBarRect = new Rect(0, 675, 1024, 93);
            m_flagRect = new Rect(42, m_beginY - 1, 39, 34);
            m_finishRect = new Rect(950, m_beginY - 1, 43, 43);
            m_horizLineRect = new Rect(0, m_beginY + 38, 926, 2);
            m_vertLineRect = new Rect(115, m_beginY + 24, 2, 15);

            m_unitRect = new Rect(0, 0, 81, 66);
            m_unitStatRect = new Rect(0, 0, 47, 39);
            m_nameRect = new Rect(0, 0, 120, 33);

            m_backToLectureBtnRect = new Rect(894, 684, 116, 75);

            //-------------------------
            m_questionH = m_slcr.GetScaleH(61, true);
            m_questionW = m_slcr.GetScaleW(52, true);

            PLACE_STRING_LENGHT = m_slcr.GetScaleW(70, true);
            m_orange60 = m_slcr.GetScaleH(66, true);

            m_medalW = m_slcr.GetScaleW(51, true);
            m_medalDw = m_slcr.GetScaleW(20, true);
            m_medalH = m_slcr.GetScaleH(51, true);

            RESULT_TITLE_W = m_slcr.GetScaleW(70, true);

            // Positions are converted with left and top anchors. m_numberLineY and m_numberRectY
            // follow m_beginY, offset by 0 and 4.
            m_numberRectX = m_slcr.GetScaleX(ANCHOR.LEFT, 665);
            m_numberRectX1 = m_slcr.GetScaleX(ANCHOR.LEFT, 326);

            m_numberLineY = m_slcr.GetScaleY(ANCHOR.TOP, m_beginY);
            m_numberRectY = m_slcr.GetScaleY(ANCHOR.TOP, m_beginY + 4);
            m_numberRectWidth = m_slcr.GetScaleW(465, false);
            m_numberRectHeight = m_slcr.GetScaleH(35, false);

            m_labelScrollRectX2 = m_slcr.GetScaleX(ANCHOR.LEFT, 320);
            m_labelMedalScrollRectX = m_slcr.GetScaleX(ANCHOR.LEFT, 417);

            m_lineRectHeight = m_slcr.GetScaleH(70, false);
            m_medalNumberRadius = m_slcr.GetScaleH(15, false);

            //---------------------
            m_slcr.ScaledStyle(CommonQuestionSkin.button, 16);
            m_slcr.ScaledStyle(CommonQuestionActSkin.button, 16);

            m_slcr.ScaledStyle(medalSkin.box, 18);
            m_slcr.ScaledStyle(topBlueSkin.label, 16);

            m_slcr.ScaledStyle(TopPlacesSkin.label, 0);
            m_slcr.ScaledStyle(TopPlacesLabelSkin.label, 19);
            m_slcr.ScaledStyle(QuestioningResultSkin.label, 34);

            m_slcr.ScaledStyle(RightSkin.label, 0);
            m_slcr.ScaledStyle(WrongSkin.label, 0);

            m_slcr.ScaledStyle(ButtonSkin.button, 0);

            m_slcr.ScaledStyle(ScrollRatingNameSkin.label, 25);
            m_slcr.ScaledStyle(ScrollRatingScoreSkin.label, 32);
            m_slcr.ScaledStyle(ScrollRatingPlaceSkin.label, 36);
            m_slcr.ScaledStyle(ScrollRatingNameSkinAct.label, 25);
            m_slcr.ScaledStyle(ScrollRatingScoreSkinAct.label, 36);
            m_slcr.ScaledStyle(ScrollRatingPlaceSkinAct.label, 36);

            m_slcr.ScaledStyle(SlideSkin.label, 15);

            m_slcr.ScaledStyle(PlacesTopSkin.label, 19);
            m_slcr.ScaledStyle(PlacesTopSkinSmall.label, 12);

            m_slcr.ScaledStyle(stepSkin.label, 30);
            m_slcr.ScaledStyle(inactiveStepSkin.label, 30);

            m_slcr.ScaledStyle(unitNumberSkin.label, 24);
            m_slcr.ScaledStyle(unitNameSkin.label, 18);

            // Runs after every field above is set, so base layout code sees this class's values.
            base.GuiCorrector();
        }

        // Update is called once per frame
        protected override void Update()
        {
            // Base per-frame work runs first, then the participant-dependent updates.
            base.Update();

            // Login.participator is null until login. Until then the participant, KeyClosedHandler
            // and BinaryStateManager are not updated.
            if (Login.participator != null)
            {
                Login.participator.Update();

                KeyClosedHandler.Instance.Update();
                BinaryStateManager.Instance.Update();
            }
        }

        protected override void SendShowRaceStudent()
        {
            // Checks the base field m_participator rather than Login.participator. Only a teacher
            // sends the selected student to the tests session.
            if(m_participator.IsTeacher())
                m_participator.GetTestsSession().SendShowRaceStudent(m_selectedStudent);
        }
    }
}
