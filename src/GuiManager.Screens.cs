/*
 * Runs the GUI side of each scene: a per-frame touch loop for levels, the back key, the quit and
 * pause windows, and the setup of the main menu, map menu, select and level screens. Touches that
 * hit a collider on buttonLayer go to the ButtonController stored in buttonList; other touches go
 * to collectibles and to moving the player left or right of his screen position. buttonCollider
 * and touchController carry a press from a touch's Began frame to its Ended frame. Each screen
 * setup sets buttonLayer to 40, covers and uncovers the screen with the loading screen, then sets
 * buttonLayer to 25 or to 26 when a pop-up is showing. SelectUI builds the select buttons, and
 * LevelUI later turns the chosen ones into the level bar.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Advertisements;

public partial class GuiManager : MonoBehaviour {
	
	/// <summary>
	/// Loops once per frame until stopped; LevelUI starts it by name. The press state is reset
	/// first so that nothing from an earlier run is released by the first Ended touch.
	/// </summary>
	public IEnumerator DetectTouchLevel() {

		playerTouchTime = 0;
		buttonCollider = null;
		touchController = null;
		touchIdle = Time.time;
		movePlayer = true;
		movePlayerDelayTime = 0;

		while (true) {

			// While clicks are off the whole frame is skipped, including the idle check and the
			// back key.
			if (!clickAllowed) {

				yield return null;
				continue;
			}

			// The player's horizontal speed is cleared before this frame's touches are handled.
			if (GameManager.instance.gameState == gameStates.running && PlayerController.instance != null) PlayerController.instance.xSpeed = 0f;

			if (Input.touchCount == 0) {
				
			} else {

				for (int i = 0; i < Input.touchCount; i++) {
					
					touch = Input.GetTouch(i);
					
					// A lifted or cancelled finger only finishes what its Began frame started,
					// then skips the move logic through continue.
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {

						CameraController.instance.CameraMoveStop();

						if (buttonCollider != null) {

							// A collectible touched at Began is collected only if the finger ends
							// over that same collider, because Collider.Raycast tests this one
							// collider alone. Collectibles are cast with the game camera, buttons
							// with touchCamera.
							if (buttonCollider.gameObject.layer == collectLayer) {
								
								collectRay = CameraController.instance.thisCamera.ScreenPointToRay(touch.position);
								if (buttonCollider.Raycast(collectRay, out collectHit, float.PositiveInfinity)) {

									if (GameManager.instance.collectControllerTable.ContainsKey(collectHit.transform)) GameManager.instance.collectControllerTable[collectHit.transform].Collect(true);
								}

							} else if (touchController != null) {

								// The button is always unpressed, but OnRelease fires only if the
								// finger is still over it and the button is still active, so
								// sliding off cancels the press.
								if (touchController.buttonActive) touchController.UnPress();
									
								touchRay = touchCamera.ScreenPointToRay(touch.position);
								if (buttonCollider.Raycast(touchRay, out touchHit, float.PositiveInfinity) && touchController.buttonActive) touchController.OnRelease();
							}

						}

						// Clearing the delay and the pressed collider lets the next touch start
						// fresh.
						movePlayerDelayTime = 0;
						buttonCollider = null;
						touchController = null;

						continue;
						
					}
					
					if (touch.phase == TouchPhase.Began) newTouch = true;
					
					touchRay = touchCamera.ScreenPointToRay(touch.position);
					
					// Only colliders on buttonLayer are hit, so changing buttonLayer elsewhere
					// decides which set of buttons answers touches.
					if (Physics.Raycast(touchRay, out touchHit, float.PositiveInfinity, 1 << buttonLayer)) {
						
						// A press starts only on Began, so a finger sliding onto a button does not
						// press it.
						if (touch.phase == TouchPhase.Began && touchHit.collider != null) {
							
							buttonCollider = touchHit.collider;
							if (buttonList.ContainsKey(buttonCollider.transform)) {
								
								touchController = buttonList[buttonCollider.transform];
									
								if (touchController != null && touchController.buttonActive) {
									
										touchController.OnPress();
								}
							}
						}
						
					} else {

						// Movement is allowed unless the touch is over a collectible in the cases
						// tested below.
						movePlayer = true;
						// Player and background movements.
						collectRay = CameraController.instance.thisCamera.ScreenPointToRay(touch.position);
						if (Physics.Raycast(collectRay, out collectHit, float.PositiveInfinity, 1 << collectLayer) && collectHit.collider != null) {

							if (touch.phase == TouchPhase.Began) buttonCollider = collectHit.collider;
							// Movement is held off when one finger touches a collectible while the
							// player is neither walking nor climbing, or when several fingers
							// touch while he is walking or climbing.
							if (PlayerController.instance != null && ((Input.touchCount == 1 && PlayerController.instance.actionState != NpcController.actionStates.playerWalk && PlayerController.instance.actionState != NpcController.actionStates.climb)
								  || (Input.touchCount > 1 && (PlayerController.instance.actionState == NpcController.actionStates.playerWalk || PlayerController.instance.actionState == NpcController.actionStates.climb)))) {

								movePlayer = false;
								// The delay starts from the first held frame and is kept until the
								// touch ends.
								if (movePlayerDelayTime == 0) movePlayerDelayTime = Time.time;

							}

						}

						// A held touch moves the player again after half a second. Example: the
						// delay starts at 10.0; at 10.3 nothing happens, and at 10.6, 10.6 - 0.5 =
						// 10.1 > 10.0, so he moves.
						if (movePlayer || Time.time - 0.5f > movePlayerDelayTime) {

							if (PlayerController.instance != null) {

								// The player only moves when he is alive, movable and not in the
								// air.
								if (PlayerController.instance.actionState != NpcController.actionStates.dead && PlayerController.instance.movable && PlayerController.instance.groundContact != PlayerController.groundContacts.air) {

									// The idle clock is reset only by a touch that passes these
									// checks.
									touchIdle = Time.time;
									playerScreenPos = CameraController.instance.thisCamera.WorldToScreenPoint(PlayerController.instance.thisTransform.position);
									// There is a 10-pixel dead zone around the player's screen x.
									// With the player at 300, a touch at 305 does nothing, and a
									// touch at 311 moves him right if right moves are allowed.
									if (touch.position.x - 10 > playerScreenPos.x) {

										if (playerRightAllowed) PlayerController.instance.moveRightProcedure();

									} else if (touch.position.x + 10 < playerScreenPos.x) {

										if (playerLeftAllowed) PlayerController.instance.moveLeftProcedure();
									}

								}

							}
						}
					}
				}
			}
			
			// The check turns on after touchIdleMax seconds with no accepted move while not
			// attacking. Because the test also needs the flag to be off, it turns on one frame and
			// off the next while this lasts.
			if (!PlayerController.instance.attacking && !PlayerController.instance.idleTargetCheck && touchIdle + touchIdleMax < Time.time) PlayerController.instance.idleTargetCheck = true;
			else PlayerController.instance.idleTargetCheck = false;
			
			CatchQuit();
			
			yield return null;
		}
	}

	/// <summary>
	/// Escape is ignored while a tooltip shows or when backButtonAllowed is off. What it does
	/// depends on the scene.
	/// </summary>
	private void CatchQuit() {

		// Android back key / ESC on PC.
		if (Input.GetKeyUp(KeyCode.Escape) && backButtonAllowed && !tooltipShowing) {
			
			switch (GameManager.instance.gameScene) {
				
				// On the main menu it asks whether to quit.
				case gameScenes.mainMenu:
					ToggleQuitWindow(true);
					break;
				
				case gameScenes.mapMenu:

					// Logging in screen.
					if (PrefabManager.instance.sWaitText.transform != null && PrefabManager.instance.sWaitText.transform.parent.gameObject.layer != 1) return;

					// A visible login or wait screen blocks the key. Layer 1 is where this code
					// moves hidden items.
					if (PrefabManager.instance.facebookLoginWindowText.transform != null && PrefabManager.instance.facebookLoginWindowText.gameObject.layer != 1) return;

					// It leaves for the main menu only after the map tutorial is done, with no
					// window open and both shop windows present and closed.
					if (DataManager.mapTutorial == 0 && !upgradeWindowOpen && !aWindowOpen && !dailyWindowOpen && !galleryWindowOpen && !sWindowOpen && shopAcornWindow != null && !shopAcornWindow.windowOpen && shopLeafWindow != null && !shopLeafWindow.windowOpen) StartCoroutine(MapMenuBack());
					break;
				
				case gameScenes.level:

					// In a running level other than level 1, the first press pauses and a press
					// while paused asks whether to quit.
					if (GameManager.instance.gameState != gameStates.finished && GameManager.level != 1) {

						if (!PrefabManager.instance.pauseWindow.gameObject.activeSelf) TogglePauseWindow(true);
						else ToggleQuitWindow(true);
					}
					
					break;
				
				case gameScenes.selectMenu:
					SelectWindowBack();
					break;
				
				case gameScenes.unlockMenu:
				case gameScenes.luckyDraw:
					ToggleQuitWindow(true);
					break;
			}
		}
	}
	
	/// <summary>
	/// On the main menu this quits the app. Elsewhere it leaves for the map menu after setting the
	/// state to finished, which also ends the loops that run while the state is running, such as
	/// LevelTimer and TutorialTruck.
	/// </summary>
	internal void QuitButton() {
		
		if (GameManager.instance.gameScene == gameScenes.mainMenu) {
			
			instance.StartCoroutine(instance.QuitApp());
			
		} else {
			
			ToggleQuitWindow(false);
			
			// Just in case the client pause the game so it won't go to pause screen when press Esc.
			if (Time.timeScale != 1) Time.timeScale = 1;
			
			// Time scale is restored first so that the scene load is not frozen by a pause.
			GameManager.instance.gameState = gameStates.finished;
			GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MapMenu"));
		}
	}

	/// <summary>
	/// The fade screen counts as hidden when it sits on layer 1. It fades in only when hidden and
	/// fades out only when shown, so repeated calls do not toggle it twice.
	/// </summary>
	internal void ToggleQuitWindow(bool show, bool instant = false) {

		ToggleConfirmWindow(PrefabManager.instance.quitWindow, show, 27);

		if (show && PrefabManager.instance.fadeScreen.gameObject.layer == 1) StartCoroutine(ToggleFadeScreen(true));
		else if (!show && PrefabManager.instance.fadeScreen.gameObject.layer != 1) {

			// Coming back to the app the fade goes at once, without fading out.
			if (instant) {

				// A zero _Fade and layer 1 put the fade screen straight into its hidden state.
				PrefabManager.instance.fadeScreen.sharedMaterial.SetFloat("_Fade", 0f);
				PrefabManager.instance.fadeScreen.gameObject.layer = 1;

			} else StartCoroutine(ToggleFadeScreen(false));
		}
	}

	/// <summary>
	/// A pause window already in the asked state returns at once, so the saved time scale is not
	/// overwritten by the 0 set here.
	/// </summary>
	internal void TogglePauseWindow(bool show) {

		if (PrefabManager.instance.pauseWindow.gameObject.activeSelf == show) return;

		PrefabManager.instance.pauseWindow.gameObject.SetActive(show);

		if (show) {

			// The old scale is kept so that unpausing goes back to whatever speed the game ran at,
			// not to 1.
			oldTimeScale = Time.timeScale;
			Time.timeScale = 0;
			// While paused, the pause window and the buttons use layer 26. SetOldButtonLayer
			// undoes SetButtonLayer when unpausing.
			GameManager.SetLayer(PrefabManager.instance.pauseWindow, 26);
			SetButtonLayer(26, true);

		} else {

			Time.timeScale = oldTimeScale;
			SetOldButtonLayer();
		}
	}

	/// <summary>
	/// Settings are saved under the loading screen before the app quits.
	/// </summary>
	internal IEnumerator QuitApp() {

		ToggleQuitWindow(false);

		yield return StartCoroutine(ToggleLoadingScreen());

		DataManager.instance.SaveSettings();
		Application.Quit();
	}

	internal void FakeV() {
	}
	
	internal void FakeD() {

	}

	#region Main Menu UI & flow ##############################################################

	/// <summary>
	/// Buttons stay on layer 40 during the intro, and _Fade is forced to 1 before the routine
	/// toggles the loading screen.
	/// </summary>
	private void MainMenuUI() {

		buttonLayer = 40;

		if (PrefabManager.instance.loadingScreen.sharedMaterial.GetFloat("_Fade") != 1) PrefabManager.instance.loadingScreen.sharedMaterial.SetFloat("_Fade", 1f);

		DataManager.instance.CheckDate();

		GuiSize.ResizeMainMenu(instance);

		if (PrefabManager.instance.gamecenterButton != null) PrefabManager.instance.gamecenterButton.gameObject.SetActive(false);

		if (DataManager.language != languages.cn) ShowMessageBubble();

		// A property block tints this one renderer without changing its shared material.
		MaterialPropertyBlock properties = new MaterialPropertyBlock();
		properties.SetColor("_Color", colorBrown);
		PrefabManager.instance.saveSlotTitle.GetComponent<Renderer>().SetPropertyBlock(properties);
		
		PrepareSettingsWindow();

		StartCoroutine(MainMenuUIRoutine());
	}
	
	/// <summary>
	/// It uncovers the screen, logs in to cloud saving when the matching setting is 1, shows the
	/// banner and then the play button, and logs in to the social service only after the button
	/// animation. Buttons become touchable at the end, on layer 26 if a pop-up is showing.
	/// </summary>
	private IEnumerator MainMenuUIRoutine() {

			yield return new WaitForSeconds(0.1f);
			
			yield return new WaitForSeconds(0.1f);
			
			yield return StartCoroutine(ToggleLoadingScreen());

			yield return new WaitForSeconds(0.3f);
			
			// Android (first time) - Android extenstion (returning).
			if (DataManager.androidPlatform == androidPlatforms.amazon) {
				
				// Ask Amazon Whispersync for cloud saving remote data. Enable cloud saving on client option needed.
				if (DataManager.settings["amazon"] == 1) {

					ScoreManager.instance.AmazonInit();
					yield return new WaitForSeconds(0.5f);
				}

			} else {

				// Login first for cloud saving remote data. Enable cloud saving on client option needed.
				if (DataManager.settings["googlePlay"] == 1) {

					ScoreManager.instance.GoogleInit();
					yield return new WaitForSeconds(0.5f);
				}
			}

			PrefabManager.instance.mainMenuBanner.Play("BannerShow");
			yield return new WaitForSeconds(0.15f);
			
			PrefabManager.instance.mainMenuPlayButton.Play("PlayButtonShow");
			// The wait lasts exactly the length of the button's show clip.
			yield return new WaitForSeconds(PrefabManager.instance.mainMenuPlayButton["PlayButtonShow"].length);
			
			// Login after button animation.
			if (DataManager.settings["facebook"] == 1) {
				
				// This login does not ask for publish permission.
				ScoreManager.instance.askForFBPublishPermssion = false;
				ScoreManager.instance.CallFBInit();
				yield return new WaitForSeconds(0.5f);
			}
			
			if (!popUpShowing) buttonLayer = 25;
			else buttonLayer = 26;
	}
	
	/// <summary>
	/// The settings window is closed and the screen covered before the menu bars are swapped for
	/// the credits. The reveal is started without waiting for it. HideCredits reverses these steps.
	/// </summary>
	internal IEnumerator ShowCredits() {

		yield return StartCoroutine(ToggleSmallWindow(PrefabManager.instance.settingsWindow));

		yield return StartCoroutine(ToggleLoadingScreen());
		
		PrefabManager.instance.facebookShare.gameObject.SetActive(false);
		PrefabManager.instance.mainMenuTopBar.gameObject.SetActive(false);
		PrefabManager.instance.mainMenuBottomBar.gameObject.SetActive(false);
		
		PrefabManager.instance.credits.gameObject.SetActive(true);

		StartCoroutine(instance.ToggleLoadingScreen());
	}
	
	internal IEnumerator HideCredits() {
		
		yield return StartCoroutine(ToggleLoadingScreen());
		
		PrefabManager.instance.credits.gameObject.SetActive(false);

		PrefabManager.instance.facebookShare.gameObject.SetActive(true);
		PrefabManager.instance.mainMenuTopBar.gameObject.SetActive(true);
		PrefabManager.instance.mainMenuBottomBar.gameObject.SetActive(true);

		StartCoroutine(ToggleLoadingScreen());
	}
	
	private void ShowMessageBubble() {

		GameManager.SetLayer(thisTransform.Find("MessageBubble"), 25);
	}

	private void PrepareSettingsWindow() {

		// A toggle starts with the "on" look; each setting that is off (its key is the button type without "Toggle") flips it.
		foreach (ButtonController button in buttonList.Values) {

			switch (button.buttonType) {

				case buttonTypes.musicToggle:
				case buttonTypes.sfxToggle:
				case buttonTypes.swipeToggle:
				case buttonTypes.facebookToggle:
				case buttonTypes.analyticsToggle:
				case buttonTypes.gamecenterToggle:
					// The setting key is the button type without "Toggle". Example: musicToggle
					// reads settings["music"], and a 0 flips the button to its off look.
					if (DataManager.settings[button.buttonType.ToString().Replace("Toggle", string.Empty)] == 0) button.SettingsButtonsToggle();
					break;
			}
		}
	}
	
	#endregion ###############################################################################
	
	#region Map Menu UI & flow ###############################################################

	/// <summary>
	/// It builds the map screen and then decides what may pop up. Because popUpShowing is set,
	/// MapMenuUIRoutine waits before the bars show.
	/// </summary>
	private void MapMenuUI() {
		
		if (PrefabManager.instance.loadingScreen.sharedMaterial.GetFloat("_Fade") != 1) PrefabManager.instance.loadingScreen.sharedMaterial.SetFloat("_Fade", 1f);

		DataManager.instance.CheckDate();

		AudioManager.instance.StartMusic();
		
		CreateUpgradeWindow();

		GuiSize.ResizeMapMenu(instance);
		
		AchieveManager.instance.PrepareAWindow();
		DailyRewardManager.instance.PrepareWindow();
		InviteFriends.instance.PrepareWindow();
		
		UpdateAcornFieldsAmount();

		// Sound effects are unmuted when the setting is on but the first audio source is still
		// muted.
		if (DataManager.settings["sfx"] == 1 && AudioManager.instance.thisAudioSources.Length > 0 && AudioManager.instance.thisAudioSources[0].mute) AudioManager.instance.MuteSfx(false);
		
		// An unfinished level 1 forces map tutorial step 1.
		if (DataManager.levelDataList[1]["status"] == 0) DataManager.mapTutorial = 1;
		
		if (DataManager.mapTutorial == 0 && !DataManager.goToAcornMarket) {
		
			// The survival tooltip is due when tooltip 24 has never shown, there is no endless
			// score yet, and level 16 is done or the endless mode is unlocked. That visit then
			// shows no pop-ups or ads.
			if (DataManager.tooltipStatus[24] == 0 && DataManager.endlessTimeScore == 0 && (DataManager.levelDataList[16]["status"] == 1 || DataManager.specialUnlockDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, specialUnlockTypes.endless)]["lv"] > 0)) survivalTutorial = true;
			else {

				if (ConsumeManager.instance != null) ConsumeManager.instance.ConsumeProd();
				
				if (!popUpShowing && DataManager.settings["versionPopUp"] == 1) PopUpShow((int)popUpTypes.version);
				
				if (!popUpShowing && DataManager.language == languages.en && !tooltipShowing) {
					
					// Ads show only in English and only once level 3 or level 6 is done. The first
					// ad source is tried, then the second, and otherwise CheckPopUp runs.
					if (DataManager.levelDataList[3]["status"] == 1 || DataManager.levelDataList[6]["status"] == 1) {
						
						if (AdsManager.instance.CheckAds()) {
							
							AdsManager.instance.ShowAds();
							popUpShowing = true;

						} else if (AdsManager.instance.CheckSecAds()) {

							AdsManager.instance.ShowSecAds();
							popUpShowing = true;
						}
						else CheckPopUp();
					}
				}
			}
		}
		
		StartCoroutine(MapMenuUIRoutine());
	}
	
	private IEnumerator MapMenuUIRoutine() {
		
		// The tutorial and the tooltips come here only when no level buttons are waiting to
		// animate. Otherwise MapMenuShow handles them after the animation.
		yield return new WaitForSeconds(0.5f);
		
		if (DataManager.mapTutorial != 0) {

			if (PrefabManager.instance.inviteFriendsButton != null) PrefabManager.instance.inviteFriendsButton.gameObject.SetActive(false);
			MapTutorialButtons(DataManager.mapTutorial);
		}
		
		if (DataManager.goToAcornMarket) {

			shopAcornWindow.ToggleWindow();
			DataManager.goToAcornMarket = false;
		
		} else if (MapManager.instance.levelButtonsToAnimate[MapManager.instance.currentMap].Count == 0) MapTutorialOrTooltip();
		
		Loader.instance.HideLoadText();

		yield return StartCoroutine(ToggleLoadingScreen());
		
		if (popUpShowing) {
			
			buttonLayer = 26;
			
			// It waits at most 300 × 0.2 s = 60 s for a pop-up to close, with buttons on layer 26
			// meanwhile.
			int timeOut = 0;
			while (popUpShowing && timeOut < 300) {
			
				yield return new WaitForSeconds(0.2f);
				timeOut++;
			}
		}
		
		yield return new WaitForSeconds(0.2f);
		
		// The bars are not shown over an open window. Buttons stay on layer 26 while a pop-up or
		// shop window is open.
		if (!sWindowOpen && !upgradeWindowOpen && !dailyWindowOpen && !galleryWindowOpen) {
			
			StartCoroutine(MapMenuShow());
			if (!popUpShowing && !shopAcornWindow.windowOpen && !shopLeafWindow.windowOpen) buttonLayer = 25;
			else buttonLayer = 26;
		}
	}

	/// <summary>
	/// Once the tutorial is done, or level 2 is done, the survival tooltip can show. Without it,
	/// the leaf tooltip 25 shows when one of levels 5, 9 or 12 is unfinished, more than 60 leaves
	/// are held, none were bought, and levels 68 and 69 are unfinished. During the tutorial the
	/// tooltip number is the tutorial step.
	/// </summary>
	private void MapTutorialOrTooltip() {
		
		if (DataManager.mapTutorial == 0 || DataManager.levelDataList[2]["status"] == 1) {
			
			if (survivalTutorial) NewTooltip(24, false);
			
			if (!tooltipShowing) {
			
				if (DataManager.levelDataList[5]["status"] == 0 || DataManager.levelDataList[9]["status"] == 0 || DataManager.levelDataList[12]["status"] == 0) {
					if (DataManager.leafAmount > 60 && DataManager.leafAmountBuy == 0 && DataManager.levelDataList[68]["status"] == 0 && DataManager.levelDataList[69]["status"] == 0) NewTooltip(25, false);
				}
			}
		
		} else MapTutorialTooltip(DataManager.mapTutorial);
	}
	
	private IEnumerator MapMenuShow() {

		if (MapManager.instance.levelButtonsToAnimate[MapManager.instance.currentMap].Count > 0) {
			
			// Clicks are off while the level buttons animate, so DetectTouch-style loops skip
			// those frames.
			clickAllowed = false;
			
			yield return MapManager.instance.StartCoroutine(MapManager.instance.AnimateLevelButtons());
			
			clickAllowed = true;

			MapTutorialOrTooltip();
		}

		MapManager.instance.mapMenuTopBar.Play("TopBarShow");
		MapManager.instance.mapMenuBottomBar.Play("BottomBarShow");
	}
	
	/// <summary>
	/// Layer 40 keeps buttons from answering while the bars hide for 0.5 s before the main menu
	/// loads.
	/// </summary>
	internal IEnumerator MapMenuBack() {
		
		buttonLayer = 40;
		
		HideTooltip();

		MapManager.instance.mapMenuTopBar.Play("TopBarHide");
		MapManager.instance.mapMenuBottomBar.Play("BottomBarHide");
		yield return new WaitForSeconds(0.5f);
		
		GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MainMenu"));
	}
	
	private void CreateUpgradeWindow() {

		upgradeSelectButtonList.Clear();

		AddUpgradeSelectButtons(DataManager.unitList, DataManager.unitDataList);
		AddUpgradeSelectButtons(DataManager.actionList, DataManager.actionDataList);
	}

	/// <summary>
	/// list and data are parallel arrays, and only owned entries (lv &gt; 0) get a button. n counts
	/// the placed buttons, so there are no gaps: six per row, 1.8 apart. Example: n = 7 is column
	/// 1, row 1, at (-2.7, -0.3, -1) from the upgrade window.
	/// </summary>
	private void AddUpgradeSelectButtons(int[] list, Dictionary<string, int>[] data) {

		int n = 0;
		for (int i = 0; i < list.Length; i++) {

			if (data[i]["lv"] > 0) {

				upgradeSelectButtonList.Add(NewButton(buttonTypes.upgradeSelect, list[i], new Vector3(-4.5f + (n % 6) * 1.8f, 1.5f - (n / 6) * 1.8f, -1f), PrefabManager.instance.upgradeWindow).transform);
				n++;
			}
		}
	}

	internal void UpdateAcornFieldsAmount() {

		PrefabManager.instance.mapAcornAmount.text = "" + DataManager.acornAmount;
		PrefabManager.instance.mapLeafAmount.text = "" + DataManager.leafAmount;
	}

	private void MapTutorialButtons(int step) {

		// Step 1 plays level 1; step 2 goes on to level 2 or plays level 1 again.
		ShowTutorialButton(PrefabManager.instance.tutorialContinue, step);

		// Step 2 adds a restart button that plays level 1 again.
		if (step == 2) ShowTutorialButton(PrefabManager.instance.tutorialRestart, 1);
	}

	private void ShowTutorialButton(ButtonController button, int level) {

		ButtonController levelButton;

		// The level is looked up among the level buttons, then the path buttons. If it is in
		// neither, levelButton is left unchanged, but buttonLevel is still set.
		if (MapManager.instance.levelButtons.TryGetValue(level, out levelButton) || MapManager.instance.pathButtons.TryGetValue(level, out levelButton)) button.levelButton = levelButton.thisTransform;

		button.buttonLevel = level;
		GameManager.SetLayer(button.transform, 25);
	}

	private void MapTutorialTooltip(int step) {

		NewTooltip(step, true);
	}
	
	#endregion ###############################################################################

	#region Tooltips #########################################################################

	Transform tooltip;

	// A kept tooltip stays until HideTooltip; the others hide themselves after five seconds.
	internal void NewTooltip(int type, bool keep) {

		HideTooltip();

		// Marking the tooltip as shown is what keeps one-time checks such as tooltipStatus[24] in
		// MapMenuUI from firing again.
		DataManager.tooltipStatus[type] = 1;

		tooltip = thisTransform.Find("Tooltip" + type);
		GameManager.SetLayer(tooltip, 25);
		tooltipShowing = true;

		// HideTooltip cancels any pending timer, so an older five-second timer cannot hide a newer
		// tooltip.
		if (!keep) Invoke("HideTooltip", 5f);
	}

	internal void HideTooltip() {

		CancelInvoke("HideTooltip");

		if (!tooltipShowing) return;

		GameManager.SetLayer(tooltip, 1);
		tooltipShowing = false;
	}

	#endregion ###############################################################################

	#region Select & Level UI & flow #########################################################

	// Every button the GUI builds at run time (select, level bar, upgrade, shop and result buttons) is a copy of it.
	public ButtonController buttonPrefab;

	// position is in world space on the GUI camera, or relative to parent when one is given.
	private ButtonController NewButton(buttonTypes buttonType, int objectType, Vector3 position, Transform parent = null) {

		// Without a parent the position is absolute, and with one it is an offset from the
		// parent's position.
		ButtonController button = Instantiate(buttonPrefab, parent != null ? parent.position + position : position, Quaternion.identity);

		// An objectType of -1 marks a plain button, which is then named after its button type.
		button.gameObject.name = objectType >= 0 ? ((objectTypes)objectType).ToString() : buttonType.ToString();
		button.buttonType = buttonType;
		button.objectType = (objectTypes)objectType;
		button.transform.SetParent(parent != null ? parent : thisTransform);
		button.gameObject.SetActive(true);
		GameManager.SetLayer(button.transform, 25);

		return button;
	}

	private void SelectUI() {

		buttonLayer = 40;

		if (PrefabManager.instance.loadingScreen.sharedMaterial.GetFloat("_Fade") != 1) PrefabManager.instance.loadingScreen.sharedMaterial.SetFloat("_Fade", 1f);

		GuiSize.ResizeLevel(instance);

		UpdateUnitSlotAmount();
		UpdateActionSlotAmount();

		StartCoroutine(SelectUIRoutine());
	}

	private IEnumerator SelectUIRoutine() {

		// The level is prepared before the player is spawned at (2, 0.5, 0).
		yield return GameManager.instance.StartCoroutine(GameManager.instance.PrepareLevel());

		GameManager.instance.player = Instantiate(PrefabManager.instance.prefabTable[(int)objectTypes.player], new Vector3(2f, 0.5f, 0), Quaternion.identity);

		// The units are chosen while the camera shows the enemies waiting at the end of the level.
		CameraController.instance.MoveToInstant(PreShowManager.instance.transform.position.x);

		// Owned units form a row at y = 3 and owned actions a row at y = 1.5. Chosen ones move 3
		// down, to y = 0 and y = -1.5.
		AddSelectButtons(DataManager.unitList, DataManager.unitDataList, buttonTypes.unitSelect, activeUnitButtonTable, 3f);
		AddSelectButtons(DataManager.actionList, DataManager.actionDataList, buttonTypes.actionSelect, activeActionButtonTable, 1.5f);

		selectContinueButton = NewButton(buttonTypes.selectContinue, -1, new Vector3(GuiSize.borderRight - 1f, GuiSize.borderBottom + 1f, 0)).transform;
		selectBackButton = NewButton(buttonTypes.selectBack, -1, new Vector3(GuiSize.borderLeft + 1f, GuiSize.borderBottom + 1f, 0)).transform;

		// A slot more for the chosen units, and one for the chosen skills, each beside its row.
		foreach (int slot in new[] { unlockTypes.zalneliaS, unlockTypes.actionS }) {

			// Each buy-slot button sits at the right border at the y of its chosen row: 0 for
			// units, -1.5 for actions.
			ButtonController buySlot = NewButton(buttonTypes.buySlot, slot, new Vector3(GuiSize.borderRight - 1f, slot == unlockTypes.zalneliaS ? 0f : -1.5f, 0));
			sItemActiveCheck(buySlot);
			SetSItemText(buySlot);
		}

		foreach (ButtonController button in buttonList.Values) {

			if (button.buttonType == buttonTypes.powerUpSelect) sItemAmountCheck(button);
		}

		yield return StartCoroutine(ToggleLoadingScreen());
	}

	private void AddSelectButtons(int[] list, Dictionary<string, int>[] data, buttonTypes buttonType, Dictionary<int, Transform> table, float y) {

		for (int i = 0; i < list.Length; i++) {

			// x comes from how many buttons are already in the table. Example: the third owned
			// unit sits at borderLeft + 1 + 2 × 1.3 = borderLeft + 3.6. The table is keyed by item
			// id, and Dictionary.Add throws on a repeated id.
			if (data[i]["lv"] > 0) table.Add(list[i], NewButton(buttonType, list[i], new Vector3(GuiSize.borderLeft + 1f + table.Count * 1.3f, y, 0)).transform);
		}
	}

	// A select button moves down into the chosen row while a slot is free, and back up when chosen again.
	internal void ToggleSelect(ButtonController button) {

		bool unit = button.buttonType == buttonTypes.unitSelect || button.buttonType == buttonTypes.unitDeSelect;
		Dictionary<int, ButtonController> table = unit ? selectedUnitButtonTable : selectedActionButtonTable;
		Vector3 position = button.transform.position;

		// Remove returns true only for a chosen button, which then moves back up. If the chosen
		// table is full, the tap does nothing. Example: with 4 of 4 units chosen, a fifth unit
		// stays in place.
		if (table.Remove((int)button.objectType)) {

			button.buttonType = unit ? buttonTypes.unitSelect : buttonTypes.actionSelect;
			button.transform.position = new Vector3(position.x, position.y + 3f, position.z);

		} else if (table.Count < (unit ? selectedUnitsMax : selectedActionsMax)) {

			table.Add((int)button.objectType, button);
			button.buttonType = unit ? buttonTypes.unitDeSelect : buttonTypes.actionDeSelect;
			button.transform.position = new Vector3(position.x, position.y - 3f, position.z);
		}
	}

	internal void UpdateUnitSlotAmount() {

		// Four base unit slots plus the bought ones, so 2 bought gives 6. Actions start from 2.
		selectedUnitsMax = 4 + DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, unlockTypes.zalneliaS)]["amount"];
	}

	internal void UpdateActionSlotAmount() {

		selectedActionsMax = 2 + DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, unlockTypes.actionS)]["amount"];
	}

	internal void SelectWindowBack() {

		buttonLayer = 40;

		GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MapMenu"));
	}

	// Starts the level once the selection is tracked and the power-ups and level stats are set (selectContinue);
	// the chosen units and actions become the buttons of the level bar.
	internal IEnumerator LevelUI() {

		buttonLayer = 40;

		yield return StartCoroutine(ToggleLoadingScreen());

		foreach (Transform button in activeUnitButtonTable.Values) button.gameObject.SetActive(false);
		foreach (Transform button in activeActionButtonTable.Values) button.gameObject.SetActive(false);
		selectContinueButton.gameObject.SetActive(false);
		selectBackButton.gameObject.SetActive(false);

		foreach (ButtonController button in buttonList.Values) {

			if (button.buttonType == buttonTypes.powerUpSelect || button.buttonType == buttonTypes.buySlot) button.gameObject.SetActive(false);
		}

		// The level bar fills units from the left border, 1.3 apart to the right, and actions from
		// the right border, 1.3 apart to the left. Cost and refresh time come from each item's
		// data entry.
		SetLevelButtons(selectedUnitButtonTable, DataManager.unitList, DataManager.unitDataList, buttonTypes.unit, unitKeyButtons, GuiSize.borderLeft + 0.7f, 1.3f);
		SetLevelButtons(selectedActionButtonTable, DataManager.actionList, DataManager.actionDataList, buttonTypes.action, actionKeyButtons, GuiSize.borderRight - 0.7f, -1.3f);

		foodButton = NewButton(buttonTypes.foodButton, -1, new Vector3(GuiSize.borderRight - 0.7f, GuiSize.borderTop - 0.7f, 0));
		levelPauseButton = NewButton(buttonTypes.pause, -1, new Vector3(GuiSize.borderLeft + 0.7f, GuiSize.borderTop - 0.7f, 0));
		cameraButton = NewButton(buttonTypes.cameraMove, -1, GuiSize.cameraButtonPos).transform;

		PreShowManager.instance.HidePreShow();

		CameraController.instance.MoveToStartPos();
		CameraController.instance.target = PlayerController.instance.thisTransform;
		CameraController.instance.StartCoroutine(CameraController.instance.FollowTarget());

		GameManager.instance.gameScene = gameScenes.level;
		AudioManager.instance.LevelMusic();
		GameManager.instance.StartCoroutine(GameManager.instance.CustomUpdate());
		// Ten of each chosen unit are pooled first, so that the power-ups that boost the pool (pepper) reach them.
		foreach (int unit in selectedUnitButtonTable.Keys) GameManager.instance.PrepareObject((int)eKind.NPC, unit, 10);
		GameManager.instance.PowerUpsActivate();
		GameManager.instance.StartBananaSpawn();

		// Stopping and starting by name only reaches coroutines that were started by name.
		StopCoroutine(Input.touchSupported ? "DetectTouch" : "DetectInput");
		StartCoroutine(Input.touchSupported ? "DetectTouchLevel" : "DetectInput");

		// The screen is uncovered only after the camera, pools, power-ups and input are ready, and
		// the level is run after the reveal.
		yield return StartCoroutine(ToggleLoadingScreen());

		TrackManager.Track(trackEventNames.levelEnter);
		GameManager.instance.RunLevel();
		UpdateFoodAmount(0);
		StartCoroutine(LevelTimer());
		// Level 1 also ends with the truck, through TutorialTruck.
		if (GameManager.level == 1) StartCoroutine(TutorialTruck());
	}

	// The tutorial level ends like the others: once its enemies are beaten the truck drives in.
	private IEnumerator TutorialTruck() {

		GameManager game = GameManager.instance;
		while (game.gameState == gameStates.running && (!game.spawnFinished || game.enemiesKilled < game.enemiesAmount)) yield return new WaitForSeconds(0.1f);
		// The state is checked again because the loop also ends when the level stops running, and
		// then no truck comes.
		if (game.gameState == gameStates.running) game.bigTruck.StartCoroutine(game.bigTruck.enemyController.BigTruckMove());
	}

	private void SetLevelButtons(Dictionary<int, ButtonController> table, int[] list, Dictionary<string, int>[] data, buttonTypes buttonType, List<ButtonController> keyButtons, float x, float step) {

		foreach (ButtonController button in table.Values) {

			Dictionary<string, int> entry = data[GameManager.IndexOfInt(list, (int)button.objectType)];

			button.buttonType = buttonType;
			button.unitCost = entry["cost"];
			button.refreshTime = entry["refresh"];
			button.transform.position = new Vector3(x + keyButtons.Count * step, GuiSize.borderBottom + 0.7f, 0);
			button.gameObject.SetActive(true);
			keyButtons.Add(button);
		}
	}

	// The level clock, and the food that grows back by one every foodRefreshTime seconds.
	private IEnumerator LevelTimer() {

		// The timers use scaled delta time, so a pause with time scale 0 stops both the clock and
		// the food.
		float foodTimer = 0;

		while (GameManager.instance.gameState == gameStates.running) {

			GameManager.instance.levelTime += Time.deltaTime;
			// endlessTimer is the whole seconds elapsed, so 12.7 s gives 12.
			GameManager.instance.endlessTimer = Mathf.FloorToInt(GameManager.instance.levelTime);

			foodTimer += Time.deltaTime;
			if (foodTimer >= GameManager.instance.foodRefreshTime) {

				// Subtracting instead of zeroing keeps the remainder. Example: with a refresh of 2
				// s, a frame that brings the timer to 2.03 adds one food and leaves 0.03. At most
				// one food is added per frame.
				foodTimer -= GameManager.instance.foodRefreshTime;
				UpdateFoodAmount(1);
			}

			yield return null;
		}
	}

	#endregion ###############################################################################
}
