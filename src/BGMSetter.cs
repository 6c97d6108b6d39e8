using UnityEngine;

public class BGMSetter : MonoBehaviour {
	public AudioClip stageBGM;

	// Use this for initialization
	void Start () {

		// GameManager.Instance must already exist when Start runs.
		GameManager.Instance.PlayBGM(stageBGM, true);
	}
}
