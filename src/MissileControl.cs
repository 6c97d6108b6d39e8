/*
 * Moves a missile in a straight line from its current position to a target over one second,
 * starting after a given delay. It then reports the goal cell to the BoardLogic above it and
 * destroys itself. StartMissile records the endpoints, and StartAnim activates the object and sets
 * the clock that Update measures from.
 */
using UnityEngine;

public class MissileControl : MonoBehaviour {

	Vector3 startPos;
	Vector3 endPos;
	/// <summary>
	/// Passed back unchanged in ReportMissiled; it is separate from the world-space target.
	/// </summary>
	Vector2 goalPos;
	float time;
	float startTime;

	// Use this for initialization
	void Start () {
		
	}
	
	public void StartMissile(Vector2 goal, Vector3 target, float delay)
	{
		goalPos = goal;
		startPos = transform.position;
		endPos = target;
		target.z = startPos.z;
		float distance = Vector3.Distance (startPos , endPos);
		print (distance);
		time = 1;
		Invoke ("StartAnim", delay);
	}

	void StartAnim()
	{
		print ("mulai");
		gameObject.SetActive (true);
		this.enabled = true;
		startTime = Time.time;
	}

	// Update is called once per frame
	void Update () {
		Vector3 pos = LinearMove (DeltaTime ());
		transform.position = pos;
		if (DeltaTime () == 1) {
			this.enabled = false;
			ReportMissile (); 
			Destroy (this.gameObject);
		}
	}

	void ReportMissile()
	{
		GetComponentInParent<BoardLogic> ().ReportMissiled (goalPos);
	}

	Vector3 LinearMove(float delta)
	{
		// Only x and y are interpolated; z stays at the start depth.
		Vector3 pos = startPos;
		pos.x = Mathf.Lerp (startPos.x, endPos.x, delta);
		pos.y = Mathf.Lerp (startPos.y, endPos.y, delta);
		return pos;
	}

	float DeltaTime()
	{
		float deltaTime = Time.time - startTime;
		if (deltaTime < time) {
			return deltaTime / time;
		}
		return 1;
	}
}
