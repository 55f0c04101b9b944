/*
 * Connects a UI InputField to an on-screen keyboard object. OnPress activates the keyboard and
 * hands it this controller with a keyboard kind derived from the field's content type; the
 * keyboard then edits the text through AddSymbol and DeleteSymbol. The Image on the same
 * GameObject shows the state by colour: default, editing or wrong input.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.common {

  public class InputFieldController : MonoBehaviour {
    public InputField inputField;

    public GameObject keyBoard;

    [Header("Цвет объекта в обычном состоянии")]
    public Color clrDefault;

    [Header("Цвет когда объект редактируется")]
    public Color clrEdit;

    [Header("Цвет объекта при некорректном вводе")]
    public Color clrWrong;
    
    private const string _NOT_DIGITS = "[^0-9]";

    /// <summary>
    /// The keyboard object is shared: each press rebinds it to this field and switches to the
    /// editing colour.
    /// </summary>
    public void OnPress() {
      keyBoard.SetActive(true);
      keyBoard.GetComponent<KeyboardController>().SetInputField(this, GetKeyboardType());
      OnFocus();
    }

    public void OnFocus() {
      SetSelectedColor();
    }

    public void OnFocusMissing() {
      SetDefaultColor();
    }

    /// <summary>
    /// The colour setters need an Image on this GameObject and write only when the colour differs.
    /// </summary>
    public void SetWrongValue() {
      if (GetComponent<Image>().color != clrWrong)
        GetComponent<Image>().color = clrWrong;
    }

    public void SetSelectedColor() {
      if (GetComponent<Image>().color != clrEdit)
        GetComponent<Image>().color = clrEdit;
    }

    public void SetDefaultColor() {
      if (GetComponent<Image>().color != clrDefault)
        GetComponent<Image>().color = clrDefault;
    }
    
    public void AddSymbol(string symbol) {
      // Input stops once the text reaches characterLimit (0 is no limit).
      if (inputField.characterLimit > 0 && inputField.text.Length == inputField.characterLimit) return;

      SetSelectedColor();

      // Only IntegerNumber fields filter input: "a5b" becomes "5", and a symbol with no digits
      // yields an empty string and is ignored.
      string validateSymbol = ValidateString(symbol);

      if (validateSymbol == string.Empty) return;
      inputField.text += validateSymbol;
    }

    public void DeleteSymbol() {
      if (inputField.text.Length == 0) return;
      
      SetSelectedColor();
      // Removes the last character, so "123" becomes "12".
      inputField.text = inputField.text.Remove(inputField.text.Length - 1);
    }

    /// <summary>
    /// Number-like content types, including Pin and Alphanumeric, get the digit keyboard; the other
    /// listed types get the character keyboard; any other value throws.
    /// </summary>
    public KeyboardController.Type GetKeyboardType() {
      KeyboardController.Type curretType;

      switch (inputField.contentType) {
        case InputField.ContentType.Standard:
        case InputField.ContentType.Autocorrected:
        case InputField.ContentType.Name:
        case InputField.ContentType.EmailAddress:
        case InputField.ContentType.Password:
        case InputField.ContentType.Custom:
          curretType = KeyboardController.Type.CHARS;
          break;
        case InputField.ContentType.IntegerNumber:
        case InputField.ContentType.DecimalNumber:
        case InputField.ContentType.Pin:
        case InputField.ContentType.Alphanumeric:
          curretType = KeyboardController.Type.DIGITS;
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      return curretType;
    }
    
    /// <summary>
    /// Returns str unchanged for every listed content type except IntegerNumber, where all
    /// non-digit characters are removed; unlisted content types throw.
    /// </summary>
    private string ValidateString(string str) {
      switch (inputField.contentType) {
        case InputField.ContentType.Standard:
          break;
        case InputField.ContentType.Autocorrected:
          break;
        case InputField.ContentType.IntegerNumber:
          return Regex.Replace(str, _NOT_DIGITS, string.Empty);
        case InputField.ContentType.DecimalNumber:
          break;
        case InputField.ContentType.Alphanumeric:
          break;
        case InputField.ContentType.Name:
          break;
        case InputField.ContentType.EmailAddress:
          break;
        case InputField.ContentType.Pin:
          break;
        case InputField.ContentType.Password:
          break;
        case InputField.ContentType.Custom:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      return str;
    }

    public string GetText() {
      return inputField.text;
    }

    /// <summary>
    /// Replaces the whole text and always returns an empty string.
    /// </summary>
    public string SetText(string textToSet) {
      inputField.text = textToSet;
      return string.Empty;
    }

    public int GetLength() {
      return inputField.text.Length;
    }
  }

}
