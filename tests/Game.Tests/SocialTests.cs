using System.Linq;
using UnityEngine;
using Xunit;
using FB = Facebook.Unity.FB;

public class SocialTests
{
	// A saved game with these acorns and levels won, the tutorial done, started again.
	static void SavedGame(int acorns, params int[] won)
	{
		Player.NewGame();
		Player.ToMap();
		DataManager.acornAchieved = acorns;
		foreach (int level in won) DataManager.levelDataList[level]["status"] = 1;
		DataManager.tutorialLevel = 2;
		DataManager.mapTutorial = 0;
		DataManager.instance.SaveData();
		Player.Restart();
		Player.ToMap();
	}

	static bool ShowsText(string text) => Program.Show().Contains(": " + text + "\n");

	[Fact]
	public void DailyRewardIsGivenOnceADayAndDoubledByAnAd()
	{
		Player.NewGame();
		Player.ToMap();
		int leaves = DataManager.leafAmount;
		Player.Tap("daily");
		Player.Do("wait 2", "tap dailyAccept", "tap dailyAccept");
		Assert.Equal(leaves + 20, DataManager.leafAmount);
		Assert.True(ShowsText("Day 1 +20 leaves Claimed"));
		Player.Do("tap dailyDouble", "wait 1", "tap dailyDouble", "wait 1");
		Assert.Equal(leaves + 40, DataManager.leafAmount);

		Player.Restart();
		Player.ToMap();
		Player.Tap("daily");
		Player.Do("wait 2", "tap dailyAccept");
		Assert.Equal(leaves + 40, DataManager.leafAmount);

		// The next day: the saved claim is a day older.
		DataManager.dailyRewardDate--;
		DataManager.instance.SaveData();
		Player.Restart();
		Player.ToMap();
		Player.Tap("daily");
		Player.Do("wait 2");
		Assert.True(ShowsText("Day 2 +30 leaves Today"));
		Player.Tap("dailyAccept");
		Assert.Equal(leaves + 70, DataManager.leafAmount);
	}

	// Level 7 gives an item; its first win leads to the lucky draw.
	static string LuckyDrawCard(int acorns)
	{
		SavedGame(acorns, 1, 2, 6);
		// Once level 6 is won, the map asks to log in to Facebook.
		Player.Tap("popUpCloseButton");
		Player.PlayLevel(7);
		Player.Tap("victoryShowUnlock");
		Player.Do("wait 5", "tap unlockinventoryMelon", "wait 15");
		Assert.Equal("LuckyDraw", EngineHost.CurrentScene);
		Player.Tap("card1");
		return LuckyDraw.instance.cards[1].textMesh.text;
	}

	static int Owned(string prize) => prize.EndsWith("leaves") ? DataManager.leafAmount
		: prize.EndsWith("acorns") ? DataManager.acornAmount : DataManager.inventoryData.Sum(item => item["amount"]);

	static int Amount(string prize) => int.Parse(prize.Split(' ')[0]);

	[Fact]
	public void LuckyDrawAfterALevelGivesTheChosenCardDoubledByAnAd()
	{
		string prize = LuckyDrawCard(0);
		Player.Tap("doubleFree");
		Player.Do("wait 1");
		string doubled = LuckyDraw.instance.cards[1].textMesh.text;
		Assert.Equal(2 * Amount(prize), Amount(doubled));
		int owned = Owned(prize);
		Player.Tap("luckyDrawAccept");
		Player.Do("wait 10");
		Assert.Equal("MapMenu", EngineHost.CurrentScene);
		Assert.Equal(owned + Amount(doubled), Owned(prize));
	}

	[Fact]
	public void LuckyDrawPrizeIsDoubledOnceForTenAcorns()
	{
		string prize = LuckyDrawCard(12);
		Player.Do("tap doublePay", "tap doublePay", "tap doubleFree", "wait 1");
		Assert.Equal(2, DataManager.acornAmount);
		Assert.Equal(2 * Amount(prize), Amount(LuckyDraw.instance.cards[1].textMesh.text));
	}

	[Fact]
	public void AchievementReachedInPlayIsReportedAndClaimedOnce()
	{
		Player.NewGame();
		Player.Do("fb login Ann");
		Player.ToMap();
		Player.Tap("facebookSignIn");
		Player.Do("wait 6");
		// The online tab signs in to the platform.
		Player.Tap("achievements");
		Player.Do("wait 2", "tap aTab2", "tap aToggle", "wait 2");
		// The tutorial ends with the second win of level 1.
		Player.PlayLevel(1);
		Player.Do("tap victoryShowUnlock", "wait 5", "tap unlockape", "wait 10", "tap levelContinue", "wait 10");
		Player.PlayLevel(1);
		Player.Tap("levelContinue");
		Player.Do("wait 10");
		string[] reported = null;
		Social.LoadAchievements(a => reported = a.Where(x => x.completed).Select(x => x.id).ToArray());
		Assert.Equal(new[] { "GOOGLE_ACHIEVEMENT_ID_00" }, reported);
		Assert.Contains(FB.StandIn.Posts, p => p["path"] == "/me/achievements" && p["achievement"].Contains("type=tutorialComplete"));

		Player.Tap("achievements");
		Player.Do("wait 2");
		Assert.True(ShowsText("Finish the tutorial Reached!"));
		int leaves = DataManager.leafAmount;
		Player.Do("tap aItem0", "tap aAccept", "tap aAccept");
		Assert.Equal(leaves + 10, DataManager.leafAmount);
		Player.Do("tap aDouble", "wait 1", "tap aDouble", "wait 1");
		Assert.Equal(leaves + 20, DataManager.leafAmount);
		Player.Tap("aTab1");
		Assert.True(ShowsText("Finish the tutorial Claimed"));
	}

