/*
 * Shows a modal popup where the user types a numeric pin on an on-screen keyboard and confirms it.
 * Initialize builds the keyboard and sets out the input box, prompt and error row in reference
 * coordinates, then scales them to the screen. OnGUI creates the styles on first use and lets the
 * base window draw, which calls popupWndFunc to render the input area. When the login state holds
 * a pin error, popupWndFunc also draws a centered error icon and message. Confirming hides the
 * window and passes the typed text to the handler set by SetEventhandler, or reopens it with an
 * empty-key error when nothing was typed.
 */
using UnityEngine;
using System;
using Assets.common;
using Assets.Student;

namespace Assets.Teacher.scripts
{
    public class PopupPinWnd : Assets.common.PopupWnd
    {
        /// <summary>
        /// Input box and the prompt label below it, kept in screen coordinates after Initialize.
        /// </summary>
        private Rect m_otherKeyCenterRect,
                     m_infoOtherKeyCenterLabelRect;

        /// <summary>
        /// Error icon and message rects; their x is recomputed on every draw so the pair stays
        /// centered.
        /// </summary>
        private Rect m_errorBoxRect,
                     m_errorBoxLabelRect;

        private GUIStyle m_infoKeysStyle,
                         m_btnKeyboardStyle,
                         m_backgroudKeyStyle,
                         m_errorKeyStyle;

        private Color32 m_selectColor = new Color32(46, 175, 237, 255);

        private Font m_helveticaNeueCyrLight,
                     m_helveticaNeueCyrMedium;

        private Assets.common.ScaleCoordinates m_scale;

        private Assets.common.GUIButton m_myKeyBtn;

        private Texture2D m_errortex;

        /// <summary>
        /// Receives the typed pin as the sender argument, with null event args.
        /// </summary>
        private EventHandler m_otherKeyHandler;

        private string m_myKey;

        /// <summary>
        /// Gap between error icon and message, in reference units until Initialize scales it to
        /// screen width.
        /// </summary>
        private int m_errorTextShift;

        private KeyBoard m_keyboard;

        private DigitKeyBoard m_digitKeyboard;

        public PopupPinWnd()
            : base()
        {
            
        }

        /// <summary>
        /// SetEventhandler must have been called before this runs with text present. Empty text
        /// turns visibility back on, because buttonYesFunc hides the popup before calling here. It
        /// also records EMPTY_KEY so popupWndFunc can show the message.
        /// </summary>
        public void OkPressed(object sender, EventArgs e)
        {

            if(m_keyboard.GetText() != string.Empty)
            {
                m_otherKeyHandler(m_keyboard.GetText(),
                    null);
            }
            else
            {
                this.bWndVisible = true;
                Login.bLoginError = LoginError.EMPTY_KEY;
            }

        }
 
        public void SetMyKey(string aMyKey)
        {
            m_myKey = aMyKey;
        }

        public string GetMyKey()
        {
            return m_myKey;
        }

        public void ClearKeyboardText()
        {
            m_keyboard.ClearKeyboardText();
        }
 
        public void SetEventhandler(EventHandler anOtherKeyHandler)
        {
            m_otherKeyHandler = anOtherKeyHandler;
        }
 
        /// <summary>
        /// Creates fonts and styles on the first call only. Fonts load first because the label
        /// styles use them, and every style takes the m_scale set by Initialize. The error style
        /// and the popup label skin share the null check of m_infoKeysStyle, so all three are
        /// created together.
        /// </summary>
        private void InitStyles()
        {
            if (m_helveticaNeueCyrLight == null)
            {
                m_helveticaNeueCyrLight = (Font)Resources.Load("common/font/HelveticaNeueCyr-Light");
                m_helveticaNeueCyrMedium = (Font)Resources.Load("common/font/HelveticaNeueCyr-Medium");
            }
            
            if (m_backgroudKeyStyle == null)
            {
                m_backgroudKeyStyle = GlobalManager.CreateBoxColorStyle(new Color32(255, 255, 255, 255));
            }

            if (m_btnKeyboardStyle == null)
            {
                m_btnKeyboardStyle = GlobalManager.CreateButtonStyle(null, 48, new Color32(051, 051, 051, 255), null, TextAnchor.MiddleCenter, m_scale);
            }

            if (m_infoKeysStyle == null)
            {
                m_infoKeysStyle = GlobalManager.CreateLabelStyle(m_helveticaNeueCyrLight,24, new Color32(051, 051, 051, 255), TextAnchor.MiddleCenter, m_scale);
                popupWndPart1Skin.label = GlobalManager.CreateLabelStyle(m_helveticaNeueCyrMedium, 32, new Color32(051, 051, 051, 255), TextAnchor.UpperCenter, m_scale);

                m_errorKeyStyle = GlobalManager.CreateLabelStyle(m_helveticaNeueCyrLight, 18, new Color32(254, 051, 051, 255), TextAnchor.UpperLeft, m_scale);
            }
        }

