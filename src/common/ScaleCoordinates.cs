/*
 * Maps positions, sizes and font sizes laid out for a base design resolution (800x480 by default)
 * onto the actual screen, for GUIStyle, GUIText, GUITexture, Rect and plain integers. InitBalans
 * stores the screen size and two stretch ratios, and the smaller ratio becomes the uniform scale
 * used when proportions are to be kept. Every scaling method reads these cached values instead of
 * the live screen, so after a resize ChangeBalansIfNeeded or SaveScreenSizeIfNeeded must run
 * before scaling. Coordinates are re-anchored to a chosen screen edge or centre, so an element
 * keeps its scaled distance from that edge.
 */
using UnityEngine;

namespace Assets.common
{
	// helper class to change GUIText position, offsets and GUIStyle felds values.
	public class ScaleCoordinates
	{
		// increase this value if the class is used in more than one script.
		public int countScript = 1;

		/// <summary>
		/// Design-time reference width; every width ratio is the real width divided by this, so it
		/// must not be zero.
		/// </summary>
		public int baseScreenWidth = 800;

		public int baseScreenHeight = 480;

		// number of initialisation for every new screen size index changing.
		private int iScript = 0;

		/// <summary>
		/// Screen size from the last InitBalans call; IsNeedBalans compares it with the live
		/// screen, and scaling uses it, not Screen.width.
		/// </summary>
		protected int screenWidth = 800;

		protected int screenHeight = 480;

		// balance coefficients
		protected float m_balansW;

		// balance coefficients
		protected float m_balansH;

		// if you want the game objects to keep the proportions on any screen resolution this coefficient must be used.
		protected float balansByProportion = 1f;

		/// <summary>
		/// Resets the base to 800x480 and takes its ratios from the current Unity screen size.
		/// </summary>
		public ScaleCoordinates()
		{
            baseScreenWidth  = 800;
            baseScreenHeight = 480;

            InitBalans(UnityEngine.Screen.width,	UnityEngine.Screen.height);
		}

		/// <summary>
		/// Lets a caller give both the base and the target size, so the ratios do not depend on the
		/// live screen.
		/// </summary>
		public ScaleCoordinates(int aBaseW, int aBaseH, int aW, int aH)
		{
			baseScreenWidth = aBaseW;
			baseScreenHeight = aBaseH;
			screenWidth = aW;
			screenHeight = aH;

            InitBalans(screenWidth, screenHeight);
        }

		/// <summary>
		/// Created lazily on first access with the parameterless constructor, so its ratios come
		/// from the screen size at that moment.
		/// </summary>
		public static ScaleCoordinates Instance
		{
			get 
			{
				if (instance == null)
				{
					instance = new ScaleCoordinates();
                }

				return instance;
			}
		}

		/// <summary>
		/// Example: base 800x480 on a 1600x1080 screen gives m_balansW 2 and m_balansH 2.25;
		/// scaleProportion lowers both locals to 2, so balansByProportion is 2 and content scaled
		/// by it still fits in both directions.
		/// </summary>
		protected void InitBalans(int aW, int aH)
		{
			screenWidth = aW;
			screenHeight = aH;
			float balansW;
			float balansH;
			balansW = m_balansW = (float)aW / (float)baseScreenWidth;
			balansH = m_balansH = (float)aH / (float)baseScreenHeight;

			// balans by proporsion
			scaleProportion(ref balansW, ref balansH);
			balansByProportion = balansW;
		}

		public bool IsNeedBalans()
		{
			if ((screenWidth != UnityEngine.Screen.width) || (screenHeight != UnityEngine.Screen.height))
				return true;
			return false;
		}

		/// <summary>
		/// The counter is raised on every call, whether or not the ratios were rebuilt;
		/// SaveScreenSizeIfNeeded uses it to run one check after countScript callers have each
		/// called this.
		/// </summary>
		public void ChangeBalansIfNeeded()
		{
			if(IsNeedBalans())
				InitBalans(UnityEngine.Screen.width, UnityEngine.Screen.height);
			iScript++;
		}

