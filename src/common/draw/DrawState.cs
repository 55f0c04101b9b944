/*
 * Plain record of one drawing step: type code, position, RGBA color and width.
 */
namespace Assets.common.draw {
	public class DrawState {
		public byte type;
		public byte clickType;

		public float x;
		public float y;

		public byte colorR;
		public byte colorG;
		public byte colorB;
		public byte colorA;

		public byte width;

	}
}
