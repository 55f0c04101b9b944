 /*
  * Reads a packet that carries a single flag for the stickers board. EndOfData gives the final
  * result.
  */
 namespace Assets.Server
{
    public class StickersBoardActivateIn : PacketIn
    {
        private bool m_isActivate;


        public StickersBoardActivateIn(byte[] aData, int aDataOffset, int aDataSize)
            : base(aData, aDataOffset, aDataSize)
        {

        }

        public override bool Analyse()
        {
            if (!data.Read(ref m_isActivate)) return false;
            return EndOfData();
        }

        public bool IsActivate()
        {
            return m_isActivate;
        }

    }
}