	[Fact]
	public void FacebookLoginGivesItsGiftAndInvitesTheChosenFriends()
	{
		SavedGame(0, 1, 2);
		int acorns = DataManager.acornAmount, leaves = DataManager.leafAmount;
		// Nobody is logged in: the pop-up offers the gift, and the login fails.
		Player.Tap("inviteFriends");
		Player.Do("wait 2", "tap popUpButton", "wait 3");
		Assert.True(ShowsText("Not able to contact facebook, please try again later."));
		Player.Tap("facebookLoginCancel");
		Assert.Equal(acorns, DataManager.acornAmount);

		Player.Do("fb login Ann", "fb friend Bob Smith", "fb friend Cy Young");
		Player.Tap("facebookSignIn");
		Player.Do("wait 8");
		Assert.Equal(acorns + 50, DataManager.acornAmount);
		Assert.True(ShowsText("Bob Smith"));
		Assert.True(ShowsText("Cy Young"));
		Player.Do("tap inviteFriendSelectAll", "tap inviteFriendInvite", "wait 3");
		Assert.Equal(2, ((System.Collections.IList)FB.StandIn.Requests.Single()["to"]).Count);
		Assert.True(ShowsText("Successfully invited 2 friends!"));
		Player.Tap("inviteFriendRewardAccept");
		Assert.Equal(leaves + 10, DataManager.leafAmount);
	}

	// Six seconds in, the boot's own Facebook init is still pending: a share tapped then waits for it.
	[Fact]
	public void ShareTappedWhileFacebookStartsInvitesOnceItIsReady()
	{
		Player.NewGame();
		DataManager.settings["facebook"] = 1;
		DataManager.instance.SaveSettings();
		Player.Restart();
		Player.Do("fb login Ann", "fb friend Bob Smith", "tap facebookShare", "wait 2");
		Assert.Single(FB.StandIn.Requests);
	}

	[Fact]
	public void BragAfterAWonLevelPostsTheLumberjacksWhacked()
	{
		Player.NewGame();
		Player.Do("fb login Ann");
		Player.ToMap();
		Player.PlayLevel(1);
		Player.Do("tap facebookBrag", "wait 1");
		Assert.Equal("I just whacked 6 Lumberjacks! Can you beat it?", FB.StandIn.Posts.Single()["title"]);
	}

	// Level 17 waits for 40 trees or five days; asking friends opens it at once.
	[Fact]
	public void LevelOpenedByAskingFriendsStaysOpenAfterARestart()
	{
		SavedGame(0, Enumerable.Range(1, 16).ToArray());
		// Once level 6 is won, the map asks to log in to Facebook.
		Player.Do("fb login Ann", "fb friend Bob Smith");
		Player.Tap("popUpCloseButton");
		Player.Tap("levelSelect17");
		Player.Tap("mapUnlockAskFriends");
		Player.Do("wait 8");
		Assert.Single(FB.StandIn.Requests);

		Player.Restart();
		Player.ToMap();
		Assert.Equal(1, DataManager.levelDataList[17]["levelUnlock"]);
		// The next session's pop-up is the rate window.
		Player.Do("tap rateStar0", "tap rateNo");
		Player.Tap("levelSelect17");
		Player.Do("wait 5");
		Assert.True(Player.Shows("selectContinue"));
		// Back on the map, the winter fog still stands before the first winter lock.
		Player.Do("key escape", "wait 8");
		Assert.NotEqual(1, MapManager.instance.mapWinterFog.gameObject.layer);
	}

	[Fact]
	public void GalleryShowsTheAnimalsAndTheLumberjacks()
	{
		Player.NewGame();
		Player.ToMap();
		Player.Tap("gallery");
		Player.Do("wait 2");
		Assert.True(ShowsText("Ape"));
		Assert.True(ShowsText("???"));
		Player.Tap("galleryItem0");
		Assert.True(ShowsText(DataManager.unitUpgradeDataList[0]["text"]));
		Player.Tap("galleryToggleSpecial");
		Assert.Contains("Epic level 0/3", Program.Show());
		Player.Tap("galleryTab1");
		Assert.True(ShowsText("Jack Axe"));
	}
}
