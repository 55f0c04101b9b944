/*
 * Loads preview images one at a time. On each Update, when the task runs, not every slide is
 * loaded, none is loading and the timeout check passes, it takes the next slide number and loads
 * its preview; a number of 0 or below loads nothing.
 */
using UnityEngine;

namespace Assets.Teacher.scripts
{
	public class MainPreviewSlideTask : PreviewSlideTask
	{
		PreviewSlideManagerFirstPreview slideManager = PreviewSlideManagerFirstPreview.Instance;

		public override void Update()
		{
			if (bRunning &&
				slideManager.IsAllLoaded() == false &&
				slideManager.IsLoadingSlide() == false)
			{
				if (!CheckTimeout())
				{
					return;
				}

				curSlide = slideManager.GetNumSlideForLoading();

				if (curSlide > 0)
				{
					slideLoader.LoadSlide(presentation.GetPreviewPath(curSlide));
				}
			}
		}
	}
}
