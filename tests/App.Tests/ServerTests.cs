extern alias ServerStandIn;

using System;
using System.Collections.Generic;
using System.IO;
using AssemblyCSharp;
using Assets.Server;
using Assets.Student;
using Assets.Teacher.scripts;
using Assets.Utils;
using PdfSharp.Pdf;
using SDKBOX.iap;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using SessionServer = ServerStandIn::ServerStandIn.SessionServer;

namespace App.Tests
{
	/// <summary>
	/// The client classes, as the app joins them, against the server stand-in on port 80, found
	/// the app's way: IpController with PlayerPrefs "serverHost".
	/// </summary>
	public sealed class ServerTests : IDisposable
	{
		readonly string m_dir = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));
		readonly SessionServer m_server;
		readonly List<Participator> m_students = new List<Participator>();

		public ServerTests()
		{
			Engine.Init(Path.Combine(m_dir, "client"));
			Participator.KillInstanceIfNeeded(-1);
			m_server = new SessionServer(80, Path.Combine(m_dir, "server"));
			m_server.Start();
			PlayerPrefs.SetString("serverHost", "localhost");
			new GameObject("ip").AddComponent<IpController>().GetIp(TestsSession.SetIp, error => Assert.Fail(error));
			Login.bLoginError = LoginError.NO_ERROR;
			Login.bLoginSuccess = false;
		}

		public void Dispose()
		{
			foreach (Participator student in m_students)
				student.Disconnect();
			Participator.KillInstanceIfNeeded(-1);
			m_server.Dispose();
			Directory.Delete(m_dir, true);
		}

		/// <summary>A student of its own (the app's Login holds one participator): its login status, -1 on no answer.</summary>
		int JoinStudent(int key, string name, out Participator student)
		{
			int status = -1;
			student = new Participator(GlobalVariables.APPTYPE_STUDENT, key, name);
			student.evOnLoginSuccess += (o, e) => status = LoginError.NO_ERROR;
			student.evOnLoginError += (o, e) => status = ((LoginEventArgs)e).ErrorCode;
			m_students.Add(student);
			student.ExternalConnect();
			Engine.RunUntil(() => status >= 0, 10);
			return status;
		}

		[Fact]
		public void ProjectorOpensLectureStudentJoinsWithItsKeyAndSeesItsSlide()
		{
			presentation.state = presentation.PROJECTOR_START_STATE;
			presentation.key = "";
			Login.ConnectProjector();
			Assert.True(Engine.RunUntil(() => Login.bLoginSuccess && presentation.key != "", 10));
			int key = int.Parse(presentation.key);
			Assert.InRange(key, 1000, 9999);

			Assert.Equal(LoginError.NO_ERROR, JoinStudent(key, "Anna", out Participator anna));
			Assert.Equal(LoginError.KEY_INCORRECT_ERROR, JoinStudent(key == 9999 ? 1000 : key + 1, "Boris", out _));

			// IN 9 goes to everyone, the projector too, and both share the presentation's static state
			// here: whichever reads it second gets null (already shown), so the student's event is what counts.
			bool shown = false;
			anna.evOnShowSlide += (o, e) => shown = true;
			string slide = "demoPPT\\English\\medium\\0_0002.jpg";
			Login.participator.GetTestsSession().SendShowSlide(slide);
			Assert.True(Engine.RunUntil(() => shown, 10));
			Assert.Equal((slide, "demoPPT\\English\\", 11), (presentation.currentSlidePath, presentation.curPresentPath, (int)presentation.slideCount));
		}

		[Fact]
		public void TeacherLoginIsRefusedWithTrialIsOver()
		{
			Assert.True(Engine.RunUntil(() => TariffManager.Instance.wasSomeResponse, 5));
			presentation.state = PresentationState.DEFAULT;
			Login.ConnectTeacherNewKey(null, null, null);
			Assert.True(Engine.RunUntil(() => Login.bLoginError != LoginError.NO_ERROR, 10));
			Assert.Equal(LoginError.TRIAL_IS_OVER, Login.bLoginError);
		}

		[Fact]
		public void UploadedPdfOfTwoPagesBecomesTwoSlidesWhoseJpegTheClientFetches()
		{
			string pdf = Path.Combine(m_dir, "lesson.pdf");
			using (PdfDocument document = new PdfDocument())
			{
				document.AddPage();
				document.AddPage();
				document.Save(pdf);
			}

			// As the teacher's loadPresent does: an uploader session, then ResLoader sends the parts.
			presentation.state = PresentationState.DEFAULT;
			Login.CreateUploader(null, null);
			Login.ConnectUploader();
			Assert.True(Engine.RunUntil(() => Login.bLoginSuccess, 10));
			ResLoader.KillInstanceIfNeeded();
			ResLoader loader = ResLoader.GetInstance();
			FileUploadedIn uploaded = null;
			loader.evOnFileUploaded = (o, e) => uploaded = (FileUploadedIn)o;
			loader.UploadFile(pdf);
			Assert.True(Engine.RunUntil(() => { loader.Update(); return uploaded != null; }, 60));
			Assert.Equal((0, 2, "lesson"), (uploaded.GetErrorCode(), uploaded.CountSlides, uploaded.PresentationDisplayName));

			presentation.curPresentPath = uploaded.GetPath();
			GetFileIn file = null;
			Login.participator.evOnGetFile = (o, e) => file = (GetFileIn)o;
			Login.participator.GetTestsSession().SendFileQuery(presentation.GetPreviewPath(2));
			Assert.True(Engine.RunUntil(() => file != null, 10));
			Texture2D texture = new Texture2D(2, 2);
			Assert.True(texture.LoadImage(file.GetFileData()));
			Assert.Equal((256, 192), (texture.width, texture.height));
		}
	}
}
