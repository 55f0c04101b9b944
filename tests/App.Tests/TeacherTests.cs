extern alias ServerStandIn;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AssemblyCSharp;
using Assets.common;
using Assets.common.draw;
using Assets.Server;
using Assets.Student;
using Assets.Teacher.scripts;
using PdfSharp.Pdf;
using SDKBOX.iap;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using Store = ServerStandIn::ServerStandIn.Store;

namespace App.Tests
{
	/// <summary>
	/// The teacher's jobs through the player's teacher scenes. The trial check refuses every teacher login, so
	/// past the login a peer on port 80 takes what the teacher sends and the test hands the session the server's
	/// answers (Stage.Relay); the uploader, which is not trial checked, talks to the server stand-in.
	/// </summary>
	public sealed class TeacherTests : IDisposable
	{
		/// <summary>Stands where the server would: accepts the teacher's connections and keeps each frame sent.</summary>
		internal sealed class Peer : IDisposable
		{
			readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 80);
			readonly List<(int type, byte[] body)> m_frames = new List<(int, byte[])>();
			readonly List<TcpClient> m_clients = new List<TcpClient>();

			public Peer()
			{
				Stage.Accept(m_listener, client =>
				{
					lock (m_clients)
						m_clients.Add(client);
					Read(client.GetStream());
				});
			}

			void Read(NetworkStream stream)
			{
				var head = new byte[9];
				try
				{
					while (stream.ReadAtLeast(head, head.Length, false) == head.Length)
					{
						var body = new byte[BitConverter.ToInt32(head, 5)];
						stream.ReadExactly(body);
						lock (m_frames)
							m_frames.Add((head[2], body));
					}
				}
				catch (IOException) { }
				catch (ObjectDisposedException) { }
			}

			public List<byte[]> Sent(int type)
			{
				lock (m_frames)
					return m_frames.Where(f => f.type == type).Select(f => f.body).ToList();
			}

			/// <summary>What the teacher has sent of a type, once at least count of them have come.</summary>
			public List<byte[]> Sent(int type, int count)
			{
				Assert.True(Stage.Until(() => Sent(type).Count >= count), "no " + count + " frames of type " + type + "\n" + Engine.Dump());
				return Sent(type);
			}

			/// <summary>The server goes away: no more connections, and the open ones are closed.</summary>
			public void Dispose()
			{
				m_listener.Stop();
				lock (m_clients)
					m_clients.ForEach(c => c.Close());
			}
		}

		internal Stage m_stage;
		internal Peer m_peer;
		int m_served;

		public void Dispose()
		{
			m_stage.Dispose();
			m_peer?.Dispose();
			ForgetRole();
		}

		/// <summary>One app has one role: what a test's role left in the statics that the next test's role would pick up
		/// (the login callbacks, the key-closed handler's role, the trial mode, the tools) is dropped.</summary>
		static void ForgetRole()
		{
			Stage.ForgetRole();
			presentationLeftPanel.Reset();
			presentation.bTrialOver = false;
		}

		/// <summary>The teacher's first screen, with the server stand-in or with the peer behind the trial check.</summary>
		internal void Open(bool withServer, string lastKey = null)
		{
			// A new start: teacherKey's Awake resets the managers an earlier test left, as after a closed session.
			Login.bLoginError = LoginError.CLOSE_SESSION;
			ForgetRole();
			m_stage = new Stage(Player.TeacherScenes.TeacherKey, withServer);
			if (!withServer)
				m_peer = new Peer();
			if (lastKey != null)
				PlayerPrefs.SetString("teacherLastPresentKey", lastKey);
			Assert.True(Stage.Until(() => TariffManager.Instance.wasSomeResponse));
			Engine.Step();
		}

		internal static DataBuffer Body(params object[] values)
		{
			var body = new DataBuffer();
			foreach (object v in values)
			{
				if (v is byte b) body.Add(b);
				else if (v is int i) body.Add(i);
				else if (v is uint u) body.Add(u);
				else if (v is bool f) body.Add(f);
				else body.AddUnicode((string)v);
			}
			return body;
		}

		internal static DataReader Read(byte[] body) => new DataReader(body);

		internal static string String(DataReader reader)
		{
			string s = null;
			Assert.True(reader.ReadUnicode(ref s));
			return s;
		}

