/*
 * Provides the shared state and behaviour of the popup dialogs: geometry, skins, texts, button
 * count and handlers that subclasses draw with. Construction loads the skins and font sizes for
 * the current mode and registers the popup with CWindowManager under a new window ID. A SetParams
 * overload must then be called. Every overload ends in the eleven-argument one, which stores size,
 * translated texts and callbacks and runs the virtual Initialize to lay out the rectangles. After
 * Show, the owner calls OnGUI on each GUI pass; the yes and no handlers hide the popup and call
 * the stored Action or, failing that, the event.
 */
using UnityEngine;
using System;
using System.Collections;
using Assets.common.draw;

namespace Assets.common
{
	public class PopupWndBase
	{
		protected int popupWndWidth;
		protected int popupWndHeight;
		protected int popupWndBtnWidth;
		protected int popupWndBtnHeight;
		protected int popupWndBtnGap = 2;
		/// <summary>
		/// Y of the separator between content and buttons, in unscaled popup units; SetParams
		/// replaces it only with positive values.
		/// </summary>
		protected int popupWndLineY = 240;
		protected bool bWndVisible;
		/// <summary>
		/// Applied to GUI.depth by ShowFon for popups with buttons; in Unity a lower depth draws in
		/// front.
		/// </summary>
		protected int depth = -1000;

		protected Rect popupWndRect;
		protected Rect popupWndLabelRect;
        protected Rect popupWndLabelRectNoTitle;
		protected Rect popupWndCaptionRect;
		protected Rect popupWndYesBtnRect;
		protected Rect popupWndNoBtnRect;
		protected Rect popupWndHLineRect;
		protected Rect popupWndVLineRect;
		protected Rect popupWndFonRect;

		protected GUISkin popupWndPart1Skin;
		protected GUISkin popupWndPart2Skin;
		public GUISkin disabledWndSkin;
		
		protected string caption = string.Empty;
		protected string text = string.Empty;
        protected int fontSizeCapt;
        protected int fontSizeText;
		protected int fontSizeTextField;
        protected int fontSizeButton;

		protected bool bShowFon = true;

		/// <summary>
		/// rectZastavka is the area ShowFon dims: the whole screen plus a margin for popups with
		/// buttons, or a 3-unit frame around the window otherwise.
		/// </summary>
		protected Rect rectZastavka;
		
		protected ScaleCoordinates scl;
		
		protected byte countBtn;
		protected ArrayList buttonsText;
		
		protected Action functionByYes;
		protected Action functionByNo;

		protected string btnYesText;
		protected string btnNoText;
		
		//-- events on wnd buttons ---
		public EventHandler evOnYes;
		public EventHandler evOnNo;

		/// <summary>
		/// Passed to evOnYes and evOnNo; when it holds an empty string, buttonYesFunc ignores the
		/// press.
		/// </summary>
		protected object sender;

		private int m_wndID = 1;

		public PopupWndBase()
		{
			// InitStyle is virtual and runs from the constructor, so an override runs before the
			// derived constructor body.
			InitStyle();
			
			// Each popup gets its own ID so that windows from different popups are kept apart by
			// GUI.Window.
			m_wndID = CWindowManager.GetInstance().GetNextWndID();
			
			CWindowManager.GetInstance().AddWnd(this);
		} //constructor PopupWndBase

		protected virtual void InitStyle()
		{
			disabledWndSkin = Resources.Load<GUISkin>("common/skins/GUISkinDisWnd");
			if(Teacher.scripts.presentation.IsStudent())
			{
				popupWndPart1Skin = Resources.Load<GUISkin>("common/skins/GUISkinPopupWndPart1");
				popupWndPart2Skin = Resources.Load<GUISkin>("common/skins/GUISkinPopupWndPart2");
				
                fontSizeCapt = 45;
                fontSizeText = 40;
                fontSizeTextField = 27;
                fontSizeButton = 40;
			}
			else
			{
				popupWndPart1Skin = Resources.Load<GUISkin>("common/skins/GUISkinPopupEditWndPart1");
				popupWndPart2Skin = Resources.Load<GUISkin>("common/skins/GUISkinPopupEditWndPart2");
				
                fontSizeCapt = 32;
                fontSizeText = 28;
                fontSizeTextField = 19;
                fontSizeButton = 28;
			}
		}

		public void SetTextSize(int aFontSize)
		{
			fontSizeText = aFontSize;
		}

		public void SetParams(ScaleCoordinates aSc, 
							int aW, int aH, 
							string aCaption, string aText,
							int aLineY, byte aCountBtn, 
							Action aFunctionByYes, Action aFunctionByNo)
		{
			SetParams(aSc, aW, aH, aCaption, aText, aLineY, aCountBtn, aFunctionByYes, aFunctionByNo, null, null);
		}

