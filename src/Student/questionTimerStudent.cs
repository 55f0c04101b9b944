/*
 * Shows the question countdown and ends the question when it expires. Update advances the shared
 * CTimer each frame, TimerEnded sets SlideLoaderStudent's flags to hide the timer and show the end
 * message, and OnGUI draws minutes and seconds while bShowTimer is set.
 */
using UnityEngine;
using Assets.common;

namespace Assets.Student
{
    public class questionTimerStudent : MonoBehaviour
    {
        Rect txTime;

        public GUISkin guiSkinTime;
		
        string timeStr;

        void Start()
        {
            // The assignment replaces any completion handler set earlier on the shared timer.
            CTimer.GetInstance().TimerCompleted = TimerEnded;
            GuiCorector();
        }

        void Update()
        {
            CTimer.GetInstance().Update();
        }

        void GuiCorector()
        {
            txTime = new Rect(694, 1, 105, 45);
            // The label rectangle is scaled against the top-right corner.
            ScaleCoordinates.Instance.GetScaleRect(ANCHOR.RIGHT, ANCHOR.TOP, ref txTime);
            ScaleCoordinates.Instance.ScaledStyle(guiSkinTime.label, 36);
        }

        void TimerEnded(CTimer aTimer)
        {
            SlideLoaderStudent.bShowTimer = false;
            SlideLoaderStudent.endTestMsgVisible = true;
            SlideLoaderStudent.bShowEnd = true;
        }

        void OnGUI()
        {
            if (SlideLoaderStudent.bShowTimer)
            {
                int minutes = CTimer.GetInstance().GetMinutes();
                int seconds = CTimer.GetInstance().GetSeconds();
  
                timeStr = string.Empty;
                // Pads both parts to two digits: 3 minutes 7 seconds gives "03:07", and 12 and 45
                // give "12:45".
                if (minutes < 10)
                {
                    timeStr = "0";
                }
                timeStr = timeStr + minutes + ":";
                if (seconds < 10)
                {
                    timeStr = timeStr + "0";
                }
                timeStr += seconds;
                GUI.Label(txTime, timeStr, guiSkinTime.label);
            }
        }
    }
}
