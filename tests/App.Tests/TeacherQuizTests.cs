using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using AssemblyCSharp;
using Assets.common;
using Assets.common.draw;
using Assets.Server;
using Assets.Teacher.scripts;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using static App.Tests.TeacherTests;

namespace App.Tests
{
	/// <summary>
	/// The teacher's questions, answers, grading, ratings and reports (J10-J13, J16) from behind the trial check, with
	/// TeacherTests' peer and helpers; then the rules they rest on.
	/// </summary>
	public sealed class TeacherQuizTests : IDisposable
	{
		/// <summary>Where the slide is on the teacher's screen; answers and zones are fractions of it, y up.</summary>
		static readonly Rect SlideArea = new Rect(160, 96, 704, 528);

		readonly TeacherTests m_teacher = new TeacherTests();

		public void Dispose() => m_teacher.Dispose();

		List<byte[]> Sent(int type, int count = 0) => m_teacher.m_peer.Sent(type, count);

		static int Int(byte[] body)
		{
			int value = 0;
			Read(body).Read(ref value);
			return value;
		}

		static void Await(int state) => Assert.True(Stage.Until(() => presentation.state == state), presentation.state + "\n" + Engine.Dump());

		/// <summary>A stage of the question bar at the bottom.</summary>
		static ScreenItem Step(string name) => Engine.Screen.Last(i => i.Text == name && i.Y >= 684);

		/// <summary>In a demo lecture whose first slide the server has shown to all (IN 9, the teacher too).</summary>
		void InLecture()
		{
			m_teacher.InLecture();
			Stage.Relay(TestsSession.IN_SHOW_SLIDE, Body(presentation.GetSlidePath(1), "Demo presentation", 11));
		}

		/// <summary>"L" starts a question; the server relays it back to the teacher too (IN 5, the students' count put in).</summary>
		(string url, int id, int time) StartQuestion()
		{
			int sent = Sent(TestsSession.OUT_QUESTION_STARTED).Count;
			Engine.Click(25, 415);
			DataReader start = Read(Sent(TestsSession.OUT_QUESTION_STARTED, sent + 1).Last());
			string url = String(start), text = String(start);
			int id = 0, time = 0, projector = 0, mode = -1;
			start.Read(ref id);
			start.Read(ref time);
			start.Read(ref projector);
			start.Read(ref mode);
			Stage.Relay(TestsSession.IN_QUESTION_STARTED, Body(url, text, id, time, projector, 2, mode));
			Await(presentation.TEACHER_QUESTION_STATE);
			return (url, id, time);
		}

		/// <summary>A question whose time has run out: the teacher checks the answers.</summary>
		int EndedQuestion()
		{
			InLecture();
			var question = StartQuestion();
			Engine.RunFor(question.time + 1);
			Await(presentation.TEACHER_QUESTION_END_STATE);
			return question.id;
		}

		/// <summary>A stroke between two points of the slide on the screen, as a student's pen records it.</summary>
		static List<DrawState> Stroke(float x1, float y1, float x2, float y2)
		{
			var pen = new DrawHandler();
			pen.SetWidth(2);
			pen.AddPosition(DrawInfo.TOUCH_DOWN_STATE, (x1 - SlideArea.x) / SlideArea.width, 1 - (y1 - SlideArea.y) / SlideArea.height);
			pen.AddPosition(DrawInfo.TOUCH_UP_STATE, (x2 - SlideArea.x) / SlideArea.width, 1 - (y2 - SlideArea.y) / SlideArea.height);
			return pen.GetFullState();
		}

		/// <summary>A student's answer to a question as the server relays it (IN 4, to the projector and the teacher).</summary>
		static void Answer(string student, int question, List<DrawState> states, int receiver = TestsSession.RECEIVER_PROJECTOR_AND_TEACHER)
		{
			var ink = new BinaryStateGenerator(states);
			DataBuffer body = Body(student, "test__answer_" + question, receiver, 1);
			body.AddLargeArray(ink.GetBuffer(), 0, ink.GetBufferSize());
			Stage.Relay(TestsSession.IN_BINARY_STATE_CHANGED, body);
		}

