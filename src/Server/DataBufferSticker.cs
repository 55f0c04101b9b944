namespace Assets.Server
{
	/// <summary>
	/// The sticker part of DataBuffer, kept apart because StickerInfo holds engine types and the
	/// server stand-in links DataBuffer.cs without the engine.
	/// </summary>
	public partial class DataBuffer
	{
		/// <summary>
		/// Writes the fields in the order StickerIn.Analyse reads them.
		/// </summary>
		public void AddStickerInfo(Assets.common.BaseSticker.StickerInfo info)
		{
			AddUnicode(info.stickerId);
			Add(info.isStudent);
			Add(info.isEdited);
			Add(info.isOverlapping);
			AddUnicode(info.text);
			AddUnicode(info.author);
			Add(info.pos.x);
			Add(info.pos.y);
			Add(info.pos.z);
			Add(info.color.r);
			Add(info.color.g);
			Add(info.color.b);
			Add(info.color.a);
		}
	}
}
