/*
 * A button handler that clears every sticker through a StickersManager. The manager comes from the
 * inspector, or else from the StickersBoard object at Start.
 */
using UnityEngine;
using Assets.Teacher.scripts;

namespace Assets.common
{
    public class DeleteAllStickers : MonoBehaviour
    {
        public StickersManager stickersManager;

        void Start()
        {
            stickersManager = stickersManager != null ? stickersManager : GameObject.Find("StickersBoard").GetComponent<StickersManager>();
        }

        public void OnClick()
        {
            stickersManager.DeleteAllStickers();
        }
    }
}
