using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("ByName", "Game.Tests")]

// The game keeps statics from one test to the next, as from one session to the next: the classes run in one order.
public class ByName : ITestCollectionOrderer
{
	public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections) => collections.OrderBy(c => c.DisplayName);
}

// Drives the game through the host, as a player does: its scenes, its commands.
static class Player
{
	internal static string dataFolder;

	internal static void NewGame()
	{
		dataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Restart();
	}

	// Quits and starts again on the same saved data. The game's statics outlive the engine's reset: those that a
	// new session starts without (no level played, no pop-up shown, the map where it opens) are set as a new process has them.
	internal static void Restart()
	{
		DataManager.playedALevel = DataManager.lastLevelVictory = false;
		DataManager.popUpDate = default;
		DataManager.oldMapPos[mapTypes.normal] = DataManager.oldMapPos[mapTypes.winter] = Vector3.zero;
		GameManager.level = 1;
		Environment.SetEnvironmentVariable("GAME_DATA", dataFolder);
		Facebook.Unity.FB.StandIn.Reset();
		EngineHost.Reset();
		Program.Boot();
		Do("wait 6");
	}

	internal static void Do(params string[] commands)
	{
		foreach (string command in commands) Program.Command(command);
	}

	// Waits, as a player does, up to ten seconds for the button to take touches.
	internal static void Tap(string name)
	{
		for (int i = 0; i < 50 && !Shows(name); i++) Do("wait 0.2");
		Assert.True(Program.Tap(name), "no button " + name + " in " + Program.Show());
	}

	internal static void ToMap()
	{
		Tap("play");
		Do("wait 2");
		// Once a save slot is in use, play opens the save slot window.
		if (Shows("saveSlot1")) Tap("saveSlot1");
		Do("wait 8");
		Assert.Equal("MapMenu", EngineHost.CurrentScene);
	}

	// Plays a level with apes until it ends.
	internal static void PlayLevel(int level)
	{
		Tap("levelSelect" + level);
		Do("wait 5");
		Tap("ape");
		Tap("selectContinue");
		Do("wait 5");
		for (int i = 0; i < 30 && GameManager.instance.gameState == gameStates.running; i++)
		{
			Do("tap ape", "wait 5");
		}
		Do("wait 5");
	}

	// After a win: the unlocked animal or item freed from its cage, then back to the map.
	internal static void TakeUnlock(string unlock)
	{
		Tap("victoryShowUnlock");
		Do("wait 5");
		Tap("unlock" + unlock);
		Do("wait 10");
		Tap("levelContinue");
		Do("wait 10");
	}

	internal static bool Shows(string button) => Program.Show().Split('\n').Contains("button " + button);
}
