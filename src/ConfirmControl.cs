/*
 * Drives a confirmation window. Start finds the Hider object and the Window's animation. When a
 * TextAsset is assigned, Start uses its first line as the title and its second line as the body.
 * ShowWindow and HideWindow toggle the Hider and play the appear or disappear clip.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmControl : MonoBehaviour {
	public TextAsset							confirmText						= null;
	private Text								titleText						= null;
	private Text								contentText						= null;
	private Image								leftImage						= null;
	private Image								rightImage						= null;
	private Image								leftOverImage					= null;
	private Image								rightOverImage					= null;
	private Animation							windowAnim						= null;
	private GameObject							hider							= null;
	
	// Use this for initialization
	void Start () {
		hider									= transform.Find( "Hider" ).gameObject;
		windowAnim								= transform.Find( "Window" ).GetComponent<Animation>();
		if (confirmText) {
			titleText							= transform.Find( "Window/Title" ).GetComponent<Text>();
			contentText							= transform.Find( "Window/Text" ).GetComponent<Text>();
			string txt							= confirmText.text;
			// Splitting on '\n' means the asset needs at least one newline, or firstParse[1] is
			// out of range; any lines after the second are ignored.
			string[] firstParse					= txt.Split( new char[]{'\n'} );
			titleText.text						= firstParse[0];
			contentText.text					= firstParse[1];
		}
	}
	
	/// <summary>
	/// hider and windowAnim are set only in Start, so this must not run before Start.
	/// </summary>
	public void ShowWindow() {
		hider.SetActive (true);
		windowAnim.Play ("ReplayWindowAppear", PlayMode.StopAll);
	}
	
	public void HideWindow() {
		hider.SetActive (false);
		windowAnim.Play ("ReplayWindowDisappear", PlayMode.StopAll);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
