/*
 * Adds the button area to the base popup. Initialize places caption and text rectangles
 * differently in student and other modes. When buttons are requested, it splits the window at
 * popupWndLineY into a background above a horizontal line and one or two button cells below it.
 * popupWndFunc draws that background and line, then the buttons, then the base caption and text.
 * While a popup with buttons is drawn, it registers the Android back-button action on presentation
 * and clears it before calling a button's handler.
 */
using UnityEngine;

namespace Assets.common
{
	public  class PopupWnd : PopupWndBase
	{
		public PopupWnd()
		{
           
		} //constructor PopupWnd


        protected override ScaleCoordinates Initialize()
		{
			// The base call positions popupWndRect and scales the label styles, and the rectangles
			// below depend on it.
			ScaleCoordinates sc = base.Initialize();
			if(Teacher.scripts.presentation.IsStudent())
			{
                popupWndLabelRect = new Rect(popupWndWidth * 0.12f, 96, popupWndWidth * 0.76f, 110);
                popupWndLabelRectNoTitle = new Rect(popupWndWidth * 0.02f, 60, popupWndWidth * 0.96f, 100);
				popupWndCaptionRect = new Rect(popupWndWidth * 0.02f, 35, popupWndWidth * 0.96f, 60);
			}
			else
			{
                popupWndLabelRect = new Rect(popupWndWidth * 0.16f, 76, popupWndWidth * 0.68f, 100);
                popupWndLabelRectNoTitle = new Rect(popupWndWidth * 0.02f, 60, popupWndWidth * 0.96f, 100);
				popupWndCaptionRect = new Rect(popupWndWidth * 0.02f, 30, popupWndWidth * 0.96f, 60);
			}
			// The caption is anchored to the top, while both text rectangles are centre-anchored.
			sc.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref popupWndCaptionRect, true);
            sc.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref popupWndLabelRect, true);
            sc.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref popupWndLabelRectNoTitle, true);
			
			if(countBtn > 0)
			{
                //--- стили элементов -----------------
                sc.ScaledStyle(popupWndPart1Skin.button, fontSizeButton);
                //-------------------------------------
				popupWndFonRect = new Rect(0, 0, popupWndWidth, popupWndLineY);
				popupWndHLineRect = new Rect(0, popupWndLineY, popupWndWidth, 2);
				sc.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref popupWndHLineRect);
				// Scaling can shrink the 2-unit line below 2 pixels, so it is clamped to at least
				// 2.
				if(popupWndHLineRect.height < 2) popupWndHLineRect.height = 2;

				if(countBtn == 2)   // две кнопки
				{
					// The vertical divider starts at popupWndBtnWidth, so the no button gets the
					// left cell and yes the right; a 460-wide popup with two buttons gives a width
					// of 229 from SetParams.
					popupWndVLineRect = new Rect(popupWndBtnWidth, popupWndLineY + 2, 2, popupWndHeight - popupWndLineY - 2);
					sc.GetScaleRect(ANCHOR.CENTER, ANCHOR.BOTTOM, ref popupWndVLineRect);
					if(popupWndVLineRect.width < 2) popupWndVLineRect.width = 2;
					
					// Recomputed from the scaled window so the divider reaches the window's bottom
					// edge.
					popupWndVLineRect.height = popupWndRect.height - popupWndVLineRect.y;
					
					// The yes cell spans from just right of the divider to the window's right
					// edge, and from below the horizontal line to the bottom.
					popupWndYesBtnRect = new Rect(popupWndVLineRect.x + popupWndVLineRect.width,
						popupWndHLineRect.height +popupWndHLineRect.y, 
						popupWndRect.width - popupWndVLineRect.x - popupWndVLineRect.width, 
						popupWndRect.height - popupWndHLineRect.height - popupWndHLineRect.y);
					
					popupWndNoBtnRect = new Rect(0,
						popupWndHLineRect.height +popupWndHLineRect.y, 
						popupWndVLineRect.x, 
						popupWndRect.height - popupWndHLineRect.height - popupWndHLineRect.y);
				}
				else
				{
					// With a single button, the yes cell takes the full width below the line.
					popupWndYesBtnRect = new Rect(0,
						popupWndHLineRect.height +popupWndHLineRect.y, 
						popupWndHLineRect.width, 
						popupWndRect.height - popupWndHLineRect.height - popupWndHLineRect.y);
				}
				
			}
			else
			{
				popupWndFonRect = new Rect(0, 0, popupWndWidth, popupWndHeight);
			}
			sc.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref popupWndFonRect);
			// When a line was laid out, the background stops at it so it does not cover the
			// buttons; with no line, y stays 0 and the full scaled height is kept.
			if(popupWndHLineRect.y > 0)
				popupWndFonRect.height = popupWndHLineRect.y;
			return sc;			
		} //Initialize
		

		protected override void popupWndFunc(int id)
		{
			if(countBtn > 0)
			{
				GUI.Box(popupWndFonRect, string.Empty, popupWndPart2Skin.box);
				GUI.Box(popupWndHLineRect, string.Empty, popupWndPart1Skin.box);
			} 

			if(countBtn == 1)
			{
				// Re-registered on every draw, so the back button acts as yes for a single-button
				// popup; with two buttons it acts as no instead.
				Teacher.scripts.presentation.androidBackButtonPopupWndAction = buttonYesFunc;

                if (GUI.Button(popupWndYesBtnRect, btnYesText, popupWndPart1Skin.button))
                {
                    // Cleared before the handler runs; if the popup stays open, the next draw
                    // registers it again.
                    Teacher.scripts.presentation.androidBackButtonPopupWndAction = null;
                    buttonYesFunc();
                }
			}
			else if(countBtn == 2)
			{
				Teacher.scripts.presentation.androidBackButtonPopupWndAction = buttonNoFunc;
				GUI.Box(popupWndVLineRect, string.Empty, popupWndPart1Skin.box);
				if(GUI.Button(popupWndYesBtnRect, btnYesText, popupWndPart1Skin.button))
                {
                    Teacher.scripts.presentation.androidBackButtonPopupWndAction = null;
		            buttonYesFunc();
                }

				if(GUI.Button(popupWndNoBtnRect, btnNoText, popupWndPart1Skin.button))
                {
                    Teacher.scripts.presentation.androidBackButtonPopupWndAction = null;
					buttonNoFunc();
                }
			}
			else
			{
				GUI.Box(popupWndFonRect, string.Empty, popupWndPart2Skin.box);
			}
			
			// The caption and text are drawn last, on top of the background boxes.
			base.popupWndFunc(id);
		}
	} //class PopupWnd
} // namespace Assets.common
