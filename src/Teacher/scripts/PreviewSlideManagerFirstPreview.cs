/*
 * Lazily created singleton that manages the single first-preview file. Reads go through
 * FileManager, and OnReadFile passes the file data to the loader's disk event; if the read
 * returned no data for a positive slide number, it starts a MainPreviewSlideTask instead. Saving
 * queues a SaveMainPreviewFileTask, and OnSavedFile raises the loader's save event. The loader is
 * cast to SlideLoaderFirstPreview, so any other loader type throws there.
 */
using System.Collections;
using Assets.common;
using UnityEngine;
namespace Assets.Teacher.scripts
{
    public class PreviewSlideManagerFirstPreview : SlideManager
    {
        private static PreviewSlideManagerFirstPreview _instance;
        /// <summary>
        /// When true, Update skips the base update but still reads the file if needed.
        /// </summary>
        private bool _localMode;
        public static PreviewSlideManagerFirstPreview Instance
        {
            get
            {
                return _instance ?? (_instance = new PreviewSlideManagerFirstPreview());
            }
        }

        public void SetLocalMode(bool aLocalMode)
        {
            _localMode = aLocalMode;
        }

        public override void Update()
        {
            if (!_localMode)
                base.Update();
            ReadFileIfNeeded();
        }
		
        public override void InitTask(SlideLoader aSlideLoader)
        {
            // Unlike InitTask in PreviewSlideManager, no task is created here; it is created only
            // by StartTask after a failed read.
            if (slideLoader == null)
            {
                slideLoader = aSlideLoader;
			}
        }
		private void StartTask()
        {
            // The count is reset to 1 even when the task already exists.
            countSlide = 1;
            if (taskSlide != null) return;
            taskSlide = new MainPreviewSlideTask();
            taskSlide.SetParams(slideLoader);
        }
        
        public override void ReadFromFileManager(ushort aSlideNum)
        {
			FileManager.Instance.ReadMainPreviewFile();
        }

        public void SaveSlide(byte[] aData)
        {
            SaveMainPreviewFileTask task = new SaveMainPreviewFileTask();
            task.SetParams(aData);
            TaskManager.Instance.AddTask(task);
        }

        /// <summary>
        /// Always returns null; the data arrives later through OnReadFile.
        /// </summary>
        public override ArrayList LoadSlideImmediately(ArrayList aList)
        {
            ReadFromFileManager(1); // этотметод для первого файла превью, в нем всегда только 1 файл - все равно что номер - 1
			return null;
        }

        public void OnSavedFile()
        {
            if(((SlideLoaderFirstPreview)slideLoader).evOnSavePreviewFile != null)
                ((SlideLoaderFirstPreview)slideLoader).evOnSavePreviewFile(null, null);
        }

		public override void OnReadFile( ReadingSlideFile aRsl ) {
			if( aRsl == null ) {
				UnityEngine.Debug.Log("PreviewSlideManagerFirstPreview.OnReadFile aRsl == null !!!!!!!!!!" );
				return;
			}
			// A null file with num 0 is not treated as an error, so the event below then receives
			// null data.
			if( aRsl.fileData == null && aRsl.num > 0 ) {
				UnityEngine.Debug.Log("PreviewSlideManagerFirstPreview error load detected");
				StartTask();
				return;
			}

			if( ((SlideLoaderFirstPreview)slideLoader).evOnGetPreviewFileDisk != null )
				((SlideLoaderFirstPreview)slideLoader).evOnGetPreviewFileDisk( aRsl.fileData, null );
			else	
				UnityEngine.Debug.Log("PreviewSlideManagerFirstPreview evOnSlideData == null !!!!");
		}
	}
}
