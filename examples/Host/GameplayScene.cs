// The "Gameplay" scene, as the host builds it: the board object (StageReader, BoardVisualizer,
// SoundEffectControl, BoardTimer, GameController, BoardLogic) with its containers, panels,
// windows, hints, spiders, tools and the prefabs and clips that the scripts look up.
// Components are added in the order their Starts need: BoardLogic last.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DigitalRuby.LightningBolt;

public static partial class Scenes {

	/// <summary>
	/// The one clip that every gameplay sound slot is given; the Gp helpers read it, so it is
	/// loaded before any of them runs.
	/// </summary>
	static AudioClip gpSfx;

	/// <summary>
	/// Builds the whole gameplay board under one root, wiring each component to the objects it
	/// reads, then adds BoardLogic and the buttons that call into it.
	/// </summary>
	static void BuildGameplay () {
		// Loaded first, because GpAudio and the prefab helpers copy this field when they run.
		gpSfx = Resources.Load<AudioClip>("Sounds/Blank");
		GameObject board = Root("Board", true, true);
		StageReader reader = Add<StageReader>(board);
		reader.boardDimension = new Vector2(6f, 6f);
		BoardVisualizer vis = Add<BoardVisualizer>(board);
		SoundEffectControl sound = Add<SoundEffectControl>(board);
		// Chained assignments give every effect slot the same clip; the next line does the same
		// for the remaining slots.
		sound.match3 = sound.match3plus = sound.bubblePop = sound.chainBreak = gpSfx;
		sound.tileGet = sound.ScoreAdd = sound.goalDone = gpSfx;
		BoardTimer timer = Add<BoardTimer>(board);
		timer.noMoveTimeout = 5f;
		GameController controller = Add<GameController>(board);

		// Sprites: blank placeholders, named by what they show.
		vis.backgroundSprites = GpSprites("background", 3);
		// GpSprites names each sprite by prefix and index, so this yields "tile0" to "tile4".
		vis.tileSprites = GpSprites("tile", 5);
		vis.chainSprites = GpSprites("chain", 3);
		vis.elementSprites = GpSprites("element", 5);
		// Nineteen chip sprites, one per chip index; BoardLogic's chip arrays below also have 19
		// entries.
		vis.chipSprites = GpSprites("chip", 19);
		vis.borderSprites = GpSprites("border", 24);
		vis.tileScale = 1f;

		// The board and its containers.
		GameObject bg = Child(board, "GameplayBG");
		vis.gameplayBGContainer = bg.transform;
		GameObject boardObj = Child(board, "BoardObject");
		vis.boardObject = boardObj.transform;
		vis.boardBackgroundContainer = Child(boardObj, "BGs").transform;
		vis.boardTileContainer = Child(boardObj, "Tiles").transform;
		vis.boardParticleContainer = Child(boardObj, "Particles").transform;
		vis.boardChipsContainer = Child(boardObj, "Chips").transform;
		vis.boardChainContainer = Child(boardObj, "Chains").transform;
		vis.boardSelectedsContainer = Child(boardObj, "Selecteds").transform;
		vis.boardBorderContainer = Child(boardObj, "Borders").transform;
		vis.boardShineContainer = Child(boardObj, "Shines").transform;
		vis.boardButtonContainer = Child(boardObj, "Buttons").transform;
		vis.BoardEffectsContainer = Child(boardObj, "Effects").transform;
		vis.toolEffectContainer = Child(boardObj, "ToolEffects").transform;
		// The clone board keeps two marker children, "Center" at the origin and "Top" five units
		// up.
		GameObject clone = Child(boardObj, "CloneBoard");
		Child(clone, "Center");
		Child(clone, "Top").transform.localPosition = new Vector3(0f, 5f, 0f);
		vis.boardCloneEffect = clone.transform;
		GameObject potions = Child(board, "PotionEffects");
		Add<ParticleSystem>(Child(potions, "ElixirParticle"));
		vis.boardPotionEffectContainer = potions.transform;
		vis.missileContainer = Child(board, "Missiles").transform;

		// Panels: goals, score and level name on top; elements; tools and mana; timer.
		GameObject top = Child(board, "TopPanel");
		Anim(top, "GameplayEndingTop");
		GameObject level = Child(top, "Level");
		Label(level, "Chapter");
		Label(level, "Stage");
		Label(top, "AllScore", "0");
		vis.goalContainer = Child(top, "Goals").transform;
		// UI placed in canvas units, as on a camera's canvas: 100 of them to a world unit.
		top.transform.localScale = potions.transform.localScale = Vector3.one * 0.01f;

		GameObject elements = Child(board, "ElementPanel");
		Anim(elements, "GameplayEndingElement");
		// Five element slots, named "Elemen0" to "Elemen4", each labelled from elementNames in
		// order (Fruit, Flower, Elixir, Stone, Silk).
		for (int i = 0; i < 5; i++) {
			GameObject e = Child(elements, "Elemen" + i);
			Anim(e, "ElementFlashing");
			Label(e, "Count", "-1");
			Label(e, "Name", elementNames[i]);
		}
		GameObject star = Child(elements, "ElementStar", false);
		vis.elementStar = star.transform;

		GameObject toolPanel = Child(board, "ToolPanel");
		Anim(toolPanel, "GameplayEndingTool");
		GameObject mana = Child(toolPanel, "ManaBar");
		Anim(mana, "ToolUnlocked");
		// ManaBarControl gets its mask, wave and image rects from the children created next;
		// "Energy" is also handed to the visualizer.
		ManaBarControl manaBar = Add<ManaBarControl>(mana);
		manaBar.maskRect = (RectTransform)Child(mana, "Mask").transform;
		manaBar.waveRect = (RectTransform)Child(mana, "Wave").transform;
		GameObject energy = Child(mana, "Energy");
		manaBar.imgRect = (RectTransform)energy.transform;
		vis.energyObj = energy.transform;
		vis.energyCentral = Child(mana, "EnergyCentral").transform;
		GameObject tools = Child(mana, "Tools");
		// The tool buttons are created under this container further down, once the cursor they
		// point at exists.
		vis.toolContainer = tools.transform;

		GameObject timerPanel = Child(board, "TimerPanel");
		Anim(timerPanel, "GameplayEndingTimer");
		GameObject stageTimer = Child(timerPanel, "StageTimer");
		// This clip and the complete text's clip are passed through Clip with extra arguments; the
		// board's other panels take plain clip names.
		Anim(stageTimer, false, Clip("GameplayOpeningTimer", 0.5f));
		GpAudio(stageTimer);
		StageTimer st = Add<StageTimer>(stageTimer);
		st.runningOutAudio = st.timeUpAudio = gpSfx;
		Child(Child(stageTimer, "Mask"), "Fore");
		Child(stageTimer, "Wave");
		vis.stageTimer = stageTimer.transform;

		// Texts that play in and out, and the stage-complete text whose clip opens the window.
		GameObject texts = Child(board, "Texts");
		Anim(texts, "NoMovesTextEnter", "TimeRunningOutTextEnter", "TimeUpTextEnter");
		GameObject complete = Child(texts, "StageCompleteText");
		// Clip receives the name "TriggerCompleteWindow" along with its timings;
		// StageCompleteTrigger is added to this same object on the next lines.
		Anim(complete, false, Clip("CompleteTextEnter", 2f, 1.5f, "TriggerCompleteWindow"));
		GpAudio(complete);
		Add<StageCompleteTrigger>(complete);

		// The bottom panel with the menu button, the menu, the pause screen and the input hider.
		GameObject bottom = Child(board, "BotomPanel");
		Anim(bottom, "GameplayEndingBottom");
		GameObject menu = Child(board, "Menu");
		MenuControl menuControl = Add<MenuControl>(menu);
		menuControl.Hider = Child(menu, "MenuHider", false).transform;
		GameObject menuWindow = Child(menu, "MenuWindow");
		Anim(menuWindow, "GameplayMenuAppear", "GameplayMenuDisappear");
		menuControl.Window = menuWindow.transform;
		Label(menuWindow, "Title", "Paused");
		// The pause screen is handed to GameController, and MenuControl gets the menu's hider and
		// window; the buttons that open and close them are wired at the end.
		GameObject pause = Child(board, "Pause", false);
		Label(pause, "Title", "Paused");
		controller.pauseObject = pause;
		GameObject hider = Child(board, "ButtonHider");
		vis.buttonHider = hider.transform;

		// The complete window and the replay window.
		GameObject window = Child(board, "CompleteWindow");
		Anim(window, false, Clip("CompleteWindowAppear", 0.8f), Clip("StampAppear", 0.5f, 0.2f, "PlayStampSound"));
		CompleteWindowControl windowControl = Add<CompleteWindowControl>(window);
		// Shares the visualizer's element sprite array rather than a copy; it was filled above, so
		// it is not null here.
		windowControl.elementSprites = vis.elementSprites;
		GameObject stars = Child(window, "Star");
		GameObject stamps = Child(window, "StarStamp");
		// Three star labels and three stamps, Star0 to Star2 and Stamp0 to Stamp2, each hidden at
		// start.
		for (int i = 0; i < 3; i++) {
			Label(stars, "Star" + i, "*").gameObject.SetActive(false);
			Child(stamps, "Stamp" + i, false);
		}
		Add<Image>(Child(window, "BonusElementIcon"));
		Label(window, "Time");
		Label(window, "Score");
		Label(window, "Bonus");
		GpAudio(Child(window, "StampSound"));
		GpAudio(Child(window, "BGSound"));
		Add<Rotator>(Child(window, "Shine"));

		GameObject replay = Child(board, "Replay");
		ConfirmControl confirm = Add<ConfirmControl>(replay);
		// The confirm text comes from the "Texts/Confirm/Replay" asset; the Yes and No buttons are
		// wired at the end.
		confirm.confirmText = Asset("Texts/Confirm/Replay");
		Child(replay, "Hider", false);
		GameObject replayWindow = Child(replay, "Window");
		Anim(replayWindow, "ReplayWindowAppear", "ReplayWindowDisappear");
		Label(replayWindow, "Title");
		Label(replayWindow, "Text");

		// Hints: the two pop-up prefabs and the hint list.
		HintController hinter = HintShower(board, "HintController");
		vis.hintController = hinter.transform;

		// Spiders.
		GameObject spiders = Child(board, "SpiderGenerator");
		SpiderGenerator spiderGen = Add<SpiderGenerator>(spiders);
		// Points in the generator's local space: start and end both at (0, 4), the run target at
		// (8, 4) to the side and the dead target at (0, -8) below.
		spiderGen.spiderStart = GpAt(spiders, "SpiderStart", 0f, 4f);
		spiderGen.spiderEnd = GpAt(spiders, "SpiderEnd", 0f, 4f);
		spiderGen.spiderRunTarget = GpAt(spiders, "SpiderRunTarget", 8f, 4f);
		spiderGen.spiderDeadTarget = GpAt(spiders, "SpiderDeadTarget", 0f, -8f);
		vis.spiderGenerator = spiders.transform;

		// The cursor that holds a picked tool, and the tool buttons.
		GameObject cursor = Child(board, "ToolCursor");
		Add<Image>(Child(cursor, "Image"));
		Add<ToolCursorControl>(cursor);
		// Energy per tool, indexed like toolIndex (tool 0 costs 20, tool 4 costs 70); it is kept
		// here until BoardLogic exists.
		float[] toolEnergy = { 20, 30, 40, 50, 70, 40, 40, 60, 30 };
		// Nine tools, Tool0 to Tool8, each with a highlight, a content image, a sound, a
		// ToolControl and three pointer events.
		for (int i = 0; i < 9; i++) {
			GameObject tool = Child(tools, "Tool" + i);
			GameObject highlight = Child(tool, "Highlight");
			Add<Image>(highlight);
			Anim(highlight, "ActivateTool");
			Add<Image>(Child(tool, "Content"));
			GpAudio(tool);
			ToolControl tc = Add<ToolControl>(tool);
			tc.logicObj = board.transform;
			tc.toolCursor = cursor.transform;
			tc.pickToolAudio = gpSfx;
			tc.toolUnlockSound = new[] { gpSfx, gpSfx, gpSfx };
			tc.nonActiveSprite = Blank("toolOff" + i);
			tc.activeSprite = Blank("toolOn" + i);
			tc.hoverSprite = Blank("toolHover" + i);
			tc.cursorSprite = Blank("toolCursor" + i);
			tc.toolIndex = i;
			// Tools 0 to 6 are pickers; tools 7 and 8 are not.
			tc.picker = i < 7;
			// All three events go onto the single EventTrigger that GpTrigger reuses on this
			// object.
			GpTrigger(tool, EventTriggerType.PointerDown, tc.ToolPressed);
			GpTrigger(tool, EventTriggerType.PointerEnter, tc.CursorEntered);
			GpTrigger(tool, EventTriggerType.PointerExit, tc.CursorExit);
		}

		// Prefabs, each with the children and clips that the scripts look up.
		Transform trail = GpParticlePrefab("TrailParticle");
		vis.tilePrefab = GpTilePrefab(trail);
		vis.boardClonePrefab = GpClonePrefab(trail);
		vis.buttonPrefab = GpButtonPrefab();
		vis.selectedPrefab = GpSelectedPrefab();
		vis.borderPrefab = GpBorderPrefab();
		vis.shinePrefab = GpShinePrefab();
		vis.potionEffectPrefab = GpElixirPrefab();
		// The match particle is built without DestroyObj; see the note on GpParticlePrefab.
		vis.matchEffectPrefab = GpParticlePrefab("MatchParticle", false);
		vis.matchXPrefab = GpMatchPrefab();
		vis.matchBonusPrefab = GpBonusPrefab();
		// Like the other prefabs, the missile is built here and then set inactive.
		GameObject missile = Prefab("Missile");
		Add<MissileControl>(missile);
		missile.SetActive(false);
		vis.missilePrefab = missile.transform;
		GameObject web = Prefab("Web");
		Add<SpriteRenderer>(web).sprite = Blank("web");
		Anim(web, "BreakWeb");
		vis.webPrefab = web.transform;
		// Select ignores the index and calls GpGoalPrefab once per element, and ToArray forces the
		// calls, so this yields four separate goal prefabs.
		vis.goalPrefabs = Enumerable.Range(0, 4).Select(i => GpGoalPrefab()).ToArray();
		// Builds two background prefabs, GameplayBG1 and GameplayBG2; the next line gives one
		// argument string per background, matched by index.
		vis.gameplayBackgrounds = Enumerable.Range(1, 2).Select(i => {
			GameObject b = Prefab("GameplayBG" + i);
			Add<SpriteRenderer>(b).sprite = Blank("gameplayBG" + i);
			return b.transform;
		}).ToArray();
		vis.gameplayBackgroundArgs = new[] { "1-4", "2-4" };
		// Nine tool effects, ToolEffect0 to ToolEffect8, one per tool index.
		vis.toolEffect = Enumerable.Range(0, 9).Select(i => GpToolEffectPrefab(i)).ToArray();
		spiderGen.spiderPrefab = GpSpiderPrefab(trail);
		// Runs after the tools and the element star exist, since both are passed in.
		HintList(hinter, tools.transform, star.transform);

		// Last, so every other Start has run before it builds the board.
		BoardLogic logic = Add<BoardLogic>(board);
		// toolEnergy and toolUnlockedStage both have nine entries, one per tool index.
		logic.toolEnergy = toolEnergy;
		logic.toolUnlockedStage = new[] { "1-1", "1-2", "1-2", "2-1", "2-1", "2-2", "2-2", "1-1", "1-1" };
		logic.chipValue = Enumerable.Repeat(1f, 19).ToArray();
		// Each chip index maps to an element: chips 0 to 4 give 0, 5 and 6 give 1, 16 to 18 give
		// 2, and 7 to 15 give -1 (chip 10 gives -1, chip 17 gives 2).
		logic.chipElement = Enumerable.Range(0, 19).Select(i => i <= 4 ? 0 : i <= 6 ? 1 : i >= 16 ? 2 : -1).ToArray();
		// Chips 16 to 18 use POTION; every other chip uses BOUNCE.
		logic.chipEraseType = Enumerable.Range(0, 19).Select(i => i >= 16 ? EraseType.POTION : EraseType.BOUNCE).ToArray();
		logic.cursor = cursor.transform;
		logic.stageCompleteMusic = Resources.Load<AudioClip>("BGM/StageComplete");

		// The buttons, wired as the scene wires them.
		GpButton(bottom, "MenuButton", () => {
			logic.MenuPressed();
			logic.PauseAllTimer();
			vis.HideBoard(false);
			controller.SetMenuShown(true);
			controller.enabled = false;
		});
		GpButton(menuWindow, "Resume", () => {
			menuControl.ResumePressed();
			logic.ResumeAllTimer();
			vis.ShowBoard(false);
			controller.SetMenuShown(false);
			controller.enabled = true;
		});
		// Both MainMenu and ReplayNo call the same ToMainMenuPressed handler.
		GpButton(menuWindow, "MainMenu", menuControl.ToMainMenuPressed);
		GpButton(window, "CompleteOK", logic.CompleteWindowOKPressed);
		GpButton(replayWindow, "ReplayYes", logic.ResetGame);
		GpButton(replayWindow, "ReplayNo", menuControl.ToMainMenuPressed);
		ScreenGameplay(board);
	}

