/*
 * Parses an inbound packet carrying a single float scroll value; Analyse fails if the read fails
 * or any bytes follow it.
 */
using Assets.Server;

namespace AssemblyCSharp
{
	public class MessagesScrollIn : PacketIn
	{
		float m_scrollValue;
		
		public MessagesScrollIn (byte[] aData, int aDataOffset, int aDataSize) : base (aData, aDataOffset, aDataSize) 
		{
		}
		
		public override bool Analyse () 
		{
			return (data.Read(ref m_scrollValue) && EndOfData());
		}

		public float ScrollValue()
		{
			return m_scrollValue;
		}
	}
}
