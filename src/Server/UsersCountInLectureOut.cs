namespace Assets.Server
{
	/// <summary>
	/// IN_USERS_IN_LECTURE: the number of students in the lecture, one uint, pushed by the server to
	/// the lecture's owner when students come and go.
	/// </summary>
	public class UsersCountInLectureOut : PacketIn
	{
		public uint StudentCount;

		public UsersCountInLectureOut(byte[] aData, int aDataOffset, int aDataSize)
			: base(aData, aDataOffset, aDataSize)
		{
		}

		public override bool Analyse()
		{
			if (!data.Read(ref StudentCount)) return false;
			return EndOfData();
		}
	}
}