		internal static void Click(string text)
		{
			Assert.True(Engine.ClickText(text), text + " is not on the screen:\n" + Engine.Dump());
			Engine.RunFor(0.2f);
		}

		/// <summary>The teacher's handshake: its type and the key it logs in with (0: a new lecture).</summary>
		(int type, int code) Handshake()
		{
			DataReader handshake = Read(m_peer.Sent(TestsSession.OUT_HANDSHAKE, 1).Single());
			int signature = 0, type = 0, code = -1;
			handshake.Read(ref signature);
			handshake.Read(ref type);
			handshake.Read(ref code);
			return (type, code);
		}

		/// <summary>The slide paths of the teacher's SHOW_SLIDE packets (variant B: bool false, path).</summary>
		List<string> ShownSlides()
		{
			return m_peer.Sent(TestsSession.OUT_SHOW_SLIDE).Select(b => Read(b)).Where(r => { bool a = true; r.Read(ref a); return !a; })
				.Select(String).ToList();
		}

		/// <summary>Answers each GET_FILE the teacher has sent so far, as the server would (IN 7, blank demo slides).</summary>
		internal void ServeFiles()
		{
			var store = new Store(Path.Combine(m_stage.Dir, "store"));
			List<byte[]> asked = m_peer.Sent(TestsSession.OUT_GET_FILE);
			for (; m_served < asked.Count; m_served++)
			{
				string path = String(Read(asked[m_served]));
				byte[] file = store.GetFile(path);
				DataBuffer body = Body(path);
				body.AddLargeArray(file, 0, (uint)file.Length);
				Stage.Relay(TestsSession.IN_GET_FILE, body);
			}
		}

		/// <summary>The demo button, then the server's answers: login status 0 and the key.</summary>
		void LogInWithDemo(uint key)
		{
			int logins = m_peer.Sent(TestsSession.OUT_GET_KEY).Count;
			Click("Demo presentation");
			m_peer.Sent(TestsSession.OUT_GET_KEY, logins + 1);
			Stage.Relay(TestsSession.IN_CONNECT_STATUS, Body((byte)0));
			Stage.Relay(TestsSession.IN_SET_KEY, Body(key));
			Assert.True(Stage.Until(() => Application.loadedLevelName == Player.TeacherScenes.PresentationScene));
		}

		/// <summary>The slide shown in the slide area.</summary>
		static ScreenItem Slide() => Engine.Screen.SingleOrDefault(i => i.Kind == "guitexture" && i.Owner.StartsWith("SlideObject")
			&& i.X < 1024 && i.X + i.W > 0 && i.Image == "1024x768");

		/// <summary>In a demo lecture, the tour skipped, until the first slide and the thumbnails on screen have come.</summary>
		internal void InLecture()
		{
			Open(false);
			LogInWithDemo(4321);
			Engine.RunFor(0.3f);
			Click("Skip Tour");
			Assert.True(Stage.Until(() =>
			{
				ServeFiles();
				return Slide() != null && Engine.Screen.Count(i => i.Kind == "button" && i.Image == "256x192") == 9;
			}), Engine.Dump());
		}

		/// <summary>A two-page PDF in its own folder.</summary>
		string Lesson()
		{
			string dir = Path.Combine(m_stage.Dir, "files");
			Directory.CreateDirectory(dir);
			using (PdfDocument document = new PdfDocument())
			{
				document.AddPage();
				document.AddPage();
				document.Save(Path.Combine(dir, "lesson.pdf"));
			}
			return Path.Combine(dir, "lesson.pdf");
		}

		/// <summary>After an upload: the presentation is saved as the last one, and the teacher logs in for a new
		/// key at once (the server stand-in refuses it: the tariff panel).</summary>
		static void UploadedThenNewKeyLogin()
		{
			Assert.True(Stage.Until(() => Engine.Find("Choose a tariff") != null, 30), Engine.Dump());
			Assert.Equal(("lesson", 2), (PlayerPrefs.GetString("teacherLastPresentName"), PlayerPrefs.GetInt("teacherLastPresentSlideCount")));
			Assert.StartsWith("pres\\", PlayerPrefs.GetString("teacherLastPresent"));
			Assert.False(GlobalManager.isNeedLoad);
			Assert.Equal(LoginError.TRIAL_IS_OVER, Login.bLoginError);
		}

