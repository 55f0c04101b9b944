/*
 * An on-screen numeric keypad drawn with Unity's immediate-mode GUI: digits 0 to 9 append to
 * m_enteredText, and a backspace key removes its last character. Show makes it visible. Draw must
 * be called from OnGUI each frame to draw it and to hide it after a click outside it. GetText
 * reads what was typed. Spacings and size are scaled once in the constructor, and the styles load
 * the first time it is drawn.
 */
using System;
using UnityEngine;

namespace Assets.common
{
	public class DigitKeyBoard
	{
	    private string m_keyboardText = string.Empty;
	    private Rect m_allKeyboardRect;
	    private GUIStyle m_digitBtnStyle;
        private GUIStyle m_backBoxStyle;
	    private GUIStyle m_digitDisableStyle;
        private GUIStyle m_digitBackStyle;
        private GUIStyle m_wndStyle;
        private ScaleCoordinates m_scale;
	    private bool m_visible;
	    /// <summary>
	    /// Marks the moment of the last Show, for the grace period in CheckNeedHide.
	    /// </summary>
	    private DateTime m_openKeyBoardTime = DateTime.Now;

	    /// <summary>
	    /// Unscaled pixel spacings; the constructor replaces them with scaled values.
	    /// </summary>
	    private int m_topShift = 2;
        private int m_leftShift = 4;
        private int m_betweenXShift = 5;
        private int m_betweenYShift = 7;
	    private int m_textPadInBtn = 7;
	                
	    private string m_enteredText = string.Empty;
		
		public DigitKeyBoard(ScaleCoordinates aScale, Rect anAllKeyboardRect)
		{
		    m_scale = aScale;

		    m_leftShift = aScale.GetScaleW(m_leftShift);
		    m_betweenXShift = aScale.GetScaleW(m_betweenXShift);
		    m_topShift = aScale.GetScaleH(m_topShift);
		    m_betweenYShift = aScale.GetScaleH(m_betweenYShift);
		    m_textPadInBtn = aScale.GetScaleH(m_textPadInBtn);

		    // Scaled spacings below 2 are raised to 2 so keys keep a gap; the text padding is not
		    // clamped.
		    CheckValue(ref m_leftShift);
		    CheckValue(ref m_betweenXShift);
		    CheckValue(ref m_topShift);
		    CheckValue(ref m_betweenYShift);

            m_allKeyboardRect = anAllKeyboardRect;
            // Only width and height are scaled; the next lines put back the position as it was
            // given.
            aScale.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref m_allKeyboardRect);
            m_allKeyboardRect.x = anAllKeyboardRect.x;
            m_allKeyboardRect.y = anAllKeyboardRect.y;

            ResetText();
		}

        private void CheckValue(ref int aValue)
        {
            if (aValue < 2)
            {
                aValue = 2;
            }
        }

		/// <summary>
		/// Each style is built once, while it is still null. The disabled style copies the digit
		/// style and shows its pressed background, so it must come after the digit style.
		/// </summary>
		private void InitStyle()
		{
		    if (m_digitBtnStyle == null)
            {
                Font font = Resources.Load<Font>("common/font/HelveticaNeueCyr-Bold");
		        Texture2D imgUp = Resources.Load<Texture2D>("common/img/digitKeyboard/bt_num");
		        Texture2D imgDn = Resources.Load<Texture2D>("common/img/digitKeyboard/bt_black");
                m_digitBtnStyle = GlobalManager.CreateButtonStyle(font, 27, new Color32(0xFF, 0xFF, 0xFF, 0xFF), imgUp, TextAnchor.MiddleCenter, m_scale, new RectOffset(3, 3, 3, 3));
                m_digitBtnStyle.active.background = imgDn;
                m_digitBtnStyle.margin = new RectOffset(0, 0, 0, 0);
                m_digitBtnStyle.padding = new RectOffset(0, 0, m_textPadInBtn, 0);
                m_digitBtnStyle.contentOffset = new Vector2(0, 0);
		    }

            if (m_digitDisableStyle == null)
            {
                m_digitDisableStyle = new GUIStyle(m_digitBtnStyle);
                m_digitDisableStyle.normal.background = m_digitBtnStyle.active.background;
            }

		    if (m_digitBackStyle == null)
            {
                Texture2D imgUp = Resources.Load<Texture2D>("common/img/digitKeyboard/bt_backspace");
                Texture2D imgDn = Resources.Load<Texture2D>("common/img/digitKeyboard/bt_backspace_act");
                m_digitBackStyle = GlobalManager.CreateButtonStyle(null, 0, new Color32(0xFF, 0xFF, 0xFF, 0xFF), imgUp, TextAnchor.MiddleCenter, m_scale, new RectOffset(2, 2, 2, 2));
                m_digitBackStyle.active.background = imgDn;
            }

            if (m_backBoxStyle == null)
            {
                Texture2D imgTexture = Resources.Load<Texture2D>("common/img/digitKeyboard/bg_grad");
                m_backBoxStyle = GlobalManager.CreateBoxTextureStyle(imgTexture);
            }

            if (m_wndStyle == null)
            {
                m_wndStyle = GlobalManager.CreateWindowStyle();
            }
        }

