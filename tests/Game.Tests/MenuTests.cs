// Start-up, profiles, options and credits, highscores and the main menu, through the host's
// "MainMenu" scene.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each fact boots the main menu or a separate host process and checks saved players, options,
/// highscores and scene changes.
/// </summary>
public class MenuTests : GameTest {

	/// <summary>
	/// The music is the AudioSource on SceneChanger's BGM child.
	/// </summary>
	static AudioSource Music { get { return GameObject.Find("SceneChanger/BGM").GetComponent<AudioSource>(); } }

	/// <summary>
	/// Every SFXControl in the scene adds one source; BootLoadsLastPlayerAndItsSound expects two.
	/// </summary>
	static AudioSource[] Sounds { get { return UnityEngine.Object.FindObjectsOfType<SFXControl>().Select(s => s.GetComponent<AudioSource>()).ToArray(); } }

	static string Scene { get { return SceneManager.GetActiveScene().name; } }

	// The test runs under "dotnet", as the test runner does, so StartupControl always finds "another
	// copy" and asks to quit; the host's "wait" then steps nothing. These frames step regardless.
	static void Wait (float seconds) {
		// Any positive time steps at least one frame.
		for (float t = 0f; t < seconds; t += Host.FrameTime) Host.Frame();
	}

	/// Boots, then lets the main menu's scripts start.
	void BootMenu () {
		Boot();
		// A tenth of a second lets the menu scripts run their start-up.
		Wait(0.1f);
	}

	void NewPlayer (string typed) {
		// With nothing typed, Return submits the field as it stands;
		// ProfilesAddLoadDeleteAndBrokenSave shows that this gives a player named PLAYER.
		if (typed != "") Run("type NameField " + typed);
		Run("key Return");
	}

	/// The built host under a link of its own name, so that copies started by anyone else don't count.
	string LinkHost () {
		// The "N" format gives 32 hex digits without hyphens, of which the first six make the link
		// name unique.
		string exe = Path.Combine(AppData, "Host" + Guid.NewGuid().ToString("N").Substring(0, 6));
		File.CreateSymbolicLink(exe, Path.Combine(AppContext.BaseDirectory, "Host"));
		return exe;
	}

	Process StartHost (string exe, string config) {
		ProcessStartInfo info = new ProcessStartInfo(exe) { WorkingDirectory = AppData, RedirectStandardInput = true, RedirectStandardOutput = true };
		// Each copy gets its own config folder under AppData, "a" or "b", and runs in AppData.
		info.Environment["XDG_CONFIG_HOME"] = Path.Combine(AppData, config);
		return Process.Start(info);
	}

	[Fact]
	public void SecondCopyQuits () {
		string exe = LinkHost();
		Process first = StartHost(exe, "a"), second = null;
		try {
			// The first copy reports "Game Not Found"; the second must exit within 20 seconds
			// saying "Game Found" while the first keeps running. Both are killed in finally.
			Assert.Equal("Game Not Found", first.StandardOutput.ReadLine());
			second = StartHost(exe, "b");
			Assert.True(second.WaitForExit(20000));
			Assert.Equal("Game Found", second.StandardOutput.ReadLine());
			Assert.False(first.HasExited);
		} finally {
			first.Kill();
			if (second != null && !second.HasExited) second.Kill();
		}
	}

	[Fact]
	public void BootLoadsLastPlayerAndItsSound () {
		BootMenu();
		NewPlayer("bob");
		Manager.music = false;
		Manager.sfxVolume = 2;
		// The save is written under BOB, and the second BootMenu loads it as the last player.
		Run("send SceneChanger SavePlayerData BOB");
		BootMenu();
		Assert.Equal("BOB", Manager.lastPlayer);
		Assert.True(Music.mute);
		// Volumes are tenths of the stored level: sfxVolume 2 gives 0.2, and 0.7 is the music
		// level left unchanged. Music off mutes the source and keeps its volume.
		Assert.Equal(0.7f, Music.volume);
		Assert.Equal(2, Sounds.Length);
		Assert.All(Sounds, s => Assert.Equal(0.2f, s.volume));
	}

