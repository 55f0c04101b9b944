using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.common.draw
{
	/// <summary>
	/// Replays a DrawHandler's steps into a texture's pixels: colour, width and instrument steps
	/// set the pen; a touch down starts a line, moves and the touch up continue it (lines of the
	/// pen's width), a touch point is a dot, and a clear step wipes the texture. In cycle mode
	/// (the teacher's answer zones) each line is closed back to its start and filled, so a zone is
	/// every pixel inside it. Positions are fractions of the texture, y from the bottom, as the
	/// drawers record them. DrawedBounds is the pixel rect of what was painted since the last clear.
	/// Works on a Texture2D on the main thread, or on a Texture2DForMultiThread's own array from
	/// any thread; it reads the handler through GetFullState, so a handler it draws can be drawn
	/// elsewhere at the same time.
	/// </summary>
	public class TextureDrawer
	{
		/// <summary>
		/// Texture pixels per screen pixel of the draw area.
		/// </summary>
		public const float SCALE_TEXTURE_DRAW_KOEF = 0.5f;

		/// <summary>
		/// Pen width in texture pixels while the handler has set none (width 0).
		/// </summary>
		private const int DEFAULT_WIDTH = 4;

		/// <summary>
		/// A dot is this many pen widths across.
		/// </summary>
		private const int POINT_WIDTH_FACTOR = 3;

		private DrawHandler m_drawHandler;
		private Texture2DForMultiThread m_texture;
		private bool m_cycleMode = false;

		// How far the handler's steps are painted.
		private int m_drawnCount = 0;
		private DrawState m_lastDrawnState = null;

		// The pen while replaying.
		private Color32 m_color;
		private int m_width;
		private bool m_eraser;
		private bool m_lineOpen;
		private Vector2 m_lastPoint;
		private readonly List<Vector2> m_zonePoints = new List<Vector2>();

		// Painted pixels, inclusive; empty while max < min.
		private int m_minX, m_minY, m_maxX, m_maxY;

		public TextureDrawer(DrawHandler aDrawHandler, Texture2D aTexture, bool aWillBeMultiThread)
			: this(aDrawHandler, new Texture2DForMultiThread(aTexture, aWillBeMultiThread))
		{
		}

		public TextureDrawer(DrawHandler aDrawHandler, Texture2DForMultiThread aTexture)
		{
			m_drawHandler = aDrawHandler;
			m_texture = aTexture;
			ResetBounds();
			RestartReplay();
		}

		public Rect DrawedBounds
		{
			get
			{
				if (m_maxX < m_minX || m_maxY < m_minY)
				{
					return new Rect(0, 0, 0, 0);
				}
				return new Rect(m_minX, m_minY, m_maxX - m_minX + 1, m_maxY - m_minY + 1);
			}
		}

		/// <summary>
		/// Draws onto a new texture; the next UpdateDrawingTexture paints every step again.
		/// </summary>
		public void SetTexture(Texture2D aTexture, bool aWillBeMultiThread)
		{
			m_texture = new Texture2DForMultiThread(aTexture, aWillBeMultiThread);
			RestartReplay();
		}

		public void SetCycleMode(bool aCycleMode)
		{
			m_cycleMode = aCycleMode;
		}

		/// <summary>
		/// Makes every pixel transparent; the caller applies the texture.
		/// </summary>
		public void ClearTexture()
		{
			Color32[] pixels = new Color32[m_texture.GetWidth() * m_texture.GetHeight()];
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = DrawColors.TRANSPARENT_COLOR;
			}
			m_texture.SetPixels(pixels);
			ResetBounds();
		}

		/// <summary>
		/// Paints the steps added since the last call and applies the texture when something was
		/// painted. A handler that was emptied since is painted from its first step again.
		/// </summary>
		public void UpdateDrawingTexture()
		{
			List<DrawState> states = m_drawHandler.GetFullState();
			if (m_drawnCount > states.Count || (m_drawnCount > 0 && states[m_drawnCount - 1] != m_lastDrawnState))
			{
				RestartReplay();
			}
			if (m_drawnCount == states.Count)
			{
				return;
			}

			for (int i = m_drawnCount; i < states.Count; i++)
			{
				DrawStep(states[i]);
			}
			m_drawnCount = states.Count;
			m_lastDrawnState = states[states.Count - 1];
			m_texture.Apply();
		}

		/// <summary>
		/// Draws another handler's steps over what the texture holds, and keeps that handler.
		/// </summary>
		public void ChangeAndUpdateDrawHandler(DrawHandler aDrawHandler)
		{
			m_drawHandler = aDrawHandler;
			RestartReplay();
			UpdateDrawingTexture();
		}

		private void RestartReplay()
		{
			m_drawnCount = 0;
			m_lastDrawnState = null;
			m_color = DrawColors.CORRECT_CHECK_COLOR;
			m_width = 0;
			m_eraser = false;
			m_lineOpen = false;
			m_zonePoints.Clear();
		}

		private void DrawStep(DrawState aState)
		{
			if (aState.type == DrawInfo.COLOR_STATE)
			{
				m_color = new Color32(aState.colorR, aState.colorG, aState.colorB, aState.colorA);
			}
			else if (aState.type == DrawInfo.WIDTH_STATE)
			{
				m_width = aState.width;
			}
			else if (aState.type == DrawInfo.INSTRUMENT_PEN_STATE || aState.type == DrawInfo.INSTRUMENT_ERASER_STATE)
			{
				m_eraser = aState.type == DrawInfo.INSTRUMENT_ERASER_STATE;
			}
			else if (aState.type == DrawInfo.CLEAR_ALL_STATE)
			{
				ClearTexture();
				m_lineOpen = false;
				m_zonePoints.Clear();
			}
			else if (aState.type == DrawInfo.POSITION_STATE)
			{
				DrawPosition(aState.clickType,
					new Vector2(aState.x * m_texture.GetWidth(), aState.y * m_texture.GetHeight()));
			}
		}

		private void DrawPosition(byte aClickType, Vector2 aPoint)
		{
			int penWidth = m_width > 0 ? m_width : DEFAULT_WIDTH;
			if (aClickType == DrawInfo.TOUCH_DOWN_STATE)
			{
				m_lineOpen = true;
				m_lastPoint = aPoint;
				m_zonePoints.Clear();
				m_zonePoints.Add(aPoint);
				DrawDisc(aPoint, penWidth / 2);
			}
			else if (aClickType == DrawInfo.TOUCH_MOVE_STATE || aClickType == DrawInfo.TOUCH_UP_STATE)
			{
				// A move or release with no line open (after a dot) draws nothing.
				if (!m_lineOpen)
				{
					return;
				}
				DrawSegment(m_lastPoint, aPoint, penWidth / 2);
				m_lastPoint = aPoint;
				m_zonePoints.Add(aPoint);

				if (aClickType == DrawInfo.TOUCH_UP_STATE)
				{
					m_lineOpen = false;
					if (m_cycleMode)
					{
						DrawSegment(aPoint, m_zonePoints[0], penWidth / 2);
						FillZone(m_zonePoints);
					}
					m_zonePoints.Clear();
				}
			}
			else if (aClickType == DrawInfo.TOUCH_POINT_STATE)
			{
				m_lineOpen = false;
				DrawDisc(aPoint, penWidth * POINT_WIDTH_FACTOR / 2);
			}
		}

		private void DrawSegment(Vector2 aFrom, Vector2 aTo, int aRadius)
		{
			int steps = Mathf.CeilToInt(Math.Max(Mathf.Abs(aTo.x - aFrom.x), Mathf.Abs(aTo.y - aFrom.y)));
			for (int i = 1; i <= steps; i++)
			{
				float t = (float)i / steps;
				DrawDisc(new Vector2(aFrom.x + (aTo.x - aFrom.x) * t, aFrom.y + (aTo.y - aFrom.y) * t), aRadius);
			}
		}

		private void DrawDisc(Vector2 aCenter, int aRadius)
		{
			int cx = Mathf.FloorToInt(aCenter.x);
			int cy = Mathf.FloorToInt(aCenter.y);
			for (int dy = -aRadius; dy <= aRadius; dy++)
			{
				for (int dx = -aRadius; dx <= aRadius; dx++)
				{
					if (dx * dx + dy * dy <= aRadius * aRadius + aRadius)
					{
						PaintPixel(cx + dx, cy + dy);
					}
				}
			}
		}

		/// <summary>
		/// Scanline fill, even-odd: on each row, the pixels whose centres lie between pairs of
		/// crossings of the closed outline.
		/// </summary>
		private void FillZone(List<Vector2> aPoints)
		{
			if (aPoints.Count < 3)
			{
				return;
			}

			float minY = aPoints[0].y;
			float maxY = aPoints[0].y;
			foreach (Vector2 point in aPoints)
			{
				minY = Math.Min(minY, point.y);
				maxY = Math.Max(maxY, point.y);
			}

			List<float> crossings = new List<float>();
			for (int y = Math.Max(0, Mathf.FloorToInt(minY)); y <= Math.Min(m_texture.GetHeight() - 1, Mathf.CeilToInt(maxY)); y++)
			{
				float rowY = y + 0.5f;
				crossings.Clear();
				for (int i = 0; i < aPoints.Count; i++)
				{
					Vector2 a = aPoints[i];
					Vector2 b = aPoints[(i + 1) % aPoints.Count];
					if ((a.y <= rowY && b.y > rowY) || (b.y <= rowY && a.y > rowY))
					{
						crossings.Add(a.x + (rowY - a.y) * (b.x - a.x) / (b.y - a.y));
					}
				}
				crossings.Sort();

				for (int k = 0; k + 1 < crossings.Count; k += 2)
				{
					for (int x = Mathf.CeilToInt(crossings[k] - 0.5f); x <= Mathf.FloorToInt(crossings[k + 1] - 0.5f); x++)
					{
						PaintPixel(x, y);
					}
				}
			}
		}

		private void PaintPixel(int aX, int aY)
		{
			if (aX < 0 || aY < 0 || aX >= m_texture.GetWidth() || aY >= m_texture.GetHeight())
			{
				return;
			}

			if (m_eraser)
			{
				m_texture.SetPixel(aX, aY, DrawColors.TRANSPARENT_COLOR);
				return;
			}

			m_texture.SetPixel(aX, aY, m_color);
			m_minX = Math.Min(m_minX, aX);
			m_minY = Math.Min(m_minY, aY);
			m_maxX = Math.Max(m_maxX, aX);
			m_maxY = Math.Max(m_maxY, aY);
		}

		private void ResetBounds()
		{
			m_minX = int.MaxValue;
			m_minY = int.MaxValue;
			m_maxX = int.MinValue;
			m_maxY = int.MinValue;
		}
	}
}
