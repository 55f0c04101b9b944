using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AssemblyCSharp;
using Assets.common;
using Assets.common.draw;
using Assets.Server;
using Assets.Student;
using Assets.Teacher.scripts;
using Player;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using static App.Tests.Stage;

namespace App.Tests
{
	/// <summary>
	/// The student's jobs from the student's start (scene "login") as the player builds it, against the server stand-in.
	/// A projector of the test's own opens the lesson and takes what the server relays from the student; what a teacher
	/// would make the server send is handed to the student's session (Stage.Relay), the trial check refusing the teacher.
	/// </summary>
	public sealed class StudentTests : IDisposable
	{
		/// <summary>The lesson: a projector's connection (handshake type 3, code 0, GET_KEY) that shows the demo slides
		/// and keeps every frame the server sends it; with a key alone, that projector back in it; with a key and a name,
		/// another student's device in it.</summary>
		internal sealed class Lesson : IDisposable
		{
			readonly TcpClient m_client = new TcpClient("localhost", 80);
			readonly List<(int type, byte[] body)> m_frames = new List<(int, byte[])>();
			public readonly int Key;

			public Lesson(int key = 0, string name = null)
			{
				string device = name == null ? "test-projector" : "test-student";
				byte[] uuid = new byte[100];
				device.Select(c => (byte)c).ToArray().CopyTo(uuid, 0);
				Send(254, b => { b.Add(38739); b.Add(name == null ? 3 : 2); b.Add(key); b.Add(1); b.AddArray(uuid); b.Add(-1); b.Add(-100 + (device + key + device + "-1").Sum(c => (byte)c)); });
				if (key == 0 || name != null)
					Send(name == null ? 2 : 1, b => { if (name == null) b.Add(0); else b.AddUnicode(name); });
				new Thread(Read) { IsBackground = true }.Start();
				Assert.True(SpinWait.SpinUntil(() => Got(key == 0 ? 2 : 0).Count > 0, 10000));
				if (key == 0)
					Assert.True(new DataReader(Got(2)[0]).Read(ref Key));
			}

			void Send(int type, Action<DataBuffer> fill)
			{
				DataBuffer body = Body(fill);
				byte[] frame = new byte[] { 0x53, 0x97, (byte)type, 0, 0 }.Concat(BitConverter.GetBytes(body.GetBufferSize()))
					.Concat(body.GetBuffer()).ToArray();
				m_client.GetStream().Write(frame, 0, frame.Length);
			}

			void Read()
			{
				NetworkStream stream = m_client.GetStream();
				byte[] head = new byte[13];
				try
				{
					while (stream.ReadAtLeast(head, 13, false) == 13)
					{
						byte[] body = new byte[head[2] == 0xFF ? 0 : BitConverter.ToInt32(head, 9)];
						stream.ReadExactly(body);
						lock (m_frames)
							m_frames.Add((head[2], body));
					}
				}
				catch (IOException) { }
				catch (ObjectDisposedException) { }
			}

			/// <summary>Shows demo slide n to the lesson, as the projector's loadPresent does (SHOW_SLIDE, variant A).</summary>
			public void ShowSlide(int n)
			{
				Send(9, b => { b.Add(true); b.AddUnicode(Slide(n)); b.AddUnicode("demoPPT\\English\\"); b.Add(true); b.AddUnicode("en"); });
			}

			/// <summary>Ends the lesson (LECTION_CLOSED, as the teacher's exit sends it).</summary>
			public void Close() => Send(16, b => { });

			public static string Slide(int n) => "demoPPT\\English\\medium\\0_" + n.ToString("0000") + ".jpg";

			/// <summary>The bodies of the frames of a type the server has sent the projector so far.</summary>
			public List<byte[]> Got(int type)
			{
				lock (m_frames)
					return m_frames.Where(f => f.type == type).Select(f => f.body).ToList();
			}

			public void Dispose() => m_client.Close();
		}

