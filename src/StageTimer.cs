using UnityEngine;

public class StageTimer : MonoBehaviour {

	//bunyi yang keluar ketika mencapai 30 detik terakhir
	public AudioClip runningOutAudio;
	//bunyi yang keluar ketika sisa waktu habis
	public AudioClip timeUpAudio;
	//berapa detik dalam timer ini
	private float second = 0;
	//jumlah waktu bergulir yang terjadi dalam timer
	private float timer = 0;
	//interval pengurangan waktu
	private float diff = 0;
	private bool filling, runningOut;

	//visual center
	private BoardVisualizer bVisual;
	//logic center
	private BoardLogic bLogic;
	//animation self
	private Animation selfAnim;
	//self audio
	private AudioSource selfAUdio;

	// Use this for initialization
	void Start () {
		
	}

	/// <summary>
	/// Shows an empty bar, plays the opening clip and begins the fill when the clip ends.
	/// </summary>
	public void InitTimer(float time){
		print(time);
		bVisual = GetComponentInParent<BoardVisualizer>();
		bLogic = GetComponentInParent<BoardLogic>();
		selfAnim = GetComponent<Animation>();
		selfAUdio = GetComponent<AudioSource>();
		second = time;
		timer = 0;
		diff = 0.1f;
		bVisual.UpdateTimer(0);
		selfAnim.Play("GameplayOpeningTimer", PlayMode.StopAll);
		float length = selfAnim.GetClip("GameplayOpeningTimer").length;
		Invoke("StartFill",length);
	}

	private void StartFill () {
		filling = true;
		this.enabled = true;
	}

	public void StartTimer(){
		// Starting during the fill jumps straight to full.
		if(filling){
			timer = second;
			bVisual.UpdateTimer(1);
			filling = false;
			this.enabled = false;
		}
		// Any running tick is cancelled first so the countdown never runs twice as fast.
		if(IsInvoking("DecreaseTime")){
			CancelInvoke("DecreaseTime");
		}
		InvokeRepeating("DecreaseTime",diff ,diff);
	}
	
	public void PauseTimer(){
		// Cancels every pending invoke, including a fill not yet started.
		CancelInvoke();
	}

	public void DecreaseTime(){
		// One tick every 0.1 seconds, so 60 seconds take 600 ticks.
		timer-=diff;
		float o;
		if(timer <= 0){
			o = 0;
			TimeOut();
		}else{
			// The warning plays once, when 30 seconds or less remain.
			if(timer <= 30 && !runningOut){
				RunningOut();
			}
			o = timer/second;
		}
		bVisual.UpdateTimer(o);
	}

	private void RunningOut () {
		print("Time Running Out");
		bVisual.PlayTextAnim("TimeRunningOut");
		runningOut = true;
		//bunyi ketika waktu hampir habis
		selfAUdio.clip = runningOutAudio;
		selfAUdio.Play();
	}
	
	private void TimeOut () {
		selfAUdio.clip = timeUpAudio;
		selfAUdio.Play();
		// Stopping the ticks here makes TimeOut fire only once.
		PauseTimer();
		bVisual.PlayTextAnim("TimeUp");
		bLogic.TriggerStageTimeOut();
	}

	// Update is called once per frame
	void Update () {
		if(filling){
			// Adds 3% of the full time per frame, so the bar fills in about 34 frames whatever the
			// frame rate.
			float a = 0.03f*second;
			timer+=a;
			float c = timer/second;
			if(c >= 1){
				timer = second;
				bVisual.UpdateTimer(1);
				filling = false;
				this.enabled = false;
			}else{
				bVisual.UpdateTimer(c);
			}
		}
	}
}
