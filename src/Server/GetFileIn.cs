/*
 * Decodes a file sent by the server: a Unicode file name followed by a byte array read with
 * ReadArrayLarge.
 */
using UnityEngine;

namespace Assets.Server
{
public class GetFileIn : PacketIn {
    private string m_fileName;
    private byte[] m_data;

    // Конструктор
    public GetFileIn(byte[] aData, int aDataOffset, int aDataSize):
    base(aData, aDataOffset, aDataSize)
    {
    }

    /// <summary>
    /// Trailing bytes are not checked. GetDataSize reads m_data.Length, so Analyse must have filled
    /// the array first.
    /// </summary>
    public override bool Analyse() {
        if(!data.ReadUnicode(ref m_fileName))
            return false;
        if(!data.ReadArrayLarge(ref m_data))
            return false;
        return true;
    }

    public string GetFileName() {
        return m_fileName;
    }

    public byte[] GetFileData() {
        return m_data;
    }

    public int GetDataSize() {
        return m_data.Length;
    }
}

}
