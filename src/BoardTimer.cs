/*
 * Counts frame time for several separate countdowns and calls into the BoardLogic component on the
 * same GameObject when each one runs out. Each countdown is a flag plus an accumulator. Public
 * methods start, stop or reset them, and Update advances only those whose flag is set. Some
 * handlers zero the accumulator and leave the flag on, so they repeat every timeout, while others
 * clear the flag and fire once until re-armed. The stage timer only counts up and is read through
 * GetStageTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoardTimer : MonoBehaviour {
	
	public float noMoveTimeout;
	public float tileHintTimeout = 10;
	public float matchHintTimeout = 12;
	public float boardShineTimeOut = 30;
	public float objectiveTutorialTimeout = 20;

	private float completeTimout;
	private bool noMoveTimerActive;
	private bool completeTimerActive;
	private bool stageTimerActive;
	private bool tileHintActive;
	private bool matchHintActive;
	private bool boardShineActive;
	private bool objectiveTutorialActive;

	public float noMoveTimer;
	private float completeTimer;
	private float tileHintTimer;
	private float matchHintTimer;
	private float boardShineTimer;
	private float objectiveTutorialTimer;

	public float stageTimer;
	
	private BoardLogic logicCenter;
	
	void  Start (){
		// Every handler below depends on this BoardLogic, so one must sit on the same GameObject.
		logicCenter = gameObject.GetComponent<BoardLogic>();
		
		noMoveTimerActive = false;
		completeTimerActive = false;
		stageTimerActive = false;
		tileHintActive = false;
		matchHintActive = false;
		boardShineActive = false;
		objectiveTutorialActive = false;

		stageTimer = 0;
	}
	
	void  Update (){
		if (noMoveTimerActive) {
			noMoveTimer += Time.deltaTime;
			// The handler zeroes the counter but leaves it active, so the check repeats every
			// noMoveTimeout seconds.
			if (noMoveTimer >= noMoveTimeout) {
				NoMoveChecker();
			}
		}
		
		if (completeTimerActive) {
			completeTimer += Time.deltaTime;
			// completeTimout is set only by CompleteTimeOut, and the handler clears the flag so
			// this fires once.
			if (completeTimer >= completeTimout) {
				CompleteTrigger();
			}
		}

		if (stageTimerActive) {
			stageTimer += Time.deltaTime;
		}


		if (tileHintActive == true) {
			tileHintTimer += Time.deltaTime;
			if (tileHintTimer >= tileHintTimeout) {
				TriggerTileHint();
			}
		}

		if (matchHintActive == true) {
			matchHintTimer += Time.deltaTime;
			if (matchHintTimer >= matchHintTimeout) {
				TriggerMatchHint();
			}
		}

		if (boardShineActive == true) {
			boardShineTimer += Time.deltaTime;
			if (boardShineTimer >= boardShineTimeOut) {
				TriggerBoardShine();
			}
		}

		if (objectiveTutorialActive == true) {
			objectiveTutorialTimer += Time.deltaTime;
			if (objectiveTutorialTimer >= objectiveTutorialTimeout) {
				TriggerObjectiveTutorial();
			}
		}
	}
	
	void NoMoveChecker (){
		print("No Move Checking .....");
		noMoveTimer = 0;
		
		// Shuffles and shows the message only when shuffling is allowed and no move remains;
		// otherwise it just restarts the wait.
		if(logicCenter.AllowShuffle() == true && logicCenter.IsNoMoreMove() == true){
			logicCenter.ShuffleBoard();
			logicCenter.TriggerTextAnim("NoMoves");
		}
	}

	void TriggerMatchHint (){
		// The flag is cleared before calling into BoardLogic, so the match hint fires once until
		// ResetMatchHint re-arms it.
		DisableMatchHint ();
		logicCenter.TriggerMatchHint ();

	}

	public void ResetMatchHint(){
		matchHintTimer = 0;
		matchHintActive = true;
	}

	public void DisableMatchHint(){
		matchHintActive = false;
		matchHintTimer = 0f;
	}

	public void TriggerObjectiveTutorial (){
		objectiveTutorialActive = false;
		objectiveTutorialTimer = 0;
		logicCenter.TriggerObjectiveTutorial ();

	}
	public void StartObjectiveTutorial(){
		print ("Start Objective Tutorial");
		objectiveTutorialActive=true;
		objectiveTutorialTimer = 0;
	}
	
	/// <summary>
	/// Pause and Resume keep objectiveTutorialTimer as it is, while StartObjectiveTutorial restarts
	/// it from zero.
	/// </summary>
	public void PauseObjectiveTutorial(){
		objectiveTutorialActive=false;
	}
	
	public void ResumeObjectiveTutorial(){
		objectiveTutorialActive=true;
	}
	
	void TriggerTileHint (){
		// The flag stays on, so the tile hint repeats every tileHintTimeout seconds until
		// DisableTileHint.
		tileHintTimer = 0f;
		logicCenter.TriggerTileHint();
	}


	public void ResetTileHint(){
		tileHintTimer = 0;
		tileHintActive = true;
	}

	public void DisableTileHint(){
		tileHintActive = false;
		tileHintTimer = 0f;
	}

	void TriggerBoardShine (){
		// The flag stays on, so the shine repeats every boardShineTimeOut seconds until
		// DisableBoardShine.
		boardShineTimer = 0f;
		logicCenter.TriggerBoardShine();
	}
	
	
	public void ResetBoardShine(){
		boardShineTimer = 0f;
		boardShineActive = true;
	}
	
	public void DisableBoardShine(){
		boardShineActive = false;
		boardShineTimer = 0f;
	}
	
	void CompleteTrigger (){
		completeTimerActive = false;
		logicCenter.CompleteWindowOKPressed();
	}
	
	public void EnableNoMoveTimeout (){
		noMoveTimer = 0;
		noMoveTimerActive = true;
	}

	public void DisableNoMoveTimer (){
		noMoveTimerActive = false;
	}

	/// <summary>
	/// Continues from the current noMoveTimer, whereas EnableNoMoveTimeout starts again from zero.
	/// </summary>
	public void ResumeNoMoveTimer (){
		noMoveTimerActive = true;
	}
	
	public void StartStageTimer(){
		stageTimerActive = true;
	}

	public void PauseStageTimer (){
		stageTimerActive = false;
	}

	public int GetStageTime (){
		// Rounds up, so 12.2 seconds reports 13, and 0 stays 0.
		return (int) Mathf.Ceil(stageTimer);
	}
	
	public void CompleteTimeOut (float duration){
		completeTimout = duration;
		// Calling this again while a countdown runs restarts it with the new duration.
		completeTimer = 0;
		completeTimerActive = true;
	}
	
}