		/// <summary>The teacher marks the zone along 300..700 at y 300; Ann answered inside it, Bob far from it; Check.</summary>
		void Checked(int question)
		{
			Engine.Drag(300, 300, 700, 300);
			Answer("Ann", question, Stroke(350, 300, 650, 300));
			Answer("Bob", question, Stroke(250, 550, 400, 550));
			Engine.RunFor(0.3f);
			Engine.Click(497, 620);
			Await(presentation.TEACHER_QUESTION_SHOW_RESULT_STATE);
		}

		[Fact]
		public void LStartsAQuestionOnTheShownSlideThatEndsWhenItsTimeIsOver()
		{
			InLecture();
			var question = StartQuestion();
			Assert.Equal((presentation.GetSlidePath(1), 1, true), (question.url, question.id, question.time > 0));
			Assert.Equal("Teacher/skins/GUISkinBtn12", Step("Quiz").Image);

			Engine.RunFor(question.time - 1);
			Assert.Empty(Sent(TestsSession.OUT_QUESTION_ENDED));
			Engine.RunFor(2);
			Assert.Equal(question.id, Int(Sent(TestsSession.OUT_QUESTION_ENDED, 1).Single()));
			Await(presentation.TEACHER_QUESTION_END_STATE);
			Assert.Equal("Teacher/skins/GUISkinBtn12", Step("Check").Image);
		}

		[Fact]
		public void FinishQuizAbortsARunningQuestionOnlyAndItsIdIsReused()
		{
			InLecture();
			var question = StartQuestion();
			Engine.Click(25, 415);
			Engine.RunFor(0.2f);
			TeacherTests.Click("OK");
			Assert.Equal(question.id, Int(Sent(TestsSession.OUT_QUESTION_ABORTED, 1).Single()));
			Assert.Equal((presentation.TEACHER_START_STATE, question.id - 1), (presentation.state, presentation.questionID));
			// Its countdown stops with it.
			Engine.RunFor(question.time + 1);
			Assert.Empty(Sent(TestsSession.OUT_QUESTION_ENDED));

			// The next question takes the id again; once it has ended, finishing the quiz keeps it (ref S13).
			Assert.Equal(question.id, StartQuestion().id);
			Engine.RunFor(question.time + 1);
			Await(presentation.TEACHER_QUESTION_END_STATE);
			Engine.Click(25, 415);
			Engine.RunFor(0.2f);
			TeacherTests.Click("OK");
			Assert.Single(Sent(TestsSession.OUT_QUESTION_ABORTED));
			Assert.Equal((presentation.TEACHER_START_STATE, question.id), (presentation.state, presentation.questionID));
		}

		[Fact]
		public void StudentsAnswersAreShownForChecking()
		{
			int question = EndedQuestion();
			Answer("Ann", question, Stroke(300, 200, 500, 200));
			Answer("Bob", question, Stroke(300, 400, 500, 400));
			// The teacher's ink for the projector is no answer.
			Answer("teacher", question, Stroke(300, 550, 500, 550), TestsSession.RECEIVER_PROJECTOR);
			Engine.RunFor(0.3f);

			Texture2D layer = (Texture2D)GameObject.Find("studentForCheckDraw").GetComponent<GUITexture>().texture;
			Color32[] shown = Engine.ShownPixels(layer);
			bool Painted(float x, float y) => !GlobalManager.CompareColors(shown[
				(int)((1 - (y - SlideArea.y) / SlideArea.height) * layer.height) * layer.width + (int)((x - SlideArea.x) / SlideArea.width * layer.width)],
				DrawColors.TRANSPARENT_COLOR);
			Assert.True(Painted(400, 200) && Painted(400, 400));
			Assert.False(Painted(400, 550));
		}

