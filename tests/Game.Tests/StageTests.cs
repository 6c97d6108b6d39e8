// Stage choice, play, win and lose, through the host's Gameplay scene.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StageTests : GameTest {

	/// A new player, set up as the menu leaves it, then the stage loaded as GoToNextStage does.
	void Play (int chapter = 1, int stage = 1, bool relaxed = false, int seed = 7, params int[] unlockedChips) {
		// params makes unlockedChips an empty array when none are passed, so AddRange adds
		// nothing.
		BootWithPlayer("TESTER", seed);
		Manager.openingMovie = true;
		Manager.tutorial = false;
		Manager.relaxed = relaxed;
		Manager.unlockedChip.AddRange(unlockedChips);
		Manager.chapterIndex = chapter;
		Manager.stageIndex = stage;
		// LoadStageDesign picks stageText from chapterIndex and stageIndex before the scene loads.
		Manager.LoadStageDesign();
		GameObject.Find("SceneChanger").GetComponent<SceneChanger>().ChangeToGameplayScene();
		Run("wait 4");
	}

	/// The chip shown on each cell, read from the chip objects' sprites ("chip3" is chip 3).
	static int[,] Grid () {
		// The grid is indexed [x, y]; the chip number comes from the sprite name after its
		// four-character "chip" prefix.
		int[,] grid = new int[6, 6];
		foreach (Transform chip in GameObject.Find("Chips").transform) {
			string[] xy = chip.name.Substring(4).Split('-');
			grid[int.Parse(xy[0]), int.Parse(xy[1])] = int.Parse(chip.GetComponent<SpriteRenderer>().sprite.name.Substring(4));
		}
		return grid;
	}

	/// In every column, the chips that fell in since the given set sit above those that were there.
	static bool NewChipsOnTop (Transform[] before) {
		var cells = GameObject.Find("Chips").transform.Cast<Transform>().Select(c => (c, xy: c.name.Substring(4).Split('-'))).ToList();
		// A new chip fails the check if any old chip in its column has a smaller y. In a column
		// with new chips at y 0 and 1 and old ones at 2 to 5 it passes; an old chip at y 0 above a
		// new one at y 1 fails it.
		return cells.Where(n => !before.Contains(n.c)).All(n => !cells.Any(o => before.Contains(o.c) && o.xy[0] == n.xy[0] && int.Parse(o.xy[1]) < int.Parse(n.xy[1])));
	}

	static bool HasLine (int[,] g) {
		for (int x = 0; x < 6; x++) {
			for (int y = 0; y < 6; y++) {
				// Only runs of three are checked; x < 4 and y < 4 keep x + 2 and y + 2 on the
				// board.
				if (x < 4 && g[x, y] == g[x + 1, y] && g[x, y] == g[x + 2, y]) return true;
				if (y < 4 && g[x, y] == g[x, y + 1] && g[x, y] == g[x, y + 2]) return true;
			}
		}
		return false;
	}

	/// Clicks the first pair of neighbours that makes (or, with line false, doesn't make) a line.
	void Swap (bool line = true) {
		int[,] g = Grid();
		for (int y = 0; y < 6; y++) {
			for (int x = 0; x < 6; x++) {
				Vector2 p = new Vector2(x, y);
				// With line false, only a right swap of two different chips that makes no line is
				// taken, and no down swap is tried. This scan starts at the top row, y 0.
				if (x < 5 && Logic.HasRightSwapPossibleMove(p) == line && (line || g[x, y] != g[x + 1, y])) {
					Run("click Button" + x + "-" + y, "click Button" + (x + 1) + "-" + y);
					return;
				}
				if (y < 5 && line && Logic.HasDownSwapPossibleMove(p)) {
					Run("click Button" + x + "-" + y, "click Button" + x + "-" + (y + 1));
					return;
				}
			}
		}
		// The test fails if no pair fits.
		Assert.Fail("no swap found");
	}

	[Fact]
	public void StageChoiceFollowsStageChapterAndEnding () {
		Play();
		Manager.stageIndex = 2;
		Manager.LoadStageDesign();
		// Stage 2 has goals 53 and 1, and stage 3 has goal 0.
		Assert.Contains("[GOALID]53,1", Manager.stageText);
		Manager.stageIndex = 3;
		Manager.LoadStageDesign();
		Assert.Contains("[GOALID]0\n", Manager.stageText);
		Manager.upgrade = new[] { true, true, true, true };
		Manager.LoadStageDesign();
		// With all four upgrades bought, the design moves on to chapter 2, stage 1, which has
		// bubbles.
		Assert.Equal(2, Manager.chapterIndex);
		Assert.Equal(1, Manager.stageIndex);
		Assert.Contains("[BUBBLE]", Manager.stageText);
		GameObject.Find("SceneChanger").GetComponent<SceneChanger>().ChangeToGameplayScene();
		Run("wait 4");
		Assert.Equal("2", Text("Level/Chapter"));
		Assert.Equal("1", Text("Goal0/Text"));
		Manager.upgrade = new[] { true, true, true, true };
		Manager.endingMovie = true;
		Manager.LoadStageDesign();
		// With the ending movie seen as well, the game counts as finished and goes back to chapter
		// 1.
		Assert.True(Manager.gameFinished);
		Assert.Equal(1, Manager.chapterIndex);
		Assert.Contains("[GOALID]0\n", Manager.stageText);
	}

	[Fact]
	public void SwapsMatchScoreRefillAndSwapBack () {
		// Seed 15 starts with no line on the board and a goal of 6.
		Play(seed: 15);
		Assert.Equal("1", Text("Level/Chapter"));
		Assert.Equal("6", Text("Goal0/Text"));
		Assert.Equal(36, GameObject.Find("Chips").transform.childCount);
		Assert.Null(GameObject.Find("CloneBoard"));
		Assert.False(HasLine(Grid()));

		Transform[] old = GameObject.Find("Chips").transform.Cast<Transform>().ToArray();
		Swap();
		Settle();
		Assert.True(NewChipsOnTop(old));
		// One line of three scores at least 9 and adds at least 3 to Elemen0.
		Assert.True(int.Parse(Text("AllScore")) >= 9);
		Assert.True(int.Parse(Text("Elemen0/Count")) >= 3);
		Assert.Equal(36, GameObject.Find("Chips").transform.childCount);
		Assert.False(HasLine(Grid()));

		int[,] before = Grid();
		string score = Text("AllScore");
		Swap(false);
		Settle();
		// A swap that makes no line is undone, leaving the grid and the score as they were.
		Assert.Equal(before, Grid());
		Assert.Equal(score, Text("AllScore"));
	}

	[Fact]
	public void GoalsMetShowCompleteWindowSaveAndGoToUpgrade () {
		Play(relaxed: true);
		// With tutorials on, the chapter pop-up is still up when the goals are met.
		Manager.tutorial = true;
		GameObject.Find("SceneChanger").GetComponent<SceneChanger>().ChangeToGameplayScene();
		Run("wait 4");
		for (int i = 0; i < 60 && GameObject.Find("Goal0/Done") == null; i++) {
			Swap();
			Settle();
		}
		Run("wait 6");
		int clock = Object.FindObjectOfType<BoardTimer>().GetStageTime();
		Run("wait 2");
		// The stage clock has stopped once the stage is won.
		Assert.Equal(clock, Object.FindObjectOfType<BoardTimer>().GetStageTime());
		Assert.Equal(2, Manager.stageIndex);
		Assert.Equal("5", Text("CompleteWindow/Bonus"));
		Assert.Equal(((int)Manager.score).ToString(), Text("CompleteWindow/Score"));
		string[] time = Text("CompleteWindow/Time").Split(':');
		int seconds = int.Parse(time[0]) * 60 + int.Parse(time[1]);
		// Stars come from the time shown: under 24 seconds gives 3, under 39 gives 2, otherwise 1;
		// "0:30" is 30 seconds, so 2.
		Assert.Equal(seconds < 24 ? 3 : seconds < 39 ? 2 : 1, GameObject.Find("CompleteWindow/Star").GetComponentsInChildren<Text>().Length);
		Assert.Contains("TESTER - " + (int)Manager.score, Manager.LoadHighscores());
		float fruit = Manager.elements[0];
		// Reloading the save gives back stage 2 and the same element count, so both were saved
		// when the stage was won.
		Assert.True(Manager.LoadPlayerData("TESTER"));
		Assert.Equal(2, Manager.stageIndex);
		Assert.Equal(fruit, Manager.elements[0]);

		Run("click CompleteOK");
		Assert.Equal("Upgrade", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TimeUpShowsReplayAndRestartsRelaxedHasNoCountdown () {
		Play();
		// Sixty-eight seconds run out the clock, which opens the replay window titled "Time Up".
		Run("wait 68");
		Assert.Contains("Board Time is Up!!", Out.ToString());
		Assert.True(GameObject.Find("Replay").transform.Find("Hider").gameObject.activeSelf);
		Assert.Equal("Time Up", Text("Replay/Window/Title"));
		Run("click ReplayYes", "wait 3");
		// Replaying rebuilds a full board of 36 chips and closes the window.
		Assert.Equal(36, GameObject.Find("Chips").transform.childCount);
		Assert.False(GameObject.Find("Replay").transform.Find("Hider").gameObject.activeSelf);

		Play(relaxed: true);
		Run("wait 70");
		// Only the log after the last "Build Completed" is read, so the first run's time-up is
		// ignored.
		Assert.DoesNotContain("Board Time is Up!!", Out.ToString().Split("Build Completed").Last());
		Swap();
		Settle();
		Assert.True(int.Parse(Text("AllScore")) > 0);
	}

	[Fact]
	public void OneGameplayTrackStillPlays () {
		BootWithPlayer("TESTER");
		Manager.SetGameplayAudios(Manager.availableGameplayAudio.GetRange(0, 1));
		// With a single track the pick must return within two seconds on a worker thread; Wait
		// returns false if the task has not finished by then.
		Assert.True(System.Threading.Tasks.Task.Run(() => Manager.GetRandomGameplayBGM()).Wait(2000));
	}

	[Fact]
	public void UnlockedRichStoneMultipliesTheCountByOnePointFour () {
		Play(1, 2, false, 7, 17, 18);
		Run("send Board TriggerShowCompleteWindow");
		Assert.Equal(0f, Manager.elements[2]);
		// Chips 17 and 18 are unlocked; element 2 gets none and element 3 reads 2.8, which is 2
		// times 1.4.
		Assert.Equal(2.8f, Manager.elements[3], 3);
	}
}
