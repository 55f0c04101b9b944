using System;
using System.Collections.Generic;
using AssemblyCSharp;
using Assets.common;
using Assets.Server;

namespace Assets.Teacher.scripts
{
	/// <summary>
	/// What the slide download managers share: the bound SlideLoader, the task that asks the
	/// server for one slide at a time, the queue of slides to fetch (slides wanted now first, then
	/// those to preload, then, when countSlide is set, every slide from 1 to countSlide that is not
	/// loaded yet) and the record of loaded slides. Answers (GET_FILE, IN 7) come from the
	/// Participator on a network thread; the manager subscribes itself in Update, on the main
	/// thread, and hands the previews it is waiting for to its task. The queue and the record are
	/// shared with the network and task threads under lockQueue.
	/// </summary>
	public class SlideManagerBase
	{
		/// <summary>
		/// A slide asked for and not come after this long is asked for again (the answer is lost
		/// when the connection is renewed).
		/// </summary>
		private const double LOADING_TIMEOUT_SECONDS = 10;

		protected SlideLoader slideLoader = null;
		protected SlideTaskBase taskSlide = null;
		public int countSlide = 0;

		protected readonly object lockQueue = new object();
		protected List<ushort> immediateSlides = new List<ushort>();
		protected List<ushort> preloadSlides = new List<ushort>();
		/// <summary>
		/// Slide number to the name of the file that was loaded for it.
		/// </summary>
		protected Dictionary<ushort, string> loadedSlides = new Dictionary<ushort, string>();

		/// <summary>
		/// The slide asked for and not come yet; 0 when none.
		/// </summary>
		protected ushort loadingSlide = 0;
		private DateTime m_loadingStartTime = DateTime.MinValue;
		private readonly EventHandler m_onGetFile;

		public SlideManagerBase()
		{
			m_onGetFile = OnGetFile;
		}

		public virtual void InitTask(SlideLoader aSlideLoader)
		{
			slideLoader = aSlideLoader;
		}

		/// <summary>
		/// Forgets the loader, the task, the queue and what was loaded.
		/// </summary>
		public void Reset()
		{
			lock (lockQueue)
			{
				immediateSlides.Clear();
				preloadSlides.Clear();
				loadedSlides.Clear();
				loadingSlide = 0;
			}
			if (taskSlide != null)
			{
				taskSlide.Close();
				taskSlide = null;
			}
			slideLoader = null;
			countSlide = 0;
		}

		/// <summary>
		/// Pumped every frame on the main thread.
		/// </summary>
		public virtual void Update()
		{
			ListenToParticipator();
			if (taskSlide != null)
			{
				taskSlide.Update();
			}
		}

		public bool IsAllLoaded()
		{
			lock (lockQueue)
			{
				// The slide on its way is not loaded yet: it may be overdue and asked again.
				return loadingSlide == 0 && immediateSlides.Count == 0 &&
					!preloadSlides.Exists(n => !IsSlideLoaded(n)) && GetFirstSlideNotLoaded() == 0;
			}
		}

		/// <summary>
		/// True while a slide asked for has not come. One that is overdue goes back to the head of
		/// the queue, and the manager counts as free again.
		/// </summary>
		public bool IsLoadingSlide()
		{
			lock (lockQueue)
			{
				if (loadingSlide != 0 && (DateTime.UtcNow - m_loadingStartTime).TotalSeconds > LOADING_TIMEOUT_SECONDS)
				{
					if (!IsSlideLoaded(loadingSlide) && !immediateSlides.Contains(loadingSlide))
					{
						immediateSlides.Insert(0, loadingSlide);
					}
					loadingSlide = 0;
				}
				return loadingSlide != 0;
			}
		}

		/// <summary>
		/// Takes the next slide to fetch and marks it as being loaded; 0 when there is none.
		/// </summary>
		public ushort GetNumSlideForLoading()
		{
			lock (lockQueue)
			{
				ushort num = 0;
				preloadSlides.RemoveAll(IsSlideLoaded);
				if (immediateSlides.Count > 0)
				{
					num = immediateSlides[0];
					immediateSlides.RemoveAt(0);
				}
				else if (preloadSlides.Count > 0)
				{
					num = preloadSlides[0];
					preloadSlides.RemoveAt(0);
				}
				else
				{
					num = GetFirstSlideNotLoaded();
				}

				loadingSlide = num;
				m_loadingStartTime = DateTime.UtcNow;
				return num;
			}
		}

		/// <summary>
		/// Records a slide as loaded (and saved, for the slides of SlideManager). Called from the
		/// loaders on the network thread and from the save tasks on the task thread.
		/// </summary>
		public void OnLoadedSlide(ushort aNum, string aFileName, byte[] aData)
		{
			lock (lockQueue)
			{
				loadedSlides[aNum] = aFileName;
				OnSlideArrived(aNum);
			}
		}

		/// <summary>
		/// Drops the slides waiting to be fetched (a save failed); the one on its way still comes.
		/// </summary>
		public void ClearLoadingQueneSlide()
		{
			lock (lockQueue)
			{
				immediateSlides.Clear();
				preloadSlides.Clear();
			}
		}

		protected virtual bool IsSlideLoaded(ushort aNum)
		{
			lock (lockQueue)
			{
				return loadedSlides.ContainsKey(aNum);
			}
		}

		/// <summary>
		/// The answer for a slide has come, so the next one may be asked for.
		/// </summary>
		protected void OnSlideArrived(ushort aNum)
		{
			lock (lockQueue)
			{
				if (loadingSlide == aNum)
				{
					loadingSlide = 0;
				}
			}
		}

		/// <summary>
		/// GET_FILE answer, on a network thread. A preview goes to the task when it is one of the
		/// countSlide previews and has not come before; a repeat is dropped.
		/// </summary>
		protected virtual void OnGetFile(object sender, EventArgs e)
		{
			GetFileIn packetIn = (GetFileIn)sender;
			SlideTaskBase task = taskSlide;
			if (task == null || !presentation.IsPreviewPath(packetIn.GetFileName()))
			{
				return;
			}

			ushort num = presentation.GetSlideNumberFromPath(packetIn.GetFileName());
			OnSlideArrived(num);
			lock (lockQueue)
			{
				if (num == 0 || num > countSlide || loadedSlides.ContainsKey(num))
				{
					return;
				}
				loadedSlides[num] = packetIn.GetFileName();
			}
			task.OnGetPreviewFile(sender, e);
		}

		private ushort GetFirstSlideNotLoaded()
		{
			for (int num = 1; num <= countSlide; num++)
			{
				if (!IsSlideLoaded((ushort)num))
				{
					return (ushort)num;
				}
			}
			return 0;
		}

		/// <summary>
		/// The Participator clears its handlers on a new login and is replaced on a role switch,
		/// so the subscription is checked every frame while a loader is bound.
		/// </summary>
		private void ListenToParticipator()
		{
			if (slideLoader == null)
			{
				return;
			}

			Participator participator = Participator.Instance;
			EventHandler handlers = participator.evOnGetFile;
			if (handlers == null || Array.IndexOf(handlers.GetInvocationList(), m_onGetFile) < 0)
			{
				participator.evOnGetFile += m_onGetFile;
			}
		}
	}
}
