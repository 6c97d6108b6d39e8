/*
 * Shows a bonus icon. CreateBonus looks up its own Image and Animation, sets the sprite at
 * bonusIndex, and restarts the EnergyBonus clip from the beginning.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class BonusControl : MonoBehaviour {

	public Sprite[] bonusSprite;

	private Image selfImage;
	private Animation selfAnim;

	void Start () {

	}

	public void CreateBonus(int bonusIndex){
		selfImage = GetComponent<Image>();
		selfAnim = GetComponent<Animation>();
		selfImage.sprite = bonusSprite[bonusIndex];

		selfAnim.Play("EnergyBonus",PlayMode.StopAll);
	}

	void Update () {

	}
}
