/*
 * Runs one tree in a level: its health, a health bar, a trunk that shrinks as health drops, banana
 * pickups hanging in its canopy, and rope joints to neighbouring trees. Awake fills missing
 * references and the free banana positions, and Start builds the health bar and sets max health
 * from unlock data, so SpawnFood and TakeDamage expect both to have run. Each hit goes through
 * TakeDamage, which may redraw the bar, shrink the trunk and finally call Dead. A home tree breaks
 * in place and starts the defeat screen; any other tree falls, lets go of its ropes and tells its
 * neighbours.
 */
using UnityEngine;
using System.Collections.Generic;

public class TreeController : MonoBehaviour
{
    #region Defaults

    /// <summary>
    /// Scratch reference shared by both spawn methods; it only holds the most recent banana
    /// controller.
    /// </summary>
    private CollectController collectController;

    #endregion

    public enum actionStates { idle, fall, dead };
    public actionStates actionState = actionStates.idle;

    /// <summary>
    /// Start overwrites maxHealth with health, so the inspector value of maxHealth has no lasting
    /// effect.
    /// </summary>
    public float health = 200, maxHealth = 200;
    private float hpPercent;

    public FixedJoint leftJoint, rightJoint;
    public BoxCollider leftJointCollider, rightJointCollider;

    public Transform thisTransform;
    public BoxCollider thisCollider;
    public Animation thisAnimation;
    public Transform thisMesh;

    public Renderer thisLeafFront, thisLeafBack, thisLeafSmall;
    public Renderer visibleRenderer;

    public Transform trunk;
    public Transform[] treeTrunk = new Transform[0];
    public BoxCollider trunkCollider;
    /// <summary>
    /// Health-percent thresholds, one per trunk level: once health falls to trunkHpList[trunkLevel]
    /// percent or less, the trunk moves one level down.
    /// </summary>
    private int[] trunkHpList = new int[] { 95, 75, 55, 35, 15, 0 };
    public int trunkLevel = 0;

    private Transform hpBar;
    private Animation hpBarGreen, hpBarYellow, hpBarRed;
    private Transform hpBarFrame;
    private Animation hpBarSlider;

    public Transform homeTreeLeafBack, homeTreeBranch, homeTreeBroken;
    internal bool homeTree;

    /// <summary>
    /// Free banana positions; a slot is removed when a banana takes it and only comes back through
    /// AddFoodSlot.
    /// </summary>
    internal List<Vector3> foodSlotList = new List<Vector3>();
    /// <summary>
    /// Slots waiting for their delayed return; AddFoodSlot takes them from the end.
    /// </summary>
    internal List<Vector3> foodSlotAdd = new List<Vector3>();
    internal List<CollectController> foodControllers = new List<CollectController>();

    /// <summary>
    /// Cleared by a neighbouring tree's NotifyRopeChange when that neighbour falls.
    /// </summary>
    internal bool haveRightRope = true, haveLeftRope = true;

    public void Awake () {
        OwnAwake();
    }

    void OwnAwake () {
        if (thisTransform == null) {
            thisTransform = transform;
        }
        if (trunk == null) {
            trunk = thisTransform.Find("Trunk");
        }
        if (trunkCollider == null) {
            trunkCollider = trunk.GetComponent<BoxCollider>();
        }
        if (thisCollider == null) {
            thisCollider = thisTransform.GetComponent<BoxCollider>();
        }

        // A home tree uses a different mesh and three banana slots; other trees get four slots and
        // their own fall clips. Slot x follows the tree, but slot y is a fixed world height.
        if (thisTransform.tag == "homeTree") {
            homeTree = true;

            if (thisMesh == null) {
                thisMesh = thisTransform.Find("HomeTreeMesh");
            }
            if (thisAnimation == null) {
                thisAnimation = thisMesh.GetComponent<Animation>();
            }

            foodSlotList.Add(new Vector3(thisTransform.position.x - 0.2f, 5.6f, 0));
            foodSlotList.Add(new Vector3(thisTransform.position.x + 0.6f, 5.6f, 0));
            foodSlotList.Add(new Vector3(thisTransform.position.x + 1.4f, 5.25f, 0));
        }

        else {
            if (thisMesh == null) {
                thisMesh = thisTransform.Find("TreeMesh");
            }
            if (thisAnimation == null) {
                thisAnimation = thisMesh.GetComponent<Animation>();
            }

            foodSlotList.Add(new Vector3(thisTransform.position.x - 1f, 5.5f, 0));
            foodSlotList.Add(new Vector3(thisTransform.position.x - 0.3f, 5.6f, 0));
            foodSlotList.Add(new Vector3(thisTransform.position.x + 0.35f, 5.6f, 0));
            foodSlotList.Add(new Vector3(thisTransform.position.x + 1f, 5.4f, 0));

            // Parenting the joints to the front leaves makes them move with the canopy; only
            // non-home trees use the left joint.
            leftJoint.transform.parent = thisLeafFront.transform;
            // Animation layer 2 lets the fall clips take precedence over clips on lower layers,
            // such as the shake crossfade.
            thisAnimation["fallLeft"].layer = 2;
            thisAnimation["fallRight"].layer = 2;
        }

        rightJoint.transform.parent = thisLeafFront.transform;
    }

