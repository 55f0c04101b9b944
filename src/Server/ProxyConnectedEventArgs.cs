/*
 * Event data that hands the socket of a connection made through a proxy to the event's handlers.
 */
using System;
using System.Net.Sockets;

namespace Assets.Server
{
	public class ProxyConnectedEventArgs: EventArgs
	{
		public ProxyConnectedEventArgs(Socket aSocket)
		{
			m_socket = aSocket;
		}


		public Socket PorxySocket {
			get { return m_socket; }
		}


		private Socket m_socket;
	};
}
