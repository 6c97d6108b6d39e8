/*
 * Fills in and animates a level-complete window. Start caches the window's animation, a child
 * Rotator and two audio sources, and leaves the Rotator off. InitCompleteWindow then shows one
 * star and one stamp per earned star, formats the time as minutes:seconds, and sets the score and
 * bonus texts. It also turns the Rotator on and plays the background sound and the appear
 * animation, and the stamp animation follows 0.8 seconds later. PlayStampSound plays the stamp
 * clip whenever it is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompleteWindowControl : MonoBehaviour {
	private Animation							selfAnim						= null;
	private Rotator								rotateCon						= null;
	private AudioSource							stampAudio						= null;
	private AudioSource							bgSOund							= null;
	public Sprite[]								elementSprites					= null;
	
	// Use this for initialization
	void Start () {
		InitVars ();
	}
	
	void InitVars() {
		selfAnim = GetComponent<Animation> ();
		rotateCon = GetComponentInChildren<Rotator> ();
		stampAudio = transform.Find ("StampSound").GetComponent<AudioSource> ();
		bgSOund = transform.Find ("BGSound").GetComponent<AudioSource> ();
		// The Rotator stays off until InitCompleteWindow turns it on.
		if (rotateCon) {
			rotateCon.enabled = false;
		}
	}

	/// <summary>
	/// Children of Star and StarStamp are paired by index, so StarStamp needs at least as many
	/// children as Star.
	/// </summary>
	public void InitCompleteWindow( int star,  int time, int levelScore, int bonusId, int bonusCount ) {
		Transform starParent				= transform.Find ("Star");
		Transform starStamp					= transform.Find ("StarStamp");
		Image bonusImg						= transform.Find ("BonusElementIcon").GetComponent<Image> ();
		Text timeText						= transform.Find ("Time").GetComponent<Text> ();
		Text scoreText						= transform.Find ("Score").GetComponent<Text> ();
		Text bonusText						= transform.Find ("Bonus").GetComponent<Text> ();
		if (rotateCon) {
			rotateCon.enabled = true;
		}
		for( int i = 0; i < starParent.childCount; i++ ) {
			Transform s						= starParent.GetChild( i );
			Transform ss						= starStamp.GetChild( i );
			bool active							= false;
			if( i < star )
				active							= true;
			s.gameObject.SetActive( active );
			ss.gameObject.SetActive( active );
		}
		string timeS						= string.Empty;
		// Time is in whole seconds: 125 gives minute 2 and second 5, and the padding below shows
		// it as "2:05".
		int minute							= (int)(time / 60.0f);
		int second							= time - (minute * 60);
		string secondS						= second.ToString();
		if( second < 10 )
			secondS							= "0" + secondS;
		timeS								+= minute.ToString () + ":" + secondS;
		timeText.text						= timeS;
		scoreText.text						= levelScore.ToString();
		bonusText.text						= bonusCount.ToString();
		// With a bonus count of zero the icon is hidden and bonusId never indexes elementSprites;
		// otherwise bonusId must be a valid index.
		if( bonusCount == 0 ) {
			bonusImg.enabled				= false;
		}
		else {
			bonusImg.enabled				= true;
			bonusImg.sprite					= elementSprites[ bonusId ];
		}
		bgSOund.Play ();
		selfAnim.Play ("CompleteWindowAppear", PlayMode.StopAll);
		// Both clips play with StopAll, so if the appear clip is still running after 0.8 seconds,
		// StampAppear stops it.
		Invoke ("PlayAppearAnim", 0.8f);
	}
	
	public void PlayStampSound() {
		stampAudio.Play ();
	}
	
	void PlayAppearAnim() {
		selfAnim.Play ("StampAppear", PlayMode.StopAll);
	}

	// Update is called once per frame
	void Update () {
	}
}
