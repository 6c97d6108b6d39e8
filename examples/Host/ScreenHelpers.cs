// The small scripts that dress the screens, placed in the scenes whose objects they use: a camera
// fitted to the screen and the F5 frame counter in every scene, the menu's label follower, the
// gameplay's beating titles and timer-tube bubbles, the upgrade town's walkers, water and chat
// characters, and the story's zoom and film lines. Each scene file makes one call here.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {

	/// The camera that keeps the default width on any screen, and the frame counter.
	static void ScreenCamera () {
		GameObject cam = Root("Main Camera");
		cam.tag = "MainCamera";
		Add<Camera>(cam);
		Add<AspectAdapter>(cam);
		ScreenFPS();
	}

	/// F5 shows and hides "FPSCounter", which hides itself at start.
	static void ScreenFPS () {
		GameObject fps = Root("FPS", true, true);
		GameObject counter = Child(fps, "FPSCounter");
		Add<AutoDisabler>(counter);
		Add<FPSChanger>(fps).textFPS = Label(counter, "FPSText");
	}

	/// The relaxed toggle's check mark sits just right of its translated label.
	static void ScreenMenu (GameObject menu) {
		ScreenCamera();
		GameObject toggle = menu.transform.Find("RelaxedToggle").gameObject;
		Add<TranslatableReposer>(Child(toggle, "Check")).anchoredObject = (RectTransform)toggle.transform.Find("Label");
	}

	/// The chapter title built from text letters that beat, the stage-clear letters as pictures,
	/// and bubbles rising in the timer's tube up to its wave (none once the tube is empty).
	static void ScreenGameplay (GameObject board) {
		ScreenCamera();
		Transform texts = board.transform.Find("Texts");
		TextAsset titles = Asset("Texts/BeatingTitles");
		GameObject letter = Prefab("BeatingLetter");
		Add<Text>(letter);
		Label(letter, "Shadow");
		Anim(letter, false, Clip("TextBeat", 0.4f));
		Add<TextBeating>(letter);
		BeatingTextMaker maker = Add<BeatingTextMaker>(Child(texts.gameObject, "ChapterTitle"));
		maker.textPrefab = letter.transform;
		maker.textAssetToDraw = titles;
		maker.textIndex = 0;
		maker.makerType = MakerType.ReplaceChapter;
		maker.initialActive = true;

		GameObject picture = Prefab("LetterPicture");
		Add<Image>(picture);
		BeatingTextCreator creator = Add<BeatingTextCreator>(Child(texts.Find("StageCompleteText").gameObject, "Letters"));
		creator.textPrefab = picture.transform;
		creator.textAssetToDraw = titles;
		creator.textIndex = 1;
		creator.textOrder = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		creator.textSpriteInOrder = creator.textOrder.Select(c => Blank("letter" + c)).ToArray();
		// The stage-complete clip shows the letters, which hide themselves at start.
		texts.Find("StageCompleteText").GetComponent<Animation>().GetClip("CompleteTextEnter")
			.SetCurve("Letters", typeof(GameObject), "m_IsActive", AnimationCurve.Constant(0f, 2f, 1f));

		GameObject bubble = Prefab("TubeBubble");
		Add<Image>(bubble);
		((RectTransform)bubble.transform).sizeDelta = new Vector2(20f, 20f);
		Anim(bubble, false, Clip("TubeBubblePop", 0.3f, 0.3f, "DestroyBubble"));
		TubeBubbleControl control = Add<TubeBubbleControl>(bubble);
		control.size = new[] { 0.5f, 0.75f, 1f };
		control.minSpeed = 2f;
		control.maxSpeed = 4f;
		Transform timer = board.transform.Find("TimerPanel/StageTimer");
		GameObject generator = Child(timer.gameObject, "BubbleGenerator");
		generator.transform.localPosition = new Vector3(24f, -233f, 0f);
		TubeBubbleGenerator gen = Add<TubeBubbleGenerator>(generator);
		gen.bubblePrefab = bubble.transform;
		gen.border = timer.Find("Wave");
		gen.generatePosLength = 8f;
		gen.maxGenerateTime = 1f;
	}

	/// A walker in the Well's layer (shown once it is built), a boat on a turning route and
	/// water waves in the town; every chat character breathes and starts its idle clip; the
	/// circling effect is switched off.
	static void ScreenUpgrade (GameObject town, ChatControl chat) {
		ScreenCamera();
		GameObject smalls = Child(town.transform.Find("Layer0").gameObject, "Smalls");
		SmallsAnimControl walk = Add<SmallsAnimControl>(smalls);
		walk.walkObject = Child(smalls, "Walker").transform;
		walk.walkTarget = Child(smalls, "WalkTarget").transform;
		walk.walkTarget.localPosition = new Vector3(16f, 0f, 0f);

		GameObject boat = Child(town, "Boat");
		SmallAnimTurnControl turn = Add<SmallAnimTurnControl>(boat);
		turn.walkObject = Child(boat, "Hull").transform;
		turn.walkTargets = new[] { Child(boat, "Point1").transform, Child(boat, "Point2").transform };
		turn.walkTargets[0].localPosition = new Vector3(30f, 0f, 0f);
		turn.walkTargets[1].localPosition = new Vector3(30f, 15f, 0f);

		GameObject water = Child(town, "Water");
		GameObject wave = Child(water, "Wave");
		Add<SpriteRenderer>(wave);
		AnimationClip waving = new AnimationClip { name = "WaterWave", length = 1f, wrapMode = WrapMode.Loop };
		waving.AddEvent(new AnimationEvent { time = 0.25f, functionName = "SetImage", objectReferenceParameter = Blank("water0") });
		waving.AddEvent(new AnimationEvent { time = 0.75f, functionName = "SetImage", objectReferenceParameter = Blank("water1") });
		Anim(wave, false, waving);
		Add<SpriteAnimHelper>(wave);
		Add<WaterEffectRandomer>(water);

		Add<EffectDisabler>(town.transform.Find("CirclingEffect").gameObject).usable = true;

		foreach (Transform chara in chat.characterPrefab) {
			Add<ChatCharaAnim>(chara.Find("Body").gameObject);
			AnimationClip idle = Clip("ChatCharaIdle", 1f);
			idle.wrapMode = WrapMode.Loop;
			Add<ChatCharaController>(chara.gameObject).startedAnim = Anim(Child(chara.gameObject, "Idle"), false, idle);
		}
	}

	/// The story camera logs the screen size; film lines flicker over the pictures.
	static void ScreenStory (GameObject cam, GameObject story) {
		Add<CustomScaler>(cam);
		ScreenFPS();
		GameObject line = Child(story, "MovieLine");
		Add<Image>(line);
		AnimationClip flicker = Clip("MovieLine", 0.2f, 0.1f, "NextAnim");
		flicker.wrapMode = WrapMode.Loop;
		flicker.SetCurve("", typeof(Image), "m_Enabled", AnimationCurve.Constant(0f, 0.2f, 1f));
		Anim(line, false, flicker);
		Add<MovieLineController>(line).lineSprites = new[] { Blank("line0"), Blank("line1") };
	}
}
