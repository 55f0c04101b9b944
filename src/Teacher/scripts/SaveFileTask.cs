/*
 * A task that writes slide data through FileManager.SaveFile and then reports it to
 * SlideManager.OnLoadedSlide. SetParams must supply the number, name and data before Start runs. A
 * non-zero save result first clears SlideManager's loading queue, and OnLoadedSlide is called in
 * either case.
 */
using Assets.common;
using Assets.Server;

namespace Assets.Teacher.scripts
{
    /// <summary>
    /// сохраняет файл на диск, дополняет информацией о загрузке 
    /// </summary>
	public class SaveFileTask : TaskBase
	{
		string name;
		ushort num;
		byte[] data;
		
		public SaveFileTask()
		{
		}
		
		public void SetParams(ushort aNum, string aName, byte[] aData)
		{
			name = aName;
			num = aNum;
			data = aData;	
		}
		
		public override void Start()
		{
			int saveRes = FileManager.Instance.SaveFile(name, data);
			SlideManager slideManager = SlideManager.Instance;
			
			if (saveRes != 0)
			{
		    	SlideManager.Instance.ClearLoadingQueneSlide();
			}

			slideManager.OnLoadedSlide(num, name, data);
		}
	}
}
