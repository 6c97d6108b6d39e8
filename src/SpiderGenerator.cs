using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpiderGenerator : MonoBehaviour {

	public Transform spiderPrefab;
	public Transform spiderStart;
	public Transform spiderEnd;
	public Transform spiderRunTarget;
	public Transform spiderDeadTarget;
	private int maxSpider, maxWeb, walkCount, webCount;
	private bool hasWebber;
	private List<Transform> ActiveSpider, OnBoardSpider;
	private List<Vector3> startPosList;
	private List<Vector2> startBoardPosList;


	// Use this for initialization
	void Start () {
	}

	#region spawnSpider

	/// <summary>
	/// Resets the web count and both spider lists; must run before TriggerSpiders.
	/// </summary>
	public void InitSpiderGenerator(BoardLogic logicP, int maxSp, int maxWb, int walkC){
		maxSpider = maxSp;
		maxWeb = maxWb;
		walkCount = walkC;
		webCount = 0;
		ActiveSpider = new List<Transform>();
		OnBoardSpider = new List<Transform>();
	}

	public void InitSpiderPos(List<Vector3> startPosListP, List<Vector2> startBoardPosListP){
		startPosList = startPosListP;
		startBoardPosList = startBoardPosListP;
	}

	//menginstantiate spider
	private Transform InstantiateSpider(){
		Transform t = Instantiate(spiderPrefab);
		SpiderController sc = t.GetComponent<SpiderController>();
		//panggil fungsi init pada spiderController (baru) untuk menginisiasi variabel awal spider
		float runX = spiderRunTarget.transform.position.x;
		float runY = spiderEnd.transform.position.y;
		float deadY = spiderDeadTarget.transform.position.y;
		t.SetParent(this.transform);
		t.position = spiderStart.position;
		t.localScale = Vector3.one;
		sc.InitSpider(this, walkCount, runX, deadY, runY);
		return t;
	}

	public void SetWebber(bool state){
		hasWebber = state;
	}

	public bool HasWebber(){
		return hasWebber;
	}

	public void TriggerSpiders(){
		//jika web belum mencapai maks dan jumlah spider di papan belum mencapai maks
		if(webCount < maxWeb && OnBoardSpider.Count < maxSpider){
			//cek jumlah spider yang harus muncul sekarang, jumlahkan dari selisih jumlah maks spider dengan
			//spider yang sekarang berada pada papan.
			int spawnCalledSpider = maxSpider - OnBoardSpider.Count;
			//generate list spider yang bisa keluar dari papan
			List<Transform> freeSpider = new List<Transform>();
			//untuk mendapatkan spider yang dapat turun, tinjau satu persatu spider yang sudah pernah muncul
			for(int a = 0; a < ActiveSpider.Count; a++){
				//jika spider saat ini tidak terdapat di papan, masukkan dia ke dalam list spider bebas
				Transform t = ActiveSpider[a];
				// Spiders still active but off the board are reused before new ones are made.
				if(!OnBoardSpider.Contains(t)){
					freeSpider.Add(t);
				}
			}
			//lalu cek apakah spider bebas yang ada cukup untuk jumlah spider yang ingin turun
			if(freeSpider.Count < spawnCalledSpider){
				int selisih = spawnCalledSpider-freeSpider.Count;
				//untuk spider yang tidak memilki spider bebas yang ada, maka akan instansiasi spider baru sesuai dengan selisih
				for(int a = 0; a < selisih; a++){
					// New spiders start at spiderStart, parented here with unit scale.
					Transform t = InstantiateSpider();
					freeSpider.Add(t);
					ActiveSpider.Add(t);
				}
			}
			//sebelum spawnSpider berjalan, buat arraylist untuk posisi yang akan dijadikan patokan untuk spider jatuh
			List<int> callPosIndex = new List<int>();
			//isi arraylist callPos ini dengan semua hitungan index dari startPosList
			for(int a = 0; a < startPosList.Count; a++){
				callPosIndex.Add(a);
			}
			//pilih sebanyak spawnCalledSpider untuk mengisi kalPos
			for(int a = 0; a < spawnCalledSpider; a++){
				// Swapping keeps callPosIndex a permutation, so the first spawnCalledSpider
				// entries are distinct random start slots. startPosList needs at least
				// spawnCalledSpider entries, e.g. 3 spiders need 3 slots.
				int wSwap = callPosIndex[a];
				int rand = Random.Range(0, callPosIndex.Count);
				int rSwap = callPosIndex[rand];
				callPosIndex[a] = rSwap;
				callPosIndex[rand] = wSwap;
			}
			// Spiders drop one after another; each counts as on the board from this call, so a
			// TriggerSpiders call meanwhile neither passes maxSpider nor takes a waiting spider.
			OnBoardSpider.AddRange(freeSpider.GetRange(0, spawnCalledSpider));
			StartCoroutine(SummoningSpider(spawnCalledSpider, freeSpider, callPosIndex));
		}
	}

	IEnumerator SummoningSpider(int calledSpiderCount, List<Transform> freeSpider, List<int> calledPos){
		//turunkan spider satu persatu sebanyak calledSpiderCount
		for(int a = 0; a < calledSpiderCount; a++){
			Transform thisSpider = freeSpider[a];
			SpiderController thisSpiderC = thisSpider.GetComponent<SpiderController>();
			Vector3 thisStartPos = startPosList[calledPos[a]];
			Vector2 thisStartBoardPos = startBoardPosList[calledPos[a]];

			//atur posisi di X
			Vector3 initialPos = spiderStart.position;
			initialPos.x = thisStartPos.x;
			thisSpider.position = initialPos;

			//set variabel target pada spiderController
			thisSpiderC.StartSpider(thisStartPos, thisStartBoardPos);
			// The int overload excludes the maximum, so the wait is 4, 5 or 6 whole seconds.
			float waitTime = Random.Range(4, 7);
			yield return new WaitForSeconds(waitTime); //selama 4-6 detik
		}
	}
	#endregion

	public void DecreaseWeb(){
		webCount--;
		if(webCount < 0){
			webCount = 0;
		}
	}

	//dipanggil jika ada yang webbing
	public void IncreaseWeb(){
		webCount++;
	}

	public bool HasMaxWeb(){
		print("Maxweb : "+webCount+"/"+maxWeb);
		// Reached at or above maxWeb, so a maxWeb of 0 is always reached.
		if(webCount >= maxWeb)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Drops the spider from both lists for good; DeactiveSpider only takes it off the board so it
	/// can be reused.
	/// </summary>
	public void RemoveSpider (Transform spiderTrans) {
		if(ActiveSpider.Contains(spiderTrans)){
			ActiveSpider.Remove(spiderTrans);
		}
		DeactiveSpider(spiderTrans);
	}

	public void DeactiveSpider (Transform spiderTrans) {
		if(OnBoardSpider.Contains(spiderTrans)){
			OnBoardSpider.Remove(spiderTrans);
		}
	}


	// Update is called once per frame
	void Update () {
		
	}
}
