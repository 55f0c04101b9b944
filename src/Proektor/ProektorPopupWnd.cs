using System;
using Assets.Server;
using UnityEngine;
using Assets.common;

namespace Assets.Proektor
{
    /// <summary>
    /// A projector-skinned popup with a caption, optional text, a close icon, an optional error
    /// icon and zero, one or two buttons.
    /// </summary>
    public class ProektorPopupWnd : PopupWndBase
   {
       private Rect keyBoxClose; //иконка закрыти€
       private GUISkin guiKeyBoxClose;
    public bool bError = false;
    public bool bKeyBoxClose = true;
      
   #region declaration & initialized vars
    /// <summary>
    /// ѕоле - xbox дл€ ошибки - иконка
    /// </summary>
     private Rect rectErrorBox = new Rect();
     private TextAnchor m_labelAnchor = TextAnchor.UpperCenter;
   #endregion
      
      /* »нициализаци€ скинов */
      protected override void InitStyle()
      {
         disabledWndSkin = Resources.Load<GUISkin>("common/skins/GUISkinDisWnd");
         popupWndPart1Skin = Resources.Load<GUISkin>("Proektor/skins/GUISkinProektorPopupWndPart1");
         popupWndPart2Skin = Resources.Load<GUISkin>("Proektor/skins/GUISkinProektorPopupWndPart2");
         guiKeyBoxClose = Resources.Load<GUISkin>("Proektor/skins/guiKeyBoxClose");
         fontSizeCapt = 20;
         fontSizeText = 20;
         fontSizeTextField = 37;
         fontSizeButton = 13;
         popupWndBtnWidth = 97; // ширина кнопок
      }

      /* »нициализаци€ окна, инициализаци€ скинов и координат */
      protected override ScaleCoordinates Initialize()
      {
           // bError must be set before Initialize() runs, because it changes the font sizes that
           // base.Initialize() scales.
           if (bError)
           {
               fontSizeCapt = 19;
               fontSizeText = 18;
           }
         popupWndBtnHeight = 28; // высота кнопок
         popupWndBtnGap = 16; //расто€ние между кн опками
         ScaleCoordinates scl = base.Initialize();

         if (bError)//в случаи ошибки отобразить иконку ошибки слева
         {
             // In error mode the icon sits on the left and the text is left-aligned beside it,
             // starting at 74 to clear the 26+39 icon.
             rectErrorBox = new Rect(26, 54, 39, 39);
             scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.CENTER, ref rectErrorBox, true);
             popupWndLabelRect = new Rect(74.0f, 56, popupWndWidth - 75, 100); //выравнивание "по левому краю"
             m_labelAnchor = TextAnchor.UpperLeft;
         }
         else
         {
             m_labelAnchor = TextAnchor.UpperCenter;
             popupWndLabelRect = new Rect(popupWndWidth * 0.16f, 61.0f, popupWndWidth * 0.68f, 100); //по центру окна
         }
         popupWndCaptionRect = new Rect(0, 0, popupWndWidth, 32); //расположение заголовка
         scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.TOP, ref popupWndCaptionRect, true);
         scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref popupWndLabelRect, true);
         keyBoxClose = new Rect(popupWndWidth - 51, 0.0f, 46, 22); //расположение иконки закрыти€ окна
         scl.GetScaleRect(ANCHOR.RIGHT, ANCHOR.TOP, ref keyBoxClose);
         // The separator line lies under the 32-unit caption and is one scaled unit thick across
         // the full window.
         popupWndHLineRect = new Rect(0.0f, scl.GetScaleH(32, false), popupWndRect.width, scl.GetScaleH(1, false));
         //если ест кнопки, определ€ем их расположение положение
         if (countBtn > 0)
         {
            scl.ScaledStyle(popupWndPart1Skin.button, fontSizeButton);
            if (countBtn == 2)
            {
               // With two buttons they sit symmetric about the centre, gap apart; e.g. width 400,
               // gap 16 and button 97 gives Yes at x 95 and No at x 208.
               popupWndYesBtnRect = new Rect((float)((popupWndWidth - popupWndBtnGap) / 2 - popupWndBtnWidth), (float)popupWndLineY, (float)popupWndBtnWidth, (float)popupWndBtnHeight);
               popupWndNoBtnRect = new Rect((float)((popupWndWidth + popupWndBtnGap) / 2), (float)popupWndLineY, (float)popupWndBtnWidth, (float)popupWndBtnHeight);
               scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.BOTTOM, ref popupWndNoBtnRect, true);
            }
            else
               popupWndYesBtnRect = new Rect((float)((popupWndWidth - popupWndBtnWidth) / 2), (float)popupWndLineY, (float)popupWndBtnWidth, (float)popupWndBtnHeight);
            scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.BOTTOM, ref popupWndYesBtnRect, true);
         }

         return scl;
      }

      /*ѕереопределение ширины кнопок, при отсутстви совпадени€ с гуи проектора по ширине*/
      public void SetBtnWidth(int aPopupWndBtnWidth)
      {
         popupWndBtnWidth = aPopupWndBtnWidth;
      }

      public void SetAligmentText(TextAnchor anAnchor)
      {
          m_labelAnchor = anAnchor;
      }
        
   /* ‘ункци€ отрисовки окна в BeginWindow - отрисовка элементов */
      protected override void popupWndFunc(int id)
      {
         GUI.Label(popupWndCaptionRect, caption, popupWndPart1Skin.label);   //отрисовка заголовка
          if (text != String.Empty)
          {
              // The skin style is copied so that changing its alignment leaves the shared skin
              // untouched.
              GUIStyle tempGuiStyle = new GUIStyle(popupWndPart2Skin.label);
              tempGuiStyle.alignment = m_labelAnchor;
              GUI.Label(popupWndLabelRect, text, tempGuiStyle); //если есть текст - отрисовка текста

          }

          GUI.Box(popupWndHLineRect,  "", popupWndPart1Skin.box); // отрисовка горизонтальной черты
          if (bKeyBoxClose)
          {
              // The close icon only hides the window; no Yes or No callback runs.
              if (GUI.Button(keyBoxClose, "", guiKeyBoxClose.button)) bWndVisible = false; //отрисовка иконки закрыти€ окна
          }

         if (bError)
         {
             GUI.Box(rectErrorBox, "", popupWndPart2Skin.box); //оторисовкаиконка ошибки
         }
         if (countBtn == 1) //отрисовка кнопки и установка событи€ при еЄ нажатии
         {
            if (GUI.Button(popupWndYesBtnRect, btnYesText, popupWndPart1Skin.button))buttonYesFunc();
         }
         else if (countBtn == 2) //отрисовка кнопок и установка событи€ при их нажатии
         {
            if (GUI.Button(popupWndYesBtnRect, btnYesText, popupWndPart1Skin.button))buttonYesFunc();
            if (GUI.Button(popupWndNoBtnRect, btnNoText, popupWndPart1Skin.button))buttonNoFunc();
         }
      } 
   }
}
