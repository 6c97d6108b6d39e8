/*
 * Boots the game with no player and checks that a player save file appears, five placeholder
 * highscore rows load and upgrade costs are printed.
 */
using System.IO;
using Xunit;

public class StartupTests : GameTest {

	[Fact]
	public void BootWritesSavesAndReadsUpgradeCosts () {
		Boot();
		Assert.True(File.Exists(Path.Combine(SaveDir, "player.dat")));
		Assert.Equal(5, Manager.LoadHighscores().Count);
		Assert.All(Manager.LoadHighscores(), row => Assert.Equal("--- - 0", row));
		Assert.Contains("Upgrade Costs:", Out.ToString());
		Assert.Contains("7 = ", Out.ToString());
	}
}
