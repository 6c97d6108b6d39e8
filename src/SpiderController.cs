using UnityEngine;
using System.Collections.Generic;

public class SpiderController : MonoBehaviour {

	public Transform dropParticle;

	private SpiderGenerator generator;
	private EndProcessType eProcType;
	private Animation thisAnim;
	private AudioSource selfAudio;
	private int maxWalk, walkCounter;
	private SpriteRenderer spiderImage;
	private Vector2 posInBoard, targetPos;
	private Vector3 startPos, goalPos;
	private float startTime, time, deadMaxY, runMaxX, runMaxY;

	// Use this for initialization
	void Start () {
		spiderImage = transform.Find("SpiderImg").GetComponent<SpriteRenderer>();
		selfAudio = GetComponent<AudioSource>();
		thisAnim = GetComponent<Animation>();
	}

	private void SetSpiderSprite(Sprite sprite){
		spiderImage.sprite = sprite;
	}

	#region spider_Movements

	/// <summary>
	/// Start is called directly so the cached components exist right after Instantiate, before
	/// StartSpider; the spider then stays disabled until a move begins.
	/// </summary>
	public void InitSpider(SpiderGenerator genP, int walkM, float runX, float deadY, float runY){
		generator = genP;
		maxWalk = walkM;
		runMaxX = runX;
		deadMaxY = deadY;
		runMaxY = runY;
		print("Init Spider : "+walkM);
		Start();
		this.enabled = false;
	}

	/// <summary>
	/// firstGoal is the world position of the entry tile and firstPos its board coordinate; the
	/// descent takes 1.5 seconds.
	/// </summary>
	public void StartSpider(Vector3 firstGoal, Vector2 firstPos){
		startPos = transform.position;
		goalPos = firstGoal;
		targetPos = firstPos;

		thisAnim.Play("SpiderAnchoring", PlayMode.StopAll);
		startTime = Time.time;
		time = 1.5f;
		eProcType = EndProcessType.Anchoring;
		this.enabled = true;
	}

	//selanjutnya Walking, menuju target
	private void Walk () {
		// Order matters: the web limit sends the spider away first; after maxWalk steps it webs
		// only if no other spider is webbing and the tile allows it; otherwise it keeps walking.
		walkCounter++;
		thisAnim.Stop();
		//jika dia bisa kabur karena sudah maksimal webbing
		if(generator.HasMaxWeb()){
			print("Has Max Web");
			FallAway();
		}
		else if(walkCounter >= maxWalk){
			if(generator.HasWebber()){
				StartWalk();
			}else{
				//atur ke koordinat tile yang menjadi target
				posInBoard = targetPos;
				//cek apakah dia bisa membuat jaring pada tile ini
				if(BoardLogic.Instance.SpiderWebable(posInBoard)){
					BoardLogic.Instance.UpdateSpiderPos(this.transform, posInBoard);
					walkCounter = 0;
					//mainkan animasi webbing
					thisAnim.Play("SpiderWebbing", PlayMode.StopAll);
					// Only one spider webs at a time; ProcessWebbing or Kill must clear this flag
					// or no spider webs again.
					generator.SetWebber(true);
					// Webbing lasts 5 seconds before the web lands; Kill cancels this invoke.
					Invoke("ProcessWebbing", 5);
				}else{
					StartWalk();
				}
			}
		}else{
			StartWalk();
		}
	}

	private void StartWalk(){
		//atur ke koordinat tile yang menjadi target
		posInBoard = targetPos;
		// The board records the spider on the tile it is leaving; the new tile lives only in
		// targetPos until the next step.
		BoardLogic.Instance.UpdateSpiderPos(this.transform, posInBoard);
		//lalu translasikan ke koordinat board dunia
		//ukuran satu tile di board adalah 0.657 unit
		//dikali skala board (jika layar diperbesar ukuran tile berbeda)
		//list direction akan berisi arah-arah yang dapat dituju oleh spiderController
		List<int> dirLis = BoardLogic.Instance.GetWalkableDir(posInBoard);
		if(dirLis.Count > 0){
			startPos = transform.position;
			goalPos = startPos;
			float scale = 0.657f;
			scale = scale*BoardVisualizer.Instance.tileScale;
			//lalu tentukan arah randomnya yang akan dituju spiderController ini,
			//setalah ditentukan, maka kurangi/tambah targetPos dan goalPos dalam sumbu sesuai arah
			int rand = Random.Range(0, dirLis.Count);
			// Board y grows opposite to world y, so codes 0 and 1 change targetPos and goalPos
			// with opposite signs, while codes 2 and 3 move both the same way.
			switch(dirLis[rand]){
			case 0:
				targetPos.y--;
				goalPos.y+=scale;
				break;
			case 1:
				targetPos.y++;
				goalPos.y-=scale;
				break;
			case 2:
				targetPos.x--;
				goalPos.x-=scale;
				break;
			case 3:
				targetPos.x++;
				goalPos.x+=scale;
				break;
			default:
				break;
			}

			//mainkan animasi walking
			thisAnim.Play("SpiderWalking", PlayMode.StopAll);
			startTime = Time.time;
			eProcType = EndProcessType.Move;
			time = 1f;
			this.enabled = true;
		}else{
			// With nowhere to walk the spider leaves the board.
			FallAway();
		}
	}

