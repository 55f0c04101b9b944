/*
 * Decodes a message addressed to the teacher, made of three Unicode strings: time, author and
 * text.
 */
using UnityEngine;

namespace Assets.Server
{
public class MessageToTeacherIn : PacketIn
{
    private string m_time = string.Empty;
    private string m_author = string.Empty;
    private string m_text = string.Empty;


    // Конструктор
    public MessageToTeacherIn(byte[] aData, int aDataOffset, int aDataSize):
    base(aData, aDataOffset, aDataSize)
    {
    }

    /// <summary>
    /// The three strings must arrive in exactly this order with nothing after them. The time is
    /// kept as a string and is not parsed.
    /// </summary>
    public override bool Analyse()
	{
        if(!data.ReadUnicode(ref m_time))
            return false;
		if(!data.ReadUnicode(ref m_author))
            return false;
        if(!data.ReadUnicode(ref m_text))
            return false;

        return EndOfData();
    }

	public string GetTime()
	{
		return m_time;
	}

	public string GetAuthor()
	{
		return m_author;
	}

	public string GetText()
	{
		return m_text;
	}
}

}