		public void SaveScreenSizeIfNeeded()
		{
			// Acts only once the counter equals countScript exactly, then rebuilds the ratios if
			// the screen changed and resets the counter for the next round.
			if (iScript == countScript)
			{
				if (IsNeedBalans())
					InitBalans(UnityEngine.Screen.width, UnityEngine.Screen.height);
				iScript = 0;
			}
		}
		
		/// <summary>
		/// Lowers the larger of the two values to the smaller, in place; equal values stay as they
		/// are.
		/// </summary>
		protected void scaleProportion(ref float balans1, ref float balans2)
		{
			if(balans1 < balans2)
				balans2 = balans1;
			else if(balans2 < balans1)
				balans1 = balans2;
		}

        public float GetScaleByProportion()
        {
            return balansByProportion;
        }

		/// <summary>
		/// A zero size scales the whole offset; otherwise the offset moves by the size's growth.
		/// Example: offset 10, size 100, ratio 1.5 gives 10 + 100 * 0.5 = 60.
		/// </summary>
		private Vector2 GetScaledVector2(Vector2 aPixelOffset, int aW, int aH, float aBalansW, float aBalansH)
		{
			float x = 0f; float y = 0f;
			if (aW == 0)
				x = aPixelOffset.x * aBalansW;
			else x = aPixelOffset.x + aW * (aBalansW - 1f);

			if (aH == 0)
				y = aPixelOffset.y * aBalansH;
			else y = aPixelOffset.y + aH * (aBalansH - 1f);

			return new Vector2( x, y );
		}

		/// <summary>
		/// Turns y into a distance from the top of the base screen, scales it, then measures it
		/// from the bottom of the real screen. Example: base height 480, y 80, ratio 2, screen
		/// height 960: 480 - 80 = 400, 400 * 2 = 800, 960 - 800 = 160.
		/// </summary>
		private Vector2 GetScaledVector2OfPixelInset(Vector2 aPixelOffset, float aBalansW, float aBalansH)
		{
			aPixelOffset.y = baseScreenHeight - aPixelOffset.y; //  GUITexture.pixelInset - screen coordinates y is inverted 
			
			float x = aPixelOffset.x * aBalansW;
			float y = screenHeight - aPixelOffset.y * aBalansH;

			return new Vector2(x, y);
		}

		private Rect GetScaledInset(Rect aPixelInset, bool aProportionSave, ANCHOR anchorX, ANCHOR anchorY)
		{
			Rect r = new Rect(aPixelInset);
			// After this flip, GetScaleRect's BOTTOM and TOP anchors measure from the matching
			// edges of the inset.
			r.y = baseScreenHeight - r.y; //  GUITexture.pixelInset - screen coordinates y is inverted 
			
			GetScaleRect(anchorX, anchorY, ref r, aProportionSave);
			
			r.y = screenHeight - r.y;  // set y start point from top border
			
			return r;
		}

		public void ScaledStyle(GUIStyle style)
		{
			ScaledStyle(style, style.fontSize);
		}

		public void ScaledStyle(GUIStyle style, int aDefaultFontSize)
		{
			ScaledStyle(style, true, 0, 0, aDefaultFontSize);
		}

		public void ScaledStyle(GUIStyle style, int aDefaultFontSize, Vector2 aDefaultContentOffset)
		{
			ScaledStyle(style, true, 0, 0, aDefaultFontSize, aDefaultContentOffset);
		}

		public void ScaledStyle(GUIStyle style, int aW, int aH, int aDefaultFontSize)
		{
			ScaledStyle(style, true, aW, aH, aDefaultFontSize);
		}
		
		public void ScaledStyle(GUIStyle style, int aW, int aH, int aDefaultFontSize, Vector2 aDefaultContentOffset)
		{
			ScaledStyle(style, true, aW, aH, aDefaultFontSize, aDefaultContentOffset );
		}

