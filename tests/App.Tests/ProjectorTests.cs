using System;
using System.IO;
using System.Linq;
using AssemblyCSharp;
using Assets.common;
using Assets.common.draw;
using Assets.Server;
using Assets.Student;
using Assets.Teacher.scripts;
using PdfSharp.Pdf;
using Player;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using static App.Tests.Stage;

namespace App.Tests
{
	/// <summary>
	/// The projector's jobs, through its scenes as the player builds them, against the server stand-in; what a teacher
	/// would make the server relay is handed to the projector's session (Stage.Relay).
	/// </summary>
	public sealed class ProjectorTests : IDisposable
	{
		readonly Stage m_stage;

		public ProjectorTests()
		{
			// As after a closed session: the key screen drops what earlier tests' sessions left.
			Login.bLoginError = LoginError.CLOSE_SESSION;
			m_stage = new Stage(ProjectorScenes.ProectorKey);
			Engine.RunFor(0.2f);
		}

		public void Dispose()
		{
			m_stage.Dispose();
		}

		static void Click(string text)
		{
			Assert.True(Stage.Until(() => Engine.ClickText(text)), text);
			Engine.RunFor(0.2f);
		}

		/// <summary>A new lesson from the key screen: the projector's screen, its upload screen and the lesson's key.</summary>
		static void Open()
		{
			Click("New lesson");
			Assert.True(Shows("To proceed with the upload presentation."));
			Assert.True(Shows("Pin: <b>" + presentation.key + "</b>"));
		}

		static void ShowSlide(string path, string name, int count)
		{
			Stage.Relay(TestsSession.IN_SHOW_SLIDE, Body(b => { b.AddUnicode(path); b.AddUnicode(name); b.Add(count); }));
		}

		[Fact]
		public void P1_OpensALessonAndShowsItsKeyOrJoinsOneByItsKey()
		{
			Join("1234");
			Assert.True(Shows("It is an unknown pin"));

			Open();
			string key = presentation.key;
			Assert.True(Shows("Pin: <b>" + key + "</b>"));
			Rejoin(key);
			Assert.True(Shows("Pin: <b>" + key + "</b>"));

			// A key another projector holds is refused, and the refused projector does not dial it again by itself:
			// after 12 s, the holder, which left at once, joins its own key again.
			Exit();
			StudentTests.Lesson holder = new StudentTests.Lesson();
			Join(holder.Key.ToString());
			Assert.True(Stage.Until(() => Login.bLoginError == LoginError.PROJECTOR_LOGGED_ALREADY));
			Engine.RunFor(0.2f);
			holder.Dispose();
			// Frames 6 s apart, as in a stalled app: both 5 s marks of the refused session pass in one frame.
			Assert.False(Engine.RunUntil(() => Application.loadedLevelName != ProjectorScenes.ProectorKey, 12, 6));
			Assert.True(Shows("Join"));
			using (StudentTests.Lesson again = new StudentTests.Lesson(holder.Key))
				Assert.Equal(LoginError.NO_ERROR, again.Got(0)[0][0]);
		}

		/// <summary>Out through the top panel's exit, to the key screen.</summary>
		static void Exit()
		{
			Click("Teacher/img/login/b_exit");
			Click("OK");
			Assert.True(Stage.Until(() => Application.loadedLevelName == ProjectorScenes.ProectorKey));
			Engine.RunFor(0.2f);
		}

		/// <summary>The key typed in the pin window, and Join.</summary>
		static void Join(string key)
		{
			Engine.Click(512, 377);
			Engine.Type(key);
			Click("Join");
		}

		/// <summary>Out through the top panel's exit, and back in by the key.</summary>
		static void Rejoin(string key)
		{
			Exit();
			Join(key);
			Assert.True(Stage.Until(() => Application.loadedLevelName == ProjectorScenes.ProectorScene));
			Engine.RunFor(0.2f);
		}

