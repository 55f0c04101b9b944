/*
 * Decodes the current lecture's state in this order: its integer ID, its start time as a Unicode
 * string, a bool saying whether the previous lecture's quiz results were saved, and a serialized
 * string listing past lectures.
 */
using UnityEngine;

namespace Assets.Server
{
public class LectureIDIn : PacketIn {
	// id текущей лекции
    private int m_thisLectureID;
    // дата создания текущей лекции
	private string m_thisLectureStartTime;

    // успешно ли проверялась предыдущая лекция
    private bool m_wereQuizResultsSaved;

    // список прошедших лекций в сериализованной строке
    private string m_serializedLecturesList;
    
	// Конструктор
    public LectureIDIn(byte[] aData, int aDataOffset, int aDataSize):
    base(aData, aDataOffset, aDataSize)
    {
    }

    /// <summary>
    /// Parsing stops at the first failed read, and bytes left after the list also make Analyse
    /// fail. The list string is kept as received and not parsed here.
    /// </summary>
    public override bool Analyse() {
        if(!data.Read(ref m_thisLectureID))
            return false;
        if(!data.ReadUnicode(ref m_thisLectureStartTime))
            return false;
        if (!data.Read(ref m_wereQuizResultsSaved))
            return false;
        if (!data.ReadUnicode(ref m_serializedLecturesList))
            return false;
        return EndOfData();
    }

	public int GetLectureID()
	{
		return (m_thisLectureID);
	}

	public string GetLectureStartTime()
	{
		return (m_thisLectureStartTime);
	}

    public bool GetIfSavedFlag()
    {
        return (m_wereQuizResultsSaved);
    }

    public string GetSerializedLecturesList()
    {
        return (m_serializedLecturesList);
    }
}

}
