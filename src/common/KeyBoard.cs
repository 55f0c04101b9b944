/*
 * Keeps the text typed on a keyboard and, in Update, draws it as an IMGUI text field whose edits
 * are written back to m_keyboardText. Line breaks are stripped before drawing, so the stored text
 * is single-line after each Update. A digit keypad can be attached, and DrawDigit forwards to it.
 */
using System;
using UnityEngine;

namespace Assets.common {

  public class KeyBoard {
      //Объявляем тип клавиши
      public static int NUMBER_KEYBOARD = 1;
      public static int CHAR_KEYBOARD = 2;
      public static int URL_KEYBOARD = 3;
      private String m_keyboardText = String.Empty;
      
      private GUIButton m_keyboardBtn;
      private DigitKeyBoard m_digitKeyBoard;
      private DateTime m_openKeyBoardTime = DateTime.Now;
      

      public KeyBoard() {
        m_keyboardBtn = new GUIButton();
      }

      public void SetType(int aType) {
      }

      public void Show() {
      }

      public void Hide() {
      }

      public Boolean IsDone() {
      return false;
      }

      public void ClearKeyboardText() {
        m_keyboardText = String.Empty;
      }

      public void SetText(String aText) {
        m_keyboardText = aText;
      }
      
      public String GetText() {
        return m_keyboardText;
      }

      public void SimpleUpdate() {
      }

      public void AfterUpdate() {
      }

      public void Update(Rect aOtherRect, GUIStyle aStyle) {
        SimpleUpdate();

        // GUI.TextField works only inside OnGUI, so Update must be called from there.
        m_keyboardText = GUI.TextField(aOtherRect,
                                       m_keyboardText.Replace("\n", string.Empty).Replace("\r", string.Empty), aStyle);
      }

      public bool DrawDigit(bool anInOtherWnd) {
        // Returns false while no digit keypad is attached.
        if (m_digitKeyBoard != null) return m_digitKeyBoard.Draw(anInOtherWnd);

        return false;
      }

      public void SetAndroidDigitKeyBoard(DigitKeyBoard aDigitKeyboard) {
        m_digitKeyBoard = aDigitKeyboard;
      }

    }
}
