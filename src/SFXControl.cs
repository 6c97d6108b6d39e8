using UnityEngine;

/// <summary>
/// BGMControl's twin for sound effects: applies the sfx mute and volume to its AudioSource.
/// </summary>
public class SFXControl : MonoBehaviour {

	private AudioSource selfAudio;

	void Awake()
	{
		selfAudio = GetComponent<AudioSource>();
	}

	void Start () {
		UpdateSFXVolume();
		UpdateSFXMute();
	}

	public void UpdateSFXVolume()
	{
		selfAudio.volume = GameManager.Instance.sfxVolume/10.0f;
	}

	public void UpdateSFXMute()
	{
		selfAudio.mute = !GameManager.Instance.sfx;
	}
}
