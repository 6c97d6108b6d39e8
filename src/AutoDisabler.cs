using UnityEngine;

public class AutoDisabler : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Hides its own object on the first Start, so it begins hidden until something activates
		// it.
		transform.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
