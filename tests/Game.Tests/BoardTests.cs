// Obstacles, spiders, tools, hints, pause and cheats on the host's Gameplay scene.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each fact boots a fresh player through Play, then drives the Gameplay scene only by clicks,
/// keys, frame steps and a few private fields read by reflection, so every assertion sees the scene
/// as a player would leave it.
/// </summary>
public class BoardTests : GameTest {

	/// A level of our own, as a CustomStage file holds it: 6x6, every cell playable.
	static string Level (string chips, string goals, string counts, string tile = null, string chain = null,
		string elixir = null, string extra = "") {
		// Every layer string holds one character per cell of the 6x6 board, 36 in all, and any
		// layer not given is all zeros; the background is 36 '2's, which makes every cell
		// playable.
		string zero = new string('0', 36);
		// Sections are joined with newlines in a fixed order, and extra goes right after
		// [GOALCOUNT] so callers can add [BUBBLE] or [SPIDER]. Callers later replace the exact
		// texts "[TIME]90", "[MAXMANA]60" and the background run, so those literals must stay as
		// written.
		return "[BACKGROUND]" + new string('2', 36) + "\n[TILE]" + (tile ?? zero) + "\n[CHAIN]" + (chain ?? zero)
			+ "\n[ELIXIR]" + (elixir ?? zero) + "\n[TIME]90\n[CHIPS]" + chips + "\n[GOALID]" + goals
			+ "\n[GOALCOUNT]" + counts + extra + "\n[MAXMANA]60\n[BONUS]0:1";
	}

	/// A new player on the given stage text, loaded as the menu's custom stage does.
	void Play (string level, bool tutorial = false, int seed = 7, bool relaxed = false, int[] unlockedChips = null) {
		// A fixed seed makes the first board the same on every run;
		// StuckBoardShufflesItselfAndSaysSo relies on this when it tries seeds in turn.
		BootWithPlayer("TESTER", seed);
		// These flags are set before ChangeToGameplayScene, so the scene it loads starts with
		// them.
		Manager.openingMovie = true;
		Manager.tutorial = tutorial;
		Manager.relaxed = relaxed;
		// A null list adds nothing, and AddRange appends to whatever BootWithPlayer left in the
		// list.
		Manager.unlockedChip.AddRange(unlockedChips ?? new int[0]);
		// Stage 4 is the one CheatKeysWorkOnlyWithCheatFile expects to advance to 5 after a win.
		Manager.stageIndex = 4;
		Manager.stageText = level;
		GameObject.Find("SceneChanger").GetComponent<SceneChanger>().ChangeToGameplayScene();
		// Three seconds let the board build before a test starts clicking; the tile build flights
		// are checked separately with Within.
		Host.Wait(3f);
	}

	/// Steps frames for up to the given time until the condition holds.
	static bool Within (float seconds, System.Func<bool> condition) {
		// The condition is checked before each frame, so one that already holds returns without
		// stepping. A last check after the loop counts the final frame: with a frame time of 0.25
		// s and one second, four frames are stepped and the condition is read five times.
		for (float t = 0f; t < seconds; t += Host.FrameTime) {
			if (condition()) return true;
			Host.Frame();
		}
		return condition();
	}

	/// The countdown shown by the timer's wave (it falls with the time left).
	static float Clock () { return ((RectTransform)GameObject.Find("StageTimer").transform.Find("Wave")).anchoredPosition3D.y; }

	/// <summary>
	/// The path is relative to Board, and activeSelf ignores whether a parent is hidden.
	/// </summary>
	static bool Shown (string path) { return GameObject.Find("Board").transform.Find(path).gameObject.activeSelf; }