		[Fact]
		public void P2_P3_UploadsAPdfFromDiskAndShowsEachSlideTheTeacherShows()
		{
			using (PdfDocument document = new PdfDocument())
			{
				document.AddPage();
				document.AddPage();
				document.Save(Path.Combine(m_stage.Dir, "lesson.pdf"));
			}
			PlayerPrefs.SetString("currentDirectory", m_stage.Dir);
			Open();

			// The cloud link's dialog, closed by its icon: back to the choice.
			Click("guiLoadCloud");
			Assert.True(Shows("Enter a link to the presentation..."));
			Engine.Click(702, 329);
			Assert.True(Gone("Enter a link to the presentation..."));

			Click("guiLoadDisk");
			Click("lesson.pdf");
			Click("Load");
			Assert.True(Stage.Until(() => Engine.Find("Slide: <b>1 of 2</b>") != null && Engine.Screen.Any(i => i.Image == "1024x768"), 60));

			string slide2 = presentation.currentSlidePath.Replace("0_0001", "0_0002");
			ShowSlide(slide2, "lesson", 2);
			Assert.True(Shows("Slide: <b>2 of 2</b>"));
			Assert.True(Stage.Until(() => GameObject.Find("SlideObject").GetComponent<SlideImage>().GetSlideNumber() == 2));
		}

		[Fact]
		public void P4_ShowsTheTeachersPointer()
		{
			Open();
			Stage.Relay(TestsSession.IN_CHANGE_POINTER, Body(b => { b.Add(true); b.Add(0.5f); b.Add(0.5f); }));
			// The middle of the slide: 960x720 at (32, 48).
			Assert.True(Stage.Until(() => Engine.Screen.Any(i => i.Image == "common/skins/GUISkinCursor" && i.X == 512 && i.Y == 408)));
			Stage.Relay(TestsSession.IN_CHANGE_POINTER, Body(b => { b.Add(false); b.Add(0.5f); b.Add(0.5f); }));
			Assert.True(Stage.Until(() => !Engine.Screen.Any(i => i.Image == "common/skins/GUISkinCursor")));
		}

		static byte[] Stroke()
		{
			DrawHandler stroke = new DrawHandler();
			stroke.SetColor(DrawColors.DRAW_RED_COLOR);
			stroke.SetWidth(4);
			stroke.AddPosition(DrawInfo.TOUCH_DOWN_STATE, 0.2f, 0.2f);
			stroke.AddPosition(DrawInfo.TOUCH_UP_STATE, 0.8f, 0.8f);
			return new BinaryStateGenerator(stroke.GetFullState()).GetBuffer();
		}

		/// <summary>Anna's stroke as the server relays it (IN 4) for a receiver.</summary>
		static DataBuffer Drawing(int receiver)
		{
			byte[] states = Stroke();
			return Body(b =>
			{
				b.AddUnicode("Anna"); b.AddUnicode("test_1_answer_1"); b.Add(receiver); b.Add(1); b.AddLargeArray(states, 0, (uint)states.Length);
			});
		}

		/// <summary>A layer comes to show nothing.</summary>
		static bool Cleared(string layer) => Stage.Until(() => Pixels(layer).All(p => p.a == 0));

		[Fact]
		public void P5_P6_ShowsTheTeachersInkTheAnswersAndTheCorrectZonesUntilTheNextQuestionOrSlide()
		{
			Open();
			foreach (int receiver in new[] { TestsSession.RECEIVER_PROJECTOR, TestsSession.RECEIVER_PROJECTOR_AND_TEACHER })
				Stage.Relay(TestsSession.IN_BINARY_STATE_CHANGED, Drawing(receiver));
			Assert.True(Drawn("RemoteDrawObject"));
			Assert.True(Drawn("RemoteStudentsDraw"));

			byte[] zones = Stroke();
			Stage.Relay(TestsSession.IN_SELECTED_TEACHER_ZONES, Body(b => b.AddLargeArray(zones, 0, (uint)zones.Length)));
			Assert.True(Drawn("RemoteTeachDraw"));
			Assert.True(Stage.Until(() => GameObject.Find("RemoteTeachDraw").GetComponent<GUITexture>().enabled));

			// The next question: the answers and zones of the last one go, the teacher's ink stays.
			StartQuestion(2, 0);
			Assert.True(Cleared("RemoteStudentsDraw") && Cleared("RemoteTeachDraw"));
			Assert.Contains(Pixels("RemoteDrawObject"), p => p.a > 0);
			ShowSlide("pres\\x\\medium\\0_0002.jpg", "Lesson", 3);
			Assert.True(Stage.Until(() => !GameObject.Find("RemoteTeachDraw").GetComponent<GUITexture>().enabled));
			Assert.True(Cleared("RemoteDrawObject"));

			// A question with an answer right behind it, in one write: the answer stays.
			byte[] write = Frame(TestsSession.IN_QUESTION_STARTED, Question(3, 0).GetBuffer())
				.Concat(Frame(TestsSession.IN_BINARY_STATE_CHANGED, Drawing(TestsSession.RECEIVER_PROJECTOR_AND_TEACHER).GetBuffer())).ToArray();
			Login.participator.GetTestsSession().ReceiveData(write, write.Length);
			Assert.True(Drawn("RemoteStudentsDraw"));
			Engine.RunFor(1);
			Assert.Contains(Pixels("RemoteStudentsDraw"), p => p.a > 0);

			// A projector that joins the running question by its key: the answer the server hands it stays.
			TestsSession session = Login.participator.GetTestsSession();
			byte[] answer = Stroke();
			session.SendShowSlide("demoPPT\\English\\", "demoPPT\\English\\medium\\0_0001.jpg", true, "en");
			session.SendBinaryStateOperation(answer, (uint)answer.Length, false, "test_4_answer_1", TestsSession.RECEIVER_PROJECTOR_AND_TEACHER);
			session.SendStartQuestion(presentation.currentSlidePath, "Where is Paris?", 4, 90, true);
			Assert.True(Shows("Where is Paris?"));
			Rejoin(presentation.key);
			Assert.True(Drawn("RemoteStudentsDraw"));
			Engine.RunFor(1);
			Assert.Contains(Pixels("RemoteStudentsDraw"), p => p.a > 0);
		}

