 /*
  * Reads a rating packet: a question id followed by a byte array read with ReadArrayLarge.
  */
 namespace Assets.Server
{
    public class ShowRatingIn : PacketIn
    {
        private byte[] m_data;
        private int    m_questionID;

        public ShowRatingIn(byte[] aData, int aDataOffset, int aDataSize)
            : base(aData, aDataOffset, aDataSize)
        {

        }

        public override bool Analyse()
        {
            if (!data.Read(ref m_questionID)) return false;
            if (!data.ReadArrayLarge(ref m_data)) return false;
            return true;
        }

        public int GetQuestionID()
        {
            return m_questionID;
        }

        public byte[] GetData()
        {
            return m_data;
        }

        /// <summary>
        /// Reads the array's length directly, so it needs a successful Analyse first; before that
        /// m_data has not been set.
        /// </summary>
        public int GetSize()
        {
            return m_data.Length;
        }
    }
}
