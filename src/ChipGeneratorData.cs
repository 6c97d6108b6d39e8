/*
 * Stores a generator's position, the objects it holds in insertion order and a delay value. Its
 * helpers add objects, remove them and check whether an object is held.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChipGeneratorData : Object {

	public Vector2 generatorPos{get;set;}
	public List<GameObject> genObjs { get; set; } //piece inside
	public float timeLast { get; set; } //delay

	public ChipGeneratorData(Vector2 pos){
		generatorPos = pos;
		genObjs = new List<GameObject>();
		timeLast = 0f;
	}

	public void AddObject(GameObject obj){
		genObjs.Insert(genObjs.Count, obj);
	}

	public void RemoveObj(GameObject obj){
		genObjs.Remove(obj);
		// Removing the last object resets the delay to zero; this check also runs when the removed
		// object was not in the list.
		if(genObjs.Count == 0){
			timeLast = 0f;
		}
	}

	public bool HasObj(GameObject obj){
		return genObjs.Contains(obj);
	}

	void Start () {
	}

	void Update () {
	}
}