		/// <summary>The proxy Windows has on, in the outside one's place: it asks for Basic authentication (student,
		/// secret), answers a GET as the address service behind it would (localhost), and opens CONNECT tunnels.</summary>
		sealed class Proxy : IDisposable
		{
			readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
			public readonly List<string> Tunnels = new List<string>();
			public int Port => ((IPEndPoint)m_listener.LocalEndpoint).Port;

			public Proxy()
			{
				Stage.Accept(m_listener, Serve);
			}

			void Serve(TcpClient client)
			{
				using (client)
				{
					NetworkStream stream = client.GetStream();
					var head = new StringBuilder();
					while (!head.ToString().EndsWith("\r\n\r\n"))
					{
						int b = stream.ReadByte();
						if (b < 0)
							return;
						head.Append((char)b);
					}
					string[] lines = head.ToString().Split("\r\n");
					string[] request = lines[0].Split(' ');
					string auth = "Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("student:secret"));
					if (!lines.Any(l => l.Equals(auth, StringComparison.OrdinalIgnoreCase)))
						stream.Write(Encoding.ASCII.GetBytes("HTTP/1.0 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"proxy\"\r\nConnection: close\r\n\r\n"));
					else if (request[0] == "CONNECT")
					{
						using TcpClient server = new TcpClient(request[1].Split(':')[0], int.Parse(request[1].Split(':')[1]));
						lock (Tunnels)
							Tunnels.Add(request[1]);
						stream.Write(Encoding.ASCII.GetBytes("HTTP/1.0 200 Connection established\r\n\r\n"));
						Task.WaitAny(stream.CopyToAsync(server.GetStream()), server.GetStream().CopyToAsync(stream));
					}
					else
						stream.Write(Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: 9\r\nConnection: close\r\n\r\nlocalhost"));
				}
			}

			public void Dispose() => m_listener.Stop();
		}

		readonly Stage m_stage;
		Lesson m_lesson;

		public StudentTests()
		{
			// A fresh start: the login screen resets what an earlier test's session left in the scripts' statics, as
			// after a closed session.
			Login.bLoginError = LoginError.CLOSE_SESSION;
			m_stage = new Stage(StudentScenes.Login);
			Engine.RunFor(0.2f);
		}

		public void Dispose()
		{
			m_stage.Dispose();
			m_lesson?.Dispose();
		}

		static void Relay(int type, Action<DataBuffer> fill) => Stage.Relay(type, Body(fill));

		/// <summary>Plays the queued input, then a few frames more.</summary>
		static void Play()
		{
			while (Engine.InputPending)
				Engine.Step();
			Engine.RunFor(0.2f);
		}

		static void Click(string text)
		{
			Play();
			Assert.True(Engine.ClickText(text), text);
			Play();
		}

		static void Click(float x, float y)
		{
			Engine.Click(x, y);
			Play();
		}

		/// <summary>The notice line comes to say text (messages queue behind the one showing).</summary>
		static bool Says(string text) => Stage.Until(() => Engine.Screen.FirstOrDefault(i => i.Owner == "NotifyMessage")?.Text == text);

		static bool Marked(string field) => GameObject.Find(field).GetComponent<UnityEngine.UI.Image>().color == Field(field).clrWrong;

		static InputFieldController Field(string name) => GameObject.Find(name).GetComponent<InputFieldController>();

		/// <summary>Types into a field of the login screen as a person does: a tap on it, then the keys.</summary>
		static void Enter(string field, string text)
		{
			Click(field);
			for (int i = GameObject.Find(field).GetComponent<UnityEngine.UI.InputField>().text.Length; i > 0; i--)
				Engine.Key("backspace");
			Engine.Type(text);
			Play();
		}

