/*
 * Keeps one TCP link to a server, frames outgoing messages and splits incoming bytes into typed
 * handler calls. Connect works through a two-entry list of address-family attempts: a failed or
 * timed-out attempt moves on to the next, and running out of attempts raises evOnConnectFailed
 * through OnErrorConnect. A successful connect, or a socket handed back by the proxy path, starts
 * the receive loop in StartReceive and OnReceive. Received bytes pile up in a growing buffer, and
 * ReceiveData cuts whole frames off its front: a 2-byte signature, a type byte, a 2-byte packet
 * id, a 4-byte checksum, a 4-byte length and then the body. Subclasses must call
 * SetInMessageHandlers before data arrives, because ReceiveData indexes that array. SendData
 * builds outgoing frames and Send writes them asynchronously, while Disconnect tears the link down
 * and may raise evOnConnectionLost.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

using Assets.common;

namespace Assets.Server
{
	public class Client
	{
		/// <summary>
		/// Every frame starts with this value, written and read through BitConverter in the
		/// machine's byte order; CheckSignature compares the first two buffered bytes against it.
		/// </summary>
		protected UInt16 signature = 0x9753;

		/// <summary>
		/// OnConnect, TimeoutCallback and OnProxyConnectSuccess all take this lock, so a timeout
		/// cannot close a socket while OnConnect is handling that same socket.
		/// </summary>
		private readonly object _connectGuard = new object();
	   
		/// <summary>
		/// The live connection, or null while disconnected; IsConnected, SendData and Disconnect
		/// all go through it, and Disconnect sets it back to null.
		/// </summary>
		private Client.ConnectionInfo _connect = null;
		private Socket _socket = null;
		
		/// <summary>
		/// Updated on connect and on every receive callback; CheckConnection measures the silence
		/// since this moment.
		/// </summary>
		private DateTime _lastReceiveTime;

		private int _port = 0; // default
		private string _address = null;
		
		#region Settings const
		/// <summary>
		/// The keep-alive type byte in both directions: an incoming frame of this type is answered
		/// at once by OnAlive.
		/// </summary>
		private const byte _IN_ALIVE_MESSAGE = 0xFF;
		private const byte _OUT_ALIVE_MESSAGE = 0xFF;
		
		/// <summary>
		/// Sentinel sizes in ReceiveData: a size equal to the wrong-type value drops the whole
		/// buffer, and the not-enough-data value stops parsing until more bytes arrive.
		/// </summary>
		private const int _HM_WRONG_TYPE = -1;
		private const int _HM_NOT_ENOUGH_DATA = -2;
		
		private const string _INFO_MESS_CONNECT = @"Assets.Server.Client.Connect(string, int): trying to connect to {0} with {1}";
		private const string _ERR_MESS_CONNECT = @" ended in failure";
		
		/// <summary>
		/// How long, in milliseconds, an attempt may stay pending before TimeoutCallback closes its
		/// socket.
		/// </summary>
		private const int _DOWNTIME_CONNECT = 20 * 1000;
		#endregion
	
		#region declarations
		public EventHandler evOnConnectFailed;
		public EventHandler evOnConnectionLost = null;
		public EventHandler evOnConnectionSuccess = null;
		
		public EventHandler evOnConnectProxyFailed = null;
		public EventHandler evOnConnectionProxySuccess = null;
		
		/// <summary>
		/// Counter behind GetNextPacketId; Init starts it at 1.
		/// </summary>
		private UInt16 _nextPacketId;

		private ProxyConnect _proxyConnector = null;

		/// <summary>
		/// Ordered attempts tried by TryNextAttempConnect; the attempt number is -1 while no
		/// attempt is in progress.
		/// </summary>
		private List<ConnectAttemptInfo> _connectAttemptStrategy;
		private int _connectAttemptNumber = -1;
		
		/// <summary>
		/// Holds received bytes that are not yet parsed; only the first _dataBufferSize bytes are
		/// valid, and the array may be larger.
		/// </summary>
		private byte[] _dataBuffer = new byte[0];
		private int _dataBufferSize = 0;
		
		/// <summary>
		/// Per-type table read by SendData to decide whether a frame carries a length field.
		/// </summary>
		private int[] _outMessageSizes = new int[1];
		
		/// <summary>
		/// Indexed by the frame's type byte; a null slot or a type past the end sends the frame
		/// down the unknown-type path in ReceiveData.
		/// </summary>
		private Client.MessageHandler[] _inMessageHandlers;
		private Client.MessageHandler _inErrorHandler;
		
		private class ConnectAttemptInfo
		{
			public bool forceIPv6;
		}
		
		/// <summary>
		/// Per-connection state passed as the async state of receive calls; connectionGuard
		/// serialises EndReceive, BeginSend and EndSend on its socket.
		/// </summary>
		public class ConnectionInfo
		{
			internal Socket socket;
			internal byte[] buffer;
			internal bool isClosing = false;
			internal object closingInterlock = new object();
			internal object connectionGuard = new object();
		}
		
		/// <summary>
		/// Carries the connection and the optional completion event from Send to OnSend; isSecond
		/// counts the two marks that SetEventIfNeeded needs.
		/// </summary>
		public class SendEndStruct
		{
			internal Client.ConnectionInfo connect;
			
			internal SendEvent endOfSendEvent;
			internal bool isSecond = false;
		}
		 
		/// <summary>
		/// Handlers receive the whole receive buffer plus the offset and size of the message body,
		/// not a copied slice.
		/// </summary>
		public delegate void MessageHandler(byte[] aData, int aDataOffset, int aDataSize);
		
		private static Client.MessageHandler bk;
		
		protected UInt64 sessionID = 0;

		/// <summary>
		/// Incremented on every receive callback and on every send that starts; GetTicks reads it.
		/// </summary>
		private Int64 _ticks = 0;
		#endregion
		
		#region Constructors and destructor
		public Client()
		{
			CreateConnectAttemptStrategy();
			Init();
			
		}
		/// <summary>
		/// Stores only the port; the address stays null until Connect or ConnectThrowProxy sets it.
		/// </summary>
		public Client(int aport)
		{
			_port = aport;
			CreateConnectAttemptStrategy();
			Init();
		}
		private void Init()
		{
			_nextPacketId = 1;
			_lastReceiveTime = DateTime.Now;

		}

		/// <summary>
		/// Runs Disconnect(true), so if a connection is still held, evOnConnectionLost can be
		/// raised from the finalizer.
		/// </summary>
		~Client() {
			_port = 0;
			DisConnectWithFutureReconnect();
		}
		#endregion

		/// <summary>
		/// The event is set only on the second call for the same SendEndStruct. The first call only
		/// marks it: Send calls it once BeginSend is under way, and OnSend once the send is over.
		/// </summary>
		protected void SetEventIfNeeded(SendEndStruct sendEnd) {
			if (sendEnd.endOfSendEvent != null) {
				if (sendEnd.isSecond) {
					sendEnd.endOfSendEvent.Set();
				}

				// Set on both calls, so only the second call of the pair reaches the Set above.
				sendEnd.isSecond = true;
			}
		}

		/// <summary>
		/// Builds exactly two attempts, and the second always flips the first's forceIPv6. On iOS
		/// with IPv6 support the order is forced IPv6, then the address's own family; elsewhere it
		/// is the address's own family, then forced IPv6.
		/// </summary>
		private void CreateConnectAttemptStrategy() {
			_connectAttemptStrategy = new List<ConnectAttemptInfo>();
			List<ConnectAttemptInfo> connectAttemptStrategy = _connectAttemptStrategy;
			connectAttemptStrategy.Add(new ConnectAttemptInfo() { forceIPv6 = RuntimePlatform.IPhonePlayer == Application.platform && Socket.OSSupportsIPv6 } );
			connectAttemptStrategy.Add(new ConnectAttemptInfo() { forceIPv6 = !connectAttemptStrategy.Last().forceIPv6 } );
		}

		#region Connect and Receive methods
		
		/// <summary>
		/// Starts from attempt 0 when the counter is at -1, because TryNextAttempConnect increments
		/// before it compares.
		/// </summary>
		public void Connect(string address, int port)
		{
			this._address = address;
			this._port = port;
			TryNextAttempConnect();
		}

		/// <summary>
		/// With two attempts, a counter of 1 becomes 2, which is not below 2, so it is reset to -1
		/// and false tells the caller that every attempt has failed.
		/// </summary>
		private bool TryNextAttempConnect() {
			if (++_connectAttemptNumber < _connectAttemptStrategy.Count) {
				ConnectInternal(_address, _port, _connectAttemptNumber);
				return true;
			} else {
				_connectAttemptNumber = -1; 
				return false;
			}
		}

		/// <summary>
		/// Steps the counter back by one. After a success on attempt 0 it returns to -1; after a
		/// success on the second attempt it stays at 0, so the next connect starts again with that
		/// second attempt.
		/// </summary>
		private void MarkAttemptConnectSuccess() {
			_connectAttemptNumber--;
		}

		private void ConnectInternal(string address, int port, int attemptNumber) {
			// Drops any current link without raising evOnConnectionLost before the new socket
			// replaces it.
			DisConnectWithoutFutureReconnect();

			ConnectAttemptInfo connectType = _connectAttemptStrategy[attemptNumber];

			IPAddress ipAddress = null;
			// For a host name the parse fails and ipAddress stays null, so the family falls back
			// to IPv4 unless IPv6 is forced, and BeginConnect below resolves the name itself.
			IPAddress.TryParse(address, out ipAddress);
			AddressFamily family = 
				connectType.forceIPv6 ? AddressFamily.InterNetworkV6 : 
				ipAddress != null ? ipAddress.AddressFamily : AddressFamily.InterNetwork; 

			Debug.LogFormat(_INFO_MESS_CONNECT, address, family);
			try
			{
				_socket = new Socket(family, SocketType.Stream, ProtocolType.Tcp);
				
				// The socket itself is the async state, so OnConnect and TimeoutCallback act on
				// this attempt's socket even after a later attempt has replaced _socket.
				IAsyncResult result = ipAddress != null ? _socket.BeginConnect(ipAddress, port, new AsyncCallback(OnConnect), _socket) : _socket.BeginConnect(address, port, new AsyncCallback(OnConnect), _socket);
								
				// Closing the socket on timeout ends the pending connect, and its OnConnect then
				// starts the next address-family attempt. The wait is registered once, so a
				// connect that completes first never reaches this callback.
				ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, _socket, _DOWNTIME_CONNECT, true);
			}
			catch (Exception e)
			{
				Debug.Log(_INFO_MESS_CONNECT + _ERR_MESS_CONNECT);
				Debug.Log(e);
				// As a failed connect does, a throwing attempt moves on to the next one.
				if (!TryNextAttempConnect() && evOnConnectFailed != null)
					OnErrorConnect(e.ToString());
			}
		}	

		/// <summary>
		/// Does nothing when the wait ended because the connect completed; only a real timeout
		/// closes the attempt's socket.
		/// </summary>
		private void TimeoutCallback(object state, bool timedOut)  {
			if (timedOut) {
				lock(_connectGuard) {
					Debug.Log(_INFO_MESS_CONNECT + _ERR_MESS_CONNECT);
					Socket socket = state as Socket;
					if (socket != null) {
						socket.Close();
					}
				}
			}
		}

		/// <summary>
		/// An unconnected socket, including one closed by TimeoutCallback, leads to the next
		/// attempt, or to OnErrorConnect once none are left. An exception thrown here, for example
		/// by EndConnect, goes straight to OnErrorConnect without trying further attempts.
		/// </summary>
		public void OnConnect(IAsyncResult ar)
		{
			lock (_connectGuard) {
				try
				{
					Socket socket = (Socket)ar.AsyncState;
					if (socket == null || !socket.Connected) {
						if (socket != null)
							socket.Close();
						if (!TryNextAttempConnect()){
							OnErrorConnect("_socket not connected");
						}
						return;
					}
					
					socket.EndConnect(ar);
					MarkAttemptConnectSuccess();
					StartReceive(socket);
				}
				catch (Exception e)
				{
					OnErrorConnect(e.ToString());
				}
			}
		}

		/// <summary>
		/// Each connection gets a fresh ConnectionInfo with a 1024-byte receive buffer. OnConnected
		/// runs before the first BeginReceive, so success handlers can already send through
		/// _connect before any data has been read.
		/// </summary>
		private void StartReceive(Socket aSocket) {
			try
			{
				_connect = new ConnectionInfo();
				
				_connect.socket = aSocket;
				_connect.buffer = new byte[1024];
				
				OnConnected();
				_connect.socket.BeginReceive(_connect.buffer, 0, _connect.buffer.Length, SocketFlags.None, new AsyncCallback(OnReceive), _connect);
			}
			catch (Exception e)
			{
				OnErrorConnect(e.ToString());
			}	
		}
		
		public virtual void OnConnected()
		{
			_lastReceiveTime = DateTime.Now;
			
			if (evOnConnectionSuccess != null)
			{
				evOnConnectionSuccess(this, new EventArgs());
			}
		}
		
		/// <summary>
		/// Disconnects without the lost-connection event and raises evOnConnectFailed with a null
		/// sender, while the proxy path passes this as the sender.
		/// </summary>
		public virtual void OnErrorConnect(String asError) {
			Debug.Log("OnErrorConnect " + asError);

			DisConnectWithoutFutureReconnect();

			if (evOnConnectFailed != null)
			{
				evOnConnectFailed(null, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Replaces any earlier proxy connector. When the proxy is disabled, the call fails at once
		/// through evOnConnectFailed and makes no attempt.
		/// </summary>
		public void ConnectThrowProxy(string anIpAddr, int aPort)
		{
			_port = aPort;
			_address = anIpAddr;
			
			if (GlobalManager.isProxyEnabled)
			{
				if (_proxyConnector != null)
					_proxyConnector.Disconnect(false);
				
				_proxyConnector = new ProxyConnect(GlobalManager.proxyInfo, _address, _port);

				_proxyConnector.evOnConnectProxyFailed = new EventHandler(OnProxyConnectFailed);
				_proxyConnector.evOnConnectionProxySuccess = new EventHandler(OnProxyConnectSuccess);
				
				_proxyConnector.Connect();
			}
			else if (evOnConnectFailed != null)
			{
				evOnConnectFailed(this, new EventArgs());
			}
		}
		
		/// <summary>
		/// The event args must be ProxyConnectedEventArgs, or the cast throws; the proxy socket
		/// then feeds the same receive loop as a direct connect.
		/// </summary>
		private void OnProxyConnectSuccess(object sender, System.EventArgs e) {
			Debug.Log("OnProxyConnectSuccess");
			
			ProxyConnectedEventArgs ev = (ProxyConnectedEventArgs)e;
			
			lock (_connectGuard) {
				_socket = ev.PorxySocket;
				StartReceive(ev.PorxySocket);
			}
			
			//Proxy connect success
			if (evOnConnectionProxySuccess != null)
				evOnConnectionProxySuccess(this, null);
		}

		/// <summary>
		/// Raises the general failure event first and the proxy-specific one second.
		/// </summary>
		private void OnProxyConnectFailed(object sender, System.EventArgs e)
		{
			Debug.Log("OnProxyConnectFailed");
			if (evOnConnectFailed != null)
				evOnConnectFailed(this, new EventArgs());
			if (evOnConnectProxyFailed != null)
				evOnConnectProxyFailed(this, null);
		}
		
		/// <summary>
		/// Used for failures on an established link; unlike OnErrorConnect it raises
		/// evOnConnectionLost.
		/// </summary>
		public virtual void OnErrorClose(String asError) {
			Debug.Log("OnErrorClose " + asError);

			DisConnectWithFutureReconnect();
		}
		
		public bool IsConnected() {
			return _connect != null && _connect.socket != null && _connect.socket.Connected;
		}

		/// <summary>
		/// The tick count and the receive time are updated before any check, so even a callback
		/// that ends the link counts as activity. A read of zero bytes means the peer closed the
		/// link and ends the loop through OnErrorClose.
		/// </summary>
		protected void OnReceive(IAsyncResult ar)
		{
			IncreaseTicks();
			
			_lastReceiveTime = DateTime.Now;
			try
			{
				Client.ConnectionInfo con = (Client.ConnectionInfo)ar.AsyncState;
				if (con == null) {
					return;
				}

				int readBytes;
				lock (con.connectionGuard) {
					if (con.socket == null) {
						return;
					}

					if (con.socket.Handle.ToInt32() < 0) {
						return;
					}

					readBytes = con.socket.EndReceive(ar);
				}
				if (readBytes > 0)
				{
					ReceiveData(con.buffer, readBytes);
					// ReceiveData closes the link on a bad frame, and then no receive follows.
					Socket socket = con.socket;
					if (socket != null)
						socket.BeginReceive(con.buffer, 0, con.buffer.Length, SocketFlags.None, new AsyncCallback(OnReceive), con);
				}
				else
				{
					OnErrorClose("readBytes == 0");
				}
			}
			catch (SocketException e)
			{
				OnErrorClose("Сервер не доступен " + e.Message);
			}
			catch (ObjectDisposedException)
			{
				// Disconnect closed the socket while this receive was pending: the link is already down.
			}
		}

		/// <summary>
		/// Appends the new bytes, then takes complete frames off the front until fewer than 9 bytes
		/// are left or a frame is incomplete. A data frame with a 10-byte body removes 10 + 4 + 9 =
		/// 23 bytes.
		/// </summary>
		public void ReceiveData(byte[] aData, int aDataSize)
		{
			CopyToBuffer(aData, aDataSize);

			int signatureLength = 2;
			
			int headerLength = signatureLength + 1 + 2 + 4; //signature + type + packetID + check sum 
			
			while (_dataBufferSize >= headerLength)
			{
				lock(_dataBuffer)
				{
					// A bad signature closes the link and discards everything buffered, since no
					// frame boundary can be found after it.
					if (!CheckSignature())
					{
						OnSignatureError(_dataBuffer, _dataBufferSize);
						RemoveMessage(_dataBufferSize);
						break;
					}
					
					int i = signatureLength; // Move to type position
					byte type = _dataBuffer[i]; // Read type
					i++;
					
					// Header fields are read in machine byte order, the same order SendData uses
					// to write them.
					UInt16 packetId = BitConverter.ToUInt16(_dataBuffer, i);
					i += 2;
					
					UInt32 needCheckSum = BitConverter.ToUInt32(_dataBuffer, i);
					i+=4;
					
					Int32 messageSize = 0;
					
					//Check size
					int dataLength = _dataBufferSize - i;
					
					if (type == _IN_ALIVE_MESSAGE)
					{
						// OnAlive returns 4, so 4 + 9 = 13 bytes are removed for a keep-alive. A
						// keep-alive not yet fully arrived waits for the next receive.
						messageSize = dataLength < sizeof(Int32) ? _HM_NOT_ENOUGH_DATA : OnAlive();
					}
					else
					{
						if (dataLength < sizeof (Int32))
							messageSize = _HM_NOT_ENOUGH_DATA;
						else
						{
							// A negative length closes the link and discards the buffer; a length
							// larger than the bytes that have arrived waits for more data.
							messageSize = BitConverter.ToInt32(_dataBuffer, i);
							
							if (messageSize < 0)
							{
								OnErrorClose("wrong message size");
								RemoveMessage(_dataBufferSize);
								break;
							}
							
							if(dataLength - sizeof (Int32) < messageSize)
								messageSize = _HM_NOT_ENOUGH_DATA;
						}

						if (messageSize != _HM_NOT_ENOUGH_DATA)
						{
							// The checksum is the sum of the body bytes, starting after the length
							// field at offset 13; a body of 1, 2, 3 gives 6.
							UInt32 checkSum = CalculateChecksum(_dataBuffer, messageSize, i + 4 );
							
							// A frame whose stored checksum does not match is reported and skipped
							// whole (9 header bytes, 4 length bytes and the body), and parsing
							// goes on with the next frame.
							if (((needCheckSum > 0) && (_dataBufferSize < sizeof(UInt32) + 1 )) || //Check need check sum
								((_dataBufferSize > sizeof(UInt32))  && (needCheckSum != checkSum)))
							{
								messageSize += headerLength + sizeof(Int32);
								
								OnCheckSumError(needCheckSum, checkSum);
								RemoveMessage(messageSize);
								continue;
							}

							// Every frame sits at the start of the buffer, so the body always
							// begins at offset 13. A handler exception is logged and does not stop
							// the loop.
							if ((type < _inMessageHandlers.Length) && (_inMessageHandlers[type] != null))
							{
								try
								{
									// move offset to begin of message
									_inMessageHandlers[type](_dataBuffer, headerLength + sizeof(Int32), messageSize);
								}
								catch (Exception e)
								{
									Debug.Log("_inMessageHandlers exeception = " + e);
								}
								// A non-zero packet id marks a reply, so its pending request is
								// removed from MessagesQueue.
								if (packetId != 0)
									MessagesQueue.GetInstance().RemoveMessage(packetId);
								
								messageSize += sizeof(Int32); // add sizeof message messageSize
							}
							else
							{
								// An unknown type goes to _inErrorHandler at offset 9, where the
								// length field is, and also to the handler in slot 1 at the body
								// offset.
								Debug.Log("packetId " + packetId + " of type " + type + " with iMessageSize " + messageSize);

								//Move to onDefaultHandler
								_inErrorHandler(_dataBuffer, headerLength, messageSize);
								
								_inMessageHandlers[1](_dataBuffer, headerLength + sizeof(Int32), messageSize);
								
								if (packetId!=0)
								MessagesQueue.GetInstance().RemoveMessage(packetId);
								
								messageSize+=sizeof(Int32); // add sizeof message messageSize
							}
						}
					}
					
					// Keeps the incomplete frame in the buffer for the next receive.
					if (messageSize == _HM_NOT_ENOUGH_DATA)
						break;
					else
					{
						if (messageSize == _HM_WRONG_TYPE)
							messageSize = _dataBufferSize;
						else
							messageSize += headerLength;
					}
					
					//Message was handled remove it
					RemoveMessage(messageSize);
				}
			}
		}

		/// <summary>
		/// Hook for subclasses; the default only logs, and the frame is still skipped.
		/// </summary>
		protected virtual void OnCheckSumError(UInt32 aExpectedCheckSum, UInt32 aActalCheckSum) {
			Debug.Log("Checksum error was detected");
		}
		
		/// <summary>
		/// Returns 0 when the size is zero or negative.
		/// </summary>
		private UInt32 CalculateChecksum(byte[] aData, int aDataSize, int shift) {
			UInt32 result = 0;
			if(aDataSize > 0)
			{
				for (int i = shift; i < aDataSize + shift; i++)
				{
					result += aData[i];
				}
			}
			return result;
		}
		
		/// <summary>
		/// Answers the keep-alive at once from inside the receive path, with packet id 0 and a
		/// one-byte zero body.
		/// </summary>
		private int OnAlive()
		{
			byte[] data = new byte[1];
			data[0] = 0;
		    SendData(_OUT_ALIVE_MESSAGE, 0, data,1);
			return sizeof(Int32); //return message bodyh size;
		}
		
		/// <summary>
		/// Grows the buffer by at least double. A 100-byte array that receives 1024 bytes while 40
		/// are held needs 1064, so it becomes 100 + max(100, 1024) = 1124 bytes.
		/// </summary>
		private void CopyToBuffer(byte[] aData, int aDataSize)
		{
			lock(_dataBuffer)
			{
				if (_dataBuffer.Length < _dataBufferSize + aDataSize)
				{
					int newBufferSize = _dataBuffer.Length + Math.Max(_dataBuffer.Length, aDataSize);
					byte[] newBufer = new byte[newBufferSize];

					Array.Copy(_dataBuffer, 0, newBufer, 0, _dataBufferSize);

					_dataBuffer = newBufer;
				}
				
				Array.Copy(aData, 0, _dataBuffer ,_dataBufferSize, aDataSize);
				
				_dataBufferSize += aDataSize;
			}
		}
		
		/// <summary>
		/// Moves the remaining bytes to the front; passing _dataBufferSize empties the buffer.
		/// </summary>
		private void RemoveMessage(int aMessageSize)
		{
			_dataBufferSize -= aMessageSize;
			Array.Copy(_dataBuffer, aMessageSize, _dataBuffer, 0, _dataBufferSize);
		}
		
		private bool CheckSignature()
		{
			return signature == BitConverter.ToUInt16(_dataBuffer, 0);
		}

		/// <summary>
		/// The default closes the link with the reconnect event; subclasses may override it.
		/// </summary>
		protected virtual void OnSignatureError(byte[] aData, int aDataSize)
		{
			OnErrorClose("signature error");
		}	

		protected void SetInMessageHandlers(Client.MessageHandler[] aMessageHandlers, int[] aMessageSizes, Client.MessageHandler anErrorHandler)
		{
			// A null array becomes an empty one, and a null error handler becomes OnDefaultError,
			// which only logs.
			_inMessageHandlers = (aMessageHandlers != null) ? aMessageHandlers : new MessageHandler[0];
			
			_inErrorHandler = anErrorHandler != null ? anErrorHandler : OnDefaultError;
		}

		protected void SetInMessageHandlers(Client.MessageHandler[] aMessageHandlers, int[] aMessageSizes)
		{
			SetInMessageHandlers(aMessageHandlers, aMessageSizes, null);
		}

		protected void SetInMessageHandlers(Client.MessageHandler[] aMessageHandlers)
		{
			SetInMessageHandlers(aMessageHandlers, null, null);
		}

		private static void OnDefaultError(byte[] aData, int aDataOffset, int aDataSize)
		{
			Debug.Log("Unhandled packet was received");
		}
		
		#endregion

		#region Send methods
		/// <summary>
		/// Silently drops empty data, a missing connection and a closed handle. A socket that is no
		/// longer connected is closed through OnErrorClose after the lock has been released.
		/// </summary>
		public void Send(object aConnect, byte[] aData, UInt32 size, SendEvent anEndOfSendEvent)
		{
			if (size == 0)
				return;
			if(aConnect == null)
			{
				Debug.Log("aConnect is null");
				return;
			}
			bool needClose = false;
			if(!(aConnect is ConnectionInfo))
			{
				Debug.Log("aConnect is not ConnectionInfo");
				return;
			}
			ConnectionInfo connectInfo = (ConnectionInfo)aConnect;
			SendEndStruct sendEnd = new Client.SendEndStruct(){connect = connectInfo, endOfSendEvent = anEndOfSendEvent};
			lock (connectInfo.connectionGuard)
			{
				if (connectInfo.socket == null) 
				{
					return;
				}

				//Check that client conected
				if(connectInfo.socket.Handle.ToInt32() < 0)
				{
					return;
				}

				if (!connectInfo.socket.Connected)
				{
					needClose = true;
				}
				else
				{
					IncreaseTicks();
					try
					{
						connectInfo.socket.BeginSend(aData, 0, (int)size, SocketFlags.None, new AsyncCallback(OnSend), sendEnd);
						// First of the two marks; OnSend gives the second mark.
						SetEventIfNeeded(sendEnd);
					}
					catch (Exception e)
					{
						Debug.Log(e.ToString());
						needClose = true;
					}
				}
			}

			if (needClose) {
				OnErrorClose("needClose==true");
			}
		}
		
		/// <summary>
		/// Every path that does not throw marks the event once, so a waiter is released even when
		/// the socket has gone away.
		/// </summary>
		protected void OnSend(IAsyncResult ar)
		{
			SendEndStruct sendEnd = (SendEndStruct)ar.AsyncState;
			ConnectionInfo connectInfo = sendEnd.connect;
			try {
				lock (connectInfo.connectionGuard) {
					Socket socket = connectInfo.socket;
					if (socket == null) {
						SetEventIfNeeded(sendEnd);
						return;
					}

					//Check that client conected
					if(socket.Handle.ToInt32() < 0)
					{
						SetEventIfNeeded(sendEnd);
						return;
					}

					if (!socket.Connected)
					{
						SetEventIfNeeded(sendEnd);
						return;
					}
					 
					socket.EndSend(ar);
					SetEventIfNeeded(sendEnd);
				}
			} catch (System.ObjectDisposedException e)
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
		
		public virtual void SendData(byte aType, UInt16 aPacketId, byte[] aData, UInt32 size)
		{
			// Builds a frame of 2 signature bytes, the type, 2 packet-id bytes, an optional 4-byte
			// length and then the body. Outgoing frames carry no checksum field. Type 5 with a
			// 3-byte body gives 5 + 4 + 3 = 12 bytes.
			int offset = 5;

			// The length field is left out only when the type is 0, lies within _outMessageSizes
			// and that entry is non-negative; the order of the checks keeps an out-of-range type
			// from indexing the array.
			bool exsistsMessageSize = aType >= _outMessageSizes.Length || aType > 0 || _outMessageSizes[aType] < 0;
			if(exsistsMessageSize) {
				offset += 4;
			}

			byte[] data = new byte[offset + size];
			
			//Set signature
			Array.Copy( BitConverter.GetBytes(signature), 0,  data, 0, 2);
			
			//Set type 
			data[2] = aType; 

			//Set message id
			Array.Copy(BitConverter.GetBytes(aPacketId), 0, data, 3, 2);

			int movingOffset = 5;
			if (exsistsMessageSize)
			{
				Array.Copy(BitConverter.GetBytes(size), 0, data, movingOffset, 4);
				movingOffset += 4;
			}

			if (size > 0)
				Array.Copy(aData, 0, data, movingOffset, size);

			// Sent on the current connection; if there is none, Send logs and drops the frame.
			Send(_connect, data, (uint)data.Length, null);
		}

		public void SetNextPacketId(UInt16 packetId) {
			_nextPacketId = packetId;
		}

		/// <summary>
		/// Increments before returning, so the first id after Init is 2.
		/// </summary>
		public UInt16 GetNextPacketId() {
			lock (this) {
				++_nextPacketId;
				return _nextPacketId;
			}
		}

		/// <summary>
		/// A request that needs an answer gets a fresh id. Types below 254 are also recorded in
		/// MessagesQueue, and ReceiveData removes that entry when a frame with the same id arrives.
		/// </summary>
		public virtual void SendData(byte aType, DataBuffer aData, bool isNeedAnswer)
		{
			UInt16 packetId = isNeedAnswer ? GetNextPacketId() : (UInt16)0;
			if (packetId != 0 && aType < 254)
				MessagesQueue.GetInstance().AddMessage(packetId, aType, aData);
			
			SendData(aType, packetId, aData.GetBuffer(), aData.GetBufferSize());
		}

		public virtual void SendData(byte aType, UInt16 aPacketId, DataBuffer aData)
		{
			SendData(aType, aPacketId, aData.GetBuffer(), aData.GetBufferSize());
		}

		protected void SetOutMessageSizes(int[] aMessageSizes)
		{
			_outMessageSizes = (aMessageSizes != null) ? aMessageSizes : new int[0];
		}

		#endregion
		
		public virtual void DisConnectWithFutureReconnect()
		{
			Disconnect(true);
		}

		public virtual void DisConnectWithoutFutureReconnect() {
			Disconnect(false);
		}

		/// <summary>
		/// Does nothing, and raises no event, when no connection is held. Shutdown is attempted
		/// only on a valid, connected socket. If anything throws, Close is tried once more and
		/// _connect is still cleared, so later calls see the link as down.
		/// </summary>
		private void Disconnect(bool aNotifyForReconnect)
		{
			if (_connect != null && _connect.socket != null) {  

				Debug.Log("Disconnect " + aNotifyForReconnect);
				
				try
				{	
					if (_proxyConnector != null)
						_proxyConnector.Disconnect(aNotifyForReconnect);
					
					//Check that client conected
					if(_connect.socket.Handle.ToInt32() >= 0)
					{
						if(_connect.socket.Connected) {
							_connect.socket.Shutdown(SocketShutdown.Both);
						}
					}
	
					_connect.socket.Close();
					_connect.socket = null;
					_connect = null;
				}
				catch (Exception e)
				{
					Debug.Log(e);

					try {
					if (_connect != null && _connect.socket != null)
						_connect.socket.Close();
					}
					catch (Exception ex)
					{
						Debug.Log(ex);
					}
					
					if (_connect != null) {
						_connect.socket = null;
						_connect = null;
					}
				}

				// Raised only after cleanup, so handlers that reconnect start from a cleared
				// state.
				if(aNotifyForReconnect && evOnConnectionLost != null) {
					evOnConnectionLost(this, new EventArgs());
				}
			}
		}
		
		protected void IncreaseTicks()
		{
			Interlocked.Increment(ref _ticks);
		}
		
		public Int64 GetTicks()
		{
			return _ticks;
		}
	
		/// <summary>
		/// Must be called periodically. After more than 20 seconds without a receive callback, a
		/// connected link is closed with the reconnect event.
		/// </summary>
		public void CheckConnection() {
			if (IsConnected()) {
				TimeSpan time = DateTime.Now - _lastReceiveTime;
				if (time.TotalSeconds > 20) {
					OnErrorClose("too long client don't receive any new messages");
				}
			}
		}
	}
}
