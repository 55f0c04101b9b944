/*
 * The main-preview counterpart of SaveFileTask: SetParams stores the bytes, and Start saves them
 * with SaveMainPreviewFile. A non-zero result clears the loading queue, and slide 1 is always
 * reported to SlideManager under the name "mainpreview".
 */
using Assets.common;
using Assets.Server;

namespace Assets.Teacher.scripts
{
    /// <summary>
    /// Сохраняет главное прев'ю на диск, дополняет информацией о загрузке 
    /// </summary>
	public class SaveMainPreviewFileTask : TaskBase
	{
		byte[] data;
		
		public SaveMainPreviewFileTask()
		{
		}
		
		public void SetParams(byte[] aData)
		{
			data = aData;
		}
		
		public override void Start()
		{
			int saveRes = FileManager.Instance.SaveMainPreviewFile(data);
			SlideManager slideManager = SlideManager.Instance;
			
			if (saveRes != 0)
			{
		    	SlideManager.Instance.ClearLoadingQueneSlide();
			}

			slideManager.OnLoadedSlide(1, "mainpreview", data);
		}
	}
}
