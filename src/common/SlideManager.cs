using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Server;
using Assets.Teacher.scripts;

namespace Assets.common
{
	/// <summary>
	/// The slide manager of every role. Init binds the role's SlideLoader and opens the role's
	/// cache. A slide wanted now is read from the cache when it was saved there in this session
	/// (ReadFromFileManager; Update hands it on through OnReadFile and evOnSlideData, with the
	/// ReadingSlideFile as sender), otherwise it is queued and the task asks the server for it
	/// (SlideLoader.LoadSlide, GET_FILE). The answer comes from the Participator on a network
	/// thread and goes to the loader's OnGetFile, which shows it and calls SaveSlide; the file is
	/// written on the TaskManager's thread, and SaveFileTask reports it back through OnLoadedSlide.
	/// </summary>
	public class SlideManager : SlideManagerBase
	{
		private static SlideManager instance = null;
		private static readonly object instanceLock = new object();

		/// <summary>
		/// Set (not added to) by each new SlideLoader.
		/// </summary>
		public EventHandler evOnSlideData;

		private readonly List<ReadingSlideFile> m_readFiles = new List<ReadingSlideFile>();

		public static SlideManager Instance
		{
			get
			{
				lock (instanceLock)
				{
					if (instance == null)
					{
						instance = new SlideManager();
					}
					return instance;
				}
			}
		}

		/// <summary>
		/// aRole is the app type (TestsSession.TYPE_*); it chooses the cache. May be called on a
		/// network thread (the student's IN 9).
		/// </summary>
		public void Init(int aRole, SlideLoader aSlideLoader)
		{
			FileManager.GetInstance(aRole);
			InitTask(aSlideLoader);
		}

		/// <summary>
		/// A new loader replaces the old one; the task is made once and rebound to a new loader.
		/// </summary>
		public override void InitTask(SlideLoader aSlideLoader)
		{
			bool newLoader = slideLoader != aSlideLoader;
			base.InitTask(aSlideLoader);
			if (taskSlide == null)
			{
				taskSlide = new SlideTaskBase();
				taskSlide.SetParams(slideLoader);
			}
			else if (newLoader)
			{
				taskSlide.SetParams(slideLoader);
			}
		}

		public SlideLoader GetLoader()
		{
			return slideLoader;
		}

		public override void Update()
		{
			base.Update();
			ReadFileIfNeeded();
		}

		/// <summary>
		/// Queues slides to be fetched into the cache when nothing else is waiting.
		/// </summary>
		public void LoadSlidePreload(ArrayList aList)
		{
			lock (lockQueue)
			{
				foreach (ushort num in aList)
				{
					if (!IsSlideLoaded(num) && !immediateSlides.Contains(num) && !preloadSlides.Contains(num))
					{
						preloadSlides.Add(num);
					}
				}
			}
		}

		/// <summary>
		/// Slides wanted now: a saved one is read from the cache, the others are queued ahead of
		/// the preloads and asked at once, without waiting for the answer on its way (which is
		/// still taken when it comes). Returns the slides that will be asked from the server.
		/// </summary>
		public virtual ArrayList LoadSlideImmediately(ArrayList aList)
		{
			ArrayList fromServer = new ArrayList();
			foreach (ushort num in aList)
			{
				if (IsSlideLoaded(num))
				{
					ReadFromFileManager(num);
				}
				else
				{
					fromServer.Add(num);
				}
			}

			lock (lockQueue)
			{
				foreach (ushort num in fromServer)
				{
					preloadSlides.Remove(num);
					if (num != loadingSlide && !immediateSlides.Contains(num))
					{
						immediateSlides.Add(num);
						loadingSlide = 0;
					}
				}
			}
			return fromServer;
		}

		public virtual void ReadFromFileManager(ushort aSlideNum)
		{
			string fileName;
			lock (lockQueue)
			{
				loadedSlides.TryGetValue(aSlideNum, out fileName);
			}
			AddReadingFile(new ReadingSlideFile(aSlideNum, FileManager.Instance.ReadFile(fileName)));
		}

		/// <summary>
		/// Parks a file read from the cache until the next Update.
		/// </summary>
		public void AddReadingFile(ReadingSlideFile aFile)
		{
			lock (m_readFiles)
			{
				m_readFiles.Add(aFile);
			}
		}

		/// <summary>
		/// Hands the parked files to OnReadFile, on the main thread.
		/// </summary>
		protected void ReadFileIfNeeded()
		{
			List<ReadingSlideFile> files;
			lock (m_readFiles)
			{
				if (m_readFiles.Count == 0)
				{
					return;
				}
				files = new List<ReadingSlideFile>(m_readFiles);
				m_readFiles.Clear();
			}

			foreach (ReadingSlideFile file in files)
			{
				OnReadFile(file);
			}
		}

		/// <summary>
		/// A file that could not be read is forgotten and its slide asked from the server.
		/// </summary>
		public virtual void OnReadFile(ReadingSlideFile aRsl)
		{
			if (aRsl.fileData == null)
			{
				lock (lockQueue)
				{
					loadedSlides.Remove(aRsl.num);
					if (!immediateSlides.Contains(aRsl.num))
					{
						immediateSlides.Add(aRsl.num);
					}
				}
				return;
			}

			if (evOnSlideData != null)
			{
				evOnSlideData(aRsl, EventArgs.Empty);
			}
		}

		public void SaveSlide(ushort aNum, string aFileName, byte[] aData)
		{
			SaveFileTask task = new SaveFileTask();
			task.SetParams(aNum, aFileName, aData);
			TaskManager.Instance.AddTask(task);
		}

		/// <summary>
		/// Saved under the path the slide has now: a slide of another presentation, or the main
		/// preview reported as slide 1, does not count.
		/// </summary>
		protected override bool IsSlideLoaded(ushort aNum)
		{
			lock (lockQueue)
			{
				string fileName;
				return loadedSlides.TryGetValue(aNum, out fileName) && fileName == presentation.GetSlidePath(aNum);
			}
		}

		/// <summary>
		/// A slide (not a preview) goes to the loader of the shared manager only: the first-preview
		/// manager, a SlideManager too, asks for previews alone.
		/// </summary>
		protected override void OnGetFile(object sender, EventArgs e)
		{
			GetFileIn packetIn = (GetFileIn)sender;
			if (presentation.IsPreviewPath(packetIn.GetFileName()))
			{
				base.OnGetFile(sender, e);
				return;
			}

			SlideLoader loader = slideLoader;
			if (this != Instance || loader == null)
			{
				return;
			}
			OnSlideArrived(presentation.GetSlideNumberFromPath(packetIn.GetFileName()));
			loader.OnGetFile(sender, e);
		}
	}
}
