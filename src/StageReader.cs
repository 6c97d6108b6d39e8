/*
 * Parses a stage description into board grids, chip and goal lists, a time limit and settings for
 * bubbles, spiders, mana and bonus. The text comes from the SceneChanger's GameManager when one
 * exists, otherwise from the inspector field. Parsing runs once in Start. Until then, and for any
 * tag the text lacks, the getters return null or zero.
 */
using UnityEngine;

public class StageReader : MonoBehaviour {

	public string stageText;
	public Vector2 boardDimension;
	private int stageChapter;
	private int stageIndex;
	private int[,] bgId;
	private int[,] tile;
	private int[,] chain;
	private int[,] elixir;
	private int[] chips;
	private int[] goal;
	private int[] goalCount;
	private float time;
	private int bubbleCombo;
	private float bubbleChance;
	private int maxBubble;
	private int spiderCombo;
	private int maxSpider, maxWeb, webInterval;
	private int maxMana;
	private int bonusElementId, bonusElementCount;


	// Use this for initialization
	void Start () {
		InitVars();
	}

	private void InitVars(){
		// A GameManager found here overrides the inspector stageText and sets the stage and
		// chapter indexes.
		if(GameObject.Find("SceneChanger")){
			GameManager gM = GameObject.Find("SceneChanger").GetComponent<GameManager>();
			stageText = gM.stageText;
			stageIndex = gM.stageIndex;
			stageChapter = gM.chapterIndex;
		}
		ParseStage();
	}

	private void ParseStage(){
		string allText =  stageText;
		print(allText);
		// Each line has the form [TAG]payload.
		string[] temps = allText.Split("\n"[0]);
		for(int a = 0; a < temps.Length; a++){
			// Only lines that split into exactly two parts on ']' are read. Lines with no bracket
			// or with an extra one are skipped.
			string[] desc = temps[a].Split("]"[0]);
			if(desc.Length==2){
				// Drops the leading '[': "[TIME" becomes "TIME". Unknown tags, like MODE, change
				// nothing.
				string descType = desc[0].Substring(1, desc[0].Length-1);
				switch(descType){
				case "BACKGROUND":
					bgId = ParseBoard(desc[1]);
					break;
				case "TILE":
					tile = ParseBoard(desc[1]);
					break;
				case "CHAIN":
					chain = ParseBoard(desc[1]);
					break;
				case "ELIXIR":
					elixir = ParseBoard(desc[1]);
					break;
				case "TIME":
					ParseTime(desc[1]);
					break;
				case "CHIPS":
					ParseChip(desc[1]);
					break;
				case "GOALID":
					ParseGoalId(desc[1]);
					break;
				case "GOALCOUNT":
					ParseGoalCount(desc[1]);
					break;
				case "BUBBLE":
					ParseBubble(desc[1]);
					break;
				case "SPIDER":
					ParseSpider(desc[1]);
					break;
				case "MAXMANA":
					ParseMaxMana(desc[1]);
					break;
				case "BONUS":
					ParseBonus(desc[1]);
					break;
				case "MODE":
					break;
				}
			}
		}
	}

	private int[,] ParseBoard(string text){
		// The array is always 12 rows by 16 columns, indexed [y,x]. boardDimension must fit inside
		// it, and only that many cells are filled.
		int[,] arr = new int[12,16];
		int scan = 0;
		for(int a = 0; a < (int)boardDimension.y; a++){
			for(int b = 0; b < (int)boardDimension.x; b++){
				// Each cell is one digit, read row by row. On a 2 by 2 board, "1203" gives
				// [0,0]=1, [0,1]=2, [1,0]=0 and [1,1]=3. A payload shorter than width times height
				// throws.
				int id = int.Parse(text.Substring(scan, 1));
				arr[a,b] = id;
				scan++;
			}
		}
		return arr;
	}

	private void ParseTime(string text){
		// The stage text writes decimals with a dot, whatever the machine's culture.
		time = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
	}

	private void ParseChip(string text){
		// A comma list yields one entry per item: "2,5,7" gives three chips.
		string[] td = text.Split(","[0]);
		chips = new int[td.Length];
		for(int a = 0; a < td.Length; a++){
			chips[a] = int.Parse(td[a]);
		}
	}

	private void ParseGoalId(string text){
		string[] td = text.Split(","[0]);
		goal = new int[td.Length];
		for(int a = 0; a < td.Length; a++){
			goal[a] = int.Parse(td[a]);
		}
	}

	private void ParseGoalCount(string text){
		string[] td = text.Split(","[0]);
		goalCount = new int[td.Length];
		for(int a = 0; a < td.Length; a++){
			goalCount[a] = int.Parse(td[a]);
		}
	}

	private void ParseBubble(string text){
		// The payload is combo:chance:max. "3:0.25:5" gives combo 3, chance 0.25 and at most 5
		// bubbles.
		string[] td = text.Split(":"[0]);
		bubbleCombo = int.Parse(td[0]);
		bubbleChance = float.Parse(td[1], System.Globalization.CultureInfo.InvariantCulture);
		maxBubble = int.Parse(td[2]);
	}

	//Mendeskripsikan tentang spider di tiap stage.
	private void ParseSpider(string text){
		//Tidak semua stage menggunakan spider
		//Data spiderCombo:maxSpider:maxWeb:webInterval
		//maxSpider = jumlah maksimum spider yang turun
		//maxWeb = jumlah maksimum web yang dapat terjadi
		string[] td = text.Split(":"[0]);
		// The payload is four colon-separated integers in the order listed above.
		spiderCombo = int.Parse(td[0]);
		maxSpider = int.Parse(td[1]);
		maxWeb = int.Parse(td[2]);
		webInterval = int.Parse(td[3]);

	}

	private void ParseMaxMana(string text){
		maxMana = int.Parse(text);
	}

	private void ParseBonus(string text){
		string[] td = text.Split(":"[0]);
		bonusElementId = int.Parse(td[0]);
		bonusElementCount = int.Parse(td[1]);
	}

	/// <summary>
	/// The getters return the parsed arrays themselves, so callers share and can change them.
	/// </summary>
	public int[,] GetBoardBGDesign () {
		return bgId;
	}

	public int[,] GetBoardTileDesign () {
		return tile;
	}

	public int[,] GetBoardChainDesign () {
		return chain;
	}

	public int[,] GetBoardPotionDesign () {
		return elixir;
	}

	public int[] GetBoardChips () {
		return chips;
	}

	public int[] GetBoardGoal () {
		return goal;
	}

	public int[] GetBoardGoalCount () {
		return goalCount;
	}

	public int GetBoardBubbleCombo() {
		return bubbleCombo;
	}

	public float GetBoardBubbleChance() {
		return bubbleChance;
	}

	public int GetBoardMaxBubble() {
		return maxBubble;
	}

	public float GetBoardTime() {
		return time;
	}

	public int GetSpiderCombo() {
		return spiderCombo;
	}

	public int GetMaxSpider() {
		return maxSpider;
	}

	public int GetMaxWeb() {
		return maxWeb;
	}

	public int GetWebInterval() {
		return webInterval;
	}

	public int GetMaxManaCombo () {
		return maxMana;
	}

	public int GetBonusElementId() {
		return bonusElementId;
	}

	public int GetBonusElementCount() {
		return bonusElementCount;
	}

	// Update is called once per frame
	void Update () {
		
	}
}