		/// <summary>The lesson opens with its first slide; the student logs in with its key and a name.</summary>
		void Join(string name = "Anna")
		{
			m_lesson = new Lesson();
			m_lesson.ShowSlide(1);
			Enter("KeyField", m_lesson.Key.ToString());
			Enter("NameField", name);
			Click("Login");
			Assert.True(Stage.Until(() => Application.loadedLevelName == StudentScenes.DrawTouch && Shows("Quiz hasn't been started")));
			Assert.True(Stage.Until(() => SlideManager.Instance.GetLoader().GetSlideNumber() == 1));
		}

		/// <summary>The teacher's ink (IN 4, receiver 1) as the server relays it: one red stroke.</summary>
		static void RelayTeachersInk()
		{
			Relay(4, b => { byte[] ink = Stroke(DrawColors.DRAW_RED_COLOR); b.AddUnicode("Teacher"); b.AddUnicode("ink"); b.Add(1); b.Add(1); b.AddLargeArray(ink, 0, (uint)ink.Length); });
		}

		/// <summary>The draw states a teacher's pen would send: one stroke across the slide.</summary>
		static byte[] Stroke(Color32 color)
		{
			DrawHandler pen = new DrawHandler();
			pen.SetColor(color);
			pen.AddPosition(DrawInfo.TOUCH_DOWN_STATE, 0.2f, 0.3f);
			pen.AddPosition(DrawInfo.TOUCH_MOVE_STATE, 0.5f, 0.5f);
			pen.AddPosition(DrawInfo.TOUCH_UP_STATE, 0.8f, 0.6f);
			return new BinaryStateGenerator(pen.GetFullState()).GetBuffer();
		}

		/// <summary>A student's answer as the teacher gets it (OUT 4 relayed): sender, key, receiver, operation, states.</summary>
		static (string sender, string name, int receiver, List<DrawState> states) Answer(byte[] body)
		{
			DataReader r = new DataReader(body);
			string sender = null, name = null;
			int receiver = 0, operation = 0;
			byte[] states = null;
			Assert.True(r.ReadUnicode(ref sender) && r.ReadUnicode(ref name) && r.Read(ref receiver) && r.Read(ref operation) && r.ReadArrayLarge(ref states));
			BinaryStateParser parser = new BinaryStateParser(states, 0, states.Length);
			Assert.True(parser.Analyse());
			return (sender, name, receiver, parser.GetStates());
		}

		[Fact]
		public void S1_S2_S16_LoginRefusesBadInputAndUnknownKeysThenJoinsRemembersTheNameAndLeaves()
		{
			m_lesson = new Lesson();
			// The notice line's object starting inactive, as it is when idle: its first notice shows all the same.
			Engine.LoadScene(StudentScenes.Login);
			GameObject.Find("Notify").SetActive(false);
			Click("Login");
			Assert.True(Says("Empty key"));
			Enter("KeyField", "12");
			Click("Login");
			Assert.True(Says("Key length must be 4 characters") && Marked("KeyField"));
			Enter("KeyField", m_lesson.Key.ToString());
			Click("Login");
			Assert.True(Says("Empty name") && Marked("NameField"));
			Assert.Null(Login.participator);

			// "0000" is no key: refused at once, the spinner goes off.
			Enter("KeyField", "0000");
			Enter("NameField", "Anna");
			Click("Login");
			Assert.True(Says("It is an unknown pin"));
			Assert.False(GameObject.Find("Loading"));

			// A key no lesson has: the server refuses it, and the refused session does not dial again.
			Enter("KeyField", (m_lesson.Key == 9999 ? 1000 : m_lesson.Key + 1).ToString());
			Click("Login");
			Assert.True(Says("You have entered an unknown key") && Marked("KeyField"));
			TestsSession refused = Participator.Instance.GetTestsSession();
			Assert.False(Stage.Until(() => Participator.Instance.GetTestsSession() != refused, 7));
			Assert.False(GameObject.Find("Loading"));

			Enter("KeyField", m_lesson.Key.ToString());
			Click("Login");
			Assert.True(Stage.Until(() => Application.loadedLevelName == StudentScenes.DrawTouch));
			Assert.True(Shows("Quiz hasn't been started"));

			// Back, then Yes: the session ends and the login screen has the name.
			Click(40, 40);
			Assert.True(Shows("Do you want to leave the lesson?"));
			Click("OK");
			Assert.True(Stage.Until(() => Application.loadedLevelName == StudentScenes.Login));
			Engine.RunFor(0.2f);
			Assert.Equal("Anna", Engine.Screen.First(i => i.Owner == "NameField").Text);
			Assert.Null(Login.participator);
			// Only the teacher's exit ends the lesson.
			Assert.False(Stage.Until(() => m_lesson.Got(16).Count > 0, 1));
		}

