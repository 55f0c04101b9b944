/*
 * Loads slide previews one at a time, in Update. Each load needs the task running, previews still
 * pending, no load in progress and CheckTimeout passing. SetParams subscribes the loader's preview
 * handler, and clearParams removes it.
 */
using Assets.common;
using Assets.Teacher.scripts;

namespace Assets.Teacher.scripts
{
	public class PreviewSlideTask : SlideTaskBase
	{	
		protected PreviewSlideManager previewSlideManager = PreviewSlideManager.Instance; 
		
		public PreviewSlideTask () {}

		public override void Update()
		{
			
			if  ( (bRunning) && (!previewSlideManager.IsAllLoaded()) && (!previewSlideManager.IsLoadingSlide()) )
			{
				if (!CheckTimeout()) return;
				
				// выполняемое
				curSlide = previewSlideManager.GetNumSlideForLoading ();
				// A number of zero or below means no slide is ready to load, so nothing is started
				// this frame.
				if (curSlide > 0)
				{
					slideLoader.LoadSlide(presentation.GetPreviewPath(curSlide));
				}
			}
			
		}
		
		public override void  SetParams (SlideLoader aSlideLoader)
		{
			base.SetParams (aSlideLoader);
			evOnGetPreviewFile += slideLoader.OnGetPreviewFile;

		}

		protected override void  clearParams ()
		{
			// Removes the handler added in SetParams, then nulls the event, so a later SetParams
			// starts from a single subscriber.
			if (evOnGetPreviewFile !=null)
			{
				evOnGetPreviewFile -= slideLoader.OnGetPreviewFile;	
				evOnGetPreviewFile = null;
			}
			
			base.clearParams ();
		}

	}
	
} // namespace Assets.Teacher.scripts
