using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Advertisements;

public partial class GuiManager : MonoBehaviour {
	
	/// <summary>
	/// Runs for the whole level and yields one frame per pass. While clickAllowed is false, input
	/// is not read, nothing is reset and the back key is not checked.
	/// </summary>
	public IEnumerator DetectTouchLevel() {

		// Resets the per-touch state so a press left over from earlier is not resolved on the
		// first release.
		playerTouchTime = 0;
		buttonCollider = null;
		touchController = null;
		touchIdle = Time.time;
		movePlayer = true;
		movePlayerDelayTime = 0;

		while (true) {

			if (!clickAllowed) {

				yield return null;
				continue;
			}

			// Horizontal speed is cleared every frame while running, so the player only moves on
			// frames where a touch calls a move procedure.
			if (GameManager.instance.gameState == gameStates.running && PlayerController.instance != null) PlayerController.instance.xSpeed = 0f;

			if (Input.touchCount == 0) {
				
			} else {

				for (int i = 0; i < Input.touchCount; i++) {
					
					touch = Input.GetTouch(i);
					
					// On release, any button or collectible taken on Began is resolved here. The
					// shared state is then cleared, so the next touch starts fresh.
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {

						CameraController.instance.CameraMoveStop();

						if (buttonCollider != null) {

							if (buttonCollider.gameObject.layer == collectLayer) {
								
								collectRay = CameraController.instance.thisCamera.ScreenPointToRay(touch.position);
								// The collectible is collected only if the finger is still over
								// the same collider when it lifts, so dragging off cancels it.
								if (buttonCollider.Raycast(collectRay, out collectHit, float.PositiveInfinity)) {

									if (GameManager.instance.collectControllerTable.ContainsKey(collectHit.transform)) GameManager.instance.collectControllerTable[collectHit.transform].Collect(true);
								}

							} else if (touchController != null) {

								// Unpress always runs on release. OnRelease fires only if the
								// finger lifts over the pressed button, so sliding off a button
								// cancels its action.
								if (touchController.buttonActive) touchController.UnPress();
									
								touchRay = touchCamera.ScreenPointToRay(touch.position);
								if (buttonCollider.Raycast(touchRay, out touchHit, float.PositiveInfinity) && touchController.buttonActive) touchController.OnRelease();
							}

						}

						movePlayerDelayTime = 0;
						buttonCollider = null;
						touchController = null;

						continue;
						
					}
					
					if (touch.phase == TouchPhase.Began) newTouch = true;
					
					touchRay = touchCamera.ScreenPointToRay(touch.position);
					
					// Buttons are hit-tested with touchCamera against buttonLayer. Changing
					// buttonLayer, e.g. 25, 26 or 40, switches which set of buttons can be
					// pressed.
					if (Physics.Raycast(touchRay, out touchHit, float.PositiveInfinity, 1 << buttonLayer)) {
						
						// A button is taken only on Began, so a finger sliding onto a button does
						// not press it.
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

						movePlayer = true;
						// Player and background movements.
						collectRay = CameraController.instance.thisCamera.ScreenPointToRay(touch.position);
						if (Physics.Raycast(collectRay, out collectHit, float.PositiveInfinity, 1 << collectLayer) && collectHit.collider != null) {

							if (touch.phase == TouchPhase.Began) buttonCollider = collectHit.collider;
							// With one finger, a collectible blocks walking unless the player is
							// already walking or climbing. With more fingers, it blocks walking
							// only while the player walks or climbs.
							if (PlayerController.instance != null && ((Input.touchCount == 1 && PlayerController.instance.actionState != NpcController.actionStates.playerWalk && PlayerController.instance.actionState != NpcController.actionStates.climb)
								  || (Input.touchCount > 1 && (PlayerController.instance.actionState == NpcController.actionStates.playerWalk || PlayerController.instance.actionState == NpcController.actionStates.climb)))) {

								movePlayer = false;
								// The delay start is set only once per touch and goes back to zero
								// when a finger lifts, so holding a finger does not keep moving it
								// forward.
								if (movePlayerDelayTime == 0) movePlayerDelayTime = Time.time;

							}

						}

						// Walking starts at once unless a collectible was under the finger; then
						// it waits until the touch has been held for 0.5 seconds. E.g. with a
						// delay start of 12.0, walking resumes once Time.time passes 12.5.
						if (movePlayer || Time.time - 0.5f > movePlayerDelayTime) {

							if (PlayerController.instance != null) {

								if (PlayerController.instance.actionState != NpcController.actionStates.dead && PlayerController.instance.movable && PlayerController.instance.groundContact != PlayerController.groundContacts.air) {

									touchIdle = Time.time;
									playerWorldPos = CameraController.instance.thisCamera.WorldToScreenPoint(PlayerController.instance.thisTransform.position);
									// A dead zone of 10 pixels on each side of the player's screen
									// position stops left and right moves from flickering when the
									// finger is near the player.
									if (touch.position.x - 10 > playerWorldPos.x) {

										if (playerRightAllowed) PlayerController.instance.moveRightProcedure();

									} else if (touch.position.x + 10 < playerWorldPos.x) {

										if (playerLeftAllowed) PlayerController.instance.moveLeftProcedure();
									}

								}

							}
						}
					}
				}
			}
			
			// The idle check turns on after touchIdleMax seconds with no movement. This line reads
			// PlayerController.instance with no null check, unlike the touch code above.
			if (!PlayerController.instance.attacking && !PlayerController.instance.idleTargetCheck && touchIdle + touchIdleMax < Time.time) PlayerController.instance.idleTargetCheck = true;
			else PlayerController.instance.idleTargetCheck = false;
			
			CatchQuit();
			
			yield return null;
		}
	}

