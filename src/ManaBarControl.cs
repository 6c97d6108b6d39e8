/*
 * Animates a vertical mana bar by sliding three RectTransforms with an energy value, easing the
 * shown value toward a target by one small step per frame. SetEnergy sets the target and wakes
 * Update, which turns itself off again on arrival; InitEnergy jumps to a value without animation.
 */
using UnityEngine;

public class ManaBarControl : MonoBehaviour {

	public RectTransform maskRect;
	public RectTransform waveRect;
	public RectTransform imgRect;
	Animation selfAnim;
	float energy;
	float targetEnergy;
	// Use this for initialization
	void Start () {
		selfAnim = GetComponent<Animation> ();
		// Stays disabled so that Update runs only after SetEnergy.
		enabled = false;
	}

	public void InitEnergy(float energy)
	{
		this.energy = energy;
		this.targetEnergy = energy;
		UpdateEnergy ();
	}

	public void UpdateEnergy()
	{
		Vector2 pivot = new Vector2 (-20,-450);
		Vector2 upper = new Vector2 (55, 55);
		float maxHeight = 110;
		// Energy scales to a 110-unit travel. At 0.5 the offset is 55, so the image sits at y 0,
		// the mask at -395 and the wave at -340; the image and the mask move by the same amount in
		// opposite directions.
		float currentPos = energy * maxHeight;
		Vector2 imgPos = upper;
		imgPos.y -= currentPos;

		Vector2 maskPos = pivot;
		maskPos.y += currentPos;

		Vector2 wavePos = maskPos;
		wavePos.y += maxHeight / 2;

		waveRect.anchoredPosition = wavePos;
		maskRect.anchoredPosition = maskPos;
		imgRect.anchoredPosition = imgPos;
	}
	public void ShineManaBar()
	{
		selfAnim.Play ("ToolUnlocked");
	}
	public void SetEnergy(float energy)
	{
		// Rounded to three decimals (0.12345 becomes 0.123); Update stops on the target once a
		// step reaches or passes it.
		float val = Round (energy);
		targetEnergy = val;
		enabled = true;
	}
	float Round(float value)
	{
		value *= 1000;
		value = Mathf.Round (value);
		value /= 1000;
		return value;
	}
	// Update is called once per frame
	void Update () {
		// Rising steps are 0.002 per frame and falling ones 0.006; equal values give a zero step,
		// which the check below treats as arrival. Going from 0.100 toward 0.105 gives 0.102, then
		// 0.104, then 0.106, which passes the target, so the value snaps to 0.105.
		float speed = 0.002f;
		if (energy > targetEnergy) {
			speed *= -3;
		}
		if (energy == targetEnergy) {
			speed *= 0;
		}
		float result = energy + speed;
		result = Round (result);
		if (speed > 0 ? result >= targetEnergy : result <= targetEnergy)
		{
			energy = targetEnergy;
			UpdateEnergy ();
			enabled = false;
		}
		else 
		{
			energy += speed;
			UpdateEnergy ();
		}
	}
}
