/*
 * Popup with a single-line text field for an e-mail address, prefilled from the "emailForResults"
 * PlayerPrefs entry. Each frame the edited text is kept both as the window's sender and for
 * GetEnteredAdress.
 */
using Assets.UniPasteBoard;
using Assets.common;
using UnityEngine;

namespace Assets.Teacher.scripts
{
	public class PopupEmailWnd : PopupWnd
	{
		private Rect m_textFieldRect;
		private GUIStyle m_backStyle;
		private GUIStyle m_textFieldStyle;
	    private string m_enterdText = string.Empty;

		private ScaleCoordinates m_scale;

	    protected override ScaleCoordinates Initialize()
		{
            m_enterdText = PlayerPrefs.GetString("emailForResults", string.Empty);

			// The rectangle is given in unscaled layout units and scaled after base
			// initialisation, anchored to the centre.
			m_textFieldRect = new Rect(53, 176, 392, 52);
			ScaleCoordinates retScale = base.Initialize();

			retScale.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref m_textFieldRect);

			m_scale = retScale;

			return retScale;
		}

		private void InitStyles()
		{
			// Built lazily on the first draw, because it needs m_scale, which Initialize sets.
			if (m_textFieldStyle == null)
			{
				m_textFieldStyle = GlobalManager.CreateTextFieldStyle(Resources.Load<Font>("common/font/HelveticaNeueCyr-Roman"),
																		26,
																		new Color32(51, 51, 51, 255),
																		TextAnchor.MiddleCenter,
																		m_scale);
			}
		}

		protected void DrawBase(int id)
		{
			base.popupWndFunc(id);
		}

		protected override void popupWndFunc(int id)
		{
			InitStyles();
			DrawBase(id);
			// Line breaks are stripped every frame, so pasted multi-line text stays on one line.
			sender = m_enterdText = GUI.TextField(m_textFieldRect, m_enterdText.Replace("\n", "").Replace("\r", ""), m_textFieldStyle);
		}

		public string GetEnteredAdress()
		{
			return m_enterdText;
		}
	}
}
