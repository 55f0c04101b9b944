/*
 * Connects the app to a lesson as student, teacher, projector or uploader and records how the
 * login ended. Each connect method resets the shared flags, turns the key text into a number,
 * builds the session through Participator.GetInstance, wires the shared state handlers and the
 * login handlers, then calls ExternalConnect. The outcome arrives later through the participator's
 * events: OnLoginSuccess and OnLoginError set bLoginSuccess or bLoginError and forward to whatever
 * callbacks were last stored, while the student screen polls the static flags each frame. The
 * remaining helpers turn bLoginError into screen decisions and translated text.
 */
using System;
using AssemblyCSharp;
using Assets.common;
using Assets.common.draw;
using Assets.Proektor;
using Assets.Teacher.scripts;
using Assets.Server;


namespace Assets.Student
{
    /// <summary>
    /// Codes are compared as plain ints; unnamed values such as 9 and 10 have no branch of their
    /// own and reach GetStringCurrentError's fallback text.
    /// </summary>
    public class LoginError
    {
        public static int  NO_ERROR  = 0;  
        public const int  NO_ERRORS  = 0; // the teacher screen's name for NO_ERROR
        public static int  KEY_INCORRECT_ERROR  = 1;  
        public const int  PRESENTATION_NOT_EXISTS  = 1; // the server's unknown-key answer, as the teacher screen names it
        public static int  NAME_CAPTURED_ERROR  = 2;  
        public static int  OLD_PROTOCOL_ERROR  = 3;  
        public static int  KEY_CLOSED_ERROR	 = 4;  
        public static int  TRIAL_IS_OVER	   = 5;  
        public static int  TEACHER_LOGGED_ALREADY	   = 6;  
        public static int  PROJECTOR_LOGGED_ALREADY	   = 7;  
        public static int  TOO_MANY_STUDENTS	   = 8;  
        public static int  KEY_SYMBOLS_ERROR	   = 11;  
        public static int  SESSION_DISCONNECTED = 12; // Ошибка, генерируемая приложением
        public static int  EMPTY_KEY    = 13; // Ошибка, генерируемая приложением
        public static int  EMPTY_NAME   = 14; // Ошибка, генерируемая приложением
        public static int  LONG_KEY     = 15; // Ошибка, генерируемая приложением
        public static int CLOSE_SESSION = 16; // Ошибка, генерируемая приложением
        public static int  INVALID_BUNDLE_ID	   = 17; // Неверно установлен Bundle ID в iTunes Connect  
        public static int  STORE_NOT_ANSWER	   = 18; // AppStore не отдал экземпляры 

        public static int  SERVER_IS_NOT_AVAILEBLE	   = 19; // Другая форма обращения с сервером
    }

    public class Login
    {
        /// <summary>
        /// The session built by the last connect call; LoginController pumps it each frame, and its
        /// ShowError sets it to null after a refusal.
        /// </summary>
        public static Participator participator;
        /// <summary>
        /// Last login error code, where NO_ERROR means none is pending. Written by ConvertKey,
        /// Connect and OnLoginError, and read by the student screen each frame and by the text
        /// helpers below.
        /// </summary>
        public static int bLoginError = LoginError.NO_ERROR;
        /// <summary>
        /// Set only by OnLoginSuccess, and cleared by every connect method except ConnectUploader.
        /// </summary>
        public static bool bLoginSuccess = false;
        
        // Обработчики-делегаты, по которым вызывается екран ошибки и екран успешного лог-ала
        static EventHandler evOnLoginSuccess;
        /// <summary>
        /// Replaced only by CreateUploader, ConnectTeacher and ConnectTeacherNewKey; Connect and
        /// the projector methods keep whatever an earlier call stored.
        /// </summary>
        static EventHandler evOnLoginError;

        /// <summary>
        /// Kept so the student screen can save the name after a successful login.
        /// </summary>
        public static string userName;

        // Флаг - интерфейс инициализирован значением, отличным от значения из плеера
        public static bool isOtherKey = false;

