/*
 * Drives chip animations on the board. A public method records a duration, start and end values
 * and an animation type, then StartAnim stamps the start time and enables the component so Update
 * runs. Update dispatches on selAnimType, and on selEraseType for erase animations, to one step
 * method, which turns the normalized progress from DeltaTime into position, scale, rotation or
 * alpha through the interpolation helpers. When progress reaches exactly 1 the step method
 * disables the component and, depending on the type, snaps to the end value, reports to
 * BoardLogic.Instance, destroys the object, or does several of these. All animations share the
 * same start and end fields, so starting one replaces any in progress; Bouncing instead hands the
 * chip to 2D physics and ends on floor hits or a timer.
 */
using UnityEngine;
using BrateLor.ParticleSystems.Demos;
using System.Collections;

public class TileAnim : MonoBehaviour {
    public AudioClip bounceSound;
    public Transform trailParticle;
    public Transform dropParticle;
    public Material elixirShineMaterial;
    private Vector3 startPos;
    private Vector3 endPos;
    private Vector3 startScale;
    private Vector3 endScale;
    private Color startCol;
    private Color endCol;
    private float startRot;
    private float endRot;
    /// <summary>
    /// Time.time when the current animation, or the current Shake leg, began; DeltaTime measures
    /// progress from it.
    /// </summary>
    private float startTime = 0;
    private float appearTime = 0;
    private float appearEndTime = 0;
    /// <summary>
    /// Control-point coordinate for BezierMove, used for all three axes; ToGoal sets it to -0.5
    /// times a random integer from -2 to 2, so it is one of 1, 0.5, 0, -0.5 or -1.
    /// </summary>
    private float bezierMod;
    /// <summary>
    /// Extra Shake legs still to run; ShakeUpdate decrements it and Bounce reads it to pick the
    /// next target.
    /// </summary>
    private int counter = 0;
    private int bounceCounter = 0;
    /// <summary>
    /// Set by SetTargetChip; when non-null, Shuffle cross-fades to this sprite and ShuffleUpdate
    /// clears it at the end.
    /// </summary>
    private Sprite changeSprite;
    /// <summary>
    /// Set by AutoAppearAndDrop; when true, Start launches the stored coroutine itself instead of
    /// waiting for TriggerSuspendedFunction.
    /// </summary>
    private bool autoanim;
    private bool playingMatchHint;
    /// <summary>
    /// While true the highlight methods do nothing; ElixirShine clears it.
    /// </summary>
    private bool isElixir;
    /// <summary>
    /// Board cell the chip is headed for; it is passed to BoardLogic and used to build the chip's
    /// name after a drop.
    /// </summary>
    public Vector2 goalPos;
    /// <summary>
    /// Local x and y the Suck erase pulls the chip toward; z is kept.
    /// </summary>
    public Vector2 suckCenter;
    private SpriteRenderer selfImage;
    private SpriteRenderer insideImage;
    private Animation selfAnim;
    private Animator selfAnimator;
    private Rigidbody2D selfRigid;
    private AudioSource selfAudio;
    private AnimType selAnimType;
    private EraseType selEraseType;
    /// <summary>
    /// Duration of the current animation in seconds; Suck briefly stores a speed here before
    /// converting it to a duration.
    /// </summary>
    private float time = 0.3f;
    private float addedStartTime = 0;
    /// <summary>
    /// Force multiplier for Bouncing; only values above 1 change anything.
    /// </summary>
    private float magnitude = 1;
    /// <summary>
    /// Value handed back to BoardLogic when a goal, goal-elixir or potion animation finishes.
    /// </summary>
    private float argAbs;
    /// <summary>
    /// Coroutine built by AutoAppearAndDrop; it stays null until that method runs.
    /// </summary>
    private IEnumerator autofunc = null;

    // Use this for initialization
    void Start () {
        // Keeps Update idle until StartAnim enables the component again.
        this.enabled = false;
        this.playingMatchHint = false;
        selfImage = this.GetComponent<SpriteRenderer>();
        selfAnim = this.GetComponent<Animation>();
        selfAnimator = this.GetComponent<Animator>();
        if( this.autoanim ) {
            StartCoroutine( this.autofunc );
        }
        }

    public void RestartPosition()
    {
        // Only a chip still sitting at the exact local origin is moved onto its goal cell; any
        // other position is left alone.
        if (transform.localPosition == new Vector3(0,0,0))
        {
            transform.localPosition = BoardVisualizer.Instance.GetChipPos3(goalPos);
        }
    }

    /// <summary>
    /// Needs AutoAppearAndDrop to have stored a coroutine first, since autofunc starts out null.
    /// </summary>
    public void TriggerSuspendedFunction() {
        StartCoroutine( this.autofunc );
    }