		public void ScaledStyle(GUIStyle style, bool aProportionSave, int aW, int aH, int aDefaultFontSize)
		{
			ScaledStyle(style, aProportionSave, aW, aH, aDefaultFontSize, Vector2.zero);
		}

		/// <summary>
		/// Sets fontSize from the given default rather than from the style's current size, so
		/// repeated calls do not compound; contentOffset changes only when neither ratio is 1.
		/// </summary>
		public void ScaledStyle(GUIStyle style, bool aProportionSave, int aW, int aH, int aDefaultFontSize, Vector2 aDefaultContentOffset)
		{
			float balansW = (float)screenWidth / (float)baseScreenWidth;
			float balansH = (float)screenHeight / (float)baseScreenHeight;

			if(aProportionSave)
				balansW = balansH = balansByProportion;

			if (balansW != 1f && balansH != 1f) {
				style.contentOffset = GetScaledVector2(aDefaultContentOffset, aW, aH, balansW, balansH);
			}
			
			style.fontSize = aDefaultFontSize;
			if(balansH != 1f)
			{
				// Example: default 20 at ratio 0.5 gives 10; default 12 gives 6, which is raised
				// to 8.
				int fSize = Mathf.FloorToInt(aDefaultFontSize * balansH);
				if (fSize < 8) // minimal font size
					fSize = 8;
				style.fontSize = fSize;
			}
		}
		
		// --------------------  GuiText
		public void ScaleObject(GUIText aGuiText, ANCHOR anchorX, ANCHOR anchorY)
		{
			ScaleObject(aGuiText, false, anchorX, anchorY);
		}
		
		/// <summary>
		/// Reads the current pixelOffset and fontSize and writes back scaled values; fontSize is
		/// multiplied by balansH, whichever mode is used.
		/// </summary>
		public void ScaleObject(GUIText aGuiText, bool aProportionSave, ANCHOR anchorX, ANCHOR anchorY)
		{
			float balansW = (float)screenWidth / (float)baseScreenWidth;
			float balansH = (float)screenHeight / (float)baseScreenHeight;
			
			if (aProportionSave)
				balansW = balansH = balansByProportion;

			if (balansW != 1f && balansH != 1f) {
				aGuiText.pixelOffset = GetScaledVector2OfPixelInset(aGuiText.pixelOffset, balansW, balansH);
			}

			if (balansByProportion != 1f) {
				aGuiText.fontSize = Mathf.RoundToInt(aGuiText.fontSize * balansH);			
			}
		}

		// --------------------  GuiTexture
		public void ScaleObject(GUITexture aGuiTexture, bool aProportionSave, ANCHOR anchorX, ANCHOR anchorY)
		{
			aGuiTexture.pixelInset = GetScaledInset(aGuiTexture.pixelInset, aProportionSave, anchorX, anchorY);
		}
		
		public void ScaleObject(string aName)
		{
			ScaleObject(aName, false, ANCHOR.CENTER, ANCHOR.CENTER );
		}

		public void ScaleObject(string aName, bool aProportionSave)
		{
			ScaleObject(aName, aProportionSave, ANCHOR.CENTER, ANCHOR.CENTER);
		}

		public void ScaleObject(string aName, ANCHOR anchorX, ANCHOR anchorY)
		{
			ScaleObject(aName, false, anchorX, anchorY );
		}

		/// <summary>
		/// Scales a GUITexture and a GUIText on the same object if both are present; anchors
		/// default to CENTER in the shorter overloads.
		/// </summary>
		public void ScaleObject(string aName, bool aProportionSave, ANCHOR anchorX, ANCHOR anchorY)
		{
			GameObject o = GameObject.Find(aName);
			if (o.GetComponent<GUITexture>() != null)
			{
				GUITexture tex = o.GetComponent<GUITexture>();
				if (tex != null)
				{
					ScaleObject(tex, aProportionSave, anchorX, anchorY);
				}
			}
			if (o.GetComponent<GUIText>() != null)
			{
				GUIText text = o.GetComponent<GUIText>();
				if (text != null)
				{
					ScaleObject(text, aProportionSave, anchorX, anchorY);
				}
			}
		}

