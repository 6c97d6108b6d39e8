using UnityEngine;

/// <summary>
/// Turns its transform around z while enabled.
/// </summary>
public class Rotator : MonoBehaviour {

	public float speed = 90f;

	void Update () {
		transform.Rotate(0f, 0f, speed * Time.deltaTime);
	}
}