		/// <summary>
		/// Picks a preset size and separator for student, teacher or other mode; the teacher preset
		/// is 460 by 230 with the line at 168, which leaves 230 - 168 - 2 = 60 for the buttons.
		/// </summary>
		public void SetParams(ScaleCoordinates aSc, string aCaption, string aText, byte aCountBtn, Action aFunctionByYes)
		{
			int popupW = 0;
			int popupH = 0;
			int popupSep = 0;
			if(Teacher.scripts.presentation.IsStudent())
			{
				popupW = 664;
				popupH = 330;
				popupSep = 241;
			}
			else if(Teacher.scripts.presentation.IsTeacher())
			{
				popupW = 460;
				popupH = 230;
				popupSep = 168;
			}
			else
			{
				popupW = 407;
				popupH = 158;
				popupSep = 112;
			}
			SetParams(aSc, popupW, popupH, aCaption, aText, popupSep, aCountBtn, aFunctionByYes, null, null, null);
		}

		public void SetParams(ScaleCoordinates aSc, 
							int aW, int aH, 
							string aCaption, string aText,
							int aLineY, byte aCountBtn, 
							Action aFunctionByYes)
		{
			SetParams(aSc, aW, aH, aCaption, aText, aLineY, aCountBtn, aFunctionByYes, null, null, null);
		}


		public void SetParams(ScaleCoordinates aSc, 
							int aW, int aH, 
							string aCaption, string aText,
							int aLineY, byte aCountBtn, 
							Action aFunctionByYes,
							string aBtnYesText)
		{
			// Defaults the yes label to Cancel instead of OK when none is given.
			if(aBtnYesText != null && aBtnYesText != string.Empty)
			{
				btnYesText = Translate.Instance.T(aBtnYesText);
			} else {
				btnYesText = Translate.Instance.T("Cancel");
			}
			SetParams(aSc, aW, aH, aCaption, aText, aLineY, aCountBtn, aFunctionByYes, null, btnYesText, null);
		}
							
		public void SetParams(ScaleCoordinates aSc, 
							int aW, int aH, 
							string aCaption, string aText,
							int aLineY, byte aCountBtn, 
							Action aFunctionByYes, Action aFunctionByNo, 
							string aBtnYesText, string aBtnNoText)
		{
			scl = aSc;
			popupWndWidth = aW;
			popupWndHeight = aH;
			countBtn = aCountBtn;

			// A null or empty caption or text leaves the earlier value in place, so a reused popup
			// keeps its previous strings.
			if(aCaption != null && aCaption != string.Empty) 
				caption = Translate.Instance.T(aCaption);
				
			if(aText != null && aText != string.Empty) 
				text = Translate.Instance.T(aText);

			if(aLineY > 0) 
				popupWndLineY = aLineY;

			if(countBtn > 0 && !Teacher.scripts.presentation.IsProjector())   // для проектора вообще кнопки на этих диалогах не нужны
			{
				// Splits the width evenly across the buttons, less one when there are two; a
				// 460-wide popup with 2 buttons gives 229.
				popupWndBtnWidth = popupWndWidth / countBtn;
				if(countBtn > 1) popupWndBtnWidth--;
				
				popupWndBtnHeight = popupWndHeight - popupWndLineY - 2;
			}
			// Null callbacks do not clear ones set by an earlier call.
			if(aFunctionByYes != null) this.functionByYes = aFunctionByYes;
			if(aFunctionByNo != null) this.functionByNo = aFunctionByNo;
			
			if(aBtnYesText != null && aBtnYesText != string.Empty)
			{
				btnYesText = Translate.Instance.T(aBtnYesText);
			} else
			{
				btnYesText = Translate.Instance.T("OK");
			}
			if(aBtnNoText != null && aBtnNoText != string.Empty)
			{
				btnNoText = Translate.Instance.T(aBtnNoText);
			} else
			{
				btnNoText = Translate.Instance.T("Cancel");
			}


			// Initialize is virtual, so subclass layouts run here; scl must already be set,
			// because InitializeBase scales with it.
			Initialize();
		} //SetParams