		[Fact]
		public void CheckGradesTheAnswersAgainstTheMarkedZonesAndSendsThem()
		{
			int question = EndedQuestion();
			// Nothing marked yet: the teacher is asked first.
			Engine.Click(497, 620);
			Engine.RunFor(0.2f);
			Assert.NotNull(Engine.Find("You don't have painted anything"));
			// While it asks, the slide takes no marks.
			Engine.Drag(300, 450, 700, 450);
			Engine.RunFor(0.3f);
			Assert.DoesNotContain(Stage.Pixels("teachDraw"), p => p.a > 0);
			TeacherTests.Click("Cancel");
			Assert.Empty(Sent(TestsSession.OUT_SELECTED_TEACHER_ZONES));

			Checked(question);
			byte[] zones = null;
			Assert.True(Read(Sent(TestsSession.OUT_SELECTED_TEACHER_ZONES, 1).Single()).ReadArrayLarge(ref zones));
			var marked = new BinaryStateParser(zones, 0, zones.Length);
			Assert.True(marked.Analyse());
			Assert.Contains(marked.GetStates(), s => s.type == DrawInfo.POSITION_STATE);
			ResultKeeper results = ResultKeeper.Instance;
			Assert.Equal(new[] { ("Ann", TestResultEnum.Pass), ("Bob", TestResultEnum.Fail) },
				new[] { results.GetStudent(0), results.GetStudent(1) }.Select(s => (s.StudentName, s.GetTestResult(1))).OrderBy(r => r.StudentName));
		}

		[Fact]
		public void RatingsGoToTheClassRaceLastAndOverallThenBackToTheLecture()
		{
			Checked(EndedQuestion());
			TeacherTests.Click("Show Rating");
			Await(presentation.TEACHER_QUESTION_SHOW_RATING_STATE);
			// The rating goes to the class: the question and the results of both students (on whichever panel was last open).
			byte[] rating = null;
			DataReader show = Read(Sent(TestsSession.OUT_SHOW_RATING, 1).Last());
			int question = 0;
			show.Read(ref question);
			Assert.True(show.ReadArrayLarge(ref rating));
			Assert.Equal((1, 2), (question, Int(rating)));

			TeacherTests.Click("Last");
			int panels = Sent(TestsSession.OUT_RATING_PANEL).Count;
			TeacherTests.Click("Race");
			Assert.Equal(RatingsBase.PANEL_RACE, Int(Sent(TestsSession.OUT_RATING_PANEL, panels + 1).Last()));
			// The race runs in real time: Ann's car goes one step ahead of Bob's; a tap on it shows her to the class.
			IEnumerable<ScreenItem> Cars() => Engine.Screen.Where(i => i.Image == "common/img/unit").OrderBy(i => i.X);
			Assert.True(Stage.Until(() => Cars().Count() == 2 && Cars().First().X < Cars().Last().X), Engine.Dump());
			ScreenItem car = Cars().Last();
			int raced = Sent(TestsSession.OUT_SHOW_RACE_STUDENT).Count;
			Engine.Click(car.X + car.W / 2, car.Y + car.H / 2);
			DataReader race = Read(Sent(TestsSession.OUT_SHOW_RACE_STUDENT, raced + 1).Last());
			byte named = 0;
			race.Read(ref named);
			Assert.Equal((1, "Ann"), (named, String(race)));
			TeacherTests.Click("Overall");
			Assert.Equal(RatingsBase.PANEL_COMMON, Int(Sent(TestsSession.OUT_RATING_PANEL, panels + 2).Last()));
			Assert.True(Engine.Find("Ann") != null && Engine.Find("Bob") != null);

			// Back to the lecture: the slide is shown to all again.
			int shown = Sent(TestsSession.OUT_SHOW_SLIDE).Count;
			TeacherTests.Click("Back to lecture");
			Await(presentation.TEACHER_START_STATE);
			DataReader slide = Read(Sent(TestsSession.OUT_SHOW_SLIDE, shown + 1).Last());
			bool withDir = true;
			slide.Read(ref withDir);
			Assert.Equal((false, presentation.GetSlidePath(1)), (withDir, String(slide)));
		}

