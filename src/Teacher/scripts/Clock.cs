/*
 * Shows the current time as "HH:mm" in a box near the top-left of the screen. Update refreshes the
 * time each frame and OnGUI draws it. The rectangle is sized from the screen once, in Start.
 */
using UnityEngine;
using Assets.common;

namespace Assets.Teacher.scripts
{
    public class Clock : MonoBehaviour
    {
        public GUISkin GuiSkinClock;
        private GUIStyle m_clockStyle;

        private System.DateTime curTime = System.DateTime.Now;

        const float 
        hoursToDegrees = 360.0f / 12.0f,
        minutesToDegrees = 360.0f / 60.0f,
        secondsToDegrees = 360.0f / 60.0f;

        /// <summary>
        /// Static, so every instance shares one rectangle, and the last Start to run sets it.
        /// </summary>
        private static Rect clockRect;

        ScaleCoordinates2 scl;

        void Start()
        {
            scl = ScaleCoordinates2.Instance;
            clockRect = new Rect();
            // A 1000×800 screen gives a 100×40 box at (172, 2.8).
            clockRect.size = new Vector2(Screen.width * 0.1f, Screen.height * 0.05f);
            clockRect.position = new Vector2(Screen.width * 0.17f + 2, Screen.height * 0.001f + 2);

            scl.ScaledStyle(GuiSkinClock.box, 22);
        }

        private void GuiCorector()
        {             
        }

        void Update()
        {
            curTime = System.DateTime.Now;
        }

        void OnGUI()
        {
            GUI.Box(clockRect, curTime.ToString ("HH:mm"), GuiSkinClock.box);
        }
    }
}
