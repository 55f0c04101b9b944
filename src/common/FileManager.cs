using System;
using System.IO;
using Assets.Teacher.scripts;
using UnityEngine;

namespace Assets.common
{
	/// <summary>
	/// The local cache of slide files under Application.persistentDataPath, one folder per role.
	/// Files are stored under the server's path of the slide ("A\B\medium\0_0001.jpg"), with its
	/// backslashes turned into folders. Saving runs on the TaskManager's thread, reading on the
	/// caller's thread.
	/// </summary>
	public class FileManager
	{
		/// <summary>
		/// The preview of the last presentation, kept under a fixed name.
		/// </summary>
		private const string MAIN_PREVIEW_FILE_NAME = "mainpreview.jpg";

		private const int SAVE_OK = 0;
		private const int SAVE_ERROR = 1;

		private static FileManager instance = null;
		private static readonly object instanceLock = new object();

		private readonly int m_role;
		private readonly string m_folder;
		private readonly object m_fileLock = new object();

		private FileManager(int aRole)
		{
			m_role = aRole;
			m_folder = Path.GetFullPath(Path.Combine(Application.persistentDataPath, "slides" + aRole));
		}

		/// <summary>
		/// Creates the cache for the role, or a new one when the role has changed.
		/// </summary>
		public static FileManager GetInstance(int aRole)
		{
			lock (instanceLock)
			{
				if (instance == null || instance.m_role != aRole)
				{
					instance = new FileManager(aRole);
				}
				return instance;
			}
		}

		/// <summary>
		/// Null until GetInstance has been called.
		/// </summary>
		public static FileManager Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Returns 0 when the file is written, nonzero on any error.
		/// </summary>
		public int SaveFile(string aName, byte[] aData)
		{
			string path = GetPath(aName);
			if (path == null || aData == null)
			{
				return SAVE_ERROR;
			}

			try
			{
				lock (m_fileLock)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					File.WriteAllBytes(path, aData);
				}
				return SAVE_OK;
			}
			catch (Exception e)
			{
				Debug.Log("FileManager SaveFile " + aName + " error: " + e.Message);
				return SAVE_ERROR;
			}
		}

		/// <summary>
		/// Returns the bytes of a saved file, or null when it is missing or cannot be read.
		/// </summary>
		public byte[] ReadFile(string aName)
		{
			string path = GetPath(aName);
			if (path == null)
			{
				return null;
			}

			try
			{
				lock (m_fileLock)
				{
					return File.Exists(path) ? File.ReadAllBytes(path) : null;
				}
			}
			catch (Exception e)
			{
				Debug.Log("FileManager ReadFile " + aName + " error: " + e.Message);
				return null;
			}
		}

		public int SaveMainPreviewFile(byte[] aData)
		{
			return SaveFile(MAIN_PREVIEW_FILE_NAME, aData);
		}

		/// <summary>
		/// Reads the main preview and hands it, as slide 1, to the first-preview manager, which
		/// deals with it on its next Update (null bytes when there is none yet).
		/// </summary>
		public void ReadMainPreviewFile()
		{
			PreviewSlideManagerFirstPreview.Instance.AddReadingFile(
				new ReadingSlideFile(1, ReadFile(MAIN_PREVIEW_FILE_NAME)));
		}

		/// <summary>
		/// Maps a server path into the cache folder; null for a name that would leave it.
		/// </summary>
		private string GetPath(string aName)
		{
			if (string.IsNullOrEmpty(aName))
			{
				return null;
			}

			string relative = aName.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
			string path = Path.GetFullPath(Path.Combine(m_folder, relative.TrimStart(Path.DirectorySeparatorChar)));
			if (!path.StartsWith(m_folder + Path.DirectorySeparatorChar, StringComparison.Ordinal))
			{
				Debug.Log("FileManager: name outside the cache " + aName);
				return null;
			}
			return path;
		}
	}
}
