// The start: plays the part of the Unity player. It builds each scene the game loads, runs frames and
// reads the player's commands (tap NAME, drag NAME DX DY SECONDS, wait SECONDS, key KEY, show, fb login NAME, fb friend NAME, quit).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Facebook.Unity;

public static class Program
{
	public static void Main()
	{
		Boot();
		string line;
		while ((line = Console.ReadLine()) != null && Command(line)) { }
		PlayerPrefs.Save();
	}

	public static void Boot()
	{
		EngineHost.RegisterScene("Intro", Intro);
		EngineHost.RegisterScene("MainMenu", MainMenu);
		EngineHost.RegisterScene("MovieIntro", MovieIntro);
		EngineHost.RegisterScene("Loader", () => Root("Loader", typeof(Loader)));
		EngineHost.RegisterScene("MapMenu", MapMenu);
		EngineHost.RegisterScene("Level", Level);
		EngineHost.RegisterScene("LuckyDraw", LuckyDrawScene);
		EngineHost.LoadScene("Intro");
	}

	static GameObject Root(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type t in components) typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(t).Invoke(go, null);
		return go;
	}

	static void Intro()
	{
		GameObject cam = Root("Main Camera", typeof(Camera), typeof(CameraController));
		cam.tag = "MainCamera";
		// The level is seen from 570 units away through a narrow lens, about 26 units wide.
		cam.transform.position = new Vector3(0, 4, -570);
		cam.GetComponent<Camera>().fieldOfView = 1.5f;
		Child(cam.transform, "AudioListener").gameObject.AddComponent<AudioListener>();
		Root("LoadingScreen", typeof(MeshRenderer));
		Root("Intro", typeof(Intro));
		Root("DataManager", typeof(DataManager));
		Root("SListener", typeof(SListener));
		Root("GuiCover", typeof(GuiCover));
	}

	static void MovieIntro()
	{
		Root("GameManager", typeof(GameManager));
		Root("Movie", typeof(Movie));
	}

	static PrefabManager prefabs;
	static Transform gui, hidden;

	static void Menu(params Type[] managers)
	{
		Root("GameManager", typeof(GameManager));
		prefabs = Root("PrefabManager", typeof(PrefabManager)).GetComponent<PrefabManager>();
		gui = Root("GuiCamera", typeof(Camera)).transform;
		Camera camera = gui.GetComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 10;
		gui.position = new Vector3(0, 0, -100);
		prefabs.quitWindow = ConfirmWindow("quitWindow", "quit", "cancelQuit");
		hidden = new GameObject("Prefabs").transform;
		hidden.gameObject.SetActive(false);
		gui.gameObject.AddComponent<GuiManager>().buttonPrefab = Button(hidden, "button", buttonTypes.unit, 25);
		// The tooltips that NewTooltip shows by layer, each with the button that hides it.
		foreach (int id in new[] { 1, 2, 10, 11, 21, 23, 24, 25 })
			Button(Child(gui, "Tooltip" + id), "toolTipContinue", buttonTypes.toolTipContinue, 1);
		foreach (Type t in managers) Root(t.Name, t);
	}

	static void MainMenu()
	{
		Menu(typeof(AudioManager), typeof(ScoreManager), typeof(AdsManager), typeof(TappxManagerUnity));
		prefabs.mainMenuPlayButton = Button(gui, "play", buttonTypes.play, 25).gameObject.AddComponent<Animation>();
		prefabs.mainMenuBanner = Child(gui, "mainMenuBanner").gameObject.AddComponent<Animation>();
		prefabs.mainMenuTopBar = Child(gui, "mainMenuTopBar");
		prefabs.mainMenuBottomBar = Child(gui, "mainMenuBottomBar");
		prefabs.settingsButton = BarButton(prefabs.mainMenuTopBar, "settings", buttonTypes.settings, 4);
		prefabs.facebookButton = BarButton(prefabs.mainMenuTopBar, "facebook", buttonTypes.facebook, 2);
		prefabs.twitterButton = BarButton(prefabs.mainMenuTopBar, "twitter", buttonTypes.twitter, 0);
		prefabs.facebookSignIn = BarButton(prefabs.mainMenuTopBar, "facebookSignIn", buttonTypes.facebookSignIn, -2).GetComponent<ButtonController>();
		prefabs.mailFeedbackButton = BarButton(prefabs.mainMenuBottomBar, "mailFeedback", buttonTypes.mailFeedback, -2);
		prefabs.googlePlayButton = BarButton(prefabs.mainMenuBottomBar, "leaderboard", buttonTypes.leaderboardToggle, -4);
		prefabs.googlePlayConnectButton = BarButton(prefabs.mainMenuBottomBar, "googlePlayConnect", buttonTypes.googlePlayConnect, -6);
		prefabs.facebookShare = Button(gui, "facebookShare", buttonTypes.facebookShare, 25).transform;
		// The credits fill the screen while shown; a touch on them closes them.
		prefabs.credits = Button(gui, "credits", buttonTypes.creditsToggle, 25).transform;
		prefabs.credits.gameObject.SetActive(false);
		prefabs.saveSlotWindow = SmallWindow("saveSlotWindow");
		Transform delete = ConfirmWindow("deleteWindow", "saveSlotConfirmDelete", "saveSlotConfirmCancel");
		for (int i = 1; i <= 3; i++)
		{
			Button(prefabs.saveSlotWindow, "saveSlot" + i, buttonTypes.saveSlot, 26).index = i;
			ButtonController b = Button(prefabs.saveSlotWindow, "deleteSaveSlot" + i, buttonTypes.deleteSaveSlot, 26);
			b.index = i;
			b.window = delete;
		}
		Button(prefabs.saveSlotWindow, "saveWindowClose", buttonTypes.saveWindowClose, 26);
		prefabs.settingsWindow = SmallWindow("settingsWindow");
		foreach (buttonTypes t in new[] { buttonTypes.musicToggle, buttonTypes.sfxToggle, buttonTypes.swipeToggle, buttonTypes.analyticsToggle, buttonTypes.gamecenterToggle, buttonTypes.settingsWindowClose, buttonTypes.zalneliaWebsite, buttonTypes.eulaWebsite, buttonTypes.privacyWebsite, buttonTypes.creditsToggle })
			Button(prefabs.settingsWindow, t.ToString(), t, 26);
		prefabs.facebookSettingsButton = Button(prefabs.settingsWindow, "facebookToggle", buttonTypes.facebookToggle, 26).transform;
	}

	static void MapMenu()
	{
		Menu(typeof(MapManager), typeof(InviteFriends), typeof(ConsumeManager), typeof(AchieveManager), typeof(GalleryManager), typeof(DailyRewardManager), typeof(TappxManagerUnity));
		MapManager map = Get<MapManager>();
		map.levelButtonPrefab = Button(hidden, "levelButton", buttonTypes.levelSelect, 25);
		// The maps stand in the map menu, which ToggleWindow hides while a window is open.
		map.mapMenu = Child(map.transform, "mapMenu");
		map.map = Child(map.mapMenu, "map");
		map.mapWinter = Child(map.mapMenu, "mapWinter");
		// MapLevelSelect moves the axe's parent onto the chosen level.
		map.mapAxeAnim = Child(Root("mapAxe").transform, "mapAxeAnim").gameObject.AddComponent<Animation>();
		// The maps' sizes: DragMap moves each by half of what it is larger than the screen (19.6 by 11), enough to bring every level into view.
		// A touch on a map, on the drag layer, drags it.
		map.mapCollider = map.map.gameObject.AddComponent<BoxCollider>();
		map.mapCollider.size = new Vector3(26, 14, 1);
		map.mapWinterCollider = map.mapWinter.gameObject.AddComponent<BoxCollider>();
		map.mapWinterCollider.size = new Vector3(152, 16, 1);
		map.map.gameObject.layer = map.mapWinter.gameObject.layer = 27;
		// A locked level's window (its buy button sells Unlock Levels) and the last level's coming soon window.
		map.unlockLevelsWindow = ConfirmWindow("unlockLevelsWindow", "mapUnlockBuy", "mapUnlockAskFriends", "mapUnlockLevelsClose");
		map.unlockLevelsWindow.Find("mapUnlockBuy").GetComponent<ButtonController>().objectType = objectTypes.unlockLevels;
		map.unlockLevelsTimerText = Text(map.unlockLevelsWindow, "unlockLevelsTimerText");
		map.unlockLevelsTreesAmount = Text(map.unlockLevelsWindow, "unlockLevelsTreesAmount");
		map.comingSoonWindow = ConfirmWindow("comingSoonWindow", "comingSoonClose");
		prefabs.mapBackButton = Button(gui, "mapBack", buttonTypes.mainMenu, 25).transform;
		prefabs.mapSettingsButton = Button(gui, "mapSettings", buttonTypes.settings, 25).transform;
		prefabs.mapScoreButton = Button(gui, "leaderboard", buttonTypes.score, 25).transform;
		prefabs.mapAchievementButton = Button(gui, "achievements", buttonTypes.aToggle, 25).transform;
		// While endless is locked its button shows the endless window instead.
		ButtonController endless = Button(gui, "endless", buttonTypes.endless, 25);
		endless.window = ConfirmWindow("endlessWindow", "endlessWindowClose");
		prefabs.mapEndlessButton = endless.transform;
		prefabs.mapShopButton = Button(gui, "shop", buttonTypes.sToggle, 25).transform;
		prefabs.dailyWindowButton = Button(gui, "daily", buttonTypes.dailyWindowToggle, 25).transform;
		prefabs.inviteFriendsButton = Button(gui, "inviteFriends", buttonTypes.inviteFriendToggle, 25).transform;
		prefabs.mapUpgradeButton = Button(gui, "upgrades", buttonTypes.upgradeWindow, 25);
		prefabs.buyUnlockMapButton = Button(gui, "unlockMap", buttonTypes.unlockMap, 25);
		prefabs.buyUnlockMapButton.objectType = (objectTypes)65;
		prefabs.buyUnlockMapWinterButton = Button(gui, "unlockMapWinter", buttonTypes.unlockMapWinter, 25);
		prefabs.buyUnlockMapWinterButton.objectType = (objectTypes)96;
		prefabs.tutorialContinue = Button(gui, "tutorialContinue", buttonTypes.tutorialContinue, 25);
		prefabs.tutorialRestart = Button(gui, "tutorialRestart", buttonTypes.tutorialRestart, 25);
		// Hidden on layer 1 until ShowTutorialButton puts them on the button layer.
		GameManager.SetLayer(prefabs.tutorialContinue.transform, 1);
		GameManager.SetLayer(prefabs.tutorialRestart.transform, 1);
		prefabs.facebookSignIn = Button(gui, "facebookSignIn", buttonTypes.facebookSignIn, 25);
		foreach (string amount in new[] { "mapTreeAmount", "mapLeafAmount", "mapAcornAmount" })
			typeof(PrefabManager).GetField(amount).SetValue(prefabs, Child(Child(gui, amount + "Bar"), amount).gameObject.AddComponent<TextMesh>());
		prefabs.settingsWindow = SmallWindow("settingsWindow");
		Button(prefabs.settingsWindow, "settingsWindowClose", buttonTypes.settingsWindowClose, 26);
		// The pop-up waits above the screen until PopUpShow moves it down; PopUpShow gives its buttons what they do.
		Transform popUp = Child(gui, "popUp");
		popUp.position = new Vector3(0, 22, -2);
		prefabs.popUpButton = Button(popUp, "popUpButton", buttonTypes.PopUpAction, 26);
		prefabs.popUpCloseButton = Button(popUp, "popUpCloseButton", buttonTypes.PopUpClose, 26);
		prefabs.popUpFeedback = Button(popUp, "popUpFeedback", buttonTypes.PopUpAction, 26);
		prefabs.popUpFeedback.gameObject.SetActive(false);
		// The rate window: five stars, then Yes or No once a star is touched.
		Transform rate = ConfirmWindow("rateWindow", "rateYes", "rateNo");
		prefabs.rateSubmitYes = rate.Find("rateYes");
		prefabs.rateSubmitNo = rate.Find("rateNo");
		prefabs.rateSubmitYes.gameObject.SetActive(false);
		prefabs.rateSubmitNo.gameObject.SetActive(false);
		prefabs.rateText = Child(rate, "rateText").gameObject.AddComponent<TextMesh>();
		prefabs.rateStars = Buttons(Child(rate, "rateStars"), "rateStar", buttonTypes.rateStar, 5, 1).Select(b => b.transform).ToArray();
		prefabs.upgradeWindow = Window("upgradeWindow", "upgradeDone", "upgradeReset");
		Buttons(prefabs.upgradeWindow, "upgradeTab", buttonTypes.upgradeTab, 2, 25);
		// The details of the chosen unit or action, hidden on layer 1 until one is chosen.
		Transform details = Child(prefabs.upgradeWindow, "Details");
		Button(details, "upgrade", buttonTypes.upgrade, 25);
		Button(details, "upgradeUnitBuy", buttonTypes.upgradeUnitBuy, 25);
		GameManager.SetLayer(details, 1);
		prefabs.upgradeWindow.Find("upgradeReset").GetComponent<ButtonController>().window = ConfirmWindow("upgradeResetWindow", "upgradeResetConfirm", "upgradeResetCancel");
		prefabs.sWindow = Window("sWindow", "sToggle");
		Buttons(prefabs.sWindow, "sTab", buttonTypes.sTab, 5, 25);
		prefabs.windowBuyAcorn = Button(gui, "windowBuyAcorn", buttonTypes.windowBuyAcorn, 25);
		Button(gui, "inventory", buttonTypes.inventoryToggle, 25);
		// The purchase's confirm, failed and wait windows.
		SConfirmWindow();
		ConfirmWindow("SFailedWindow", "sFailedRetry", "sFailedCancel");
		prefabs.sWaitText = Text(ConfirmWindow("sWaitWindow", "sWaitCancel"), "sWaitText");
		ConsumeManager consume = Get<ConsumeManager>();
		consume.window = ConfirmWindow("consumeWindow", "consumeWindowClose");
		consume.consumeText = Text(consume.window, "consumeText");

		AchieveManager achievements = Get<AchieveManager>();
		achievements.window = Window("achievementWindow", "aToggle", "achievement");
		achievements.itemContainer = Child(achievements.window, "items");
		// Its copies are made where it stands: in the window, off screen until the window opens.
		achievements.aItem = Button(hidden, "aItem", buttonTypes.aItem, 28);
		achievements.aItem.transform.position = achievements.window.position;
		achievements.tabs = Buttons(achievements.window, "aTab", buttonTypes.aTab, 3, 25);
		achievements.detailText = Text(achievements.window, "detailText");
		achievements.acceptButton = Button(achievements.window, "aAccept", buttonTypes.aAccept, 25);
		achievements.doubleButton = Button(achievements.window, "aDouble", buttonTypes.doubleFree, 25);

		DailyRewardManager daily = Get<DailyRewardManager>();
		daily.window = Window("dailyWindow", "dailyWindowToggle");
		daily.dayItems = Buttons(daily.window, "dailyItem", buttonTypes.dailyItem, 7, 25);
		daily.acceptButton = Button(daily.window, "dailyAccept", buttonTypes.dailyAccept, 25);
		daily.doubleButton = Button(daily.window, "dailyDouble", buttonTypes.doubleFree, 25);

		GalleryManager gallery = Get<GalleryManager>();
		gallery.galleryButton = Button(gui, "gallery", buttonTypes.galleryToggle, 25).transform;
		gallery.window = Window("galleryWindow", "galleryToggle", "galleryToggleSpecial");
		gallery.itemContainer = Child(gallery.window, "items");
		gallery.galleryItem = Button(hidden, "galleryItem", buttonTypes.galleryItem, 28);
		gallery.tabs = Buttons(gallery.window, "galleryTab", buttonTypes.galleryTab, 2, 25);
		gallery.detailTitle = Text(gallery.window, "detailTitle");
		gallery.detailText = Text(gallery.window, "detailText");

		InviteFriends invite = Get<InviteFriends>();
		invite.window = Window("inviteWindow");
		// The friends list drags by the items' parent.
		invite.itemContainer = Child(Child(invite.window, "list"), "items");
		invite.closeButton = Button(invite.window, "inviteFriendClose", buttonTypes.inviteFriendToggle, 25);
		invite.inviteButton = Button(invite.window, "inviteFriendInvite", buttonTypes.inviteFriendInvite, 25);
		invite.selectAllButton = Button(invite.window, "inviteFriendSelectAll", buttonTypes.inviteFriendSelectAll, 25);
		invite.inviteItem = Button(hidden, "inviteFriendSelect", buttonTypes.inviteFriendSelect, 28);
		invite.rewardAmountText = Text(invite.window, "rewardAmountText");
		invite.selectedFriendsAmountText = Text(invite.window, "selectedFriendsAmountText");
		invite.retrieveFriendsText = Text(invite.window, "retrieveFriendsText");
		invite.rewardWindow = ConfirmWindow("inviteRewardWindow", "inviteFriendRewardClose", "inviteFriendRewardAccept");
		invite.rewardWindowClose = invite.rewardWindow.Find("inviteFriendRewardClose").GetComponent<ButtonController>();
		invite.rewardWindowAccept = invite.rewardWindow.Find("inviteFriendRewardAccept").GetComponent<ButtonController>();
		// Retry sends the invites again.
		invite.rewardWindowRetry = Button(invite.rewardWindow, "inviteFriendRetry", buttonTypes.inviteFriendInvite, 1);
		invite.rewardWindowText = Text(invite.rewardWindow, "rewardWindowText");
		invite.rewardWindowsRewardDisplay = Child(invite.rewardWindow, "rewardDisplay");
		invite.rewardWindowAmountText = Text(invite.rewardWindowsRewardDisplay, "rewardWindowAmountText");

		// The window that waits for the Facebook login.
		Transform login = ConfirmWindow("facebookLoginWindow", "facebookLoginCancel");
		prefabs.facebookLoginWindowText = Text(login, "facebookLoginWindowText");
		prefabs.facebookLoginWindowCancel = login.Find("facebookLoginCancel");
		prefabs.facebookLoginWindowReward = Child(login, "facebookLoginWindowReward");
		Shops();
	}

	// The acorn shop sells the store's acorn packs, the leaf shop the leaf packs bought with acorns; both on layer 26.
	static void Shops()
	{
		foreach ((objectTypes currency, objectTypes first, buttonTypes type) in new[] { (objectTypes.acorn, objectTypes.acorn200, buttonTypes.sItemCurrency), (objectTypes.leaf, objectTypes.leaf250, buttonTypes.sItem) })
		{
			ShopController shop = Root(currency + "Shop", typeof(ShopController)).GetComponent<ShopController>();
			shop.objectType = currency;
			shop.window = Window(currency + "ShopWindow");
			Button(shop.window, currency + "ShopClose", buttonTypes.shopCurrencyWindow, 26).objectType = currency;
			shop.freeButton = Button(shop.window, currency + "Free", buttonTypes.showAd, 26);
			shop.shopButtons = Enumerable.Range((int)first, 6).Select(id =>
			{
				ButtonController b = Button(shop.window, ((objectTypes)id).ToString(), type, 26);
				b.objectType = (objectTypes)id;
				return b;
			}).ToArray();
			if (currency == objectTypes.acorn) prefabs.windowBuyAcornCancel = Button(shop.window, "windowBuyAcornCancel", buttonTypes.windowBuyAcornCancel, 26);
		}
	}

	// Three face-down cards; the chosen one's prize is won, and may be doubled by an ad or with acorns.
	static void LuckyDrawScene()
	{
		Menu(typeof(LuckyDraw));
		LuckyDraw draw = Get<LuckyDraw>();
		draw.cards = Buttons(gui, "card", buttonTypes.cardChoose, 3, 25);
		draw.acceptButton = Button(gui, "luckyDrawAccept", buttonTypes.luckyDrawAccept, 25);
		draw.doubleFreeButton = Button(gui, "doubleFree", buttonTypes.doubleFree, 25);
		draw.doublePayButton = Button(gui, "doublePay", buttonTypes.doublePay, 25);
	}

	static ButtonController[] Buttons(Transform parent, string name, buttonTypes type, int count, int layer) =>
		Enumerable.Range(0, count).Select(i => { ButtonController b = Button(parent, name + i, type, layer); b.index = i; return b; }).ToArray();

	static void Level()
	{
		Menu(typeof(PreShowManager));
		prefabs.finalWave = Child(Child(Child(gui, "waveBar"), "waves"), "finalWave").gameObject.AddComponent<Animation>();
		prefabs.pauseWindow = Child(gui, "pauseWindow");
		prefabs.pauseWindow.position = new Vector3(0, 0, -50);
		foreach (buttonTypes t in new[] { buttonTypes.unPause, buttonTypes.pauseMapMenu, buttonTypes.pauseRestart, buttonTypes.musicToggle, buttonTypes.sfxToggle, buttonTypes.swipeToggle })
			Button(prefabs.pauseWindow, t.ToString(), t, 26);
		prefabs.pauseWindow.gameObject.SetActive(false);
		prefabs.gameOverWindow = ConfirmWindow("gameOverWindow");
		SConfirmWindow();
		Shops();
		prefabs.unlockWindow = Window("unlockWindow", "levelContinue");
		prefabs.unlockWindow.SetParent(hidden);
		// The cages of the animals and items a level can unlock, touched through the level camera.
		PreShowManager preShow = Get<PreShowManager>();
		// The factory levels' two factories, each with the three cracks that SurvivalUnlock shows, under one parent; hidden on layer 1 until then.
		Func<string, Renderer[]> cracks = name =>
		{
			Transform parent = Child(preShow.transform, name);
			Renderer[] renderers = Enumerable.Range(0, 3).Select(i => (Renderer)Child(parent, "crack" + i).gameObject.AddComponent<MeshRenderer>()).ToArray();
			GameManager.SetLayer(parent, 1);
			return renderers;
		};
		preShow.factory1Cracks = cracks("factory1Cracks");
		preShow.factory2Cracks = cracks("factory2Cracks");
		preShow.unlockButtons = DataManager.unitList.Concat(DataManager.actionList).Concat(DataManager.inventoryList).Select(id =>
		{
			ButtonController b = Button(preShow.transform, "unlock" + (objectTypes)id, buttonTypes.unlockObject, 0);
			b.transform.position = new Vector3(b.transform.position.x, 20, -10);
			b.objectType = (objectTypes)id;
			return b;
		}).ToArray();
		// The power-ups chosen with the units (hidden once the level starts), and the melon and mushroom used in it.
		foreach (int id in DataManager.inventoryList)
			Button(gui, ((objectTypes)id).ToString(), id == (int)objectTypes.inventoryMelon || id == (int)objectTypes.inventoryMushroom ? buttonTypes.consumeItem : buttonTypes.powerUpSelect, 25).objectType = (objectTypes)id;
	}

	// A window that ToggleWindow opens by moving it to y 0; closed it stands at 500, 500.
	static Transform Window(string name, params string[] buttons)
	{
		Transform t = Child(gui, name);
		t.position = new Vector3(500, 500, -50);
		foreach (string b in buttons) Button(t, b, Enum.Parse<buttonTypes>(b), 25);
		return t;
	}

	// A purchase's confirm window: Buy or BuyAcorn shows as the acorns allow.
	static void SConfirmWindow()
	{
		Transform confirm = ConfirmWindow("SConfirmWindow", "sConfirmCancel");
		Button(Child(confirm, "Buy"), "sConfirmBuy", buttonTypes.sConfirmBuy, 1);
		Button(Child(confirm, "BuyAcorn"), "sConfirmBuyAcorn", buttonTypes.sConfirmBuyAcorn, 1);
	}

	// A text on its parent's layer.
	static TextMesh Text(Transform parent, string name)
	{
		Transform t = Child(parent, name);
		t.gameObject.layer = parent.gameObject.layer;
		return t.gameObject.AddComponent<TextMesh>();
	}

	static Transform Child(Transform parent, string name)
	{
		Transform t = new GameObject(name).transform;
		t.SetParent(parent, false);
		return t;
	}

	static T Get<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>()[0];

	static int cell;

	// Buttons get a cell each on a grid in front of the GUI camera, so a touch at one finds that button. The grid stands above
	// the screen's band, where the map's level buttons and the lists' copies are; its cells are three apart, so a button that
	// GuiSize moves sideways (by about 2.3) covers no other.
	static ButtonController Button(Transform parent, string name, buttonTypes type, int layer)
	{
		Transform t = Child(parent, name);
		t.gameObject.layer = layer;
		t.gameObject.AddComponent<BoxCollider>();
		t.position = new Vector3(parent.position.x - 25.5f + cell % 18 * 3, parent.position.y + 10 + cell / 18 % 8 * 2, parent.position.z + 10 + (cell++ / 144));
		ButtonController b = t.gameObject.AddComponent<ButtonController>();
		b.buttonType = type;
		return b;
	}

	// GuiSize moves the main menu's bars to z 0 and their buttons sideways: these stand in a column right of the grid.
	static Transform BarButton(Transform bar, string name, buttonTypes type, float y)
	{
		Transform t = Button(bar, name, type, 25).transform;
		t.localPosition = new Vector3(20, y, 0);
		return t;
	}

	// A window that ToggleSmallWindow opens: off screen (y 10 or more) until then.
	static Transform SmallWindow(string name)
	{
		Transform t = Child(gui, name);
		Animation animation = t.gameObject.AddComponent<Animation>();
		foreach (string clip in new[] { "SmallWindowShow", "SmallWindowHide" }) animation.AddClip(new AnimationClip { name = clip, length = 0.2f }, clip);
		t.gameObject.AddComponent<SmallWindowClips>();
		t.position = new Vector3(0, 40, -50);
		return t;
	}

	// The small windows' show and hide clips have no art here: they move the window on and off screen.
	class SmallWindowClips : MonoBehaviour
	{
		void LateUpdate()
		{
			Animation animation = GetComponent<Animation>();
			if (animation.IsPlaying("SmallWindowShow")) transform.position = new Vector3(0, 0, -50);
			else if (animation.IsPlaying("SmallWindowHide")) transform.position = new Vector3(0, 40, -50);
		}
	}

	// A window that ToggleConfirmWindow shows by moving it from layer 1 to a button layer.
	static Transform ConfirmWindow(string name, params string[] buttons)
	{
		Transform t = Child(gui, name);
		t.position = new Vector3(0, 0, -60);
		foreach (string b in buttons) Button(t, b, Enum.Parse<buttonTypes>(b), 1).window = t;
		GameManager.SetLayer(t, 1);
		return t;
	}

	// The intro movie has no art here: it ends at once and hands on to the Loader, as the player does.
	class Movie : MonoBehaviour
	{
		void Start() { UnityEngine.SceneManagement.SceneManager.LoadScene("Loader"); }
	}

	public static bool Command(string line)
	{
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "quit":
				return false;
			case "wait":
				EngineHost.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "key":
				EngineHost.Key(arg == "escape" ? KeyCode.Escape : Enum.Parse<KeyCode>(arg, true));
				EngineHost.Run(0.1f);
				break;
			case "tap":
				Tap(arg);
				break;
			case "drag":
				string[] d = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				Func<int, float> number = i => float.Parse(d[i], System.Globalization.CultureInfo.InvariantCulture);
				Tap(d[0], new Vector2(number(1), number(2)), number(3));
				break;
			case "show":
				Console.WriteLine(Show());
				break;
			case "fb":
				string[] fb = arg.Split(' ', 2);
				if (fb[0] == "login") FB.StandIn.LogIn(fb[1]);
				else if (fb[0] == "friend") FB.StandIn.AddFriend(fb[1]);
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
		return true;
	}

	// A button is found by its name, or by its button type and level or index (levelSelect1, saveSlot2); a pickup by its kind (banana).
	static Collider Button(string name) => UnityEngine.Object.FindObjectsOfType<Collider>()
		.Where(c => c.enabled && (c.gameObject.name == name || c.gameObject.layer == 12 && c.gameObject.name == name + "(Clone)" && InLevelView(c) || GuiManager.instance != null && GuiManager.instance.buttonList.TryGetValue(c.transform, out ButtonController b)
			&& Name(b) == name))
		.OrderByDescending(TakesTouches)
		.FirstOrDefault();

	// A copy is named by its button type and level, or the index its list gives it.
	static string Name(ButtonController b) => b.buttonType + (b.buttonLevel != 0 ? b.buttonLevel : b.buttonType == buttonTypes.inviteFriendSelect ? b.inviteIndex : b.index).ToString();

	// A pickup (on the collect layer, 12) can be touched while the level camera shows it.
	static bool InLevelView(Collider c)
	{
		Vector3 v = CameraController.instance.thisCamera.WorldToViewportPoint(c.bounds.center);
		return v.x > 0 && v.x < 1 && v.y > 0 && v.y < 1;
	}

	// The buttons that take a touch now: the button layer's, and the dragged lists' on the s layer.
	static bool TakesTouches(Component c) => GuiManager.instance != null && (c.gameObject.layer == GuiManager.instance.buttonLayer || c.gameObject.layer == GuiManager.instance.sLayer) && OnScreen(c);

	// The screen and the grid of cells above it; the pop-up's cells, waiting higher up, are not.
	static bool OnScreen(Component c)
	{
		Vector3 v = GuiManager.instance.touchCamera.WorldToViewportPoint(c.transform.position);
		return v.x > -1 && v.x < 2 && v.y > -1 && v.y < 3;
	}

	// A tap, or with an offset (in screen pixels) and a time a drag: pressed on NAME, the pointer moved and held, then let go.
	public static bool Tap(string name, Vector2 offset = default, float seconds = 0)
	{
		Collider button = Button(name);
		if (button == null || GuiManager.instance == null)
		{
			Console.WriteLine("no button " + name);
			return false;
		}
		Camera camera = button.gameObject.layer == 12 ? CameraController.instance.thisCamera : GuiManager.instance.touchCamera;
		EngineHost.Tap(camera.WorldToScreenPoint(button.bounds.center), offset, seconds);
		EngineHost.Run(seconds + 0.2f);
		return true;
	}

	public static string Show()
	{
		StringWriter s = new StringWriter();
		s.WriteLine("scene " + EngineHost.CurrentScene);
		foreach (ButtonController b in UnityEngine.Object.FindObjectsOfType<ButtonController>().Where(TakesTouches))
			s.WriteLine("button " + (b.name.EndsWith("(Clone)") ? Name(b) : b.name));
		// Layer 1 holds what is hidden.
		foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(t => !string.IsNullOrEmpty(t.text) && t.gameObject.layer != 1 && OnScreen(t)))
			s.WriteLine("text " + t.gameObject.name + ": " + t.text.Replace("\n", " "));
		return s.ToString();
	}
}
