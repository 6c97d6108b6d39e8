/*
 * Starts the assigned animation after a random delay between 0 and randomAnimStart seconds.
 */
using UnityEngine;


public class ChatCharaController : MonoBehaviour {
	public Animation startedAnim;
	public float randomAnimStart = 1.5f;

	void Start () {
		float waitTime = Random.Range(0f,randomAnimStart);
		Invoke("PlayCharaAnim", waitTime);
	}

	void PlayCharaAnim(){
		startedAnim.Play();
	}

}
