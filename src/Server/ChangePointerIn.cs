namespace Assets.Server
{
	/// <summary>
	/// IN_CHANGE_POINTER: the teacher's pointer, as TestsSession.SendChangePointer writes it:
	/// visibility, then x and y as fractions of the slide area (y bottom-up).
	/// </summary>
	public class ChangePointerIn : PacketIn
	{
		private bool m_isVisible;
		private float m_x;
		private float m_y;

		public ChangePointerIn(byte[] aData, int aDataOffset, int aDataSize)
			: base(aData, aDataOffset, aDataSize)
		{
		}

		public override bool Analyse()
		{
			if (!data.Read(ref m_isVisible)) return false;
			if (!data.Read(ref m_x)) return false;
			if (!data.Read(ref m_y)) return false;
			return EndOfData();
		}

		public bool IsVisible()
		{
			return m_isVisible;
		}

		public float GetX()
		{
			return m_x;
		}

		public float GetY()
		{
			return m_y;
		}
	}
}