		protected void InitializeBase()
		{
			popupWndRect = new Rect(0, 0, popupWndWidth, popupWndHeight);
			scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref popupWndRect, true);
			// After login, the popup is centred inside the DrawSizeShared area, whose Y is
			// measured from the bottom and converted here to top-down GUI coordinates; otherwise
			// it is centred on the whole screen.
			if(Assets.Student.Login.bLoginSuccess)
			{
				popupWndRect.x = DrawSizeShared.Instance.GetScreenX() + ((DrawSizeShared.Instance.GetScreenWidth() - popupWndRect.width) / 2); 
				popupWndRect.y = Screen.height - DrawSizeShared.Instance.GetScreenHeight() - DrawSizeShared.Instance.GetScreenY() + ((DrawSizeShared.Instance.GetScreenHeight() - popupWndRect.height) / 2);  
				
			}
			else
			{
				popupWndRect.x = (Screen.width - popupWndRect.width) / 2; 
				popupWndRect.y = (Screen.height - popupWndRect.height) / 2;    
			}
			if(countBtn > 0)
			{
				rectZastavka = new Rect(-100, -100, Screen.width + 100, Screen.height + 100);
			}
			else
			{
				int sepX = scl.GetScaleX(ANCHOR.LEFT, 3);
				int sepY = scl.GetScaleY(ANCHOR.TOP, 3);
				rectZastavka = new Rect(popupWndRect.x - sepX, popupWndRect.y - sepY,
										popupWndRect.width + 2 * sepX, popupWndRect.height + 2 * sepY);
			}
		} //InitializeBase

		
		protected virtual ScaleCoordinates Initialize()
		{
			InitializeBase();
			// Built from the design size and the scaled window size, for subclasses to lay out
			// content in popup-local units.
			ScaleCoordinates sc = new ScaleCoordinates(popupWndWidth, popupWndHeight, (int)popupWndRect.width, (int)popupWndRect.height);
            sc.ScaledStyle(popupWndPart1Skin.label, fontSizeCapt);
            sc.ScaledStyle(popupWndPart2Skin.label, fontSizeText);
			return sc;
		} //Initialize		
		
		public void Show()
		{
			bWndVisible = true;
		} //Show

		public void Hide()
		{
			bWndVisible = false;
		}   //Hide

		public bool IsShow()
		{
			return bWndVisible;
		}//IsShow

		public bool NeedShowFon()
		{
			// Returns false whenever the popup is hidden, so the dimmer is drawn only for a
			// visible popup that asks for it.
			if(bWndVisible)
			{
				return bShowFon;
			}
			return false;
		} //NeedShowFon

		public void ShowFon()
		{
			if(countBtn > 0)
			{
				GUI.depth = depth;
			}
			if(bShowFon)
			{
				GUI.Box(rectZastavka, string.Empty, disabledWndSkin.box);
			}
		} //ShowFon

		public bool IsModal()
		{
			// Popups with buttons count as modal; popups without buttons are drawn as plain
			// windows.
			if(countBtn > 0) return true;
			return false;
		} //IsModal

		public virtual void OnGUI()
		{
			OnGUI(true);
		} // OnGUI()

		public void OnGUI(bool aModal)
		{
			if(bWndVisible)
			{

				// A modal window is used only when the caller asks for one and the popup has
				// buttons.
				if(aModal && countBtn > 0) 
				{
					// If the modal window throws, the exception is logged and a normal window is
					// drawn in its place.
					try
					{
						popupWndRect = GUI.ModalWindow(m_wndID, popupWndRect, popupWndFunc, string.Empty, popupWndPart1Skin.window);
					}
					catch(System.Exception e)
					{
						Debug.Log(e.ToString());
						popupWndRect = GUI.Window(m_wndID, popupWndRect, popupWndFunc, string.Empty, popupWndPart1Skin.window);
					}
				}
				else
					popupWndRect = GUI.Window(m_wndID, popupWndRect, popupWndFunc, string.Empty, popupWndPart1Skin.window);
			}
		} //OnGUI
		
		protected virtual void buttonYesFunc()
		{
			// An empty-string sender, as from an empty edit field, blocks the press and keeps the
			// popup open; a null sender does not.
			if(sender !=null && (string)sender == string.Empty)
				return;
			// Hidden before the callback runs, so a callback that calls Show leaves the popup
			// visible.
			bWndVisible = false;
			// The stored Action takes precedence, and the event fires only when no Action is set.
			if(functionByYes != null)
			{
				functionByYes();
			}
			else if(evOnYes != null)
			{
				evOnYes(sender, null);
			}
		} //buttonYesFunc

		protected virtual void buttonNoFunc()
		{
			bWndVisible = false;
            
			if(functionByNo != null)
			{
				functionByNo();
			}
			else if(evOnNo != null)
			{
				evOnNo(sender, null);
			}
		} //buttonNoFunc

		protected virtual void popupWndFunc(int id)
		{
			// Without a caption the text uses popupWndLabelRectNoTitle, placed higher; with a
			// caption the text goes under it in popupWndLabelRect.
			if(caption != string.Empty) 
			{
				GUI.Label(popupWndCaptionRect, caption, popupWndPart1Skin.label);
				if(text != string.Empty) 
				{
					GUI.Label(popupWndLabelRect, text, popupWndPart2Skin.label);
				}
			}
			else
			{
				if(text != string.Empty) 
				{
					GUI.Label(popupWndLabelRectNoTitle, text, popupWndPart2Skin.label);
				}
			}
		} //popupWndFunc
	} //class PopupWndBase
} // namespace Assets.common
