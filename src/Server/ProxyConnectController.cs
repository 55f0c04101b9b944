/*
 * A Unity component that detects a Windows system proxy in the registry and shows a panel where
 * the user enters proxy credentials. Awake reads the ProxyEnable flag. When a proxy is on and
 * GlobalManager does not already hold one, Start prefills the login with the Windows user name,
 * parses ProxyServer into _proxyInfo and shows objProxy. OnProxyLogin, called from the panel,
 * checks the login, copies the credentials, shows objLoading and asks ipController.GetIpFromProxy
 * to test them. Both result callbacks queue their work on DoOnMainThread.ExecuteOnMainThread
 * instead of changing objects directly, and success stores the proxy settings in GlobalManager.
 */
using Assets.Server;
using System;
using UnityEngine;
using System.Linq;
using App.Component;
using Microsoft.Win32;
namespace Assets.Server
{
    public class ProxyConnectController : MonoBehaviour
    {
        public GameObject objLoading;
        public GameObject objProxy;
        public Notify notify;
        public Assets.common.InputFieldController ifctrLogin;
        public Assets.common.InputFieldController ifctrPassword;
        public IpController ipController;
        #region ProxyInfo
        /// <summary>
        /// Proxy address and credentials; because it is a struct, GetProxyInfo hands out a copy and
        /// changes to that copy do not reach _proxyInfo.
        /// </summary>
        [Serializable]
        public struct ProxyInfo
        {
            public ProxyInfo(string ip, int port, string login, string password)
            {
                this.ip = ip;
                this.port = port;
                this.login = login;
                this.password = password;
            }
            public string ip;
            public int port;
            public string login;
            public string password;
        }
        #endregion
        private ProxyInfo _proxyInfo;
        private bool _isProxyEnabled;

        #region Consts
        private const string _PROXY_PATH_STR = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings";
        private const string _USER_SETTINGS_PATH_STR = @"HKEY_CURRENT_USER\Volatile Environment";
        private const string _USERNAME_STR = "USERNAME";
        private const string _USERDOMAIN_STR = "USERDOMAIN";
        private const string _PROXY_ENABLE_STR = "ProxyEnable";
        private const string _PROXY_SERVER_STR = "ProxyServer";
        private const string _SLASH_STR = @"\";
        private const char _SPLITER = ':';
        private const char _SPLITER_EQUALLY = '=';
        private const char _SPLITER_ENTRIES = ';';
        private const string _ERR_MESS_LOGIN_EMPTY_STR = "enter your login account windows";
        private const string _ERR_MESS_CONNECTION_STR = "can not connect to the proxy server";
        #endregion
        void Awake()
        {
            Init();
        }
        void Start()
        {
            // Skips the panel when GlobalManager already has a proxy enabled, so a proxy that has
            // been set up is not asked for again.
            if(_isProxyEnabled&& !Assets.common.GlobalManager.isProxyEnabled)
            {
                GetUserNameFromReg();
                GetProxyAddress();
                objProxy.SetActive(true);
            }
        }
        private void Init()
        {
            // A value of 1 means the system proxy is on; a missing value falls back to the default
            // 0, which counts as off.
            _isProxyEnabled = (int)Registry.GetValue(_PROXY_PATH_STR, _PROXY_ENABLE_STR, 0) == 1;
        }
        private void GetUserNameFromReg(bool isWithDomain = false)
        {
            string userName = isWithDomain ? (string)Registry.GetValue(_USER_SETTINGS_PATH_STR, _USERDOMAIN_STR, 0)  + _SLASH_STR :string.Empty;
            userName += (string)Registry.GetValue(_USER_SETTINGS_PATH_STR, _USERNAME_STR, 0);
            ifctrLogin.inputField.text = userName;
        }
        public void OnProxyLogin()
        {
            // Stops before any network work when the login field is empty; IsFieldsAllRight shows
            // the notice itself.
            if (!IsFieldsAllRight()) return;
            _proxyInfo.login = ifctrLogin.GetText();
            _proxyInfo.password = ifctrPassword.GetText();
            objLoading.SetActive(true);
            ipController.GetIpFromProxy(_proxyInfo, OnProxyLoginSuccess, OnProxyLoginFailed);
        }
        private void OnProxyLoginSuccess(string ip)
        {
            // Success hides both the loading and proxy panels and only then publishes the proxy
            // settings to GlobalManager, all inside the queued action.
            DoOnMainThread.ExecuteOnMainThread.Enqueue(()=> {
            objLoading.SetActive(false);
            objProxy.SetActive(false);
            Assets.common.GlobalManager.isProxyEnabled = true;
            Assets.common.GlobalManager.proxyInfo = _proxyInfo;
            });
        }
        private void OnProxyLoginFailed(string mess)
        {
            // On failure the proxy panel stays open so the user can retry; only the loading
            // indicator is hidden and a notice is shown.
            DoOnMainThread.ExecuteOnMainThread.Enqueue(()=> {
            objLoading.SetActive(false);
            notify.Show(Assets.common.Translate.Instance.T(_ERR_MESS_CONNECTION_STR),true);
                Debug.Log(mess);
            });
        }
        /// <summary>
        /// Only the login is checked; an empty password is accepted.
        /// </summary>
        private bool IsFieldsAllRight()
        {
            if(ifctrLogin.GetLength()==0)
            {
                notify.Show(Assets.common.Translate.Instance.T(_ERR_MESS_LOGIN_EMPTY_STR), true);
                ifctrLogin.SetWrongValue();
                return false;
            }
            return true;
        }
        public ProxyInfo GetProxyInfo()
        {
            return _proxyInfo;
        }
        public bool IsProxyEnabled()
        {
            return _isProxyEnabled;
        }
        private void GetProxyAddress()
        {            
            string adr = (string)Registry.GetValue(_PROXY_PATH_STR, _PROXY_SERVER_STR, string.Empty);
            // Example: "proxy.local:3128" splits into ["proxy.local", "3128"], giving host
            // "proxy.local" and port 3128. "http=proxy.local:3128;https=proxy.local:3129" splits
            // into ["http=proxy.local", "3128;https=proxy.local", "3129"].
            string[] adrs = adr.Split(_SPLITER);
            // When the first piece holds '=', the text after it is the host, so "http=proxy.local"
            // gives "proxy.local".
            _proxyInfo.ip = adrs.First().Contains(_SPLITER_EQUALLY)?adrs.First().Split(_SPLITER_EQUALLY)[1]:adrs.First();
            // With no ':' there is no port part, and _proxyInfo.port keeps its old value, 0 when
            // it was never set.
            if (adrs.Length<=1) return;
            try
            {
                // A port that is not a number is logged and leaves the previous port in place. Set
                // per protocol ("http=host:port;https=host:port"), the first entry's port is taken.
                _proxyInfo.port = Convert.ToInt32(adrs[1].Split(_SPLITER_ENTRIES)[0]);
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
        }

    }
}
