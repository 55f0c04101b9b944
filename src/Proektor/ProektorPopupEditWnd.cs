using UnityEngine;

using Assets.common;

namespace Assets.Proektor
{
    /// <summary>
    /// The projector twin of PopupEditWnd: a projector popup with a one-line text field under the
    /// caption. The typed text is kept in textPath and handed to the Yes handlers as sender.
    /// </summary>
    public class ProektorPopupEditWnd : ProektorPopupWnd
    {
        protected Rect popupWndEditRect = default(Rect);
        protected string textPath = string.Empty;

        protected override ScaleCoordinates Initialize()
        {
            ScaleCoordinates sc = base.Initialize();
            sc.ScaledStyle(popupWndPart2Skin.textField, fontSizeTextField);

            // In unscaled popup units between the 32-unit caption and the buttons: a 5% inset and
            // 90% of the popup width, like PopupEditWnd's field.
            popupWndEditRect = new Rect(popupWndWidth * 0.05f, 54, popupWndWidth * 0.9f, 42);
            sc.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref popupWndEditRect, true);

            // buttonYesFunc of the base refuses to close while sender is an empty string.
            sender = textPath;

            return sc;
        }

        protected override void popupWndFunc(int id)
        {
            base.popupWndFunc(id);

            // Line breaks are stripped so the field stays one line; sender follows the text on
            // every frame.
            sender = textPath = GUI.TextField(popupWndEditRect, textPath.Replace("\n", string.Empty).Replace("\r", string.Empty), popupWndPart2Skin.textField);
        }
    }
}
