/*
 * Decodes two integers, the remaining hours and then the trial length in days, each exposed by its
 * own getter.
 */
using UnityEngine;

namespace Assets.Server
{
public class GetTrialTimeIn : PacketIn {
    private int m_remainingHours;
    private int m_trialDaysLength;

    // Конструктор
    public GetTrialTimeIn(byte[] aData, int aDataOffset, int aDataSize):
    base(aData, aDataOffset, aDataSize)
    {
    }

    /// <summary>
    /// The first integer on the wire is the hour count and the second is the day count; trailing
    /// bytes are ignored.
    /// </summary>
    public override bool Analyse() {
        if(!data.Read(ref m_remainingHours))
            return false;

        if(!data.Read(ref m_trialDaysLength))
            return false;
        return true;
    }

    public int GetRemainingHoursCount() {
        return m_remainingHours;
    }

    public int GetTrialDaysLength()
	{
		return m_trialDaysLength;
	}
}

}
