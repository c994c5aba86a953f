/*
 * Wins level 1 of a new game and takes the ape unlock. It then checks that the map offers level 2
 * with three leaves, and that the recorded victory, tutorial level and leaves are kept after
 * Player.Restart.
 */
using UnityEngine;
using Xunit;

public class LevelTests
{
	[Fact]
	public void NewGameWinsLevelOneAndUnlocksLevelTwo()
	{
		Player.NewGame();
		Player.ToMap();
		Assert.True(Player.Shows("levelSelect1"));
		Assert.False(Player.Shows("levelSelect2"));

		Player.PlayLevel(1);
		Assert.True(GameManager.instance.victory);
		Player.TakeUnlock("ape");

		Assert.Equal("MapMenu", EngineHost.CurrentScene);
		Assert.True(Player.Shows("levelSelect2"));
		Assert.Equal(3, DataManager.leafAmount);

		Player.Restart();
		Player.ToMap();
		Assert.Equal(1, DataManager.levelDataList[1]["victory"]);
		Assert.Equal(1, DataManager.tutorialLevel);
		Assert.Equal(3, DataManager.leafAmount);
	}
}