	private void CatchQuit() {

		// Android back key / ESC on PC.
		if (Input.GetKeyUp(KeyCode.Escape) && backButtonAllowed && !tooltipShowing) {
			
			switch (GameManager.instance.gameScene) {
				
				case gameScenes.mainMenu:
					ToggleQuitWindow(true);
					break;
				
				case gameScenes.mapMenu:

					// Logging in screen.
					if (PrefabManager.instance.sWaitText.transform != null && PrefabManager.instance.sWaitText.transform.parent.gameObject.layer != 1) return;

					if (PrefabManager.instance.facebookLoginWindowText.transform != null && PrefabManager.instance.facebookLoginWindowText.gameObject.layer != 1) return;

					// Back leaves the map only when the tutorial is done and no window is open. A
					// missing shop window also blocks it, because each shop window must be
					// non-null to pass.
					if (DataManager.mapTutorial == 0 && !upgradeWindowOpen && !aWindowOpen && !dailyWindowOpen && !galleryWindowOpen && !sWindowOpen && shopAcornWindow != null && !shopAcornWindow.windowOpen && shopLeafWindow != null && !shopLeafWindow.windowOpen) StartCoroutine(MapMenuBack());
					break;
				
				case gameScenes.level:

					// Level 1 and finished levels ignore back. Otherwise the first press opens the
					// pause window and a second press offers to quit.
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
	
	internal void QuitButton() {
		
		if (GameManager.instance.gameScene == gameScenes.mainMenu) {
			
			instance.StartCoroutine(instance.QuitApp());
			
		} else {
			
			ToggleQuitWindow(false);
			
			// Just in case the client pause the game so it won't go to pause screen when press Esc.
			if (Time.timeScale != 1) Time.timeScale = 1;
			
			// Marking the level finished before loading stops this level's back-key handling from
			// opening pause or quit windows during the load.
			GameManager.instance.gameState = gameStates.finished;
			GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MapMenu"));
		}
	}

	internal void FakeV() {
	}
	
	internal void FakeD() {

	}

	#region Main Menu UI & flow ##############################################################

	private void MainMenuUI() {

		// Layer 40 is set while the menu animates in, keeping touches off the menu buttons. The
		// routine below picks 25 or 26 when done.
		buttonLayer = 40;

		// The loading screen must start fully faded in so that ToggleLoadingScreen later fades it
		// out.
		if (PrefabManager.instance.loadingScreen.sharedMaterial.GetFloat("_Fade") != 1) PrefabManager.instance.loadingScreen.sharedMaterial.SetFloat("_Fade", 1f);

		DataManager.instance.CheckDate();

		GuiSize.ResizeMainMenu(instance);

		if (PrefabManager.instance.gamecenterButton != null) PrefabManager.instance.gamecenterButton.gameObject.SetActive(false);

		if (DataManager.language != languages.cn) ShowMessageBubble();

		MaterialPropertyBlock properties = new MaterialPropertyBlock();
		properties.SetColor("_Color", colorBrown);
		PrefabManager.instance.saveSlotTitle.GetComponent<Renderer>().SetPropertyBlock(properties);
		
		PrepareSettingsWindow();

		StartCoroutine(MainMenuUIRoutine());
	}
	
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
			// Waits for the full play-button animation so the Facebook login prompt does not cover
			// it.
			yield return new WaitForSeconds(PrefabManager.instance.mainMenuPlayButton["PlayButtonShow"].length);
			
			// Login after button animation.
			if (DataManager.settings["facebook"] == 1) {
				
				ScoreManager.instance.askForFBPublishPermssion = false;
				ScoreManager.instance.CallFBInit();
				yield return new WaitForSeconds(0.5f);
			}
			
			// Layer 26 is used while a pop-up is showing, so only the pop-up's buttons react.
			if (!popUpShowing) buttonLayer = 25;
			else buttonLayer = 26;
	}
	
	internal IEnumerator ShowCredits() {

		// The settings window closes first. The bars are then swapped while the loading screen
		// covers the view, and the screen is toggled back without waiting.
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
	
	#endregion ###############################################################################
	
	#region Map Menu UI & flow ###############################################################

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

		if (DataManager.settings["sfx"] == 1 && AudioManager.instance.thisAudioSources.Length > 0 && AudioManager.instance.thisAudioSources[0].mute) AudioManager.instance.MuteSfx(false);
		
		// While level 1 is not yet done, the map tutorial is forced to step 1.
		if (DataManager.levelDataList[1]["status"] == 0) DataManager.mapTutorial = 1;
		
		if (DataManager.mapTutorial == 0 && !DataManager.goToAcornMarket) {
		
			// The survival tooltip, number 24, takes priority over ads and pop-ups. It shows only
			// when endless mode has no score and level 16 or special unlock 48 is reached.
			if (DataManager.tooltipStatus[24] == 0 && DataManager.endlessTimeScore == 0 && (DataManager.levelDataList[16]["status"] == 1 || DataManager.specialUnlockDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, 48)]["lv"] > 0)) survivalTutorial = true;
			else {

				if (ConsumeManager.instance != null) ConsumeManager.instance.ConsumeProd();
				
				if (!popUpShowing && DataManager.settings["versionPopUp"] == 1) PopUpShow(3);
				
				if (!popUpShowing && DataManager.language == languages.en && !tooltipShowing) {
					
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
			
			int timeOut = 0;
			// Waits for the pop-up to close, giving up after 300 checks of 0.2 seconds, about 60
			// seconds.
			while (popUpShowing && timeOut < 300) {
			
				yield return new WaitForSeconds(0.2f);
				timeOut++;
			}
		}
		
		yield return new WaitForSeconds(0.2f);
		
		// If a window opened meanwhile, the bars are not shown and buttonLayer is left unchanged.
		if (!sWindowOpen && !upgradeWindowOpen && !dailyWindowOpen && !galleryWindowOpen) {
			
			StartCoroutine(MapMenuShow());
			if (!popUpShowing && !shopAcornWindow.windowOpen && !shopLeafWindow.windowOpen) buttonLayer = 25;
			else buttonLayer = 26;
		}
	}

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

		// Input is blocked while new level buttons animate, and the tutorial or tooltip waits
		// until they finish.
		if (MapManager.instance.levelButtonsToAnimate[MapManager.instance.currentMap].Count > 0) {
			
			clickAllowed = false;
			
			yield return MapManager.instance.StartCoroutine(MapManager.instance.AnimateLevelButtons());
			
			clickAllowed = true;

			MapTutorialOrTooltip();
		}

		MapManager.instance.mapMenuTopBar.Play("TopBarShow");
		MapManager.instance.mapMenuBottomBar.Play("BottomBarShow");
	}
	
	internal IEnumerator MapMenuBack() {
		
		// Layer 40 disables the map buttons while the bars hide and the scene loads.
		buttonLayer = 40;
		
		HideTooltip();

		MapManager.instance.mapMenuTopBar.Play("TopBarHide");
		MapManager.instance.mapMenuBottomBar.Play("BottomBarHide");
		// Waits 0.5 seconds, the time the bar-hide animations are given to play before MainMenu
		// loads.
		yield return new WaitForSeconds(0.5f);
		
		GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MainMenu"));
	}
	
	#endregion ###############################################################################
}
