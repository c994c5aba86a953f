/*
 * Shop and upgrade tests that spend leaves and acorns through the map's windows, then check both
 * the live amounts in DataManager and that they survive Player.Restart. Acorns are given either by
 * setting acornAchieved and calling UpdateAcornAmount(true), or by buying a pack from StandInStore
 * after PayNextPurchase; one test shows a pack tapped without that call being answered unpaid.
 * Helpers find a unit's or item's row in the data tables from its objectTypes id through
 * IndexOfInt.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
	/// <summary>
	/// IndexOfInt turns the type's id into its position in unitList, and that position indexes
	/// unitDataList.
	/// </summary>
	static Dictionary<string, int> Unit(objectTypes type) => DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int)type)];

	static int Owned(objectTypes type) => DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)type)]["amount"];

	/// <summary>
	/// A window counts as shown when its layer is not 1.
	/// </summary>
	static bool Showing(string window) => GuiManager.instance.thisTransform.Find(window).gameObject.layer != 1;

	// The first daily reward: the leaves a new game can spend.
	static void ClaimDaily()
	{
		Player.Tap("daily");
		Player.Do("wait 2");
		Player.Tap("dailyAccept");
		Player.Tap("dailyWindowToggle");
		Player.Do("wait 2");
	}

	[Fact]
	public void UpgradeSpendsLeavesAndIsSaved()
	{
		Player.NewGame();
		Player.ToMap();
		ClaimDaily();
		int leaves = DataManager.leafAmount;
		// The map's leaf label matches the amount after the daily claim.
		Assert.Contains("text mapLeafAmount: " + leaves, Program.Show());
		Player.Tap("upgrades");
		Player.Do("wait 2");
		Player.Tap("ape");
		Assert.Contains("text Level: 1", Program.Show());

		Player.Tap("upgrade");
		Assert.Contains("text Level: 2", Program.Show());
		Assert.Equal(2, Unit(objectTypes.ape)["lv"]);
		// One upgrade, from level 1 to 2, costs 20 leaves.
		Assert.Equal(leaves - 20, DataManager.leafAmount);

		// The ape's perk is bought with acorns.
		DataManager.acornAchieved = 600;
		DataManager.instance.UpdateAcornAmount(true);
		Player.Tap("upgradeUnitBuy");
		// 600 acorns less the perk's price leaves 340, so the perk costs 260.
		Assert.Contains("text mapAcornAmount: 340", Program.Show());
		Player.Tap("upgradeDone");
		Player.Do("wait 2");
		Assert.False(GuiManager.instance.upgradeWindowOpen);

		Player.Restart();
		Player.ToMap();
		Assert.Equal(2, Unit(objectTypes.ape)["lv"]);
		Assert.Equal(leaves - 20, DataManager.leafAmount);
		Assert.Equal(1, DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.ape)]["amount"]);
		// Level, leaves, perk and acorns are all read back after the restart, so each was saved.
		Assert.Equal(340, DataManager.acornAmount);
	}

	[Fact]
	public void UpgradeWithoutLeavesOffersLeafShopAndResetGivesLeavesBack()
	{
		Player.NewGame();
		Player.ToMap();
		Player.Tap("upgrades");
		Player.Do("wait 2");
		Player.Tap("upgradeTab1");
		// The second tab does not list the ape, so the first tab is opened again.
		Assert.False(Player.Shows("ape"));
		Player.Tap("upgradeTab0");
		Player.Tap("ape");
		Player.Tap("upgrade");
		Assert.True(GuiManager.instance.shopLeafWindow.windowOpen);
		// With no leaves, the upgrade opens the leaf shop and the level stays at 1.
		Assert.Equal(1, Unit(objectTypes.ape)["lv"]);
		Player.Tap("leafShopClose");
		Player.Tap("upgradeDone");
		Player.Do("wait 2");

		ClaimDaily();
		int leaves = DataManager.leafAmount;
		Player.Tap("upgrades");
		Player.Do("wait 2");
		Player.Tap("ape");
		Player.Tap("upgrade");
		Player.Tap("upgradeReset");
		Player.Tap("upgradeResetConfirm");
		Assert.Contains("text Level: 1", Program.Show());
		Assert.Equal(1, Unit(objectTypes.ape)["lv"]);
		// Resetting returns the ape to level 1 and gives back the 20 leaves spent.
		Assert.Equal(leaves, DataManager.leafAmount);
	}

	[Fact]
	public void AcornPackFromStoreBuysPowerUpWithAcorns()
	{
		Player.NewGame();
		Player.ToMap();
		Player.Tap("shop");
		Player.Do("wait 2");
		Player.Tap("inventoryMelon");
		Assert.True(Player.Shows("sConfirmBuyAcorn"));
		// With no acorns, the item offers only the acorn shop, not the direct buy.
		Assert.False(Player.Shows("sConfirmBuy"));
		Player.Tap("sConfirmBuyAcorn");
		Assert.True(GuiManager.instance.shopAcornWindow.windowOpen);

		// The store answers unpaid: the wait window closes and nothing is given.
		Player.Tap("acorn200");
		Player.Do("wait 1");
		Assert.False(Showing("sWaitWindow"));
		Assert.Equal(0, DataManager.acornAmount);

		StandInStore.PayNextPurchase();
		Player.Tap("acorn200");
		Player.Do("wait 1");
		Assert.False(Showing("sWaitWindow"));
		Assert.Equal(200, DataManager.acornAmount);
		// In the map tutorial the map never asked for queued products, so no pop-up shows.
		Assert.Equal(1, ConsumeManager.instance.window.gameObject.layer);

		Player.Tap("windowBuyAcornCancel");
		Player.Tap("inventoryMelon");
		Player.Tap("sConfirmBuy");
		Assert.Equal(5, Owned(objectTypes.inventoryMelon));
		// The melon adds 5 and costs 100 acorns, so 200 drops to 100.
		Assert.Equal(100, DataManager.acornAmount);
		Assert.Contains("text mapAcornAmount: 100", Program.Show());

		Player.Restart();
		Player.ToMap();
		Assert.Equal(5, Owned(objectTypes.inventoryMelon));
		Assert.Equal(100, DataManager.acornAmount);
	}

	static void WinLevel(int level)
	{
		Player.PlayLevel(level);
		Assert.True(GameManager.instance.victory);
		if (Player.Shows("victoryShowUnlock"))
		{
			Player.Tap("victoryShowUnlock");
			Player.Do("wait 5");
			// The unlock button is named from the level's unlockType, cast to its objectTypes
			// name.
			Player.Tap("unlock" + (objectTypes)DataManager.levelDataList[level]["unlockType"]);
			Player.Do("wait 10");
		}
		Player.Tap("levelContinue");
		Player.Do("wait 10");
	}

	// Past the map tutorial the acorn shop gives an ad's acorns once, and the map asked for purchases to show.
	[Fact]
	public void AfterMapTutorialFreeAcornsOnceAndPackShowsConsumePopUp()
	{
		Player.NewGame();
		Player.ToMap();
		WinLevel(1);
		WinLevel(1);
		WinLevel(2);
		// Winning level 1 twice and then level 2 leaves mapTutorial at 0.
		Assert.Equal(0, DataManager.mapTutorial);
		Player.Tap("windowBuyAcorn");
		Player.Tap("acornFree");
		Player.Do("wait 1");
		Player.Tap("acornFree");
		Player.Do("wait 1");
		// Two taps leave 5 acorns, so the second free tap gives nothing.
		Assert.Equal(5, DataManager.acornAmount);

		StandInStore.PayNextPurchase();
		Player.Tap("acorn200");
		Player.Do("wait 1");
		Assert.Equal(205, DataManager.acornAmount);
		// The paid pack now shows the consume pop-up and takes acorns from 5 to 205.
		Assert.Contains("text consumeText: You have recieved 200 Acorns", Program.Show());
		Player.Tap("consumeWindowClose");
		Assert.False(GuiManager.instance.popUpShowing);
		Assert.True(Player.Shows("acorn200"));
	}

	[Fact]
	public void SlotBoughtOnTheSelectionScreenTakesAFifthUnit()
	{
		objectTypes[] units = { objectTypes.ape, objectTypes.gorilla, objectTypes.tiger, objectTypes.cobra, objectTypes.panda };
		Player.NewGame();
		Player.ToMap();
		foreach (objectTypes unit in units) Unit(unit)["lv"] = 1;
		DataManager.acornAchieved = 700;
		DataManager.instance.UpdateAcornAmount(true);
		Player.Tap("levelSelect1");
		Player.Do("wait 5");
		foreach (objectTypes unit in units) Player.Tap(unit.ToString());
		// Five units are levelled, but only four slots exist, so the fifth tap adds nothing.
		Assert.Equal(4, GuiManager.instance.selectedUnitButtonTable.Count);

		Player.Tap("animalSlot");
		// The extra slot costs 650 of the 700 acorns, leaving 50.
		Assert.Equal(50, DataManager.acornAmount);
		Player.Tap("panda");
		Assert.Equal(5, GuiManager.instance.selectedUnitButtonTable.Count);
		Player.Tap("animalSlot");
		Assert.True(Player.Shows("sConfirmBuyAcorn"));
		// Another slot costs more than 50 acorns, so the acorn shop is offered and nothing is
		// spent.
		Assert.Equal(50, DataManager.acornAmount);
		Player.Tap("sConfirmBuyAcorn");
		Assert.True(GuiManager.instance.shopAcornWindow.windowOpen);
		Player.Tap("windowBuyAcornCancel");
		Player.Tap("selectContinue");
		Player.Do("wait 5");
		Assert.Equal(gameStates.running, GameManager.instance.gameState);
	}

	[Fact]
	public void ChosenPowerUpIsSpentWhenLevelStartsAndWorks()
	{
		Player.NewGame();
		Player.ToMap();
		Player.Tap("inventory");
		Player.Do("wait 2");
		StandInStore.PayNextPurchase();
		Player.Tap("survivalBag");
		Player.Do("wait 1");
		// The paid survival bag gives one of every inventory item.
		Assert.All(DataManager.inventoryData, item => Assert.Equal(1, item["amount"]));
		Player.Tap("sToggle");
		Player.Do("wait 2");

		Player.Tap("levelSelect1");
		Player.Do("wait 5");
		Player.Tap("ape");
		Player.Tap("inventoryTime");
		Player.Tap("inventoryPepper");
		// Tapped twice, the pepper is picked and then unpicked, so only the time item is spent.
		Player.Tap("inventoryPepper");
		Player.Tap("selectContinue");
		Player.Do("wait 5");
		Assert.Equal(0, Owned(objectTypes.inventoryTime));
		Assert.Equal(1, Owned(objectTypes.inventoryPepper));
		Assert.False(Player.Shows("inventoryTime"));
		// The time item halves the ape's refresh and rounds up; for example, a refresh of 5 gives
		// 3.
		Assert.Equal(Mathf.CeilToInt(Unit(objectTypes.ape)["refresh"] * 0.5f), GuiManager.instance.selectedUnitButtonTable[(int)objectTypes.ape].refreshTime);

		Player.Tap("inventoryMelon");
		Assert.Equal(0, Owned(objectTypes.inventoryMelon));
		// The melon is used in play: one is spent and melonConsumed reads 1.
		Assert.Equal(1, GameManager.instance.melonConsumed);
	}
}
