/*
 * Decodes a progress reply for one part of a file upload: an error code, the file path and
 * presentation ID as Unicode strings, and an integer position, exposed through getters.
 */
using UnityEngine;

namespace Assets.Server
{
public class FileUploadedPartIn : PacketIn {
    private string m_filePath = string.Empty;
    private string m_presentationID = string.Empty;
    private int m_pos;
    private int m_errorCode;

    // Конструктор
    public FileUploadedPartIn(byte[] aData, int aDataOffset, int aDataSize):
    base(aData, aDataOffset, aDataSize)
    {
		m_errorCode = 0;
    }

    /// <summary>
    /// Any failed read, or bytes remaining after the position, makes Analyse return false. Fields
    /// read before the failure keep their new values.
    /// </summary>
    public override bool Analyse() {
        if(!data.Read(ref m_errorCode))
			return false;
        if(!data.ReadUnicode(ref m_filePath))
            return false;
        if(!data.ReadUnicode(ref m_presentationID))
            return false;
        if(!data.Read(ref m_pos))
            return false;
        return EndOfData();
    }

    public int GetErrorCode() {
		return m_errorCode;
	}

    public string GetPath() {
        return m_filePath;
    }

    public string PresentationID {
        get {
            return m_presentationID;
        }
    }

    public int GetPos() {
        return m_pos;
    }
}

}
