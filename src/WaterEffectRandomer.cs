/*
 * Plays the first child's Animation after a random delay of 0 to 1 s, so instances start at
 * different times.
 */
using UnityEngine;

public class WaterEffectRandomer : MonoBehaviour {

	Animation waterAnim;

	// Use this for initialization
	void Start () {
		waterAnim = transform.GetChild(0).GetComponent<Animation>();
		float waitTime = Random.Range(0.0f, 1.0f);
		Invoke("PlayAnim", waitTime);
	}

	void PlayAnim() {
		waterAnim.Play();
	}
}
