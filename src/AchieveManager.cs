/*
 * Tracks the game's achievements, deriving each one's category, tier, goal and reward from its
 * position in the achievement enum and reading its progress from DataManager's counters. Check
 * moves open achievements whose progress meets their goal to reached and reports them to
 * ScoreManager; CheckAStatus runs it for purchase categories, PrepareAWindow for all.
 * PrepareAWindow must run before the list is shown, since it makes the item copies that
 * ShowCategory fills. Claiming sets status 2 and gives leaves, which DoubleReward can give once
 * more; Give saves the data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class AchieveManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake; later copies destroy their GameObject. CheckAStatus uses
	/// it to refresh an open window.
	/// </summary>
	internal static AchieveManager instance;

	public Transform window;
	public Transform itemContainer;
	public ButtonController aItem;
	public ButtonController[] tabs;
	public TextMesh detailText;
	public ButtonController acceptButton, doubleButton;

	/// <summary>
	/// Achievements are handled as indexes 0 to count-1, so DataManager.achievementStatus needs at
	/// least count entries.
	/// </summary>
	static readonly int count = Enum.GetValues(typeof(achievement)).Length;
	/// <summary>
	/// Vertical spacing of the list rows; the drag limit in ShowCategory is derived from it.
	/// </summary>
	const float itemHeight = 1.2f;

	// Goals of the tiered achievements, in enum order within each category; the others have goal 1.
	static readonly Dictionary<achievementCat, int[]> goals = new Dictionary<achievementCat, int[]>() {
		{ achievementCat.kill, new int[] { 100, 500, 1000, 2000, 3000 } },
		{ achievementCat.leaf, new int[] { 100, 500, 1000, 2000, 3000 } },
		{ achievementCat.tree, new int[] { 10, 50, 100, 200, 300 } },
		{ achievementCat.level, new int[] { 66, 149 } },
		{ achievementCat.survivalTime, new int[] { 5, 10, 20, 30, 60 } },
		{ achievementCat.survivalPlay, new int[] { 1, 5, 10, 25, 50 } },
		{ achievementCat.survivalKill, new int[] { 100, 250, 500, 1000 } },
		{ achievementCat.food, new int[] { 150, 250, 350, 450 } },
		{ achievementCat.consume, new int[] { 500, 2000, 5000 } },
	};

	// {0} the goal, {1} the achievement's name in words.
	static readonly Dictionary<achievementCat, string> titles = new Dictionary<achievementCat, string>() {
		{ achievementCat.tutorial, "Finish the tutorial" },
		{ achievementCat.unit, "Unlock the {1}" },
		{ achievementCat.action, "Unlock {1}" },
		{ achievementCat.kill, "Whack {0} lumberjacks" },
		{ achievementCat.leaf, "Collect {0} leaves" },
		{ achievementCat.tree, "Save {0} trees" },
		{ achievementCat.level, "{1}" },
		{ achievementCat.survivalTime, "Survive {0} minutes" },
		{ achievementCat.survivalPlay, "Play survival {0} times" },
		{ achievementCat.survivalKill, "Whack {0} lumberjacks in survival" },
		{ achievementCat.food, "Gather {0} food" },
		{ achievementCat.buy, "Buy {1}" },
		{ achievementCat.upgrade, "{1}" },
		{ achievementCat.upgradeReset, "Reset your upgrades" },
		{ achievementCat.unlock, "{1}" },
		{ achievementCat.consume, "Spend {0} acorns" },
	};

	// Unlock ids that must all be bought to their max.
	static readonly Dictionary<achievement, int[]> maxUnlocks = new Dictionary<achievement, int[]>() {
		{ achievement.upgradeAllSkillMax, new int[] { 81, 82, 83, 84 } },
		{ achievement.unlockMap, new int[] { 65 } },
		{ achievement.unlockMapWinter, new int[] { 96 } },
		{ achievement.unlockAllAnimalSlot, new int[] { 63 } },
		{ achievement.unlockAllAnimalSkill, new int[] { 64 } },
		{ achievement.unlockAllAnimalSkillMax, new int[] { 63, 64 } },
	};

	/// <summary>
	/// One copy of aItem per achievement, so any tab's list fits; items[k] shows achievement
	/// shown[k].
	/// </summary>
	List<ButtonController> items = new List<ButtonController>();
	/// <summary>
	/// Achievement indexes in display order for the current tab.
	/// </summary>
	List<int> shown = new List<int>();
	aCategories category = aCategories.unClaimed;
	/// <summary>
	/// Achievement shown in the detail text, or -1 for none.
	/// </summary>
	int selected = -1;
	/// <summary>
	/// Last claimed achievement, passed to tracking by Give.
	/// </summary>
	int claimed = -1;
	/// <summary>
	/// Leaves from the last claim that DoubleReward may still give; 0 once doubled.
	/// </summary>
	int lastReward;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Only the two purchase types run a check; any other type only refreshes the window.
	/// </summary>
	internal static void CheckAStatus(achieveTypes type)
	{
		switch (type)
		{
			case achieveTypes.buyPowerUp:
				Check(achievementCat.buy);
				break;
			case achieveTypes.buyUpgrades:
				Check(achievementCat.upgrade);
				Check(achievementCat.unlock);
				break;
		}
		// Refreshing only while the window is open keeps the list in step with new statuses.
		if (instance != null && GuiManager.instance.aWindowOpen)
		{
			instance.ShowCategory();
		}
	}

	// DataManager.achievementStatus: 0 open, 1 reached (reported, reward waiting), 2 reward claimed.
	static void Check(achievementCat? only)
	{
		// Status moves from 0 to 1 only here, so each achievement is reported once; a null
		// category checks all.
		for (int i = 0; i < count; i++)
		{
			achievement a = (achievement)i;
			if ((only == null || Cat(a) == only) && DataManager.achievementStatus[i] == 0 && Progress(a) >= Goal(a))
			{
				DataManager.achievementStatus[i] = 1;
				ScoreManager.instance.AddAchievement(i);
				ScoreManager.instance.FacebookPostAchievement((int)Cat(a), i, Title(a));
			}
		}
	}

	/// <summary>
	/// Depends on enum order: each category's members are contiguous and each bound named is its
	/// category's last member. The tests run in order, so the first bound reached wins; a member
	/// after snowball and up to kill5 is a kill achievement.
	/// </summary>
	static achievementCat Cat(achievement a)
	{
		if (a == achievement.tutorialComplete) return achievementCat.tutorial;
		if (a <= achievement.leopard) return achievementCat.unit;
		if (a <= achievement.snowball) return achievementCat.action;
		if (a <= achievement.kill5) return achievementCat.kill;
		if (a <= achievement.leaf5) return achievementCat.leaf;
		if (a <= achievement.tree5) return achievementCat.tree;
		if (a <= achievement.completeAllWinterLevels) return achievementCat.level;
		if (a <= achievement.survivalTime5) return achievementCat.survivalTime;
		if (a <= achievement.survivalPlay5) return achievementCat.survivalPlay;
		if (a <= achievement.survivalKill4) return achievementCat.survivalKill;
		if (a <= achievement.food4) return achievementCat.food;
		if (a <= achievement.PlayerCap) return achievementCat.buy;
		if (a <= achievement.upgradeAllSkillMax) return achievementCat.upgrade;
		if (a == achievement.upgradeReset) return achievementCat.upgradeReset;
		if (a <= achievement.unlockAllAnimalSkillMax) return achievementCat.unlock;
		return achievementCat.consume;
	}

	// Position of the achievement within its category.
	static int Tier(achievement a)
	{
		// Steps back through the enum until the category changes or index 0 is reached; the third
		// kill achievement stops after two steps, giving tier 2.
		int t = 0;
		while (a - t > 0 && Cat(a - t - 1) == Cat(a)) t++;
		return t;
	}

	static int Goal(achievement a)
	{
		// The tier indexes the category's goal list, e.g. the third tree achievement needs 100;
		// categories with no list need 1, making them yes/no checks.
		return goals.ContainsKey(Cat(a)) ? goals[Cat(a)][Tier(a)] : 1;
	}

	static int Reward(achievement a)
	{
		// Ten leaves plus ten per tier: tier 0 gives 10, tier 4 gives 50.
		return 10 + 10 * Tier(a);
	}

	static string Title(achievement a)
	{
		// Puts a space before each capital not at the start and lowercases, so completeAllLevels
		// becomes "complete all levels"; the title then fills in goal and name and capitalises the
		// first letter.
		string name = Regex.Replace(a.ToString(), "(?<!^)([A-Z])", " $1").ToLower();
		return GameManager.UppercaseFirst(string.Format(titles[Cat(a)], Goal(a), name));
	}

	static int Progress(achievement a)
	{
		switch (Cat(a))
		{
			case achievementCat.tutorial:
				// Level 1's status is compared with goal 1.
				return DataManager.levelDataList[1]["status"];
			case achievementCat.unit:
				// The achievement's name is parsed as an object type to find its unit row; any
				// level above 0 counts as unlocked.
				return DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, SManager.ParseType(a.ToString()))]["lv"] > 0 ? 1 : 0;
			case achievementCat.action:
				return DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, SManager.ParseType(a.ToString()))]["lv"] > 0 ? 1 : 0;
			case achievementCat.kill:
				return DataManager.enemiesKilled;
			case achievementCat.leaf:
				return DataManager.instance.GetLeafSavedAmount(DataManager.saveSlot);
			case achievementCat.tree:
				return DataManager.instance.TreeSavedAmount(DataManager.saveSlot, mapTypes.normal, true);
			case achievementCat.level:
				// completeAllLevels sums the status of levels 1 to 66 against its goal of 66; the
				// other level achievement starts at level 67.
				int first = a == achievement.completeAllLevels ? 1 : 67, done = 0;
				for (int level = first; level < first + Goal(a); level++)
				{
					done += DataManager.levelDataList[level]["status"];
				}
				return done;
			case achievementCat.survivalTime:
				// Dividing by 60 gives whole minutes for the minute goals, e.g. 125 gives 2.
				return DataManager.endlessTimeScore / 60;
			case achievementCat.survivalPlay:
				// Row 0 holds survival; plays are victories plus defeats.
				return DataManager.levelDataList[0]["victory"] + DataManager.levelDataList[0]["defeat"];
			case achievementCat.survivalKill:
				return DataManager.levelDataList[0]["killed"];
			case achievementCat.food:
				return DataManager.foodAmountSaved;
			case achievementCat.buy:
				// PlayerCap counts purchases of unlock 62; the other buy achievements parse their
				// name as an inventory item.
				if (a == achievement.PlayerCap)
				{
					return DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, 62)]["buy"];
				}
				return DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, SManager.ParseType(a.ToString()))]["buy"];
			case achievementCat.upgrade:
			case achievementCat.unlock:
				// Returns 0 at the first row below its max, 1 when every listed id is maxed;
				// upgradeAllAnimalMax checks every unit id.
				foreach (int id in a == achievement.upgradeAllAnimalMax ? DataManager.unitList : maxUnlocks[a])
				{
					Dictionary<string, int> row = DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, id)];
					if (row["amount"] < row["max"]) return 0;
				}
				return 1;
			case achievementCat.consume:
				return DataManager.acornAS;
		}
		// upgradeReset: no counter is kept for it.
		return 0;
	}

	internal void PrepareAWindow()
	{
		// Checking first makes the statuses current before any list is shown.
		Check(null);
		for (int i = 0; i < count; i++)
		{
			ButtonController item = Instantiate(aItem, aItem.transform.position, Quaternion.identity);
			item.transform.parent = itemContainer;
			item.transform.localScale = Vector3.one;
			item.index = i;
			items.Add(item);
		}
		// Both buttons stay inactive until an achievement is selected or claimed.
		acceptButton.DeActivateButton();
		doubleButton.DeActivateButton();
	}

	internal void ToggleWindow()
	{
		// aWindowOpen is what the next toggle and CheckAStatus read.
		if (!GuiManager.instance.aWindowOpen)
		{
			GuiManager.instance.dragTransform = null;
			GuiManager.instance.SaveBackButtonProcedure();
			// The back button closes this window while it is open.
			GuiManager.instance.backButtonProcedure = new Procedure(ToggleWindow);
			GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleWindow(window, true, true, PrefabManager.instance.aCamera));
			GuiManager.instance.aWindowOpen = true;
			ShowCategory();
			GuiManager.instance.StartCoroutine("DragA");
		}
		else
		{
			GuiManager.instance.StopCoroutine("DragA");
			GuiManager.instance.dragTransform = null;
			// Closing saves the data (GuiManager.ToggleWindow), statuses included.
			GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleWindow(window));
			GuiManager.instance.aWindowOpen = false;
		}
	}

	internal void ATab(ButtonController tab)
	{
		// A tab's position in tabs is its category; the online tab opens ScoreManager's view and
		// keeps the current category.
		aCategories c = (aCategories)Array.IndexOf(tabs, tab);
		if (c == aCategories.online)
		{
			ScoreManager.instance.OpenAchievement();
			return;
		}
		category = c;
		ShowCategory();
	}

	// Unclaimed tab: reached ones first, then the open ones; claimed tab: claimed ones.
	void ShowCategory()
	{
		shown.Clear();
		foreach (int status in category == aCategories.claimed ? new int[] { 2 } : new int[] { 1, 0 })
		{
			for (int i = 0; i < count; i++)
			{
				if (DataManager.achievementStatus[i] == status) shown.Add(i);
			}
		}
		for (int i = 0; i < items.Count; i++)
		{
			// Copies beyond the shown count are hidden.
			items[i].gameObject.SetActive(i < shown.Count);
			if (i < shown.Count)
			{
				// Each row sits itemHeight lower and 0.01 nearer the camera than the one above.
				items[i].transform.localPosition = new Vector3(0f, -i * itemHeight, -i * 0.01f);
				items[i].textMesh.text = ItemText(shown[i]);
			}
		}
		float limit = -(shown.Count - 1) * itemHeight;
		// Six rows or fewer (last at -6.0) need no drag; ten rows give -10.8 + 5.8 = -5.0, scaled
		// by the window's height.
		GuiManager.instance.aDragLimitY = (limit > -6.92f ? 0f : limit + 5.8f) * window.localScale.y;
		GuiManager.instance.drag = false;
		GuiManager.instance.dragPos = Vector3.zero;
		GuiManager.instance.dragOffset = Vector3.zero;
		// The drag state and container are reset so a new list starts at the top.
		itemContainer.localPosition = new Vector3(itemContainer.localPosition.x, 0f, itemContainer.localPosition.z);
		GuiManager.instance.sDragTransform = itemContainer;
		// Clears the selection, which also deactivates the accept button.
		Select(-1);
	}

	string ItemText(int i)
	{
		achievement a = (achievement)i;
		switch (DataManager.achievementStatus[i])
		{
			case 1:
				return Title(a) + "\nReached!";
			case 2:
				return Title(a) + "\nClaimed";
		}
		// Open achievements show progress capped at the goal, e.g. 2500 kills against 2000 shows
		// 2000/2000.
		return Title(a) + "\n" + Mathf.Min(Progress(a), Goal(a)) + "/" + Goal(a);
	}

	internal void AItem(ButtonController item)
	{
		// The item's row maps to its achievement through shown.
		Select(shown[items.IndexOf(item)]);
	}

	void Select(int i)
	{
		selected = i;
		detailText.text = i < 0 ? string.Empty : ItemText(i) + "\nReward: " + Reward((achievement)i) + " leaves";
		// Only a reached achievement can be accepted.
		if (i >= 0 && DataManager.achievementStatus[i] == 1)
		{
			acceptButton.ActivateButton();
		}
		else
		{
			acceptButton.DeActivateButton();
		}
	}

	internal void AAccept()
	{
		// Ignoring anything not reached means a second press cannot pay twice.
		if (selected < 0 || DataManager.achievementStatus[selected] != 1)
		{
			return;
		}
		DataManager.achievementStatus[selected] = 2;
		claimed = selected;
		lastReward = Reward((achievement)selected);
		Give(lastReward);
		ShowCategory();
		// Doubling is offered only when an ad reward is ready.
		if (AdsManager.instance.IsAdsRewardReady())
		{
			doubleButton.ActivateButton();
		}
	}

	internal void DoubleReward()
	{
		// Zeroing after one payment makes later calls do nothing until the next claim.
		if (lastReward > 0)
		{
			Give(lastReward);
			lastReward = 0;
			doubleButton.DeActivateButton();
		}
	}

	void Give(int leaves)
	{
		// The leaves are added, totals updated, the claim tracked and the data saved, in that
		// order.
		DataManager.leafAmountAchieved += leaves;
		DataManager.instance.UpdateLeafAmount();
		TrackManager.Track(trackEventNames.resourceAchievement, leaves, claimed);
		DataManager.instance.SaveData();
		AudioManager.instance.PlayCollection(audioTypes.confirmDing);
	}
}
