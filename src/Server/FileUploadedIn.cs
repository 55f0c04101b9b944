/*
 * Decodes the server's reply to a finished file upload: an error code, then the file path,
 * presentation ID and display name as Unicode strings, then an integer slide count. The getters
 * return whatever Analyse has read. Before Analyse runs, the strings are empty and the numbers are
 * zero.
 */
using UnityEngine;

namespace Assets.Server
{
public class FileUploadedIn : PacketIn {
    private string m_filePath = string.Empty;
    private string m_presentationID = string.Empty;
	private string m_presentationDisplayName = string.Empty;
    private int m_errorCode;
	private int m_countSlides;

    // Конструктор
    public FileUploadedIn(byte[] aData, int aDataOffset, int aDataSize):
    base(aData, aDataOffset, aDataSize)
    {
       	m_errorCode = 0;
    }

    /// <summary>
    /// Fields are read in wire order and parsing stops at the first failed read. Fields read before
    /// that keep their new values, and bytes left after the slide count also make Analyse fail.
    /// </summary>
    public override bool Analyse() {
        if(!data.Read(ref m_errorCode))
            return false;
        if(!data.ReadUnicode(ref m_filePath))
            return false;
        if(!data.ReadUnicode(ref m_presentationID))
            return false;
        if(!data.ReadUnicode(ref m_presentationDisplayName))
            return false;
        if(!data.Read(ref m_countSlides))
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

	public string PresentationDisplayName {
		get {
			return m_presentationDisplayName;
		}
	}

    public int CountSlides {
        get {
            return m_countSlides;
        }
    }
}

}