        /*
		 * 
		 * Функция подключения ученика к классу с указанным ключом
		 * 
		 */
        public static void Connect(string aKey, string aName)
        {
            // Clears the previous outcome first so the polling screen does not act on a stale
            // success or error.
            bLoginError = LoginError.NO_ERROR;
            bLoginSuccess = false;

            int key = ConvertKey(aKey);
            // ConvertKey has already set KEY_SYMBOLS_ERROR, so returning leaves that code for the
            // screen to show.
            if (key == 0) return;

            if (aName.Length == 0)
            {
                bLoginError = LoginError.EMPTY_NAME;
                return;
            }
            Login.userName = aName;
            // GetInstance receives the numeric key; for example, key text "0042" arrives here as
            // 42.
            participator = Participator.GetInstance(TestsSession.TYPE_STUDENT, key, aName);

			QuestionStateHandler.Instance.SetHandlersToParticipator();
			BinaryStateManager.Instance.Update();
            KeyClosedHandler.Instance.SetAppHandler();
			ProektorManager.Instance.SetAppHandlers();

            // Login handlers are attached before ExternalConnect starts the connection, so the
            // outcome events have a listener from the start.
            AddLoginHandlers();
            participator.ExternalConnect();
        }

        /// <summary>
        /// Prepares an uploader session with key 0 and no name and stores the callbacks, but does
        /// not connect; ConnectUploader must follow to attach the login handlers and start.
        /// </summary>
        public static void CreateUploader(EventHandler aLoginSuccess, EventHandler aLoginFailed)
        {
            bLoginError = LoginError.NO_ERROR;
            bLoginSuccess = false;

            evOnLoginSuccess = aLoginSuccess;
            evOnLoginError = aLoginFailed;

            Login.participator = Participator.GetInstance(TestsSession.TYPE_UPLOADER, 0, string.Empty);
        }

        public static void ConnectUploader()
        {
            AddLoginHandlers();
            participator.ExternalConnect();
        }

        /*
		 * 
		 * Функция подключения учителя к классу с указанным ключом
		 * 
		 */
        public static void ConnectTeacher(string aKey, EventHandler aLoginSuccess, EventHandler aLoginFailed)
        {
            isOtherKey = true;

            // Callbacks are stored before the key is checked, so ConvertKey reports a bad key
            // through aLoginFailed.
            evOnLoginSuccess = aLoginSuccess;
            evOnLoginError = aLoginFailed;

            bLoginError = LoginError.NO_ERROR;
            bLoginSuccess = false;

            int key = ConvertKey(aKey);
            if (key == 0) return;

            participator = Participator.GetInstance(1, key, string.Empty);

			QuestionStateHandler.Instance.SetHandlersToParticipator();
			BinaryStateManager.Instance.Update();

            KeyClosedHandler.Instance.SetAppHandler();

            AddLoginHandlers();
            participator.ExternalConnect();

            // Stores the key as typed, so "0042" keeps its leading zeros here, unlike the
            // server-assigned key that OnSetKey stores.
            presentation.key = aKey;
        }

        /*
		 * 
		 * Функция подключения учителя к классу без указания ключа. ключ приходит от сервера
		 * 
		 */
        public static void ConnectTeacherNewKey(EventHandler aLoginSuccess, EventHandler aLoginFailed, EventHandler aSetKey)
        {
            isOtherKey = false;

            bLoginError = LoginError.NO_ERROR;
            bLoginSuccess = false;
            evOnLoginSuccess = aLoginSuccess;
            evOnLoginError = aLoginFailed;

            participator = Participator.GetInstance(1, 0, string.Empty);

			QuestionStateHandler.Instance.SetHandlersToParticipator();
			BinaryStateManager.Instance.Update();

            // OnSetKey is subscribed before aSetKey, and multicast delegates run in subscription
            // order, so presentation.key is already set when aSetKey runs.
            participator.evOnSetKey += new EventHandler(OnSetKey);
            participator.evOnSetKey += aSetKey;

            KeyClosedHandler.Instance.SetAppHandler();

            AddLoginHandlers();
            participator.ExternalConnect();
        }

        public static void OnSetKey(object sender, EventArgs e)
        {
            // The SetKeyIn packet comes as the sender, not in the event arguments.
            var packetIn = (SetKeyIn)sender;

            // The numeric key becomes text without padding, so a key of 42 is stored as "42".
            presentation.key = packetIn.GetKey() + string.Empty;
            UnityEngine.Debug.Log("___KEY___=" + presentation.key);
        }