	//selanjutnya Webbing
	private void ProcessWebbing (){
		BoardLogic.Instance.AddWeb(posInBoard);
		//naikkan jumlah websatuan berapa spider turun
		generator.IncreaseWeb();
		generator.SetWebber(false);
		Walk();
	}

	//selanjutnya Lari
	private void FallAway () {
		//lepaskan asosiasi papan
		BoardLogic.Instance.RemoveSpider(transform);
		//mainkan animasi anchoring
		thisAnim.Play("SpiderAnchoring", PlayMode.StopAll);
		// Leaving takes two moves: up to runMaxY here, then sideways to runMaxX in RunAway, after
		// which the generator drops the spider.
		startPos = transform.position;
		goalPos = startPos;
		//runMaxY diset saat spiderGenerator menginisiasi spider, berisi posisi y dari spiderEnd
		goalPos.y = runMaxY;
		startTime = Time.time;
		eProcType = EndProcessType.Fall;
		time = 1f;
		this.enabled = true;
	}
	
	private void RunAway () {
		//mainkan animasi walking
		thisAnim.Play("SpiderWalking", PlayMode.StopAll);
		startPos = transform.position;
		goalPos = startPos;
		goalPos.x = runMaxX;
		startTime = Time.time;
		eProcType = EndProcessType.Run;
		time = 1.5f;
		this.enabled = true;
	}

	//selanjutnya Jatuh
	private void StartFallingDead(){
		Transform obj = Instantiate(dropParticle);
		obj.SetParent(transform);
		obj.localPosition = Vector3.zero;
		obj.localScale = Vector3.one;
		startPos = transform.position;
		goalPos = startPos;
		goalPos.y = deadMaxY;
		startTime = Time.time;
		eProcType = EndProcessType.Dead;
		time = 1.5f;
		this.enabled = true;
	}

	public void Kill(){
		//jika spider ini sedang menjalankan invoke ProcessWebbing, maka matikan invoke
		if(IsInvoking("ProcessWebbing")){
			CancelInvoke("ProcessWebbing");
			generator.SetWebber(false);
		}
		generator.RemoveSpider(this.transform);
		BoardLogic.Instance.RemoveSpider(this.transform);
		// Disabling stops Update, so the current move never finishes and no next phase is
		// dispatched.
		this.enabled = false;
		thisAnim.Play("SpiderDead", PlayMode.StopAll);
		selfAudio.Play();
	}

	#endregion

	#region update methods

	// Update is called once per frame
	private void Update () {
		Vector3 pos = LinearMove(DeltaTime());
		transform.position = pos;
		//jika dia akan jatuh mati, putar spriteimagenya
		if(eProcType == EndProcessType.Dead){
			spiderImage.transform.Rotate(0, 0, -45*Time.deltaTime);
		}
		// DeltaTime returns exactly 1 once the duration has passed, so this equality test is
		// reached.
		if(DeltaTime() == 1){
			transform.position = goalPos;
			// Disabled before dispatch; each next move re-enables it, while webbing leaves it
			// still until ProcessWebbing calls Walk.
			this.enabled = false;
			//proses yang sesuai di endProcess
			if(eProcType == EndProcessType.Anchoring){
				EndAnchor();
			}else if(eProcType == EndProcessType.Move){
				EndWalk();
			}else if(eProcType == EndProcessType.Dead){
				EndDead();
			}else if(eProcType == EndProcessType.Fall){
				EndFall();
			}else if(eProcType == EndProcessType.Run){
				EndRun();
			}
		}
	}

	private void EndAnchor () {
		// A fresh spider counts its steps from zero on the entry tile.
		walkCounter = 0;
		posInBoard = targetPos;

		Vector3 pos2 = transform.position;
		// The tutorial check point is 1.5 tiles right and down, e.g. 0.9855 units each way at
		// tileScale 1.
		float n = 0.657f*BoardVisualizer.Instance.tileScale;
		n = n*1.5f;
		pos2.y = pos2.y-n;
		pos2.x = pos2.x+n;

		//cek tutorial spider pada posisi ini
		BoardLogic.Instance.CheckSpiderTutorial(pos2);
		//setelah anchor, lanjutkan spider berjalan
		Walk();
	}

	private void EndWalk () {
		Walk();
	}

	private void EndDead () {
		Destroy(gameObject);
	}

	private void EndFall () {
		RunAway();
	}

	private void EndRun () {
		// This takes the spider out of both generator lists, so it is never summoned again, and
		// removes it.
		generator.RemoveSpider(this.transform);
		Destroy(gameObject);
	}

	#endregion


	#region dynamicMovement

	private float DeltaTime (){
		float now = Time.time - startTime;
		if(now < time){
			return now/time;
		}else{
			return 1;
		}
	}

	private Vector3 LinearMove(float delta){
		Vector3 pos = startPos;
		pos.x = Mathf.Lerp(startPos.x, goalPos.x, delta);
		pos.y = Mathf.Lerp(startPos.y, goalPos.y, delta);
		return pos;
	}
	#endregion
}
