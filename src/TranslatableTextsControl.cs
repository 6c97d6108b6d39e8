using UnityEngine;
using UnityEngine.UI;

public class TranslatableTextsControl : MonoBehaviour
{
	public TextType textType;
	public TextAsset textTranslation;
	public Text[] textObjects;
	public int lineNumber;

	// Use this for initialization
	void Start ()
	{
		SetTranslatedText ();
	}

	private void SetTranslatedText()
	{
		// Whole puts the whole asset into the first text. Any other type takes one line of the
		// asset into this object's own Text, counting lines from 0.
		if(textType == TextType.Whole)
		{
			Text txt = textObjects [0];
			txt.text = textTranslation.text;
		}
		else
		{
			Text txt = GetComponent<Text>();
			// Splits on newline only, so a trailing carriage return stays in the line.
			string[] textSplit = textTranslation.text.Split ("\n"[0]);
			txt.text = textSplit[lineNumber];
		}
	}
}
