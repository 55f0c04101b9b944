namespace Assets.common
{
	/// <summary>
	/// Answers a popup offers, passed as its button count (PopupWndBase.SetParams). OK alone is a
	/// notice with no button, which the screen closes itself; OK | CANCEL gives the two buttons,
	/// Yes and No.
	/// </summary>
	public static class ANSWER
	{
		public const byte OK = 0;
		public const byte CANCEL = 2;
	}
}
