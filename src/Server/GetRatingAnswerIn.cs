/*
 * Decodes a packet whose payload is one byte array read with ReadArrayLarge. GetDataSize needs
 * Analyse to have filled it first, and trailing bytes are not checked.
 */
using UnityEngine;

namespace Assets.Server
{
public class GetRatingAnswerIn : PacketIn {
    private byte[] m_data;

    // Конструктор
    public GetRatingAnswerIn(byte[] aData, int aDataOffset, int aDataSize):
    base(aData, aDataOffset, aDataSize)
    {
    }

    public override bool Analyse() {
        if(!data.ReadArrayLarge(ref m_data))
            return false;
        return true;
    }

    public byte[] GetData() {
        return m_data;
    }

    public int GetDataSize() {
        return m_data.Length;
    }
}

}
