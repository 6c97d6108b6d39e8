/*
 * Spins the object one full turn over one second at 1.2 times scale when ActivateHint is called,
 * then restores rotation and scale. Start disables the component, so Update only runs while a spin
 * is in progress.
 */
using UnityEngine;

public class TileHintAnim : MonoBehaviour
{
	private float startRot;
	private float endRot = 360f;

	private float startTime;
	private float time;

	private Vector3 defaultPos;
	// Use this for initialization
	void Start ()
	{
		enabled = false;
	}

	public void ActivateHint()
	{
		time = 1f;
		defaultPos = transform.localPosition;
		transform.localScale = new Vector3(1.2f,1.2f,1);

		startRot = 0f;
		endRot = 360f;
		startTime = Time.time;
		enabled = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 currentRot = LinearRot (DeltaTime ());
		transform.localRotation = Quaternion.AngleAxis(currentRot.z,Vector3.forward);

		// DeltaTime returns exactly 1 once the duration has passed, so this equality check
		// reliably ends the spin.
		if (DeltaTime() == 1)
		{
			enabled = false;
			transform.localRotation = Quaternion.AngleAxis(0,Vector3.forward);
			transform.localScale = new Vector3 (1, 1, 1);
		}
	}

	float DeltaTime()
	{
		float delta = Time.time - startTime;
		if (delta < time)
			return delta / time;
		else
			return 1;
	}

	Vector3 LinearRot(float delta)
	{
		return new Vector3 (0, 0, Mathf.Lerp (startRot, endRot, delta));
	}

}
