using AssemblyCSharp;

namespace Assets.common
{
	/// <summary>
	/// Roles the slide manager is set up for; the same numbers as the application types.
	/// </summary>
	public static class ROLE
	{
		public const int STUDENT = TestsSession.TYPE_STUDENT;
	}
}
