/*
 * An on-screen keyboard that forwards key presses to the InputFieldController attached through
 * SetInputField. It switches between the "Chars" panel and digits by hiding that panel, shows or
 * hides the Russian layout, and flips case by rewriting key labels. Disabling the object, through
 * Cancel, OnClose or an Enter with no listener, tells the attached field it lost focus and
 * detaches it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Assets.common
{
	
public class KeyboardController : MonoBehaviour
{
	public enum Type { CHARS, DIGITS }
	
	private InputFieldController _inpfController;
	
	private bool _isRus;
	private bool _isLowerCase;
	
	private const string _CHILD_NAME_CHARS = "Chars";
	private const string _CHILD_NAME_RUS = "Rus";
	private const string _CHILD_NAME_ENG = "Eng";
	private const string _SPACE = " ";
	
	private GameObject _objChars;
	private GameObject _objRus;
	private GameObject _objEng;
	
	public Action onEnterPress;
	
	void Awake ()
	{
		// The child panels are looked up by name once, in Awake, so Start and the button handlers
		// can rely on them.
		if (!_objChars) _objChars = transform.Find(_CHILD_NAME_CHARS).gameObject;
		if (!_objRus) _objRus = _objChars.transform.Find(_CHILD_NAME_RUS).gameObject;
		if (!_objEng) _objEng = _objChars.transform.Find(_CHILD_NAME_ENG).gameObject;
	}
	
	// Use this for initialization
	void Start ()
	{
		// The Russian layout starts active only when the system language is Russian, and keys
		// start in lower case.
		_isRus = Application.systemLanguage == SystemLanguage.Russian;
		_isLowerCase = true;
		_objRus.SetActive(_isRus);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetButtonDown("Cancel")) OnClose();
	}
	
	void OnDisable ()
	{
		if (!_inpfController) return;
		
		_inpfController.OnFocusMissing();
		_inpfController = null;
	}
	
	public void SetInputField (InputFieldController inpfController, Type state)
	{
		// When the same field is passed again, the method returns early and the panel stays as it
		// is, even if the requested state differs.
		if (_inpfController == inpfController) return;
		
		if (_inpfController) _inpfController.OnFocusMissing();
		_inpfController = inpfController;
		
		switch(state)
		{
		case Type.CHARS:
			_objChars.SetActive(true);
			break;
		case Type.DIGITS:
			_objChars.SetActive (false);
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}
	
	public void OnKey(Text text)
	{
		// The key's own label text is inserted, so the case shown on the key is the case typed.
		_inpfController.AddSymbol(text.text);
	}
	
	public void OnDelete()
	{
		_inpfController.DeleteSymbol();
	}
	
	public void OnShift()
	{
		_isLowerCase = !_isLowerCase;
		GameObject objLanguage = _isRus ? _objRus : _objEng;
		// Only the active layout is relabelled. OnLang reapplies the current case after a switch.
		// For example, pressing Shift in Russian and then switching language leaves the English
		// labels upper case too.
		ChangeCase(objLanguage, _isLowerCase);
	}
	
	public void OnSpace()
	{
		_inpfController.AddSymbol(_SPACE);
	}
	
	public void OnDigits()
	{
		_objChars.SetActive(false);
	}
	
	public void OnChar()
	{
		_objChars.SetActive(true);
	}
	
	public void OnLang()
	{
		_isRus = !_isRus;
		_objRus.SetActive(_isRus);
		GameObject objLanguage = _isRus ? _objRus : _objEng;
		ChangeCase(objLanguage, _isLowerCase);
	}
	
	public void OnEnter()
	{
		// A listener takes over Enter completely. Without one, the keyboard just closes.
		if (onEnterPress != null) 
		{
			onEnterPress();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	public void OnClose()
	{
		gameObject.SetActive(false);
	}
		
	/// <summary>
	/// Walks two levels: each row under obj, then each key in that row, rewriting the first Text
	/// found under that key.
	/// </summary>
	private static void ChangeCase(GameObject obj, bool isToLower)
	{
		for (int i = 0; i < obj.transform.childCount; i++)
		{
			Transform trans = obj.transform.GetChild(i);
			for (int j = 0; j < trans.childCount; j++)
			{
				string str = trans.GetChild(j).GetComponentInChildren<Text>().text;
					str = isToLower ? str.ToLower() : str.ToUpper();
				trans.GetChild(j).GetComponentInChildren<Text>().text = str;
				
			}
		}
	}
}
}
