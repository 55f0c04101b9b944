using UnityEngine;


namespace Assets.UniPasteBoard
{
	/// <summary>
	/// Clipboard access: reads give the engine's system clipboard; writes do nothing.
	/// </summary>
	public class UniPasteBoard {
		
		public UniPasteBoard() {}

        public static string GetClipBoardString()
        {
            return GUIUtility.systemCopyBuffer;
        }

        public static void SetClipBoardString(string text)
        {
        }
	}
}
