/*
 * Fills and opens a dialog with a text editor, author label, colour button and Save, Delete and
 * Cancel buttons wired to the caller's callbacks. Each wired button runs its callback first and
 * then closes the panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.common {

  public class ModalPanel : MonoBehaviour {

    public  Button colorButton;
    public Button saveButton;
    public Button deleteButton;
    public Button cancelButton;

    public GameObject modalPanelObject;

    public InputField textEditor;

    public Text authorNameText;

    public void Choice (string inputText, Color color, string authorName, UnityAction saveEvent = null, UnityAction deleteEvent = null, UnityAction cancelEvent = null) {

      // Save and Delete are rewired only when a callback is given; otherwise they keep their
      // previous listeners and visibility.
      if (saveEvent != null) {
        saveButton.onClick.RemoveAllListeners();
        saveButton.onClick.AddListener(saveEvent);
        saveButton.onClick.AddListener(ClosePanel);

        saveButton.gameObject.SetActive(true);
      }

      if (deleteEvent != null) {
        deleteButton.onClick.RemoveAllListeners();
        deleteButton.onClick.AddListener(deleteEvent);
        deleteButton.onClick.AddListener(ClosePanel);

        deleteButton.gameObject.SetActive(true);
      }

      cancelButton.onClick.RemoveAllListeners();
      // Without a cancel callback, cancel only closes the panel.
      if (cancelEvent != null)
        cancelButton.onClick.AddListener(cancelEvent);
      cancelButton.onClick.AddListener(ClosePanel);

      cancelButton.gameObject.SetActive(true);

      textEditor.text = inputText;
      // The colour is stored on the editor's background image, where callers read it back.
      textEditor.image.color = color;

      modalPanelObject.SetActive(true);

      authorNameText.text = authorName;

      colorButton.gameObject.SetActive(true);
    }

    private void ClosePanel() {
      modalPanelObject.SetActive(false);
    }

  }
}
