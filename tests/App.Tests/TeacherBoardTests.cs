using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssemblyCSharp;
using Assets.common;
using Assets.Server;
using Assets.Student;
using Assets.Teacher.scripts;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using static App.Tests.Stage;

namespace App.Tests
{
	/// <summary>
	/// The teacher's stickers, messages, help, tariffs, exit and clock through the player's teacher scenes, from behind the
	/// trial check as TeacherTests does (its peer keeps what the teacher sends; the server's answers are relayed).
	/// </summary>
	public sealed class TeacherBoardTests : IDisposable
	{
		readonly TeacherTests m_teacher = new TeacherTests();

		public void Dispose() => m_teacher.Dispose();

		List<byte[]> Sent(int type, int count = 0) => m_teacher.m_peer.Sent(type, count);

		/// <summary>The sticker dialog: its text typed, then Save.</summary>
		static void Write(string text)
		{
			Assert.True(Stage.Until(() => GameObject.Find("StickerDialog")));
			TeacherTests.Click("StickerText");
			for (int i = GameObject.Find("StickerText").GetComponent<UnityEngine.UI.InputField>().text.Length; i > 0; i--)
				Engine.Key("backspace");
			Engine.Type(text);
			Engine.RunFor(0.2f);
			TeacherTests.Click("StickerSave");
		}

		/// <summary>A student's sticker as the server relays it (IN 31), at x, y of the board (fractions).</summary>
		static void Posted(string id, string author, string text, float x)
		{
			var body = new DataBuffer();
			body.AddStickerInfo(new BaseSticker.StickerInfo { stickerId = id, isStudent = true, text = text, author = author, pos = new Vector3(x, 0.5f, 0), color = StickersManager.yellow });
			Stage.Relay(TestsSession.IN_STICKER_UPDATE, body);
		}