		// ------------------ x coordinate
		public int GetScaleX(ANCHOR anchor, int aX, ref int aWidth)
		{
			return GetScaleX(anchor, aX, ref aWidth, true, m_balansW);
		}
		
		public int GetScaleX(ANCHOR anchor, int aX)
		{
			int dummyWidth = 0;
			return GetScaleX(anchor, aX, ref dummyWidth, false, m_balansW);
		}

		public int GetScaleX(ANCHOR anchor, int aX, float aBalansWidth)
		{
			int dummyWidth = 0;
			return GetScaleX(anchor, aX, ref dummyWidth, false, aBalansWidth);
		}
		
		public int GetScaleX(ANCHOR anchor, int aX, bool aProportionSave )
		{
			int dummyWidth = 0;
			return GetScaleX(anchor, aX, ref dummyWidth, false, aProportionSave ? balansByProportion : m_balansW);
		}

		/// <summary>
		/// Result is at least 1, so a small width never rounds down to nothing.
		/// </summary>
		public int GetScaleW(int aW, bool aProportionSave = false)
		{
			float w = aW;
			if(aProportionSave)
				w *= balansByProportion;
			else w *= m_balansW;

			int width = Mathf.RoundToInt(w);
			if (width == 0)
				width = 1;

			return width;
		}

		public int GetScaleX(ANCHOR anchor, int aX, ref int aWidth, bool aProportionSave )
		{
			if(aProportionSave)
				return GetScaleX(anchor, aX, ref aWidth, true, balansByProportion);
			return GetScaleX(anchor, aX, ref aWidth, true, m_balansW);
		}
		
		public int GetScaleX(ANCHOR anchor, int aX, ref int aWidth, bool abScaleWidth, bool aProportionSave)
		{
			if(aProportionSave)
				return GetScaleX(anchor, aX, ref aWidth, abScaleWidth, balansByProportion);
			return GetScaleX(anchor, aX, ref aWidth, abScaleWidth, m_balansW);
		}

		public int GetScaleX(ANCHOR anchor, int aX, ref int aWidth, float aBalansWidth)
		{
			return GetScaleX(anchor, aX, ref aWidth, true, aBalansWidth);
		}

		/// <summary>
		/// Returns aX untouched when aBalans is 1, and TOP or BOTTOM leave x alone apart from
		/// rounding. The position is scaled by m_balansW and the width by aBalans. RIGHT example:
		/// base 800, x 700, width 100, screen 1600, both ratios 2: gap to the right edge 800 - 700
		/// - 100 = 0, width 200, result 1600 - 200 - 0 = 1400. CENTER with x 350 gives gap 400 -
		/// 350 - 50 = 0 and result 800 - 0 - 100 = 700.
		/// </summary>
		public int GetScaleX(ANCHOR anchor, int aX, ref int aWidth, bool aScaleWidth, float aBalans)
		{
			if (aBalans == 1f)
				return aX;
			
			float outVal = aX;
			switch (anchor) {
				case ANCHOR.TOP:
				case ANCHOR.BOTTOM:
					break;
				case ANCHOR.LEFT:
					outVal = outVal * m_balansW;
					if (aScaleWidth)
						aWidth = Mathf.RoundToInt(aWidth * aBalans);
					break;
				case ANCHOR.RIGHT:
					float distFromRightBorder = baseScreenWidth - outVal - aWidth;
					distFromRightBorder = distFromRightBorder * m_balansW;
					if (aScaleWidth)
						aWidth = Mathf.RoundToInt(aWidth * aBalans);
					outVal = screenWidth - aWidth - distFromRightBorder;
					break;
				case ANCHOR.CENTER:
					float distFromCenter = baseScreenWidth / 2f - outVal - aWidth / 2f;
					distFromCenter = distFromCenter * m_balansW;
					if (aScaleWidth)
						aWidth = Mathf.RoundToInt(aWidth * aBalans);
					outVal = screenWidth / 2f - distFromCenter - aWidth / 2f;
					break;
			}
			
			return Mathf.RoundToInt(outVal);
		}

