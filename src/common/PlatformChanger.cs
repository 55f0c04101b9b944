/*
 * Adjusts a UI object at startup according to the platform it runs on. Awake detects the platform;
 * Start picks inPlatforms when it is listed in platforms and outPlatforms otherwise, then applies
 * only the fields whose isNeedChange flag is set: active state, interactability of a Button and/or
 * InputField, and anchors.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.common {
  [AddComponentMenu("MyScripts/PlatformChanger")]
  public class PlatformChanger : MonoBehaviour {

    public enum Platform { WIN, ANDROID, IOS, WSA, UNKNOWN }

    /// <summary>
    /// A flagged bool: isActive is applied only when isNeedChange is true.
    /// </summary>
    [System.Serializable]
    public struct Active {
      public bool isNeedChange;
      public bool isActive;
    }

    [System.Serializable]
    public struct Vec2 {
      public bool isNeedChange;
      public Vector2 vector;
    }

    [System.Serializable]
    public struct State {
      public Active active;
      public Active interactive;

      public Vec2 anchorMin;
      public Vec2 anchorMax;      
    }

    /// <summary>
    /// Platforms that select inPlatforms; Awake never yields UNKNOWN, so listing it matches
    /// nothing.
    /// </summary>
    public Platform[] platforms;

    public State inPlatforms;
    public State outPlatforms;

    private Platform _currPatform;

    // Use this for initialization
    private void Awake() {
      // The platform the app runs on; any other than Android, iOS and WSA counts as WIN.
      switch (Application.platform) {
        case RuntimePlatform.Android: _currPatform = Platform.ANDROID; break;
        case RuntimePlatform.IPhonePlayer: _currPatform = Platform.IOS; break;
        case RuntimePlatform.WSAPlayerX86:
        case RuntimePlatform.WSAPlayerX64:
        case RuntimePlatform.WSAPlayerARM: _currPatform = Platform.WSA; break;
        default: _currPatform = Platform.WIN; break;
      }
    }

    // Use this for initialization
    private void Start() {
      // Awake runs before Start, so the platform is known here. Example: platforms = {ANDROID} on
      // an iPhone selects outPlatforms.
      var state = platforms.Contains(_currPatform) ? inPlatforms : outPlatforms;

      if (state.active.isNeedChange) {
        gameObject.SetActive(state.active.isActive);
      }

      if (state.interactive.isNeedChange) {
        Button btn = GetComponent<Button>();
        if (btn) btn.interactable = state.interactive.isActive;

        InputField ipField = GetComponent<InputField>();
        if (ipField) ipField.interactable = state.interactive.isActive;
      }

      if (state.anchorMin.isNeedChange) {
        // Anchor changes need a RectTransform on this object.
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        rectTransform.anchorMin = state.anchorMin.vector;
      }

      if (state.anchorMax.isNeedChange) {
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        rectTransform.anchorMax = state.anchorMax.vector;
      }

    }

  }
}