		[Fact]
		public void SaveWritesTheQuizReportsIntoTheChosenFolder()
		{
			Checked(EndedQuestion());
			TeacherTests.Click("Show Rating");
			// The lecture's start and its history (IN 43): one earlier report, of the same day.
			Stage.Relay(TestsSession.IN_LECTURE_ID, Body(8, "2026-03-03T16:00:00", true, "5|2026-03-03T14:05:00|Place\tName\r\n1\tZoë\r\n|t|1;Zoë;Иван|s"));
			Await(presentation.TEACHER_QUESTION_SHOW_RATING_STATE);
			ScreenItem save = Engine.Screen.Single(i => i.Image == "Teacher/img/b_save");
			Engine.Click(save.X + 5, save.Y + 5);
			Engine.RunFor(0.3f);
			string earlier = new DateTime(2026, 3, 3, 14, 5, 0, DateTimeKind.Utc).ToLocalTime().ToString("HH:mm dd MMMM", new CultureInfo("en-US"));
			Assert.Equal(new[] { "This quiz", "Report " + earlier }, Engine.Screen.Where(i => i.Owner == "LectureDateBegin").Select(i => i.Text));

			// The earlier report ticked too, and saved into the same folder: each report has files of its own.
			GameObject.Find("QuizTotalsList").transform.GetChild(1).GetComponent<QuizInfoContainer>().shareToggle.isOn = true;

			string folder = Path.Combine(m_teacher.m_stage.Dir, "reports");
			Engine.AnswerFileDialog(folder);
			Engine.AnswerFileDialog(folder);
			TeacherTests.Click("Save");
			Assert.Null(Engine.Find("Quiz reports"));
			Assert.Equal(new[] { ".csv", ".csv", ".csv", ".csv", ".pdf", ".pdf", ".tsv", ".tsv", ".tsv", ".tsv" },
				Directory.GetFiles(folder).Select(Path.GetExtension).OrderBy(e => e));
			Assert.Equal(ResultKeeper.Instance.GetTSVString() + Environment.NewLine, File.ReadAllText(Directory.GetFiles(folder, "*_Full_TSV_4321_*16-00.tsv").Single()));
			// A CSV is one byte a character, in the Cyrillic code page: ë, which it lacks, as '?'.
			Assert.Equal(Encoding.ASCII.GetBytes("1;Zo?;").Concat(new byte[] { 0xC8, 0xE2, 0xE0, 0xED }),
				File.ReadAllBytes(Directory.GetFiles(folder, "*_Full_CSV_4321_*14-05.csv").Single()));
		}
	}

	/// <summary>The rules the teacher's grading and reports rest on.</summary>
	public sealed class QuizRulesTests
	{
		/// <summary>A 100x100 layer painted over x1..x2, y1..y2, with the bounds of what is painted.</summary>
		static TextureDataContainer Layer(int x1, int x2, int y1, int y2)
		{
			var texture = new Texture2DForMultiThread(100, 100);
			texture.SetPixels(Enumerable.Repeat(DrawColors.TRANSPARENT_COLOR, 100 * 100).ToArray());
			for (int x = x1; x < x2; x++)
				for (int y = y1; y < y2; y++)
					texture.SetPixel(x, y, DrawColors.CORRECT_CHECK_COLOR);
			return new TextureDataContainer { totalTexture = texture, drawedRect = new Rect(x1, y1, x2 - x1, y2 - y1) };
		}

