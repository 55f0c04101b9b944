/*
 * Decodes a packet whose only payload is one bool flag, returned by IsActivate; extra bytes after
 * it make Analyse fail.
 */
using UnityEngine;

namespace Assets.Server
{
public class OneMessageOnProjectorIn : PacketIn
{

	private bool m_isActivate;


    // Конструктор
    public OneMessageOnProjectorIn(byte[] aData, int aDataOffset, int aDataSize):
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
