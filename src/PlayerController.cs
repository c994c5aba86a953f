/*
 * Runs the player on top of the shared NPC logic: the move procedures set xSpeed, and each running
 * frame Update turns it into a clamped walk with pickups, starts an attack when standing idle with
 * a target, and records the nearest tree. PlayerBig and PlayerBigEnd are tied together by a
 * ten-second Invoke timer.
 */
using UnityEngine;

public class PlayerController : NpcController {

	internal static PlayerController instance;

	public enum groundContacts { ground, air }

	internal groundContacts groundContact;
	// Called by the input loops on every frame a move is held; they zero xSpeed before.
	internal Procedure moveRightProcedure, moveLeftProcedure;
	internal float xSpeed;
	internal bool idleTargetCheck, attacking, teleportPower;
	internal Collider playerCollider;
	internal Rigidbody thisRigidbody;
	internal Transform treeGround, magnet;
	public float snowballFreezeTime = 2, snowballDamage = 10;

	public void Awake() {
		instance = this;
		GetDefaultComponents();
		playerCollider = thisCollider;
		thisRigidbody = GetComponent<Rigidbody>();
		magnet = thisTransform.Find("Magnet");
		// Layer mask with only bit 13 set, the layer enemy prefabs are placed on.
		targetLayer = 1 << 13;
		speed = 3;
		audioDead = audioTypes.playerDead;
		moveRightProcedure = MoveRight;
		moveLeftProcedure = MoveLeft;
		// Faces the enemies until it walks: actions are dropped and thrown that way.
		moveDirection = Vector2.right;
	}

	void Start() {
		// Enemies find the player by its collider on layer 10, like any NPC.
		GameManager.instance.npcControllerTable[thisTransform] = this;
		DefaultInit();
		SetAttackEffects();
		AnimationSpeedSave();
		NewActionState(actionStates.stand);
	}

	void Update() {
		// Set before the early return so the flag stays current while paused or dead.
		attacking = actionState == actionStates.attack;
		if (GameManager.instance.gameState != gameStates.running || actionState == actionStates.dead) {
			return;
		}
		groundContact = gettingKnocked ? groundContacts.air : groundContacts.ground;

		if (xSpeed != 0) {
			NewActionState(actionStates.playerWalk);
			// x is clamped to [0.5, levelWidth + 2]; e.g. at x 0.6 moving left at 3 with deltaTime
			// 0.05 gives 0.45, held at 0.5.
			thisTransform.position = new Vector3(Mathf.Clamp(thisTransform.position.x + xSpeed * Time.deltaTime, 0.5f, GameManager.instance.levelWidth + 2), thisTransform.position.y, thisTransform.position.z);
			Collect();
		} else if (actionState == actionStates.playerWalk) {
			NewActionState(actionStates.stand);
		}

		if (idleTargetCheck && actionState == actionStates.stand) {
			targetController = FindTarget();
			if (targetController != null) {
				NewActionState(actionStates.attack);
			}
		}

		// Starts from the home tree and keeps the tree closest in x; on a tie the earlier one
		// stays, since the test is strict.
		treeGround = GameManager.instance.homeTree;
		foreach (Transform tree in GameManager.instance.levelTreeList) {
			if (Mathf.Abs(tree.position.x - thisTransform.position.x) < Mathf.Abs(treeGround.position.x - thisTransform.position.x)) {
				treeGround = tree;
			}
		}
	}

	void MoveRight() {
		xSpeed = currentSpeed;
		moveDirection = Vector2.right;
		thisMesh.localRotation = Quaternion.identity;
	}

	void MoveLeft() {
		xSpeed = -currentSpeed;
		moveDirection = Vector2.left;
		thisMesh.localRotation = Quaternion.Euler(0, 180, 0);
	}

	// Walking over food and drops picks them up; food is eaten.
	void Collect() {
		// The radius is the collider's full width and only layer 12 is searched; each hit is
		// looked up in collectControllerTable.
		foreach (Collider hit in Physics.OverlapSphere(playerCollider.bounds.center, playerCollider.bounds.size.x, 1 << 12)) {
			CollectController collectController = GameManager.instance.collectControllerTable[hit.transform];
			if (collectController.foodAmount > 0) {
				AudioManager.instance.PlayCollection(audioTypes.playerEat, thisTransform.position);
			}
			collectController.Collect(false);
		}
	}

	// The playerBig action: twice the damage and healed for ten seconds.
	internal void PlayerBig() {
		AudioManager.instance.PlayCollection(audioTypes.playerBigStart, thisTransform.position);
		// Scale and damage change only when no end is pending, so a repeat call just restarts the
		// timer and heals: damage 10 becomes 20, stays 20, and PlayerBigEnd halves it back to 10.
		if (!IsInvoking("PlayerBigEnd")) {
			thisTransform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			damage *= 2;
		}
		CancelInvoke("PlayerBigEnd");
		Invoke("PlayerBigEnd", 10);
		HealDamage(maxHealth, 100);
	}

	public void PlayerBigEnd() {
		thisTransform.localScale = new Vector3(1, 1, 1);
		damage *= 0.5f;
	}
}
