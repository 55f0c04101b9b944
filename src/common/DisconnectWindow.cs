/*
 * Shows a "waiting for connection" popup while the static isDisconnected flag is set and hides it
 * when the flag clears. Start builds the popup once for the current role, projector, student or
 * teacher, with its own scale, size and text layout. It keeps the popup in a static field used by
 * the static Activate and DeActivate. The popup's Cancel action sends the user back to the role's
 * starting scene.
 */
using UnityEngine;
using Assets.Teacher.scripts;
using Assets.Proektor;
using SmartLocalization;


namespace Assets.common
{
    public class DisconnectWindow : MonoBehaviour
    {
        private ScaleCoordinates slc;
        /// <summary>
        /// Static and made in Start, so Activate or DeActivate called before any Start has run find
        /// it null; each instance's Start replaces it.
        /// </summary>
        private static PopupWndBase errorWnd;

        public static bool isDisconnected = false;
        private static bool isActivated = false;

        // Use this for initialization
        void Start()
        {
            if (presentation.IsStudent())
            {
                slc = ScaleCoordinates.Instance;
            }
            else
            {
                slc = ScaleCoordinates2.Instance;
            }

            if (presentation.IsProjector())
            {
                errorWnd = new ProektorPopupWnd();
                ((ProektorPopupWnd)errorWnd).bError = true;
                ((ProektorPopupWnd)errorWnd).bKeyBoxClose = false;
                errorWnd.SetParams(slc, 519, 218, Translate.Instance.T("Connecting."), Translate.Instance.T("Waiting for connection."),
                    170, 1, errorFunction, Translate.Instance.T("Cancel"));
                ((ProektorPopupWnd)errorWnd).SetAligmentText(TextAnchor.UpperLeft);
            }
            else
            {
                errorWnd = new PopupWnd();

                if (presentation.IsStudent())
                {
                    errorWnd.SetTextSize(25);
                    errorWnd.SetParams(slc, 664, 330, Translate.Instance.T("Connecting."), Translate.Instance.T("Waiting for connection."),
                        241, 1, errorFunction, Translate.Instance.T("Cancel"));
                }
                else
                {
                    errorWnd.SetParams(slc, 520, 230, Translate.Instance.T("Connecting."), Translate.Instance.T("Waiting for connection."),
                        168, 1, errorFunction, Translate.Instance.T("Cancel"));
                }
            }

        }

        // Update is called once per frame
        void Update()
        {
            // Activate repeats every frame while disconnected; DeActivate runs only once, because
            // it clears isActivated.
            if (isDisconnected)
            {
                Activate();
            }
            else if (isActivated)
            {
                DeActivate();
            }
        }

        void OnGUI()
        {
        }

        public static void Activate()
        {
            errorWnd.Show();
            // Hides the preloader so it does not show alongside the popup.
            PreloaderCenter.visible = false;
            isActivated = true;
        }

        public static void DeActivate()
        {
            errorWnd.Hide();
            isActivated = false;
        }

        public void errorFunction()
        {
            LoadNeedScene();
        }

        private void LoadNeedScene()
        {
            // Each role loads its entry scene only when it is not already there, so Cancel in that
            // scene does nothing.
            if (presentation.IsStudent() && Application.loadedLevelName != "login")
                Application.LoadLevel("login");
            if (presentation.IsTeacher() && Application.loadedLevelName != "teacherKey")
                Application.LoadLevel("teacherKey");
            if (presentation.IsProjector() && Application.loadedLevelName != "proectorKey")
                Application.LoadLevel("proectorKey");
        }
    }
}
