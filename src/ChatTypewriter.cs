/*
 * Reveals a UI Text over a set duration. After SetDuration, StartTypeWriting takes the current
 * text, clears it and starts a coroutine that shows a growing prefix. SkipTypewrite stops the
 * coroutine and shows the whole text, and IsFinished reports to ChatControl when the text is
 * complete.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ChatTypewriter : MonoBehaviour {

	Text selfText;
	string textToType;
	bool isFinished;
	float duration;

	IEnumerator typewriterCoroutine;

	void Start () {
		InitVars();
	}

	void InitVars(){
		selfText = GetComponent<Text>();
	}

	public void StartTypeWriting(){
		if(!selfText){
			selfText = GetComponent<Text>();
		}

		textToType = selfText.text;
		selfText.text = string.Empty;
		selfText.enabled = true;
		isFinished = false;

		// Stops an earlier run so that two coroutines never write to the same text.
		if(typewriterCoroutine != null){
			StopCoroutine(typewriterCoroutine);
		}
		typewriterCoroutine = Typewriting();
		StartCoroutine(typewriterCoroutine);
	}

	IEnumerator Typewriting(){
		// Each letter gets the duration divided by the length, so 2 s over 40 letters is 0.05 s.
		// After step i the prefix holds i letters, and the full text is set once the loop ends.
		float durPerLetter = duration/textToType.Length;
		string currentText = string.Empty;
		for(int i = 0; i < textToType.Length; i++){
			currentText = textToType.Substring(0,i);
			selfText.text = currentText;
			yield return new WaitForSeconds(durPerLetter);
		}
		selfText.text = textToType;
		isFinished = true;
	}

	public void SkipTypewrite(){
		StopCoroutine(typewriterCoroutine);
		selfText.text = textToType;
		isFinished = true;
	}

	public void SetDuration(float dur){
		duration = dur;
	}

	public bool IsFinished(){
		return isFinished;
	}

	void Update () {
	}
}
