// Stand-in for the web service that tells the app the session server's address (IpController._URL): it answers
// every HTTP request with the host it is given, the one setting that points the app at this machine. Its domain does
// not resolve here, so the proxy sends it on as to an upstream proxy (stubs/Proxy/tinyproxy.conf: Upstream).
// It listens on 127.0.0.1:8081, where tinyproxy.conf's Upstream line sends the domain.
// dotnet run --project stubs/AddressService [-- --answer localhost]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace AddressService
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string answer = "localhost";
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--answer")
					answer = args[i + 1];
				else
				{
					Console.Error.WriteLine("usage: AddressService [--answer HOST]");
					return 2;
				}
			}
			TcpListener listener = new TcpListener(IPAddress.Loopback, 8081);
			listener.Start();
			Console.WriteLine("address service on 127.0.0.1:8081, answering " + answer);
			while (true)
			{
				using (TcpClient client = listener.AcceptTcpClient())
				using (NetworkStream stream = client.GetStream())
				using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
				{
					string request = reader.ReadLine();
					while (!string.IsNullOrEmpty(reader.ReadLine()))
					{
					}
					byte[] body = Encoding.ASCII.GetBytes(answer);
					byte[] head = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
					stream.Write(head);
					stream.Write(body);
					Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + request + " -> " + answer);
				}
			}
		}
	}
}
