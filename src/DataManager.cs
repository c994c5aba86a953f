/*
 * Holds the game's progress and settings in static fields and moves them to and from PlayerPrefs
 * as JSON. The static constructor builds default tables for levels, units, actions, unlocks,
 * inventory and drops. Awake on the first instance loads the settings and all three slot tables,
 * then GetLoadedData resets the statics and, for an active chosen slot, fills them from that
 * slot's table through Sync. SaveData runs Sync the other way and writes the table back, reloading
 * first when the chosen slot is not the one loaded. Leaf and acorn totals are derived from stored
 * counters, not stored themselves.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

/// <summary>
/// Kept alive across scenes as a single instance; most data lives in statics, while saving and the
/// amount updates go through instance.
/// </summary>
public class DataManager : MonoBehaviour
{
	/// <summary>
	/// The three slot tables; GetSaveTable maps slot 2 and 3 to their own table and any other
	/// number to slot 1.
	/// </summary>
	internal class SaveVariables
	{
		/// <summary>
		/// Each table maps a name to a list of ints: single values as one-element lists, per-row
		/// values as one entry per row, plus "active", 1 once SaveData has written the slot and 0
		/// for a new or deleted one.
		/// </summary>
		internal Dictionary<string, List<int>> saveSlot1, saveSlot2, saveSlot3;
	}

	internal static DataManager instance;
	internal SaveVariables variablesforSaving = new SaveVariables();

	/// <summary>
	/// Counters kept in every levelDataList row and saved as one list per key, each with one entry
	/// per level. unlockKind and unlockType are added to the rows but are not listed here, so they
	/// are rebuilt by SetDefaults and never saved.
	/// </summary>
	static readonly string[] levelKeys = { "status", "victory", "defeat", "leaf", "percent", "bonus", "killed", "levelUnlock", "levelUnlockDate" };
	// level, unlockKind (0 unit, 8 action, 12 item), unlockType
	static readonly int[,] levelRewards = { { 1, 0, 14 }, { 2, 8, 19 }, { 3, 0, 1 }, { 4, 8, 17 }, { 5, 0, 5 }, { 6, 0, 2 }, { 7, 12, 50 }, { 8, 8, 16 }, { 10, 0, 3 }, { 12, 0, 21 }, { 14, 8, 22 },
		{ 18, 0, 23 }, { 22, 8, 20 }, { 25, 0, 26 }, { 30, 8, 28 }, { 35, 0, 25 }, { 42, 8, 29 }, { 50, 0, 24 }, { 70, 0, 97 }, { 75, 8, 41 } };
	// One row per level: 1-66 the normal map, 67-216 the winter map, 0 endless.
	internal static Dictionary<string, int>[] levelDataList;
	/// <summary>
	/// Area name by range: 0 Survival, 1-16 Forest, 17-28 Savanna, 29-56 Mountains, 57-66 Swamp, 67
	/// and up Snowlands; level 30 fails the first checks and lands on The Mountains.
	/// </summary>
	internal static Dictionary<int, string> levelNames = Enumerable.Range(0, 217).ToDictionary(level => level, level => level == 0 ? "Survival" : level < 17 ? "The Forest"
		: level < 29 ? "The Savanna" : level < 57 ? "The Mountains" : level < 67 ? "The Swamp" : "The Snowlands");

	/// <summary>
	/// Index i here is the same unit in unitHp, unitDmg, unitDataList and unitUpgradeDataList.
	/// </summary>
	internal static int[] unitList = { 14, 1, 2, 3, 5, 21, 23, 24, 25, 26, 97 };
	/// <summary>
	/// The same array as unitList, so gallery positions and unitList indices name the same unit.
	/// </summary>
	internal static int[] unitOrder = unitList;
	/// <summary>
	/// Only read by SetDefaults: the first unit's 100 hp gives a cost of 100 / 4 + 5 = 30 and a
	/// refresh of 2 + 100 / 60 = 3 seconds.
	/// </summary>
	static readonly int[] unitHp = { 100, 160, 110, 90, 180, 200, 140, 220, 170, 110, 130 }, unitDmg = { 10, 14, 16, 12, 12, 9, 12, 16, 18, 5, 14 };
	/// <summary>
	/// Rows hold lv, hp, dmg, healPower, cost and refresh; only lv goes into a save, the rest is
	/// rebuilt from the tables above on every load.
	/// </summary>
	internal static Dictionary<string, int>[] unitDataList;
	/// <summary>
	/// Built once when the class is first used, from the enum names of the ids.
	/// </summary>
	internal static Dictionary<string, string>[] unitUpgradeDataList = Array.ConvertAll(unitList, id => Texts(id, "animal"));

	internal static int[] actionList = { 19, 17, 20, 16, 22, 28, 29, 41 };
	/// <summary>
	/// Parallel to actionList; SetDefaults makes each cost 30 + dmg, so 20 damage costs 50.
	/// </summary>
	static readonly int[] actionDmg = { 0, 12, 20, 12, 16, 12, 16, 10 };
	internal static Dictionary<string, int>[] actionDataList;
	internal static Dictionary<string, string>[] actionUpgradeDataList = Array.ConvertAll(actionList, id => Texts(id, "skill"));

	/// <summary>
	/// Parallel to unlockMax, whose value becomes each row's "max"; unit ids are here too, and the
	/// gallery looks up a unit's epic level by its id in this list.
	/// </summary>
	internal static int[] unlockList = { 63, 64, 62, 65, 96, 14, 1, 5, 26, 25, 3, 2, 21, 23, 24, 97, 81, 82, 83, 84, 94 };
	static readonly int[] unlockMax = { 8, 6, 1, 4, 8, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 250, 40, 20, 20, 99 };
	internal static Dictionary<string, int>[] unlockDataList;
	internal static int[] specialUnlockList = { 48 };
	internal static Dictionary<string, int>[] specialUnlockDataList;
	/// <summary>
	/// Item ids; index i matches inventoryData, inventoryTooltip and each endless drop row, and
	/// factory levels cycle through this list for their reward.
	/// </summary>
	internal static int[] inventoryList = { 50, 51, 67, 52, 53, 54 };
	internal static Dictionary<string, int>[] inventoryData;
	internal static int[] inventoryTooltip;

	/// <summary>
	/// Index i matches enemyDefeated, the rows of endlessDropDataListBase and
	/// GalleryManager.enemyText.
	/// </summary>
	internal static int[] enemyList = { 0, 7, 34, 35, 8, 9, 10, 12, 38, 13, 37, 42, 43, 45, 27, 49, 91, 92 };
	internal static int[] enemyDefeated;
	// Food, acorn, leaf, big food, burger; row 0 is eItems.apple, row 4 the burger power-up's.
	internal static int[] dropList = { 31, 11, 30, 32, 33 };
	/// <summary>
	/// Parallel to dropList; ResetDropChance turns each value into a two-element row {chance,
	/// chance} in dropDataList.
	/// </summary>
	static readonly int[] dropChance = { 30, 10, 10, 5, 0 };
	internal static int[][] dropDataList;
	/// <summary>
	/// One row per enemy holding 3 for each item; never changed here, only copied into
	/// endlessDropDataListCurrent.
	/// </summary>
	internal static float[][] endlessDropDataListBase = Array.ConvertAll(enemyList, enemy => Array.ConvertAll(inventoryList, item => 3f));
	internal static float[][] endlessDropDataListCurrent;

	/// <summary>
	/// Stored under its own key, outside the slots, so it is shared by all three slots.
	/// </summary>
	internal static Dictionary<string, int> settings = NewSettings();
	/// <summary>
	/// These per-slot arrays are sized in SetDefaults and replaced by the saved lists on load.
	/// </summary>
	internal static int[] tooltipStatus;
	internal static int[] lastUsedPowerUps;
	internal static int[] achievementStatus;
	internal static Dictionary<mapTypes, Vector3> oldMapPos = new Dictionary<mapTypes, Vector3>() { { mapTypes.normal, Vector3.zero }, { mapTypes.winter, Vector3.zero } };

	/// <summary>
	/// 0 means no slot is chosen; SaveData then writes the settings only.
	/// </summary>
	internal static int saveSlot;
	/// <summary>
	/// The slot the statics were last filled from; -1 means none, which makes the next SaveData
	/// reload before writing.
	/// </summary>
	static int loadedSlot = -1;
	internal static int tutorialLevel, mapTutorial;
	/// <summary>
	/// acornAmount is derived by UpdateAcornAmount from the other four, which are the ones saved.
	/// </summary>
	internal static int acornAmount, acornAB, acornAC, acornAS, acornAchieved;
	/// <summary>
	/// leafAmount is derived by UpdateLeafAmount from these counters and the level rows.
	/// </summary>
	internal static int leafAmount, leafAmountAchieved, leafAmountBuy, leafAmountSpent;
	internal static int enemiesKilled, endlessTimeScore, foodAmountSaved;
	internal static int dbFUnlock, dbTUnlock;
	internal static int dailyRewardIndex, dailyRewardDate;
	internal static bool lastLevelVictory, playedALevel, fromMainMenu, goToAcornMarket;
	internal static int playedALevelNum;
	internal static bool swipeControl = true;
	internal static languages language = languages.en;
	internal static androidPlatforms androidPlatform = androidPlatforms.google;
	internal static string version = "1.0";
	/// <summary>
	/// Kept with the settings, outside the slots.
	/// </summary>
	internal static int invVersion;
	internal static DateTime popUpDate;
	internal static List<string> facebookN = new List<string>();
	internal static List<string> facebookInvites = new List<string>();
	/// <summary>
	/// Set by CheckDate, read by CurrentDate.
	/// </summary>
	static int date;

	internal static string facebookUrl = "facebook/", twitterUrl = "twitter/";
	internal static string feedbackUrl = "mailto:feedback@game-site.example";
	internal static string reviewURL = "market://details?id=com.example.game", reviewURLWeb = "https://www.game-site.example/review";
	internal static string amazonReviewURL = "amzn://apps/android?p=com.example.game", amazonReviewURLWeb = "https://www.game-site.example/review";
	internal static string samsungReviewURL = "samsungapps://ProductDetail/com.example.game", samsungReviewURLWeb = "https://www.game-site.example/review";

	/// <summary>
	/// Runs before any static is first used, so the tables exist before a DataManager wakes;
	/// SetDefaults reads GameManager.factoryLevels at that moment.
	/// </summary>
	static DataManager()
	{
		SetDefaults();
		ResetDropChance();
	}

	/// <summary>
	/// The first instance persists; settings and all slot tables are loaded before GetLoadedData,
	/// which reads saveSlot and the chosen table.
	/// </summary>
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			// A missing key falls back to defaults, as Load cannot read an absent key.
			settings = PlayerPrefs.HasKey("settings") ? Load<Dictionary<string, int>>("settings") : NewSettings();
			facebookN = PlayerPrefs.HasKey("facebookN") ? Load<List<string>>("facebookN") : new List<string>();
			facebookInvites = PlayerPrefs.HasKey("facebookInvites") ? Load<List<string>>("facebookInvites") : new List<string>();
			invVersion = PlayerPrefs.GetInt("invVersion", 0);
			// The slot last written by SaveData, so the game reopens on it.
			saveSlot = PlayerPrefs.GetInt("saveSlot", 0);
			variablesforSaving.saveSlot1 = LoadSlot(1);
			variablesforSaving.saveSlot2 = LoadSlot(2);
			variablesforSaving.saveSlot3 = LoadSlot(3);
			GetLoadedData();
		}
		else
		{
			// A later copy is dropped, so a scene that holds a DataManager does not replace the
			// loaded data.
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// A new dictionary on every call, so the default set is never shared.
	/// </summary>
	static Dictionary<string, int> NewSettings()
	{
		return new Dictionary<string, int>() { { "music", 1 }, { "sfx", 1 }, { "swipe", 1 }, { "tooltip", 1 }, { "analytics", 1 }, { "facebook", 0 }, { "facebookGift", 0 },
			{ "facebookQuestion", 0 }, { "googlePlay", 0 }, { "amazon", 0 }, { "gamecenter", 0 }, { "lastMap", 0 }, { "versionPopUp", 0 } };
	}

	/// <summary>
	/// The name is the objectTypes enum name passed through GameManager.UppercaseFirst; the same
	/// name fills both titles.
	/// </summary>
	static Dictionary<string, string> Texts(int id, string kind)
	{
		string name = GameManager.UppercaseFirst(((objectTypes)id).ToString());
		return new Dictionary<string, string>() { { "unlockTitle", name }, { "unlockText", "A new " + kind + " joins your fight!" }, { "title", name },
			{ "text", "The " + name + " helps you keep the lumberjacks away from your trees." } };
	}

	/// <summary>
	/// PlayerPrefs.GetString gives an empty string for an absent key, which the deserializer
	/// rejects, so callers check HasKey first.
	/// </summary>
	static T Load<T>(string key)
	{
		return JsonSerializer.Deserialize<T>(PlayerPrefs.GetString(key));
	}

	/// <summary>
	/// A slot never saved gets only "active" = 0; GetLoadedData and the slot readers check that
	/// flag before reading any other key.
	/// </summary>
	static Dictionary<string, List<int>> LoadSlot(int slot)
	{
		if (PlayerPrefs.HasKey("saveSlot" + slot))
		{
			return Load<Dictionary<string, List<int>>>("saveSlot" + slot);
		}
		return new Dictionary<string, List<int>>() { { "active", new List<int>() { 0 } } };
	}

	// Everything a save slot holds, as a new game starts it.
	static void SetDefaults()
	{
		tutorialLevel = mapTutorial = 0;
		acornAB = acornAC = acornAS = acornAchieved = 0;
		leafAmountAchieved = leafAmountBuy = leafAmountSpent = 0;
		enemiesKilled = endlessTimeScore = foodAmountSaved = 0;
		dailyRewardIndex = dailyRewardDate = 0;
		// 0, 1, 3 and 5 are faction buffs in UnitController, so "none" is -1.
		dbFUnlock = dbTUnlock = -1;

		// 217 rows, one per level 0-216 as in levelNames.
		levelDataList = new Dictionary<string, int>[217];
		for (int i = 0; i < levelDataList.Length; i++)
		{
			// Every levelKeys counter starts at 0 for every level.
			levelDataList[i] = levelKeys.ToDictionary(key => key, key => 0);
			// -1 means the level gives no reward; the two loops below overwrite the rewarding
			// levels.
			levelDataList[i]["unlockKind"] = -1;
			levelDataList[i]["unlockType"] = -1;
		}
		// The pathfinder continent check counts endless as a completed level.
		levelDataList[0]["status"] = 1;
		// Row {2, 8, 19} gives level 2 unlockKind 8 and unlockType 19, an action by the kinds in
		// the comment on levelRewards.
		for (int i = 0; i < levelRewards.GetLength(0); i++)
		{
			levelDataList[levelRewards[i, 0]]["unlockKind"] = levelRewards[i, 1];
			levelDataList[levelRewards[i, 0]]["unlockType"] = levelRewards[i, 2];
		}
		// Runs after levelRewards, so a factory level overrides a reward on the same level.
		// Factory i gets inventoryList[i % 6], so the seventh factory level gets the first item
		// again.
		for (int i = 0; i < GameManager.factoryLevels.Count; i++)
		{
			levelDataList[GameManager.factoryLevels[i]]["unlockKind"] = 12;
			levelDataList[GameManager.factoryLevels[i]]["unlockType"] = inventoryList[i % inventoryList.Length];
		}

		// The ape is played in the tutorial before level 1 unlocks it. Food cost and refresh seconds grow with hp or damage.
		unitDataList = unitList.Select((id, i) => new Dictionary<string, int>() { { "lv", id == (int)objectTypes.ape ? 1 : 0 }, { "hp", unitHp[i] }, { "dmg", unitDmg[i] },
			{ "healPower", id == (int)objectTypes.deer ? 8 : 0 }, { "cost", unitHp[i] / 4 + 5 }, { "refresh", 2 + unitHp[i] / 60 } }).ToArray();
		actionDataList = Array.ConvertAll(actionDmg, dmg => new Dictionary<string, int>() { { "lv", 0 }, { "hp", 0 }, { "dmg", dmg }, { "cost", 30 + dmg }, { "refresh", 6 } });
		// unlockDataList rows start with nothing owned or bought; only amount and buy are saved.
		unlockDataList = Array.ConvertAll(unlockMax, max => new Dictionary<string, int>() { { "amount", 0 }, { "max", max }, { "buy", 0 } });
		specialUnlockDataList = Array.ConvertAll(specialUnlockList, id => new Dictionary<string, int>() { { "lv", 0 } });
		inventoryData = Array.ConvertAll(inventoryList, id => new Dictionary<string, int>() { { "amount", 0 }, { "buy", 0 } });
		inventoryTooltip = new int[inventoryList.Length];
		enemyDefeated = new int[enemyList.Length];
		// Fixed lengths for a new game; a loaded save replaces these arrays with its own lists,
		// whose length then counts.
		tooltipStatus = new int[26];
		lastUsedPowerUps = new int[4];
		achievementStatus = new int[Enum.GetValues(typeof(achievement)).Length];
	}

	/// <summary>
	/// Saving writes a one-element list; loading reads its first element and throws if the name is
	/// absent, which is why Sync runs only on an active slot.
	/// </summary>
	static void Value(Dictionary<string, List<int>> table, bool save, string name, ref int value)
	{
		if (save)
		{
			table[name] = new List<int>() { value };
		}
		else
		{
			value = table[name][0];
		}
	}

	/// <summary>
	/// Loading replaces the array with a new one of the saved length instead of copying into the
	/// old one.
	/// </summary>
	static void Values(Dictionary<string, List<int>> table, bool save, string name, ref int[] values)
	{
		if (save)
		{
			table[name] = values.ToList();
		}
		else
		{
			values = table[name].ToArray();
		}
	}

	/// <summary>
	/// Saving takes one key from each row in row order; loading writes back into the existing rows
	/// by index, so the saved list must have at least as many entries as rows, and extra entries
	/// are ignored.
	/// </summary>
	static void Rows(Dictionary<string, List<int>> table, bool save, string name, Dictionary<string, int>[] rows, string key)
	{
		if (save)
		{
			table[name] = rows.Select(row => row[key]).ToList();
		}
		else
		{
			for (int i = 0; i < rows.Length; i++)
			{
				rows[i][key] = table[name][i];
			}
		}
	}

	// Copies the slot's progress between the statics and its table, one way or the other.
	static void Sync(Dictionary<string, List<int>> table, bool save)
	{
		Value(table, save, "tutorialLevel", ref tutorialLevel);
		Value(table, save, "mapTutorial", ref mapTutorial);
		Value(table, save, "acornAB", ref acornAB);
		Value(table, save, "acornAC", ref acornAC);
		Value(table, save, "acornAS", ref acornAS);
		Value(table, save, "acornAchieved", ref acornAchieved);
		Value(table, save, "leafAmountAchieved", ref leafAmountAchieved);
		Value(table, save, "leafAmountBuy", ref leafAmountBuy);
		Value(table, save, "leafAmountSpent", ref leafAmountSpent);
		Value(table, save, "enemiesKilled", ref enemiesKilled);
		// The saved name differs from the field; saves are matched by this string, so changing it
		// stops old saves from loading.
		Value(table, save, "endlessScore", ref endlessTimeScore);
		Value(table, save, "foodAmountSaved", ref foodAmountSaved);
		Value(table, save, "dbFUnlock", ref dbFUnlock);
		Value(table, save, "dbTUnlock", ref dbTUnlock);
		Value(table, save, "dailyRewardIndex", ref dailyRewardIndex);
		Value(table, save, "dailyRewardDate", ref dailyRewardDate);
		Values(table, save, "inventoryTooltip", ref inventoryTooltip);
		Values(table, save, "enemyDefeated", ref enemyDefeated);
		Values(table, save, "tooltipStatus", ref tooltipStatus);
		Values(table, save, "lastUsedPowerUps", ref lastUsedPowerUps);
		Values(table, save, "achievementStatus", ref achievementStatus);
		foreach (string key in levelKeys)
		{
			Rows(table, save, key, levelDataList, key);
		}
		// Only the level of units, actions and special unlocks is kept; their other values come
		// from the defaults.
		Rows(table, save, "unitLv", unitDataList, "lv");
		Rows(table, save, "actionLv", actionDataList, "lv");
		Rows(table, save, "specialUnlockLv", specialUnlockDataList, "lv");
		Rows(table, save, "unlockAmount", unlockDataList, "amount");
		Rows(table, save, "unlockBuy", unlockDataList, "buy");
		Rows(table, save, "inventoryAmount", inventoryData, "amount");
		Rows(table, save, "inventoryBuy", inventoryData, "buy");
	}

	internal Dictionary<string, List<int>> GetSaveTable(int slot)
	{
		return slot == 2 ? variablesforSaving.saveSlot2 : slot == 3 ? variablesforSaving.saveSlot3 : variablesforSaving.saveSlot1;
	}

	/// <summary>
	/// Resets first, so slot 0 or an inactive slot leaves a new game, then overlays an active slot.
	/// loadedSlot is set even when nothing was loaded, so SaveData does not reload again. Both
	/// amount updates refresh an open map.
	/// </summary>
	internal void GetLoadedData()
	{
		SetDefaults();
		loadedSlot = saveSlot;
		if (saveSlot > 0 && GetSaveTable(saveSlot)["active"][0] == 1)
		{
			Sync(GetSaveTable(saveSlot), false);
		}
		UpdateAcornAmount(true);
		UpdateLeafAmount();
	}

	/// <summary>
	/// Marks the table active before Sync and writes it under "saveSlot" plus its number;
	/// SaveSettings ends with PlayerPrefs.Save, which also flushes the slot string.
	/// </summary>
	internal void SaveData()
	{
		if (saveSlot > 0)
		{
			// A slot chosen in the main menu is loaded before anything is written into it.
			if (saveSlot != loadedSlot)
			{
				GetLoadedData();
			}
			Dictionary<string, List<int>> table = GetSaveTable(saveSlot);
			table["active"] = new List<int>() { 1 };
			Sync(table, true);
			PlayerPrefs.SetString("saveSlot" + saveSlot, JsonSerializer.Serialize(table));
			PlayerPrefs.SetInt("saveSlot", saveSlot);
		}
		SaveSettings();
	}

	/// <summary>
	/// The table object is cleared and reused, not replaced, so GetSaveTable keeps returning it;
	/// the written JSON holds only "active" = 0.
	/// </summary>
	internal void DeleteSaveSlot(int slot)
	{
		GetSaveTable(slot).Clear();
		GetSaveTable(slot)["active"] = new List<int>() { 0 };
		PlayerPrefs.SetString("saveSlot" + slot, JsonSerializer.Serialize(GetSaveTable(slot)));
		PlayerPrefs.Save();
		// The statics may hold the deleted slot; the next SaveData reloads before writing.
		loadedSlot = -1;
	}

	/// <summary>
	/// Writes the values shared by all slots and flushes PlayerPrefs.
	/// </summary>
	internal void SaveSettings()
	{
		PlayerPrefs.SetString("settings", JsonSerializer.Serialize(settings));
		PlayerPrefs.SetString("facebookN", JsonSerializer.Serialize(facebookN));
		PlayerPrefs.SetString("facebookInvites", JsonSerializer.Serialize(facebookInvites));
		PlayerPrefs.SetInt("invVersion", invVersion);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Calls SaveData and nothing else.
	/// </summary>
	internal void SPP()
	{
		SaveData();
	}

	/// <summary>
	/// AB 10 + AC 5 + achieved 20 - spent 12 gives 23 acorns; update false skips the map refresh.
	/// </summary>
	internal void UpdateAcornAmount(bool update)
	{
		acornAmount = acornAB + acornAC + acornAchieved - acornAS;
		if (update) UpdateMapAmounts();
	}

	// Levels pay their best leaf value times their best tree percent, plus replay bonuses.
	internal void UpdateLeafAmount()
	{
		leafAmount = leafAmountAchieved + leafAmountBuy - leafAmountSpent;
		foreach (Dictionary<string, int> level in levelDataList)
		{
			// Leaf 40 at 75 percent with bonus 5 adds round(30) + 5 = 35; a level with 0 percent
			// adds only its bonus.
			leafAmount += Mathf.RoundToInt(level["leaf"] * level["percent"] * 0.01f) + level["bonus"];
		}
		UpdateMapAmounts();
	}

	// An open map shows the new amounts at once.
	static void UpdateMapAmounts()
	{
		if (GameManager.instance != null && GameManager.instance.gameScene == gameScenes.mapMenu && GuiManager.instance != null) GuiManager.instance.UpdateAcornFieldsAmount();
	}

	/// <summary>
	/// Reads the saved table, not the statics, so any slot can be shown without loading it. An
	/// inactive slot gives 0; the sum starts from achieved plus bought leaves and adds each level
	/// as UpdateLeafAmount does.
	/// </summary>
	internal int GetLeafSavedAmount(int slot)
	{
		Dictionary<string, List<int>> table = GetSaveTable(slot);
		if (table["active"][0] == 0)
		{
			return 0;
		}
		int leaves = table["leafAmountAchieved"][0] + table["leafAmountBuy"][0];
		for (int i = 0; i < table["leaf"].Count; i++)
		{
			leaves += Mathf.RoundToInt(table["leaf"][i] * table["percent"][i] * 0.01f) + table["bonus"][i];
		}
		return leaves;
	}

	// A won level saves one to three trees, as its map button shows them.
	internal int TreeSavedAmount(int slot, mapTypes mapType, bool allMaps = false)
	{
		// Starts at row 1 so endless is never counted; rows above 66 belong to the winter map. A
		// won level at 80 percent adds 2 trees, at 100 adds 3, below 66 adds 1.
		Dictionary<string, List<int>> table = GetSaveTable(slot);
		if (table["active"][0] == 0)
		{
			return 0;
		}
		int trees = 0;
		for (int i = 1; i < table["status"].Count; i++)
		{
			if (table["status"][i] == 1 && (allMaps || (i > 66) == (mapType == mapTypes.winter)))
			{
				trees += table["percent"][i] < 66 ? 1 : table["percent"][i] < 100 ? 2 : 3;
			}
		}
		return trees;
	}

	// Leaves for the next level of a unit or action.
	internal static int UpgradeCost(int objectType)
	{
		// Units are searched first, then actions: a unit at lv 3 costs 60 leaves, one at lv 0
		// costs nothing.
		int index = GameManager.IndexOfInt(unitList, objectType);
		return 20 * (index >= 0 ? unitDataList[index]["lv"] : actionDataList[GameManager.IndexOfInt(actionList, objectType)]["lv"]);
	}

	/// <summary>
	/// Fresh copies each call, so changes made to the current tables during a run never reach
	/// dropChance or the endless base rows.
	/// </summary>
	internal static void ResetDropChance()
	{
		dropDataList = Array.ConvertAll(dropChance, chance => new int[] { chance, chance });
		endlessDropDataListCurrent = Array.ConvertAll(endlessDropDataListBase, row => (float[])row.Clone());
	}

	// Unix seconds as of the last CheckDate; 0 until then.
	internal static int CurrentDate()
	{
		return date;
	}

	internal void CheckDate()
	{
		date = GameManager.getTime();
	}

	// Each entry ends with the 10-digit Unix time of the invite; invites are kept a week.
	internal void DeleteOldFacebookInvites()
	{
		// The last ten characters parse as seconds; an invite older than 604800 seconds, seven
		// days, before now is removed.
		facebookInvites.RemoveAll(invite => int.Parse(invite.Substring(invite.Length - 10)) < GameManager.getTime() - 604800);
	}

	/// <summary>
	/// A level outside 0-216 throws, as levelNames has no entry for it.
	/// </summary>
	internal static string GetLevelName(int level)
	{
		return levelNames[level];
	}

	/// <summary>
	/// Malformed JSON gives null, and so does a root that is not an object, through the as cast.
	/// FromJson copies every value out, so nothing refers to the document after it is disposed.
	/// </summary>
	internal static Hashtable JsonToHashtable(string json)
	{
		try
		{
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				return FromJson(document.RootElement) as Hashtable;
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	/// <summary>
	/// Objects become Hashtables, arrays ArrayLists and every number a double; JSON null gives
	/// null, and a repeated property name keeps its last value.
	/// </summary>
	static object FromJson(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					table[property.Name] = FromJson(property.Value);
				}
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(FromJson(item));
				}
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
		}
		return null;
	}
}