	[Fact]
	public void ProfilesAddLoadDeleteAndBrokenSave () {
		BootMenu();
		Run("type NameField ann:", "show NameField");
		// The typed "ann:" is shown as ANN: upper case, without the colon.
		Assert.Contains("NameText: ANN", Out.ToString());
		Run("key Return");
		NewPlayer("");
		// A name that is taken again loads that player's save, and is listed once.
		Manager.stageIndex = 3;
		Run("send SceneChanger SavePlayerData PLAYER");
		NewPlayer("");
		// The stage index 3 saved under PLAYER is back after the name is entered again.
		Assert.Equal(3, Manager.stageIndex);
		Assert.Equal(new[] { "ANN", "PLAYER" }, Manager.playerList);
		Assert.Equal("PLAYER", Manager.lastPlayer);
		Assert.True(File.Exists(Path.Combine(SaveDir, "ANN.sav")));
		Run("send SceneChanger DeletePlayer ANN");
		Assert.False(File.Exists(Path.Combine(SaveDir, "ANN.sav")));
		Assert.Null(GameObject.Find("ConfirmProfileError/Hider"));
		File.WriteAllText(Path.Combine(SaveDir, "PLAYER.sav"), "broken");
		Run("send SceneChanger LoadPlayerData PLAYER");
		// A save that cannot be read opens the profile error window, and so does a player with no
		// save.
		Assert.NotNull(GameObject.Find("ConfirmProfileError/Hider"));
		Run("send ConfirmProfileError HideWindow", "send SceneChanger LoadPlayerData GHOST");
		Assert.NotNull(GameObject.Find("ConfirmProfileError/Hider"));
		Assert.True(Manager.LoadPlayerData("PLAYER"));
		Assert.True(Manager.LoadPlayerData("GHOST"));
	}

	[Fact]
	public void OptionsApplyAtOnceAndAreSaved () {
		BootMenu();
		NewPlayer("cy");
		bool full = Screen.fullScreen;
		// Music goes up one step, 0.7 to 0.8, and sound effects down one, 0.7 to 0.6; all apply at
		// once except fullscreen, which applies when the options close.
		Run("send Options ShowOption", "click SFXToggle", "send MusicSlider AddValue", "send SFXSlider SubsValue",
			"click FullscreenToggle", "click TutorialToggle");
		Assert.All(Sounds, s => Assert.True(s.mute));
		Assert.All(Sounds, s => Assert.Equal(0.6f, s.volume));
		Assert.Equal(0.8f, Music.volume);
		Assert.Equal(full, Screen.fullScreen);
		Assert.NotNull(GameObject.Find("Options/Hider"));
		Wait(1f);
		// At music level 8 the slider's mask reaches a width of 160 within one second.
		Assert.Equal(160f, ((RectTransform)GameObject.Find("MusicSlider/MaskInside").transform).sizeDelta.x, 1);
		Run("send Options HideOption");
		Assert.Equal(!full, Screen.fullScreen);
		Assert.Null(GameObject.Find("Options/Hider"));
		Assert.False(Manager.tutorial);

		RectTransform roll = (RectTransform)GameObject.Find("CreditText").transform;
		Run("send Options ShowCredit");
		Wait(1f);
		float y = roll.anchoredPosition.y;
		Assert.True(y > 0f);
		Run("send Options HideCredit");
		Wait(1f);
		// The credits roll upward while shown and stay where they stopped once hidden.
		Assert.Equal(y, roll.anchoredPosition.y, 2);

		BootMenu();
		// Booting again reads the options back from the save.
		Assert.Equal(new object[] { false, true, !full, false, 6, 8 },
			new object[] { Manager.sfx, Manager.music, Manager.fullscreen, Manager.tutorial, Manager.sfxVolume, Manager.musicVolume });
	}

