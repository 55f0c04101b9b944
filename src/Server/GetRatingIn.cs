/*
 * Decodes a packet carrying a single Unicode string, exposed by GetName; any bytes after the
 * string are not checked.
 */
using UnityEngine;

namespace Assets.Server
{
public class GetRatingIn : PacketIn {
    private string m_name;

    // Конструктор
    public GetRatingIn(byte[] aData, int aDataOffset, int aDataSize):
    base(aData, aDataOffset, aDataSize)
    {
    }

    public override bool Analyse() {
        if(!data.ReadUnicode(ref m_name))
            return false;
        return true;
    }

    public string GetName() {
        return m_name;
    }
}

}