	static Sprite[] GpSprites (string name, int count) {
		// Blank sprites named prefix plus index, e.g. ("chip", 3) gives chip0, chip1 and chip2.
		return Enumerable.Range(0, count).Select(i => Blank(name + i)).ToArray();
	}

	/// An AudioSource with the SFXControl that applies the player's sound settings.
	static AudioSource GpAudio (GameObject go) {
		// Reuses an AudioSource that is already present and adds one otherwise, so calling this on
		// an object that has its own source does not create a second one.
		AudioSource a = go.GetComponent<AudioSource>() ?? Add<AudioSource>(go);
		a.clip = gpSfx;
		Add<SFXControl>(go);
		return a;
	}

	static Transform GpAt (GameObject parent, string name, float x, float y) {
		// Sets the position relative to the parent, not in world space.
		Transform t = Child(parent, name).transform;
		t.localPosition = new Vector3(x, y, 0f);
		return t;
	}

	static Button GpButton (GameObject parent, string name, UnityEngine.Events.UnityAction action) {
		// The button's label text is its own object name, e.g. "Resume".
		Button b = Add<Button>(Child(parent, name));
		b.onClick.AddListener(action);
		Label(b.gameObject, "Label", name);
		return b;
	}

	static void GpTrigger (GameObject go, EventTriggerType type, UnityEngine.Events.UnityAction action) {
		// Reuses an existing EventTrigger, so repeated calls add entries to one trigger; the
		// listener discards the event data and calls the action with no arguments.
		EventTrigger trigger = go.GetComponent<EventTrigger>() ?? Add<EventTrigger>(go);
		EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
		entry.callback.AddListener(data => action());
		trigger.triggers.Add(entry);
	}

