/*
 * Resolves the host address the client connects to. GetIp answers at once from the cached _ip,
 * preferring a PlayerPrefs "serverHost" value when one is stored. Only when the cache is empty
 * does a Unity coroutine download the address from _URL. GetIpFromProxy fetches the same URL
 * through an HTTP proxy with HttpWebRequest, chaining BeginGetResponse and BeginRead calls that
 * share one RequestState, while thread-pool waits abort a stalled phase. Both fetch paths store
 * the received text in _ip so later calls reuse it, and ResetIp empties the cache to force a new
 * fetch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Assets.Server
{

public class IpController : MonoBehaviour
{
    #region Константы

    // Ошибки
    private const string _ERR_TIME_OUT = "err: Connection timeout!";
    private const string _ERR_RESPONSE = "err: Assets.Server.IpController.GetIpFromProxy: response is null!";
    private const string _ERR_STREAM = "err: Assets.Server.IpController.GetIpFromProxy: response.GetResponseStream() is null!";
    private const string _ERR_STATE = "err: Assets.Server.IpController.ReadStream: state is null!";

    // WEB
    private const string _URL = "http://www.ip-service.example/get_ip.php";
    /// <summary>
    /// The value is in milliseconds, as RegisterWaitForSingleObject expects: 30*1000 = 30000, which
    /// is 30 seconds.
    /// </summary>
    private const int _TIME_OUT = 30*1000;
    /// <summary>
    /// Size of the read buffer; each BeginRead delivers at most this many bytes.
    /// </summary>
    private const int _BYTE_COUNT = 1024;

    #endregion

    #region Членые данные

    // IP
    private string _ip = "sessions.quiz-server.example";

    #endregion

    #region Внутренние структуры

    /// <summary>
    /// Carries one proxy request through its asynchronous callbacks. It holds the read buffer, the
    /// text gathered so far, the request, response and stream to abort or close on timeout, and the
    /// caller's two callbacks.
    /// </summary>
    public class RequestState
    {
        public byte[] buffer;
        public int count;
        public StringBuilder requestData;
        public HttpWebRequest request;
        public HttpWebResponse response;
        public Stream stream;

        public Action<string> success;
        public Action<string> failed;
    }

    #endregion

    #region Публичные функции

    /// <summary>
    /// Returns the cached address (or the PlayerPrefs "serverHost" when set) at once. Only when it is empty is it fetched from _URL, and then
    /// the callbacks run later from the coroutine.
    /// </summary>
    public void GetIp(Action<string> actSuccess, Action<string> actFailed)
    {
        if (string.IsNullOrEmpty(_ip))
        {
            StartCoroutine(CoroutineGetIp(actSuccess, actFailed));
            return;
        }

        actSuccess(PlayerPrefs.GetString("serverHost", _ip));
    }

    public void ResetIp()
    {
        _ip = string.Empty;
    }

    /// <summary>
    /// The WWW download is yielded until it finishes. On error only actFailed runs and _ip stays
    /// empty, so the next GetIp call starts a new download.
    /// </summary>
    private IEnumerator CoroutineGetIp(Action<string> actSuccess, Action<string> actFailed)
    {
        WWW www = new WWW(_URL);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            actFailed(www.error);
            yield break;
        }

        // The raw response text becomes the cache and goes straight to actSuccess; later GetIp
        // calls still prefer a stored serverHost.
        _ip = www.text;
        actSuccess(_ip);
    }

    public void GetIpFromProxy(ProxyConnectController.ProxyInfo pInfo, Action<string> actSuccess, Action<string> actFailed)
    {
        // The request is created before the try, so an exception from WebRequest.Create reaches
        // the caller rather than actFailed.
        var webRequest = (HttpWebRequest)WebRequest.Create(_URL);

        try
        {
            // The proxy address is built as "ip:port", and the true argument makes the proxy
            // bypass local addresses.
            var myProxy = new WebProxy(pInfo.ip + ":" + pInfo.port, true);
            myProxy.Credentials = new NetworkCredential(pInfo.login, pInfo.password);
            webRequest.Proxy = myProxy;

            RequestState state = new RequestState();
            state.buffer = new byte[_BYTE_COUNT];
            state.count = 0;
            state.request = webRequest;
            state.response = null;
            state.requestData = new StringBuilder(string.Empty);
            state.stream = null;
            state.success = actSuccess;
            state.failed = actFailed;

            // Runs when the response arrives. It stores the response and stream in state, starts
            // the first chunk read into ReadStream, and arms a separate 30-second wait for that
            // read; any exception here is reported through failed.
            AsyncCallback callback = delegate(IAsyncResult aResult)
            {
                try
                {
                    var response = webRequest.EndGetResponse(aResult) as HttpWebResponse;
                    if (response == null)
                        throw new Exception(_ERR_RESPONSE);

                    state.response = response;

                    state.stream = response.GetResponseStream();
                    if (state.stream == null)
                        throw new Exception(_ERR_STREAM);

                    // state.count is 0, so the first chunk fills the buffer from its start.
                    IAsyncResult result = state.stream.BeginRead(state.buffer, state.count, _BYTE_COUNT, ReadStream, state);
                    ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, ReadTimeoutCallback, state, _TIME_OUT, true);
                }
                catch (Exception e)
                {
                    state.failed(e.ToString());
                }
            };

            // The closure captures state, so no AsyncState is passed here. The one-shot wait calls
            // TimeoutCallback either when the response completes (timedOut false) or after 30
            // seconds.
            IAsyncResult ar = webRequest.BeginGetResponse(callback, null);
            ThreadPool.RegisterWaitForSingleObject(ar.AsyncWaitHandle, TimeoutCallback, state, _TIME_OUT, true);
        }
        catch (Exception e)
        {
            actFailed(e.ToString());
        }
    }

    /// <summary>
    /// Called once by the thread pool and acts only on a real timeout: it aborts the request and
    /// reports _ERR_TIME_OUT.
    /// </summary>
    private static void TimeoutCallback(object obj, bool timedOut)
    {
        if (!timedOut)
            return;

        var state = obj as RequestState;
        if (state != null)
        {
            state.request.Abort();
            state.failed(_ERR_TIME_OUT);
        }
    }

    /// <summary>
    /// Closes the stream before aborting the request. Only the first chunk read is guarded this
    /// way, because reads started from ReadStream register no wait.
    /// </summary>
    private static void ReadTimeoutCallback(object obj, bool timedOut)
    {
        if (!timedOut)
            return;

        var state = obj as RequestState;
        if (state != null)
        {
            state.stream.Close();
            state.request.Abort();
            state.failed(_ERR_TIME_OUT);
        }
    }

    /// <summary>
    /// Completion handler for each chunk. A zero-byte read means end of stream, so the gathered
    /// text is cached in _ip and passed to success. Otherwise the chunk is appended as ASCII and
    /// the next read refills the buffer from offset 0. For example, a 14-byte body arrives as one
    /// 14-byte read and then one 0-byte read.
    /// </summary>
    private void ReadStream(IAsyncResult aResult)
    {
        var state = aResult.AsyncState as RequestState;
        // This throw happens outside the try because no state means there is no failed callback to
        // call.
        if (state == null)
            throw new Exception(_ERR_STATE);

        try
        {
            int bytes = state.stream.EndRead(aResult);
            if (bytes == 0)
            {
                state.stream.Close();
                _ip = state.requestData.ToString();
                state.success(_ip);
            }
            else
            {
                state.requestData.Append(Encoding.ASCII.GetString(state.buffer, 0, bytes));
                state.stream.BeginRead(state.buffer, 0, _BYTE_COUNT, ReadStream, state);
            }
        }
        catch (Exception e)
        {
            state.failed(e.ToString());
        }
    }

    #endregion
}

}
