/*
 * Opens a TCP connection to an HTTP proxy, asks it with a CONNECT request to tunnel to the real
 * server, and decides success or failure from the proxy's status line. Connect drops any earlier
 * connection, starts an asynchronous connect and arms a 20 second watchdog; OnConnect stores the
 * socket in a ConnectionInfo, posts one 1024-byte receive and then sends the request through
 * SendProxyConnectRequest. OnReceive hands the bytes to ReceiveData, which raises
 * evOnConnectionProxySuccess for a 200 status and otherwise closes through OnErrorClose. Failures
 * go through OnErrorConnect or OnErrorClose, which both call Disconnect(true), and Disconnect
 * raises evOnConnectProxyFailed when a socket was stored. Socket callbacks run apart from the
 * caller's thread, so connectGuard and ConnectionInfo.connectionGuard order their access to the
 * socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Подключение к прокси
/// </summary>
 namespace Assets.Server
{
    public class ProxyConnect
    {
        /// <summary>
        /// Taken by TimeoutCallback and OnConnect, so the watchdog cannot close the pending socket
        /// while OnConnect is handling it.
        /// </summary>
        private object connectGuard = new object();
        /// <summary>
        /// State of the current connection: OnConnect replaces it on every completed attempt and
        /// Disconnect sets it to null; IsConnected and Disconnect both read it.
        /// </summary>
        private ConnectionInfo connect;
        /// <summary>
        /// Host written into the CONNECT request line, together with m_realServerPort.
        /// </summary>
        private string m_realServerIP = string.Empty;
        private int m_realServerPort;
        private ProxyConnectController.ProxyInfo _proxyInfo;
        /// <summary>
        /// Socket created by the latest Connect call; ReceiveData passes this instance to the
        /// success event.
        /// </summary>
        private Socket socket;

        /// <summary>
        /// Fires when the proxy was successfully connected
        /// </summary>
        public EventHandler evOnConnectionProxySuccess;

        /// <summary>
        /// Fires when an error occurred in the proxy and the connection was closed
        /// </summary>
        public EventHandler evOnConnectProxyFailed;

        /// <summary>
        /// Only stores the proxy and target settings; nothing is opened until Connect is called.
        /// </summary>
        public ProxyConnect(ProxyConnectController.ProxyInfo aProxyInfo, string aRealServerIP, int aRealServerPort)
        {
            _proxyInfo = aProxyInfo;
            m_realServerIP = aRealServerIP;
            m_realServerPort = aRealServerPort;
            Init();
        }

        /// <summary>
        /// Инициализация
        /// </summary>
        private void Init()
        {
        }

        /// <summary>
        /// Passes false, so finalizing the object closes any socket without raising
        /// evOnConnectProxyFailed.
        /// </summary>
        ~ProxyConnect()
        {
            Disconnect(false);
        }

        /// <summary>
        /// Установка соединения со сервером
        /// </summary>
        public void Connect()
        {
            Debug.Log("Start proxy connect ip = " + _proxyInfo.ip + " port = " + _proxyInfo.port);
            // Closes any previous connection quietly before a new socket replaces it, so a
            // repeated Connect does not leave the old socket open.
            Disconnect(false);
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.TypeOfService, 8);
            try
            {
                // The socket travels as the async state, so OnConnect and TimeoutCallback both
                // work on the same instance this call created.
                IAsyncResult result = socket.BeginConnect(_proxyInfo.ip, _proxyInfo.port,
                    new AsyncCallback(OnConnect), socket);
                // One-shot 20000 ms (20 s) watchdog on the pending connect. If OnConnect has not
                // completed by then, TimeoutCallback closes the socket, and OnConnect reports the
                // failure.
                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, socket, 20000, true);

            }
            catch (Exception e)
            {
                // Covers exceptions thrown at once by BeginConnect or by the watchdog
                // registration; later connect errors arrive in OnConnect.
                OnErrorConnect(e.ToString());
            }
            Debug.Log("PROXY Connect 0");
        }

        /// <summary>
        /// Runs once, with timedOut true only if the connect's wait handle was not signalled within
        /// the 20 s; when the connect finished first, timedOut is false and nothing happens.
        /// </summary>
        private void TimeoutCallback(object state, bool timedOut)
        {
            if (timedOut)
            {
                Debug.Log("PROXY TimeoutCallback");
                lock (connectGuard)
                {
                    Socket pendingSocket = state as Socket;
                    if (pendingSocket != null)
                        pendingSocket.Close();
                }
            }
        }

        /// <summary>
        /// Соединение со сервером установлено
        /// </summary>
        /// <param name="ar"></param>
        public void OnConnect(IAsyncResult ar)
        {
            // Set before the lock, so on every failure path connect keeps a null socket and
            // IsConnected returns false.
            connect = new ConnectionInfo();
            lock (connectGuard)
            {
                try
                {
                    Socket handlerSocket = (Socket)ar.AsyncState;
                    // A socket that TimeoutCallback has closed, or whose connect did not succeed,
                    // reports not connected and ends here with a failure report.
                    if (handlerSocket == null || handlerSocket.Connected == false)
                    {
                        if (handlerSocket != null)
                            handlerSocket.Close();
                        OnErrorConnect("socket not connected");
                        return;
                    }
                    // Completes the asynchronous connect; if it throws, the catch below reports
                    // the error through OnErrorConnect.
                    handlerSocket.EndConnect(ar);
                    Debug.Log("PROXY OnConnect");
                    connect.socket = handlerSocket;
                    connect.buffer = new byte[1024];
                    // The receive is posted before the request goes out, so the proxy's answer has
                    // a buffer waiting; this class posts no further receive, so only this first
                    // chunk is examined.
                    AsyncCallback callback = OnReceive;
                    connect.socket.BeginReceive(connect.buffer, 0, connect.buffer.Length, SocketFlags.None, callback, connect);
                    SendProxyConnectRequest(connect);
                }
                catch (Exception e)
                {
                    OnErrorConnect(e.ToString());
                }
            }
        }

        /// <summary>
        /// Ошибка при попытке соединения
        /// </summary>
        /// <param name="asError"></param>
        public virtual void OnErrorConnect(string asError)
        {
            // After Disconnect(true), which raises evOnConnectProxyFailed only when a socket was
            // stored, this method raises the event again itself, so on a failed connect listeners
            // still hear of it.
            Debug.Log("PROXY OnErrorConnect " + asError);
            Disconnect(true);
            if (evOnConnectProxyFailed != null)
            {
                evOnConnectProxyFailed(this, new EventArgs());
            }
        }

        /// <summary>
        /// Ошибка при работе с соединением
        /// </summary>
        /// <param name="asError"></param>
        public virtual void OnErrorClose(string asError)
        {
            // Unlike OnErrorConnect, the failure event comes only from Disconnect(true), so
            // listeners hear of it only if a socket was still stored.
            Debug.Log("PROXY OnErrorClose " + asError);
            Disconnect(true);

        }
        /// <summary>
        /// True only while a stored connection has a socket that still reports Connected.
        /// </summary>
        public bool IsConnected()
        {
            if (connect != null && connect.socket != null && connect.socket.Connected == true)
                return true;
            else
                return false;
        }

        protected void OnReceive(IAsyncResult ar)
        {
            ConnectionInfo conInfo = null;
            try
            {
                // The async state is the ConnectionInfo that OnConnect passed to BeginReceive.
                conInfo = (ConnectionInfo)ar.AsyncState;
                if (conInfo == null)
                    return;
                int readBytes = 0;

                lock (conInfo.connectionGuard)
                {
                    if (conInfo.socket == null)
                        return;
                    // A socket cleared by Disconnect or with a negative handle is treated as gone,
                    // and the receive is abandoned without EndReceive.
                    if (conInfo.socket.Handle.ToInt32() < 0)
                        return;
                    readBytes = conInfo.socket.EndReceive(ar);
                }

                // EndReceive returns 0 when the proxy has closed its side, which is reported as a
                // closed connection.
                if (readBytes > 0)
                    ReceiveData(conInfo.buffer, readBytes);
                else
                    OnErrorClose("readBytes == 0");

            }
            catch (SocketException e)
            {
                // Socket errors while ending the receive are reported through OnErrorClose, which
                // disconnects and may raise the failure event.
                OnErrorClose("PROXY Сервер не доступен " + e.Message);
            }

        }
        public void ReceiveData(byte[] aData, int aDataSize)
        {
            // Twelve characters is the length of a status prefix such as "HTTP/1.1 200"; a shorter
            // answer cannot be judged.
            if (aDataSize < 12)
            {
                OnErrorClose("proxy answer less 12 bytes");
                return;
            }
            // Decodes the whole buffer, but only its first 12 characters are compared below.
            string proxyAnswer = Encoding.Default.GetString(aData);

            Debug.Log("proxyAnswer = " + proxyAnswer);
            // Example: "HTTP/1.1 200 Connection established" is cut to "HTTP/1.1 200", which
            // matches the success check.
            proxyAnswer = proxyAnswer.Substring(0, 12);
            if (proxyAnswer == "HTTP/1.0 407" ||
                proxyAnswer == "HTTP/1.1 407") //407 - proxy auth required
            {
                OnErrorClose("proxy auth failed");
            }
            // Only a 200 status raises success; every other status, including the 407 handled
            // above, ends in OnErrorClose.
            if (proxyAnswer == "HTTP/1.0 200" ||
                proxyAnswer == "HTTP/1.1 200")
            {
                if (evOnConnectionProxySuccess != null)
                {
                    // The success arguments carry the same socket that sent CONNECT, so the caller
                    // goes on to talk to the real server through the tunnel.
                    evOnConnectionProxySuccess(this, new ProxyConnectedEventArgs(socket));
                }
            }
            else
                OnErrorClose("proxy some error");
        }
        /// <summary>
        /// Builds a CONNECT request for m_realServerIP and m_realServerPort and sends it
        /// asynchronously; OnSend completes the send.
        /// </summary>
        public void SendProxyConnectRequest(object aConnect)
        {
            ConnectionInfo conInfo = (ConnectionInfo)aConnect;
            lock (conInfo.connectionGuard)
            {
                if (conInfo.socket == null)
                    return;
                if (conInfo.socket.Handle.ToInt32() < 0)
                    return;

                Debug.Log("PROXY SendProxyConnectRequest");
                string data = "CONNECT ";
                data += m_realServerIP;
                data += ":";
                data += m_realServerPort;
                data += " HTTP/1.0" + "\r\n";
                data += "Proxy-Connection: Keep-Alive" + "\r\n";
                // With a login, adds a basic Proxy-Authorization header holding the Base64 of
                // "login:password", and its doubled CRLF ends the request; without one, a single
                // CRLF after the Keep-Alive header ends it.
                if (_proxyInfo.login != string.Empty)
                {
                    string users = _proxyInfo.login + ":" + _proxyInfo.password;
                    string authUsers = Assets.common.GlobalManager.Base64Encode(users);
                    data += "Proxy-Authorization: basic ";
                    data += authUsers + "\r\n\r\n";
                }
                else
                {
                    data += "\r\n";
                }
                if (conInfo.socket.Connected)
                {
                    try
                    {
                        // The request is converted with the platform default encoding, the same
                        // encoding ReceiveData uses to read the answer.
                        byte[] temp = Encoding.Default.GetBytes(data);
                        conInfo.socket.BeginSend(temp, 0, temp.Length, 0, new AsyncCallback(OnSend), conInfo);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.ToString());
                        OnErrorClose(e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Finishes the send under the connection lock; a socket that was cleared, has a negative
        /// handle or is no longer connected is skipped, and any exception closes the connection
        /// through OnErrorClose.
        /// </summary>
        protected void OnSend(IAsyncResult ar)
        {
            ConnectionInfo conInfo = (ConnectionInfo)ar.AsyncState;
            try
            {
                lock (conInfo.connectionGuard)
                {
                    Socket handlerSocket = conInfo.socket;
                    if (handlerSocket == null)
                        return;
                    if (handlerSocket.Handle.ToInt32() < 0)
                        return;
                    if (!handlerSocket.Connected)
                        return;
                    handlerSocket.EndSend(ar);
                }
            }
            catch (ObjectDisposedException e)
            {
                OnErrorClose(e.Message);
                Debug.Log(e.Message);
            }
            catch (SocketException e)
            {
                OnErrorClose(e.Message);
                Debug.Log(e.Message);
            }
            catch (Exception e)
            {
                OnErrorClose(e.Message);
                Debug.Log(e.Message);
            }

        }
        /// <summary>
        /// Does nothing when no socket is stored. Otherwise it shuts the socket down only while its
        /// handle is non-negative and it is connected, then closes it and clears connect. The catch
        /// path still closes and clears, so connect ends up null either way.
        /// </summary>
        public void Disconnect(bool aNotifyForReconnect)
        {
            if (connect != null && connect.socket != null)
            {
                try
                {
                    if (connect.socket.Handle.ToInt32() >= 0)
                    {
                        if (connect.socket.Connected)
                            connect.socket.Shutdown(SocketShutdown.Both);
                    }
                    connect.socket.Close();
                    connect.socket = null;
                    connect = null;
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                    if (connect != null && connect.socket != null)
                        connect.socket.Close();
                    if (connect != null)
                        connect.socket = null;
                    connect = null;
                }
                // Inside the branch, so the failure event is raised only when a socket was
                // actually torn down.
                if (aNotifyForReconnect)
                {
                    if (evOnConnectProxyFailed != null)
                        evOnConnectProxyFailed(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Per-connection state passed as the async state to the receive and send callbacks.
        /// </summary>
        public class ConnectionInfo
        {
            /// <summary>
            /// ADDED cause of async disposing TCPClient
            /// </summary>
            internal object closingInterlock = new object();

            /// <summary>
            /// The byte buffer being used to receive data
            /// </summary>
            internal byte[] buffer;
            /// <summary>
            /// Lock taken by OnReceive, SendProxyConnectRequest and OnSend around their use of the
            /// socket.
            /// </summary>
            internal object connectionGuard = new object();

            /// <summary>
            /// ADDED cause of async disposing TCPClient
            /// </summary>
            internal bool isClosing;

            // Holds connection socket.
            internal Socket socket;
        }
    }
}