	/// A particle effect; the board keeps one match particle per cell and plays it at every match,
	/// so that one doesn't destroy itself as the trail does.
	static Transform GpParticlePrefab (string name, bool destroysItself = true) {
		GameObject p = Prefab(name);
		Add<ParticleSystem>(p);
		// Only self-destroying particles get DestroyObj, with its timer set to 1.
		if (destroysItself) Add<DestroyObj>(p).timer = 1f;
		return p.transform;
	}

	/// The one prefab for backgrounds, tile layers, chains and chips: child 0 "Inside" (the copy
	/// used by shine, hints, shuffle and the bubble's chip), child 1 "Bubble", child 2 "HL".
	static Transform GpTilePrefab (Transform trail) {
		GameObject tile = Prefab("Tile");
		Add<SpriteRenderer>(tile);
		// Only the sway clip loops; the break clips are left on their default wrap mode.
		AnimationClip sway = Clip("chipsway", 1f);
		sway.wrapMode = WrapMode.Loop;
		Anim(tile, false, sway, Clip("Break", 0.5f), Clip("Break1", 0.5f), Clip("Break2", 0.5f));
		// The body is added but not simulated.
		Add<Rigidbody2D>(tile).simulated = false;
		TileAnim anim = Add<TileAnim>(tile);
		anim.bounceSound = gpSfx;
		anim.trailParticle = trail;
		anim.dropParticle = trail;
		// The children are created in the order Inside, Bubble, HL, and that order fixes the child
		// indices the scripts rely on.
		GameObject inside = Child(tile, "Inside", false);
		Add<SpriteRenderer>(inside);
		AnimationClip shine = Clip("ElixirShine", 1f);
		shine.wrapMode = WrapMode.Loop;
		Anim(inside, false, shine, Clip("MatchHint", 1f), Clip("MatchHintUp", 1f), Clip("MatchHintDown", 1f),
			Clip("MatchHintLeft", 1f), Clip("MatchHintRight", 1f));
		GameObject bubble = Child(tile, "Bubble", false);
		Add<SpriteRenderer>(bubble).sprite = Blank("bubble");
		Anim(bubble, false, Clip("BubblePop", 0.4f, 0.4f, "HideBubble"));
		Add<BubbleControl>(bubble);
		GameObject hl = Child(tile, "HL");
		Add<SpriteRenderer>(hl);
		Anim(hl, "StartHighlight", "EndHighlight");
		return tile.transform;
	}

