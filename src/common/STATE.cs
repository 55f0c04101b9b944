using Assets.Teacher.scripts;

namespace Assets.common
{
	/// <summary>
	/// The student screen's states. DrawTouch stores them in presentation.state, so each one is a
	/// student state of presentation and IsStudent stays true.
	/// </summary>
	public enum STATE
	{
		// a question runs: the slide and the pen
		START = presentation.STUDENT_START_STATE,
		// a slide the teacher showed has been loaded
		RESULT = presentation.STUDENT_LOAD_PRESENT_STATE,
		// the teacher's marked zones over the slide
		RESULT_ALL = presentation.STUDENT_SHOW_TEACHER_ZONES_STATE,
		// the question is over: the rating replaces the slide
		ENDED = presentation.STUDENT_SHOW_RATING_STATE,
		STICKERS = presentation.STUDENT_SHOW_STICKERS_BOARD_STATE,
		FEEDBACK = presentation.STUDENT_SHOW_MESSAGE_FEEDBACK_STATE
	}
}
