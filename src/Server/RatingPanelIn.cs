 /*
  * Reads a packet that carries a single rating panel number.
  */
 namespace Assets.Server
{
    public class RatingPanelIn : PacketIn
    {
        private int m_panelNum;


        public RatingPanelIn(byte[] aData, int aDataOffset, int aDataSize)
            : base(aData, aDataOffset, aDataSize)
        {
            // Stays -1 when the read fails, which marks that no panel number was parsed.
            m_panelNum = -1;

        }

        /// <summary>
        /// Succeeds once the number is read; EndOfData is not consulted.
        /// </summary>
        public override bool Analyse()
        {
            if (!data.Read(ref m_panelNum)) return false;
            return true;
        }

        public int GetPanelNum()
        {
            return m_panelNum;
        }
    }
}