		/// <summary>The board (state 107), the teacher's stickers made, edited, moved and deleted, the students' coming, marked
		/// edited and going, and the sticker quiz, scored by side, the first sticker to come being the fastest.</summary>
		[Fact]
		public void J14_StickersOnTheBoardAndTheStickerQuiz()
		{
			m_teacher.InLecture();
			TeacherTests.Click("rectBtnStickersBoardSkin");
			Assert.True(Shows("New sticker"));
			Assert.True(Bool(Sent(TestsSession.OUT_STICKERS_BOARD_STARTED, 1).Single()));

			TeacherTests.Click("New sticker");
			Write("Paris");
			BaseSticker.StickerInfo paris = Sticker(Sent(TestsSession.OUT_STICKER_UPDATE, 1)[0]);
			Assert.Equal(("Paris", "Teacher", false), (paris.text, paris.author, paris.isStudent));
			// Handed back as the server replays the board to a teacher who joins again, it stays where it is.
			ScreenItem made = Engine.Find("Paris");
			var back = new DataBuffer();
			back.AddStickerInfo(paris);
			Stage.Relay(TestsSession.IN_STICKER_UPDATE, back);
			Engine.RunFor(0.3f);
			Assert.Equal((made.X, made.Y), (Engine.Find("Paris").X, Engine.Find("Paris").Y));
			// A tap opens it (OUT 33), saved as Rome it goes out again; dragged, it sends where it is.
			TeacherTests.Click("Paris");
			Sent(TestsSession.OUT_STICKER_EDIT, 1);
			Write("Rome");
			// The first sticker of the run went out where it is.
			Assert.Equal((paris.stickerId, "Rome", paris.pos), (Sticker(Sent(31, 2)[1]).stickerId, Sticker(Sent(31, 2)[1]).text, Sticker(Sent(31, 2)[1]).pos));
			ScreenItem rome = Engine.Find("Rome");
			Engine.Drag(rome.X + 5, rome.Y + 5, rome.X - 195, rome.Y + 105);
			Engine.RunFor(0.3f);
			BaseSticker.StickerInfo moved = Sticker(Sent(31, 3).Last());
			Assert.True(moved.pos.x < paris.pos.x && moved.pos.y < paris.pos.y, moved.pos + " " + paris.pos);
			TeacherTests.Click("Rome");
			TeacherTests.Click("StickerDelete");
			Assert.Equal(paris.stickerId, TeacherTests.String(TeacherTests.Read(Sent(TestsSession.OUT_STICKER_DELETE, 1)[0])));

			// A student's sticker comes; while its author edits it the teacher cannot open it; then it goes.
			Posted("s1", "Anna", "Hello", 0.3f);
			Assert.True(Shows("Hello"));
			Stage.Relay(TestsSession.IN_STICKER_EDIT, TeacherTests.Body("s1", true, "Anna"));
			TeacherTests.Click("Hello");
			Assert.False(GameObject.Find("StickerDialog"));
			Stage.Relay(TestsSession.IN_STICKER_DELETE, TeacherTests.Body("s1", true, "Anna"));
			Assert.True(Gone("Hello"));

			// Delete all empties the board (its freed places must not reorder the quiz's stickers).
			TeacherTests.Click("New sticker");
			Write("One");
			TeacherTests.Click("New sticker");
			Write("Two");
			TeacherTests.Click("Delete all");
			Sent(TestsSession.OUT_STICKER_DELETE, 3);
			TeacherTests.Click("Sticker quiz");
			int mode = 0;
			TeacherTests.Read(Sent(TestsSession.OUT_STICKER_TEST_STARTED, 1)[0]).Read(ref mode);
			Assert.Equal(1, mode);
			TeacherTests.Click("StickerCancel");
			Posted("a1", "Anna", "42", 0.2f);
			Posted("b1", "Boris", "42", 0.3f);
			Posted("c1", "Clara", "41", 0.8f);
			Assert.True(Shows("41"));
			TeacherTests.Click("Check");
			TeacherTests.Click("Leaderboard");
			Assert.Equal(new[] { true, false }, Sent(TestsSession.OUT_STICKER_TEST_SHOW_ANSWERS, 2).Select(Bool));
			Assert.Equal(5, presentation.state);
			Assert.Equal((1, 1, 0), (ResultKeeper.Instance.GetCountRight("Anna"), ResultKeeper.Instance.GetCountRight("Boris"), ResultKeeper.Instance.GetCountRight("Clara")));
			Assert.Equal("Anna", ResultKeeper.Instance.GetFastestStudentName(presentation.questionID));

			// The quiz on the slide: the slide is the board's background.
			TeacherTests.Click("Back to lecture");
			TeacherTests.Click("rectBtnStickersBoardSkin");
			TeacherTests.Click("Quiz on the slide");
			TeacherTests.Read(Sent(TestsSession.OUT_STICKER_TEST_STARTED, 2)[1]).Read(ref mode);
			Assert.Equal(2, mode);
			Assert.Equal("1024x768", Engine.Screen.Single(i => i.Owner == "StickerBackground").Image);
		}

		static bool Bool(byte[] body)
		{
			bool b = false;
			TeacherTests.Read(body).Read(ref b);
			return b;
		}

