/*
 * Runs the chapter upgrade screen. It reads the player's elements and bought flags from the
 * GameManager on the SceneChanger object, and it parses per-upgrade names, costs, progress
 * percentages and unlocked chips from text assets. It then draws each slot's lock, affordability
 * and bought state. The tables cover all chapters, so a slot's row is
 * (chapterIndex-1)*upgradeCount plus the slot number. Buying subtracts costs, saves, redraws the
 * list, moves the progress bar, and starts UpgradeLayerControl's reveal and a chat.
 * TriggerFinishChat then brings the list back or, once PlayPressed has set the ending flag,
 * changes to the ending scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum StoryType {
	Opening=0, Ending
}

public enum ChapterTitleType {
	DrawingTitle=0, TextTitle
}

/// <summary>
/// OrderedLocked makes UpdateUpgrades read the chapter's upgradeArguments and lock slots whose
/// prerequisites are not yet bought.
/// </summary>
public enum LockType {
	Default=0, OrderedLocked
}

public class UpgradeControl : MonoBehaviour {

	private ChapterFinishedControl chapterFinishController;
	public ChapterTitleType chapterTitleTipe;

	public LockType[] chapterUpgradeType;
	/// <summary>
	/// Each chapter has a comma list of slot numbers: the first slot stays locked until every lower
	/// slot is bought, and each later one stays locked until the slot before it in the list is
	/// bought.
	/// </summary>
	public string[] upgradeArguments;
	public Sprite[] upgradeImages;
	public Sprite[] upgradeImagesGrey;
	public Sprite[] elementSprites;
	public Sprite[] chapterTitleImage;
	public  AudioClip[] chapterTitleVoice;
	public float[] elements;
	public bool[] upgrades;
	public  int chapterIndex;
	public  int chapterCount;
	/// <summary>
	/// Slots per chapter, set in the Inspector rather than loaded; it is the stride that turns a
	/// slot number into a row of the tables.
	/// </summary>
	public  int upgradeCount;

	public TextAsset upgradeNames;
	public TextAsset upgradeDetails;
	/// <summary>
	/// Lines of the form progress|cost,cost,...|chip, one per upgrade in global order.
	/// </summary>
	public TextAsset upgradeValues;
	public TextAsset upgradeUnlocked;

	public  UpgradeLayerControl upgradeLayerControl;

	private CustomProgress resProgress;
	private ChatControl chatControler;
	private Animation upgradeDetailAnim; //Animation clip for upgrade detail box
	private Transform upgradesContainer; //Transform of container of all upgrades list.
	private GameObject hiderButton;  //Button for dimming the background when talking to chara.

	public Animation confettiAnimation;

	private string[] upNames;
	private string[] upDesc;
	private string[] unlockedNames;

	/// <summary>
	/// One cost per element for each row; the lists are indexed up to elements.Length, so each
	/// needs at least that many entries.
	/// </summary>
	private List<List<float>> upgradeCost;
	private float[] upgradeProgress;
	/// <summary>
	/// Element chip id unlocked by each row, or -1 when the third field is blank.
	/// </summary>
	private int[] unlockedChip;

	/// <summary>
	/// Set by PlayPressed and never cleared here, so every later TriggerFinishChat goes to the
	/// ending scene.
	/// </summary>
	private bool playEnding;

	bool upgrading; //Condition for triggering upgrade finished cutscene

	GameManager gameManager;
	SceneChanger sceneChanger;

	private Animation upgradeListAnim;
	private Animation playBtnAnim;

	private HintController hintController;

	/// <summary>
	/// LoadDatas must run first because it supplies the manager, the chapter index and the arrays
	/// that the later steps read.
	/// </summary>
	void Start () {
		LoadDatas();
		InitVars();
		UpdateUpgrades();
		InitUpgradeDetail();
		InitChapterTitle();
	}

	void InitChapterTitle() {
		// The chapterVoice flag is set and saved before anything plays, so the title shows only
		// once per saved game.
		if(!gameManager.chapterVoice) {
			print ("PlayChapterTitle");
			gameManager.chapterVoice = true;
			gameManager.SaveCurrentPlayerData();
			Transform chapterTitle = transform.Find("ChapterTitle");
			AudioSource chapterVoiceAudio = chapterTitle.GetComponent<AudioSource>();
			Animation titleAnim = chapterTitle.GetComponent<Animation>();
			Image chapterImage = chapterTitle.GetComponent<Image>();
			if(chapterTitleTipe == ChapterTitleType.DrawingTitle) {
				chapterImage.sprite = chapterTitleImage[chapterIndex-1];
			} else if(chapterTitleTipe == ChapterTitleType.TextTitle) {
				Text chapterHeadText = chapterTitle.Find("ChapterText").GetComponent<Text>();
				Text chapterTitleText = chapterTitle.Find("ChapterTitle").GetComponent<Text>();
				TextAsset titles = Resources.Load("Texts/ChapterTitles") as TextAsset;
				string[] chapterTitles = titles.text.Split("\n"[0]);
				print ("Test Chapter Title");
				print (chapterTitles[0]);
				print (chapterTitles[chapterIndex]);
				chapterHeadText.text = chapterTitles[0] + " "+chapterIndex+":";
				chapterTitleText.text = chapterTitles[chapterIndex];
			}

			chapterVoiceAudio.clip = chapterTitleVoice[chapterIndex-1];
			chapterVoiceAudio.PlayDelayed(0.5f);
			titleAnim.Play("ChapterTitleShow");

			// In chapter 1, the opening chat (script 0) starts when the title clip ends, and the
			// list and play button exit meanwhile.
			if(chapterIndex == 1) {
				

				float title_length = titleAnim.GetClip("ChapterTitleShow").length;

				chatControler.InitChat(0);
				chatControler.Invoke("StartChat", title_length);
				upgradeListAnim.Play("UpgradeListXit");
				playBtnAnim.Play("PlayButtonExit");
			}
		}
	}

	void LoadDatas() {
		// Needs an object named SceneChanger that carries both the GameManager and SceneChanger
		// components.
		gameManager = GameObject.Find ("SceneChanger").GetComponent<GameManager>();
		sceneChanger = gameManager.transform.GetComponent<SceneChanger>();

		elements = gameManager.elements;
		upgrades = gameManager.upgrade;
		chapterIndex = gameManager.chapterIndex;
		chapterCount = gameManager.chapterCount;
	}

	void InitVars() {
		upgrading = false;
		playEnding = false;
		hintController = transform.Find("HintShower").GetComponent<HintController>();
		upgradeDetailAnim = transform.Find("UpgradeList/UpgradeDetail").GetComponent<Animation>();
		upgradesContainer = transform.Find("UpgradeList/Lists");
		upgradeListAnim = transform.Find("UpgradeList").GetComponent<Animation>();
		playBtnAnim = transform.Find("PlayContainer/PlayButton").GetComponent<Animation>();
		resProgress = transform.Find("RestorationProgress").GetComponent<CustomProgress>();
		chapterFinishController = transform.Find("UpgradeComplete").GetComponent<ChapterFinishedControl>();
		hiderButton = transform.Find("HiderButton").gameObject;
		chatControler = transform.Find("Chat").GetComponent<ChatControl>();

		upNames = upgradeNames.text.Split("\n"[0]);
		upDesc = upgradeDetails.text.Split("\n"[0]);
		unlockedNames = upgradeUnlocked.text.Split("\n"[0]);
		// TrimEnd drops the trailing newline; an empty last line would have no second field, so
		// piped[1] would throw.
		string[] upVals = upgradeValues.text.TrimEnd().Split("\n"[0]);

		upgradeProgress = new float[upVals.Length];
		unlockedChip = new int[upVals.Length];
		upgradeCost = new List<List<float>>();
		for(int i = 0; i < upVals.Length ; i++) {
			int chip = -1;
			// "12.5|100,0,50|3" gives progress 12.5, costs [100,0,50] and chip 3; "10|20,20| "
			// gives chip -1.
			string[] piped = upVals[i].Split("|"[0]);
			string[] vals = piped[1].Split(","[0]);
			upgradeProgress[i] = float.Parse(piped[0]);
			if(piped[2].Trim()!=string.Empty)
				chip = int.Parse(piped[2]);
			unlockedChip[i] = chip;
			List<float> tempVals = new List<float>();
			for(int j=0;j<vals.Length;j++) {
				tempVals.Add(float.Parse(vals[j]));
			}
			upgradeCost.Add(tempVals);
		}

		//Calculate progress of the bar based on chapter's upgrade progress (check if already upgraded)
		float progress = 0.0f;

		//Sum upgrade from previous
		int chapterUpgraded = (chapterIndex - 1) * upgradeCount;
		// Earlier chapters count in full: with upgradeCount 4 in chapter 3, rows 0 to 7 are
		// summed, then row 8+i for each bought slot i.
		if(chapterIndex-1 > 0) {
			for(int i=0;i<chapterUpgraded;i++) {
				progress += upgradeProgress[i];
			}
		}

		//Sum current chapter
		for(int i=0;i<upgrades.Length;i++) {
			if(upgrades[i]) {
				progress += upgradeProgress[chapterUpgraded+i];
			}
		}

		hintController.SearchHint (HintType.FirstUpgrade, string.Empty);

		// Turns the percentage into a 0-1 fraction, so a total of 37.5 sets 0.375.
		resProgress.SetValue(progress/100.0f);
	}

	void UpdateUpgrades() {
		//Mark which upgrade is locked based on selected chapter
		int index = upgradeCount*(chapterIndex-1);
		// Fixed at four entries, so the Lists container can hold at most four slot children.
		bool[] locked = new bool[4];
		for(int i=0;i<4;i++) {
			locked[i] = false;
		}
		if(chapterUpgradeType[chapterIndex-1] == LockType.OrderedLocked) {
			string[] orderedLock = upgradeArguments[chapterIndex-1].Split(","[0]);
			int previous = int.Parse(orderedLock[0]);
			int nextLocked = previous;
			// With arguments "2,3" and bought [T,T,F,F], slot 2 stays open because slots 0 and 1
			// are bought, and slot 3 locks because slot 2 is not.
			for(int i=0;i<previous;i++) {
				if(upgrades[i] == false) {
					locked[previous] = true;
					break; //Will lock only one node
				}
			}
			if(orderedLock.Length > 1) { //Still got some locked node
				for(int i=1;i<orderedLock.Length;i++) {
					int nextLockedTest = int.Parse(orderedLock[i]);
					if(upgrades[nextLocked] == false) {
						locked[nextLockedTest] = true;
					}
					nextLocked = nextLockedTest;
				}
			}
		}

		for(int i=0;i<upgradesContainer.childCount;i++) {
			Transform upgrade = upgradesContainer.GetChild(i);
			Text upgradeName = upgrade.Find("Text").GetComponent<Text>();
			Image upgradeImg = upgrade.Find("Image/Image").GetComponent<Image>();
			Image upgradeImgGrey = upgradeImg.transform.GetChild(0).GetComponent<Image>();
			GameObject upgraded = upgrade.Find("State/Upgraded").gameObject;
			GameObject buyBtn = upgrade.Find("State/BuyBtn").gameObject;
			GameObject upgradeLock = upgrade.Find("Image/Lock").gameObject;
			Color greyTextColor = Color.white;
			greyTextColor.a = 0.25f;
			upgradeName.text = upNames[index + i];
			upgradeImg.sprite = upgradeImages[index + i];
			upgradeImgGrey.sprite = upgradeImagesGrey[index + i];

			upgradeLock.SetActive(locked[i]);

			if(upgrades[i]) {
				upgradeName.color = greyTextColor;
				upgradeImgGrey.gameObject.SetActive(true);
				upgraded.SetActive(true);
				buyBtn.SetActive(false);
			} else {
				Button btn = buyBtn.GetComponent<Button>();
				GameObject btnDisabled = buyBtn.transform.Find("Disabled").gameObject;
				Image overText = btn.transform.Find("Over").GetComponent<Image>();
				// The buy button works only when the slot is affordable and not locked; the
				// Disabled overlay and the Over image follow that state.
				bool eligible = isEligibleUpgrade(i);
				if(locked[i])
					eligible = false;

				if(eligible) {
					btn.interactable = true;
					btnDisabled.SetActive(false);
					overText.enabled = true;
				} else {
					btn.interactable = false;
					btnDisabled.SetActive(true);
					overText.enabled = false;
				}
				upgraded.SetActive(false);
				buyBtn.SetActive(true);
			}
		}
	}

	void UpdateUpgradeDetail(int index) {
		int upgradeIndex = upgradeCount*(chapterIndex-1) + index;
		Text detailName = upgradeDetailAnim.transform.Find("Name").GetComponent<Text>();
		Text detailDesc = upgradeDetailAnim.transform.Find("Description").GetComponent<Text>();
		Transform detailElems = upgradeDetailAnim.transform.Find("Elements");
		Transform detailCost = upgradeDetailAnim.transform.Find("CostElements");
		List<float> cost = upgradeCost[upgradeIndex];
		detailName.text = upNames[upgradeIndex];
		detailDesc.text = upDesc[upgradeIndex];
		for(int i=0;i<elements.Length;i++) {
			Text elemCount = detailElems.GetChild(i).Find("Count").GetComponent<Text>();
			elemCount.text = ((int)(elements[i])).ToString();
		}
		string probText = "+"+upgradeProgress[upgradeIndex]+"%";
		upgradeDetailAnim.transform.Find("ProgressValue").GetComponent<Text>().text = probText;
		if(isEligibleUpgrade(index)) {
			upgradeDetailAnim.transform.Find("CostNoText").gameObject.SetActive(false);
		} else {
			upgradeDetailAnim.transform.Find("CostNoText").gameObject.SetActive(true);
		}
		// Zero-cost elements are hidden and later ones shift left: orders[i] is i minus the zero
		// costs counted so far, this one included.
		int[] orders = new int[cost.Count];
		int excludedCount = 0; //number of 0-cost element 
		for(int i=0;i<elements.Length;i++) {

			Color blinkColor = Color.white;
			Text costCount = detailCost.GetChild(i).Find("Count").GetComponent<Text>();
			int cst = (int)(cost[i]);
			if(cst == 0) {
				excludedCount++; 
				costCount.transform.parent.gameObject.SetActive(false);
			} else {
				costCount.transform.parent.gameObject.SetActive(true);
			}
			orders[i] = i-excludedCount;

			costCount.text = cst.ToString();
			Animation blink = costCount.transform.GetComponent<Animation>();
			if(elements[i] < cost[i]) {
				blink.Stop();
				blink.Play("NotEnoughElementRedBlink", PlayMode.StopAll);
				blinkColor = new Color32(181, 42, 19, 255);
			} else {
				blink.Stop();
				costCount.enabled = true;
			}
			costCount.color = blinkColor;
		}
		// A cost of [100,0,50] gives orders 0,0,1, so the two visible entries sit at x 0 and x
		// 130.
		for(int i=0;i<elements.Length;i++) {
			RectTransform rect = detailCost.GetChild(i).GetComponent<RectTransform>();
			Vector3 rectVec = Vector3.zero;
			rectVec.x = orders[i] * 130;
			rect.anchoredPosition3D = rectVec;
		}

		int chip = unlockedChip[upgradeIndex];
		Transform newElement = upgradeDetailAnim.transform.Find("NewElement");
		// Only chip ids above zero show this panel; the id indexes elementSprites and
		// unlockedNames.
		if(chip > 0) {
			newElement.Find("Image").GetComponent<Image>().sprite = elementSprites[chip];
			newElement.Find("UnlockText").GetComponent<Text>().text = unlockedNames[chip];
			newElement.gameObject.SetActive(true);
		} else {
			newElement.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Affordable only when every element count is at least its cost; elements [120,30] against a
	/// cost of [100,40] fail on the second element.
	/// </summary>
	bool isEligibleUpgrade(int index) {
		int upgradeIndex = upgradeCount*(chapterIndex-1) + index;
		List<float> cost = upgradeCost[upgradeIndex];
		for(int i=0;i<elements.Length;i++) {
			if(elements[i] < cost[i])
				return false;
		}
		return true;
	}

	void InitUpgradeDetail() {
		upgradeDetailAnim.Play("UpgradeDetailInstantHide");
	}

	void ShowDetail() {
		upgradeDetailAnim.Play ("UpgradeDetailShow");
	}

	void HideDetail() {
		upgradeDetailAnim.Play("UpgradeDetailHide");
	}

	/// <summary>
	/// Upgrade itself checks no cost, so this method is what guards purchases.
	/// </summary>
	public void BuyUpgrade(int index) {
		if(isEligibleUpgrade(index)) {
			Upgrade (index);
		} else {
			print ("Not Enough Element");
		}
	}

	public void Upgrade(int index) {
		upgrading = true;
		int upgradeIndex = (chapterIndex-1)*upgradeCount + index;
		// The chat script id is the row plus one: chapter 2, slot 1 and upgradeCount 4 give row 5,
		// script 6 and the label "2-2".
		int upgradeNumber = upgradeIndex+1;
		float upgradeProb = upgradeProgress[upgradeIndex] / 100.0f;
		List<float> cost = upgradeCost[upgradeIndex];
		string upgradeText = chapterIndex+"-"+(index+1);
		print("Upgrade: " + upgradeText);
		print ("Index" + index);
		print ("Upgrade This!");
		string costTest = "Cost: ";
		for(int i=0;i<cost.Count;i++) {
			costTest += cost[i];
			costTest += ", ";
		}
		print (costTest);
		// State is changed and saved before any UI refresh, and the chip is recorded only when it
		// is not -1.
		for(int i=0;i<gameManager.elements.Length;i++) {
			gameManager.elements[i]-=cost[i];
		}

		int id = unlockedChip[upgradeIndex];
		if(id != -1) {
			gameManager.unlockedChip.Add(unlockedChip[upgradeIndex]);
		}
		gameManager.upgrade[index] = true;
		gameManager.lastUpgrade = upgradeText;
		upgrades[index] = true;

		gameManager.SaveCurrentPlayerData();

		UpdateUpgrades ();
		HideDetail();
		resProgress.UpdateValue(upgradeProb);
		chatControler.InitChat(upgradeNumber);
		hiderButton.SetActive(true);

		upgradeLayerControl.TriggerUpgrade(upgradeIndex);
		// Runs on this component: shine and circle effect after 1 s, then the layers animate after
		// 1.5 s.
		StartCoroutine(upgradeLayerControl.TriggerUpgrade(upgradeIndex));

		upgradeListAnim.Play("UpgradeListXit");
		playBtnAnim.Play("PlayButtonExit");
		chatControler.Invoke("StartChat", 7.0f);
	}

	/// <summary>
	/// Hides the hider button and shows the next hint, then either changes to the ending scene or
	/// brings the list and play button back.
	/// </summary>
	public void TriggerFinishChat() {
		hintController.ShowNextHint ();
		hiderButton.SetActive(false);
		if(playEnding) {
			sceneChanger.ChangeToEndingScene();
		} else {
			upgradeListAnim.Play("UpgradeListEnter");
			playBtnAnim.Play("PlayButtonEnter");

			// Only a chat started by Upgrade leads to the completion check, once per purchase; the
			// chapter-1 opening chat does not.
			if(upgrading) {
				upgrading = false;
				if (gameManager.IsAllUpgradeFinished())
                {
                    chapterFinishController.PlayChapterFinished();
					print ("Play Confetti on "+confettiAnimation.name);
					confettiAnimation.Play("CompleteConfetti2", PlayMode.StopAll);
				}
			}
		}
	}

	void PlayChapterUpgradeFinish() {

	}


	public void ShowDetail(int index) {
		ShowDetail ();
		UpdateUpgradeDetail (index);
	}

	public void HideDetail(int index) {
		HideDetail ();
	}

	/// <summary>
	/// The ending needs all upgrades finished on the last chapter; its script follows every upgrade
	/// script, so 5 chapters of 4 give script 21.
	/// </summary>
	public void PlayPressed() {
		print ("PlayPressed");
		if (gameManager.IsAllUpgradeFinished() && gameManager.chapterIndex == gameManager.chapterCount)
        {
			playEnding = true;
		}
        if (playEnding)
        {
            int startEndingScript = gameManager.chapterCount * upgradeCount + 1;
            chatControler.InitChat(startEndingScript);
            hiderButton.SetActive(true);
            chatControler.StartChat();
            upgradeListAnim.Play("UpgradeListXit");
            playBtnAnim.Play("PlayButtonExit");
        }
        else
        {
            gameManager.LoadStageDesign();
            sceneChanger.ChangeToGameplayScene();
        }
	}
	
	/// <summary>
	/// Sets every element to 9999, saves and redraws the slots; an open detail box keeps its old
	/// numbers until ShowDetail runs again.
	/// </summary>
	public void CheatMaxElement() {
		for(int i=0;i<gameManager.elements.Length;i++) {
			gameManager.elements[i] = 9999;
		}
		gameManager.SaveCurrentPlayerData();
		UpdateUpgrades();
	}
}
