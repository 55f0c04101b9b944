using System;
using UnityEngine;

using Assets.Student;
using Assets.common;


namespace Assets.Proektor
{
 public class ProektorPopupPinWnd : ProektorPopupWnd
 {
  #region declaration & initialized vars
   protected Rect popupWndEditRect;
   protected string textPath;
   protected GUISkin guiErrorSmall; //гуискина дл€ неверного pin-кода
   protected Rect keyBoxErrBox; //позици€ иконки ошибки
   protected Rect keyBoxErrLabel;
   private Color selectColor = new Color32(46, 175, 237, 255);
  #endregion

  /* »нициализаци€ окна, инициализаци€ скинов и координат */
  protected override ScaleCoordinates Initialize()
  {
   textPath = String.Empty;
   // A depth of -900 draws this window above the older timer.
   depth = -900; //поверх старшего таймера
   fontSizeCapt = 20;
   fontSizeTextField = 30;
   popupWndLineY = 138; //технический параметр дл€ управлени€ размером окна
   // The error skin must be loaded before base.Initialize() and before its label style is scaled
   // below.
   guiErrorSmall = Resources.Load<GUISkin>("common/skins/GUISkinErrorSmall");
   ScaleCoordinates scl = base.Initialize();
   scl.ScaledStyle(popupWndPart1Skin.textField, fontSizeTextField); //изменение размера шрифта дл€ ввода
   scl.ScaledStyle(guiErrorSmall.label, 17);
   popupWndEditRect = new Rect(90.0f, 65.0f, 171, 36);//положение pin-кода
   scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref popupWndEditRect);

   keyBoxErrBox = new Rect(0, 110, 20, 20);  //положение иконки ошибки
   keyBoxErrLabel = new Rect(0, 105, popupWndWidth - 30 - keyBoxErrBox.x, 30);//положение сообщени€ ошибки
   scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref keyBoxErrBox, true);
   scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref keyBoxErrLabel);
   // The icon is made square from its scaled height, then placed relative to the Yes button, which
   // exists only after base.Initialize().
   keyBoxErrBox.width = keyBoxErrBox.height;
   keyBoxErrBox.x = popupWndYesBtnRect.x + 3;
   keyBoxErrLabel.x = keyBoxErrBox.x + keyBoxErrBox.width * 1.2f;
   // The label stretches from just right of the icon to the window's right edge.
   keyBoxErrLabel.width = popupWndRect.width - keyBoxErrLabel.x;
   // sender starts as the empty PIN so a Yes press with no input still passes a string.
   sender = textPath; //помещение pin-кода в поле отправител€ из входных данных

   return scl;
  }

  /* ѕереопределение методов дл€ лучшей гибкости и изменени€ цветов запасов)*/
  public override void OnGUI()
  {
   if (bWndVisible)
   {
    // The cursor and selection colours are set on the shared GUI skin on every frame the window is
    // visible, so they also affect other IMGUI drawn afterwards.
    GUI.skin.settings.cursorColor = Color.gray;
    GUI.skin.settings.selectionColor = selectColor;
    base.OnGUI();
   }
  }

  /* ‘ункци€ нажати€ кнопки дл€ подтверждени€ ввода pin - кода */
  protected override void buttonYesFunc()
  {
   bWndVisible = false;
   if (functionByYes != null) functionByYes();
   else if (evOnYes != null) evOnYes(sender, null);
  }

  /* ‘ункци€ отрисовки окна в BeginWindow - отрисовка элементов */
  protected override void popupWndFunc(int id)
  {
   base.popupWndFunc(id);
   // Line breaks are stripped each frame so pasted or Enter-typed text cannot enter the PIN;
   // sender always mirrors the current field text.
   sender = textPath = GUI.TextField(popupWndEditRect, textPath.Replace("\n", String.Empty).Replace("\r", String.Empty), popupWndPart1Skin.textField); //отрисовка поля ввода дл€ pin - кода
   // The error shows only when a login error is set and it is a key error; the preloader is hidden
   // so it does not cover the message.
   if ((Login.bLoginError > 0) && Login.IsEnterKeyError()) //при неверном pin - коде - отрисоватьвывести ошибку
   {
    GUI.Box(keyBoxErrBox,"", guiErrorSmall.box);
    String s = String.Empty;
    PreloaderCenter.visible= false;
    s = Login.GetStringCurrentError();
    GUI.Label(keyBoxErrLabel, s, guiErrorSmall.label);
   }
  }
 }
}
