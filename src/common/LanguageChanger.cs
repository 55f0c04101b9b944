/*
 * Swaps a UI element's text and/or sprite for inspector-set alternatives when the system language
 * is not Russian; on Russian systems the designed values stay. The change runs once in Start, and
 * a missing Text or Image component is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.common {
  [AddComponentMenu("MyScripts/LanguageChanger")]
  public class LanguageChanger : MonoBehaviour {

    public bool isChangeText;
    public string text;

    public bool isChangeSprite;
    public Sprite sprite;

    private const string _ERR_MESS_TEXT_EMPTY = "Component 'Text' is null!";
    private const string _ERR_MESS_IMAGE_EMPTY = "Component 'Image' is null!";

    // Use this for initialization
    private void Start() {
      if (isChangeText) ChangeText();

      if (isChangeSprite) ChangeSprite();
    }

    private void ChangeText() {
      Text unityText = GetComponent<Text>();
      if (unityText && !IsRussLang()) {
        unityText.text = text;
      }
    }

    private void ChangeSprite() {
      Image image = GetComponent<Image>();
      if (image && !IsRussLang()) {
        image.sprite = sprite;
      }
    }

    /// <summary>
    /// Depends only on the operating system language.
    /// </summary>
    public static bool IsRussLang() {
      return Application.systemLanguage == SystemLanguage.Russian;
    }

  }
}
