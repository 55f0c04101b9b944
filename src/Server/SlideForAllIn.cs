 /*
  * Reads a packet that carries one flag, exposed through Is_SlideForAll.
  */
 namespace Assets.Server
{
    public class SlideForAllIn : PacketIn
    {
        private bool _isSlideForAll;
        public SlideForAllIn(byte[] aData, int aDataOffset, int aDataSize)
            : base(aData, aDataOffset, aDataSize)
        {
        }

        public override bool Analyse()
        {
            // Any data after the flag is not checked, because EndOfData is not called.
            if (!data.Read(ref _isSlideForAll))
            {
                return false;
            }

            return true;
        }

        public bool Is_SlideForAll()
        {
            return _isSlideForAll;
        }
    }
}
