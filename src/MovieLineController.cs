/*
 * Flickers a line overlay on an Image. Each effect picks a random sprite and horizontal position
 * and holds for a random number of NextAnim calls. After a random count of effects the image hides
 * for a random pause before it starts again.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovieLineController : MonoBehaviour {

	public Sprite[] lineSprites;
	public int maxStill = 3;
	public float maxWaitTime = 2;
	public int maxWait = 10;

	Animation selfAnim;
	Image selfImage;
	RectTransform selfRect;

	int currentStill;
	int stillCounter;
	int currentWait;
	int waitCounter;
	float waitTime;


	// Use this for initialization
	void Start () {
		InitVars ();
		RandomizeEffect ();
		RandomizeWait ();
	}

	void InitVars()
	{
		selfAnim = GetComponent<Animation> ();
		selfImage = GetComponent<Image> ();
		selfRect = GetComponent<RectTransform> ();
	}

	void RandomizeEffect()
	{
		stillCounter = 0;

		// Random.Range on ints excludes the upper bound, so this gives a value from 1 to maxStill.
		currentStill = Random.Range (0, maxStill) + 1;

		Sprite lineSprite = lineSprites [Random.Range (0, lineSprites.Length)];
		selfImage.sprite = lineSprite;

		Vector3 position = selfRect.anchoredPosition3D;
		// x falls between 0 and half the screen width.
		position.x = Random.Range (0.0f, Screen.width / 2f);
		selfRect.anchoredPosition3D = position;

		waitCounter++;
		// Once the effect count reaches currentWait, the line stops and hides, and RandomizeWait
		// brings it back after waitTime seconds.
		if (waitCounter >= currentWait) {
			selfAnim.Stop ();
			selfImage.enabled = false;
			Invoke ("RandomizeWait", waitTime);
		}
	}

	void RandomizeWait()
	{
		waitCounter = 0;

		// currentWait ranges from 0 to maxWait-1, and waitTime from 0 to maxWaitTime seconds.
		currentWait = Random.Range (0, maxWait);

		waitTime = Random.Range (0.0f, maxWaitTime);

		selfImage.enabled = true;
		selfAnim.Play ();
	}

	public void NextAnim()
	{
		stillCounter++;
		if (stillCounter >= currentStill) {
			RandomizeEffect ();
		}
	}

	// Update is called once per frame
	void Update () {
		
	}
}
