/*
 * Debug routine that word-wraps each line of the opening text at 90 characters and prints every
 * wrapped line with its length. It then prints the border and bounds size of the coba sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Cobacobascript : MonoBehaviour {

	public TextAsset opening;
	public Sprite coba;

	

	void Start () {
		string[] sentencesArr = opening.text.Split("\n"[0]);
		int lineLimit = 90;

		for(int i = 0; i < sentencesArr.Length;i++){
			string sentence = sentencesArr[i];

			string[] words = sentence.Split(" "[0]);
			string newSentence = string.Empty;
			List<string> sentences = new List<string>();
			for(int j = 0; j < words.Length; j++){
				string tempNew = newSentence;
				newSentence += words[j];
				// When a word pushes the line past 90 characters, the text before that word
				// becomes a line and the word starts the next one. For example, 88 characters plus
				// a space plus a 5-letter word make 94, so the first 88 characters are kept.
				if(newSentence.Length > lineLimit){
					sentences.Add(tempNew.TrimEnd(" "[0]));
					print(tempNew.Length);
					newSentence = words[j];
				}
				newSentence += " ";
			}
			if(newSentence != string.Empty){
				newSentence = newSentence.TrimEnd(" "[0]);
				sentences.Add(newSentence);
			}
			string finalText = string.Empty;

			string[] sentencesParent = sentences.ToArray();

			for(int j = 0; j < sentencesParent.Length; j++){
				finalText += sentences[j];
				finalText += "("+sentences[j].Length+")\n";
			}
			print(finalText);
			print("---");
		}

		print("Coba Sprite");

		print("Border:");
		print(coba.border);

		print("Bound:");
		print(coba.bounds.size);
	}
}