    /// <summary>
    /// Shows the shine clip on the Inside child, drawn with the chip's current sprite and
    /// elixirShineMaterial; the child's scale is reset because Shuffle and PlayMatchHint reuse the
    /// same child.
    /// </summary>
    public void ElixirShine()
    {
        // Fetched again here so the method works even if Start has not run yet.
        selfImage = GetComponent<SpriteRenderer>();
        Transform selfInside = this.transform.Find("Inside");
        Animation insideAnim = selfInside.GetComponent<Animation>();
        SpriteRenderer insideImage = selfInside.GetComponent<SpriteRenderer>();
        selfInside.localScale = Vector3.one;
        insideImage.sprite = selfImage.sprite;
        insideImage.material = elixirShineMaterial;
        selfInside.gameObject.SetActive(true);
        insideAnim.clip = insideAnim.GetClip("ElixirShine");
        insideAnim.Play();
        isElixir = false;
    }

    public void HighlightChip()
    {
        if(!isElixir)
        {
            Transform selfHL = this.transform.Find("HL");
            SpriteRenderer HLImage = selfHL.GetComponent<SpriteRenderer>();
            Animation HLAnim = selfHL.GetComponent<Animation>();
            // The HL child takes the chip's sprite only when it has none, so later calls reuse the
            // sprite it already holds.
            if(!HLImage.sprite)
            {
                if(!selfImage)
                {
                    selfImage = GetComponent<SpriteRenderer>();
                }
                HLImage.sprite = selfImage.sprite;
                
            }
            HLAnim.Play("StartHighlight");
        }
        
    }

    public void UnhighlightChip()
    {
        if (!isElixir)
        {
            Transform selfHL = this.transform.Find("HL");
            Animation HLAnim = selfHL.GetComponent<Animation>();
            HLAnim.Play("EndHighlight");
        }
        
    }

    /// <summary>
    /// Hides the highlight at once instead of playing the end clip: alpha goes to 0 and the
    /// renderer is turned off. A missing HL child or renderer just makes it do nothing; Shake and
    /// Erasing call it so no glow remains.
    /// </summary>
    public void InstantUnhighlightChip()
    {
        if(!isElixir)
        {
            Transform selfHL = this.transform.Find("HL");
            if(selfHL)
            {
                SpriteRenderer HLImage = selfHL.GetComponent<SpriteRenderer>();
                if(HLImage)
                {
                    Color col = HLImage.color;
                    col.a = 0;
                    HLImage.color = col;
                    HLImage.enabled = false;
                }
                
            }
        }
        
    }

    public void SwayChip()
    {
        selfAnim.Play("chipsway");
    }

    public void UnswayChip()
    {
        // Rotation is zeroed only when the sway clip was the one playing.
        if (selfAnim.IsPlaying("chipsway"))
        {
            
            selfAnim.Stop();
            transform.rotation = Quaternion.Euler(Vector3.zero);
        }

    }

    public void SetAdded( float added ){
        this.addedStartTime = added;
    }
    

    /// <summary>
    /// Slides the chip to the cell of goal in 0.15 s; on arrival SwapUpdate reports goalPos through
    /// BoardLogic.ReportAnim.
    /// </summary>
    public void Swap(Vector2 goal){
        this.time = 0.15f;
        this.startPos = this.transform.localPosition;
        this.goalPos = goal;
        this.endPos = BoardVisualizer.Instance.GetChipPos3(goal);
        this.selAnimType = AnimType.SWAP;

        StartAnim();
    }

    public void Shuffle(Vector2 goal)
    {
        // One-second move to the new cell; the sprite cross-fade below runs over the same second.
        time = 1f;
        this.startPos = this.transform.localPosition;
        this.goalPos = goal;
        this.endPos = BoardVisualizer.Instance.GetChipPos3(goal);
        // The old sprite is copied onto the Inside child at full opacity while the chip itself
        // switches to changeSprite at zero alpha, so ShuffleUpdate can fade one out as the other
        // fades in.
        if (changeSprite != null)
        {
            Sprite selfSpr = selfImage.sprite;
            insideImage = this.transform.Find("Inside").GetComponent<SpriteRenderer>();
            GameObject insideObject = insideImage.gameObject;
            insideImage.sprite = selfSpr;
            Color col = Color.white;
            
            startCol = col;
            insideImage.color = col;
            insideObject.transform.localScale = Vector3.one;
            insideObject.gameObject.SetActive(true);
            col.a = 0;
            endCol = col;
            selfImage.color = col;
            selfImage.sprite = changeSprite;
        }
        
        this.selAnimType = AnimType.SHUFFLE;

        StartAnim();
    }

