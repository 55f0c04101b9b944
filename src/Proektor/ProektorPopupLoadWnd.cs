/*
 * Popup built on the edit window: while the typed path is empty it shows the caption followed by
 * "..." as a hint over the field. Both buttons are lined up against the right edge of the edit
 * field.
 */
using UnityEngine;

using Assets.Server;
using Assets.common;


namespace Assets.Proektor
{
 public class ProektorPopupLoadWnd : ProektorPopupEditWnd
 {
  #region declaration & initialized vars
   protected Rect rectText;
   public string textHelp;
  #endregion

  /* »нициализаци€ окна, инициализаци€ скинов и координат */
  protected override ScaleCoordinates Initialize()
  {
   fontSizeTextField = 17;
   rectText = new Rect(popupWndWidth * 0.05f + 15.0f, 58.0f, popupWndWidth * 0.9f - 6, 34);
   ScaleCoordinates scl = base.Initialize();
   scl.ScaledStyle(disabledWndSkin.label, fontSizeTextField);
   scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref rectText, true);
   textHelp = caption;
   // No is right-aligned with the edit field's right edge, and Yes sits to its left with a scaled
   // 15-unit gap.
   popupWndNoBtnRect.x = popupWndEditRect.x + popupWndEditRect.width - popupWndNoBtnRect.width;
   popupWndYesBtnRect.x = popupWndNoBtnRect.x - popupWndYesBtnRect.width - this.scl.GetScaleW(15, false);

   return scl;
  }

  /* ‘ункци€ отрисовки окна в BeginWindow - отрисовка элементов */
  protected override void popupWndFunc(int id)
  {
   base.popupWndFunc(id);
   if (textPath.Length == 0)
    GUI.Label(rectText, textHelp + "...", disabledWndSkin.label);
  }

  /* ‘ункци€ нажати€ кнопки SaveAs или Open */
  protected override void buttonYesFunc()
  {
   // The window hides before the callback runs. functionByYes wins over evOnYes, so at most one of
   // them fires.
   bWndVisible = false;
   if (functionByYes != null) functionByYes();
   else if (evOnYes != null) evOnYes(sender, null);
  }

 }
}
