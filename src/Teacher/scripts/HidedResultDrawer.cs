/*
 * Replays a DrawHandler into a new offscreen texture of a given size, so the result can be
 * inspected without showing it. Call InitWithDrawHandler first, then DrawWithUsedDrawHandler, then
 * read the texture and the drawn bounds.
 */
using Assets.common.draw;
using UnityEngine;
using Assets.common;

namespace Assets.Teacher.scripts
{
    public  class HidedResultDrawer
    {
		protected Texture2DForMultiThread m_drawingTexture;
		protected TextureDrawer m_drawingTarget;

        public void InitWithDrawHandler(DrawHandler aHandler, int aWidth, int aHeight)
        {
			int width = aWidth;
			int height = aHeight;

			m_drawingTexture = new Texture2DForMultiThread (width, height);
			// The handler is reinitialised before it is wrapped, and the texture is cleared, so
			// the render starts blank.
			aHandler.Reinit ();
			m_drawingTarget = new TextureDrawer(aHandler, m_drawingTexture);
			m_drawingTarget.ClearTexture ();
		}

        public void DrawWithUsedDrawHandler()
        {
			m_drawingTarget.UpdateDrawingTexture ();
		}

		public Texture2DForMultiThread GetResultTexture() 
        {
			return m_drawingTexture;
		}

        public Rect GetRealDrawedBounds()
        {
            // The drawn bounds let callers look only at the region that holds strokes.
            return m_drawingTarget.DrawedBounds;
        }
    }
}
