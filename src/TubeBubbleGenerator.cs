/*
 * Spawns bubbles at random intervals below a border, each at a random horizontal offset from this
 * object's start position. GenerateBubble reschedules itself with Invoke after every run, so
 * spawning keeps trying even while the border is too close.
 */
using UnityEngine;

public class TubeBubbleGenerator : MonoBehaviour
{
	public Transform bubblePrefab;
	public Transform border;

	public float generatePosLength;

	public float maxGenerateTime;

	private RectTransform thisRect;
	private Transform bubbleParent;

	private Vector3 startPos;

	// Use this for initialization
	void Start ()
	{
		thisRect = GetComponent<RectTransform> ();
		startPos = thisRect.anchoredPosition3D;
		bubbleParent = border.parent;

		GenerateBubble ();
	}

	void GenerateBubble()
	{
		Vector3 pos = transform.position;
		Vector3 maxPos = border.position;

		float startToMaxYDistance = maxPos.y - pos.y;

		float rand = Random.Range (0, maxGenerateTime);

		// No bubble is made when the border is less than 0.1 world units above this object, or
		// below it.
		if (startToMaxYDistance > 0.1f) 
		{
			float xRand = Random.Range (-generatePosLength, generatePosLength);

			Transform bubble = Instantiate (bubblePrefab);
			int siblingIndex = border.GetSiblingIndex ();

			//Set Parent
			bubble.name = "TubeBubble";
			bubble.SetParent (bubbleParent);
			bubble.localScale = Vector3.one;

			//Set Position
			thisRect.anchoredPosition3D = new Vector3 (startPos.x + xRand, startPos.y, startPos.z);
			bubble.position = transform.position;

			TubeBubbleControl bubbleLogic = bubble.GetComponent<TubeBubbleControl> ();
			bubbleLogic.InitBubble (border);

			//Repair Sibling Index
			bubble.SetSiblingIndex (siblingIndex +1);
		}

		// The next spawn waits between 0 and maxGenerateTime seconds.
		Invoke ("GenerateBubble", rand);
	}

	// Update is called once per frame
	void Update ()
	{
	
	}
}
