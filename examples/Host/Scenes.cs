// The scenes, as Unity would load them: the objects, children, prefabs, clips and inspector values
// that the game's scripts use, built with the real classes. Each scene's roots are built inactive
// and woken together at the end, so every Awake sees the scene's values as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {

	static List<GameObject> roots = new List<GameObject>();
	static Transform prefabs;

	public static void Build (string scene) {
		roots = new List<GameObject>();
		prefabs = Root("Prefabs").transform;
		switch (scene) {
			case "MainMenu": BuildMainMenu(); break;
			case "Gameplay": BuildGameplay(); break;
			case "Upgrade": BuildUpgrade(); break;
			case "Opening": BuildStory(StoryType.Opening); break;
			case "Ending": BuildStory(StoryType.Ending); break;
		}
		Wake();
	}

	/// The persistent object of the first scene: GameManager, SceneChanger, CheatControl and
	/// StartupControl, with the music player as its child.
	public static void BuildBoot () {
		roots = new List<GameObject>();
		GameObject boot = Root("SceneChanger");
		boot.tag = "SceneChanger";
		Add<StartupControl>(boot);
		GameManager gm = Add<GameManager>(boot);
		gm.levelAvailable = new[] { 2, 2 };
		gm.minRandomLevel = new[] { 1, 1 };
		gm.chapterCount = 2;
		gm.upgradeCount = 4;
		gm.upgradeCostText = Asset("Texts/UpgradeCosts");
		Add<SceneChanger>(boot);
		Add<CheatControl>(boot);
		GameObject bgm = Child(boot, "BGM");
		Add<AudioSource>(bgm).loop = true;
		Add<BGMControl>(bgm);
		Wake();
	}

	static void Wake () {
		foreach (GameObject root in roots) {
			if ((prefabs == null || root != prefabs.gameObject) && !sleeping.Contains(root)) root.SetActive(true);
		}
		sleeping.Clear();
	}

	static readonly HashSet<GameObject> sleeping = new HashSet<GameObject>();

	// Building blocks -------------------------------------------------------------------------

	/// A root object of the scene, woken with the others when the scene is built.
	public static GameObject Root (string name, bool active = true, bool rect = false) {
		GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		go.SetActive(false);
		roots.Add(go);
		if (!active) sleeping.Add(go);
		return go;
	}

	public static GameObject Child (GameObject parent, string name, bool active = true) {
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.SetActive(active);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	/// A prefab: kept out of the scene under an inactive holder; Instantiate wakes the copy.
	public static GameObject Prefab (string name) { return Child(prefabs.gameObject, name); }

	public static T Add<T> (GameObject go) where T : Component { return go.AddComponent<T>(); }

	public static TextAsset Asset (string path) { return Resources.Load<TextAsset>(path); }

	public static AudioClip Sound (string name, float length = 0.5f) { return AudioClip.Create(name, length); }

	public static Sprite Blank (string name = "Blank") { return Sprite.Create(name); }

	/// A Text on a new child, as the scene's UI holds it.
	public static Text Label (GameObject parent, string name, string text = "") {
		Text t = Add<Text>(Child(parent, name));
		t.text = text;
		return t;
	}

	/// An animation clip of the given length whose events call the named methods at their times.
	public static AnimationClip Clip (string name, float length, params object[] events) {
		AnimationClip clip = new AnimationClip { name = name, length = length };
		for (int i = 0; i + 1 < events.Length; i += 2) {
			clip.AddEvent(new AnimationEvent { time = Convert.ToSingle(events[i]), functionName = (string)events[i + 1] });
		}
		return clip;
	}

	/// A legacy Animation holding the clips; the first plays automatically when wanted.
	public static Animation Anim (GameObject go, bool playAutomatically, params AnimationClip[] clips) {
		Animation anim = go.GetComponent<Animation>() ?? Add<Animation>(go);
		anim.playAutomatically = playAutomatically;
		foreach (AnimationClip c in clips) anim.AddClip(c, c.name);
		return anim;
	}

	/// A legacy Animation with clips of one length and no events, one per name.
	public static Animation Anim (GameObject go, params string[] clipNames) {
		return Anim(go, false, clipNames.Select(n => Clip(n, 0.5f)).ToArray());
	}
}