    public void Shake(Vector2 originPos)
    {
        time = 0.6f;
        // Four counted legs plus a final settle leg: 0.6 / 4 gives 0.15 s per leg, and five legs
        // run in all (0.75 s), because ShakeUpdate stops only when a leg ends with counter already
        // at 0.
        counter = 4;
        time /= counter;
        goalPos = originPos;
        // The chip is snapped to its cell first, so the 0.04 dip is measured from the rest
        // position.
        this.transform.localPosition = BoardVisualizer.Instance.GetChipPos3(originPos);
        this.startPos = this.transform.localPosition;
        this.endPos = this.startPos;
        this.endPos.y -= 0.04f;
        this.selAnimType = AnimType.SHAKE;
        InstantUnhighlightChip();
        StartAnim();
    }

    /// <summary>
    /// Jitters the chip around its current position for 0.3 s, then reports an erase of goalPos.
    /// </summary>
    public void Vibrate()
    {
        time = 0.3f;
        this.startPos = this.transform.localPosition;
        this.selAnimType = AnimType.VIBRATE;
        StartAnim();
    }

    /// <summary>
    /// Every branch except BOUNCE ends in an Update-driven animation; selEraseType is set first so
    /// Update picks the matching step method.
    /// </summary>
    public void Erasing( EraseType eType, Vector3 gatherPos, float arg ){
        InstantUnhighlightChip();
        this.selEraseType = eType;
        if ( eType == EraseType.DRIFTDOWN ) {
            DriftDown();
        }
        else if ( eType == EraseType.GOAL ) {
            ToGoal( gatherPos );
            // argAbs is assigned after the animation starts, which is enough because it is read
            // only when the animation completes in Update, after this method has returned.
            argAbs = arg;
        }
        else if ( eType == EraseType.POTION ) {
            ToPotion( gatherPos );
            argAbs = arg;
        }
        else if ( eType == EraseType.SUCK ) {
            Suck();
        }
        else if( eType == EraseType.BOUNCE ) {
            Bouncing();
        }
        else {
            Erase();
        }
    }

    public void GoalElixir(Vector3 gatherPos, float args)
    {
        selAnimType = AnimType.GOALELIXIR;
        argAbs = args;
        time = 0.5f;
        this.startPos = this.transform.position;
        this.endPos = gatherPos;
        this.endPos.z = this.startPos.z;
        this.startScale = this.transform.localScale;
        this.endScale = this.startScale;
        endScale.x = 0.3f;
        endScale.y = 0.3f;
        float dist = Vector3.Distance(startPos, endPos);
        float speed = 12f;
        // The 0.5 s set above is replaced by distance over a speed of 12 units per second, e.g. 3
        // units gives 0.25 s; zero distance gives a duration of 0, which finishes on the first
        // Update.
        time = dist / speed;
        StartAnim();
    }

    /// <summary>
    /// Fades alpha to 0 over 0.3 s; EraseUpdate then destroys the chip without reporting to
    /// BoardLogic.
    /// </summary>
    public void Erase(){
        this.time = 0.3f;
        this.startCol = this.selfImage.color;
        this.endCol = this.startCol;
        this.endCol.a = 0;
        this.selAnimType = AnimType.ERASE;
        StartAnim();
    }

    private void Suck(){
        // time first holds a speed of 120 units per second; dividing the distance by it gives the
        // duration, e.g. 6 units gives 0.05 s.
        this.time = 120;
        this.startPos = this.transform.localPosition;
        this.endPos = this.startPos;
        this.endPos.x = suckCenter.x;
        this.endPos.y = suckCenter.y;
        float dist = Vector3.Distance(startPos, endPos);
        time = dist / this.time;
        // Uses the ERASE type; Update reaches SuckUpdate through selEraseType, which Erasing set
        // to SUCK.
        this.selAnimType = AnimType.ERASE;
        StartAnim();
    }

    public void PlayMatchHint(int dir)
    {
        playingMatchHint = true;
        Transform matchCue = this.transform.Find("Inside");
        SpriteRenderer matchImage = matchCue.GetComponent<SpriteRenderer>();
        Animation matchAnim = matchCue.GetComponent<Animation>();
        matchImage.sprite = selfImage.sprite;
        matchImage.color = Color.white;
        Vector3 localScale = Vector3.one;
        localScale.x *= 1.2f;
        localScale.y *= 1.2f;
        matchCue.transform.localScale = localScale;
        matchCue.transform.localPosition = Vector3.zero;
        // The chip's own renderer is hidden so only the 1.2-scale copy on the Inside child is
        // seen.
        selfImage.enabled = false;
        matchCue.gameObject.SetActive(true);
        string clipName = "MatchHint";
        // dir 0 to 3 selects the Up, Down, Left or Right clip; any other value leaves the bare
        // name MatchHint.
        if(dir == 0)
        {
            clipName += "Up";
        }
        if (dir == 1)
        {
            clipName += "Down";
        }
        if (dir == 2)
        {
            clipName += "Left";
        }
        if (dir == 3)
        {
            clipName += "Right";
        }
        
        float clipTime = matchAnim.GetClip(clipName).length;
        matchAnim.Play(clipName, PlayMode.StopAll);
        // Ends the hint by itself once the clip has run its full length.
        Invoke("StopMatchHint", clipTime);
    }

