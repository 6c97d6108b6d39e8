using UnityEngine;

public class CobaEventSprite : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// Only logs; intended as an event target.
	/// </summary>
	public void CobaEnter () {
		print("Mouse Entering Sprite");
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
