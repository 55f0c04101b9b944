using System;
using UnityEngine;

namespace Assets.common.draw
{
	/// <summary>
	/// Lines for OnGUI, in GUI coordinates (origin at the top left): a white 1x1 texture stretched
	/// over the line's rect and tinted with GUI.color.
	/// </summary>
	public static class Drawing
	{
		private static Texture2D m_lineTexture = null;

		/// <summary>
		/// A line of any direction: the rect is laid along the x axis from aPointA and turned
		/// about aPointA through GUI.matrix.
		/// </summary>
		public static void DrawLine(Vector2 aPointA, Vector2 aPointB, Color aColor, float aWidth)
		{
			float dx = aPointB.x - aPointA.x;
			float dy = aPointB.y - aPointA.y;
			float angle = (float)(Math.Atan2(dy, dx) * 180.0 / Math.PI);

			Matrix4x4 savedMatrix = GUI.matrix;
			Color savedColor = GUI.color;
			GUI.color = aColor;
			GUIUtility.RotateAroundPivot(angle, aPointA);
			GUI.DrawTexture(new Rect(aPointA.x, aPointA.y - aWidth / 2, Vector2.Distance(aPointA, aPointB), aWidth), GetLineTexture());
			GUI.matrix = savedMatrix;
			GUI.color = savedColor;
		}

		/// <summary>
		/// A cheaper line with no rotation: the box that spans both points, at least aWidth thick,
		/// which is the line itself when it is horizontal or vertical.
		/// </summary>
		public static void DrawLineSimple(Vector2 aPointA, Vector2 aPointB, Color32 aColor, int aWidth)
		{
			float x = Math.Min(aPointA.x, aPointB.x);
			float y = Math.Min(aPointA.y, aPointB.y);
			float width = Math.Max(Mathf.Abs(aPointB.x - aPointA.x), aWidth);
			float height = Math.Max(Mathf.Abs(aPointB.y - aPointA.y), aWidth);

			Color savedColor = GUI.color;
			GUI.color = aColor;
			GUI.DrawTexture(new Rect(x, y, width, height), GetLineTexture());
			GUI.color = savedColor;
		}

		private static Texture2D GetLineTexture()
		{
			if (m_lineTexture == null)
			{
				m_lineTexture = GlobalManager.MakeTex(1, 1, new Color32(255, 255, 255, 255));
			}
			return m_lineTexture;
		}
	}
}
