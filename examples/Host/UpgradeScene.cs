// The "Upgrade" scene, as the host builds it.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {

	/// <summary>
	/// Shared with the gameplay scene, where these names label the element panel in the same order.
	/// </summary>
	static readonly string[] elementNames = { "Fruit", "Flower", "Elixir", "Stone", "Silk" };

	/// <summary>
	/// Loads the clip again on every call instead of caching it.
	/// </summary>
	static AudioClip UpgradeSound () { return Resources.Load<AudioClip>("Sounds/Blank"); }

	static Sprite[] UpgradeSprites (int count) {
		Sprite[] s = new Sprite[count];
		// Unnamed blank sprites, one per slot.
		for (int i = 0; i < count; i++) s[i] = Blank();
		return s;
	}

	/// <summary>
	/// Builds the town and the map first, so the town's control can be passed to UpgradeControl,
	/// which is added last, after all its children.
	/// </summary>
	static void BuildUpgrade () {
		Add<BGMSetter>(Root("UpgradeBGM")).stageBGM = Resources.Load<AudioClip>("BGM/Upgrade");
		UpgradeLayerControl town = BuildUpgradeTown();
		BuildUpgradeMap();

		// UpgradeControl's children first, so the HintController and the others start before it.
		GameObject root = Root("UpgradeControl", true, true);
		GameObject title = Child(root, "ChapterTitle");
		Add<Image>(title);
		Add<AudioSource>(title);
		Anim(title, false, Clip("ChapterTitleShow", 2f));
		Label(title, "ChapterText");
		Label(title, "ChapterTitle");

		// The upgrade scene has no tool container or element star, so both are passed as null.
		HintList(HintShower(root, "HintShower"), null, null);

		GameObject list = Child(root, "UpgradeList");
		Anim(list, "UpgradeListXit", "UpgradeListEnter");
		GameObject detail = Child(list, "UpgradeDetail");
		Anim(detail, "UpgradeDetailInstantHide", "UpgradeDetailShow", "UpgradeDetailHide");
		Label(detail, "Name");
		Label(detail, "Description");
		Label(detail, "ProgressValue");
		Label(detail, "Owned", "Owned");
		GameObject owned = Child(detail, "Elements");
		Label(detail, "Cost", "Cost");
		GameObject cost = Child(detail, "CostElements");
		// Each element gets an owned slot and a cost slot, both named after it; only the cost
		// count blinks.
		for (int i = 0; i < 5; i++) {
			GameObject o = Child(owned, elementNames[i]);
			Label(o, "Element", elementNames[i]);
			Label(o, "Count");
			GameObject c = Child(cost, elementNames[i]);
			Label(c, "Element", elementNames[i]);
			Anim(Label(c, "Count").gameObject, "NotEnoughElementRedBlink");
		}
		Label(detail, "CostNoText", "Not enough elements");
		GameObject newElement = Child(detail, "NewElement");
		Label(newElement, "Title", "New Element");
		Add<Image>(Child(newElement, "Image"));
		Label(newElement, "UnlockText");

		GameObject lists = Child(list, "Lists");
		// The button lambdas capture this variable rather than its value, so they call the
		// UpgradeControl assigned near the end of the method.
		UpgradeControl up = null;
		for (int i = 0; i < 4; i++) {
			// A per-iteration copy; the loop variable is shared across iterations, so without the
			// copy every button would pass 4.
			int slot = i;
			GameObject row = Child(lists, "Upgrade" + (i + 1));
			Add<Button>(row).onClick.AddListener(() => up.ShowDetail(slot));
			Label(row, "Text");
			GameObject img = Child(Child(row, "Image"), "Image");
			Add<Image>(img);
			Add<Image>(Child(img, "Grey", false));
			// Find returns the outer "Image", so Lock sits beside the inner image instead of under
			// it.
			Child(row.transform.Find("Image").gameObject, "Lock", false);
			GameObject state = Child(row, "State");
			Label(state, "Upgraded", "Owned").gameObject.SetActive(false);
			GameObject buy = Child(state, "BuyBtn");
			Add<Button>(buy).onClick.AddListener(() => up.BuyUpgrade(slot));
			Label(buy, "Label", "Buy");
			Label(buy, "Disabled", "(not enough)").gameObject.SetActive(false);
			Add<Image>(Child(buy, "Over"));
		}

		GameObject play = Child(Child(root, "PlayContainer"), "PlayButton");
		Anim(play, "PlayButtonExit", "PlayButtonEnter");
		Add<Button>(play).onClick.AddListener(() => up.PlayPressed());
		Label(play, "Label", "Play");

		GameObject progress = Child(root, "RestorationProgress");
		GameObject mask = Child(progress, "Mask");
		mask.GetComponent<RectTransform>().sizeDelta = new Vector2(500f, 20f);
		Add<CustomProgress>(progress).maskRect = mask.GetComponent<RectTransform>();

		GameObject complete = Child(root, "UpgradeComplete");
		Add<AudioSource>(complete);
		Anim(complete, false, Clip("ChapterCompleteEnter", 3f), Clip("RestorationCompleteEnter", 3f));
		Add<ChapterFinishedControl>(complete).chapterFinishedAudio = new[] { UpgradeSound(), UpgradeSound() };

		Child(root, "HiderButton", false);
		ChatControl chat = BuildUpgradeChat(root);

		GameObject confetti = Child(root, "Confetti");
		Anim(confetti, "CompleteConfetti2");

		// Assigned only after every lambda above has been created; they read it when clicked.
		up = Add<UpgradeControl>(root);
		up.chapterTitleTipe = ChapterTitleType.TextTitle;
		// Two entries each, one per chapter, matching chapterCount.
		up.chapterUpgradeType = new[] { LockType.Default, LockType.Default };
		up.upgradeArguments = new[] { "", "" };
		// Eight images for 2 chapters times 4 upgrades, the same count as the town's layers.
		up.upgradeImages = UpgradeSprites(8);
		up.upgradeImagesGrey = UpgradeSprites(8);
		up.elementSprites = UpgradeSprites(19);
		up.chapterTitleImage = UpgradeSprites(2);
		up.chapterTitleVoice = new[] { UpgradeSound(), UpgradeSound() };
		up.chapterCount = 2;
		up.upgradeCount = 4;
		up.upgradeNames = Asset("Texts/UpgradeNames");
		up.upgradeDetails = Asset("Texts/UpgradeDetails");
		up.upgradeValues = Asset("Texts/UpgradeValues");
		up.upgradeUnlocked = Asset("Texts/UpgradeUnlocked");
		up.upgradeLayerControl = town;
		up.confettiAnimation = confetti.GetComponent<Animation>();
		ScreenUpgrade(town.gameObject, chat);
	}

	/// The chat: a hider, two speaker slots with their boxes, Next and Skip, and the two
	/// character prefabs (codes A and B).
	static ChatControl BuildUpgradeChat (GameObject parent) {
		// ChatControl is added after the slots, boxes and buttons, and then the Skip and Next
		// buttons are wired to it.
		GameObject chatObj = Child(parent, "Chat");
		Anim(Child(chatObj, "Hider"), "ChatHiderShow", "ChatHiderHide");
		GameObject slots = Child(chatObj, "Characters");
		Child(slots, "Slot1");
		Child(slots, "Slot2");
		GameObject chars = Child(chatObj, "Chars");
		// Two chat boxes, Box1 and Box2, each with a typewriter on its text.
		for (int i = 1; i <= 2; i++) {
			GameObject box = Child(Child(chars, "Box" + i), "ChatBox");
			Anim(box, "ChatTextBoxShow", "ChatTextBoxHide");
			Add<ChatTypewriter>(Label(box, "Text").gameObject);
			Add<Image>(Child(box, "BG"));
		}
		GameObject skip = Child(chatObj, "SkipBtn", false);
		GameObject next = Child(chatObj, "NextBtn", false);
		Label(next, "Label", "Next");
		Label(skip, "Label", "Skip");
		GameObject voice = Child(chatObj, "Voice");
		ChatControl chat = Add<ChatControl>(chatObj);
		Add<Button>(skip).onClick.AddListener(chat.FinishingDialog);
		Add<Button>(next).onClick.AddListener(chat.NextPressed);
		// Codes and prefabs pair by index: "A" uses CharaA and "B" uses CharaB.
		chat.characterCode = new[] { "A", "B" };
		chat.characterPrefab = new[] { ChatCharaPrefab("CharaA", "Speaker A"), ChatCharaPrefab("CharaB", "Speaker B") };
		chat.audioTransform = Add<AudioSource>(voice);
		chat.dialogBoxType = DialogBoxType.NinePatch;
		chat.dialogBoxes = UpgradeSprites(3);
		chat.characterParent = slots.transform;
		return chat;
	}

	/// A portrait: its animator (fade in/out), a text position (child 1) and the speaker's name.
	static Transform ChatCharaPrefab (string name, string speaker) {
		GameObject chara = Prefab(name);
		Anim(chara, "ChatCharaHide");
		GameObject body = Child(chara, "Body");
		Add<Image>(body);
		Add<Animator>(body);
		Child(chara, "TextPos");
		Label(chara, "Name", speaker);
		return chara.transform;
	}

	/// The town behind the list: one layer per upgrade, whose "Prop" child shows once it is built.
	static UpgradeLayerControl BuildUpgradeTown () {
		GameObject town = Root("Town");
		Add<AudioSource>(Child(town, "SFX"));
		Child(town, "CirclingEffect");
		// Needs at least eight lines, one per layer; each layer's label object is named after its
		// line.
		string[] names = Asset("Texts/UpgradeNames").text.Split('\n');
		for (int i = 0; i < 8; i++) {
			GameObject layer = Child(town, "Layer" + i);
			Add<SpriteRenderer>(layer);
			Anim(layer, "UpgradeBlink");
			Add<ParticleSystem>(Child(layer, "UpgradeParticle"));
			Add<AudioSource>(Child(layer, "UpgradeAudio"));
			// Unity throws when asked to use a tag that is not defined in the project, so "Prop"
			// must exist there.
			Label(layer, names[i], "built").gameObject.tag = "Prop";
			UpgradeLayer ul = Add<UpgradeLayer>(layer);
			ul.upgradeId = i;
			ul.upgradeSound = UpgradeSound();
		}
		UpgradeLayerControl control = Add<UpgradeLayerControl>(town);
		control.upgradeCount = 4;
		control.chapterCount = 2;
		control.shineAudio = UpgradeSound();
		return control;
	}

	/// The chapter map: a name and a stamp slot per chapter.
	static void BuildUpgradeMap () {
		GameObject map = Root("Map", true, true);
		GameObject names = Child(map, "Names");
		GameObject states = Child(map, "States");
		string[] titles = Asset("Texts/ChapterTitles").text.Split('\n');
		for (int i = 1; i <= 2; i++) {
			GameObject name = Child(names, "Chapter" + i);
			Add<Image>(name);
			Label(name, "Title", titles[i]);
			Child(states, "State" + i);
		}
		// Both stamps are prefabs handed to MapControl, which places them on the chapter slots.
		GameObject clear = Prefab("ClearStamp");
		Label(clear, "Stamp", "Cleared");
		GameObject current = Prefab("CurrentStamp");
		Label(current, "Stamp", "You are here");
		MapControl mc = Add<MapControl>(map);
		mc.clearStamp = clear.transform;
		mc.currentChapter = current.transform;
	}
}
