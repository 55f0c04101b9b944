using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using Assets.common;
using Assets.Teacher.scripts;

namespace Assets.FileBrowser.Script
{
	/// <summary>
	/// Picks a presentation file on disk; loadPresent draws it inside its upload window. It lists
	/// the current folder's subfolders and the files the server converts into slides: a folder
	/// opens on a click, ".." goes up, a file is selected on a click and handed over by the load
	/// button. The folder of the file handed over is kept in PlayerPrefs "currentDirectory".
	/// </summary>
	public class FileBrowser
	{
		private const string CURRENT_DIRECTORY_KEY = "currentDirectory";
		private const string PARENT_DIRECTORY_TEXT = "..";

		// In the 1024x768 units of ScaleCoordinates2.
		private const int ROW_HEIGHT = 36;
		private const int FONT_SIZE = 18;
		private const int SCROLLBAR_WIDTH = 16;

		/// <summary>
		/// Presentations, PDF and single images: what the upload can turn into slides.
		/// </summary>
		private static readonly string[] m_extensions = { ".pdf", ".ppt", ".pptx", ".pps", ".ppsx", ".odp", ".jpg", ".jpeg", ".png" };

		public GUIStyle cancelStyle;
		public GUIStyle selectStyle;

		/// <summary>
		/// Set when draw returns true: the chosen file, or null when the user cancelled.
		/// </summary>
		public FileInfo outputFile;

		private DirectoryInfo m_currentDirectory;
		private bool m_needRead;
		private DirectoryInformation m_parentDirectory;
		private List<DirectoryInformation> m_directories = new List<DirectoryInformation>();
		private List<FileInformation> m_files = new List<FileInformation>();
		private FileInformation m_selectedFile;
		private Vector2 m_scrollPosition = Vector2.zero;

		private Rect m_pathRect;
		private Rect m_listRect;
		private Rect m_loadBtnRect;
		private Rect m_cancelBtnRect;
		private float m_rowHeight;

		private GUIStyle m_itemStyle;
		private GUIStyle m_selectedItemStyle;

		/// <summary>
		/// Starts in the user's personal folder.
		/// </summary>
		public FileBrowser()
		{
			SetDirectory(GetDefaultDirectory());
		}

		/// <summary>
		/// A remembered folder may be gone since (a removed drive, for example); then the browser
		/// starts in the personal folder.
		/// </summary>
		public FileBrowser(string directory)
		{
			if (Directory.Exists(directory))
				SetDirectory(new DirectoryInfo(directory));
			else
				SetDirectory(GetDefaultDirectory());
		}

		/// <summary>
		/// The folder is read here, once per change, and not in OnGUI, which runs several times a
		/// frame.
		/// </summary>
		public void Update()
		{
			if (m_needRead)
			{
				m_needRead = false;
				ReadDirectory();
			}
		}

		/// <summary>
		/// The rects are in the coordinates of the window draw is called in. The top row of the
		/// content shows the folder's path; the list scrolls below it.
		/// </summary>
		public void setGUIRect(ScaleCoordinates2 aScl, Rect aContentRect, Rect aLoadBtnRect, Rect aCancelBtnRect)
		{
			m_rowHeight = aScl.GetScaleH(ROW_HEIGHT, true);
			m_pathRect = new Rect(aContentRect.x, aContentRect.y, aContentRect.width, m_rowHeight);
			m_listRect = new Rect(aContentRect.x, aContentRect.y + m_rowHeight, aContentRect.width, aContentRect.height - m_rowHeight);
			m_loadBtnRect = aLoadBtnRect;
			m_cancelBtnRect = aCancelBtnRect;
		}

