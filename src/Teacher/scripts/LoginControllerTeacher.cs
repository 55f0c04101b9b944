/*
 * Drives the teacher's login screen. A four-character key, typed or entered as a PIN in the
 * pairing popup, is checked first. The server address is then fetched through the IP controller,
 * and the teacher connects with that key. On success the presentation scene loads and the key is
 * saved in PlayerPrefs. The demo, new-key, Dropbox and file-system paths also start with the IP
 * lookup. Handlers pass their UI work through DoOnMainThread's queue, and a failure is read back
 * from Student.Login.bLoginError and shown by ShowError.
 */
using Assets.common;
using Assets.common.draw;
using AssemblyCSharp;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Teacher.scripts
{
	public class LoginControllerTeacher : MonoBehaviour
	{
		public InputFieldController ifctrKey;
		public App.Component.Notify notify;
		public GameObject objLoading;
        public GameObject pnlTariff;
        public KeyboardController keyboardController;
        public Server.IpController ipController;

		private const string _PRESENTATION_LEVEL_NAME = "presentationScene";

		private const string _ERR_MESS_SERVER_IS_NOT_AVAILABLE = "Server is not available";
		private const string _ERR_MESS_KEY_EMPTY = "Empty key";
		private const string _ERR_MESS_KEY_FOUR_SYMBOL = "Key length must be 4 characters";
        /// <summary>
        /// PlayerPrefs entry for the last key that led to the presentation scene; Start reads it to
        /// prefill the field and to give the pin window its "my pin".
        /// </summary>
        private const string _SAVED_KEY_STRING = "teacherLastPresentKey";
        /// <summary>
        /// Set only by LoadDemo; sent with the first slide in OnLoginSuccess.
        /// </summary>
        private bool _isDemo;
		private string _lang;
        private string savedPresentationKey;
        // The projector pairing windows, drawn in OnGUI: the PIN the projector shows, typed into
        // the first, joins its lecture; its other button shows this teacher's own PIN (the last key).
        private PopupPinWnd m_pinWnd;
        private PopupMyPinWnd m_myPinWnd;
        // The screen beneath them: an IMGUI window does not keep a tap from its uGUI controls.
        private CanvasGroup m_screenGroup;

        // Use this for initialization
        void Awake()
		{
			// Shared managers and presentation state are reset here in Awake, so they are clean
			// before Start or any login handler reads them.
			common.GlobalManager.ResetAllManagersIfNeeded();
            presentation.state = PresentationState.DEFAULT;
            DrawSizeShared.Instance.InitParameters(0.051f,
													0.125f,
													0.949f,
													0.8125f,
													ScaleCoordinates.Instance);
			// Keeps the device screen from dimming while this scene is open.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		// Use this for initialization
		void Start()
		{				
            // Enter on the on-screen keyboard takes the same validated path as the login button.
            keyboardController.onEnterPress = OnLogin;
            GlobalManager.CalculateDiagonal();
			presentation.key = string.Empty;

            // The default is empty when no key has been saved yet, and the field is then left as
            // it is.
            savedPresentationKey = PlayerPrefs.GetString(_SAVED_KEY_STRING, string.Empty);
            if (savedPresentationKey != string.Empty) {
                ifctrKey.SetText(savedPresentationKey);
            }

            m_pinWnd = new PopupPinWnd();
            m_pinWnd.SetParams(ScaleCoordinates2.Instance, 540, 380, string.Empty, string.Empty, 310, 2, null, ShowMyPin, "Join", "My pin");
            m_pinWnd.SetEventhandler(OnPinEntered);
            // The pin window keeps the saved key, and ShowMyPin later copies it into the my-pin
            // window.
            m_pinWnd.SetMyKey(savedPresentationKey);
            m_myPinWnd = new PopupMyPinWnd();
            m_myPinWnd.SetParams(ScaleCoordinates2.Instance, 540, 360, string.Empty, string.Empty, 0, 0, null);
            // The CanvasGroup is added to the key field's parent so that Update can switch off its
            // raycasts while a popup shows.
            m_screenGroup = ifctrKey.transform.parent.gameObject.AddComponent<CanvasGroup>();

            FileManager.GetInstance(1);
			presentation.showPropButton = false;
			_lang = Translate.Instance.T("en");

			// When this flag is set on entering the scene, a new key is requested at once with the
			// loading indicator shown; LoginWithKey clears the flag.
			if (GlobalManager.isNeedLoad)
			{
				objLoading.SetActive(true);
				LoginWithKey();
			}
		}

		void Update()
		{
			// While a pairing window shows, the screen beneath it takes no tap.
			m_screenGroup.blocksRaycasts = !m_pinWnd.IsShow() && !m_myPinWnd.IsShow();
			// The participator exists only after a connect; from then on its Update and the
			// BinaryStateManager are pumped from this scene's frame loop.
			if (Student.Login.participator != null)
			{
				Student.Login.participator.Update();
				BinaryStateManager.Instance.Update();
			}
		}

		/// <summary>
		/// Drops any earlier presentation participator and binary state, then clears the load flag
		/// so a reload of this scene does not ask again. It then asks for a new key: OnSetKey
		/// receives the key and OnLoginSuccess sends the first slide.
		/// </summary>
		public void LoginWithKey()
		{
			Participator.KillInstanceIfNeeded((int)LoginType.PRESENTATION);
			BinaryStateManager.KillInstance();
			GlobalManager.isNeedLoad = false;
			Student.Login.ConnectTeacherNewKey(OnLoginSuccess, OnLoginNewKeyFailed, OnSetKey);
		}

		private void LoadNextScene()
		{
			Application.LoadLevel(_PRESENTATION_LEVEL_NAME);
		}

		void OnSetKey(object sender, EventArgs e)
		{
			// A key packet that arrives after a login error is ignored, so the scene does not
			// change.
			if (Student.Login.bLoginError != Student.LoginError.NO_ERRORS)
			{
				return;
			}

			Server.SetKeyIn packetIn = (Server.SetKeyIn)sender;
			// The key is stored before queuing, so the queued action saves the same value it
			// navigates with.
			presentation.key = packetIn.GetKey().ToString();

			// cant change gui from another thread so using this
			DoOnMainThread.ExecuteOnMainThread.Enqueue(() => {
				LoadNextScene();
				PlayerPrefs.SetString(_SAVED_KEY_STRING, presentation.key);
			});
		}

		/// <summary>
		/// Hides the loading indicator and reports the error on the main thread.
		/// </summary>
		void OnLoginNewKeyFailed(object sender, EventArgs e)
		{
			DoOnMainThread.ExecuteOnMainThread.Enqueue(() => {
				objLoading.SetActive(false);
				ShowError();
			});
		}

		/// <summary>
		/// Joining with a typed key resets the presentation path, name and slide count to empty
		/// before the presentation scene loads.
		/// </summary>
		void OnLoginOtherKeySuccess(object sender, EventArgs e)
		{
            presentation.curPresentPath = string.Empty;
            presentation.presentationName = string.Empty;
            presentation.slideCount = 0;
            
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
			{
				LoadNextScene();
				// Saves the key as it stands in the field when the queued action runs.
				PlayerPrefs.SetString(_SAVED_KEY_STRING, ifctrKey.GetText());
			});
		}

		void OnLoginOtherKeyFailed(object sender, EventArgs e)
		{
			DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
			{
				objLoading.SetActive(false);
				ShowError();
			});
		}

		void OnLoginSuccess(object sender, EventArgs e)
		{
			// Asks the server to show slide 1 of curPresentPath; for the demo that path was set by
			// InitDemo.
			Student.Login.participator.GetTestsSession().SendShowSlide(presentation.curPresentPath,
																		presentation.GetSlidePath(1),
																		_isDemo,
																		_lang);
		}

		void ShowError()
		{
			// A missing presentation marks the key field as wrong; every other error is only
			// logged at this point.
			switch (Student.Login.bLoginError)
			{
				case Student.LoginError.PRESENTATION_NOT_EXISTS:
					ifctrKey.SetWrongValue();
					break;
				default:
					Debug.Log("Assets.Student.LoginController.ShowError(): "
							  + Student.Login.GetStringCurrentError());
					break;
			}

            // An ended trial opens the tariff panel in place of a notification; every other error,
            // including a missing presentation, shows as a translated notification.
            if (Student.Login.bLoginError == Student.LoginError.TRIAL_IS_OVER)
            {
                presentation.bTrialOver = true;
                presentationLeftPanel.bActMoney = true;
                pnlTariff.SetActive(true);
            }
            else
            {
                notify.Show(Translate.Instance.T(Student.Login.GetStringCurrentError()), true);
            }
		}

		public void OnLogin()
		{
			// Validation shows its own message, so nothing else happens on a bad key.
			if (IsFieldsAllRight() == false)
			{
				return;
			}
		    
            // The error is reset before the IP lookup, so ShowError later reports only this
            // attempt.
            Student.Login.bLoginError = Student.LoginError.NO_ERRORS;
            objLoading.SetActive(true);
			ipController.GetIp(Login, OnIpGetFailed);
		}

		void InitDemo()
		{
			// The path is built from the translated folder name as "demoPPT\" + T("demo_en") +
			// "\", and the slide count is fixed at 11.
			presentation.curPresentPath = "demoPPT\\"
				+ Translate.Instance.T("demo_en")
				+ "\\";
			presentation.presentationName = Translate.Instance.T("Demo presentation");
			presentation.slideCount = 11;
		}

		public void OnDemo()
		{
			// Earlier instances are killed before the IP lookup here, whereas a typed key kills
			// them in Login after the lookup.
			Participator.KillInstanceIfNeeded((int)LoginType.PRESENTATION);
			BinaryStateManager.KillInstance();
			Student.Login.bLoginError = Student.LoginError.NO_ERRORS;
			objLoading.SetActive(true);
            ipController.GetIp(LoadDemo, OnIpGetFailed);
		}

		public void OnWebsite()
		{
			Student.Login.bLoginError = Student.LoginError.NO_ERRORS;
            // Opens the translated address with "#class" appended.
            Application.OpenURL(Translate.Instance.T("http://www.brivavik.com/?lang=ru") + "#class");
        }

		public void OnDropBox()
		{
			Student.Login.bLoginError = Student.LoginError.NO_ERRORS;

			// Dropbox and file system only record the server address and switch scene; they make
			// no connection from here.
			var loadDropBox = new Action<string>(ip =>
			{						
				TestsSession.SetIp(ip);
                Application.LoadLevel("loadPresentation");
			});

			ipController.GetIp(loadDropBox, OnIpGetFailed);
        }

		public void OnFileSystem()
		{
			Student.Login.bLoginError = Student.LoginError.NO_ERRORS;

			var loadFileSystem = new Action<string>(ip =>
			{
				TestsSession.SetIp(ip);
                Application.LoadLevel("loadPresentationFindFile");
			});

			ipController.GetIp(loadFileSystem, OnIpGetFailed);
        }

		/// <summary>
		/// Runs the same connect as LoginWithKey, but with the demo presentation set and _isDemo
		/// true, so OnLoginSuccess sends the demo's first slide.
		/// </summary>
		private void LoadDemo(string ip)
		{
			TestsSession.SetIp(ip);
			_isDemo = true;

			InitDemo();
            Student.Login.ConnectTeacherNewKey(OnLoginSuccess, OnLoginNewKeyFailed, OnSetKey);
        }

		/// <summary>
		/// An empty field gives "Empty key", and "123" or "12345" gives the four-character message;
		/// the field is marked wrong in both cases and only length 4 passes.
		/// </summary>
		private bool IsFieldsAllRight()
		{
			if (ifctrKey.GetLength() == 0)
			{
				notify.Show(Translate.Instance.T(_ERR_MESS_KEY_EMPTY), true);
				ifctrKey.SetWrongValue();
				return false;
			}
			if (ifctrKey.GetLength() != 4)
			{
				notify.Show(Translate.Instance.T(_ERR_MESS_KEY_FOUR_SYMBOL), true);
				ifctrKey.SetWrongValue();
				return false;
			}

			return true;
		}

		/// <summary>
		/// The IP controller calls this with the server address once the lookup succeeds.
		/// </summary>
		void Login(string ip)
		{
			TestsSession.SetIp(ip);
			Participator.KillInstanceIfNeeded((int)LoginType.PRESENTATION);
			BinaryStateManager.KillInstance();
			Student.Login.ConnectTeacher(ifctrKey.GetText(),
											OnLoginOtherKeySuccess,
											OnLoginOtherKeyFailed);

			Debug.Log("Assets.Student.LoginController.Login()");
		}

		void OnGUI()
		{
			// The window manager draws the pairing popups; OnDestroy removes both so they are not
			// drawn after this scene ends.
			CWindowManager.GetInstance().OnGUI();
		}

		void OnDestroy()
		{
			CWindowManager.GetInstance().RemoveWnd(m_pinWnd);
			CWindowManager.GetInstance().RemoveWnd(m_myPinWnd);
		}

		/// <summary>
		/// "Join" on the top bar of this scene: asks for the PIN the projector shows.
		/// </summary>
		public void JoinPressed()
		{
			m_pinWnd.Show();
		}

		/// <summary>
		/// The projector's PIN joins its lecture as a key typed on this screen does.
		/// </summary>
		void OnPinEntered(object sender, EventArgs e)
		{
			// The sender carries the entered PIN string, which goes into the key field and so
			// through the same checks as typing.
			ifctrKey.SetText((string)sender);
			OnLogin();
		}

		void ShowMyPin()
		{
			// Shows the key the pin window was given in Start, which is the last saved key.
			m_myPinWnd.SetMyKey(m_pinWnd.GetMyKey());
			m_myPinWnd.Show();
		}

		/// <summary>
		/// Item picked in the top bar's "+" menu, in LeftMenu's order: 0 Dropbox, 1 file system,
		/// 2 demo.
		/// </summary>
		public void PopupLeftMenuSelected(int anItemNum)
		{
			// Item numbers other than 0 to 2 do nothing.
			switch (anItemNum)
			{
				case 0:
					OnDropBox();
					break;
				case 1:
					OnFileSystem();
					break;
				case 2:
					OnDemo();
					break;
			}
		}

		/// <summary>
		/// An IP lookup failure is logged as it stands and shown to the teacher as a
		/// server-unavailable message.
		/// </summary>
		void OnIpGetFailed(string mess)
		{
			objLoading.SetActive(false);
			Debug.Log(mess);
			notify.Show(Translate.Instance.T(_ERR_MESS_SERVER_IS_NOT_AVAILABLE), true);
		}
	}

}
