namespace Assets.common.draw {
	/// <summary>
	/// Byte codes marking whether a drawn zone counts as a correct or an incorrect answer.
	/// </summary>
	public class DrawSelectMode {
		public static byte CORRECT_SELECT = 2; // correct zone
		public static byte INCORRECT_SELECT = 3; // incorrect zone
	}

}
