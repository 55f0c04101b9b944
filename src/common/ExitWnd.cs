using UnityEngine;
using Assets.Teacher.scripts;
using Assets.Proektor;
using Assets.Student;

namespace Assets.common
{
	/// <summary>
	/// Exit confirmation shared by the teacher, student, rating and projector screens. Each screen
	/// calls Init with its own scale in Start. Yes ends the session and goes back to the role's key
	/// scene; No only hides the window.
	/// </summary>
	public class ExitWnd
	{
		private static ExitWnd m_instance = null;

		/// <summary>
		/// Built on the first Init and kept, so it is registered with CWindowManager only once; the
		/// screens that draw CWindowManager draw it with their other popups.
		/// </summary>
		private PopupWndBase m_wnd = null;

		public static ExitWnd Instance
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = new ExitWnd();
				}
				return m_instance;
			}
		}

		public void Init(ScaleCoordinates aScl)
		{
			if (m_wnd == null)
			{
				if (presentation.IsProjector())
					m_wnd = new ProektorPopupWnd();
				else
					m_wnd = new PopupWnd();
			}
			// A new screen starts with the window closed, laid out for that screen's scale; the
			// size and divider come from the role.
			m_wnd.Hide();
			m_wnd.SetParams(aScl, "Exit", "Do you want to leave the lesson?", 2, Exit);
		}

		public void Show()
		{
			m_wnd.Show();
		}

		/// <summary>
		/// False until some screen has called Init: PresentationScript asks before the top panel
		/// has started.
		/// </summary>
		public bool IsShow()
		{
			return m_wnd != null && m_wnd.IsShow();
		}

		public void OnGUI()
		{
			m_wnd.OnGUI();
		}

		/// <summary>
		/// CLOSE_SESSION makes the key scene's GlobalManager.ResetAllManagersIfNeeded drop the
		/// session's managers and the Participator, and shows no error there. The disconnect comes
		/// first, so nothing reconnects before the scene changes; the teacher's exit ends the
		/// lesson before it (OUT 16).
		/// </summary>
		private void Exit()
		{
			if (Login.participator != null)
			{
				if (presentation.IsTeacher())
					Login.participator.GetTestsSession().SendLectionClosed();
				Login.participator.Disconnect();
			}
			Login.bLoginError = LoginError.CLOSE_SESSION;
			Application.LoadLevel(GetKeySceneName());
		}

		private string GetKeySceneName()
		{
			if (presentation.IsStudent())
				return "login";
			if (presentation.IsTeacher())
				return "teacherKey";
			return "proectorKey";
		}
	}
}
