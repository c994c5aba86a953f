/*
 * Sets up and plays the scene shown before a level starts and after it is won. PreparePreShow
 * reads the level's spawn list, turns it into a weighted pick of enemy types, and places them on
 * fixed slots under enemyContainer, with an optional unlock item or a factory. PrepEnemy freezes
 * each placed enemy and records it in enemyAdded, which CheckNewEnemySpotted later scans for a
 * type the player has not defeated. ShowUnlockObject moves the camera to the display and sets the
 * GUI state. UnlockObject then plays the unlock sequence and loads the next scene, running
 * SurvivalUnlock and AnimalCheering on factory levels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PreShowManager : MonoBehaviour
{
  /// <summary>
  /// Singleton set by the first Awake; any later copy destroys its own GameObject.
  /// </summary>
  [HideInInspector]
  internal static PreShowManager instance;

  private Transform thisTransform;

  /// <summary>
  /// Copied from GameManager.level when the component is created, so it does not follow later
  /// changes to GameManager.level. Several methods read GameManager.level directly instead.
  /// </summary>
  private int level = GameManager.level;

  public Transform unitsVictory;
  public Transform unlockArrow;
  public Transform enemyContainer;
  public Transform unlockContainer;
  public ButtonController[] unlockButtons;
  public Transform newEnemySpotted;
  public Renderer newEnemySpottedTitle;
  public TextMesh newEnemySpottedText;
  public Animation factoryAnim;
  public Renderer factory1;
  public Renderer factory2;
  public Renderer[] factory1Cracks;
  public Renderer[] factory2Cracks;
  public Transform explotionBig;
  public Animation factoryReward;
  public Animation factoryRewardX3;
  public ParticleSystem particleEffect;
  public ParticleSystem factoryParticleEffect;

  /// <summary>
  /// Maps each unlock button's objectType, cast to int, to that button. The unlock code looks up a
  /// level's "unlockType" here to find the item to show.
  /// </summary>
  [HideInInspector]
  internal Dictionary<int, ButtonController> unlockButtonsDict = new Dictionary<int, ButtonController>();

  /// <summary>
  /// Every NPC passed through PrepEnemy, in placement order; CheckNewEnemySpotted searches this
  /// list.
  /// </summary>
  private List<NpcController> enemyAdded = new List<NpcController>();
  /// <summary>
  /// Local positions under enemyContainer for the pre-show enemies, eleven in all. PreparePreShow
  /// uses them front first, except for the types that seek the highest or lowest slot, and removes
  /// each slot once it is used.
  /// </summary>
  private List<Vector3> enemySlots = new List<Vector3>() {
    new Vector3(-0.7f, 0f, 0.2f),
    new Vector3(-2.2f, 0.75f, 2f),
    new Vector3(1.8f, 0.2f, 1f),
    new Vector3(0.3f, 0.3f, 1.1f),
    new Vector3(-2.5f, 0.05f, 0.3f),
    new Vector3(2.75f, 0, 0),
    new Vector3(-0.8f, 1, 3.1f),
    new Vector3(2.5f, 0.9f, 3),
    new Vector3(-1.5f, 0.2f, 1.2f),
    new Vector3(1f, 0.05f, 0.1f),
    new Vector3(-2.95f, 0.3f, 1.3f)
  };
  /// <summary>
  /// Local spot of the unlock item. When no item is shown it is pushed onto the front of the slot
  /// list, so the first enemy stands there instead.
  /// </summary>
  private Vector3 unlockItemPos = new Vector3(1f, 0.9f, 3);

  private Transform itemSlide;
  private ButtonController unlockItem;


  /// <summary>
  /// Fixed local spots for the type 49 and type 27 prefabs, which are placed apart from the
  /// weighted pick.
  /// </summary>
  private Vector3 bigTruckSlot = new Vector3(0.57f, 3, 8);
  private Vector3 truckSlot = new Vector3(0.15f, 2.9f, 7);

  /// <summary>
  /// Registers the singleton and builds unlockButtonsDict. Dictionary.Add throws if two buttons
  /// share an objectType.
  /// </summary>
  void Awake() {
    if(instance == null) {
      instance = this;
      thisTransform = transform;

      for(int i = 0; i < unlockButtons.Length; i++) {
        unlockButtonsDict.Add((int)unlockButtons[i].objectType, unlockButtons[i]);
      }
    }
    else {
      Destroy(gameObject);
    }
  }

  // Start is called before the first frame update
  void Start() {

  }

  /// <summary>
  /// Picks how many enemies the pre-show displays for the level, defaulting to 13 for any level no
  /// branch matches. The first match wins, so 66, 84 and 101 give 15 even though they fall in later
  /// ranges. Examples: level 1 gives 2, level 20 gives 7, level 65 gives 13, and level 117 or above
  /// gives 13.
  /// </summary>
  int EnemyAmount() {
    int enemyAmount = 13;
    if(level == 66 || level == 84 || level == 101) {
      enemyAmount = 15;
    }
    else if(level == 1) {
      enemyAmount = 2;
    }
    else if(level == 2 || level == 3 || level == 6) {
      enemyAmount = 3;
    }
    else if(level == 5 || level == 7 || level == 8) {
      enemyAmount = 4;
    }
    else if(level == 4 || level == 9 || level == 11 || level == 13 || level == 14) {
      enemyAmount = 5;
    }
    else if(level == 10 || level == 12 ||
    (level >= 15 && level < 18) || (level >= 67 && level < 77)) {
      enemyAmount = 6;
    }
    else if((level >= 18 && level < 35) || (level >= 77 && level < 87)) {
      enemyAmount = 7;
    }
    else if((level >= 35 && level < 52) || (level >= 87 && level < 97)) {
      enemyAmount = 8;
    }
    else if((level >= 52 && level < 59) || (level >= 97 && level < 107)) {
      enemyAmount = 9;
    }
    else if((level >= 59 && level < 65) || (level >= 107 && level < 117)) {
      enemyAmount = 10;
    }
    else if(level == 65) {
      enemyAmount = 13;
    }

    return enemyAmount;
  }

  /// <summary>
  /// Builds the pre-show for the current level in these steps: weight the spawn types, place the
  /// two truck types, pick the rest by weight, add the unlock item or free its slot, place each
  /// pick on a slot, and then set up the new-enemy marker and the factory or big truck.
  /// </summary>
  internal void PreparePreShow() {
    NpcController npcController = null;
    // The count can shrink below by one for each truck type placed on its own slot.
    int enemyAmount = EnemyAmount();

    Transform enemy = null;
    Dictionary<int, float> enemyRarityDict = new Dictionary<int, float>();
    // This is the same list object as enemySlots, not a copy, so the Insert and RemoveAt calls
    // below change the field itself.
    List<Vector3> tempEnemySlots = enemySlots;
    List<int> exceptionList2 = new List<int>();
    List<int> spawnedEnemyList = new List<int>();

    // Don't optimize during level 1 or 2
    if(level != 1 && level != 2) {
      // Types in this list start with weight 1 only when fewer than 6 enemies are shown. At 6 or 7
      // only 34 and 35 keep weight 1, and from 8 up all four start at 0. A repeat never raises
      // their weight.
      exceptionList2.Add(0);
      exceptionList2.Add(7);
      exceptionList2.Add(34);
      exceptionList2.Add(35);
    }

    // Moves the whole pre-show 15.6 units past the right edge of the level.
    thisTransform.position = new Vector3(GameManager.instance.levelWidth + 15.6f, -1, -5f);

    float enemyRarityThreshold = 0;
    int enemyType = 0;

    // Calculate the rarity of each unit
    for(int i = 0; i < GameManager.instance.currentSpawnList.Length / 2; i++) {
      // currentSpawnList is a two-dimensional array; Length / 2 counts its rows if it has two
      // columns, and column 1 holds the enemy type. Negative types are skipped.
      enemyType = GameManager.instance.currentSpawnList[i, 1];

      if(enemyType >= 0) {
        if(!enemyRarityDict.ContainsKey(enemyType)) {
          if(exceptionList2.Contains(enemyType)) {
            if(enemyAmount < 6) {
              enemyRarityDict.Add(enemyType, 1);
            }
            else if(enemyAmount < 8) {
              if(enemyType == 34 || enemyType == 35) {
                enemyRarityDict.Add(enemyType, 1);
              }
              else {
                enemyRarityDict.Add(enemyType, 0);
              }
            }
            else {
              enemyRarityDict.Add(enemyType, 0);
            }
          }
          else {
            enemyRarityDict.Add(enemyType, 1);
          }
        }

        else if(!exceptionList2.Contains(enemyType) && enemyRarityDict.ContainsKey(enemyType)) {
          // Each repeat adds 1, or 0.5 for types 9, 10, 12, 42 and 43, only while the weight is
          // below 3. For example, a +1 type seen five times goes 1, 2, 3 and then stays at 3,
          // while a 0.5 type seen four times reaches 2.5.
          if(enemyRarityDict[enemyType] < 3) {
            if(enemyType == 9 || enemyType == 12 || enemyType == 10 || enemyType == 43 || enemyType == 42) {
              enemyRarityDict[enemyType] += 0.5f;
            }
            else {
              enemyRarityDict[enemyType] += 1;
            }
          }
          // enemyRarityThreshold tracks the highest weight reached by a repeat, and it is the
          // starting threshold of the selection loop. If no type repeats it stays 0, and the loop
          // makes a single pass.
          if(enemyRarityDict[enemyType] > enemyRarityThreshold) {
            enemyRarityThreshold = enemyRarityDict[enemyType];
          }
        }
      }
    }

    // Type 27 is placed once on truckSlot, whatever its weight, and leaves the weighted pick. It
    // still takes one place out of enemyAmount.
    if(enemyRarityDict.ContainsKey(27)) {
      enemy = Instantiate(PrefabManager.instance.prefabTable[27], truckSlot, Quaternion.identity);
      enemy.SetParent(enemyContainer);
      enemy.localPosition = truckSlot;
      PrepEnemy(enemy.GetComponent<NpcController>());

      enemyRarityDict.Remove(27);
      enemyAmount -= 1;
    }

    // Type 49 is handled the same way on bigTruckSlot.
    if(enemyRarityDict.ContainsKey(49)) {
      enemy = Instantiate(PrefabManager.instance.prefabTable[49], bigTruckSlot, Quaternion.identity);
      enemy.SetParent(enemyContainer);
      enemy.localPosition = bigTruckSlot;
      PrepEnemy(enemy.GetComponent<NpcController>());

      enemyRarityDict.Remove(49);
      enemyAmount -= 1;
    }

    // The keys are copied first because enemyRarityDict is changed inside the loop below, and
    // changing a dictionary while enumerating its Keys throws.
    List<int> tempList = new List<int>();
    foreach(int value in enemyRarityDict.Keys) {
      tempList.Add(value);
    }

    // Get unit by rarity
    while(spawnedEnemyList.Count < enemyAmount && enemyRarityThreshold >= 0) {

      foreach(int value in tempList) {
        if(spawnedEnemyList.Count < enemyAmount && enemyRarityDict[value] >= enemyRarityThreshold) {
          // Types 13, 92 and 91 go to the front of the list, so they are placed first and normally
          // take the first free slot.
          if(value == 13 || value == 92 || value == 91) {
            // Insert ice_golem or snowmage or snowmage_elf at start
            spawnedEnemyList.Insert(0, value);
          }
          else {
            spawnedEnemyList.Add(value);
          }
          enemyRarityDict[value] -= 1;
        }
      }

      enemyRarityThreshold -= 1;
    }

    // Show unlock item when there is one
    if(ShouldShowUnlockItem()) {
      SetUnlockObject();
    }
    else {
      tempEnemySlots.Insert(0, unlockItemPos);
    }

    int slot = 0;
    float maxY = 0;
    float minY = 100f;

    // Each pick is created at the current first slot. Picks beyond the remaining slot count are
    // not created at all. A prefab with no NpcController or no collider keeps its spawn position,
    // and its slot is not used up.
    for(int i = 0; i < spawnedEnemyList.Count; i++) {
      slot = 0;
      maxY = 0;
      minY = 100f;

      if(tempEnemySlots.Count > 0) {
        // Create enemy
        enemy = Instantiate(PrefabManager.instance.prefabTable[spawnedEnemyList[i]], tempEnemySlots[0], Quaternion.identity);
        enemy.SetParent(enemyContainer);
        npcController = enemy.GetComponent<NpcController>();

        if(npcController != null && npcController.thisCollider != null) {
          npcController.thisActive = false;

          // These types take the free slot with the greatest y. Because maxY starts at 0, slot 0
          // is kept if no slot has y above 0.
          if(npcController.objectType == objectTypes.jackBigAxe || npcController.objectType == objectTypes.jackSanta) {
            // maxY resets to 0 for each enemy, so only slots above 0 can win. The first slot with
            // the highest y wins ties.
            for(int slotLoop = 0; slotLoop < tempEnemySlots.Count; slotLoop++) {
              if(tempEnemySlots[slotLoop].y > maxY) {
                maxY = tempEnemySlots[slotLoop].y;
                slot = slotLoop;
              }
            }
          }
          if(npcController.objectType == objectTypes.jackElf) {
            // minY starts at 100, so the first slot with the lowest y is always found.
            for(int slotLoop = 0; slotLoop < tempEnemySlots.Count; slotLoop++) {
              if(tempEnemySlots[slotLoop].y < minY) {
                minY = tempEnemySlots[slotLoop].y;
                slot = slotLoop;
              }
            }
          }

          // Place enemy on its slot, raised by its collider size
          enemy.localPosition = new Vector3(tempEnemySlots[slot].x, tempEnemySlots[slot].y + (npcController.thisCollider.size.y * 0.5f - npcController.thisCollider.center.y), tempEnemySlots[slot].z);

          tempEnemySlots.RemoveAt(slot);

          PrepEnemy(npcController);
        }
      }
    }

    // The marker is skipped on level 1 and on levels whose status is not 0.
    if(GameManager.level != 1 && DataManager.levelDataList[GameManager.level]["status"] == 0) {
      CheckNewEnemySpotted();
    }

    // Factory levels show the factory instead of the big truck. When the level's status is 1, both
    // factory renderers are moved to layer 1.
    if(GameManager.factoryLevels.Contains(GameManager.level)) {
      factoryAnim.transform.parent.gameObject.SetActive(true);

      if(DataManager.levelDataList[GameManager.level]["status"] == 1) {
        factory1.gameObject.layer = 1;
        factory2.gameObject.layer = 1;
      }
    }
    else {
      // Place big truck behind enemy
      GameManager.instance.AddObject((int)eKind.Enemy, (int)objectTypes.jackBigTruck, new Vector3((GameManager.instance.levelWidth + GameManager.instance.bigTruckOffset), 1.69f, -1));
    }
  }

  /// <summary>
  /// Freezes an enemy for display. Any enemy of type jackBigTruck gets its awake look, smoke and
  /// looping sound. Every enemy plays "idle", at speed 1.2 when that clip exists, and is recorded
  /// in enemyAdded. Play is called even when the "idle" state is missing.
  /// </summary>
  void PrepEnemy(NpcController npcController) {
    npcController.thisActive = false;

    if(npcController.objectType == objectTypes.jackBigTruck) {
      npcController.enemyController.BigTruckSleepHide();
      npcController.enemyController.BigTruckSmokeShow();
      npcController.enemyController.thisAudioLoop.Play();
    }

    if(npcController.starEffect != null) {
      GameManager.SetLayer(npcController.starEffect, 1);
    }

    if(npcController.thisAnimation["idle"] != null) {
      npcController.thisAnimation["idle"].speed = 1.2f;
    }
    npcController.thisAnimation.Play("idle");

    enemyAdded.Add(npcController);
  }

  /// <summary>
  /// Decides whether PreparePreShow displays the unlock item. Level 1 always shows it while
  /// tutorialLevel is 0. On other levels the item must not be a factory level, must have a
  /// non-negative unlockKind, must be past level 1 and must have a matching button. Kind 12 shows
  /// it unless the level's status is 1. Kinds 0, 8 and 11 show it only while the matching unit,
  /// action or special entry still has "lv" 0. Every other case returns false.
  /// </summary>
  bool ShouldShowUnlockItem() {
    bool showUnlockItem = false;

    // First level use Unit Unlockable
    if(level == 1 && DataManager.tutorialLevel == 0) {
      return true;
    }

    if(!GameManager.factoryLevels.Contains(level)
      && DataManager.levelDataList[level]["unlockKind"] >= 0 && level > 1
      && unlockButtonsDict.ContainsKey(DataManager.levelDataList[level]["unlockType"])
    ) {
      // Weapon level unlocks
      if(DataManager.levelDataList[level]["unlockKind"] == 12 && DataManager.levelDataList[level]["status"] != 1) {
        return true;
      }
      else if(DataManager.levelDataList[level]["unlockKind"] == 0
        && DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, DataManager.levelDataList[level]["unlockType"])]["lv"] == 0
      ) {
        return true;
      }
      else if(DataManager.levelDataList[level]["unlockKind"] == 8
        && DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, DataManager.levelDataList[level]["unlockType"])]["lv"] == 0
      ) {
        return true;
      }
      else if(DataManager.levelDataList[level]["unlockKind"] == 11
        && DataManager.specialUnlockDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, DataManager.levelDataList[level]["unlockType"])]["lv"] == 0
      ) {
        return true;
      }
    }

    return showUnlockItem;
  }

  internal void HidePreShow() {
    enemyContainer.gameObject.SetActive(false);
  }

  /// <summary>
  /// Activates the unlock button for this level's unlockType and positions it and the arrow above
  /// unlockItemPos. Does nothing if unlockKind is negative or no button matches.
  /// </summary>
  void SetUnlockObject() {
    if(DataManager.levelDataList[level]["unlockKind"] >= 0
      && unlockButtonsDict.ContainsKey(DataManager.levelDataList[level]["unlockType"])
    ) {
      unlockItem = unlockButtonsDict[DataManager.levelDataList[level]["unlockType"]];
      unlockItem.gameObject.SetActive(true);

      // Weapons use block mesh size, so it will just be top
      // Attack actions use passive item size as they are placed in scene like weapons
      if(DataManager.levelDataList[level]["unlockKind"] == 0) {
        // Kind 0 items sit with their collider bottom on unlockItemPos.y, at a fixed local z of 5,
        // and the arrow floats 0.5 above the top.
        unlockItem.thisTransform.localPosition = new Vector3(unlockItemPos.x, unlockItemPos.y + (unlockItem.thisCollider.size.y * 0.5f), 5f);

        unlockArrow.localPosition = new Vector3(unlockItemPos.x, unlockItemPos.y + unlockItem.thisCollider.size.y + 0.5f, unlockItemPos.z);
      }
      else {
        // Other kinds are nudged 0.1 to the right and 0.2 up, the arrow sits 1.1 above the top,
        // and the particle effect is moved to the item, 0.5 further back in z.
        unlockItem.thisTransform.localPosition = new Vector3((unlockItemPos.x + 0.1f), unlockItemPos.y + (unlockItem.thisCollider.size.y * 0.5f) + 0.2f, unlockItemPos.z);

        unlockArrow.localPosition = new Vector3(unlockItemPos.x, unlockItemPos.y + unlockItem.thisCollider.size.y + 1.1f, unlockItemPos.z);
        particleEffect.transform.position = new Vector3(unlockItem.transform.position.x, unlockItem.transform.position.y, unlockItem.transform.position.z + 0.5f);
      }
    }
  }

  /// <summary>
  /// Walks enemyList from index 1 and stops at the first listed type that has a defeat count of 0
  /// and matches an added NPC with a head. The "new enemy" marker is then placed over that NPC's HP
  /// bar position, with its title text and red colour. At most one marker is shown per pre-show,
  /// and the order follows enemyList, not placement.
  /// </summary>
  internal void CheckNewEnemySpotted() {
    for(int i = 1; i < DataManager.enemyList.Length; i++) {
      if(DataManager.enemyDefeated.Length > i && DataManager.enemyDefeated[i] == 0) {
        foreach(NpcController npcController in enemyAdded) {
          if(DataManager.enemyList[i] == (int)npcController.objectType && npcController.thisHead != null) {
            // Unlock items should not get a new enemy spotted alert
            // They aren't listed in enemyList.json
            if(DataManager.levelDataList[level]["unlockKind"] >= 0 && npcController.thisTransform.localPosition.x <= 1.5f && npcController.thisTransform.localPosition.x >= -1f) {
              continue;
            }

            Vector2 hpBarPosition = NpcController.GetHpBarPos(DataManager.enemyList[i], npcController.thisHead);
            newEnemySpotted.position = new Vector3(hpBarPosition.x + 0.03f, hpBarPosition.y + 0.45f, newEnemySpotted.position.z);

            // Set title
            if(GalleryManager.enemyText.Length > i) {
              newEnemySpottedText.text = GalleryManager.enemyText[i]["title"];
            }

            // Set title color to red
            MaterialPropertyBlock materialProperties = new MaterialPropertyBlock();
            materialProperties.SetColor("_Color", GuiManager.colorRed);
            newEnemySpottedTitle.SetPropertyBlock(materialProperties);
            // Layer 0 makes the marker appear.
            GameManager.SetLayer(newEnemySpotted, 0);
            return;
          }
        }
      }
    }
  }

  /// <summary>
  /// Coroutine that switches from the end of the level to the unlock view while the loading screen
  /// toggles on and off around it. It must run before UnlockObject, which undoes the input setup
  /// made at its end.
  /// </summary>
  internal IEnumerator ShowUnlockObject() {
    yield return GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleLoadingScreen());
    GuiManager.instance.ClearGui();

    // Move to the left to see the unlocked item
    GameManager.SetLayer(PrefabManager.instance.gameOverWindow.transform, 1);

    if(RecorderReplay.instance != null) {
      RecorderReplay.instance.Hide();
    }

    PrefabManager.instance.fadeScreen.gameObject.layer = 1;

    GameManager.instance.gameScene = gameScenes.unlockMenu;

    if(GameManager.factoryLevels.Contains(GameManager.level)) {
      // Factory levels show tooltip 23 and place the camera 5.5 past the original level width.
      // Other levels place it 11.95 past, over the unlock item.
      GuiManager.instance.NewTooltip(23, false);
      CameraController.instance.thisTransform.position = new Vector3(GameManager.instance.levelWidthOriginal + 5.5f, CameraController.instance.thisTransform.position.y, CameraController.instance.thisTransform.position.z);
    }
    else {
      if(DataManager.levelDataList[GameManager.level]["unlockKind"] != 12) {
        GuiManager.instance.CreateUnlockWindow();
      }
      else {
        // For kind 12 the item slide is built only while the inventory tooltip flag is 0. The flag
        // is then set to 1, so the slide appears once per item.
        int inventoryIndex = GameManager.IndexOfInt(DataManager.inventoryList, DataManager.levelDataList[GameManager.level]["unlockType"]);

        if(DataManager.inventoryData.Length > inventoryIndex && DataManager.inventoryTooltip.Length > inventoryIndex && DataManager.inventoryTooltip[inventoryIndex] == 0) {
          itemSlide = CreateSUnlockItem(DataManager.levelDataList[GameManager.level]["unlockType"]);

          // If there is no itemSlide for item, show tooltip only once
          if(DataManager.inventoryTooltip.Length > inventoryIndex) {
            DataManager.inventoryTooltip[inventoryIndex] = 1;
          }
        }
      }

      if(GameManager.level == 1 && DataManager.tutorialLevel == 1) {
        //Show unlock item tooltip, level 1 is always action item
        GuiManager.instance.NewTooltip(21, true);
      }

      //Only show arrow in level higher than tutorial level
      if(level != 1) {
        unlockArrow.gameObject.SetActive(true);
      }
      CameraController.instance.thisTransform.position = new Vector3(GameManager.instance.levelWidthOriginal + 11.95f, CameraController.instance.thisTransform.position.y, CameraController.instance.thisTransform.position.z);
    }

    // Clears bits 16 and 13 of the culling mask, so objects on layers 16 and 13 are no longer
    // drawn by this camera.
    CameraController.instance.thisCamera.cullingMask &= ~(1 << 16);
    CameraController.instance.thisCamera.cullingMask &= ~(1 << 13);

    yield return GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleLoadingScreen());
    GuiManager.instance.touchCamera = CameraController.instance.thisCamera;
    // Touch input now goes through the main camera on button layer 0, so the unlock item can be
    // tapped.
    GuiManager.instance.buttonLayer = 0;
  }

  /// <summary>
  /// Plays the unlock after the item is tapped. Input is first moved back to the GUI camera on
  /// layer 25. Factory levels wait for SurvivalUnlock and then start AnimalCheering, which loads
  /// the map. Other levels run the sequence for their unlockKind; nothing happens unless the item
  /// and both of its meshes exist.
  /// </summary>
  internal IEnumerator UnlockObject() {
    if(GuiManager.instance.tooltipShowing) {
      GuiManager.instance.HideTooltip();
    }

    unlockArrow.gameObject.SetActive(false);

    // Only change layer and touch camera here
    // Allow buttons to be pressed and turn off
    GuiManager.instance.buttonLayer = 25;
    GuiManager.instance.touchCamera = GuiManager.instance.GetComponent<Camera>();

    if(GameManager.factoryLevels.Contains(GameManager.level)) {
      yield return StartCoroutine(SurvivalUnlock());
      StartCoroutine(AnimalCheering());
    }
    else {
      if(unlockItem != null && unlockItem.thisMesh != null && unlockItem.thisMesh2 != null) {
        if(DataManager.levelDataList[GameManager.level]["unlockKind"] == 0) {
          // Kind 0 swaps the two meshes by layer, then cheers and starts the unit's own Unlock
          // coroutine. The unlock window opens after 3 seconds.
          AudioManager.instance.PlayCollection(audioTypes.cageBreak);
          GameManager.SetLayer(unlockItem.thisMesh.transform, 1);
          GameManager.SetLayer(unlockItem.thisMesh2.transform, 0);
          yield return new WaitForSeconds(.2f);

          AudioManager.instance.PlayCollection(audioTypes.animalCheer);

          if(unlockItem.preShowUnit != null) {
            unlockItem.preShowUnit.StartCoroutine(unlockItem.preShowUnit.Unlock());
          }

          yield return new WaitForSeconds(3f);
          AudioManager.instance.PlayCollection(audioTypes.harp);
          yield return GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleWindow(GuiManager.instance.unlockWindow, true, true));
        }
        else {
          particleEffect.gameObject.SetActive(true);

          // Harp for unlocking passive item
          AudioManager.instance.PlayCollection(audioTypes.harp);
          // Passive kinds swap the mesh parent and the second mesh by layer, after the particles
          // and the harp.
          GameManager.SetLayer(unlockItem.thisMesh.transform.parent, 1);
          GameManager.SetLayer(unlockItem.thisMesh2.transform, 0);

          if(DataManager.levelDataList[GameManager.level]["unlockKind"] == 8) {
            if(unlockItem.thisAnimation != null) {
              GameManager.SetLayer(unlockItem.thisAnimation.transform, 0);
            }

            yield return new WaitForSeconds(3f);

            // For unlockType 22 the portrait animation is set to always animate and rewound, so
            // "demo" cross-fades in from its start.
            if(DataManager.levelDataList[GameManager.level]["unlockType"] == 22) {
              if(GuiManager.instance.tempPortrait != null) {
                Animation tempAnim = GuiManager.instance.tempPortrait.GetComponent<Animation>();
                tempAnim.cullingType = AnimationCullingType.AlwaysAnimate;
                tempAnim.Rewind("demo");
                tempAnim.CrossFade("demo", 1.5f);
              }
            }

            yield return GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleWindow(GuiManager.instance.unlockWindow, true, true));
            GuiManager.instance.PlayUnitActionSounds(DataManager.levelDataList[GameManager.level]["unlockType"]);
          }
          else if(DataManager.levelDataList[GameManager.level]["unlockKind"] == 12) {
            // Hide light when unlocking weapons
            if(unlockItem.thisMesh3 != null) {
              if(unlockItem.thisMesh3.transform.parent != null) {
                GameManager.SetLayer(unlockItem.thisMesh3.transform.parent, 0);
              }
              else {
                GameManager.SetLayer(unlockItem.thisMesh3.transform, 0);
              }
            }
            yield return new WaitForSeconds(1f);

            // Show item if there is itemSlide
            if(itemSlide != null) {
              GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleFadeScreen(true));
              yield return new WaitForSeconds(.1f);
              itemSlide.gameObject.SetActive(true);
              yield return new WaitForSeconds(.5f);
              DataManager.instance.SaveData();
              yield return StartCoroutine(GuiManager.instance.CustomUnpause(3));
            }
            else {
              yield return new WaitForSeconds(1f);
            }

            // Go to lucky draw when eligible
            if((DataManager.lastLevelVictory && GameManager.level != 1 && ((GameManager.level == 0 && GameManager.instance.endlessTimer > 180) || DataManager.levelDataList[GameManager.level]["victory"] == 1)) || (DataManager.levelDataList[GameManager.level]["victory"] < 5 && DataManager.levelDataList[GameManager.level]["percent"] < 100) || GameManager.instance.enemiesKilled > 30) {
              GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("LuckyDraw"));
            }
            else {
              GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MapMenu"));
            }

          }
        }
      }
    }
  }

  /// <summary>
  /// Builds an inactive ItemSlide for objectType from SManager data and returns it, or returns null
  /// when the prefab or the data entry is missing. It keeps the prefab's y and z and sets only x.
  /// </summary>
  internal Transform CreateSUnlockItem(int objectType, float xPos = 0.09f) {
    Transform newItemSlide = null;
    if(PrefabManager.instance.ItemSlide != null) {
      int objectTypeIndex = GameManager.IndexOfInt(SManager.sList, objectType);

      if(SManager.sData.Length > objectTypeIndex && SManager.sData[objectTypeIndex] != null) {

        newItemSlide = Instantiate(PrefabManager.instance.ItemSlide, new Vector3(xPos, PrefabManager.instance.ItemSlide.position.y, PrefabManager.instance.ItemSlide.position.z), Quaternion.identity);
        Transform title = newItemSlide.Find("Title");
        Transform text = newItemSlide.Find("Text");
        TextMesh titleTextMesh = null;
        if(title != null) {
          titleTextMesh = title.GetComponent<TextMesh>();
        }

        TextMesh textTextMesh = null;
        if(text != null) {
          textTextMesh = text.GetComponent<TextMesh>();
        }

        // Chinese text gets unit scale, a smaller title, a bold font and looser line spacing, with
        // both lines shifted down a little.
        if(DataManager.language == languages.cn) {
          if(titleTextMesh != null) {
            titleTextMesh.transform.localScale = new Vector3(1, 1, 1);
            titleTextMesh.characterSize = .11f;
            titleTextMesh.transform.position = new Vector3(titleTextMesh.transform.position.x, titleTextMesh.transform.position.y - .03f, titleTextMesh.transform.position.z);
          }

          if(textTextMesh != null) {
            textTextMesh.transform.localScale = new Vector3(1, 1, 1);
            textTextMesh.transform.position = new Vector3(textTextMesh.transform.position.x, textTextMesh.transform.position.y - .06f, textTextMesh.transform.position.z);
            textTextMesh.font = PrefabManager.instance.fontBold.font;
            textTextMesh.GetComponent<Renderer>().sharedMaterial = PrefabManager.instance.fontBold.GetComponent<Renderer>().sharedMaterial;
            textTextMesh.lineSpacing = 1.2f;
          }
        }

        if(titleTextMesh != null) {
          titleTextMesh.text = (string)SManager.sData[objectTypeIndex]["title"];
          if(objectType == 50 || objectType == 51) {
            // Types 50 and 51 drop the first two characters of their title. A title shorter than
            // two characters makes Substring throw.
            titleTextMesh.text = titleTextMesh.text.Substring(2);
          }

          if(PrefabManager.instance.fontTitleWhite != null) {
            titleTextMesh.GetComponent<Renderer>().sharedMaterial = PrefabManager.instance.fontTitleWhite;
          }
          else {
            MaterialPropertyBlock materialProperties = new MaterialPropertyBlock();
            materialProperties.SetColor("_Color", GuiManager.colorWhite);
            titleTextMesh.GetComponent<Renderer>().SetPropertyBlock(materialProperties);
          }
        }

        if(textTextMesh != null) {
          // Wraps the description at a width of 2.9 and colours it dark brown through a property
          // block, leaving the shared material unchanged.
          GuiManager.WrapText(textTextMesh, (string)SManager.sData[objectTypeIndex]["desc"], 2.9f);
          MaterialPropertyBlock materialProperties = new MaterialPropertyBlock();
          materialProperties.SetColor("_Color", GuiManager.colorBrownDark);
          textTextMesh.GetComponent<Renderer>().SetPropertyBlock(materialProperties);
        }

        // A child named after the objectTypes enum name, if present, moves to layer 25.
        // UnlockObject also sets the button layer to 25.
        Transform highlight = newItemSlide.Find(((objectTypes)objectType).ToString());
        if(highlight != null) {
          highlight.gameObject.layer = 25;
        }

        newItemSlide.gameObject.SetActive(false);

      }
    }

    return newItemSlide;
  }

  /// <summary>
  /// Factory destruction sequence: about 9.2 seconds of scaled time in all. The highlight flips
  /// between the two factories, each flip with an explosion sound, and the gaps shrink from 0.35 to
  /// 0.1 seconds. Cracks 0, 1 and 2 of each factory appear in turn, so both crack arrays need at
  /// least three entries.
  /// </summary>
  IEnumerator SurvivalUnlock() {
    factoryAnim.Play("explotion");

    yield return new WaitForSeconds(.2f);
    AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.transform.position, true); // 0.95s until destroyed
    yield return new WaitForSeconds(.1f);



    factory1.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;

    yield return new WaitForSeconds(.35f);


    factory1.sharedMaterial = PrefabManager.instance.guiMaterial;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
    AudioManager.instance.PlayCollection(audioTypes.explosion, factory2.transform.position, true); // 0.95s until destroyed
    yield return new WaitForSeconds(.35f);

    factory1.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterial;
    AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.transform.position, true);
    yield return new WaitForSeconds(.3f);

    factory1.sharedMaterial = PrefabManager.instance.guiMaterial;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
    AudioManager.instance.PlayCollection(audioTypes.explosion, factory2.transform.position, true);
    yield return new WaitForSeconds(.3f);

    factory1.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
    factory1Cracks[0].gameObject.layer = 0;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterial;
    AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.transform.position, true);
    yield return new WaitForSeconds(.25f);

    factory1.sharedMaterial = PrefabManager.instance.guiMaterial;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
    factory2Cracks[0].gameObject.layer = 0;
    AudioManager.instance.PlayCollection(audioTypes.explosion, factory2.transform.position, true);
    yield return new WaitForSeconds(.25f);

    factory1.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterial;
    AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.transform.position, true);
    yield return new WaitForSeconds(.2f);


    factory1.sharedMaterial = PrefabManager.instance.guiMaterial;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
    AudioManager.instance.PlayCollection(audioTypes.explosion, factory2.transform.position, true);
    yield return new WaitForSeconds(.2f);

    factory1.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
    factory1Cracks[1].gameObject.layer = 0;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterial;
    AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.transform.position, true);
    yield return new WaitForSeconds(.2f);

    factory1.sharedMaterial = PrefabManager.instance.guiMaterial;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
    factory2Cracks[1].gameObject.layer = 0;
    AudioManager.instance.PlayCollection(audioTypes.explosion, factory2.transform.position, true);
    yield return new WaitForSeconds(.2f);

    factory1.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterial;
    AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.transform.position, true);
    yield return new WaitForSeconds(.15f);

    factory1.sharedMaterial = PrefabManager.instance.guiMaterial;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
    AudioManager.instance.PlayCollection(audioTypes.explosion, factory2.transform.position, true);
    yield return new WaitForSeconds(.15f);

    factory1.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
    factory1Cracks[2].gameObject.layer = 0;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterial;
    AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.transform.position, true);
    yield return new WaitForSeconds(.1f);
    factory1.sharedMaterial = PrefabManager.instance.guiMaterial;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
    factory2Cracks[2].gameObject.layer = 0;
    AudioManager.instance.PlayCollection(audioTypes.explosion, factory2.transform.position, true);
    yield return new WaitForSeconds(.1f);

    if(explotionBig != null) {
      explotionBig.gameObject.SetActive(true);
    }

    factory1.sharedMaterial = PrefabManager.instance.guiMaterialHighlight;
    AudioManager.instance.PlayCollection(audioTypes.explosion, factory1.transform.position, true);
    yield return new WaitForSeconds(.2f);


    // Steps every factory and crack renderer through Fade3, Fade2 and Fade1, 0.03 seconds each,
    // before hiding them on layer 1.
    factory1.sharedMaterial = PrefabManager.instance.guiMaterialFade3;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterialFade3;
    foreach(Renderer crack in factory1Cracks) {
      crack.sharedMaterial = PrefabManager.instance.guiMaterialFade3;
    }
    foreach(Renderer crack in factory2Cracks) {
      crack.sharedMaterial = PrefabManager.instance.guiMaterialFade3;
    }
    yield return new WaitForSeconds(.03f);

    factory1.sharedMaterial = PrefabManager.instance.guiMaterialFade2;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterialFade2;
    foreach(Renderer crack in factory1Cracks) {
      crack.sharedMaterial = PrefabManager.instance.guiMaterialFade2;
    }
    foreach(Renderer crack in factory2Cracks) {
      crack.sharedMaterial = PrefabManager.instance.guiMaterialFade2;
    }
    yield return new WaitForSeconds(.03f);

    factory1.sharedMaterial = PrefabManager.instance.guiMaterialFade1;
    factory2.sharedMaterial = PrefabManager.instance.guiMaterialFade1;
    foreach(Renderer crack in factory1Cracks) {
      crack.sharedMaterial = PrefabManager.instance.guiMaterialFade1;
    }
    foreach(Renderer crack in factory2Cracks) {
      crack.sharedMaterial = PrefabManager.instance.guiMaterialFade1;
    }
    yield return new WaitForSeconds(.03f);

    factory1.gameObject.layer = 1;
    factory2.gameObject.layer = 1;
    // Moves the parent of the first crack in each array to layer 1, which covers the cracks under
    // it.
    GameManager.SetLayer(factory1Cracks[0].transform.parent, 1);
    GameManager.SetLayer(factory2Cracks[0].transform.parent, 1);
    yield return new WaitForSeconds(1f);
    // The reward shows 1 second after the fade, and the x3 reward follows 1.5 seconds later.
    factoryReward.gameObject.SetActive(true);
    factoryParticleEffect.gameObject.SetActive(true);
    AudioManager.instance.PlayCollection(audioTypes.harp);

    yield return new WaitForSeconds(1.5f);
    factoryRewardX3.gameObject.SetActive(true);
    AudioManager.instance.PlayCollection(audioTypes.notif);
    yield return new WaitForSeconds(3f);
  }

  /// <summary>
  /// Shows the cheering units, pans the camera 18 units right and cheers twice, about 11.6 seconds
  /// in all. It then loads the map. If unitsVictory is null, the map loads at once.
  /// </summary>
  IEnumerator AnimalCheering() {
    if(unitsVictory != null) {
      unitsVictory.gameObject.SetActive(true);
      yield return new WaitForSeconds(.1f);

      CameraController.instance.StartCoroutine(CameraController.instance.MoveToSmooth(CameraController.instance.thisTransform.position.x + 18f));
      yield return new WaitForSeconds(.5f);
      AudioManager.instance.PlayCollection(audioTypes.animalCheer);
      yield return new WaitForSeconds(5f);
      AudioManager.instance.PlayCollection(audioTypes.animalCheer);
      yield return new WaitForSeconds(6f);
    }

    GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MapMenu"));
  }
}
