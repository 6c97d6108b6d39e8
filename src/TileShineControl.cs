/*
 * Flashes a shine by stepping through three sprite states at timed intervals. StartShine schedules
 * TriggerShine after a delay, and TriggerShine advances the state at once and then twice more, dur
 * seconds apart. Starting from 2, the sequence is 0, 1, 2, ending where it began.
 */
using UnityEngine;

public class TileShineControl : MonoBehaviour
{
	public Sprite[] shineSprite;

	private SpriteRenderer selfImage;

	private int state;

	private float dur;

	// Use this for initialization
	void Start ()
	{
		state = 2;
		dur = 0.1f;
		selfImage = GetComponent<SpriteRenderer> ();
		SetImageState (state);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void StartShine(float startTime, float duration)
	{
		dur = duration;
		Invoke ("TriggerShine", startTime);
	}

	public void TriggerShine()
	{
		NextState ();
		Invoke ("NextState", dur);
		Invoke ("NextState", 2 * dur);
	}

	public void NextState()
	{
		state = state + 1;
		if (state > 2)
			state = 0;
		SetImageState (state);
	}

	public void SetImageState(int state)
	{
		Sprite s = shineSprite [state];
		// A null slot hides the renderer by making it fully transparent.
		if (s == null)
		{
			selfImage.color = Color.clear;
		}
		else
		{
			Color c = Color.white;
			c.a = 0.15f;
			selfImage.color = c;
			selfImage.sprite = s;
		}
	}
}
