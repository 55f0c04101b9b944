/*
 * Opens the shared sticker dialog for editing an existing sticker or writing a new one, and routes
 * its Save, Delete and Cancel buttons to StickersManager. _sticker holds the sticker being edited;
 * null means the dialog is creating, so Save creates and Delete and Cancel do nothing. An existing
 * sticker is marked as edited while the dialog is open, and that mark blocks a second dialog on
 * it; Cancel clears the mark.
 */
using UnityEngine;
using Assets.common;
using Assets.Teacher.scripts;
using AssemblyCSharp;

public class ModalWindow : MonoBehaviour {

  public ModalPanel modalPanel;

  public StickersManager stickersManager;

  private GameObject _sticker;

  private Participator _participator;
  
  // Use this for initialization
  private void Start() {
    // Inspector references win; otherwise the components are looked up on the objects named
    // Managers and StickersBoard, which must exist.
    modalPanel = modalPanel != null 
          ? modalPanel 
          : GameObject.Find("Managers").GetComponent<ModalPanel>();

    stickersManager = stickersManager != null
          ? stickersManager
          : GameObject.Find("StickersBoard").GetComponent<StickersManager>();

    _participator = Participator.Instance;
  }

  public void SaveDeleteCancel(GameObject sticker) {
    if (StickersManager.m_isStickerTest) return;
    //Имя автора стикера
    string stickerAuthor = string.Empty;
    if (_participator.GetStudent() != null && _participator.GetStudent().GetName() != null) {
      stickerAuthor = _participator.GetStudent().GetName();
    }

    // A sticker is the user's own when its student flag matches this client's role and its author
    // is the current student's name; teachers may edit any sticker.
    bool isMyStudentsSticker = sticker.GetComponent<BaseSticker>().m_isStudent == presentation.IsStudent()
                               && sticker.GetComponent<BaseSticker>().GetAuthor() == stickerAuthor;

    bool isTeacher = presentation.IsTeacher();

    if (sticker.GetComponent<BaseSticker>().m_isEdited || (!isTeacher && !isMyStudentsSticker)) return;
    
    _sticker = sticker;

    stickersManager.SetEditedSticker(sticker.GetComponent<BaseSticker>().m_id, true);

    modalPanel.Choice(
          _sticker.GetComponent<BaseSticker>().GetText(),
          _sticker.GetComponent<BaseSticker>().GetColor(),
          _sticker.GetComponent<BaseSticker>().GetAuthor(),
          SaveFunction, DeleteFunction, CancelFunction);
  }

  public void CreateSaveDeleteCancel() {
    // A new sticker: the one edited last is no longer the dialog's.
    _sticker = null;
    //Имя автора стикера
    string stickerAuthor = string.Empty;
    if (_participator.GetStudent() != null && _participator.GetStudent().GetName() != null) {
      stickerAuthor = _participator.GetStudent().GetName();
    } else {
      // With no student name, the author label is Teacher, in Russian or English by system
      // language.
      stickerAuthor = LanguageChanger.IsRussLang() ? "Преподаватель" : "Teacher";
    }
    
    modalPanel.Choice(string.Empty, StickersManager.yellow, stickerAuthor, SaveFunction, DeleteFunction, CancelFunction);
  }

  public GameObject authorNameText;

  private void SaveFunction() {
    string _text = modalPanel.textEditor.text;
    Color _textColor = modalPanel.textEditor.image.color;

    // Unity's object test also treats a destroyed sticker as missing, so Save then creates a new
    // one.
    if (!_sticker) {
      stickersManager.CreateSticker(_text, _textColor);
      StickersManager.m_isAnswered = true;
    } else
      stickersManager.UpdateSticker(_sticker.GetComponent<BaseSticker>().m_id, _text, _textColor, new Vector3());

  } //SaveFunction

  private void DeleteFunction() {
    if (!_sticker) return;
    stickersManager.DeleteSticker(_sticker.GetComponent<BaseSticker>().m_id);
  } //DeleteFunction

  private void CancelFunction() {
    if (!_sticker) return;
    stickersManager.SetEditedSticker(_sticker.GetComponent<BaseSticker>().m_id, false);

  } //CancelFunction

}
