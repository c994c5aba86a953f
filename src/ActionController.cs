/*
 * Drives one spawned action object in a level: a beaver that chops the player's current tree and
 * then damages what stands near it, dropped coconuts or bamboo sticks that turn an ape into an
 * armed variant, and thrown bee hives or fish that strike where they land. Awake caches components
 * and reads this type's level and damage from DataManager. After that, callers pick a path through
 * DefaultStart, DropStart or FlyStart. Coroutines and Invoke timers chain the stages, and DeSpawn
 * then Remove hand the object to GameManager.RemoveObject after stopping all of them.
 */
using UnityEngine;
using System.Collections;

public class ActionController : MonoBehaviour
{
	private NpcController npcController;
	
	public objectKinds objectKind;
	public objectTypes objectType;
	
	/// <summary>
	/// Share of the drop timeline advanced per second; at 0.8 the drop loop runs about 1.25
	/// seconds.
	/// </summary>
	private float dropSpeed = 0.8f;
	/// <summary>
	/// Base throw rate; FlyStart divides it by the flight distance so the flight covers roughly the
	/// same length per second whatever the distance.
	/// </summary>
	private float throwSpeed = 13f;
	private float currentThrowSpeed;
	private float moveTime;
	/// <summary>
	/// Ground height; DropMove stops the object where its collider's bottom rests at this y.
	/// </summary>
	private float groundPosY = -0.24f;
	/// <summary>
	/// Number of pickups started; Collect caps it at 5, and DeSpawn is scheduled from the third on.
	/// </summary>
	private int collectAmount;
	
	private Vector2 startPos;
	private Vector2 controlPos;
	private Vector2 targetPos;
	private float targetDistance;
	private Quaternion startRotation = Quaternion.AngleAxis(0, Vector3.forward);
	private Quaternion endRotation = Quaternion.AngleAxis(0, Vector3.forward);
	/// <summary>
	/// Starting mesh tilts for a throw to the right or left; FlyMove slerps from one of them to the
	/// upright endRotation.
	/// </summary>
	private Quaternion startRotRight = Quaternion.AngleAxis(90, Vector3.forward);
	private Quaternion startRotLeft = Quaternion.AngleAxis(-90, Vector3.forward);
	
	public Transform thisTransform;
	public BoxCollider thisCollider;
	public Animation thisAnimation;
	public Transform thisMesh;
	public Transform birdMouth;
	
	/// <summary>
	/// Direction passed to TakeDamage for beaver and bee hive hits.
	/// </summary>
	internal Vector2 moveDirection = Vector2.right;
	
	private float damage;
	private float attackRange;
	public float damageTime = 1f;
	
	public audioTypes audioAction;
	public audioTypes audioLand;
	public audioTypes audioEffect;
	public audioTypes audioPickup;
	private int thisLevel;
	
	/// <summary>
	/// Targets captured when the bee hive opens; all three BeeHiveDamage ticks reuse this list
	/// rather than casting again.
	/// </summary>
	private RaycastHit[] beeHiveHitInfoList;
	public attackColors attackColor;
	public damageTypes damageType;
	private RaycastHit[] hitInfoList;
	private Transform npcTransform;
	private TreeController treeController;

	public void Awake ()
	{
		OwnAwake();
	}

