namespace Assets.Server
{
	/// <summary>
	/// IN_BINARY_STATE_CHANGED: a drawing relayed from another member, in the layout of
	/// TestsSession.SendBinaryStateOperation: sender name, internal name, receiver type, operation
	/// (0 clear, 1 add) and the serialized draw states.
	/// </summary>
	public class BinaryStateChangedIn : PacketIn
	{
		private string m_senderName;
		private string m_internalName;
		private int m_receiverType;
		private int m_operation;
		private byte[] m_data;

		public BinaryStateChangedIn(byte[] aData, int aDataOffset, int aDataSize)
			: base(aData, aDataOffset, aDataSize)
		{
		}

		public override bool Analyse()
		{
			if (!data.ReadUnicode(ref m_senderName)) return false;
			if (!data.ReadUnicode(ref m_internalName)) return false;
			if (!data.Read(ref m_receiverType)) return false;
			if (!data.Read(ref m_operation)) return false;
			if (!data.ReadArrayLarge(ref m_data)) return false;
			return EndOfData();
		}

		public string GetSenderName()
		{
			return m_senderName;
		}

		public string GetInternalName()
		{
			return m_internalName;
		}

		public int GetReceiverType()
		{
			return m_receiverType;
		}

		public byte[] GetData()
		{
			return m_data;
		}

		public uint GetSize()
		{
			return (uint)m_data.Length;
		}
	}
}
