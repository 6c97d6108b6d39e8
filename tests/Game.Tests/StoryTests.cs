/*
 * Drives the opening and ending story scenes for player TOM. ToStory boots, calls the SceneChanger
 * and steps two frames. The tests then read the page text, the voice clip and the save that Saved
 * reads back. The opening must reach Gameplay after two waits, and skipping the ending must reach
 * MainMenu.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StoryTests : GameTest {

	void ToStory (bool opening) {
		BootWithPlayer("TOM");
		SceneChanger changer = GameObject.Find("SceneChanger").GetComponent<SceneChanger>();
		if (opening) changer.ChangeToOpeningScene(); else changer.ChangeToEndingScene();
		Host.Frame();
		Host.Frame();
	}

	static string Page () { return GameObject.Find("Texts/Row0/Text").GetComponent<Text>().text; }

	/// <summary>
	/// Deserializes TOM.sav with BinaryFormatter, so the test sees the flags the scene last wrote
	/// to disk.
	/// </summary>
	GameData Saved () {
		using (var fs = File.OpenRead(Path.Combine(SaveDir, "TOM.sav")))
			return (GameData)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(fs);
	}

	[Fact]
	public void OpeningTypesPagesWithVoiceSavesFlagAndEndsInFirstStage () {
		ToStory(true);
		Assert.True(Saved().openingMovie);
		Assert.Equal("Long ago the village was bright and busy.", Page());
		Assert.Equal("Opening1", GameObject.Find("Story/Voice").GetComponent<AudioSource>().clip.name);
		Assert.True(GameObject.Find("Story/Hider").GetComponent<Animation>().IsPlaying("StoryFadeOut"));
		Assert.NotNull(GameObject.Find("Images/Story0"));
		float width = GameObject.Find("Texts/Row0").GetComponent<RectTransform>().sizeDelta.x;
		// The row's width must be at least 1 and at least one unit below the text's preferred
		// width, which catches the first page while it is only partly shown.
		Assert.InRange(width, 1f, GameObject.Find("Texts/Row0/Text").GetComponent<Text>().preferredWidth - 1f);
		Run("wait 3.3");
		Assert.Equal("Then the storm came, and now it waits for you.", Page());
		Assert.Equal("Opening2", GameObject.Find("Story/Voice").GetComponent<AudioSource>().clip.name);
		Assert.Null(GameObject.Find("Images/Story0"));
		Run("wait 3.3");
		Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
		Assert.Contains("[TIME]", Manager.stageText);
	}

	[Fact]
	public void EndingSkipGoesToMainMenuAndSavesFlag () {
		ToStory(false);
		Assert.Equal("The village and the hill are bright again.", Page());
		Run("click SkipBtn");
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
		Assert.True(Saved().endingMovie);
	}
}
