/*
 * Decodes a packet holding one integer, which the field comment calls the ID of the last unsent
 * question answer.
 */
using UnityEngine;

namespace Assets.Server
{
public class FullStateRestoredIn : PacketIn {
	// id последнего неотправленного ответа на вопрос
    private int m_lastAbortedQuestionID;
    
	// Конструктор
    public FullStateRestoredIn(byte[] aData, int aDataOffset, int aDataSize):
    base(aData, aDataOffset, aDataSize)
    {
    }

    /// <summary>
    /// This parser does not call EndOfData, so bytes after the integer are accepted.
    /// </summary>
    public override bool Analyse() {
        if(!data.Read(ref m_lastAbortedQuestionID))
            return false;
        return true;
    }

	public int GetLastAbortedQuestionID()
	{
		return (m_lastAbortedQuestionID);
	}
}

}