		[Fact]
		public void P7_ShowsTheRatingFollowingTheTeachersPanelAndStudent()
		{
			Open();
			Stage.RelayRating();
			Assert.True(Shows("Boris"));
			Assert.True(Shows("Pin: <b>" + presentation.key + "</b>"));

			// The race, then the student the teacher picks there.
			Stage.Relay(TestsSession.IN_RATING_PANEL, Body(b => b.Add(RatingsBase.PANEL_RACE)));
			Assert.True(Stage.Until(() => Engine.Screen.Count(i => i.Image == "common/img/unit") == 2));
			Assert.Null(Engine.Find("Anna"));
			Stage.Relay(TestsSession.IN_SHOW_RACE_STUDENT, Body(b => { b.Add((byte)1); b.AddUnicode("Anna"); }));
			Assert.True(Shows("Anna"));
		}

		[Fact]
		public void P8_ShowsTheStudentsMessagesAllOneAtATimeAndScrolled()
		{
			Open();
			Stage.Relay(TestsSession.IN_SEND_MESSAGE_TO_TEACHER, Body(b => { b.AddUnicode("10:15"); b.AddUnicode("Anna"); b.AddUnicode("Slower, please"); }));
			Stage.Relay(TestsSession.IN_SEND_MESSAGE_TO_TEACHER, Body(b => { b.AddUnicode("10:16"); b.AddUnicode("Boris"); b.AddUnicode("Louder"); }));
			Stage.Relay(TestsSession.IN_SHOW_ONE_MESSAGE_ON_PROJECTOR, Body(b => b.Add(true)));
			// The ticker shows the newest, then the one the teacher's ticker shows (IN 39); it does not cycle by itself.
			Assert.True(Stage.Until(() => Engine.Screen.Any(i => i.Owner == "OneMessageText" && i.Text == "Louder")));
			Engine.RunFor(11);
			Assert.Contains(Engine.Screen, i => i.Owner == "OneMessageText" && i.Text == "Louder");
			Stage.Relay(TestsSession.IN_ENQUEUE_MESSAGE_NUMBER, Body(b => b.Add(0)));
			Assert.True(Stage.Until(() => Engine.Screen.Any(i => i.Owner == "OneMessageText" && i.Text == "Slower, please")));

			Stage.Relay(TestsSession.IN_SHOW_MESSAGES_ON_PROJECTOR, Body(b => b.Add(true)));
			Assert.True(Stage.Until(() => Engine.Screen.Any(i => i.Owner == "Text" && i.Text == "Slower, please")));
			Stage.Relay(TestsSession.IN_SCROLLED_MESSAGES_VALUE, Body(b => b.Add(0.25f)));
			Assert.True(Shows("0.75"));

			Stage.Relay(TestsSession.IN_SHOW_MESSAGES_ON_PROJECTOR, Body(b => b.Add(false)));
			Stage.Relay(TestsSession.IN_SHOW_ONE_MESSAGE_ON_PROJECTOR, Body(b => b.Add(false)));
			Assert.True(Gone("Slower, please") && Gone("Louder"));
		}