        /*
		 * 
		 * Функция подключения проектора к классу без указания ключа. ключ приходит от сервера
		 * 
		 */
        public static void ConnectProjector()
        {
            isOtherKey = false;

            bLoginError = LoginError.NO_ERROR;
            bLoginSuccess = false;
            UnityEngine.Debug.Log("ConnectProjector");

            participator = Participator.GetInstance(TestsSession.TYPE_PROJECTER, 0, string.Empty);

            ProektorManager.Instance.SetAppHandlers();
			QuestionStateHandler.Instance.SetHandlersToParticipator();
			BinaryStateManager.Instance.Update();

            // Only OnSetKey listens for the assigned key here; no caller hook is added.
            participator.evOnSetKey += new EventHandler(OnSetKey);

            KeyClosedHandler.Instance.SetAppHandler();

            AddLoginHandlers();
            participator.ExternalConnect();
        }

        /*
		 * 
		 * Функция подключения проектора к классу с указанием ключа
		 * 
		 */
        public static void ConnectProjectorWithKey(string aKey)
        {
            isOtherKey = true;

            bLoginError = LoginError.NO_ERROR;
            UnityEngine.Debug.Log("ConnectProjectorWithKey");
            bLoginSuccess = false;

            // This method stores no callbacks, so a bad key reaches only the handler an earlier
            // call left in evOnLoginError.
            int key = ConvertKey(aKey);
            if (key == 0) return;

            participator = Participator.GetInstance(TestsSession.TYPE_PROJECTER, key, string.Empty);

            ProektorManager.Instance.SetAppHandlers();
			QuestionStateHandler.Instance.SetHandlersToParticipator();
			BinaryStateManager.Instance.Update();

            AddLoginHandlers();
            KeyClosedHandler.Instance.SetAppHandler();
            participator.ExternalConnect();
        }
        /*
		 * 
	 	 * 
		 * Перехват события успешного подключения ученика к классу
		 * 
		 */
        static void OnLoginSuccess(object sender, EventArgs e)
        {
            bLoginSuccess = true;
            UnityEngine.Debug.Log("OnLoginSuccess::success bLoginSuccess==" + bLoginSuccess);
            // Handlers are removed first so that later outcome events from the same participator
            // are ignored.
            RemoveLoginHandlers();

            if (evOnLoginSuccess != null)
                evOnLoginSuccess(null, null);
        }

        /*
		 * 
		 * Перехват события ошибки подключения ученика к классу
		 * 
		 */
        static void OnLoginError(object sender, EventArgs e)
        {
            // The error code travels in LoginEventArgs, and the cast expects the participator to
            // raise this event with that type.
            LoginEventArgs le = (LoginEventArgs)e;
            UnityEngine.Debug.Log("OnLoginError::error==" + le.ErrorCode);
            RemoveLoginHandlers();

            bLoginError = le.ErrorCode;

            if (evOnLoginError != null)
                evOnLoginError(null, null);
        }

        static void AddLoginHandlers()
        {
            participator.evOnLoginSuccess += new EventHandler(OnLoginSuccess);
            participator.evOnLoginError += new EventHandler(OnLoginError);
        }

        static void RemoveLoginHandlers()
        {
            // Unsubscribing with a new delegate works because delegates to the same static method
            // compare equal.
            participator.evOnLoginSuccess -= new EventHandler(OnLoginSuccess);
            participator.evOnLoginError -= new EventHandler(OnLoginError);
        }



        /*
		 * 
		 * 
		 * Преобразует string ключ в int ключ
		 * 
		 */
        static int ConvertKey(string aKey)
        {
            // Examples: "0042" gives 42; "12a4" throws, sets KEY_SYMBOLS_ERROR, fires
            // evOnLoginError if one is set and returns 0; a null string gives 0 from
            // Convert.ToInt32 and is rejected the same way.
            int key;
            try
            {
                // Non-numeric, empty or overflowing text throws here; a key of 0 ("0000") is no key either.
                key = Convert.ToInt32(aKey);
                if (key == 0) throw new FormatException("key 0");
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log(e);
                bLoginError = LoginError.KEY_SYMBOLS_ERROR;
                if (evOnLoginError != null)
                    evOnLoginError(null, null);

                return 0;
            }
            return key;
        }

