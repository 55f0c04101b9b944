/*
 * Gives drawing code one pixel interface over either a live Texture2D or a bare Color32 array that
 * needs no Unity texture calls. The choice is fixed at construction in m_mainThreadUse: the size
 * constructor and the copying constructor use the array, while passing false keeps the texture
 * itself. Every accessor branches on that flag, and the array is row-major, indexed y*width+x.
 */
using System;
using UnityEngine;

namespace Assets.common.draw {
	public class Texture2DForMultiThread {

		private Color32[] m_textureColors;
		private int m_width;
		private int m_height;

		private Texture2D m_mainThreadTex;

		private bool m_mainThreadUse;

		public Texture2DForMultiThread(int aWidth, int aHeight) {
			// Starts all zero, so every pixel is transparent black.
			m_textureColors = new Color32[aWidth * aHeight];
			m_width = aWidth;
			m_height = aHeight;

			m_mainThreadUse = false;
		}

		public Texture2DForMultiThread(Texture2D aTexture, bool aWillBeMultiThread) {
			if (aWillBeMultiThread) {
				// GetPixels32 returns a copy, so later edits to the texture are not seen here.
				m_textureColors = aTexture.GetPixels32();
				m_width = aTexture.width;
				m_height = aTexture.height;

				m_mainThreadUse = false;
			} else {
				m_mainThreadTex = aTexture;

				m_mainThreadUse = true;
			}
		}

		public int GetWidth() {
			if (m_mainThreadUse) {
				return m_mainThreadTex.width;
			}

			return m_width;
		}

		public int GetHeight() {
			if (m_mainThreadUse) {
				return m_mainThreadTex.height;
			}

			return m_height;
		}

		public void SetPixel(int aX, int aY, Color32 aColor) {
			if (m_mainThreadUse) {
				m_mainThreadTex.SetPixel(aX, aY, aColor);
			} else {
				try {
					// On a 4-wide image, (1,2) lands at 4*2+1 = 9; any exception is only logged.
					m_textureColors[m_width * aY + aX] = aColor;
				} catch (Exception aE) {
					Debug.Log(aE);
				}
			}
		}

		public void SetPixels(Color32[] aColors) {
            if (m_mainThreadUse) {
                m_mainThreadTex.SetPixels32(aColors);
            } else {
                // Stores the caller's array itself, not a copy.
                m_textureColors = aColors;
            }
        }

		public Color32[] GetPixels() {
			if (m_mainThreadUse) {
				return m_mainThreadTex.GetPixels32();
			} else {
				return m_textureColors;
			}
		}

		public Color32 GetPixel(int aX, int aY) {
			if (m_mainThreadUse) {
				return m_mainThreadTex.GetPixel(aX, aY);
			} else {
				return m_textureColors[aY * m_width + aX];
			}
		}

		/// <summary>
		/// Copies a block row by row into a packed array; with aX=1, aY=2 and a 2x2 block on a
		/// 4-wide image it reads indices 9, 10, 13 and 14.
		/// </summary>
		public Color32[] GetPixels(int aX, int aY, int aWidth, int aHeight) {
			Color32[] aPixels = new Color32[aWidth * aHeight];

			if (m_mainThreadUse) {
				Color32[] aTexturePixels = m_mainThreadTex.GetPixels32();
				int aPixelsIterator = 0;
				int aTexIterIndex = aY;
				for (int aIHeight = 0; aIHeight < aHeight; aIHeight++) {
					int aStepIndex = aX;
					for (int aIWidth = 0; aIWidth < aWidth; aIWidth++) {
						aPixels[aPixelsIterator] = aTexturePixels[aTexIterIndex * m_mainThreadTex.width + aStepIndex];
						++aPixelsIterator;
						++aStepIndex;
					}
					++aTexIterIndex;
				}
				return aPixels;
			}


			int aPixelsIterator1 = 0;
			int aTexIterIndex1 = aY;
			for (int aIHeight = 0; aIHeight < aHeight; aIHeight++) {
				int aStepIndex = aX;
				for (int aIWidth = 0; aIWidth < aWidth; aIWidth++) {
					aPixels[aPixelsIterator1] = m_textureColors[aTexIterIndex1 * m_width + aStepIndex];
					++aPixelsIterator1;
					++aStepIndex;
				}
				++aTexIterIndex1;
			}
			return aPixels;
		}

		public void Apply() {
			// Array mode has nothing to upload.
			if (m_mainThreadUse) {
				m_mainThreadTex.Apply();
			}
		}
	}
}
