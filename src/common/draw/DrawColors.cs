using UnityEngine;

namespace Assets.common.draw {
	/// <summary>
	/// Shared palette; the check colours mark answer zones, the draw colours are the pen choices.
	/// </summary>
	public class DrawColors {

		/// <summary>
		/// Same value as TRANSPARENT_COLOR: fully transparent white, so alpha 0 marks an empty
		/// pixel.
		/// </summary>
		public static Color32 BACKGROUND_CHECK_COLOR = new Color32(255,255,255,0); // cleaning background color checks
		public static Color32 CORRECT_CHECK_COLOR = new Color32(0, 255, 0, 255); // correct color check
		public static Color32 INCORRECT_CHECK_COLOR = new Color32(255, 0, 0, 255); // incorrect color check

		// transparent color.
		public static Color32 TRANSPARENT_COLOR  = new Color32(255, 255, 255, 0);

		// red drawing color.
		public static Color32 DRAW_RED_COLOR = new Color32(229, 79, 62, 255);

		// yellow drawing color.
		public static Color32 DRAW_YELLOW_COLOR = new Color32(230, 203, 64, 255);

		// green drawing color.
		public static Color32 DRAW_GREEN_COLOR = new Color32(141, 212, 90, 255);

		// blue drawing color.
		public static Color32 DRAW_BLUE_COLOR = new Color32(114, 185, 227, 255);

		// black drawing color.
		public static Color32 DRAW_BLACK_COLOR = new Color32(51, 51, 51, 255);
	}
}
