/*
 * Wraps the object's Animation component so other scripts can start a named clip through PlayAnim.
 */
using UnityEngine;

public class GoalControl : MonoBehaviour {

    private Animation selfAnim;

	// Use this for initialization
	void Start () {
        selfAnim = GetComponent<Animation>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void PlayAnim(string name)
    {
        selfAnim.Play(name);
    }
}
