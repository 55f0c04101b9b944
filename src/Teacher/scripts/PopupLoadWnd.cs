/*
 * Popup for a presentation link. It shows the current path shortened, replaces it with the
 * clipboard text whenever the clipboard is not empty, and shows a hint while the path is empty.
 * Yes hides the window and then calls functionByYes or raises evOnYes with the path as sender.
 */
using Assets.UniPasteBoard;
using Assets.common;
using UnityEngine;

namespace Assets.Teacher.scripts
{
	public class PopupLoadWnd : PopupEditWnd
	{
		protected Rect rectText;

		protected override ScaleCoordinates Initialize()
		{
			fontSizeTextField = 16;
			fontSizeCapt = 32;

			// Derived from the popup width before scaling: a width of 500 gives x 31 and width
			// 444, with y at 80 and height 54.
			rectText = new Rect(popupWndWidth * 0.05f + 6,
								68 + 12,
								popupWndWidth * 0.9f - 6,
								54);
			ScaleCoordinates retScale = base.Initialize();

			retScale.ScaledStyle(disabledWndSkin.label, fontSizeTextField);

			retScale.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref rectText, true);

			return retScale;
		}

		private GUIStyle m_labelStyle;

		protected override void popupWndFunc(int id)
		{
			DrawBase(id);
			// The style is copied from the skin's text field once and drawn without a background,
			// so the path reads as a label.
			if (m_labelStyle == null)
			{
				m_labelStyle = new GUIStyle(popupWndPart2Skin.textField);
				m_labelStyle.normal.background = null;
			}
            
			GUI.Label(popupWndEditRect, GlobalManager.InscribeString(textPath, 85), m_labelStyle);

			// The clipboard is read every frame, so any non-empty clipboard text replaces the
			// current path.
			if (UniPasteBoard.UniPasteBoard.GetClipBoardString() != string.Empty)
			{
				sender = textPath = UniPasteBoard.UniPasteBoard.GetClipBoardString();
            }

			if (textPath.Length == 0)
			{
				GUI.Label(rectText, Translate.Instance.T("Copy link to presentation"), disabledWndSkin.label);
			}
		}

		protected override void buttonYesFunc()
		{
			bWndVisible = false;
			// functionByYes takes priority; evOnYes is raised only when no function is set.
			if (functionByYes != null)
			{
				functionByYes();
			}
			else if (evOnYes != null)
			{
				evOnYes(sender, null);
			}
		}
	}
}
