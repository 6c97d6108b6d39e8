// The screen helpers, placed by ScreenHelpers.cs, through the host's scenes.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : GameTest {

	static GameObject Find (string path) { return GameObject.Find(path); }

	static T Get<T> (string path) where T : Component { return GameObject.Find(path).GetComponent<T>(); }

	/// <summary>
	/// This boots TOM with tutorials off, the given chapter, stage and upgrades (none bought by
	/// default), then changes scene; Gameplay loads the stage design first. Two frames let the new
	/// scene's scripts start.
	/// </summary>
	void To (string scene, int chapter = 1, int stage = 1, bool[] bought = null, bool titleSeen = true) {
		BootWithPlayer("TOM");
		Manager.tutorial = false;
		Manager.chapterIndex = chapter;
		Manager.stageIndex = stage;
		Manager.upgrade = bought ?? new bool[4];
		Manager.chapterVoice = titleSeen;
		SceneChanger changer = Find("SceneChanger").GetComponent<SceneChanger>();
		if (scene == "Gameplay") {
			Manager.LoadStageDesign();
			changer.ChangeToGameplayScene();
		} else if (scene == "Upgrade") {
			changer.ChangeToUpgradeScene();
		} else if (scene == "Opening") {
			changer.ChangeToOpeningScene();
		}
		Host.Frame();
		Host.Frame();
	}

	[Fact]
	public void MenuTextsComeFromAssetsAndCheckFollowsLabel () {
		To("MainMenu");
		Assert.Equal("Play", Get<Text>("PlayLabel").text);
		Assert.Equal("Relaxed Mode", Get<Text>("RelaxedToggle/Label").text);
		Assert.Equal(Resources.Load<TextAsset>("Texts/Credits").text, Get<Text>("CreditText").text);
		// The check mark's x equals the label's preferred width, so it sits right after the
		// label's text.
		Assert.Equal(Get<Text>("RelaxedToggle/Label").preferredWidth, Get<RectTransform>("RelaxedToggle/Check").anchoredPosition3D.x);
	}

	[Fact]
	public void F5ShowsAndHidesFrameCounter () {
		To("MainMenu");
		Assert.Null(Find("FPSCounter"));
		Run("key F5");
		Assert.Equal("FPS: 29", Get<Text>("FPSCounter/FPSText").text);
		Run("key F5");
		Assert.Null(Find("FPSCounter"));
		// Paused play: the counter still measures real frames.
		To("Gameplay");
		Run("wait 4", "key Space", "key F5");
		Assert.Equal(0f, Time.timeScale);
		// The counter keeps its reading while play is paused at timeScale 0.
		Assert.Equal("FPS: 29", Get<Text>("FPSCounter/FPSText").text);
	}

	[Fact]
	public void CameraSizeFollowsScreenAndStoryZooms () {
		int width = Screen.width, height = Screen.height;
		try {
			Screen.width = 1280;
			Screen.height = 1024;
			To("MainMenu");
			// At 1280 by 1024 the menu camera's size must come out near 7.61.
			Assert.Equal(7.61f, Get<Camera>("Main Camera").orthographicSize, 2);
			To("Opening");
			Assert.Contains("Screen Size : (1920.0, 1080.0, 1.0)", Out.ToString());
			Camera cam = Get<Camera>("Main Camera");
			Assert.InRange(cam.orthographicSize, 5.3f, 5.4f);
			Run("wait 2.1");
			// The Opening scene logs a 1920 by 1080 screen, starts its camera between 5.3 and 5.4,
			// and zooms to 4.5 after 2.1 seconds. The real screen size is restored in finally.
			Assert.Equal(4.5f, cam.orthographicSize, 1);
		} finally {
			Screen.width = width;
			Screen.height = height;
		}
	}

	[Fact]
	public void BeatingTitlesAreBuiltLetterByLetterWithTheChapter () {
		To("Gameplay", 2);
		Transform title = Find("Texts/ChapterTitle").transform;
		// Each character of "CHAPTER 2", nine in all, is its own child, and each letter has a
		// Shadow copy.
		Assert.Equal("CHAPTER 2", string.Concat(title.Cast<Transform>().Select(t => t.GetComponent<Text>().text)));
		Assert.Equal("C", title.GetChild(0).Find("Shadow").GetComponent<Text>().text);
		float[] x = title.Cast<Transform>().Select(t => ((RectTransform)t).anchoredPosition3D.x).ToArray();
		// The row is centred with one spacing past the last letter: letters 20 apart starting at
		// -90 put the last at 70, and 2 * 70 - 50 = 90.
		Assert.Equal(-x[0], 2 * x[8] - x[7], 3);
		Assert.True(title.GetChild(0).GetComponent<Animation>().IsPlaying("TextBeat"));
		Assert.False(title.GetChild(2).GetComponent<Animation>().isPlaying);
		Host.Wait(0.2f);
		// The beat is staggered, so the third letter starts about 0.2 seconds after the first.
		Assert.True(title.GetChild(2).GetComponent<Animation>().IsPlaying("TextBeat"));

		Transform letters = Find("StageCompleteText").transform.Find("Letters");
		Assert.False(letters.gameObject.activeSelf);
		// Letter sprite names lose a six-character prefix and spell STAGECLEAR; letter 0 at -175
		// and letter 5 at 35 give a spacing of 42.
		Assert.Equal("STAGECLEAR", string.Concat(letters.Cast<Transform>().Select(t => t.GetComponent<Image>().sprite.name.Substring(6))));
		Assert.Equal(-175f, ((RectTransform)letters.GetChild(0)).anchoredPosition3D.x);
		Assert.Equal(35f, ((RectTransform)letters.GetChild(5)).anchoredPosition3D.x);
		Run("send StageCompleteText TriggerStageComplete");
		// The letters stay hidden until TriggerStageComplete.
		Assert.True(letters.gameObject.activeSelf);
	}

	[Fact]
	public void TownWalkersWaterAndChatCharactersMove () {
		// The first upgrade is bought and the chapter title is marked unseen.
		To("Upgrade", bought: new[] { true, false, false, false }, titleSeen: false);
		RectTransform walker = Get<RectTransform>("Smalls/Walker");
		RectTransform hull = Get<RectTransform>("Boat/Hull");
		Host.Wait(3f);
		Assert.InRange(walker.anchoredPosition3D.x, 4f, 12f);
		// After three seconds the walker is between 4 and 12 and turned 180 degrees around y.
		Assert.Equal(180f, walker.localRotation.eulerAngles.y, 1);
		Assert.InRange(hull.anchoredPosition3D.x, 10f, 20f);
		Assert.True(Get<Animation>("Water/Wave").IsPlaying("WaterWave"));
		Transform chara = Find("Characters/Slot1").transform.GetChild(0);
		Assert.True(chara.Find("Idle").GetComponent<Animation>().IsPlaying("ChatCharaIdle"));
		Host.Wait(2.5f);
		Assert.Equal(new Vector3(16f, 0f, 0f), walker.anchoredPosition3D);
		// At 5.5 seconds the walker has stopped at 16 and the hull at (30, 15).
		Assert.Equal(new Vector3(30f, 15f, 0f), hull.anchoredPosition3D);
		float z = chara.Find("Body").localRotation.eulerAngles.z;
		// Euler angles come as 0 to 360, so 359.9 is read as -0.1; the body sways slightly but is
		// not level.
		Assert.InRange(z > 180f ? z - 360f : z, -0.26f, 0.26f);
		Assert.NotEqual(0f, z);
		Host.Wait(5f);
		// Five seconds later the hull is back at zero.
		Assert.Equal(Vector3.zero, hull.anchoredPosition3D);
	}

	[Fact]
	public void TubeBubblesRiseShineSweepsAndTileHintSpins () {
		To("Gameplay", 1, 2);
		Transform timer = Find("StageTimer").transform;
		Host.Wait(1.5f);
		Transform bubble = timer.Cast<Transform>().First(t => t.name == "TubeBubble");
		// A tube bubble is placed right after the Wave in sibling order, and it rises 2 to 4 units
		// per frame.
		Assert.Equal(timer.Find("Wave").GetSiblingIndex() + 1, bubble.GetSiblingIndex());
		float y = bubble.localPosition.y;
		Host.Frame();
		Assert.InRange(bubble.localPosition.y - y, 2f, 4f);
		Host.Wait(3f);
		Assert.All(Find("Shines").transform.Cast<Transform>().Select(t => t.GetComponent<SpriteRenderer>()), r => {
			Assert.Equal("shine1", r.sprite.name);
			// After the shine sweep every shine ends on sprite shine1 with a clear colour.
			Assert.Equal(Color.clear, r.color);
		});
		Host.Wait(6.5f);
		// The bubble is destroyed within the next 6.5 seconds.
		Assert.True(bubble == null);
		Host.Wait(2.2f);
		// Exactly one tile spins larger than 1.1 for the hint, then returns to scale one and no
		// rotation.
		Transform spun = Find("Tiles").transform.Cast<Transform>().Single(t => t.localScale.x > 1.1f);
		Assert.NotEqual(0f, spun.localRotation.eulerAngles.z);
		Host.Wait(1f);
		Assert.Equal(Vector3.one, spun.localScale);
		Assert.Equal(0f, spun.localRotation.eulerAngles.z);
	}

	[Fact]
	public void MovieLineFlickersOverTheStory () {
		To("Opening");
		Image line = Get<Image>("MovieLine");
		Animation anim = line.GetComponent<Animation>();
		var xs = new System.Collections.Generic.HashSet<float>();
		string plays = "";
		// Over 150 frames the line stays between 0 and half the screen width, and only uses the
		// two line sprites. plays gains a letter only when the state changes, so "PSP" means
		// playing, stopped, then playing again.
		for (int i = 0; i < 150; i++) {
			Host.Frame();
			xs.Add(line.transform.localPosition.x);
			Assert.InRange(line.transform.localPosition.x, 0f, Screen.width / 2f);
			Assert.Contains(line.sprite.name, new[] { "line0", "line1" });
			if (anim.isPlaying) Assert.True(line.enabled);
			if (!plays.EndsWith(anim.isPlaying ? "P" : "S")) plays += anim.isPlaying ? "P" : "S";
		}
		Assert.True(xs.Count >= 5);
		Assert.StartsWith("PSP", plays);
	}

	[Fact]
	public void SmallHelpersDoTheirOneThing () {
		To("Upgrade");
		Assert.NotNull(Find("FPS"));
		Assert.Null(Find("FPSCounter"));
		SpriteRenderer wave = Get<SpriteRenderer>("Water/Wave");
		Host.Wait(1.2f);
		string sprite = wave.sprite.name;
		Host.Wait(0.5f);
		// Sorting both names makes the check independent of which water frame came first.
		Assert.Equal(new[] { "water0", "water1" }, new[] { sprite, wave.sprite.name }.OrderBy(n => n));
		// Twelve of element 0 is given so BuyUpgrade 0 can run; the circling effect must be gone
		// 1.2 seconds later.
		Manager.elements[0] = 12;
		Run("send UpgradeControl BuyUpgrade 0", "wait 1.2");
		Assert.Contains("Trigger Circle Particles", Out.ToString());
		Assert.Null(Find("CirclingEffect"));

		Run("send UpgradeControl PlayPressed");
		Host.Wait(15f);
		// After 15 seconds on the board, BoardObject has 36 particle children.
		Assert.Equal(36, Find("BoardObject/Particles").transform.childCount);
		Transform hinted = Find("Chips").transform.Cast<Transform>().First(c => c.Find("Inside").GetComponent<Animation>().IsPlaying("MatchHintRight") || c.Find("Inside").GetComponent<Animation>().IsPlaying("MatchHintDown"));
		string[] xy = hinted.name.Substring(4).Split('-');
		bool right = hinted.Find("Inside").GetComponent<Animation>().IsPlaying("MatchHintRight");
		// The hinted chip is swapped with its right neighbour for MatchHintRight, otherwise with
		// the one below.
		Run("click Button" + xy[0] + "-" + xy[1], "click Button" + (int.Parse(xy[0]) + (right ? 1 : 0)) + "-" + (int.Parse(xy[1]) + (right ? 0 : 1)));
		Host.Wait(0.6f);
		GameObject trail = World.AllObjects().First(g => g.name == "TrailParticle(Clone)");
		Transform chip = trail.transform.parent;
		Host.Wait(0.9f);
		Assert.True(trail == null);
		// The trail is parented to a chip and is destroyed within 0.9 seconds, while the chip
		// stays.
		Assert.True(chip != null);
	}
}