    public void Start () {
        OwnStart();
    }

    void OwnStart () {
        if (homeTree) {
            // The bar goes in a different spot for each tree type, at z -5.1, and is parented to
            // the tree so it moves with it.
            hpBar = Instantiate(PrefabManager.instance.hpBar, new Vector3(thisTransform.position.x - 0.5f, thisTransform.position.y + 0.8f, -5.1f), Quaternion.identity);
        }
        else {
            hpBar = Instantiate(PrefabManager.instance.hpBar, new Vector3(thisTransform.position.x + 0.06f, thisTransform.position.y - 0.11f, -5.1f), Quaternion.identity);
        }
        hpBar.parent = thisTransform;
        hpBarGreen = hpBar.Find("HpBarGreenMesh").GetComponent<Animation>();
        hpBarYellow = hpBar.Find("HpBarYellowMesh").GetComponent<Animation>();
        hpBarRed = hpBar.Find("HpBarRedMesh").GetComponent<Animation>();
        hpBarFrame = hpBar.Find("HpBarFrameMesh").transform;

        // Setting speed to zero freezes each bar on one frame; UpdateHpBar then uses
        // normalizedTime as a fill level.
        hpBarGreen["idle"].speed = 0;
        hpBarYellow["idle"].speed = 0;
        hpBarRed["idle"].speed = 0;

        hpBarSlider = hpBarGreen;

        // Finds this tree type's health upgrade. An amount above 1 adds amount * 10, so amount 3
        // turns 200 into 230 and maxHealth becomes 230. When no entry exists, amount stays 1 and
        // nothing is added.
        int index = -1;
        if (homeTree) {
            index = GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.homeTreeHealth);
        }
        else {
            index = GameManager.IndexOfInt(DataManager.unlockList, (int)objectTypes.treeHealth);
        }
        int amount = 1;
        if (index >= 0 && DataManager.unlockDataList.Length > index && DataManager.unlockDataList[index] != null) {
            amount = DataManager.unlockDataList[index]["amount"];
            if (amount > 1) {
                health += amount * 10;
            }
        }

