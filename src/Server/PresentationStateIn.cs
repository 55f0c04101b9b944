/*
 * Parses a presentation-state packet holding a state code, a Unicode presentation ID and an owner
 * flag, read in that order. Analyse fails on any short read or on leftover bytes.
 */
using UnityEngine;

namespace Assets.Server
{
    public class PresentationStateIn : PacketIn
    {
        /// <summary>
        /// Values that StateCode can be compared with: 0 means no presentation, 1 loading, 2
        /// loaded.
        /// </summary>
        public static uint LOADING_PRESENTATION = 1;
        public static uint LOADED_PRESENTATION = 2;
        public static uint NONE_PRESENTATION = 0;

        private uint m_stateCode;
        private string m_presentationID = string.Empty;
        private bool m_isIOwner;

        public PresentationStateIn(byte[] aData, int aDataOffset, int aDataSize) : base(aData, aDataOffset, aDataSize) { }

        public override bool Analyse()
        {
            if (!data.Read(ref m_stateCode)) return false;
            if (!data.ReadUnicode(ref m_presentationID)) return false;
            if (!data.Read(ref m_isIOwner)) return false;
            return EndOfData();
        }

        public string PresentationID
        {
            get { return m_presentationID; }
        }

        public uint StateCode
        {
            get { return m_stateCode; }
        }

        /// <summary>
        /// Returns the owner flag read from the packet.
        /// </summary>
        public bool IsCanBeLoadPresentation
        {
            get { return m_isIOwner; }
        }
    }
}
