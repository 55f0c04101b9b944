using System;
using UnityEngine;

namespace Assets.common.draw
{
	/// <summary>
	/// The geometry of the slide area, shared by the slide images, the drawers and the pointers.
	/// The screen area is the part of the screen the role leaves for the slide; the inscribed rect
	/// is the slide fitted into it. Both are in pixels with the origin at the bottom left, as
	/// Input.mousePosition and GUITexture.pixelInset use. Until InitParameters is called the area
	/// is the whole screen.
	/// </summary>
	public class DrawSizeShared
	{
		private static DrawSizeShared instance = null;

		/// <summary>
		/// Raised, on the main thread, when the inscribed rect changes.
		/// </summary>
		public EventHandler evOnChangeInscribeRect;

		private float m_screenX;
		private float m_screenY;
		private float m_screenWidth;
		private float m_screenHeight;

		private int m_x;
		private int m_y;
		private int m_width;
		private int m_height;

		private DrawSizeShared()
		{
			SetScreenArea(0f, 0f, 1f, 1f);
		}

		public static DrawSizeShared Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new DrawSizeShared();
				}
				return instance;
			}
		}

		/// <summary>
		/// Sets the area from fractions of the screen, measured from its top left as GUI rects are
		/// (left, top, right, bottom), and inscribes the whole area. The fractions already follow
		/// the screen size, so the ScaleCoordinates is not needed for them.
		/// </summary>
		public void InitParameters(float aLeft, float aTop, float aRight, float aBottom, ScaleCoordinates aScale)
		{
			SetScreenArea(aLeft, aTop, aRight, aBottom);
		}

		/// <summary>
		/// Fits an aWidth x aHeight slide into the area, centred, keeping its proportions when
		/// aKeepAspect is set (a slide of unknown size fills the area), and makes that rect the
		/// inscribed one.
		/// </summary>
		public Rect InscribeToScreen(int aWidth, int aHeight, bool aKeepAspect)
		{
			float width = m_screenWidth;
			float height = m_screenHeight;
			if (aKeepAspect && aWidth > 0 && aHeight > 0)
			{
				float scale = Math.Min(m_screenWidth / aWidth, m_screenHeight / aHeight);
				width = aWidth * scale;
				height = aHeight * scale;
			}

			SetInscribeRect(
				Mathf.RoundToInt(m_screenX + (m_screenWidth - width) / 2),
				Mathf.RoundToInt(m_screenY + (m_screenHeight - height) / 2),
				Mathf.RoundToInt(width),
				Mathf.RoundToInt(height));
			return new Rect(m_x, m_y, m_width, m_height);
		}

		public int GetX()
		{
			return m_x;
		}

		public int GetY()
		{
			return m_y;
		}

		public int GetWidth()
		{
			return m_width;
		}

		public int GetHeight()
		{
			return m_height;
		}

		public float GetScreenX()
		{
			return m_screenX;
		}

		public float GetScreenY()
		{
			return m_screenY;
		}

		public float GetScreenWidth()
		{
			return m_screenWidth;
		}

		public float GetScreenHeight()
		{
			return m_screenHeight;
		}

		private void SetScreenArea(float aLeft, float aTop, float aRight, float aBottom)
		{
			m_screenX = aLeft * Screen.width;
			m_screenWidth = (aRight - aLeft) * Screen.width;
			// The bottom fraction, counted from the top, gives the distance from the bottom edge.
			m_screenY = (1f - aBottom) * Screen.height;
			m_screenHeight = (aBottom - aTop) * Screen.height;

			SetInscribeRect(Mathf.RoundToInt(m_screenX), Mathf.RoundToInt(m_screenY),
				Mathf.RoundToInt(m_screenWidth), Mathf.RoundToInt(m_screenHeight));
		}

		private void SetInscribeRect(int aX, int aY, int aWidth, int aHeight)
		{
			if (aX == m_x && aY == m_y && aWidth == m_width && aHeight == m_height)
			{
				return;
			}

			m_x = aX;
			m_y = aY;
			m_width = aWidth;
			m_height = aHeight;

			if (evOnChangeInscribeRect != null)
			{
				evOnChangeInscribeRect(this, EventArgs.Empty);
			}
		}
	}
}
