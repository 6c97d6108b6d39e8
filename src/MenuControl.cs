using UnityEngine;

public class MenuControl : MonoBehaviour {

	public Transform Hider;
	public Transform Window;
	Animation windowAnim;

	// Use this for initialization
	void Start () {
		windowAnim = Window.GetComponent<Animation> ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void ShowMenu()
	{
		// The board is paused before the hider and window appear. ResumePressed undoes both in the
		// same order.
		GetComponentInParent<BoardLogic> ().PauseReport ();
		Hider.gameObject.SetActive (true);
		windowAnim.Play ("GameplayMenuAppear", PlayMode.StopAll);
	}

	public void ResumePressed()
	{
		GetComponentInParent<BoardLogic> ().ResumeReport ();
		Hider.gameObject.SetActive (false);
		windowAnim.Play ("GameplayMenuDisappear", PlayMode.StopAll);
	}

	public void ToMainMenuPressed()
	{
		// This looks the object up by name, while MainMenuControl finds it by tag.
		GameObject gameManagerObj = GameObject.Find ("SceneChanger");
		SceneChanger sceneChanger = gameManagerObj.GetComponent<SceneChanger> ();
		// A pause (Space) left before the menu must not carry into the next scene.
		Time.timeScale = 1f;
		sceneChanger.ChangeToMainScene ();
	}
}
