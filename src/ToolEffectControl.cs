using UnityEngine;
using DigitalRuby.LightningBolt;

/// <summary>
/// Plays its sound at once, or after wait seconds through StartAnim, and destroys itself at wait +
/// duration.
/// </summary>
public class ToolEffectControl : MonoBehaviour
{
	public AudioClip soundClip;

	// Length of the effect
	public float duration;

	// Waiting time between effect called and effect executed
	public float wait;

	//When transform is signed, Call They'ar Animation Component When Effect Triggered
	public Transform invoker;

	private AudioSource selfAudio;	

	// Use this for initialization
	void Start()
	{
		selfAudio = GetComponent<AudioSource> ();
		selfAudio.clip = soundClip;

		// With no wait, the invoker is never started, and only the sound plays.
		if (wait > 0)
		{
			Invoke ("StartAnim", wait);
		}
		else
		{
			selfAudio.Play();
		}
		Invoke ("DestroyEffect", wait+duration);
	}

	private void StartAnim()
	{
		selfAudio.Play ();
		if (invoker) 
		{
			Animator invokerAnim = invoker.GetComponent<Animator> ();

			// Turns on the invoker's Animator if it has one; otherwise the invoker object is
			// activated.
			if(invokerAnim)
			{
				invokerAnim.enabled = true;
			}
			else
			{
				invoker.gameObject.SetActive(true);
			}
		}
	}

	private void DestroyEffect()
	{
		Destroy(gameObject);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// The lightning end is set relative to this effect's position; from (1,0,0) to (3,2,0) it
	/// gives (2,2,0).
	/// </summary>
	public void SetLightningEnd(Vector3 endPos)
	{
		//Set Start
		Vector3 startPos = transform.position;

		//Normalize End Position
		Vector3 endPosNorm = endPos - startPos;

		LightningBoltScript lightning = GetComponentInChildren<LightningBoltScript> ();
		if (lightning) 
		{
			print ("Have Lightning Script");
			print ("Lightning End Pos :" + endPosNorm);
			lightning.EndPosition = endPosNorm;
		}
	}

	/// <summary>
	/// Multiplies each particle system's constant start size by scale; only the constant value is
	/// read, so curve sizes are not kept.
	/// </summary>
	public void SetLightningScale(float scale)
	{
		foreach(ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
		{
			print ("Particle Size " + particle.main.startSize.constant);

			ParticleSystem.MainModule main = particle.main;
			main.startSize = scale*particle.main.startSize.constant;

			print ("Particle Size Post " + particle.main.startSize.constant);
		}
	}
}
