 /*
  * Reads a packet that carries one unsigned key value.
  */
 namespace Assets.Server
{
    public class SetKeyIn : PacketIn
    {
        private uint m_key;

        public SetKeyIn(byte[] aData, int aDataOffset, int aDataSize) : base(aData, aDataOffset, aDataSize)
        {
            // 0xffffffff stays in place when the read fails, so callers can tell that no key
            // arrived.
            m_key = 0xffffffff;
        }

        public override bool Analyse()
        {
            if (!data.Read(ref m_key)) return false;
            return true;
        }

        public uint GetKey()
        {
            return m_key;
        }


    }
}
