/*
 * Plays the stage-complete sound and text animation, and forwards TriggerCompleteWindow to the
 * parent BoardLogic as a board shake. Both need InitVars to have run in Start.
 */
using UnityEngine;

public class StageCompleteTrigger : MonoBehaviour {

	private Animation selfAnim;
	private AudioSource selfAudio;
	private BoardLogic logicCenter;

	// Use this for initialization
	void Start () {
		InitVars();
	}

	private void InitVars(){
		selfAnim = GetComponent<Animation>();
		selfAudio = GetComponent<AudioSource>();
		logicCenter = GetComponentInParent<BoardLogic>();
	}

	public void TriggerStageComplete(){
		selfAudio.Play();
		selfAnim.Play("CompleteTextEnter", PlayMode.StopAll);
	}

	public void TriggerCompleteWindow(){
		logicCenter.TriggerBoardShake();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
