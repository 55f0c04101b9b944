/*
 * Wraps a DirectoryInfo as an immediate-mode GUI button, caching its label, optional icon and
 * style once at construction. All three constructors funnel into SetParams, and the button methods
 * return true when clicked, so they belong in OnGUI code.
 */
using UnityEngine;
using System.IO;

namespace Assets.FileBrowser.Script
{
	public class DirectoryInformation
	{
		public DirectoryInfo di;
		public GUIContent gc;
		public string sText;
		public GUIStyle gs;

		public DirectoryInformation (DirectoryInfo d, bool fullName = false)
		{
			SetParams (d, null, null, fullName);
		}

		public DirectoryInformation (DirectoryInfo d, GUIStyle aStyle, bool fullName = false)
		{
			SetParams (d, null, aStyle, fullName);
		}

		public DirectoryInformation (DirectoryInfo d, Texture2D img, GUIStyle aStyle, bool fullName = false)
		{
			SetParams (d, img, aStyle, fullName);
		}

		void SetParams (DirectoryInfo d, Texture2D img, GUIStyle aStyle, bool fullName)
		{
			di = d;
			// With fullName set, a folder shows as its absolute path, such as C:\Data\Logs, rather
			// than just Logs.
			sText = fullName ? di.FullName : di.Name;
			gc = new GUIContent (sText, img);
			gs = aStyle;
		}

		public bool button (Rect aRect)
		{
			if (gs != null)
				return GUI.Button (aRect, gc, gs);
			else
				return GUI.Button (aRect, gc);
		}

		public bool buttonText (Rect aRect)
		{
			return GUI.Button (aRect, sText);
		}

		public bool button (GUIStyle ags, Rect aRect)
		{
			return GUI.Button (aRect, gc, ags);
		}
	}
}