    public void StopMatchHint()
    {
        // Cancelling the pending timed call keeps a manual stop from running a second time when
        // the timer fires.
        if(IsInvoking("StopMatchHint"))
        {
            CancelInvoke("StopMatchHint");
        }
        Transform matchCue = this.transform.Find("Inside");
        Animation matchAnim = matchCue.GetComponent<Animation>();
        selfImage.enabled = true;
        matchCue.gameObject.SetActive(false);
        matchCue.transform.localScale = Vector3.one;
        matchCue.transform.localPosition = Vector3.zero;
        matchAnim.Stop();
        BoardLogic.Instance.CallResetMatchHint();
    }

  
    public void Bouncing(){
        if ( this.dropParticle ) {
            Transform particle = Instantiate( this.dropParticle );
            particle.SetParent( this.transform );
            particle.localPosition = Vector3.zero;
				particle.localScale = Vector3.one;
        }
        // The audio source added here is the one OnCollisionEnter2D plays the floor-hit sound
        // through.
        this.selfAudio = this.gameObject.AddComponent<AudioSource>();
        this.gameObject.AddComponent<SFXControl>();
        this.selfAudio.loop = false;
        this.selfRigid = this.GetComponent<Rigidbody2D>();
        Vector2 forceToAdd = new Vector2( -50, 40 );
        float torqueToAdd = -10;
        // Integer Random.Range excludes the upper bound, so direction is an integer from -4 to 4;
        // the loop rerolls 0.
        int direction = Random.Range( -4, 5 );
        while(direction == 0){
            direction = Random.Range( -4, 5 );
        }
        int chance = Random.Range( 0, 100 );
        // Even odds of flipping the spin from -10 to 10.
        if ( chance < 50 ) {
            torqueToAdd = 10;
        }
        // A stronger push also forces the widest spread: with magnitude 2 and direction -2,
        // direction becomes -4 and the force is (-50, 40) * 2 * -4 = (400, -320).
        if(this.magnitude > 1){
            forceToAdd *= this.magnitude;
            if ( direction > 0 ) {
                direction = 4;
            } else {
                direction = -4;
            }
        }
        forceToAdd *= direction;
        this.selfRigid.simulated = true;
        this.selfRigid.AddForce( forceToAdd );
        this.selfRigid.AddTorque( torqueToAdd );
        this.bounceCounter = 0;
        // Removes the chip after 10 s even if it never lands on the floor twice.
        Invoke("DestroyObject", 10f);
    }

    public void SetMagnitude(float value){
        this.magnitude = value;
    }

    public void SetTargetChip( Sprite spriteImage ){
        this.changeSprite = spriteImage;
    }

    /// <summary>
    /// Runs in reverse of GoalElixir: the chip appears at positione at 0.3 scale and travels back
    /// to its current world position, growing to its current scale, at 12 units per second.
    /// </summary>
    public void ToPotion(Vector3 positione){
        this.time = 0.5f;
        this.endScale = this.transform.localScale;
        this.startScale = this.endScale;
        this.startScale.x = 0.3f;
        this.startScale.y = 0.3f;
        this.endPos = this.transform.position;
        this.startPos = positione;
        this.startPos.z = this.endPos.z;
        this.gameObject.SetActive( true );
        this.transform.position = this.startPos;
        this.transform.localScale = this.startScale;
        float dist = Vector3.Distance(startPos, endPos);
        float speed = 12f;
        time = dist / speed;
        this.selAnimType = AnimType.ERASE;
        this.selEraseType = EraseType.POTION;
        // The start time is stamped only when this delayed call fires, so progress is measured
        // from then.
        Invoke("StartAnim", 0.01f);
    }

