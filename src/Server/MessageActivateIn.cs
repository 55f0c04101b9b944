/*
 * Decodes a packet whose whole payload is one bool, exposed by IsActivate; Analyse fails on a bad
 * read or extra bytes.
 */
using UnityEngine;

namespace Assets.Server
{
public class MessageActivateIn : PacketIn
{

	private bool m_isActivate;


    // Конструктор
    public MessageActivateIn(byte[] aData, int aDataOffset, int aDataSize):
    base(aData, aDataOffset, aDataSize)
    {
    }

    public override bool Analyse()
	{
		if(!data.Read(ref m_isActivate))
            return false;

        return EndOfData();
    }

	public bool IsActivate()
	{
		return m_isActivate;
	}

}

}
