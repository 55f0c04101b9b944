 /*
  * Reads a question-ended packet: the question id, then a flag telling whether the question was
  * aborted. The result of EndOfData decides whether the whole read succeeded.
  */
 namespace Assets.Server
{
    public class QuestionEndedIn : PacketIn
    {
        private int m_questionID;
        private bool m_isAbortEnd;


        public QuestionEndedIn(byte[] aData, int aDataOffset, int aDataSize)
            : base(aData, aDataOffset, aDataSize)
        {

        }

        /// <summary>
        /// Any read that fails stops the parse, leaving the remaining fields at their defaults.
        /// </summary>
        public override bool Analyse()
        {
            if(!data.Read(ref m_questionID)) return false;
            if(!data.Read(ref m_isAbortEnd)) return false;
            
            return EndOfData();
        }

        public bool IsAborted()
        {
            return m_isAbortEnd;
        }

        public int GetQuestionID()
        {
            return m_questionID;
        }

    }
}
