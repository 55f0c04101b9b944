using AssemblyCSharp;

namespace Assets.Utils
{
	/// <summary>
	/// Application types, one per role. They are the type codes the session sends in its
	/// handshake (TestsSession.TYPE_*), and the numbers passed to Participator.GetInstance.
	/// </summary>
	public static class GlobalVariables
	{
		public const int APPTYPE_TEACHER = TestsSession.TYPE_TEACHER;
		public const int APPTYPE_STUDENT = TestsSession.TYPE_STUDENT;
		public const int APPTYPE_PROJECTOR = TestsSession.TYPE_PROJECTER;
		public const int APPTYPE_UPLOADER = TestsSession.TYPE_UPLOADER;

		public enum APPTYPE_TYPE
		{
			APPTYPE_TEACHER = GlobalVariables.APPTYPE_TEACHER,
			APPTYPE_STUDENT = GlobalVariables.APPTYPE_STUDENT,
			APPTYPE_PROJECTOR = GlobalVariables.APPTYPE_PROJECTOR,
			APPTYPE_UPLOADER = GlobalVariables.APPTYPE_UPLOADER
		}
	}
}