		/// <summary>Network threads hand work to the login scene's main thread (DoOnMainThread) while it drains the
		/// queue: each piece runs once.</summary>
		[Fact]
		public void WorkQueuedFromNetworkThreadsRunsOnceEachOnTheMainThread()
		{
			int ran = 0;
			Barrier start = new Barrier(4);
			Thread[] threads = Enumerable.Range(0, 4).Select(_ => new Thread(() =>
			{
				start.SignalAndWait();
				for (int i = 0; i < 100000; i++)
					Assets.DoOnMainThread.ExecuteOnMainThread.Enqueue(() => ran++);
			})).ToArray();
			foreach (Thread thread in threads)
				thread.Start();
			while (threads.Any(t => t.IsAlive))
				Engine.Step();
			Engine.Step();
			Assert.Equal(400000, ran);
		}

		/// <summary>On an iPhone, whose first connect attempt is IPv6, with the server given by its IPv4 address: the
		/// second attempt joins.</summary>
		[Fact]
		public void S1_OnAnIPhoneTheStudentJoinsAServerGivenByItsIPv4Address()
		{
			Engine.Platform = RuntimePlatform.IPhonePlayer;
			PlayerPrefs.SetString("serverHost", "127.0.0.1");
			Join();
		}

		[Fact]
		public void S3_TheOnScreenKeyboardTypesTheKeyAndTheNameAndLogsIn()
		{
			m_lesson = new Lesson();
			Click("KeyField");
			Assert.True(Shows("0") && Engine.Find("q") == null);
			foreach (char digit in m_lesson.Key + "5")
				Click(digit.ToString());
			Assert.Equal(m_lesson.Key.ToString(), Field("KeyField").GetText());

			// The name field has no limit (characterLimit 0): letters, shift, space, delete.
			Click("NameField");
			Click("Shift");
			Click("A");
			Click("Shift");
			foreach (string key in new[] { "n", "n", "x", "Del", "a" })
				Click(key);
			Assert.Equal("Anna", Field("NameField").GetText());

			// A key's caption goes through the field's check: only digits reach the lesson key.
			Field("KeyField").SetText("");
			Field("KeyField").AddSymbol("7a");
			Assert.Equal("7", Field("KeyField").GetText());
			Field("KeyField").SetText(m_lesson.Key.ToString());

			Click("Enter");
			Assert.True(Stage.Until(() => Application.loadedLevelName == StudentScenes.DrawTouch));
		}

		[Fact]
		public void S6_S7_TheSlideFollowsTheLessonAndTheNextOneIsFetchedAhead()
		{
			Join();
			m_lesson.ShowSlide(3);
			Assert.True(Stage.Until(() => SlideManager.Instance.GetLoader().GetSlideNumber() == 3));

			Relay(26, b => b.Add(4));
			Assert.True(Stage.Until(() => FileManager.Instance.ReadFile(presentation.GetSlidePath(4)) != null));
		}