		// ----------------- y coordinate
		public int GetScaleY(ANCHOR anchor, int aY, ref int aHeight )
		{
			return GetScaleY(anchor, aY, ref aHeight, true, m_balansH);
		}
		
		public int GetScaleY(ANCHOR anchor, int aY)
		{
			int dummyHeight = 0;
			return GetScaleY(anchor, aY, ref dummyHeight, false, m_balansH);
		}

		public int GetScaleY(ANCHOR anchor, int aY, bool aProportionSave)
		{
			int dummyHeight = 0;
			return GetScaleY(anchor, aY, ref dummyHeight, false, aProportionSave ? balansByProportion : m_balansH);
		}

		/// <summary>
		/// Result is at least 1, matching GetScaleW.
		/// </summary>
		public int GetScaleH(int aH, bool aProportionSave = false)
		{
			float h = aH;
			if(aProportionSave)
				h *= balansByProportion;
			else h *= m_balansH;

			int height = Mathf.RoundToInt(h);
			if (height == 0)
				height = 1;

			return height;
		}

		public int GetScaleY(ANCHOR anchor, int aY, float aBalansHeight)
		{
			int dummyHeight = 0;
			return GetScaleY(anchor, aY, ref dummyHeight, false, aBalansHeight);
		}

		public int GetScaleY(ANCHOR anchor, int aY, ref int aHeight, bool aProportionSave)
		{
			if(aProportionSave)
				return GetScaleY( anchor, aY, ref aHeight, true, balansByProportion);
			return GetScaleY( anchor, aY, ref aHeight, true, m_balansH);
		}

		public int GetScaleY(ANCHOR anchor, int aY, ref int aHeight, bool abScaleHeight, bool aProportionSave)
		{
			if(aProportionSave)
				return GetScaleY( anchor, aY, ref aHeight, abScaleHeight, balansByProportion);
			return GetScaleY( anchor, aY, ref aHeight, abScaleHeight, m_balansH);
		}

		public int GetScaleY(ANCHOR anchor, int aY, ref int aHeight, float aBalansHeight)
		{
			return GetScaleY(anchor, aY, ref aHeight, true, aBalansHeight);
		}

		/// <summary>
		/// Mirrors GetScaleX on the vertical axis: LEFT and RIGHT leave y alone, BOTTOM keeps the
		/// scaled gap to base height, and CENTER keeps the scaled gap to the middle. The position
		/// uses m_balansH and the height uses aBalans.
		/// </summary>
		public int GetScaleY(ANCHOR anchor, int aY, ref int aHeight, bool aScaleHeight, float aBalans)
		{
			if (aBalans == 1f)
				return aY;

			float outVal = aY;
			switch (anchor) {
				case ANCHOR.LEFT:
				case ANCHOR.RIGHT:
					break;
				case ANCHOR.TOP:
					outVal = outVal * m_balansH;
					if (aScaleHeight)
						aHeight = Mathf.RoundToInt(aHeight * aBalans);
					break;
				case ANCHOR.BOTTOM:
					float distFromBottom = baseScreenHeight - outVal - aHeight;
					distFromBottom = distFromBottom * m_balansH;
					if (aScaleHeight)
						aHeight = Mathf.RoundToInt(aHeight * aBalans);
					outVal = screenHeight - aHeight - distFromBottom;
					break;
				case ANCHOR.CENTER:
					float distFromCenter = baseScreenHeight / 2f - outVal - aHeight / 2f;
					distFromCenter = distFromCenter * m_balansH;
					if (aScaleHeight)
						aHeight = Mathf.RoundToInt(aHeight * aBalans);
					outVal = screenHeight / 2f - distFromCenter - aHeight / 2f;
					break;
			}
			return Mathf.RoundToInt(outVal);
		}
		
