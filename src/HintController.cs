/*
 * Defines the settings for each hint and a controller that turns matching hints into on-screen
 * tutorial objects. SearchHint matches a hint type and argument string against hintDatas, and
 * AddHint creates a dialog or tooltip object for each match not yet shown. ShowNextHint reveals
 * the first queued hint and pauses the board timers; RemoveHint drops it from the queue so the
 * next ShowNextHint call can show another, or resume the timers when the queue is empty. A hint's
 * index in hintDatas is its ID, both here and in the player's saved list of displayed hints.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// textIndex picks a line of text: tooltip hints use that line alone, while titled hints use it as
/// the title and the following line as the description.
/// </summary>
[System.Serializable]
public class HintData
{
    public TutorialType tutorialType;
    public TextAsset text;
    public int textIndex;
    public AudioClip audio;
    public Sprite image;
    public HintType hintType;
    /// <summary>
    /// Compared for exact equality with the args passed to SearchHint.
    /// </summary>
    public string arguments;
    /// <summary>
    /// Only its world position is used, as the anchor for tooltip-style hints.
    /// </summary>
    public Transform placement;
    
    
}

public class HintController : MonoBehaviour
{
    public Transform[] tutorialPrefab;

    public HintData[] hintDatas;

    private BoardLogic logic;
    private RectTransform elixirPlace;
    private RectTransform spiderPlace;

    GameManager gameManager;

    /// <summary>
    /// Hint objects queued or on screen, in creation order; displayedHintIdx holds their IDs at the
    /// same positions, so both lists must always change together.
    /// </summary>
    List<Transform> displayedHint = new List<Transform>();
    List<int> displayedHintIdx = new List<int>();

    private Vector3 elixirPos;
    private Vector2 elixirPosModifier;

    private Vector3 spiderPos;
    private Vector2 spiderPosModifier;

    /// <summary>
    /// True while a queued hint is on screen; it stops ShowNextHint from showing a second one until
    /// RemoveHint or ForceRemoveDisplayedHint clears it.
    /// </summary>
    bool hasDisplayedTutorial;

	// Use this for initialization
	void Start () {
        logic = FindObjectOfType<BoardLogic>();
        gameManager = GameObject.Find("SceneChanger").GetComponent<GameManager>();
        elixirPlace = transform.Find("ElixirPlace").GetComponent<RectTransform>();
        spiderPlace = transform.Find("SpiderPlace").GetComponent<RectTransform>();
        hasDisplayedTutorial = false;
	}

    /// <summary>
    /// Places ElixirPlace at pos, then shifts it right and down by 1.5 tiles in anchored units with
    /// tileSize scaled by 100; for example, tileSize (0.64, 0.64) gives a shift of (96, -96).
    /// </summary>
    public void MoveElixirPlace(Vector3 pos, Vector2 tileSize)
    {
        elixirPlace.position = pos;
        Vector3 temp = elixirPlace.anchoredPosition3D;
        temp.x += 1.5f * tileSize.x * 100;
        temp.y -= 1.5f * tileSize.y * 100;
        elixirPlace.anchoredPosition3D = temp;
    }

    /// <summary>
    /// Places SpiderPlace at pos, then shifts it by 2 × tileSize right and down in anchored units;
    /// for example, tileSize (32, 32) gives a shift of (64, -64).
    /// </summary>
    public void MoveSpiderPlace(Vector3 pos, Vector2 tileSize)
    {
        spiderPlace.position = pos;
        Vector3 temp = spiderPlace.anchoredPosition3D;
        temp.x += 2 * tileSize.x;
        temp.y -= 2 * tileSize.y;
        spiderPlace.anchoredPosition3D = temp;
    }

    /// <summary>
    /// Every hint whose type and argument string both match is queued, so one call can add several
    /// hints.
    /// </summary>
    public void SearchHint(HintType type, string args)
    {
        for(int i = 0; i < hintDatas.Length; i++)
        {
            HintData hint = hintDatas[i];
            var hintArgs = hint.arguments;
            if (hint.hintType == type)
            {
                if (hintArgs == args)
                {
                    print("Found Hint At Index " + i);
                    AddHint(hint, i);
                }
            }
        }
    }

    /// <summary>
    /// Skips hints already queued in this scene or already recorded for the player, and does
    /// nothing while tutorials are off. Tutorial types use the dialog prefab; other types use the
    /// tooltip prefab, with index choosing the corner (0 for any type not listed).
    /// </summary>
    public void AddHint(HintData data, int id)
    {
        bool alreadyDisplayed = displayedHintIdx.Contains(id);
        if (!alreadyDisplayed)
        {
            alreadyDisplayed = gameManager.IsHintDisplayed(id);
        }
        if (!alreadyDisplayed && gameManager.tutorial)
        {
            Transform tutorialP;
            int index = 0;
            if (data.tutorialType == TutorialType.Tutorial)
            {
                tutorialP = tutorialPrefab[(int)TutorialPlacement.Dialog];
            }
            else
            {
                tutorialP = tutorialPrefab[(int)TutorialPlacement.Tooltip];
                switch (data.tutorialType)
                {
                    case TutorialType.ToolTipUpperLeft:
                        index = 1;
                        break;
                    case TutorialType.ToolTipBottomRight:
                        index = 2;
                        break;
                    case TutorialType.ToolTipUpperRight:
                        index = 3;
                        break;
                    default:
                        index = 0;
                        break;
                }
            }
            Transform tutor = Instantiate(tutorialP);
            RectTransform tutorR = tutor.GetComponent<RectTransform>();


            // After parenting, scale, position and size are reset so the hint's layout comes only
            // from the prefab's anchors under this object.
            tutor.SetParent(transform);
            tutorR.localScale = Vector3.one;
            tutorR.anchoredPosition3D = Vector3.zero;
            tutorR.sizeDelta = Vector3.zero;
            SimpleHintControl simpHint = tutor.GetComponent<SimpleHintControl>();
            TitledHintControl titleHit = tutor.GetComponent<TitledHintControl>();
            // A prefab with SimpleHintControl gets one text line and a placement; any other prefab
            // is expected to carry TitledHintControl and gets a title, description, image and
            // voice clip.
            if (simpHint)
            {
                Vector3 pos = data.placement.position;
                string hintText = data.text.text.Split("\n"[0])[data.textIndex];
                string[] args = data.arguments.Split("-"[0]);
                simpHint.InitHint(id, this, pos, hintText, index);
            }
            else
            {
                string[] hintText = data.text.text.Split("\n"[0]);
                string title = hintText[data.textIndex];
                string hintDesc = hintText[data.textIndex + 1];
                Sprite hintImage = data.image;
                AudioClip hintVoice = data.audio;
                titleHit.InitHint(id, this, title, hintImage, hintDesc, hintVoice);
            }
            displayedHint.Add(tutor);
            displayedHintIdx.Add(id);
        }
    }

    /// <summary>
    /// Shows only the first queued hint, and only when none is already up; with an empty queue it
    /// resumes the board timers instead. logic is found with FindObjectOfType and may be null,
    /// hence the checks.
    /// </summary>
    public void ShowNextHint()
    {
        print("Showing Hint");
        if (displayedHint.Count > 0)
        {
            if (!hasDisplayedTutorial)
            {
                if (logic)
                {
                    logic.PauseAllTimer();
                }
                hasDisplayedTutorial = true;
                print("Hint Exist");
                SimpleHintControl simp = displayedHint[0].GetComponent<SimpleHintControl>();
                TitledHintControl titled = displayedHint[0].GetComponent<TitledHintControl>();
                if (simp)
                {
                    simp.ShowHint();
                }else{
                    titled.ShowHint();
                }
            }
        }else{
            if(logic){
                logic.ResumeAllTimer();
            }
        }
    }

    /// <summary>
    /// Clears the on-screen flag and removes the ID at the transform's position so both lists stay
    /// aligned; it neither destroys the object nor records the ID with GameManager.
    /// </summary>
    public void RemoveHint(Transform hintTransform)
    {
        if (displayedHint.Contains(hintTransform))
        {
            hasDisplayedTutorial = false;
            int index = displayedHint.IndexOf(hintTransform);
            displayedHintIdx.RemoveAt(index);
            displayedHint.Remove(hintTransform);
        }
    }

    /// <summary>
    /// Iterates over a copy so that displayedHint can change while each queued hint's OKPressed
    /// runs.
    /// </summary>
    public void ForceRemoveDisplayedHint()
    {
        List<Transform> hint = new List<Transform>();
        foreach(Transform disp in displayedHint)
        {
            hint.Add(disp);
        }
        foreach(Transform disp in hint)
        {
            SimpleHintControl simp = disp.gameObject.GetComponent<SimpleHintControl>();
            TitledHintControl titled = disp.gameObject.GetComponent<TitledHintControl>();
            if (simp)
            {
                simp.OKPressed();
            }
            if (titled)
            {
                titled.OKPressed();
            }
        }
        hasDisplayedTutorial = false;
    }

}