        /// <summary>
        /// True for codes that point at the typed key or name, so a caller can treat the error as
        /// an input mistake. Because KEY_INCORRECT_ERROR is 1, a session code of 1 also counts.
        /// </summary>
        public static bool IsEnterKeyError()
        {
            if (bLoginError == LoginError.KEY_SYMBOLS_ERROR)
                return true;
            if (bLoginError == LoginError.KEY_INCORRECT_ERROR)
                return true;
            if (bLoginError == LoginError.EMPTY_KEY)
                return true;
            if (bLoginError == LoginError.LONG_KEY)
                return true;
            if (bLoginError == LoginError.EMPTY_NAME)
                return true;
            if (bLoginError == LoginError.NAME_CAPTURED_ERROR)
                return true;
            return false;
        }

        /// <summary>
        /// Hides the message when the session was closed, and hides the closed-key message on the
        /// teacher side; every other code, NO_ERROR included, returns true.
        /// </summary>
        public static bool IsShowError()
        {
            if (bLoginError == LoginError.CLOSE_SESSION)
            {
                return false;
            }
            if (bLoginError == LoginError.KEY_CLOSED_ERROR && presentation.IsTeacher())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Several key codes share the unknown-pin text, and STORE_NOT_ANSWER gives an empty
        /// string. Codes with no branch, such as CLOSE_SESSION (16) or SERVER_IS_NOT_AVAILEBLE
        /// (19), fall to an untranslated form like "Error: 19".
        /// </summary>
        public static string GetStringCurrentError()
        {
            string s;
            if (bLoginError == LoginError.KEY_SYMBOLS_ERROR)
            {
                s = Translate.Instance.T("It is an unknown pin");
            }
            else if (bLoginError == LoginError.KEY_INCORRECT_ERROR)
            {
                s = Translate.Instance.T("It is an unknown pin");
            }
            else if (bLoginError == LoginError.OLD_PROTOCOL_ERROR)
            {
                s = Translate.Instance.T("Update program");
            }
            else if (bLoginError == LoginError.KEY_CLOSED_ERROR)
            {
                s = Translate.Instance.T("Lesson is completed");
            }
            else if (bLoginError == LoginError.NAME_CAPTURED_ERROR)
            {
                s = Translate.Instance.T("Name is already taken");
            }
            else if (bLoginError == LoginError.SESSION_DISCONNECTED)
            {
                s = Translate.Instance.T("Check internet connection");
            }
            else if (bLoginError == LoginError.TRIAL_IS_OVER)
            {
                s = Translate.Instance.T("Trial period is over");
            }
            else if (bLoginError == LoginError.TEACHER_LOGGED_ALREADY)
            {
                s = Translate.Instance.T("Teacher was logged in lesson already");
            }
            else if (bLoginError == LoginError.PROJECTOR_LOGGED_ALREADY)
            {
                s = Translate.Instance.T("Projector was logged in lesson already");
            }
            else if (bLoginError == LoginError.TOO_MANY_STUDENTS)
            {
                s = Translate.Instance.T("Too many students");
            }
            else if (bLoginError == LoginError.EMPTY_KEY)
            {
                s = Translate.Instance.T("Empty key");
            }
            else if (bLoginError == LoginError.EMPTY_NAME)
            {
                s = Translate.Instance.T("Empty name");
            }
            else if (bLoginError == LoginError.LONG_KEY)
            {
                s = Translate.Instance.T("It is an unknown pin");
            }
            else if (bLoginError == LoginError.INVALID_BUNDLE_ID)
            {
                s = Translate.Instance.T("Sam must change bundle ID before building for iPad!!!");
            }
            else if (bLoginError == LoginError.STORE_NOT_ANSWER)
            {
                s = "";
            }
            else
            {
                s = "Error: " + bLoginError;
            }
            return s;
        }

        /// <summary>
        /// Only SESSION_DISCONNECTED has a title; every other code yields an empty string.
        /// </summary>
        public static string GetStringCurrentErrorTitle()
        {
            string s = "";
            if (bLoginError == LoginError.SESSION_DISCONNECTED)
            {
                s = Translate.Instance.T("No connection");
            }
            return s;
        }
    }
}
