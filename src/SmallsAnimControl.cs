/*
 * Walks a UI object between its starting anchored position and one target, turning 180 degrees on
 * Y and waiting idleTime before each trip. Update runs only while a trip is in progress.
 */
using UnityEngine;

public class SmallsAnimControl : MonoBehaviour {

	public Transform walkObject;
	public Transform walkTarget;
	public float idleTime = 2, walkTime = 3;
	public float speedModifier = 1;

	private Vector3 pos1, pos2, startPos, targetPos;
	private RectTransform objRect;
	private float startTime, time;

	// Use this for initialization
	private void Start () {
		objRect = walkObject.GetComponent<RectTransform>();
		pos1 = objRect.anchoredPosition3D;
		pos2 = walkTarget.GetComponent<RectTransform>().anchoredPosition3D;
		// The public walkTime is replaced here with distance divided by 8, scaled by
		// speedModifier. For example, 400 units with a modifier of 1.5 gives 75 seconds.
		walkTime = Vector3.Distance(pos1, pos2)/8f;
		walkTime *= speedModifier;
		this.enabled = false;
		NextAnim();
	}

	private void NextAnim () {
		Invoke("StartMoving", idleTime);
	}

	private void StartMoving(){
		objRect.Rotate(new Vector3(0,180,0));
		startTime = Time.time;
		time = walkTime;
		startPos = objRect.anchoredPosition3D;
		// Update snaps the object exactly onto targetPos, so it always rests at one end and this
		// test alternates the direction.
		if(startPos == pos1)
			targetPos = pos2;
		else
			targetPos = pos1;
		this.enabled = true;
	}

	// Update is called once per frame
	private void Update () {
		Vector3 pos = LinearMove(DeltaTime());
		objRect.anchoredPosition3D = pos;
		if(DeltaTime() == 1){
			this.enabled = false;
			objRect.anchoredPosition3D = targetPos;
			NextAnim();
		}
	}

	private float DeltaTime (){
		float now = Time.time - startTime;
		if(now < time){
			return now/time;
		}else{
			return 1;
		}
	}

	private Vector3 LinearMove(float delta){
		Vector3 pos = startPos;
		pos.x = Mathf.Lerp(startPos.x, targetPos.x, delta);
		pos.y = Mathf.Lerp(startPos.y, targetPos.y, delta);
		return pos;
	}
}