		/// <summary>Messages on the projector (state 110): the ticker shows the newest, then cycles through them telling
		/// the lecture which one it shows; the list goes to the projector too, and its scrolling.</summary>
		[Fact]
		public void J15_StudentsMessagesInTheTickerTheListAndOnTheProjector()
		{
			m_teacher.InLecture();
			TeacherTests.Click("rectBtnShowMessagesOnProjectorSkin");
			Assert.True(Shows("All messages"));
			Assert.True(Bool(Sent(TestsSession.OUT_SHOW_ONE_MESSAGE_ON_PROJECTOR, 1).Single()));
			Assert.True(Bool(Sent(TestsSession.OUT_MESSAGE_FEEDBACK_STARTED, 1).Single()));
			Stage.Relay(TestsSession.IN_SEND_MESSAGE_TO_TEACHER, TeacherTests.Body("10:01", "Alexandrina", "Can you repeat?"));
			Stage.Relay(TestsSession.IN_SEND_MESSAGE_TO_TEACHER, TeacherTests.Body("10:02", "Boris", "Louder"));
			Assert.True(Stage.Until(() => Engine.Find("Louder")?.Owner == "OneMessageText"));

			TeacherTests.Click("All messages");
			Assert.True(Bool(Sent(TestsSession.OUT_SHOW_MESSAGES_ON_PROJECTOR, 1).Single()));
			Assert.Equal(new[] { "Alexandrin.:", "Boris:" }, Engine.Screen.Where(i => i.Owner == "Author").Select(i => i.Text));
			ScreenItem bar = Engine.Screen.Single(i => i.Kind == "ui-scrollbar");
			Engine.Drag(bar.X + 12, bar.Y + 400, bar.X + 12, bar.Y + 135);
			Engine.RunFor(0.3f);
			// Each step of the drag is sent: the last one tells where the list is (0 at its top).
			float scrolled = 0;
			Assert.True(Stage.Until(() => Sent(TestsSession.OUT_SCROLLED_MESSAGES_VALUE).Count == 5));
			TeacherTests.Read(Sent(TestsSession.OUT_SCROLLED_MESSAGES_VALUE).Last()).Read(ref scrolled);
			Assert.Equal(0.5f, scrolled, 2);

			Engine.RunFor(10.5f);
			int shown = -1;
			TeacherTests.Read(Sent(TestsSession.OUT_ENQUEUE_MESSAGE_NUMBER, 1).Single()).Read(ref shown);
			Assert.Equal(0, shown);
			Assert.Equal("Can you repeat?", Engine.Screen.Single(i => i.Owner == "OneMessageText").Text);

			TeacherTests.Click("rectBtnShowMessagesOnProjectorSkinAct");
			Assert.False(Bool(Sent(TestsSession.OUT_SHOW_ONE_MESSAGE_ON_PROJECTOR, 2).Last()));
		}

		/// <summary>The refused login's tariff panel: each product's description and price from the store; Subscribe asks
		/// the store, which answers unpaid (the log says so). The server's trial check stays: the teacher stays on the panel.</summary>
		[Fact]
		public void J18_TheTariffPanelAsksTheStoreWhichAnswersUnpaid()
		{
			m_teacher.Open(true);
			TeacherTests.Click("Demo presentation");
			Assert.True(Shows("Choose a tariff"));
			TeacherTests.Click("Monthly");
			Assert.NotNull(Engine.Find("Subscription for one month\nPrice: 4.99 USD"));
			var log = new StringWriter();
			TextWriter before = Engine.Log;
			Engine.Log = log;
			try
			{
				TeacherTests.Click("Subscribe");
			}
			finally
			{
				Engine.Log = before;
			}
			Assert.Contains("PurchaseHandler: monthly not bought", log.ToString());
			Assert.Null(Engine.Find("Subscription for one month"));
			Assert.True(presentation.bTrialOver && Engine.Find("Tariff expired") != null && Engine.Find("Choose a tariff") != null);
		}