	/// A cell of the clone board used by the build, win and lose effects: asleep until built.
	static Transform GpClonePrefab (Transform trail) {
		GameObject clone = Prefab("BoardClone");
		Add<SpriteRenderer>(clone);
		Add<AudioSource>(clone);
		BoardAnim anim = Add<BoardAnim>(clone);
		anim.buildedClip = gpSfx;
		anim.trailParticle = trail;
		// Both the BoardAnim component and the object start off, so nothing runs until the clone
		// cell is built.
		anim.enabled = false;
		clone.SetActive(false);
		return clone.transform;
	}

	static Transform GpButtonPrefab () {
		GameObject button = Prefab("TileButton");
		Add<EventTrigger>(button);
		GpAudio(button);
		Add<TileButton>(button);
		return button.transform;
	}

	static Transform GpSelectedPrefab () {
		GameObject selected = Prefab("Selected");
		// Both the outer sprite and the selector sprite start disabled.
		Add<SpriteRenderer>(selected).enabled = false;
		Anim(selected, "ToolSelectAnim");
		GameObject selector = Child(selected, "Selector");
		Add<SpriteRenderer>(selector).enabled = false;
		Anim(selector, "SelectorAnim");
		return selected.transform;
	}

	static Transform GpBorderPrefab () {
		GameObject border = Prefab("Border");
		Anim(border, "BorderTrans");
		Add<SpriteRenderer>(Child(border, "Sprite"));
		return border.transform;
	}

