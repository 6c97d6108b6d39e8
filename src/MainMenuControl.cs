/*
 * Routes main-menu buttons into the next scene, using the SceneChanger and GameManager that sit on
 * the object tagged "SceneChanger". The Play button first makes sure a relaxed choice has been
 * saved, and shows a confirm window when it has not. It then goes to the opening scene or straight
 * to gameplay, depending on openingMovie. ToGamePlay starts a chosen stage directly, and index 4
 * loads custom stage text from disk instead.
 */
using UnityEngine;
using System.IO;

public class MainMenuControl : MonoBehaviour {
	
	SceneChanger sceneChanger;
	GameManager gameManager;
	Animation stageSelectAnim;

	/// <summary>
	/// ToGamePlay applies this relaxed setting to built-in stages; it starts true and follows
	/// RelaxedToggled.
	/// </summary>
	bool relaxed;

	// Use this for initialization
	void Start () {
		InitVars();
	}

	void InitVars()
	{
		relaxed = true;
		GameObject sceneObj = GameObject.FindGameObjectWithTag ("SceneChanger");
		sceneChanger = sceneObj.GetComponent<SceneChanger>();
		gameManager = sceneObj.GetComponent<GameManager> ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void MenuPlayButtonPresed()
	{
		if (!gameManager.relaxedSaved) {
			ShowRelaxedWindow ();
		} else {
			GoToNextStage ();
		}
	}

	public void SetRelaxedValue(bool relaxed)
	{
		// Marking the choice as saved makes later Play presses skip the confirm window and go
		// straight to GoToNextStage.
		gameManager.relaxedSaved = true;
		gameManager.relaxed = relaxed;
		gameManager.SaveCurrentPlayerData ();
		GoToNextStage ();
	}

	void ShowRelaxedWindow()
	{
		ConfirmControl confirm = transform.Find ("ConfirmRelaxed").GetComponent<ConfirmControl> ();
		confirm.ShowWindow ();
	}

	void GoToNextStage()
	{
		if (!gameManager.openingMovie) {
			sceneChanger.ChangeToOpeningScene ();
		} else {
			gameManager.LoadStageDesign ();
			sceneChanger.ChangeToGameplayScene ();
		}
	}

	public void QuitPressed()
	{
		Application.Quit ();
	}


	public void ToGamePlay(int index)
	{
		// Index 4 reads the first file that GetFiles returns from the CustomStage folder; this
		// path uses neither the relaxed flag nor LoadStageDesign.
		if (index == 4) {
			CheatControl checker = gameManager.transform.GetComponent<CheatControl> ();
			string path = checker.path + "CustomStage/";
			if (Directory.Exists (path)) {
				string[] files = Directory.GetFiles(path);
				if (files.Length > 0) {
					string file = files [0];
					print (file);
					gameManager.stageIndex = index;
					gameManager.stageText = File.ReadAllText (file);
					sceneChanger.ChangeToGameplayScene ();
				} else {
					print ("No File at : " + path);
				}
			} else {
				print ("No custom dir exist");
			}
		} else {
			gameManager.stageIndex = index;
			gameManager.LoadStageDesign ();
			gameManager.relaxed = relaxed;
			sceneChanger.ChangeToGameplayScene ();
		}
	}

	public void RelaxedToggled(bool state)
	{
		relaxed = state;
	}
}
