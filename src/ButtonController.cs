/*
 * Turns presses on the game's 3D GUI buttons into game actions. Each button registers itself in
 * GuiManager's buttonList under its transform. OnPress and UnPress swap the highlight material.
 * OnRelease runs any attached procedure, then uses buttonType to call the managers for windows,
 * scenes, shops, social features and level play. Private helpers spend food on spawning, spend
 * leaves on upgrades, use up inventory items and flip saved settings, and the internal methods
 * redraw a button's own meshes and text. The static selected field carries a chosen button from
 * one press to a later confirming press.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class ButtonController : MonoBehaviour
{
	/// <summary>
	/// Picks the OnRelease branch, and whether OnPress and UnPress change material at all (only
	/// types listed in GuiManager.buttonUseHighlight).
	/// </summary>
	public buttonTypes buttonType;
	/// <summary>
	/// Cast to int, this is the unit, action, item or store id the button stands for; the helpers
	/// find its data by its position in DataManager's lists.
	/// </summary>
	public objectTypes objectType;
	/// <summary>
	/// The level that levelSelect and the tutorial buttons play; -1 on a levelSelect button
	/// switches map instead.
	/// </summary>
	public int buttonLevel;
	// Slot, tab or star number of the button.
	public int index;
	internal int inviteIndex;
	/// <summary>
	/// Food that Spawn subtracts; a press with less food than this does nothing.
	/// </summary>
	public int unitCost;
	/// <summary>
	/// Cooldown in seconds that Spawn starts after each spawn; ChangeTimer replaces it.
	/// </summary>
	public float refreshTime;
	/// <summary>
	/// Amount owned, shown by TogglePowerUp; at 0 the power-up can be deselected but not selected.
	/// </summary>
	public int powerUpAmount;
	public bool buttonActive = true;
	// The window the button opens or closes; windowBuyAcorn(Cancel) get the open window from ToggleWindow.
	public Transform window;
	public UnitController preShowUnit;
	public Transform levelButton;
	/// <summary>
	/// Runs at the start of every OnRelease, before and regardless of the type's own action.
	/// </summary>
	internal Procedure onReleaseProcedure;

	internal Transform thisTransform;
	internal BoxCollider thisCollider;
	public Animation thisAnimation;
	public Transform thisMesh, thisMesh2, thisMesh3, thisMesh5;
	public Renderer thisMeshRenderer;
	public TextMesh textMesh;
	public Renderer textMeshRenderer, textMesh3Renderer;
	public TextMesh sp;

	/// <summary>
	/// levelSelect tells a locked level by thisMeshRenderer being the same renderer as
	/// levelButtonLock.
	/// </summary>
	public Renderer levelButtonAnchor, levelButtonLock, levelButtonAnimal, levelButtonItem, levelButtonTutorial, levelButtonTutorialDone, levelButtonNew, levelButtonDone;
	public Transform levelButtonTrees, levelButtonTree1, levelButtonTree2, levelButtonTree3;
	public ParticleSystem levelButtonParticle;

	// The save slot to delete, or the unit or action the upgrade details show.
	static ButtonController selected;
	/// <summary>
	/// Time.time from which Spawn may run again; it starts at 0, so the first spawn is never held
	/// back by it.
	/// </summary>
	float readyTime;

	void Awake()
	{
		thisTransform = transform;
		thisCollider = GetComponent<BoxCollider>();
		if (GuiManager.instance != null) GuiManager.instance.buttonList[thisTransform] = this;
	}

	// A scene's buttons may wake before its GuiManager.
	void Start()
	{
		if (GuiManager.instance != null) GuiManager.instance.buttonList[thisTransform] = this;
	}

	/// <summary>
	/// A cameraMove button hands itself to CameraController on press, not on release.
	/// </summary>
	internal void OnPress()
	{
		if (GameManager.IntArrayContains(GuiManager.buttonUseHighlight, (int)buttonType)) SetMaterial(PrefabManager.instance.guiMaterialHighlight);
		if (buttonType == buttonTypes.cameraMove) CameraController.instance.CameraMove(this);
	}

	internal void UnPress()
	{
		// Restores the normal material only for the same highlighted types OnPress changed.
		if (GameManager.IntArrayContains(GuiManager.buttonUseHighlight, (int)buttonType)) SetMaterial(PrefabManager.instance.guiMaterial);
	}

	// Only the level's touch loop releases without the click sound.
	internal void OnRelease(bool click = false)
	{
		if (click) AudioManager.instance.PlayCollection(audioTypes.click);
		// The procedure runs even for button types the switch below does not handle.
		if (onReleaseProcedure != null) onReleaseProcedure();

		GuiManager gui = GuiManager.instance;
		// The int id is shared by the power-up, upgrade and store branches.
		int type = (int)objectType;

		switch (buttonType)
		{
			case buttonTypes.unitSelect:
			case buttonTypes.unitDeSelect:
			case buttonTypes.actionSelect:
			case buttonTypes.actionDeSelect:
				gui.ToggleSelect(this);
				break;
			case buttonTypes.selectContinue:
				// The button marks itself inactive, then power-ups, average upgrade level and car
				// damage are set from the selection before LevelUI starts.
				buttonActive = false;
				TrackManager.TrackUnitAndActionSelect();
				GameManager.instance.SetpowerUps();
				GameManager.instance.SetAvarageUpgradeLevel();
				GameManager.instance.SetCarDotDmg();
				gui.StartCoroutine(gui.LevelUI());
				break;
			case buttonTypes.selectBack:
				gui.SelectWindowBack();
				break;
			case buttonTypes.unit:
			case buttonTypes.action:
				Spawn();
				break;
			case buttonTypes.foodButton:
				UpgradeFood();
				break;
			case buttonTypes.consumeItem:
				Consume();
				break;
			case buttonTypes.inventoryItem:
			case buttonTypes.powerUpSelect:
				// A selected type is always removed; an unselected one is added only while
				// powerUpAmount is above zero; TogglePowerUp then redraws the count and mark.
				if (GameManager.instance.selectedPowerUps.Contains(type)) GameManager.instance.selectedPowerUps.Remove(type);
				else if (powerUpAmount > 0) GameManager.instance.selectedPowerUps.Add(type);
				TogglePowerUp();
				break;
			case buttonTypes.pause:
				gui.TogglePauseWindow(true);
				break;
			case buttonTypes.unPause:
				gui.TogglePauseWindow(false);
				break;
			case buttonTypes.pauseMapMenu:
			case buttonTypes.quit:
				gui.QuitButton();
				break;
			case buttonTypes.cancelQuit:
				gui.ToggleQuitWindow(false);
				break;
			case buttonTypes.pauseRestart:
			case buttonTypes.levelRetry:
				// Time.timeScale is global and survives scene loads, and a restart can come from
				// the pause window, so it goes back to 1 before the reload.
				Time.timeScale = 1;
				LoadScene("Level");
				break;
			case buttonTypes.victoryButton:
			case buttonTypes.levelContinue:
				// Inside a level with an unlock pending, the unlock is shown first; otherwise, and
				// from any other scene, the map menu loads.
				if (gui.showUnlock && GameManager.instance.gameScene == gameScenes.level) PreShowManager.instance.StartCoroutine(PreShowManager.instance.ShowUnlockObject());
				else LoadScene("MapMenu");
				break;
			case buttonTypes.victoryShowUnlock:
				PreShowManager.instance.StartCoroutine(PreShowManager.instance.ShowUnlockObject());
				break;
			case buttonTypes.unlockObject:
				buttonActive = false;
				PreShowManager.instance.StartCoroutine(PreShowManager.instance.UnlockObject());
				break;
			case buttonTypes.gameOverSkip:
				gui.skipAwardDisplay = true;
				break;
			case buttonTypes.toolTipStart:
			case buttonTypes.toolTipContinue:
			case buttonTypes.toolTipNext:
			case buttonTypes.continueInventoryTooltip:
			case buttonTypes.powerupNext:
				gui.HideTooltip();
				break;

			case buttonTypes.play:
			case buttonTypes.saveWindowClose:
				gui.StartCoroutine(gui.ToggleSmallWindow(PrefabManager.instance.saveSlotWindow));
				break;
			case buttonTypes.saveSlot:
				gui.StartCoroutine(gui.SetSaveSlot(index));
				break;
			case buttonTypes.deleteSaveSlot:
				// The slot button stores itself so the later Yes press knows which slot's index to
				// delete.
				selected = this;
				gui.ToggleConfirmWindow(window, true, 27);
				break;
			case buttonTypes.upgradeReset:
				gui.ToggleConfirmWindow(window, true, 27);
				break;
			case buttonTypes.deleteSaveSlotYes:
			case buttonTypes.saveSlotConfirmDelete:
				// Deletes the slot stored in selected by deleteSaveSlot, not this button's own
				// index.
				DataManager.instance.DeleteSaveSlot(selected.index);
				gui.ToggleConfirmWindow(window);
				break;
			case buttonTypes.deleteSaveSlotNo:
			case buttonTypes.saveSlotConfirmCancel:
			case buttonTypes.upgradeResetCancel:
			case buttonTypes.endlessWindowClose:
			case buttonTypes.downloadGameClose:
				gui.ToggleConfirmWindow(window);
				break;
			case buttonTypes.mainMenu:
				// In the map menu the back transition runs; from other scenes the MainMenu scene
				// is loaded.
				if (GameManager.instance.gameScene == gameScenes.mapMenu) gui.StartCoroutine(gui.MapMenuBack());
				else LoadScene("MainMenu");
				break;
			case buttonTypes.watchIntroMovie:
				GameManager.instance.StartCoroutine(GameManager.instance.PlayIntroMovie());
				break;
			case buttonTypes.movieSkip:
				// Loads Loader straight through SceneManager rather than through
				// GameManager.LoadScene like the other scene changes.
				SceneManager.LoadScene("Loader");
				break;
			case buttonTypes.creditsToggle:
				// The credits' active state decides whether this press hides or shows them.
				gui.StartCoroutine(PrefabManager.instance.credits.gameObject.activeSelf ? gui.HideCredits() : gui.ShowCredits());
				break;

			case buttonTypes.settings:
			case buttonTypes.settingsWindowClose:
				gui.StartCoroutine(gui.ToggleSmallWindow(PrefabManager.instance.settingsWindow));
				break;
			case buttonTypes.musicToggle:
				AudioManager.instance.MusicToggle();
				// Music and sfx flip in AudioManager; SaveToggle then flips this button's mark and
				// saves the settings.
				SaveToggle();
				break;
			case buttonTypes.sfxToggle:
				AudioManager.instance.SfxToggle();
				SaveToggle();
				break;
			case buttonTypes.swipeToggle:
				// FlipSetting returns the new 0/1 value, and swipe control is on when it is 1.
				DataManager.swipeControl = FlipSetting("swipe") == 1;
				break;
			case buttonTypes.analyticsToggle:
				FlipSetting("analytics");
				break;
			case buttonTypes.facebookToggle:
				// Login starts only when the setting turns on; turning it off just saves.
				if (FlipSetting("facebook") == 1) ScoreManager.instance.CallFBLogin();
				break;
			case buttonTypes.gamecenterToggle:
				if (FlipSetting("gamecenter") == 1) ScoreManager.instance.GameCenterInit();
				break;
			case buttonTypes.zalneliaWebsite:
				GameManager.GoToWebPage(string.Empty);
				break;
			case buttonTypes.eulaWebsite:
				GameManager.GoToWebPage("eula");
				break;
			case buttonTypes.privacyWebsite:
				GameManager.GoToWebPage("privacy");
				break;
			case buttonTypes.downloadGameItunes:
			case buttonTypes.downloadGameGoogle:
			case buttonTypes.downloadGameFacebook:
				GameManager.GoToWebPage("games");
				gui.ToggleConfirmWindow(window);
				break;
			case buttonTypes.mailFeedback:
				Application.OpenURL(DataManager.feedbackUrl);
				break;
			case buttonTypes.newVersion:
				Application.OpenURL(DataManager.reviewURL);
				gui.PopUpHide(3);
				break;
			case buttonTypes.rateStar:
				// index counts stars from 0, so the third star tracks a rating of 3.
				TrackManager.Track(trackEventNames.rate, index + 1);
				gui.RateWindowSubmit();
				break;
			case buttonTypes.rateYes:
				Application.OpenURL(DataManager.feedbackUrl);
				gui.HideRateWindow();
				break;
			case buttonTypes.rateNo:
				gui.HideRateWindow();
				break;

			case buttonTypes.facebook:
				GameManager.instance.Facebook();
				break;
			case buttonTypes.twitter:
				GameManager.instance.Twitter();
				break;
			case buttonTypes.score:
				ScoreManager.instance.OpenScore();
				break;
			case buttonTypes.leaderboardToggle:
				ScoreManager.instance.DisplayLeaderboard();
				break;
			case buttonTypes.achievement:
				ScoreManager.instance.OpenAchievement();
				break;
			case buttonTypes.googlePlayConnect:
				ScoreManager.instance.GoogleLogin();
				break;
			case buttonTypes.amazonConnect:
				ScoreManager.instance.AmazonInit();
				break;
			case buttonTypes.facebookSignIn:
				// Inactive and spinning while the login runs; the coroutine is started by name
				// because StopCoroutine with a string only stops coroutines started that way.
				buttonActive = false;
				StartCoroutine("FacebookConnectAnim");
				ScoreManager.instance.showFacebookLoginWindow = true;
				ScoreManager.instance.CallFBLogin();
				break;
			case buttonTypes.facebookQuestionNo:
				// Answering no stores facebookQuestion as 1 and saves it before hiding the pop-up.
				DataManager.settings["facebookQuestion"] = 1;
				DataManager.instance.SaveSettings();
				gui.PopUpHide(0);
				break;
			case buttonTypes.facebookLoginCancel:
				ScoreManager.instance.FacebookLoginCancel();
				break;
			case buttonTypes.facebookShare:
				ScoreManager.instance.FacebookShare();
				break;
			case buttonTypes.facebookBrag:
				ScoreManager.instance.FacebookBrag();
				break;
			case buttonTypes.twitterShare:
				ScoreManager.instance.TwitterShare();
				break;
			case buttonTypes.dailyFacebook:
				ScoreManager.instance.DBFacebookShare();
				break;
			case buttonTypes.dailyTwitter:
				ScoreManager.instance.DBTwitterShare();
				break;
			case buttonTypes.inviteFriendToggle:
				InviteFriends.instance.ToggleWindow();
				break;
			case buttonTypes.inviteFriendInvite:
				InviteFriends.instance.Invite();
				break;
			case buttonTypes.inviteFriendRewardClose:
				InviteFriends.instance.ToggleRewardWindow(false);
				break;
			case buttonTypes.inviteFriendRewardAccept:
				InviteFriends.instance.AcceptReward();
				break;
			case buttonTypes.inviteFriendSelect:
				InviteFriends.instance.ToggleFriend(this);
				break;
			case buttonTypes.inviteFriendSelectAll:
				InviteFriends.instance.SelectAll();
				break;

			case buttonTypes.levelSelect:
				// -1 switches the map, a locked button asks to unlock levels, and any other level
				// button plays its level.
				if (buttonLevel == -1) MapManager.instance.StartCoroutine(MapManager.instance.ChangeMap());
				else if (thisMeshRenderer == levelButtonLock) MapManager.instance.UnlockNewLevels(this);
				else PlayLevel(buttonLevel);
				break;
			case buttonTypes.tutorialContinue:
			case buttonTypes.tutorialRestart:
				PlayLevel(buttonLevel);
				break;
			case buttonTypes.endless:
				// The endless special unlock's stored level must be above 0 for endless (level 0)
				// to start; otherwise its window opens.
				if (DataManager.specialUnlockDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, specialUnlockTypes.endless)]["lv"] > 0) PlayLevel(0);
				else gui.ToggleConfirmWindow(window, true, 27);
				break;
			case buttonTypes.mapUnlockAskFriends:
				// The flag is set before the invite call so MapManager can tell the Facebook
				// result belongs to this unlock.
				MapManager.instance.facebookCallback = true;
				ScoreManager.instance.FacebookInviteFriendsUnlockLevels();
				break;
			case buttonTypes.mapUnlockLevelsClose:
				gui.ToggleConfirmWindow(MapManager.instance.unlockLevelsWindow, false, 1);
				break;
			case buttonTypes.comingSoonClose:
			case buttonTypes.levelsComingSoonClose:
				gui.ToggleConfirmWindow(MapManager.instance.comingSoonWindow, false, 1);
				break;
			case buttonTypes.mapDebug:
				GameManager.instance.MapDebug();
				break;
			case buttonTypes.mapNumbers:
				GameManager.instance.MapNumbers();
				break;

			case buttonTypes.upgradeWindow:
			case buttonTypes.upgradeDone:
				gui.StartCoroutine(gui.ToggleWindow(PrefabManager.instance.upgradeWindow));
				break;
			case buttonTypes.upgradeTab:
				gui.ToggleUpgradeTabs(index);
				break;
			case buttonTypes.upgradeSelect:
			case buttonTypes.upgradeLevelInfo:
				// Remembering this button lets the later upgrade and buy buttons act on the unit
				// or action shown in the details.
				selected = this;
				gui.ToggleUpgradeDetails(Kind(type), type, true);
				break;
			case buttonTypes.upgrade:
				// Uses the type of the button chosen in the details view, not this button's own
				// objectType.
				Upgrade((int)selected.objectType);
				break;
			case buttonTypes.upgradeUnitBuy:
				// Takes the chosen type onto itself, since the purchase call receives this button
				// as the item.
				objectType = selected.objectType;
				SManager.Ba(itemTypes.fUpgrade, (int)objectType, this);
				break;
			case buttonTypes.upgradeResetConfirm:
			case buttonTypes.upgradeResetBuy:
				UpgradeReset();
				gui.ToggleConfirmWindow(window);
				break;

			case buttonTypes.sToggle:
			case buttonTypes.inventoryToggle:
				gui.ToggleSWindow(Scat.i, -1, true, true);
				break;
			case buttonTypes.sTab:
				gui.ToggleSTabs(index);
				break;
			case buttonTypes.sItem:
				// Store items go to the store; the rest are bought with acorns once confirmed.
				if ((int)SManager.sData[GameManager.IndexOfInt(SManager.sList, type)]["curr"] == Curr.hard) SManager.B(type);
				else gui.ToggleSConfirmWindow(true, this, ItemKind(type), type, 0f);
				break;
			case buttonTypes.sConfirmBuy:
				gui.ToggleSConfirmWindow(false, null, 0, 0, 0f);
				// The purchase uses the kind, type and item the confirm window recorded when an
				// sItem opened it.
				SManager.Ba(gui.sConfirmKind, gui.sConfirmType, gui.sConfirmItem);
				break;
			case buttonTypes.sConfirmCancel:
			case buttonTypes.closeBuyItem:
				gui.ToggleSConfirmWindow(false, null, 0, 0, 0f);
				break;
			case buttonTypes.sConfirmBuyAcorn:
				gui.ToggleSConfirmWindow(false, null, 0, 0, 0f);
				// The confirm window closes first so the acorn shop opens in its place.
				gui.shopAcornWindow.ToggleWindow();
				break;
			case buttonTypes.buyFromOutsideShop:
			case buttonTypes.buySlot:
			case buttonTypes.unlockMap:
			case buttonTypes.unlockMapWinter:
			case buttonTypes.mapUnlockBuy:
				SManager.Ba(ItemKind(type), type, this);
				break;
			case buttonTypes.sItemCurrency:
				SManager.B(type);
				break;
			case buttonTypes.sWaitCancel:
				SManager.PCancelled();
				break;
			case buttonTypes.sFailedRetry:
				gui.ToggleSFailedWindow(false, null, false);
				// Hides the failure window, then retries the item that failed.
				SManager.B(gui.sFailedItem);
				break;
			case buttonTypes.sFailedCancel:
				gui.ToggleSFailedWindow(false, null, false);
				break;
			case buttonTypes.shopCurrencyWindow:
				(objectType == objectTypes.leaf ? gui.shopLeafWindow : gui.shopAcornWindow).ToggleWindow();
				break;
			case buttonTypes.windowBuyAcorn:
				gui.shopAcornWindow.ToggleWindow();
				break;
			case buttonTypes.windowBuyAcornCancel:
				// Checked first because ToggleWindow on a closed window would open it.
				if (gui.shopAcornWindow.windowOpen) gui.shopAcornWindow.ToggleWindow();
				break;
			case buttonTypes.consumeWindowClose:
				ConsumeManager.instance.CloseConsume();
				break;
			case buttonTypes.showAd:
			case buttonTypes.doubleFree:
				AdsManager.instance.ShowAdsForReward();
				break;
			case buttonTypes.showAdNo:
				AdsManager.instance.AdsContinue();
				gui.ToggleConfirmWindow(window);
				break;

			case buttonTypes.aToggle:
				AchieveManager.instance.ToggleWindow();
				break;
			case buttonTypes.aTab:
				AchieveManager.instance.ATab(this);
				break;
			case buttonTypes.aItem:
				AchieveManager.instance.AItem(this);
				break;
			case buttonTypes.aAccept:
			case buttonTypes.dailyAClaim:
				AchieveManager.instance.AAccept();
				break;
			case buttonTypes.dailyWindowToggle:
				DailyRewardManager.instance.ToggleWindow();
				break;
			case buttonTypes.dailyItem:
			case buttonTypes.dailyAccept:
				DailyRewardManager.instance.Accept();
				break;
			case buttonTypes.galleryToggle:
				GalleryManager.instance.ToggleWindow();
				break;
			case buttonTypes.galleryTab:
				GalleryManager.instance.GalleryTab(this);
				break;
			case buttonTypes.galleryItem:
				GalleryManager.instance.GalleryItem(this);
				break;
			case buttonTypes.galleryToggleSpecial:
				GalleryManager.instance.ToggleSpecial();
				break;
			case buttonTypes.cardChoose:
				LuckyDraw.instance.CardChoose(this);
				break;
			case buttonTypes.doublePay:
				LuckyDraw.instance.DoublePay();
				break;
			case buttonTypes.luckyDrawAccept:
				LuckyDraw.instance.LuckyDrawAccept();
				break;
		}
	}

	/// <summary>
	/// A missing renderer is skipped. sharedMaterial swaps the asset without making a per-renderer
	/// copy.
	/// </summary>
	void SetMaterial(Material material)
	{
		if (thisMeshRenderer != null) thisMeshRenderer.sharedMaterial = material;
	}

	void LoadScene(string scene)
	{
		// The load coroutine runs on GameManager's instance, not on this button.
		GameManager.instance.StartCoroutine(GameManager.instance.LoadScene(scene));
	}

	/// <summary>
	/// The static level number is set before MapManager's select coroutine starts.
	/// </summary>
	void PlayLevel(int level)
	{
		GameManager.level = level;
		MapManager.instance.StartCoroutine(MapManager.instance.MapLevelSelect(this));
	}

	// A unit walks in from the left; an action is dropped ahead of the player or thrown from it.
	void Spawn()
	{
		// With refreshTime 3 and a spawn at Time.time 10, presses before 13 do nothing; a unit
		// costing 50 also needs foodAmount of at least 50.
		if (Time.time < readyTime || GameManager.instance.foodAmount < unitCost) return;

		// Cooldown and food cost apply only after both checks pass.
		readyTime = Time.time + refreshTime;
		GuiManager.instance.UpdateFoodAmount(-unitCost);

		if (buttonType == buttonTypes.unit)
		{
			// Units are added without a position.
			GameManager.instance.AddObject((int)eKind.NPC, (int)objectType);
			return;
		}

		Transform player = PlayerController.instance.thisTransform;
		// AddObject's return value is the key of the new action in actionControllerTable.
		ActionController action = GameManager.instance.actionControllerTable[GameManager.instance.AddObject((int)eKind.Action, (int)objectType, player.position)];

		if (action.objectKind == objectKinds.actionDrop)
		{
			// Placed 1.5 ahead along the player's x direction and 5 up: player at x 4 with
			// moveDirection.x 1 drops it at x 5.5.
			action.thisTransform.position = new Vector3(player.position.x + PlayerController.instance.moveDirection.x * 1.5f, 5f, player.position.z);
			action.DropStart();
		}
		else if (action.objectKind == objectKinds.actionThrow) action.FlyStart();

		// These two actions also trigger their extra effect after the spawn.
		if (objectType == objectTypes.instantBanana) GameManager.instance.InstantBananaSpawn();
		else if (objectType == objectTypes.playerBig) PlayerController.instance.PlayerBig();
	}

	void UpgradeFood()
	{
		GameManager game = GameManager.instance;
		// foodLevel starts at 1, so level 2 reads foodUpgradeCost[1].
		int cost = game.foodUpgradeCost[game.foodLevel - 1];

		// Needs both a level below foodMaxLevel and enough food; otherwise the press does nothing.
		if (game.foodLevel < game.foodMaxLevel && game.foodAmount >= cost)
		{
			GuiManager.instance.UpdateFoodAmount(-cost);
			game.UpgradeFoodLevel();
		}
	}

	void Consume()
	{
		// The inventory entry is found at objectType's position in inventoryList and is changed in
		// place.
		Dictionary<string, int> item = DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, (int)objectType)];
		// An empty stack does nothing, so amounts never go below 0.
		if (item["amount"] == 0) return;

		item["amount"]--;
		// The button's count follows the stored amount before it is redrawn.
		powerUpAmount = item["amount"];
		TogglePowerUp();

		if (objectType == objectTypes.inventoryMelon)
		{
			// Melon and mushroom uses are counted before their effect runs.
			GameManager.instance.melonConsumed++;
			GameManager.instance.MelonEffect();
		}
		else if (objectType == objectTypes.inventoryMushroom)
		{
			GameManager.instance.mushroomConsumed++;
			GameManager.instance.MushroomEffect();
		}
	}

	void Upgrade(int type)
	{
		// type comes from the chosen button; the next level's price is checked against the leaves
		// on hand.
		int cost = DataManager.UpgradeCost(type);

		if (DataManager.leafAmount >= cost)
		{
			// On success the level rises by one and the cost joins leafAmountSpent before the
			// total is refreshed, saved, tracked and the details redrawn.
			Data(type)["lv"]++;
			DataManager.leafAmountSpent += cost;
			DataManager.instance.UpdateLeafAmount();
			DataManager.instance.SaveData();
			TrackManager.Track(trackEventNames.upgrade, cost, type);
			AudioManager.instance.PlayCollection(audioTypes.upgrade);
			GuiManager.instance.UpgradeUpdate(Kind(type), type);
		}
		else GuiManager.instance.shopLeafWindow.ToggleWindow();
	}

	// Every upgraded unit and action goes back to level 1 and the leaves spent on them return.
	void UpgradeReset()
	{
		// Only levels above 1 are lowered, so entries at 0 stay at 0.
		foreach (Dictionary<string, int> data in DataManager.unitDataList) if (data["lv"] > 1) data["lv"] = 1;
		foreach (Dictionary<string, int> data in DataManager.actionDataList) if (data["lv"] > 1) data["lv"] = 1;

		// The leaves come back by clearing leafAmountSpent before UpdateLeafAmount.
		DataManager.leafAmountSpent = 0;
		DataManager.instance.UpdateLeafAmount();
		DataManager.instance.SaveData();
		// The details view is redrawn only when some button was chosen before.
		if (selected != null) GuiManager.instance.UpgradeUpdate(Kind((int)selected.objectType), (int)selected.objectType);
	}

	static int Kind(int type)
	{
		// Returns 0 for ids in unitList and 8 for any other id; Data and the upgrade GUI calls
		// take it to tell units from actions.
		return GameManager.IntArrayContains(DataManager.unitList, type) ? 0 : 8;
	}

	static Dictionary<string, int> Data(int type)
	{
		// Any id that is not a unit is looked up in actionList.
		return Kind(type) == 0 ? DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, type)] : DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, type)];
	}

	static int ItemKind(int type)
	{
		// Checked in order: inventory ids are zalneliaItem, special unlock ids sUpgrade, and
		// everything else fUpgrade.
		if (GameManager.IntArrayContains(DataManager.inventoryList, type)) return itemTypes.zalneliaItem;
		return GameManager.IntArrayContains(DataManager.specialUnlockList, type) ? itemTypes.sUpgrade : itemTypes.fUpgrade;
	}

	int FlipSetting(string key)
	{
		// For 0/1 values, 1 minus the value flips it: 0 becomes 1 and 1 becomes 0.
		DataManager.settings[key] = 1 - DataManager.settings[key];
		SaveToggle();
		return DataManager.settings[key];
	}

	void SaveToggle()
	{
		// The mark flips before the save, and both happen on every toggle.
		SettingsButtonsToggle();
		DataManager.instance.SaveSettings();
	}

	internal void ActivateButton()
	{
		buttonActive = true;
		SetMaterial(PrefabManager.instance.guiMaterial);
	}

	internal void DeActivateButton()
	{
		buttonActive = false;
		// The greyscale material shows the inactive state.
		SetMaterial(PrefabManager.instance.guiMaterialGreyscale);
	}

	internal void ChangeTimer(int seconds)
	{
		// Only later spawns use the new time; a readyTime already set stays.
		refreshTime = seconds;
	}

	// thisMesh2 is the toggle's "off" mark.
	internal void SettingsButtonsToggle()
	{
		thisMesh2.gameObject.SetActive(!thisMesh2.gameObject.activeSelf);
	}

	// The badge shows how many units and actions the leaves can upgrade.
	internal void UpgradeNotification()
	{
		int amount = 0;

		foreach (int[] list in new int[][] { DataManager.unitList, DataManager.actionList })
		{
			// Only types with lv above 0 count, and only when their next upgrade costs no more
			// than the leaves on hand.
			foreach (int type in list) if (Data(type)["lv"] > 0 && DataManager.UpgradeCost(type) <= DataManager.leafAmount) amount++;
		}

		// With 3 affordable upgrades the badge shows "3"; with none it is hidden.
		thisMesh2.gameObject.SetActive(amount > 0);
		if (textMesh != null) textMesh.text = string.Empty + amount;
	}

	// The store's price, or the shop's own when the store gave none.
	internal void UpdateHardPrice()
	{
		string price;

		// Nothing is done without the sp text; an empty stored price counts as none, and then the
		// currency sign is put before GetP's price.
		if (sp != null) sp.text = SManager.hardCurrFormatedPrice.TryGetValue((int)objectType, out price) && price != string.Empty ? price : SManager.currency + SManager.GetP((int)objectType);
	}

	// Shows the amount owned and, thisMesh2, whether it is chosen for the next level.
	internal void TogglePowerUp()
	{
		if (textMesh != null) textMesh.text = string.Empty + powerUpAmount;
		thisMesh2.gameObject.SetActive(GameManager.instance.selectedPowerUps.Contains((int)objectType));
	}

	internal void FacebookTryAgain()
	{
		// The name string matches the StartCoroutine call in the facebookSignIn branch, so the
		// spin stops and the icon is set upright.
		StopCoroutine("FacebookConnectAnim");
		thisMesh2.localRotation = Quaternion.identity;
		if (textMesh != null) textMesh.text = "Try again";
	}

	// Spins thisMesh2 until the login ends (ScoreManager stops it by name).
	public IEnumerator FacebookConnectAnim()
	{
		float angle = 0f;

		while (true)
		{
			// Turns 360 degrees a second whatever the frame rate; the loop never ends on its own.
			angle -= 360f * Time.deltaTime;
			thisMesh2.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
			yield return null;
		}
	}
}