	[Fact]
	public void HighscoresKeepBestPerNameSortedFive () {
		BootMenu();
		// ANN scores three times and only the best, 400, is kept; with five names the list holds
		// exactly five rows, highest first.
		foreach (var (name, score) in new[] { ("ANN", 300), ("BOB", 500), ("ANN", 200), ("CY", 100), ("DI", 50), ("ED", 10), ("ANN", 400) }) {
			Manager.AddHighscore(name, score);
		}
		Run("send Highscores UpdateScores", "show Highscores");
		Assert.Contains("Row1: 1. BOB - 500\n  Row2: 2. ANN - 400\n  Row3: 3. CY - 100\n  Row4: 4. DI - 50\n  Row5: 5. ED - 10\n",
			Out.ToString().Replace("\r", ""));
	}

	[Fact]
	public void FirstPlayAsksRelaxedThenOpeningThenStage () {
		BootMenu();
		NewPlayer("dee");
		// A first play asks about relaxed mode; answering false goes to the Opening scene and
		// saves the choice.
		Run("send MainMenu MenuPlayButtonPresed");
		Assert.NotNull(GameObject.Find("ConfirmRelaxed/Hider"));
		Run("send MainMenu SetRelaxedValue false");
		Assert.Equal("Opening", Scene);
		BootMenu();
		Assert.True(Manager.relaxedSaved);
		Assert.False(Manager.relaxed);
		// With the opening marked as seen, Play goes straight to Gameplay with chapter 1, stage 1.
		Manager.openingMovie = true;
		Run("send MainMenu MenuPlayButtonPresed");
		Assert.Equal("Gameplay", Scene);
		Assert.Equal(Resources.Load<TextAsset>("Levels/1/1-1").text, Manager.stageText);
	}

	[Fact]
	public void StageSelectAndCustomStage () {
		string cwd = Environment.CurrentDirectory;
		// The custom stage is a copy of level 2-1 in AppData/CustomStage, read while the current
		// directory is AppData; it is restored in finally.
		Directory.CreateDirectory(Path.Combine(AppData, "CustomStage"));
		File.WriteAllText(Path.Combine(AppData, "CustomStage", "mine.txt"), Resources.Load<TextAsset>("Levels/2/2-1").text);
		try {
			Environment.CurrentDirectory = AppData;
			BootMenu();
			NewPlayer("eve");
			Run("click RelaxedToggle", "send MainMenu ToGamePlay 2");
			Assert.Equal("Gameplay", Scene);
			Assert.Equal(2, Manager.stageIndex);
			Assert.False(Manager.relaxed);
			// Stage 2 loads level 1-2, and clicking RelaxedToggle leaves relaxed off.
			Assert.Equal(Resources.Load<TextAsset>("Levels/1/1-2").text, Manager.stageText);
			Run("send SceneChanger ChangeToMainScene");
			Wait(0.1f);
			Run("send MainMenu ToGamePlay 4");
			Assert.Equal("Gameplay", Scene);
			Assert.Equal(4, Manager.stageIndex);
			// Stage 4 loads the custom file's text instead of a built-in level.
			Assert.Equal(Resources.Load<TextAsset>("Levels/2/2-1").text, Manager.stageText);
		} finally {
			Environment.CurrentDirectory = cwd;
		}
	}

	[Fact]
	public void QuitEndsTheRun () {
		Process host = StartHost(LinkHost(), "a");
		// The commands go in through standard input, which is then closed; after QuitPressed the
		// host must exit before "show MainMenu" prints anything.
		host.StandardInput.Write("wait 0.5\nsend MainMenu QuitPressed\nshow MainMenu\n");
		host.StandardInput.Close();
		string output = host.StandardOutput.ReadToEnd();
		Assert.True(host.WaitForExit(20000));
		Assert.Contains("Game Not Found", output);
		Assert.DoesNotContain("MainMenu:", output);
	}
}
