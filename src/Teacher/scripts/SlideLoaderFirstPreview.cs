/*
 * A slide loader that routes preview files through the PreviewSlideManagerFirstPreview singleton.
 * Init resets that manager and initialises it with 1 and this loader. OnGetPreviewFile maps the
 * file path to a slide number, hands the data to the manager, saves it and raises
 * evOnGetPreviewFile when it has subscribers. LoadAndSetSlide records the wanted slide number
 * under lockNeedNum and asks the manager to load that single slide immediately.
 */
using Assets.common;
using Assets.Server;
using System;
using System.Collections;

namespace Assets.Teacher.scripts
{
	public class SlideLoaderFirstPreview : SlideLoader
	{
		private PreviewSlideManagerFirstPreview previewSlideManager;
		
		public EventHandler evOnGetPreviewFileDisk;
		public EventHandler evOnSavePreviewFile;
		
		
		public SlideLoaderFirstPreview()
		{
			previewSlideManager = PreviewSlideManagerFirstPreview.Instance;
		}
		
		public void Init()
		{
			previewSlideManager.Reset();
			previewSlideManager.Init(1, this);
		}
		
    	public override void OnGetPreviewFile(object sender, EventArgs e)
		{
			GetFileIn incoming = (GetFileIn)sender;
			UnityEngine.Debug.Log("SlideLoaderFirstPreview OnGetPreviewFile curfilename=="+incoming.GetFileName());

    		ushort numSlide = presentation.GetSlideNumberFromPath(incoming.GetFileName());
				
				previewSlideManager.OnLoadedSlide(numSlide, incoming.GetFileName(), incoming.GetFileData());
			previewSlideManager.SaveSlide(incoming.GetFileData());
			
			if ( evOnGetPreviewFile != null )
			{
			    evOnGetPreviewFile(incoming, e);
			}
		}
		

		
    	public override void LoadAndSetSlide(ushort aNum)
		{
			UnityEngine.Debug.Log("LoadAndSetSlide = "+aNum);
			
			lock (lockNeedNum)
			{
				needSetSlideDataNum = aNum;
			}
			
			ArrayList arrayNums = new ArrayList();
			arrayNums.Add(needSetSlideDataNum);
			previewSlideManager.LoadSlideImmediately(arrayNums);

		}
    }
}
