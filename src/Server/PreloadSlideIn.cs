/*
 * Parses a packet whose payload is a single preload slide number. Analyse succeeds only if the
 * read works and no bytes are left; GetPreloadSlideNum then returns the number.
 */
namespace Assets.Server
{
    public class PreloadSlideIn : PacketIn
    {
        protected int m_preloadSlideNum;

        public PreloadSlideIn(byte[] aData, int aDataOffset, int aDataSize) : base(aData, aDataOffset, aDataSize) {}

        ~PreloadSlideIn()
        {
            data = null;
        }

        #region PacketIn Members

        public override bool Analyse()
        {
            if (!data.Read(ref m_preloadSlideNum)) return false;

            return EndOfData();
        }

        public int GetPreloadSlideNum()
        {
            return m_preloadSlideNum;
        }
        #endregion
    }
}