		[Fact]
		public void P9_ShowsTheStickersBoardAndItsStickers()
		{
			Open();
			Stage.Relay(TestsSession.IN_STICKERS_BOARD_STARTED, Body(b => b.Add(true)));
			Stage.Relay(TestsSession.IN_STICKER_UPDATE, Body(b => b.AddStickerInfo(new BaseSticker.StickerInfo
			{
				stickerId = "s1", isStudent = true, text = "Paris", author = "Anna", pos = new Vector3(0.5f, 0.5f, 0), color = StickersManager.yellow
			})));
			Assert.True(Shows("Paris"));
			Assert.Equal(presentation.PROJECTOR_SHOW_STICKERS_BOARD_STATE, presentation.state);

			// A quiz on the slide has the slide behind it; it ends with the board, and the next sticker quiz has the board's own.
			ShowSlide("demoPPT\\English\\medium\\0_0001.jpg", "Demo", 11);
			Assert.True(Stage.Until(() => Engine.Screen.Any(i => i.Owner == "SlideObject" && i.Image == "1024x768")));
			Stage.Relay(TestsSession.IN_STICKERS_BOARD_STARTED, Body(b => b.Add(true)));
			Stage.Relay(TestsSession.IN_STICKER_TEST_STARTED, Body(b => b.Add(2)));
			Assert.True(Stage.Until(() => Engine.Screen.Any(i => i.Owner == "StickerBackground" && i.Image == "1024x768")));
			Stage.Relay(TestsSession.IN_STICKERS_BOARD_STARTED, Body(b => b.Add(false)));
			Assert.True(Gone("Paris"));
			Stage.Relay(TestsSession.IN_STICKERS_BOARD_STARTED, Body(b => b.Add(true)));
			Stage.Relay(TestsSession.IN_STICKER_TEST_STARTED, Body(b => b.Add(1)));
			Assert.True(Stage.Until(() => Engine.Screen.Any(i => i.Owner == "StickerBackground" && i.Image == "common/img/stickers_background")));
		}

		static DataBuffer Question(int id, int showOnProjector) => Body(b =>
		{
			b.AddUnicode(presentation.currentSlidePath); b.AddUnicode("Where is Paris?"); b.Add(id); b.Add(90); b.Add(showOnProjector); b.Add(1); b.Add(0);
		});

		static void StartQuestion(int id, int showOnProjector) => Stage.Relay(TestsSession.IN_QUESTION_STARTED, Question(id, showOnProjector));

		[Fact]
		public void P10_ShowsTheQuestionAndItsTimerOnlyWhenMeantForTheProjector()
		{
			Open();
			ShowSlide("pres\\x\\medium\\0_0001.jpg", "Lesson", 3);
			StartQuestion(1, 0);
			Engine.RunFor(0.5f);
			Assert.Null(Engine.Find("Where is Paris?"));

			StartQuestion(2, 1);
			Assert.True(Shows("Where is Paris?"));
			Assert.True(Shows("01:"));
			Stage.Relay(TestsSession.IN_QUESTION_ENDED, Body(b => { b.Add(2); b.Add(false); }));
			Assert.True(Gone("Where is Paris?"));
		}

		[Fact]
		public void P11_TopPanelShowsTheTitleTheStudentsAndTheSlide()
		{
			Open();
			// The app's title, as the code names it (GlobalConsts is internal to the scripts).
			Assert.True(Shows((string)typeof(GlobalManager).Assembly.GetType("Assets.common.GlobalConsts").GetField("APP_COMPLEX_NAME").GetValue(null)));
			ShowSlide("pres\\x\\medium\\0_0002.jpg", "Geography", 5);
			Stage.Relay(TestsSession.IN_USERS_IN_LECTURE, Body(b => b.Add(3u)));
			Assert.True(Shows("Presentation: <b>Geography</b>"));
			Assert.True(Shows("03"));
			Assert.True(Shows("Slide: <b>2 of 5</b>"));
		}

		[Fact]
		public void P12_ClosedLessonOrLostConnectionGoBackToTheKeyScreen()
		{
			Open();
			Stage.Relay(TestsSession.IN_LECTION_CLOSED, null);
			Assert.True(Shows("New lesson"));

			Open();
			m_stage.StopServer();
			Assert.True(Stage.Until(() => Engine.Find("Connecting.") != null, 20));
			Click("Cancel");
			Assert.True(Shows("New lesson"));
			Assert.Equal(ProjectorScenes.ProectorKey, Application.loadedLevelName);
		}
	}
}
