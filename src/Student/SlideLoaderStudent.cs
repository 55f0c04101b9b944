/*
 * Holds the student's question state in static fields shared with the timer and other screens.
 * OnQuestionStarted records a question from its packet, shows the slide objects, restarts the
 * shared timer and stores the slide path that Update later loads.
 */
using Assets.Teacher.scripts;
using UnityEngine;
using Assets.common;
using Assets.common.draw;
using Assets.Server;


namespace Assets.Student
{

	public class SlideLoaderStudent : Assets.common.SlideLoader
    {
		/// <summary>
		/// Starts at -1, while Reset sets 0; OnQuestionStarted compares each packet's ID against
		/// it.
		/// </summary>
		public static int questionID = -1;
		public static bool iWasQuestion = false;

		public static string question;
		
		public static string loadingUrl = null;

		public static bool bShowTimer = false;
        public static bool endTestMsgVisible;

		public static bool bShowEnd = false;

        public static bool bChangeMode = false;
        
        public void Update()
        {
            if (loadingUrl != null)
            {
                UnityEngine.Debug.Log("SlideLoaderStudent.loadingUrl = " + loadingUrl);

                ushort loadingSlideNum = presentation.GetSlideNumberFromPath(loadingUrl);

                UnityEngine.Debug.Log("loadingSlideNum = " + loadingSlideNum);

                // A number of 0 means the path gave no slide, so nothing loads; the path is
                // cleared either way, giving one attempt per question start.
                if (loadingSlideNum != 0)
                    LoadAndSetSlide(loadingSlideNum);

                loadingUrl = null;
            }
        }

		public static void Reset()
        {
			questionID = 0;
			question = "";
			bShowTimer = false;
			iWasQuestion = false;
            bShowEnd = false;
		}


        /*
		 * 
		 * Обработчик события "вопрос стартовал" из пакета QuestionStartedIn
		 * 
		 */
        public static bool OnQuestionStarted(object sender)
        {
            presentation.ShowObject("SlideObject", true);
            presentation.ShowObject("RemoteDrawObject", true);
            presentation.ShowObject("StudentSlideFon", true);
            presentation.ShowObject("touchDraw", true);

			var packetIn = (QuestionStartedIn)sender;

            // Example: with questionID 5, a packet for question 5 returns false and leaves
            // endTestMsgVisible as it was; a packet for 6 returns true and clears it.
            bool newQuestionStarted = (questionID != packetIn.GetQuestionID());
			
            loadingUrl = packetIn.GetUrl();
			
            if (!presentation.IsSetPresentAndSlidePathBySlidePath(loadingUrl))
            {
                presentation.SetPresentAndSlidePathBySlidePath(loadingUrl);
            }

            if (presentation.studentAnswerMode != packetIn.GetStudentAnswerMode())
            {
				presentation.studentAnswerMode = packetIn.GetStudentAnswerMode();
                // An incoming mode of -1 is stored as 0; bChangeMode ends up true on every call,
                // whether or not the mode changed.
                if (presentation.studentAnswerMode == -1)
                {
                    presentation.studentAnswerMode = 0;
                }
                bChangeMode = true;
            }
            bChangeMode = true;
            presentation.state = presentation.STUDENT_START_STATE;

			questionID = packetIn.GetQuestionID();
			question = string.Empty;
			bShowTimer = true;
			iWasQuestion = true;

            // Every start, new or repeated, restarts the shared timer with the packet's timeout.
            CTimer.GetInstance().SetTimeLimit(packetIn.GetTimeout());
            CTimer.GetInstance().RestartTimer();

            if (newQuestionStarted)
            {
                endTestMsgVisible = false;
            }

            return newQuestionStarted;
        }
    }
}
