/*
 * Runs the rules of a tile-matching board in a Unity scene. It reads the stage layout from
 * StageReader into a grid of TileData cells, indexed [x,y] with y growing downward, and turns
 * taps, drags and tool use into swaps, matches, erases, drops and shuffles. Each step sets the
 * cells' Status and starts an animation on a chip's TileAnim; the animation calls back into
 * ReportAnim, ReportDrop, ReportErase or ReportShuffle, and the cell's Status at that moment
 * decides which handler continues. Only READY cells can be selected, matched, acted on by tools or
 * shuffled, so Status keeps animations and board data in step. Start must run first, since
 * InitVars reads the stage and allocates the grid that CreateBoardBG fills.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BoardLogic : MonoBehaviour {

	// Singleton
	public static BoardLogic Instance;

	// Data for identifying each cell
	private TileData[,] tileDatas;


	// Data for swapping tile
	private List<SwapPair> swapPairs;

	/// <summary>
	/// Result of the last BoardVisualizer.TriggerTileHint call; a zero vector there turns the
	/// tile-hint timer off.
	/// </summary>
	private Vector3 lastTileHint = new Vector3();
	private Vector2 boardDimension = new Vector2();

	// For Generator
	private List<ChipGeneratorData> generators;
	/// <summary>
	/// Entries built by a shuffle: pos is the cell that receives, suffledPos and suffledObj name
	/// the cell and chip object that move into it, and suffledChip is the id it will hold.
	/// ApplyShuffle copies them into the grid once every entry has reported.
	/// </summary>
	private List<ShuffleData> shuffleDatas;

	//Level Data
	public int boardIndex;

	/// <summary>
	/// Energy cost of each tool as a percent of maxEnergy; 40 with maxEnergy 200 costs 80.
	/// </summary>
	public float[] toolEnergy; //ToolVariables for Energy
	/// <summary>
	/// One "chapter-stage" string per tool, parsed by InitTools to decide whether the tool is
	/// unlocked on this stage.
	/// </summary>
	public string[] toolUnlockedStage; //ToolVariables for Unlocked Stage

	/// <summary>
	/// Indexed by chip id: chipValue scales element gains in UpdateElement, chipElement names the
	/// element a chip counts for, and chipEraseType is the default erase animation used by Erase.
	/// </summary>
	public float[] chipValue;
	public int[] chipElement;
	public EraseType[] chipEraseType;

	/// <summary>
	/// Cell and kind of the match hint now playing: z is 3 when the partner cell is to the right
	/// and 1 when it is below; (-1,-1,-1) means no hint.
	/// </summary>
	Vector3 lastMatchHint;

	public Transform cursor;
	Vector2 tempPos;
	Vector2 hammerPos;

	public AudioClip stageCompleteMusic;
	
	/// <summary>
	/// Chip currently swaying from a tap; SwayChip keeps at most one swaying.
	/// </summary>
	GameObject lastsway = null;

	/// <summary>
	/// Copied from GameManager.elements at start so gains in this stage accumulate here;
	/// TriggerShowCompleteWindow writes the array back.
	/// </summary>
	float[] elementCount;
	bool[] toolState;

	/// <summary>
	/// Parallel arrays: goal[i] is a chip or element id and goalCount[i] how many are still needed.
	/// A goal is open while its count is above zero.
	/// </summary>
	int[] goal;
	int[] goalCount;

	/// <summary>
	/// Chip ids that can appear on this stage; the indexes returned by GetRandomAvailableChipIdx
	/// and GetNextChip point into this array.
	/// </summary>
	int[] availableChips;
	int chipTypeNumber;

	/// <summary>
	/// Available chip ids split by element, 0 (or -1) into fruitChips and 1 into flowerChips;
	/// chipTypeNumber counts how many of the two lists are non-empty.
	/// </summary>
	List<int> fruitChips;
	List<int> flowerChips;

	float energy;
	float maxEnergy;
	/// <summary>
	/// Matched cells added up since the last reset; once it reaches bubbleCombo, DropTiles may turn
	/// a new chip into a bubble.
	/// </summary>
	int comboCount;
	float prevScore;

	/// <summary>
	/// bubbleCombo, bubbleChance and maxBubble come from the stage; bubbleCount is the number of
	/// bubbles on the board, raised in BubbleCreated and lowered in PopBubble.
	/// </summary>
	int bubbleCombo;
	int bubbleCount;
	int maxBubble;
	float bubbleChance;
	float boardTime;
	int selectedTool;

	/// <summary>
	/// True from the start of a shuffle until ApplyShuffle ends it; while set, tile presses and
	/// match hints are ignored.
	/// </summary>
	bool shuffled;
	/// <summary>
	/// Relaxed stages have no stage timer, so timer display calls are skipped for them.
	/// </summary>
	bool relaxed;
	bool stageCompleted;
	/// <summary>
	/// Set only while AllowShuffle scans the board, during which IsNoMoreMove answers false.
	/// </summary>
	bool checkingShuffle;
	bool starShowed;
	bool gameStarted;
	bool hasTutHint;
	/// <summary>
	/// While true, ReportErase queues positions in pausedEraseReport instead of erasing them;
	/// ResumeReport replays the queue.
	/// </summary>
	bool pauseReport;

	List<Vector2> pausedEraseReport = new List<Vector2>();

	/// <summary>
	/// Cell under the cursor while a tool is selected, and the cells the tool would hit there;
	/// (-1,-1) and an empty list mean nothing is targeted.
	/// </summary>
	Vector2 toolAffectedTileCenter;
	List<Vector2> toolAffectedTiles;

	/// <summary>
	/// Tile button chosen first, or null; a second choice is checked against it to form a swap.
	/// </summary>
	Transform firstSelect;

	//Spider
	int spiderComboCOunt;
	/// <summary>
	/// Matched-cell count that triggers the spiders; zero or less means the stage has no spiders.
	/// </summary>
	int spiderComboMax;
	/// <summary>
	/// Parallel lists: spiderPos[i] is the cell of spiderTrans[i], kept aligned by UpdateSpiderPos
	/// and RemoveSpider.
	/// </summary>
	List<Vector2> spiderPos;
	List<Transform> spiderTrans;

	//Controller
	ToolCursorControl cursorController;
	GameManager gameManager;

	StageReader boardReader;
	BoardVisualizer boardVisualizer;
	SoundEffectControl boardSoundController;
	BoardTimer boardTimer;
	GameController gameController;

	//For Reporting
	int reportedShuffle;
	/// <summary>
	/// Build animation reports counted by ReportBuild and ReportBuildTile; each reveals part of the
	/// board once its count reaches the visualizer's total.
	/// </summary>
	int reportedBuild;
	int reportedTileBuild;

	/// <summary>
	/// InitVars reads the stage and allocates tileDatas before CreateBoardBG fills the grid and
	/// starts the build animation; in the other order the loaders would index a grid that does not
	/// exist yet.
	/// </summary>
	void Start () {
		InitVars ();
		CreateBoardBG ();
	}

	void InitVars(){
		// Instance is only set here, so it stays null for other scripts until this Start has run.
		Instance = this;

		checkingShuffle = false;

		relaxed = false;
		starShowed = false;
		gameStarted = false;
		hasTutHint = false;
		lastMatchHint = new Vector3 (-1, -1, -1);

		//Bubble
		bubbleCount = 0;

		//Spider
		spiderComboCOunt = 0;
		spiderPos = new List<Vector2> ();
		spiderTrans = new List<Transform> ();

		// Stage number, music, starting score, element totals and the relaxed and tutorial flags
		// come from GameManager when one exists.
		if (GameManager.Instance) {
			gameManager = GameManager.Instance;
			boardIndex = gameManager.stageIndex;

			AudioClip cBGM = gameManager.GetRandomGameplayBGM();
			GameManager.Instance.PlayBGM(cBGM,true);

			prevScore = gameManager.score;
			elementCount = new float[gameManager.elements.Length];
			for (int i=0; i<elementCount.Length; i++){
				elementCount[i] = gameManager.elements[i];
				print ("Element" + i + ": "+ elementCount[i]);
			}

			if (gameManager.relaxed){
				relaxed = true;
			}

			// Hint 12 not yet displayed means the objective tutorial is started once the board has
			// been built.
			if (!gameManager.IsHintDisplayed (12)){
				hasTutHint = true;
			}
		}

		boardReader = GetComponent<StageReader> ();
		boardVisualizer = GetComponent<BoardVisualizer> ();
		boardSoundController = GetComponent<SoundEffectControl> ();
		boardTimer = GetComponent<BoardTimer>();
		gameController = GetComponent<GameController> ();

		boardVisualizer.SetGameplayBG (gameManager.chapterIndex);

		boardDimension = boardReader.boardDimension;
		availableChips = boardReader.GetBoardChips ();
		goal = boardReader.GetBoardGoal ();
		goalCount = boardReader.GetBoardGoalCount ();

		bubbleCombo = boardReader.GetBoardBubbleCombo ();
		bubbleChance = boardReader.GetBoardBubbleChance ();
		maxEnergy = boardReader.GetMaxManaCombo ();
		maxBubble = boardReader.GetBoardMaxBubble ();
		spiderComboMax = boardReader.GetSpiderCombo ();

		//Init Spider
		if (SpiderExist ()) {
			// Spiders are only set up when the stage gives a positive spider combo.
			int spiderCount = boardReader.GetMaxSpider();
			int spiderWeb = boardReader.GetMaxWeb();
			int spiderInterval = boardReader.GetWebInterval();
			boardVisualizer.InitSpider(this,spiderCount,spiderWeb,spiderInterval);
		}

		//Event
		if (!relaxed) {
			// Only timed stages read and show a stage time.
			boardTime = boardReader.GetBoardTime ();
			boardVisualizer.ShowStageTimer(boardTime);
		}

		// Needs availableChips and chipElement, so it must stay after GetBoardChips.
		InitChipParams ();
		if (gameManager) {
			boardVisualizer.UpdateLevelName(gameManager.chapterIndex,gameManager.stageIndex);

			boardVisualizer.ActivateHint(HintType.ChapterStart,gameManager.chapterIndex.ToString());
		}
		comboCount = 0;

		shuffled = false;
		stageCompleted = false;
		reportedShuffle = 0;

		selectedTool = -1;

		// One SwapPair per swap in flight; both chips' animation reports find their pair here by
		// position.
		swapPairs = new List<SwapPair> ();
		// Generators are created on demand by GetGenerator, one per spawn position.
		generators = new List<ChipGeneratorData> ();

		// The grid is [x,y] while StageReader designs are [y,x], so the loaders below swap the
		// indexes.
		tileDatas = new TileData[(int)boardDimension.x, (int)boardDimension.y];

		toolAffectedTileCenter = new Vector2 (-1, -1);
		toolAffectedTiles = new List<Vector2> ();

		cursorController = cursor.GetComponent<ToolCursorControl> ();

		boardVisualizer.SetAvailableChips (availableChips);

		// For ids 50 and up UpdateElement uses id-50 as the element, so this adds zero to each
		// element only to show its total and run the upgrade-star check.
		for (int i=0; i<elementCount.Length; i++){
			UpdateElement(50+i,0);
		}

		energy = 0;
		boardVisualizer.InitEnergy (0);

		InitTools (gameManager.chapterIndex, gameManager.stageIndex);

		// Zero-value calls push the current energy, tool states and score to the display;
		// InitTools may already have raised energy.
		AddEnergy (0);
		AddScore (0);
	}

	void Update () {
	}

	/// <summary>
	/// Order matters: CreateBoardBG(int[,]) creates the TileData objects that the tile, chain and
	/// chip steps then fill, and CloneBoard copies the finished grid. The real board stays hidden
	/// until the build animation reports through ReportBuild and ReportBuildTile.
	/// </summary>
	void CreateBoardBG(){
	
		//Prepare Array
		int[,] tileBG = boardReader.GetBoardBGDesign ();
		int[,] tileDesign = boardReader.GetBoardTileDesign ();
		int[,] chainDesign = boardReader.GetBoardChainDesign ();
		int[,] potionPos = boardReader.GetBoardPotionDesign ();

		boardVisualizer.CreateBoard (boardReader.boardDimension);
		boardVisualizer.VisualizeGoals (goal, goalCount);

		CreateBoardBG (tileBG);
		CreateBoardTiles (tileDesign);
		CreateBoardChains (chainDesign);
		InitTileDataChips (potionPos);

		boardVisualizer.CloneBoard (tileDatas);
		boardVisualizer.StartBuildEffect ();
		// Counters for ReportBuild and ReportBuildTile, which reveal the board when they reach the
		// visualizer's totals.
		reportedBuild = 0;
		reportedTileBuild = 0;

		boardVisualizer.HideBoard (true);
	}

	/// <summary>
	/// Creates the grid cells first, then draws the background.
	/// </summary>
	void CreateBoardBG(int[,] bgDesign){
		CreateTileDatas (bgDesign);
		boardVisualizer.VisualizeBoardBG (bgDesign);
	}

	void CreateBoardTiles(int[,] tileDesign){
		// finalTileDesign is the same array as tileDesign, not a copy, so the +2 below also
		// changes the caller's array; the layer counts are copied into TileData just before it, so
		// the data keep the design values.
		int[,] finalTileDesign = tileDesign;

		//Data
		InitTileDataTile (tileDesign);

		// When chip 18 is unlocked every tile value above zero is drawn two higher, so a 1 is
		// drawn as 3 while TileData.tile stays 1.
		if (gameManager.unlockedChip.Contains (18)){
			for (int x=0; x < (int)boardDimension.x;x++){
				for (int y=0; y <  (int)boardDimension.y; y++){
					int cTile = finalTileDesign[y,x];
					if (cTile > 0){
						finalTileDesign[y,x] += 2;
					}
				}
			}
		}

		//Visualize
		boardVisualizer.VisualizeBoardTiles (finalTileDesign);
	}

	/// <summary>
	/// Stores chain layers per cell, then draws them; a cell with chain above zero can be neither
	/// selected nor dropped through.
	/// </summary>
	void CreateBoardChains(int[,] chainDesign){
		//Data
		InitTileDataChain (chainDesign);

		//Visualize
		boardVisualizer.VisualizeBoardChains (chainDesign);
	}

	/// <summary>
	/// A background value of 2 or more makes a playable READY cell; anything lower is NA, which the
	/// other methods treat as outside the board. Webs start cleared.
	/// </summary>
	void CreateTileDatas(int[,] tileDesign){
		for (int i = 0; i < boardDimension.x; i++) {
			for (int j = 0; j < boardDimension.y; j++) {
				//Init Data
				TileData tileData = new TileData();

				int tileBG = tileDesign[j,i];
				Status tileStatus = Status.NA;
				if (tileBG >= 2){
					tileStatus = Status.READY;
				}

				tileData.webbed = false;
				tileData.tileStatus = tileStatus;
				tileDatas[i,j] = tileData;
			}
		}
	}
	/// <summary>
	/// Element -1 is counted as 0 here; chips of any other element land in neither list, so when
	/// both lists are filled GetRandomAvailableChipIdx never picks them. Example: available {0,3,7}
	/// with elements 0, -1 and 1 gives fruitChips {0,3}, flowerChips {7} and chipTypeNumber 2.
	/// </summary>
	void InitChipParams(){
		chipTypeNumber = 0;

		fruitChips = new List<int>();
		flowerChips = new List<int>();

		for (int i=0; i < availableChips.Length; i++){
			int cElemen = chipElement[availableChips[i]];

			if (cElemen == -1){
				cElemen = 0;
			}

			if (cElemen == 0){
				fruitChips.Add(availableChips[i]);
			}else if (cElemen == 1){
				flowerChips.Add(availableChips[i]);
			}
		}

		if (fruitChips.Count > 0){
			chipTypeNumber += 1;
		}
		if (flowerChips.Count > 0){
			chipTypeNumber += 1;
		}
	}
	
	/// <summary>
	/// Copies each cell's tile layer count from the [y,x] design.
	/// </summary>
	void InitTileDataTile(int[,] tileDesign){
		for (int i = 0; i < boardDimension.x; i++) {
			for (int j = 0; j < boardDimension.y; j++) {
				int tile = tileDesign[j,i];
				tileDatas[i,j].tile = tile;
			}
		}
	}

	void InitTileDataChain(int[,] chainDesign){
		for (int i = 0; i < boardDimension.x; i++) {
			for (int j = 0; j < boardDimension.y; j++) {
				int chain = chainDesign[j,i];
				tileDatas[i,j].chain = chain;
			}
		}
	}

	/// <summary>
	/// Columns are filled left to right and each column top to bottom, so the two cells to the left
	/// and the two above already hold chips; the loop steps to the next available chip until
	/// neither direction makes three in a row. Cells to the right and below are checked later, when
	/// they are filled.
	/// </summary>
	void InitTileDataChips(int[,] potionPos){
		bool hasPotion = true;
		bool potShown = false;

		// An empty potion design means no potions, and potionPos is then never indexed.
		if (potionPos.Length == 0){
			print ("Not Have Potion");
			hasPotion = false;
		}

		for (int x =0; x < (int)boardDimension.x;x++){
			for (int y=0; y < (int)boardDimension.y;y++){
				Vector2 cPos = new Vector2(x,y);
				Status cTileStatus = GetTileStatus(cPos);

			
				if (cTileStatus != Status.NA){
					int idx = GetRandomAvailableChipIdx();
					int chipId = availableChips[idx];
					tileDatas[x,y].chipId = chipId;
					while (HasLeftMatch(cPos) || HasUpMatch(cPos)){
						idx = GetNextChip(idx);
						chipId = availableChips[idx];
						tileDatas[x,y].chipId = chipId;
					}
					chipId = availableChips[idx];

					if (hasPotion){
						if (potionPos[y,x] > 0){
							// A design value v becomes chip id 15+v, so 1 gives 16, the lowest id
							// IsPotion treats as a potion.
							chipId = 15 + potionPos[y,x];

							if (gameManager.unlockedChip.Contains(17)){
								// Once chip 17 is unlocked, every potion id moves up by one.
								// GetGoalIndex maps 17 and 18 back to 16, so the shifted potion
								// still counts toward the potion goal.
								chipId +=1;
							}
						}
					}

					GameObject obj = boardVisualizer.InitChips(cPos, chipId).gameObject;

					if (hasPotion && potionPos[y,x] > 0){
						// Only the first potion found moves and opens the elixir hint; every
						// potion gets the shine and the "Elixir" tag.
						if (!potShown){
							boardVisualizer.MoveElixirHintPos(obj.transform.position);
							boardVisualizer.ActivateHint(HintType.Elixir,string.Empty);
							potShown = true;
						}
						TileAnim objTileAnim = obj.GetComponent<TileAnim>();
						objTileAnim.ElixirShine();
						obj.tag = "Elixir";
					}

					// The id written earlier only served the match check; here the cell gets its
					// final id, which may be a potion, together with its chip object.
					tileDatas[x,y].chipId = chipId;
					tileDatas[x,y].chipObj = obj;
				}
			}
		}
	}
	
	/// <summary>
	/// With no tool selected the press is a tile selection; with a tool, UseTool runs only if at
	/// least one targeted cell is neither a potion nor a bubble.
	/// </summary>
	public void ProcessPressedButton (Transform buttonObject, bool drag=false){
		print ("Stool : "+ selectedTool);
		if (!shuffled){
			if (selectedTool < 0){
				ProcessTilePressed(buttonObject,drag);
			}else {
				if (AffectedTilesValid()){
					UseTool();
				}
			}
		}
	}
	/// <summary>
	/// Releasing over the cell held in firstSelect clears the selection; releasing anywhere else
	/// leaves it in place for ProcessDragTile.
	/// </summary>
	public void ProcessUpButton (Transform buttonObject){
		if (!shuffled){
			if (selectedTool < 0){
				TileButton button = buttonObject.GetComponent<TileButton>();
				Vector2 posPressed = button.tilePos;

				if (firstSelect != null){
					TileButton firstButton = firstSelect.GetComponent<TileButton>();
					Vector2 firstPos = firstButton.tilePos;
					if (firstPos == posPressed){
						firstSelect = null;
					}
				}
			}
		}
	}

	/// <summary>
	/// Variant of ProcessTilePressed in which a swap starts only when a drag reaches a second
	/// selectable cell; a plain tap only records the first cell.
	/// </summary>
	void ProcessTilePressedBackup(Transform obj, bool drag=false){
		ResetMatchHint ();

		TileButton button = obj.GetComponent<TileButton>();
		Vector2 posPressed = button.tilePos;
	
		print (GetTileStatus(posPressed));
		//Swap Tiles
		if (TileSelectable(posPressed)){
			//No first selection (Select First Tile)
			if (firstSelect == null){
				//Sway the chip
				if (!drag && !IsPotion(posPressed)){
					SwayChip(posPressed);
				}
				firstSelect = obj;
			}
			//Has Firest Selection
			else{
				TileButton firstButton = firstSelect.GetComponent<TileButton>();
				Vector2 firstPos = firstButton.tilePos;
				if (drag && firstPos != posPressed){
					SwapPair pair = new SwapPair();
					pair.SetPair(firstPos,posPressed);
					
					if (pair.IsValidPair()){
						swapPairs.Add(pair);
						Swapping(firstPos,posPressed);
					}
					firstSelect = null;
				}
			}
		}else{
			//Pop Bubble
			if (IsBubble(posPressed)){
				PopBubble(posPressed);
			}
		}
	}

	/// <summary>
	/// A drag start only records the cell. A tap either records the first cell or, on a different
	/// second cell, builds a SwapPair and swaps if the pair is valid; otherwise that cell becomes
	/// the new first choice. Cells that cannot be selected only react when they hold a bubble,
	/// which pops.
	/// </summary>
	void ProcessTilePressed(Transform obj, bool drag=false){
		ResetMatchHint ();
		
		TileButton button = obj.GetComponent<TileButton>();
		Vector2 posPressed = button.tilePos;
		
		if (TileSelectable(posPressed)){
			GameObject cObj = GetTileChipObj(posPressed);

			//Sway the chip
			if (cObj != lastsway && !drag && !IsPotion(posPressed)){
				// Tapping the chip that is already swaying skips SwayChip, so it keeps swaying
				// until UnswayChip is called.
				SwayChip(posPressed);
			}

			if (drag){
				firstSelect = obj;
			}else{
				//Select First
				if (firstSelect == null){
					firstSelect = obj;
				}
				//Select Second
				else{
					print ("Second Select");
					TileButton firstButton = firstSelect.GetComponent<TileButton>();
					Vector2 firstPos = firstButton.tilePos;
					if (firstPos != posPressed){
						SwapPair pair = new SwapPair();
						pair.SetPair(firstPos,posPressed);
						
						// On a valid swap both selection and sway are cleared; an invalid pair
						// restarts selection at this cell.
						if (pair.IsValidPair()){
							swapPairs.Add(pair);
							Swapping(firstPos,posPressed);
							firstSelect = null;
							UnswayChip();
						}else {
							firstSelect = obj;
						}
					}
				}
			}
		}else{
			//Pop Bubble
			if (IsBubble(posPressed)){
				PopBubble(posPressed);
			}
		}
	}

	/// <summary>
	/// Stops the swaying chip, if any; GetAllMatch calls this before every match check.
	/// </summary>
	public void UnswayChip(){
		if (lastsway){
			lastsway.GetComponent<TileAnim>().UnswayChip();
			lastsway = null;
		}
	}

	/// <summary>
	/// Keeps at most one chip swaying. With none swaying, the tapped chip starts; with another chip
	/// swaying, that one stops and the tapped one starts; for the swaying chip itself, it stops and
	/// none is left swaying.
	/// </summary>
	public void SwayChip(Vector2 pos){
		GameObject cChip = GetTileChipObj(pos);
		GameObject swayChipObj = null;
		GameObject unswayChipObj = null;
	
		if (lastsway){
			unswayChipObj = lastsway;
			if (lastsway != cChip){
				swayChipObj = cChip;
			}
		}else{
			swayChipObj = cChip;
		}

		if (swayChipObj && cChip){
			TileAnim tileAnim = cChip.GetComponent<TileAnim>();
			tileAnim.SwayChip();
		}

		if (unswayChipObj){
			TileAnim tileAnim = unswayChipObj.GetComponent<TileAnim>();
			tileAnim.UnswayChip();
		}

		lastsway = swayChipObj;
	}

	/// <summary>
	/// Called while dragging over another tile: if that cell is selectable, the first selection and
	/// it form a SwapPair, which swaps when valid. The selection is cleared either way, so one drag
	/// starts at most one swap.
	/// </summary>
	public void ProcessDragTile(Transform trans){
		if (firstSelect != null && firstSelect != trans){
			TileButton button = trans.GetComponent<TileButton>();
			Vector2 posPressed = button.tilePos;
			
			//Swap Tiles
			if (TileSelectable(posPressed)){
				TileButton firstButton = firstSelect.GetComponent<TileButton>();
				Vector2 firstPos = firstButton.tilePos;
				SwapPair pair = new SwapPair();
				pair.SetPair(firstPos,posPressed);
				
				if (pair.IsValidPair()){
					swapPairs.Add(pair);
					Swapping(firstPos,posPressed);
				}
				firstSelect = null;
			}
		}
	}

	/// <summary>
	/// Hovering highlights the chip when no tool is selected; with a tool it recomputes and marks
	/// the cells the tool would hit, centred on this cell.
	/// </summary>
	public void ProcessEnterTile(Transform trans){
		if (selectedTool < 0){
			TileButton button = trans.GetComponent<TileButton>();
			Vector2 pos = button.tilePos;

			ToggleHighlight(pos,true);
		}else{
			TileButton button = trans.GetComponent<TileButton>();
			Vector2 pos = button.tilePos;
			SetToolAffectedTile(pos);
			SelectAllAffectedTile();
		}
	}

	/// <summary>
	/// Leaving a cell undoes what ProcessEnterTile did for the current mode.
	/// </summary>
	public void ProcessExitTile(Transform trans){
		if (selectedTool >= 0){
			TileButton button = trans.GetComponent<TileButton>();
			Vector2 pos = button.tilePos;

			DeselectAllAffectedTile();

			//ResetToolData
			toolAffectedTileCenter = new Vector2(-1,-1);
			toolAffectedTiles = new List<Vector2>();
		}else{
			TileButton button = trans.GetComponent<TileButton>();
			Vector2 pos = button.tilePos;

			ToggleHighlight(pos,false);
		}
	}

	/// <summary>
	/// Potions, bubbles and chained cells never highlight.
	/// </summary>
	public void ToggleHighlight(Vector2 pos, bool state){
		if (!IsPotion(pos) && !IsBubble(pos) && GetTileChain(pos) == 0){
			GameObject cObj = GetTileChipObj(pos);
			if (cObj){
				TileAnim tileAnim = cObj.transform.GetComponent<TileAnim>();
				if (tileAnim){
					if (state){
						tileAnim.HighlightChip();
					}else{
						tileAnim.UnhighlightChip();
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the generator already at pos or creates and registers one, so each spawn position
	/// has a single queue of falling chips.
	/// </summary>
	ChipGeneratorData GetGenerator(Vector2 pos){
		foreach (ChipGeneratorData cGen in generators){
			if (cGen.generatorPos == pos){
				return cGen;
			}
		}

		ChipGeneratorData generator = new ChipGeneratorData(pos);
		generators.Add(generator);
		return generator;
	}

	/// <summary>
	/// Removes a landed object from its generator's queue; if more chips wait there, the new first
	/// one's suspended function is triggered. Only the first generator holding the object is
	/// changed.
	/// </summary>
	void EraseObjFromGenerator(GameObject obj){
		foreach (ChipGeneratorData cGen in generators){
			if (cGen.HasObj(obj)){
				cGen.RemoveObj(obj);
				if (cGen.genObjs.Count > 0){
					GameObject bottomGena = cGen.genObjs[0];
					TileAnim animGenA = bottomGena.GetComponent<TileAnim>();
					animGenA.TriggerSuspendedFunction();
				}
				break;
			}
		}
	}
	/// <summary>
	/// Steps to the next index in availableChips and wraps, so with four chips index 3 gives 0.
	/// </summary>
	int GetNextChip(int index){
		int newIndex = index+1;
		if (newIndex >= availableChips.Length){
			newIndex = 0;
		}
		return newIndex;
	}
	int GetTileTile(Vector2 pos){
		return tileDatas [(int)pos.x, (int)pos.y].tile;
	}

	void SetTileTile(Vector2 pos, int tileCount){
		tileDatas [(int)pos.x, (int)pos.y].tile = tileCount;
	}

	Status GetTileStatus(Vector2 pos){
		return tileDatas [(int)pos.x, (int)pos.y].tileStatus;
	}

	void SetTileStatus(Vector2 pos, Status stat){
		tileDatas [(int)pos.x, (int)pos.y].tileStatus = stat;
	}

	int GetTileChain(Vector2 pos){
		return tileDatas[(int)pos.x,(int)pos.y].chain;
	}

	void SetTileChain(Vector2 pos, int chain){
		tileDatas[(int)pos.x,(int)pos.y].chain = chain;
	}

	bool GetTileWebbed(Vector2 pos){
		return tileDatas[(int)pos.x,(int)pos.y].webbed;
	}

	void SetTileWebbed(Vector2 pos, bool state){
		tileDatas[(int)pos.x,(int)pos.y].webbed = state;
	}

	int GetTileChip(Vector2 pos){
		return tileDatas[(int)pos.x,(int)pos.y].chipId;
	}

	void SetTileChip(Vector2 pos, int value){
		tileDatas[(int)pos.x,(int)pos.y].chipId = value;
	}

	/// <summary>
	/// Returns null when y is past the last row, which lets callers look one cell below the bottom;
	/// x and a negative y must still be in range.
	/// </summary>
	GameObject GetTileChipObj(Vector2 pos){
		if (pos.y >= boardDimension.y){
			return null;
		}
		return tileDatas[(int)pos.x,(int)pos.y].chipObj;
	}

	void SetTileChipObj(Vector2 pos, GameObject trans){
		tileDatas[(int)pos.x,(int)pos.y].chipObj = trans;
	}

	/// <summary>
	/// True when at least one targeted cell is neither a potion nor a bubble; an empty target list
	/// gives false.
	/// </summary>
	bool AffectedTilesValid(){
		foreach (Vector2 pos in toolAffectedTiles){
			if (!IsPotion(pos) && !IsBubble(pos)){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Chip id 100 marks a bubble throughout this class.
	/// </summary>
	bool IsBubble(Vector2 pos){
		int cChipId = GetTileChip (pos);
		if (cChipId == 100){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Any chip id of 16 or more is a potion except the bubble id 100; ids 17 and 18 are potions
	/// too.
	/// </summary>
	bool IsPotion(Vector2 pos){
		int cChipId = GetTileChip (pos);
		if (cChipId == 100){
			return false;
		}
		if (cChipId >= 16){
			return true;
		}
		return false;
	}

	/// <summary>
	/// A potion is complete when it sits on the bottom row or above an NA cell. A complete result
	/// also adds 60 to the score, so every call that finds it complete scores again; callers then
	/// Shake the potion so it is erased.
	/// </summary>
	bool IsPotionComplete(Vector2 pos){
		Vector2 downPos = pos;
		downPos.y += 1;

		bool complete = false;
		if (downPos.y >= boardDimension.y)
		{
			complete = true;
		}else if (GetTileStatus(downPos) == Status.NA){
			complete = true;
		}

		if (complete){
			AddScore(60);
		}

		return complete;
	}

	/// <summary>
	/// Only READY cells without chains, bubbles or webs can be picked for a swap.
	/// </summary>
	bool TileSelectable(Vector2 pos){
		int chain = GetTileChain (pos);
		Status stat = GetTileStatus (pos);
		if (chain > 0){
			return false;
		}

		if (stat != Status.READY){
			return false;
		}

		if (IsBubble(pos)){
			return false;
		}

		if (GetTileWebbed(pos)){
			return false;
		}

		return true;
	}

	/// <summary>
	/// Chains, NA cells and cells still being matched stop a drop (a matched chip must not be
	/// dragged down before its own erase). Cells in any other status, including moving ones, let
	/// chips pass.
	/// </summary>
	bool TileDroppable(Vector2 pos){
		int chain = GetTileChain (pos);
		Status stat = GetTileStatus (pos);

		if (chain > 0){
			return false;
		}
		
		if (stat == Status.NA || stat == Status.MATCHING){
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Called as each missile lands: the impact effect always plays, but only a READY non-potion
	/// cell is destroyed, so a cell already matching or dropping is left alone.
	/// </summary>
	public void ReportMissiled(Vector2 missiledPos){
		float retVal = 0;
		boardVisualizer.ActivateToolEffect (7,missiledPos,Vector2.zero,out retVal,true);
		if (GetTileStatus (missiledPos) == Status.READY){
			if (!IsPotion(missiledPos)){
				Destroy (missiledPos);
			}
		}
	}

	/// <summary>
	/// Counts tile-layer build animations; when all have reported, the real board replaces the
	/// clone, shines, and the spiders get their start cells.
	/// </summary>
	public void ReportBuildTile(){
		reportedTileBuild += 1;
		if (reportedTileBuild >= boardVisualizer.GetTileAnimCount()){
			boardVisualizer.ShowBoard(true);
			boardVisualizer.HideCloneBoard();
			boardVisualizer.PlayShineAnim();
			boardTimer.ResetBoardShine();

			InitSpiderPos();
		}
	}

	/// <summary>
	/// Counts build animation reports; when all have arrived the tile animations start, timers and
	/// hints begin, and input is enabled.
	/// </summary>
	public void ReportBuild(){
		reportedBuild += 1;
		if (reportedBuild >= boardVisualizer.GetBuildNumber()){
			print ("Build Completed");
			boardVisualizer.PlayBorderTransition();
			boardVisualizer.PlayTileAnim();
			// With no tile layers no tile animation reports, so the board is revealed at once.
			if (boardVisualizer.GetTileAnimCount() == 0) ReportBuildTile();
			boardTimer.EnableNoMoveTimeout();
			boardTimer.StartStageTimer();
			boardTimer.ResetTileHint();
			boardTimer.ResetMatchHint();

			if (hasTutHint){
				boardTimer.StartObjectiveTutorial();
			}

			gameController.enabled = true;
			gameStarted = true;
			boardVisualizer.ActivateButtonHider(false);

			if (!relaxed){
				boardVisualizer.StartStageTimer();
			}
			
			boardVisualizer.ShowHints();
		}
	}

	/// <summary>
	/// Routes a finished chip animation by the cell's current status; any other status, such as
	/// DROPPING, is ignored here because drops report through ReportDrop.
	/// </summary>
	public void ReportAnim(Vector2 tilePos){
		Status cStatus = GetTileStatus (tilePos);
		
		if (cStatus == Status.SWAPPING) {
			ProcessSwapReport(tilePos);
		}		
		if (cStatus == Status.SWAPBACK) {
			ProcessSwapBackReport (tilePos);
		}
		if (cStatus == Status.MATCHING) {
			ProcessMatching(tilePos);
		}

		if (cStatus == Status.SHUFFLING) {
			ReportShuffle(tilePos);
		}
	}

	/// <summary>
	/// The animation passes the goal index as a float; that goal's chip id is counted down by one.
	/// </summary>
	public void ReportAnimGoal(float gIndex){
		int cGIndex = (int)gIndex;
		int cChipId = goal[cGIndex];
		UpdateGoal(cChipId,1);
	}

	/// <summary>
	/// Every elixir counts toward the goal for id 16, whatever its type.
	/// </summary>
	public void ReportAnimGoalElixir(float etype){
		UpdateGoal(16,1);
	}

	/// <summary>
	/// Plays the potion effect flying to the goal slot of id 16.
	/// </summary>
	public void ReportAnimPotion(float potType){
		int pGIndex = GetGoalIndex(16);
		Vector3 cGPos = boardVisualizer.GetGoalPosPot(pGIndex);
		boardVisualizer.TriggerPotionEffect(cGPos,(int)potType,pGIndex);
	}

	public void ReportErase(Vector2 tilePos){
		print ("Reporting Erase "+tilePos);
		if (pauseReport){
			pausedEraseReport.Add(tilePos);
		}else{
			ProcessMatching(tilePos);
		}
	}

	public void PauseReport(){
		pauseReport = true;
	}

	/// <summary>
	/// Replays queued erases in arrival order, then starts a fresh queue.
	/// </summary>
	public void ResumeReport(){
		pauseReport = false;
		foreach (Vector2 cErase in pausedEraseReport){
			ProcessMatching(cErase);
		}
		pausedEraseReport = new List<Vector2>();
	}

	/// <summary>
	/// Bonus for matches of four or more: 4 gives bonus 2, so mana 6, score 18 and energy 6; 5
	/// gives 5+5=10 and score 30; 6 or more gives n+2n, so 6 gives 18 and score 54. Smaller matches
	/// only add 3 energy. The bonus index picks the bonus visual: 0 below five, 1 for five, 2
	/// above.
	/// </summary>
	public void ReportManaEnergy(int matchNumber){
		int bonusIndex = 0;
		int bonusValue = 0;
		if (matchNumber >= 4){
			switch(matchNumber){
			case 4:
				bonusIndex = 0;
				bonusValue = 2;
				break;
			case 5:
				bonusIndex = 1;
				bonusValue = 5;
				break;
			default:
				bonusIndex = 2;
				bonusValue = matchNumber*2;
				break;
			}

			int manaCount = matchNumber + bonusValue;

			AddScore(manaCount*3);
			AddEnergy(manaCount);
		}else{
			AddEnergy(3);
		}

		boardVisualizer.CreateMatchBonus(bonusIndex);
	}

	public void ReportGenerator(GameObject obj){
		EraseObjFromGenerator(obj);
	}

	/// <summary>
	/// Each shuffling chip reports once; when the count reaches the number of entries, the planned
	/// layout is written to the grid.
	/// </summary>
	public void ReportShuffle(Vector2 tilePos){
		reportedShuffle += 1;

		if (reportedShuffle >= shuffleDatas.Count){
			print ("All Shuffled is Finished");
			ApplyShuffle();
		}
	}

	/// <summary>
	/// Chips fall one cell per report. If the grid no longer lists this object at tilePos, its
	/// target lies lower and it drops one more cell; once it reaches the cell that holds it, the
	/// cell becomes READY, the column may shake, and a potion that has reached the bottom is shaken
	/// so it is erased.
	/// </summary>
	public void ReportDrop(Vector2 tilePos, GameObject thisTrans){
		GameObject cTransObj = GetTileChipObj(tilePos);
		if (cTransObj != thisTrans){
			TileAnim tileAnim = thisTrans.GetComponent<TileAnim>();
			Vector2 downPos = tilePos;
			downPos.y += 1;
			tileAnim.Drop(downPos);
		}else{
			SetTileStatus(tilePos, Status.READY);
			ShakeColumn(tilePos.x);

			if (IsPotion(tilePos) && IsPotionComplete(tilePos)){
				Shake (tilePos);
			}
		}
	}

	/// <summary>
	/// Marks the cell READY and checks it for a match.
	/// </summary>
	void ProcessDroppinggg(Vector2 tilePos){
		SetTileStatus(tilePos,Status.READY);
		GetAllMatch(tilePos);
	}

	/// <summary>
	/// Erases the chip, then refills from above only when Erase moved the cell from MATCHING to
	/// ERASED, so a report for a cell in any other status drops nothing.
	/// </summary>
	void ProcessMatching(Vector2 tilePos){
		Erase (tilePos);

		bool hold = false;
		if (GetTileStatus(tilePos) == Status.ERASED  && tilePos.y <= boardDimension.y-1){
			hold = true;
		}

		if (hold){
			DropTiles (tilePos);
		}
	}

	/// <summary>
	/// Both swapped chips report; the earlier report is recorded on the pair and the later one
	/// evaluates. The grid already holds the swapped ids, so the tests read the new layout. For a
	/// horizontal pair lowerPos is tested to the left and higherPos to the right, both also along
	/// their columns; a vertical pair is tested the same way turned on its side.
	/// </summary>
	void ProcessSwapReport(Vector2 tilePos){
		bool hasMatch = false;

		SwapPair pair = GetPair(tilePos);

		if (!pair.FinishedReporting()){
			pair.Report();
		}else{
			Vector2 lowerPos = pair.GetLowerPos();
			Vector2 higherPos =  pair.GetHigherPos();
			if (pair.IsHorizontalPair()){
				if (HasLeftMatch(lowerPos)){
					hasMatch = true;
				}

				if (HasVerticalMatch(lowerPos)){
					hasMatch = true;
				}

				if (HasUpMatch(lowerPos)){
					hasMatch = true;
				}

				if (HasDownMatch(lowerPos)){
					hasMatch = true;
				}

				if (HasRightMatch(higherPos)){
					hasMatch = true;
				}

				if (HasVerticalMatch(higherPos)){
					hasMatch = true;
				}

				if (HasUpMatch(higherPos)){
					hasMatch = true;
				}

				if (HasDownMatch(higherPos)){
					hasMatch = true;
				}
			}

			if (pair.IsVerticalPair()){
				if (HasUpMatch(lowerPos)){
					hasMatch = true;
				}
				
				if (HasHorizontalMatch(lowerPos)){
					hasMatch = true;
				}

				if (HasLeftMatch(lowerPos)){
					hasMatch = true;
				}

				if (HasRightMatch(lowerPos)){
					hasMatch = true;
				}

				if (HasDownMatch(higherPos)){
					hasMatch = true;
				}
				
				if (HasHorizontalMatch(higherPos)){
					hasMatch = true;
				}
				
				if (HasLeftMatch(higherPos)){
					hasMatch = true;
				}
				
				if (HasRightMatch(higherPos)){
					hasMatch = true;
				}	
			}

			// Object names are updated for both outcomes, before any swap-back starts.
			SwitchName(pair);

			// No line formed: the chips return, and the pair stays in swapPairs until the
			// swap-back reports finish.
			if (!hasMatch){
				SwapBack(pair.firstPos, pair.secondPos);
			}else{
				// A swapped potion never matches; it is erased when it now sits on the bottom and
				// otherwise just becomes READY.
				if (IsPotion(pair.firstPos)){
					if (IsPotionComplete(pair.firstPos)){
						Shake(pair.firstPos);
					}else{
						SetTileStatus(pair.firstPos,Status.READY);
					}
				}else{
					GetAllMatch(pair.firstPos);
				}

				if (IsPotion(pair.secondPos)){
					if (IsPotionComplete(pair.secondPos)){
						Shake(pair.secondPos);
					}else{
						SetTileStatus(pair.secondPos,Status.READY);
					}
				}else{
					GetAllMatch(pair.secondPos);
				}

				swapPairs.Remove(pair);
			}
		}
	}

	/// <summary>
	/// Runs a match check from every READY cell; cells shaken by an earlier match in the same pass
	/// are MATCHING by then and are skipped.
	/// </summary>
	void CheckBoardMatch(){
		for (int i=0; i < boardDimension.x;i++){
			for (int j=0; j < boardDimension.y; j++){
				Vector2 cPos = new Vector2(i,j);
				Status cStatus = GetTileStatus(cPos);
				if (cStatus != Status.NA){
					if (cStatus == Status.READY){
						GetAllMatch(cPos);
					}
				}
			}
		}
	}

	/// <summary>
	/// Gathers every cell in a line of three or more through pos, in all six directions, without
	/// duplicates. If any gathered cell other than pos is not READY the set shrinks to pos alone
	/// and pos just becomes READY. Otherwise cells with a chain or web lose one layer and stay, and
	/// the rest are scored and erased.
	/// </summary>
	void GetAllMatch(Vector2 pos){
		UnswayChip ();
		// After the stage ends no new matches are made, and the cell is left in its current
		// status.
		if (stageCompleted){
			return;
		}

		// A bubble is never the centre of a match.
		if (IsBubble(pos)){
			return;
		}

		List<Vector2> finalMatch = new List<Vector2>();
		List<Vector2> brokenMatch = new List<Vector2>();

		// pos is always part of its own set, so a set of one means no line.
		finalMatch.Add (pos);
		finalMatch = CombineList (finalMatch,GetHorizontalMatch (pos));
		finalMatch = CombineList (finalMatch,GetVerticalMatch (pos));

		finalMatch = CombineList (finalMatch,GetUpMatch(pos));
		finalMatch = CombineList (finalMatch,GetDownMatch(pos));
		finalMatch = CombineList (finalMatch,GetLeftMatch(pos));
		finalMatch = CombineList (finalMatch,GetRightMatch(pos));

		finalMatch = ValidateMatch(finalMatch,pos);

		// Ordered from the top row down, smallest y first.
		finalMatch = SortList (finalMatch);

		// Every found run adds at least two cells to pos, so more than one cell means a real line
		// of three or more.
		if (finalMatch.Count > 1){
			AddCombo(finalMatch.Count);
			AddSpiderCombo(finalMatch.Count);

			foreach (Vector2 cPos in finalMatch){
				if (GetTileChain(cPos) > 0){
					EraseChain(cPos);
					brokenMatch.Add(cPos);
				}

				if (GetTileWebbed(cPos)){
					EraseWeb(cPos);
					brokenMatch.Add(cPos);
				}
			}

			// Chained or webbed cells are only freed of one layer; removing them here keeps their
			// chips in place.
			if (brokenMatch.Count > 0){
				foreach (Vector2 cPos in brokenMatch){
					finalMatch.Remove(cPos);
				}
			}

			// Four or more remaining cells spawn a match object at their average cell; cells
			// (2,4),(3,4),(4,4),(5,4) put it at (3.5,4). Three or fewer are scored right here, 3
			// points and 1 energy per cell.
			if (finalMatch.Count > 3){
				Vector2 medium = new Vector2();
				for (int i=0; i < finalMatch.Count; i++){
					medium.x += finalMatch[i].x;
					medium.y += finalMatch[i].y;
				}

				medium.x /= finalMatch.Count;
				medium.y /= finalMatch.Count;

				boardVisualizer.CreateMatchObj(medium,finalMatch.Count);
			}else{
				AddScore(finalMatch.Count*3);
				AddEnergy(finalMatch.Count);
				PlayBoardSound(SoundType.MATCH3,pos);
			}

			//PlayingSound
			if (HasTile(finalMatch)){
				PlayBoardSound(SoundType.TILEGET,pos);
			}

			// Each erased cell loses one tile layer if it has any, then shakes into MATCHING; the
			// chip is erased when its shake animation reports back.
			foreach (Vector2 cPos in finalMatch){
				if (GetTileTile(cPos) > 0){
					EraseTile(cPos);
				}
				boardVisualizer.ActivateParticle(cPos);
				Shake(cPos);
			}
		}else{
			SetTileStatus(pos,Status.READY);
		}
	}

	/// <summary>
	/// True when an unchained cell in the list still has a tile layer; it only decides whether the
	/// tile sound plays.
	/// </summary>
	bool HasTile(List<Vector2> list){
		foreach (Vector2 pos in list){
			if ((GetTileChain(pos) == 0) && (GetTileTile(pos) >= 1)){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Adds the new positions to original itself and returns it, skipping duplicates.
	/// </summary>
	List<Vector2> CombineList(List<Vector2> original,List<Vector2> adder){
		foreach (Vector2 pos in adder){
			if (!original.Contains(pos)){
				original.Add(pos);
			}
		}
		return original;
	}

	/// <summary>
	/// Keeps the whole set only when every cell other than center is READY, so a line through a
	/// moving or matching chip is never erased halfway.
	/// </summary>
	List<Vector2> ValidateMatch(List<Vector2> list, Vector2 center){
		foreach (Vector2 pos in list){
			if (GetTileStatus(pos) != Status.READY && pos!=center){
				List<Vector2> retVal = new List<Vector2>();
				retVal.Add(center);
				return retVal;
			}
		}
		return list;
	}

	/// <summary>
	/// Insertion sort in place on y; cells with equal y keep their order.
	/// </summary>
	List<Vector2> SortList(List<Vector2> original){
		List<Vector2> retVal = original;
		for (int i=0; i < retVal.Count; i++){
			if (i > 0){
				for (int j=i; j > 0 ; j--){
					if (retVal[j].y < retVal[j-1].y){
						Vector2 temp = retVal[j];
						Vector2 temp2 = retVal[j-1];
						retVal[j] = temp2;
						retVal[j-1] = temp;
					}else{
						break;
					}
				}
			}
		}
		return retVal;
	}
	/// <summary>
	/// Renames both chip objects after their cells once a swap or swap-back ends.
	/// </summary>
	void SwitchName(SwapPair pair){
		Vector2 firstPos = pair.firstPos;
		Vector2 secondPos = pair.secondPos;
		GameObject firstTrans = GetTileChipObj(firstPos);
		GameObject secondTrans = GetTileChipObj(secondPos);

		// Swap has already exchanged the objects in tileDatas, so each takes its own cell's name.
		firstTrans.name = "Chip"+firstPos.x+"-"+firstPos.y;
		secondTrans.name = "Chip"+secondPos.x+"-"+secondPos.y;
	}

	/// <summary>
	/// Both returning chips report; after the later one, both cells are READY again and the pair is
	/// removed.
	/// </summary>
	void ProcessSwapBackReport(Vector2 tilePos){
		SwapPair pair = GetPair(tilePos);
		
		if (!pair.FinishedReporting()){
			pair.Report();
		}else{
			SwitchName(pair);
			SetTileStatus(tilePos,Status.READY);
			Vector2 otherPos = pair.GetOther(tilePos);
			SetTileStatus(otherPos,Status.READY);
			swapPairs.Remove(pair);
		}
	}

	/// <summary>
	/// Returns the last pair in swapPairs that contains tilePos, or a new SwapPair when none does.
	/// </summary>
	SwapPair GetPair(Vector2 tilePos){
		SwapPair retPair = new SwapPair();
		foreach (SwapPair pair in swapPairs){
			if (pair.HasPos(tilePos)){
				retPair = pair;
			}
		}
		return retPair;
	}

	void Swapping(Vector2 firstTile,Vector2 secondTile){
		Swap (firstTile, secondTile, Status.SWAPPING);
	}

	/// <summary>
	/// Swap exchanges the two cells symmetrically, so this restores them; the SWAPBACK status sends
	/// the following reports to ProcessSwapBackReport.
	/// </summary>
	void  SwapBack(Vector2  firstTile,Vector2  secondTile){
		Swap (secondTile, firstTile, Status.SWAPBACK);
	}

	/// <summary>
	/// Ids, statuses and objects are exchanged in the grid before the animations start, so every
	/// later report reads the swapped layout. Each chip animates toward the other cell.
	/// </summary>
	void Swap(Vector2 firstTile, Vector2 secondTile, Status stat){
		int firstChipId = GetTileChip (firstTile);
		int secondChipId = GetTileChip (secondTile);

		GameObject firstTrans = GetTileChipObj (firstTile);
		GameObject secondTrans = GetTileChipObj (secondTile);

		TileAnim firstAnim = firstTrans.GetComponent<TileAnim>();
		TileAnim secondAnim = secondTrans.GetComponent<TileAnim>();

		SetTileChip (firstTile, secondChipId);
		SetTileChip (secondTile, firstChipId);

		SetTileStatus (firstTile, stat);
		SetTileStatus (secondTile, stat);

		SetTileChipObj (firstTile, secondTrans);
		SetTileChipObj (secondTile, firstTrans);

		firstAnim.Swap (secondTile);
		secondAnim.Swap (firstTile);
	}

	/// <summary>
	/// Full destruction used by tools 0, 5 and 6, by missiles, and through Bomb by tools 1 and 4:
	/// kills any spider on the cell, removes its web, every chain layer and one tile layer, then
	/// shakes the chip so it is erased. This overload takes a cell; calls with a GameObject go to
	/// Unity's object Destroy.
	/// </summary>
	void Destroy(Vector2 tile){
		int cChain = GetTileChain(tile);
		CheckSpider (tile);

		if (GetTileWebbed(tile)){
			EraseWeb(tile);
		}

		if (cChain > 0){
			for (int i = 0; i < cChain; i++){
				EraseChain(tile);
			}
		}
		if (GetTileTile(tile) > 0){
			EraseTile (tile);
		}
		Shake(tile);
	}

	/// <summary>
	/// Shakes harder, then destroys the cell the same way as Destroy.
	/// </summary>
	void Bomb(Vector2 tile){
		GameObject cObj = GetTileChipObj (tile);
		TileAnim chipAnim = cObj.GetComponent<TileAnim> ();
		chipAnim.SetMagnitude (5);
		Destroy (tile);
	}

	/// <summary>
	/// Used by tool 2: a chained cell loses one chain layer and keeps its chip; an unchained one
	/// loses a tile layer and is erased.
	/// </summary>
	void Collect(Vector2 tile){
		int cChain = GetTileChain(tile);
		CheckSpider (tile);

		if (GetTileWebbed(tile)){
			EraseWeb(tile);
		}

		if (cChain > 0){
			EraseChain(tile);
		}else{
			if (GetTileTile(tile) > 0){
				EraseTile (tile);
			}
			Shake(tile);
		}
	}

	/// <summary>
	/// Marks the cell MATCHING and vibrates the chip; its animation report then reaches
	/// ProcessMatching through ReportAnim.
	/// </summary>
	void Shake(Vector2 tile){
		SetTileStatus (tile, Status.MATCHING);

		GameObject cObj = GetTileChipObj (tile);
		TileAnim chipAnim = cObj.GetComponent<TileAnim> ();
		boardVisualizer.ReparentEffect (cObj);
		chipAnim.Vibrate ();
	}

	/// <summary>
	/// Used by tool 3: strips every chain and one tile layer, credits the chip's element and erases
	/// at once, without a MATCHING stage. The chip flies to its goal if it is an open goal and is
	/// sucked toward the tool centre otherwise, and the column refills straight away.
	/// </summary>
	void Suck(Vector2 tile){
		int cChain = GetTileChain(tile);
		if (cChain > 0){
			for (int i = 0; i < cChain; i++){
				EraseChain(tile);
			}
		}

		if (GetTileTile(tile) > 0){
			EraseTile (tile);
		}

		GameObject cObj = GetTileChipObj (tile);
		TileAnim chipAnim = cObj.GetComponent<TileAnim> ();
		boardVisualizer.ReparentEffect (cObj);
		UpdateElement (GetTileChip (tile), 1);

		SetTileChipObj (tile, null);
		SetTileStatus (tile, Status.ERASED);

		EraseType eType = EraseType.SUCK;
		int cGIndex = GetGoalIndex (GetTileChip (tile));
		float decIndex = cGIndex;
		Vector3 goalPos = new Vector3 ();

		if (cGIndex >= 0) {
			eType = EraseType.GOAL;
			goalPos = boardVisualizer.GetGoalPos (cGIndex);
		}
		chipAnim.Erasing (eType, goalPos, decIndex);
		
		bool hold = false;
		if (GetTileStatus(tile) == Status.ERASED && tile.y <= boardDimension.y-1){
			hold = true;
		}
		
		if (hold){
			DropTiles (tile);
		}
	}

	/// <summary>
	/// Credits the chip's element, detaches the chip object from the cell and starts its erase
	/// animation; the cell becomes ERASED only if it was MATCHING. The chip id stays in the grid
	/// until a drop or a new chip overwrites it.
	/// </summary>
	void Erase(Vector2 tile){
		UpdateElement (GetTileChip (tile), 1);

		GameObject cObj = GetTileChipObj (tile);
		TileAnim chipAnim = cObj.GetComponent<TileAnim> ();
		SetTileChipObj (tile, null);

		if (GetTileStatus (tile) == Status.MATCHING) {
			SetTileStatus (tile, Status.ERASED);
		}
		// Default animation for this chip id, replaced below when the chip is an open goal.
		EraseType eType = chipEraseType[GetTileChip (tile)];

		int cGIndex = GetGoalIndex (GetTileChip (tile));
		float decIndex = cGIndex;
		Vector3 goalPos = new Vector3 ();

		boardVisualizer.ReparentEffect (cObj);

		if (cGIndex >= 0) {
			//Potion
			if (IsPotion(tile)){
				// A potion goal swaps its chip for a potion effect object, whose type index is the
				// id minus 16, so ids 16, 17 and 18 give 0, 1 and 2. When
				// DeleteExistingPotionEffect returns true, the potion goal is counted down by one
				// at once.
				eType = EraseType.POTION;

				goalPos = cObj.transform.position;
				Destroy (cObj);

				if (boardVisualizer.DeleteExistingPotionEffect(goalCount[cGIndex])){
					UpdateGoal(16,1);
				}

				GameObject newObj = boardVisualizer.CreatePotionEffect().gameObject;
				decIndex = GetTileChip(tile) - 16;
				ElixirControl eCont = newObj.GetComponent<ElixirControl>();
				eCont.SetElixir((int)decIndex);

				cObj = newObj;
				chipAnim = newObj.GetComponent<TileAnim>();
			}else{ 
				eType = EraseType.GOAL;
				goalPos = boardVisualizer.GetGoalPos (cGIndex);
			}

		}

		chipAnim.Erasing (eType, goalPos, decIndex);
	}

	/// <summary>
	/// Removes the top tile layer: credits element 3 (id 53) and 25 points, lowers the layer count,
	/// and flies the layer to its goal slot if id 53 is an open goal, otherwise plays the plain
	/// tile erase.
	/// </summary>
	void EraseTile(Vector2 tile){
		UpdateElement (53,1);
		AddScore (25);

		int cTile = GetTileTile(tile);
		Transform tileTrans = boardVisualizer.GetTile(tile,cTile); 
		TileAnim tileAnim = tileTrans.GetComponent<TileAnim> ();

		SetTileTile (tile, cTile - 1);
		float decIndex = GetGoalIndex (53);
		boardVisualizer.ReparentEffect (tileTrans.gameObject);

		if (decIndex >= 0) {
			Vector3 goalPos = boardVisualizer.GetGoalPos((int)decIndex);
			boardVisualizer.ReparentEffect (tileTrans.gameObject);
			tileAnim.Erasing (EraseType.GOAL, goalPos, decIndex);
		}else{
			tileAnim.EraseTile (decIndex);
		}
	}

	/// <summary>
	/// Removes only the top chain layer, picked by the current count, and plays the break sound.
	/// </summary>
	void EraseChain(Vector2 tile){
		int cChain = GetTileChain(tile);
		Transform chainTrans = boardVisualizer.GetChain (tile, cChain);
		TileAnim chainAnim = chainTrans.GetComponent<TileAnim> ();
		boardSoundController.PlaySound (SoundType.CHAINBREAK, chainTrans.gameObject);
		SetTileChain (tile, cChain-1);
		chainAnim.EraseChain ();
	}

	/// <summary>
	/// Refills a column after center empties. It walks up from center while cells are droppable:
	/// cells with chips are collected bottom-up, empty ones counted in HoldC, and the walk stops at
	/// a blocker or above the top. The collected chips move down, and HoldC new chips are created
	/// to fall in from the row where the walk stopped.
	/// </summary>
	void DropTiles(Vector2 center){
		Vector2 cPos = center;
		int HoldC = 0;

		List<Vector2> draggedPos = new List<Vector2>();
		// center itself has no chip object after Erase, so HoldC is at least one.
		while (TileDroppable(cPos)){

			if (GetTileChipObj(cPos) != null){
				draggedPos.Add(cPos);
			}else{
				HoldC+=1;
			}
			cPos.y--;

			if (cPos.y < 0){
				break;
			}
		}

		// Example with only center empty at y=5 and chips at y=4..0: each chip is assigned the
		// cell one lower, HoldC is 1, and the walk ends with cPos.y at -1.
		Vector2 historyPos = center;
		//Dragging Tile
		foreach (Vector2 dPos in draggedPos){
			GameObject obj = GetTileChipObj(dPos);
			TileAnim tileAnim = obj.GetComponent<TileAnim>();

			int chipId = GetTileChip(dPos);
			bool replaceWeb = GetTileWebbed(dPos);
			Vector2 downPos = dPos;
			downPos.y+=1;

			// A chip already falling is not restarted; ReportDrop carries it on to its new, lower
			// cell.
			if (GetTileStatus(dPos) != Status.DROPPING){
				tileAnim.Drop(downPos);
			}
			SetTileStatus(historyPos,Status.DROPPING);
			SetTileChip(downPos,chipId);
			SetTileWebbed(downPos,replaceWeb);

			SetTileChipObj(historyPos,obj);
			historyPos.y--;
		}
		
		Vector2 bottomPos = cPos;

		// Kills spiders in this column from bottomPos.y down to center.y.
		CheckSpider (center,bottomPos);

		//Generating Tile
		for (int add = 0; add<HoldC; add++){
			int idx = GetRandomAvailableChipIdx();
			int chipId = availableChips[idx];

			Vector2 chipPos = bottomPos;
			Vector2 chipStartPos = bottomPos;
			chipStartPos.y +=1;
			
			// add 0 fills the lowest free cell: with bottomPos.y -1 and HoldC 2, add 0 goes to y 1
			// and add 1 to y 0.
			int heightyyy = HoldC-add;
			chipPos.y += (heightyyy);

			ChipGeneratorData cGen = GetGenerator(bottomPos);
			// New chips queue behind those already waiting at this spawn position.
			float genIndex = cGen.genObjs.Count;

			// Reaching the combo threshold resets the combo and gives one bubble roll; a win turns
			// this new chip into a bubble.
			if (comboCount >= bubbleCombo){
				print ("Maybe Create Bubble?");
				ResetCombo();
				if (BubbleCreated()){
					chipId = 100;
				}
			}

			Transform chipTrans = boardVisualizer.CreateChip(bottomPos,chipStartPos,add,heightyyy,chipId,genIndex);
			cGen.AddObject(chipTrans.gameObject);

			SetTileChip (chipPos, chipId);
			SetTileStatus (chipPos, Status.DROPPING);
			SetTileWebbed(chipPos,false);
			SetTileChipObj (chipPos, chipTrans.gameObject);
		}
	}
	
	/// <summary>
	/// A tool is unlocked when its chapter is earlier, or the same chapter with a stage no later
	/// than this one. Locked tools are disabled here; unlocked ones are switched by energy in
	/// UpdateTool. A tool first unlocked on this very stage grants its own cost in energy and shows
	/// its hint.
	/// </summary>
	void InitTools(int chapterIndex, int stageIndex){
		toolState = new bool[toolUnlockedStage.Length];

		List<int> unlockedToolThisStage = new List<int> ();
		for (int i = 0; i < toolUnlockedStage.Length; i++) {
			// Splits "chapter-stage" on the hyphen; "2-5" gives chapter 2 and stage 5.
			string[] chapterStage = toolUnlockedStage [i].Split ("-" [0]);

			int cChapter = int.Parse(chapterStage[0]);
			int cStage = int.Parse(chapterStage[1]);
			if (cChapter > chapterIndex){
				toolState[i] = false;
			}else if (cChapter < chapterIndex){
				toolState[i] = true;
			}else{
				if (cStage > stageIndex){
					toolState[i] = false;
				}else{
					toolState[i] = true;
					if (cStage == stageIndex){
						unlockedToolThisStage.Add (i);
					}
				}
			}
		}

		for (int i = 0; i < toolState.Length; i++) {
			if (!toolState [i]) {
				boardVisualizer.SetTool(i,false);
			}
		}

		if (unlockedToolThisStage.Count > 0){
			for (int i = 0; i < unlockedToolThisStage.Count; i++){
				// Cost in energy units: 40 percent with maxEnergy 200 gives 80.
				float cEnergy = toolEnergy[unlockedToolThisStage[i]]/100*maxEnergy;
				AddEnergy(cEnergy);
				boardVisualizer.ActivateHint(HintType.Tool, unlockedToolThisStage[i].ToString() );
			}
		}
	}

	/// <summary>
	/// Enables each unlocked tool whose percent cost is no more than current energy: energy 60 of
	/// 200 is 30, so a tool costing 25 is enabled and one costing 40 is not.
	/// </summary>
	void UpdateTool(){
		float percentEnergy = (energy / maxEnergy)*100;

		for (int i = 0; i < toolEnergy.Length; i++) {
			if (toolState[i]){
				if(percentEnergy < toolEnergy[i]){
					boardVisualizer.SetTool(i,false);
				}else{
					boardVisualizer.SetTool(i,true);
				}
			}
		}
	}

	/// <summary>
	/// Resets the combo and, while below the bubble cap, rolls 0 to 98; a roll below bubbleChance
	/// succeeds, so a chance of 30 wins 30 out of 99 rolls.
	/// </summary>
	bool BubbleCreated(){
		ResetCombo ();
		if (bubbleCount < maxBubble){
			int rolling = Random.Range(0,99);
			if (rolling < bubbleChance){
				bubbleCount++;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Pops the bubble, turns the cell into the chip the bubble holds (an index into
	/// availableChips) and checks it for a match; with no match the cell simply becomes READY.
	/// </summary>
	void PopBubble(Vector2 pos){
		bubbleCount--;
		GameObject bubbleObj = GetTileChipObj (pos);
		GameObject bubbleAnimObj = bubbleObj.transform.Find ("Bubble").gameObject;
		BubbleControl bubbleAnim = bubbleAnimObj.GetComponent<BubbleControl> ();
		PlayBoardSound (SoundType.BUBBLEPOP, pos);
		bubbleAnim.PopBubble ();
		int availableChipsIndex = bubbleAnim.GetBubbleIndex();
		int chipId = availableChips [availableChipsIndex];
		SetTileChip (pos, chipId);
		GetAllMatch (pos);
	}

	void AddCombo(int value){
		comboCount += value;
	}

	void ResetCombo(){
		comboCount = 0;
	}

	/// <summary>
	/// The spider combo grows by the matched cell count; with spiderComboMax 10, matches of 3, 3
	/// and 4 trigger the spiders and counting restarts from zero.
	/// </summary>
	void AddSpiderCombo(int value){
		if (SpiderExist ()) {
			spiderComboCOunt += value;
			if (spiderComboCOunt >= spiderComboMax){
				ResetSpiderCombo();
				TriggerSpider();
			}
		}
	}

	void ResetSpiderCombo(){
		spiderComboCOunt = 0;
	}

	bool SpiderExist(){
		if (spiderComboMax > 0){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Finds the top playable cell of each column that has one and hands those cells and their chip
	/// positions to the visualizer as spider starts.
	/// </summary>
	void InitSpiderPos(){
		List<Vector2> spiderInitPosList = new List<Vector2> ();
		List<Vector3> spiderInitPosList3 = new List<Vector3> ();

		for (int i=0; i < boardDimension.x; i++){

			bool validPos = false;
			Vector2 spawnPos = new Vector2 ();
			
			for (int j=0; j < boardDimension.y; j++){
				Vector2 cPos = new Vector2(i,j);
				if (GetTileStatus(cPos) != Status.NA){
					spawnPos = cPos;
					validPos = true;
					break;
				}
			}
			
			if (validPos){
				Vector3 cpos3 = GetTileChipObj(spawnPos).transform.position;
				spiderInitPosList.Add(spawnPos);
				spiderInitPosList3.Add(cpos3);
			}
		}
		boardVisualizer.InitSpiderPos (spiderInitPosList3,spiderInitPosList);
	}

	/// <summary>
	/// A spider is registered on its first report; later reports update its cell.
	/// </summary>
	public void UpdateSpiderPos(Transform cSpiderTrans,Vector2 cSpiderPos){
		if (spiderTrans.Contains (cSpiderTrans)) {
			int idx = spiderTrans.IndexOf(cSpiderTrans);
			spiderPos[idx] = cSpiderPos;
		}else{
			spiderTrans.Add(cSpiderTrans);
			spiderPos.Add(cSpiderPos);
		}
	}

	public void RemoveSpider(Transform cSpiderTrans){
		if (spiderTrans.Contains (cSpiderTrans)) {
			// The index is read before Remove so the matching entry of spiderPos is removed too.
			int idx = spiderTrans.IndexOf(cSpiderTrans);
			spiderTrans.Remove(cSpiderTrans);
			spiderPos.RemoveAt(idx);
		}
	}
	
	void TriggerSpider(){
		boardVisualizer.TriggerSpider ();
	}

	public void CheckSpiderTutorial(Vector3 spiderPos){
		if (!gameManager.IsHintDisplayed (16)){
			boardVisualizer.MoveSpiderHintPos(spiderPos);
			boardVisualizer.ActivateHint(HintType.Spider,string.Empty);
			boardVisualizer.ShowHints();
		}
	}

	/// <summary>
	/// Kills every spider standing exactly on pos, crediting element 4 (id 54) for each.
	/// </summary>
	void CheckSpider(Vector2 pos){
		if (spiderPos.Count > 0){
			List<Transform> hitSpiderList = new List<Transform>();
			for (int i=0; i< spiderPos.Count; i++){
				Vector2 cSpiderPos = spiderPos[i];
				if (cSpiderPos.x == pos.x){
					if (pos.y == cSpiderPos.y){
						hitSpiderList.Add(spiderTrans[i]);
					}
				}
			}

			if (hitSpiderList.Count > 0){
				for (int i=0; i<hitSpiderList.Count; i++){
					SpiderController cSpider = hitSpiderList[i].GetComponent<SpiderController>();
					cSpider.Kill();
					UpdateElement(54,1);
				}
			}
		}
	}

	/// <summary>
	/// Kills spiders in pos's column whose row lies between max.y and pos.y, both included.
	/// </summary>
	void CheckSpider(Vector2 pos,Vector2 max){
		if (spiderPos.Count > 0){
			List<Transform> hitSpiderList = new List<Transform>();
			for (int i=0; i< spiderPos.Count; i++){
				Vector2 cSpiderPos = spiderPos[i];
				if (cSpiderPos.x == pos.x){
					if (pos.y >= cSpiderPos.y && max.y <= cSpiderPos.y){
						hitSpiderList.Add(spiderTrans[i]);
					}
				}
			}

			if (hitSpiderList.Count > 0){
				for (int i=0; i<hitSpiderList.Count; i++){
					SpiderController cSpider = hitSpiderList[i].GetComponent<SpiderController>();
					cSpider.Kill();
					UpdateElement(54,1);
				}
			}
		}
	}

	/// <summary>
	/// Returns the directions a spider may step to, as indexes 0 up, 1 down, 2 left and 3 right.
	/// </summary>
	public List<int> GetWalkableDir(Vector2 spiderPos){
		List<Vector2> walkDirList = new List<Vector2> ();

		Vector2 upPos = spiderPos;
		upPos.y --;
		walkDirList.Add (upPos);

		Vector2 downPos = spiderPos;
		downPos.y++;
		walkDirList.Add (downPos);

		Vector2 leftPos = spiderPos;
		leftPos.x--;
		walkDirList.Add (leftPos);

		Vector2 rightPos = spiderPos;
		rightPos.x++;
		walkDirList.Add (rightPos);	
		
		List<int> retVal = new List<int>();
		for (int i=0; i<walkDirList.Count; i++){
			Vector2 cPos = walkDirList[i];
			if (SpiderWalkable(cPos)){
				retVal.Add(i);
			}
		}

		return retVal;
	}

	/// <summary>
	/// Bounds come first because GetTileStatus does not check them.
	/// </summary>
	bool SpiderWalkable(Vector2 pos){
		if (pos.x < 0){
			return false;
		}

		if (pos.y < 0){
			return false;
		}

		if (pos.x >= boardDimension.x) {
			return false;
		}

		if (pos.y >= boardDimension.y) {
			return false;
		}

		if (GetTileStatus(pos) == Status.NA){
			return false;
		}

		return true;
	}

	/// <summary>
	/// A cell can take a web when it has no chain, potion, bubble or web; pos must lie on the
	/// board.
	/// </summary>
	public bool SpiderWebable(Vector2 pos){
		if (GetTileChain(pos) > 0){
			return false;
		}

		if (IsPotion(pos)){
			return false;
		}

		if (IsBubble(pos)){
			return false;
		}

		if (GetTileWebbed(pos)){
			return false;
		}

		return true;
	}

	/// <summary>
	/// The web is attached to the chip object and moves with it; EraseWeb later finds it as the
	/// child "Web".
	/// </summary>
	public void AddWeb(Vector2 pos){
		print (pos);
		print (GetTileChipObj(pos).name);
		Transform cTileTrans = GetTileChipObj (pos).transform;

		boardVisualizer.AddWeb (cTileTrans);

		SetTileWebbed (pos, true);
	}

	/// <summary>
	/// Plays the break animation and destroys the web once it ends; the flag is cleared and the web
	/// count lowered even when no child is found.
	/// </summary>
	public void EraseWeb(Vector2 pos){
		Transform cTrans = GetTileChipObj (pos).transform;
		Transform cWebTrans = cTrans.Find ("Web");

		if (cWebTrans){
			Animation cAnim = cWebTrans.GetComponent("Animation") as Animation;
			float animTime = cAnim.GetClip("BreakWeb").length;
			cAnim.Play("BreakWeb", PlayMode.StopAll);
			StartCoroutine (DeleteWeb (cWebTrans,animTime));
		}

		SetTileWebbed (pos, false);

		boardVisualizer.DecreaseWeb ();
	}

	/// <summary>
	/// Destroy here is Unity's GameObject destroy, not the cell overload above.
	/// </summary>
	IEnumerator DeleteWeb(Transform webTrans, float waitTime){
		yield return new WaitForSeconds(waitTime);
		Destroy (webTrans.gameObject);
	}

	/// <summary>
	/// Score lives on GameManager across stages; the complete window reports the gain over
	/// prevScore.
	/// </summary>
	void AddScore(int value){
		gameManager.score += value;
		float cScore = gameManager.score;
		boardVisualizer.UpdateScore (cScore);
	}

	/// <summary>
	/// Clamps energy to 0..maxEnergy and shows it as a fraction; tool states stop updating once the
	/// stage is completed.
	/// </summary>
	void AddEnergy(float value){
		energy += value;
		if (energy > maxEnergy) {
			energy = maxEnergy;
		}
		if (energy < 0){
			energy = 0;
		}

		float expResult = energy / maxEnergy;
		boardVisualizer.UpdateEnergy (expResult);
		if (!stageCompleted) {
			UpdateTool ();
		}
	}

	/// <summary>
	/// value is a percent of maxEnergy: 25 with maxEnergy 200 takes away 50.
	/// </summary>
	void DecreaseEnergy(float value){
		float valuePercent = (value / 100);
		float valueReal = valuePercent * maxEnergy;
		AddEnergy (-valueReal);
	}

	/// <summary>
	/// Pays the tool's cost, plays its effect and applies it to every targeted cell that is READY
	/// and not a potion or bubble. Tools 1 and 4 bomb, 2 collects, 3 sucks toward the centre, 0
	/// hammers after the effect delay, and any other tool destroys.
	/// </summary>
	void UseTool(){
		ResetMatchHint ();
		if (selectedTool < toolEnergy.Length) {
			DecreaseEnergy (toolEnergy [selectedTool]);
		}

		Vector2 tgtVFXPos = Vector2.zero;
		Vector2 ctrVFXPos = toolAffectedTileCenter;

		//lightning
		if (selectedTool == 5){
			// Lightning effects run from the first to the last targeted cell of the row or column.
			print ("Hlightning");
			ctrVFXPos = toolAffectedTiles[0];
			tgtVFXPos = toolAffectedTiles[toolAffectedTiles.Count-1];
		}
		if (selectedTool == 6){
			print ("Vlightning");
			ctrVFXPos = toolAffectedTiles[0];
			tgtVFXPos = toolAffectedTiles[toolAffectedTiles.Count-1];		
		}
		
		float delay = 0f;
		if (selectedTool == 2){
			boardVisualizer.ActivateToolEffect(selectedTool,ctrVFXPos,tgtVFXPos,out delay,false);
		}else{
			boardVisualizer.ActivateToolEffect(selectedTool,ctrVFXPos,tgtVFXPos,out delay,true);
		}

		if (toolAffectedTiles.Count > 0) {
						
						foreach (Vector2 cPos in toolAffectedTiles) {
								if (!IsPotion(cPos) && !IsBubble(cPos) && GetTileStatus(cPos) == Status.READY) {
										if (selectedTool == 2) {
												Collect (cPos);
										} else if (selectedTool == 1) {
												Bomb (cPos);
										} else if (selectedTool == 3) {
												GameObject tgtObj = GetTileChipObj (cPos);
												TileAnim tgtAnim = tgtObj.GetComponent<TileAnim> ();

												Vector3 center3 = boardVisualizer.GetChipPos3 (toolAffectedTileCenter);
												Vector2 center = new Vector2 (center3.x, center3.y);
												tgtAnim.suckCenter = center;

												Suck (cPos);
										} else if (selectedTool == 4) {
												Bomb (cPos);
										} else if (selectedTool == 0) {
												// Tool 0 targets only its centre, so one delayed
												// Hammer call covers it.
												hammerPos = cPos;
												Invoke ("Hammer", delay);
										} else {
												Destroy (cPos);
										}
								}
						}
						
				}

		cursorController.Deactivate ();
	}

	public void Hammer(){
		Destroy (hammerPos);
	}

	/// <summary>
	/// Tools used without targeting. Tool 7 picks five distinct playable cells that are neither
	/// bubbles nor potions, redrawing until each pick is new, and launches missiles at them; the
	/// loop only ends if the board has at least five such cells. Tool 8 shuffles only when no
	/// shuffle is running and every playable cell is READY.
	/// </summary>
	public void UseClickerTool(int toolIndex){
		ResetMatchHint ();
		if (toolIndex < toolEnergy.Length) {
			DecreaseEnergy (toolEnergy [toolIndex]);
		}

		if (toolIndex == 7) {
			//MISSILE
			List<Vector2> missilePos = new List<Vector2>();

			for (int i = 0; i < 5; i++) {
				Vector2 cPos = new Vector2 ();
				// The int Random.Range excludes its maximum, so each index is below the board size.
				cPos.x = Random.Range (0, (int)boardDimension.x);
				cPos.y = Random.Range (0, (int)boardDimension.y);

				while (GetTileStatus (cPos) == Status.NA || missilePos.Contains(cPos) || IsBubble(cPos) || IsPotion(cPos)) {
					cPos = new Vector2 ();
					cPos.x = Random.Range (0, (int)boardDimension.x);
					cPos.y = Random.Range (0, (int)boardDimension.y);
		
				}
				missilePos.Add(cPos);
				
			}

			boardVisualizer.LaunchMissiles(missilePos);
			print ("LAUNCH MISSILE !");
		} else if (toolIndex == 8) {
			//SHUFFLE
			print ("Pressing Shuffle");
			if (!shuffled) {
				if (AllowShuffle ()) {
					print ("Not Shuffled in the press func");
					Vector2 center = boardVisualizer.GetBoardCenter ();
					float delay = 0;
					boardVisualizer.ActivateToolEffect (8, center, Vector2.zero, out delay, true);
					ShuffleBoard ();
				}
			}
		}
	}

	/// <summary>
	/// Switching tools drops any tile selection; -1 also clears the tool's targeted cells.
	/// </summary>
	public void SetSelectedTool(int toolIndex){
		selectedTool = toolIndex;
		
		if (firstSelect != null){
			TileButton button = firstSelect.GetComponent<TileButton>();
			Vector2 posPressed = button.tilePos;
			boardVisualizer.DeselectPos(posPressed);
			firstSelect = null;
		}
		
		if (selectedTool == -1){
			DeselectAllAffectedTile();
			toolAffectedTileCenter = new Vector2(-1,-1);
			toolAffectedTiles = new List<Vector2>();
		}
	}

	public int GetSelectedTool(){
		return selectedTool;
	}

	void SetToolAffectedTile(Vector2 center){
		toolAffectedTileCenter = center;
		SetAllAffectedTile ();
	}

	/// <summary>
	/// Builds the target list around toolAffectedTileCenter; tool 0 and any tool without a case
	/// below target only the centre.
	/// </summary>
	void SetAllAffectedTile(){
		toolAffectedTiles = new List<Vector2> ();
		toolAffectedTiles.Add (toolAffectedTileCenter);
		
		// Tool 1 adds the right, lower and lower-right neighbours that are on the board and
		// playable, a 2x2 block.
		if (selectedTool == 1){
			//Hardboom
			Vector2 rightPos = toolAffectedTileCenter;
			rightPos.x += 1;
			
			Vector2 downPos = toolAffectedTileCenter;
			downPos.y += 1;
			
			Vector2 rightDownPos = toolAffectedTileCenter;
			rightDownPos.x += 1;
			rightDownPos.y += 1;
			
			if (rightPos.x < boardDimension.x){
				if (GetTileStatus(rightPos) != Status.NA){
					toolAffectedTiles.Add(rightPos);
				}
			}
			
			if (downPos.y < boardDimension.y){
				if (GetTileStatus(downPos) != Status.NA){
					toolAffectedTiles.Add(downPos);
				}
			}
			
			if (rightDownPos.x < boardDimension.x && rightDownPos.y < boardDimension.y){
				if (GetTileStatus(rightDownPos) != Status.NA){
					toolAffectedTiles.Add(rightDownPos);
				}
			}
		}else if (selectedTool == 2){
			//Allo
			int centerChipId = GetTileChip(toolAffectedTileCenter);
			// Tool 2 targets every playable cell whose chip id equals the centre's, the centre
			// included.
			toolAffectedTiles = new List<Vector2>();
			for (int i=0; i < boardDimension.x;i++){
				for (int j=0; j < boardDimension.y;j++){
					Vector2 pos = new Vector2(i,j);
					if (GetTileStatus(pos) != Status.NA){
						if (GetTileChip(pos) == centerChipId){
							toolAffectedTiles.Add(pos);
						}
					}
				}
			}
		}else if (selectedTool == 3){
			//suck
			toolAffectedTiles = new List<Vector2>();
			// Tool 3 takes the 3x3 block around the centre, clipped to the board.
			int xMin = (int)toolAffectedTileCenter.x-1;
			int xMax = (int)toolAffectedTileCenter.x+1;
			int yMin = (int)toolAffectedTileCenter.y-1;
			int yMax = (int)toolAffectedTileCenter.y+1;
			for (int i=xMin;i<=xMax;i++){
				for (int j=yMin;j<=yMax;j++){
					if (i <0){
						continue;
					}
					if (j < 0){
						continue;
					}
					if (i >= boardDimension.x){
						continue;
					}
					if (j >= boardDimension.y){
						continue;
					}
					Vector2 cPos = new Vector2(i ,j);
					if (GetTileStatus(cPos) != Status.NA){
						toolAffectedTiles.Add(cPos);
					}
				}
			}
		}else if (selectedTool == 4){
			//superboom
			toolAffectedTiles = new List<Vector2>();
			// Tool 4 takes the 7x7 block around the centre without its four corners.
			int xMin = (int)toolAffectedTileCenter.x-3;
			int xMax = (int)toolAffectedTileCenter.x+3;
			int yMin = (int)toolAffectedTileCenter.y-3;
			int yMax = (int)toolAffectedTileCenter.y+3;
			int outter = -1;

			List<int> outterpos = new List<int>();
			outterpos.Add(0);
			outterpos.Add(6);
			outterpos.Add(42);
			outterpos.Add(48);
			for (int i=xMin;i<=xMax;i++){
				for (int j=yMin;j<=yMax;j++){
					// outter numbers every spot of the 7x7 block as (i-xMin)*7+(j-yMin), so 0, 6,
					// 42 and 48 are the corners; it counts before the bounds checks so the numbers
					// stay aligned when part of the block is off the board.
					outter+=1;
					if (i <0){
						continue;
					}
					if (j < 0){
						continue;
					}
					if (i >= boardDimension.x){
						continue;
					}
					if (j >= boardDimension.y){
						continue;
					}
					Vector2 cPos = new Vector2(i ,j);
					if (GetTileStatus(cPos) != Status.NA){
						if (!outterpos.Contains(outter)){
							toolAffectedTiles.Add(cPos);
						}
					}
				}
			}
		}else if (selectedTool == 5){
			//HLightning
			int rowNumber = (int)toolAffectedTileCenter.y;
			// Tool 5 takes the whole row of the centre and tool 6 below its column, playable cells
			// only.
			toolAffectedTiles = new List<Vector2>();
			
			for (int i=0; i < boardDimension.x; i++){
				Vector2 cPos = new Vector2(i,rowNumber);
				if (GetTileStatus(cPos) != Status.NA){
					toolAffectedTiles.Add(cPos);
				}
			}
		}else if (selectedTool == 6){
			//VLightning
			int columnNumber = (int)toolAffectedTileCenter.x;
			toolAffectedTiles = new List<Vector2>();
			for (int i=0; i < boardDimension.y; i++){
				Vector2 cPos = new Vector2(columnNumber,i);
				if (GetTileStatus(cPos) != Status.NA){
					toolAffectedTiles.Add(cPos);
				}
			}
		}
	}

	/// <summary>
	/// The centre gets selector index 2, every other cell 1.
	/// </summary>
	void SelectAllAffectedTile(){
		foreach (Vector2 pos in toolAffectedTiles){
			int index = 1;
			if (pos == toolAffectedTileCenter){
				index = 2;
			}
			boardVisualizer.SetSelectorPos(pos,index);
		}
	}

	void DeselectAllAffectedTile(){
		foreach (Vector2 pos in toolAffectedTiles){
			boardVisualizer.DeselectPos(pos);
		}
	}

	/// <summary>
	/// Counts an open goal down; a goal already at zero is not found by GetGoalIndex, so nothing
	/// changes for it. Example: goalCount 1 with count 1 reaches 0, marks that goal done, and if
	/// every goal is at zero completes the stage.
	/// </summary>
	void UpdateGoal(int chipIndex, int count){
		int gIndex = GetGoalIndex (chipIndex);
		if (gIndex >= 0) {
			if (goalCount [gIndex] > 0) {
				goalCount [gIndex] -= count;

				if (goalCount [gIndex] == 0) {
					TriggerGoalDone (gIndex);
				}else{
					boardSoundController.PlaySound(SoundType.SCOREADD, boardVisualizer.GetGoalObject(gIndex));
				}

				boardVisualizer.UpdateGoalText (gIndex, goalCount [gIndex]);
				boardVisualizer.PlayGoalAnim (gIndex);
			}
			
			if (GoalCompleted ()) {
				print ("GoalCompleted");
				TriggerStageComplete ();
			}
		}
	}

	/// <summary>
	/// Ends the stage as lost: stops timers, hints and input, swaps in a clone board for the losing
	/// animation and opens the replay window five seconds later.
	/// </summary>
	public void TriggerStageTimeOut(){
		//Time Out
		print("Board Time is Up!!");
		stageCompleted = true;
		boardTimer.DisableNoMoveTimer ();
		boardTimer.PauseStageTimer();
		boardTimer.DisableTileHint ();
		boardTimer.DisableBoardShine ();
		
		//Stop The Board Updates;
		gameController.enabled = false;
		
		//Hinding Interaction
		boardVisualizer.ActivateButtonHider (true);
		boardVisualizer.CloneBoard (tileDatas);
		boardVisualizer.ShowCloneBoard ();
		boardVisualizer.HideBoard (false);
		boardVisualizer.LoseCloneBoard ();
		Invoke ("ShowReplayWindow", 5f);
	}

	void ShowReplayWindow(){
		boardVisualizer.ShowReplayWindow ();
	}

	/// <summary>
	/// Ends the stage as won. The invoke opens the upgrade scene after 15 seconds even without a
	/// press; CompleteWindowOKPressed cancels it when pressed first.
	/// </summary>
	void TriggerStageComplete(){
		//Stop The Board Updates;
		
		boardTimer.PauseStageTimer ();
		boardTimer.DisableBoardShine ();
		
		gameController.enabled = false;
		
		//Hinding Interaction
		boardVisualizer.ActivateButtonHider (true);
		boardVisualizer.PauseStageTimer();
		
		boardVisualizer.PlayPanelEndingAnim (!relaxed);
		
		Invoke ("CompleteWindowOKPressed", 15f);
		
		// Blocks further matches in GetAllMatch and keeps ResumeAllTimer from restarting the
		// timers.
		stageCompleted = true;
		StageCompleteTrigger trigger = GetComponentInChildren<StageCompleteTrigger>();
		trigger.TriggerStageComplete();
		GameManager.Instance.PlayBGM(stageCompleteMusic,false);
		BoardVisualizer.Instance.ForceCloseAllHint();
	}

	/// <summary>
	/// Shows the winning clone board animation and opens the complete window two seconds later.
	/// </summary>
	public void TriggerBoardShake(){
		boardVisualizer.CloneBoard (tileDatas);
		boardVisualizer.ShowCloneBoard();
		boardVisualizer.WinCloneBoard();
		boardVisualizer.HideBoard(false);
		Invoke ("TriggerShowCompleteWindow", 2f);
	}

	/// <summary>
	/// Stars come from the stage time against the board time rounded up: with 100 seconds the
	/// two-star limit is 65 and the three-star limit 40, so a stage time of 50 gives 2 stars and 30
	/// gives 3. The score gained in this stage and the bonus element are shown, the bonus is
	/// credited, and progress is saved with the next stage index.
	/// </summary>
	public void TriggerShowCompleteWindow(){
		int starCount = 0;
		int boardTime = 0;
		int score = 0;
		int bonusElementId = 0;
		int boardEleVal = 0;
		
		int roundedTime = (int)Mathf.Ceil (boardReader.GetBoardTime ());
		int twoStarTime = (int)Mathf.Ceil(0.65f*roundedTime);
		int threeStarTime = (int)Mathf.Ceil (0.40f*roundedTime);
		boardTime = boardTimer.GetStageTime ();
		starCount = 1;
		
		if (	boardTime < twoStarTime){
			starCount = 2;
			if (boardTime < threeStarTime){
				starCount = 3;
			}
		}
		score = (int)Mathf.Ceil (gameManager.score - prevScore);
		bonusElementId = boardReader.GetBonusElementId ();
		boardEleVal = boardReader.GetBonusElementCount ();
		boardVisualizer.ShowCompleteWindow (starCount, boardTime, score, bonusElementId, boardEleVal); 
		
		print ("Time Is :"+boardTime);
		
		UpdateElement (bonusElementId+50, boardEleVal);
		// Element totals from this stage, bonus included, replace the GameManager totals before
		// saving.
		gameManager.elements = elementCount;
		
		gameManager.stageIndex += 1;
		
		gameManager.SavePlayerData (gameManager.lastPlayer);
		
		gameManager.AddHighscore (gameManager.lastPlayer, gameManager.score);
	}

	void TriggerGoalDone(int goalIndex){
		GameObject doneVFXGoal = boardVisualizer.GetGoalObject (goalIndex);
		boardVisualizer.VisualizeGoalDone (goalIndex);
		print ("Goal Done!");
		boardSoundController.PlaySound (SoundType.GOALDONE, doneVFXGoal);
	}

	/// <summary>
	/// Chip ids below 50 map through chipElement and are scaled by chipValue; ids 50 and up name
	/// element id-50 directly, element 2 scaled by 1.4 when chip 17 is unlocked and element 3 when
	/// chip 18 is. Example: UpdateElement(53,1) with 18 unlocked adds 1.4 to element 3.
	/// </summary>
	void UpdateElement(int chipIndex, float count){
		float chipValueMult = count;
		int element = chipIndex;
		if (chipIndex < 50) {
						element = chipElement[chipIndex];

						if (chipIndex < chipValue.Length) {
								chipValueMult = count * chipValue[chipIndex];
						}
				} else {
						element = chipIndex-50;

						if (element == 2){

								if (gameManager.unlockedChip.Contains (17)) {
										chipValueMult = count * 1.4f;
								}

						}else if (element == 3) {
								if (gameManager.unlockedChip.Contains (18)) {
										chipValueMult = count * 1.4f;
								}
						}
				}

				// Negative elements are skipped, and so is 50, which the bubble id 100 maps to.
				if (element != 50 && element >= 0) {
						elementCount [element] += chipValueMult;
						boardVisualizer.UpdateElementText (element, elementCount [element]);
				}
		
		// The upgrade star and hint appear at most once per stage, the first time GameManager
		// reports an affordable upgrade.
		if (!starShowed){
			print ("Check If star showed");
			if (gameManager.hasEligibleUpgrade(elementCount)){
				boardVisualizer.ActivateHint(HintType.UpgradeAffordable,string.Empty);
				boardVisualizer.ActivateEligibleUpgradeStar ();
				if (gameStarted){
					boardVisualizer.ShowHints();
				}
				starShowed = true;
			}
		}
	}

	/// <summary>
	/// Returns an index into availableChips, not a chip id. With both fruit and flower chips
	/// present, a roll of 0..37 gives a flower for 35 to 37, 3 times in 38, and a fruit otherwise;
	/// with one kind or none, the index is uniform over all available chips.
	/// </summary>
	int GetRandomAvailableChipIdx(){
		int retVal = Random.Range(0, availableChips.Length);

		if (chipTypeNumber == 2){
			int chipId = 0;
			int chipType = Random.Range(0,38);

			if (chipType >=35){
				int idx = 0;
				if (flowerChips.Count > 1){
					idx = Random.Range(0,flowerChips.Count);
				}
				chipId = flowerChips[idx];
			}else{
				int idx = 0;
				if (fruitChips.Count > 1){
					idx = Random.Range(0,fruitChips.Count);
				}
				chipId = fruitChips[idx];
			}
			
			for (int i=0; i < availableChips.Length; i++){
				if (chipId == availableChips[i]){
					return i;
				}
			}
		}

		return retVal;
	}

	int GetGoalIndex(int chipIndex){
		// Every potion id counts toward the goal entry of 16.
		if (chipIndex == 17 || chipIndex == 18) {
						chipIndex = 16;
				}
		// Returns the first goal for this id that is still open, or -1.
		for (int i = 0; i < goal.Length; i++) {
			if (goal[i] == chipIndex && goalCount[i] > 0){
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// True when no goal count is above zero, which includes a stage with no goals.
	/// </summary>
	bool GoalCompleted(){
		for (int i = 0; i < goalCount.Length; i++) {
			if (goalCount[i] > 0){
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True when the two cells to the left are playable and hold the same chip id; pos.x &gt; 1
	/// keeps x-2 on the board. Statuses other than NA are not checked.
	/// </summary>
	bool HasLeftMatch(Vector2 pos){
		if (pos.x > 1){
			Vector2 posLeft = new Vector2 (pos.x - 1, pos.y);
			Status statLeft = GetTileStatus(posLeft);
			if (statLeft != Status.NA && GetTileChip(posLeft) == GetTileChip(pos)){
				Vector2 posLeftLeft = new Vector2 (pos.x-2,pos.y);
				Status statLeftLeft = GetTileStatus(posLeftLeft);
				if (statLeftLeft != Status.NA && GetTileChip(posLeftLeft) == GetTileChip(pos)){					
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Collects pos and the run leftward while ids match, stopping at another id, an NA cell or the
	/// left edge. Row ids A A A B at x 0..3 with pos at x 2 gives x 2, 1 and 0.
	/// </summary>
	List<Vector2> GetLeftMatch(Vector2 pos){
		List<Vector2> matchingPos = new List<Vector2>();
		
		if (HasLeftMatch(pos)){
			int cChipIndex = GetTileChip(pos);
			Vector2 cPos = pos;
			while (GetTileChip(cPos) == cChipIndex && GetTileStatus(cPos) != Status.NA){
				matchingPos.Add(cPos);
				cPos.x -= 1;
				if (cPos.x < 0){
					return matchingPos;
				}
			}
		}	
		return matchingPos;
	}

	/// <summary>
	/// Mirror of HasLeftMatch; pos.x &lt; width-2 keeps x+2 on the board.
	/// </summary>
	bool HasRightMatch(Vector2 pos){
		if (pos.x < boardDimension.x-2){
			Vector2 posRight = new Vector2 (pos.x + 1, pos.y);
			Status statRight = GetTileStatus(posRight);
			if (statRight != Status.NA && GetTileChip(posRight) == GetTileChip(pos)){
				Vector2 posRightRight = new Vector2 (pos.x+2,pos.y);
				Status statRightRight = GetTileStatus(posRightRight);
				if (statRightRight != Status.NA && GetTileChip(posRightRight) == GetTileChip(pos)){					
					return true;
				}
			}
		}
		return false;
	}

	List<Vector2> GetRightMatch(Vector2 pos){
		List<Vector2> matchingPos = new List<Vector2>();
		
		if (HasRightMatch(pos)){
			int cChipIndex = GetTileChip(pos);
			Vector2 cPos = pos;
			while (GetTileChip(cPos) == cChipIndex && GetTileStatus(cPos) != Status.NA){
				matchingPos.Add(cPos);
				cPos.x += 1;
				if (cPos.x >= boardDimension.x){
					return matchingPos;
				}
			}
		}	
		return matchingPos;
	}

	/// <summary>
	/// Same test upward, on the two rows above pos.
	/// </summary>
	bool HasUpMatch(Vector2 pos){
		if (pos.y > 1){
			Vector2 posUp = new Vector2 (pos.x, pos.y - 1);
			Status statUp = GetTileStatus(posUp);
			if (statUp != Status.NA && GetTileChip(posUp) == GetTileChip(pos)){
				Vector2 posUpUp = new Vector2 (pos.x,pos.y-2);
				Status statUpUp = GetTileStatus(posUpUp);
				if (statUpUp != Status.NA && GetTileChip(posUpUp) == GetTileChip(pos)){
					return true;
				}
			}
		}
		return false;
	}

	List<Vector2> GetUpMatch(Vector2 pos){
		List<Vector2> matchingPos = new List<Vector2>();
		
		if (HasUpMatch(pos)){
			int cChipIndex = GetTileChip(pos);
			Vector2 cPos = pos;
			while (GetTileChip(cPos) == cChipIndex && GetTileStatus(cPos) != Status.NA){
				matchingPos.Add(cPos);
				cPos.y -= 1;
				if (cPos.y < 0){
					return matchingPos;
				}
			}
		}	
		return matchingPos;
	}

	
	/// <summary>
	/// Same test downward; pos.y &lt; height-2 keeps y+2 on the board.
	/// </summary>
	bool HasDownMatch(Vector2 pos){
		if (pos.y < boardDimension.y-2){
			Vector2 posDown = new Vector2 (pos.x, pos.y + 1);
			Status statDown = GetTileStatus(posDown);
			if (statDown != Status.NA && GetTileChip(posDown) == GetTileChip(pos)){
				Vector2 posDownDown = new Vector2 (pos.x,pos.y+2);
				Status statDownDown = GetTileStatus(posDownDown);
				if (statDownDown != Status.NA && GetTileChip(posDownDown) == GetTileChip(pos)){
					return true;
				}
			}
		}
		return false;
	}

	List<Vector2> GetDownMatch(Vector2 pos){
		List<Vector2> matchingPos = new List<Vector2>();

		if (HasDownMatch(pos)){
			int cChipIndex = GetTileChip(pos);
			Vector2 cPos = pos;
			while (GetTileChip(cPos) == cChipIndex && GetTileStatus(cPos) != Status.NA){
				matchingPos.Add(cPos);
				
				cPos.y += 1;
				if (cPos.y >= boardDimension.y){
					return matchingPos;
				}
			}
		}
		return matchingPos;
	}

	/// <summary>
	/// True when pos is the middle of three equal ids in its column.
	/// </summary>
	bool HasVerticalMatch(Vector2 pos){
		if (pos.y > 0 && pos.y < boardDimension.y-1){
			Vector2 posDown = new Vector2 (pos.x, pos.y - 1);
			Status statDown = GetTileStatus(posDown);
			if (statDown != Status.NA && GetTileChip(posDown) == GetTileChip(pos)){
				Vector2 posUp = new Vector2 (pos.x,pos.y+1);
				Status statUp = GetTileStatus(posUp);
				if (statUp != Status.NA && GetTileChip(posUp) == GetTileChip(pos)){					
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns only the two neighbours; GetAllMatch adds pos itself.
	/// </summary>
	List<Vector2> GetVerticalMatch(Vector2 pos){
		List<Vector2> matchingPos = new List<Vector2>();
		
		if (HasVerticalMatch (pos)){
			Vector2 posUp = new Vector2 (pos.x,pos.y -1);
			Vector2 posDown = new Vector2 (pos.x, pos.y+1);
			matchingPos.Add(posUp);
			matchingPos.Add(posDown);
		}
		
		return matchingPos;
	}

	
	/// <summary>
	/// True when pos is the middle of three equal ids in its row.
	/// </summary>
	bool HasHorizontalMatch(Vector2 pos){
		if (pos.x > 0 && pos.x < boardDimension.x-1){
			Vector2 posLeft = new Vector2 (pos.x - 1, pos.y);
			Status statLeft = GetTileStatus(posLeft);
			if (statLeft != Status.NA && GetTileChip(posLeft) == GetTileChip(pos)){
				Vector2 posRight = new Vector2 (pos.x + 1,pos.y);
				Status statRight = GetTileStatus(posRight);
				if (statRight != Status.NA && GetTileChip(posRight) == GetTileChip(pos)){						
					return true;
				}
			}
		}
		return false;
	}
	
	List<Vector2> GetHorizontalMatch(Vector2 pos){
		List<Vector2> matchingPos = new List<Vector2>();
		
		if (HasHorizontalMatch (pos)){
			Vector2 posLeft = new Vector2 (pos.x-1,pos.y);
			Vector2 posRight = new Vector2 (pos.x+1, pos.y);
			matchingPos.Add(posLeft);
			matchingPos.Add(posRight);
		}
		return matchingPos;
	}

	public void CompleteWindowOKPressed(){
		// Cancelling the pending invoke keeps the scene from changing a second time.
		CancelInvoke ("CompleteWindowOKPressed");
		print ("OKPressed");
		GameObject cObject = GameObject.Find ("SceneChanger");
		SceneChanger cSceneChanger = cObject.GetComponent<SceneChanger>();
		cSceneChanger.ChangeToUpgradeScene ();
	}

	public void ResetGame(){
		GameObject cObject = GameObject.Find ("SceneChanger");
		SceneChanger cSceneChanger = cObject.GetComponent<SceneChanger>();
		cSceneChanger.ChangeToGameplayScene ();
	}

	public void MenuPressed(){
		MenuControl cMenu = GetComponentInChildren<MenuControl>();
		cMenu.ShowMenu();
	}


	/// <summary>
	/// Looks at the three cells to the right and counts bubbles plus chips equal to pos's; all
	/// three must be on the board and playable, and it returns true only when the count is 3. Ids
	/// A, A, B to the right count 2 and give false.
	/// </summary>
	public bool HasRightPossibleMove(Vector2 pos){
		int chipId = GetTileChip (pos);
		int potentialMatch = 0;
		int potentialBubble = 0;
		for (int i=1; i< 4; i++){
			Vector2 cPos = pos;
			cPos.x += i;

			if (cPos.x >= boardDimension.x){
				return false;
			}

			Status cStatus = GetTileStatus(cPos);
			if (cStatus == Status.NA){
				return false;
			}

			int cChipId = GetTileChip (cPos);

			if (IsBubble(cPos)){
				potentialBubble += 1;
			}else{
				if (cChipId == chipId){
					potentialMatch += 1;
				}
			}
		}

		if (potentialBubble + potentialMatch <= 2){
			return false;
		}

		return true;
	}

	/// <summary>
	/// Same scan on the three cells below, but true from a count of 2, so ids A, B, A below give
	/// true.
	/// </summary>
	public bool HasDownPossibleMove(Vector2 pos){
		int chipId = GetTileChip (pos);
		int potentialMatch = 0;
		int potentialBubble = 0;
		for (int i=1; i< 4; i++){
			Vector2 cPos = pos;
			cPos.y += i;
			
			if (cPos.y >= boardDimension.y){
				return false;
			}
			
			Status cStatus = GetTileStatus(cPos);
			if (cStatus == Status.NA){
				return false;
			}
			
			int cChipId = GetTileChip (cPos);
			if (IsBubble(cPos)){
				potentialBubble += 1;
			}else{
				if (cChipId == chipId){
					potentialMatch += 1;
				}
			}
		}
		
		if (potentialBubble + potentialMatch < 2){
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Tests whether swapping pos with its right neighbour cPos makes a line. After the swap,
	/// cPos's chip sits at pos and is compared with pos's column neighbours y±1 and y±2 and the two
	/// cells left of pos; pos's chip sits at cPos and is compared with cPos's column neighbours and
	/// the two cells right of it. The local names Left, Right and Up here stand for y-1, y+1 and
	/// x-1.
	/// </summary>
	public bool HasRightSwapPossibleMove(Vector2 pos){
		//Swap Right
		Vector2 cPos = pos;
		cPos.x += 1;
		if (cPos.x >= boardDimension.x){
			return false;
		}
		
		Status cStatus = GetTileStatus(cPos);
		if (cStatus == Status.NA){
			return false;
		}

		// A bubble neighbour, a chain on either cell or two equal chips rule the swap out.
		if (IsBubble (cPos)) {
						return false;
				}
		if (GetTileChain (pos) > 0) {
			return false;
		}

		if (GetTileChain (cPos) > 0) {
			return false;
		}
		
		int pChipId = GetTileChip (pos);
		int cChipId = GetTileChip (cPos);
		
		if (pChipId == cChipId){
			return false;
		}
		
		//poscurrentleft
		Vector2 cPosCurrentLeft = pos;
		cPosCurrentLeft.y -= 1;
		
		//posCurrentRight
		Vector2 cPosCurrentRight = pos;
		cPosCurrentRight.y += 1;
		
		//posCurrentLeftLeft
		Vector2 cPosCurrentLeftLeft = pos;
		cPosCurrentLeftLeft.y -= 2;
		
		//posCurrentRightRight
		Vector2 cPosCurrentRightRight = pos;
		cPosCurrentRightRight.y+=2;
		
		//posCurrentUp
		Vector2 cPosCurrentUp = pos;
		cPosCurrentUp.x-=1;
		
		//posCurrentUpUp
		Vector2 cPosCurrentUpUp = pos;
		cPosCurrentUpUp.x-=2;
		
		// Off-board or NA neighbours stay -1, which no chip id equals.
		int cPosCurrentLeftChip = -1;
		int cPosCurrentRightChip = -1;
		int cPosCurrentLeftLeftChip = -1;
		int cPosCurrentRightRightChip = -1;
		int cPosCurrentUpChip = -1;
		int cPosCurrentUpUpChip = -1;
		
		if (cPosCurrentLeft.y >=0 && GetTileStatus(cPosCurrentLeft)!= Status.NA){
			cPosCurrentLeftChip = GetTileChip(cPosCurrentLeft);
		}
		
		if (cPosCurrentLeftLeft.y >= 0 && GetTileStatus(cPosCurrentLeftLeft) != Status.NA){
			cPosCurrentLeftLeftChip = GetTileChip(cPosCurrentLeftLeft);
		}
		
		if (cPosCurrentRight.y < boardDimension.y && GetTileStatus(cPosCurrentRight) != Status.NA){
			cPosCurrentRightChip = GetTileChip(cPosCurrentRight);
		}
		
		if (cPosCurrentRightRight.y < boardDimension.y && GetTileStatus(cPosCurrentRightRight) != Status.NA){
			cPosCurrentRightRightChip = GetTileChip(cPosCurrentRightRight);
		}
		
		if (cPosCurrentUp.x >= 0 && GetTileStatus(cPosCurrentUp) != Status.NA){
			cPosCurrentUpChip = GetTileChip (cPosCurrentUp);
		}
		
		if (cPosCurrentUpUp.x >= 0 && GetTileStatus(cPosCurrentUpUp) != Status.NA){
			cPosCurrentUpUpChip = GetTileChip(cPosCurrentUpUp);
		}
		
		// cPos's chip moved to pos: column lines above-above, above-below or below-below.
		if (cChipId == cPosCurrentLeftChip){
			if (cChipId == cPosCurrentLeftLeftChip){
				return true;
			}
			
			if (cChipId == cPosCurrentRightChip){
				return true;
			}
		}else{
			if (cChipId == cPosCurrentRightChip && cChipId == cPosCurrentRightRightChip){
				return true;
			}
		}
		
		// Or a row line with the two cells left of pos.
		if (cChipId == cPosCurrentUpChip && cChipId == cPosCurrentUpUpChip){
			return true;
		}
		
		//Poslastup
		Vector2 cPosLastUp = cPos;
		cPosLastUp.y-=1;
		
		//posLastDown
		Vector2 cPosLastDown = cPos;
		cPosLastDown.y+=1;
			
			//posLastUpUp
			Vector2 cPosLastUpUp = cPos;
		cPosLastUpUp.y-=2;
			
			//posLstDownDown
			Vector2 cPosLastDownDown = cPos;
		cPosLastDownDown.y+=2;
			
			//posLastRight
			Vector2 cPosLastRight = cPos;
		cPosLastRight.x += 1;
			
			//posLastRightRight
			Vector2 cPosLastRightRight = cPos;
		cPosLastRightRight.x+=2;
			
			int cPosLastUpChip = -1;
		int cPosLastDownChip = -1;
		int cPosLastUpUpChip = -1;
		int cPosLastDownDownChip = -1;
		int cPosLastRightChip = -1;
		int cPosLastRightRightChip = -1;
		
		if (cPosLastUp.y >=0 && GetTileStatus(cPosLastUp) != Status.NA){
			cPosLastUpChip = GetTileChip(cPosLastUp);
		}
		
		if (cPosLastUpUp.y >=0 && GetTileStatus(cPosLastUpUp) != Status.NA){
			cPosLastUpUpChip = GetTileChip(cPosLastUpUp);
		}
		
		if (cPosLastDown.y < boardDimension.y && GetTileStatus(cPosLastDown) != Status.NA){
			cPosLastDownChip = GetTileChip(cPosLastDown);
		}
		
		if (cPosLastDownDown.y < boardDimension.y && GetTileStatus(cPosLastDownDown) != Status.NA){
			cPosLastDownDownChip = GetTileChip(cPosLastDownDown);
		}
		
		if (cPosLastRight.x < boardDimension.x && GetTileStatus(cPosLastRight) != Status.NA){
			cPosLastRightChip = GetTileChip(cPosLastRight);
		}
		
		if (cPosLastRightRight.x < boardDimension.x && GetTileStatus(cPosLastRightRight) != Status.NA){
			cPosLastRightRightChip = GetTileChip (cPosLastRightRight);
		}
		
		// pos's chip moved to cPos: the same column checks around cPos, then the two cells to its
		// right.
		if (pChipId == cPosLastUpChip){
			if (pChipId == cPosLastUpUpChip){
				return true;
			}
			
			if (pChipId == cPosLastDownChip){
				return true;
			}
		}else{
			if (pChipId == cPosLastDownChip && pChipId == cPosLastDownDownChip){
				return true;
			}
		}
		if (pChipId == cPosLastRightChip && pChipId == cPosLastRightRightChip){
			return true;
		}
		
		return false;
	}

		
	/// <summary>
	/// Same test for swapping pos with the cell below: each moved chip is checked along its row and
	/// in the column beyond the pair, upward for pos's new chip and downward for cPos's.
	/// </summary>
	public bool HasDownSwapPossibleMove(Vector2 pos){
		//Swap Down
		Vector2 cPos = pos;
		cPos.y += 1;
		if (cPos.y >= boardDimension.y){
			return false;
		}

		Status cStatus = GetTileStatus(cPos);
		if (cStatus == Status.NA){
			return false;
		}

		if (IsBubble (cPos)) {
						return false;
				}

		if (GetTileChain (pos) > 0) {
			return false;
		}
		
		if (GetTileChain (cPos) > 0) {
			return false;
		}
		
		int pChipId = GetTileChip (pos);
		int cChipId = GetTileChip (cPos);

		if (pChipId == cChipId){
			return false;
		}

		//possleftcurrent
		Vector2 cPosCurrentLeft = pos;
		cPosCurrentLeft.x-=1;
		
		
		//posrightcurent
		Vector2 cPosCurrentRight = pos;
		cPosCurrentRight.x+=1;
		
		//poscurrentleftleft
		Vector2 cPosCurrentLeftLeft = pos;
		cPosCurrentLeftLeft.x-=2;
		
		//poscurrentRightRight
		Vector2 cPosCurrentRightRight = pos;
		cPosCurrentRightRight.x+=2;
		
		
		
		//posCurrentUp
		Vector2 cPosCurrentUp = pos;
		cPosCurrentUp.y-=1;
		
		//posCurrentUpUp
		Vector2 cPosCurrentUpUp = pos;
		cPosCurrentUpUp.y-=2;
		
		int cPosCurrentLeftChip = -1;
		int cPosCurrentRightChip = -1;
		int cPosCurrentLeftLeftChip = -1;
		int cPosCurrentRightRightChip = -1;
		int cPosCurrentUpChip = -1;
		int cPosCurrentUpUpChip = -1;
		
		if (cPosCurrentLeft.x >=0 && GetTileStatus(cPosCurrentLeft)!= Status.NA){
			cPosCurrentLeftChip = GetTileChip(cPosCurrentLeft);
		}
		
		if (cPosCurrentLeftLeft.x >= 0 && GetTileStatus(cPosCurrentLeftLeft) != Status.NA){
			cPosCurrentLeftLeftChip = GetTileChip(cPosCurrentLeftLeft);
		}
		
		if (cPosCurrentRight.x < boardDimension.x && GetTileStatus(cPosCurrentRight) != Status.NA){
			cPosCurrentRightChip = GetTileChip(cPosCurrentRight);
		}
		
		if (cPosCurrentRightRight.x < boardDimension.x && GetTileStatus(cPosCurrentRightRight) != Status.NA){
			cPosCurrentRightRightChip = GetTileChip(cPosCurrentRightRight);
		}
		
		if (cPosCurrentUp.y >=0 && GetTileStatus(cPosCurrentUp) != Status.NA){
			cPosCurrentUpChip = GetTileChip(cPosCurrentUp);
		}
		
		if (cPosCurrentUpUp.y >=0 && GetTileStatus(cPosCurrentUpUp) != Status.NA){
			cPosCurrentUpUpChip = GetTileChip(cPosCurrentUpUp);
		}
		
		if (cChipId == cPosCurrentLeftChip){
			if (cChipId == cPosCurrentLeftLeftChip){
				return true;
			}

			if (cChipId == cPosCurrentRightChip){
				return true;
			}
		}else{
			if (cChipId == cPosCurrentRightChip && cChipId == cPosCurrentRightRightChip){
				return true;
			}
		}

		if (cChipId == cPosCurrentUpChip && cChipId == cPosCurrentUpUpChip){
			return true;
		}
		
		//possleftlast
		Vector2 cPosLastLeft = cPos;
		cPosLastLeft.x-=1;
		
		//posrightLast
		Vector2 cPosLastRight = cPos;
		cPosLastRight.x+=1;
		
		//poslastleftleft
		Vector2 cPosLastLeftLeft = cPos;
		cPosLastLeftLeft.x-=2;
		
		//poslastRightRight
		Vector2 cPosLastRightRight = cPos;
		cPosLastRightRight.x+=2;
		
		
		
		//posLastDown
		Vector2 cPosLastDown = cPos;
		cPosLastDown.y+=1;
		
		//posLastDownDown
		Vector2 cPosLastDownDown = cPos;
		cPosLastDownDown.y+=2;
		
		int cPosLastLeftChip = -1;
		int cPosLastRightChip = -1;
		int cPosLastLeftLeftChip = -1;
		int cPosLastRightRightChip = -1;
		int cPosLastDownChip = -1;
		int cPosLastDownDownChip = -1;
		
		if (cPosLastLeft.x >=0 && GetTileStatus(cPosLastLeft)!= Status.NA){
			cPosLastLeftChip = GetTileChip(cPosLastLeft);
		}
		
		if (cPosLastLeftLeft.x >= 0 && GetTileStatus(cPosLastLeftLeft) != Status.NA){
			cPosLastLeftLeftChip = GetTileChip(cPosLastLeftLeft);
		}
		
		if (cPosLastRight.x < boardDimension.x && GetTileStatus(cPosLastRight) != Status.NA){
			cPosLastRightChip = GetTileChip(cPosLastRight);
		}
		
		if (cPosLastRightRight.x < boardDimension.x && GetTileStatus(cPosLastRightRight) != Status.NA){
			cPosLastRightRightChip = GetTileChip(cPosLastRightRight);
		}
		
		if (cPosLastDown.y < boardDimension.y && GetTileStatus(cPosLastDown) != Status.NA){
			cPosLastDownChip = GetTileChip(cPosLastDown);
		}
		
		if (cPosLastDownDown.y < boardDimension.y && GetTileStatus(cPosLastDownDown) != Status.NA){
			cPosLastDownDownChip = GetTileChip(cPosLastDownDown);
		}
		
		if (pChipId == cPosLastLeftChip){
			if (pChipId == cPosLastLeftLeftChip){
				return true;
			}
			
			if (pChipId == cPosLastRightChip){
				return true;
			}
		}else{
			if (pChipId == cPosLastRightChip && pChipId == cPosLastRightRightChip){
				return true;
			}
		}
		
		if (pChipId == cPosLastDownChip && pChipId == cPosLastDownDownChip){
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// True only when no shuffle is running and every playable cell is READY.
	/// </summary>
	public bool AllowShuffle(){
		if (checkingShuffle){
			return false;
		}

		if (shuffled){
			return false;
		}

		checkingShuffle = true;
		for (int i=0; i< boardDimension.y; i++){
			for (int j=0; j < boardDimension.x; j++){
				Vector2 cPos = new Vector2(j,i);
				Status cStatus = GetTileStatus(cPos);
				if (cStatus != Status.NA){
					if (cStatus != Status.READY){
						checkingShuffle = false;
						return false;
					}
				}
			}
		}

		checkingShuffle = false;
		return true;
	}

	/// <summary>
	/// True only when no tool is affordable, no shuffle check is running, no bubble is on the
	/// board, every playable cell is READY and none has a line or a one-swap line in reach. Any
	/// false means the player can still act or the board is still busy.
	/// </summary>
	public bool IsNoMoreMove(){
		if (HasTool()){
			return false;
		}

		if (checkingShuffle){
			return false;
		}
		for (int i=0; i< boardDimension.y; i++){
			for (int j=0; j < boardDimension.x; j++){
				Vector2 cPos = new Vector2(j,i);
				Status cStatus = GetTileStatus(cPos);

				if (IsBubble(cPos)){
					return false;
				}

				if (cStatus != Status.NA){

					print (cPos);
					if (cStatus != Status.READY){
						return false;
					}

					print ("Right");
					if (HasRightPossibleMove(cPos)){
						return false;
					}

					print ("Down");
					if (HasDownPossibleMove(cPos)){
						return false;
					}

					print ("RightSwap");
					if (HasRightSwapPossibleMove(cPos)){
						return false;
					}

					print ("DownSwap");
					if (HasDownSwapPossibleMove(cPos)){
						return false;
					}


				}
			}
		}

		//shuffle
		return true;
	}

	/// <summary>
	/// Shuffle variant that keeps each chip's id and permutes the objects: entries are swapped at
	/// random, then any entry forming a line to the left or above is swapped with a right or lower
	/// neighbour of another id, or a random entry, until GetInvalidSwap finds none.
	/// </summary>
	public void ShuffleBoard2(){
		print ("Entering shuffle function");
		if (!shuffled) {
						print ("Shuffling");
						shuffled = true;

						shuffleDatas = new List<ShuffleData>();
			for (int i=0; i< boardDimension.y; i++) {
				for (int j=0; j < boardDimension.x; j++) {
					Vector2 cPos = new Vector2 (j, i);
					Status cStatus = GetTileStatus (cPos);
					if (cStatus != Status.NA && !IsPotion(cPos)) {
						ShuffleData cShudat = new ShuffleData ();
						cShudat.pos = cPos;
						cShudat.suffledPos = cPos;
						cShudat.suffledObj = GetTileChipObj (cPos);
						cShudat.suffledChip = GetTileChip (cPos);

												shuffleDatas.Insert (shuffleDatas.Count, cShudat);
						SetTileStatus (cPos, Status.SHUFFLING);
					}
				}
			}
			
							print ("Shuffling");
			for (int i=0; i< shuffleDatas.Count; i++) {
				int randomFactor = Random.Range(i,shuffleDatas.Count);

				if (!IsSwapped(i)){

					if (i > shuffleDatas.Count-3){
						randomFactor = Random.Range(0,shuffleDatas.Count);
					}

					SwapShuffledChip(i,randomFactor);
				}

				Vector2 medPos = shuffleDatas[i].pos;
				while (HasShuffledLeftMatch(medPos) || HasShuffledUpMatch(medPos)){
					int currentChip = shuffleDatas[i].suffledChip;

					Vector2 rightPos = medPos;
					rightPos.x+=1;

					Vector2 downPos = medPos;
					downPos.y+=1;

					int rightIndex = GetShuffleIndex(rightPos);
					int downIndex = GetShuffleIndex(downPos);

					bool passed = false;
					if (rightIndex != -1){
						if (shuffleDatas[rightIndex].suffledChip != currentChip){
							SwapShuffledChip(i,rightIndex);
							passed = true;
						}else if (downIndex != -1 && shuffleDatas[downIndex].suffledChip != currentChip){
							SwapShuffledChip(i,downIndex);
							passed = true;
						}
					}

					if (!passed){
						int newRand = Random.Range(i,shuffleDatas.Count);
						if (i > shuffleDatas.Count-3){
							newRand = Random.Range(0,shuffleDatas.Count);
						}

						SwapShuffledChip(i,newRand);
					}

				}
			}
			
							print ("Checking Invalid");
			while (GetInvalidSwap() != -1){
				int invalidIndex = GetInvalidSwap();
				
				Vector2 invalidPos = shuffleDatas[invalidIndex].pos;
				int invalidChip = shuffleDatas[invalidIndex].suffledChip;
				Vector2 rightPos = invalidPos;
				rightPos.x+=1;
				
				Vector2 downPos = invalidPos;
				downPos.y+=1;

				int rightIndex = GetShuffleIndex(rightPos);
				int downIndex = GetShuffleIndex(downPos);

				bool passed = false;
				if (rightIndex != -1){
					if (shuffleDatas[rightIndex].suffledChip != invalidChip){
						SwapShuffledChip(invalidIndex,rightIndex);
						passed = true;
					}else if (downIndex != -1 && shuffleDatas[downIndex].suffledChip != invalidChip){
						SwapShuffledChip(invalidIndex,downIndex);
						passed = true;
					}
				}

				if (!passed){
					int newRand = Random.Range(0,shuffleDatas.Count);
					SwapShuffledChip(invalidIndex,newRand);
				}
			}

			print ("Start Shuffling");
			StartShuffle();
				}
	}

	/// <summary>
	/// Gives every playable non-potion cell a new random chip id while reusing the existing
	/// objects, then animates them into place. Spiders and webs are cleared first, and every
	/// included cell becomes SHUFFLING.
	/// </summary>
	public void ShuffleBoard(){
		if (!shuffled) {
			shuffled = true;

			//Kill The Spider
			for (int i=0; i < spiderTrans.Count; i++){
				SpiderController cSpider = spiderTrans[i].GetComponent<SpiderController>();
				cSpider.Kill();
				UpdateElement(54,1);
			}

			//Remove web
			for (int i=0; i < boardDimension.x; i++) {
				for (int j=0; j < boardDimension.y; j++) {
					Vector2 cPos = new Vector2(i,j);
					if (GetTileWebbed(cPos)){
						EraseWeb(cPos);
					}
				}
			}

			List<int> availableChipList = new List<int>();
			List<List<Vector2>> availableChipListPos = new List<List<Vector2>>();
			List<Vector2> bubblePosition = new List<Vector2>();

			for (int i=0; i < availableChips.Length; i++){
				availableChipList.Add(availableChips[i]);
			}

			shuffleDatas = new List<ShuffleData>();
			for (int i=0; i< boardDimension.y; i++) {
				for (int j=0; j < boardDimension.x; j++) {
					Vector2 cPos = new Vector2 (j, i);
					Status cStatus = GetTileStatus (cPos);
					if (cStatus != Status.NA && !IsPotion(cPos)) {
						ShuffleData cShudat = new ShuffleData ();
						cShudat.pos = cPos;
						cShudat.suffledPos = cPos;
						cShudat.suffledObj = GetTileChipObj (cPos);
						cShudat.suffledChip = GetTileChip (cPos);

						if (IsBubble(cPos)){
							bubblePosition.Add(cPos);
						}
						shuffleDatas.Insert (shuffleDatas.Count, cShudat);

						SetTileStatus (cPos, Status.SHUFFLING);
					}
				}
			}

			// Each bubble is moved, by swapping entries, to a random unchained non-bubble cell, a
			// different one for each bubble.
			if (bubblePosition.Count > 0){
				List<Vector2> bubbleFartherPos = new List<Vector2>();
				for (int i=0; i < bubblePosition.Count; i++){
					int idx = Random.Range(0,shuffleDatas.Count);
					Vector2 cPosA = shuffleDatas[idx].suffledPos;
					while (bubblePosition.Contains(cPosA) || bubbleFartherPos.Contains(cPosA) || GetTileChain(cPosA) > 0){
						idx = Random.Range(0,shuffleDatas.Count);
						cPosA = shuffleDatas[idx].suffledPos;

					}
					bubbleFartherPos.Add(cPosA);
				}

				for (int i=0; i < bubblePosition.Count; i++){
					int idx = GetShuffleIndex(bubblePosition[i]);
					int idx2 = GetShuffleIndex(bubbleFartherPos[i]);
					SwapShuffledChip(idx,idx2);
				}
			}

			// availableChipListPos[k] lists the cells that now hold availableChips[k]; their
			// objects can be reused for that id without recolouring.
			for (int i=0; i < availableChipList.Count; i++){
				availableChipListPos.Add(new List<Vector2>());
			}

			foreach (ShuffleData cShuf in shuffleDatas){
				Vector2 cPos = cShuf.suffledPos;
				int pChipId = GetTileChip (cPos);

				if (availableChipList.Contains(pChipId)){
					int idx = availableChipList.IndexOf(pChipId);
					availableChipListPos[idx].Add(cPos);
				}
			}

			// Each non-bubble entry gets a random id, advanced through availableChips until no
			// line forms to the left or above with the ids already planned.
			for (int i=0; i < shuffleDatas.Count; i++){
				if (!IsBubble(shuffleDatas[i].suffledPos)){
					Vector2 currentPos = shuffleDatas[i].pos;
					int rndIdx = GetRandomAvailableChipIdx();
					int rndChipId = availableChips[rndIdx];

					shuffleDatas[i].suffledChip = rndChipId;
					while (HasShuffledLeftMatch(currentPos) || HasShuffledUpMatch(currentPos)){
						rndIdx = GetNextChip(rndIdx);
						
						rndChipId = availableChips[rndIdx];
						shuffleDatas[i].suffledChip = rndChipId;
					}
				}
			}

			// Each entry takes the object of a cell that holds its new id; when none is left the
			// id is marked as -id-1, so 3 becomes -4 and 0 becomes -1.
			for (int i=0; i < shuffleDatas.Count; i++){
				if (!IsBubble(shuffleDatas[i].suffledPos)){
					int pChipId = shuffleDatas[i].suffledChip;

					int idx = availableChipList.IndexOf(pChipId);
					
					if (availableChipListPos[idx].Count > 0){
						int rndIdx = Random.Range(0,availableChipListPos[idx].Count);
						Vector2 newPos = availableChipListPos[idx][rndIdx];
						shuffleDatas[i].suffledPos = newPos;
						shuffleDatas[i].suffledObj = GetTileChipObj(newPos);
						availableChipListPos[idx].Remove(newPos);
					}else{
						int newPChipId = pChipId*-1-1;
						shuffleDatas[i].suffledChip = newPChipId;
					}
				}
			}

			// Objects not yet used go to the marked entries, whose ids are decoded again;
			// StartShuffle recolours these because their source id differs.
			List<Vector2> emptyShuffleList = new List<Vector2>();
			for (int i=0; i <availableChipListPos.Count; i++){
				if (availableChipListPos[i].Count > 0){
					for (int j=0;j < availableChipListPos[i].Count; j++){
						emptyShuffleList.Add(availableChipListPos[i][j]);
					}
				}
			}
			int count = 0;
			if (emptyShuffleList.Count > 0){
				for (int i=0; i < shuffleDatas.Count; i++){
					int pChipId = shuffleDatas[i].suffledChip;

					if (pChipId < 0){
						count += 1;

						pChipId = pChipId*-1-1;
						shuffleDatas[i].suffledChip = pChipId;

						//signal random index
						int idx = Random.Range(0,emptyShuffleList.Count);
						
						//random newpos
						Vector2 newPos = emptyShuffleList[idx];

						shuffleDatas[i].suffledPos = newPos;
						shuffleDatas[i].suffledObj = GetTileChipObj(newPos);
						
						//delete
						emptyShuffleList.Remove(newPos);
					}
				}
			}

			StartShuffle();

		}
	}

	/// <summary>
	/// Variant that animates only entries whose source cell differs and counts the others as
	/// already reported.
	/// </summary>
	void StartShuffle2(){
		reportedShuffle = 0;
		for (int i=0; i < shuffleDatas.Count; i++){
			Vector2 pos = shuffleDatas[i].pos;
			Vector2 spos = shuffleDatas[i].suffledPos;
			if (pos != spos) {
				GameObject trans = shuffleDatas[i].suffledObj;
				TileAnim transAnim = trans.GetComponent<TileAnim>();
				transAnim.Shuffle(pos);
			} else {
					reportedShuffle +=1;
				}
		}
		print ("Reported Shuffle : " + reportedShuffle);
	}

	/// <summary>
	/// Every entry animates, even one that stays in place, so ReportShuffle gets one report per
	/// entry. A chip whose planned id differs from its source cell's current id is given the new
	/// sprite.
	/// </summary>
	void StartShuffle(){
		reportedShuffle = 0;
		for (int i=0; i < shuffleDatas.Count; i++){
			GameObject transToBeMoved = shuffleDatas[i].suffledObj;
			TileAnim transTbmAnim = transToBeMoved.GetComponent<TileAnim>();
			Vector2 shufflePos = shuffleDatas[i].suffledPos;
			Vector2 origPos = shuffleDatas[i].pos;
			int suffledChip = shuffleDatas[i].suffledChip;
			int origChip = GetTileChip(shufflePos);

			if (suffledChip != origChip){
				transTbmAnim.SetTargetChip(boardVisualizer.GetChipSprite(suffledChip));
			}
			boardVisualizer.ReparentChip(transToBeMoved);
			transTbmAnim.Shuffle(origPos);
		}
		print ("Reported Shuffle : " + reportedShuffle);
	}

	/// <summary>
	/// Writes the planned objects and ids into the grid and marks the cells READY. If the new board
	/// still has no move, the flag is lowered and another shuffle starts when allowed.
	/// </summary>
	void ApplyShuffle(){
		print ("Apply Shuffle");
		for (int i=0; i < shuffleDatas.Count; i++){
			Vector2 pos = shuffleDatas[i].pos;
			GameObject trans = shuffleDatas[i].suffledObj;
			int chipId = shuffleDatas[i].suffledChip;
			SetTileChipObj(pos,trans);
			SetTileChip(pos,chipId);
			SetTileStatus(pos,Status.READY);
		}
		reportedShuffle = 0;

		shuffleDatas = new List<ShuffleData>();
		if (IsNoMoreMove()){
			print ("Shuffle Again");
			shuffled = false;

			if (AllowShuffle()){
				ShuffleBoard();
			}
		}else{
			shuffled = false;

			print ("Finish Shuffle");
		}

		print ("End of Apply Function");
	}

	/// <summary>
	/// Index of the first entry whose planned id forms a line to the left or above, or -1.
	/// </summary>
	int GetInvalidSwap(){
		for (int i=0; i < shuffleDatas.Count; i++){
			Vector2 currentPos = shuffleDatas[i].pos;
			if (HasShuffledLeftMatch(currentPos) || HasShuffledUpMatch(currentPos)){
				return i;
			}

		}
		return -1;
	}

	/// <summary>
	/// Exchanges the source cell, object and id of two entries; their receiving cells stay fixed.
	/// </summary>
	void SwapShuffledChip(int idx1, int idx2){
		Vector2 idx1spos = shuffleDatas[idx1].suffledPos;
		Vector2 idx2spos = shuffleDatas[idx2].suffledPos;
		GameObject idx1obj = shuffleDatas[idx1].suffledObj;
		GameObject idx2obj = shuffleDatas[idx2].suffledObj;

		int idx1chip = shuffleDatas[idx1].suffledChip;
		int idx2chip = shuffleDatas[idx2].suffledChip;

		shuffleDatas[idx1].suffledPos = idx2spos;
		shuffleDatas[idx2].suffledPos = idx1spos;

		shuffleDatas[idx1].suffledObj = idx2obj;
		shuffleDatas[idx2].suffledObj = idx1obj;

		shuffleDatas[idx1].suffledChip = idx2chip;
		shuffleDatas[idx2].suffledChip = idx1chip;
	}

	/// <summary>
	/// True when energy covers the cheapest cost in toolEnergy, locked tools included. Costs 40, 25
	/// and 60 with maxEnergy 200 give a minimum of 50, so energy 49 gives false.
	/// </summary>
	bool HasTool(){
		float minEnergy = maxEnergy;

		for (int i=0; i < toolEnergy.Length; i++){
			float cEnergy = toolEnergy[i]/100*maxEnergy;
			if (cEnergy < minEnergy){
				minEnergy = cEnergy;
			}
		}

		if (energy < minEnergy){
			return false;
		}

		return true;
	}

	/// <summary>
	/// True when the entry's source cell differs from its own cell.
	/// </summary>
	bool IsSwapped(int index){
		Vector2 origPos = shuffleDatas[index].pos;
		Vector2 shufPos = shuffleDatas[index].suffledPos;
		if (origPos == shufPos){
			return false;
		}
		return true;
	}

	/// <summary>
	/// A column may shake only when every playable cell in it is READY, so nothing shakes while
	/// chips still fall or match there.
	/// </summary>
	bool ColumnShakable(float columnNumber){
		for (int i=0; i < boardDimension.y; i++){
			Vector2 cPos = new Vector2 (columnNumber,i);
			Status cStatus = GetTileStatus (cPos);
			if (cStatus != Status.NA) {
				if (cStatus != Status.READY){
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Shakes the chains and chips of a settled column, then checks the whole board, which is where
	/// lines made by falling chips are found.
	/// </summary>
	void ShakeColumn(float columnNumber){
		if (ColumnShakable (columnNumber)) {
			List<Vector2> cPosList = new List<Vector2>();
			for (int i = 0; i < boardDimension.y; i++) {
				Vector2 cPos = new Vector2 (columnNumber, i);
				Status cStatus = GetTileStatus (cPos);
				if (cStatus != Status.NA) {
					cPosList.Add (cPos);
				}
			}

			foreach (Vector2 cPos in cPosList) {
				GameObject cObj = GetTileChipObj (cPos);
				int cChain = GetTileChain(cPos);
				for (int i=1; i <= cChain; i++){
					Transform cChainObj = boardVisualizer.GetChain(cPos,i);
					TileAnim cAnim = cChainObj.GetComponent<TileAnim>();
					cAnim.Shake(cPos);
				}

				if (GetTileChipObj(cPos)){
					TileAnim cObjAnim = cObj.GetComponent<TileAnim>();
					cObjAnim.Shake (cPos);
				}
			}

			CheckBoardMatch();
		}
	}

	Vector2 GetShuffledPos(int index){
		return shuffleDatas [index].pos;
	}

	/// <summary>
	/// Index of the entry whose receiving cell is pos, or -1.
	/// </summary>
	int GetShuffleIndex(Vector2 pos){
		for (int i=0; i < shuffleDatas.Count; i++){
			if (shuffleDatas[i].pos == pos){
				return i;
			}
		}
		return -1;
	}

	int GetShuffleSIndex(Vector2 sPos){
		for (int i=0; i < shuffleDatas.Count; i++){
			if (shuffleDatas[i].suffledPos == sPos){
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Planned id for cells in the shuffle, current id for cells outside it such as potions.
	/// </summary>
	int GetShuffledChip(Vector2 pos){
			for (int i=0; i < shuffleDatas.Count; i++){
				ShuffleData cShuf = shuffleDatas[i];
				Vector2 cPos = cShuf.pos;
				if (pos == cPos){
					return cShuf.suffledChip;
				}
			}
		return GetTileChip (pos);
	}

	/// <summary>
	/// HasLeftMatch read against planned ids, so shuffle placement can reject lines before anything
	/// moves.
	/// </summary>
	bool HasShuffledLeftMatch(Vector2 pos){
		if (pos.x > 1){
			Vector2 posLeft = new Vector2 (pos.x - 1, pos.y);
			Status statLeft = GetTileStatus(posLeft);
			if (statLeft != Status.NA && GetShuffledChip(posLeft) == GetShuffledChip(pos)){
				Vector2 posLeftLeft = new Vector2 (pos.x-2,pos.y);
				Status statLeftLeft = GetTileStatus(posLeftLeft);
				if (statLeftLeft != Status.NA && GetShuffledChip(posLeftLeft) == GetShuffledChip(pos)){					
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// HasUpMatch read against planned ids.
	/// </summary>
	bool HasShuffledUpMatch(Vector2 pos){
		if (pos.y > 1){
			Vector2 posUp = new Vector2 (pos.x, pos.y - 1);
			Status statUp = GetTileStatus(posUp);
			if (statUp != Status.NA && GetShuffledChip(posUp) == GetShuffledChip(pos)){
				Vector2 posUpUp = new Vector2 (pos.x,pos.y-2);
				Status statUpUp = GetTileStatus(posUpUp);
				if (statUpUp != Status.NA && GetShuffledChip(posUpUp) == GetShuffledChip(pos)){					
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Only free READY chips qualify; the result is (x, y, z) with z 3 for a right swap and 1 for a
	/// down swap, or (-1,-1,-1) when the row has none.
	/// </summary>
	Vector3 GetMatchHint(int row){
		Vector3 ret = new Vector3(-1,-1,-1);
		for (int i=0; i < boardDimension.x; i++){
			// The scan runs across x along the row. A right-swap hint
			// stops the scan at once, while a down-swap hint can be replaced by a later one.
			Vector2 cPos = new Vector2(i,row);
			Status cStatus = GetTileStatus(cPos);
			if (cStatus == Status.READY){
				if (GetTileChain(cPos) == 0){
					if (!GetTileWebbed(cPos)){
						if (!IsPotion(cPos)){
							if (!IsBubble(cPos)){
								if (HasRightSwapPossibleMove(cPos)){
									ret.x = cPos.x;
									ret.y = cPos.y;
									ret.z = 3;
									break;
								}else if (HasDownSwapPossibleMove(cPos)){
									ret.x = cPos.x;
									ret.y = cPos.y;
									ret.z = 1;
								}
							}
						}
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Visits rows in a randomly mixed order and hints the first row whose partner cell is also
	/// READY; nothing is hinted during a shuffle.
	/// </summary>
	public void TriggerMatchHint(){
		if (!shuffled){
			List<int> rowVisited = new List<int> ();
			for (int i=0; i < boardDimension.y;i++){
				rowVisited.Add(i);
			}
			
			// Each row index is exchanged with a random one, which mixes the visiting order.
			for (int i=0; i< rowVisited.Count; i++){
				int ran = Random.Range(0,(int)boardDimension.y);
				if (ran != i ){
					int temp = rowVisited[ran];
					rowVisited[ran] = rowVisited[i];
					rowVisited[i] = temp;
				}
			}
			
			Vector3 toBeHinted = new Vector3(-1,-1,-1);
			for (int i=0; i < rowVisited.Count; i++){
				Vector3 cHint = GetMatchHint(rowVisited[i]);
				
				if (cHint != new Vector3(-1,-1,-1)){
					Vector2 otherCHint;
					if (cHint.z == 3){
						otherCHint = new Vector2(cHint.x+1 , cHint.y);
					}else{
						otherCHint = new Vector2(cHint.x , cHint.y+1);
					}
					if (GetTileStatus(otherCHint) == Status.READY){
						toBeHinted = cHint;
						break;
					}
				}
			}
			
			if (toBeHinted != new Vector3(-1,-1,-1)){
				lastMatchHint = toBeHinted;
				StartMatchHint();
			}
		}
	}

	/// <summary>
	/// Stops a playing hint before clearing it, then restarts the hint timer.
	/// </summary>
	public void ResetMatchHint(){
		if (lastMatchHint != new Vector3(-1,-1,-1)){
			StopMatchHint ();
			lastMatchHint = new Vector3 (-1, -1, -1);
		}
		boardTimer.ResetMatchHint();
	}

	/// <summary>
	/// Clears the hint and restarts the timer without stopping the hint animations.
	/// </summary>
	public void CallResetMatchHint(){
		lastMatchHint = new Vector3 (-1, -1, -1);
		boardTimer.ResetMatchHint ();
	}

	/// <summary>
	/// The centre plays animation z and the partner z-1: 3 and 2 for a right pair, 1 and 0 for a
	/// down pair.
	/// </summary>
	void StartMatchHint(){
		Vector2 centerPos = GetCenterHintPos();
		Vector2 pairPos = GetPairHintPos();

		GameObject centerChip = GetTileChipObj(centerPos);
		GameObject pairChip = GetTileChipObj(pairPos);

		TileAnim centerAnim = centerChip.GetComponent<TileAnim>();
		TileAnim pairAnim = pairChip.GetComponent<TileAnim>();

		centerAnim.PlayMatchHint((int)lastMatchHint.z);
		pairAnim.PlayMatchHint((int)(lastMatchHint.z-1));
	}

	void StopMatchHint(){
		Vector2 centerPos = GetCenterHintPos();
		Vector2 pairPos = GetPairHintPos();

		GameObject centerChip = GetTileChipObj(centerPos);
		GameObject pairChip = GetTileChipObj(pairPos);

		TileAnim centerAnim = centerChip.GetComponent<TileAnim>();
		TileAnim pairAnim = pairChip.GetComponent<TileAnim>();

		centerAnim.StopMatchHint();
		pairAnim.StopMatchHint();
	}

	Vector2 GetCenterHintPos(){
		return new Vector2 (lastMatchHint.x, lastMatchHint.y);
	}

	Vector2 GetPairHintPos(){
		Vector2 ret;
		if (lastMatchHint.z == 3){
			ret = new Vector2(lastMatchHint.x + 1, lastMatchHint.y);
		}else{
			ret = new Vector2(lastMatchHint.x, lastMatchHint.y + 1);
		}
		return ret;
	}

	public void TriggerTileHint(){
		lastTileHint = boardVisualizer.TriggerTileHint ();
		// A zero vector from the visualizer turns the tile-hint timer off.
		if (lastTileHint == new Vector3()){
			boardTimer.DisableTileHint();
		}
	}

	public void TriggerBoardShine(){
		boardVisualizer.PlayShineAnim ();
	}

	public void TriggerObjectiveTutorial(){
		hasTutHint = false;
		boardVisualizer.ActivateHint(HintType.Objective, string.Empty);
		boardVisualizer.ShowHints ();
		print ("Trigger Objective Tutorial");
	}

	void PlayBoardSound(SoundType type,Vector2 pos){
		GameObject dummyObject = boardVisualizer.GetTileButton(pos);
		boardSoundController.PlaySound(type,dummyObject);
	}

	/// <summary>
	/// The stage display timer only runs on timed stages, and the tutorial timer only while its
	/// hint is pending.
	/// </summary>
	public void PauseAllTimer(){
		boardTimer.PauseStageTimer();
		if (!relaxed){
			boardVisualizer.PauseStageTimer();
		}
		if (hasTutHint){
			boardTimer.PauseObjectiveTutorial();
		}
	}

	public void ResumeAllTimer(){
		// After a win or a time-up the timers stay stopped.
		if (stageCompleted){
			return;
		}
		boardTimer.StartStageTimer();
		if (!relaxed){
			boardVisualizer.StartStageTimer();
		}
		if (hasTutHint){
			boardTimer.ResumeObjectiveTutorial();
		}
	}

	/// <summary>
	/// Counts each goal down by its full remaining amount so each reaches zero; goals already at
	/// zero are skipped by GetGoalIndex.
	/// </summary>
	public void CheatInstantWin(){
		for (int i=0; i<goalCount.Length;i++){
			UpdateGoal(goal[i],goalCount[i]);
		}
	}
	
	public void CheatFullMana(){
		AddEnergy (maxEnergy);
	}

	/// <summary>
	/// Unlocks tools as if at chapter 10 stage 10, then fills energy.
	/// </summary>
	public void CheatFullTools(){
		InitTools (10, 10);
		CheatFullMana ();
	}

	public void TriggerTextAnim(string aName){
		boardVisualizer.PlayTextAnim (aName);
	}

	/// <summary>
	/// Logs a cell's data and which line tests pass for it.
	/// </summary>
	void PrintTileData(Vector2 pos){
		Status stat = GetTileStatus (pos);
		int chain = GetTileChain (pos);
		int tile = GetTileTile (pos);
		int chip = GetTileChip (pos);

		string toPrint = string.Empty;
		toPrint += "Tile "+pos.ToString()+" :";
		toPrint += "Status "+ stat.ToString()+", ";
		toPrint += "Chain "+ chain.ToString()+", ";
		toPrint += "Tile " + tile.ToString()+",";
		toPrint += "Chip " + chip.ToString()+".";
		print (toPrint);

		if (HasLeftMatch (pos)) {
						print ("Has Left Match");
				}

		if (HasRightMatch (pos)) {
						print ("Has Right Match");
				}

		if (HasUpMatch (pos)) {
						print ("Has Up Match");
				}

		if (HasDownMatch (pos)) {
						print ("Has Down Match");
				}

		if (HasVerticalMatch (pos)) {
						print ("Has Vertical Match");
				}

		if (HasHorizontalMatch (pos)) {
						print ("Has Horizontal Match");
				}

	}
}
