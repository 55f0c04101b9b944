/*
 * Parses an inbound packet whose only payload is one integer, and rejects it if the read fails or
 * bytes remain after it.
 */
using Assets.Server;

namespace AssemblyCSharp
{
	public class MessageChangeIn : PacketIn
	{
		int m_EnqueueMessageNumber;

		public MessageChangeIn (byte[] aData, int aDataOffset, int aDataSize): base (aData, aDataOffset, aDataSize) 
		{
		}

		public override bool Analyse() 
		{
			return(data.Read(ref m_EnqueueMessageNumber) && EndOfData());
		}

		public int EnqueueMessageNumber()
		{
			return m_EnqueueMessageNumber;
		}
	}
}
