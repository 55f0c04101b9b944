using AssemblyCSharp;

namespace Assets.Teacher.scripts
{
	/// <summary>
	/// What a login on the teacher's key screen is for. The value is what
	/// Participator.KillInstanceIfNeeded is given before connecting: the reset type, which no
	/// participator has, so any previous one (uploader, refused or failed teacher) is dropped.
	/// </summary>
	public enum LoginType
	{
		PRESENTATION = TestsSession.TYPE_RESET
	}
}