    public void ToGoal( Vector3 positione ){
        if ( this.trailParticle ) {
            Transform particle = Instantiate( this.trailParticle );
            MouseFollow partMatch = particle.GetComponent<MouseFollow>();
            // A trail with MouseFollow goes under the board's effects container and follows this
            // chip, so it is not destroyed along with the chip; any other trail becomes a child
            // and goes with it.
            if(partMatch)
            {
                particle.SetParent(BoardVisualizer.Instance.BoardEffectsContainer);
                particle.position = this.transform.position;
                particle.localScale = Vector3.one;
                particle.GetComponent<ParticleSystem>().Play();
                partMatch.objectFollow = this.gameObject;
            }
            else
            {
                particle.SetParent(this.transform);
                particle.localPosition = Vector3.zero;
                particle.localScale = Vector3.one;
            }
            
        }
        this.time = 0.5f;
        this.startPos = this.transform.position;
        this.endPos = positione;
        this.endPos.z = this.startPos.z;
        this.bezierMod = -0.5f;
        int direction = Random.Range(-2, 3);
        bezierMod *= direction;
        this.selAnimType = AnimType.ERASE;
        this.selEraseType = EraseType.GOAL;
        StartAnim();
    }

    /// <summary>
    /// Drops the chip 20 local units while drifting right by 4 plus a random extra of up to
    /// Screen.width / 5, spinning 270 degrees either way over 4.5 s.
    /// </summary>
    public void DriftDown() {
        this.time = 4.5f;
        this.startPos = this.transform.localPosition;
        this.endPos = this.startPos;
        this.endPos.y -= 20;
        this.endPos.x += 4;
        float extraX = Random.Range(0f, Screen.width/5f);
        this.endPos.x += extraX;
        this.startRot = 0;
        this.endRot = 270;
        int direction = Random.Range( 0, 100 );
        if(direction < 50)
        {
            this.endRot = -270;
        }
        this.selAnimType = AnimType.ERASE;
        this.selEraseType = EraseType.DRIFTDOWN;
        StartAnim();
    }

    public void EraseTile(float goalIndex){
        this.time = 0.3f;
        this.startCol = this.selfImage.color;
        this.endCol = this.startCol;
        this.endCol.a = 0;
        this.selAnimType = AnimType.ERASETILE;
        StartAnim();
    }

    public void EraseChain(){
        // The clip name comes from the text before the first 'C' in the object's name, e.g.
        // RockChain gives Rock and the clip BreakRock; a name with no 'C' is used whole.
        string breakType = this.name.Split('C')[0];
        Debug.Log(breakType);
        string breakName = "Break" + breakType;
        selfAnim.Play(breakName, PlayMode.StopAll);
        // AnimationUpdate then waits for the clip to stop and destroys the chip.
        this.selAnimType = AnimType.ANIMATION;
        StartAnim();
    }

    public void Drop( Vector2 goal ){
        this.time = 0.15f;
        this.startPos = this.transform.localPosition;
        this.goalPos = goal;
        this.endPos = BoardVisualizer.Instance.GetChipPos3( goal );
        this.selAnimType = AnimType.DROP;
        StartAnim();
    }

    public IEnumerator AppearAndDrop( Vector2 start, Vector2 goal, int wait, int dropCount ) {
		// The zero-second wait makes the setup below run after a yield instead of at the moment
		// the coroutine starts.
		yield return new WaitForSeconds (0.00f);

        // A 0.15 s move from the start cell to the goal cell while alpha rises from 0 to 1.
        this.time = 0.15f;
        this.startPos = BoardVisualizer.Instance.GetChipPos3(start);
        this.goalPos = goal;
        this.endPos = BoardVisualizer.Instance.GetChipPos3(goal);
        this.startCol = Color.white;
        this.startCol.a = 0;
        this.endCol = this.startCol;
        this.endCol.a = 1;
        this.selAnimType = AnimType.APPEARDROP;
        StartAnim();
    }

    /// <summary>
    /// Only stores the coroutine; it runs from Start when auto is true, otherwise when
    /// TriggerSuspendedFunction is called.
    /// </summary>
    public void AutoAppearAndDrop( Vector2 start, Vector2 goal, int wait, int dropCount, bool auto ) {
        this.autofunc = this.AppearAndDrop( start, goal, wait, dropCount );
        this.autoanim = auto;
    }

    public void SetImage( Sprite spr ){
        // Uses the renderer cached in Start, so this needs Start to have run.
        this.selfImage.sprite = spr;
    }

	/// <summary>
	/// Also the target of the delayed Invoke in ToPotion, which calls it by name.
	/// </summary>
	void StartAnim() {
		this.startTime = Time.time;
		this.enabled = true;	
	}

    void OnCollisionEnter2D(Collision2D coll) {
        // Only objects named exactly Floor count; the second such hit stops the physics and
        // destroys the chip one second later.
        if ( coll.gameObject.name == "Floor" ) {
            this.selfAudio.clip = this.bounceSound;
            this.selfAudio.Play();
            this.bounceCounter++;
            if(bounceCounter >= 2){
                this.selfRigid.simulated = false;
                Invoke("DestroyObject", 1f);
            }
        }
        
    }

