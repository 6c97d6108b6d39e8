/*
 * Exercises the upgrade scene for player TOM. ToUpgrade sets the chapter, elements, bought slots
 * and title flag on Manager before it changes scene and steps two frames. The tests drive
 * UpgradeControl messages, clicks and waits through Run. They then check Manager, the screen text
 * and the save that Saved reads.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class UpgradeTests : GameTest {

	/// A player in the given chapter with these elements and bought slots, in the upgrade scene.
	void ToUpgrade (int chapter, float[] elements, bool[] bought, bool titleSeen = true) {
		BootWithPlayer("TOM");
		Manager.chapterIndex = chapter;
		Manager.elements = elements;
		Manager.upgrade = bought;
		// titleSeen is stored in chapterVoice, and passing false makes the chapter title appear,
		// as the chat test checks.
		Manager.chapterVoice = titleSeen;
		GameObject.Find("SceneChanger").GetComponent<SceneChanger>().ChangeToUpgradeScene();
		Host.Frame();
		Host.Frame();
	}

	GameData Saved () {
		using (var fs = File.OpenRead(Path.Combine(SaveDir, "TOM.sav")))
			return (GameData)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(fs);
	}

	[Fact]
	public void BuyingSpendsElementsUnlocksSavesRaisesLayerAndOpensChat () {
		// Twelve of the first element against a cost of 10 pays for slot 0 but not slot 1, and
		// leaves 2 after the purchase.
		ToUpgrade(1, new float[] { 12, 0, 0, 0, 0 }, new bool[4]);
		Run("send UpgradeControl ShowDetail 0");
		Assert.Equal("Well", Text("UpgradeDetail/Name"));
		Assert.Equal("10", Text("CostElements/Fruit/Count"));
		Assert.Null(GameObject.Find("CostElements/Flower/Count"));
		Assert.Equal("Rich Stone", Text("NewElement/UnlockText"));

		Run("send UpgradeControl BuyUpgrade 1");
		Assert.Contains("Not Enough Element", Out.ToString());
		Assert.False(Manager.upgrade[1]);

		Run("send UpgradeControl BuyUpgrade 0");
		Assert.Equal(new float[] { 2, 0, 0, 0, 0 }, Manager.elements);
		// The purchase is on disk right away: chip 18 is unlocked and slot 0 is flagged bought.
		Assert.Equal(new[] { 18 }, Saved().unlockedChips);
		Assert.True(Saved().upgrade[0]);
		Run("wait 2");
		Assert.NotNull(GameObject.Find("Layer0/Well"));
		Assert.Null(GameObject.Find("Layer1/Bakery"));
		Run("wait 6.5");
		Assert.Equal("The well is clean again.", Text("Box1/ChatBox/Text"));
	}

	[Fact]
	public void LastBuyAnnouncesChapterAndPlayLoadsNextChapter () {
		// Slots 0 to 2 are already bought, so buying slot 3 completes chapter 1, and after the
		// wait the completion panel animates.
		ToUpgrade(1, new float[] { 20, 3, 0, 4, 0 }, new[] { true, true, true, false });
		Run("send UpgradeControl BuyUpgrade 3");
		Run("wait 10.5");
		Assert.True(GameObject.Find("UpgradeComplete").GetComponent<Animation>().IsPlaying("ChapterCompleteEnter"));
		Run("send UpgradeControl PlayPressed");
		Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
		Assert.Equal(2, Saved().chapter);
		Assert.Contains("[TIME]", Manager.stageText);
	}

	[Fact]
	public void PlayAfterLastChapterPlaysEndingChatThenEnding () {
		// In chapter 2 with every slot bought, Play shows a closing chat line before the Ending
		// scene loads.
		ToUpgrade(2, new float[5], new[] { true, true, true, true });
		Run("send UpgradeControl PlayPressed");
		Run("wait 1.5");
		Assert.Equal("Everything is rebuilt.", Text("Box1/ChatBox/Text"));
		Run("wait 3.5");
		Assert.Equal("Ending", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ChatTypesLinesWithVoicesAdvancesOnNextAndSkipHandsBack () {
		ToUpgrade(1, new float[5], new bool[4], titleSeen: false);
		Assert.Equal("Chapter 1:", Text("ChapterTitle/ChapterText"));
		Run("wait 2.75");
		Assert.Equal(new[] { "Speaker A", "Speaker B" }, GameObject.Find("Characters").GetComponentsInChildren<Text>().Select(t => t.text));
		string typed = Text("Box1/ChatBox/Text");
		// The typed text must be a non-empty proper prefix of the 37-character line, which shows
		// typing is still in progress.
		Assert.True(typed.Length > 0 && typed.Length < 37 && "Welcome! The village needs your help.".StartsWith(typed));
		Assert.Equal("Chat1", GameObject.Find("Chat/Voice").GetComponent<AudioSource>().clip.name);
		// After one Next click the full line is shown, so a click during typing completes the
		// current line.
		Run("click NextBtn");
		Assert.Equal("Welcome! The village needs your help.", Text("Box1/ChatBox/Text"));
		Run("click NextBtn", "click NextBtn");
		Assert.Equal("Match fruit to gather elements.", Text("Box2/ChatBox/Text"));
		Run("wait 1.3");
		// With xUnit's argument order, this passes when the text typed so far is a prefix of the
		// line.
		Assert.StartsWith(Text("Box1/ChatBox/Text"), "Then we can rebuild.");
		Assert.Equal("Chat3", GameObject.Find("Chat/Voice").GetComponent<AudioSource>().clip.name);
		Run("click SkipBtn");
		Assert.Null(GameObject.Find("NextBtn"));
		Assert.True(GameObject.Find("UpgradeList").GetComponent<Animation>().IsPlaying("UpgradeListEnter"));
		Assert.Equal("Upgrades", Text("TitledHint(Clone)/TitleText"));
	}

	[Fact]
	public void MapShowsCurrentChapter () {
		ToUpgrade(2, new float[5], new bool[4]);
		Assert.Equal("Cleared", Text("States/State1/ClearStamp(Clone)/Stamp"));
		Assert.Equal("You are here", Text("States/State2/CurrentStamp(Clone)/Stamp"));
	}
}