		/// <summary>A zone circled on the slide, as the teacher's drawer records it (a move each frame, so the release
		/// comes where the last move was), is closed and filled.</summary>
		[Fact]
		public void ACircledZoneIsFilled()
		{
			var pen = new DrawHandler();
			pen.SetWidth(2);
			pen.AddPosition(DrawInfo.TOUCH_DOWN_STATE, 0.2f, 0.2f);
			foreach ((float x, float y) in new[] { (0.8f, 0.2f), (0.8f, 0.8f), (0.2f, 0.8f), (0.2f, 0.8f) })
				pen.AddPosition(DrawInfo.TOUCH_MOVE_STATE, x, y);
			pen.AddPosition(DrawInfo.TOUCH_UP_STATE, 0.2f, 0.8f);
			var texture = new Texture2DForMultiThread(100, 100);
			texture.SetPixels(Enumerable.Repeat(DrawColors.TRANSPARENT_COLOR, 100 * 100).ToArray());
			var zone = new TextureDrawer(pen, texture);
			zone.SetCycleMode(true);
			zone.UpdateDrawingTexture();
			Assert.False(GlobalManager.CompareColors(texture.GetPixel(50, 50), DrawColors.TRANSPARENT_COLOR));
		}

		[Fact]
		public void AnAnswerPassesWhenAtLeast95PercentOfItIsInsideTheZones()
		{
			TextureDataContainer zone = Layer(20, 60, 20, 60);
			var checker = new ResultChecker();
			Assert.True(checker.Compare2Textures(zone, Layer(30, 50, 30, 40), true));
			// 19 of its 20 columns inside, then 18.
			Assert.True(checker.Compare2Textures(zone, Layer(41, 61, 30, 40), true));
			Assert.False(checker.Compare2Textures(zone, Layer(42, 62, 30, 40), true));
			Assert.False(checker.Compare2Textures(zone, Layer(70, 90, 70, 90), true));
		}

		/// <summary>Two questions graded: Ann (the third to answer) passes question 1, Bob (the sixth) passes 2, Ann fails
		/// it; then Cy's pass on question 1 comes late, though Cy was the fourth to answer it.</summary>
		static ResultKeeper Graded()
		{
			ResultKeeper results = ResultKeeper.Instance;
			results.Clear();
			presentation.questionID = 2;
			results.AddResult("Ann", 1, 2, true);
			results.AddResult("Bob", 2, 5, true);
			results.AddResult("Ann", 2, 7, false);
			results.AddResult("Cy", 1, 3, true);
			return results;
		}

		static string Tables(ResultKeeper results) =>
			results.GetCSVString() + results.GetTSVString() + results.GetCSVStringShort() + results.GetTSVStringShort();

		[Fact]
		public void ResultsKeepEachQuestionsFastestAndComeBackFromTheirExport()
		{
			ResultKeeper results = Graded();
			Assert.Equal(("Ann", "Bob"), (results.GetFastestStudentName(1), results.GetFastestStudentName(2)));
			string tables = Tables(results);
			byte[] export = results.ToByteArray();
			results.Clear();
			Assert.Equal(0, results.GetCountStudents());
			results.Import(export, (uint)export.Length);
			Assert.Equal(tables, Tables(results));
		}

		[Fact]
		public void EveryCsvAndTsvRowHasItsHeadersColumns()
		{
			ResultKeeper results = Graded();
			foreach ((string table, char separator) in new[] { (results.GetCSVString(), ';'), (results.GetTSVString(), '\t'),
				(results.GetCSVStringShort(), ';'), (results.GetTSVStringShort(), '\t') })
			{
				string[] rows = table.Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
				Assert.Equal(4, rows.Length);
				Assert.All(rows, row => Assert.Equal(rows[0].Split(separator).Length, row.Split(separator).Length));
			}
			// Place, name, total, best of the best, fastest answers, score, then question 1 and 2.
			Assert.Contains("3;Cy;1;1;0;1;1;0\r\n", results.GetCSVString());
		}
	}
}