		[Fact]
		public void RefusedLoginEndsOnTheTariffPanel()
		{
			Open(true);
			Click("Demo presentation");
			Assert.True(Stage.Shows("Choose a tariff"));
			Assert.Equal(LoginError.TRIAL_IS_OVER, Login.bLoginError);
			Assert.NotNull(Engine.Find("Tariff expired"));
			Assert.Equal(Player.TeacherScenes.TeacherKey, Application.loadedLevelName);
		}

		[Fact]
		public void DemoLogsInForANewLectureAndShowsItsPin()
		{
			Open(false);
			LogInWithDemo(4321);
			Assert.Equal((TestsSession.TYPE_TEACHER, 0), Handshake());

			// After the login the lecture is bound to the demo (SHOW_SLIDE variant A), then the key shows.
			DataReader show = Read(m_peer.Sent(TestsSession.OUT_SHOW_SLIDE, 1).First());
			bool withDir = false, demo = false;
			show.Read(ref withDir);
			string slide = String(show), dir = String(show);
			show.Read(ref demo);
			Assert.True(withDir && demo);
			Assert.Equal((dir + "medium\\0_0001.jpg", "demoPPT\\"), (slide, dir.Substring(0, 8)));
			Engine.RunFor(0.3f);
			Click("Skip Tour");
			Assert.True(Engine.Find("Pin: <b>4321</b>") != null, Engine.Dump());
			Assert.Equal("4321", PlayerPrefs.GetString("teacherLastPresentKey"));
		}

		/// <summary>The top bar's Join, and the PIN the projector shows typed into its window.</summary>
		static void EnterPin(string digits)
		{
			Click("Join");
			Assert.NotNull(Engine.Find("Enter pin from projector"));
			ScreenItem field = Engine.Screen.Single(i => i.Kind == "textfield");
			Engine.Click(field.X + field.W / 2, field.Y + field.H / 2);
			Engine.Step();
			Engine.Type(digits);
			Click("Join");
		}

		[Fact]
		public void JoinsALectureByItsKeyAndMarksAWrongLength()
		{
			Open(false);
			InputFieldController key = GameObject.Find("KeyField").GetComponent<InputFieldController>();
			EnterPin("12");
			Assert.NotNull(Engine.Find("Key length must be 4 characters"));
			Assert.Equal(key.clrWrong, key.GetComponent<UnityEngine.UI.Image>().color);
			Assert.Empty(m_peer.Sent(TestsSession.OUT_HANDSHAKE));

			EnterPin("34");
			Assert.Equal((TestsSession.TYPE_TEACHER, 1234), Handshake());

			// The server lets the teacher in and tells what the lecture shows (IN 9); the teacher goes on from there.
			Stage.Relay(TestsSession.IN_CONNECT_STATUS, Body((byte)0));
			Stage.Relay(TestsSession.IN_SHOW_SLIDE, Body("pres\\abc\\medium\\0_0002.jpg", "Physics", 5));
			Assert.True(Stage.Until(() => ShownSlides().Count > 0));
			Assert.Equal("pres\\abc\\medium\\0_0001.jpg", ShownSlides()[0]);
			Engine.RunFor(0.3f);
			Click("Skip Tour");
			Assert.NotNull(Engine.Find("Pin: <b>1234</b>"));
			Assert.NotNull(Engine.Find("Presentation: <b>Physics</b>"));
		}

		[Fact]
		public void UploadsAFileFromDiskThenLogsInForANewKey()
		{
			Open(true);
			PlayerPrefs.SetString("currentDirectory", Path.GetDirectoryName(Lesson()));
			Click("From a file");
			Click("lesson.pdf");
			Click("Load");
			UploadedThenNewKeyLogin();
		}

		[Fact]
		public void UploadsFromACloudLinkThenLogsInForANewKey()
		{
			Open(true);
			byte[] pdf = File.ReadAllBytes(Lesson());
			using var web = new HttpListener();
			web.Prefixes.Add("http://localhost:8123/");
			web.Start();
			web.BeginGetContext(r =>
			{
				HttpListenerContext c = web.EndGetContext(r);
				c.Response.OutputStream.Write(pdf);
				c.Response.Close();
			}, null);
			Click("From Dropbox");
			Assert.NotNull(Engine.Find("Copy link to presentation"));
			GUIUtility.systemCopyBuffer = "http://localhost:8123/lesson.pdf";
			Engine.RunFor(0.2f);
			Assert.NotNull(Engine.Find("http://localhost:8123/lesson.pdf"));
			Click("OK");
			UploadedThenNewKeyLogin();
		}

