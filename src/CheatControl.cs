/*
 * Turns on developer shortcut keys when a file named Cheat.txt is found in the parent folder of
 * Application.dataPath. InitVars disables the component unless the file exists, which also stops
 * Update from polling keys. F2, F3, F4 and F6 call BoardLogic's singleton or the first
 * UpgradeControl found, after checking that it exists.
 */
using UnityEngine;
using System.IO;

public class CheatControl : MonoBehaviour {

	public string path;

	GameManager gameManager;

	void Start () {
		InitVars();
	}

	void InitVars(){
		gameManager = transform.GetComponent<GameManager>();
		InitPath();
		enabled = false;
		if(File.Exists(path+"Cheat.txt")){
			print("Enabling Cheat");
			enabled = true;
		}
	}

	void InitPath(){
		path = Application.dataPath;
		// Keeps everything up to and including the last slash, so the file name can be appended
		// directly.
		int lastFSlash = path.LastIndexOf("/");
		path = path.Substring(0, lastFSlash+1);
		print(lastFSlash);
		print(path);
	}

	void Update () {
		//INSTANT WIN
		if(Input.GetKeyDown(KeyCode.F2)){
			ActivateInstantWin();
		}
		//FULL ENERGY
		if(Input.GetKeyDown(KeyCode.F3)){
			ActivateFullMana();
		}
		//MAX ELEMENT
		if(Input.GetKeyDown(KeyCode.F4)){
			ActivateMaxElements();
		}
		//TOOLS MAX
		if(Input.GetKeyDown(KeyCode.F6)){
			ActivateMaxTools();
		}
	}

	//INSTANT WIN CHEAT
	void ActivateInstantWin(){
		print("Cheat Instant WIn");
		if(BoardLogic.Instance){
			BoardLogic.Instance.CheatInstantWin();
		}
	}

	//Full Mana Cheat
	void ActivateFullMana(){
		print("Cheat Full Mana");
		if(BoardLogic.Instance){
			BoardLogic.Instance.CheatFullMana();
		}
	}

	void ActivateMaxElements(){
		print("Cheat Max Element");
		UpgradeControl selfUpControl = FindObjectOfType<UpgradeControl>();
		if(selfUpControl){
			selfUpControl.CheatMaxElement();
		}

	}

	void ActivateMaxTools(){
		if(BoardLogic.Instance){
			BoardLogic.Instance.CheatFullTools();
		}
	}

}
