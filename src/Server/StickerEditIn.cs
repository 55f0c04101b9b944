 /*
  * Reads a sticker edit packet with the same layout as the deletion packet: the sticker id, an
  * edit flag and the author. EndOfData decides whether the parse succeeded.
  */
 namespace Assets.Server
{
    public class StickerEditIn : PacketIn
    {
        private string m_stickerID;
        private bool m_isEdit;
        private string m_author = string.Empty;

        public StickerEditIn(byte[] aData, int aDataOffset, int aDataSize)
            : base(aData, aDataOffset, aDataSize)
        {

        }

        public override bool Analyse()
        {
            if (!data.ReadUnicode(ref m_stickerID)) return false;
            if (!data.Read(ref m_isEdit)) return false;
            if (!data.ReadUnicode(ref m_author)) return false;
            return EndOfData();
        }

        public bool IsEdit()
        {
            return m_isEdit;
        }

        public string GetStickerID()
        {
            return m_stickerID;
        }
        public string GetAuthor()
        {
            return m_author;
        }
    }
}