    void DestroyObject(){
        Destroy(this.gameObject);
    }

	/// <summary>
	/// One step method runs per frame, chosen by the current type, and only while the component is
	/// enabled.
	/// </summary>
	void Update() {
        if(this.selAnimType == AnimType.SWAP){
            SwapUpdate();
        }
        if(this.selAnimType == AnimType.SHAKE){
            ShakeUpdate();
        }
        if(this.selAnimType == AnimType.ERASE){
            if(this.selEraseType == EraseType.DRIFTDOWN){
                DriftUpdate();
            }
            else if(this.selEraseType == EraseType.GOAL){
                GoalUpdate();
            }
            else if( this.selEraseType == EraseType.POTION ) {
                PotionUpdate();
            }
            else if ( this.selEraseType == EraseType.SUCK ) {
                SuckUpdate();
            }
            else {
                EraseUpdate();
            }
        }
        if(this.selAnimType == AnimType.ERASETILE){
            EraseTileUpdate();
        }
        if(this.selAnimType == AnimType.ANIMATION){
            AnimationUpdate();
        }
        if(this.selAnimType == AnimType.DROP){
            DropUpdate();
        }
        if(this.selAnimType == AnimType.APPEARDROP){
            AppearDropUpdate();
        }
        if(this.selAnimType == AnimType.SHUFFLE)
        {
            ShuffleUpdate();
        }
        if(this.selAnimType == AnimType.VIBRATE)
        {
            VibrateUpdate();
        }
        if(this.selAnimType == AnimType.GOALELIXIR)
        {
            GoalElixirUpdate();
        }
	}

    private void SuckUpdate() {
        Vector3 accepted = this.LinearMove( DeltaTime() );
        this.transform.localPosition = accepted;
        // The chip is destroyed on arrival, with no report to BoardLogic.
        if ( DeltaTime() == 1 ) {
            this.transform.localPosition = this.endPos;
            Destroy( this.gameObject );
        }
    }

	private void SwapUpdate(){
		Vector3 accepted = this.LinearMove( DeltaTime() );
        this.transform.localPosition = accepted;
		if(DeltaTime () == 1){
			this.enabled = false;
			this.transform.localPosition = this.endPos;
            ReportFinishPlay();
		}
	}

    private void ShuffleUpdate()
    {
        Vector3 accepted = this.LinearMove(DeltaTime());
        this.transform.localPosition = accepted;
        if (changeSprite != null)
        {
            // LinearRecolor(d) fades the Inside copy from alpha 1 to 0 while LinearRecolor(1 - d)
            // fades the chip in from 0 to 1; at d = 0.25 the copy is at 0.75 and the chip at 0.25.
            Color ncol2 = this.LinearRecolor(DeltaTime());
            Color ncol =this.LinearRecolor(1-DeltaTime());
            this.selfImage.color = ncol;
            this.insideImage.color = ncol2;
        }
        
        if (DeltaTime() == 1)
        {
            this.enabled = false;
            this.transform.localPosition = this.endPos;
            // Cleanup leaves the chip fully opaque with its new sprite and hides the Inside child
            // again.
            if(changeSprite != null)
            {
                this.changeSprite = null;
                Color ncol = Color.white;
                this.selfImage.color = ncol;
                ncol.a = 0;
                this.insideImage.color = ncol;
                this.insideImage.gameObject.SetActive(false);
            }
            
            ReportFinishPlay();
        }
    }

    private void VibrateUpdate()
    {
        // The jitter radius grows with progress, from 0 to 0.05 units at the end.
        Vector2 accepted2 = Random.insideUnitCircle * 0.05f * DeltaTime();
        Vector3 accepted = new Vector3(accepted2.x, accepted2.y, 0);
        this.transform.localPosition = startPos + accepted;
        if(DeltaTime() == 1)
        {
            this.enabled = false;
            this.transform.localPosition = this.startPos;
            ReportFinishErase();
        }
    }


    private void ShakeUpdate(){
		Vector3 accepted = this.LinearMove( DeltaTime() );
        this.transform.localPosition = accepted;
		if(DeltaTime () == 1){
            // The leg that starts after counter reaches 0 settles onto the cell; when it ends the
            // shake stops without any report.
            if(counter == 0)
            {
                this.enabled = false;
                this.transform.localPosition = this.endPos;
            }
            else
            {
                counter--;
                Bounce();
            }
			
		}
	}

