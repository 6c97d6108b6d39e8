using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the game's scenes. Lives on the object named and tagged "SceneChanger", which is kept
/// across scene loads.
/// </summary>
public class SceneChanger : MonoBehaviour {

	void Awake () {
		DontDestroyOnLoad(gameObject);
	}

	public void ChangeToMainScene () {
		SceneManager.LoadScene("MainMenu");
	}

	public void ChangeToOpeningScene () {
		SceneManager.LoadScene("Opening");
	}

	public void ChangeToGameplayScene () {
		SceneManager.LoadScene("Gameplay");
	}

	public void ChangeToUpgradeScene () {
		SceneManager.LoadScene("Upgrade");
	}

	public void ChangeToEndingScene () {
		SceneManager.LoadScene("Ending");
	}
}
