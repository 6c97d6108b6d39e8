/*
 * Swaps the sprite on this object's SpriteRenderer, cached in Start.
 */
using UnityEngine;

public class SpriteAnimHelper : MonoBehaviour {

	private SpriteRenderer selfSprite;
	
	// Use this for initialization
	void Start () {
		selfSprite = GetComponent<SpriteRenderer>();
	}

	public void SetImage(Sprite spr){
		selfSprite.sprite = spr;
	}
}
