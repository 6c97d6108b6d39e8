/*
 * Runs the options and credits panels, using the GameManager on the "SceneChanger" object as the
 * store of settings. ShowOption copies the current values into local fields and the widgets. Sound
 * toggles and sliders are pushed to GameManager at once so they take effect live, while fullscreen
 * and tutorial are only kept locally. HideOption hands all six values to ChangePlayerOption and
 * saves them under the last player's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsControl : MonoBehaviour {

	public Animation creditAnim;
	public Toggle sfxToggle;
	public Toggle musicToggle;
	public Toggle fullscreenToggle;
	public Toggle tutorialToggle;
	public CustomSlider sfxSlider;
	public CustomSlider musicSlider;

	Transform hiderObj;
	Animation selfAnim;	
	GameManager gameManager;
	CreditRoller creditRoller;

	bool sfx;
	bool music;
	bool fullscreen;
	bool tutorial;

	int sfxVol;
	int musicVol;

	// Use this for initialization
	void Start () {
		hiderObj = transform.Find ("Hider");
		selfAnim = GetComponent<Animation> ();
		GameObject gameManagerObj = GameObject.Find ("SceneChanger");
		gameManager = gameManagerObj.GetComponent<GameManager>();
		creditRoller = creditAnim.transform.GetComponent<CreditRoller> ();
	}

	public void ShowOption()
	{
		InitOptionValue ();
		hiderObj.gameObject.SetActive (true);
		selfAnim.Play ("OptionEnter", PlayMode.StopAll);

	}

	public void InitOptionValue()
	{
		sfx = gameManager.sfx;
		music = gameManager.music;
		// Fullscreen is read from the live Screen state, not from GameManager.
		fullscreen = Screen.fullScreen;
		tutorial = gameManager.tutorial;
		sfxVol = gameManager.sfxVolume;
		musicVol = gameManager.musicVolume;
		sfxToggle.isOn = sfx;
		musicToggle.isOn = music;
		fullscreenToggle.isOn = fullscreen;
		tutorialToggle.isOn = tutorial;

		sfxSlider.InitValue (sfxVol);
		musicSlider.InitValue (musicVol);
	}

	public void SFXChanged(bool value)
	{
		sfx = value;
		gameManager.sfx = value;
		gameManager.ChangeSFXMute ();
	}
	public void MusicChanged(bool value)
	{
		music = value;
		gameManager.music = value;
		gameManager.ChangeBGMMute ();
	}
	public void FullScreenChanged(bool value)
	{
		fullscreen = value;
	}
	public void TutorialChanged(bool value)
	{
		tutorial = value;
	}


	/// <summary>
	/// Any slider not named "SFXSlider" is treated as the music slider.
	/// </summary>
	public void SliderChanged(string name, int value)
	{
		if (name == "SFXSlider") {
			sfxVol = value;
			gameManager.sfxVolume = value;
			gameManager.ChangeSFXVolume ();
		} else {
			musicVol = value;
			gameManager.musicVolume = value;
			gameManager.ChangeBGMVolume ();
		}
	}

	public void HideOption()
	{
		// This is the point where fullscreen and tutorial changes reach GameManager.
		gameManager.ChangePlayerOption (sfx, music, fullscreen, tutorial, sfxVol, musicVol);
		string lastPlayer = gameManager.lastPlayer;
		gameManager.SavePlayerData (lastPlayer);
		hiderObj.gameObject.SetActive (false);
		selfAnim.Play ("OptionExit", PlayMode.StopAll);
	}

	public void ShowCredit()
	{
		selfAnim.Play ("CreditEnter", PlayMode.StopAll);
		// The roller starts together with the credit panel, and HideCredit stops it again.
		creditRoller.StartCreditRoll ();
	}

	public void HideCredit()
	{
		selfAnim.Play ("CreditExit", PlayMode.StopAll);
		creditRoller.StopCreditRoll ();
	}

	// Update is called once per frame
	void Update () {
		
	}
}
