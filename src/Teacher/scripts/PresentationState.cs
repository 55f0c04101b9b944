namespace Assets.Teacher.scripts
{
	/// <summary>
	/// The state the teacher's screens start in.
	/// </summary>
	public static class PresentationState
	{
		public const int DEFAULT = presentation.TEACHER_START_STATE;
	}
}
