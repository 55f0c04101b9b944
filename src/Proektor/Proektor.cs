using UnityEngine;

using Assets.common;
using Assets.Teacher.scripts;

namespace Assets.Proektor
{
    /// <summary>
    /// The projector screen's component, on the same GameObject as RatingsProektor, which has it
    /// draw the lecture key over the rating screen.
    /// </summary>
    public class Proektor : MonoBehaviour
    {
        // The band under the rating header: RatingsProektor moves the rating down to y 135 (the
        // teacher's starts at 101), which leaves this line free.
        private Rect m_keyRect = new Rect(0, 92, 1024, 40);
        private GUIStyle m_keyStyle = null;

        void Start()
        {
            ScaleCoordinates2.Instance.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref m_keyRect);
        }

        /// <summary>
        /// Called from OnGUI. The key is the one the server gave this lecture (presentation.key,
        /// set on IN 2); until it has come, nothing is drawn, as on the teacher's top bar.
        /// </summary>
        public void DrawKey()
        {
            // Built on first use because a GUIStyle made from GUI.skin needs OnGUI.
            if (m_keyStyle == null)
            {
                m_keyStyle = GlobalManager.CreateLabelStyle(
                    Resources.Load<Font>("common/font/HelveticaNeueCyr-Medium"),
                    30,
                    new Color32(70, 175, 237, 0xff),
                    TextAnchor.MiddleCenter,
                    ScaleCoordinates2.Instance);
            }

            if (presentation.key == string.Empty)
                return;

            GUI.Label(m_keyRect, Translate.Instance.T("Pin") + ": <b>" + presentation.key + "</b>", m_keyStyle);
        }
    }
}
