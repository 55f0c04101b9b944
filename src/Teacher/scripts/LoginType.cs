using AssemblyCSharp;

namespace Assets.Teacher.scripts
{
	/// <summary>
	/// What a login on the teacher's key screen is for; the value is the application type it
	/// logs in as.
	/// </summary>
	public enum LoginType
	{
		PRESENTATION = TestsSession.TYPE_TEACHER
	}
}
