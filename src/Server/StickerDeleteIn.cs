 /*
  * Reads a sticker deletion packet: the sticker id, a delete flag and the author, in that order.
  * EndOfData gives the final result, and the author stays empty if the parse stops early.
  */
 namespace Assets.Server
{
    public class StickerDeleteIn : PacketIn
    {
        private string m_stickerID;
        private bool m_isDelete;
        private string m_author = string.Empty;

        public StickerDeleteIn(byte[] aData, int aDataOffset, int aDataSize)
            : base(aData, aDataOffset, aDataSize)
        {

        }

        public override bool Analyse()
        {
            if (!data.ReadUnicode(ref m_stickerID)) return false;
            if (!data.Read(ref m_isDelete)) return false;
            if (!data.ReadUnicode(ref m_author)) return false;
            return EndOfData();
        }

        public bool IsDelete()
        {
            return m_isDelete;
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