		[Fact]
		public void S8_AnAnswerIsDrawnClearedAndSentThenSentByItselfWhenTheQuestionEnds()
		{
			Join();
			// The teacher's ink, which the server relays to the students too, does not take the student's canvas.
			RelayTeachersInk();
			Engine.RunFor(0.3f);
			Relay(5, b => { b.AddUnicode(Lesson.Slide(1)); b.AddUnicode(""); b.Add(7); b.Add(60); b.Add(0); b.Add(1); b.Add(0); });
			Assert.True(Shows("Send answer"));
			ScreenItem yellow = Engine.Screen.First(i => i.Kind == "grid" && i.Text == "1");
			Click(yellow.X + yellow.W / 2, yellow.Y + yellow.H / 2);
			Engine.Drag(300, 300, 600, 400);
			Assert.True(Drawn("touchDraw"));
			Click(48, 548);
			Click("OK");
			Assert.DoesNotContain(Pixels("touchDraw"), p => p.a > 0);
			Engine.Drag(300, 200, 500, 250);
			Engine.RunFor(0.3f);
			Click("Send answer");
			Assert.True(Stage.Until(() => m_lesson.Got(4).Count == 1));
			var answer = Answer(m_lesson.Got(4)[0]);
			Assert.Equal(("Anna", "test__answer_7", 3), (answer.sender, answer.name, answer.receiver));
			Assert.Contains(answer.states, s => s.type == DrawInfo.COLOR_STATE && s.colorR == DrawColors.DRAW_YELLOW_COLOR.r && s.colorG == DrawColors.DRAW_YELLOW_COLOR.g);
			Assert.Single(answer.states, s => s.clickType == DrawInfo.TOUCH_DOWN_STATE);

			// Points this time; the teacher ends the question and the answer goes by itself.
			Relay(5, b => { b.AddUnicode(Lesson.Slide(1)); b.AddUnicode(""); b.Add(8); b.Add(60); b.Add(0); b.Add(1); b.Add(1); });
			Assert.True(Shows("Send answer"));
			Click(500, 300);
			Relay(6, b => { b.Add(8); b.Add(false); });
			Assert.True(Stage.Until(() => m_lesson.Got(4).Count == 2));
			answer = Answer(m_lesson.Got(4)[1]);
			Assert.Equal("test__answer_8", answer.name);
			Assert.Contains(answer.states, s => s.type == DrawInfo.POSITION_STATE);
			Assert.True(Shows("Quiz has been ended"));
		}

		/// <summary>A student who joins while a question runs, which the server hands over with the login: the question
		/// is answered and the lesson's slides are followed.</summary>
		[Fact]
		public void S8_AStudentWhoJoinsDuringAQuestionAnswersItAndFollowsTheSlides()
		{
			m_lesson = new Lesson();
			m_lesson.ShowSlide(1);
			Enter("KeyField", m_lesson.Key.ToString());
			Enter("NameField", "Anna");
			Assert.True(Engine.ClickText("Login"));
			Assert.True(Stage.Until(() => Login.bLoginSuccess));
			Relay(5, b => { b.AddUnicode(Lesson.Slide(1)); b.AddUnicode(""); b.Add(7); b.Add(60); b.Add(0); b.Add(1); b.Add(0); });
			Assert.True(Stage.Until(() => Application.loadedLevelName == StudentScenes.DrawTouch && Shows("Send answer")));
			Engine.Drag(300, 300, 600, 400);
			Assert.True(Drawn("touchDraw"));
			m_lesson.ShowSlide(2);
			Assert.True(Stage.Until(() => SlideManager.Instance.GetLoader().GetSlideNumber() == 2));
		}

		[Fact]
		public void S9_TheTeachersCorrectZonesAreShownAfterTheQuestion()
		{
			Join();
			Relay(17, b => { byte[] zones = Stroke(DrawColors.CORRECT_CHECK_COLOR); b.AddLargeArray(zones, 0, (uint)zones.Length); });
			Assert.True(Stage.Until(() => presentation.state == (int)STATE.RESULT_ALL));
			Assert.True(Drawn("RemoteTeachDraw"));
			Assert.NotNull(Engine.Screen.FirstOrDefault(i => i.Owner == "RemoteTeachDraw"));
		}

