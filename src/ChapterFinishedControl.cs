/*
 * Plays the end-of-chapter animation and voice. PlayChapterFinished reads chapterIndex and
 * chapterCount from the GameManager on SceneChanger. It picks RestorationCompleteEnter once the
 * index reaches the count and ChapterCompleteEnter otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterFinishedControl : MonoBehaviour {

	public AudioClip[] chapterFinishedAudio;

	Text numberText;
	AudioSource chapterAudio;
	GameManager gameManager;
	Animation selfAnim;

	void Start () {
		InitVars();
	}

	void InitVars(){
		chapterAudio = GetComponent<AudioSource>();
		gameManager = GameObject.Find("SceneChanger").GetComponent<GameManager>();
		selfAnim = GetComponent<Animation>();
	}

	public void PlayChapterFinished(){
		string animName = string.Empty;
		int currentChap = gameManager.chapterIndex;
		int maxChap = gameManager.chapterCount;
		if(currentChap >= maxChap){
			animName += "RestorationComplete";
		}else{
			animName += "ChapterComplete";
		}
		animName += "Enter";

		selfAnim.Play(animName);
		// chapterIndex is treated as 1-based here, so chapter 1 plays element 0.
		chapterAudio.clip = chapterFinishedAudio[currentChap-1];
		chapterAudio.Play();
	}

	void Update () {
	}
}