		public void GetScaleRect(ANCHOR anchorX, ANCHOR anchorY, ref Rect aRect)
		{
			GetScaleRect(anchorX, anchorY, ref aRect, false);
		}

		/// <summary>
		/// Fractional parts of the rectangle are dropped to int before scaling. Each axis is
		/// processed only if proportions are kept or its ratio differs from 1.
		/// </summary>
		public void GetScaleRect(ANCHOR anchorX, ANCHOR anchorY, ref Rect aRect, bool aProportionSave)
		{
			int aW = (int)aRect.width;
			int aH = (int)aRect.height;

			// balansByProportion - for corrent scasle textures with proportions save
			float balansW = m_balansW;
			float balansH = m_balansH;
			
			if(aProportionSave)
			{
				balansW = balansH = balansByProportion;
			}
			
			if(aProportionSave || balansW != 1f)
			{
				aRect.x = (float)GetScaleX(anchorX, (int)aRect.x, ref aW, true, balansW);
				
				// A rectangle as wide as the base screen is treated as full width and stretched to
				// the real screen width, not to the scaled width.
				if(aRect.width == baseScreenWidth) // for fill scale
					aRect.width = (float)screenWidth;
				else aRect.width = (float)aW;
			}
			
			if(aProportionSave || balansH != 1f)
			{
				aRect.y = (float)GetScaleY(anchorY, (int)aRect.y, ref aH, true, balansH);
				
				if(aRect.height == baseScreenHeight) // for fill scale
					aRect.height = (float)screenHeight;
				else aRect.height = (float)aH;
			}
		}

		// with proporsion save
		public void InscribeToScreen(ref int aWidth, ref int aHeight)
		{
			InscribeToScreen(ref aWidth, ref aHeight, true);
		}

		public void InscribeToScreen(ref int aWidth, ref int aHeight, bool aProportionSave)
		{
			InscribeToScreen(screenWidth, screenHeight, ref aWidth, ref aHeight, aProportionSave );
		}

		public void InscribeToScreen(int aScreenWidth, int aScreenHeight, ref int aWidth, ref int aHeight)
		{
			InscribeToScreen(aScreenWidth, aScreenHeight, ref aWidth, ref aHeight, false);
		}

		/// <summary>
		/// Fits a size into the given screen. Proportional example: screen 800x480, size 400x400
		/// gives ratios 2 and 1.2; height becomes 480 and width 400 * 1.2 = 480. Without
		/// proportions each side is stretched to the screen, here 800x480.
		/// </summary>
		public void InscribeToScreen(int aScreenWidth, int aScreenHeight, ref int aWidth, ref int aHeight, bool aProportionSave)
		{
			float balansWidht = (float)aScreenWidth / (float)aWidth;
			float balansHight = (float)aScreenHeight / (float)aHeight;
			
			if (aProportionSave)
			{
				if (balansWidht > balansHight)
				{
					balansWidht = balansHight;
					aHeight = aScreenHeight;
					aWidth = Mathf.RoundToInt(aWidth * balansWidht);
				}
				else
				{
					// Equal ratios land here too, and the size fills the screen.
					balansHight = balansWidht;
					aWidth = aScreenWidth;
					aHeight = Mathf.RoundToInt(aHeight * balansHight);
				}
			}
			else
			{
				aWidth = Mathf.RoundToInt(aWidth * balansWidht);
				aHeight = Mathf.RoundToInt(aHeight * balansHight);
			}
		}

		static ScaleCoordinates instance = null;
	}
}
