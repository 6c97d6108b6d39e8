/*
 * Shows a match badge for a match of matchNumber tiles and plays its sound and animation. After
 * one second it flies the badge to the mana bar's centre in 0.3 s, and on arrival Update reports
 * matchNumb to BoardLogic as mana energy and plays the dismiss animation. CreateMatch must be
 * called first, since it fetches the components and keeps Update off until the flight starts.
 */
using UnityEngine;

public class MatchControl : MonoBehaviour {

	public Sprite[] matchImages;
	public AudioClip matchClip;
	public int matchNumb;

	Vector3 startPos;
	Vector3 endPos;

	float time;
	float startTime;
	SpriteRenderer selfImage;
	AudioSource selfAudio;
	Animation selfAnim;

	// Use this for initialization
	void Start () {
		
	}

	public void CreateMatch(int matchNumber)
	{
		this.enabled = false;
		selfImage = transform.Find ("Image").GetComponent<SpriteRenderer> ();
		selfAudio = GetComponent<AudioSource> ();
		selfAnim = GetComponent<Animation> ();
		this.matchNumb = matchNumber;

		// Sprites start at a four-tile match, and the last sprite covers all larger ones: with
		// three sprites, 4 picks sprite 0 and 9 picks sprite 2.
		int index = matchNumb - 4;
		if (index >= matchImages.Length) {
			index = matchImages.Length - 1;
		}
		selfAudio.clip = matchClip;
		bool expt = false;
		if (index < 0) {
			expt = true;
		}
		if (index >= matchImages.Length) {
			expt = true;
		}
		if (expt) {
			print ("Match Index : " + index);
			print ("Match Index : " + matchNumber);
		}
		selfImage.sprite = matchImages [index];
		selfAudio.Play ();
		selfAnim.Play ("MatchXAnim", PlayMode.StopAll);
		Invoke ("ToManaBar", 1);
	}

	void ToManaBar()
	{
		startPos = transform.position;
		endPos = startPos;
		Vector3 manaLoc = BoardVisualizer.Instance.GetManaEnergyCentralPos ();
		// Only x and y move toward the bar; z stays at the badge's own depth.
		endPos.x = manaLoc.x;
		endPos.y = manaLoc.y;
		time = 0.3f;
		startTime = Time.time;
		this.enabled = true;
	}

	// Update is called once per frame
	void Update () {
		Vector3 pos = LinearMove (DeltaTime ());
		transform.position = pos;
		// DeltaTime returns exactly 1 once the flight time has passed, so this equality check ends
		// the flight.
		if (DeltaTime () == 1) {
			this.enabled = false;
			transform.position = endPos;
			ReportFinishMana ();
			selfAnim.Play ("MatchXDismissed", PlayMode.StopAll);
		}
	}

	void DestroyMatchX()
	{
		Destroy (this.gameObject);
	}

	void ReportFinishMana()
	{
		BoardLogic.Instance.ReportManaEnergy (matchNumb);
	}

	float DeltaTime()
	{
		float deltaTime = Time.time - startTime;
		if (deltaTime < time) {
			// With time 0.3, an elapsed 0.15 s gives 0.5, and any elapsed time of 0.3 s or more
			// gives 1.
			return deltaTime / time;
		}
		return 1;
	}

	Vector3 LinearMove(float delta)
	{
		Vector3 pos = startPos;
		pos.x = Mathf.Lerp (startPos.x, endPos.x, delta);
		pos.y = Mathf.Lerp (startPos.y, endPos.y, delta);
		return pos;
	}
}
