/*
 * Animates one board piece as a small state machine. The public TileBuild, Build, Win and Lose
 * calls set the motion type, timing and positions, then enable the component so Update dispatches
 * on type each frame. Build and TileBuild end by reporting to the BoardLogic singleton. Win and
 * Lose first shake the piece, then switch to a linear WIN move away from the center or downward,
 * and at its end the piece destroys itself. Disabling the component stops the per-frame work.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoardAnim : MonoBehaviour {
	private BoardAnimType type;
	private Vector3 startPos;
	private Vector3 endPos;
	private float startTime;
	private Vector3 goalPos;
	private float speed;
	private float time;

	public AudioClip buildedClip;
	private BoardLogic logicCenter;
	private AudioSource selfAudio;
	private SpriteRenderer selfImage;
	public Transform trailParticle;

	void Start()
	{
	}

	/// <summary>
	/// Spawns the trail particle as a child, puts the piece at centerPos in world space with local
	/// z forced to 0, and starts a 0.5-second TILE interpolation.
	/// </summary>
	public void TileBuild(Vector3 centerPos)
	{
		Transform particle  = Instantiate(trailParticle);

		particle.SetParent(transform);
		particle.localPosition = Vector3.zero;
		particle.localScale = Vector3.one;

		time = 0.5f;
		logicCenter = GetComponentInParent<BoardLogic>();
		selfImage = GetComponent<SpriteRenderer>();
		goalPos = new Vector3();

		transform.position = centerPos;

		startPos = transform.localPosition;
		startPos.z = goalPos.z;
		transform.localPosition = startPos;

		type = BoardAnimType.TILE;
		selfImage.enabled = true;
		startTime = Time.time;

		enabled = true;
	}

	/// <summary>
	/// Drops the piece from origin's height to its current world position at 12 units per second;
	/// BuildEnd plays its clip on the AudioSource fetched here.
	/// </summary>
	public void Build(Vector3 origin)
	{
		selfAudio = GetComponent<AudioSource>();
		logicCenter = GetComponentInParent<BoardLogic>();

		goalPos = transform.localPosition;

		endPos = transform.position;
		startPos = origin;
		startPos.x = endPos.x;
		startPos.z = endPos.z;

		speed = 12;
		type = BoardAnimType.BUILD;

		transform.position = startPos;
		gameObject.SetActive(true);

		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).gameObject.SetActive(true);

		if (startPos.y == endPos.y)
		{
			BuildEnd();
		}
		else
		{
			enabled = true;
		}
	}

	public void Win(Vector3 center)
	{
		time = 1.5f;
		startPos = transform.localPosition;
		goalPos = center;

		startTime = Time.time;
		type = BoardAnimType.VIBRATE;

		enabled = true;
	}

	public void Lose(float dropTime)
	{
		time = dropTime;
		startTime = Time.time;
		startPos = transform.localPosition;
		type = BoardAnimType.VIBRATEALL;

		enabled = true;
	}

	private void Spread()
	{
		startPos = transform.localPosition;
		endPos = startPos;

		float dirX = goalPos.x - startPos.x;
		float dirY = goalPos.y - startPos.y;

		// Points outward from the center through the piece, scaled to 10 units; a piece exactly at
		// the center gets a zero vector from Normalize and stays put.
		Vector2 dir = new Vector2(-dirX, -dirY);
		dir.Normalize();
		Vector2 dropPos = dir * 10;			

		endPos.x += dropPos.x;
		endPos.y += dropPos.y;
		time = 1.5f;
		startTime = Time.time;
		type = BoardAnimType.WIN;

		StartAnim();
	}

	private void Drop()
	{
		startPos = transform.localPosition;
		endPos = startPos;
		endPos.y -= 10;
		time = 1.0f;
		startTime = Time.time;
		type = BoardAnimType.WIN;

		StartAnim();
	}

	private void StartAnim()
	{
		enabled = true;
	}

	/// <summary>
	/// The checks run one after another, so when a vibration ends and switches type to WIN,
	/// WinUpdate also runs in that same frame at progress 0.
	/// </summary>
	void Update()
	{
		if (type == BoardAnimType.BUILD)
		{
			BuildUpdate();
		}

		if (type == BoardAnimType.VIBRATE)
		{
			VibrateUpdate();
		}

		if (type == BoardAnimType.VIBRATEALL)
		{
			VibrateUpdate();
		}

		if (type == BoardAnimType.WIN)
		{
			WinUpdate();
		}

		if (type == BoardAnimType.TILE)
		{
			TileUpdate();
		}
	}

	private void TileUpdate()
	{
		Vector3 newPos = LinearMove(DeltaTime());
		transform.localPosition = newPos;

		if (DeltaTime() == 1)
		{
			TileEnd();
		}
	}

	private void BuildUpdate()
	{
		Vector3 temp = transform.position;
		temp.y -= (speed * Time.deltaTime);
		transform.position = temp;

		// Motion only goes downward, so an origin below the target passes this check on the first
		// frame and snaps straight to endPos.
		if (transform.position.y <= endPos.y)
		{
			BuildEnd();
		}
	}

	private void WinUpdate()
	{
		Vector3 newPos = LinearMove(DeltaTime());
		transform.localPosition = newPos;

		if (DeltaTime() == 1)
		{
			enabled = false;
			Destroy(gameObject);
		}
	}

	private void VibrateUpdate()
	{
		// The shake radius grows from 0 to 0.1 as progress reaches 1, and each frame applies it to
		// the saved startPos rather than adding it to the last offset.
		Vector2 offsetVec2 = (UnityEngine.Random.insideUnitCircle * 0.1f) * DeltaTime();
		Vector3 offsetVec3 = new Vector3(offsetVec2.x, offsetVec2.y, 0);
		transform.localPosition = startPos + offsetVec3;
		
		if (DeltaTime() == 1)
		{
			enabled = false;
			// Restores the rest position before Spread or Drop reads it as their new start.
			transform.localPosition = startPos;

			if (type == BoardAnimType.VIBRATE)
			{
				VibrateEnd();
			}

			if (type == BoardAnimType.VIBRATEALL)
			{
				VibrateAllEnd();
			}
		}
	}

	private void BuildEnd()
	{
		enabled = false;

		selfAudio.clip = buildedClip;
		selfAudio.Play();
		transform.position = endPos;

		BoardLogic.Instance.ReportBuild();
	}
	
	private void TileEnd()
	{
		enabled = false;

		transform.localPosition = endPos;
		BoardLogic.Instance.ReportBuildTile();
	}

	private void VibrateEnd()
	{
		enabled = false;
		
		Spread();
	}

	private void VibrateAllEnd()
	{
		enabled = false;

		Drop();
	}

	private Vector3 LinearMove(float delta)
	{
		Vector3 temp = startPos;
		temp.x = Mathf.Lerp(startPos.x, endPos.x, delta);
		temp.y = Mathf.Lerp(startPos.y, endPos.y, delta);
		temp.z = Mathf.Lerp(startPos.z, endPos.z, delta);
		return temp;
	}

	/// <summary>
	/// Elapsed time over duration, clamped to exactly 1f so the == 1 checks can fire; a duration of
	/// 0 returns 1 at once, as with Lose(0).
	/// </summary>
	private float DeltaTime() // Between 0 ~ 1
	{
		float delta = Time.time - startTime;

		if (delta < time)
		{
			return delta / time;
		}

		return 1f;
	}
}
