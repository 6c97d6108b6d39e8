using UnityEngine;

public class EffectDisabler : MonoBehaviour {
	public bool usable						= false;
	
	// Use this for initialization
	void Start () {
	
	}

	void Awake() {

	}

	/// <summary>
	/// When usable is set, the object turns itself off again every time it is enabled.
	/// </summary>
	void OnEnable() {
		if (usable) {
			this.gameObject.SetActive( false );
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
