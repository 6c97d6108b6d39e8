/*
 * Runs a scripted conversation between at most two on-screen slots, each with its own speech box.
 * InitChat starts LoadResources, which reads the chat text, spawns a character for each distinct
 * placed speaker code and loads a voice clip for each line. StartChat shows the chat at once if
 * loading is done, or marks it to be shown when loading finishes. NextDialog then steps through
 * the lines on timers or through NextPressed, fading characters, typing text and playing voices.
 * FinishingDialog reports to the parent UpgradeControl and hides everything.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ChatControl : MonoBehaviour {

	public string[] characterCode;
	public Transform[] characterPrefab;
	public AudioSource audioTransform;
	public DialogBoxType dialogBoxType;
	public Sprite[] dialogBoxes;
	public Transform characterParent;

	/// <summary>
	/// Zero-based slot whose speech box is currently showing; -1 before the first line.
	/// </summary>
	int currentActiveChatBox;
	int dialogIndex;

	/// <summary>
	/// Distinct speaker codes ending in a digit of 1 or more, in order of first appearance, for
	/// example A1 and B2; the digit names the slot.
	/// </summary>
	List<string> characterOnScreen;
	/// <summary>
	/// Spawned character transforms, matched by index to characterOnScreen.
	/// </summary>
	List<Transform> characterObj;
	string[] dialogs;
	/// <summary>
	/// One entry per dialog line; a line whose code ends in 0 keeps a null entry.
	/// </summary>
	public AudioClip[] dialogVoices;
	bool loadResourceDone;
	bool directPlay;
	Animation hiderAnim;
	GameObject charContainer;
	GameObject skipButton;
	GameObject nextButton;
	UpgradeControl upgradeControl;
	List<Text> dialogTexts;
	/// <summary>
	/// Code of the character in slot 1 and in slot 2, or an empty string when the slot is empty.
	/// </summary>
	List<string> displayedChara;

	void Start () {
		InitVars();
	}

	void InitVars(){
		hiderAnim = transform.Find("Hider").GetComponent<Animation>();
		charContainer = transform.Find("Chars").gameObject;
		skipButton = transform.Find("SkipBtn").gameObject;
		nextButton = transform.Find("NextBtn").gameObject;
		upgradeControl = GetComponentInParent<UpgradeControl>();

		displayedChara = new List<string>();
		displayedChara.Add(string.Empty);
		displayedChara.Add(string.Empty);

		dialogTexts = new List<Text>();
		// One speech box per child of Chars, in slot order. Each box starts with a fully
		// transparent background and empty text.
		for(int i = 0;i < charContainer.transform.childCount; i++){
			Text textComp = charContainer.transform.GetChild(i).Find("ChatBox/Text").GetComponent<Text>();
			Image bgImgComp = textComp.transform.parent.Find("BG").GetComponent<Image>();
			Color bgClr = Color.white;
			bgClr.a = 0f;
			bgImgComp.color = bgClr;
			textComp.text = string.Empty;
			dialogTexts.Add(textComp);
		}
	}

	/// <summary>
	/// Must be called before StartChat. It clears the load flags and starts loading the chat with
	/// this index.
	/// </summary>
	public void InitChat(int index){
		loadResourceDone = false;
		directPlay = false;
		
		dialogIndex = -1;
		StartCoroutine(LoadResources(index));
	}

	public void StartChat(){
		if(loadResourceDone){
			ShowChat();
		}else{
			directPlay = true;
		}
	}

	public void ShowChat(){
		// No box is active yet, so the first NextDialog sees a speaker change and shows its box.
		currentActiveChatBox = -1;
		hiderAnim.Play("ChatHiderShow");
		Debug.Log("Chara Obj Count : "+ characterObj.Count);

		//SET ACTIVE CHARA
		for(int i = 0; i < characterOnScreen.Count; i++){
			// The last character of a code is its slot digit. The first code ending in 1 is faded
			// in and stored in slot 0, and the loop below does the same for digit 2.
			int posReferer = int.Parse(characterOnScreen[i].Substring(characterOnScreen[i].Length-1,1));
			if(posReferer == 1){
				
				Animator charaAnim = characterObj[i].GetComponentInChildren<Animator>();
				if(charaAnim){
					charaAnim.enabled = true;
					print("Triggering");
					charaAnim.SetTrigger("fadein");
				}
				displayedChara[0] = characterOnScreen[i].Substring(0,characterOnScreen[i].Length-1);
				break;
			}
		}

		for(int i = 0; i < characterOnScreen.Count; i++){
			int posReferer = int.Parse(characterOnScreen[i].Substring(characterOnScreen[i].Length-1,1));
			if(posReferer == 2){
				Animator charaAnim = characterObj[i].GetComponentInChildren<Animator>();
				if(charaAnim){
					charaAnim.enabled = true;
					charaAnim.SetTrigger("fadein");
				}
				displayedChara[1] = characterOnScreen[i].Substring(0,characterOnScreen[i].Length-1);
				break;
			}
		}
		// The first line appears after half a second, and the buttons appear a tenth of a second
		// later.
		Invoke("NextDialog",0.5f);
		Invoke("ActivateNextButton",0.6f);
	}

	public void ActivateNextButton(){
		nextButton.SetActive(true);
		skipButton.SetActive(true);
	}

	public void NextDialog(){
		// Cancels the pending automatic advance so that a manual press does not advance twice.
		if(IsInvoking("NextDialog")){
			print("Canceling Invoke");
			CancelInvoke("NextDialog");
		}

		dialogIndex++;
		if(dialogIndex >= dialogs.Length){
			FinishingDialog();
		}else{
			// Each line holds the speaker code, then '#', then the spoken text.
			string[] splitDialog = dialogs[dialogIndex].Split("#"[0]);
			string speakerCode = splitDialog[0];
			int prevSpeakerId = currentActiveChatBox;

			int isSpecifyChara;
			bool isSpecified = false;
			
			// A trailing digit fixes the slot: 1 or 2 places the character and 0 hides it. A code
			// with no digit speaks from the slot where that character already stands.
			if(int.TryParse(speakerCode.Substring(speakerCode.Length-1,1), out isSpecifyChara)){
				isSpecified = true;
			}

			//SET ACTIVE CHARA
			if(isSpecified){
				// Converts the digit to a zero-based slot, so a code ending in 0 becomes -1.
				isSpecifyChara--;

				if(isSpecifyChara >= 0){
					currentActiveChatBox = isSpecifyChara;
					string cdMem = displayedChara[isSpecifyChara];
					string gotSpecifyChara = speakerCode.Substring(0,speakerCode.Length-1);
					print("KK "+cdMem+"-"+gotSpecifyChara);
					// The fade-out and fade-in run only when a different character takes the slot;
					// a repeat speaker keeps its place.
					if(cdMem != gotSpecifyChara){
						//FADE OUT CHARA
						if(cdMem != string.Empty){
							// Rebuilds the outgoing character's full code from its name and slot,
							// so A in slot 0 gives A1.
							string fullCode = cdMem + (isSpecifyChara+1).ToString();
							int charObjIndex = characterOnScreen.IndexOf(fullCode);
							Animator charaAnim = characterObj[charObjIndex].GetComponentInChildren<Animator>();
							if(charaAnim){
								charaAnim.SetTrigger("fadeout");
							}
						}

						//FADE IN CHARA
						int currCharacterId = characterOnScreen.IndexOf(speakerCode);
						Animator charaAnim2 = characterObj[currCharacterId].GetComponentInChildren<Animator>();
						if(charaAnim2){
							charaAnim2.enabled = true;
							charaAnim2.SetTrigger("fadein");
						}

						displayedChara[isSpecifyChara] = gotSpecifyChara;
					}
				}else{
					// A hide line keeps the previous box active and plays ChatCharaHide on the
					// object found through the character's current slot.
					currentActiveChatBox = prevSpeakerId;
					int currCharacterId = displayedChara.IndexOf(speakerCode.Substring(0,speakerCode.Length-1));
					string finalChara = speakerCode.Substring(0,speakerCode.Length-1)+(currCharacterId+1).ToString();
					int charaPosRef = characterOnScreen.IndexOf(finalChara);
					Animation characterOut = characterObj[charaPosRef].GetComponent<Animation>();
					characterOut.Play("ChatCharaHide");
					//HIDE CHARA
				}

				// A hide line takes no time. Its slot is cleared and the next line runs at once
				// without voice or text, which is why LoadResources leaves its clip null.
				if(isSpecifyChara < 0){
					int currCharacterId = displayedChara.IndexOf(speakerCode.Substring(0,speakerCode.Length-1));
					displayedChara[currCharacterId] = string.Empty;
					CancelInvoke("NextDialog");
					NextDialog();
					return;
				}
			}else{
				print("Kosong");
				print(speakerCode);
				// The speaker must already be shown. Its slot number plus one is appended so that
				// the code matches an entry in characterOnScreen.
				currentActiveChatBox = displayedChara.IndexOf(speakerCode);
				print(displayedChara);
				print(currentActiveChatBox);
				speakerCode += (currentActiveChatBox+1).ToString();
			}

			print(dialogs[dialogIndex]);
			print(dialogIndex+" - "+dialogVoices.Length);

			// The line stays up for the length of its voice plus one second, so a 4 s clip moves
			// on after 5 s.
			float waitTime = dialogVoices[dialogIndex].length + 1f;
			
			int charaIndexPos = characterOnScreen.IndexOf(speakerCode);
			print(speakerCode);
			print(charaIndexPos);
			// Child 1 of the character gives the height that the speech box is moved to below.
			Vector3 textPos = characterObj[charaIndexPos].GetChild(1).position;

			//change box if changed
			if(prevSpeakerId != currentActiveChatBox){
				for(int i = 0;i< dialogTexts.Count; i++){
					Animation boxAnim = dialogTexts[i].transform.parent.GetComponent<Animation>();
					if(currentActiveChatBox == i){
						boxAnim.Play("ChatTextBoxShow");
					}else{
						// On the first line no box has been shown yet, so nothing is hidden.
						if(dialogIndex > 0){
							boxAnim.Play("ChatTextBoxHide");
						}
					}
				}
			}

			dialogTexts[currentActiveChatBox].text = splitDialog[1];

			// The height is measured while the full text is set, before the typewriter empties the
			// text and types it back.
			float textHeight = dialogTexts[currentActiveChatBox].preferredHeight;
			dialogTexts[currentActiveChatBox].enabled = false;

			// Typing takes half the clip's length, for example 2 s of a 4 s clip.
			float wordDuration = dialogVoices[dialogIndex].length/2f;
			ChatTypewriter typeWriter = dialogTexts[currentActiveChatBox].transform.GetComponent<ChatTypewriter>();
			typeWriter.SetDuration(wordDuration);
			typeWriter.StartTypeWriting();

			audioTransform.clip = dialogVoices[dialogIndex];
			audioTransform.Play();

			Transform textParent = dialogTexts[currentActiveChatBox].transform.parent;
			Vector3 tp = textParent.position;
			tp.y = textPos.y;
			textParent.position = tp;

			RectTransform bgRct = textParent.Find("BG").GetComponent<RectTransform>();
			Vector2 bgSize = bgRct.sizeDelta;
			// NinePatch stretches the background to the text height plus 50. TriStage uses sprite
			// 0 up to 70, sprite 1 above 70 and sprite 2 above 120, so a height of 100 uses
			// dialogBoxes[1].
			if(dialogBoxType == DialogBoxType.NinePatch){
				bgSize.y = textHeight + 50f;
				bgRct.sizeDelta = bgSize;
			}else if(dialogBoxType == DialogBoxType.TriStage){
				Sprite finalSpr = dialogBoxes[0];
				if(textHeight > 70f){
					finalSpr = dialogBoxes[1];
				}
				if(textHeight > 120){
					finalSpr = dialogBoxes[2];
				}
				Image selImg = bgRct.GetComponent<Image>();
				selImg.sprite = finalSpr;
				selImg.SetNativeSize();
			}

			// NextPressed or a hide line can call NextDialog before this delay runs out, and that
			// call cancels this pending one.
			Invoke("NextDialog",waitTime);

		}
	}

	public void FinishingDialog(){
		print("Dialog Finished");
		upgradeControl.TriggerFinishChat();
		HideChat();
	}

	public void HideChat(){
		// Stops any pending NextDialog or ActivateNextButton call so that the closed chat does not
		// advance or show its buttons again.
		CancelInvoke();
		audioTransform.Stop();

		hiderAnim.Play("ChatHiderHide");
		for(int i = 0; i < displayedChara.Count; i++){
			if(displayedChara[i] != string.Empty){
				// Appending slot i+1 rebuilds the full code stored in characterOnScreen.
				string fullCode = displayedChara[i]+(i+1).ToString();
				int charObjIndex = characterOnScreen.IndexOf(fullCode);
				print("Loop:"+i);
				print("DisplayedChara: "+displayedChara[i]);
				print("CharaCode: "+fullCode);
				print("curIdx "+charObjIndex);
				if(charObjIndex >= 0){
					Animator charaAnim = characterObj[charObjIndex].GetComponentInChildren<Animator>();
					charaAnim.SetTrigger("fadeout");
				}
			}
		}

		// Only the box that was last active is hidden.
		Animation textBoxAnim = dialogTexts[currentActiveChatBox].transform.parent.GetComponent<Animation>();
		textBoxAnim.Play("ChatTextBoxHide");

		skipButton.SetActive(false);
		nextButton.SetActive(false);
	}

	//COROUTINE LOADER
	IEnumerator LoadResources(int index){
		// Runs as the coroutine started by InitChat. It loads the chat text from Texts/Chats/chat
		// followed by the index.
		print("Index "+index);
		string resourceName = "Texts/Chats/chat"+index;
		ResourceRequest rxText = Resources.LoadAsync(resourceName);
		
		yield return rxText;

		TextAsset loadedResource = rxText.asset as TextAsset;
		print(loadedResource.text);
		// Lines split on the newline only, so a trailing carriage return stays in the text. Trailing
		// blank lines at the end of the file are dropped.
		dialogs = loadedResource.text.TrimEnd().Split("\n"[0]);


		characterOnScreen = new List<string>();
		for(int i = 0;i < dialogs.Length;i++){
			string[] dialogPart = dialogs[i].Split("#"[0]);
			string speakerCode = dialogPart[0];

			bool isSpecified = false;

			print(speakerCode);
			
			int isSpecifyChara;
			if(int.TryParse(speakerCode.Substring(speakerCode.Length-1,1), out isSpecifyChara)){
				isSpecified = true;
			}

			// Codes ending in 0 or with no digit are skipped, so a character is spawned only for a
			// code that places it in a slot.
			if(isSpecified && isSpecifyChara > 0 && !characterOnScreen.Contains(speakerCode)){
				characterOnScreen.Add(speakerCode);
			}
		}

		for(int i = 0; i < characterParent.childCount; i++){
			int childCount = characterParent.GetChild(i).childCount;
			// A slot with more than one child has all its children destroyed; a slot with a single
			// child is left as it is.
			if(childCount > 1){
				Transform parentTr = characterParent.GetChild(i);
				for(int j = 0; j < childCount; j++){
					Transform child = parentTr.GetChild(j);
					Destroy(child.gameObject);
				}
			}
		}

		//load chara
		characterObj = new List<Transform>();
		Color tweenColor = Color.white;
		tweenColor.a = 0f;
		for(int i = 0; i < characterOnScreen.Count; i++){
			// The name part selects the prefab and the digit selects the slot. The new character
			// becomes that slot's first child, at its local origin and unit scale.
			int selCharIndex = GetCharaIndex(characterOnScreen[i].Substring(0,characterOnScreen[i].Length-1));
			int posRef = int.Parse(characterOnScreen[i].Substring(characterOnScreen[i].Length-1,1))-1;
			Transform parentTr = characterParent.GetChild(posRef);
			Transform chara = Instantiate(characterPrefab[selCharIndex]);
			chara.SetParent(parentTr);
			chara.localPosition = Vector3.zero;
			chara.localScale = Vector3.one;
			chara.SetSiblingIndex(0);
			characterObj.Add(chara);
		}

		dialogVoices = new AudioClip[dialogs.Length];
		for(int i = 0; i < dialogs.Length;i++){
			string[] dialogPart = dialogs[i].Split("#"[0]);
			string speakerCode = dialogPart[0];
			if(speakerCode.Substring(speakerCode.Length-1,1) != "0"){
				// Voice files are numbered from 1, and their folder number is one higher than
				// index. For example, index 2 and the third line load Voice/Chats/3/Chat3.
				string filename = "Voice/Chats/"+(index+1)+"/Chat"+(i+1);
				ResourceRequest rxAudio = Resources.LoadAsync(filename);
				// Clips load one at a time, each after the previous one has finished.
				yield return rxAudio;
				dialogVoices[i] = rxAudio.asset as AudioClip;
			}
		}

		loadResourceDone = true;

		// Shows the chat now if StartChat asked for it while loading was still running.
		if(directPlay){
			ShowChat();
		}
	}

	/// <summary>
	/// A press first completes the typing of the current line, and a press after typing has
	/// finished moves to the next line.
	/// </summary>
	public void NextPressed(){
		Text textComp = dialogTexts[currentActiveChatBox];
		ChatTypewriter charwriter = textComp.transform.GetComponent<ChatTypewriter>();
		if(charwriter.IsFinished()){
			NextDialog();
		}else{
			charwriter.SkipTypewrite();
		}
	}

	/// <summary>
	/// Linear search through characterCode; an unknown name falls back to prefab 0.
	/// </summary>
	int GetCharaIndex(string charaCode){
		for(int i = 0; i< characterCode.Length;i++){
			if(charaCode == characterCode[i]){
				return i;
			}
		}
		return 0;
	}

	void Update () {
	}
}