        /// <summary>
        /// Returns false and draws nothing when hidden, including when CheckNeedHide has just
        /// hidden it in this call. Otherwise it is drawn either as a window of its own with id
        /// 5641, brought to the front, or, when anInOtherWnd is set, as a group inside the caller's
        /// current window.
        /// </summary>
        public bool Draw(bool anInOtherWnd)
        {
            CheckNeedHide();
            if (!m_visible)
                return false;

            InitStyle();

            if (!anInOtherWnd)
            {
                GUI.Window(5641, m_allKeyboardRect, DrawDigitWnd, string.Empty, m_wndStyle);
                GUI.BringWindowToFront(5641);
            }
            else
            {
                GUI.BeginGroup(m_allKeyboardRect);
                DrawDigitWnd(5641);
                GUI.EndGroup();
            }

            return true;
        }

	    private void DrawDigitWnd(int id)
	    {
	        // With a width of 300, a left shift of 4 and a gap of 5, each key is (300 - 8 - 10) /
	        // 3 = 94 wide; height uses three gaps between four rows.
	        float btnWidth = (m_allKeyboardRect.width - m_leftShift * 2 - m_betweenXShift * 2) / 3;
            float btnHeight = (m_allKeyboardRect.height - m_topShift * 2 - m_betweenYShift * 3) / 4;
            GUI.Box(new Rect(0, 0, m_allKeyboardRect.width, m_allKeyboardRect.height), string.Empty, m_backBoxStyle);
            // Keys are numbered 1 to 12 row by row: 1 to 9 are digits, 10 is a blank disabled key,
            // 11 is "0" and 12 is backspace.
            int btnNumber = 1;
	        for (int row = 0; row < 4; row++)
	        {
	            for (int col = 0; col < 3; col++)
	            {
                    Rect btnRect = new Rect(m_leftShift + (btnWidth + m_betweenXShift) * col, m_topShift + (btnHeight + m_betweenYShift) * row, btnWidth, btnHeight);
	                if (btnNumber == 11)
	                {
	                    DrawNumberBtn(btnRect, "0", m_digitBtnStyle, true);
	                }
	                else if (btnNumber == 10)
	                {
	                    // Has empty text like backspace, so it must stay disabled or a press would
	                    // delete a digit.
	                    DrawNumberBtn(btnRect, string.Empty, m_digitDisableStyle, false);
	                }
	                else if (btnNumber == 12)
	                {
	                    DrawNumberBtn(btnRect, string.Empty, m_digitBackStyle, true);
	                }
	                else
	                {
	                    DrawNumberBtn(btnRect, btnNumber.ToString(), m_digitBtnStyle, true);
	                }
	                btnNumber += 1;
	            }
	        }
	    }

	    private void DrawNumberBtn(Rect aBtnRect, string aText, GUIStyle aStyle, bool anEnabled)
	    {
            if (GUI.Button(aBtnRect, aText, aStyle))
            {
                if (anEnabled)
                {
                    OnBtnPressed(aText);
                }
            }
        }

        /// <summary>
        /// Empty text marks backspace; on an empty entry it does nothing.
        /// </summary>
        private void OnBtnPressed(string aText)
        {
            if (aText != string.Empty)
            {
                m_enteredText = m_enteredText + aText;
            }
            else
            {
                if (m_enteredText.Length > 0)
                {
                    m_enteredText = m_enteredText.Substring(0, m_enteredText.Length - 1);
                }
            }
        }

	    private void CheckNeedHide()
	    {
	        if (!m_visible)
	            return;

	        // Half a second of grace after Show, so the click that opened the keypad does not
	        // close it.
	        if ((DateTime.Now - m_openKeyBoardTime).TotalSeconds > 0.5)
	        {
                // Input gives y from the bottom of the screen and GUI rects measure from the top,
                // so y is flipped.
                Vector2 mouseUpPos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                if (Input.GetMouseButtonUp(0) && !m_allKeyboardRect.Contains(mouseUpPos))
	            {
	                m_visible = false;
	            }
	        }
	    }

	    public void ResetText()
	    {
	        m_enteredText = string.Empty;
	    }

        public string GetText()
        {
            return m_enteredText;
        }

        /// <summary>
        /// Does not clear earlier text; call ResetText for that.
        /// </summary>
        public void Show()
        {
            m_visible = true;
            m_openKeyBoardTime = DateTime.Now;
        }
    }
}
