/*
 * Same button wrapper as for directories but around a FileInfo, which is always labelled with its
 * bare file name, extension included.
 */
using UnityEngine;
using System.IO;

namespace Assets.FileBrowser.Script
{
	public class FileInformation
	{
		public FileInfo fi;
		public GUIContent gc;
		public string sText;
		public GUIStyle gs;
		
		public FileInformation (FileInfo f)
		{
			SetParams (f, null, null);
		}

		public FileInformation (FileInfo f, GUIStyle aStyle)
		{
			SetParams (f, null, aStyle);
		}

		public FileInformation (FileInfo f, Texture2D img, GUIStyle aStyle)
		{
			SetParams (f, img, aStyle);
		}

		void SetParams (FileInfo f, Texture2D img, GUIStyle aStyle)
		{
			fi = f;
			sText = fi.Name;
			gc = new GUIContent (sText, img);
			gs = aStyle;
		}

		public bool buttonText (Rect aRect)
		{
			// Draws only the cached name, leaving out the icon and the stored style.
			return GUI.Button (aRect, sText);
		}

		public bool button (GUIStyle ags, Rect aRect)
		{
			return GUI.Button (aRect, gc, ags);
		}

		public bool button (Rect aRect)
		{
			// Without a stored style, the default GUI skin's button style is used.
			if (gs != null)
				return GUI.Button (aRect, gc, gs);
			else
				return GUI.Button (aRect, gc);
		}
	}

}
