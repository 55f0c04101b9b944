using UnityEngine;

namespace Assets.common.draw
{
	/// <summary>
	/// A finger or mouse pen on the slide (the teacher's "touchForCheckDraw", the base of the
	/// student's and the teacher's pens). Strokes go into the DrawHandler and are painted each
	/// Update by BaseTouchDrawer; this class sets the canvas up.
	/// </summary>
	public class TouchDrawer : BaseTouchDrawer
	{
		protected virtual void Start()
		{
			// As in TeachDrawer: input stays off until the screen enables the pen, and the new
			// texture starts blank.
			SetEnabled(false);

			InitTextureAndTarget();

			m_drawingTarget.ClearTexture();
			m_drawingTexture.Apply();
		}
	}
}
