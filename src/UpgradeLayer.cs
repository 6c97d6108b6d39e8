/*
 * Controls one scene layer tied to a global upgrade id. InitVars hides every child tagged Prop and
 * every SmallsAnimControl descendant, and it keeps the children tagged PropNeg. A Showing layer
 * hides its own sprite until upgraded, while a Hiding layer shows it until then. Upgrade snaps to
 * the upgraded state: props turn on, PropNeg children turn off and the own sprite flips.
 * TriggerUpdate does the same and adds blinks, particles and delayed audio.
 */
using System.Collections.Generic;
using UnityEngine;

public enum UpgradeType {
	Showing, Hiding
}

public class UpgradeLayer : MonoBehaviour {

	public int	upgradeId;
	public UpgradeType upgradeType;

	public AudioClip upgradeSound;

	private SpriteRenderer selfImage;
	private ParticleSystem selfParticle;
	private AudioSource upgradeAudio;
	private List<GameObject> peopleList;
	private List<GameObject> propNegList;
	private float upgradeParticleDuration;

	// Use this for initialization
	void Start () {
		// A null peopleList marks setup as not yet done; Upgrade checks it too, because
		// UpgradeLayerControl may call Upgrade from its own Start before this Start runs.
		if(peopleList == null) {
			InitVars();
		}
	}

	void InitVars() {
		selfImage = GetComponent<SpriteRenderer>();
		selfParticle = transform.Find("UpgradeParticle").GetComponent<ParticleSystem>();
		selfParticle.gameObject.SetActive(false); 

		if(transform.Find("UpgradeAudio") != null) {
			upgradeAudio = transform.Find("UpgradeAudio").GetComponent<AudioSource>();
		}

		peopleList = new List<GameObject>();
		propNegList = new List<GameObject>();
		SmallsAnimControl[] smalls = transform.GetComponentsInChildren<SmallsAnimControl>();
		for(int i=0;i<transform.childCount;i++) {
			GameObject child = transform.GetChild(i).gameObject;
			if(child.tag == "Prop") {
				peopleList.Add(child);
			} else if (child.tag == "PropNeg") {
				propNegList.Add(child);
			}
		}
		for(int i=0;i<smalls.Length;i++) {
			peopleList.Add(smalls[i].gameObject);
		}
		for(int i=0;i<peopleList.Count;i++) {
			peopleList[i].SetActive(false);
		}

		//Hiding upgrade emerged this and inactive children
		if(upgradeType == UpgradeType.Showing) {
			selfImage.enabled = false;
		} else {
			selfImage.enabled = true;
		}
	}

	//Called from parent
	public void SetUpgradeParticleDuration(float duration) {
		upgradeParticleDuration = duration;
	}

	public void Upgrade() {
		if(peopleList == null) {
			InitVars();
		}
		if(upgradeType == UpgradeType.Showing) {
			selfImage.enabled = true;
		} else {
			selfImage.enabled = false;
		}
		for(int i=0;i<peopleList.Count;i++) {
			peopleList[i].SetActive(true);
		}
		for(int i=0;i<propNegList.Count;i++) {
			propNegList[i].SetActive(false);
		}
	}

	public void TriggerUpdate() {
		Upgrade();
		for(int i=0;i<propNegList.Count;i++) {
			Transform blinker = propNegList[i].transform.Find("Blinker");
			// A PropNeg child with a Blinker is made active again with its own sprite hidden, so
			// only the blinker shows, through BlinkerNeg or the Animator's blinking trigger.
			if(blinker) {
				Animation anim = blinker.GetComponent<Animation>();
				if(anim) {
					propNegList[i].SetActive(true);
					propNegList[i].GetComponent<SpriteRenderer>().enabled = false;
					anim.clip = anim.GetClip("BlinkerNeg");
					anim.Play();
				}

				Animator animator = blinker.GetComponent<Animator>();
				if(animator) {
					propNegList[i].SetActive(true);
					animator.SetTrigger("blinking");
				}
			}
		}
		for(int i=0;i<peopleList.Count;i++) {
			Transform blinker = peopleList[i].transform.Find("Blinker");
			if(blinker && blinker.GetComponent<Animation>()) {
				Animation anim = blinker.GetComponent<Animation>();
				anim.clip = anim.GetClip("Blinker");
				anim.Play();
			}
		}
		TriggerUpgradeParticle();
		// The audio waits 2 s and plays only when an UpgradeAudio child exists and upgradeSound is
		// assigned.
		Invoke("PlayUpgradeAudio", 2.0f);

		//Blink if this upgrade is shown type
		if(upgradeType == UpgradeType.Showing) {
			Animation blink = GetComponent<Animation>();
			blink.Play("UpgradeBlink", PlayMode.StopAll);
		}
	}

	private void TriggerUpgradeParticle() {
		selfParticle.gameObject.SetActive(true);
		selfParticle.Play();
		// Stop ends emission after the duration but leaves the particle object active.
		Invoke("HideUpgradeParticle", upgradeParticleDuration);
	}

	void HideUpgradeParticle() {
		selfParticle.Stop();
	}

	public void PlayUpgradeAudio() {
		if(upgradeAudio != null && upgradeSound) {
			upgradeAudio.clip = upgradeSound;
			upgradeAudio.Play();
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