	/// Clicks the first pair of neighbours that makes a line, from the bottom row up.
	bool Swap () {
		// The scan starts at the bottom row, y 5, goes left to right, and tries the right
		// neighbour before the lower one. It returns false when no move exists, and callers assert
		// on that.
		for (int y = 5; y >= 0; y--) {
			for (int x = 0; x < 6; x++) {
				Vector2 p = new Vector2(x, y);
				if (x < 5 && Logic.HasRightSwapPossibleMove(p)) {
					Run("click Button" + x + "-" + y, "click Button" + (x + 1) + "-" + y);
					return true;
				}
				if (y < 5 && Logic.HasDownSwapPossibleMove(p)) {
					Run("click Button" + x + "-" + y, "click Button" + x + "-" + (y + 1));
					return true;
				}
			}
		}
		return false;
	}

	/// The cell of a chip that shows a bubble, or null.
	static string BubbleCell () {
		// Chip objects are named "Chip" plus "x-y", so Substring(4) leaves the cell part that the
		// Button names use. Every chip is read for a child named Bubble.
		Transform chip = GameObject.Find("Chips").transform.Cast<Transform>().FirstOrDefault(c => c.Find("Bubble").gameObject.activeSelf);
		return chip == null ? null : chip.name.Substring(4);
	}

	static string WebCell () {
		// Here a web is found by the presence of a child named Web, not by whether it is active.
		Transform chip = GameObject.Find("Chips").transform.Cast<Transform>().FirstOrDefault(c => c.Find("Web") != null);
		return chip == null ? null : chip.name.Substring(4);
	}

	/// <summary>
	/// Only direct children are counted.
	/// </summary>
	static int Count (string container) { return GameObject.Find(container).transform.childCount; }

	static GameObject Chip (string cell) { return GameObject.Find("Chips").transform.Find("Chip" + cell).gameObject; }

	[Fact]
	public void ChainsTilesElixirAndBubble () {
		// Tile layers everywhere, chains across row 1, an elixir above the bottom row, a bubble after each combo of 3.
		Play(Level("0,1,2", "53,16", "36,1", tile: new string('1', 36), chain: "000000111111" + new string('0', 24),
			elixir: new string('0', 26) + "1" + new string('0', 9), extra: "\n[BUBBLE]3:100:1"), relaxed: true);
		// One chain object per cell of row 1.
		Assert.Equal(6, Count("Chains"));
		// Each tile's build flight ends on its own cell.
		BoardAnim[] flights = GameObject.Find("CloneBoard").GetComponentsInChildren<BoardAnim>().Where(t => t.name == "TileClone").ToArray();
		Assert.True(Within(1f, () => flights.All(t => !t.enabled)));
		Assert.All(flights, t => Assert.Equal(Vector3.zero, t.transform.localPosition));
		string popped = null;
		// Each of up to 40 turns either pops the first bubble seen, only once, or swaps. The loop
		// ends when a bubble has been popped and Goal1, the elixir goal with count 1, is done.
		for (int i = 0; i < 40 && (popped == null || GameObject.Find("Goal1/Done") == null); i++) {
			string bubble = BubbleCell();
			if (bubble != null && popped == null) {
				Run("click Button" + bubble);
				Host.Wait(0.5f);
				// Popping hides only the bubble, and the chip underneath stays drawn.
				Assert.False(Chip(bubble).transform.Find("Bubble").gameObject.activeSelf);
				Assert.True(Chip(bubble).GetComponent<SpriteRenderer>().enabled);
				popped = bubble;
			} else {
				Assert.True(Swap());
			}
			Settle();
		}
		Assert.NotNull(popped);
		Assert.NotNull(GameObject.Find("Goal1/Done"));
		Assert.Equal("1", Text("Elemen2/Count"));
		Assert.True(Count("Chains") < 6);
		int tiles = Count("Tiles");
		Assert.True(tiles < 36);
		// The goal text shows the tiles left, so with 30 tiles left it reads "30".
		Assert.Equal(tiles.ToString(), Text("Goal0/Text"));
		Host.Wait(4f);
		// After four seconds Elemen3 counts the cleared tiles: 36 minus 30 gives "6".
		Assert.Equal((36 - tiles).ToString(), Text("Elemen3/Count"));

		// With no tile goal open, a lost tile layer fades out and goes.
		Play(Level("0,1,2", "0", "99", tile: new string('1', 36)), relaxed: true);
		Swap();
		Settle();
		Assert.True(Count("Tiles") < 36);
		Assert.DoesNotContain(GameObject.Find("Effects").transform.Cast<Transform>(), t => t.name.Contains("Tile"));

		// With chip 17 unlocked, an elixir of design 2 (id 18) still counts toward the elixir goal.
		Play(Level("0,1,2", "16", "1", elixir: new string('0', 26) + "2" + new string('0', 9)), relaxed: true, unlockedChips: new[] { 17 });
		for (int i = 0; i < 40 && GameObject.Find("Goal0/Done") == null; i++) {
			Assert.True(Swap());
			Settle();
		}
		Assert.NotNull(GameObject.Find("Goal0/Done"));
	}

