extern alias ServerStandIn;

using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using AssemblyCSharp;
using Assets.common;
using Assets.Server;
using Assets.Student;
using Assets.Teacher.scripts;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using SessionServer = ServerStandIn::ServerStandIn.SessionServer;

namespace App.Tests
{
	/// <summary>
	/// A job test's stage: the engine with the player's scenes, the server stand-in on port 80 (found the
	/// app's way, PlayerPrefs "serverHost"), and server frames handed to the app's own session, for what the
	/// server would relay from a teacher (the trial check refuses every teacher login).
	/// </summary>
	public sealed class Stage : IDisposable
	{
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));
		readonly SessionServer m_server;

		public Stage(string firstScene, bool withServer = true)
		{
			Engine.Init(Path.Combine(Dir, "client"));
			Participator.KillInstanceIfNeeded(-1);
			// As in a new process: no earlier test's role, no work queued for the main thread.
			ForgetRole();
			GlobalManager.isProxyEnabled = false;
			StickersManager.m_isStickerTest = false;
			foreach (string offset in new[] { "m_heightTopPanelOffset", "m_widthLeftPanelOffset" })
				typeof(BaseSticker).GetField(offset, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
			Assets.DoOnMainThread.ExecuteOnMainThread.Clear();
			PlayerPrefs.SetString("serverHost", "localhost");
			if (withServer)
			{
				m_server = new SessionServer(80, Path.Combine(Dir, "server"));
				m_server.Start();
			}
			Player.Scenes.RegisterAll();
			if (firstScene != null)
				Engine.LoadScene(firstScene);
		}

		/// <summary>Drops what an earlier test's role left in the scripts' statics: the login callbacks in Login (a
		/// teacher's would send its first slide on the next role's login) and the key-closed handler, which is made
		/// once a process, for one role.</summary>
		public static void ForgetRole()
		{
			foreach (string name in new[] { "evOnLoginSuccess", "evOnLoginError" })
				typeof(Login).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			typeof(KeyClosedHandler).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		/// <summary>A server frame: 53 97, type, id 0, checksum (sum of the body bytes unless given), size, body.</summary>
		public static byte[] Frame(int type, byte[] body, uint? checksum = null)
		{
			return new byte[] { 0x53, 0x97, (byte)type, 0, 0 }
				.Concat(BitConverter.GetBytes(checksum ?? (uint)body.Sum(b => b)))
				.Concat(BitConverter.GetBytes(body.Length)).Concat(body).ToArray();
		}

		/// <summary>A packet body, filled by fill.</summary>
		public static DataBuffer Body(Action<DataBuffer> fill)
		{
			DataBuffer body = new DataBuffer();
			fill(body);
			return body;
		}

		/// <summary>Hands the app's session an IN packet as the server would send it.</summary>
		public static void Relay(int inType, DataBuffer body)
		{
			byte[] frame = Frame(inType, body == null ? new byte[0] : body.GetBuffer());
			Login.participator.GetTestsSession().ReceiveData(frame, frame.Length);
		}

		/// <summary>Hands the app's session SHOW_RATING with a rating as the teacher's ResultKeeper packs it: Anna right
		/// on question 1, Boris wrong.</summary>
		public static void RelayRating()
		{
			ResultKeeper.Instance.AddResult("Anna", 1, 1, true);
			ResultKeeper.Instance.AddResult("Boris", 1, 2, false);
			byte[] rating = ResultKeeper.Instance.ToByteArray();
			ResultKeeper.Instance.Clear();
			DataBuffer body = new DataBuffer();
			body.Add(1);
			body.AddLargeArray(rating, 0, (uint)rating.Length);
			Relay(TestsSession.IN_SHOW_RATING, body);
		}

		/// <summary>Starts the listener and serves each connection it takes on a thread of its own, until it stops.</summary>
		public static void Accept(TcpListener listener, Action<TcpClient> serve)
		{
			listener.Start();
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						TcpClient client = listener.AcceptTcpClient();
						new Thread(() => serve(client)) { IsBackground = true }.Start();
					}
				}
				catch (SocketException) { }
			}) { IsBackground = true }.Start();
		}

		/// <summary>The server goes away and its connections close: a lost connection.</summary>
		public void StopServer()
		{
			m_server.Dispose();
		}

		public static bool Until(Func<bool> condition, float timeoutSeconds = 10)
		{
			return Engine.RunUntil(condition, timeoutSeconds);
		}

		public static bool Shows(string text) => Until(() => Engine.Find(text) != null);

		public static bool Gone(string text) => Until(() => Engine.Find(text) == null);

		/// <summary>The pixels a GUITexture layer shows.</summary>
		public static Color32[] Pixels(string layer) => Engine.ShownPixels((Texture2D)GameObject.Find(layer).GetComponent<GUITexture>().texture);

		/// <summary>The layer comes to show something drawn.</summary>
		public static bool Drawn(string layer) => Until(() => Pixels(layer)?.Any(p => p.a > 0) == true);

		/// <summary>The sticker a STICKER_UPDATE body carries.</summary>
		public static BaseSticker.StickerInfo Sticker(byte[] body)
		{
			StickerIn packet = new StickerIn(body, 0, body.Length);
			Assert.True(packet.Analyse());
			return packet.GetStackerInfo();
		}

		public void Dispose()
		{
			if (Login.participator != null)
				Login.participator.Disconnect();
			Participator.KillInstanceIfNeeded(-1);
			Engine.Quit();
			if (m_server != null)
				m_server.Dispose();
			try { Directory.Delete(Dir, true); } catch (IOException) { }
		}
	}
}
