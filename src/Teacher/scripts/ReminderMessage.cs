/*
 * Draws a translated reminder box while a flag set through Show is on. Start converts the box
 * rectangle to screen coordinates once, and OnGUI draws it on every GUI pass.
 */
using UnityEngine;
using Assets.common;

namespace Assets.Teacher.scripts
{
    public class ReminderMessage : MonoBehaviour
    {
        public GUISkin GuiSkinMessBox;

        private bool _isShow;
        private Rect _rectMessBox = new Rect(80, 70, 230, 80);

        public ReminderMessage()
        {

        }

        public void Show( bool isShow )
        {
            _isShow = isShow;
        }

        void Start()
        {
            // Scales _rectMessBox in place, anchored to the left and top.
            ScaleCoordinates2.Instance.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref _rectMessBox, true);
        }

        // Update is called once per frame
        void Update()
        {
          
        }

        void OnGUI()
        {
            if (_isShow)
            {
                GUI.Box(_rectMessBox, Translate.Instance.T("Circle the correct answers"), GuiSkinMessBox.box);
            }
           

        }
    }
}