	private void GoalUpdate(){
		Vector3 accepted = this.BezierMove( DeltaTime() );
		this.transform.position = accepted;
		if(DeltaTime () == 1){
			this.enabled = false;
            ReportFinishGoal();
			// Destroy takes effect at the end of the frame, so the lines after it still hide the
			// sprite and stop the trail.
			Destroy(this.gameObject);
            this.selfImage.enabled = false;
            ParticleSystem ps = this.GetComponentInChildren<ParticleSystem>();
            if(ps)
            {
                ps.Stop();
            }
			Invoke("DestroyObject", 2f);
		}
	}

    private void GoalElixirUpdate()
    {
        Vector3 accepted = this.LinearMove(DeltaTime());
        Vector3 accscale = this.LinearScale(DeltaTime());
        this.transform.position = accepted;
        this.transform.localScale = accscale;
        if (DeltaTime() == 1)
        {
            this.enabled = false;
            ReportFinishGoalElixir();
            Destroy(this.gameObject);
        }
    }


    private void PotionUpdate() {
		Vector3 accepted = this.LinearMove( DeltaTime() );
		Vector3 accscale = this.LinearScale( DeltaTime() );
        this.transform.position = accepted;
		this.transform.localScale = accscale;
		// The chip is kept after reporting; this is the only erase step that does not destroy it.
		if(DeltaTime () == 1){
			this.enabled = false;
			ReportFinishPotion();
		}
	}

    private void DriftUpdate(){
		Vector3 accepted = this.LinearMove( DeltaTime() );
		Vector3 accrot = this.LinearRot( DeltaTime() );
        this.transform.localPosition = accepted;
		// LinearRot fills only z, used here as the angle around the forward axis.
		this.transform.localRotation = Quaternion.AngleAxis(accrot.z, Vector3.forward);
		if(DeltaTime () == 1){
			this.enabled = false;
			Destroy(this.gameObject);
		}
	}

	private void EraseUpdate(){
		Color accepted = this.LinearRecolor( DeltaTime() );
		this.selfImage.color = accepted;
		if(DeltaTime() == 1){
			this.enabled = false;
            this.transform.localPosition = this.endPos;
			this.selfImage.color = this.endCol;
             Destroy(this.gameObject);
		}
	}

    private void EraseTileUpdate(){
        Color accepted = this.LinearRecolor( DeltaTime() );
        this.selfImage.color = accepted;
        if(DeltaTime() == 1){
            this.enabled = false;
            this.transform.localPosition = this.endPos;
            this.selfImage.color = this.endCol;
            Destroy(this.gameObject);
        }
    }

    private void DropUpdate(){
        Vector3 accepted = this.LinearMove( DeltaTime() );
        this.transform.localPosition = accepted;
        if(DeltaTime() == 1){
            this.enabled = false;
            this.transform.localPosition = this.endPos;
            // Renames the chip from goalPos, e.g. Chip3-5 for (3, 5), the format GetSelfPos parses
            // back.
            string name = "Chip" + this.goalPos.x.ToString() + "-" + this.goalPos.y.ToString();
            this.name = name;
            ReportFinishDrop();
        }
    }

    /// <summary>
    /// Like DropUpdate but also fades in, and after reporting the drop it hands itself to
    /// BoardLogic.ReportGenerator.
    /// </summary>
    private void AppearDropUpdate(){
        Vector3 accepted = this.LinearMove( DeltaTime() );
        Color accCol = this.LinearRecolor( DeltaTime() );
        this.transform.localPosition = accepted;
        this.selfImage.color = accCol;
        if(DeltaTime() == 1){
            this.enabled = false;
            this.transform.localPosition = this.endPos;
            this.selfImage.color = this.endCol;
            string name = "Chip" + this.goalPos.x.ToString() + "-" + this.goalPos.y.ToString();
            this.name = name;
            ReportFinishDrop();
            ReportGenerator();
        }
    }

    private void AnimationUpdate(){
        // Polls the Animation each frame and destroys the chip once its clip has stopped.
        if(!this.selfAnim.isPlaying){
            this.enabled = false;
            Destroy(this.gameObject);
        }
    }

    private Vector2 GetSelfPos(){
        string name = this.name;
        Vector2 selfGoal = new Vector2();
        name = name.Replace("Chip", string.Empty);
        // Reverses the drop naming: Chip3-5 loses the prefix, splits at the first '-' into 3 and
        // 5, and returns (3, 5).
        string[] poses = name.Split(new char[] { '-' }, 2);
        selfGoal.x = float.Parse(poses[0]);
        selfGoal.y = float.Parse(poses[1]);
        return selfGoal;
    }

	private void ReportFinishPlay(){
		BoardLogic.Instance.ReportAnim( goalPos );
	}

    private void ReportFinishGoal( ){
        // For GOAL, put a float into argAbs in erasing
        BoardLogic.Instance.ReportAnimGoal( argAbs );
    }