	static Transform GpShinePrefab () {
		GameObject shine = Prefab("Shine");
		Add<SpriteRenderer>(shine);
		// Three sprite slots, the last one null.
		Add<TileShineControl>(shine).shineSprite = new[] { Blank("shine0"), Blank("shine1"), null };
		return shine.transform;
	}

	static Transform GpElixirPrefab () {
		GameObject elixir = Prefab("ElixirEffect");
		Anim(elixir, "ElixirGet");
		GpAudio(elixir);
		Add<TileAnim>(elixir);
		ElixirControl control = Add<ElixirControl>(elixir);
		// Three voices and three sprites, filled slot by slot.
		control.elixirVoices = new[] { gpSfx, gpSfx, gpSfx };
		control.elixirSprites = new[] { Blank("elixir0"), Blank("elixir1"), Blank("elixir2") };
		GpAudio(Child(elixir, "ElixirBGSound"));
		Add<Image>(Child(elixir, "ElixirImage"));
		return elixir.transform;
	}

	static Transform GpMatchPrefab () {
		GameObject match = Prefab("MatchX");
		GpAudio(match);
		// Clip receives the name "DestroyMatchX" along with its timings.
		Anim(match, false, Clip("MatchXAnim", 1f), Clip("MatchXDismissed", 0.3f, 0.3f, "DestroyMatchX"));
		MatchControl control = Add<MatchControl>(match);
		control.matchImages = GpSprites("match", 3);
		control.matchClip = gpSfx;
		Add<SpriteRenderer>(Child(match, "Image"));
		return match.transform;
	}

