// Stand-in for the SFB standalone file browser plugin (the OS save-file dialog): the path is the host's answer
// (Engine.AnswerFileDialog, or its FileDialog prompt); no answer is a cancelled dialog ("").
using UnityEngine;
using UnityEngine.Host;

namespace SFB
{
	public static class StandaloneFileBrowser
	{
		public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
		{
			string path = Engine.TakeFileDialogAnswer(title);
			Debug.Log("SaveFilePanel \"" + title + "\" (" + directory + ", " + defaultName + ", " + extension + "): " + (path.Length == 0 ? "cancelled" : path));
			return path;
		}
	}
}
