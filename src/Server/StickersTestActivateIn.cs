 /*
  * Reads a packet that carries one int, exposed as QuestionNumber. The result of EndOfData decides
  * whether the parse succeeded.
  */
 namespace Assets.Server
{
    class StickersTestActivateIn : PacketIn
    {
        public StickersTestActivateIn(byte[] aData, int aDataOffset, int aDataSize)
            : base(aData, aDataOffset, aDataSize)
        {

        }

        public override bool Analyse()
        {
            if (!data.Read( ref m_question)) return false;
            return EndOfData();
        }

        public int QuestionNumber()
        {
            return m_question;
        }

        private int m_question;


    }
}
