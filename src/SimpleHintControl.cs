using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tooltip twin of TitledHintControl: one line of text at a place on screen, with the arrow
/// child "Arrow" + index pointing at it.
/// </summary>
public class SimpleHintControl : MonoBehaviour
{
	private HintController callerScript;

	private Button okButton;

	/// <summary>
	/// Fills the tooltip, records the id as shown and leaves it hidden until ShowHint is called.
	/// </summary>
	public void InitHint(int id, HintController caller, Vector3 pos, string text, int index)
	{
		GameManager gameLogic = GameObject.Find ("SceneChanger").GetComponent<GameManager> ();
		gameLogic.AddDisplayedHint (id);

		okButton = GetComponentInChildren<Button> ();
		transform.Find ("ContentText").GetComponent<Text> ().text = text;
		transform.position = pos;
		for (int i = 0; i < 4; i++)
		{
			transform.Find ("Arrow" + i).gameObject.SetActive (i == index);
		}
		callerScript = caller;

		gameObject.SetActive (false);
	}

	public void ShowHint()
	{
		gameObject.SetActive (true);
		okButton.interactable = true;
	}

	public void OKPressed()
	{
		callerScript.RemoveHint (transform);
		callerScript.ShowNextHint ();
		Destroy (gameObject);
	}
}