		[Fact]
		public void S10_S11_ASharedSlideShowsTheTeachersInkAndPointerAndZoomsAndPans()
		{
			Join();
			Relay(29, b => b.Add(true));
			Assert.True(Gone("Quiz hasn't been started"));
			RelayTeachersInk();
			Assert.True(Drawn("RemoteDrawObject"));
			Relay(13, b => { b.Add(true); b.Add(0.5f); b.Add(0.5f); });
			Assert.True(Stage.Until(() => Engine.Screen.Any(i => i.Image == "common/skins/GUISkinCursor" && i.X > 300 && i.X < 700)));

			ScreenItem slide = Engine.Screen.First(i => i.Owner == "SlideObject");
			Engine.Pinch(512, 384, 100, 300);
			Play();
			ScreenItem zoomed = Engine.Screen.First(i => i.Owner == "SlideObject");
			Assert.True(zoomed.W > slide.W * 1.5f && zoomed.H > slide.H * 1.5f, zoomed.ToString());
			// One finger pans (a phone's touch).
			Engine.Platform = RuntimePlatform.Android;
			Engine.Drag(512, 384, 612, 434);
			Play();
			ScreenItem panned = Engine.Screen.First(i => i.Owner == "SlideObject");
			Assert.True(panned.X > zoomed.X && panned.W == zoomed.W, panned.ToString());
		}

		[Fact]
		public void S12_TheRatingRaceLastAndOverallPanelsFollowTheTeachersRating()
		{
			Join();
			Stage.RelayRating();
			Assert.True(Stage.Until(() => presentation.state == (int)STATE.ENDED));
			Assert.True(Shows("Rating"));
			foreach ((string tab, int panel) in new[] { ("Race", RatingsBase.PANEL_RACE), ("Last", RatingsBase.PANEL_LAST), ("Overall", RatingsBase.PANEL_COMMON) })
			{
				Click(tab);
				Assert.Equal(panel, RatingsBase.m_curPanel);
				Assert.True(panel == RatingsBase.PANEL_RACE ? Stage.Until(() => Engine.Screen.Count(i => i.Kind == "texture" && i.Image == "common/img/unit") == 2) : Shows("Anna") && Shows("Boris"));
			}
		}

		[Fact]
		public void S13_OwnStickersArePostedEditedMovedAndDeletedAndOthersAppear()
		{
			Join();
			Relay(30, b => b.Add(true));
			Assert.True(Shows("New sticker"));
			Click("New sticker");
			Enter("StickerText", "Paris");
			Click("StickerSave");
			Assert.True(Stage.Until(() => m_lesson.Got(31).Count == 1));
			BaseSticker.StickerInfo posted = Sticker(m_lesson.Got(31)[0]);
			Assert.Equal(("Paris", "Anna", true), (posted.text, posted.author, posted.isStudent));

			// A tap opens it (OUT 33 marks it edited); saved as Rome it goes out again.
			Click("Paris");
			Assert.True(Stage.Until(() => m_lesson.Got(33).Count == 1) && GameObject.Find("StickerDialog"));
			Enter("StickerText", "Rome");
			Click("StickerSave");
			Assert.True(Stage.Until(() => m_lesson.Got(31).Count == 2) && Shows("Rome"));
			Assert.Equal((posted.stickerId, "Rome", posted.pos), (Sticker(m_lesson.Got(31)[1]).stickerId, Sticker(m_lesson.Got(31)[1]).text, Sticker(m_lesson.Got(31)[1]).pos));

			// After an edit, New sticker makes a new one.
			Click("New sticker");
			Enter("StickerText", "Oslo");
			Click("StickerSave");
			Assert.True(Stage.Until(() => m_lesson.Got(31).Count == 3) && Shows("Oslo") && Shows("Rome"));

			// Dragged, it sends where it is.
			ScreenItem rome = Engine.Screen.First(i => i.Kind == "ui-button" && i.Text == "Rome");
			Engine.Drag(rome.X + 5, rome.Y + 5, rome.X - 195, rome.Y + 105);
			Play();
			Assert.True(Stage.Until(() => m_lesson.Got(31).Count > 3));
			BaseSticker.StickerInfo moved = Sticker(m_lesson.Got(31).Last());
			Assert.True(moved.text == "Rome" && moved.pos.x < posted.pos.x && moved.pos.y < posted.pos.y, moved.text + moved.pos + posted.pos);

			Click("Rome");
			Click("StickerDelete");
			Assert.True(Stage.Until(() => m_lesson.Got(32).Count == 1) && Gone("Rome"));

			// Another student's sticker shows, is not the student's to open, and goes when deleted.
			DataBuffer other = new DataBuffer();
			other.AddStickerInfo(new BaseSticker.StickerInfo { stickerId = "b1", isStudent = true, text = "Hello", author = "Boris", pos = new Vector3(0.5f, 0.5f, 0), color = new Color(0.5f, 0.8f, 1f, 1f) });
			Stage.Relay(31, other);
			Assert.True(Shows("Hello"));
			Click("Hello");
			Assert.False(GameObject.Find("StickerDialog"));
			Relay(32, b => { b.AddUnicode("b1"); b.Add(true); b.AddUnicode("Boris"); });
			Assert.True(Gone("Hello"));
		}

