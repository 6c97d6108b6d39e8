using UnityEngine;

public class BGMControl : MonoBehaviour {

	private AudioSource selfAudio;

	void Awake()
	{
		selfAudio = GetComponent<AudioSource>();
	}

	// Use this for initialization
	/// <summary>
	/// BGM Volume update and Mute is Update
	/// </summary>
	void Start () {

		UpdateBGMVolume();
		UpdateBGMMute();
	}

	public void UpdateBGMVolume()
	{
		int volume = GameManager.Instance.musicVolume;
		// Maps a 0–10 setting to the AudioSource range, e.g. 7 becomes 0.7.
		float volRatio = volume/10.0f;

		selfAudio.volume = volRatio;
	}

	public void UpdateBGMMute()
	{
		// Muting is kept separate from volume, so the volume level survives a mute toggle.
		bool mute = ( !GameManager.Instance.music);
		selfAudio.mute = mute;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
