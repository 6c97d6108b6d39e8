/*
 * Picks one of the assigned clips by SoundType and plays it on the AudioSource of the object
 * passed in.
 */
using UnityEngine;

public class SoundEffectControl : MonoBehaviour {

	public AudioClip match3;
	public AudioClip match3plus;
	public AudioClip bubblePop;
	public AudioClip chainBreak;
	public AudioClip tileGet;
	public AudioClip ScoreAdd;
	public AudioClip goalDone;

	// Use this for initialization
	void Start () {
		
	}

	public void PlaySound(SoundType type, GameObject obj){
		AudioSource audS = obj.GetComponent<AudioSource>();
		// match3 is the fallback for any type no case handles.
		AudioClip clip = match3;
		switch(type){
		case SoundType.MATCH3:
			clip = match3;
			break;
		case SoundType.MATCH3PLUS:
			clip = match3plus;
			break;
		case SoundType.BUBBLEPOP:
			clip = bubblePop;
			break;
		case SoundType.CHAINBREAK:
			clip = chainBreak;
			break;
		case SoundType.TILEGET:
			clip = tileGet;
			break;
		case SoundType.SCOREADD:
			clip = ScoreAdd;
			break;
		case SoundType.GOALDONE:
			clip = goalDone;
			break;
		default:
			break;
		}

		// Setting the clip replaces whatever that source was playing.
		audS.clip = clip;
		audS.Play();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
