using UnityEngine;


namespace Assets.UniPasteBoard
{
	/// <summary>
	/// Clipboard access with no platform backing: reads return empty and writes do nothing.
	/// </summary>
	public class UniPasteBoard {
		
		public UniPasteBoard() {}

        public static string GetClipBoardString()
        {
            return string.Empty;
        }

        public static void SetClipBoardString(string text)
        {
        }
	}
}
