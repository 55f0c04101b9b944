 /*
  * Reads a question-started packet: the URL and question text, then the question id, the timeout,
  * a projector flag, the count of all students and the student answer mode, in that order.
  */
 namespace Assets.Server
{
    public class QuestionStartedIn : PacketIn
    {
        private int m_questionID;
        private int m_timeout;
        private int m_isShowOnProjector;
        private string m_question;
        private string m_url;
        private int m_allStudentsCount;
        private int m_studentAnswerMode;

        public QuestionStartedIn(byte[] aData, int aDataOffset, int aDataSize)
            : base(aData, aDataOffset, aDataSize)
        {

        }

        /// <summary>
        /// The order of reads here is the wire order, and it differs from the order in which the
        /// fields are declared. Any failed read returns false, and EndOfData gives the final
        /// result.
        /// </summary>
        public override bool Analyse()
        {
            if (!data.ReadUnicode(ref m_url)) return false;
            if (!data.ReadUnicode(ref m_question)) return false;
            if(!data.Read(ref m_questionID)) return false;
            if(!data.Read(ref m_timeout)) return false;
            if(!data.Read(ref m_isShowOnProjector)) return false;
            if (!data.Read(ref m_allStudentsCount)) return false;

            if (!data.Read(ref m_studentAnswerMode)) return false;
            return EndOfData();
        }

        public string GetUrl()
        {
            return m_url;
        }

        public string GetQuestion()
        {
            return m_question;
        }

        public int GetQuestionID()
        {
            return m_questionID;
        }

        public int GetTimeout()
        {
            return m_timeout;
        }

        /// <summary>
        /// The flag is carried as an int, and any positive value counts as shown.
        /// </summary>
        public bool IsShowOnProjector()
        {
            return m_isShowOnProjector > 0;
        }

        public int GetAllStudentsCount()
        {
            return m_allStudentsCount;
        }

        public int GetStudentAnswerMode()
        {
            return m_studentAnswerMode;
        }
    }
}