	static Transform GpBonusPrefab () {
		GameObject bonus = Prefab("MatchBonus");
		Add<Image>(bonus);
		Anim(bonus, "EnergyBonus");
		Add<BonusControl>(bonus).bonusSprite = GpSprites("bonus", 3);
		// The bonus removes itself, with its DestroyObj timer set to 1, just as the trail particle
		// does.
		Add<DestroyObj>(bonus).timer = 1f;
		return bonus.transform;
	}

	/// A goal: child 0 "Image" holding the icon, the count "Text", and "Done" shown when met.
	static Transform GpGoalPrefab () {
		GameObject goal = Prefab("Goal");
		Anim(goal, "GoalEnlarge", "GoalProcess");
		Add<GoalControl>(goal);
		// The icon sits one level down, under "Image", which matches the doc comment's child 0.
		Add<Image>(Child(Child(goal, "Image"), "Icon"));
		Label(goal, "Text");
		GameObject done = Child(goal, "Done", false);
		Add<Image>(done);
		Anim(done, "GoalDone");
		return goal.transform;
	}

	static Transform GpToolEffectPrefab (int index) {
		GameObject effect = Prefab("ToolEffect" + index);
		GpAudio(effect);
		ToolEffectControl control = Add<ToolEffectControl>(effect);
		control.soundClip = gpSfx;
		control.duration = 1f;
		// Only tool 0 waits before its effect, 0.3; every other tool starts at once.
		control.wait = index == 0 ? 0.3f : 0f;
		// Tools 5 and 6 get an extra "Lightning" child with a particle system and a
		// LightningBoltScript.
		if (index == 5 || index == 6) {
			GameObject bolt = Child(effect, "Lightning");
			Add<ParticleSystem>(bolt);
			Add<LightningBoltScript>(bolt);
		}
		return effect.transform;
	}

	static Transform GpSpiderPrefab (Transform particle) {
		GameObject spider = Prefab("Spider");
		// The webbing clip runs 5 against 0.5 for the others; the dead clip also passes
		// "StartFallingDead" to Clip.
		Anim(spider, false, Clip("SpiderAnchoring", 0.5f), Clip("SpiderWalking", 0.5f), Clip("SpiderWebbing", 5f),
			Clip("SpiderDead", 0.5f, 0.3f, "StartFallingDead"));
		GpAudio(spider);
		Add<SpiderController>(spider).dropParticle = particle;
		Add<SpriteRenderer>(Child(spider, "SpiderImg")).sprite = Blank("spider");
		return spider.transform;
	}

}
