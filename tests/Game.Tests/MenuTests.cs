/*
 * Drives the menus, the map and levels through Player taps, keys and waits. It checks scene names,
 * visible buttons, DataManager values and lines captured from EngineHost.Log. Every test begins
 * with Player.NewGame, and several call Player.Restart partway through to see what is kept. The
 * helpers build on each other: Win plays a level, can take an unlock on the victory screen, and
 * continues out. EndMapTutorial calls Win three times so that later steps can select level 3.
 * ToMainMenu leaves the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Points EngineHost.Log at a new list and returns it, so assertions see only lines logged
	/// after this call. A second call drops the first list.
	/// </summary>
	static List<string> CaptureLog()
	{
		List<string> log = new List<string>();
		EngineHost.Log = log.Add;
		return log;
	}

	/// <summary>
	/// First throws when no ButtonController has that name, so a missing button fails the test at
	/// the lookup.
	/// </summary>
	static ButtonController Find(string name) => UnityEngine.Object.FindObjectsOfType<ButtonController>().First(b => b.name == name);

	/// <summary>
	/// Reads the first entry of the slot's "active" row. The save-slot test expects 1 once the slot
	/// is in use and 0 after it is deleted.
	/// </summary>
	static int SlotActive(int slot) => DataManager.instance.GetSaveTable(slot)["active"][0];

	/// <summary>
	/// Expects the map to be showing: it taps the map's back button and waits for the main menu.
	/// </summary>
	static void ToMainMenu()
	{
		Player.Tap("mapBack");
		Player.Do("wait 5");
		Assert.Equal("MainMenu", EngineHost.CurrentScene);
	}

	/// <summary>
	/// The unlock screen is opened only when an unlock name is given. Each wait lets the screen
	/// change before the next tap.
	/// </summary>
	static void Win(int level, string unlock = null)
	{
		Player.PlayLevel(level);
		Assert.True(GameManager.instance.victory);
		if (unlock != null)
		{
			Player.Tap("victoryShowUnlock");
			Player.Do("wait 5");
			Player.Tap("unlock" + unlock);
		}
		Player.Do("wait 10");
		Player.Tap("levelContinue");
		Player.Do("wait 10");
	}

	// Level 1 twice (the tutorial), then level 2: the map tutorial is over.
	static void EndMapTutorial()
	{
		Win(1, "ape");
		Win(1);
		Win(2, "instantBanana");
		Assert.Equal(0, DataManager.mapTutorial);
	}

	[Fact]
	public void SaveSlotWindowStartsAndDeletesSlots()
	{
		Player.NewGame();
		// Marks slot 3 as in use, so play opens the slot window instead of going straight into
		// slot 1, as the next test shows.
		DataManager.instance.variablesforSaving.saveSlot3["active"][0] = 1;
		Player.Tap("play");
		Player.Do("wait 2");
		Assert.True(Player.Shows("saveSlot2"));
		Player.Tap("saveSlot2");
		Player.Do("wait 10");
		Assert.Equal("MapMenu", EngineHost.CurrentScene);
		Assert.Equal(2, DataManager.saveSlot);
		Assert.Equal(1, SlotActive(2));

		ToMainMenu();
		Player.Tap("play");
		Player.Do("wait 2");
		Player.Tap("deleteSaveSlot2");
		// Cancel leaves the slot as it was; only the confirm button clears it.
		Player.Tap("saveSlotConfirmCancel");
		Assert.Equal(1, SlotActive(2));
		Player.Tap("deleteSaveSlot2");
		Assert.True(Player.Shows("saveSlotConfirmDelete"));
		Player.Tap("saveSlotConfirmDelete");
		Assert.True(Player.Shows("saveSlot2"));
		Assert.Equal(0, SlotActive(2));

		// The slot stays cleared after a restart, so the deletion was saved.
		Player.Restart();
		Assert.Equal(0, SlotActive(2));
	}

	// While slots 2 and 3 hold nothing, play always goes straight into slot 1.
	[Fact]
	public void PlayTakesSlotOneWhileTheOtherSlotsAreEmpty()
	{
		Player.NewGame();
		Player.ToMap();
		ToMainMenu();
		Player.Tap("play");
		Player.Do("wait 2");
		Assert.False(Player.Shows("saveSlot1"));
		Player.Do("wait 8");
		Assert.Equal("MapMenu", EngineHost.CurrentScene);
		Assert.Equal(1, DataManager.saveSlot);
	}

	[Fact]
	public void SettingsToggleReskinAndStayAfterARestart()
	{
		Player.NewGame();
		List<string> log = CaptureLog();
		// One tap sets each of these settings to 0 and hides the toggle's thisMesh2. The facebook
		// toggle goes the other way, to 1.
		string[] toggles = { "music", "sfx", "swipe", "analytics" };
		Player.Tap("settings");
		Player.Do("wait 1");
		foreach (string setting in toggles)
		{
			Player.Tap(setting + "Toggle");
			Assert.Equal(0, DataManager.settings[setting]);
			Assert.False(Find(setting + "Toggle").thisMesh2.gameObject.activeSelf);
		}
		Player.Tap("facebookToggle");
		Assert.Equal(1, DataManager.settings["facebook"]);
		Player.Tap("privacyWebsite");
		Assert.Contains("OpenURL: https://www.game-site.example/privacy", log);
		Player.Tap("settingsWindowClose");
		Player.Do("wait 1");
		Assert.True(Player.Shows("play"));

		// With Facebook on, the menu starts Facebook before its buttons answer.
		Player.Restart();
		// After the restart the saved values and the toggle meshes must still match what was set
		// before.
		Player.Do("wait 2");
		foreach (string setting in toggles)
		{
			Assert.Equal(0, DataManager.settings[setting]);
			Assert.False(Find(setting + "Toggle").thisMesh2.gameObject.activeSelf);
		}
		Assert.True(Find("facebookToggle").thisMesh2.gameObject.activeSelf);

		Player.Tap("settings");
		Player.Do("wait 1");
		// The credits replace the settings window, and tapping the credits brings the settings
		// back.
		Player.Tap("creditsToggle");
		Player.Do("wait 3");
		Assert.True(Player.Shows("credits"));
		Assert.False(Player.Shows("settings"));
		Player.Tap("credits");
		Player.Do("wait 3");
		Assert.True(Player.Shows("settings"));

		// The map has its own settings button for the same window, and closing it returns to the
		// map.
		Player.ToMap();
		Player.Tap("mapSettings");
		Player.Do("wait 1");
		Assert.True(Player.Shows("settingsWindowClose"));
		Player.Tap("settingsWindowClose");
		Player.Do("wait 1");
		Assert.True(Player.Shows("mapBack"));
	}

	[Fact]
	public void LeaderboardsOpenAfterSignInAndALevelReportsItsScores()
	{
		Player.NewGame();
		List<string> log = CaptureLog();
		// A new game shows no leaderboard button in the main menu, but the map has one. Tapping it
		// sets googlePlay to 1.
		Assert.False(Player.Shows("leaderboard"));
		Player.ToMap();
		Player.Tap("leaderboard");
		Assert.Contains("Social: the leaderboard window would open", log);
		Assert.Equal(1, DataManager.settings["googlePlay"]);
		// Winning level 1 reports two scores, 3 to the leaf board and 6 to the other board, both
		// read from the log.
		Win(1, "ape");
		Assert.Contains("Social: score 3 reported to GOOGLE_LEADERBOARD_LEAFS_ID", log);
		Assert.Contains("Social: score 6 reported to GOOGLE_LEADERBOARD_JACKS_ID", log);

		Player.Restart();
		log = CaptureLog();
		// After a restart no sign-in prompt is shown, and the leaderboard opens directly.
		Assert.False(Player.Shows("googlePlayConnect"));
		Player.Tap("leaderboard");
		Assert.Contains("Social: the leaderboard window would open", log);
		// Leaving the menu sends every slot's saved scores.
		Player.ToMap();
		Assert.Contains("Social: score 3 reported to GOOGLE_LEADERBOARD_LEAFS_ID", log);
	}

	[Fact]
	public void BackKeyAsksToQuitInTheMenuPausesALevelAndLeavesTheMap()
	{
		Player.NewGame();
		List<string> log = CaptureLog();
		Player.Do("key escape");
		Assert.True(Player.Shows("cancelQuit"));
		Player.Tap("cancelQuit");
		Assert.True(Player.Shows("play"));

		Player.ToMap();
		// At this point escape on the map leaves the scene unchanged. After the tutorial, the same
		// key returns to the main menu.
		Player.Do("key escape", "wait 2");
		Assert.Equal("MapMenu", EngineHost.CurrentScene);
		EndMapTutorial();

		Player.Tap("levelSelect3");
		Player.Do("wait 5");
		Player.Tap("ape");
		Player.Tap("selectContinue");
		// Escape during a level pauses it by setting timeScale to 0.
		Player.Do("wait 5", "key escape");
		Assert.Equal(0, Time.timeScale);
		// While paused the unit and food keys do nothing.
		int food = GameManager.instance.foodAmount;
		Player.Do("key Alpha1", "key Space");
		Assert.Equal(food, GameManager.instance.foodAmount);
		Player.Tap("unPause");
		Assert.Equal(1, Time.timeScale);
		Player.Do("key Alpha1");
		Assert.True(GameManager.instance.foodAmount < food);
		// The first escape pauses again, and the second opens the quit prompt over the pause menu.
		// After cancelling, the pause menu's map button leads back to the map with timeScale at 1.
		Player.Do("key escape", "key escape");
		Assert.True(Player.Shows("cancelQuit"));
		Player.Tap("cancelQuit");
		Player.Tap("pauseMapMenu");
		Player.Do("wait 8");
		Assert.Equal("MapMenu", EngineHost.CurrentScene);
		Assert.Equal(1, Time.timeScale);

		Player.Do("key escape", "wait 5");
		Assert.Equal("MainMenu", EngineHost.CurrentScene);
		// Escape opens the quit prompt, and confirming it logs Application.Quit.
		Player.Do("key escape");
		Player.Tap("quit");
		Player.Do("wait 2");
		Assert.Contains("Application.Quit", log);
	}

	[Fact]
	public void MapPopUpsComeInTurnInANewSessionAndAreNotShownAgain()
	{
		Player.NewGame();
		Player.ToMap();
		EndMapTutorial();
		// Right after the win no pop-up shows. They appear in later sessions, one per restart:
		// first the Facebook pop-up, then the rating stars.
		Win(3, "gorilla");
		Assert.False(Player.Shows("popUpButton"));

		Player.Restart();
		Player.ToMap();
		Assert.True(Player.Shows("popUpButton"));
		Player.Tap("popUpCloseButton");
		Assert.True(Player.Shows("mapBack"));
		// Closing the pop-up stores a positive PopUpDatefacebook pref, and the last session shows
		// that the pop-up does not come back.
		Assert.True(PlayerPrefs.GetInt("PopUpDatefacebook") > 0);

		Player.Restart();
		Player.ToMap();
		List<string> log = CaptureLog();
		Assert.True(Player.Shows("rateStar0"));
		// The fifth star logs a rating of 5 to analytics and offers feedback; tapping yes opens
		// DataManager.feedbackUrl.
		Player.Tap("rateStar4");
		Assert.Contains("GameAnalytics Design Rate 5", log);
		Assert.True(Player.Shows("rateYes"));
		Player.Tap("rateYes");
		Assert.Contains("OpenURL: " + DataManager.feedbackUrl, log);
		Assert.True(Player.Shows("mapBack"));

		Player.Restart();
		Player.ToMap();
		Assert.True(Player.Shows("mapBack"));
		Assert.False(Player.Shows("rateStar0") || Player.Shows("popUpButton"));
	}
}