	[Fact]
	public void StageDecimalsReadAlikeOnEveryCulture () {
		// German culture writes decimals with a comma, so reading "12.5" or "90.5" by the current
		// culture would give other values. The old culture is restored in finally even if Play
		// throws, and the reader is checked afterwards on values it already parsed.
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try {
			Play(Level("0,1,2", "0", "99", extra: "\n[BUBBLE]3:12.5:1").Replace("[TIME]90", "[TIME]90.5"));
		} finally {
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
		StageReader reader = Object.FindObjectOfType<StageReader>();
		Assert.Equal(12.5f, reader.GetBoardBubbleChance());
		Assert.Equal(90.5f, reader.GetBoardTime());
	}

	[Fact]
	public void SpiderWebsLeavesAndDiesInShuffle () {
		// The spider section comes in through extra, and the Replace swaps in a smaller [MAXMANA].
		Play(Level("0,1,2,3", "0,1", "99,99", extra: "\n[SPIDER]3:1:1:3").Replace("[MAXMANA]60", "[MAXMANA]3"), relaxed: true);
		Swap();
		Settle();
		// The test polls every half second, up to 30 seconds, for a chip with a web.
		for (int i = 0; i < 60 && WebCell() == null; i++) Host.Wait(0.5f);
		string web = WebCell();
		Assert.NotNull(web);
		Run("click Button" + web);
		// Clicking a webbed chip must not start its "chipsway" animation.
		Assert.False(Chip(web).GetComponent<Animation>().IsPlaying("chipsway"));
		// At the web limit the spider runs off towards x 8, and goes.
		SpiderController runner = Object.FindObjectOfType<SpiderController>();
		float x = 0f;
		// x keeps the spider's last position while it lives; Within ends when Unity reports the
		// object destroyed, and the last x seen must lie between 7.5 and 8.
		Assert.True(Within(4f, () => { if (runner != null) x = runner.transform.position.x; return runner == null; }));
		Assert.Contains("Has Max Web", Out.ToString());
		Assert.InRange(x, 7.5f, 8f);

		// Tool0 aimed at the web cell clears the web.
		Run("click Tool0", "click Button" + web);
		Settle();
		Assert.Null(WebCell());

		// The web freed, the next combo brings a spider back; a shuffle kills it for one silk.
		var onBoard = (System.Collections.Generic.List<Transform>)typeof(BoardLogic)
			.GetField("spiderTrans", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Logic);
		for (int i = 0; i < 10 && onBoard.Count == 0; i++) {
			Swap();
			Settle();
			Within(4f, () => onBoard.Count > 0);
		}
		Transform spider = onBoard.First();
		int silk = int.Parse(Text("Elemen4/Count"));
		Run("click Tool8");
		Host.Wait(4f);
		// Unity's overloaded == reports a destroyed object as null.
		Assert.True(spider == null);
		// The shuffle adds exactly one silk: a count of 2 must read "3".
		Assert.Equal((silk + 1).ToString(), Text("Elemen4/Count"));
		Assert.Contains("All Shuffled is Finished", Out.ToString());

		// Two spiders at most: a trigger while the second still waits to drop summons none.
		Play(Level("0,1,2,3", "0,1", "99,99", extra: "\n[SPIDER]3:2:9:3"), relaxed: true);
		// OnBoardSpider is read by reflection from the scene's SpiderGenerator, and the same list
		// object is checked after the waits.
		var generated = (System.Collections.Generic.List<Transform>)typeof(SpiderGenerator)
			.GetField("OnBoardSpider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.GetValue(Object.FindObjectOfType<SpiderGenerator>());
		Run("send SpiderGenerator TriggerSpiders");
		Host.Wait(1f);
		Run("send SpiderGenerator TriggerSpiders");
		Host.Wait(8f);
		// Two triggers one second apart must give exactly two distinct spiders after eight
		// seconds.
		Assert.Equal(2, generated.Count);
		Assert.Equal(2, generated.Distinct().Count());
	}

	static string ToolSprite (int tool) {
		// Sprite names are "toolOn" or "toolOff" followed by the tool index.
		return GameObject.Find("Tool" + tool).transform.Find("Content").GetComponent<Image>().sprite.name;
	}

	[Fact]
	public void ToolsUnlockByStageCostManaAndStrike () {
		Play(Level("0,1,2", "0,1", "99,99").Replace("[MAXMANA]60", "[MAXMANA]6"), relaxed: true, seed: 1);
		Assert.Equal("toolOff0", ToolSprite(0));
		// Up to ten combos are made until Tool7 lights; by then Tool0 is on, while Tool3 stays off
		// on this stage.
		for (int i = 0; i < 10 && ToolSprite(7) == "toolOff7"; i++) {
			Swap();
			Settle();
		}
		Assert.Equal("toolOn0", ToolSprite(0));
		Assert.Equal("toolOff3", ToolSprite(3));

		int fruit = int.Parse(Text("Elemen0/Count"));
		// The right mouse button cancels a chosen tool: no cursor, and GetSelectedTool returns -1.
		Run("click Tool0", "key Mouse1");
		Assert.Null(GameObject.Find("ToolCursor"));
		Assert.Equal(-1, Logic.GetSelectedTool());
		Run("click Tool0");
		Assert.NotNull(GameObject.Find("ToolCursor"));
		// Using the tool on a cell ends the selection and removes the cursor.
		Run("click Button0-0");
		Assert.Null(GameObject.Find("ToolCursor"));
		// A line at once: its new chips fall in while (0,0) is still being erased, and leave it alone.
		Swap();
		Host.Wait(1f);
		Settle();
		Assert.Equal(36, Count("Chips"));
		Assert.Contains("Reporting Erase (0.0, 0.0)", Out.ToString());
		Assert.True(int.Parse(Text("Elemen0/Count")) > fruit);

		for (int i = 0; i < 10 && ToolSprite(7) == "toolOff7"; i++) {
			Swap();
			Settle();
		}
		Run("click Tool7");
		Assert.Equal("toolOff7", ToolSprite(7));
		// Tool7 goes dark once fired and launches five missiles, all gone within three seconds.
		Assert.Equal(5, Count("Missiles"));
		Host.Wait(3f);
		Assert.Equal(0, Count("Missiles"));

		for (int i = 0; i < 10 && ToolSprite(0) == "toolOff0"; i++) {
			Swap();
			Settle();
		}
		Run("click Tool0", "click Button5-5");
		// The effect's sound must start within half a second of the tool use on cell 5-5.
		Assert.True(Within(0.5f, () => GameObject.Find("ToolEffect0(Clone)").GetComponent<AudioSource>().isPlaying));

		ManaBarControl bar = Object.FindObjectOfType<ManaBarControl>();
		Object.FindObjectOfType<BoardVisualizer>().UpdateEnergy(0.123f);
		Host.Wait(3f);
		Assert.False(bar.enabled);
		// The bar moves 110 units from full to empty around 55: energy 0.123 gives 55 - 13.53 =
		// 41.47, compared to three places. The bar also switches itself off once it arrives.
		Assert.Equal(55f - 0.123f * 110f, bar.imgRect.anchoredPosition.y, 3);
	}

	[Fact]
	public void SpacePausesEscapeOpensMenuResumeAndMainMenu () {
		// Relaxed is left off here, so the stage clock counts down.
		Play(Level("0,1,2", "0", "99"));
		float clock = Clock();
		Host.Wait(2f);
		Assert.True(Clock() < clock);

		Run("key Space");
		// Space toggles the Pause panel, and the clock holds still for the three seconds it is
		// shown.
		Assert.True(Shown("Pause"));
		clock = Clock();
		Host.Wait(3f);
		Assert.Equal(clock, Clock());
		Run("key Space");
		Assert.False(Shown("Pause"));
		Host.Wait(2f);
		Assert.True(Clock() < clock);

		Run("key Escape");
		GameObject hider = Object.FindObjectOfType<MenuControl>().Hider.gameObject;
		// Escape opens the menu's Hider, which also stops the clock until Resume.
		Assert.True(hider.activeSelf);
		clock = Clock();
		Host.Wait(3f);
		Assert.Equal(clock, Clock());
		Run("click Resume");
		Assert.False(hider.activeSelf);
		Host.Wait(2f);
		Assert.True(Clock() < clock);
		Run("key Space");
		Assert.True(Shown("Pause"));
		Run("key Escape", "click MainMenu");
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
		// Leaving for the main menu from a paused board must leave timeScale at 1.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void CheatKeysWorkOnlyWithCheatFile () {
		string level = Level("0,1,2", "0,1", "50,50");
		Play(level);
		// Without a Cheat.txt in the current directory, F3, F6 and F2 change nothing.
		Run("key F3", "key F6", "key F2");
		Assert.Equal("toolOff0", ToolSprite(0));
		Assert.Equal("50", Text("Goal0/Text"));

		string cwd = System.Environment.CurrentDirectory;
		// An empty Cheat.txt is enough; the current directory points at AppData only while the
		// scene loads and is restored in finally, so the file is checked at load time.
		File.WriteAllText(Path.Combine(AppData, "Cheat.txt"), "");
		System.Environment.CurrentDirectory = AppData;
		try {
			Play(level);
		} finally {
			System.Environment.CurrentDirectory = cwd;
		}
		Run("key F3");
		// F3 turns on Tool0 and F6 turns on Tool3.
		Assert.Equal("toolOn0", ToolSprite(0));
		Assert.Equal("toolOff3", ToolSprite(3));
		Run("key F6");
		Assert.Equal("toolOn3", ToolSprite(3));
		Run("key F2");
		// F2 completes both goals at once, which wins the stage: stage 4 becomes 5 and the window
		// shows three stars.
		Assert.NotNull(GameObject.Find("Goal0/Done"));
		Assert.NotNull(GameObject.Find("Goal1/Done"));
		Host.Wait(6f);
		Assert.Equal(5, Manager.stageIndex);
		Assert.True(GameObject.Find("CompleteWindow").transform.Find("Star").GetComponentsInChildren<Text>().Length == 3);
		Run("click CompleteOK", "key F4");
		Assert.Equal("Upgrade", SceneManager.GetActiveScene().name);
		// F4, pressed in the Upgrade scene, raises every element count to at least 9999.
		Assert.All(Manager.elements, e => Assert.True(e >= 9999));
	}

	[Fact]
	public void TutorialsShowOncePerPlayerIdleHintsWithoutThem () {
		// Tile layers everywhere and one elixir: the chapter pop-up, then the elixir tooltip.
		string level = Level("0,1,2", "53", "1", tile: new string('1', 36), elixir: new string('0', 26) + "1" + new string('0', 9));
		// The elixir at index 26 sits at x 2, y 4, as in ChainsTilesElixirAndBubble.
		Play(level, tutorial: true);
		Assert.Equal("Chapter 1", Text("TitledHint(Clone)/TitleText"));
		Assert.Null(GameObject.Find("TooltipHint(Clone)"));
		float clock = Clock();
		Host.Wait(2f);
		// The clock stays still while the chapter pop-up is up.
		Assert.Equal(clock, Clock());
		Run("click HintOK");
		Host.Wait(1f);
		Assert.Null(GameObject.Find("TitledHint(Clone)"));
		Assert.Equal("Bring the elixir to the bottom.", Text("TooltipHint(Clone)/ContentText"));
		Run("click TooltipOK");
		Assert.Null(GameObject.Find("TooltipHint(Clone)"));
		Swap();
		Host.Wait(8f);
		// Reloading the save shows the hints were written to it: 0 and 14 are now listed as shown.
		Assert.True(Manager.LoadPlayerData("TESTER"));
		Assert.Contains(0, Manager.displayedHint);
		Assert.Contains(14, Manager.displayedHint);

		// Loading the stage again for the same player must show neither hint.
		GameObject.Find("SceneChanger").GetComponent<SceneChanger>().ChangeToGameplayScene();
		Host.Wait(3f);
		Assert.Null(GameObject.Find("TitledHint(Clone)"));
		Assert.Null(GameObject.Find("TooltipHint(Clone)"));

		// Tutorials off: no pop-up; idle play brings the tile hint (10 s) and the match hint (12 s).
		Play(level);
		Assert.Null(GameObject.Find("TitledHint(Clone)"));
		// With tutorials off, the tile hint shows as a tile scaled above 1 within 11 seconds.
		Assert.True(Within(11f, () => GameObject.Find("Tiles").transform.Cast<Transform>().Any(t => t.localScale.x > 1f)));
		string[] cues = { "MatchHintUp", "MatchHintDown", "MatchHintLeft", "MatchHintRight" };
		// The match hint plays on exactly two chips, the pair to swap, each with one of the four
		// direction animations.
		Assert.True(Within(3f, () => GameObject.Find("Chips").transform.Cast<Transform>().Count(c => c.Find("Inside").gameObject.activeSelf
			&& cues.Any(c.Find("Inside").GetComponent<Animation>().IsPlaying)) == 2));
		Assert.Null(GameObject.Find("TitledHint(Clone)"));
		Assert.Null(GameObject.Find("TooltipHint(Clone)"));
	}

	[Fact]
	public void StuckBoardShufflesItselfAndSaysSo () {
		// One row of two fruits, filled again until it starts with no move left.
		string level = Level("0,1", "0", "99").Replace("[BACKGROUND]" + new string('2', 36), "[BACKGROUND]" + new string('0', 30) + "222222");
		// Seeds 1 to 39 are tried until one starts stuck; the assertion after the loop fails if
		// none did.
		for (int seed = 1; seed < 40; seed++) {
			Play(level, seed: seed);
			if (Logic.IsNoMoreMove()) break;
		}
		Assert.True(Logic.IsNoMoreMove());
		Animation texts = GameObject.Find("Board/Texts").GetComponent<Animation>();
		Assert.True(Within(6f, () => texts.IsPlaying("NoMovesTextEnter")));
		Assert.True(Within(20f, () => Out.ToString().Contains("Finish Shuffle")));
		// After the shuffle the bottom row must hold a right swap that makes a line.
		Assert.True(Enumerable.Range(0, 5).Any(x => Logic.HasRightSwapPossibleMove(new Vector2(x, 5))));
	}
}
