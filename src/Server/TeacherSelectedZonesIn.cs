/*
 * Parses an incoming packet whose payload is one large byte array, keeping that array for callers
 * to read after Analyse succeeds.
 */
using System.Net.Sockets;
using Assets.Server;

namespace Assets.Server
{
    public class TeacherSelectedZonesIn : PacketIn
    {
        private byte[] m_data;

        public TeacherSelectedZonesIn(byte[] aData, int aDataOffset, int aDataSize) : base(aData, aDataOffset, aDataSize)
        {
        }

        public override bool Analyse()
        {
            if (!data.ReadArrayLarge(ref m_data))
            {
                return false;
            }
            return EndOfData();
        }

        /// <summary>
        /// Returns null if Analyse has not yet been called.
        /// </summary>
        public byte[] GetData()
        {
            return m_data;
        }
    }
}
