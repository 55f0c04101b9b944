 /*
  * Reads a race packet: a flag byte, followed by a student name only when the flag is 1.
  */
 namespace Assets.Server
{
    public class ShowRaceStudentIn : PacketIn
    {
        private string m_name;


        public ShowRaceStudentIn(byte[] aData, int aDataOffset, int aDataSize)
            : base(aData, aDataOffset, aDataSize)
        {
            m_name = string.Empty;
        }

        public override bool Analyse()
        {
            byte canShow = 0;
            if (!data.Read(ref canShow))
                return false;

            // For any flag other than 1 no name is read, and GetStudentName returns the empty
            // string set in the constructor.
            if ( canShow == 1 )
                if (!data.ReadUnicode(ref m_name)) return false;
            return true;
        }

        public string GetStudentName()
        {
            return m_name;
        }
    }
}
