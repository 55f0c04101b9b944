 /*
  * Reads a slide packet: a file name, a presentation name and a slide count, in that order, with
  * EndOfData giving the final result.
  */
 namespace Assets.Server
{
    public class ShowSlideIn : PacketIn
    {
        private string m_fileName;
        private string m_pptName;
        private int m_countSlides;


        public ShowSlideIn(byte[] aData, int aDataOffset, int aDataSize)
            : base(aData, aDataOffset, aDataSize)
        {

        }

        public override bool Analyse()
        {
            if (!data.ReadUnicode(ref m_fileName)) return false;
            if (!data.ReadUnicode(ref m_pptName)) return false;
            if ( !data.Read(ref m_countSlides) ) return false;
            return EndOfData();
        }

        public string GetFileName()
        {
            return m_fileName;
        }

        public string GetPresentationName()
        {
            return m_pptName;
        }

        /// <summary>
        /// Read-only property, unlike the getter methods beside it; it holds 0 when the count was
        /// not read.
        /// </summary>
        public int CountSlides{ get { return m_countSlides; } }
    }
}
