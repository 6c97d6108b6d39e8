/*
 * Builds and drives the visual side of a grid board from integer design grids and per-cell tile
 * data. It instantiates backgrounds, tile layers, chains, chips, buttons, selection markers,
 * borders and shines under one container per layer, and names each object by its grid cell, such
 * as "BG3-2", "Chip3-2" or "2Tile3-2", so that later calls find it again with Transform.Find. Grid
 * x maps to local +x and grid y to local −y, in steps of 0.657 units, so every layer lines up cell
 * for cell. CreateBoard must store the dimensions before any Visualize call, and VisualizeBoardBG
 * must run before anything that reads lastPos, the "Clone x-y" objects or the board offset. The
 * rest updates HUD pieces (goals, timer, energy, score), runs the clone-board build, win and lose
 * effects, hides and restores the board layers, and forwards hint and spider calls to components
 * found in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using BrateLor.ParticleSystems.Demos;
using System.Collections;
using System.Collections.Generic;

public class BoardVisualizer : MonoBehaviour {
    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run; if several
    /// instances exist, the last one to start is the one stored.
    /// </summary>
    public static BoardVisualizer Instance;
    /// <summary>
    /// Indexed by the design value of a cell in VisualizeBoardBG, so its length must exceed the
    /// largest design value used.
    /// </summary>
    public Sprite[] backgroundSprites;
    /// <summary>
    /// Indexed by tile layer value: VisualizeBoardTiles uses the layer number d and CloneBoard uses
    /// the cell's tile value directly.
    /// </summary>
    public Sprite[] tileSprites;
    /// <summary>
    /// Index 0 is never read; chain layer d (counting from 0) uses entry d + 1, in both
    /// VisualizeBoardChains and CloneBoard.
    /// </summary>
    public Sprite[] chainSprites;
    /// <summary>
    /// Used only for goal ids of 50 and above, shifted down by 50 in GetGoalSprite.
    /// </summary>
    public Sprite[] elementSprites;
    /// <summary>
    /// Indexed by chip id; also the source from which SetAvailableChips builds
    /// availableChipSprites.
    /// </summary>
    public Sprite[] chipSprites;
    /// <summary>
    /// CreateBorder picks entries 0 to 23, so this needs at least 24 sprites: four sides, two ends
    /// per side, three variants per end.
    /// </summary>
    public Sprite[] borderSprites;
    /// <summary>
    /// VisualizeGoals picks prefab 0 for a lone goal, 1 and 2 for the outermost pair, and 3 for the
    /// middle goal and every inner pair.
    /// </summary>
    public Transform[] goalPrefabs;
    public Transform[] gameplayBackgrounds;
    /// <summary>
    /// Parallel to gameplayBackgrounds: FindBG matches a string here and the matching index selects
    /// the background prefab.
    /// </summary>
    public string[] gameplayBackgroundArgs;
    /// <summary>
    /// Indexed by tool index; a null entry makes ActivateToolEffect create nothing and report a
    /// wait of zero.
    /// </summary>
    public Transform[] toolEffect;
    /// <summary>
    /// Shared prefab for backgrounds, tiles, chains and chips; it needs a SpriteRenderer and a
    /// TileAnim, a "Bubble" child for CreateChip, and its child at index 1 supplies the bubble
    /// sprite in CloneBoard.
    /// </summary>
    public Transform tilePrefab;
    public Transform boardClonePrefab;
    public Transform buttonPrefab;
    public Transform selectedPrefab;
    public Transform borderPrefab;
    public Transform shinePrefab;
    public Transform potionEffectPrefab;
    public Transform matchEffectPrefab;
    public Transform matchXPrefab;
    public Transform matchBonusPrefab;
    public Transform missilePrefab;
    public Transform webPrefab;
    public Transform boardObject;
    public Transform stageTimer;
    public Transform boardBackgroundContainer;
    public Transform toolContainer;
    public Transform energyCentral;
    public Transform boardTileContainer;
    public Transform boardChainContainer;
    public Transform boardButtonContainer;
    public Transform boardParticleContainer;
    public Transform boardChipsContainer;
    public Transform boardSelectedsContainer;
    public Transform boardBorderContainer;
    public Transform boardShineContainer;
    public Transform BoardEffectsContainer;
    public Transform toolEffectContainer;
    public Transform boardPotionEffectContainer;
    public Transform missileContainer;
    /// <summary>
    /// Holds one "Clone x-y" object per cell with a design value above zero, plus "Center" and
    /// "Top"; GetBuildNumber, StartBuildEffect and LoseCloneBoard all count on exactly those two
    /// extra children.
    /// </summary>
    public Transform boardCloneEffect;
    public Transform goalContainer;
    public Transform Selector;
    public Transform energyObj;
    public Transform buttonHider;
    public Transform gameplayBGContainer;
    public Transform elementStar;
    public Transform hintController;
    public Transform spiderGenerator;

    /// <summary>
    /// Applied both to boardObject's scale and to the offset RepositionBoard computes for it.
    /// </summary>
    public float tileScale;
    /// <summary>
    /// Set by SetAvailableChips; CloneBoard shows a bubble cell as element 0 of this array, so it
    /// must be set and non-empty before bubbles are cloned.
    /// </summary>
    private int[] availableChips = null;
    private Sprite[] availableChipSprites = null;
    /// <summary>
    /// Filled by HideBoard and read by ShowBoard, so ShowBoard relies on a prior HideBoard call to
    /// have a list to walk.
    /// </summary>
    private ParticleSystem[] particlePaused;
    /// <summary>
    /// Cached by HideBoard and reactivated by ShowBoard, with the same call order as
    /// particlePaused.
    /// </summary>
    private SpiderController[] spiderS;
    /// <summary>
    /// x is the column count and y the row count; design grids are indexed [y, x] while TileData
    /// grids are indexed [x, y].
    /// </summary>
    private Vector2 boardDimension;
    /// <summary>
    /// Direction of the serpentine walk in AssignNextLastPos: 0 moves left along a row, 1 moves
    /// right.
    /// </summary>
    private int buildDir;
    /// <summary>
    /// Starts at 2 so that the build loop stops after one step per clone cell, not counting
    /// "Center" and "Top".
    /// </summary>
    private int buildCount;
    private int tileCounter;
    /// <summary>
    /// Delay in seconds between successive BuildCloneBoard calls.
    /// </summary>
    private float timeOut;
    /// <summary>
    /// Left by VisualizeBoardBG at the last playable cell in row-by-row order, which is where the
    /// build effect starts and from which AssignNextLastPos walks backwards.
    /// </summary>
    private Vector2 lastPos;
    private HintController hinter;
    private SpiderGenerator spiderGen;

    /// <summary>
    /// Caches the hint and spider components once, so every forwarding method below depends on
    /// Start having run first.
    /// </summary>
    void Start() {
        Instance = this;
        hinter = hintController.GetComponent<HintController>();
        spiderGen = spiderGenerator.GetComponent<SpiderGenerator>();
    }

    void Update() {

    }

    private void InitVars() {

    }

    /// <summary>
    /// 0.73 × 0.9 gives 0.657 units per cell on each axis, matching the 0.9 local scale every cell
    /// object receives.
    /// </summary>
    private Vector2 GetTileSize() {
        return new Vector2(0.73f, 0.73f) * 0.9f;
    }

    /// <summary>
    /// Builds a sprite array parallel to the chip ids: ids {2, 5} give {chipSprites[2],
    /// chipSprites[5]}. Every id must be a valid chipSprites index, and the caller's array is kept,
    /// not copied.
    /// </summary>
    public void SetAvailableChips(int[] chips) {
        availableChips = chips;
        availableChipSprites = new Sprite[chips.Length];
        for (int i = 0; i < chips.Length; i++) {
            availableChipSprites[i] = chipSprites[chips[i]];
        }
    }

    /// <summary>
    /// Converts a grid cell to local board coordinates; cell (2, 3) becomes (1.314, −1.971, 0).
    /// Fractional cells give in-between positions, which GetBoardCenterPos relies on.
    /// </summary>
    public Vector3 GetChipPos3(Vector2 pos) {
        Vector2 tileSize = GetTileSize();
        Vector3 tPos = new Vector3(pos.x * tileSize.x, -pos.y * tileSize.y, 0f);
        return tPos;
    }

    /// <summary>
    /// Returns the world position of the "Inside" child of that cell's background, so the cell must
    /// have a background (design value above zero) or the second Find runs on null and throws.
    /// </summary>
    public Vector3 GetChipTPos(Vector2 pos) {
        print("Dont have Frac");
        // A float with no fraction prints without decimals, so (3, 2) gives "BG3-2", the same name
        // VisualizeBoardBG built from ints.
        string bgName = "BG" + pos.x + "-" + pos.y;
        Transform bg = boardBackgroundContainer.Find(bgName);
        Transform inside = bg.Find("Inside");
        Vector3 ipos = inside.position;

        return ipos;
    }

    /// <summary>
    /// World position of the goal's "Image" child, which is where its icon sits; the goal must
    /// already exist from VisualizeGoals.
    /// </summary>
    public Vector3 GetGoalPos(int index) {
        Vector3 gPos = new Vector3();
        string goalName = "Goal" + index;
        Transform goal = goalContainer.Find(goalName);
        Transform image = goal.Find("Image");
        gPos = image.position;
        return gPos;
    }

    /// <summary>
    /// Same lookup as GetGoalPos but returns the goal root's world position instead of its image.
    /// </summary>
    public Vector3 GetGoalPosPot(int index) {
        Vector3 gPos = new Vector3();
        string goalName = "Goal" + index;
        Transform goal = goalContainer.Find(goalName);
        gPos = goal.position;
        return gPos;
    }

    /// <summary>
    /// Renames the chip currently named for chipPos so that later GetChip calls find it under
    /// chipName; if another chip already carries that name, lookups by that name can return either
    /// one.
    /// </summary>
    public void RenameChip(Vector2 chipPos, Vector2 chipName) {
        Transform newChip = GetChip(chipPos);
        newChip.name = "Chip" + chipName.x + "-" + chipName.y;
    }

    /// <summary>
    /// Only stores the dimensions; every Visualize loop and grid scan below reads them, so this
    /// call must come first.
    /// </summary>
    public void CreateBoard(Vector2 dimension) {
        boardDimension = dimension;
    }

    /// <summary>
    /// Lays the goals out symmetrically around the center, 170 units apart. For three goals,
    /// division is 1 and the count is odd, so goal 1 sits at x = 0 with prefab 3 and the loop puts
    /// goal 0 at −170 (prefab 1) and goal 2 at +170 (prefab 2). For four goals, spaceVal is 85 and
    /// the loop places goals 0 and 3 at ∓255 and goals 1 and 2 at ∓85. An empty array creates
    /// nothing.
    /// </summary>
    public void VisualizeGoals(int[] goal, int[] goalcount) {
        int goalLength = goal.Length;

        if (goalLength == 1) {
            CreateGoalVisual(0, 0, GetGoalSprite(goal[0]), goalcount[0], new Vector3(0f,0f,0f));
        } else {
            int division = goalLength / 2;
            float spaceVal = 0f;
            float spaceOne = 170f;

            // An even count has no middle goal, so each pair is pulled inward by half a spacing to
            // keep the row centered on x = 0.
            if (division * 2 == goalLength) {
                spaceVal = spaceOne / 2f;
            } else {
                spaceVal = 0f;
                int g = division;
                CreateGoalVisual(g, 3, GetGoalSprite(goal[g]), goalcount[g], new Vector3(0f,0f,0f));
            }

            for (int i = 0; i < division; i++) {
                int pIndex1 = 0;
                int pIndex2 = 0;


                // The outermost pair uses prefabs 1 and 2 and every inner pair uses prefab 3 on
                // both sides.
                if (i == 0) {
                    pIndex1 = 1;
                    pIndex2 = 2;
                } else {
                    pIndex1 = 3;
                    pIndex2 = 3;
                }

                // Pairs are built from both ends inward: pass i places goal i on the left and goal
                // length − i − 1 on the right, the same distance from center.
                int goalIndex1 = i;
                int goalIndex2 = goalLength - (i + 1);
                Vector3 pos1 = new Vector3(0f,0f,0f);
                pos1.x = -spaceOne * (division - i) + spaceVal;

                Vector3 pos2 = new Vector3(0f,0f,0f);
                pos2.x = spaceOne * (division - i) - spaceVal;
                Sprite image1 = GetGoalSprite(goal[goalIndex1]);
                Sprite image2 = GetGoalSprite(goal[goalIndex2]);
                print("Goal: i=" + i + ",goalIndex1=" + goalIndex1 + ",goalIndex2=" + goalIndex2 + ",prefabIndex1=" + pIndex1 + ",prefabIndex2=" + pIndex2);
                CreateGoalVisual(goalIndex1, pIndex1, image1, goalcount[goalIndex1], pos1);
                CreateGoalVisual(goalIndex2, pIndex2, image2, goalcount[goalIndex2], pos2);
            }
        }
    }

    /// <summary>
    /// Marks a goal as met: halves its icon's alpha, hides its count text, shows its "Done" child
    /// and plays GoalDone. PlayGoalAnim later checks that Done animation to stop enlarging a
    /// finished goal.
    /// </summary>
    public void VisualizeGoalDone(int goalIndex) {
        GameObject goal = GetGoalObject(goalIndex);
        GameObject gDone = goal.transform.Find("Done").gameObject;
        Animation gDoneAnim = gDone.GetComponent<Animation>();
        Image image = goal.transform.Find("Image").GetChild(0).GetComponent<Image>();
        Text gCount = goal.transform.Find("Text").GetComponent<Text>();
        Color gImgColor = image.color;
        gImgColor.a = 0.5f;
        image.color = gImgColor;
        gCount.gameObject.SetActive(false);
        gDone.SetActive(true);
        gDoneAnim.Play("GoalDone",PlayMode.StopAll);
    }

    /// <summary>
    /// The prefab must carry an Image at child 0 of child 0 and a Text somewhere below; the name
    /// "Goal" + index is what every later goal lookup searches for.
    /// </summary>
    private void CreateGoalVisual(int goalIndex, int prefabIndex, Sprite image, int count, Vector3 pos) {
        Transform goalTrans = Instantiate(goalPrefabs[prefabIndex]);
        goalTrans.SetParent(goalContainer);
        RectTransform gRect = goalTrans.GetComponent<RectTransform>();
        // SetParent keeps the world placement and changes local values, so the anchored position
        // and unit scale are written after it to make them relative to goalContainer.
        gRect.anchoredPosition3D = pos;
        gRect.localScale = new Vector3(1f, 1f, 1f);
        goalTrans.name = "Goal" + goalIndex;
        Image gSprite = goalTrans.GetChild(0).GetChild(0).GetComponent<Image>();
        gSprite.sprite = image;
        Text gText = goalTrans.GetComponentInChildren<Text>();
        gText.text = count.ToString();
        goalTrans.gameObject.AddComponent<AudioSource>();
        goalTrans.gameObject.AddComponent<SFXControl>();
    }

    /// <summary>
    /// Ids of 50 and above are elements (52 gives elementSprites[2]); id 16 switches to sprite 17
    /// once the GameManager's unlockedChip contains 17, so a GameManager must exist in the scene
    /// whenever a goal with id 16 is shown.
    /// </summary>
    private Sprite GetGoalSprite(int index) {
        print("Goal Visual sprite : " + index);
        if (index >= 50) {
            int elementIndex = index - 50;
            return elementSprites[elementIndex];
        }

        if (index == 16) {
            GameManager gm = FindObjectOfType<GameManager>();
            if (gm.unlockedChip.Contains(17)) {
                index = 17;
            }
        }

        return chipSprites[index];
    }

    /// <summary>
    /// Moves the timer's mask, its Fore child and the wave by the fraction time. At time 1 the mask
    /// sits at −15, Fore at 0 and the wave at 192; at 0.5 the mask is at −227.5, Fore at 212.5 and
    /// the wave at −20.5; at 0 they reach −440, 425 and −233.
    /// </summary>
    public void UpdateTimer(float time) {
        Vector2 maskA = new Vector2(22, -15);
        Vector2 maskB = new Vector2(28, 425);
        Vector2 waveA = new Vector2(16, 192);
        Vector2 waveB = new Vector2(24, -233);

        Transform mask = stageTimer.Find("Mask");
        Transform fore = mask.Find("Fore");
        Transform wave = stageTimer.Find("Wave");

        // The mask drops by maskHeight while its child Fore rises by the same amount, so the two
        // offsets cancel and the fill graphic holds still while the mask window slides over it.
        float maskHeight = maskB.y * (1f - time);
        // The wave travels 425 units, from −233 at time 0 up to 192 at time 1.
        float waveScale = (waveA.y - waveB.y);

        RectTransform mRect = mask.GetComponent<RectTransform>();
        RectTransform fRect = fore.GetComponent<RectTransform>();
        RectTransform wRect = wave.GetComponent<RectTransform>();

        Vector3 p1 = mRect.anchoredPosition3D;
        p1.y = maskA.y - maskHeight;

        Vector3 p2 = fRect.anchoredPosition3D;
        p2.y = maskHeight;

        Vector3 p3 = wRect.anchoredPosition3D;
        p3.y = waveB.y + (waveScale * time);

        mRect.anchoredPosition3D = p1;
        fRect.anchoredPosition3D = p2;
        wRect.anchoredPosition3D = p3;
    }

    /// <summary>
    /// The ManaBarControl lives on energyObj's parent, not on energyObj itself; InitEnergy and
    /// UpdateEnergy both go through it.
    /// </summary>
    public void InitEnergy(float energy) {
        Transform manaBar = energyObj.parent;
        ManaBarControl mana = manaBar.GetComponent<ManaBarControl>();
        mana.InitEnergy(energy);
    }

    public void UpdateEnergy(float energy) {
        Transform manaBar = energyObj.parent;
        ManaBarControl mana = manaBar.GetComponent<ManaBarControl>();
        mana.SetEnergy(energy);
    }

    /// <summary>
    /// The cast truncates toward zero, so 12.9 shows as "12". GameObject.Find only finds active
    /// objects, so "AllScore" must be active when this runs.
    /// </summary>
    public void UpdateScore(float score) {
        GameObject obj = GameObject.Find("AllScore");
        Text txt = obj.GetComponent<Text>();
        txt.text = ((int)score).ToString();
    }

    /// <summary>
    /// Looks up "Level" by scene-wide name each call and writes the chapter and stage numbers into
    /// its "Chapter" and "Stage" children.
    /// </summary>
    public void UpdateLevelName(int chapter, int stage) {
        GameObject LvName = GameObject.Find("Level");

        Text C = LvName.transform.Find("Chapter").GetComponent<Text>();
        Text S = LvName.transform.Find("Stage").GetComponent<Text>();

        C.text = chapter.ToString();
        S.text = stage.ToString();
    }

    /// <summary>
    /// Searches the whole scene by name, so only one active object may be called "Goal" + index;
    /// the Text check lets goals without a count text pass without error.
    /// </summary>
    public void UpdateGoalText(int goalIndex, int goalCount) {
        string goalName = "Goal" + goalIndex;
        GameObject goalObj = GameObject.Find(goalName);
        Text goalText = goalObj.GetComponentInChildren<Text>();

        if (goalText) {
            goalText.text = goalCount.ToString();
        }
    }

    /// <summary>
    /// Skips everything while the goal's Done animation runs. Otherwise, unless GoalEnlarge is
    /// already playing, it plays GoalProcess if that clip is running and GoalEnlarge if not.
    /// </summary>
    public void PlayGoalAnim(int goalIndex) {
        string goalName = "Goal" + goalIndex;
        GameObject goalObj = GameObject.Find(goalName);
        Animation goalAnim = goalObj.GetComponent<Animation>();

        Animation gDoneAnim = goalObj.transform.Find("Done").GetComponent<Animation>();
        if (!gDoneAnim.isPlaying) {
            string gAnimName = "GoalEnlarge";
            if (!goalAnim.IsPlaying(gAnimName)) {
                if (goalAnim.IsPlaying("GoalProcess")) {
                    gAnimName = "GoalProcess";
                }
                goalAnim.Play(gAnimName);
            }
        }
    }

    /// <summary>
    /// Reads the number currently shown as the start of the count-up, so the text must always hold
    /// an integer or int.Parse throws. A negative shown value such as "-1" means no previous count,
    /// and the text jumps straight to the new value.
    /// </summary>
    public void UpdateElementText(int elementIndex, float elementCount) {
        string elementName = "Elemen" + elementIndex;
        GameObject elementObj = GameObject.Find(elementName);
        Animation emAnim = elementObj.GetComponent<Animation>();
        emAnim.Play("ElementFlashing");
        Text elementText = elementObj.GetComponentInChildren<Text>();
        int tPrev = int.Parse(elementText.text);
        int tCurr = (int)elementCount;

        if (tPrev < 0) {
            tPrev = tCurr;
        }

        // Counting from 3 to 6 shows 3, 4, 5, 6; if the new value is lower than the shown one the
        // loop never runs and the text stays unchanged.
        StartCoroutine(Counting(elementText, tPrev, tCurr));
    }

    /// <summary>
    /// Each step writes the number and then waits 0.1 s, so counting from 3 to 6 finishes after 0.4
    /// s. A second call while one is running starts another coroutine, and both keep writing the
    /// same Text.
    /// </summary>
    IEnumerator Counting(Text counter, int prev, int cur) {
        float durPerOne = 0.1f;
        for (int a = prev; a <= cur; a++) {
            counter.text = a.ToString();
            yield return new WaitForSeconds(durPerOne);
        }
    }

    /// <summary>
    /// Finds the child named "Tool" + index under toolContainer and passes the on/off state to its
    /// ToolControl.
    /// </summary>
    public void SetTool(int toolIndex, bool state) {
        string toolName = "Tool" + toolIndex;
        Transform toolTrans = toolContainer.Find(toolName);
        ToolControl tControl = toolTrans.GetComponent<ToolControl>();
        tControl.SetTool(state);
    }

    /// <summary>
    /// Design value 0 means no cell; any value above 0 gets a background and a clone cell; values
    /// above 1 also get a match particle. After creating those it repositions the board and builds
    /// buttons, selection markers, borders and shines from the same grid.
    /// </summary>
    public void VisualizeBoardBG(int[,] design) {
        // Rows form the outer loop, so lastPos ends at the right-most playable cell of the last
        // non-empty row: with a bottom row of [1, 2, 0] it ends at (1, 1).
        for (int y = 0; y < boardDimension.y; y++) {
            for (int x = 0; x < boardDimension.x; x++) {
                int ds = design[y, x];
                if (ds > 0) {

                    Transform newBackground = Instantiate(tilePrefab);
                    SpriteRenderer newBGSprite = newBackground.GetComponent<SpriteRenderer>();
                    newBackground.name = "BG" + x + "-" + y;
                    newBackground.SetParent(boardBackgroundContainer);
                    Vector2 tileSize = GetTileSize();
                    Vector2 gPos = new Vector2(x , y);
                    // goalPos records the grid cell on the TileAnim, separate from the local
                    // position written below.
                    newBackground.GetComponent<TileAnim>().goalPos = gPos;
                    Vector3 tilePos3 = new Vector3(x * tileSize.x, -y * tileSize.y, 0f);
                    newBackground.localPosition = tilePos3;
                    newBackground.localScale = new Vector3(0.9f, 0.9f);
                    newBGSprite.sprite = backgroundSprites[ds];

                    // Cells with value 1 have a background but no particle, button, selector or
                    // shine, so later lookups of those objects on such cells find nothing.
                    if (ds > 1 && matchEffectPrefab) {
                        Transform newEffect = Instantiate(matchEffectPrefab);
                        newEffect.name = "Par" + x + "-" + y;
                        newEffect.SetParent(boardParticleContainer);
                        newEffect.localPosition = tilePos3;
                        newEffect.localScale = new Vector3(0.9f, 0.9f);
                    }

                    // These "Clone x-y" objects are the ones GetCloneObj finds; they drive the
                    // build, win and lose effects, the missile targets and GetBoardCenterPos.
                    Transform newBoardClone = Instantiate(boardClonePrefab);
                    SpriteRenderer newBCSprite = newBoardClone.GetComponent<SpriteRenderer>();
                    newBoardClone.name = "Clone" + x + "-" + y;
                    newBoardClone.SetParent(boardCloneEffect);
                    newBoardClone.localPosition = tilePos3;
                    newBoardClone.localScale = new Vector3(0.9f, 0.9f);
                    newBCSprite.sprite = backgroundSprites[ds];

                    lastPos = new Vector2(x, y);
                }
            }
        }

        // RepositionBoard also moves boardCloneEffect's "Center", and the four calls after it add
        // their own layers on the same grid.
        RepositionBoard(design);
        VisualizeBoardButtons(design);
        VisualizeBoardSelected(design);
        VisualizeBoardBorder(design);
        VisualizeBoardShine(design);
    }

    /// <summary>
    /// For each playable cell it checks the eight neighbours, treating cells outside the grid as
    /// empty, and for every open side it places one piece at each end of that side. Each piece is
    /// an inner corner when the diagonal neighbour is filled, an outer corner when the adjacent
    /// side is also open, and a straight piece otherwise.
    /// </summary>
    public void VisualizeBoardBorder(int[,] design) {
        for (int x = 0; x < boardDimension.x; x++) {
            for (int y = 0; y < boardDimension.y; y++) {
                int ds = design[y, x];
                if (ds > 0) {
                    Vector2 tileSize = GetTileSize();
                    Vector3 tilePos3 = new Vector3(x * tileSize.x, -y * tileSize.y, 0f);
                    bool up = false;
                    bool upL = false;
                    bool left = false;
                    bool upR = false;
                    bool right = false;
                    bool dwn = false;
                    bool dwnR = false;
                    bool dwnL = false;

                    if (y > 0) {
                        if (design[y - 1, x] > 0) {
                            up = true;
                        }
                        if (x > 0) {
                            if (design[y - 1, x - 1] > 0) {
                                upL = true;
                            }
                        }
                        if (x < boardDimension.x - 1) {
                            if (design[y - 1, x + 1] > 0) {
                                upR = true;
                            }
                        }
                    }
                    if (y < boardDimension.y - 1) {
                        if (design[y + 1, x] > 0) {
                            dwn = true;
                        }
                        if (x > 0) {
                            if (design[y + 1, x - 1] > 0) {
                                dwnL = true;
                            }
                        }
                        if (x < boardDimension.x - 1) {
                            if (design[y + 1, x + 1] > 0) {
                                dwnR = true;
                            }
                        }		
                    }
                    if (x > 0) {
                        if (design[y, x - 1] > 0) {
                            left = true;
                        }
                    }
                    if (x < boardDimension.x - 1) {
                        if (design[y, x + 1] > 0) {
                            right = true;
                        }
                    }

                    // Top edge, left end then right end: for the left end, a filled upper-left
                    // cell gives type 0, an open left side gives type 1 and a filled left with
                    // empty upper-left gives type 2. A cell with no neighbours at all gets types
                    // 1, 4, 7, 10, 13, 16, 19 and 22, eight pieces.
                    if (!up) {
                        if (upL) {
                            CreateBorder(tilePos3, 0);
                        } else if (!left) {
                            CreateBorder(tilePos3, 1);
                        } else {
                            CreateBorder(tilePos3, 2);
                        }

                        if (upR) {
                            CreateBorder(tilePos3, 3);
                        } else if (!right) {
                            CreateBorder(tilePos3, 4);
                        } else {
                            CreateBorder(tilePos3, 5);
                        }
                    }

                    // Left edge, upper end then lower end, using the same three-way choice with
                    // the up and down neighbours.
                    if (!left) {
                        if (upL) {
                            CreateBorder(tilePos3, 6);
                        } else if (!up) {
                            CreateBorder(tilePos3, 7);
                        } else {
                            CreateBorder(tilePos3, 8);
                        }

                        if (dwnL) {
                            CreateBorder(tilePos3, 9);
                        } else if (!dwn) {
                            CreateBorder(tilePos3, 10);
                        } else {
                            CreateBorder(tilePos3, 11);
                        }
                    }

                    // Right edge, upper end then lower end.
                    if (!right) {
                        if (upR) {
                            CreateBorder(tilePos3, 12);
                        } else if (!up) {
                            CreateBorder(tilePos3, 13);
                        } else {
                            CreateBorder(tilePos3, 14);
                        }

                        if (dwnR) {
                            CreateBorder(tilePos3, 15);
                        } else if (!dwn) {
                            CreateBorder(tilePos3, 16);
                        } else {
                            CreateBorder(tilePos3, 17);
                        }
                    }

                    // Bottom edge, left end then right end.
                    if (!dwn) {
                        if (dwnL) {
                            CreateBorder(tilePos3, 18);
                        } else if (!left) {
                            CreateBorder(tilePos3, 19);
                        } else {
                            CreateBorder(tilePos3, 20);
                        }

                        if (dwnR) {
                            CreateBorder(tilePos3, 21);
                        } else if (!right) {
                            CreateBorder(tilePos3, 22);
                        } else {
                            CreateBorder(tilePos3, 23);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each piece is its own object placed at the cell's center; the sprite sits on the prefab's
    /// "Sprite" child, and the type is a direct index into borderSprites.
    /// </summary>
    private void CreateBorder(Vector3 tilePos3, int borderType) {
        Transform border = Instantiate(borderPrefab);
        border.SetParent(boardBorderContainer);
        border.localPosition = tilePos3;
        border.localScale = new Vector3(0.9f, 0.9f);
        SpriteRenderer bsprite = border.Find("Sprite").GetComponent<SpriteRenderer>();
        bsprite.sprite = borderSprites[borderType];
    }

    /// <summary>
    /// Buttons exist only on cells with a value above 1. Names take the form "Buttonx-y", which
    /// GetBoardCenter parses back from the seventh character on; creation order is column by
    /// column.
    /// </summary>
    public void VisualizeBoardButtons(int[,] design) {
        for (int x = 0; x < boardDimension.x; x++) {
            for (int y = 0; y < boardDimension.y; y++) {
                int ds = design[y, x];
                if (ds > 1) {
                    Transform tileButton = Instantiate(buttonPrefab);
                    TileButton tileButtonii = tileButton.GetComponent<TileButton>();
                    Vector2 tileButtonPos = new Vector2(x, y); 
                    tileButton.name = "Button" + x.ToString() + "-" + y.ToString();
                    tileButton.SetParent(boardButtonContainer);
                    tileButtonii.SetButton(tileButtonPos);
                    Vector2 tileSize = GetTileSize();
                    Vector3 tilePos3 = new Vector3(x * tileSize.x, -y * tileSize.y, 0f);
                    tileButton.localPosition = tilePos3;
                    tileButton.localScale = new Vector3(0.9f, 0.9f);
                }
            }
        }
    }

    /// <summary>
    /// Shine names take the form "Shinex-y", which GetShines rebuilds from diagonal coordinates.
    /// </summary>
    public void VisualizeBoardShine(int[,] design) {
        for (int x = 0; x < boardDimension.x; x++) {
            for (int y = 0; y < boardDimension.y; y++) {
                int ds = design[y, x];
                if (ds > 1) {
                    Transform shine = Instantiate(shinePrefab);
                    shine.name = "Shine" + x.ToString() + "-" + y.ToString();
                    shine.SetParent(boardShineContainer);
                    Vector2 tileSize = GetTileSize();
                    Vector3 tilePos3 = new Vector3(x * tileSize.x, -y * tileSize.y, 0f);
                    shine.localPosition = tilePos3;
                    shine.localScale = new Vector3(0.9f, 0.9f);
                }
            }
        }
    }

    /// <summary>
    /// One "Selectedx-y" marker per cell with a value above 1; SetSelectorPos and DeselectPos reach
    /// it through GetSelector.
    /// </summary>
    public void VisualizeBoardSelected(int[,] design) {
        for (int x = 0; x < boardDimension.x; x++) {
            for (int y = 0; y < boardDimension.y; y++) {
                int ds = design[y, x];
                if (ds > 1) {
                    Transform tileSelect = Instantiate(selectedPrefab);
                    tileSelect.name = "Selected" + x.ToString() + "-" + y.ToString();
                    tileSelect.SetParent(boardSelectedsContainer);
                    Vector2 tileSize = GetTileSize();
                    Vector3 tilePos3 = new Vector3(x * tileSize.x, -y * tileSize.y, 0f);
                    tileSelect.localPosition = tilePos3;
                    tileSelect.localScale = new Vector3(0.9f, 0.9f);
                }
            }
        }
    }

    /// <summary>
    /// Here the grid holds tile layers. A value of 1 or 2 creates layers starting at 1; a value
    /// above 2 starts at 3, so a value of 4 creates sprites 3 and 4 named "1Tile…" and "2Tile…",
    /// and a value of 3 creates one layer using sprite 3. The name starts with the one-digit layer
    /// order that TriggerTileHint reads back.
    /// </summary>
    public void VisualizeBoardTiles(int[,] design) {
        for (int x = 0; x < boardDimension.x; x++) {
            for (int y = 0; y < boardDimension.y; y++) {
                int ds = design[y, x];
                if (ds > 0) {
                    int sIndex = 1;
                    if (ds > 2) {
                        sIndex = 3;
                    }
                    for (int d = sIndex; d < ds + 1; d++) {
                        int order = d - sIndex + 1;
                        Transform newTile = Instantiate(tilePrefab);
                        // TriggerTileHint needs this component on every tile layer object.
                        newTile.gameObject.AddComponent<TileHintAnim>();
                        SpriteRenderer newTileSprite = newTile.GetComponent<SpriteRenderer>();
                        newTile.name = order.ToString() + "Tile" + x.ToString() + "-" + y.ToString();
                        newTile.SetParent(boardTileContainer);
                        Vector2 tileSize = GetTileSize();
                        Vector2  gPos = new Vector2(x,y);
                        newTile.GetComponent<TileAnim>().goalPos = gPos;
                        // Sorting order is order − 1, so the second layer draws above the first.
                        newTileSprite.sortingOrder = order - 1;
                        Vector3 tilePos3 = new Vector3(x * tileSize.x, -y * tileSize.y, 0f);
                        newTileSprite.sprite = tileSprites[d];
                        newTile.localPosition = tilePos3;
                        newTile.localScale = new Vector3(0.9f, 0.9f);
                    }

                }
            }
        }
    }

    /// <summary>
    /// A cell with value n gets n stacked chain objects named "1Chain…" to "nChain…" with chain
    /// sprites 1 to n; GetChain takes that 1-based number.
    /// </summary>
    public void VisualizeBoardChains(int[,] design) {
        for (int x = 0; x < boardDimension.x; x++) {
            for (int y = 0; y < boardDimension.y; y++) {
                int ds = design[y, x];
                if (ds > 0) {
                    for (int d = 0; d < ds; d++) {
                        Transform newChain = Instantiate(tilePrefab);
                        // Each chain gets its own audio components at runtime, so it can play
                        // sound without the prefab carrying them.
                        newChain.gameObject.AddComponent<AudioSource>();
                        newChain.gameObject.AddComponent<SFXControl>();
                        SpriteRenderer newChainSprite = newChain.GetComponent<SpriteRenderer>();
                        newChain.name = (d + 1).ToString() + "Chain" + x.ToString() + "-" + y.ToString();
                        newChain.SetParent(boardChainContainer);
                        Vector2 tileSize = GetTileSize();
                        Vector2  gPos = new Vector2(x,y);
                        newChain.GetComponent<TileAnim>().goalPos = gPos;
                        Vector3 tilePos3 = new Vector3(x * tileSize.x, -y * tileSize.y, 0f);
                        newChain.localPosition = tilePos3;
                        newChain.localScale = new Vector3(0.9f, 0.9f);
                        newChainSprite.sprite = chainSprites[d + 1];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Places a chip directly at its cell and fully visible, unlike CreateChip, which starts it
    /// transparent and animates it in. The index goes straight into chipSprites, so the bubble id
    /// 100 is not handled here.
    /// </summary>
    public Transform InitChips(Vector2 pos, int index) {
        Transform chip = Instantiate(tilePrefab);
        SpriteRenderer chipSprite = chip.GetComponent<SpriteRenderer>();
        chip.name = "Chip" + pos.x + "-" + pos.y;
        chip.SetParent(boardChipsContainer);
        Vector2 tileSize = GetTileSize();
        Vector3 tilePos3 = new Vector3(pos.x * tileSize.x, -pos.y * tileSize.y, 0f);

        TileAnim tAnim = chip.GetComponent<TileAnim>();
        tAnim.goalPos = pos;
        chip.localPosition = tilePos3;
        chip.localScale = new Vector3(0.9f, 0.9f);
        chipSprite.sprite = chipSprites[index];

        return chip;
    }

    /// <summary>
    /// Requires the "Elixir" object made by CreatePotionEffect to be under
    /// boardPotionEffectContainer; otherwise the lookup yields null and the call throws.
    /// </summary>
    public void TriggerPotionEffect(Vector3 goal, int potionType, float goalIndex) {
        Transform potionTrans = boardPotionEffectContainer.Find("Elixir");
        GameObject potionObj = potionTrans.gameObject;
        ElixirControl potionCont = potionObj.GetComponent<ElixirControl>();
        potionCont.TriggerElixirEffect(goal, potionType, goalIndex);
    }

    /// <summary>
    /// The effect is named "Elixir" so that TriggerPotionEffect and DeleteExistingPotionEffect can
    /// find it again; its anchored position is fixed at (11, 35).
    /// </summary>
    public Transform CreatePotionEffect() {
        Transform EffectObj = Instantiate(potionEffectPrefab);
        EffectObj.SetParent(boardPotionEffectContainer);
        RectTransform EffectRect = EffectObj.GetComponent<RectTransform>();
        EffectRect.anchoredPosition3D = new Vector3(11f, 35f, 0f);
        EffectRect.localScale = new Vector3(1f, 1f, 1f);
        EffectRect.name = "Elixir";
        return EffectObj;
    }

    /// <summary>
    /// DestroyImmediate removes the object at once, so a Find for "Elixir" in the same frame, for
    /// example by CreatePotionEffect's users, no longer sees it; plain Destroy would wait until the
    /// end of the frame. Returns whether one was there.
    /// </summary>
    public bool DeleteExistingPotionEffect(int goalPotionCount) {
        GameObject[] potionEffs = GameObject.FindGameObjectsWithTag("Elixir");

        Transform existing = boardPotionEffectContainer.Find("Elixir");
        if (existing) {
            DestroyImmediate(existing.gameObject);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Id 100 is a bubble, which cycles through the available chip sprites, so SetAvailableChips
    /// must be called first. The chip starts fully transparent and appears through TileAnim. A
    /// positive "added" value leaves the drop to be started later.
    /// </summary>
    public Transform CreateChip(Vector2 pose, Vector2 goalPos, int waitTime, int dropCount, int chipId, float added) {
        Transform chip = Instantiate(tilePrefab);
        SpriteRenderer chipSprite = chip.GetComponent<SpriteRenderer>();
        // The name uses the spawn cell pose rather than goalPos, so GetChip finds the new chip by
        // where it was created until RenameChip changes it.
        chip.name = "Chip" + pose.x + "-" + pose.y;
        chip.SetParent(boardChipsContainer);
        Vector2 tileSize = GetTileSize();
        // The chip starts at its spawn cell; AutoAppearAndDrop receives both cells plus the wait
        // and drop count to take it from there.
        Vector3 tilePos3 = new Vector3(pose.x * tileSize.x, -pose.y * tileSize.y, 0f);
        chip.localPosition = tilePos3;
        chip.localScale = new Vector3(0.9f, 0.9f);
        if (chipId == 100) {
            GameObject bubble = chip.Find("Bubble").gameObject;
            BubbleControl bubbleControl = bubble.GetComponent<BubbleControl>();
            bubbleControl.SetBubble(availableChipSprites);
        } else {
            chipSprite.sprite = chipSprites[chipId];
        }
        Color newColor = new Color(1f, 1f, 1f, 0f);
        chipSprite.color = newColor;
        TileAnim tAnim = chip.GetComponent<TileAnim>();
        bool autoStart = true;

        // Any added value of zero or below leaves autoStart on.
        if (added > 0) {
            autoStart = false;
        }

        tAnim.AutoAppearAndDrop(pose, goalPos, waitTime, dropCount, autoStart);
        return chip;
    }

    /// <summary>
    /// A missing chip makes Find return null and the .transform access throws, so callers must only
    /// ask for cells that hold a chip.
    /// </summary>
    public Transform GetChip(Vector2 pos) {
        Transform chip = boardChipsContainer.Find("Chip" + pos.x + "-" + pos.y).transform;
        return chip;
    }

    /// <summary>
    /// index is the 1-based chain layer, so the second chain on cell (3, 1) is "2Chain3-1".
    /// </summary>
    public Transform GetChain(Vector2 pos, int index) {
        Transform chain = boardChainContainer.Find(index + "Chain" + pos.x + "-" + pos.y).transform;
        return chain;
    }

    /// <summary>
    /// index is the layer order from VisualizeBoardTiles, not the tile value: a cell with value 4
    /// has "1Tile" and "2Tile", not "3Tile" and "4Tile".
    /// </summary>
    public Transform GetTile(Vector2 pos, int index) {

        Transform tile = boardTileContainer.Find(index + "Tile" + pos.x + "-" + pos.y).transform;
        return tile;
    }

    /// <summary>
    /// Markers exist only for cells with a design value above 1.
    /// </summary>
    public Transform GetSelector(Vector2 pos) {
        Transform tile = boardSelectedsContainer.Find("Selected" + pos.x + "-" + pos.y).transform;

        return tile;
    }

    public GameObject GetTileButton(Vector2 pos) {

        GameObject button = boardButtonContainer.Find("Button" + pos.x + "-" + pos.y).gameObject;

        return button;
    }

    public GameObject GetGoalObject(int index) {
        GameObject goal = null;
        Transform goalTrans = goalContainer.Find("Goal" + index);
        goal = goalTrans.gameObject;
        return goal;
    }

    /// <summary>
    /// Any type other than 0 or 1 behaves like 2 and changes both, so type 5 also shows tile and
    /// selector.
    /// </summary>
    public void SetSelectorPos(Vector2 pos, int type) {
        /* 0 - selector only
         * 1 - tile only
         * 2 - both
         */

        bool changeTile = true;
        bool changeSelect = true;
        if (type == 0) {
            changeTile = false;
        }
        if (type == 1) {
            changeSelect = false;
        }

        // The "Selected" marker itself is the tile highlight, and its "Selector" child is the
        // selector; each is switched on before its animation is started from the beginning.
        Transform selected = GetSelector(pos);
        if (changeTile) {
            SpriteRenderer tileSprite = selected.GetComponent<SpriteRenderer>();
            Animation tileAnim = selected.GetComponent<Animation>();
            tileSprite.enabled = true;
            tileAnim.Play("ToolSelectAnim", PlayMode.StopAll);
        }
        if (changeSelect) {
            Transform selector = selected.Find("Selector");
            SpriteRenderer selectSprite = selector.GetComponent<SpriteRenderer>();
            Animation selectAnim = selector.GetComponent<Animation>();
            selectSprite.enabled = true;
            selectAnim.Play("SelectorAnim", PlayMode.StopAll);
        }
    }

    /// <summary>
    /// Stops both animations and hides both sprites whichever ones SetSelectorPos switched on, so
    /// it also clears a half-selected cell.
    /// </summary>
    public void DeselectPos(Vector2 pos) {
        Transform selected = GetSelector(pos);
        Transform selector = selected.Find("Selector");
        Animation tileAnim = selected.GetComponent<Animation>();
        Animation selectAnim = selector.GetComponent<Animation>();
        tileAnim.Stop();
        selectAnim.Stop();
        SpriteRenderer tileSprite = selected.GetComponent<SpriteRenderer>();
        SpriteRenderer selectSprite = selector.GetComponent<SpriteRenderer>();
        tileSprite.enabled = false;
        selectSprite.enabled = false;
    }

    /// <summary>
    /// Shifts boardObject so that the occupied cells sit centered. It counts every fully empty
    /// column (blankX), the empty columns at the left edge (blankD) and the empty rows at the
    /// bottom (blankR). On a 9×9 grid with columns 0 and 8 and rows 7 and 8 empty: blankX = 2,
    /// centerX = (8 − 2) / 2 = 3, blankD = 1, blankR = 2, centerY = 3.5, so x drops by 0.657 × 4 =
    /// 2.628 and y rises by 0.657 × 3.5 ≈ 2.3, before both are multiplied by tileScale.
    /// </summary>
    private void RepositionBoard(int[,] design) {
        int blankX = 0;
        int lastX = 0;

        for (int i = 0; i < boardDimension.x; i++) {
            for (int j = 0; j < boardDimension.y; j++) {
                int ds = design[j, i];
                lastX += ds;
            }
            if (lastX == 0) {
                blankX++;
            }
            // The sum carries across columns, so it must restart at zero before the next column is
            // added up.
            lastX = 0;
        }

        print(blankX);

        Vector2 tileSize = GetTileSize();
        Vector3 bPos = boardObject.transform.localPosition;

        float centerX = ((boardDimension.x - 1) - blankX) / 2f;

        int blankD = 0;
        int blankR = 0;

        lastX = 0;
        // Stops at the first column holding any cell, so only empty columns at the left edge are
        // counted.
        for (int i = 0; i < boardDimension.x; i++) {
            for (int j = 0; j < boardDimension.y; j++) {
                int p = design[j, i];
                lastX += p;
            }

            if (lastX == 0) {
                blankD++;
            } else {
                break;
            };
        }

        lastX = 0;

        print("Blank Left = " + blankD);

        // In this loop blankR counts empty rows from the bottom up.
        for (int j = (int)(boardDimension.y - 1); j >= 0; j--) {
            for (int i = 0; i < boardDimension.x; i++) {
                int p = design[j, i];
                lastX += p;
            }

            if (lastX == 0) {
                blankR++;
            } else {
                break;
            }
        }

        print("Blank Bottom = " + blankR);

        float centerY = boardDimension.y - blankR;
        centerY /= 2f; 
        bPos.x -= (tileSize.x * (blankD + centerX));
        bPos.y += (tileSize.y * (centerY));
        // The multiplication applies to the whole position, including the value boardObject had
        // before, not just the offset.
        bPos.x *= tileScale;
        bPos.y *= tileScale;

        boardObject.localPosition = bPos; 
        boardObject.localScale = new Vector3(tileScale, tileScale, 1f);

        //cloneBoard
        SetCenterBoard(design);
    }

    /// <summary>
    /// Finds the bounding box of non-empty rows and columns and moves "Center" by the box's middle
    /// in tile units. With occupied columns 1 to 7 and rows 0 to 6, width and height are 6, so
    /// Center moves by +2.628 in x and −1.971 in y. The move is added to the current position, so a
    /// second call shifts it again.
    /// </summary>
    private void SetCenterBoard(int[,] design) {
        Transform cloneParent = boardCloneEffect.Find("Center");
        int[] tilePerRow = new int[(int)boardDimension.y];
        int tiles;

        for (int i = 0; i < (int)boardDimension.y; i++) {
            tiles = 0;
            for (int j = 0; j < (int)boardDimension.x; j++) {
                int p = design[i, j];
                tiles += p;
            }
            tilePerRow[i] = tiles;
        }

        int[] tilePerCol = new int[(int)boardDimension.x];

        for (int i = 0; i < (int)boardDimension.x; i++) {
            tiles = 0;
            for (int j = 0; j < (int)boardDimension.y; j++) {
                int p = design[j, i];
                tiles += p;
            }
            tilePerCol[i] = tiles;
        }
        int cLeft = 0;
        int cTop = 0;
        int cRight = (int)boardDimension.x - 1;
        int cBot = (int)boardDimension.y - 1;
        int width;
        int height;

        // Each scan stops at the first non-empty line; on an all-zero grid the scans run to the
        // far end, cLeft ends at the last column and cRight at 0, and the width comes out
        // negative.
        for (int i = 0; i < tilePerCol.Length; i++) {
            cLeft = i;
            if (tilePerCol[i] > 0) {
                break;
            }
        }

        for (int i = 0; i < tilePerRow.Length; i++) {
            cTop = i;
            if (tilePerRow[i] > 0) {
                break;
            }
        }

        for (int i = tilePerCol.Length - 1; i >= 0; i--) {
            cRight = i;
            if (tilePerCol[i] > 0) {
                break;
            }
        }

        for (int i = tilePerRow.Length - 1; i >= 0; i--) {
            cBot = i;
            if (tilePerRow[i] > 0) {
                break;
            }
        }

        width = cRight - cLeft;
        height = cBot - cTop;

        Vector2 tileSize = GetTileSize();
        float cFWidth = width / 2.0f;
        float cFHeight = height / 2.0f;
        float cX = (cLeft + cFWidth) * tileSize.x;
        float cY = (cTop + cFHeight) * tileSize.y;

        Vector3 bPos = cloneParent.localPosition;
        bPos.x += cX;
        bPos.y -= cY;
        cloneParent.localPosition = bPos;
    }

    /// <summary>
    /// Joins the values with commas inside brackets: {1, 2, 3} gives "[1,2,3]" and an empty array
    /// gives "[]".
    /// </summary>
    private string ArrayToStr(int[] array) {
        string res = "[";
        for (int i = 0; i < array.Length; i++) {
            res += array[i];
            if (i < array.Length - 1) {
                res += ",";
            }
        }
        res += "]";

        return res;
    }

    /// <summary>
    /// Subtracts "Center" and "Top", so 40 clone cells in 42 children give 40.
    /// </summary>
    public int GetBuildNumber() {
        return boardCloneEffect.childCount - 2;
    }

    /// <summary>
    /// Returns null both for cells without a clone (value 0 in the design) and for coordinates
    /// outside the grid, which is what lets AssignNextLastPos and GetBoardCenterPos skip holes.
    /// </summary>
    private GameObject GetCloneObj(Vector2 pos) {
        GameObject clone = null;
        string tileName = "Clone" + pos.x + "-" + pos.y;
        if (boardCloneEffect.Find(tileName)) {
            clone = boardCloneEffect.Find(tileName).gameObject;
        }

        return clone;
    }

    /// <summary>
    /// Staggers the launches by 0.2 s, so the third missile starts 0.4 s after the first; an empty
    /// list launches nothing.
    /// </summary>
    public void LaunchMissiles(List<Vector2> missiledPoss) {
        float interval = 0.2f;
        for (int i = 0; i < missiledPoss.Count; i++) {
            LaunchMissile(missiledPoss[i], interval * i);
        }
    }

    /// <summary>
    /// The target is the world position of the cell's clone, so the cell must have a clone or the
    /// .transform access on null throws. The missile itself starts at its container's origin.
    /// </summary>
    private void LaunchMissile(Vector2 missiledPos, float delay) {
        print("Missiled : " + missiledPos + " start in " + delay);

        Transform tMissile = Instantiate(missilePrefab);
        RectTransform mRect = tMissile.GetComponent<RectTransform>();
        MissileControl mControl = tMissile.GetComponent<MissileControl>();
        Transform cloneTrans = GetCloneObj( missiledPos ).transform;
        Vector3 tPos = cloneTrans.position;
        tMissile.name = "MissileTo" + missiledPos.x + "-" + missiledPos.y;
        tMissile.SetParent(missileContainer);
        mRect.anchoredPosition3D = new Vector3(0f, 0f, 0f);
        mRect.localScale = new Vector3(1f, 1f, 1f);
        mControl.StartMissile(missiledPos,tPos,delay);
    }

    /// <summary>
    /// TileData is indexed [x, y], the opposite order to the design grids. For every cell whose
    /// status is not NA it clears the clone's children and rebuilds them as stacked sprites: tile
    /// at sorting order 1, chip at 2, bubble overlay at 3 and chains at 4. Every non-NA cell must
    /// have a clone, or GetCloneObj returns null and the next line throws.
    /// </summary>
    public void CloneBoard(TileData[,] tileData) {
        for (int x = 0; x < boardDimension.x; x++) {
            for (int y = 0; y < boardDimension.y; y++) {
                Vector2 pos = new Vector2(x, y);
                Status tileS = tileData[x, y].tileStatus;
                if (tileS != Status.NA) {
                    GameObject dest = GetCloneObj(pos);
                    if (dest.transform.childCount > 0) {
                        // Destroy is deferred to the end of the frame, so childCount does not
                        // shrink inside this loop and indexing by i reaches every old child.
                        for (int i = 0; i < dest.transform.childCount; i++) {
                            Destroy(dest.transform.GetChild(i).gameObject);
                        }
                    }

                    int t = tileData[x, y].tile;
                    int c = tileData[x, y].chain;
                    int chip = tileData[x, y].chipId;

                    if (t > 0) {
                        Transform newTileClone = Instantiate(boardClonePrefab);
                        SpriteRenderer newTSprite = newTileClone.GetComponent<SpriteRenderer>();
                        newTileClone.name = "TileClone";
                        newTSprite.sortingOrder = 1;
                        newTileClone.SetParent(dest.transform);
                        newTileClone.localPosition = Vector3.zero;
                        newTileClone.localScale = new Vector3(0.9f, 0.9f);
                        newTSprite.sprite = tileSprites[t];
                        // The tile copy starts with its sprite hidden; PlayTileAnim later drives
                        // these "TileClone" objects through their BoardAnim.
                        newTSprite.enabled = false;
                        newTileClone.gameObject.SetActive(true);

                    }
                    
                    // A negative chip id means the cell has no chip, so no chip copy is made.
                    if( chip >= 0 ){
                        Transform newChipClone = Instantiate(boardClonePrefab);
                        SpriteRenderer newCSprite = newChipClone.GetComponent<SpriteRenderer>();
                        newChipClone.name = "ChipClone";
                        newCSprite.sortingOrder = 2;
                        newChipClone.SetParent(dest.transform);
                        newChipClone.localPosition = Vector3.zero;
                        newChipClone.localScale = new Vector3(0.9f, 0.9f);

                        // A bubble is drawn as the first available chip under a bubble overlay
                        // whose sprite is read from tilePrefab's child at index 1.
                        if (chip == 100) {
                            chip = availableChips[0];
                            Sprite bubbleSprite = tilePrefab.GetChild(1).GetComponent<SpriteRenderer>().sprite;
                            Transform newBubbleClone = Instantiate(boardClonePrefab);
                            SpriteRenderer newBSprite = newBubbleClone.GetComponent<SpriteRenderer>();
                            newBubbleClone.name = "BubbleClone";
                            newBSprite.sortingOrder = 3;
                            newBubbleClone.SetParent(dest.transform);
                            newBubbleClone.localPosition = Vector3.zero;
                            newBubbleClone.localScale = new Vector3(0.9f, 0.9f);
                            newBSprite.sprite = bubbleSprite;
                            newBubbleClone.gameObject.SetActive(true);
                        }

                        newCSprite.sprite = chipSprites[chip];
                        newChipClone.gameObject.SetActive(true);
                    }

                    if (c > 0) {
                        // Same numbering as the live board: chain copy i uses chain sprite i + 1.
                        for (int i = 0; i < c; i++) {
                            Transform newChainClone = Instantiate(boardClonePrefab);
                            SpriteRenderer newChainSprite = newChainClone.GetComponent<SpriteRenderer>();
                            newChainClone.name = "ChainClone";
                            newChainSprite.sortingOrder = 4;
                            newChainClone.SetParent(dest.transform);
                            newChainClone.localPosition = Vector3.zero;
                            newChainClone.localScale = new Vector3(0.9f, 0.9f);
                            newChainSprite.sprite = chainSprites[i + 1];
                            newChainClone.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the build walk at lastPos, one cell every 0.04 s. With 40 clones the container has 42
    /// children, and buildCount runs from 3 to 42, which is 40 builds.
    /// </summary>
    public void StartBuildEffect() {
        timeOut = 0.04f;
        buildDir = 0;
        buildCount = 2;
        BuildCloneBoard();
    }

    /// <summary>
    /// Steps a serpentine walk upward through the grid: leftwards along a row, then up one row and
    /// rightwards, and so on. On a 3-wide board it goes (2,4), (1,4), (0,4), (0,3), (1,3), (2,3),
    /// (2,2). The loop after the first step repeats the step until it lands on a cell with a clone,
    /// so a clone must still lie ahead; BuildCloneBoard only calls this while builds remain.
    /// </summary>
    public void AssignNextLastPos() {
        if (buildDir == 0) {
            lastPos.x -= 1f;
            if (lastPos.x < 0) {
                lastPos.x = 0;
                lastPos.y -= 1f;
                buildDir = 1;
            }
        } else if (buildDir == 1) {
            lastPos.x += 1;
            if (lastPos.x == boardDimension.x) {
                lastPos.x = boardDimension.x - 1;
                lastPos.y -= 1f;
                buildDir = 0;
            }
        } 

        // Each pass of this loop performs the same step as above, skipping cells that have no
        // clone.
        while (GetCloneObj(lastPos) == null) {
            if (buildDir == 0) {
                lastPos.x -= 1f;
                if (lastPos.x < 0) {
                    lastPos.x = 0;
                    lastPos.y -= 1f;
                    buildDir = 1;
                }
            } else if (buildDir == 1) {
                lastPos.x += 1;
                if (lastPos.x == boardDimension.x) {
                    lastPos.x = boardDimension.x - 1;
                    lastPos.y -= 1f;
                    buildDir = 0;
                }
            }
        }
    }

    /// <summary>
    /// Builds the clone at lastPos toward the world position of "Top", then, while clones remain,
    /// moves lastPos on and schedules itself again. Invoke finds the method by its name string, so
    /// renaming this method breaks the chain.
    /// </summary>
    public void BuildCloneBoard() {
        GameObject cloneObj = GetCloneObj(lastPos);
        BoardAnim cloneBoardAnim = cloneObj.GetComponent<BoardAnim>();
        Transform peakTrans = boardCloneEffect.Find("Top");
        cloneBoardAnim.Build(peakTrans.position);

        buildCount++;
        if (buildCount < boardCloneEffect.childCount) {
            AssignNextLastPos();
            Invoke("BuildCloneBoard", timeOut);
        }
    }

    /// <summary>
    /// Every clone cell animates toward the board's center at the same moment; GetBoardCenterPos
    /// gives local board coordinates.
    /// </summary>
    public void WinCloneBoard() {
        Vector3 goal = GetBoardCenterPos();

        for (int x = 0; x < boardDimension.x; x++) {
            for (int y = 0; y < boardDimension.y; y++) {
                Vector2 pos = new Vector2(x, y);
                GameObject cloneObj = GetCloneObj(pos);
                if (cloneObj) {
                    BoardAnim cloneBoardAnim = cloneObj.GetComponent<BoardAnim>();
                    cloneBoardAnim.Win(goal);
                }
            }
        }
    }

    /// <summary>
    /// Gives each clone a distinct random delay. The order array holds 1 to childCount − 1 and is
    /// shuffled by swapping each slot with a random one; clone n then waits 0.05 × order[n] s, so a
    /// drawn 7 means 0.35 s. There is one more value than there are clones, and the last value is
    /// never used.
    /// </summary>
    public void LoseCloneBoard() {
        int[] order = new int[boardCloneEffect.childCount - 1];

        for (int i = 0; i < boardCloneEffect.childCount - 1; i++) {
            order[i] = i + 1;
        }

        for (int i = 0; i < boardCloneEffect.childCount - 1; i++) {
            int rIndex = Random.Range(0, order.Length);
            int r = order[rIndex];
            order[rIndex] = order[i];
            order[i] = r;
        }

        float lostInterval = 0.05f;

        int n = 0;
        for (int x = 0; x < boardDimension.x; x++) {
            for (int y = 0; y < boardDimension.y; y++) {
                Vector2 pos = new Vector2(x, y);
                GameObject cloneObj = GetCloneObj(pos);
                if (cloneObj) {
                    BoardAnim cloneBoardAnim = cloneObj.GetComponent<BoardAnim>();
                    float tTime = lostInterval * order[n];
                    cloneBoardAnim.Lose(tTime);
                    n++;
                }
            }
        }
    }

    /// <summary>
    /// SetParent keeps world placement, so the prefab's own scale and the cell's local position are
    /// reapplied afterwards to place the effect on the cell's grid spot.
    /// </summary>
    public void CreateMatchObj(Vector2 pose, int matchNumber) {
        Vector3 defaultScl = matchXPrefab.localScale;
        Vector3 mPos = GetChipPos3(pose);
        Transform matchObj = Instantiate(matchXPrefab);
        MatchControl mControl = matchObj.GetComponent<MatchControl>();
        matchObj.SetParent(BoardEffectsContainer);
        matchObj.localScale = defaultScl;
        matchObj.localPosition = mPos;
        mControl.CreateMatch(matchNumber);
    }

    /// <summary>
    /// The bonus is placed under energyCentral with the prefab's own scale and anchored position
    /// written back after SetParent.
    /// </summary>
    public void CreateMatchBonus(int matchIndex) {
        Vector2 defaultScl = matchBonusPrefab.localScale;
        Vector3 defaultPos = matchBonusPrefab.GetComponent<RectTransform>().anchoredPosition3D;
        Transform matchObj = Instantiate(matchBonusPrefab);
        RectTransform matchRect = matchObj.GetComponent<RectTransform>();
        BonusControl mControl = matchObj.GetComponent<BonusControl>();
        matchObj.SetParent(energyCentral);
        matchRect.localScale = defaultScl;
        matchRect.anchoredPosition3D = defaultPos;
        mControl.CreateBonus(matchIndex);
    }

    public void ReparentEffect(GameObject obj) {
        obj.transform.SetParent(BoardEffectsContainer);
    }

    /// <summary>
    /// Moves a chip back under the chip container while keeping the same local position and scale
    /// numbers, so it lands at those coordinates in the chip container, not at its former world
    /// spot; a chip already there is left alone.
    /// </summary>
    public void ReparentChip(GameObject obj) {
        Transform pFrame = obj.transform.parent;
        if (pFrame != boardChipsContainer) {
            print("Reparent " + obj.name);
            Vector3 tPos = obj.transform.localPosition;
            Vector3 tScl = obj.transform.localScale;
            obj.transform.SetParent(boardChipsContainer);
            obj.transform.localPosition = tPos;
            obj.transform.localScale = tScl;
        }
    }

    /// <summary>
    /// Restarts "BorderTrans" on every border piece that has an Animation.
    /// </summary>
    public void PlayBorderTransition() {
        Animation[] allBorderAnim = boardBorderContainer.GetComponentsInChildren<Animation>();
        foreach (Animation bAnim in allBorderAnim) {
            bAnim.Play("BorderTrans", PlayMode.StopAll);
        }
    }

    /// <summary>
    /// Sweeps shines along the diagonals x + y = i for i from 0 to 29, starting diagonal i after i
    /// × 0.03 s, so cell (2, 3) starts at 0.15 s. Cells with x + y of 30 or more get no shine.
    /// </summary>
    public void PlayShineAnim() {
        float interval = 0.03f;
        for (int i = 0; i < 30; i++) {
            List<Transform> shines = GetShines(i);

            if (shines.Count > 0) {
                foreach (Transform s in shines) {
                    TileShineControl sControl = s.GetComponent<TileShineControl>();
                    sControl.StartShine(i * interval,interval);
                }
            }
        }
    }

    /// <summary>
    /// Walks the diagonal from (0, index) down to (index, 0) and keeps every shine found there;
    /// cells without a shine are skipped.
    /// </summary>
    private List<Transform> GetShines(int index) {
        List<Transform> res = new List<Transform>();
        float xInd = 0f;
        float yInd = index;
        string objName = string.Empty;

        for (int i = 0; i < index + 1; i++) {
            objName = "Shine" + xInd + "-" + yInd;
            Transform shine = boardShineContainer.Find(objName);
            if (shine) {
                res.Add(shine);
            }
            xInd += 1;
            yInd -= 1;
        }

        return res;
    }

    /// <summary>
    /// Sends each clone cell's "TileClone" toward the world position of "Center" and counts them;
    /// GetTileAnimCount returns the count from the latest call.
    /// </summary>
    public void PlayTileAnim() {
        Transform cParent = boardCloneEffect.Find("Center");
        Vector3 cPos = cParent.position;
        tileCounter = 0;
        for (int i = 0; i < boardCloneEffect.childCount; i++) {
            Transform mTrans = boardCloneEffect.GetChild(i);
            Transform sTrans = mTrans.Find("TileClone");
            if (sTrans) {
                tileCounter++;
                BoardAnim bAnim = sTrans.GetComponent<BoardAnim>();
                bAnim.TileBuild(cPos);
            }
        }
        print("TileCounter : " + tileCounter);
    }

    public int GetTileAnimCount() {
        return tileCounter;
    }

    /// <summary>
    /// With start false it only reactivates the tile and chain containers; with start true it moves
    /// them back from the hide offset and, if the layout check finds misplaced objects, resets
    /// every TileAnim on four layers. Both paths then reactivate what HideBoard switched off, so
    /// HideBoard must have run first.
    /// </summary>
    public void ShowBoard(bool start = false) {
        if (!start) {
            boardTileContainer.gameObject.SetActive(true);
            boardChainContainer.gameObject.SetActive(true);
        } else {
            boardTileContainer.localPosition = Vector3.zero;
            boardChainContainer.localPosition = Vector3.zero;
            bool reposing = false;
            // Triggers the reset when the first and last tile objects share a local position, or
            // when the last chain sits at local zero although its recorded cell is not (0, 0).
            if (boardTileContainer.childCount > 0) {
                Vector3 first = boardTileContainer.GetChild(0).localPosition;
                Vector3 last = boardTileContainer.GetChild(boardTileContainer.childCount - 1).localPosition;
                if (first == last) {
                    reposing = true;
                }
            }
            if (boardChainContainer.childCount > 0) {
                Vector3 last = boardChainContainer.GetChild(boardChainContainer.childCount - 1).localPosition;
                print("Chain " + last);
                if (last == Vector3.zero) {
                    Vector2 twoLast = boardChainContainer.GetChild(boardChainContainer.childCount - 1).GetComponent<TileAnim>().goalPos;
                    print("Chain2 " + twoLast);
                    if (twoLast != Vector2.zero) {
                        reposing = true;
                    }
                }
            }
            if (reposing) {
                print("Reposing");
                foreach (TileAnim tAnim in boardTileContainer.GetComponentsInChildren<TileAnim>()) {
                    tAnim.RestartPosition();
                }
                foreach (TileAnim tAnim in boardChipsContainer.GetComponentsInChildren<TileAnim>()) {
                    tAnim.RestartPosition();
                }
                foreach (TileAnim tAnim in boardChainContainer.GetComponentsInChildren<TileAnim>()) {
                    tAnim.RestartPosition();
                }
                foreach (TileAnim tAnim in boardBackgroundContainer.GetComponentsInChildren<TileAnim>()) {
                    tAnim.RestartPosition();
                }
            }
        }

        // Only the particle systems captured by HideBoard are brought back, together with any
        // Image their MouseFollow tracks.
        foreach (ParticleSystem p in particlePaused) {
            if (p != null) {
                p.gameObject.SetActive(true);
                MouseFollow mFollow = p.transform.GetComponent<MouseFollow>();
                if (mFollow && mFollow.objectFollow) {
                    Image oImg = mFollow.objectFollow.GetComponent<Image>();
                    if (oImg) {
                        oImg.enabled = true;
                    }
                }
            }
        }

        // Puts every other layer container back at its local origin, undoing the −15 shift from
        // HideBoard.
        BoardEffectsContainer.localPosition = Vector3.zero;
        boardChipsContainer.localPosition = Vector3.zero;
        boardBackgroundContainer.localPosition = Vector3.zero;
        boardButtonContainer.localPosition = Vector3.zero;
        boardBorderContainer.localPosition = Vector3.zero;
        boardShineContainer.localPosition = Vector3.zero;
        boardSelectedsContainer.localPosition = Vector3.zero;

        spiderGenerator.gameObject.SetActive(true);

        //spider
        foreach (SpiderController sController in spiderS) {
            sController.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// With start false it deactivates the tile and chain containers; with start true it moves them
    /// down 15 units instead. Every other layer is always moved down, effect particles and spiders
    /// are switched off, and the particle and spider lists are stored for ShowBoard.
    /// </summary>
    public void HideBoard(bool start = false) {
        Vector3 hidePos = new Vector3(0, -15f, 0f);

        if (!start) {
            boardTileContainer.gameObject.SetActive(false);
            boardChainContainer.gameObject.SetActive(false);
        } else {
            boardTileContainer.localPosition = hidePos;
            boardChainContainer.localPosition = hidePos;
        }
        // GetComponentsInChildren skips inactive objects, so only particles active right now are
        // captured and later restored.
        particlePaused = BoardEffectsContainer.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in particlePaused) {
            MouseFollow mFollow = p.transform.GetComponent<MouseFollow>();
            if (mFollow && mFollow.objectFollow) {
                Image oImg = mFollow.objectFollow.GetComponent<Image>();
                if (oImg) {
                    oImg.enabled = false;
                }
            }
            p.gameObject.SetActive(false);
        }
        BoardEffectsContainer.localPosition = hidePos;
        boardChipsContainer.localPosition = hidePos;
        boardBackgroundContainer.localPosition = hidePos;
        boardButtonContainer.localPosition = hidePos;
        boardBorderContainer.localPosition = hidePos;
        boardShineContainer.localPosition = hidePos;
        boardSelectedsContainer.localPosition = hidePos;

        //spider
        spiderS = spiderGenerator.GetComponentsInChildren<SpiderController>();
        foreach (SpiderController sController in spiderS) {
            sController.gameObject.SetActive(false);
        }

        spiderGenerator.gameObject.SetActive(false);
    }

    public void ShowCloneBoard() {
        boardCloneEffect.gameObject.SetActive(true);
    }

    public void HideCloneBoard() {
        boardCloneEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Spawns the tool's effect on the start cell and reports the effect's wait time, or 0 without
    /// a ToolEffectControl. A non-zero endpos centers the effect between the two cells and scales
    /// its lightning to the number of cells spanned: from (2,5) to (2,1) gives 4 + 1 = 5. A
    /// diagonal pair leaves the span at 0, giving 1, and an end cell of (0,0) counts as no end.
    /// </summary>
    public void ActivateToolEffect(int toolIndex, Vector2 pos,Vector2 endpos ,out float waitTime , bool repos = true) {
        waitTime = 0f;
        if (toolEffect[toolIndex]) {
            Vector3 defaultScale = toolEffect[toolIndex].localScale;
            Transform toolEffectInstance = Instantiate(toolEffect[toolIndex]);
            // The start cell's background is looked up even when repos is false, so pos must
            // always have a background.
            Vector3 tPos = GetChipTPos(pos);
            toolEffectInstance.SetParent(toolEffectContainer); 
            toolEffectInstance.localScale = defaultScale;
            if (repos) {
                toolEffectInstance.position = tPos;
            }

            ToolEffectControl toolControl = toolEffectInstance.GetComponent<ToolEffectControl>();

            if (toolControl) {
                waitTime = toolControl.wait;
                if (endpos != Vector2.zero) {
                    Vector3 cPos = new Vector3();
                    float lPos = 0f;
                    if (pos.x == endpos.x) {
                        lPos = Mathf.Abs(pos.y - endpos.y);
                    }
                    if (pos.y == endpos.y) {
                        lPos = Mathf.Abs(pos.x - endpos.x);
                    }
                    lPos ++;

                    Vector3 ePos = GetChipTPos(endpos);
                    print("Position2: " + pos + " To " + endpos);
                    print("Position3: " + tPos + " To " + ePos);
                    cPos.x =(tPos.x + ePos.x) / 2f;
                    cPos.y =(tPos.y + ePos.y) / 2f;
                    cPos.z =(tPos.z + ePos.z) / 2f;
                    print("CPosition: " + cPos);
                    toolEffectInstance.position = cPos;

                    toolControl.SetLightningScale(lPos);
                }
            }
        }
    }

    /// <summary>
    /// Only cells with a design value above 1 have a "Par" particle; other cells are quietly
    /// ignored.
    /// </summary>
    public void ActivateParticle(Vector2 pos) {
        string parName = "Par" + pos.x + "-" + pos.y;
        Transform particle = boardParticleContainer.Find(parName);
        if (particle) {
            ParticleSystem pSystem = particle.GetComponent<ParticleSystem>();

            if (pSystem) {
                pSystem.Play();
            }
        }
    }

    public void ActivateButtonHider(bool state) {
        buttonHider.gameObject.SetActive(state);
    }

    /// <summary>
    /// GameObject.Find only finds active objects, so "CompleteWindow" must be active when this is
    /// called.
    /// </summary>
    public void ShowCompleteWindow(int star, int time, int LvScore, int bElementId, int bElementCount) {
        GameObject window = GameObject.Find("CompleteWindow");
        CompleteWindowControl wControl = window.GetComponent<CompleteWindowControl>();
        wControl.InitCompleteWindow(star, time, LvScore, bElementId, bElementCount);
    }

    public void ShowReplayWindow() {
        // Transform.Find searches only direct children but does find inactive ones, so "Replay"
        // may be hidden until ShowWindow runs.
        Transform window = transform.Find("Replay");
        ConfirmControl cControl = window.GetComponent<ConfirmControl>();
        cControl.ShowWindow();
    }

    public Vector3 GetManaEnergyCentralPos() {
        return energyCentral.position;
    }

    /// <summary>
    /// Averages the grid cells that have clones and converts the result to local board coordinates:
    /// clones at (0,0), (2,0) and (1,2) average to (1, 0.667), which becomes (0.657, −0.438). With
    /// no clones it returns the zero vector.
    /// </summary>
    public Vector3 GetBoardCenterPos() {
        Vector2 boardCenter = new Vector2();
        int exist = 0;
        for (int x = 0; x < boardDimension.x; x++) {
            for (int y = 0; y < boardDimension.y; y++) {
                Vector2 pos = new Vector2(x, y);
                if (GetCloneObj(pos)) {
                    exist++;
                    boardCenter.x += x;
                    boardCenter.y += y; 
                }
            }
        }

        if (exist == 0) {
            return boardCenter;
        }

        boardCenter.x /= exist;
        boardCenter.y /= exist;

        return GetChipPos3(boardCenter);
    }

    /// <summary>
    /// Takes the middle button by child index and parses its cell from the name after "Button":
    /// nine buttons give child 4, and "Button3-5" gives (3, 5). Buttons were created column by
    /// column, so this is the middle of that order, not a geometric center; with no buttons
    /// GetChild throws.
    /// </summary>
    public Vector2 GetBoardCenter() {
        Vector2 res = new Vector2();
        int btAlive = boardButtonContainer.childCount;
        Transform btnObj = boardButtonContainer.GetChild(btAlive / 2);
        string btnName = btnObj.name;
        string posText = btnName.Substring(6);
        print(posText);
        string[] posArg = posText.Split('-');
        res.x = float.Parse(posArg[0]);
        res.y = float.Parse(posArg[1]);
        print(res);
        return res;
    }

    public Sprite GetChipSprite(int chipIndex) {
        return chipSprites[chipIndex];
    }

    public void ShowStageTimer(float time) {
        StageTimer timerO = stageTimer.GetComponent<StageTimer>();
        timerO.InitTimer(time);
    }

    public void StartStageTimer() {
        StageTimer timerO = stageTimer.GetComponent<StageTimer>();
        timerO.StartTimer();
    }

    public void PauseStageTimer() {
        StageTimer timerO = stageTimer.GetComponent<StageTimer>();
        timerO.PauseTimer();
    }

    /// <summary>
    /// Picks a random tile object, moves to the layer-2 object on the same cell if one exists,
    /// starts its hint animation and returns (x, y, layer): "1Tile4-2" with a "2Tile4-2" present
    /// gives (4, 2, 2). With no tiles it returns the zero vector.
    /// </summary>
    public Vector3 TriggerTileHint() {
        Vector3 res = new Vector3(0f,0f,0f);
        int count = boardTileContainer.childCount;
        if (count > 0) {
            int index = Random.Range(0, count);
            Transform tChild = boardTileContainer.GetChild(index);
            string tChildName = tChild.name;
            // The layer is the name's single leading digit, matching the one-digit order prefix
            // VisualizeBoardTiles writes.
            int level = int.Parse(tChildName.Substring(0, 1));
            if (level < 2) {
                string cName = (level + 1).ToString() + tChildName.Substring(1);
                Transform cChild = boardTileContainer.Find(cName);
                if (cChild) {
                    tChild = cChild;
                    tChildName = cName;
                }
            }

            TileHintAnim tChildHint = tChild.GetComponent<TileHintAnim>();
            tChildHint.ActivateHint();

            res.z = float.Parse(tChildName.Substring(0, 1));

            // Skipping five characters drops the layer digit and "Tile", and splitting on '-'
            // handles coordinates of any length.
            string[] posArg = tChildName.Substring(5).Split('-');
            res.x = float.Parse(posArg[0]);
            res.y = float.Parse(posArg[1]);
        }

        return res;
    }

    /// <summary>
    /// Plays the clip named after the argument with "TextEnter" appended, so "Great" plays
    /// "GreatTextEnter" on the "Texts" child.
    /// </summary>
    public void PlayTextAnim(string aName) {
        string aTit = aName + "TextEnter";
        Transform texts = transform.Find("Texts");
        Animation tAnim = texts.GetComponent<Animation>();
        tAnim.Play(aTit);
    }

    /// <summary>
    /// chapterIndex is 1-based: chapter 1 instantiates gameplayBackgrounds[0]. The world position
    /// is set to zero and the local scale to one after parenting.
    /// </summary>
    public void SetGameplayBG(int chapterIndex) {
        Transform bgPref = Instantiate(gameplayBackgrounds[chapterIndex - 1]);
        bgPref.SetParent(gameplayBGContainer);
        bgPref.position = Vector3.zero;
        bgPref.localScale = Vector3.one;
    }

    /// <summary>
    /// Switches to the background whose argument matches lastUpgrade, otherwise keeps lastBG, and
    /// returns the 0-based index used: with args {"a", "b"}, "b" and lastBG 0, it shows background
    /// 1 and returns 1.
    /// </summary>
    public int SetGameplayBG(string lastUpgrade,int lastBG) {
        int cBG = lastBG;
        int chosenBG = FindBG(lastUpgrade);

        if (chosenBG >= 0 && chosenBG != cBG) {
            cBG = chosenBG;
        }

        SetGameplayBG(cBG + 1);

        return cBG;
    }

    /// <summary>
    /// Returns the index of the first exact match, or −1 when nothing matches, which makes the
    /// caller keep its current background.
    /// </summary>
    private int FindBG(string lastUpgrade) {
        int res = -1;

        for (int i = 0; i < gameplayBackgroundArgs.Length; i++) {
            if (lastUpgrade == gameplayBackgroundArgs[i]) {
                res = i;
                break;
            }
        }

        return res;
    }

    /// <summary>
    /// Plays the ending clip on the element, tool, top and bottom panels, and on the timer panel
    /// only when a timer was in use.
    /// </summary>
    public void PlayPanelEndingAnim(bool timerActive) {
        Animation elementPanel = transform.Find("ElementPanel").GetComponent<Animation>();
        Animation toolPanel = transform.Find("ToolPanel").GetComponent<Animation>();
        Animation topPanel = transform.Find("TopPanel").GetComponent<Animation>();
        Animation botomPanel = transform.Find("BotomPanel").GetComponent<Animation>();

        elementPanel.Play("GameplayEndingElement", PlayMode.StopAll);
        toolPanel.Play("GameplayEndingTool", PlayMode.StopAll);
        topPanel.Play("GameplayEndingTop", PlayMode.StopAll);
        botomPanel.Play("GameplayEndingBottom", PlayMode.StopAll);

        if (timerActive) {
            Animation timerPanel = transform.Find("TimerPanel").GetComponent<Animation>();
            timerPanel.Play("GameplayEndingTimer", PlayMode.StopAll);
        }
    }

    public void ActivateEligibleUpgradeStar() {
        elementStar.gameObject.SetActive(true);
    }

    /// <summary>
    /// The hint methods below all forward to the HintController cached in Start.
    /// </summary>
    public void ActivateHint(HintType type, string args) {
        hinter.SearchHint(type,args);
    }

    /// <summary>
    /// Passes the 0.657-unit cell size so the hint placement matches the board's cell spacing.
    /// </summary>
    public void MoveElixirHintPos(Vector3 pos) {
        hinter.MoveElixirPlace(pos, GetTileSize());
    }

    public void MoveSpiderHintPos(Vector3 pos) {
        hinter.MoveSpiderPlace(pos, GetTileSize());
    }

    public void ForceCloseAllHint() {
        hinter.ForceRemoveDisplayedHint();
    }

    public void ShowHints() {
        hinter.ShowNextHint();
    }

    /// <summary>
    /// The spider methods below forward to the SpiderGenerator cached in Start.
    /// </summary>
    public void InitSpider(BoardLogic logicer, int maxSpider, int maxWeb, int walkCount) {
        spiderGen.InitSpiderGenerator(logicer, maxSpider, maxWeb, walkCount);
    }

    public void InitSpiderPos(List<Vector3> startPosListP, List<Vector2> startBoardPosListP) {
        spiderGen.InitSpiderPos(startPosListP, startBoardPosListP);
    }

    public void TriggerSpider() {
        spiderGen.TriggerSpiders();
    }

    public void DecreaseWeb() {
        spiderGen.DecreaseWeb();
    }

    /// <summary>
    /// The web becomes a child named "Web" sitting on the tile's origin at unit local scale, so it
    /// moves and hides with that tile.
    /// </summary>
    public void AddWeb(Transform tileTrans) {
        Transform newWebTrans = Instantiate(webPrefab);
        newWebTrans.SetParent(tileTrans);
        newWebTrans.localPosition = Vector3.zero;
        newWebTrans.localScale = Vector3.one;
        newWebTrans.name = "Web";
    }
}
