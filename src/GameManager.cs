/*
 * Acts as the central hub for the game's scenes: Awake records this object as the static instance
 * and maps the active scene name to gameScene, and Start then runs the setup for that scene. In a
 * level, PrepareLevel builds enemy pools, scenery, trees, ropes and collectables as staggered
 * coroutines, and RunLevel then starts SpawnEnemies, the balance spawner and the completion
 * checks. Every spawned object goes through AddObject and RemoveObject, which move pooled
 * transforms between objectPoolTable and objectListTable and keep the lane counters in step, while
 * CustomUpdate moves bananas, NPCs and bullets every frame. Power-ups, drop rates, on-screen
 * messages, tooltips and scene loading also live here, and they read and write DataManager's
 * static tables.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {
	private NpcController addNpcController;
	private NpcController removeNpcController;
	private NpcController balanceNpcController;
	private BulletController addBulletController;
	private TreeController treeController;
	private Transform prepareTransform;
	private bool preSampleAnim = false;
	
	/// <summary>
	/// Static handle assigned in OwnAwake. Other code reaches this object through it, so anything
	/// that reads it sees whatever was assigned last, or null before the first Awake.
	/// </summary>
	internal static GameManager instance;
	internal Transform player;
	/// <summary>
	/// Static, so the chosen level survives scene loads. Throughout this class 0 selects the
	/// endless path (random tree positions, endless spawn lists, no completion check), and positive
	/// values index LevelData.
	/// </summary>
	internal static int level = 1;
	internal gameStates gameState;
	internal Transform levelTransform;
	internal float levelTotalTime = 0;
	internal Transform homeTree;
	internal int treeLostAmount = 0;
	internal int enemiesAmount = 0;
	internal int enemiesKilled = 0;
	internal int endlessTimer = 0;
	internal float levelWidth = 0;
	internal float levelWidthOriginal;
	internal int leafLevelAward = 0;
	internal int leafReplayBonus = 0;
	internal int acornLevelDrop = 0;
	internal int acornLevelCollected = 0;
	internal int leafLevelCollected = 0;
	internal int foodAmount = 0;
	internal bool victory = false;
	internal int treePercentage = 0;
	internal bool endlessHighscore = false;
	
	public Transform mainCamera;
	
	
	private static int endlessRandomLevel = 0;
	private static int endlessOldLevel = 0;
	private static int endlessLevelCount = 0;
	/// <summary>
	/// Food cap for each food level. SetFoodLimitAndRefresh raises every entry by the profile
	/// unlock amount times 10 and caps it at 9999. foodUpgradeCost below has the same nine entries.
	/// </summary>
	internal int[] foodLimit = { 120, 170, 220, 270, 320, 370, 420, 470, 520 };
	internal int[] foodUpgradeCost = { 50, 80, 110, 140, 170, 200, 230, 260, 290 };
	internal int foodLevel = 1;
	internal int foodMaxLevel = 8;
	/// <summary>
	/// foodRefreshTimeDefault is the fixed ceiling and foodRefreshTimeBase is the value after the
	/// chemistry unlock. foodRefreshTime is the live value, which UpgradeFoodLevel recomputes from
	/// the base.
	/// </summary>
	float foodRefreshTimeDefault = 0.08f;
	float foodRefreshTimeBase = 0.08f;
	internal float foodRefreshTime = 0.08f;
	/// <summary>
	/// Occupancy counters for eight vertical spawn lanes. NewOffset picks and increments the
	/// least-used lane and RemoveObject decrements it again. Right lanes serve NPC-kind units; left
	/// lanes serve enemies, Army and two special NPC types.
	/// </summary>
	private int[] rightPosOffsets = new int[8];
	private int[] leftPosOffsets = new int[8];
	internal bool unitCheckCollect = false;
	/// <summary>
	/// Six depth slots for each of the eight lanes, counted the same way by NewZOffset. The chosen
	/// slot goes to SetMeshOffset, and RemoveObject releases it through the controller's
	/// thisZOffset.
	/// </summary>
	private List<int[]> zPosOffsets = new List<int[]>() { new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6] };
	/// <summary>
	/// FightCheck sets this to true, and FightCheckRoutine clears it after more than ten quiet
	/// seconds. While it is false, LevelCompleteCheck forces enemiesKilled up to enemiesAmount.
	/// </summary>
	internal bool fightGoingOn = true;
	/// <summary>
	/// Scratch list that LevelCompleteCheck reuses to collect out-of-bounds enemies before removing
	/// them after enumeration.
	/// </summary>
	private List<Transform> enemyTransformsRemove = new List<Transform>();
	/// <summary>
	/// Countdown for each tooltip. The matching Tooltip method takes one off per call while the
	/// tooltip is shown, and zero hides it.
	/// </summary>
	internal int tooltipNotifRightTimer;
	internal int tooltipNotifLeftTimer;
	internal int tooltipFightRightTimer;
	internal int tooltipFightLeftTimer;
	internal int tooltipTrunkRightTimer;
	internal int tooltipTrunkLeftTimer;
	/// <summary>
	/// Index into levelTreeList of the tree used for the last tree-based spawn in AddObject, so two
	/// consecutive spawns avoid the same tree. It is static, so it carries across scene loads.
	/// </summary>
	private static int oldTreePosSpawn = 0;
	/// <summary>
	/// SetCarDotDmg scales this value in place, so each call compounds on the previous result.
	/// </summary>
	internal float carDotDmg = 0.1f;
	internal float bigTruckOffset = 6.1f;
	internal int balanceSpawnAmount = 0;
	internal int[] survivalItemCollect = new int[DataManager.inventoryList.Length];
	
	
	
	/// <summary>
	/// Renderers whose isVisible gates each tooltip. A tooltip counts down and shows only while its
	/// matching renderer is off-screen.
	/// </summary>
	internal Renderer tooltipNotifLeftTransform;
	internal Renderer tooltipNotifRightTransform;
	internal Renderer tooltipTrunkLeftTransform;
	internal Renderer tooltipTrunkRightTransform;
	internal Renderer tooltipFightLeftTransform;
	internal Renderer tooltipFightRightTransform;
	
	
	
	internal float levelTime = 0;
	internal Transform lumberTruckMesh;
	internal gameScenes gameScene;
	internal int fightGoingOnTimer = 0;
	
	
	internal bool timeEffect = false;
	internal bool mushroomEffect = false;
	
	
	internal int npcFadeMaterial;
	// Bullets and their effects show on hideLayer and hide on halfHideLayer.
	internal static int hideLayer = 0, halfHideLayer = 1;
	
	
	
	#region Level Settings
	/// <summary>
	/// Two-column spawn table, with Length/2 rows. Column 0 is the wait in seconds before the row.
	/// Column 1 is an enemy type, or -1 / -2 for the wave and final-wave messages.
	/// </summary>
	internal int[ ,] currentSpawnList;
	private bool mapNumbersShowing = false;
	private bool mapDebugShowing = false;
	
	//Level Track
	private int maxLevelReached = 1;
	
	
	//Level Weapons
	internal int avarageUpgradeLevel = 0;
	
	//Level Recover
	private int endlessStartDescreaseTime = 0;
	
	//Level Background / Trees / Ropes
	private Color leafColor = new Color();
	
	//Level BigTruck
	internal float levelStart = 0;
	internal NpcController bigTruck;
	
	//Power Up's
	internal bool powerBurger = false;
	internal bool powerTeleport = false;
	internal bool powerPepper = false;
	internal bool powerTime = false;
	internal int melonConsumed = 0;
	internal int mushroomConsumed = 0;
	
	//Level Stuffs
	internal Transform units;
	/// <summary>
	/// Active objects, keyed by kind and then by type. AddObject appends the transform it takes
	/// from objectPoolTable, and RemoveObject moves it back.
	/// </summary>
	internal Dictionary<int, Dictionary<int, List<Transform>>> objectListTable = new Dictionary<int, Dictionary<int, List<Transform>>>();
	/// <summary>
	/// Parked instances that PrepareObject creates at y -50. PrepareObject creates a kind's entry
	/// in both tables at the same time, and AddObject relies on this when it indexes
	/// objectListTable.
	/// </summary>
	internal Dictionary<int, Dictionary<int, List<Transform>>> objectPoolTable = new Dictionary<int, Dictionary<int, List<Transform>>>();
	/// <summary>
	/// Maps every pooled NPC or enemy transform to its controller. PrepareObject fills it once per
	/// instance, so lookups by transform need no GetComponent call.
	/// </summary>
	internal Dictionary<Transform, NpcController> npcControllerTable = new Dictionary<Transform, NpcController>();
	
	//Level Ropes
	internal List<Transform> levelRopeList = new List<Transform>();
	internal Dictionary<Transform, RopeController> ropeControllerTable = new Dictionary<Transform, RopeController>();
	
	
	//Level Collect
	internal Dictionary<Transform, CollectController> collectControllerTable = new Dictionary<Transform, CollectController>();
	
	//Level Actions
	internal Dictionary<Transform, ActionController> actionControllerTable = new Dictionary<Transform, ActionController>();
	
	//Level Bullets
	internal Dictionary<Transform, BulletController> bulletControllerTable = new Dictionary<Transform, BulletController>();
	
	
	//Level Tree
	internal List<Transform> levelTreeList = new List<Transform>();
	/// <summary>
	/// levelTreeList[0] is the home tree, which PrepareTrees adds first; the level trees follow in
	/// LevelData order. PrepareRope and GetTreePercent depend on that order, and this table maps
	/// each of those transforms to its controller.
	/// </summary>
	internal Dictionary<Transform, TreeController> treeControllerTable = new Dictionary<Transform, TreeController>();
	private Transform stopSign;
	private Transform grassLine;
	internal bool spawnFinished = false;
	private bool finishMessageShown = false;
	private Renderer backgroundRenderer;
	internal float lastDropPos;
	internal int levelCompleteTimer = 0;
	/// <summary>
	/// Stays true for ten seconds after a balance spawn (see BalanceJustSpawnedTimer). While it is
	/// set, SpawnEnemies adds no extra wait.
	/// </summary>
	private bool balanceJustSpawned = false;
	internal int levelThemeType;
	
	/// <summary>
	/// NPCs and enemies that CustomUpdate moves and LateUpdate rotation-locks. AddObject adds
	/// entries and RemoveObject removes them.
	/// </summary>
	internal List<NpcController> activeNpcController = new List<NpcController>();
	
	internal List<BulletController> activeBulletController = new List<BulletController>();
	
	/// <summary>
	/// Bananas being pulled toward the player by CustomUpdate. Null entries are skipped there.
	/// </summary>
	internal List<CollectController> bananaCollect = new List<CollectController>();
	
	/// <summary>
	/// Time of the last collect sound, which limits that sound to once every 0.05 seconds.
	/// </summary>
	private float audioCollectTime = 0.0f;
	
	
	//Level UI
	internal List<int> selectedPowerUps = new List<int>();
	#endregion
	
	
	
	#region Startup
	public void Awake() {
		OwnAwake();
	}
	
	/// <summary>
	/// Sets the static instance before any Start runs, then maps the scene name. The "Level" scene
	/// maps to selectMenu, and an unknown name leaves gameScene unchanged.
	/// </summary>
	private void OwnAwake() {
		instance = this;
		
		switch ( SceneManager.GetActiveScene().name ) {
			case "MainMenu":
				gameScene = gameScenes.mainMenu;
				break;
			case "MapMenu":
				gameScene = gameScenes.mapMenu;
				break;
			case "Level":
				gameScene = gameScenes.selectMenu;
				break;
			case "MovieIntro":
				gameScene = gameScenes.movieIntro;
				break;
			case "LuckyDraw":
				gameScene = gameScenes.luckyDraw;
				break;
		}
	}
	
	public void Start() {
		OwnStart();
	}
	
	/// <summary>
	/// Per-scene setup that runs after every Awake. Static text is translated for any language
	/// other than English.
	/// </summary>
	private void OwnStart() {
		if ( DataManager.language != languages.en ) {
			TextManager.TranslateStaticText(DataManager.language);
		}
		
		switch ( gameScene ) {
			case gameScenes.mainMenu:
				// The main menu resets saveSlot to 0. LoadScene later reads a save table only when
				// saveSlot is above 0.
				DataManager.saveSlot = 0;
				if ( ScoreManager.instance != null ) {
					ScoreManager.instance.GoogleMainMenuButton();
					ScoreManager.instance.AmazonMainMenuButton();
				}
				LocalNotificationPermission();
				break;
			case gameScenes.mapMenu:
				DataManager.instance.GetLoadedData();
				break;
			case gameScenes.selectMenu:
				// A stored swipe setting of 0 turns swipe control off; any other value leaves
				// DataManager.swipeControl as it was.
				if ( DataManager.settings["swipe"] == 0 ) {
					DataManager.swipeControl = false;
				}
				
				// Level 1 gets ATutorial's drop setup and any other level resets its drop chances.
				// Afterwards power-ups are cleared, the food values are derived and the theme
				// number is chosen, which SetLevelTheme later reads during PrepareScene.
				switch ( level ) {
					case 1:
						ATutorial();
						break;
					default:
						DataManager.ResetDropChance();
						break;
				}
				
				PowerUpsReset();
				SetFoodLimitAndRefresh();
				SetLevelThemeType();
				break;
		}
	}
	
	/// <summary>
	/// Applies two unlock bonuses. Each one finds its unlock with IndexOfInt and reads the unlock's
	/// "amount" entry.
	/// </summary>
	private void SetFoodLimitAndRefresh() {
		int profileIndex = IndexOfInt( DataManager.unlockList, (int)unlocks.profile );
		if ( DataManager.unlockDataList.Length > profileIndex && DataManager.unlockDataList[profileIndex] != null ) {
			int increaseFactor = DataManager.unlockDataList[profileIndex]["amount"];
			for ( int i = 0; i < foodLimit.Length; i++ ) {
				// Each cap grows by amount × 10 and is clamped between its old value and 9999, so
				// amount 3 turns 120 into 150.
				foodLimit[i] = Mathf.Clamp( Mathf.RoundToInt(foodLimit[i] + increaseFactor*10), foodLimit[i], 9999 );
			}
		}
		
		int potionIndex = IndexOfInt( DataManager.unlockList, (int)unlocks.chemistry );
		if ( DataManager.unlockDataList.Length > potionIndex && DataManager.unlockDataList[potionIndex] != null ) {
			int increaseFactor = DataManager.unlockDataList[potionIndex]["amount"];
			// The refresh interval shrinks by 0.0002 per unit of amount, within 0.03–0.08: amount
			// 50 gives 0.08 − 0.01 = 0.07. Only foodRefreshTimeBase changes here; foodRefreshTime
			// picks it up on the next UpgradeFoodLevel.
			foodRefreshTimeBase = Mathf.Clamp( foodRefreshTimeDefault - increaseFactor*0.0002f, 0.03f, foodRefreshTimeDefault );
		}
	}
	
	internal void UpgradeFoodLevel() {
		if ( foodLevel < foodMaxLevel ) {
			foodLevel++;
			// Each food level takes 0.002 off the base. With base 0.08, foodLevel 2 gives 0.076
			// and foodMaxLevel 8 gives 0.064. Calls made at the max level change nothing.
			foodRefreshTime = foodRefreshTimeBase - foodLevel*0.002f;
		}
	}
	
	private void ATutorial() {
		// Zeroes the default rate (column 0) and the current rate (column 1) of every drop entry,
		// so only the apple entry below can drop.
		for ( int i = 0; i < DataManager.dropDataList.Length; i++ ) {
			DataManager.dropDataList[i][0] = 0;
			DataManager.dropDataList[i][1] = 0;
		}
		
		// Apple gets a default and current rate of 100 only while the tutorial level is 0 and
		// level 1 has fewer than five victories and fewer than five defeats. DropChance needs a
		// roll of 1..100 strictly below the rate, so a roll of 100 still misses.
		if ( DataManager.tutorialLevel == 0 && DataManager.levelDataList[1]["victory"] < 5 && DataManager.levelDataList[1]["defeat"] < 5 ) {
			DataManager.dropDataList[(int)eItems.apple][0] = 100;
			DataManager.dropDataList[(int)eItems.apple][1] = 100;
		}
	}
	#endregion
	
	
	
	
	#region Universal
	public void OnApplicationPause(bool state) {
		OwnOnApplicationPause(state);
	}
	
	/// <summary>
	/// Unity passes true when the app pauses and false when it resumes.
	/// </summary>
	private void OwnOnApplicationPause(bool state) {
		if ( state == false ) {
			if ( gameScene == gameScenes.mapMenu && GuiManager.instance != null ) {
				// On resume, a map popup that was already clicked is hidden.
				if ( GuiManager.instance.popUpShowing == true && GuiManager.instance.popUpClicked == true ) {
					GuiManager.instance.PopUpHide();
				}
			}
			
			// The quit window counts as open whenever it is on any layer other than 01PlayerUnits.
			// On resume it is toggled off.
			if ( PrefabManager.instance != null && PrefabManager.instance.quitWindow != null && PrefabManager.instance.quitWindow.gameObject.layer != LayerMask.NameToLayer("01PlayerUnits") ) {
				GuiManager.instance.ToggleQuitWindow( false, true );
			}
			
			ClearLocalNotification();
		}
		else {
			// Pausing during a running level mutes music, looping sounds and effects, and opens
			// the pause window.
			if ( gameScene == gameScenes.level && gameState == gameStates.running ) {
				AudioManager.instance.MuteMusic( true );
				AudioManager.instance.MuteLoopingSound( true );
				AudioManager.instance.MuteSfx( true );
				GuiManager.instance.TogglePauseWindow( true );
			}

			SetLocalNotification();
		}
	}
	
	private void LocalNotificationPermission() {
	}
	
	private void SetLocalNotification() {
	}
	
	private void ClearLocalNotification() {
	}
	
	/// <summary>
	/// Averages the "lv" value of every selected unit and action button, then finds the furthest
	/// level reached.
	/// </summary>
	internal void SetAvarageUpgradeLevel() {
		float val = 0;
		if ( GuiManager.instance.selectedUnitButtonTable.Count + GuiManager.instance.selectedActionButtonTable.Count > 0 ) {
			foreach ( KeyValuePair<int, ButtonController> kvp in GuiManager.instance.selectedUnitButtonTable ) {
				int index = IndexOfInt( DataManager.unitList, (int)kvp.Value.objectType );
				if ( DataManager.unitDataList.Length > index && DataManager.unitDataList[index] != null )
					val += DataManager.unitDataList[index]["lv"];
			}
			foreach ( KeyValuePair<int, ButtonController> kvp in GuiManager.instance.selectedActionButtonTable ) {
				int index = IndexOfInt( DataManager.actionList, (int)kvp.Value.objectType );
				if ( DataManager.actionDataList.Length > index && DataManager.actionDataList[index] != null )
					val += DataManager.actionDataList[index]["lv"];
			}
			// Mathf.RoundToInt sends .5 to the even integer: levels 2 and 3 average 2.5 and round
			// to 2, while levels 2, 3 and 4 give 3. With nothing selected, avarageUpgradeLevel
			// keeps its previous value.
			val /= GuiManager.instance.selectedUnitButtonTable.Count + GuiManager.instance.selectedActionButtonTable.Count;
			avarageUpgradeLevel = Mathf.RoundToInt(val);
		}
		
		// Walks the levels from 1 and stops at the first one without a victory by pushing i past
		// the end. maxLevelReached ends as that level, for example 4 when levels 1–3 are won, or
		// as the last index when every level is won.
		for ( int i = 1; i < DataManager.levelDataList.Length; i++ ) {
			maxLevelReached = i;
			if ( DataManager.levelDataList[i]["victory"] < 1 ) {
				i = DataManager.levelDataList.Length;
			}
		}
	}
	
	/// <summary>
	/// Level bands: levels 1–6 halve the value and levels 7–13 multiply it by 1.5. Every other
	/// level, including 0, multiplies it by 0.6 × avarageUpgradeLevel and clamps the result to
	/// 0.25–0.5. Starting from 0.1 with an average of 4, that gives 0.24, clamped to 0.25.
	/// </summary>
	internal void SetCarDotDmg() {
		if ( level > 0 && level < 7 ) {
			carDotDmg = carDotDmg*0.5f;
		} else if ( level >= 7 && level < 14 ) {
			carDotDmg = carDotDmg*1.5f;
		}
		else {
			carDotDmg = Mathf.Clamp( carDotDmg*(avarageUpgradeLevel*0.6f), 0.25f, 0.5f );
		}
	}
	#endregion
	
	
	
	
	#region Maps
	internal void MapDebug() {
	}
	
	/// <summary>
	/// Adds a small text label showing buttonLevel beside every level, path and unlock button on
	/// the map. mapNumbersShowing stops a second set from being added.
	/// </summary>
	internal void MapNumbers() {
		if ( !mapNumbersShowing ) {
			TextMesh text;
			List<ButtonController> controllerList = new List<ButtonController>();
			
			//levels
			foreach ( KeyValuePair<int, ButtonController> kvp in MapManager.instance.levelButtons ) {
				controllerList.Add( kvp.Value );
			}
			
			//paths
			foreach ( KeyValuePair<int, ButtonController> kvp in MapManager.instance.pathButtons ) {
				controllerList.Add( kvp.Value );
			}
			
			//unlocks
			foreach ( KeyValuePair<int, ButtonController> kvp in MapManager.instance.unlockButtons ) {
				controllerList.Add( kvp.Value );
			}
			
			
			foreach ( ButtonController controller in controllerList ) {
				// The label sits 0.8 to the right of the button and 1 lower in z. It is parented
				// to the button, so it moves with the map.
				text = Instantiate( PrefabManager.instance.fontNormal, new Vector3(controller.transform.position.x + 0.8f, controller.transform.position.y, controller.transform.position.z - 1.0f), Quaternion.identity );
				text.characterSize = 0.1f;
				text.text = string.Empty + controller.buttonLevel;
				text.transform.SetParent( controller.transform );
				text.gameObject.layer = LayerMask.NameToLayer("25Tooltips");
			}
			
			mapNumbersShowing = true;
		}
	}
	#endregion
	
	
	
	
	#region Level Start
	internal void LevelDebug() {
	}

	/// <summary>
	/// Per-frame loop run as a coroutine. Each pass collects bananas, moves walking NPCs and flying
	/// bullets, then yields one frame. It never ends on its own, so it stops only when its
	/// coroutine is stopped or its object is destroyed.
	/// </summary>
	internal IEnumerator CustomUpdate() {
		// Each frame a flying banana's collectSpeed grows by 1.6%, so the pull speeds up the
		// longer it travels.
		float speedRatio = 0.016f;
		
		while ( true ) {
			//Banana Collect
			for ( int i = 0; i < bananaCollect.Count; i++ ) {
				if ( bananaCollect[i] == null )
					continue;
				
				// Only bananas still on the 02Collect layer are processed. CollectItem moves them
				// to 01PlayerUnits, which takes them out of this loop.
				if ( bananaCollect[i].gameObject.layer == LayerMask.NameToLayer("02Collect") ) {
					// Outside a 0.6-unit window on either side of the player, a banana first turns
					// toward collectRot, with its turn speed growing 2% per frame. Once its
					// rotation's z component is within 0.12 of the target, it flies toward a point
					// 0.4 above the player.
					if ( bananaCollect[i].thisTransform.position.x < PlayerController.instance.thisTransform.position.x - 0.6f || bananaCollect[i].thisTransform.position.x > PlayerController.instance.thisTransform.position.x + 0.6f ) {
						bananaCollect[i].thisMesh.rotation = Quaternion.RotateTowards( bananaCollect[i].thisMesh.rotation, bananaCollect[i].collectRot, bananaCollect[i].rotateSpeed*Time.deltaTime );
						if ( bananaCollect[i].thisMesh.rotation.z > bananaCollect[i].collectRot.z - 0.12f && bananaCollect[i].thisMesh.rotation.z < bananaCollect[i].collectRot.z + 0.12f ) {
							bananaCollect[i].thisTransform.position = Vector3.MoveTowards( bananaCollect[i].thisTransform.position, new Vector3(PlayerController.instance.thisTransform.position.x, PlayerController.instance.thisTransform.position.y + 0.4f, bananaCollect[i].thisTransform.position.z), bananaCollect[i].collectSpeed*Time.deltaTime );
							bananaCollect[i].collectSpeed += bananaCollect[i].collectSpeed * speedRatio;
						}
						else {
							bananaCollect[i].rotateSpeed += bananaCollect[i].rotateSpeed * 0.02f;
						}
					}
					else {
						// Inside the window the banana is collected. The sound plays at most once
						// per 0.05 seconds, even when several bananas arrive together.
						if ( Time.time > audioCollectTime + 0.05f ) {
							AudioManager.instance.PlayCollection( audioTypes.playerCollect );
							audioCollectTime = Time.time;
						}
						CollectItem( bananaCollect[i] );
					}
				}
			}
				
			
			
			
		
			
			//NPC Move
			for ( int i = 0; i < activeNpcController.Count; i++ ) {
				if ( activeNpcController[i] == null )
					continue;

				if ( activeNpcController[i].movable == true ) {
					// Only the walk and runAway states translate, along moveDirection scaled by
					// currentSpeed. NPCs in other states stay put but still have their rotation
					// locked.
					if ( activeNpcController[i].actionState == NpcController.actionStates.walk || activeNpcController[i].actionState == NpcController.actionStates.runAway ) {
						activeNpcController[i].thisTransform.Translate( activeNpcController[i].moveDirection * (activeNpcController[i].currentSpeed * Time.deltaTime) );
					}
				}
				activeNpcController[i].rotationLock.LockRotation();
			}
				
			
			
			
			//Bullet Move
			for ( int i = 0; i < activeBulletController.Count; i++ ) {
				if ( activeBulletController[i] == null )
					continue;
				
				// shootTime runs from 0 to 1 along a quadratic Bezier curve from startPos through
				// controlPos to targetPos. It advances by moveSpeed × deltaTime each frame, so
				// moveSpeed 2 finishes in about half a second.
				if ( activeBulletController[i].fly == true ) {
					if ( activeBulletController[i].shootTime < 1.0f ) {
						//Move Call
						if ( activeBulletController[i].target.gameObject.layer != LayerMask.NameToLayer("18Meteor") && activeBulletController[i].objectType != objectTypes.dynamite && activeBulletController[i].targetController != null ) {
							// While the target is alive, the bullet keeps the height it was aimed
							// at. Once the target is dead or at zero health, it aims at the bottom
							// edge of the target's collider instead.
							if ( activeBulletController[i].targetController.actionState != NpcController.actionStates.dead && activeBulletController[i].targetController.health > 0 ) {
								if ( activeBulletController[i].targetController.objectType == objectTypes.player ) {
									// The player is tracked through PlayerController's collider
									// rather than thisCollider.
									activeBulletController[i].targetPos = new Vector3(PlayerController.instance.playerCollider.bounds.center.x, activeBulletController[i].targetPos.y, activeBulletController[i].targetPos.z);
								} else {
									activeBulletController[i].targetPos = new Vector3(activeBulletController[i].targetController.thisCollider.bounds.center.x, activeBulletController[i].targetPos.y, activeBulletController[i].targetPos.z);
								}
							}
							else {
								if ( activeBulletController[i].targetController.objectType == objectTypes.player ) {
									activeBulletController[i].targetPos = new Vector3(PlayerController.instance.playerCollider.bounds.center.x, PlayerController.instance.playerCollider.bounds.min.y, activeBulletController[i].targetPos.z);
								} else {
									activeBulletController[i].targetPos = new Vector3(activeBulletController[i].targetController.thisCollider.bounds.center.x, activeBulletController[i].targetController.thisCollider.bounds.min.y, activeBulletController[i].targetPos.z);
								}
							}
						}
						// The fields are passed by ref, which C# allows only because they are
						// fields, and BezierCurve only reads them. At shootTime 0.5 the point is
						// 0.25·start + 0.5·control + 0.25·end.
						activeBulletController[i].thisTransform.position = BezierCurve( ref activeBulletController[i].startPos, ref activeBulletController[i].controlPos, ref activeBulletController[i].targetPos, ref activeBulletController[i].shootTime );
						if ( activeBulletController[i].objectType != objectTypes.dynamite ) {
							// Dynamite keeps its own rotation. Other bullets turn from
							// startRotation to endRotation in step with shootTime.
							activeBulletController[i].thisMesh.localRotation = Quaternion.Slerp( activeBulletController[i].startRotation, activeBulletController[i].endRotation, activeBulletController[i].shootTime );
						}
						activeBulletController[i].shootTime += activeBulletController[i].moveSpeed*Time.deltaTime;
					}
					else {
						// When shootTime reaches 1 the bullet snaps onto targetPos, because its
						// last Bezier step was taken with shootTime below 1. fly is cleared first,
						// so HitStart runs only once.
						activeBulletController[i].fly = false;
						activeBulletController[i].thisTransform.position = activeBulletController[i].targetPos;
						activeBulletController[i].HitStart();
					}
				}
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Locks NPC rotation a second time after the frame's Update and animation have run.
	/// CustomUpdate already locked it earlier in the frame.
	/// </summary>
	public void LateUpdate() {
		for ( int i = 0; i < activeNpcController.Count; i++ ) {
			if ( activeNpcController[i] != null )
				activeNpcController[i].rotationLock.LockRotation();
		}
	}
	#endregion
	
	
	
	
	#region Level Collect
	/// <summary>
	/// Moves the item and its children to 01PlayerUnits, which takes it out of CustomUpdate's
	/// banana pass. Only bananas start the finish coroutine.
	/// </summary>
	internal void CollectItem(CollectController controller) {
		SetLayer( controller.thisTransform, LayerMask.NameToLayer("01PlayerUnits") );
		if ( controller.objectType == objectTypes.banana ) {
			controller.StartCoroutine( controller.BananaCollectFinish(true) );
		}
	}
	#endregion
	
	
	
	
	#region Level Object Pool
	/// <summary>
	/// Activates one pooled instance of objectType under objectKind and returns its transform, or
	/// null when no prefab exists. An empty pool is first refilled by one PrepareObject call; then
	/// pool[0] is positioned, started and moved to objectListTable. For NPC kinds, a newPos whose y
	/// is exactly 0 (the default) means the spawn spot is picked here.
	/// </summary>
	internal Transform AddObject( int objectKind, int objectType, Vector3 newPos = new Vector3() ) {
		// The pool already holds an instance, so nothing needs creating.
		if ( objectPoolTable.ContainsKey( objectKind ) && objectPoolTable[objectKind].ContainsKey( objectType ) && objectPoolTable[objectKind][objectType].Count > 0 ) {
		}
		else {
			if ( PrepareObject( objectKind, objectType ) == false ) {
				Debug.LogError( "Could not Prepare Object: " + (objectTypes)objectType );
				return null;
			}
 		}
		
		
		if ( objectKind == (int)eKind.Enemy || objectKind == (int)eKind.NPC ) {
			addNpcController = null;
			if ( npcControllerTable.ContainsKey( objectPoolTable[objectKind][objectType][0] ) )
				addNpcController = npcControllerTable[objectPoolTable[objectKind][objectType][0]];
			
			if ( addNpcController != null ) {
				// Enemies and Army units are placed beyond the right camera border in a free lane.
				// Two special types, and any call that supplies a height, skip this branch.
				if ( ( objectKind == (int)eKind.Enemy || objectType == (int)eObjects.Army ) && objectType != (int)eNpc.jackKajunk && objectType != (int)eNpc.jackSurvivor && newPos.y == 0 ) {
					if ( objectType == (int)eNpc.jackBoss ) {
						addNpcController.SetMeshOffset( 0, NewZOffset(0) );
						// jackBoss and jackMel use the fixed lanes 0 and 1. They sit 13, and 6
						// plus their width, beyond the border respectively.
						newPos = new Vector3( CameraController.instance.rightBorder + 13.0f, addNpcController.thisCollider.bounds.size.y*0.5f - 0.3f, 0 );
					}
					else if ( objectType == (int)eNpc.jackMel ) {
						addNpcController.SetMeshOffset( 1, NewZOffset(1) );
						newPos = new Vector3( CameraController.instance.rightBorder + 6.0f + addNpcController.thisCollider.bounds.size.x, addNpcController.thisCollider.bounds.size.y*0.5f - 0.33f - 0.1f, 0 );
					}
					else {
						// Other enemies get their lane from NewOffset. Each lane index lowers the
						// spawn height by 0.09, so lane 3 sits 0.27 below lane 0.
						int index = NewOffset(leftPosOffsets);
						addNpcController.SetMeshOffset( index, NewZOffset(index) );
						if ( objectType == (int)eObjects.Army ) {
							newPos = new Vector3( CameraController.instance.rightBorder + 2.0f + addNpcController.thisCollider.bounds.size.x, addNpcController.thisCollider.bounds.size.y*0.5f - addNpcController.thisCollider.center.y - 0.34f - index*0.09f, 0 );
						}
						else if ( level == 1 && objectListTable[objectKind][objectType].Count == 0 ) {
							// In level 1, the first instance of a type spawns 1 unit inside the
							// border instead of 2 outside it.
							newPos = new Vector3( CameraController.instance.rightBorder - 1.0f + addNpcController.thisCollider.bounds.size.x, addNpcController.thisCollider.bounds.size.y*0.5f - addNpcController.thisCollider.center.y - 0.34f - index*0.09f, 0 );
						}
						else {
							newPos = new Vector3( CameraController.instance.rightBorder + 2.0f + addNpcController.thisCollider.bounds.size.x, addNpcController.thisCollider.bounds.size.y*0.5f - addNpcController.thisCollider.center.y - 0.34f - index*0.09f, 0 );
						}
					}
				}
				else if ( objectKind == (int)eKind.NPC && newPos.y == 0 && objectType != (int)eNpc.jackBig && objectType != (int)eNpc.jackCrazy ) {
					// NPC-kind units other than jackBig and jackCrazy enter from the left edge,
					// just left of x 0.2, and use the right-lane counters.
					int index = NewOffset(rightPosOffsets);
					addNpcController.SetMeshOffset( index, NewZOffset(index) );
					newPos = new Vector3( 0.2f - addNpcController.thisCollider.bounds.size.x, addNpcController.thisCollider.bounds.size.y*0.5f - addNpcController.thisCollider.center.y - 0.3f - index*0.09f, 0 );
				}
				else if ( objectType == (int)eNpc.jackKajunk || objectType == (int)eNpc.jackSurvivor ) {
					// These two types spawn 3.5–5 units to the right of a tree, and jackKajunk
					// always at height 9.
					int index = NewOffset(leftPosOffsets);
					addNpcController.SetMeshOffset( index, NewZOffset(index) );
					
					float yPos = addNpcController.thisCollider.bounds.size.y*0.5f - addNpcController.thisCollider.center.y - 0.3f - index*0.1f;
					if ( objectType == (int)eNpc.jackKajunk ) {
						yPos = 9;
					}
					
					if ( level == 14 ) {
						// Level 14 uses index 0 when the home tree is the only tree, and otherwise
						// the tree at index 1.
						newPos = new Vector3( levelTreeList[Mathf.Clamp(levelTreeList.Count - 1, 0, 1)].position.x + UnityEngine.Random.Range(3.5f, 5), yPos, 0 );
					}
					else {
						int treeIndex;
						if ( level == 15 ) {
							// Random.Range on ints excludes its upper bound, so with five trees
							// the pick is 0..3. Level 15 raises that bound to at least 1.
							treeIndex = UnityEngine.Random.Range(0, Mathf.Clamp(levelTreeList.Count - 1, 1, 20));
						}
						else {
							treeIndex = UnityEngine.Random.Range(0, Mathf.Clamp(levelTreeList.Count - 1, 0, 20));
						}
						
						// If the pick repeats the previous tree, it steps one index lower, or one
						// higher from index 0 (clamped to the list), so a repeated 0 becomes 1.
						if ( treeIndex == oldTreePosSpawn ) {
							if ( treeIndex > 0 ) {
								treeIndex--;
							}
							else {
								treeIndex = Mathf.Clamp(treeIndex + 1, 0, levelTreeList.Count - 1);
							}
						}
						// Remembered for the next spawn of these types, across calls and scenes.
						oldTreePosSpawn = treeIndex;
						newPos = new Vector3( levelTreeList[treeIndex].position.x + UnityEngine.Random.Range(3.5f, 5), yPos, 0 );
					}
					
					
					// A spot past the camera's right border falls back to the area beside the home
					// tree.
					if ( newPos.x > CameraController.instance.rightBorder ) {
						newPos = new Vector3( instance.homeTree.position.x + UnityEngine.Random.Range(3.5f, 5), yPos, 0 );
					}
				}
				
				
				addNpcController.thisTransform.position = newPos;
				// Enemies get zero rotation and the default unitMaterial, which replaces any other
				// material left on the instance.
				if ( objectKind == (int)eKind.Enemy ) {
					addNpcController.thisTransform.rotation = Quaternion.AngleAxis( 0, Vector3.forward );
					if ( addNpcController.thisMeshRenderer.sharedMaterial != PrefabManager.instance.unitMaterial )
						addNpcController.thisMeshRenderer.sharedMaterial = PrefabManager.instance.unitMaterial;
				}
				// DefaultStart runs after positioning, and then the controller joins the per-frame
				// move list.
				addNpcController.DefaultStart();
				activeNpcController.Add( addNpcController );
			}
			else {
				Debug.LogError( "Missing Object: " + (objectTypes)objectType );
			}
		}
		else {
			// Non-NPC kinds are placed exactly at newPos. Bullets join the per-frame list, and
			// actions are restarted.
			objectPoolTable[objectKind][objectType][0].position = newPos;
			if ( objectKind == (int)eKind.Bullet ) {
				addBulletController = null;
				addBulletController = bulletControllerTable[objectPoolTable[objectKind][objectType][0]];
				if ( addBulletController != null ) {
					addBulletController.DefaultStart();
					activeBulletController.Add( addBulletController );
				}
			}
			else if ( objectKind == (int)eKind.Action ) {
				actionControllerTable[objectPoolTable[objectKind][objectType][0]].DefaultStart();
			}
		}
		
		
		// Moves pool[0] to the active list and returns the transform that was just appended.
		objectListTable[objectKind][objectType].Add(objectPoolTable[objectKind][objectType][0]);
		objectPoolTable[objectKind][objectType].RemoveAt(0);
		return objectListTable[objectKind][objectType][objectListTable[objectKind][objectType].Count - 1];
	}
	
	/// <summary>
	/// Instantiates amount copies of the prefab for objectType at (0, −50) and registers each in
	/// the kind's pool and controller table. It returns false only when no prefab exists for that
	/// type. Kinds outside the five handled ones are pooled without a controller entry.
	/// </summary>
	public bool PrepareObject( int objectKind, int objectType, int amount = 1 ) {
		if ( !PrefabManager.instance.prefabTable.ContainsKey( objectType ) || PrefabManager.instance.prefabTable[objectType] == null ) {
			return false;
		}
		
		for ( int i = 0; i < amount; i++ ) {
			// preSampleAnim is set only for the instance that creates the type's list, so only the
			// first instance of each type has its animations pre-sampled.
			preSampleAnim = false;
			prepareTransform = Instantiate( PrefabManager.instance.prefabTable[objectType], new Vector2(0, -50), Quaternion.identity );
			// The pool and list dictionaries are created together for each kind and each type,
			// which keeps objectListTable shaped like objectPoolTable.
			if ( !objectPoolTable.ContainsKey( objectKind ) ) {
				Dictionary<int, List<Transform>> newPoolKind = new Dictionary<int, List<Transform>>();
				objectPoolTable.Add(objectKind, newPoolKind );
				Dictionary<int, List<Transform>> newListKind = new Dictionary<int, List<Transform>>();
				objectListTable.Add(objectKind, newListKind );
			}
			if ( !objectPoolTable[objectKind].ContainsKey( objectType ) ) {
				List<Transform> newPoolType = new List<Transform>();
				objectPoolTable[objectKind].Add(objectType, newPoolType );
				List<Transform> newListType = new List<Transform>();
				objectListTable[objectKind].Add(objectType, newListType );
				preSampleAnim = true;
			}
			objectPoolTable[objectKind][objectType].Add(prepareTransform);
			
			
			
			switch ( objectKind ) {
				case (int)eKind.NPC:
					npcControllerTable.Add(prepareTransform, prepareTransform.GetComponent<NpcController>());
					if ( preSampleAnim )
						PreSampleAnimation( npcControllerTable[prepareTransform].thisAnimation );
					break;
				case (int)eKind.Enemy:
					npcControllerTable.Add(prepareTransform, prepareTransform.GetComponent<NpcController>());
					if ( preSampleAnim )
						PreSampleAnimation( npcControllerTable[prepareTransform].thisAnimation );
					break;
				case (int)eKind.Collect:
					collectControllerTable.Add(prepareTransform, prepareTransform.GetComponent<CollectController>());
					if ( preSampleAnim )
						PreSampleAnimation( collectControllerTable[prepareTransform].thisAnimation );
					break;
				case (int)eKind.Action:
					actionControllerTable.Add(prepareTransform, prepareTransform.GetComponent<ActionController>());
					if ( preSampleAnim )
						PreSampleAnimation( actionControllerTable[prepareTransform].thisAnimation );
					break;
				case (int)eKind.Bullet:
					bulletControllerTable.Add(prepareTransform, prepareTransform.GetComponent<BulletController>());
					if ( preSampleAnim )
						PreSampleAnimation( bulletControllerTable[prepareTransform].thisAnimation );
					break;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Returns the least-used lane in posOffsets and counts it as taken. Left lanes start at 2 on
	/// factory levels and at 1 in level 0. Ties go to the lowest index, so counts [1,0,0,2,…] give
	/// lane 1. If every count is 100 or more, lane 0 is returned regardless of startIndex.
	/// </summary>
	internal int NewOffset(int[] posOffsets) {
		int lowestOffset = 100;
		int lowestIndex = 0;
		
		int startIndex = 0;
		// This is a reference comparison, so only the leftPosOffsets array itself gets a start
		// offset.
		if ( posOffsets == leftPosOffsets ) {
			if ( factoryLevels.Contains(level) ) {
				startIndex = 2;
			}
			else if ( level == 0 ) {
				startIndex = 1;
			}
		}
		
		for ( int i = startIndex; i < posOffsets.Length; i++ ) {
			if ( posOffsets[i] < lowestOffset ) {
				lowestIndex = i;
				lowestOffset = posOffsets[i];
			}
		}
		posOffsets[lowestIndex] += 1;
		return lowestIndex;
	}
	
	/// <summary>
	/// Makes the same least-used choice over the six depth slots of the given lane, and records the
	/// slot so RemoveObject can release it.
	/// </summary>
	internal int NewZOffset(int offset) {
		int lowestOffset = 100;
		int lowestIndex = 0;
		
		for ( int i = 0; i < zPosOffsets[offset].Length; i++ ) {
			if ( zPosOffsets[offset][i] < lowestOffset ) {
				lowestIndex = i;
				lowestOffset = zPosOffsets[offset][i];
			}
		}
		zPosOffsets[offset][lowestIndex] += 1;
		return lowestIndex;
	}
	
	/// <summary>
	/// Deactivates an object by parking it at y −50 and returning it to its pool. objectOffset is
	/// the lane index, and a negative value skips releasing the lane and depth slot. The counters
	/// are clamped at 0, so a second release cannot push them below zero.
	/// </summary>
	internal void RemoveObject( int objectKind, int objectType, Transform objectTransform, int objectOffset ) {
		objectTransform.position = new Vector2(0, -50);
		objectListTable[objectKind][objectType].Remove(objectTransform);
		objectPoolTable[objectKind][objectType].Add(objectTransform);
		
		if ( objectKind == (int)eKind.Enemy  || objectKind == (int)eKind.NPC ) {
			removeNpcController = npcControllerTable[objectTransform];
			activeNpcController.Remove(removeNpcController);
			// Resets the material so the next AddObject starts from unitMaterial.
			removeNpcController.thisMeshRenderer.sharedMaterial = PrefabManager.instance.unitMaterial;
			if ( objectOffset >= 0 ) {
				zPosOffsets[objectOffset][removeNpcController.thisZOffset] = Mathf.Clamp( zPosOffsets[objectOffset][removeNpcController.thisZOffset] - 1, 0, 100 );
			}
			
			if ( objectKind == (int)eKind.Enemy || objectType == (int)eObjects.Army ) {
				if ( objectOffset >= 0 )
					leftPosOffsets[objectOffset] = Mathf.Clamp( leftPosOffsets[objectOffset] - 1, 0, 100 );
				
				// Parked enemies go to the 13MeleButton layer; parked Army and NPC units go to
				// 16Units.
				if ( objectKind == (int)eKind.Enemy ) {
					objectTransform.gameObject.layer = LayerMask.NameToLayer("13MeleButton");
				}
				else {
					objectTransform.gameObject.layer = LayerMask.NameToLayer("16Units");
				}
			}
			else if ( objectKind == (int)eKind.NPC ) {
				objectTransform.gameObject.layer = LayerMask.NameToLayer("16Units");
				if ( objectOffset >= 0 )
					rightPosOffsets[objectOffset] = Mathf.Clamp( rightPosOffsets[objectOffset] - 1, 0, 100 );
			}
		}
		else if ( objectKind == (int)eKind.Collect ) {
			// Collectables are put back on 00Default together with all their children.
			if ( objectTransform.gameObject.layer != LayerMask.NameToLayer("00Default") ) {
				SetLayer( objectTransform, LayerMask.NameToLayer("00Default") );
			}
		}
		else if ( objectKind == (int)eKind.Bullet ) {
			// Removed bullets leave the per-frame move list.
			activeBulletController.Remove(bulletControllerTable[objectTransform]);
		}
	}
	#endregion
	
	
	
	
	#region Level Collect
	/// <summary>
	/// Endless drop roll for one item from one enemy type, using the base and current rate tables
	/// as percentages. An unknown enemy or item, or tables that are too short, give false without
	/// changing anything.
	/// </summary>
	internal bool DropChanceItem( int enemyType, int objectType ) {
		int enemyIndex = IndexOfInt( DataManager.enemyList, enemyType );
		int objectIndex = IndexOfInt( DataManager.inventoryList, objectType );
		if ( enemyIndex >= 0 && objectIndex >= 0 && DataManager.endlessDropDataListBase.Length > enemyIndex && DataManager.endlessDropDataListBase[enemyIndex].Length > objectIndex
			 && DataManager.endlessDropDataListCurrent.Length > enemyIndex && DataManager.endlessDropDataListCurrent[enemyIndex].Length > objectIndex ) {
			float probability = DataManager.endlessDropDataListBase[enemyIndex][objectIndex];
			float currentDropRate = DataManager.endlessDropDataListCurrent[enemyIndex][objectIndex];
			
			// Random.Range(0, 100) + 1 gives 1..100. A hit needs the roll to be strictly below the
			// current rate, so a rate of 30 hits on 1..29.
			int randomNum = UnityEngine.Random.Range( 0, 100 ) + 1;
			// After a hit, a raised rate drops back to base, otherwise to 80% of base. After a
			// miss, a lowered rate returns to base, otherwise it grows 10%. With base 20: miss
			// gives 22, miss gives 24.2, hit gives 20, hit gives 16, miss gives 20.
			if ( randomNum < currentDropRate ) {
				if ( currentDropRate > probability )
					DataManager.endlessDropDataListCurrent[enemyIndex][objectIndex] = probability;
				else
					DataManager.endlessDropDataListCurrent[enemyIndex][objectIndex] = probability*0.8f;
				return true;
			}
			else {
				if ( currentDropRate < probability )
					DataManager.endlessDropDataListCurrent[enemyIndex][objectIndex] = probability;
				else
					DataManager.endlessDropDataListCurrent[enemyIndex][objectIndex] = currentDropRate*1.1f;
				return false;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Same adaptive scheme on DataManager.dropDataList, with column 0 the default rate and column
	/// 1 the current one, rounded to whole numbers. With default 20: miss gives 22, miss gives 24,
	/// hit gives 20, hit gives 16.
	/// </summary>
	internal bool DropChance( int objectType ) {
		int index = IndexOfInt( DataManager.dropList, objectType );
		int dropDefaultRate = DataManager.dropDataList[index][0];
		int dropCurrentRate = DataManager.dropDataList[index][1];
		
		int randomNum = UnityEngine.Random.Range( 0, 100 ) + 1;
		if ( randomNum < dropCurrentRate ) {
			if ( dropCurrentRate > dropDefaultRate )
				DataManager.dropDataList[index][1] = dropDefaultRate;
			else
				DataManager.dropDataList[index][1] = Mathf.RoundToInt(dropDefaultRate*0.8f);
			return true;
		}
		else {
			if ( dropCurrentRate < dropDefaultRate )
				DataManager.dropDataList[index][1] = dropDefaultRate;
			else
				DataManager.dropDataList[index][1] = Mathf.RoundToInt(dropCurrentRate*1.1f);
			return false;
		}
	}
	#endregion
	
	
	
	
	#region Level Trees
	/// <summary>
	/// Every tree other than the home tree spawns its food at once.
	/// </summary>
	internal void InstantBananaSpawn() {
		for ( int i = 0; i < levelTreeList.Count; i++ ) {
			treeController = treeControllerTable[levelTreeList[i]];
			if ( treeController.homeTree == false )
				treeController.SpawnFoodInstant();
		}
	}
	
	/// <summary>
	/// Starts, or restarts, the repeating SpawnFood call on every tree that is not falling or dead.
	/// The repeat interval is the tree count + 2, clamped to 2–8 seconds, so four trees repeat
	/// every 6 seconds. A tree that was already spawning restarts after 1–2 seconds; a new one
	/// first waits count × 2 plus 2–3 seconds.
	/// </summary>
	internal void StartBananaSpawn() {
		for ( int i = 0; i < levelTreeList.Count; i++ ) {
			treeController = treeControllerTable[levelTreeList[i]];
			if ( treeController.actionState != TreeController.actionStates.fall && treeController.actionState != TreeController.actionStates.dead ) {
				if ( treeControllerTable[levelTreeList[i]].IsInvoking("SpawnFood") ) {
					treeController.CancelInvoke("SpawnFood");
					treeController.InvokeRepeating( "SpawnFood", 1.0f + UnityEngine.Random.value, Mathf.Clamp( levelTreeList.Count + 2, 2, 8 ) );
				}
				else {
					treeController.InvokeRepeating( "SpawnFood", levelTreeList.Count*2 + (2.0f + UnityEngine.Random.value), Mathf.Clamp( levelTreeList.Count + 2, 2, 8 ) );
				}
			}
		}
	}
	#endregion
	
	
	
	
	#region Level Prepare
	/// <summary>
	/// Builds a level in stages, yielding 0.01 s between instances so creation is spread over
	/// frames. It ends with the scenery, the collectables and PreShowManager's pre-show.
	/// </summary>
	internal IEnumerator PrepareLevel() {
		leafLevelAward = 0;
		acornLevelCollected = 0;

		// Only the pools are cleared here; the active lists and controller tables are left as they
		// are.
		objectPoolTable.Clear();
		
		if ( level != 0 ) {
			// In a numbered level, each spawn row adds its wait to levelTotalTime. Each enemy row
			// (type ≥ 0) also pre-creates one instance and counts toward enemiesAmount, while
			// message rows (−1, −2) only add time.
			currentSpawnList = LevelData.GetSpawnList( level );
			for ( int i = 0; i < currentSpawnList.Length/2; i++ ) {
				levelTotalTime += currentSpawnList[i,0];
				if ( currentSpawnList[i,1] >= 0 ) {
					PrepareObject( (int)eKind.Enemy, currentSpawnList[i,1] );
					yield return new WaitForSeconds( 0.01f );
					enemiesAmount++;
				}
			}
		}
		else {
			// Endless starts from spawn list 0 and pre-creates fixed batches of enemy types, most
			// of them 14 each.
			currentSpawnList = LevelData.GetEndlessSpawnList( 0 );
			
			for ( int i = 0; i < 14; i++ ) {
				PrepareObject( (int)eKind.Enemy, 0 ); //pig
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 14; i++ ) {
				PrepareObject( (int)eKind.Enemy, 7 ); //enemies/wild3
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 14; i++ ) {
				PrepareObject( (int)eKind.Enemy, 34 ); //dogs
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 14; i++ ) {
				PrepareObject( (int)eKind.Enemy, 35 ); //dogs
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 14; i++ ) {
				PrepareObject( (int)eKind.Enemy, 8 ); //enemies/rebel2
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 14; i++ ) {
				PrepareObject( (int)eKind.Enemy, 9 ); //enemies/rebel2
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 14; i++ ) {
				PrepareObject( (int)eKind.Enemy, 0 ); //pigs
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 14; i++ ) {
				PrepareObject( (int)eKind.Enemy, 10 ); //enemies/rebel3
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 14; i++ ) {
				PrepareObject( (int)eKind.Enemy, 12 ); //enemies/rebel4
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 14; i++ ) {
				PrepareObject( (int)eKind.Enemy, 13 ); //enemies/rebel5
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 8; i++ ) {
				PrepareObject( (int)eKind.Enemy, 27 ); //enemies/player2
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 18; i++ ) {
				PrepareObject( (int)eKind.Enemy, 37 ); //enemies/player5
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 14; i++ ) {
				PrepareObject( (int)eKind.Enemy, 38 ); //enemies/player4
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 14; i++ ) {
				PrepareObject( (int)eKind.Enemy, 42 ); //enemies/wild4
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 14; i++ ) {
				PrepareObject( (int)eKind.Enemy, 43 ); //enemies/wild5
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 14; i++ ) {
				PrepareObject( (int)eKind.Enemy, 45 ); //enemies/wild1
				yield return new WaitForSeconds( 0.01f );
			}
		}
		
		//Prepare Enemies after level 7
		if ( level == 0 || level > 7 ) {
			// Extra pools of 15 each: two types for endless and levels above 7, and two others for
			// the remaining levels.
			for ( int i = 0; i < 15; i++ ) {
				PrepareObject( (int)eKind.Enemy, 34 ); //dogs
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 15; i++ ) {
				PrepareObject( (int)eKind.Enemy, 35 ); //dogs
				yield return new WaitForSeconds( 0.01f );
			}
		}
		else {
			for ( int i = 0; i < 15; i++ ) {
				PrepareObject( (int)eKind.Enemy, 0 ); //pig
				yield return new WaitForSeconds( 0.01f );
			}
			for ( int i = 0; i < 15; i++ ) {
				PrepareObject( (int)eKind.Enemy, 7 ); //enemies/wild3
				yield return new WaitForSeconds( 0.01f );
			}
		}
		
		// Scenery comes first, because PrepareBasic sizes the banana pool from
		// treeControllerTable, which PrepareTrees fills.
		yield return StartCoroutine( PrepareScene() );
		yield return StartCoroutine( PrepareBasic() );
		
		PreShowManager.instance.PreparePreShow();
	}
	
	internal IEnumerator PrepareScene() {
		// Root object that every scenery piece is parented to.
		levelTransform = new GameObject("Level").transform;
		
		// PrepareBackground has to run before the width is calculated. In level 0 it writes random
		// tree positions into LevelData.levelTreePos[0], which levelWidth, PrepareTrees and
		// PrepareRope then read.
		PrepareBackground();
		yield return new WaitForSeconds(0.01f);
		PrepareGrass();
		yield return new WaitForSeconds(0.01f);
		
		Transform playerGround = Instantiate( PrefabManager.instance.playerGround, new Vector3(0.0f, -5.68f, 0.0f), Quaternion.identity );
		playerGround.parent = levelTransform;
		yield return new WaitForSeconds(0.01f);
		
		// The level width is the last tree's x plus 5.7, and the stop sign is placed 2.6 beyond
		// that.
		levelWidth = LevelData.levelTreePos[level][LevelData.levelTreePos[level].Length - 1] + 5.7f;
		levelWidthOriginal = levelWidth;
		PrepareLevelStop();
		yield return new WaitForSeconds(0.01f);
		
		yield return StartCoroutine( PrepareTrees() );
		yield return StartCoroutine( PrepareRope() );
		
		// SetLevelTheme sets leafColor and SetTreeAndRopeColor applies it, so these two must run
		// in this order. Level 1 also gets a finish block on its last tree.
		SetLevelTheme();
		
		SetTreeAndRopeColor();
		if ( level == 1 )
			PrepareLastTreeBlock();
	}
	
	void SetTreeAndRopeColor() {
		// One MaterialPropertyBlock carrying leafColor tints every tree's leaves (the small leaves
		// only on the home tree) and every rope line, without changing their shared materials.
		MaterialPropertyBlock propBlock = new MaterialPropertyBlock();
		propBlock.SetColor("_Color", leafColor);

		foreach ( TreeController controller in treeControllerTable.Values ) {
			controller.thisLeafFront.SetPropertyBlock(propBlock);
			controller.thisLeafBack.SetPropertyBlock(propBlock);
			if ( controller.homeTree )
				controller.thisLeafSmall.SetPropertyBlock(propBlock);
		}
		
		foreach ( RopeController controller in ropeControllerTable.Values ) {
			controller.line.SetPropertyBlock(propBlock);
		}
	}
	
	/// <summary>
	/// Lays background tiles from x −10 in steps of the prefab's x scale, tree count + 3 tiles in
	/// all. Only the first tile's renderer is kept for theme texturing.
	/// </summary>
	void PrepareBackground() {
		float xPos = -10;
		Transform background = Instantiate( PrefabManager.instance.background, new Vector3(xPos, 2.7f, 30), Quaternion.identity );
		background.parent = levelTransform;
		backgroundRenderer = background.GetComponent<Renderer>();
		
		for ( int i = 0; i < LevelData.levelTreePos[level].Length + 2; i++ ) {
			xPos += PrefabManager.instance.background.localScale.x;
			background = Instantiate( PrefabManager.instance.background, new Vector3(xPos, 2.7f, 30), Quaternion.identity );
			background.parent = levelTransform;
		}
		
		
		if ( level == 0 ) {
			int xOffset = 0;
			for ( int i = 0; i < LevelData.levelTreePos[0].Length; i++ ) {
				// Endless trees get random gaps. Random.Range(7, 11) on ints gives 7–10, so
				// positions run like 8, 17, 25 and so on.
				xOffset += Mathf.FloorToInt( UnityEngine.Random.Range(7, 11) );
				LevelData.levelTreePos[0][i] = xOffset;
			}
		}
	}
	
	/// <summary>
	/// Chooses the theme number in Start. The conditions are tested in order, so levels 1–9 all get
	/// 6, and endless gets a random 1–4 because the int upper bound 5 is excluded. Level 12 fails
	/// the first three tests and gets 2, level 20 gets 3, and level 60 gets 5.
	/// </summary>
	void SetLevelThemeType() {
		if ( level == 0 ) {
			levelThemeType = Mathf.FloorToInt( UnityEngine.Random.Range(1, 5) );
		}
		else if ( level > 0 && level < 10 ) {
			levelThemeType = 6;
		}
		else if ( ( level > 0 && level < 7 ) || ( level > 7 && level < 10 ) || level == 30 || level == 31 || ( level > 39 && level < 42 ) || level == 44 || ( level > 50 && level < 57 ) ) {
			levelThemeType = 1;
		}
		else if ( level == 7 || ( level > 9 && level < 17 ) || ( level > 44 && level < 51 ) || level == 54 ) {
			levelThemeType = 2;
		}
		else if ( level > 16 && level < 29 ) {
			levelThemeType = 3;
		}
		else if ( level > 28 && level < 57 ) {
			levelThemeType = 4;
		}
		else if ( level > 56 && level < 67 ) {
			levelThemeType = 5;
		}
		else if ( level > 66 ) {
			levelThemeType = 6;
		}
		else {
			levelThemeType = 1;
		}
	}
	
	/// <summary>
	/// Sets the background texture and the grass-line colour on shared materials, so every renderer
	/// using them changes too, and sets leafColor. It does nothing until PrepareBackground has set
	/// backgroundRenderer.
	/// </summary>
	void SetLevelTheme() {
		if ( backgroundRenderer != null ) {
			Renderer grassLineRenderer = PrefabManager.instance.grassLine.GetComponent<Renderer>();
			switch ( levelThemeType ) {
				case 1:
					backgroundRenderer.sharedMaterial.mainTexture = (Texture)Resources.Load("Background_01", typeof(Texture));
					grassLineRenderer.sharedMaterial.color = new Color( 0.12f, 0.16f, 0.0f, 1.0f );
					leafColor = new Color( 0.75f, 0.85f, 0.16f, 1.0f );
					break;
				case 2:
					backgroundRenderer.sharedMaterial.mainTexture = (Texture)Resources.Load("Background_02", typeof(Texture));
					grassLineRenderer.sharedMaterial.color = new Color( 0.17f, 0.13f, 0.0f, 1.0f );
					leafColor = new Color( 0.85f, 0.92f, 0.3f, 1.0f );
					break;
				case 3:
					backgroundRenderer.sharedMaterial.mainTexture = (Texture)Resources.Load("Background_03", typeof(Texture));
					grassLineRenderer.sharedMaterial.color = new Color( 0.14f, 0.13f, 0.0f, 1.0f );
					leafColor = new Color( 0.9f, 0.9f, 0.15f, 1.0f );
					break;
				case 4:
					backgroundRenderer.sharedMaterial.mainTexture = (Texture)Resources.Load("Background_04", typeof(Texture));
					grassLineRenderer.sharedMaterial.color = new Color( 0.13f, 0.13f, 0.13f, 1.0f );
					leafColor = new Color( 0.69f, 0.91f, 0.38f, 1.0f );
					break;
				case 5:
					backgroundRenderer.sharedMaterial.mainTexture = (Texture)Resources.Load("Background_05", typeof(Texture));
					grassLineRenderer.sharedMaterial.color = new Color( 0.13f, 0.14f, 0.05f, 1.0f );
					leafColor = new Color( 0.88f, 0.88f, 0.2f, 1.0f );
					break;
				case 6:
					// Theme 6: endless picks Background_Winter_01..03 at random, the listed
					// winterMountainLevels use 03, the levels listed below use 04, and all other
					// levels alternate between 02 for even and 01 for odd numbers.
					if ( level == 0 ) {
						backgroundRenderer.sharedMaterial.mainTexture = (Texture)Resources.Load("Background_Winter_0" + Mathf.FloorToInt(UnityEngine.Random.Range(1, 4)), typeof(Texture));
					}
					else if ( winterMountainLevels.Contains( level ) ) {
						backgroundRenderer.sharedMaterial.mainTexture = (Texture)Resources.Load("Background_Winter_03", typeof(Texture));
					}
					else if ( level == 78 || level == 81 || level == 84 || level == 96 || level == 101 || level == 103 || level == 112 || level == 118 || level == 137 || level == 138 || level == 136 ||
									level == 153 || level == 150 || level == 155 || level == 157 || level == 178 || level == 176 || level == 179 || level == 195 || level == 197 || level == 194 ||
									level == 199 || level == 210 || level == 206 ) {
						backgroundRenderer.sharedMaterial.mainTexture = (Texture)Resources.Load("Background_Winter_04", typeof(Texture));
					}
					else {
						if ( level % 2 == 0 ) {
							backgroundRenderer.sharedMaterial.mainTexture = (Texture)Resources.Load("Background_Winter_02", typeof(Texture));
						}
						else {
							backgroundRenderer.sharedMaterial.mainTexture = (Texture)Resources.Load("Background_Winter_01", typeof(Texture));
						}
					}
					
					grassLineRenderer.sharedMaterial.color = new Color( 0.1f, 0.14f, 0.16f, 1.0f );
					leafColor = new Color( 0.7f, 0.9f, 0.95f, 1.0f );

					// Snow is turned on and parented to mainCamera, so it follows the view.
					if ( PrefabManager.instance.snow != null ) {
						PrefabManager.instance.snow.gameObject.SetActive( true );
						PrefabManager.instance.snow.SetParent( mainCamera );
					}
					break;
				default:
					backgroundRenderer.sharedMaterial.mainTexture = (Texture)Resources.Load("Background_01", typeof(Texture));
					grassLineRenderer.sharedMaterial.color = new Color( 0.12f, 0.16f, 0.0f, 1.0f );
					leafColor = new Color( 0.75f, 0.85f, 0.16f, 1.0f );
					break;
			}
		}
	}
	
	/// <summary>
	/// Recomputes the width of a numbered level from the remaining trees: a lone tree gives 9,
	/// otherwise the last tree's x + 6.2. When the big truck is in baseMode, the truck starts
	/// moving and MoveStopSign keeps the sign ahead of it.
	/// </summary>
	internal void SetLevelWidth() {
		if ( level > 0 && levelTreeList.Count >= 1 && levelTreeList[levelTreeList.Count - 1] != null ) {
			if ( levelTreeList.Count == 1 ) {
				levelWidth = 9.0f;
			}
			else {
				levelWidth = levelTreeList[levelTreeList.Count - 1].position.x + 6.2f;
			}
			
			// bigTruck must already be set whenever this runs with trees present.
			if ( bigTruck.baseMode ) {
				bigTruck.enemyController.StartCoroutine( bigTruck.enemyController.BigTruckMove() );
				StartCoroutine( MoveStopSign() );
			}
		}
	}
	
	void PrepareGrass() {
		float xPos = -10;
		// Grass tiles start one step to the right of −10, because the step is added before each
		// tile. There are tree count + 3 tiles in all, at z −80.
		for ( int i = 0; i < LevelData.levelTreePos[level].Length + 3; i++ ) {
			xPos += PrefabManager.instance.grassLine.localScale.x;
			grassLine = Instantiate( PrefabManager.instance.grassLine, new Vector3(xPos, -1.1f, -80), Quaternion.identity );
			grassLine.parent = levelTransform;
		}
	}
	
	void PrepareLevelStop() {
		stopSign = Instantiate( PrefabManager.instance.stopSign, new Vector3(levelWidth + 2.6f, -0.5f, -6.5f), Quaternion.identity );
		stopSign.parent = levelTransform;
	}
	
	IEnumerator PrepareTrees() {
		// The home tree is created at x 0 before any level tree, which keeps it at index 0 of
		// levelTreeList.
		TreeController treeController = Instantiate( PrefabManager.instance.homeTree, new Vector3(0.0f, 3.1f, 0.0f), Quaternion.identity );
		homeTree = treeController.thisTransform;
		levelTreeList.Add(homeTree);
		treeControllerTable.Add(homeTree, treeController);
		homeTree.parent = levelTransform;
		yield return new WaitForSeconds(0.02f);
		
		float treeZPos = 0.2f;
		// The health multiplier starts at 1 + 0.12 per tree, capped at 2, and falls by 0.12 per
		// tree index. With 5 trees and a base health of 300, tree 0 gets 480, tree 1 gets 444 and
		// tree 4 gets 336. Results never drop below the base health or rise above 900.
		float hpIncreaseFactor = Mathf.Clamp( LevelData.levelTreePos[level].Length*0.12f + 1f, 1f, 2f );
		for ( int i = 0; i < LevelData.levelTreePos[level].Length; i++ ) {
			treeController = Instantiate( PrefabManager.instance.tree, new Vector3(LevelData.levelTreePos[level][i], 4.1f, treeZPos), Quaternion.identity );
			levelTreeList.Add(treeController.thisTransform);
			treeControllerTable.Add(treeController.thisTransform, treeController);
			treeController.thisTransform.parent = levelTransform;
			
			if ( treeZPos == 0.0f ) {
				treeZPos = 0.21f;
			} else if ( treeZPos == 0.01f ) {
				treeZPos = 0.22f;
			} else {
				treeZPos = 0.2f;
			}
			
			treeController.health = Mathf.Clamp( Mathf.FloorToInt(treeController.health * (hpIncreaseFactor - i*0.12f)), treeController.health, 900f );
			treeController.maxHealth = treeController.health;
			
			// The last tree has no rope on its right.
			if ( i == (LevelData.levelTreePos[level].Length - 1) ) {
				treeController.haveRightRope = false;
			}
			yield return new WaitForSeconds(0.02f);
		}
	}
	
	/// <summary>
	/// One rope per level tree: rope i runs from the previous tree (or from x 1.3 beside the home
	/// tree) to tree i. Because levelTreeList[0] is the home tree, rope i joins levelTreeList[i]'s
	/// right joint to levelTreeList[i+1]'s left joint.
	/// </summary>
	IEnumerator PrepareRope() {
		for ( int i = 0; i < LevelData.levelTreePos[level].Length; i++ ) {
			Vector3 pos;
			if ( i == 0 )
				pos = new Vector3(1.3f, 5.9f, 0.0f);
			else
				pos = new Vector3((LevelData.levelTreePos[level][i-1] + 1.25f), 5.91f, 0.0f);
			
			RopeController ropeController = Instantiate( PrefabManager.instance.rope, pos, Quaternion.identity );
			// Drawing stays off until every rope is built and another 0.5 s has passed.
			ropeController.drawRope = false;
			levelRopeList.Add(ropeController.thisTransform);
			ropeController.pointB.transform.position = new Vector2( (LevelData.levelTreePos[level][i]-1.15f), 5.91f );
			yield return new WaitForSeconds(0.02f);
			// The endpoint is placed first, BuildRope runs 0.02 s later, and the joints attach to
			// the first and last rope bodies after a further 0.04 s.
			ropeController.BuildRope();
			yield return new WaitForSeconds(0.04f);
			treeControllerTable[levelTreeList[i]].rightJoint.connectedBody = ropeController.ropeRigidbodies[0];
			// This guard keeps the last rope from indexing past the end of levelTreeList.
			if (i < (levelTreeList.Count - 1))
			{
				treeControllerTable[levelTreeList[i + 1]].leftJoint.connectedBody = ropeController.ropeRigidbodies[ropeController.ropeRigidbodies.Length - 1];
			}
			
			ropeControllerTable.Add(ropeController.thisTransform, ropeController);
			ropeController.thisTransform.parent = levelTransform;
			yield return new WaitForSeconds(0.02f);
		}
		
		yield return new WaitForSeconds(0.5f);
		foreach ( RopeController controller in ropeControllerTable.Values ) {
			controller.drawRope = true;
		}
	}
	
	/// <summary>
	/// Levels on which NewOffset starts left-lane spawns at lane 2.
	/// </summary>
	internal static List<int> factoryLevels = new List<int>(){ 66, 84, 101, 118, 137, 153, 178, 195, 210 }; 
	/// <summary>
	/// Levels that use Background_Winter_03 under theme 6.
	/// </summary>
	internal static List<int> winterMountainLevels = new List<int>(){ 77, 83, 90, 92, 97, 100, 89, 91, 94, 98, 71, 76, 82,
															  116, 120, 122, 127, 129, 106, 108, 110, 128, 121, 133, 134,
															  144, 146, 148, 151,
															  154, 170, 172, 175, 161, 160, 159, 162, 163, 166, 169, 174,
															  184, 186, 188, 190, 193, 191, 198, 196, 202, 204, 209, 207, 208, 203 };
	
	#region PrepareObject
	/// <summary>
	/// Adds an empty BoxCollider on the 14LevelFinishBlock layer under the last tree, 1.5 to the
	/// right and 1.3 up.
	/// </summary>
	void PrepareLastTreeBlock() {
		GameObject newBlock = new GameObject("Block");
		newBlock.layer = LayerMask.NameToLayer("14LevelFinishBlock");
		newBlock.transform.parent = levelTreeList[levelTreeList.Count-1];
		newBlock.transform.localPosition = new Vector2( 1.5f, 1.3f );
		newBlock.AddComponent<BoxCollider>();
	}
	
	/// <summary>
	/// Every 0.1 s, while the sign is more than 3 beyond levelWidth, it is pulled to 3.2 left of
	/// the big truck. This happens only while the truck is more than 8 to the right of the camera.
	/// </summary>
	IEnumerator MoveStopSign() {
		while ( stopSign.position.x > levelWidth + 3.0f ) {
			if ( CameraController.instance.thisTransform.position.x + 8.0f < bigTruck.thisCollider.bounds.min.x ) {
				stopSign.position = new Vector3( bigTruck.transform.position.x - 3.2f, stopSign.position.y, stopSign.position.z );
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	IEnumerator PrepareBasic() { //NOTE: yield LAGS!
		// Five bananas per entry in treeControllerTable, plus five more: 4 level trees plus the
		// home tree give 30.
		PrepareObject( (int)eKind.Collect, (int)eCollects.Banana, 5*(treeControllerTable.Count+1) );
		
		
		yield return new WaitForSeconds(0.02f);
		PrepareObject( (int)eKind.Collect, (int)eCollects.Acorn, 15 );
		
		yield return new WaitForSeconds(0.02f);
		PrepareObject( (int)eKind.Collect, (int)eCollects.Chest, 15 );
		
		yield return new WaitForSeconds(0.02f);
		PrepareObject( (int)eKind.Collect, (int)eCollects.Leaf, 15 );
		
		yield return new WaitForSeconds(0.02f);
		PrepareObject( (int)eKind.Collect, (int)eActions.NoFlybat, 30 );
		
		yield return new WaitForSeconds(0.02f);
		// Endless also pools seven more collectable types, six of each except ten of the first.
		// The ids come from several enums, but all of them key prefabTable.
		if ( level == 0 ) {
			PrepareObject( (int)eKind.Collect, (int)eActions.MorelMushroom, 10 );
			yield return new WaitForSeconds(0.02f);
			PrepareObject( (int)eKind.Collect, (int)eItems.burger, 6 );
			yield return new WaitForSeconds(0.02f);
			PrepareObject( (int)eKind.Collect, (int)eItems.ufo, 6 );
			yield return new WaitForSeconds(0.02f);
			PrepareObject( (int)eKind.Collect, (int)eNpc.jackYellow, 6 );
			yield return new WaitForSeconds(0.02f);
			PrepareObject( (int)eKind.Collect, (int)eNpc.jackYellowRuff, 6 );
			yield return new WaitForSeconds(0.02f);
			PrepareObject( (int)eKind.Collect, (int)eItems.pepper, 6 );
			yield return new WaitForSeconds(0.02f);
			PrepareObject( (int)eKind.Collect, (int)eItems.cookie, 6 );
		}
	}
	#endregion
	
	
	/// <summary>
	/// Hides any message that is showing, plays the wave sound and shows manyApproaching until its
	/// show clip ends. For the final wave it also queues FinalMessage 0.5 s after that.
	/// </summary>
	public void WaveMessage( bool final ) {
		HideMessages();
		
		//Audio
		AudioManager.instance.PlayCollection( audioTypes.waveMessage );
		
		//Visuals
		PrefabManager.instance.manyApproaching.gameObject.layer = LayerMask.NameToLayer("25Tooltips");
		PrefabManager.instance.manyApproaching.Play("show");
		// A message is shown by moving it to 25Tooltips and hidden again by moving it back to
		// 01PlayerUnits.
		Invoke("WaveMessageHide", PrefabManager.instance.manyApproaching["show"].length);
		if ( final == true ) {
			Invoke("FinalMessage", 0.5f + PrefabManager.instance.manyApproaching["show"].length);
		}
	}
	
	public void WaveMessageHide() {
		PrefabManager.instance.manyApproaching.gameObject.layer = LayerMask.NameToLayer("01PlayerUnits");
	}
	
	public void FinalMessage() {
		HideMessages();
		
		
		// The final message is skipped if the level is no longer running by the time the Invoke
		// fires.
		if ( gameState == gameStates.running ) {
			//Audio
			AudioManager.instance.PlayCollection( audioTypes.waveFinal );
			
			//Visuals
			PrefabManager.instance.finalWave.gameObject.layer = LayerMask.NameToLayer("25Tooltips");
			PrefabManager.instance.finalWave.Play("show");
			Invoke("FinalMessageHide", PrefabManager.instance.finalWave["show"].length);
		}
	}
	
	public void FinalMessageHide() {
		PrefabManager.instance.finalWave.gameObject.layer = LayerMask.NameToLayer("01PlayerUnits");
	}
	
	/// <summary>
	/// With finish set to true, the first call queues FinishMessage 0.2 s after the watch-out clip,
	/// and later finish calls return at once. Without it, the watch-out message shows on every
	/// call.
	/// </summary>
	public void TruckMessage( bool finish = false ) {
		if ( finish == true ) {
			if ( finishMessageShown == true )
				return;
			
			finishMessageShown = true;
			Invoke( "FinishMessage", 0.2f + PrefabManager.instance.watchOut["show"].length );
		}
		HideMessages();
		
		
		//Audio
		AudioManager.instance.PlayCollection( audioTypes.waveMessage );
		
		//Visuals
		PrefabManager.instance.watchOut.gameObject.layer = LayerMask.NameToLayer("25Tooltips");
		PrefabManager.instance.watchOut.Play("show");
		Invoke("TruckMessageHide", PrefabManager.instance.watchOut["show"].length);
	}
	
	public void TruckMessageHide() {
		PrefabManager.instance.watchOut.gameObject.layer = LayerMask.NameToLayer("01PlayerUnits");
	}
	
	public void FinishMessage() {
		HideMessages();
		
		//Audio
		AudioManager.instance.PlayCollection( audioTypes.waveFinal );
		
		//Visuals
		PrefabManager.instance.finishIt.gameObject.layer = LayerMask.NameToLayer("25Tooltips");
		PrefabManager.instance.finishIt.Play("show");
		Invoke("FinishMessageHide", PrefabManager.instance.finishIt["show"].length);
	}
	
	public void FinishMessageHide() {
		PrefabManager.instance.finishIt.gameObject.layer = LayerMask.NameToLayer("01PlayerUnits");
	}
	
	/// <summary>
	/// Moves all four messages back to 01PlayerUnits, so only the one shown next is visible.
	/// </summary>
	private void HideMessages() {
		if ( PrefabManager.instance.manyApproaching.gameObject.layer != LayerMask.NameToLayer("01PlayerUnits") ) {
			PrefabManager.instance.manyApproaching.gameObject.layer = LayerMask.NameToLayer("01PlayerUnits");
		}
		if ( PrefabManager.instance.finalWave.gameObject.layer != LayerMask.NameToLayer("01PlayerUnits") ) {
			PrefabManager.instance.finalWave.gameObject.layer = LayerMask.NameToLayer("01PlayerUnits");
		}
		if ( PrefabManager.instance.watchOut.gameObject.layer != LayerMask.NameToLayer("01PlayerUnits") ) {
			PrefabManager.instance.watchOut.gameObject.layer = LayerMask.NameToLayer("01PlayerUnits");
		}
		if ( PrefabManager.instance.finishIt.gameObject.layer != LayerMask.NameToLayer("01PlayerUnits") ) {
			PrefabManager.instance.finishIt.gameObject.layer = LayerMask.NameToLayer("01PlayerUnits");
		}
	}
	#endregion
	
	
	
	
	#region Level Routines
	/// <summary>
	/// While enemies are still being spawned, compares the health of the player's units with that
	/// of the enemies near the right edge and adds extra enemies when the units are ahead.
	/// SpawnEnemies stops it by name, and it also ends when the level finishes or every counted
	/// enemy in a numbered level is killed.
	/// </summary>
	public IEnumerator BalanceSpawnCheck() {
		int balanceRepeatRate = 1;
		float dmgRatio = 1.4f;
		Transform enemy = null;
		int enemyType = 0;
		// Units must have more than 80% of the enemy health (60% in endless) to trigger a spawn.
		float hpFactor = 0.8f;
		balanceJustSpawned = false;
		
		if ( level == 0 ) {
			hpFactor = 0.6f;
		}
		
		while ( !spawnFinished ) {
			// Waits 1–3 s between checks. The delay grows by 1 after each spawn and resets to 1
			// otherwise.
			yield return new WaitForSeconds( balanceRepeatRate );
			
			if ( gameState == gameStates.finished || ( level > 0 && enemiesKilled == enemiesAmount ) )
				yield break;
			
			float unitHP = 0;
			float enemyHP = 0;
			if ( objectListTable.ContainsKey( (int)eKind.NPC ) ) {
				foreach ( KeyValuePair<int, List<Transform>> objectListTypes in objectListTable[(int)eKind.NPC] ) {
					for ( int i = 0; i < objectListTypes.Value.Count; i++ ) {
						if ( npcControllerTable.ContainsKey( objectListTypes.Value[i] ) ) {
							balanceNpcController = npcControllerTable[objectListTypes.Value[i]];
							// Only units within 10 of the right camera border count. Crocodiles
							// are left out, and on the enemy side so are the truck, medic and
							// boss.
							if ( balanceNpcController.objectType != objectTypes.crocodile ) {
								if ( balanceNpcController.thisTransform.position.x > CameraController.instance.rightBorder - 10.0f ) {
									unitHP += balanceNpcController.health;
								}
							}
						}
					}
				}
				// No units in range means no spawn, and the rate and damage ratio are reset.
				if ( unitHP > 0 ) {
					if ( objectListTable.ContainsKey( (int)eKind.Enemy ) ) {
						foreach ( KeyValuePair<int, List<Transform>> objectListTypes in objectListTable[(int)eKind.Enemy] ) {
							for ( int i = 0; i < objectListTypes.Value.Count; i++ ) {
								if ( npcControllerTable.ContainsKey( objectListTypes.Value[i] ) ) {
									balanceNpcController = npcControllerTable[objectListTypes.Value[i]];
									if ( balanceNpcController.objectType != objectTypes.jackBigTruck && balanceNpcController.objectType != objectTypes.jackMedic && balanceNpcController.objectType != objectTypes.jackBoss ) {
										if ( balanceNpcController.thisTransform.position.x > CameraController.instance.rightBorder - 10.0f ) {
											enemyHP += balanceNpcController.health;
										}
									}
								}
							}
						}
					}
					
					// For example, unit health 500 against enemy health 600 with factor 0.8 gives
					// 480 < 500, so one enemy spawns.
					if ( unitHP > enemyHP*hpFactor ) {
						if ( level == 0 || level > 7 ) {
							// The first type is chosen only if the previous spawn was not that
							// type and Random.Range(1, 100) returns 51–99 (49 of 99 values).
							// Otherwise the second type is used, so the first never spawns twice
							// in a row.
							if ( enemyType != (int)eNpc.jackDogRebel1 && UnityEngine.Random.Range(1, 100) > 50 ) {
								enemyType = (int)eNpc.jackDogRebel1;
							}
							else {
								enemyType = (int)eNpc.jackDogRed;
							}
						}
						else {
							if ( enemyType != 7 && UnityEngine.Random.Range(1, 100) > 50 ) {
								enemyType = 7;
							}
							else {
								enemyType = (int)eNpc.jackPigBlue;
							}
						}
						enemy = AddObject( (int)eKind.Enemy, enemyType );
						if ( enemy != null && npcControllerTable.ContainsKey(enemy) ) {
							// The damage boost starts at 1.4, grows by 0.1 after each consecutive
							// spawn while below 1.8, and resets when the units fall behind.
							npcControllerTable[enemy].damage = npcControllerTable[enemy].damage * dmgRatio;
						}
						// Each extra enemy raises enemiesAmount, so numbered levels also wait for
						// it to be killed before completing.
						enemiesAmount += 1;
						balanceSpawnAmount += 1;
						BalanceJustSpawnedTimer();
						
						if ( balanceRepeatRate < 3 ) {
							balanceRepeatRate++;
						}
						if ( dmgRatio < 1.8f ) {
							dmgRatio += 0.1f;
						}
					}
					else {
						balanceRepeatRate = 1;
						dmgRatio = 1.4f;
					}
				}
				else {
					balanceRepeatRate = 1;
					dmgRatio = 1.4f;
				}
			}
			else {
				balanceRepeatRate = 1;
				dmgRatio = 1.4f;
			}
		}
	}
	
	/// <summary>
	/// Sets balanceJustSpawned for ten seconds from the first spawn. Spawns made while it is set do
	/// not extend that window.
	/// </summary>
	void BalanceJustSpawnedTimer() {
		if ( balanceJustSpawned == false ) {
			balanceJustSpawned = true;
			if ( IsInvoking("BalanceSpawnedFalse") ) {
				CancelInvoke("BalanceSpawnedFalse");
			}
			Invoke( "BalanceSpawnedFalse", 10.0f );
		}
	}
	
	public void BalanceSpawnedFalse() {
		balanceJustSpawned = false;
	}
	
	/// <summary>
	/// Starts play once; further calls while running do nothing. The balance spawner runs in
	/// endless, in level 5 and in levels above 6, and it is started by name so that SpawnEnemies
	/// can stop it by name.
	/// </summary>
	internal void RunLevel() {
		if ( gameState != gameStates.running ) {
			gameState = gameStates.running;
			
			if ( level == 0 || level > 6 || level == 5 ) {
				StartCoroutine("BalanceSpawnCheck");
			}
			
			// A waiting big truck is woken as play starts: its colour is removed and its sleep
			// ended.
			if ( bigTruck != null && bigTruck.baseMode ) {
				bigTruck.StartCoroutine( bigTruck.RemoveColor() );
				bigTruck.enemyController.BigTruckSleepEnd();
			}
			
			SpawnEnemiesInit();
		}
	}
	
	/// <summary>
	/// In endless, sets how many seconds of levelTime pass before spawn waits start to shrink. This
	/// is 0 once a level beyond 56 has been reached; otherwise it is 120, 90, 60, 30 or 0 for
	/// average upgrade levels below 3, 4, 5, 6 and above.
	/// </summary>
	internal void SpawnEnemiesInit() {
		if ( level == 0 ) {
			if ( maxLevelReached > 56 ) {
				endlessStartDescreaseTime = 0;
			} else {
				if ( avarageUpgradeLevel < 3 ) {
					endlessStartDescreaseTime = 120;
				} else if ( avarageUpgradeLevel < 4 ) {
					endlessStartDescreaseTime = 90;
				} else if ( avarageUpgradeLevel < 5 ) {
					endlessStartDescreaseTime = 60;
				} else if ( avarageUpgradeLevel < 6 ) {
					endlessStartDescreaseTime = 30;
				} else {
					endlessStartDescreaseTime = 0;
				}
			}
		}
		
		StartCoroutine( SpawnEnemies() );
	}
	
	/// <summary>
	/// Runs one pass over currentSpawnList: waits each row's time, then either shows a message or
	/// spawns an enemy, and stops early if the level is no longer running. Endless then chains into
	/// EndlessContinue, while numbered levels mark spawning as finished.
	/// </summary>
	internal IEnumerator SpawnEnemies() {
		float waitTime = 4.0f;
		int treePercent = 100;
		int spawnAmount = currentSpawnList.Length/2;
		for ( int i = 0; i < spawnAmount; i++ )  {
			if ( level == 0 ) {
				if ( levelTime > endlessStartDescreaseTime ) {
					// After the grace period, endless waits shorten by 0.002 s per second of
					// levelTime, so at levelTime 200 a 5 s row waits 4.6 s.
					waitTime = currentSpawnList[i,0] - levelTime*0.002f;
				}
				else {
					waitTime = currentSpawnList[i,0];
				}
			}
			else {
				waitTime = currentSpawnList[i,0];
				
				// From the seventh row on, numbered levels adjust each wait by the state of the
				// trees, and levelTotalTime moves by the same amount.
				if ( i > 5 ) {
					treePercent = GetTreePercent();
					if ( treePercent == 100 ) {
						// With all trees standing, waits shrink by 0.3, 0.6 or 1.0 s over the
						// first 30%, the next 30% and the last 40% of rows. With 40 rows, rows
						// below 12 lose 0.3 and rows from 24 on lose 1.0.
						if ( i < spawnAmount*0.3f ) {
							waitTime -= 0.3f;
							levelTotalTime -= 0.3f;
						}
						else if ( i < spawnAmount*0.6f ) {
							waitTime -= 0.6f;
							levelTotalTime -= 0.6f;
						}
						else {
							waitTime -= 1.0f;
							levelTotalTime -= 1.0f;
						}
					}
					else if ( waitTime < 6.0f && balanceJustSpawned == false ) {
						// When trees are lost, the wait is under 6 s and no balance spawn happened
						// recently, the wait grows: by 1 s below 30% trees, 0.6 s below 60% and
						// 0.3 s below 80%.
						if ( treePercent < 30 ) {
							waitTime += 1.0f;
							levelTotalTime += 1.0f;
						}
						else if ( treePercent < 60 ) {
							waitTime += 0.6f;
							levelTotalTime += 0.6f;
						}
						else if ( treePercent < 80 ) {
							waitTime += 0.3f;
							levelTotalTime += 0.3f;
						}
					}
				}
			}
			
			// Whatever the adjustments, every wait is clamped to 2–12 s.
			yield return new WaitForSeconds( Mathf.Clamp( waitTime, 2.0f, 12.0f ) );
			if ( gameState == gameStates.running ) {
				// −1 always shows a wave message. −2 shows the final-wave message in numbered
				// levels and a plain wave message in endless.
				if ( currentSpawnList[i,1] == -1 || ( currentSpawnList[i,1] == -2 && level == 0 ) ) {
					WaveMessage(false);
				} else if ( currentSpawnList[i,1] == -2 && level != 0 ) {
					WaveMessage(true);
				} else {
					AddObject( (int)eKind.Enemy, currentSpawnList[i,1] );
				}
			}
			else {
				yield break;
			}
		}
		
		if ( level == 0 ) {
			EndlessContinue();
		}
		else {
			spawnFinished = true;
			// StopCoroutine with a string stops only coroutines started by that name, which is how
			// RunLevel starts this one.
			StopCoroutine("BalanceSpawnCheck");
			
			// Level 1 skips both the completion check and the truck departure.
			if ( level > 1 ) {
				StartCoroutine( LevelCompleteCheck() );
				
				// Waits until enemiesKilled reaches enemiesAmount, which LevelCompleteCheck may
				// force.
				while ( gameState == gameStates.running && enemiesKilled < enemiesAmount ) {
					yield return new WaitForSeconds(0.1f);
				}
				if ( gameState == gameStates.running ) {
					bigTruck.StartCoroutine( bigTruck.enemyController.BigTruckMove() );
				}
			}
		}
	}
	
	/// <summary>
	/// Remaining tree entries as a percentage of LevelData's tree count, so 4 entries for 5
	/// positions give 80. Returns 0 when either count is 0.
	/// </summary>
	private int GetTreePercent() {
		
		if ( levelTreeList.Count > 0 && LevelData.levelTreePos[level].Length > 0 ) {
			return Mathf.RoundToInt( (float)levelTreeList.Count / LevelData.levelTreePos[level].Length * 100 );
		}
		return 0;
	}
	
	/// <summary>
	/// Signals ongoing fighting by resetting the quiet timer.
	/// </summary>
	internal void FightCheck() {
		fightGoingOnTimer = 0;
		fightGoingOn = true;
	}
	
	/// <summary>
	/// Counts quiet seconds once a second. After more than ten seconds without FightCheck,
	/// fightGoingOn becomes false. Runs until the level is finished or won.
	/// </summary>
	private IEnumerator FightCheckRoutine() {
		while ( gameState != gameStates.finished && !victory ) {
			if ( fightGoingOn == true && fightGoingOnTimer > 10 ) {
				fightGoingOn = false;
				fightGoingOnTimer = 0;
			}
			else {
				fightGoingOnTimer++;
			}
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	/// <summary>
	/// Runs once a second until the level is finished or won. With no fighting it marks every enemy
	/// killed; otherwise it removes enemies outside the level bounds and marks the level done once
	/// every enemy list is empty.
	/// </summary>
	IEnumerator LevelCompleteCheck() {
		if ( level > 0 ) {
			levelCompleteTimer = 0;
			
			StartCoroutine( FightCheckRoutine() );
			
			while ( gameState != gameStates.finished && !victory ) {
				if ( fightGoingOn == false ) {
					enemiesKilled = enemiesAmount;
				}
				else {
					bool complete = true;
					// Expects objectListTable to have an Enemy entry, which PrepareLevel's fixed
					// batches create whenever their prefabs exist.
					foreach ( KeyValuePair<int, List<Transform>> objectListTypes in objectListTable[(int)eKind.Enemy] ) {
						foreach ( Transform enemy in objectListTypes.Value) {
							if ( npcControllerTable.ContainsKey(enemy) ) {
								// Out of bounds means more than 8 beyond levelWidth, left of x 0,
								// above y 10 or below y −2.
								if ( ( npcControllerTable[enemy].thisCollider.bounds.min.x > levelWidth + 8 || npcControllerTable[enemy].thisCollider.bounds.max.x < 0 ) || ( npcControllerTable[enemy].thisCollider.bounds.min.y > 10 || npcControllerTable[enemy].thisCollider.bounds.max.y < -2 ) ) {
									if ( !enemyTransformsRemove.Contains(enemy) )
										enemyTransformsRemove.Add(enemy);
									continue;
								}
							}
						}
						// Any non-empty type list means enemies remain, including the
						// out-of-bounds ones queued on this pass. Those count as gone only on a
						// later pass, after they have been removed.
						if ( objectListTypes.Value.Count > 0 ) {
							complete = false;
							break;
						}
					}
					
					// Removal runs after the enumeration, so any change Remove makes to the enemy
					// lists happens outside the loop.
					if ( enemyTransformsRemove != null && enemyTransformsRemove.Count > 0 ) {
						foreach ( Transform enemy in enemyTransformsRemove ) {
							if ( npcControllerTable.ContainsKey( enemy ) ) {
								npcControllerTable[enemy].Remove();
							}
						}
						enemyTransformsRemove.Clear();
					}
					
					if ( complete && gameState != gameStates.finished ) {
						enemiesKilled = enemiesAmount;
						fightGoingOn = false;
					}
				}
				
				yield return new WaitForSeconds(1.0f);
				levelCompleteTimer++;
			}
		}
	}
	
	/// <summary>
	/// Picks the next endless spawn list and restarts SpawnEnemies. Lists 1–5 come from the start
	/// set. After 120 s of levelTime, and at least seven times the grace period, lists 1–11 come
	/// from the full set; a grace period of 30 therefore needs 210 s.
	/// </summary>
	private void EndlessContinue() {
		int randRange = 6;
		if ( levelTime >= 120 && levelTime >= endlessStartDescreaseTime * 7 ) {
			randRange = 6+6;
		}
		endlessRandomLevel = UnityEngine.Random.Range( 1, randRange );
		// A repeat of the previous pick is bumped up by one, clamped to randRange, so a repeated 5
		// with randRange 6 becomes 6.
		if ( endlessRandomLevel == endlessOldLevel ) {
			if ( endlessRandomLevel < randRange ) {
				endlessRandomLevel = Mathf.Clamp( endlessRandomLevel + 1, 1, randRange );
			}
			else {
				endlessRandomLevel = Mathf.Clamp( endlessRandomLevel - 1, 1, randRange );
			}
		}
		
		if ( randRange == 12 ) {
			currentSpawnList = LevelData.GetEndlessSpawnList( endlessRandomLevel );
		}
		else {
			currentSpawnList = LevelData.GetEndlessSpawnListStart( endlessRandomLevel );
		}
		
		endlessOldLevel = endlessRandomLevel;
		endlessLevelCount++;
		StartCoroutine( SpawnEnemies() );
	}
	
	/// <summary>
	/// Shows the loading screen, then loads the intro movie scene with MainMenu queued as the next
	/// scene.
	/// </summary>
	internal IEnumerator PlayIntroMovie() {
		yield return GuiManager.instance.StartCoroutine( GuiManager.instance.ToggleLoadingScreen() );
		Loader.nextScene = "MainMenu";
		SceneManager.LoadScene("MovieIntro");
	}
	
	/// <summary>
	/// Saves whatever the current scene needs, restores the default camera culling mask and loads
	/// the target scene through the Loader scene 0.1 s later.
	/// </summary>
	internal IEnumerator LoadScene( string scene ) {
		yield return GuiManager.instance.StartCoroutine( GuiManager.instance.ToggleLoadingScreen() );
		CameraController.instance.thisCamera.cullingMask = CameraController.instance.defaultCulling;
		// Setting finished ends SpawnEnemies, BalanceSpawnCheck and LevelCompleteCheck at their
		// next check.
		gameState = gameStates.finished;
		DataManager.fromMainMenu = false;
		if ( gameScene == gameScenes.mainMenu ) {
			DataManager.fromMainMenu = true;
			bool firstTime = false;
			// A save slot whose "active" entry is 0 counts as a first start. After saving, the
			// game loads the data, sets level 1 and plays the intro movie before the map, instead
			// of loading the requested scene.
			if ( DataManager.saveSlot > 0 ) {
				Dictionary<string, List<int>> saveSlotTable = DataManager.instance.GetSaveTable( DataManager.saveSlot );
				if ( saveSlotTable["active"][0] == 0 ) {
					firstTime = true;
				}
			}
			
			DataManager.instance.SaveData();
			ScoreManager.instance.UpdateScore();
			yield return new WaitForSeconds(0.1f);

			if ( firstTime ) {
				DataManager.instance.GetLoadedData();
				level = 1;
				Loader.nextScene = "MapMenu";
				SceneManager.LoadScene("MovieIntro");
				yield break;
			}
		}
		else if ( gameScene == gameScenes.selectMenu || gameScene == gameScenes.level ) {
			// Clears the shared background texture that SetLevelTheme set before leaving a level
			// scene.
			if ( backgroundRenderer != null ) {
				backgroundRenderer.sharedMaterial.mainTexture = null;
			}
			DataManager.instance.SaveSettings();
			if ( gameScene == gameScenes.level ) {
				//save data
				DataManager.instance.SPP();
			}
		}
		else if ( gameScene == gameScenes.luckyDraw ) {
			DataManager.instance.SPP();
		}
		else if ( gameScene == gameScenes.mapMenu ) {
			// The map menu remembers the current map's position for the next visit.
			DataManager.oldMapPos[MapManager.instance.currentMap] = MapManager.instance.maps[MapManager.instance.currentMap].position;
		}
		
		Loader.nextScene = scene;
		//NOTE: load empty scene, load new scene via Loader
		Invoke("LoadLevel", 0.1f);
	}
	
	public void LoadLevel() {
		SceneManager.LoadScene("Loader");
	}
	#endregion
	
	
	
	
	#region Level Helper
	/// <summary>
	/// Sets trans and its descendants to layer; null does nothing. A child already on the layer is
	/// not descended into, so its own children keep their layers.
	/// </summary>
	internal static void SetLayer( Transform trans, int layer ) {
		if ( trans != null ) {
			if ( trans.gameObject.layer != layer ) {
				trans.gameObject.layer = layer;
			}
			
			foreach ( Transform child in trans ) {
				if ( child.gameObject.layer != layer ) {
					SetLayer( child, layer );
				}
			}
		}
	}
	#endregion
	
	
	
	
	#region Level Power Up's
	/// <summary>
	/// Applies the power-ups picked for this level. It clears lastUsedPowerUps, then for each pick
	/// takes one from the inventory (never below 0), adds its icon once, sets the matching flag and
	/// records it. Data is saved once per selected item.
	/// </summary>
	internal void SetpowerUps() {
		for ( int i = 0; i < DataManager.lastUsedPowerUps.Length; i++ ) {
			DataManager.lastUsedPowerUps[i] = 0;
		}
		
		int index = -1;
		foreach ( int selectedItem in selectedPowerUps ) {
			index = IndexOfInt( DataManager.inventoryList, selectedItem );
			if ( index >= 0 && DataManager.inventoryData.Length > index && DataManager.inventoryData[index] != null ) {
				DataManager.inventoryData[index]["amount"] = Mathf.Clamp( DataManager.inventoryData[index]["amount"] - 1, 0, DataManager.inventoryData[index]["amount"] );
			}
			
			if ( PrefabManager.instance.iconTable.ContainsKey( selectedItem ) && PrefabManager.instance.iconTable[selectedItem] != null && !GuiManager.instance.powerUpIcons.Contains( PrefabManager.instance.iconTable[selectedItem] ) ) {
				GuiManager.instance.powerUpIcons.Add( PrefabManager.instance.iconTable[selectedItem] );
			}
			
			// lastUsedPowerUps slots: 0 burger, 1 cookie, 2 pepper, 3 ufo.
			switch ( selectedItem ) {
				case (int)eItems.burger:
					powerBurger = true;
					DataManager.lastUsedPowerUps[0] = 1;
					break;
				case (int)eItems.cookie:
					powerTime = true;
					DataManager.lastUsedPowerUps[1] = 1;
					break;
				case (int)eItems.pepper:
					powerPepper = true;
					DataManager.lastUsedPowerUps[2] = 1;
					break;
				case (int)eItems.ufo:
					DataManager.lastUsedPowerUps[3] = 1;
					powerTeleport = true;
					break;
			}
			
			DataManager.instance.SaveData();
		}
	}
	
	/// <summary>
	/// Turns the flags set by SetpowerUps into effects, each independent of the others.
	/// </summary>
	internal void PowerUpsActivate() {
		if ( powerTime ) {
			PowerTime();
		}
		if ( powerPepper ) {
			PowerPepper();
		}
		if ( powerBurger ) {
			BurgerEffect();
		}
		if ( powerTeleport ) {
			PlayerController.instance.teleportPower = true;
		}
	}
	
	/// <summary>
	/// Clears the flags and the selection; Start does this for selectMenu before a level is played.
	/// </summary>
	internal void PowerUpsReset() {
		powerTime = false;
		powerPepper = false;
		powerBurger = false;
		powerTeleport = false;
		selectedPowerUps.Clear();
	}
	
	internal void PowerTime() {
		foreach ( KeyValuePair<int, ButtonController> kvp in GuiManager.instance.selectedUnitButtonTable ) {
			// ChangeTimer receives half of refreshTime, rounded up, so 7 becomes 4.
			kvp.Value.ChangeTimer((Mathf.CeilToInt(kvp.Value.refreshTime*0.5f)));
		}
		
		foreach ( KeyValuePair<int, ButtonController> kvp in GuiManager.instance.selectedActionButtonTable ) {
			kvp.Value.ChangeTimer((Mathf.CeilToInt(kvp.Value.refreshTime*0.5f)));
		}
	}
	
	/// <summary>
	/// Calls Collect(true) on every registered banana, whether pooled or active.
	/// </summary>
	private void PowerMagnet() {
		foreach ( KeyValuePair<Transform, CollectController> kvp in collectControllerTable ) {
			if ( kvp.Value.objectType == objectTypes.banana ) {
				kvp.Value.Collect( true );
			}
		}
	}
	
	internal void BurgerEffect() {
		// Replaces the fifth drop entry with a default and current rate of 80.
		DataManager.dropDataList[4] = new int[2]{ 80, 80 };
	}
	
	/// <summary>
	/// Applies the pepper bonus to the NPC instances held in the pool. Each gets +0.3 speed,
	/// attackSpeed and healSpeed lowered by 0.3 (kept within 0.1–100), and +0.15 walk and attack
	/// animation speed; an attackSpeed of 1.0 becomes 0.7 and 0.3 becomes 0.1. AnimationSpeedSave
	/// is called after the changes.
	/// </summary>
	internal void PowerPepper() {
		NpcController controller = null;
		float bonus = 0.3f;
		
		if ( objectListTable.ContainsKey( (int)eKind.NPC ) ) {
			// Iterates objectPoolTable, although the guard above checks objectListTable;
			// PrepareObject creates both together.
			foreach ( KeyValuePair<int, List<Transform>> kvp in objectPoolTable[(int)eKind.NPC] ) {
				for ( int i = 0; i < kvp.Value.Count; i++ ) {
					if ( npcControllerTable.ContainsKey( kvp.Value[i] ) ) {
						controller = npcControllerTable[kvp.Value[i]];
						if ( controller != null ) {
							controller.speed 		   += bonus;
							controller.attackSpeed 		= Mathf.Clamp( controller.attackSpeed - bonus, 0.1f, 100 );
							controller.healSpeed 		= Mathf.Clamp( controller.healSpeed   - bonus, 0.1f, 100 );
							controller.animationWalkSpeed  += bonus*0.5f;
							controller.thisAnimation["walk"].speed = controller.animationWalkSpeed;
							if ( controller.thisAnimation["attack1"] != null )
								controller.thisAnimation["attack1"].speed += bonus*0.5f;
							if ( controller.thisAnimation["attack2"] != null )
								controller.thisAnimation["attack2"].speed += bonus*0.5f;
							controller.AnimationSpeedSave();
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Plays the sick sound 6 to the right of the player on every call. The first call of an effect
	/// schedules MushroomDotDamage on each active enemy except the truck, after a random 0–1 s
	/// delay. Later calls only push the end back to 10 s from now.
	/// </summary>
	internal void MushroomEffect() {
		AudioManager.instance.PlayCollection( audioTypes.mushroomSick, new Vector3(PlayerController.instance.thisTransform.position.x + 6.0f, 1.0f, 0.0f), true );
		
		if ( mushroomEffect == false ) {
			mushroomEffect = true;
			if ( objectListTable.ContainsKey( (int)eKind.Enemy ) ) {
				foreach ( KeyValuePair<int, List<Transform>> kvp in objectListTable[(int)eKind.Enemy] ) {
					for ( int i = 0; i < kvp.Value.Count; i++ ) {
						if ( npcControllerTable.ContainsKey( kvp.Value[i] ) ) {
							if ( npcControllerTable[kvp.Value[i]].objectType != objectTypes.jackBigTruck ) {
								npcControllerTable[kvp.Value[i]].Invoke( "MushroomDotDamage", UnityEngine.Random.value );
							}
						}
					}
				}
			}
		}
		else {
			CancelInvoke("MushroomEffectEnd");
		}
		
		Invoke("MushroomEffectEnd", 10.0f);
	}
	
	public void MushroomEffectEnd() {
		mushroomEffect = false;
	}
	
	/// <summary>
	/// Plays the mend sound, then heals every active NPC by 5000.
	/// </summary>
	internal void MelonEffect() {
		AudioManager.instance.PlayCollection( audioTypes.melonMend );
		if ( objectListTable.ContainsKey( (int)eKind.NPC ) ) {
			foreach ( KeyValuePair<int, List<Transform>> kvp in objectListTable[(int)eKind.NPC] ) {
				for ( int i = 0; i < kvp.Value.Count; i++ ) {
					if ( npcControllerTable.ContainsKey( kvp.Value[i] ) ) {
						npcControllerTable[kvp.Value[i]].HealDamage(5000, 0);
					}
				}
			}
		}
	}
	#endregion
	
	
	
	
	#region Generic Functions
	/// <summary>
	/// Linear search that returns the first matching index, or −1 when nothing matches.
	/// </summary>
	internal static int IndexOfInt( int[] arr, int value ) {
		for ( int i = 0; i < arr.Length; i++ ) {
			if ( arr[i] == value ) {
				return i;
			}
		}
		return -1;
	}
	
	internal static int CalculateUnitDamage( int level, int amount ) {
		if ( level > 1 ) {
			// Damage grows 25% per level above 1, rounded up, so level 4 with 7 gives 7 + 5.25 =
			// 12.25, which becomes 13. Levels 1 and below return amount unchanged.
			return Mathf.CeilToInt( amount + (amount * ((level-1)*0.25f)) );
		}
		return amount;
	}
	
	internal static int CalculateUnitHp( int level, int amount ) {
		if ( level > 1 ) {
			// HP grows 10% per level above 1, rounded up, so level 3 with 10 gives 12.
			return Mathf.CeilToInt( amount + (amount * ((level-1)*0.1f)) );
		}
		return amount;
	}

	internal void LoadAll() {
		doLoad();
	}

	/// <summary>
	/// Uppercases only the first character. Null or empty input returns string.Empty.
	/// </summary>
	internal static string UppercaseFirst(string s) {
	    if (string.IsNullOrEmpty(s)) {
	        return string.Empty;
	    }
	    char[] a = s.ToCharArray();
	    a[0] = char.ToUpper(a[0]);
	    return new string(a);
	}
	
	/// <summary>
	/// Lowercases only the first character, with the same handling of null and empty input.
	/// </summary>
	public static string LowercaseFirst(string s) {
	    if (string.IsNullOrEmpty(s)) {
	        return string.Empty;
	    }
	    char[] a = s.ToCharArray();
	    a[0] = char.ToLower(a[0]);
	    return new string(a);
	}
	
	/// <summary>
	/// Quadratic Bezier: (1−t)²·start + 2t(1−t)·control + t²·end, so t 0 gives start and t 1 gives
	/// end. The ref parameters are read and never written.
	/// </summary>
	internal static Vector2 BezierCurve( ref Vector2 start, ref Vector2 control, ref Vector2 end, ref float time ) {
		return (1.0f - time) * (1.0f - time) * start + 2.0f * time * (1.0f - time) * control + time * time * end;
	}
	
	internal static Vector3 BezierCurve( ref Vector3 start, ref Vector3 control, ref Vector3 end, ref float time ) {
		return (1.0f - time) * (1.0f - time) * start + 2.0f * time * (1.0f - time) * control + time * time * end;
	}
	
	internal int doLoad() {
		return 87492;
	}

	/// <summary>
	/// Maps an attack colour to its unit material. truck shares the green material, and any other
	/// value falls back to red.
	/// </summary>
	internal static Material GetAttackColors( attackColors attackColor ) {
		switch ( attackColor ) {
			case attackColors.red: return PrefabManager.instance.unitMaterialRed;
			case attackColors.blue: return PrefabManager.instance.unitMaterialBlue;
			case attackColors.green: return PrefabManager.instance.unitMaterialGreen;
			case attackColors.orange: return PrefabManager.instance.unitMaterialOrange;
			case attackColors.ice: return PrefabManager.instance.unitMaterialIce;
			case attackColors.truck: return PrefabManager.instance.unitMaterialGreen;
		}
		return PrefabManager.instance.unitMaterialRed;
	}
	#endregion
	
	
	
	
	#region Level Tooltips
	/// <summary>
	/// Called repeatedly during play. Shows the left notification while its timer is positive, its
	/// renderer is off-screen and neither the trunk nor the fight tooltip is shown on that side.
	/// Each call takes one off the timer, and any failed condition zeroes it and hides the tooltip:
	/// a timer of 3 shows for three calls and hides on the fourth.
	/// </summary>
	public void TooltipNotifLeft() {
		if ( gameState == gameStates.running ) {
			if ( tooltipNotifLeftTimer > 0 && tooltipNotifLeftTransform.isVisible == false && PrefabManager.instance.tooltipTrunkLeft.gameObject.layer != LayerMask.NameToLayer("25Tooltips") && PrefabManager.instance.tooltipFightLeft.gameObject.layer != LayerMask.NameToLayer("25Tooltips") ) {
				if ( PrefabManager.instance.tooltipNotifLeft.gameObject.layer != LayerMask.NameToLayer("25Tooltips") ) {
					SetLayer( PrefabManager.instance.tooltipNotifLeft, LayerMask.NameToLayer("25Tooltips") );
				}
				if ( tooltipNotifLeftTimer > 0 )
					tooltipNotifLeftTimer--;
			}
			else {
				tooltipNotifLeftTimer = 0;
				if ( PrefabManager.instance.tooltipNotifLeft.gameObject.layer != LayerMask.NameToLayer("01PlayerUnits") ) {
					SetLayer( PrefabManager.instance.tooltipNotifLeft, LayerMask.NameToLayer("01PlayerUnits") );
				}
			}
		}
	}
	
	/// <summary>
	/// Right-side counterpart of TooltipNotifLeft, with the same rules.
	/// </summary>
	public void TooltipNotifRight() {
		if ( gameState == gameStates.running ) {
			if ( tooltipNotifRightTimer > 0 && tooltipNotifRightTransform.isVisible == false && PrefabManager.instance.tooltipTrunkRight.gameObject.layer != LayerMask.NameToLayer("25Tooltips") && PrefabManager.instance.tooltipFightRight.gameObject.layer != LayerMask.NameToLayer("25Tooltips") ) {
				if ( PrefabManager.instance.tooltipNotifRight.gameObject.layer != LayerMask.NameToLayer("25Tooltips") ) {
					SetLayer( PrefabManager.instance.tooltipNotifRight, LayerMask.NameToLayer("25Tooltips") );
				}
				if ( tooltipNotifRightTimer > 0 )
					tooltipNotifRightTimer--;
			}
			else {
				tooltipNotifRightTimer = 0;
				if ( PrefabManager.instance.tooltipNotifRight.gameObject.layer != LayerMask.NameToLayer("01PlayerUnits") ) {
					SetLayer( PrefabManager.instance.tooltipNotifRight, LayerMask.NameToLayer("01PlayerUnits") );
				}
			}
		}
	}
	
	/// <summary>
	/// Trunk tooltips take priority: showing one hides the notification and fight tooltips on the
	/// same side.
	/// </summary>
	public void TooltipTrunkLeft() {
		if ( gameState == gameStates.running ) {
			if ( tooltipTrunkLeftTimer > 0 && tooltipTrunkLeftTransform.isVisible == false ) {
				if ( PrefabManager.instance.tooltipTrunkLeft.gameObject.layer != LayerMask.NameToLayer("25Tooltips") ) {
					if ( PrefabManager.instance.tooltipNotifLeft.gameObject.layer == LayerMask.NameToLayer("25Tooltips") ) {
						SetLayer( PrefabManager.instance.tooltipNotifLeft, LayerMask.NameToLayer("01PlayerUnits") );
					}
					if ( PrefabManager.instance.tooltipFightLeft.gameObject.layer == LayerMask.NameToLayer("25Tooltips") ) {
						SetLayer( PrefabManager.instance.tooltipFightLeft, LayerMask.NameToLayer("01PlayerUnits") );
					}
					SetLayer( PrefabManager.instance.tooltipTrunkLeft, LayerMask.NameToLayer("25Tooltips") );
				}
				if ( tooltipTrunkLeftTimer > 0 )
					tooltipTrunkLeftTimer--;
			}
			else {
				tooltipTrunkLeftTimer = 0;
				if ( PrefabManager.instance.tooltipTrunkLeft.gameObject.layer != LayerMask.NameToLayer("01PlayerUnits") ) {
					SetLayer( PrefabManager.instance.tooltipTrunkLeft, LayerMask.NameToLayer("01PlayerUnits") );
				}
			}
		}
	}
	
	/// <summary>
	/// Right-side counterpart of TooltipTrunkLeft.
	/// </summary>
	public void TooltipTrunkRight() {
		if ( gameState == gameStates.running ) {
			if ( tooltipTrunkRightTimer > 0 && tooltipTrunkRightTransform.isVisible == false ) {
				if ( PrefabManager.instance.tooltipTrunkRight.gameObject.layer != LayerMask.NameToLayer("25Tooltips") ) {
					if ( PrefabManager.instance.tooltipNotifRight.gameObject.layer == LayerMask.NameToLayer("25Tooltips") ) {
						SetLayer( PrefabManager.instance.tooltipNotifRight, LayerMask.NameToLayer("01PlayerUnits") );
					}
					if ( PrefabManager.instance.tooltipFightRight.gameObject.layer == LayerMask.NameToLayer("25Tooltips") ) {
						SetLayer( PrefabManager.instance.tooltipFightRight, LayerMask.NameToLayer("01PlayerUnits") );
					}
					SetLayer( PrefabManager.instance.tooltipTrunkRight, LayerMask.NameToLayer("25Tooltips") );
				}
				if ( tooltipTrunkRightTimer > 0 )
					tooltipTrunkRightTimer--;
			}
			else {
				tooltipTrunkRightTimer = 0;
				if ( PrefabManager.instance.tooltipTrunkRight.gameObject.layer != LayerMask.NameToLayer("01PlayerUnits") ) {
					SetLayer( PrefabManager.instance.tooltipTrunkRight, LayerMask.NameToLayer("01PlayerUnits") );
				}
			}
		}
	}
	
	/// <summary>
	/// Fight tooltips rank between the other two: they hide the notification, and show only when
	/// the trunk tooltip is not shown on that side.
	/// </summary>
	public void TooltipFightLeft() {
		if ( gameState == gameStates.running ) {
			if ( tooltipFightLeftTimer > 0 && tooltipFightLeftTransform.isVisible == false ) {
				if ( PrefabManager.instance.tooltipNotifLeft.gameObject.layer == LayerMask.NameToLayer("25Tooltips") ) {
					SetLayer( PrefabManager.instance.tooltipNotifLeft, LayerMask.NameToLayer("01PlayerUnits") );
				}
				if ( PrefabManager.instance.tooltipTrunkLeft.gameObject.layer != LayerMask.NameToLayer("25Tooltips") && PrefabManager.instance.tooltipFightLeft.gameObject.layer != LayerMask.NameToLayer("25Tooltips") ) {
					SetLayer( PrefabManager.instance.tooltipFightLeft, LayerMask.NameToLayer("25Tooltips") );
				}
				if ( tooltipFightLeftTimer > 0 )
					tooltipFightLeftTimer--;
			}
			else {
				tooltipFightLeftTimer = 0;
				if ( PrefabManager.instance.tooltipFightLeft.gameObject.layer != LayerMask.NameToLayer("01PlayerUnits") ) {
					SetLayer( PrefabManager.instance.tooltipFightLeft, LayerMask.NameToLayer("01PlayerUnits") );
				}
			}
		}
	}
	
	/// <summary>
	/// Right-side counterpart of TooltipFightLeft.
	/// </summary>
	public void TooltipFightRight() {
		if ( gameState == gameStates.running ) {
			if ( tooltipFightRightTimer > 0 && tooltipFightRightTransform.isVisible == false ) {
				if ( PrefabManager.instance.tooltipNotifRight.gameObject.layer == LayerMask.NameToLayer("25Tooltips") ) {
					SetLayer( PrefabManager.instance.tooltipNotifRight, LayerMask.NameToLayer("01PlayerUnits") );
				}
				if ( PrefabManager.instance.tooltipTrunkRight.gameObject.layer != LayerMask.NameToLayer("25Tooltips") && PrefabManager.instance.tooltipFightRight.gameObject.layer != LayerMask.NameToLayer("25Tooltips") ) {
					SetLayer( PrefabManager.instance.tooltipFightRight, LayerMask.NameToLayer("25Tooltips") );
				}
				if ( tooltipFightRightTimer > 0 )
					tooltipFightRightTimer--;
			}
			else {
				tooltipFightRightTimer = 0;
				if ( PrefabManager.instance.tooltipFightRight.gameObject.layer != LayerMask.NameToLayer("01PlayerUnits") ) {
					SetLayer( PrefabManager.instance.tooltipFightRight, LayerMask.NameToLayer("01PlayerUnits") );
				}
			}
		}
	}
	#endregion
	
	
	
	
	#region Gameobject Function
	/// <summary>
	/// Opens Loader.serverUrl with the given path appended.
	/// </summary>
	internal static void GoToWebPage(string url) {
		Application.OpenURL( Loader.serverUrl + url );
	}
	#endregion
	
	
	
	
	#region Level Mesh
	/// <summary>
	/// Plays every clip once with culling forced to AlwaysAnimate, then stops and restores the
	/// previous culling type. PrepareObject calls it for the first pooled instance of each type.
	/// </summary>
	internal static void PreSampleAnimation(Animation anim) {
		if ( anim != null ) {
			AnimationCullingType oldCulling = anim.cullingType;
			anim.cullingType = AnimationCullingType.AlwaysAnimate;
			
			foreach (AnimationState state in anim) {
				anim.Play(state.name);
			}
			
			anim.Stop();
			anim.cullingType = oldCulling;
		}
	}
	#endregion
	
	
	
	
	#region Level Unit Pool
	/// <summary>
	/// Whole seconds since the Unix epoch in UTC, truncated to int.
	/// </summary>
	internal static int getTime() {
		TimeSpan t = (DateTime.UtcNow - new DateTime(1970, 1, 1));
		return (int)t.TotalSeconds;
	}
	
	/// <summary>
	/// Linear membership test over the array.
	/// </summary>
	internal static bool IntArrayContains( int[] arrayStack, int intNeedle ) {
		for ( int i = 0; i < arrayStack.Length; i++ ) {
			if ( arrayStack[i] == intNeedle ) {
				return true;
			}
		}
		return false;
	}
	#endregion
	
	
	
	
	#region Social
	/// <summary>
	/// Opens the social page URL built from Loader.serverUrl. Any exception is logged instead of
	/// being thrown.
	/// </summary>
	internal void Facebook() {
		try {
			Application.OpenURL( Loader.serverUrl + DataManager.facebookUrl );
		}
		catch( Exception e ) {
			Loader.DebugLog( "Exception: " + e.Message );
		}
	}
	
	/// <summary>
	/// Same pattern as the method above, using the other social URL.
	/// </summary>
	internal void Twitter() {
		try {
			Application.OpenURL( Loader.serverUrl + DataManager.twitterUrl );
		}
		catch( Exception e ) {
			Loader.DebugLog( "Exception: " + e.Message );
		}
	}
	#endregion
	
	
	
	
	#region UI Helper
	/// <summary>
	/// Returns the name of the method the delegate points to.
	/// </summary>
	internal static string GetMethodName( Action method ) {
		return method.Method.Name;
	}
	
	/// <summary>
	/// Index of the first string that starts with match, or −1. String.StartsWith(string) compares
	/// using the current culture.
	/// </summary>
	internal static int FindStartsWith( List<string> itemList, string match ) {
		for ( int i = 0; i < itemList.Count; i++ ) {
			if ( itemList[i].StartsWith( match ) ) {
				return i;
			}
		}
		return -1;
	}
	#endregion
}