		/// <summary>Steps to a slide (the screen point of an arrow or a thumbnail) and checks it went to the lecture
		/// with its preload.</summary>
		void StepTo(float x, float y, int slide)
		{
			int shown = m_peer.Sent(TestsSession.OUT_SHOW_SLIDE).Count, preloads = m_peer.Sent(TestsSession.OUT_LISTENERS_PRELOAD_SLIDE).Count;
			Engine.Click(x, y);
			Engine.RunFor(0.2f);
			m_peer.Sent(TestsSession.OUT_SHOW_SLIDE, shown + 1);
			Assert.Equal(presentation.GetSlidePath((ushort)slide), ShownSlides().Last());
			int preload = 0;
			Read(m_peer.Sent(TestsSession.OUT_LISTENERS_PRELOAD_SLIDE, preloads + 1).Last()).Read(ref preload);
			Assert.Equal(slide, preload);
			Assert.NotNull(Engine.Find("Slide: <b>" + slide + " of 11</b>"));
		}

		[Fact]
		public void ShowsSlidesToTheLectureAndStepsThroughThem()
		{
			InLecture();
			Assert.Equal(presentation.GetSlidePath(1), ShownSlides().Single());
			// The slide is shown in the slide area, no preloader over it.
			Assert.Equal((160, 96), (Slide().X, Slide().Y));
			Assert.DoesNotContain(Engine.Screen, i => i.Image == "common/img/preloader" && i.W > 100);

			StepTo(994, 360, 2);
			StepTo(70, 360, 1);
			StepTo(420, 730, 4);
			// A short drag of the thumbnails scrolls them and chooses no slide.
			int shown = m_peer.Sent(TestsSession.OUT_SHOW_SLIDE).Count;
			Engine.Drag(620, 730, 560, 730);
			Engine.RunFor(0.5f);
			Assert.Equal(shown, m_peer.Sent(TestsSession.OUT_SHOW_SLIDE).Count);
			Assert.NotNull(Engine.Find("Slide: <b>4 of 11</b>"));
			Assert.True(Stage.Until(() =>
			{
				ServeFiles();
				return m_peer.Sent(TestsSession.OUT_GET_FILE).Any(b => String(Read(b)) == presentation.GetSlidePath(4))
					&& !Engine.Screen.Any(i => i.Image == "common/img/preloader" && i.W > 100);
			}));
		}

		[Fact]
		public void SlideForAllIsSentToTheLecture()
		{
			InLecture();
			Engine.Click(25, 505);
			Engine.RunFor(0.3f);
			bool forAll = false;
			Read(m_peer.Sent(TestsSession.OUT_SLIDE_FOR_ALL, 1).Single()).Read(ref forAll);
			Assert.True(forAll);
			Stage.Relay(TestsSession.IN_SLIDE_FOR_ALL, Body(true));
			Assert.True(presentation.isSlideForAll);
		}

		/// <summary>The teacher's ink as the lecture gets it (OUT 4 "teacher_ink" for receiver 1): its draw states.</summary>
		List<DrawState> Ink()
		{
			byte[] body = m_peer.Sent(TestsSession.OUT_BINARY_STATE_CHANGED, 1).Last();
			var ink = new BinaryStateChangedIn(body, 0, body.Length);
			Assert.True(ink.Analyse());
			Assert.Equal(("teacher_ink", TestsSession.RECEIVER_PROJECTOR), (ink.GetInternalName(), ink.GetReceiverType()));
			var states = new BinaryStateParser(ink.GetData(), 0, (int)ink.GetSize());
			Assert.True(states.Analyse());
			return states.GetStates();
		}

		IEnumerable<Color32> Colours() => Ink().Where(st => st.type == DrawInfo.COLOR_STATE).Select(c => new Color32(c.colorR, c.colorG, c.colorB, c.colorA));

