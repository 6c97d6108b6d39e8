/*
 * Keeps a name input upper-case and free of the characters in bannedChar. It also makes Enter or
 * keypad Enter send a submit event to buttonSimulated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class NameFieldControl : MonoBehaviour {

	public Transform buttonSimulated;
	InputField selfNameField;
	// Use this for initialization
	char[] bannedChar;
	void Start () {
		bannedChar = "/\\:*?\"<>|".ToCharArray();
		selfNameField = GetComponent<InputField> ();
		selfNameField.onValueChanged.AddListener (TextChanged);
	}

	// Update is called once per frame
	void Update () {
		PointerEventData pointer = new PointerEventData (EventSystem.current);
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			// Sending the submit event lets Enter act as a submit on buttonSimulated.
			ExecuteEvents.Execute (buttonSimulated.gameObject, pointer, ExecuteEvents.submitHandler);
		}
	}

	public void TextChanged(string text)
	{
		text = text.ToUpper ();
		int caretPos = selfNameField.caretPosition;
		// Each call removes only the first banned character it finds and moves the caret back one:
		// "AB*" with the caret at 3 becomes "AB" with the caret at 2.
		int index = text.IndexOfAny (bannedChar);
		if (index != -1) {
			text = text.Remove (index, 1);
			caretPos--;
		}
		selfNameField.text = text;
		selfNameField.caretPosition = caretPos;
	}

	void EnterInput()
	{
		print ("Name Entered");
		Button b = buttonSimulated.GetComponent<Button> ();
	}
}