	private void OwnAwake ()
	{
		if(thisTransform == null)
		{
			thisTransform = transform;
		}
		if(thisMesh == null)
		{
			// The mesh child is found by name: the object type's name plus "Mesh", passed through
			// GameManager.UppercaseFirst.
			thisMesh = thisTransform.Find(GameManager.UppercaseFirst(objectType.ToString() + "Mesh")).transform;
		}
		if(thisAnimation == null)
		{
			thisAnimation = thisMesh.GetComponent<Animation>();
		}
		
		// The data row is found by this type's index in DataManager.actionList; the same index
		// gives the damage base below.
		thisLevel = DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectType)]["lv"];
		if(thisCollider == null)
		{
			thisCollider = thisTransform.GetComponent<BoxCollider>();
		}
		damage = GameManager.CalculateUnitDamage(thisLevel, DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, (int)objectType)]["dmg"]);
		
		switch(objectType)
		{
			case objectTypes.coconuts:
				thisAnimation["spawn"].speed = 1.2f;
				break;
			case objectTypes.bambooSticks:
				thisAnimation["spawn"].speed = 1.2f;
				break;
			case objectTypes.beeHive:
				// Bee hive ticks deal 40% of the base, rounded up: 25 becomes 10.
				damage = Mathf.CeilToInt(damage * 0.4f);
				attackRange = 3.5f;
				damageTime = 0.5f;
				break;
			case objectTypes.fish:
				// Reach grows with level: level 10 gives 1 + 0.5 = 1.5.
				attackRange = 1f + thisLevel * 0.05f;
				if(birdMouth == null)
				{
					birdMouth = thisMesh.Find("Skeleton/Head/Mouth").transform;
				}
				break;
		}
	}

	internal void DefaultStart ()
	{
		if(GameManager.instance.gameScene == gameScenes.level)
		{
			if(objectType == objectTypes.beaver)
			{
				StartCoroutine(Beaver());
			}
			else if(objectType == objectTypes.instantBanana)
			{
				thisAnimation.Play("idle");
			}
			else if(objectType == objectTypes.beeHive)
			{
				thisMesh.localPosition = new Vector3(0, 0, -6f);
			}
			else if(objectType == objectTypes.fish)
			{
				thisMesh.localPosition = new Vector3(0, 0, -6f);
			}
			else if(objectType == objectTypes.coconuts)
			{
				thisMesh.localPosition = new Vector3(0, 0, -0.6f);
			}
			else if(objectType == objectTypes.bambooSticks)
			{
				thisMesh.localPosition = new Vector3(0, 0, -0.6f);
			}
		}
		// Resets what Collect and FlyStart change, so each start begins with no pickups and the
		// base throw speed.
		collectAmount = 0;
		currentThrowSpeed = throwSpeed;
	}

	private IEnumerator Beaver ()
	{
		// Acts only on a tree other than the home tree that has an entry in treeControllerTable;
		// otherwise the beaver just despawns after a second.
		if(PlayerController.instance.treeGround.tag != "homeTree" && GameManager.instance.treeControllerTable.ContainsKey(PlayerController.instance.treeGround))
		{
			treeController = GameManager.instance.treeControllerTable[PlayerController.instance.treeGround];
			thisAnimation.Play("spawn");
			AudioManager.instance.PlayCollection(audioLand, thisTransform.position, true);
			yield return new WaitForSeconds(thisAnimation["spawn"].clip.length);
			thisAnimation.CrossFade("cutTree");
			// Shrinks one trunk stage per pass until the last stage; between stages the beaver
			// walks left until it is within 0.3 of the trunk's right edge, and if it already is,
			// the next stage follows in the same frame.
			while(treeController.trunkLevel < treeController.treeTrunk.Length - 1)
			{
				treeController.ShrinkTrunk();
				AudioManager.instance.PlayCollection(audioAction, thisTransform.position, true);
				if(!treeController.thisAnimation["shake"].enabled)
				{
					treeController.Shake();
				}
				while(thisTransform.position.x > treeController.trunkCollider.bounds.max.x + .3f)
				{
					thisTransform.Translate(-2.5f * Time.deltaTime, 0, 0);
					yield return null;
				}
			}
			treeController.health = 0f;
			treeController.Dead(false);
			thisAnimation.CrossFade("idle");
			yield return new WaitForSeconds(.6f);
			// Sphere of radius 1 cast from half a unit left of the tree, 7 units to the right,
			// against layer 13 only.
			hitInfoList = Physics.SphereCastAll(new Vector2(treeController.thisTransform.position.x - .5f, 0f), 1.0f, Vector2.right, 7f, 1 << 13);
			// At most 20 targets, hit 0.05 s apart; each hit transform must be a key in
			// npcControllerTable, and each takes the lesser of this damage and half its current
			// health, e.g. damage 40 against health 60 deals 30.
			for(int i = 0; i < Mathf.Clamp(hitInfoList.Length, 0, 20); i++)
			{
				GameManager.instance.npcControllerTable[hitInfoList[i].transform].TakeDamage(attackColor, damageType, damageTime, Mathf.Min(damage, GameManager.instance.npcControllerTable[hitInfoList[i].transform].health * 0.5f), moveDirection, 0f, 0f, 0f, 0f);
				AudioManager.instance.PlayCollection(audioTypes.jackDamage, hitInfoList[i].transform.position, true);
				yield return new WaitForSeconds(.05f);
			}
		}
		Invoke("DeSpawn", 1f);
		yield break;
	}

	internal void DropStart ()
	{
		// Keeps the drop at x 0.5 or more.
		if(thisTransform.position.x < .5f)
		{
			thisTransform.position = new Vector3(.5f, thisTransform.position.y, thisTransform.position.z);
		}
		thisAnimation.Play("spawn");
		AudioManager.instance.PlayCollection(audioLand, thisTransform.position, true);
		StartCoroutine(DropMove());
	}

	private IEnumerator DropMove ()
	{
		moveTime = 0;

		//from up to down
		while(moveTime < 1)
		{
			// MoveTowards uses the growing moveTime as its step, so each frame may move further
			// than the last and the fall speeds up; once the step reaches the remaining gap, the
			// collider bottom sits on groundPosY.
			thisTransform.position = new Vector3(thisTransform.position.x, Mathf.MoveTowards(thisTransform.position.y, groundPosY + thisCollider.bounds.size.y * 0.5f, moveTime), thisTransform.position.z);

			moveTime += dropSpeed * Time.deltaTime;
			yield return null;
		}
		yield break;
	}

	internal void FlyStart ()
	{
		thisAnimation.Play("idle");
		AudioManager.instance.PlayCollection(audioAction, thisTransform.position, true);
		startPos = thisTransform.position;
		//start location
		//Right
		if(PlayerController.instance.moveDirection == Vector2.right)
		{
			// Facing right, the throw starts 1 unit ahead and lands 3 units further at y -0.5,
			// unless that passes levelWidth + 2, in which case it lands at levelWidth + 3.
			startPos = new Vector2(startPos.x + 1f, startPos.y);
			if(startPos.x + 3f <= GameManager.instance.levelWidth + 2f)
			{
				//end location
				targetPos = new Vector2(startPos.x + 3f, -.5f);
			}
			else
			{
				//end location
				targetPos = new Vector2(GameManager.instance.levelWidth + 3f, -.5f);
			}
		}
		//Left
		else
		{
			// Facing left, it starts 1 unit behind and lands 2.5 units further left, with no
			// bound.
			startPos = new Vector2(startPos.x - 1f, startPos.y);
			//end location
			targetPos = new Vector2(startPos.x - 2.5f, -.5f);
		}
		//distance between start position and target position
		targetDistance = Vector2.Distance(startPos, targetPos);
		//calculate throw speed with distance between start and target point to make sure the animation is smooth
		currentThrowSpeed = throwSpeed / targetDistance;
		//control location
		controlPos = new Vector2((startPos.x + targetPos.x) * .5f, targetDistance * .5f + 2f);

		if(targetPos.x >= startPos.x)
		{
			startRotation = startRotRight;
		}
		else
		{
			startRotation = startRotLeft;
		}
		StartCoroutine(FlyMove());
	}

	private IEnumerator FlyMove ()
	{
		moveTime = 0;

		while(moveTime < 1)
		{
			// Move to follow a curve throw
			thisTransform.position = GameManager.BezierCurve(ref startPos, ref controlPos, ref targetPos, ref moveTime);
			//rotate it while flying
			thisMesh.localRotation = Quaternion.Slerp(startRotation, endRotation, moveTime);
			
			moveTime += currentThrowSpeed * Time.deltaTime;
			yield return null;
		}
		// The loop ends with moveTime just under 1, short of the target, so y is snapped to the
		// landing height here.
		thisTransform.position = new Vector2(thisTransform.position.x, -.52f);
		// Hit schedules the landing effect for bee hives and fish; other types only play the hit
		// animation.
		Hit();
		AudioManager.instance.PlayCollection(audioLand, thisTransform.position, true);
		yield break;
	}

	internal void Collect (NpcController apeController)
	{
		// Only the first five calls start a pickup; later ones do nothing. Each pickup runs as its
		// own coroutine, and both kinds store their results in the shared npcTransform and
		// npcController fields.
		if(collectAmount < 5)
		{
		collectAmount ++;
		switch(objectType)
		{
			case objectTypes.bambooSticks:
				StartCoroutine(BambooStick(apeController));
				break;
			case objectTypes.coconuts:
				StartCoroutine(Coconuts(apeController));
				break;
		}
		}
	}

	private void Hit ()
	{
		thisAnimation.Play("hit");
		switch(objectType)
		{
			case objectTypes.beeHive:
				// The effect starts 0.2 s after landing, called by method name through Invoke.
				Invoke("BeeHive", 0.2f);
				break;
			case objectTypes.fish:
				Invoke("Fish", 0.2f);
				break;
		}
	}

	public void DeSpawn ()
	{
		thisAnimation.Play("deSpawn");
		// Remove waits for the despawn clip to finish.
		Invoke("Remove", thisAnimation["deSpawn"].clip.length);
	}

	public void Remove ()
	{
		// Coroutines and Invoke timers are stopped first, so none of them run after the object
		// goes to GameManager.RemoveObject.
		StopAllCoroutines();
		CancelInvoke();
		GameManager.instance.RemoveObject((int)eKind.Action, (int)objectType, thisTransform, -1);
	}

	private IEnumerator BambooStick (NpcController apeController)
	{
		// Plays the ape's pickup, then after 0.2 s spawns an apeStick NPC at the ape's position
		// and moves the ape's offsets, health and max health onto it before removing the ape.
		apeController.NewActionState(NpcController.actionStates.collect);
		apeController.thisAnimation.CrossFade("getStick", 0.1f);
		AudioManager.instance.PlayCollection(audioPickup, thisTransform.position, true);
		yield return new WaitForSeconds(0.2f);
		npcTransform = GameManager.instance.AddObject((int)eKind.NPC, (int)objectTypes.apeStick, apeController.transform.position);		
		if(npcTransform != null && GameManager.instance.npcControllerTable.ContainsKey(npcTransform))
			{
			npcController = GameManager.instance.npcControllerTable[npcTransform];
			npcController.SetMeshOffset(apeController.thisOffset, apeController.thisZOffset);
			npcController.health = apeController.health;
			npcController.maxHealth = apeController.maxHealth;
			// The new health bar is refreshed only when the ape's bar object is on layer 0.
			if(apeController.hpBarSliderAnim.gameObject.layer == 0)
			{
				npcController.UpdateHpBar();
				npcController.UpdateHpBarEnd();
			}
			npcController.NewActionState(NpcController.actionStates.walk);
			apeController.thisOffset = -1;
			apeController.Remove();
			// The third and later pickups schedule DeSpawn half a second out.
			if(collectAmount >= 3)
			{
				Invoke("DeSpawn", 0.5f);
			}
			}
		yield break;
	}

	private IEnumerator Coconuts (NpcController apeController)
	{
		apeController.NewActionState(NpcController.actionStates.collect);
		AudioManager.instance.PlayCollection(audioPickup, thisTransform.position, true);
		apeController.thisAnimation.CrossFade("getStick", 0.1f);
		yield return new WaitForSeconds(0.2f);
		// Same steps as BambooStick, but spawns an apeCoconut at the ape's thisTransform position.
		npcTransform = GameManager.instance.AddObject((int)eKind.NPC, (int)objectTypes.apeCoconut, apeController.thisTransform.position);
		if(npcTransform != null && GameManager.instance.npcControllerTable.ContainsKey(npcTransform))
			{
			npcController = GameManager.instance.npcControllerTable[npcTransform];
			npcController.SetMeshOffset(apeController.thisOffset, apeController.thisZOffset);
			npcController.health = apeController.health;
			npcController.maxHealth = apeController.maxHealth;
			if(apeController.hpBarSliderAnim.gameObject.layer == 0)
			{
				npcController.UpdateHpBar();
				npcController.UpdateHpBarEnd();
			}
			npcController.NewActionState(NpcController.actionStates.walk);
			apeController.thisOffset = -1;
			apeController.Remove();
			if(collectAmount >= 3)
			{
				Invoke("DeSpawn", 0.5f);
			}
			}
		yield break;
	}

	public void BeeHive ()
	{
		thisAnimation.Play("spawn");
		AudioManager.instance.PlayCollection(audioEffect, thisTransform.position, true);
		// Remove is scheduled for the end of the spawn clip, and its CancelInvoke drops any damage
		// tick still pending then.
		Invoke("Remove", thisAnimation["spawn"].clip.length);
		// Covers x from attackRange left to attackRange right of the hive (3.5 each way), at
		// height 1 with radius 1, against layer 13 only.
		beeHiveHitInfoList = Physics.SphereCastAll(new Vector2(thisTransform.position.x - attackRange, 1f), 1.0f, Vector2.right, attackRange * 2f, 1 << 13);
		// Three ticks 0.8 s apart, all against the same captured targets.
		Invoke("BeeHiveDamage", 0.3f);
		Invoke("BeeHiveDamage", 1.1f);
		Invoke("BeeHiveDamage", 1.9f);
	}

	public void BeeHiveDamage ()
	{
		// Up to 20 targets; each captured transform must be a key in npcControllerTable, and
		// targets at zero health or below are skipped.
		for(int i = 0; i < Mathf.Clamp(beeHiveHitInfoList.Length, 0, 20); i ++)
		{
			npcController = GameManager.instance.npcControllerTable[beeHiveHitInfoList[i].transform];
			if(npcController != null && npcController.health > 0)
			{
				npcController.TakeDamage(attackColor, damageType, damageTime, damage, moveDirection, 0f, 0f, 0f, 0f);
			}
		}
	}

	public void Fish ()
	{
		// AlwaysAnimate keeps the clip evaluated while off-screen until FishEnd restores
		// BasedOnRenderers.
		thisAnimation.cullingType = AnimationCullingType.AlwaysAnimate;
		thisAnimation.Play("spawn");
		AudioManager.instance.PlayCollection(audioEffect, thisTransform.position, true);
		// Fires 0.15 s before the spawn clip ends.
		Invoke("FishEnd", thisAnimation["spawn"].clip.length - 0.15f);
	}

	public void FishEnd ()
	{
		// The cast starts 0.7 + attackRange left of the bird's mouth and spans twice attackRange.
		hitInfoList = Physics.SphereCastAll(new Vector2(birdMouth.position.x - 0.7f - attackRange, 1f), 1.0f, Vector2.right, attackRange * 2f, 1 << 13);
		// Catches at most ceil(level × 0.4) targets, no more than 4 and no more than the hits:
		// level 5 with 6 hits catches 2.
		for(int i = 0; i < Mathf.Clamp(Mathf.CeilToInt(thisLevel * 0.4f), 0, Mathf.Clamp(hitInfoList.Length, 0, 4)); i ++)
		{
			npcController = GameManager.instance.npcControllerTable[hitInfoList[i].transform];
			if(npcController != null && npcController.health > 0)
			{
				// Both truck types are skipped; any other living target has its invokes stopped
				// and is carried off by the mouth.
				if(npcController.objectType != objectTypes.jackTruck)
				{
					if(npcController.objectType != objectTypes.jackBigTruck)
					{
						npcController.StopAllInvokes();
						npcController.EatenByBird(birdMouth);
					}
				}
			}
		}
		thisAnimation.cullingType = AnimationCullingType.BasedOnRenderers;
		Invoke("DeSpawn", 0.1f);
	}
}
