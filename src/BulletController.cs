/*
 * Moves a projectile fired by an NpcController and applies its impact, for normal shots, dynamite
 * and firework rockets. Awake fills startProcedure with layer and animation setup for this object,
 * and DefaultStart runs it. Shoot reads the shooter's target, fixes the start, target and arc
 * points, and sets fly. HitStart resolves the impact against a tree or an NPC. It leads through
 * Hit, HitEffectAnim or the delayed DynamiteDamage to Remove, which cancels pending Invokes,
 * resets speed and fly, and passes the object to GameManager.RemoveObject. Rockets use ShootRocket
 * instead, which sweeps left and damages each listed target it passes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletController : MonoBehaviour {

	public objectTypes objectType;
	public objectKinds parentKind;
	public enum bulletTypes{
		normal,
		heal,
	}
	public Transform thisTransform;
	public Animation thisAnimation;
	public Transform thisMesh;
	public Transform thisMeshRenderer;
	public Transform dmgEffect;
	public Transform hitEffect;
	private Animation hitEffectAnim;
	private Renderer hitEffectRenderer;
	internal NpcController targetController;
	internal NpcController parentController;
	internal TreeController treeController;
	public audioTypes audioHit;
	
	public bulletTypes bulletType;
	
	internal float currentSpeed;
	internal float moveSpeed;
	internal float attackRange;
	internal Quaternion startRotation;
	internal Quaternion endRotation;
	
	internal Transform target;
	internal Vector3 startPos;
	internal Vector3 targetPos;
    internal float shootTime;
	internal float targetDistance;
	internal Vector3 controlPos;
	internal bool fly;
	
	private RaycastHit[] hitInfoList;
	
	private Procedure startProcedure;
	private Procedure shootProcedure;
	
	public float speed = 12f;
	public float maxHeight = 5f;
	
	public Animation rocketAnim;
	public Animator rocketSpriteAnim;
	public Animation[] rocketExplotions;
	
	
	
	public void Awake(){
		OwnAwake();
	}
	
	private void OwnAwake(){
		if(thisTransform == null){
			thisTransform = transform;
		}
		if(thisMesh == null){
			// The mesh child is found by a name built from objectType plus "Mesh". If no such
			// child exists, Find returns null and reading its transform throws.
			thisMesh = thisTransform.Find(GameManager.UppercaseFirst(objectType + "Mesh")).transform;
		}
		if(thisAnimation == null){
			thisAnimation = thisMesh.GetComponent<Animation>();
		}
		
		
		// In the map and unlock menus the bullet only plays its demo animation, and currentSpeed
		// is not copied from speed.
		if(GameManager.instance.gameScene == gameScenes.mapMenu || GameManager.instance.gameScene == gameScenes.unlockMenu){
		startProcedure += () => {
			if(thisAnimation["demo"] != null){
			thisAnimation.Play("demo");
			}
		};
		}else{
		
		if(objectType != objectTypes.dynamite){
		
		if(dmgEffect == null && thisMesh.Find("DmgEffect1") != null){
		dmgEffect = thisMesh.Find("DmgEffect1");
		}
		if(thisMeshRenderer == null){
			thisMeshRenderer = thisMesh.Find(GameManager.UppercaseFirst("" + objectType)).transform;
		}
		
		/////
		if(dmgEffect != null){
		startProcedure += () => {
		dmgEffect.gameObject.layer = GameManager.halfHideLayer;
		};
		}
		
		if(thisMeshRenderer != null){
		startProcedure += () => {
		thisMeshRenderer.gameObject.layer = GameManager.hideLayer;	
		};
		}
		
		if (hitEffect != null){
		hitEffectAnim = hitEffect.GetComponent<Animation>();
		hitEffectRenderer = hitEffect.GetComponent<Renderer>();
		startProcedure += () => {
		hitEffect.gameObject.layer = GameManager.halfHideLayer;
		};
		}
		
		if(objectType == objectTypes.rocket){
		startProcedure += () => {
		GameManager.SetLayer(rocketAnim.transform, GameManager.halfHideLayer);
		foreach(Animation explotion in rocketExplotions){
		explotion.gameObject.layer = GameManager.halfHideLayer;
		}
		};
		}
		
		}
		
		currentSpeed = speed;
		
		}
	}
	
	public void DefaultStart(){
		if(startProcedure != null){
		startProcedure();
		}
	}
	
	/////Fetches target data, shoots the bullet
	internal void Shoot(NpcController controller){
		
		parentController = controller;
		
		// A shooter cutting a tree needs a treeController, and any other shooter needs a
		// targetController. Otherwise the bullet is removed at once.
		if((parentController.actionState != NpcController.actionStates.cutTree && parentController.targetController != null)
			|| (parentController.actionState == NpcController.actionStates.cutTree && parentController.treeController != null)){
		
		if(parentController.actionState != NpcController.actionStates.cutTree){
			targetController = parentController.targetController;
			target = targetController.thisTransform;
			if(targetController.objectType == objectTypes.player){
			// Dynamite aims 0.1 left of the target's centre at the bottom of its collider. Other
			// shots aim 0.2 below its top, and the big truck 0.3 left and 1.1 below its top. The z
			// is 0.05 less than that of the target's mesh or skeleton.
			if(objectType == objectTypes.dynamite){
				targetPos = new Vector3(PlayerController.instance.playerCollider.bounds.center.x - 0.1f, PlayerController.instance.playerCollider.bounds.min.y, targetController.thisMesh.position.z - 0.05f);
			}else{
				targetPos = new Vector3(PlayerController.instance.playerCollider.bounds.center.x, PlayerController.instance.playerCollider.bounds.max.y - 0.2f, targetController.thisMesh.position.z - 0.05f);
			}
			}else{
			if(objectType == objectTypes.dynamite){
				targetPos = new Vector3(targetController.thisCollider.bounds.center.x - 0.1f, targetController.thisCollider.bounds.min.y, targetController.thisSkeleton.position.z - 0.05f);
			}else if(targetController.objectType == objectTypes.jackBigTruck){
				targetPos = new Vector3(targetController.thisCollider.bounds.center.x - 0.3f, targetController.thisCollider.bounds.max.y - 1.1f, targetController.thisSkeleton.position.z - 0.05f);
			}else{
				targetPos = new Vector3(targetController.thisCollider.bounds.center.x, targetController.thisCollider.bounds.max.y - 0.2f, targetController.thisSkeleton.position.z - 0.05f);
			}
			}
		}else{
			target = parentController.treeController.trunk;
			treeController = parentController.treeController;
			targetController = null;
			
			
			// Tree shots aim at the right edge of the trunk collider, at a fixed z of -1. Dynamite
			// aims at the trunk's base, and other shots 0.6 below its top.
			if(objectType == objectTypes.dynamite){
				targetPos = new Vector3(treeController.trunkCollider.bounds.max.x,
										treeController.trunkCollider.bounds.min.y,
										-1f);
			}else{
			targetPos = new Vector3(treeController.trunkCollider.bounds.max.x,
									treeController.trunkCollider.bounds.max.y- 0.6f,
									-1f);
			}
		}
			
		startPos = thisTransform.position;
		targetDistance = Vector3.Distance(startPos, targetPos);
		// Divides linear speed by path length, so speed 12 over a distance of 6 gives 2. A zero
		// distance makes this float division infinite.
		moveSpeed = currentSpeed / targetDistance;
		
		// A player shooting while off the ground gets a low arc. The height is midway between the
		// end heights plus 0.3 of the distance, capped at 2.5, so a distance of 10 adds 2.5 rather
		// than 3. Every other shot puts the point at an absolute height of half the distance,
		// capped at maxHeight: with the default of 5, a distance of 8 gives 4 and a distance of 12
		// gives 5.
		if(parentController.objectType == objectTypes.player && PlayerController.instance.groundContact != PlayerController.groundContacts.ground){
		controlPos = new Vector3((startPos.x + targetPos.x)*0.5f, (startPos.y + targetPos.y)*0.5f + Mathf.Clamp(targetDistance*0.3f, 0f, 2.5f), targetPos.z);
		}else{
		controlPos = new Vector3((startPos.x + targetPos.x)*0.5f, Mathf.Clamp(targetDistance*0.5f, 0f, maxHeight), targetPos.z);
		}
		
		// The tilt goes from +40 to -40 degrees about z for shots to the right, and the reverse
		// for shots to the left.
		if(targetPos.x >= startPos.x){
		startRotation = Quaternion.AngleAxis(40, Vector3.forward);
		endRotation = Quaternion.AngleAxis(-40, Vector3.forward);
		}else{
		startRotation = Quaternion.AngleAxis(-40, Vector3.forward);
		endRotation = Quaternion.AngleAxis(40, Vector3.forward);
		}
		
		shootTime = 0f;
		if(objectType == objectTypes.dynamite){
			thisAnimation.Play("idle");
			thisAnimation.CrossFade("land", 0.5f);
		}
		
		fly = true;
		}else{
			Remove();
		}
    }
	
	internal void HitStart(){
			
		if(target != null){
		
		// A target on layer 18 is handled as a tree. Without a treeController, the bullet is
		// removed instead.
		if(target.gameObject.layer == 18){
		
		if(treeController != null){
			AudioManager.instance.PlayCollection(audioHit, thisTransform.position, true);
			if(objectType == objectTypes.dynamite){
			DynamiteHit();
			}else{
			Hit();
			}
		    if(treeController.health > 0f){
			treeController.TakeDamage(parentController);
			}
		}else{
		Remove();
		}

		}else if(targetController != null){
		
		AudioManager.instance.PlayCollection(audioHit, thisTransform.position, true);
		
		if(objectType == objectTypes.dynamite){
		DynamiteHit();
		}else{
		
		Hit();
		// Damage lands only on a living target. Snowballs use the player's freeze time and
		// snowball damage instead of the shooter's values.
		if(targetController.actionState != NpcController.actionStates.dead && targetController.health > 0f ){
			if(objectType == objectTypes.snowball){
			targetController.TakeDamage(attackColors.ice, damageTypes.freeze, PlayerController.instance.snowballFreezeTime , PlayerController.instance.snowballDamage, 
										parentController.moveDirection, parentController.dotUnlock, parentController.stunUnlock, parentController.snareUnlock, parentController.knockBackPower);
			}else {
			targetController.TakeDamage(parentController.attackColor, parentController.damageType, parentController.damageTime, parentController.currentDamage, 
										parentController.moveDirection, parentController.dotUnlock, parentController.stunUnlock, parentController.snareUnlock, parentController.knockBackPower);
			}
		 }
		}

		}else{
		//The target isn't there anymore, probably destroyed
		Remove();
		}
		
		}else{
		//The target was set to null, also probably destroyed
		Remove();
		}
		
	}
	
	private void Hit(){
		// The hit effect calls Remove itself when it finishes. Without it, the bullet is removed
		// after 0.1 s. A tree has no targetController.
		if(hitEffect != null && (targetController == null || targetController.actionState != NpcController.actionStates.dead && targetController.health > 0f)){
		HitEffect();
		}else{
		if(dmgEffect != null) dmgEffect.gameObject.layer = GameManager.hideLayer;
		Invoke("Remove", 0.1f);
		}
		// The bullet mesh moves to halfHideLayer 0.05 s after impact, whichever branch ran above.
		Invoke("HideBullet", 0.05f);
	}
	
		
	public void HideBullet(){
		thisMeshRenderer.gameObject.layer = GameManager.halfHideLayer;
	}
	
	private void DynamiteHit(){
		thisAnimation.Play("land");
		Invoke("DynamiteDamage", 1f);
	}
	
	public void Remove(){
		
		// Cancels every pending Invoke on this component, such as HideBullet or DynamiteDamage, so
		// none of them fires after removal. Running coroutines are not stopped by this call.
		CancelInvoke();
		currentSpeed = speed;
		
		fly = false;
		
		//Firework rockets
		if(objectType == objectTypes.rocket){
		rocketAnim.Stop();
		rocketAnim.Rewind();
		rocketSpriteAnim.Play("Firework_", -1, 0f);
		}
		
		GameManager.instance.RemoveObject((int)eKind.Bullet, (int)objectType, thisTransform, 0);
	}
	
	public void DynamiteDamage(){
		AudioManager.instance.PlayCollection(audioTypes.explosion, thisTransform.position, true);
		
		thisAnimation.Play("hit");
		Invoke("Remove", thisAnimation["hit"].length);
		// The sphere has radius 1, starts 0.8 right of the dynamite at height 0, and sweeps 1.6 to
		// the left on layers 10 and 16. With the dynamite at x 5, it covers about x 3.2 to 6.8.
		hitInfoList = Physics.SphereCastAll(new Vector2(thisTransform.position.x + 0.8f, 0), 1f, -Vector2.right, 1.6f, (1 << 10) | (1 << 16));
		
		for(int i=0; i< hitInfoList.Length; i++){
		// Each hit overwrites targetController, so it holds the last one afterwards. Explosion
		// damage always passes 0, 1, 0, 0 as the last four arguments.
		targetController = GameManager.instance.npcControllerTable[hitInfoList[i].transform];
		if(targetController != null && targetController.health > 0f){
		//Explosive damage;
			targetController.TakeDamage(parentController.attackColor, parentController.damageType, parentController.damageTime, parentController.currentDamage, 
								parentController.moveDirection, 0f, 1f, 0f, 0f);
		}
		}
	}
	
	internal void ShootRocket(NpcController controller){
		
		if(controller != null && controller.enemyController != null && controller.enemyController.rocketTargets != null && controller.enemyController.rocketTargets.Count > 0){
		parentController = controller;
		
		GameManager.SetLayer(thisMesh, GameManager.hideLayer);
		thisAnimation.Play("idle");
		// The rocket flies to a point 7 units left of where it starts. The target list is copied
		// so that the removals below leave the enemy's list unchanged.
		targetPos =  new Vector2(thisTransform.position.x - 7f, thisTransform.position.y);
		List<NpcController> targetList = new List<NpcController>(controller.enemyController.rocketTargets);
		StartCoroutine(ShootRocketAnim(targetList));
		AudioManager.instance.PlayCollection(audioTypes.fireworkFly, thisTransform.position, true);
		}
	}
	
	private IEnumerator ShootRocketAnim(List<NpcController> targetList){
		while(thisTransform.position.x > targetPos.x){
			
		// At speed 12 and 60 frames per second this moves 0.2 per frame, so the 7 units take about
		// 35 frames.
		thisTransform.Translate(Vector2.left * speed * Time.deltaTime);
			
		// Walks backward so that RemoveAt keeps the remaining indices valid. Dead or missing
		// targets are dropped. A target within 0.5 of the rocket's x gets an explosion and half
		// the shooter's currentDamage as knockback, then leaves the list, so it is hit only once.
		for(int i = targetList.Count - 1; i >= 0; i--){
			if(targetList[i] != null && targetList[i].health > 0f){
				if(thisTransform.position.x < targetList[i].thisTransform.position.x + 0.5f && thisTransform.position.x > targetList[i].thisTransform.position.x - 0.5f){
					
					// A player standing or walking below y 0.6 gets the explosion at the player
					// collider. Every other target, including an airborne player, uses its own
					// collider and skeleton.
					if(targetList[i].objectType == objectTypes.player && PlayerController.instance != null 
								&& (PlayerController.instance.actionState == NpcController.actionStates.stand || PlayerController.instance.actionState == NpcController.actionStates.playerWalk)
								&& PlayerController.instance.thisTransform.position.y < 0.6f){
					if(PlayerController.instance.playerCollider != null && PlayerController.instance.thisSkeleton != null){
					RocketExplotion(PlayerController.instance.playerCollider.bounds.center.x + 0.1f, PlayerController.instance.thisSkeleton.position.z - 0.01f);
					}
					}else{
					if(targetList[i].thisCollider != null && targetList[i].thisSkeleton != null){
					RocketExplotion(targetList[i].thisCollider.bounds.center.x + 0.1f, targetList[i].thisSkeleton.position.z - 0.01f);
					}
					}
				
					if(parentController != null){
					targetList[i].TakeDamage(parentController.attackColor, damageTypes.knockBack, parentController.damageTime, parentController.currentDamage * 0.5f, 
								parentController.moveDirection, 0f, 1f, 0f, 0f);
					}
					targetList.RemoveAt(i);
				}
		}else{
		targetList.RemoveAt(i);
		}
		}
			
		yield return null;
		}
		
		thisAnimation.Play("hit");
		AudioManager.instance.PlayCollection(audioTypes.fireworkExplosion, thisTransform.position, true);
		
		yield return new WaitForSeconds(0.05f);
		GameManager.SetLayer(rocketAnim.transform, GameManager.hideLayer);
		rocketAnim.Play("Rocket");
		
		rocketSpriteAnim.Play("Firework_", 0, 0f);
		
		yield return new WaitForSeconds(rocketAnim["Rocket"].length);
		Remove();
	}
	
	///Explotion VFX
	private void RocketExplotion(float posX, float posZ){
		for(int i = 0; i<rocketExplotions.Length; i++){
			// An explosion is free while it is still parented and not on hideLayer. It is detached
			// so it stays where the rocket passed and keeps its own height. At most one starts per
			// call, and if none is free, none plays.
			if(rocketExplotions[i] != null && rocketExplotions[i].gameObject.layer != GameManager.hideLayer && rocketExplotions[i].transform.parent != null){
			float tmpPosY = rocketExplotions[i].transform.position.y;
			rocketExplotions[i].transform.parent = null;
			rocketExplotions[i].transform.position = new Vector3(posX, tmpPosY, posZ);
			AudioManager.instance.PlayCollection(audioTypes.fireworkPop, rocketExplotions[i].transform.position, true);		
			rocketExplotions[i].gameObject.layer = GameManager.hideLayer;
			rocketExplotions[i].Play();	
			StartCoroutine(RocketExplotionHide(rocketExplotions[i]));
			break;
			}
		}
	}
	
	private IEnumerator RocketExplotionHide(Animation explotion){
		if(explotion != null){
			
		// Putting it back under the bullet on halfHideLayer lets it pass the free check in
		// RocketExplotion again.
		yield return new WaitForSeconds(explotion["explode"].length);
		explotion.gameObject.layer = GameManager.halfHideLayer;
		explotion.transform.SetParent(thisTransform);
		explotion.transform.localPosition = new Vector3(0, 0, 0);
		
		}
	}
	
	///Hit effect VFX
	private void HitEffect(){
		if(hitEffect != null){
		StartCoroutine("HitEffectAnim");
		}
	}
	
	private IEnumerator HitEffectAnim(){
		// Starting at a random point within the first 70% of idle varies each hit. The material
		// then steps through Fade2, Fade3, full, Fade3 and Fade2 for 2, 2, 8, 2 and 2 frames, 16
		// frames in all, before the effect is hidden and the bullet removed.
		hitEffectAnim["idle"].time = Random.Range(0f, hitEffectAnim["idle"].length * 0.7f);
		
		hitEffectAnim.Play("idle");
					
		hitEffectRenderer.sharedMaterial = PrefabManager.instance.guiMaterialFade2;
		hitEffect.gameObject.layer = GameManager.hideLayer;
		for(int j=0; j<2; j++){
		yield return null;
		}
		hitEffectRenderer.sharedMaterial = PrefabManager.instance.guiMaterialFade3;
		for(int j=0; j<2; j++){
		yield return null;
		}
		hitEffectRenderer.sharedMaterial = PrefabManager.instance.guiMaterial;
		for(int j=0; j<8; j++){
		yield return null;
		}
		hitEffectRenderer.sharedMaterial = PrefabManager.instance.guiMaterialFade3;
		for(int j=0; j<2; j++){
		yield return null;
		}
		hitEffectRenderer.sharedMaterial = PrefabManager.instance.guiMaterialFade2;
		for(int j=0; j<2; j++){
		yield return null;
		}
		
		hitEffect.gameObject.layer = GameManager.halfHideLayer;
		
		hitEffectAnim.Stop();
		
		Remove();
	}
}