    private void ReportFinishGoalElixir()
    {
        // For GOAL, put a float into argAbs in erasing
        BoardLogic.Instance.ReportAnimGoalElixir( argAbs );
    }

    private void ReportFinishPotion( ){
        // For POTION, put a float into argAbs in erasing
        BoardLogic.Instance.ReportAnimPotion( argAbs );
    }

	private void ReportFinishDrop(){
		BoardLogic.Instance.ReportDrop(goalPos, gameObject);
	}
    
    private void ReportFinishErase(){
		print("Tile Anim Report Erase");
        BoardLogic.Instance.ReportErase( this.goalPos );
    }
    
    private void ReportGenerator(){
        BoardLogic.Instance.ReportGenerator ( gameObject );
    }

    private void Bounce(){
        // ShakeUpdate calls this only after a leg has finished, so this check holds there.
        if(DeltaTime() == 1){
            if(counter > 0){
                // Every leg after the first swings to the other side of the cell by a quarter of
                // the previous swing, e.g. a 0.04 dip gives 0.01 above.
                float rest = BoardVisualizer.Instance.GetChipPos3(goalPos).y;
                float diff = rest - endPos.y;
                endPos.y = rest + (diff / 4);
            }
            else if(counter == 0){
                // After the last decrement the final leg aims straight back at the cell.
                endPos = BoardVisualizer.Instance.GetChipPos3(goalPos);
            }
            // The next leg starts from where the chip is now, with the clock restarted.
            this.startPos = this.transform.localPosition;
            this.startTime = Time.time;
        }
    }

    /// <summary>
    /// Normalized progress: with time 0.15 and 0.06 s elapsed it returns 0.4; from 0.15 s on it
    /// returns exactly 1, which the step methods test with ==, and a duration of 0 returns 1 at
    /// once.
    /// </summary>
    private float DeltaTime() {
        float deltaTime = Time.time - this.startTime;
        if(deltaTime < this.time){
            return deltaTime / this.time;
        }
        else{
            return 1;
        }
    }

    /// <summary>
    /// Interpolates x and y only; z stays at startPos.z.
    /// </summary>
    private Vector3 LinearMove(float delta){
        Vector3 result = this.startPos;
        result.x = Mathf.Lerp(this.startPos.x, this.endPos.x, delta);
        result.y = Mathf.Lerp(this.startPos.y, this.endPos.y, delta);
        return result;
    }

    /// <summary>
    /// Cosine ease-in-out: 0.5 * (1 - cos(pi * d)) is 0, 0.5 and 1 at d = 0, 0.5 and 1, so motion
    /// starts and ends slowly.
    /// </summary>
    private Vector3 SineMove( float delta ){
        Vector3 result = this.startPos;
        float cosmod = Mathf.Cos(Mathf.PI * delta);
        return result + (this.endPos - this.startPos) * 0.5f * (1.0f - cosmod);
    }

    /// <summary>
    /// Quadratic Bezier per axis, with the same scalar bezierMod as the control coordinate on x, y
    /// and z; at d = 0.5 each axis is 0.25 * start + 0.5 * bezierMod + 0.25 * end.
    /// </summary>
    private Vector3 BezierMove(float delta){
        Vector3 result = this.startPos;
        result.x = (1 - delta) * (1 - delta) * this.startPos.x + 2 * delta * (1 - delta) * this.bezierMod + delta * delta * this.endPos.x;
        result.y = (1 - delta) * (1 - delta) * this.startPos.y + 2 * delta * (1 - delta) * this.bezierMod + delta * delta * this.endPos.y;
        result.z = (1 - delta) * (1 - delta) * this.startPos.z + 2 * delta * (1 - delta) * this.bezierMod + delta * delta * this.endPos.z;
        return result;
    }

    /// <summary>
    /// Keeps startCol's RGB and interpolates only alpha.
    /// </summary>
    private Color LinearRecolor(float delta){
        Color result = this.startCol;
        result.a = Mathf.Lerp(this.startCol.a, this.endCol.a, delta);
        return result;
    }

    private Vector3 LinearRot(float delta){
        Vector3 result = new Vector3(0, 0, 0);
        result.z = Mathf.Lerp(this.startRot, this.endRot, delta);
        return result;
    }

    /// <summary>
    /// Scales x and y only; z keeps startScale.z.
    /// </summary>
    private Vector3 LinearScale(float delta){
        Vector3 result = this.startScale;
        result.x = Mathf.Lerp(this.startScale.x, this.endScale.x, delta);
        result.y = Mathf.Lerp(this.startScale.y, this.endScale.y, delta);
        return result;
    }
	

}
