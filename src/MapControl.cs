/*
 * Draws the chapter map from GameManager.chapterIndex, which counts from 1. The current chapter's
 * name is shown at full scale, later names are faded, and each reached chapter's state slot gets a
 * stamp. Start must run InitVars and LoadChapter before InitChapter, because InitChapter needs
 * both containers and the loaded index.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapControl : MonoBehaviour
{
	public Transform clearStamp;
	public Transform currentChapter;

	Transform nameContainer;
	Transform stateContainer;
	GameManager gameManager;

	public int chapterIndex = 1;

	// Use this for initialization
	void Start ()
	{
		InitVars ();
		LoadChapter ();
		InitChapter ();
	}

	void InitVars ()
	{
		nameContainer = transform.Find ("Names");
		stateContainer = transform.Find ("States");
	}

	void LoadChapter ()
	{
		GameObject sceneChanger = GameObject.Find ("SceneChanger");
		gameManager = sceneChanger.GetComponent<GameManager> ();
		// This overwrites the inspector value of chapterIndex.
		chapterIndex = gameManager.chapterIndex;
	}

	void InitChapter ()
	{
		// With chapterIndex 3, names 0 and 1 are untouched, name 2 is set to scale one, and names
		// 3 and up get half alpha. State slots 0 and 1 get clearStamp, slot 2 gets currentChapter,
		// and stateContainer needs at least chapterIndex children.
		int chapIndex = chapterIndex-1;
		for (int i = 0; i < nameContainer.childCount; i++) {
			Transform trans = nameContainer.GetChild (i);
			if (chapIndex == i) {
				trans.localScale = Vector3.one;
			}
			if (i>chapIndex) {
				Image image = trans.GetComponent<Image> ();
				Color color = Color.white;
				color.a = 0.5f;
				image.color = color;
			}
		}
		for (int i = 0; i < chapterIndex; i++) {
			Transform stamp = null;
			if (i == chapIndex) {
				stamp = currentChapter;
			} else {
				stamp = clearStamp;
			} 
			Transform instance = Instantiate (stamp);
			RectTransform instRTrans = instance.GetComponent<RectTransform> ();
			instance.SetParent (stateContainer.GetChild (i));
			// Scale and position are reset after parenting so that the copy sits at the slot's
			// anchor at its normal size.
			instance.localScale = Vector3.one;
			instRTrans.anchoredPosition3D = Vector3.zero;

		}
	}

	public void ToMainMenuPressed ()
	{
		print ("To Main Menu");
	}

	public void ToGameplayPressed ()
	{
		print ("To Gameplay");
	}

	// Update is called once per frame
	void Update ()
	{
		
	}
}
