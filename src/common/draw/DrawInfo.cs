/*
 * Byte codes that tag drawing states: position, color and width changes, instruments, clearing,
 * touch phases and figure kinds.
 */
namespace Assets.common.draw {
	public class DrawInfo {

		/// <summary>
		/// Left at the byte default of zero, a value no other code here uses.
		/// </summary>
		public static byte INSTRUMENT_UNKNOWN;

		// state types
		public static byte FULL_STATE = 2;
		public static byte POSITION_STATE = 10;
		public static byte COLOR_STATE = 11;
		public static byte WIDTH_STATE = 12;
		public static byte INSTRUMENT_PEN_STATE = 13;
		public static byte INSTRUMENT_ERASER_STATE = 14;
		public static byte CLEAR_ALL_STATE = 50;
		public static byte TOUCH_DOWN_STATE = 100;
		public static byte TOUCH_UP_STATE = 101;
		public static byte TOUCH_MOVE_STATE = 102;
		public static byte TOUCH_POINT_STATE = 103;
		public static byte FIGURE_POINT = 201;
		public static byte FIGURE_LINE = 202;
	}
}
