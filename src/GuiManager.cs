/*
 * Builds the menu for the current scene and turns mouse, keyboard and touch input into button
 * presses, drags and player movement. Awake publishes the singleton and settles the camera. Start
 * picks the menu setup for the scene, then starts one endless input coroutine, either touch or
 * mouse and keyboard. Each frame that loop sets which layers can be hit, raycasts on press to find
 * a pending button, draggable or list item, and on release fires the button only if the pointer is
 * still over it. DragS and DragA ease the dragged transform toward dragPos, which the input loops
 * write; food changes update unit buttons by cost.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class GuiManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so if more than one GuiManager wakes, the last one to run Awake is the one
    /// other code reaches.
    /// </summary>
    internal static GuiManager instance;
    /// <summary>
    /// These layer numbers are used as bit positions in touchLayerMask (1 &lt;&lt; layer), so each
    /// must be a Unity layer index from 0 to 31.
    /// </summary>
    public int buttonLayer = 25;
    /// <summary>
    /// Collectables on this layer are raycast through the level camera (CameraController), not
    /// through touchCamera, and only when no UI layer was hit.
    /// </summary>
    int collectLayer = 12;
    public int oldButtonLayer = 25;
    public int dragLayer = 27;
    public int oldDragLayer = 27;
    /// <summary>
    /// A hit on this layer does two things at once: it records a pending button and starts dragging
    /// sDragTransform. Whether it counts as a tap is decided at release.
    /// </summary>
    public int sLayer = 28;

    NpcController npcController;
    CollectController collectController;

    float levelTime = 0f;

    TimeSpan endlessTimeSpan = new TimeSpan(0, 0, 0);

    /// <summary>
    /// Rebuilt at the start of every input frame from the scene and the open windows, so setting it
    /// from outside lasts at most one frame.
    /// </summary>
    internal LayerMask touchLayerMask;

    /// <summary>
    /// Scroll extents used by DragS (horizontal) and DragA (vertical) to clamp dragPos and
    /// dragTransform.
    /// </summary>
    internal float sDragLimitX, aDragLimitY;

    /// <summary>
    /// Set on press as dragTransform.position minus the pointer ray origin. Adding it back to the
    /// pointer's world point keeps the grabbed spot under the finger instead of snapping the
    /// object's pivot to it.
    /// </summary>
    internal Vector3 dragOffset;
    public Transform sDragTransform;
    internal bool drag;
    /// <summary>
    /// Target position written by the input loops while drag is true and read each frame by DragS
    /// and DragA. Those coroutines also pull it back inside the scroll limits.
    /// </summary>
    internal Vector3 dragPos;
    public Camera touchCamera;
    Camera oldTouchCamera;

    Vector3 touchPos;

    int playerTouchTime;

    internal bool tooltipShowing;
    float oldTimeScale = 1f;
    List<int> buttonLayerHistory = new List<int>();

    internal bool unitSelectInterface = true;
    internal bool actionSelectInterface = true;

    readonly float windowSpeed = 30f;
    int selectedUnitsMax = 4, selectedActionsMax = 2;
    bool backButtonAllowed = true;

    /// <summary>
    /// Fixed capacity of 12 unit and 9 action slots; writing past these lengths throws.
    /// </summary>
    internal Transform[] unitButtonList = new Transform[12];
    internal Transform[] actionButtonList = new Transform[9];
    /// <summary>
    /// Indexed by key position in DetectInput. Unit slot 0 is key 1 and so on, slot 9 is key 0.
    /// Action slot 0 is C, 1 is X and 2 is Z.
    /// </summary>
    List<ButtonController> unitKeyButtons = new List<ButtonController>();
    List<ButtonController> actionKeyButtons = new List<ButtonController>();
    List<Transform> upgradeSelectButtonList = new List<Transform>();

    Dictionary<int, Transform> activeUnitButtonTable = new Dictionary<int, Transform>();
    Dictionary<int, Transform> activeActionButtonTable = new Dictionary<int, Transform>();
    /// <summary>
    /// Walked by UnitButtonCheck after every food change to enable or disable each chosen unit by
    /// its cost.
    /// </summary>
    internal Dictionary<int, ButtonController> selectedUnitButtonTable = new Dictionary<int, ButtonController>();
    internal Dictionary<int, ButtonController> selectedActionButtonTable = new Dictionary<int, ButtonController>();

    /// <summary>
    /// Maps a hit collider's transform to its controller. A hit on a button-layer collider missing
    /// from this table sets buttonCollider but leaves touchController null, so nothing is pressed.
    /// </summary>
    internal Dictionary<Transform, ButtonController> buttonList = new Dictionary<Transform, ButtonController>();
    internal List<ButtonController> sItemList = new List<ButtonController>();

    internal List<Transform> powerUpIcons = new List<Transform>();

    List<int> inventoryToolTipShow = new List<int>();

    List<Transform> timerEventIcons = new List<Transform>();

    /// <summary>
    /// The readonly modifier fixes only the array reference; its elements can still be assigned at
    /// runtime.
    /// </summary>
    internal static readonly int[] buttonUseHighlight = new int[] {
        13, 27, 23, 5, 4, 18, 15, 16, 14, 26, 22, 28, 33, 12, 21, 20, 29, 31, 30, 25, 24, 41, 42, 35, 36, 37,
        38, 48, 50, 60, 61, 59, 58, 62, 65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80, 54,
        81, 64, 82, 83, 85, 86, 87, 88, 90, 93, 95, 96, 97, 104, 103, 106, 107, 111, 112, 113, 120, 122,
        123, 124, 51, 125, 126, 116, 127, 130, 131, 132, 133, 134, 136, 137, 138, 139, 140, 141, 147
    };

    /// <summary>
    /// RGB channels run from 0 to 1. The three-argument Color constructor sets alpha to 1.
    /// </summary>
    internal static readonly Color colorWhite = new Color(1f, 1f, 1f);
    internal static readonly Color colorBlack = new Color(0f, 0f, 0f);
    internal static readonly Color colorBrownDark = new Color(0.14f, 0.06f, 0f);
    internal static readonly Color colorBrown = new Color(0.24f, 0.13f, 0.06f);
    internal static readonly Color colorBrownLight = new Color(0.3f, 0.11f, 0.09f);
    internal static readonly Color colorYellow = new Color(1f, 0.95f, 0.6f);
    internal static readonly Color colorYellowStrong = new Color(1f, 0.9f, 0.24f);
    internal static readonly Color colorYellowDark = new Color(0.89f, 0.75f, 0.38f);
    internal static readonly Color colorMilk = new Color(0.99f, 0.95f, 0.85f);
    internal static readonly Color colorMilkDark = new Color(0.78f, 0.73f, 0.58f);
    internal static readonly Color colorRed = new Color(1f, 0.25f, 0.2f);
    internal static readonly Color colorRedDark = new Color(0.7f, 0f, 0f);
    internal static readonly Color colorGreen = new Color(0.35f, 0.9f, 0f);
    internal static readonly Color colorGreenLight = new Color(0.9f, 1f, 0.59f);
    internal static readonly Color colorGreenDark = new Color(0f, 0.2f, 0f);
    internal static readonly Color colorGrey = new Color(0.8f, 0.8f, 0.8f);
    internal static readonly Color colorSelectButtonLock = new Color(0.11f, 0.09f, 0.08f);

    /// <summary>
    /// Mid grey with alpha given explicitly as 1.
    /// </summary>
    internal static readonly Color colorNormal = new Color(0.5f, 0.5f, 0.5f, 1f);

    internal static readonly Color colorUnit = new Color(0f, 0.47f, 0.22f);
    internal static readonly Color colorAction = new Color(0f, 0.44f, 0.5f);
    internal static readonly Color colorEnemy = new Color(0.56f, 0.05f, 0.05f);
    internal static readonly Color colorEpic = new Color(0.46f, 0f, 0.71f);

    internal static readonly Color colorUnitLight = new Color(0.01f, 0.69f, 0.32f);
    internal static readonly Color colorActionLight = new Color(0f, 0.59f, 0.71f);
    internal static readonly Color colorEpicLight = new Color(0.74f, 0.28f, 1f);

    List<ButtonController> consumeButtons = new List<ButtonController>();

    /// <summary>
    /// Changes a button only when its state disagrees with the food rule, so repeated calls do not
    /// re-trigger activation. Example: with 50 food, a 60-cost active button is deactivated; at 60
    /// food it is activated again, since the test is greater-or-equal.
    /// </summary>
    internal void UnitButtonCheck()
    {
        foreach (KeyValuePair<int, ButtonController> pair in selectedUnitButtonTable)
        {
            if (!pair.Value.buttonActive && GameManager.instance.foodAmount >= pair.Value.unitCost)
            {
                pair.Value.ActivateButton();
            }
            else if (pair.Value.buttonActive && GameManager.instance.foodAmount < pair.Value.unitCost)
            {
                pair.Value.DeActivateButton();
            }
        }
    }

    // A negative amount spends food.
    internal void UpdateFoodAmount(int amount)
    {
        // foodLevel is 1-based: level 1 reads foodLimit[0]. A foodLevel of 0 or one above the
        // array length makes this index throw.
        int foodLimit = GameManager.instance.foodLimit[GameManager.instance.foodLevel - 1];

        // Clamps to the range 0 to foodLimit. Example: 25 food plus 10 with a limit of 30 gives
        // 30. 5 food minus 20 gives 0, so spending more than is held is not rejected, only
        // floored.
        GameManager.instance.foodAmount = Mathf.Clamp(GameManager.instance.foodAmount + amount, 0, foodLimit);

        // Shows the label as amount/limit, for example "25/30". It is skipped if the food button
        // or its text is not built yet.
        if (foodButton != null && foodButton.textMesh != null) foodButton.textMesh.text = GameManager.instance.foodAmount + "/" + foodLimit;

        // Runs after every change so unit buttons track affordability at once.
        UnitButtonCheck();
    }

    internal bool clickAllowed = true;
    ArrayList animationStates = new ArrayList();

    void Awake()
    {
        // Set in Awake rather than Start so other objects' Start methods can already reach
        // GuiManager.instance.
        instance = this;

        if (thisTransform == null) thisTransform = transform;
        // Falls back to a Camera on this same object when none was assigned in the inspector.
        // Every input raycast depends on this camera.
        if (touchCamera == null) touchCamera = thisTransform.GetComponent<Camera>();


        // Called after thisTransform and touchCamera are settled, passing the freshly set
        // singleton.
        GuiSize.SetUISize(instance);
    }

    public void Start()
    {
        OwnStart();
    }

    void OwnStart()
    {
        // With no GameManager, or in the placeHolder scene, no menu is built and no input
        // coroutine starts. Scenes outside the switch, such as a level, build no menu here but
        // still get the input loop.
        if (GameManager.instance != null && GameManager.instance.gameScene != gameScenes.placeHolder)
        {
            switch (GameManager.instance.gameScene)
            {
                case gameScenes.mainMenu:
                    MainMenuUI();
                    break;

                case gameScenes.mapMenu:
                    MapMenuUI();
                    break;

                case gameScenes.selectMenu:
                    SelectUI();
                    break;
            }

            // Starts the touch loop, or the keyboard and mouse loop without a touch screen, by its
            // string name; StopCoroutine must use the same name to stop it.
            StartCoroutine(Input.touchSupported ? "DetectTouch" : "DetectInput");

        }
    }


    #region Drag & Click


    /// <summary>
    /// Runs once per frame only while the map menu is the scene, and ends when the scene changes.
    /// The transform's x eases toward dragPos.x clamped to the range -(sDragLimitX+0.6) to 0.6.
    /// Meanwhile dragPos itself is pulled back into the range -sDragLimitX to 0, which gives a 0.6
    /// overscroll that springs back. Example: with sDragLimitX 5 and dragPos.x -5.5, the list
    /// follows to -5.5 while dragPos slides back toward -5.
    /// </summary>
    public IEnumerator DragS()
    {
        while (GameManager.instance.gameScene == gameScenes.mapMenu)
        {
            if (dragTransform != null)
            {
                if (dragTransform.position.x > dragPos.x + 0.001f || dragTransform.position.x < dragPos.x - 0.001f)
                {
                    // Lerp with t = deltaTime*7 closes about 12% of the gap per frame at 60 fps.
                    // Lerp clamps t at 1, so a long frame snaps straight to the target.
                    dragTransform.position = Vector3.Lerp(dragTransform.position, new Vector3(Mathf.Clamp(dragPos.x, -(sDragLimitX + 0.6f), (0.6f)), dragTransform.position.y, dragTransform.position.z), Time.deltaTime * 7f);
                }
                // The 16x rate pulls dragPos back faster than the 7x transform follows it, so an
                // overscroll is shown briefly and then settles.
                if (dragPos.x < -(sDragLimitX + 0.001f)) dragPos = Vector3.Lerp(dragPos, new Vector3(-sDragLimitX, dragPos.y, dragPos.z), Time.deltaTime * 16f);
                else if (dragPos.x > 0.001f) dragPos = Vector3.Lerp(dragPos, new Vector3(0f, dragPos.y, dragPos.z), Time.deltaTime * 16f);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Vertical counterpart of DragS, also limited to the map menu. It keeps dragPos.y between 0
    /// and -aDragLimitY and lets the transform overshoot by 0.6 on either side. These ranges line
    /// up when aDragLimitY is zero or negative. Example: aDragLimitY -5 gives rest positions 0 to 5
    /// and visible travel from -0.6 to 5.6.
    /// </summary>
    public IEnumerator DragA()
    {
        while (GameManager.instance.gameScene == gameScenes.mapMenu)
        {
            if (dragTransform != null)
            {
                if (dragTransform.position.y > dragPos.y + 0.001f || dragTransform.position.y < dragPos.y - 0.001f)
                {
                    dragTransform.position = Vector3.Lerp(dragTransform.position, new Vector3(dragTransform.position.x, Mathf.Clamp(dragPos.y, -0.6f, -aDragLimitY + 0.6f), dragTransform.position.z), Time.deltaTime * 7f);
                }
                if (dragPos.y > -aDragLimitY + 0.001f) dragPos = Vector3.Lerp(dragPos, new Vector3(dragPos.x, -aDragLimitY, dragPos.z), Time.deltaTime * 16f);
                else if (dragPos.y < 0.001f) dragPos = Vector3.Lerp(dragPos, new Vector3(dragPos.x, 0f, dragPos.z), Time.deltaTime * 16f);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Kept from press to release so the release ray can be compared with it to tell a tap on a
    /// list item from a drag.
    /// </summary>
    internal Ray mouseRayDown;
    Ray mouseRayUp;
    internal Touch touch;
    Ray touchRay;
    RaycastHit touchHit;

    Vector2 touchDownPos;
    Vector2 touchUpPos;

    /// <summary>
    /// Time of the last movement input. DetectInput compares it with touchIdleMax to decide when
    /// the standing player starts its idle check.
    /// </summary>
    float touchIdle;
    /// <summary>
    /// Mouse and keyboard loop, started by name from OwnStart. It waits 0.1 s, then runs once per
    /// frame forever. Each frame it sets the hit mask, handles clicks and drags, then movement keys
    /// and shortcut keys.
    /// </summary>
    public IEnumerator DetectInput()
    {
        touchIdle = Time.time;
        touchController = null;
        buttonCollider = null;

        // Local arrays, so the key-to-slot mapping lives only in this coroutine. There are ten
        // unit keys and three action keys.
        KeyCode[] actionKeys = new KeyCode[] { KeyCode.C, KeyCode.X, KeyCode.Z };
        KeyCode[] unitKeys = new KeyCode[] { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9, KeyCode.Alpha0 };

        yield return new WaitForSeconds(0.1f);

        while (true)
        {
            // While clicks are blocked the whole frame is skipped, including drag tracking and
            // CatchQuit.
            if (!clickAllowed)
            {
                yield return null;
                continue;
            }

            if (GameManager.instance.gameScene == gameScenes.mapMenu)
            {
                // With any map window open, the sLayer replaces the dragLayer, so the map behind
                // the window cannot be dragged while the window's list can.
                if (sWindowOpen || aWindowOpen || dailyWindowOpen || galleryWindowOpen || inviteFriendsWindowOpen) touchLayerMask = (1 << sLayer) | (1 << buttonLayer);
                else touchLayerMask = (1 << dragLayer) | (1 << buttonLayer);
            }
            else
            {
                touchLayerMask = (1 << buttonLayer);

                // xSpeed is reset every running level frame before mouse and key input are read.
                if (GameManager.instance.gameScene == gameScenes.level && GameManager.instance.gameState == gameStates.running && PlayerController.instance != null)
                {
                    PlayerController.instance.xSpeed = 0;
                }
            }

            DetectMouseInput();

            #region Player Input

            // Movement and shortcut keys apply only in a running level with a player that is not
            // dead.
            if (GameManager.instance.gameState == gameStates.running && GameManager.instance.gameScene == gameScenes.level && PlayerController.instance != null && PlayerController.instance.actionState != NpcController.actionStates.dead)
            {
                if (PlayerController.instance.movable && PlayerController.instance.groundContact != PlayerController.groundContacts.air)
                {
                    if (Input.anyKey)
                    {
                        // Right is checked first and, when applied, skips the left check, so
                        // holding both keys moves right.
                        bool movedRight = false;

                        if (playerRightAllowed)
                        {
                            if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
                            {
                                newTouch = true;

                                PlayerController.instance.moveRightProcedure();

                                touchIdle = Time.time;
                                movedRight = true;
                            }
                        }

                        if (playerLeftAllowed && !movedRight)
                        {
                            if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
                            {
                                newTouch = true;

                                PlayerController.instance.moveLeftProcedure();

                                touchIdle = Time.time;
                            }
                        }
                    }

                    // idleTargetCheck becomes true when the player stands, is not attacking, and
                    // no move input has come for more than touchIdleMax seconds. The else branches
                    // clear it otherwise. Example: last input at 10 s with the 3 s limit means it
                    // can turn true only after 13 s.
                    if (PlayerController.instance.actionState == NpcController.actionStates.stand && !PlayerController.instance.attacking)
                    {
                        if (!PlayerController.instance.idleTargetCheck && touchIdle + touchIdleMax < Time.time)
                        {
                            PlayerController.instance.idleTargetCheck = true;
                        }
                        else
                        {
                            PlayerController.instance.idleTargetCheck = false;
                        }
                    }
                    else
                    {
                        PlayerController.instance.idleTargetCheck = false;
                    }
                }

                // GetKeyDown fires once per press, and shortcuts are ignored while the pause
                // window is shown.
                if (Input.anyKeyDown && !PrefabManager.instance.pauseWindow.gameObject.activeSelf)
                {
                    for (int i = 0; i < unitKeys.Length; i++)
                    {
                        // A key does nothing when its slot is beyond the list, empty, or its
                        // button is inactive, for example not affordable.
                        if (Input.GetKeyDown(unitKeys[i]) && unitKeyButtons.Count > i && unitKeyButtons[i] != null && unitKeyButtons[i].buttonActive)
                        {
                            unitKeyButtons[i].OnRelease(true);
                        }
                    }

                    for (int i = 0; i < actionKeys.Length; i++)
                    {
                        if (Input.GetKeyDown(actionKeys[i]) && actionKeyButtons.Count > i && actionKeyButtons[i] != null && actionKeyButtons[i].buttonActive)
                        {
                            actionKeyButtons[i].OnRelease(true);
                        }
                    }

                    // Space triggers the food button through the same release path a click uses.
                    if (Input.GetKeyDown(KeyCode.Space) && foodButton != null && foodButton.buttonActive)
                    {
                        foodButton.OnRelease(true);
                    }
                }
            }

            #endregion

            // The drag target follows the mouse every frame until the button is released.
            if (drag) dragPos = (touchCamera.ScreenToWorldPoint(Input.mousePosition) + dragOffset);

            CatchQuit();

            yield return null;
        }
    }

    Collider buttonCollider;

    bool unitSelectWindowShowing = false;
    bool actionSelectWindowShowing = false;
    bool selectTopBarShowing = false;

    internal bool upgradeWindowOpen;
    internal bool sWindowOpen;
    internal bool aWindowOpen;
    internal bool dailyWindowOpen;
    internal bool popUpShowing;
    internal bool popUpClicked;

    /// <summary>
    /// Handles the three mouse phases in order within one frame: press, hold and release.
    /// touchController and buttonCollider carry the pending press from the press frame to the
    /// release frame.
    /// </summary>
    private void DetectMouseInput()
    {
        if (Input.GetMouseButtonDown(0))
        {
            newTouch = true;
            mouseRayDown = touchCamera.ScreenPointToRay(Input.mousePosition);

            dragTransform = null;
            drag = false;

            // Only colliders on layers in touchLayerMask, seen through touchCamera, can be hit.
            if (Physics.Raycast(mouseRayDown, out touchHit, Mathf.Infinity, touchLayerMask))
            {
                if (touchHit.collider != null)
                {
                    if (touchHit.collider.gameObject.layer == buttonLayer)
                    {
                        buttonCollider = touchHit.collider;

                        if (buttonList.ContainsKey(buttonCollider.transform))
                        {
                            touchController = buttonList[buttonCollider.transform];

                            // An inactive button is still stored as touchController. That blocks
                            // held-mouse player movement even though no press is shown.
                            if (touchController != null && touchController.buttonActive) touchController.OnPress();
                        }
                    }
                    else if (touchHit.collider.gameObject.layer == dragLayer)
                    {
                        dragTransform = touchHit.collider.transform;
                        // Saves the grab offset so the object moves with the pointer without
                        // jumping.
                        dragOffset = dragTransform.position - mouseRayDown.origin;
                        drag = true;
                    }
                    else if (touchHit.collider.gameObject.layer == sLayer)
                    {
                        buttonCollider = touchHit.collider;

                        if (buttonList.ContainsKey(buttonCollider.transform))
                        {
                            touchController = buttonList[buttonCollider.transform];
                        }

                        // The dragged object is the shared sDragTransform, not the item that was
                        // hit, so pressing an item scrolls its whole list.
                        dragTransform = sDragTransform;
                        dragOffset = dragTransform.position - mouseRayDown.origin;
                        drag = true;
                    }
                }
            }

            else
            {
                // A click that hits no UI allows player movement by default. The collectable check
                // below can hold it back.
                movePlayer = true;

                if (buttonCollider == null && GameManager.instance.gameScene == gameScenes.level && GameManager.instance.gameState == gameStates.running)
                {
                    collectRay = CameraController.instance.thisCamera.ScreenPointToRay(Input.mousePosition);

                    if (Physics.Raycast(collectRay, out collectHit, Mathf.Infinity, 1 << collectLayer))
                    {
                        if (collectHit.collider != null)
                        {
                            buttonCollider = collectHit.collider;
                        }

                        // Clicking a collectable while the player is not walking or climbing holds
                        // movement back. The first such press time is stamped so a long hold can
                        // still move the player later.
                        if (PlayerController.instance != null && PlayerController.instance.actionState != NpcController.actionStates.playerWalk && PlayerController.instance.actionState != NpcController.actionStates.climb)
                        {
                            movePlayer = false;

                            if (movePlayerDelayTime == 0f) movePlayerDelayTime = Time.time;
                        }
                    }
                }
            }
        }

        // Holding the button moves the player only in a running level and only when the press did
        // not start on a UI button.
        if (Input.GetMouseButton(0) && GameManager.instance.gameScene == gameScenes.level && GameManager.instance.gameState == gameStates.running && touchController == null)
        {
            // Movement is allowed at once, or, after a collectable press, once the hold passes 0.5
            // s. Example: pressing a collectable at 4.0 s lets the player move once the time
            // passes 4.5 s.
            if (movePlayer || Time.time - 0.5f > movePlayerDelayTime)
            {
                if (PlayerController.instance != null && PlayerController.instance.actionState != NpcController.actionStates.dead && PlayerController.instance.movable && PlayerController.instance.groundContact != PlayerController.groundContacts.air)
                {
                    touchIdle = Time.time;

                    playerScreenPos = CameraController.instance.thisCamera.WorldToScreenPoint(PlayerController.instance.thisTransform.position);

                    // A 10-pixel dead zone around the player's screen x stops the player flipping
                    // between left and right under the cursor.
                    if (Input.mousePosition.x - 10f > playerScreenPos.x)
                    {
                        if (playerRightAllowed)
                        {
                            PlayerController.instance.moveRightProcedure();
                        }
                    }
                    else if (Input.mousePosition.x + 10f < playerScreenPos.x)
                    {
                        if (playerLeftAllowed)
                        {
                            PlayerController.instance.moveLeftProcedure();
                        }
                    }
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            drag = false;

            if (GameManager.instance.gameScene == gameScenes.level && GameManager.instance.gameState == gameStates.running && CameraController.instance != null)
            {
                CameraController.instance.CameraMoveStop();
            }

            if (buttonCollider != null)
            {
                // A collectable is collected only if the release ray still hits that same
                // collider. It is raycast alone, so other objects cannot block it, and it must be
                // in GameManager's table.
                if (buttonCollider.gameObject.layer == collectLayer)
                {
                    collectRay = CameraController.instance.thisCamera.ScreenPointToRay(Input.mousePosition);

                    if (buttonCollider.Raycast(collectRay, out collectHit, Mathf.Infinity))
                    {
                        if (GameManager.instance.collectControllerTable.ContainsKey(collectHit.transform))
                        {
                            GameManager.instance.collectControllerTable[collectHit.transform].Collect(true);
                        }
                    }

                }

                else if (touchController != null && touchController.buttonActive)
                {
                    // The pressed look is cleared first. The press counts only if the release ray
                    // hits the very collider that was pressed.
                    touchController.UnPress();

                    mouseRayUp = touchCamera.ScreenPointToRay(Input.mousePosition);

                    if (Physics.Raycast(mouseRayUp, out touchHit, Mathf.Infinity, touchLayerMask))
                    {
                        if (touchHit.collider != null && touchHit.collider == buttonCollider)
                        {
                            if (touchHit.collider.gameObject.layer == buttonLayer)
                            {
                                touchController.OnRelease(true);
                            }
                            else if (touchHit.collider.gameObject.layer == sLayer)
                            {
                                // A list item fires only if the ray origin moved less than 0.1
                                // world units on both x and y between press and release. Anything
                                // more was a scroll.
                                if (mouseRayUp.origin.x > mouseRayDown.origin.x - 0.1f && mouseRayUp.origin.x < mouseRayDown.origin.x + 0.1f)
                                {
                                    if (mouseRayUp.origin.y > mouseRayDown.origin.y - 0.1f && mouseRayUp.origin.y < mouseRayDown.origin.y + 0.1f)
                                    {
                                        touchController.OnRelease(true);
                                    }
                                }
                            }
                        }
                    }
                }

            }

            // Clearing these ends the pending press, so the next click starts clean.
            movePlayerDelayTime = 0f;

            buttonCollider = null;
            touchController = null;
        }
    }

    float maxTapTime = 1f, maxSwipeTime = 1.5f;

    /// <summary>
    /// Touch loop, used when the device reports touch support. It walks every touch each frame, but
    /// only the Began and Ended phases change state. The shared fields hold one pending press, and
    /// the touch field keeps the last touch processed.
    /// </summary>
    public IEnumerator DetectTouch()
    {
        buttonCollider = null;
        touchController = null;
        dragTransform = null;

        yield return new WaitForSeconds(0.1f);
        while (true)
        {
            if (!clickAllowed)
            {
                yield return null;
                continue;
            }

            if (GameManager.instance.gameScene == gameScenes.mapMenu)
            {
                if (sWindowOpen || aWindowOpen || dailyWindowOpen || galleryWindowOpen || inviteFriendsWindowOpen) touchLayerMask = (1 << sLayer | 1 << buttonLayer);
                else touchLayerMask = (1 << dragLayer | 1 << buttonLayer);
            }
            else touchLayerMask = (1 << buttonLayer);

            // With no fingers down but a drag still flagged, the target follows
            // Input.mousePosition.
            if (Input.touchCount == 0 && drag)
            {
                dragPos = (touchCamera.ScreenToWorldPoint(Input.mousePosition) + dragOffset);
            }

            for (int i = 0; i < Input.touchCount; i++)
            {
                newTouch = true;
                touch = Input.GetTouch(i);

                touchRay = touchCamera.ScreenPointToRay(touch.position);

                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        // A new touch drops any pending press or drag before raycasting.
                        buttonCollider = null;
                        touchController = null;
                        dragTransform = null;

                        touchDownPos = touch.position;
                        drag = false;

                        if (Physics.Raycast(touchRay, out touchHit, Mathf.Infinity, touchLayerMask))
                        {
                            if (touchHit.collider != null)
                            {
                                if (touchHit.collider.gameObject.layer == buttonLayer)
                                {
                                    buttonCollider = touchHit.collider;

                                    if (buttonList.ContainsKey(buttonCollider.transform))
                                    {
                                        touchController = buttonList[buttonCollider.transform];

                                        if (touchController != null && touchController.buttonActive) touchController.OnPress();
                                    }
                                }
                                else if (touchHit.collider.gameObject.layer == dragLayer)
                                {
                                    dragTransform = touchHit.collider.transform;
                                    dragOffset = dragTransform.position - touchRay.origin;
                                    drag = true;
                                }
                                else if (touchHit.collider.gameObject.layer == sLayer)
                                {
                                    buttonCollider = touchHit.collider;

                                    if (buttonList.ContainsKey(buttonCollider.transform))
                                    {
                                        touchController = buttonList[buttonCollider.transform];
                                    }

                                    dragTransform = sDragTransform;
                                    dragOffset = dragTransform.position - touchRay.origin;
                                    drag = true;
                                }
                            }
                        }

                        else
                        {
                            buttonCollider = null;
                            drag = false;

                        }
                        break;

                    case TouchPhase.Ended:

                        touchUpPos = touch.position;

                        if (drag)
                        {
                            // A drag whose finger moved more than 6 pixels cancels the pending
                            // button, so swiping a list does not press what it started on.
                            if (Mathf.Abs(touchUpPos.x - touchDownPos.x) > 6f || Mathf.Abs(touchUpPos.y - touchDownPos.y) > 6f)
                            {
                                buttonCollider = null;
                                touchController = null;
                            }
                            drag = false;
                        }

                        // The press fires only if the button is active and the finger lifts over
                        // the same collider. It is tested against that collider alone.
                        if (buttonCollider != null && touchController != null)
                        {
                            if (touchController.buttonActive)
                            {
                                touchController.UnPress();

                                if (buttonCollider.Raycast(touchRay, out touchHit, Mathf.Infinity))
                                {
                                    touchController.OnRelease(true);
                                }
                            }

                            buttonCollider = null;
                            touchController = null;
                        }

                        break;
                }
            }

            // The drag target follows the last touch handled this frame.
            if (Input.touchCount > 0 && drag)
            {
                dragPos = (touchCamera.ScreenToWorldPoint(touch.position) + dragOffset);
            }

            CatchQuit();

            yield return null;
        }
    }
    #endregion
    #region Variables

    Ray collectRay;
    RaycastHit collectHit;

    internal bool showUnlock;
    Transform lockedSelect;
    Transform lockedIcon;

    float lastRealTime;

    internal Animation foodHpBarEffectAnim;

    internal Transform aCategory;

    /// <summary>
    /// Set by both input loops on any click, touch or move key.
    /// </summary>
    internal bool newTouch;

    internal Transform tempPortrait;
    Transform tempPortrait2, tempPortrait3;
    internal Animation tempPortraitAnim;

    Transform upgradeDetailsPortrait;

    Transform selectTopBar, selectBottomBar;

    Transform unitSelectWindow, unitSelectBar, unitSelectedButtons;
    Transform actionSelectWindow, actionSelectBar, actionSelectedButtons;

    internal Transform continueButton;
    internal Transform selectContinueButton;
    internal Transform selectBackButton;

    internal bool galleryWindowOpen;
    internal bool inviteFriendsWindowOpen;

    internal TextMesh tooltipObjective;

    internal ShopController shopAcornWindow, shopLeafWindow;

    Transform cameraButton;

    public Transform thisTransform;

    Transform unitBar, actionBar;
    TextMesh endlessTimerText;

    internal Transform playerHpBar;

    Transform timer;
    Transform levelTimer;
    Animation levelTimerAnim;
    Transform endlessTimer;

    Transform mainMenuButton;
    public Transform dragTransform;

    Transform pauseWindow;

    Transform levelTopBar;
    Transform levelBottomBar;

    Animation levelTopBarAnim;
    Animation levelBottomBarAnim;

    internal Transform settingsWindow;

    internal Transform unlockWindow;

    internal Transform tooltipUpgrade;
    internal Transform tooltipPath;
    private bool fadeWasShowing = false;

    internal Transform bottomBarContainer;
    internal Transform topBarContainer;

    internal Transform sCatTransform;

    internal Procedure backButtonProcedure;
    internal Procedure oldBackButtonProcedure;
    #endregion
    #region Food

    ButtonController foodButton;
    /// <summary>
    /// The first dimension matches the 4 entries of foodAmountArray and the second holds 10
    /// transforms each.
    /// </summary>
    Transform[, ] foodNumber = new Transform[4, 10];
    int[] foodAmountArray = new int[4];
    int[] oldFoodAmountArray = new int[4];
    Transform[, ] foodLimitNumber = new Transform[4, 10];
    int[] foodLimitAmountArray = new int[4];
    int[] oldFoodLimitAmountArray = new int[4];
    float foodLimitHundredPosition = 1.6f;
    float foodLimitThousandPosition = 1.84f;

    #endregion
    #region Level Stuff

    /// <summary>
    /// The first dimension matches the 6 entries of endlessTimeArray.
    /// </summary>
    Transform[, ] endlessNumber = new Transform[6, 10];
    int[] endlessTimeArray = new int[6];
    int[] oldEndlessTimeArray = new int[6];

    Transform[, ] jackNumber = new Transform[4, 10];
    int[] jackArray = new int[4];
    int[] oldJackArray = new int[4];

    GameObject unlockArrow;
    internal Transform levelContinueBar;
    internal bool skipAwardDisplay;

    #endregion
    #region TouchDetection

    float comfortZoneHorizontalSwipe = 150f;
    float minSwipeDistance = 10f;

    /// <summary>
    /// Seconds without move input before the standing player's idleTargetCheck can turn on.
    /// </summary>
    float touchIdleMax = 3f;

    internal Vector3 playerScreenPos = new Vector3(0, 0, 0);

    /// <summary>
    /// These gate both keyboard and held-mouse movement in that direction.
    /// </summary>
    internal bool playerRightAllowed = true;
    internal bool playerLeftAllowed = true;
    internal bool playerStopAllowed = true;
    internal bool playerDirectionAllowed = true;
    /// <summary>
    /// Pending button from press to release. While it is set, held-mouse player movement is
    /// blocked.
    /// </summary>
    ButtonController touchController;
    ButtonController levelPauseButton;

    Transform upgradeSelectButton;

    bool powerUpAvailable = false;

    bool movePlayer = true;

    /// <summary>
    /// Zero means not stamped. It is set on the first collectable press that holds movement back
    /// and reset on every mouse release.
    /// </summary>
    float movePlayerDelayTime;

    bool survivalTutorial;
    #endregion

    #region Other Crap

    float unitSlotoffset;
    #endregion
}
