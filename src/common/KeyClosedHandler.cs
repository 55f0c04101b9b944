/*
 * Watches the session connection for a closed key, a rejected login and a total disconnect, and
 * sends the app back to its key-entry scene or shows a disconnect window. SetAppHandler wires the
 * Participator events to handlers chosen by the role that presentation reports (student, teacher
 * or projector) and records that role. The event handlers only raise flags. Update, which
 * something else must call repeatedly, consumes each flag once: it writes the Login error state,
 * then loads the role's scene or opens the disconnect window.
 */
using UnityEngine;
using System;
using AssemblyCSharp;
using Assets.Teacher.scripts;
using Assets.Student;

namespace Assets.common
{

public class KeyClosedHandler
{
	public static KeyClosedHandler Instance 
	{ 
		get
		{
			if (instance == null)
			{
				instance = new KeyClosedHandler();
			}
			return instance;
		}
	}
	/// <summary>
	/// Created lazily on the first read of Instance.
	/// </summary>
	private static KeyClosedHandler instance = null;
	
	/// <summary>
	/// The flags below are raised by event handlers and cleared by Update or Reset, so each event
	/// is acted on at most once.
	/// </summary>
	bool m_keyClosedByLoginError = false;
	bool m_keyClosed = false;
	bool m_isStudent = false;
	bool m_isTeacher = false;
	bool m_isProjector = false;
	bool m_disconnectError = false;

	public void SetAppHandler()
	{
		// The total-disconnect handler is assigned for every role, even when none of the role
		// checks below match. The assignment replaces any earlier handler.
		Participator.Instance.evOnTotalDisconnect =	(evnt, arg)	=> { OnTotalDisconnect(evnt, arg);			};
		
		if (presentation.IsStudent())
		{
			SetAppStudentHandler();
		}
		else if (presentation.IsTeacher())
		{
			SetAppTeacherHandler();
		}
		else if (presentation.IsProjector())
		{
			SetAppProjectorHandler();
		}
	}
	private void SetAppStudentHandler()
	{
		Reset();
		m_isStudent = true;
		Participator.Instance.evOnKeyClosed =	(evnt, arg)	=> { OnKeyClosedStudent(evnt, arg);			};
		Participator.Instance.evOnKeyClosedByLoginError = (evnt, arg) => { OnKeyClosedByLoginErrorStudent(evnt, arg); };
	}
	private void SetAppTeacherHandler()
	{
		Reset();
		m_isTeacher = true;
		Participator.Instance.evOnKeyClosed =	(evnt, arg)	=> { OnKeyClosedTeacher(evnt, arg);			};
		// Teacher and projector share the student's login-error handler, so all three roles filter
		// the same error codes.
		Participator.Instance.evOnKeyClosedByLoginError = (evnt, arg) => { OnKeyClosedByLoginErrorStudent(evnt, arg); };
	}
	private void SetAppProjectorHandler()
	{
		Reset();
		m_isProjector = true;
		Participator.Instance.evOnKeyClosed =	(evnt, arg)	=> { OnKeyClosedProjector(evnt, arg);		};
		Participator.Instance.evOnKeyClosedByLoginError = (evnt, arg) => { OnKeyClosedByLoginErrorStudent(evnt, arg); };
	}
	/// <summary>
	/// Clears only the pending-event flags. The role flags stay as they are.
	/// </summary>
	private void Reset()
	{
		m_keyClosed = false;
		m_disconnectError = false;
		m_keyClosedByLoginError = false;
	}
	public void Update()
	{
		// Key-closed is handled before login-error, so both can be processed in the same call.
		if (m_keyClosed)
		{
			Assets.Student.Login.bLoginError = Assets.Student.LoginError.KEY_CLOSED_ERROR;
			Assets.Student.Login.bLoginSuccess = false;
			m_keyClosed = false;
			LoadNeedScene();
		}
		if (m_keyClosedByLoginError)
		{
			m_keyClosedByLoginError = false;
			// A login error raised while already on the key scene is dropped, so that scene is not
			// reloaded.
			if(!IsLoginScene())
			{
				Assets.Student.Login.bLoginError = Assets.Student.LoginError.KEY_CLOSED_ERROR;
				Assets.Student.Login.bLoginSuccess = false;
				LoadNeedScene();
			}
		}
		if (m_disconnectError)
		{
			Assets.Student.Login.bLoginSuccess = false;
			m_disconnectError = false;
			Assets.Teacher.scripts.presentation.ShowDisconnectWindow();
		}
	}
	/// <summary>
	/// Returns false only when a role flag is set and the current scene is not that role's key
	/// scene. A teacher counts as on it in either "teacherKey" or "teacherKeySkipToPPT". With no
	/// role set, it returns true.
	/// </summary>
	private bool IsLoginScene()
	{
		if(m_isStudent && Application.loadedLevelName != "login")
			return false;
		if(m_isTeacher && Application.loadedLevelName != "teacherKey" && Application.loadedLevelName != "teacherKeySkipToPPT")
			return false;
		if(m_isProjector && Application.loadedLevelName != "proectorKey")
			return false;
		else
			return true;
		
	}
	/// <summary>
	/// The teacher check tests only "teacherKey". So a key close seen in "teacherKeySkipToPPT"
	/// still loads "teacherKey", while IsLoginScene treats that scene as a key scene.
	/// </summary>
	void LoadNeedScene()
	{
		if(m_isStudent && Application.loadedLevelName != "login")
		{
			Application.LoadLevel("login");
		}
		if(m_isTeacher && Application.loadedLevelName != "teacherKey")
		{
			Application.LoadLevel("teacherKey");
		}
		if(m_isProjector && Application.loadedLevelName != "proectorKey")
		{
			Application.LoadLevel("proectorKey");
		}
	}
	protected void OnKeyClosedByLoginErrorStudent (System.Object sender, EventArgs e) 
	{ 
		// The session's own code: Login.bLoginError follows only the first answer to a login, not a reconnect's.
		int error = Participator.Instance.GetTestsSession().GetLoginErrorCode();
		// Any code other than these six is ignored, and no scene change follows.
		if(error == LoginError.KEY_INCORRECT_ERROR ||
			error == LoginError.KEY_CLOSED_ERROR ||
			error == LoginError.TEACHER_LOGGED_ALREADY ||
			error == LoginError.PROJECTOR_LOGGED_ALREADY ||
			error == LoginError.TOO_MANY_STUDENTS || 
			error == LoginError.NAME_CAPTURED_ERROR)
		{
			m_keyClosedByLoginError = true;
		}
	}
	protected void OnKeyClosedStudent (System.Object sender, EventArgs e) 
	{
		Debug.Log("OnKeyClosedStudent");
		m_keyClosed = true;
	}
	protected void OnKeyClosedTeacher (System.Object sender, EventArgs e) {
		Debug.Log("OnKeyClosedTeacher");
		m_keyClosed = true;
	}
	protected void OnKeyClosedProjector (System.Object sender, EventArgs e) {
		Debug.Log("OnKeyClosedProjector");
		m_keyClosed = true;
	}
	protected void OnTotalDisconnect (System.Object sender , EventArgs e)
	{
		Debug.Log("OnTotalDisconnect");
		m_disconnectError = true;
	}
}
}
