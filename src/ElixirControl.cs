/*
 * Plays an elixir pickup. TriggerElixirEffect looks up its components and stores the target
 * position, type and goal index. It then sets the clip and sprite for that type, activates the
 * object, and plays the voice, the background sound and a particle system. After the voice clip's
 * length, ToGoal passes the stored position and type to TileAnim.GoalElixir. SetElixir only swaps
 * the sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElixirControl : MonoBehaviour {
	public AudioClip[]							elixirVoices					= null;
	public Sprite[]								elixirSprites					= null;
	private Animation							selfAnimation					= null;
	private AudioSource							selfAudio						= null;
	private AudioSource							eGetAudio						= null;
	private ParticleSystem						selfParticle					= null;
	private TileAnim							selfAnim						= null;
	private Image								selfImage						= null;
	private Vector3								tPos							= Vector3.zero;
	private int									eType							= 0;
	private float								gIndex							= 0.0f;
	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// Called from TriggerElixirEffect rather than Start, so the components are looked up again on
	/// every trigger.
	/// </summary>
	void InitVars() {
		selfAnim							= GetComponent<TileAnim>();
		selfAnimation						= GetComponent<Animation>();
		selfAudio							= GetComponent<AudioSource>();
		eGetAudio							= transform.Find( "ElixirBGSound" ).GetComponent<AudioSource>();
		selfImage							= transform.Find( "ElixirImage" ).GetComponent<Image>();
	}

	public void SetElixir( int elixirType ) {
		// The image is looked up here so this works even if InitVars has not run.
		selfImage							= transform.Find( "ElixirImage" ).GetComponent<Image>();
		selfImage.sprite					= elixirSprites [ elixirType ];
	}

	public void TriggerElixirEffect( Vector3 targetPos, int elixirType, float goalIndex ) {
		InitVars();
		tPos								= targetPos;
		eType								= elixirType;
		gIndex								= goalIndex;
		AudioClip clip						= elixirVoices [elixirType];
		// The particle system is found under this object's parent, as a sibling, not as a child.
		selfParticle						= transform.parent.Find( "ElixirParticle" ).GetComponent<ParticleSystem>();
		selfAudio.clip						= clip;
		selfImage.sprite					= elixirSprites [ elixirType ];
		float length						= clip.length;
		gameObject.SetActive( true );
		selfAudio.Play ();
		eGetAudio.Play ();
		selfParticle.Play ();
		// The delay equals the voice clip's length, so the move to the goal starts as the voice
		// ends.
		Invoke ("ToGoal", length);
	}

	public void ToGoal() {
		selfAnim.GoalElixir( tPos, eType );
	}
	// Update is called once per frame
	void Update () {
	
	}
}
