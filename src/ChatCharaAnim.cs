/*
 * Rocks a character gently back and forth around the Z axis. Start draws a random angle range,
 * random speeds and a random first direction. Update turns the object and reverses direction when
 * its Euler Z angle crosses a bound.
 */
using UnityEngine;

public class ChatCharaAnim : MonoBehaviour {

	public enum ANIM_TYPE{RotatedBreathing};

	public ANIM_TYPE animType;

	float minAngle;
	float maxAngle;
	float incSpeed;
	float decSpeed;
	bool dec;
	int minRanRotps = 100;
	int maxRanRotps = 120;
	int minRanAngle = 200;
	int maxRanAngle = 250;

	void Start () {
		int ranRotpsMin = Random.Range(minRanRotps,maxRanRotps);
		int ranRotpsMax = Random.Range(minRanRotps,maxRanRotps);
		int ranAngleMin = Random.Range(minRanAngle,maxRanAngle);
		int ranAngleMax = Random.Range(minRanAngle,maxRanAngle);

		// The integers are divided by 1000 to give degrees, so the bounds fall between 0.2 and
		// 0.249 degrees and the speeds between 0.1 and 0.119 degrees per second.
		minAngle = -(ranAngleMin/1000f);
		maxAngle = ranAngleMax/1000f;
		incSpeed = ranRotpsMin/1000f;
		decSpeed = -ranRotpsMax/1000f;
		dec = true;
		// Random.Range(0,100) returns 0 to 99, so the character starts by turning upward in 49
		// cases out of 100.
		if(Random.Range(0,100) > 50){
			dec = false;
		}
	}
	
	void Update () {
		if(animType == ANIM_TYPE.RotatedBreathing){
			RotBreathUpdate();
		}
	}

	void RotBreathUpdate(){
		float applySpd = incSpeed;
		if(dec){
			applySpd = decSpeed;
		}

		transform.Rotate(new Vector3(0,0,applySpd*Time.deltaTime));
		Vector3 currentRotate = transform.localRotation.eulerAngles;
		if(dec){
			// Unity reports a small negative Z as a value just under 360. The lower bound is
			// therefore checked as 360 plus minAngle in the upper half; for example, a minAngle of
			// -0.22 flips direction at 359.78 or below.
			if(currentRotate.z <= (360+minAngle) && currentRotate.z > 180){
				dec = false;
			}
		}else{
			// The under-180 check keeps wrapped values near 360 from counting as past the upper
			// bound.
			if(currentRotate.z >= maxAngle && currentRotate.z < 180){
				dec = true;
			}
		}
	}
}
