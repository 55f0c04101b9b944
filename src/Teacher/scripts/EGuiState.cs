namespace Assets.Teacher.scripts
{
	/// <summary>
	/// The teacher's screen states as the left panel names them. They share presentation.state
	/// with the teacher states of presentation, so each is one of those.
	/// </summary>
	public static class EGuiState
	{
		// the slides, the pen and the pointer
		public const int Table = presentation.TEACHER_START_STATE;
		// a question is being set up
		public const int Question = presentation.TEACHER_QUESTION_START_STATE;
		// a question runs
		public const int Rating = presentation.TEACHER_QUESTION_STATE;
		// the question has ended: the teacher marks the right zones and checks
		public const int RatingSelectZones = presentation.TEACHER_QUESTION_END_STATE;
		public const int StudentAnswerShow = presentation.TEACHER_QUESTION_SHOW_RESULT_STATE;
		// the rating is shown in place of the slide
		public const int Rate = presentation.TEACHER_QUESTION_SHOW_RATING_STATE;
		public const int Stickers = presentation.TEACHER_STICKERS_BOARD_SHOW_STATE;
		public const int ShowMessagesOnProjector = presentation.TEACHER_MESSAGES_SHOW_STATE;
	}
}
