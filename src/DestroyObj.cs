using UnityEngine;

public class DestroyObj : MonoBehaviour {
	public float timer = 0.5f;
	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
		// The countdown uses scaled time, so it stops while Time.timeScale is 0.
		timer -= Time.deltaTime;
		if (timer <= 0) {
			Destroy(this.gameObject);
		}
	}
}