		/// <summary>The clock in the lecture; the top bar's exit asks first, then ends the lesson (OUT 16) and leaves for the
		/// key screen (with the version label), which offers the lesson's key.</summary>
		[Fact]
		public void J19_J22_TheClockThenExitEndsTheLessonForTheKeyScreen()
		{
			m_teacher.InLecture();
			string[] now = { DateTime.Now.AddSeconds(-5).ToString("HH:mm"), DateTime.Now.ToString("HH:mm") };
			Assert.Contains(Engine.Screen.Single(i => i.Owner == "Clock").Text, now);

			TeacherTests.Click("b_exit");
			TeacherTests.Click("Cancel");
			Assert.Null(Engine.Find("Do you want to leave the lesson?"));
			Assert.Empty(Sent(TestsSession.OUT_LECTION_CLOSED));
			TeacherTests.Click("b_exit");
			Assert.NotNull(Engine.Find("Do you want to leave the lesson?"));
			TeacherTests.Click("OK");
			Assert.True(Stage.Until(() => Application.loadedLevelName == Player.TeacherScenes.TeacherKey));
			Assert.Null(Login.participator);
			Sent(TestsSession.OUT_LECTION_CLOSED, 1);
			Assert.Equal("4321", GameObject.Find("KeyField").GetComponent<UnityEngine.UI.InputField>().text);
			Assert.Equal(Application.version, Engine.Screen.Single(i => i.Owner == "Version").Text);
		}

		/// <summary>The tour's page, as its dots tell.</summary>
		static int TourPage() => Engine.Screen.Where(i => i.Image != null && i.Image.StartsWith("Teacher/img/tour/circle")).ToList()
			.FindIndex(i => i.Image.EndsWith("circle1"));

		/// <summary>The settings menu: the tour (shown by itself on the first start), swiped a page on; help, its walkthrough
		/// (lines drawn to what it shows) and back to the chooser, the interface page, the links, and back to the lecture.</summary>
		[Fact]
		public void J17_TheTourAndHelpFromTheSettingsMenu()
		{
			m_teacher.InLecture();
			Assert.Equal(1, PlayerPrefs.GetInt("firstStart"));
			TeacherTests.Click("b_settings");
			TeacherTests.Click("Tour");
			Assert.Null(Engine.Find("Help"));
			Assert.Equal(0, TourPage());
			Engine.Drag(800, 400, 300, 400);
			Assert.True(Stage.Until(() => TourPage() == 1 && Engine.Screen.Single(i => i.Image == "Teacher/img/tour/page2_en").X == 0));
			TeacherTests.Click("Skip Tour");
			Assert.Null(Engine.Find("Skip Tour"));

			TeacherTests.Click("b_settings");
			TeacherTests.Click("Help");
			Assert.Null(Engine.Find("Tour"));
			TeacherTests.Click("help/process");
			Assert.NotNull(Engine.Find("Launch application"));
			// Closed during its first wait and opened again, the walkthrough starts over one step at a time: its
			// second label comes 7 s after, not before.
			TeacherTests.Click("help/b_back");
			TeacherTests.Click("help/process");
			Engine.RunFor(6f);
			Assert.Null(Engine.Find("Upload the presentation"));
			Assert.Contains(Enumerable.Range(0, 100), _ => { Engine.RunFor(0.1f); return Engine.Screen.Count(i => i.Image == "1x1") == 4; });
			TeacherTests.Click("help/b_back");
			TeacherTests.Click("help/interface");
			Assert.NotNull(Engine.Screen.Single(i => i.Image == "Teacher/img/help/interface_big"));
			TeacherTests.Click("Close help window");
			// The site's link opens the site whose address it shows.
			ScreenItem site = Engine.Screen.Single(i => i.Owner == "HelpStartScreen" && i.Kind == "button" && i.Text.StartsWith("www."));
			TeacherTests.Click(site.Text);
			ScreenItem app = Engine.Screen.Last(i => i.Kind == "button" && i.Image == "Teacher/img/blueBtnTex");
			Engine.Click(app.X + app.W / 2, app.Y + app.H / 2);
			Engine.RunFor(0.2f);
			Assert.Equal(2, Engine.OpenedUrls.Length);
			Assert.Contains(site.Text.ToLowerInvariant(), Engine.OpenedUrls[0]);
			Assert.Contains("student", Engine.OpenedUrls[1]);
			TeacherTests.Click("login/b_back");
			Assert.Null(Engine.Find("help/process"));
			Assert.NotNull(Engine.Find("Pin: <b>4321</b>"));
		}
	}
}
