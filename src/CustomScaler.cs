using UnityEngine;

public class CustomScaler : MonoBehaviour {

	void Awake () {
		AdaptSize ();
	}

	void AdaptSize() {
		Vector3 size						= Vector3.one;
		size.x								= Screen.width;
		size.y								= Screen.height;
		// Only logs the screen size; nothing is resized.
		print ("Screen Size : " + size);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
