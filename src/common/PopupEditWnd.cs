/*
 * Adds a single-line text field to the popup dialog. Initialize runs the inherited layout, scales
 * the text-field style and computes the edit and paste-button rectangles. Each window draw first
 * renders the base background, buttons, caption and text, then draws the field. The typed text is
 * mirrored into the inherited sender object, which PopupWndBase.buttonYesFunc checks, so an empty
 * field blocks the yes action.
 */
using UnityEngine;

namespace Assets.common
{
	public class PopupEditWnd: PopupWnd
	{
		
		protected Rect popupWndEditRect = default(Rect);
		protected Rect m_pasteBtnRect;
		protected Rect m_pasteBtnBottomLocalRect;
		protected GUIStyle m_pasteBtnStyle;
		
		protected ScaleCoordinates m_scale;
		protected Texture2D m_pasteButtonTex;
		protected Texture2D m_pasteButtonBottomTex;

		protected string textPath = string.Empty;
		private KeyBoard m_keyboard;

		protected GUIButton m_keyboardBtn;
		private GUIButton m_pasteTextBtn;
		
		private bool m_showPaste = false;
			
		private System.DateTime m_openKeyBoardTime = System.DateTime.Now;
		public PopupEditWnd()
		{
		}

		protected override ScaleCoordinates Initialize()
		{
			m_keyboard = new KeyBoard();
			m_pasteButtonTex = Resources.Load<Texture2D>("common/img/b_paste");
			m_pasteButtonBottomTex = Resources.Load<Texture2D>("common/img/b_paste_bottom");
			m_showPaste = false;

			ScaleCoordinates sc = base.Initialize();
			m_scale = sc;
			sc.ScaledStyle(popupWndPart2Skin.textField, fontSizeTextField);
									
			// These rectangles are given in unscaled popup units, as fractions of popupWndWidth
			// plus fixed offsets, and are converted to screen scale by the GetScaleRect calls
			// below.
			popupWndEditRect = new Rect(popupWndWidth * 0.05f, 80, popupWndWidth * 0.9f, 54);
			
			m_pasteBtnRect = new Rect(popupWndWidth * 0.05f, 37, 100, 38);
			m_pasteBtnBottomLocalRect = new Rect(0, 0, 100, 13);
			
			sc.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref m_pasteBtnBottomLocalRect, true);
			sc.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref popupWndEditRect, true);
			sc.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref m_pasteBtnRect, true);
			// Rebuilt after scaling so the bottom strip sits directly under the scaled paste
			// button, sharing its width but keeping its own scaled height.
			m_pasteBtnBottomLocalRect = new Rect(0, m_pasteBtnRect.height, m_pasteBtnRect.width, m_pasteBtnBottomLocalRect.height);
			
			sender = textPath;
			
			m_keyboardBtn = new GUIButton();
			m_pasteTextBtn = new GUIButton();
			
			return sc;
		}

		protected void DrawBase(int id)
		{
			base.popupWndFunc(id);
		}
		
		protected override void popupWndFunc(int id)
		{
			InitStyles();
						
			DrawBase(id);

			// Line breaks are stripped before display, so pasted multi-line text stays on one
			// line; the result is written back to both textPath and sender on every draw.
			sender = textPath = GUI.TextField(popupWndEditRect, textPath.Replace("\n", string.Empty).Replace("\r", string.Empty), popupWndPart2Skin.textField);
		}

		public void ClearText()
		{
			// Resetting sender to an empty string also makes the yes button ignore presses until
			// new text is typed.
			sender = textPath = string.Empty;
			if(m_keyboard != null)
				m_keyboard.SetText(string.Empty);
		}
		
		private void InitStyles()
		{
			// Created lazily on the first draw and reused afterwards; it reads m_pasteButtonTex
			// and m_scale, so Initialize must have run first.
			if(m_pasteBtnStyle == null)
			{
				Font font = Resources.Load<Font>("common/font/HelveticaNeueCyr-Roman");

				m_pasteBtnStyle = GlobalManager.CreateButtonStyle(font, 19, new Color32(255, 255, 255, 255), m_pasteButtonTex, TextAnchor.MiddleCenter, m_scale);
				m_pasteBtnStyle.border = new RectOffset(9, 9, 9, 9);
			}
		}
	}
}
