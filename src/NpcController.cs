/*
 * Drives one fighter in a level: picking a target, swinging or shooting, taking and healing
 * damage, status effects and its hp bar. Timing runs on Unity Invoke: DefaultStart starts the
 * repeating AttackCheck, plus TreeCheck, CollectCheck and Heal where they apply; AttackCheck moves
 * the fighter through NewActionState, and the attack state keeps itself going by Attack invoking
 * itself and AttackHit. SetSpeed recomputes speed from the stun and knock flags and the slow and
 * boost end times, so each change to these calls it. Dead cancels every invoke; units and enemies
 * other than the big truck go back to GameManager's pool two seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Shared body of units, enemies and the player. The subclasses override nothing: their own methods are
// reached through the typed self-references unitController / enemyController.
public class NpcController : MonoBehaviour {

	public enum actionStates { idle, walk, attack, dead, runAway, cheer, cutTree, parachute, none, playerWalk, climb, stand, collect }

	/// <summary>
	/// Child object names are derived from this, so the prefab's children must match it.
	/// </summary>
	public objectTypes objectType;
	internal objectKinds objectKind;
	internal NpcController npcController;
	/// <summary>
	/// Set by the subclass; code here branches on which one is non-null.
	/// </summary>
	internal UnitController unitController;
	internal EnemyController enemyController;
	/// <summary>
	/// Set after the first DefaultStart setup, so a pooled respawn skips it.
	/// </summary>
	internal bool thisActive = true, init;

	internal Transform thisTransform, thisMesh, thisSkeleton, thisHead, thisShadow, thisUnlockMesh, dmgEffects, starEffect, bullet;
	internal BoxCollider thisCollider;
	internal Animation thisAnimation, hpBarSliderAnim;
	internal Renderer thisMeshRenderer;
	internal AudioSource thisAudioLoop;
	internal RotationLock rotationLock;
	private Transform hpBar, hpBarRed;

	internal actionStates actionState = actionStates.idle;
	internal actionStates nextActionState = actionStates.none;
	internal bool movable = true, baseMode, forceWalk, gettingKnocked, stunned, knockImmune;

	/// <summary>
	/// The percent chances below are compared with Random.Range(0, 100), so 20 means 20 in 100.
	/// </summary>
	public float health = 40, damage = 4, healPower, healSpeed = 3, speed = 1, attackSpeed = 1, animationWalkSpeed = 1;
	public float attackRange = 1, attackTime = 0.3f, damageTime = 2, boostPower, freezeTime = 2, knockBackPowerBase;
	public float dotUnlock, stunUnlock, snareUnlock, enrageUnlock = 1, bulletXOffset, bulletYOffset;
	public int knockBackChance, dotChance, dotDeflectChance, freezeChance, healBleedChance, knockBackDeflectBoost;
	internal float maxHealth, currentDamage, currentSpeed, currentAttackSpeed, knockBackPower, currentFade;
	public damageTypes damageType;
	public attackTypes attackType;
	public attackColors attackColor;
	public objectTypes bulletType;
	public audioTypes audioStart, audioDead, audioGrunt;
	public string clipCutTree1 = "cutTree", clipCutTree2;
	internal string cutTreeAnimation;

	internal NpcController targetController;
	internal TreeController treeController;
	internal Vector2 moveDirection;
	internal int targetLayer;
	/// <summary>
	/// -1 while the fighter holds no lane; passed back to the pool on Remove.
	/// </summary>
	internal int thisOffset = -1, thisZOffset;
	internal Collider[] collectHit;

	private damageTypes attackDamageType;
	/// <summary>
	/// End times are in Time.time seconds and 0 means none; initHealth is the max health taken at
	/// first spawn.
	/// </summary>
	private float attackDamageTime, initHealth, colorEndTime, slowEndTime, boostEndTime, dotEndTime, dotDamage;
	/// <summary>
	/// Original animation speeds, restored by StunEnd after a freeze set them to 0.
	/// </summary>
	private Dictionary<string, float> animationSpeeds = new Dictionary<string, float>();

	/// <summary>
	/// The mesh, skeleton, head and hp bar children must exist; dmgEffects and starEffect may be
	/// missing and are checked for null where used.
	/// </summary>
	internal void GetDefaultComponents() {
		npcController = this;
		thisTransform = transform;
		thisCollider = GetComponent<BoxCollider>();
		thisAudioLoop = GetComponent<AudioSource>();
		thisMesh = thisTransform.Find(GameManager.UppercaseFirst(objectType + "Mesh"));
		thisAnimation = thisMesh.GetComponent<Animation>();
		thisMeshRenderer = thisMesh.Find(GameManager.UppercaseFirst(objectType.ToString())).GetComponent<Renderer>();
		thisSkeleton = thisMesh.Find("Skeleton");
		thisHead = thisSkeleton.Find("Head");
		thisShadow = thisMesh.Find("Shadow");
		dmgEffects = thisMesh.Find("DmgEffects");
		starEffect = thisMesh.Find("StarEffect");
		hpBar = thisTransform.Find("HpBar");
		hpBarSliderAnim = hpBar.Find("HpBarGreenMesh").GetComponent<Animation>();
		hpBarRed = hpBar.Find("HpBarRedMesh");
		Vector2 hpBarPos = GetHpBarPos((int)objectType, thisHead);
		// z -1 keeps the bar in front of the meshes.
		hpBar.position = new Vector3(hpBarPos.x, hpBarPos.y, -1);
		HideHpBar();
		rotationLock = new RotationLock(thisTransform);
		// Units count as the player's side (Santa's rockets look for this kind).
		objectKind = enemyController != null ? objectKinds.enemy : objectKinds.player;
	}

	/// <summary>
	/// Copies the inspector values into the max and current ones.
	/// </summary>
	internal void DefaultInit() {
		maxHealth = health;
		currentDamage = damage;
		currentSpeed = speed;
		currentAttackSpeed = attackSpeed;
	}

	// Keeps the attack's own damage type and time, which single attacks replace by a rolled freeze or dot.
	internal void SetAttackEffects() {
		attackDamageType = damageType;
		attackDamageTime = damageTime;
		if (dmgEffects != null) {
			dmgEffects.GetComponent<Renderer>().sharedMaterial = GameManager.GetAttackColors(attackColor);
		}
	}

	/// <summary>
	/// Must run before any freeze, or StunEnd has nothing to restore.
	/// </summary>
	internal void AnimationSpeedSave() {
		foreach (AnimationState state in thisAnimation) {
			animationSpeeds[state.name] = state.speed;
		}
	}

	// Every spawn from the pool.
	internal void DefaultStart() {
		if (!init) {
			// A copy prepared in this frame is spawned before its Start has run.
			DefaultInit();
			if (unitController != null) {
				unitController.Init();
			} else {
				enemyController.Init();
			}
			SetAttackEffects();
			AnimationSpeedSave();
			init = true;
		}
		// Every spawn starts at the max health recorded on the first one, so losses from a past
		// life never carry over.
		if (initHealth == 0) {
			initHealth = maxHealth;
		}
		health = maxHealth = initHealth;
		actionState = actionStates.idle;
		nextActionState = actionStates.none;
		targetController = null;
		treeController = null;
		gettingKnocked = forceWalk = false;
		colorEndTime = slowEndTime = boostEndTime = dotEndTime = 0;
		// Clears a stun left from a past life and restores animation speeds a freeze set to 0.
		StunEnd();
		// Enemies walk left, units right.
		moveDirection = enemyController != null ? Vector2.left : Vector2.right;
		thisMesh.localRotation = Quaternion.identity;
		HideHpBar();

		if (unitController != null) {
			unitController.AddStart();
		} else {
			enemyController.AddStart();
		}
		// Read after AddStart so its changes to damage and attackSpeed take effect.
		currentDamage = damage;
		currentAttackSpeed = attackSpeed;
		SetSpeed();

		// Checks for targets ten times a second.
		InvokeRepeating("AttackCheck", 0.1f, 0.1f);
		if (enemyController != null) {
			InvokeRepeating("TreeCheck", 0.2f, 0.2f);
		}
		if (objectType == objectTypes.ape) {
			InvokeRepeating("CollectCheck", 0.2f, 0.2f);
		}
		if (unitController != null && GameManager.instance.unitCheckCollect) {
			StartCoroutine(unitController.CollectItemCheck());
		}
		if (healPower > 0) {
			// The first heal comes healSpeed seconds after spawn.
			InvokeRepeating("Heal", healSpeed, healSpeed);
		}
	}

	/// <summary>
	/// Offset 2 and zOffset 1 put the mesh at z -0.2 - 0.02 = -0.22.
	/// </summary>
	internal void SetMeshOffset(int offset, int zOffset) {
		thisOffset = offset;
		thisZOffset = zOffset;
		// Lower lanes stand nearer the camera.
		thisMesh.localPosition = new Vector3(thisMesh.localPosition.x, thisMesh.localPosition.y, -offset * 0.1f - zOffset * 0.02f);
	}

	internal void NewActionState(actionStates newState) {
		// A repeated state is ignored, and nothing leaves dead.
		if (newState == actionState || actionState == actionStates.dead) {
			return;
		}
		// Parachuting, cheering and running away can only end in death.
		if ((actionState == actionStates.parachute || actionState == actionStates.cheer || actionState == actionStates.runAway) && newState != actionStates.dead) {
			return;
		}
		if (actionState == actionStates.attack) {
			// A tree waits until the fight is over.
			if (newState == actionStates.cutTree) {
				return;
			}
			// Pending swings and hits are cancelled, so a fighter pulled out of a fight never
			// lands a late hit.
			CancelInvoke("Attack");
			CancelInvoke("AttackHit");
			if (unitController != null) {
				unitController.PandaSitStop();
			}
		}
		if (actionState == actionStates.cutTree) {
			enemyController.CutTreeStop();
		}
		if (dmgEffects != null) {
			// Layer 0 shows the effects and 1 hides them, as with the hp bar and star effect.
			GameManager.SetLayer(dmgEffects, newState == actionStates.attack || newState == actionStates.cutTree ? 0 : 1);
		}
		actionState = newState;

		switch (newState) {
			case actionStates.idle:
			case actionStates.stand:
				thisAnimation.CrossFade("idle", 0.2f);
				break;
			case actionStates.walk:
				// A short sprint each time it sets off.
				boostEndTime = Time.time + 0.6f;
				Invoke("SetSpeed", 0.6f);
				SetSpeed();
				thisAnimation.CrossFade("walk", 0.2f);
				break;
			case actionStates.playerWalk:
				thisAnimation.CrossFade("walk", 0.2f);
				break;
			case actionStates.attack:
				if (objectType == objectTypes.panda) {
					Invoke("PandaSit", 0.5f);
				}
				Attack();
				break;
			case actionStates.cutTree:
				enemyController.CutTree();
				break;
			case actionStates.runAway:
				// Turns it back the way it came and flips the mesh to face that way.
				moveDirection = -moveDirection;
				thisMesh.localRotation = Quaternion.Euler(0, 180, 0);
				thisAnimation.CrossFade("walk", 0.2f);
				break;
			case actionStates.cheer:
				if (unitController != null) {
					StartCoroutine(unitController.Unlock());
				} else {
					thisAnimation.CrossFade("cheer", 0.2f);
				}
				break;
			case actionStates.dead:
				Dead();
				break;
		}
	}

	private void Dead() {
		StopAllInvokes();
		HideHpBar();
		health = 0;
		thisAnimation.CrossFade("dead", 0.1f);
		AudioManager.instance.PlayCollection(audioDead, thisTransform.position);

		// The big truck ends through BigTruckDead and is not removed here.
		if (objectType == objectTypes.jackBigTruck) {
			enemyController.BigTruckDead();
		} else if (enemyController != null) {
			// Only enemies count as kills and drop items.
			GameManager.instance.enemiesKilled++;
			Drop();
			Invoke("Remove", 2);
		} else if (unitController != null) {
			Invoke("Remove", 2);
		}
	}

	private void Drop() {
		// At most one drop, the first type in list order whose chance passes.
		foreach (int type in DataManager.dropList) {
			if (GameManager.instance.DropChance(type)) {
				DropSpawn(type);
				break;
			}
		}
		// Endless runs can add one inventory item, chosen the same way.
		if (GameManager.level == 0) {
			foreach (int type in DataManager.inventoryList) {
				if (GameManager.instance.DropChanceItem((int)objectType, type)) {
					DropSpawn(type);
					break;
				}
			}
		}
	}

	private void DropSpawn(int type) {
		Transform drop = GameManager.instance.AddObject((int)eKind.Collect, type, thisCollider.bounds.center);
		// Nothing drops when AddObject returns null.
		if (drop != null) {
			GameManager.instance.collectControllerTable[drop].GroundSpawn();
		}
	}

	internal void Remove() {
		StopAllInvokes();
		StopAllCoroutines();
		// Detached first, as a bird's mouth may hold it, before it goes back to the pool.
		thisTransform.parent = null;
		GameManager.instance.RemoveObject(enemyController != null ? (int)eKind.Enemy : (int)eKind.NPC, (int)objectType, thisTransform, thisOffset);
		thisOffset = -1;
	}

	internal void StopAllInvokes() {
		CancelInvoke();
	}

	/// <summary>
	/// Parented to the mouth so it moves with the bird until Remove detaches it.
	/// </summary>
	internal void EatenByBird(Transform mouth) {
		thisTransform.parent = mouth;
		NewActionState(actionStates.dead);
	}

	//-----------------------------------------------------------------------------
	// TARGETS

	public void AttackCheck() {
		if (GameManager.instance.gameState == gameStates.finished) {
			CancelInvoke("AttackCheck");
			// The winning side cheers, the other runs away.
			if (health > 0) {
				// Units and the player cheer on a victory and run on a defeat; enemies do the
				// opposite.
				NewActionState(GameManager.instance.victory == (enemyController == null) ? actionStates.cheer : actionStates.runAway);
			}
			return;
		}
		// Only a free fighter in idle, walk, attack or cutTree looks for targets.
		if (stunned || gettingKnocked || forceWalk || (actionState != actionStates.idle && actionState != actionStates.walk && actionState != actionStates.attack && actionState != actionStates.cutTree)) {
			return;
		}
		// The current target is kept while it lives and stays in range.
		if (actionState == actionStates.attack && TargetAlive() && TargetInRange(targetController, attackRange)) {
			return;
		}
		NpcController target = FindTarget();
		if (target != null) {
			if (objectType == objectTypes.jackBigTruck) {
				enemyController.BigTruckWakeUp();
			}
			targetController = target;
			NewActionState(actionStates.attack);
		} else if (actionState != actionStates.cutTree) {
			NewActionState(RestState());
		}
	}

	internal NpcController FindTarget() {
		NpcController target = null, controller;
		// The search radius is half the collider width plus attackRange; the winner is the living
		// target in range nearest along x.
		foreach (Collider hit in Physics.OverlapSphere(thisCollider.bounds.center, thisCollider.bounds.size.x * 0.5f + attackRange, targetLayer)) {
			if (GameManager.instance.npcControllerTable.TryGetValue(hit.transform, out controller) && controller.health > 0 && TargetInRange(controller, attackRange)
				&& (target == null || Mathf.Abs(controller.thisTransform.position.x - thisTransform.position.x) < Mathf.Abs(target.thisTransform.position.x - thisTransform.position.x))) {
				target = controller;
			}
		}
		return target;
	}

	private bool TargetAlive() {
		return targetController != null && targetController.health > 0 && targetController.actionState != actionStates.dead;
	}

	/// <summary>
	/// Only x counts: with own bounds 0 to 1 and range 1, a target must end past -1 and begin
	/// before 2.
	/// </summary>
	internal bool TargetInRange(NpcController target, float range) {
		return target.thisCollider.bounds.max.x > thisCollider.bounds.min.x - range && target.thisCollider.bounds.min.x < thisCollider.bounds.max.x + range;
	}

	internal bool PlayerInRange(float range) {
		return PlayerController.instance != null && PlayerController.instance.health > 0 && TargetInRange(PlayerController.instance, range);
	}

	private actionStates RestState() {
		if (objectType == objectTypes.player) {
			return actionStates.stand;
		}
		// Units stop at the stop sign, which stands just past levelWidth.
		if (!movable || (unitController != null && thisCollider.bounds.max.x > GameManager.instance.levelWidth + 2.6f)) {
			return actionStates.idle;
		}
		return actionStates.walk;
	}

	//-----------------------------------------------------------------------------
	// ATTACK

	// Swing loop with the cut-tree rhythm: the hit lands attackTime after the swing.
	public void Attack() {
		if (actionState != actionStates.attack) {
			return;
		}
		if (!TargetAlive() || !TargetInRange(targetController, attackRange)) {
			NewActionState(RestState());
			return;
		}
		// While stunned or knocked it does not swing, but the loop keeps rescheduling itself.
		if (!stunned && !gettingKnocked) {
			knockBackPower = Random.Range(0, 100) < knockBackChance ? knockBackPowerBase : 0;
			// Freeze is rolled first, then dot, otherwise the type saved by SetAttackEffects.
			damageType = Random.Range(0, 100) < freezeChance ? damageTypes.freeze : Random.Range(0, 100) < dotChance ? damageTypes.dot : attackDamageType;
			damageTime = damageType == damageTypes.freeze ? freezeTime : attackDamageTime;
			// Below half health it enrages: damage 10 with enrageUnlock 1.5 hits for 15.
			currentDamage = health < maxHealth * 0.5f ? damage * enrageUnlock : damage;
			thisAnimation.CrossFade(Random.Range(0, 2) == 0 ? "attack1" : "attack2", 0.1f);
			Invoke("AttackHit", attackTime);
		}
		// Next swing in 0.5 + currentAttackSpeed + up to 0.3 seconds.
		Invoke("Attack", 0.5f + currentAttackSpeed + Random.Range(0f, 0.3f));
	}

	public void AttackHit() {
		// Checked again because the target or state may change during attackTime.
		if (actionState != actionStates.attack || !TargetAlive()) {
			return;
		}
		switch (attackType) {
			case attackTypes.melee:
				targetController.TakeDamage(attackColor, damageType, damageTime, currentDamage, moveDirection, dotUnlock, stunUnlock, snareUnlock, knockBackPower);
				break;
			case attackTypes.ranged:
				// The bullet starts at the top of the collider, shifted by the offsets, and is
				// given this fighter as shooter.
				bullet = GameManager.instance.AddObject((int)eKind.Bullet, (int)bulletType, new Vector2(thisCollider.bounds.center.x + bulletXOffset, thisCollider.bounds.max.y + bulletYOffset));
				GameManager.instance.bulletControllerTable[bullet].Shoot(npcController);
				break;
		}
	}

	public void Heal() {
		NpcController patient = null, controller;
		// Searches this fighter's own layer and heals the hurt ally lowest by fraction: 30 of 100
		// beats 50 of 200, 0.3 against 0.25, so the 50 of 200 is chosen.
		foreach (Collider hit in Physics.OverlapSphere(thisCollider.bounds.center, attackRange + 2, 1 << thisTransform.gameObject.layer)) {
			if (GameManager.instance.npcControllerTable.TryGetValue(hit.transform, out controller) && controller.health > 0 && controller.health < controller.maxHealth
				&& (patient == null || controller.health / controller.maxHealth < patient.health / patient.maxHealth)) {
				patient = controller;
			}
		}
		if (patient != null) {
			patient.HealDamage(healPower, healBleedChance);
		}
	}

	//-----------------------------------------------------------------------------
	// DAMAGE

	// dot multiplies the bleeding, stun is the stun after a knock back, snare adds seconds of slow.
	internal void TakeDamage(attackColors color, damageTypes type, float time, float dmg, Vector2 direction, float dot, float stun, float snare, float knockPower) {
		// Dead fighters ignore further hits.
		if (health <= 0) {
			return;
		}
		health -= dmg;
		GameManager.instance.FightCheck();
		// Max keeps a longer pending tint; every hit starts a RemoveColor, and all of them wait
		// for the same end time.
		colorEndTime = Mathf.Max(colorEndTime, Time.time + (type == damageTypes.freeze ? time : 0.15f));
		thisMeshRenderer.sharedMaterial = GameManager.GetAttackColors(color);
		StartCoroutine(RemoveColor());

		if (health <= 0) {
			if (actionState == actionStates.parachute) {
				enemyController.parachuteDead();
			} else {
				NewActionState(actionStates.dead);
			}
			return;
		}
		UpdateHpBar();
		if (objectType == objectTypes.jackBigTruck) {
			enemyController.BigTruckWakeUp();
		}

		if (type == damageTypes.dot && Random.Range(0, 100) >= dotDeflectChance) {
			// Bleeds 20 percent of the hit each second, times dot when above 1: a 10 hit with dot
			// 2 bleeds 4 per second. Later bleeds overwrite the amount and end time of the one
			// running invoke.
			dotDamage = dmg * 0.2f * Mathf.Max(dot, 1);
			dotEndTime = Time.time + time;
			if (!IsInvoking("DotDamage")) {
				InvokeRepeating("DotDamage", 1, 1);
			}
		}
		if (type == damageTypes.slow || snare > 0) {
			// Slow time 2 plus snare 1 slows it at half speed for 3 seconds, unless a longer slow
			// is already running.
			slowEndTime = Mathf.Max(slowEndTime, Time.time + (type == damageTypes.slow ? time : 0) + snare);
			Invoke("SetSpeed", slowEndTime - Time.time);
			SetSpeed();
		}
		if (type == damageTypes.freeze) {
			// Freeze stops the animation and stuns for the freeze time; a frozen fighter is not
			// knocked back.
			foreach (AnimationState state in thisAnimation) {
				state.speed = 0;
			}
			Stun(time);
		} else if ((knockPower > 0 || type == damageTypes.knockBack) && !knockImmune && !gettingKnocked && Random.Range(0, 100) >= knockBackDeflectBoost) {
			StartCoroutine(KnockBack(direction, knockPower, stun));
		}

		// A unit hurt off screen sets the fight tooltip for the side it is on relative to the
		// player.
		if (unitController != null && !thisMeshRenderer.isVisible) {
			if (thisTransform.position.x > PlayerController.instance.thisTransform.position.x) {
				GameManager.instance.tooltipFightRightTimer = 20;
				GameManager.instance.tooltipFightRightTransform = thisMeshRenderer;
			} else {
				GameManager.instance.tooltipFightLeftTimer = 20;
				GameManager.instance.tooltipFightLeftTransform = thisMeshRenderer;
			}
		}
	}

	// bleedChance: the chance to stop a bleeding too.
	internal void HealDamage(float amount, float bleedChance) {
		if (health <= 0) {
			return;
		}
		// Healing never passes maxHealth.
		health = Mathf.Clamp(health + amount, 0, maxHealth);
		if (Random.Range(0, 100) < bleedChance) {
			// Ending the bleed time makes the next DotDamage cancel itself.
			dotEndTime = 0;
		}
		UpdateHpBar();
	}

	public void DotDamage() {
		if (Time.time > dotEndTime) {
			CancelInvoke("DotDamage");
		} else {
			// Type none keeps the bleed from restarting itself.
			TakeDamage(attackColors.green, damageTypes.none, 0, dotDamage, moveDirection, 0, 0, 0, 0);
		}
	}

	// Mushroom power-up: a bleeding as long as the mushroom works.
	public void MushroomDotDamage() {
		// 10 percent of max health, and a 10 second bleed of 2 percent each second.
		TakeDamage(attackColors.green, damageTypes.dot, 10, maxHealth * 0.1f, moveDirection, 0, 0, 0, 0);
	}

	/// <summary>
	/// Moves power * 0.25 per second for 0.2 seconds, about power * 0.05 in all: power 20 pushes
	/// about 1 unit, then the stun starts or speed returns.
	/// </summary>
	private IEnumerator KnockBack(Vector2 direction, float power, float stun) {
		gettingKnocked = true;
		SetSpeed();
		for (float time = 0; time < 0.2f; time += Time.deltaTime) {
			thisTransform.Translate(direction * (power * 0.25f * Time.deltaTime));
			yield return null;
		}
		gettingKnocked = false;
		if (stun > 0) {
			Stun(stun);
		} else {
			SetSpeed();
		}
	}

	private void Stun(float time) {
		stunned = true;
		SetSpeed();
		if (starEffect != null) {
			GameManager.SetLayer(starEffect, 0);
		}
		// Restarted, so the newest stun sets the end time.
		CancelInvoke("StunEnd");
		Invoke("StunEnd", time);
	}

	public void StunEnd() {
		stunned = false;
		SetSpeed();
		foreach (AnimationState state in thisAnimation) {
			if (animationSpeeds.ContainsKey(state.name)) {
				state.speed = animationSpeeds[state.name];
			}
		}
		if (starEffect != null) {
			GameManager.SetLayer(starEffect, 1);
		}
	}

	public void SetSpeed() {
		// Speed 2, slowed and boosted by 0.5 gives 2 * 0.5 * 1.5 = 1.5; stunned or knocked gives
		// 0.
		currentSpeed = stunned || gettingKnocked ? 0 : speed * (Time.time < slowEndTime ? 0.5f : 1) * (Time.time < boostEndTime ? 1 + boostPower : 1);
	}

	internal IEnumerator RemoveColor() {
		while (Time.time < colorEndTime) {
			yield return null;
		}
		// Back to the shared unit material once the last tint has run out.
		thisMeshRenderer.sharedMaterial = PrefabManager.instance.unitMaterial;
	}

	internal void NpcFadeMaterial(bool visible) {
		// An own copy: the unit material is shared by every NPC.
		thisMeshRenderer.sharedMaterial = Instantiate(PrefabManager.instance.unitMaterial);
		thisMeshRenderer.sharedMaterial.SetFloat("_Fade", visible ? 1 : 0);
	}

	//-----------------------------------------------------------------------------
	// HP BAR

	internal void UpdateHpBar() {
		GameManager.SetLayer(hpBar, 0);
		hpBarSliderAnim.transform.localScale = new Vector3(Mathf.Clamp(health / maxHealth, 0, 1), 1, 1);
		Invoke("UpdateHpBarEnd", 0.4f);
		CancelInvoke("HideHpBar");
		Invoke("HideHpBar", 5);
	}

	// The red bar follows a moment later, showing what was lost.
	public void UpdateHpBarEnd() {
		hpBarRed.localScale = hpBarSliderAnim.transform.localScale;
	}

	public void HideHpBar() {
		GameManager.SetLayer(hpBar, 1);
	}

	internal static Vector2 GetHpBarPos(int type, Transform head) {
		// Placed 0.6 above the head, 1.5 above it for the big truck.
		return new Vector2(head.position.x, head.position.y + (type == (int)objectTypes.jackBigTruck ? 1.5f : 0.6f));
	}
}