		[Fact]
		public void PenDrawsInFiveColoursAndClears()
		{
			InLecture();
			Click("rectBtnPenSkin");
			var colours = new[] { ("C1", DrawColors.DRAW_RED_COLOR), ("C2", DrawColors.DRAW_YELLOW_COLOR), ("C3", DrawColors.DRAW_GREEN_COLOR),
				("C4", DrawColors.DRAW_BLUE_COLOR), ("C5", DrawColors.DRAW_BLACK_COLOR) };
			// From black back to red: green, the colour the pen starts with, is not the first click.
			foreach (var (button, colour) in colours.Reverse())
			{
				Click("rectBtn" + button + "Skin");
				Engine.Drag(300, 300, 500, 400);
				Engine.RunFor(0.3f);
				Assert.True(Stage.Until(() => Colours().Last().Equals(colour)), button);
			}
			Assert.All(colours, c => Assert.Contains(c.Item2, Colours()));

			Click("rectBtnClearSkin");
			Click("OK");
			Assert.True(Stage.Until(() => Ink().Last().type == DrawInfo.CLEAR_ALL_STATE));
		}

		[Fact]
		public void LaserPointerFollowsTheFingerOnTheLecture()
		{
			InLecture();
			Click("rectBtnPointerSkin");
			// The pointer may have sent where the mouse rested before: only what the drag sends counts.
			int before = m_peer.Sent(TestsSession.OUT_CHANGE_POINTER).Count;
			Engine.Drag(300, 300, 512, 360);
			Engine.RunFor(0.3f);
			// The point is sent as fractions of the slide (y up): 512,360 is the middle of the 704x528 slide at 160,96.
			// Each step of the drag is sent: read the last once it has reached the peer.
			ChangePointerIn pointer = null;
			Assert.True(Stage.Until(() =>
			{
				byte[] last = m_peer.Sent(TestsSession.OUT_CHANGE_POINTER).Skip(before).LastOrDefault();
				pointer = last == null ? null : new ChangePointerIn(last, 0, last.Length);
				return pointer != null && pointer.Analyse() && Math.Abs(pointer.GetX() - 0.5f) < 0.005f && Math.Abs(pointer.GetY() - 0.5f) < 0.005f;
			}), pointer == null ? "nothing sent" : pointer.GetX() + ", " + pointer.GetY());
		}

		[Fact]
		public void PinchZoomsTheSlideAndADragPansIt()
		{
			InLecture();
			// A finger pans: on the teacher's tablet.
			Engine.Platform = RuntimePlatform.IPhonePlayer;
			Assert.Equal(704, Slide().W);
			Engine.Pinch(512, 360, 100, 200);
			Engine.RunFor(0.3f);
			Rect zoomed = new Rect(Slide().X, Slide().Y, Slide().W, Slide().H);
			Assert.True(zoomed.width > 1000, Engine.Dump());
			Engine.Drag(500, 300, 600, 300);
			Engine.RunFor(0.3f);
			Assert.True(Slide().X > zoomed.x);
			Assert.Equal(presentation.GetSlidePath(1), ShownSlides().Single());
		}

		[Fact]
		public void ClosedLectureAndLostConnectionGoBackToTheKeyScreen()
		{
			InLecture();
			Stage.Relay(TestsSession.IN_LECTION_CLOSED, null);
			Assert.True(Stage.Until(() => Application.loadedLevelName == Player.TeacherScenes.TeacherKey));
			Assert.Equal(LoginError.KEY_CLOSED_ERROR, Login.bLoginError);

			Engine.Step();
			LogInWithDemo(4322);
			m_peer.Dispose();
			Assert.True(Stage.Until(() => Engine.Find("Waiting for connection.") != null, 20), Engine.Dump());
			Click("Cancel");
			Assert.True(Stage.Until(() => Application.loadedLevelName == Player.TeacherScenes.TeacherKey));
		}

		[Fact]
		public void PinWindowShowsTheTeachersOwnPinUntilAClickOutside()
		{
			Open(false, "4321");
			Click("Join");
			Click("My pin");
			Assert.Null(Engine.Find("Enter pin from projector"));
			Assert.Single(Engine.Screen, i => i.Kind == "label" && i.Text == "4321");
			Assert.NotNull(Engine.Find("KeyDesc1"));
			// A tap inside the window does not reach the Login button beneath it.
			Engine.Click(512, 330);
			Assert.False(Stage.Until(() => m_peer.Sent(TestsSession.OUT_HANDSHAKE).Count > 0, 2));
			Assert.NotNull(Engine.Find("KeyDesc1"));
			Engine.Click(100, 700);
			Engine.RunFor(0.2f);
			Assert.Null(Engine.Find("KeyDesc1"));
		}
	}
}
