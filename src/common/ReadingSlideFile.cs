namespace Assets.common
{
	/// <summary>
	/// A slide file read from the local cache: the slide number and its bytes. Null bytes mean the
	/// file could not be read.
	/// </summary>
	public class ReadingSlideFile
	{
		public ushort num;
		public byte[] fileData;

		public ReadingSlideFile(ushort aNum, byte[] aFileData)
		{
			num = aNum;
			fileData = aFileData;
		}
	}
}
