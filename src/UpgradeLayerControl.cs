/*
 * Shows the scene layers that match the player's upgrades. Start reads the chapter and bought
 * flags from the GameManager, collects every UpgradeLayer below this object and gives each the
 * particle duration. It then applies the upgrades already earned, instantly. TriggerUpgrade is a
 * coroutine that plays a newly bought upgrade with sound and effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeLayerControl : MonoBehaviour {

	public int chapterIndex;
	public bool[] upgrades;
	public int chapterCount;
	/// <summary>
	/// Slots per chapter, set in the Inspector; LoadSaved does not load it, so the layer bounds
	/// depend on it matching UpgradeControl's value.
	/// </summary>
	public int upgradeCount;
	public AudioClip shineAudio;

	GameManager gameManager;

	public float circleEffectDuration = 2.00f;
	public float upgradeParticleDuration = 10.00f;

	Transform circleEffect;
	UpgradeLayer[] upgradeLayers;
	AudioSource upgradeAudio;

	// Use this for initialization
	void Start () {
		LoadSaved();
		InitVars();
		InitInitialLayer();
	}

	void InitVars() {
		upgradeLayers = GetComponentsInChildren<UpgradeLayer>();
		foreach(var l in upgradeLayers) {
			l.SetUpgradeParticleDuration(upgradeParticleDuration);
		}

		upgradeAudio = transform.Find("SFX").GetComponent<AudioSource>();
		circleEffect = transform.Find("CirclingEffect");
		circleEffect.gameObject.SetActive(false);
	}

	/// <summary>
	/// 1 s wait, then the shine sound and circle effect, then 0.5 s more, then every layer whose id
	/// equals index runs TriggerUpdate; several layers may share one id.
	/// </summary>
	public IEnumerator TriggerUpgrade(int index) {
		yield return new WaitForSeconds(1.0f);

		upgradeAudio.clip = shineAudio;
		upgradeAudio.Play();
		TriggerCircleEffect();

		yield return new WaitForSeconds(0.5f);

		List<UpgradeLayer> triggeredLayer = new List<UpgradeLayer>();
		for(int i=0;i<upgradeLayers.Length;i++) {
			int i_id = upgradeLayers[i].upgradeId;
			if(i_id == index) {
				triggeredLayer.Add(upgradeLayers[i]);
			}
		}
		if(triggeredLayer.Count > 0) {
			for(int i=0;i<triggeredLayer.Count;i++) {
				triggeredLayer[i].TriggerUpdate();
			}
		}
	}

	public void InitInitialLayer() {
		// With upgradeCount 4 in chapter 3 the bounds are 8 and 12: ids below 8 always show as
		// upgraded, id 9 only when upgrades[1] is set, and ids from 12 up are left alone.
		int lowerBound = (chapterIndex-1) * upgradeCount;
		int upperBound = lowerBound + 4; //+4 because some chapter not used all 4 upgrade; therefore make fixed 4
		for(int i=0;i<upgradeLayers.Length;i++) {
			bool upgrade = false;
			int id = upgradeLayers[i].upgradeId;
			if(id < upperBound) {
				if(id < lowerBound) {
					upgrade = true;
				} else {
					for(int j=0;j<upgrades.Length;j++) {
						 if(upgrades[j] && id == (lowerBound+j)) {
							upgrade = true;
							break;
						}
					}
				}
			}
			if(upgrade) {
				upgradeLayers[i].Upgrade();
			}
		}
	}

	//Load saved chapter and upgrade state from the game manager
	void LoadSaved() {
		gameManager = GameObject.Find("SceneChanger").GetComponent<GameManager>();
		chapterIndex = gameManager.chapterIndex;
		upgrades = gameManager.upgrade;
	}

	void TriggerCircleEffect() {
		Animation circleEffectAnim = circleEffect.GetComponent<Animation>();
		circleEffect.gameObject.SetActive(true);
		// With an Animation the effect stays active after playing; without one it is hidden after
		// circleEffectDuration seconds.
		if(circleEffectAnim) {
			circleEffectAnim.Play();
		} else {
			print ("Trigger Circle Particles");
			Invoke ("HideCircleEffect", circleEffectDuration);
		}
	}

	void HideCircleEffect() {
		print ("Hide Circle Particles");
		circleEffect.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
