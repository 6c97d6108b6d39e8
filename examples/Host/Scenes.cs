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

	/// A HintController with the places it looks up.
	static HintController HintShower (GameObject parent, string name) {
		GameObject hints = Child(parent, name);
		Child(hints, "ElixirPlace");
		Child(hints, "SpiderPlace");
		return Add<HintController>(hints);
	}

	/// The pop-up hints of a scene's HintController: the titled and tooltip prefabs and the hint
	/// list shared by every scene: id h reads line 2h (title) or 2h+1 (tooltip)
	/// of Texts/Hints; tooltips point at the tool buttons, the element star and the hint places.
	static void HintList (HintController hinter, Transform tools, Transform elementStar) {
		hinter.tutorialPrefab = new[] { TitledHintPrefab(), TooltipPrefab() };
		Transform hints = hinter.transform;
		TextAsset text = Asset("Texts/Hints");
		HintData Titled (HintType type, string args, int id) {
			return new HintData { tutorialType = TutorialType.Tutorial, text = text, textIndex = 2 * id, hintType = type, arguments = args };
		}
		HintData Tip (HintType type, string args, int id, Transform place) {
			return new HintData { tutorialType = TutorialType.ToolTipUpperLeft, text = text, textIndex = 2 * id + 1, hintType = type, arguments = args, placement = place };
		}
		HintData[] list = new HintData[17];
		list[0] = Titled(HintType.ChapterStart, "1", 0);
		list[1] = Titled(HintType.ChapterStart, "2", 1);
		for (int t = 0; t < 9; t++) list[2 + t] = Tip(HintType.Tool, t.ToString(), 2 + t, tools?.Find("Tool" + t));
		list[11] = Titled(HintType.FirstUpgrade, "", 11);
		list[12] = Titled(HintType.Objective, "", 12);
		list[13] = Tip(HintType.UpgradeAffordable, "", 13, elementStar);
		list[14] = Tip(HintType.Elixir, "", 14, hints.Find("ElixirPlace"));
		list[15] = Titled(HintType.Disable, "", 15);
		list[16] = Tip(HintType.Spider, "", 16, hints.Find("SpiderPlace"));
		hinter.hintDatas = list;
	}

	/// The titled pop-up (TutorialType Tutorial): title, picture, typed text, voice and OK.
	static Transform TitledHintPrefab () {
		GameObject hint = Prefab("TitledHint");
		Anim(hint, false, Clip("TutorialTitledEnter", 0.5f), Clip("TutorialTitledExit", 0.5f));
		TitledHintControl control = Add<TitledHintControl>(hint);
		GameObject voice = Child(hint, "Voice");
		Add<AudioSource>(voice);
		Add<SFXControl>(voice);
		Label(hint, "TitleText");
		Add<Image>(Child(hint, "Image"));
		Add<ChatTypewriter>(Label(hint, "ContentText").gameObject);
		Add<Button>(Child(hint, "HintOK")).onClick.AddListener(control.OKPressed);
		return hint.transform;
	}

	/// The tooltip (the other TutorialTypes): one line, four arrows and OK.
	static Transform TooltipPrefab () {
		GameObject hint = Prefab("TooltipHint");
		SimpleHintControl control = Add<SimpleHintControl>(hint);
		Label(hint, "ContentText");
		for (int i = 0; i < 4; i++) Child(hint, "Arrow" + i);
		Add<Button>(Child(hint, "TooltipOK")).onClick.AddListener(control.OKPressed);
		return hint.transform;
	}
}
