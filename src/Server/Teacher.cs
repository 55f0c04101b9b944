/*
 * Logs a teacher into a tests session once the tariff manager has had some response, and holds the
 * request back until then. Login either signs in at once or stores the session and sets a flag.
 * Update, called repeatedly, checks the flag and logs a waiting message on each call while no
 * response has come. When a response arrives, it calls Login again and clears the flag.
 */
using AssemblyCSharp;
using UnityEngine;
using SDKBOX.iap;
 namespace Assets.Server
{
    public class Teacher : IParticipator
    {
        private int _code;
        private bool _isNeedToLogin;
        TestsSession _loginSession;
        public Teacher(int code)
        {
            _code = code;
            _isNeedToLogin = false;
        }
        public void Login(TestsSession session)
        {
            if (TariffManager.Instance.wasSomeResponse)
            {
                Debug.Log("login-1");
                session.LoginAsTeacher(_code, 1);
            }
            else
            {
                Debug.Log("login-2");
                _isNeedToLogin = true;
                // Stores the session so that Update can repeat the login once the tariff response
                // has arrived.
                _loginSession = session;
            }
        }

        public void SetCode(int code)
        {
            _code = code;
        }
        public void Update()
        {
            if(_isNeedToLogin)
            {
                if(SDKBOX.iap.TariffManager.Instance.wasSomeResponse)
                {
                    // By this point wasSomeResponse is true, so Login takes the immediate path,
                    // and the flag is cleared after it.
                    Login(_loginSession);
                    _isNeedToLogin = false;
                }
                else
                {
                    Debug.Log("No response from tariffes");
                }
            }
        }
    }
}