        /// <summary>
        /// Builds the number keyboard, gets the scale from the base window and converts every
        /// layout rect from reference to screen coordinates. The error-row offsets are derived
        /// before scaling. Example in reference units: the prompt label sits at y 104 + 77 + 50 =
        /// 231, and the error label starts at x 163 + 20 + 8 = 191, y 202.
        /// </summary>
        protected override ScaleCoordinates Initialize()
        {
            m_errortex = Resources.Load<Texture2D>("Teacher/img/i_error");

            m_myKeyBtn = new GUIButton();
            m_keyboard = new KeyBoard();
            m_keyboard.SetType(KeyBoard.NUMBER_KEYBOARD);

            this.depth = -900;
            this.m_scale = base.Initialize();

            m_otherKeyCenterRect = new Rect(166f, 104f, 207f, 77f);
            m_infoOtherKeyCenterLabelRect = new Rect(37f, 0, 472, 60f);
            m_infoOtherKeyCenterLabelRect.y+= m_otherKeyCenterRect.y + m_otherKeyCenterRect.height + 50;

            m_errorBoxRect = new Rect(163f, 200f, 20f, 20f);
            m_errorTextShift = 8;

            m_errorBoxLabelRect = new Rect(m_errorBoxRect.x + m_errorBoxRect.width + m_errorTextShift, 
                                           m_errorBoxRect.y + 2, 
                                           220f, 32f);

            m_scale.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref m_otherKeyCenterRect);
            m_scale.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref m_infoOtherKeyCenterLabelRect);

            // The error row is anchored to the bottom, while the input box and prompt are anchored
            // to the top.
            m_scale.GetScaleRect(ANCHOR.CENTER, ANCHOR.BOTTOM, ref m_errorBoxRect);
            m_scale.GetScaleRect(ANCHOR.CENTER, ANCHOR.BOTTOM, ref m_errorBoxLabelRect);

            m_errorTextShift = m_scale.GetScaleW(m_errorTextShift, false);

            sender = string.Empty;

            return m_scale;
        }

        private void DrawEnterKeyScreen()
        {
            // These settings change the shared skin, so they also apply to any GUI drawn after
            // this in the same pass.
            GUI.skin.settings.cursorColor = Color.gray;
            GUI.skin.settings.selectionColor = m_selectColor;

            DrawOtherKey(m_otherKeyCenterRect,
                         m_infoOtherKeyCenterLabelRect);
        }

        private void DrawOtherKey(Rect aOtherRect, Rect aOtherInfoRect)
        {
            Color32 otherBorderColor = new Color32(222, 222, 222, 255);

            GUI.Label(aOtherInfoRect,
                      Translate.Instance.T("Enter pin from projector"),
                      m_infoKeysStyle);

            //background
            GUI.Box(aOtherRect, string.Empty, m_backgroudKeyStyle);

            // The keyboard draws inside the same rect as the background box, and the border is
            // drawn last so it stays on top.
            m_keyboard.Update(aOtherRect,
                              m_btnKeyboardStyle);

            GlobalManager.DrawBox(aOtherRect,
                                  otherBorderColor);
        }

        public override void OnGUI()
        {
            // Nothing runs while the popup is hidden, style setup included.
            if(bWndVisible == true)
            {
                this.InitStyles();

                m_keyboard.DrawDigit(false);

                base.OnGUI(false);
            }
            
        }

        /// <summary>
        /// Hides the popup first; OkPressed reopens it if the text is empty.
        /// </summary>
        protected override void buttonYesFunc()
        {
            this.bWndVisible = false;
            OkPressed(m_keyboard.GetText(),
                null);
        }
 
        protected override void popupWndFunc(int id)
        {
            base.popupWndFunc(id);

            this.DrawEnterKeyScreen();

            // Shows only errors ordered above NO_ERROR that Login classes as pin-entry errors.
            if((Login.bLoginError > LoginError.NO_ERROR)
                && (Login.IsEnterKeyError()))
            {
                string errorStr = string.Empty;

                errorStr = Login.GetStringCurrentError();

                Vector2 strSize = m_errorKeyStyle.CalcSize(new GUIContent(errorStr));

                // Centers icon, gap and text together in the window. Example: with window width
                // 600, icon 20, gap 8 and text 172, the width is 200 and x is 300 - 100 = 200,
                // with the label at 228. Halving the text width uses integer division.
                int textWidth = (int)(m_errorBoxRect.width + m_errorTextShift + strSize.x);

                int xPos = (int)(popupWndRect.width / 2 - textWidth / 2);

                this.m_errorBoxRect.x = xPos;
                this.m_errorBoxLabelRect.x = m_errorBoxRect.x + m_errorBoxRect.width + m_errorTextShift;

                GUI.DrawTexture(m_errorBoxRect, m_errortex);

                GUI.Label(m_errorBoxLabelRect, errorStr, m_errorKeyStyle);
            }
        }
    }
}
