/*
 * Moves a bubble up its rect each frame and pops it once it reaches the border's height.
 * InitBubble must run before the first Update, because it picks the speed and size and caches the
 * rects that Update reads.
 */
using UnityEngine;

public class TubeBubbleControl : MonoBehaviour
{
	public float[] size;
	public float maxSpeed;
	public float minSpeed;
	public Transform border;
	private RectTransform borderRect;

	private RectTransform selfRect;
	private Animation selfAnim;
	private float speed;

	// Use this for initialization
	void Start ()
	{
		
	}

	public void InitBubble(Transform borderObj)
	{
		border = borderObj;
		speed = Random.Range (minSpeed, maxSpeed);
		// One scale is picked at random from size; the int overload of Random.Range excludes the
		// upper bound, so every entry can be chosen. The size array must not be empty.
		float sizeScale = size [Random.Range (0, size.Length)];

		selfRect = GetComponent<RectTransform> ();
		selfAnim = GetComponent<Animation> ();

		Vector2 sizeDelta = selfRect.sizeDelta;
		sizeDelta.x *= sizeScale;
		sizeDelta.y *= sizeScale;

		selfRect.sizeDelta = sizeDelta;

		if (border) 
		{
			borderRect = border.GetComponent<RectTransform> ();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 selfPos = selfRect.anchoredPosition3D;
		selfPos.y += speed;
		selfRect.anchoredPosition3D = selfPos;

		if (border)
		{
			if (selfPos.y >= borderRect.anchoredPosition3D.y)
			{
				PopTubeBubble ();
			}
		}
	}

	void PopTubeBubble()
	{
		enabled = false;
		selfAnim.Play ("TubeBubblePop", PlayMode.StopAll);
	}

	public void DestroyBubble()
	{
		Destroy (gameObject);
	}
}
