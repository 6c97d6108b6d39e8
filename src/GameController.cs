/*
 * Reads Space for pause and Escape for the menu on the board object. Pausing shows the pause
 * object, freezes time, pauses BoardLogic's timers and hides the board; a second Space reverses
 * each step. The component starts disabled, so it reads no keys until other code enables it.
 * Opening the menu disables it again.
 */
using UnityEngine;

public class GameController : MonoBehaviour {
	public GameObject							pauseObject						= null;
	private bool								menuShown						= false;
	private bool								paused							= false;
	private BoardLogic							logicCenter						= null;
	private BoardVisualizer						bVisual							= null;
	// Use this for initialization
	void Start () {
		InitVars ();
	}
	
	void InitVars() {
		enabled								= false;
		logicCenter							= transform.GetComponent<BoardLogic>();
		bVisual								= transform.GetComponent<BoardVisualizer>();
		paused								= false;
		menuShown							= false;
	}
	void PauseControl() {
		if (paused) {
			pauseObject.SetActive(false);
			logicCenter.ResumeAllTimer();
			Time.timeScale					= 1f;
			bVisual.ShowBoard(false);
			paused							= false;
		}
		else {
			pauseObject.SetActive(true);
			logicCenter.PauseAllTimer();
			// A timeScale of 0 stops scaled time for the whole game until the next Space press
			// sets it back to 1.
			Time.timeScale					= 0f;
			bVisual.HideBoard(false);
			paused							= true;
		}
	}
	
	void MenuControl() {
		// menuShown blocks repeat presses until SetMenuShown(false) clears it.
		if( !menuShown ) {
			menuShown						= true;
			logicCenter.MenuPressed();
			logicCenter.PauseAllTimer();
			bVisual.HideBoard( false );
			// Disabling stops Update, so both Space and Escape are ignored while the menu is up.
			enabled							= false;
		}
	}

	public void SetMenuShown( bool value ) {
		menuShown							= value;
	}
	// Update is called once per frame
	void Update () {
		if( Input.GetKeyDown(KeyCode.Space) )
		{
			PauseControl();
		}
		
		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			MenuControl();
		}
	}
}
