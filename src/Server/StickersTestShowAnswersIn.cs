 /*
  * Reads a packet that carries one flag telling whether answers are to be shown. EndOfData decides
  * the result of the parse.
  */
 namespace Assets.Server
{
    class StickersTestShowAnswersIn : PacketIn
    {
        public StickersTestShowAnswersIn(byte[] aData, int aDataOffset, int aDataSize)
            : base(aData, aDataOffset, aDataSize)
        {

        }

        public override bool Analyse()
        {
            if (!data.Read( ref m_needToShowAnswers)) return false;
            return EndOfData();
        }

        public bool needToShowAnswers()
        {
            return m_needToShowAnswers;
        }

        private bool m_needToShowAnswers;


    }
}