		[Fact]
		public void S14_TheStickerTestIsAnsweredWithAStickerAndShowsItsAnswers()
		{
			Join();
			Relay(30, b => b.Add(true));
			Relay(41, b => b.Add(1));
			Assert.True(Shows("Write your answer on a sticker") && Stage.Until(() => GameObject.Find("StickerDialog")));
			Assert.Null(Engine.Find("New sticker"));
			Enter("StickerText", "42");
			Click("StickerSave");
			Assert.True(Stage.Until(() => m_lesson.Got(31).Count == 1) && Shows("Quiz has been ended"));
			Relay(42, b => b.Add(true));
			Assert.True(Stage.Until(() => Engine.Find("Quiz has been ended") == null && Engine.Find("Write your answer on a sticker") == null));
			Relay(30, b => b.Add(false));
			Assert.True(Stage.Until(() => !StickersManager.m_isStickerTest));
		}

		[Fact]
		public void S15_AMessageGoesToTheTeacherWhileFeedbackIsOn()
		{
			Join();
			Relay(36, b => b.Add(true));
			Assert.True(Shows("A message to the teacher"));
			Enter("FeedbackText", "Too fast");
			Click("Send");
			Assert.True(Stage.Until(() => m_lesson.Got(34).Count == 1));
			DataReader message = new DataReader(m_lesson.Got(34)[0]);
			string time = null, author = null, text = null;
			Assert.True(message.ReadUnicode(ref time) && message.ReadUnicode(ref author) && message.ReadUnicode(ref text));
			Assert.Equal((5, "Anna", "Too fast"), (time.Length, author, text));
			Relay(36, b => b.Add(false));
			Assert.True(Gone("A message to the teacher") && Shows("Quiz hasn't been started"));
		}

