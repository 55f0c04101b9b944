using System;
using Assets.Teacher.scripts;

namespace Assets.common
{
	/// <summary>
	/// The task a slide manager pumps from its Update (main thread): while running it asks the
	/// server for one slide at a time, the next one the manager wants, waiting until the last one
	/// has come and a short pause has passed. This base fetches the slides of SlideManager;
	/// PreviewSlideTask fetches previews. Answers come back through the manager, which raises
	/// evOnGetPreviewFile for a preview.
	/// </summary>
	public class SlideTaskBase
	{
		/// <summary>
		/// The shortest pause between two requests.
		/// </summary>
		private const double REQUEST_INTERVAL_SECONDS = 0.1;

		protected bool bRunning = false;
		protected ushort curSlide = 0;
		protected SlideLoader slideLoader = null;
		protected EventHandler evOnGetPreviewFile;

		private DateTime m_lastRequestTime = DateTime.MinValue;

		public virtual void Update()
		{
			SlideManager manager = SlideManager.Instance;
			if (bRunning && !manager.IsAllLoaded() && !manager.IsLoadingSlide())
			{
				if (!CheckTimeout())
				{
					return;
				}

				curSlide = manager.GetNumSlideForLoading();
				SlideLoader loader = slideLoader;
				if (curSlide > 0 && loader != null)
				{
					loader.LoadSlide(presentation.GetSlidePath(curSlide));
				}
			}
		}

		/// <summary>
		/// Binds the task to a loader and starts it; a loader bound before is let go first.
		/// </summary>
		public virtual void SetParams(SlideLoader aSlideLoader)
		{
			clearParams();
			slideLoader = aSlideLoader;
			bRunning = true;
		}

		protected virtual void clearParams()
		{
			bRunning = false;
			curSlide = 0;
			slideLoader = null;
		}

		public void Close()
		{
			clearParams();
		}

		/// <summary>
		/// True when the pause since the last request that passed this check is over.
		/// </summary>
		protected bool CheckTimeout()
		{
			DateTime now = DateTime.UtcNow;
			if ((now - m_lastRequestTime).TotalSeconds < REQUEST_INTERVAL_SECONDS)
			{
				return false;
			}
			m_lastRequestTime = now;
			return true;
		}

		/// <summary>
		/// Called by the manager, on the network thread, with the GetFileIn of a preview.
		/// </summary>
		public void OnGetPreviewFile(object sender, EventArgs e)
		{
			EventHandler handler = evOnGetPreviewFile;
			if (handler != null)
			{
				handler(sender, e);
			}
		}
	}
}
