/*
 * End-to-end tests of level play, driven through Player's scripted taps, waits and key presses
 * against the running game. Helpers build a save by writing progress straight into DataManager's
 * static tables, saving it and restarting, so the game reads it as a returning player's would.
 * Start then picks a level and its units, and UntilOver lets it run out. Tests check GameManager's
 * live state, the saved tables and the events in GameAnalytics.Events, which they clear just
 * before the part they measure. Each test begins with Player.NewGame, so it gets a save folder of
 * its own.
 */
using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PlayTests
{
	// Starts the game again on its save and goes back to the map, closing the pop-up the map may show.
	static void Again()
	{
		Player.Restart();
		Player.ToMap();
		// The pop-up is not shown on every arrival, so it is closed only when its button is
		// present; Player.Tap would fail its assertion on a missing button.
		if (Player.Shows("popUpCloseButton")) Player.Tap("popUpCloseButton");
		Player.Do("wait 1");
	}

	// Levels 1 to last won as SaveVictoryData leaves them (the tutorial done, level 16 opening endless), saved, and the game started again.
	static void Won(int last)
	{
		// The chained assignment sets both status and victory to 1 for each level; for example,
		// Won(2) marks levels 1 and 2.
		for (int level = 1; level <= last; level++) DataManager.levelDataList[level]["status"] = DataManager.levelDataList[level]["victory"] = 1;
		// Endless is opened through the special-unlock entry with id 48, found by its position
		// with IndexOfInt.
		if (last >= 16) DataManager.specialUnlockDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, 48)]["lv"] = 1;
		DataManager.tutorialLevel = 2;
		DataManager.mapTutorial = 0;
		// Restart boots from the saved data, so the tables are written out first.
		DataManager.instance.SaveData();
		Again();
	}

	// Level 0 is endless, which takes longer to prepare.
	static void Start(int level, params string[] chosen)
	{
		// Other levels are found by the button name levelSelect plus the number; for example,
		// level 3 taps levelSelect3.
		Player.Tap(level == 0 ? "endless" : "levelSelect" + level);
		Player.Do(level == 0 ? "wait 14" : "wait 5");
		// Each name is a unit, action or item button on the selection screen, tapped once to pick
		// it.
		foreach (string button in chosen) Player.Tap(button);
		Player.Tap("selectContinue");
		Player.Do("wait 5");
	}

	// Plays on, with no more animals sent, until the level ends.
	static void UntilOver()
	{
		// Polls once per game second and stops after 600 waits, so a level that never finishes
		// cannot hang the test.
		for (int i = 0; i < 600 && GameManager.instance.gameState != gameStates.finished; i++) Player.Do("wait 1");
		// Gives the end screen time to appear after the state turns finished.
		Player.Do("wait 2");
	}

	[Fact]
	public void LostLevelCountsDefeatAndOffersRetryAndMap()
	{
		Player.NewGame();
		Player.ToMap();
		// Winning levels 1 and 2 makes level 3 selectable.
		Won(2);
		Start(3, "ape");
		// Cleared after the level has started, so only this run's end event is checked.
		GameAnalytics.Events.Clear();
		UntilOver();
		Assert.False(GameManager.instance.victory);
		Assert.Empty(GameManager.instance.levelTreeList);
		Assert.True(Player.Shows("levelRetry"));
		Assert.True(Player.Shows("levelContinue"));
		Assert.Contains("Progression Fail Continent01 03 Tree35 0", GameAnalytics.Events);

		// Retry reloads level 3 at its selection screen, so the unit is picked again.
		Player.Tap("levelRetry");
		Player.Do("wait 8");
		Assert.Equal(3, GameManager.level);
		Assert.True(Player.Shows("selectContinue"));
		Player.Tap("ape");
		Player.Tap("selectContinue");
		Player.Do("wait 5");
		UntilOver();
		Player.Tap("levelContinue");
		Player.Do("wait 10");
		Assert.Equal("MapMenu", EngineHost.CurrentScene);

		Again();
		// Two losses, one before and one after the retry, give a defeat count of 2, and status
		// stays 0 because level 3 was never won. Both are read after Again, so they come from the
		// save.
		Assert.Equal(2, DataManager.levelDataList[3]["defeat"]);
		Assert.Equal(0, DataManager.levelDataList[3]["status"]);
	}

	[Fact]
	public void LevelTwoIsWonWhenTheTruckFallsAndOpensLevelThree()
	{
		Player.NewGame();
		Player.ToMap();
		Won(1);
		// With only level 1 won, level 3 is still hidden.
		Assert.False(Player.Shows("levelSelect3"));
		Player.PlayLevel(2);
		Assert.True(GameManager.instance.victory);
		// The win is tied to the big truck, whose action state reads dead.
		Assert.Equal(NpcController.actionStates.dead, GameManager.instance.bigTruck.actionState);
		Assert.Equal(1, DataManager.levelDataList[2]["status"]);
		// Level 3 shows once the unlocked item is taken and the map is back.
		Player.TakeUnlock("instantBanana");
		Assert.True(Player.Shows("levelSelect3"));
	}

	/// <summary>
	/// Objects lying below y -40 are left out. FirstOrDefault returns null when nothing matches, so
	/// a caller reading a member then throws.
	/// </summary>
	static ActionController Action(objectTypes type) =>
		GameManager.instance.actionControllerTable.Values.FirstOrDefault(a => a.objectType == type && a.gameObject.activeInHierarchy && a.transform.position.y > -40);

	// A walking key pressed again and again: each press walks the player for a frame.
	static void Press(string key, int times)
	{
		for (int i = 0; i < times; i++) Player.Do("key " + key);
	}

	[Fact]
	public void PlayerWalksPicksBananaUpgradesFoodAndDropsAndThrowsActions()
	{
		Player.NewGame();
		Player.ToMap();
		foreach (objectTypes action in new[] { objectTypes.coconuts, objectTypes.beeHive })
			DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)action)]["lv"] = 1;
		Won(2);
		Start(2, "ape", "coconuts", "beeHive");
		Transform player = PlayerController.instance.thisTransform;
		// Fifteen left presses leave the player at x 0.5. Fifteen right-arrow presses and fifteen
		// D presses then bring it to 3.5, which is 3.0 over 30 presses, so both keys walk right at
		// 0.1 a press.
		Press("A", 15);
		Assert.Equal(0.5f, player.position.x, 2);
		Press("RightArrow", 15);
		Press("D", 15);
		Assert.Equal(3.5f, player.position.x, 2);

		Player.Do("wait 15");
		Player.Tap("foodButton");
		// The food upgrade raises foodLevel to 2, and the label shows the food over that level's
		// cap of 170.
		Assert.Equal(2, GameManager.instance.foodLevel);
		Assert.Contains("text textMesh: " + GameManager.instance.foodAmount + "/170", Program.Show());
		int food = GameManager.instance.foodAmount;
		Assert.True(Program.Tap("banana"));
		// The range allows 10 to 13 more food, so food gained while tapping does not fail the
		// check.
		Assert.InRange(GameManager.instance.foodAmount, food + 10, food + 13);

		Player.Do("wait 4");
		Player.Tap("beeHive");
		// A tapped bee hive is thrown and ends up ahead of the player on the x axis.
		Assert.Equal(objectKinds.actionThrow, Action(objectTypes.beeHive).objectKind);
		Assert.True(Action(objectTypes.beeHive).transform.position.x > player.position.x);
		Player.Tap("coconuts");
		// Coconuts are dropped 1.5 to the right of the player, checked to two decimals.
		Assert.Equal(player.position.x + 1.5f, Action(objectTypes.coconuts).transform.position.x, 2);
		Player.Do("wait 3");
		// The food expected after Alpha1 deploys an ape is what is left once its unit cost is
		// taken off; the range allows 2 more for food regained meanwhile.
		food = GameManager.instance.foodAmount - GuiManager.instance.selectedUnitButtonTable[(int)objectTypes.ape].unitCost;
		Player.Do("key Alpha1");
		Assert.InRange(GameManager.instance.foodAmount, food, food + 2);
		Player.Do("wait 5");
		// Single requires exactly one active apeCoconut.
		NpcController wild = GameManager.instance.npcControllerTable.Values.Single(npc => npc.objectType == objectTypes.apeCoconut && npc.gameObject.activeInHierarchy);
		// The ape's own damage and the coconut's, at 35%.
		Dictionary<string, int> ape = DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int)objectTypes.ape)];
		Dictionary<string, int> coconut = DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectTypes.coconuts)];
		// The coconut's table damage is lowered by 2 before CalculateUnitDamage scales it.
		Assert.Equal((GameManager.CalculateUnitDamage(ape["lv"], ape["dmg"]) + GameManager.CalculateUnitDamage(coconut["lv"], coconut["dmg"] - 2)) * 0.35f, wild.damage);
	}

	[Fact]
	public void PepperAndPerksChangeTheUnitsDeployed()
	{
		Player.NewGame();
		Player.ToMap();
		DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryPepper)]["amount"] = 1;
		DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int)objectTypes.deer)]["lv"] = 1;
		// One pepper, and the deer made a level 1 unit with an unlock amount of 1, so both can be
		// picked and the perk applies.
		DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.deer)]["amount"] = 1;
		Won(1);
		Start(2, "ape", "deer", "inventoryPepper");
		Player.Do("tap ape", "wait 1");
		// An ape walks at 1 without it.
		Assert.Equal(1.3f, GameManager.instance.activeNpcController.Single(npc => npc.objectType == objectTypes.ape).currentSpeed, 2);
		// The healer heals every 3 s: the pepper takes 0.3 s off, and its first perk 20% of the rest.
		Player.Do("wait 10", "tap deer", "wait 1");
		// That is 3 minus 0.3, giving 2.7, then 80% of it: 2.16 s.
		Assert.Equal(2.7f * 0.8f, GameManager.instance.activeNpcController.Single(npc => npc.objectType == objectTypes.deer).healSpeed, 2);
	}

	[Fact]
	public void PlayerGrowsBigForTenSecondsWithItsAction()
	{
		Player.NewGame();
		Player.ToMap();
		DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectTypes.playerBig)]["lv"] = 1;
		Won(2);
		Start(2, "ape", "playerBig");
		PlayerController player = PlayerController.instance;
		float damage = player.damage;
		Player.Do("wait 5");
		Player.Tap("playerBig");
		// While big, the player is scaled to 1.5 and deals twice the damage read before.
		Assert.Equal(1.5f, player.thisTransform.localScale.x);
		Assert.Equal(damage * 2, player.damage);
		// Eleven seconds is one past the ten-second effect, so scale and damage are back to the
		// values read before.
		Player.Do("wait 11");
		Assert.Equal(1f, player.thisTransform.localScale.x);
		Assert.Equal(damage, player.damage);
	}

	[Fact]
	public void EndlessOpensAfterLevelSixteenAndSavesItsTime()
	{
		Player.NewGame();
		Player.ToMap();
		Player.Tap("endless");
		// On a new game endless is locked: tapping it opens a window, and closing it leaves the
		// button on the map.
		Assert.True(Player.Shows("endlessWindowClose"));
		Player.Tap("endlessWindowClose");
		Assert.True(Player.Shows("endless"));

		Won(16);
		Start(0, "ape");
		Assert.Equal(0, GameManager.level);
		// Kept by reference, so NotSame later shows that the game swapped in another spawn list
		// during the run.
		int[,] firstList = GameManager.instance.currentSpawnList;
		GameAnalytics.Events.Clear();
		UntilOver();
		Assert.False(GameManager.instance.victory);
		Assert.NotSame(firstList, GameManager.instance.currentSpawnList);
		int time = GameManager.instance.endlessTimer;
		Assert.True(time > 60);
		// The run lasted over 60 s, and its timer was stored as the endless score.
		Assert.Equal(time, DataManager.endlessTimeScore);
		Assert.Contains("Progression Fail Survival 00 Tree35 " + time, GameAnalytics.Events);
		Player.Do("fb login Ann", "tap facebookBrag", "wait 1");
		// Whole minutes come from integer division; for example, 185 s gives 3.
		Assert.Equal("I just survived for " + time / 60 + " minutes! Can you beat it?", Facebook.Unity.FB.StandIn.Posts.Single()["title"]);
		Player.Tap("levelContinue");
		Player.Do("wait 10");

		Again();
		// Read again after the restart, so the score was saved.
		Assert.Equal(time, DataManager.endlessTimeScore);
	}

	// Level 17 waits for 40 trees or five days; Unlock Levels opens it for acorns, and offers them to a player who has none.
	[Fact]
	public void LockedLevelIsBoughtWithAcornsAndStaysOpen()
	{
		Player.NewGame();
		Player.ToMap();
		Won(16);
		Player.Tap("levelSelect17");
		// The unlock window's tree counter reads 16/40 here.
		Assert.Contains("text unlockLevelsTreesAmount: 16/40", Program.Show());
		Player.Tap("mapUnlockLevelsClose");
		Assert.False(Player.Shows("mapUnlockBuy"));

		Player.Tap("levelSelect17");
		Player.Tap("mapUnlockBuy");
		Player.Tap("sConfirmBuyAcorn");
		StandInStore.PayNextPurchase();
		Player.Tap("acorn200");
		Player.Do("wait 1");
		Player.Tap("windowBuyAcornCancel");
		Player.Tap("mapUnlockBuy");
		// 200 acorns less the level's price leaves 120, so the unlock costs 80.
		Assert.Equal(120, DataManager.acornAmount);

		Again();
		Player.Tap("levelSelect17");
		Player.Do("wait 5");
		// After the restart level 17 opens straight into the Level scene, so the unlock was saved.
		Assert.Equal("Level", EngineHost.CurrentScene);
		Assert.Equal(17, GameManager.level);
	}

	// Once level 66 is won its factories crack and fall, then the animals cheer and the map opens; the item is given three times.
	[Fact]
	public void FactoryLevelWonBringsDownTheFactoriesAndGivesThreeItems()
	{
		Player.NewGame();
		Player.ToMap();
		// The first unit row is raised to level 30, so sending apes alone wins level 66.
		DataManager.unitDataList[0]["lv"] = 30;
		Won(65);
		Start(66, "ape");
		// Sends an ape every 5 s, for at most 60 rounds, while the level runs.
		for (int i = 0; i < 60 && GameManager.instance.gameState == gameStates.running; i++) Player.Do("tap ape", "wait 5");
		Assert.True(GameManager.instance.victory);

		List<string> log = new List<string>();
		// Collects engine log lines through the collapse and the return to the map, so any error
		// line fails the test.
		EngineHost.Log = log.Add;
		Player.Tap("victoryShowUnlock");
		Player.Do("wait 5");
		Player.Tap("unlockinventoryMelon");
		Player.Do("wait 30");
		Assert.DoesNotContain(log, line => line.StartsWith("Error"));
		Assert.Equal("MapMenu", EngineHost.CurrentScene);
		Assert.Equal(3, DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectTypes.inventoryMelon)]["amount"]);
	}

	// The map shows an interstitial once level 3 (or 6) is won; the first network waits out its interval, so the second shows it.
	[Fact]
	public void MapShowsInterstitialOnceLevelThreeIsWon()
	{
		Player.NewGame();
		Player.ToMap();
		Won(2);
		Player.PlayLevel(1);
		GameAnalytics.Events.Clear();
		Player.Tap("levelContinue");
		Player.Do("wait 10");
		// Winning an earlier level again shows no ad on the map.
		Assert.DoesNotContain("Design Ads:Viewed 1", GameAnalytics.Events);

		Player.PlayLevel(3);
		Assert.True(GameManager.instance.victory);
		Player.TakeUnlock("gorilla");
		// Exactly one view and one finish event are logged, in that order.
		Assert.Equal(new[] { "Design Ads:Viewed 1", "Design Ads:Finished 1" }, GameAnalytics.Events.Where(e => e.StartsWith("Design Ads")));
		Assert.Equal(25, GuiManager.instance.buttonLayer);
	}

	[Fact]
	public void LevelStartAndEndAndResourcesAreTrackedOnlyWithAnalyticsOn()
	{
		Player.NewGame();
		Player.ToMap();
		GameAnalytics.Events.Clear();
		Player.PlayLevel(1);
		// Level 1's start and complete are its only progression events, in this order.
		Assert.Equal(new[] { "Progression Start Continent01 01", "Progression Complete Continent01 01 Tree100 3" },
			GameAnalytics.Events.Where(e => e.StartsWith("Progression")));
		Player.TakeUnlock("ape");
		Player.Tap("daily");
		Player.Do("wait 2");
		Player.Tap("dailyAccept");
		// Claiming the daily reward logs a resource source event ending in dailyreward 0.
		Assert.Contains(GameAnalytics.Events, e => e.StartsWith("Resource Source") && e.EndsWith("dailyreward 0"));
		Player.Tap("dailyWindowToggle");
		Player.Do("wait 2");

		Player.Tap("mapBack");
		Player.Do("wait 5");
		Player.Tap("settings");
		Player.Do("wait 1");
		Player.Tap("analyticsToggle");
		Player.Tap("settingsWindowClose");
		Player.Do("wait 1");
		// The toggle, reached from the title screen's settings, is stored as 0.
		Assert.Equal(0, DataManager.settings["analytics"]);
		GameAnalytics.Events.Clear();
		Player.ToMap();
		Start(1, "ape");
		Assert.Equal(gameStates.running, GameManager.instance.gameState);
		// With analytics off, starting level 1 logs no event at all.
		Assert.Empty(GameAnalytics.Events);
	}
}
