// Stand-in for the session server: a console program that listens on this machine only.
// dotnet run --project stubs/Server [-- --port 80 --data DIR]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace ServerStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 80;
			string data = Path.Combine(Path.GetTempPath(), "session-server");
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port")
					port = int.Parse(args[i + 1]);
				else if (args[i] == "--data")
					data = args[i + 1];
				else
				{
					Console.Error.WriteLine("usage: Server [--port 80] [--data DIR]");
					return 2;
				}
			}
			using (SessionServer server = new SessionServer(port, data))
			{
				// Ctrl-C (SIGINT) or SIGTERM stops it.
				ManualResetEventSlim stop = new ManualResetEventSlim();
				using (PosixSignalRegistration sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, Stop))
				using (PosixSignalRegistration sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Stop))
				{
					server.Start();
					stop.Wait();
				}
				Log.Line("stopping");

				void Stop(PosixSignalContext context)
				{
					context.Cancel = true;
					stop.Set();
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Accepts clients on 127.0.0.1 and ::1 and hands each connection's frames to the Hub.
	/// </summary>
	public sealed class SessionServer : IDisposable
	{
		readonly int m_port;
		readonly List<TcpListener> m_listeners = new List<TcpListener>();
		readonly CancellationTokenSource m_stop = new CancellationTokenSource();
		readonly Hub m_hub;

		public SessionServer(int port, string dataDir)
		{
			m_port = port;
			m_hub = new Hub(new Store(dataDir));
		}

		public void Start()
		{
			foreach (IPAddress address in new[] { IPAddress.Loopback, IPAddress.IPv6Loopback })
			{
				TcpListener listener = new TcpListener(address, m_port);
				try
				{
					listener.Start();
				}
				catch (SocketException e) when (address.AddressFamily == AddressFamily.InterNetworkV6)
				{
					Log.Line("not listening on [::1]:" + m_port + ": " + e.Message);
					continue;
				}
				m_listeners.Add(listener);
				Log.Line("listening on " + listener.LocalEndpoint);
				_ = AcceptAsync(listener);
			}
		}

		async Task AcceptAsync(TcpListener listener)
		{
			while (!m_stop.IsCancellationRequested)
			{
				Socket socket;
				try
				{
					socket = await listener.AcceptSocketAsync(m_stop.Token);
				}
				catch (Exception e) when (e is OperationCanceledException || e is ObjectDisposedException || e is SocketException)
				{
					return;
				}
				_ = Task.Run(() => ServeAsync(new Connection(socket)));
			}
		}

		async Task ServeAsync(Connection connection)
		{
			Session session = m_hub.Open(connection);
			Log.Line(connection + ": connected");
			try
			{
				Frame frame;
				while ((frame = await connection.ReadAsync(m_stop.Token)) != null)
					m_hub.Handle(session, frame);
			}
			catch (Exception e)
			{
				Log.Line(connection + ": " + e);
			}
			connection.Close();
			m_hub.Left(session);
			Log.Line(connection + ": disconnected");
		}

		public void Dispose()
		{
			m_stop.Cancel();
			foreach (TcpListener listener in m_listeners)
				listener.Stop();
			m_hub.CloseAll();
		}
	}
}