        maxHealth = health;
    }

    /// <summary>
    /// Each call schedules its own AddFoodSlot one second later. Because slots return from the end
    /// of the pending list, two quick calls give back the newer slot first.
    /// </summary>
    internal void AddFoodSlotDelayed (Vector3 pos) {
        foodSlotAdd.Add(pos);
        Invoke("AddFoodSlot", 1);
    }

    public void AddFoodSlot () {
        if (foodSlotAdd.Count > 0) {
            foodSlotList.Add(foodSlotAdd[foodSlotAdd.Count - 1]);
            foodSlotAdd.RemoveAt(foodSlotAdd.Count - 1);
        }
    }

    /// <summary>
    /// Fills every free slot at once, then empties the free list, since all positions are now
    /// taken.
    /// </summary>
    internal void SpawnFoodInstant () {
        for (int i = 0; i < foodSlotList.Count; i++) {
            foodTransform = GameManager.instance.AddObject((int)eKind.Collect, (int)eCollects.Banana, foodSlotList[i]);
            if (foodTransform) {
                collectController = GameManager.instance.collectControllerTable[foodTransform];
                foodControllers.Add(collectController);
                foodTransform.parent = thisLeafFront.transform;
                collectController.treeController = this;
                collectController.Invoke("BananaSpawn", 0.01f);
            }
        }
        foodSlotList.Clear();
    }

    int randomFoodSlot;
    Vector3 foodPos;
    Transform foodTransform;

    /// <summary>
    /// Only an idle tree grows fruit. One random free slot is removed before the spawn, so two
    /// bananas never share a position.
    /// </summary>
    public void SpawnFood () {
        if (foodSlotList.Count > 0 && actionState == actionStates.idle) {
            randomFoodSlot = Random.Range(0, foodSlotList.Count);
            foodPos = foodSlotList[randomFoodSlot];
            foodSlotList.RemoveAt(randomFoodSlot);

            foodTransform = GameManager.instance.AddObject((int)eKind.Collect, (int)eCollects.Banana, foodPos);
            if (foodTransform) {
                collectController = GameManager.instance.collectControllerTable[foodTransform];
                foodControllers.Add(collectController);
                foodTransform.parent = thisLeafFront.transform;
                collectController.treeController = this;
                collectController.Invoke("BananaSpawn", 0.01f);

                // Shows tooltip 11 on levels 2 to 6 once the last free slot has been filled.
                if (!GuiManager.instance.tooltipShowing && GameManager.level > 1 && GameManager.level < 7 && DataManager.tooltipStatus[11] == 0 && foodSlotList.Count < 1) {
                    GuiManager.instance.NewTooltip(11, false);
                }
            }
        }
    }

    /// <summary>
    /// Used when a normal tree falls, so its bananas are removed rather than dropped. The list is
    /// replaced because every controller in it has been dealt with.
    /// </summary>
    private void RemoveAllFood () {
        for (int i = 0; i < foodControllers.Count; i++) {
            foodControllers[i].Remove();
        }
        foodControllers = new List<CollectController>();
    }

    /// <summary>
    /// Used when the home tree breaks. Any pending BananaFall is cancelled first so each banana
    /// falls once, right now.
    /// </summary>
    private void DropAllFood () {
        for (int i = 0; i < foodControllers.Count; i++) {
            if (foodControllers[i].IsInvoking("BananaFall")) {
                foodControllers[i].CancelInvoke("BananaFall");
            }
            foodControllers[i].BananaFall();
        }
        foodControllers = new List<CollectController>();
    }

    void UpdateHpBar () {
        // A falling or dead tree keeps its bar as it is, and a bar that Start has not built yet is
        // skipped.
        if (actionState != actionStates.dead && actionState != actionStates.fall && hpBarSlider != null && hpBarFrame != null && hpBarRed != null && hpBarGreen != null && hpBarYellow != null) {
            hpPercent = health / maxHealth;

            if (hpPercent > 0) {
                CheckCurrentSlider();
                // The frozen clip shows 1 - hpPercent, so 30% health puts the slider at
                // normalizedTime 0.7. The red bar follows 0.4 seconds later in UpdateHpBarEnd.
                hpBarSlider["idle"].normalizedTime = Mathf.Clamp(1f - hpPercent, 0f, 1f);
                hpBarSlider.Play("idle");

                // If the frame is on layer 1, as HideHpBar leaves it, the visible parts go back to
                // layer 0.
                if (hpBarFrame.gameObject.layer == 1) {
                    hpBarSlider.gameObject.layer = 0;
                    hpBarRed.gameObject.layer = 0;
                    hpBarFrame.gameObject.layer = 0;
                }

                Invoke("UpdateHpBarEnd", 0.4f);
                // Each hit restarts the 10-second timer, so the bar only hides after 10 seconds
                // with no damage.
                if (IsInvoking("HideHpBar")) {
                    CancelInvoke("HideHpBar");
                }
                Invoke("HideHpBar", 10);
            }
        }
    }

    /// <summary>
    /// Below 40% the yellow bar replaces the green one; at 40% or more the green comes back. Each
    /// swap moves the unused bar to layer 1.
    /// </summary>
    void CheckCurrentSlider () {
        if (hpPercent < 0.4f && hpBarSlider == hpBarGreen) {
            hpBarGreen.gameObject.layer = 1;
            hpBarYellow.gameObject.layer = 0;
            hpBarSlider = hpBarYellow;
        }
        else if (hpPercent >= 0.4f && hpBarSlider != hpBarGreen) {
            hpBarYellow.gameObject.layer = 1;
            hpBarGreen.gameObject.layer = 0;
            hpBarSlider = hpBarGreen;
        }
    }

    public void UpdateHpBarEnd () {
        if (actionState != actionStates.dead && hpBarRed != null) {
            // Catches up to the current percent, so for 0.4 seconds the red bar shows the health
            // that was just lost.
            hpBarRed["idle"].normalizedTime = Mathf.Clamp(1f - hpPercent, 0f, 1f);
            hpBarRed.Play("idle");
        }
    }

    public void HideHpBar () {
        if (hpBar != null) {
            GameManager.SetLayer(hpBar, 1);
        }
    }

    /// <summary>
    /// Shakes the tree and every banana it is holding.
    /// </summary>
    internal void Shake () {
        thisAnimation.CrossFade("shake", .1f);

        for (int i = 0; i < foodControllers.Count; i++) {
            foodControllers[i].Shake();
        }
    }

    internal void TakeDamage (NpcController attacker) {
        // Damage-over-time attackers deal 1.5 times their damage, so 10 becomes 15. Health is
        // clamped to the range 0 to maxHealth.
        if (attacker.damageType == damageTypes.dot) {
            health = Mathf.Clamp(health - attacker.damage * 1.5f, 0, maxHealth);
        }
        else {
            health = Mathf.Clamp(health - attacker.damage, 0, maxHealth);
        }
        GameManager.instance.FightCheck();

        if (actionState != actionStates.fall && actionState != actionStates.dead) {
            // Only a visible tree shakes, and a shake that is still playing is not restarted.
            if (visibleRenderer.isVisible && !thisAnimation["shake"].enabled) {
                Shake();
            }
            UpdateHpBar();

            if (homeTree) {
                // Home tree only: shows tooltip 10 when every other level tree has been lost and
                // the player is low and to the left (x < 4, y < 1).
                if (DataManager.settings["tooltip"] == 1 && DataManager.tooltipStatus[10] == 0 && GameManager.instance.treeLostAmount == GameManager.instance.levelTreeList.Count - 1) {
                    if (PlayerController.instance.thisRigidbody.position.x < 4f) {
                        if (PlayerController.instance.thisRigidbody.position.y < 1f) {
                            GuiManager.instance.NewTooltip(10, false);
                        }
                    }
                }
            }
            else if (trunkLevel <= 5 && health / maxHealth * 100 <= trunkHpList[trunkLevel]) {
                ShrinkTrunk();
            }

            if (health <= 0) {
                Dead(true);
            }
            else if (!visibleRenderer.isVisible) {
                if (thisTransform.position.x > PlayerController.instance.thisTransform.position.x) {
                    GameManager.instance.tooltipTrunkRightTimer = 20;
                    GameManager.instance.tooltipTrunkRightTransform = visibleRenderer;
                }
                else if (thisTransform.position.x < PlayerController.instance.thisTransform.position.x) {
                    GameManager.instance.tooltipTrunkLeftTimer = 20;
                    GameManager.instance.tooltipTrunkLeftTransform = visibleRenderer;
                }
            }
        }
    }

    /// <summary>
    /// Shows the mesh for the new level and moves the old one to layer 1. The first step cuts x
    /// scale by 0.2 and later steps by 0.4, and each step shifts the trunk left by half that
    /// amount.
    /// </summary>
    internal void ShrinkTrunk () {
        trunkLevel++;
        treeTrunk[trunkLevel].gameObject.layer = 0;
        treeTrunk[trunkLevel - 1].gameObject.layer = 1;
        if (trunkLevel == 1) {
            trunk.localScale = new Vector3(trunk.localScale.x - .2f, trunk.localScale.y, trunk.localScale.z);
            trunk.position = new Vector3(trunk.position.x - .1f, trunk.position.y, trunk.position.z);
        }
        else {
            trunk.localScale = new Vector3(trunk.localScale.x - .4f, trunk.localScale.y, trunk.localScale.z);
            trunk.position = new Vector3(trunk.position.x - .2f, trunk.position.y, trunk.position.z);
        }
    }

    internal void Dead (bool normalFall) {
        // The state guard makes the effects below run only once, even if damage keeps arriving.
        // CancelInvoke stops any pending bar update or hide.
        if (actionState != actionStates.dead && actionState != actionStates.fall) {
            CancelInvoke();

            trunk.localScale = new Vector3(0, 0, 0);
            trunk.gameObject.layer = 0;
     
            if (homeTree) {
                actionState = actionStates.dead;

                // A home tree has only its right rope, so only that one is taken down.
                if (rightJoint.connectedBody != null && rightJoint.connectedBody.transform.parent.gameObject.activeSelf) {
                    GameManager.instance.ropeControllerTable[rightJoint.connectedBody.transform.parent].DeactivateRope();
                    Destroy(GameManager.instance.ropeControllerTable[rightJoint.connectedBody.transform.parent].ropeJoints[0]);
                    rightJoint.connectedBody = null;
                }

                thisCollider.enabled = false;

                // If the player is standing on this tree, their rigidbody goes back to mass 20 and
                // no drag. A magnet on layer 0 is moved to layer 1.
                if (PlayerController.instance.treeGround == thisTransform) {
                    PlayerController.instance.thisRigidbody.mass = 20f;
                    PlayerController.instance.thisRigidbody.drag = 0f;
                    if (PlayerController.instance.magnet != null && PlayerController.instance.magnet.gameObject.layer == 0) {
                        GameManager.SetLayer(PlayerController.instance.magnet, 1);
                    }
                }
                DropAllFood();
                GameManager.SetLayer(hpBar, 1);

                // Swaps the intact visuals for the broken model: the broken part goes to layer 0
                // and the others to layer 1.
                visibleRenderer.gameObject.layer = 1;
                homeTreeLeafBack.gameObject.layer = 1;
                homeTreeBranch.gameObject.layer = 1;
                homeTreeBroken.gameObject.layer = 0;
                AudioManager.instance.PlayCollection(audioTypes.homeTreeBroken, thisTransform.position, true);

                StartCoroutine(GuiManager.instance.DefeatUI());

                GameManager.instance.levelTreeList.Remove(thisTransform);
            }
            else {
                actionState = actionStates.fall;
                // This has to run before the tree is removed from levelTreeList, because it finds
                // the neighbours by this tree's index in that list.
                NotifyRopeChange();

                if (IsInvoking("HideHpBar")) {
                    CancelInvoke("HideHpBar");
                }
                HideHpBar();

                if (leftJoint.connectedBody != null && leftJoint.connectedBody.transform.parent.gameObject.activeSelf) {
                    GameManager.instance.ropeControllerTable[leftJoint.connectedBody.transform.parent].DeactivateRope();
                    leftJoint.connectedBody = null;
                }
                if (rightJoint.connectedBody != null && rightJoint.connectedBody.transform.parent.gameObject.activeSelf) {
                    GameManager.instance.ropeControllerTable[rightJoint.connectedBody.transform.parent].DeactivateRope();
                    Destroy(GameManager.instance.ropeControllerTable[rightJoint.connectedBody.transform.parent].ropeJoints[0]);
                    rightJoint.connectedBody = null;
                }

                AudioManager.instance.PlayCollection(audioTypes.treeFall, thisTransform.position, true);

                thisCollider.enabled = false;
                leftJointCollider.enabled = false;
                rightJointCollider.enabled = false;

                thisAnimation.Stop();
                RemoveAllFood();
                // AlwaysAnimate lets the fall clip play even off screen. AnimationCulling switches
                // back to renderer-based culling after two seconds.
                thisAnimation.cullingType = AnimationCullingType.AlwaysAnimate;
                // A normal fall counts toward treeLostAmount and tips left. The other path tips
                // right and is not counted.
                if (normalFall) {
                    GameManager.instance.treeLostAmount++;
                    thisAnimation.Play("fallLeft");
                }
                else {
                    thisAnimation.Play("fallRight");
                }
                thisMesh.localPosition = new Vector3(0, 0, 3);
                Invoke("AnimationCulling", 2f);

                GameManager.instance.levelTreeList.Remove(thisTransform);
                if (GameManager.level != 1) {
                    GameManager.instance.StartBananaSpawn();
                }
            }

            // Level width is recalculated after the tree has been removed from levelTreeList.
            if (GameManager.level > 0) {
                GameManager.instance.SetLevelWidth();
            }
        }
    }

    /// <summary>
    /// The next tree in the list loses its left rope and the previous one loses its right rope.
    /// Both lookups are bounds-checked against the list, so trees at either end are handled.
    /// </summary>
    private void NotifyRopeChange () {
        int increasedIndex = GameManager.instance.levelTreeList.IndexOf(thisTransform) + 1;
        int decreasedIndex = GameManager.instance.levelTreeList.IndexOf(thisTransform) - 1;

        if (GameManager.instance.levelTreeList.Count > increasedIndex && GameManager.instance.treeControllerTable[GameManager.instance.levelTreeList[increasedIndex]] != null) {
            GameManager.instance.treeControllerTable[GameManager.instance.levelTreeList[increasedIndex]].haveLeftRope = false;
        }
        if (decreasedIndex >= 0 && GameManager.instance.treeControllerTable[GameManager.instance.levelTreeList[decreasedIndex]] != null) {
            GameManager.instance.treeControllerTable[GameManager.instance.levelTreeList[decreasedIndex]].haveRightRope = false;
        }
    }

    public void AnimationCulling () {
        thisAnimation.cullingType = AnimationCullingType.BasedOnRenderers;
    }
}