		/// <summary>
		/// Returns true once the user has finished: outputFile then holds the chosen file, or null
		/// after Cancel. Load does nothing until a file is selected.
		/// </summary>
		public bool draw(ScaleCoordinates2 aScl)
		{
			InitStyles(aScl);

			GUI.Label(m_pathRect, m_currentDirectory.FullName, m_itemStyle);

			int rowCount = m_directories.Count + m_files.Count;
			if (m_parentDirectory != null)
				rowCount++;
			Rect viewRect = new Rect(0, 0, m_listRect.width, rowCount * m_rowHeight);
			// Room for the vertical scroll bar when the list is longer than the view.
			if (viewRect.height > m_listRect.height)
				viewRect.width -= aScl.GetScaleW(SCROLLBAR_WIDTH, true);
			Rect rowRect = new Rect(0, 0, viewRect.width, m_rowHeight);
			DirectoryInfo openDirectory = null;

			m_scrollPosition = GUI.BeginScrollView(m_listRect, m_scrollPosition, viewRect);
			if (m_parentDirectory != null)
			{
				if (GUI.Button(rowRect, m_parentDirectory.sText, m_itemStyle))
					openDirectory = m_parentDirectory.di;
				rowRect.y += m_rowHeight;
			}
			for (int i = 0; i < m_directories.Count; i++)
			{
				if (GUI.Button(rowRect, m_directories[i].sText + "/", m_itemStyle))
					openDirectory = m_directories[i].di;
				rowRect.y += m_rowHeight;
			}
			for (int i = 0; i < m_files.Count; i++)
			{
				if (GUI.Button(rowRect, m_files[i].sText, m_files[i] == m_selectedFile ? m_selectedItemStyle : m_itemStyle))
					m_selectedFile = m_files[i];
				rowRect.y += m_rowHeight;
			}
			GUI.EndScrollView();

			// Changed after the list is drawn; Update reads the new folder.
			if (openDirectory != null)
				SetDirectory(openDirectory);

			if (GUI.Button(m_loadBtnRect, Translate.Instance.T("Load"), selectStyle) && m_selectedFile != null)
			{
				outputFile = m_selectedFile.fi;
				PlayerPrefs.SetString(CURRENT_DIRECTORY_KEY, m_currentDirectory.FullName);
				PlayerPrefs.Save();
				return true;
			}
			if (GUI.Button(m_cancelBtnRect, Translate.Instance.T("Cancel"), cancelStyle))
			{
				outputFile = null;
				return true;
			}
			return false;
		}

		private static DirectoryInfo GetDefaultDirectory()
		{
			string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			if (path == string.Empty)
				path = Directory.GetCurrentDirectory();
			return new DirectoryInfo(path);
		}

		/// <summary>
		/// The list is emptied at once and filled again by the next Update.
		/// </summary>
		private void SetDirectory(DirectoryInfo aDirectory)
		{
			m_currentDirectory = aDirectory;
			m_parentDirectory = null;
			m_directories.Clear();
			m_files.Clear();
			m_selectedFile = null;
			m_scrollPosition = Vector2.zero;
			m_needRead = true;
		}

		/// <summary>
		/// Folders and files sorted by name, hidden ones left out. A folder that cannot be read
		/// shows empty, and ".." still leads out of it.
		/// </summary>
		private void ReadDirectory()
		{
			if (m_currentDirectory.Parent != null)
			{
				m_parentDirectory = new DirectoryInformation(m_currentDirectory.Parent);
				m_parentDirectory.sText = PARENT_DIRECTORY_TEXT;
			}
			try
			{
				DirectoryInfo[] directories = m_currentDirectory.GetDirectories();
				Array.Sort(directories, (a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
				foreach (DirectoryInfo d in directories)
				{
					if ((d.Attributes & FileAttributes.Hidden) == 0)
						m_directories.Add(new DirectoryInformation(d));
				}

				FileInfo[] files = m_currentDirectory.GetFiles();
				Array.Sort(files, (a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
				foreach (FileInfo f in files)
				{
					if ((f.Attributes & FileAttributes.Hidden) == 0
						&& Array.IndexOf(m_extensions, f.Extension.ToLowerInvariant()) >= 0)
						m_files.Add(new FileInformation(f));
				}
			}
			catch (Exception e)
			{
				Debug.Log("FileBrowser: can't read " + m_currentDirectory.FullName + ": " + e.Message);
			}
		}

		/// <summary>
		/// Built on the first draw, inside OnGUI, because they copy GUI.skin.
		/// </summary>
		private void InitStyles(ScaleCoordinates2 aScl)
		{
			if (m_itemStyle == null)
			{
				m_itemStyle = GlobalManager.CreateLabelStyle(
					Resources.Load<Font>("common/font/HelveticaNeueCyr-Roman"),
					FONT_SIZE,
					new Color32(0x33, 0x33, 0x33, 0xff),
					TextAnchor.MiddleLeft,
					aScl);
				m_selectedItemStyle = new GUIStyle(m_itemStyle);
				m_selectedItemStyle.normal.background = GlobalManager.MakeTex(2, 2, new Color32(70, 175, 237, 0xff));
				m_selectedItemStyle.normal.textColor = new Color32(0xff, 0xff, 0xff, 0xff);
			}
		}
	}
}
