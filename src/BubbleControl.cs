/*
 * Cycles chip sprites inside a bubble until the bubble is popped. SetBubble caches components from
 * this object, its parent and the parent's first child, hides the parent's renderer and turns on
 * Update, which moves to the next sprite every changeTimer seconds. PopBubble stops the cycling
 * and copies the sprite last shown onto the parent.
 */
using UnityEngine;

public class BubbleControl : MonoBehaviour {

	public float changeTimer = 1f;
	float timer;
	Sprite[] availableSprite;
	int selIndex;

	GameObject chipObj;
	SpriteRenderer chipImage;
	SpriteRenderer parentImage;
	SpriteRenderer selfImage;
	Animation selfAnim;

	void Start () {
	}
	
	public void HideBubble(){
		gameObject.SetActive(false);
	}

	public void SetBubble(Sprite[] sprites){
		gameObject.SetActive(true);
		selfAnim = GetComponent<Animation>();
		chipObj = transform.parent.GetChild(0).gameObject;
		chipImage = chipObj.GetComponent<SpriteRenderer>();
		parentImage = transform.parent.GetComponent<SpriteRenderer>();
		selfImage = GetComponent<SpriteRenderer>();

		parentImage.enabled = false;
		chipObj.SetActive(true);

		availableSprite = sprites;
		// Starts at -1 so that the ApplyNextSprite call below shows element 0 first.
		selIndex = -1;
		timer = 0f;

		enabled = true;
		ApplyNextSprite();
	}

	public void ApplyNextSprite(){
		selIndex++;
		// Wraps back to 0 after the last sprite, so with 3 sprites the order is 0, 1, 2, 0.
		if(selIndex >= availableSprite.Length){
			selIndex = 0;
		}

		chipImage.sprite = availableSprite[selIndex];
	}

	public void PopBubble(){
		enabled = false;
		chipObj.SetActive(false);
		parentImage.enabled = true;
		// The sprite shown at the moment of popping is kept, and GetBubbleIndex still reports its
		// index afterwards.
		parentImage.sprite = chipImage.sprite;
		selfAnim.Play("BubblePop", PlayMode.StopAll);
	}

	public void SetImage(Sprite spr){
		selfImage.sprite = spr;
	}

	public int GetBubbleIndex(){
		return selIndex;
	}

	void Update () {
		timer += Time.deltaTime;
		if(timer >= changeTimer){
			timer = 0f;
			ApplyNextSprite();
		}
	}
}
