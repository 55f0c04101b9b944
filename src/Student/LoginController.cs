/*
 * Drives the student login screen. Start restores the saved name and binds the keyboard's Enter
 * key to OnLogin, which checks the fields, shows the loading object and asks IpController for the
 * server address before Login.Connect runs. Update then pumps the shared participator each frame
 * and polls Login's static flags, loading the drawing scene on success, or showing the error and
 * dropping the session on failure.
 */
using UnityEngine;
using Assets.Server;
using AssemblyCSharp;
using Assets.Teacher.scripts;
using Assets.common;
using Assets.common.draw;
using App.Component;

namespace Assets.Student
{
    public class LoginController : MonoBehaviour
    {
		public InputFieldController ifctrKey;
		public InputFieldController ifctrName;
		
		const string _STR_USER_NAME = "user_name";  
		const string _DROW_TOUCH_LEVL_NAME = "DrawTouch";  

		public App.Component.Notify notify;

		public GameObject objLoading;
        public KeyboardController keyboardController;

        public IpController ipController;
        public ProxyConnectController proxyConnectController;

		const string _ERR_MESS_INVALID_KEY = "You have entered an unknown key";
		const string _ERR_MESS_SERVER_IS_NOT_AVAILABLE = "Server is not available";
		const string _ERR_MESS_KEY_EMPTY = "Empty key";
		const string _ERR_MESS_KEY_FOUR_SYMBOL = "Key length must be 4 characters";
		const string _ERR_MESS_NAME_EMPTY = "Empty name";
		
		void Awake()
		{
            GlobalManager.ResetAllManagersIfNeeded();

			Teacher.scripts.presentation.state = presentation.STUDENT_START_STATE;														 
            // Keeps the device awake while it waits on the lesson.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;


            DrawSizeShared.Instance.InitParameters(
                0.095f,
                0f,
                0.906f,
                1f,
                ScaleCoordinates.Instance
            );
		}

		void Start()
        {
			keyboardController.onEnterPress = OnLogin;

			GlobalManager.CalculateDiagonal();
			
			// Restores the last name saved by a successful login, or empty text on first run.
			ifctrName.inputField.text = PlayerPrefs.GetString(_STR_USER_NAME, string.Empty);
        }

        void Update()
        {
            // Pumping happens only while a session exists; ShowError sets it to null after a
            // refusal, which stops the updates.
            if (Assets.Student.Login.participator != null)
            {
                Assets.Student.Login.participator.Update();
                BinaryStateManager.Instance.Update();
            }

            // Both flags are read every frame; Login resets them only when a new connection
            // starts, and ShowError clears the error.
            if (Assets.Student.Login.bLoginSuccess)
            {
                OnLoginSuccess();
            }

            if (Assets.Student.Login.bLoginError != LoginError.NO_ERROR)
            {
                ShowError();
            }								
        }


        /*
		 * 
		 * Переход на экран рисования (списка заданий) по успешной проверке ключа
		 * 
		 */
        static void OnLoginSuccess()
        {
            // The name is saved only after the server accepts the login.
            PlayerPrefs.SetString(_STR_USER_NAME, Assets.Student.Login.userName);
            PlayerPrefs.Save();
            Application.LoadLevel(_DROW_TOUCH_LEVL_NAME);
        }

        /*
		 * 
		 * Отображение ошибки полученной от сервера
		 * 
		 */
        void ShowError()
        {
            objLoading.SetActive(false);

            // An unknown key also marks the key field. Server unavailability and all other codes
            // only show a message, the latter taking Login's text and passing it through Translate
            // again.
            if (Assets.Student.Login.bLoginError == LoginError.KEY_INCORRECT_ERROR)
            {
                ifctrKey.SetWrongValue();

				notify.Show(Translate.Instance.T(_ERR_MESS_INVALID_KEY), true);
            }
            else if (Assets.Student.Login.bLoginError == LoginError.SERVER_IS_NOT_AVAILEBLE)
            {
				notify.Show(Translate.Instance.T(_ERR_MESS_SERVER_IS_NOT_AVAILABLE), true);
            }
            else
            {
                notify.Show(Translate.Instance.T(Assets.Student.Login.GetStringCurrentError()), true);
            }
            // The refused session is no longer pumped, so it does not dial again with the same key every
            // 5 s (with the code cleared below, Participator's no-reconnect check cannot see the error).
            Assets.Student.Login.participator = null;
            Assets.Student.Login.bLoginError = LoginError.NO_ERROR;
        }


        /*
		 * 
		 * Функция - обработчик нажатия на кнопку ВХОД
		 * 
		 */

        public void OnLogin()
        {
			if (!IsFieldsAllRight())
			{
				return;
			}
            objLoading.SetActive(true);
            // GetIp takes two callbacks: Login receives the address, and OnIpGetFailed receives
            // the failure text and hides the loading object.
            ipController.GetIp(Login, OnIpGetFailed);
        }

		/*
		 * 
		 * Функция проверки введенных данных пользователя
		 * 
		 */

		bool IsFieldsAllRight()
		{

			// Checks run in order and stop at the first failure; for example, key "123" with an
			// empty name reports only the key length.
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
			if (ifctrName.GetLength() == 0)
			{
				notify.Show(Translate.Instance.T(_ERR_MESS_NAME_EMPTY), true);
				ifctrName.SetWrongValue();
				return false;
			}
			return true;
		}


        void Login(string ip)
        {
            // The server address must be set before Connect builds the session.
            TestsSession.SetIp(ip);
            Assets.Student.Login.Connect(ifctrKey.GetText(), ifctrName.GetText());
            Debug.Log("Assets.Student.LoginController.Login()");
        }

        void OnIpGetFailed(string mess)
        {
            objLoading.SetActive(false);
            Debug.Log(mess);
            notify.Show(Translate.Instance.T(_ERR_MESS_SERVER_IS_NOT_AVAILABLE), true);
        }
    }
}
