using AssemblyCSharp;

namespace Assets.common
{
	/// <summary>
	/// Receiver types of a binary state (drawing) packet, as TestsSession.RECEIVER_* gives them.
	/// </summary>
	public static class BNT
	{
		// Students send their answers to the projector and the teacher at once
		// (TouchDrawerStudent), and the teacher takes those.
		public const int BNT_TEACHER = TestsSession.RECEIVER_PROJECTOR_AND_TEACHER;
	}
}
