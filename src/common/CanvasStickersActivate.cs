/*
 * On the teacher side, enabling or disabling this object sends the sticker board's on or off state
 * through the participator's tests session.
 */
using Assets.Teacher.scripts;
using UnityEngine;

namespace Assets.common
{
    public class CanvasStickersActivate : MonoBehaviour
    {
        public StickersManager stickersManager;

        private void Start()
        {
            if (!stickersManager)
            {
                // If no manager is assigned in the inspector, this looks up the object named
                // StickersBoard and takes its StickersManager.
                stickersManager = GameObject.Find("StickersBoard").GetComponent<StickersManager>();
            }
        }

        private void OnEnable()
        {
            if (presentation.IsTeacher())
            {
                AssemblyCSharp.Participator.Instance.GetTestsSession().SendStickersBoardActivate(true);
            }
        }

        private void OnDisable()
        {
            if (presentation.IsTeacher())
            {
                AssemblyCSharp.Participator.Instance.GetTestsSession().SendStickersBoardActivate(false);
            }
        }
    }
}