		/// <summary>Windows has a proxy on (the registry, read from the data folder): the login screen asks for its login,
		/// the Windows user's at first; a wrong password is refused; then the student joins through the proxy's tunnel.</summary>
		[Fact]
		public void S4_BehindAWindowsProxyTheStudentLogsInToItThenJoinsThroughIt()
		{
			using Proxy proxy = new Proxy();
			void Registry(string server) => File.WriteAllText(Path.Combine(Engine.DataFolder, "registry.reg"),
				"[HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings]\n\"ProxyEnable\"=dword:00000001\n"
				+ "\"ProxyServer\"=\"" + server + "\"\n[HKEY_CURRENT_USER\\Volatile Environment]\n\"USERNAME\"=\"student\"\n");
			// A proxy set per protocol: the form logs in to the first entry's host and port.
			Registry("http=127.0.0.1:" + proxy.Port + ";https=127.0.0.1:" + proxy.Port);
			Engine.LoadScene(StudentScenes.Login);
			Play();
			Enter("ProxyPassword", "secret");
			Click("Connect");
			Assert.True(Stage.Until(() => !GameObject.Find("ProxyForm")));
			GlobalManager.isProxyEnabled = false;

			Registry("127.0.0.1:" + proxy.Port);
			Engine.LoadScene(StudentScenes.Login);
			Play();
			Assert.Equal("student", Engine.Screen.Single(i => i.Owner == "ProxyLogin").Text);
			Enter("ProxyLogin", string.Empty);
			Click("Connect");
			Assert.True(Says("enter your login account windows") && Marked("ProxyLogin"));
			Enter("ProxyLogin", "student");
			Enter("ProxyPassword", "wrong");
			Click("Connect");
			Assert.True(Says("can not connect to the proxy server"));
			Enter("ProxyPassword", "secret");
			Click("Connect");
			Assert.True(Stage.Until(() => !GameObject.Find("ProxyForm")));
			Join();
			Assert.Equal(new[] { "localhost:80" }, proxy.Tunnels);
		}

		[Fact]
		public void S17_AClosedLessonTakesTheStudentBackToLogin()
		{
			Join();
			Relay(16, b => { });
			Assert.True(Stage.Until(() => Application.loadedLevelName == StudentScenes.Login));
			Assert.True(Says("Lesson is completed"));

			// A lesson that ends while the student's link is down: the server refuses the rejoin with KEY_CLOSED.
			m_lesson.Dispose();
			Join();
			Login.participator.GetTestsSession().DisConnectWithFutureReconnect();
			m_lesson.Close();
			Assert.True(Stage.Until(() => Application.loadedLevelName == StudentScenes.Login, 15));
			Assert.True(Says("Lesson is completed"));
		}

		[Fact]
		public void S18_EachOutageShowsConnectingUntilTheServerIsBackAndCancelLeaves()
		{
			Join();
			for (int outage = 1; outage <= 2; outage++)
			{
				// The server cannot be reached: the link drops and each new try fails.
				TestsSession.SetIp("offline.invalid");
				Participator.Instance.GetTestsSession().DisConnectWithFutureReconnect();
				Assert.True(Stage.Until(() => Engine.Find("Connecting.") != null, 15), "outage " + outage);
				TestsSession.SetIp("localhost");
				Assert.True(Stage.Until(() => Engine.Find("Connecting.") == null, 15), "back " + outage);
				Assert.True(Participator.Instance.GetTestsSession().IsConnected());
			}
			TestsSession.SetIp("offline.invalid");
			Participator.Instance.GetTestsSession().DisConnectWithFutureReconnect();
			Assert.True(Stage.Until(() => Engine.Find("Connecting.") != null, 15));
			Click("Cancel");
			Assert.True(Stage.Until(() => Application.loadedLevelName == StudentScenes.Login));
		}

		[Fact]
		public void S18_ARejoinTheServerRefusesTakesTheStudentBackToLogin()
		{
			Join();
			TestsSession.SetIp("offline.invalid");
			Participator.Instance.GetTestsSession().DisConnectWithFutureReconnect();
			// Once the server has seen the student go (the owner's users count is 0), another device takes the
			// name: the server refuses the student's rejoin.
			Assert.True(Stage.Until(() => m_lesson.Got(28).Select(b => b[0]).LastOrDefault((byte)1) == 0));
			using (new Lesson(m_lesson.Key, "Anna"))
			{
				TestsSession.SetIp("localhost");
				Assert.True(Stage.Until(() => Application.loadedLevelName == StudentScenes.Login, 15));
				Assert.True(Says("Lesson is completed"));
			}
		}
	}
}
