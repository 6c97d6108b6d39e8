using UnityEngine;
using UnityEngine.UI;

public class TitledHintControl : MonoBehaviour
{
	private HintController callerScript;

	private AudioSource voiceAudio;
	private Animation selfAnim;

	private Button okButton;
	private ChatTypewriter typewriter;

	// Use this for initialization
	void Start ()
	{

	}

	/// <summary>
	/// Fills the pop-up, records the id as shown and leaves it hidden until ShowHint is called.
	/// </summary>
	public void InitHint(int id, HintController caller,  string title, Sprite image, string content, AudioClip voice)
	{

		// Reading speed used when no voice clip is given.
		int wordPerSecond = 8;

		GameManager gameLogic = GameObject.Find ("SceneChanger").GetComponent<GameManager> ();

		selfAnim = GetComponent<Animation> ();

		okButton = GetComponentInChildren<Button> ();
		typewriter = GetComponentInChildren<ChatTypewriter> ();

		//Notify GameLogic That The Hint Have Been Shown 
		gameLogic.AddDisplayedHint (id);

		//Load Text And Image Into Hint Prefab
		voiceAudio = transform.Find ("Voice").GetComponent<AudioSource> ();
		Text titleText = transform.Find ("TitleText").GetComponent<Text> ();
		Image hintImage = transform.Find ("Image").GetComponent<Image> ();
		Text contentText = transform.Find ("ContentText").GetComponent<Text> ();

		if(voice)
		{
			voiceAudio.clip = voice;
		}

		//Count Sentence Used
		float duration = 1;
		if(voice)
		{
			// With a voice clip, the text is typed over half the clip length; a 6 s clip gives 3
			// s.
			duration = voice.length/2;
		}
		else
		{
			// Counts words split on spaces; 16 words at 8 per second give 2 s of typing.
			int sentenceCount = content.Split (" " [0]).Length;
			duration = (float)sentenceCount / wordPerSecond;

			print ("Word Count : " + sentenceCount + " Duration : " + duration);
		}

		typewriter.SetDuration (duration);

		titleText.text = title;
		hintImage.sprite = image;
		contentText.text = content;
		callerScript = caller;

		//Disable Button Until Get Played
		okButton.interactable = false;

		//Pause All Started Hint before showed
		gameObject.SetActive (false);
	}

	private void ActivateButton()
	{
		okButton.interactable = true;
	}

	private void DestroyTutorial()
	{
		Destroy (gameObject);
	}

	/// <summary>
	/// The OK button waits for the enter animation to end, not for the voice or the typing.
	/// </summary>
	public void ShowHint()
	{
		gameObject.SetActive (true);

		//Play Voice Audio
		if(voiceAudio.clip)
		{
			voiceAudio.Play ();
		}

		//Determine Animation Duration
		float animDuration = selfAnim.GetClip ("TutorialTitledEnter").length;

		//Play Tutorial Popup Animation
		selfAnim.Play ("TutorialTitledEnter", PlayMode.StopAll);

		//Start Type Writer Animation
		typewriter.StartTypeWriting();

		//Show OK Button When Finished
		Invoke ("ActivateButton", animDuration);
	}

	/// <summary>
	/// The next hint is asked for before this one's exit animation plays, so the two can overlap on
	/// screen.
	/// </summary>
	public void OKPressed()
	{
		//Remove Hint from UI
		callerScript.RemoveHint (transform);

		//Show Next Hint
		callerScript.ShowNextHint ();

		//Diasble Button And Close Animation
		okButton.interactable = false;

		//Determine Animation Duration
		float animDuration = selfAnim.GetClip ("TutorialTitledExit").length;

		//Play Tutorial Popup Animation
		selfAnim.Play ("TutorialTitledExit", PlayMode.StopAll);

		//Destroy Tutorial Object
		Invoke ("DestroyTutorial", animDuration);
	}
}
