/*
 * Walks a UI object back and forth along a chain of waypoints. Start records the object's anchored
 * position and each walk target, with a travel time per leg. After each idle pause StartMoving
 * flips the object 180 degrees on Y and picks a direction. Update then interpolates leg by leg in
 * that direction until the end of the chain, where it idles again.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmallAnimTurnControl : MonoBehaviour {

	public Transform walkObject;
	public Transform[] walkTargets;
	public float idleTime = 2, walkTime = 1;

	/// <summary>
	/// poss holds the start position at index 0 and then each target; times[a] is the time for the
	/// leg between poss[a] and poss[a+1], so it is one entry shorter.
	/// </summary>
	private List<Vector3> poss;
	private List<float> times;
	private Vector3 pos2, startPos, targetPos;
	private RectTransform objRect;
	private float startTime, time;
	private int indexMod = 1, nextIndex, timeIndex;

	// Use this for initialization
	private void Start () {
		objRect = walkObject.GetComponent<RectTransform>();
		poss = new List<Vector3>();
		times = new List<float>();
		poss.Add(objRect.anchoredPosition3D);
		for(int a = 0; a < walkTargets.Length; a++){
			Vector3 p = walkTargets[a].GetComponent<RectTransform>().anchoredPosition3D;
			// Leg time is distance divided by 15: targets 300 units apart give a 20 second leg.
			float t = Vector3.Distance(p, poss[a])/15f;
			poss.Add(p);
			times.Add(t);
		}
		this.enabled = false;
		NextAnim();
	}

	private void NextAnim () {
		Invoke("StartMoving", idleTime);
	}

	private void StartMoving(){
		objRect.Rotate(new Vector3(0,180,0));
		startTime = Time.time;
		// At index 0 the object walks forward; anywhere else it walks back. timeIndex already
		// names the leg being reversed: at the last point n it stays n-1, and times[n-1] is that
		// same leg.
		if(nextIndex == 0)indexMod = 1;
		else indexMod = -1;
		nextIndex += indexMod;
		startPos = objRect.anchoredPosition3D;
		targetPos = poss[nextIndex];
		time = times[timeIndex];
		this.enabled = true;
	}

	// Update is called once per frame
	private void Update () {
		Vector3 pos = LinearMove(DeltaTime());
		objRect.anchoredPosition3D = pos;
		// DeltaTime returns the literal 1 once the leg time has passed, so this exact compare
		// holds. Snapping to targetPos means the next leg starts from the waypoint itself.
		if(DeltaTime() == 1){
			this.enabled = false;
			objRect.anchoredPosition3D = targetPos;
			int futureIndex = nextIndex+indexMod;
			if(futureIndex >= 0 && futureIndex < poss.Count){
				nextIndex = futureIndex;
				timeIndex+=indexMod;
				UpdateTarget();
			}else{			
				NextAnim();
			}
		}
	}

	private void UpdateTarget () {
		startTime = Time.time;
		startPos = objRect.anchoredPosition3D;
		targetPos = poss[nextIndex];
		time = times[timeIndex];
		this.enabled = true;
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
		// Only x and y are interpolated; z keeps the start value.
		pos.x = Mathf.Lerp(startPos.x, targetPos.x, delta);
		pos.y = Mathf.Lerp(startPos.y, targetPos.y, delta);
		return pos;
	}
}
