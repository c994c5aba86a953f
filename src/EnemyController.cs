/*
 * Runs the enemy side of the NPC behavior, with most branches chosen by objectType. Awake wires
 * references, and Start runs Init once, which scales stats by level, applies per-type stats and
 * queues start-up actions into the addStart delegate; AddStart fires that delegate later and sets
 * final damage and tree range. Tree cutting is a chain of named Invoke calls: TreeCheck enters the
 * cut state, then CutTree and CutTreeHit reschedule each other until CutTreeEnd or CutTreeStop
 * breaks it. The big truck shares the bigTruckSleep and movable flags across its wake, sleep and
 * move routines, and coroutines drive parachute, ninja and Santa rocket behavior.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Enemy specialization of NpcController; one class serves every enemy kind, and per-kind behavior
/// is selected by comparing objectType inside each method.
/// </summary>
public class EnemyController : NpcController {

    public audioTypes audioCutTree;

    /// <summary>
    /// Y position where a parachute descent stops; ParachuteSpawn sets it and both ParachuteDrop
    /// and parachuteDeadAnim read it.
    /// </summary>
    internal float thisGroundPosY;
    /// <summary>
    /// Stays 0 until AddStart sets it to attackRange - 0.2. TreeCheck uses it as the ray length and
    /// TreeInRange uses it as the reach margin.
    /// </summary>
    internal float treeAttackRange;
    /// <summary>
    /// Multicast delegate that Init fills and AddStart fires. Handlers accumulate, so each extra
    /// Init call would queue them again; Start prevents this with the init flag.
    /// </summary>
    internal Procedure addStart;
    /// <summary>
    /// Starts true, so a big truck begins asleep. BigTruckWakeUp clears it and BigTruckSleep sets
    /// it again, and BigTruckSleepEnd only acts while it is still true.
    /// </summary>
    internal bool bigTruckSleep = true;
    private RaycastHit treeHitInfo;
    private Transform truckSmokeMesh;
    /// <summary>
    /// Damage after level scaling and type overrides; AddStart copies it back into damage.
    /// </summary>
    private float baseDamage;

    /// <summary>
    /// Reused buffer of rocket targets, cleared at the start of each scan in RocketCheck.
    /// </summary>
    internal List<NpcController> rocketTargets = new List<NpcController>();

    public Renderer bigTruckSleepCover;
    public Transform bigTruckSleepEffect;
    private Animation bigTruckSleepEffectAnim;
    public Renderer bigTruckBroken1;
    public Renderer bigTruckBroken2;
    public Transform truckSmoke;
    internal Animation truckSmokeAnim;
    public Animator truckExplotion1;
    public Transform truckExplotion2;

    //-----------------------------------------------------------------------------
    // AWAKE

    public void Awake() {
        // Each enemy's own typed reference, through which NpcController reaches this class.
        if (enemyController == null) {
            enemyController = this;
        }
        // The shared components are fetched first, then this class's extra references.
        GetDefaultComponents();
        GetComponents();
        // Bitmask for layers 10 and 16, which is 1024 + 65536 = 66560.
        targetLayer = (1 << 10) | (1 << 16);
    }

    /// <summary>
    /// Does work only for jackBigTruck. It caches the effect animations and registers the truck on
    /// GameManager, so a later big truck would replace the earlier reference.
    /// </summary>
    private void GetComponents() {
        if (objectType == objectTypes.jackBigTruck) {
            if (bigTruckSleepEffect != null) {
                bigTruckSleepEffectAnim = bigTruckSleepEffect.GetComponent<Animation>();
            }
            if (truckSmoke != null) {
                truckSmokeAnim = truckSmoke.GetComponent<Animation>();
            }
            //ref. on game manager
            GameManager.instance.bigTruck = this;
        }
    }

    //-----------------------------------------------------------------------------
    // START

    void Start() {
        // Stats are never initialized in the map and unlock menu scenes. The init flag, set last,
        // makes this block run only once.
        if (thisActive && !init && GameManager.instance.gameScene != gameScenes.mapMenu && GameManager.instance.gameScene != gameScenes.unlockMenu) {
            DefaultInit();
            Init();
            SetAttackEffects();
            AnimationSpeedSave();
            init = true;
        }
    }

    /// <summary>
    /// Scales health, damage and sometimes healPower by level band. The else-if chain stops at the
    /// first match, and Mathf.RoundToInt rounds .5 to even. For example, at level 40 a health of
    /// 100 becomes 120 and a damage of 20 becomes 23.
    /// </summary>
    internal void Init() {
        //modify stats by level      
        if (GameManager.level == 0) {
            health = Mathf.RoundToInt(health * 1.2f);
            healPower = Mathf.RoundToInt(healPower * 1.2f);
            damage = Mathf.RoundToInt(damage * 1.15f);
        } else if (GameManager.level == 1) {
            // On the first tutorial step, damage is multiplied by 0, so these enemies deal no
            // damage.
            if (DataManager.tutorialLevel == 0) {
                health = Mathf.RoundToInt(health * 0.25f);
                damage = Mathf.RoundToInt(damage * 0.0f);
            } else {
                health = Mathf.RoundToInt(health * 0.5f);
                damage = Mathf.RoundToInt(damage * 0.6f);
            }
        } else if (GameManager.level == 2) {
            health = Mathf.RoundToInt(health * 0.6f);
            damage = Mathf.RoundToInt(damage * 0.6f);
        } else if (GameManager.level == 3 || GameManager.level == 6) {
            health = Mathf.RoundToInt(health * 0.6f);
            damage = Mathf.RoundToInt(damage * 0.7f);
        } else if (GameManager.level <= 12) {
            health = Mathf.RoundToInt(health * 0.7f);
            damage = Mathf.RoundToInt(damage * 0.8f);
        } else if (GameManager.level <= 20) {
            health = Mathf.RoundToInt(health * 0.8f);
            damage = Mathf.RoundToInt(damage * 0.9f);
        } else if (GameManager.level >= 30 && GameManager.level < 35) {
            health = Mathf.RoundToInt(health * 1.05f);
            healPower = Mathf.RoundToInt(healPower * 1.05f);
            damage = Mathf.RoundToInt(damage * 1.05f);
        } else if (GameManager.level >= 35 && GameManager.level < 40) {
            health = Mathf.RoundToInt(health * 1.15f);
            healPower = Mathf.RoundToInt(healPower * 1.15f);
            damage = Mathf.RoundToInt(damage * 1.15f);
        } else if (GameManager.level >= 40 && GameManager.level < 45) {
            health = Mathf.RoundToInt(health * 1.2f);
            healPower = Mathf.RoundToInt(healPower * 1.2f);
            damage = Mathf.RoundToInt(damage * 1.15f);
        } else if (GameManager.level >= 45 && GameManager.level < 50) {
            health = Mathf.RoundToInt(health * 1.25f);
            healPower = Mathf.RoundToInt(healPower * 1.25f);
            damage = Mathf.RoundToInt(damage * 1.2f);
        } else if (GameManager.level >= 50 && GameManager.level <= 66) {
            health = Mathf.RoundToInt(health * 1.3f);
            healPower = Mathf.RoundToInt(healPower * 1.3f);
            damage = Mathf.RoundToInt(damage * 1.25f);
        } else if (GameManager.level >= 67 && GameManager.level <= 70) {
            health = Mathf.RoundToInt(health * 0.8f);
            damage = Mathf.RoundToInt(damage * 0.9f);
        } else if (GameManager.level > 70 && GameManager.level < 73) {
            health = Mathf.RoundToInt(health * 1.05f);
            healPower = Mathf.RoundToInt(healPower * 1.05f);
            damage = Mathf.RoundToInt(damage * 1.05f);
        } else if (GameManager.level >= 73 && GameManager.level < 76) {
            health = Mathf.RoundToInt(health * 1.05f);
            healPower = Mathf.RoundToInt(healPower * 1.05f);
            damage = Mathf.RoundToInt(damage * 1.05f);
        } else if (GameManager.level >= 76 && GameManager.level < 79) {
            health = Mathf.RoundToInt(health * 1.1f);
            healPower = Mathf.RoundToInt(healPower * 1.1f);
            damage = Mathf.RoundToInt(damage * 1.1f);
        } else if (GameManager.level >= 79 && GameManager.level < 82) {
            health = Mathf.RoundToInt(health * 1.15f);
            healPower = Mathf.RoundToInt(healPower * 1.15f);
            damage = Mathf.RoundToInt(damage * 1.15f);
        } else if (GameManager.level >= 82 && GameManager.level < 85) {
            health = Mathf.RoundToInt(health * 1.2f);
            healPower = Mathf.RoundToInt(healPower * 1.2f);
            damage = Mathf.RoundToInt(damage * 1.2f);
        } else if (GameManager.level >= 85 && GameManager.level < 95) {
            health = Mathf.RoundToInt(health * 1.25f);
            healPower = Mathf.RoundToInt(healPower * 1.25f);
            damage = Mathf.RoundToInt(damage * 1.2f);
        } else if (GameManager.level >= 95 && GameManager.level < 105) {
            health = Mathf.RoundToInt(health * 1.3f);
            healPower = Mathf.RoundToInt(healPower * 1.3f);
            damage = Mathf.RoundToInt(damage * 1.25f);
        } else if (GameManager.level >= 105 && GameManager.level < 125) {
            health = Mathf.RoundToInt(health * 1.35f);
            healPower = Mathf.RoundToInt(healPower * 1.35f);
            damage = Mathf.RoundToInt(damage * 1.25f);
        } else if (GameManager.level >= 125 && GameManager.level < 145) {
            health = Mathf.RoundToInt(health * 1.4f);
            healPower = Mathf.RoundToInt(healPower * 1.4f);
            damage = Mathf.RoundToInt(damage * 1.3f);
        } else if (GameManager.level >= 145 && GameManager.level < 165) {
            health = Mathf.RoundToInt(health * 1.45f);
            healPower = Mathf.RoundToInt(healPower * 1.45f);
            damage = Mathf.RoundToInt(damage * 1.3f);
        } else if (GameManager.level >= 165 && GameManager.level < 185) {
            health = Mathf.RoundToInt(health * 1.5f);
            healPower = Mathf.RoundToInt(healPower * 1.5f);
            damage = Mathf.RoundToInt(damage * 1.35f);
        } else if (GameManager.level >= 185 && GameManager.level < 205) {
            health = Mathf.RoundToInt(health * 1.55f);
            healPower = Mathf.RoundToInt(healPower * 1.55f);
            damage = Mathf.RoundToInt(damage * 1.4f);
        } else if (GameManager.level >= 205) {
            health = Mathf.RoundToInt(health * 1.6f);
            healPower = Mathf.RoundToInt(healPower * 1.6f);
            damage = Mathf.RoundToInt(damage * 1.45f);
        }

        // stats
        if (objectType == objectTypes.jackAxeHelmet) {
            stunUnlock = 0;
            knockBackPowerBase = 20;
            knockBackChance = 30;
        }

        if (objectType == objectTypes.jackRifle || objectType == objectTypes.jackGun) {
            stunUnlock = 1;
            knockBackPowerBase = 0;
            knockBackChance = 30;
        }

        if (objectType == objectTypes.jackBigAxe || objectType == objectTypes.jackSanta) {
            stunUnlock = 2;
            knockBackPowerBase = 25;
            knockBackChance = 60;
        }

        if (objectType == objectTypes.jackTruck || objectType == objectTypes.jackBigTruck) {
            knockImmune = true;
        }

        // spawn
        if (objectType == objectTypes.jackBigTruck) {            
            // Needs truckSmoke and its Animation to be assigned, because the smoke clip is indexed
            // directly here.
            truckSmokeAnim["idle"].speed = 1.1f;
            // Each effect's parent is moved under thisHead, so the smoke, sleep, broken and
            // explosion visuals follow the head.
            truckSmoke.parent.SetParent(thisHead);
            bigTruckSleepEffect.parent.SetParent(thisHead);
            bigTruckSleepCover.transform.parent.SetParent(thisHead);
            bigTruckBroken1.transform.parent.SetParent(thisHead);
			bigTruckBroken2.transform.parent.SetParent(thisHead);
			truckExplotion1.transform.parent.SetParent(thisHead);
			truckExplotion2.parent.SetParent(thisHead);

            // Both broken renderers start on layer 1, the layer the hide methods use.
            bigTruckBroken1.gameObject.layer = 1;
            bigTruckBroken2.gameObject.layer = 1;

            // story truck
            if (!GameManager.factoryLevels.Contains(GameManager.level)) {                
                baseMode = true;
                movable = false;

                knockBackPowerBase = 30;
                knockBackChance = 100;
                stunUnlock = 2;

                // Level 20 gives damage 5 + 10 = 15 and attackSpeed 5 - 1 = 4. From level 40
                // upward, attackSpeed stays at the lower clamp of 3.
                damage = 5 + Mathf.RoundToInt(GameManager.level * 0.5f);
                attackSpeed = Mathf.Clamp(5 - GameManager.level * 0.05f, 3, 5);
                speed = 0.7f;
                // Health comes from LevelData and replaces the level-scaled value.
                health = LevelData.GetBaseHP(GameManager.level);
                                
                GameManager.PreSampleAnimation(bigTruckSleepEffectAnim);
                // The story truck starts with its smoke hidden and its sleep cover on layer 0.
                BigTruckSmokeHide();
                
                bigTruckSleepCover.gameObject.layer = 0;
            } else { // factory truck
                stunUnlock = 2;
                knockBackPowerBase = 20;
                knockBackChance = 30;                
                
                GameManager.PreSampleAnimation(truckSmokeAnim);
                
                // For a factory truck, AddStart later hides the sleep visuals and shows the smoke.
                addStart += BigTruckSleepHide;
                addStart += BigTruckSmokeShow;
            }
        }        

        // Captured after every override above, so baseDamage and maxHealth reflect the final Init
        // values.
        baseDamage = damage;
        maxHealth = health;

        // Each Init call raises the shadow's Y scale by 0.1.
        thisShadow.localScale = new Vector3(thisShadow.localScale.x, thisShadow.localScale.y + 0.1f, thisShadow.localScale.z);

        if (objectType != objectTypes.jackTruck && objectType != objectTypes.jackBigTruck && audioGrunt != 0) {
            // Repeats every 8 seconds, but JackGrunt only plays a sound while the enemy is
            // walking.
            addStart += delegate { InvokeRepeating("JackGrunt", 0.01f, 8); };
        }

        // Chooses the start-up action. Parachute and ninja units get their own spawn routine, and
        // every other unit starts walking unless it is in baseMode, as the story truck is.
        if (objectType == objectTypes.jackParachute) {
            addStart += ParachuteSpawn;
        } else if (objectType == objectTypes.jackNinja) {
            addStart += NinjaSpawn;
            snareUnlock = 2;
        } else if (!baseMode) {
            addStart += delegate { NewActionState(actionStates.walk); };
        }    
                
        // Ranged units, medics and bosses get the once-per-second check that keeps them from
        // stopping past the screen's right edge.
        if (attackType == attackTypes.ranged || objectType == objectTypes.jackMedic || objectType == objectTypes.jackBoss) {
            addStart += delegate { StartCoroutine(BehindTruckCheck()); };
        }

        if (objectType == objectTypes.jackSanta) {
            // Layer 4 lets the legacy Animation rocket clip take priority over clips on lower
            // layers.
            thisAnimation["rocket"].layer = 4;
        }
    }

    /// <summary>
    /// Runs the queued start-up actions after final stat adjustments. At level 0, stats also scale
    /// with the average upgrade level. For example, an average of 5 gives health ×1.2 and damage
    /// ×1.15; the multipliers cap at 1.5 and 1.4.
    /// </summary>
    internal void AddStart() {
        if (GameManager.level == 0) {
            health = Mathf.RoundToInt(health * Mathf.Clamp(1 + GameManager.instance.avarageUpgradeLevel * 0.04f, 1, 1.5f));
            maxHealth = health;
            baseDamage = Mathf.RoundToInt(damage * Mathf.Clamp(1 + GameManager.instance.avarageUpgradeLevel * 0.03f, 1, 1.4f));
        }        
        // Resets damage to baseDamage on every level, undoing any change made to damage after
        // Init.
        damage = baseDamage;

        treeAttackRange = attackRange - 0.2f;
        
        // The start sound and the Santa rocket loop run only in the level scene.
        if (GameManager.instance.gameScene == gameScenes.level) {
            AudioManager.instance.PlayCollection(audioStart, thisTransform.position);
            if (objectType == objectTypes.jackSanta) {
                StartCoroutine(RocketCheck());
            }
        }

        // The delegate stays null when Init queued nothing.
        if(addStart != null) {
            addStart();
        }
    }

    //-----------------------------------------------------------------------------
    // CHILDREN

    private IEnumerator BehindTruckCheck() {
        // Checks once per second while the game runs, and only after spawning has finished. A unit
        // whose collider's left edge is past rightBorder - 1 is forced to walk; for example, with
        // rightBorder 20, a left edge at 19.5 triggers it.
        while (GameManager.instance.gameState == gameStates.running) {
            if (GameManager.instance.spawnFinished) {                                   
                if (thisCollider.bounds.min.x > CameraController.instance.rightBorder - 1) {
                    forceWalk = true;
                    NewActionState(actionStates.walk);
                } else {
                    forceWalk = false;
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Casts a ray on layer 18 from the point (left edge + 0.5, 0.5) along moveDirection, with
    /// length treeAttackRange. A live tree hit while not already cutting starts the cut state. A
    /// miss while cutting clears the tree and returns to walk, or to idle if the unit cannot move.
    /// </summary>
    public void TreeCheck() {
        if (gettingKnocked || stunned) {
            return;
        }

        if (Physics.Raycast(new Vector2(thisCollider.bounds.min.x + 0.5f, 0.5f), moveDirection, out treeHitInfo, treeAttackRange, 1 << 18)) {
            // Skips the lookup when already cutting, so the tree being cut is not replaced.
            if (treeHitInfo.transform != null && actionState != actionStates.cutTree) {
                treeController = GameManager.instance.treeControllerTable[treeHitInfo.transform];
                if (treeController != null && treeController.health > 0) {                    
                    NewActionState(actionStates.cutTree);
                } else {
                    if (actionState == actionStates.cutTree) {
                        treeController = null;
                        if (movable) {
                            NewActionState(actionStates.walk);
                        } else {
                            NewActionState(actionStates.idle);
                        }
                    }
                }
            }
        } else {
            if (actionState == actionStates.cutTree) {
                treeController = null;
                if (movable) {
                    NewActionState(actionStates.walk);
                } else {
                    NewActionState(actionStates.idle);
                }
            }
        }
    }

    /// <summary>
    /// Cancels any pending sleep and keeps AttackCheck repeating on npcController. If the truck was
    /// asleep, it hides the sleep visuals. A stationary truck reschedules sleep 5 seconds later, so
    /// repeated wake calls keep postponing it.
    /// </summary>
    public void BigTruckWakeUp() {
        if (IsInvoking("BigTruckSleep")) {
            CancelInvoke("BigTruckSleep");
        }

        if (IsInvoking("BigTruckSleepEnd")) {
            CancelInvoke("BigTruckSleepEnd");
        }

        if (!npcController.IsInvoking("AttackCheck")) {
            npcController.InvokeRepeating("AttackCheck", 1f, 0.1f);
        }

        if (bigTruckSleep) {
            bigTruckSleep = false;
            BigTruckSleepHide();
            if (!movable) {
                NewActionState(actionStates.idle);
            }
        }

        if (!movable) {
            Invoke("BigTruckSleep", 5f);
        }

        if (movable || targetController != null) {
            // The smoke being on layer 1 marks it as hidden, so the start sound and the audio loop
            // only restart when the smoke was actually off.
            if (truckSmoke.gameObject.layer == 1) {
                BigTruckSmokeShow();
                AudioManager.instance.PlayCollection(audioStart, thisTransform.position);
                thisAudioLoop.Play();
            }
        }
    }

    /// <summary>
    /// Only an awake stationary truck goes to sleep. It stops attack and tree checks and hides its
    /// smoke, and the sleep visuals follow one second later in BigTruckSleepEnd.
    /// </summary>
    public void BigTruckSleep() {
        if (!bigTruckSleep && !movable) {
            bigTruckSleep = true;
            NewActionState(actionStates.idle);
            npcController.CancelInvoke("AttackCheck");
            npcController.CancelInvoke("TreeCheck");
            BigTruckSmokeHide();
            Invoke("BigTruckSleepEnd", 1f);
        }
    }

    /// <summary>
    /// Re-checks the flags because BigTruckWakeUp may run during the one-second gap. It then
    /// restarts AttackCheck, so targets are still checked while asleep.
    /// </summary>
    public void BigTruckSleepEnd() {
        if (bigTruckSleep && !movable) {
            thisAnimation.Stop();            
            BigTruckSleepShow();
            thisAudioLoop.Stop();
            if (!npcController.IsInvoking("AttackCheck")) {
                npcController.InvokeRepeating("AttackCheck", 1f, 0.1f);
            }
        }
    }

    /// <summary>
    /// The Show methods put their visuals on layer 0 and play them; the Hide methods put them on
    /// layer 1 and stop them.
    /// </summary>
    internal void BigTruckSmokeShow() {
        GameManager.SetLayer(truckSmoke, 0);
        truckSmokeAnim.Play();
    }

    internal void BigTruckSmokeHide() {
        GameManager.SetLayer(truckSmoke, 1);
        truckSmokeAnim.Stop();
    }

    internal void BigTruckSleepShow() {
        bigTruckSleepCover.gameObject.layer = 0;
        GameManager.SetLayer(bigTruckSleepEffect, 0);
        bigTruckSleepEffectAnim.Play();
    }

    internal void BigTruckSleepHide() {
        bigTruckSleepCover.gameObject.layer = 1;
        GameManager.SetLayer(bigTruckSleepEffect, 1);
        bigTruckSleepEffectAnim.Stop();
    }

    /// <summary>
    /// Does nothing on level 0. A stationary truck starts moving and attacks with speed 3. If
    /// spawning is still running, the truck moves until its x passes levelWidth + bigTruckOffset,
    /// it dies or cheers, spawning finishes, or the game stops running. If spawning is still
    /// unfinished at that point, the truck returns to stationary sleep.
    /// </summary>
    internal IEnumerator BigTruckMove() {
        if (GameManager.level > 0) {
            if (!movable) {
                movable = true;
                BigTruckWakeUp();
                currentAttackSpeed = 3;
                yield return new WaitForSeconds(1f);
                if (!GameManager.instance.spawnFinished) {
                    GameManager.instance.TruckMessage(false);
                    // Polls every 0.1 seconds.
                    while (!GameManager.instance.spawnFinished && thisTransform.position.x > GameManager.instance.levelWidth + GameManager.instance.bigTruckOffset 
                           && actionState != actionStates.dead && actionState != actionStates.cheer && GameManager.instance.gameState == gameStates.running) {
                        yield return new WaitForSeconds(0.1f);
                    }
                    if (!GameManager.instance.spawnFinished) {
                        movable = false;
                        currentAttackSpeed = attackSpeed;
                        BigTruckSleep();
                    }
                } else {
                    GameManager.instance.TruckMessage(true);
                }
            }
            // Also runs when the truck was already movable. Once spawning is done, the truck
            // becomes easier to stun and less likely to be knocked back.
            if (GameManager.instance.spawnFinished) {
                GameManager.instance.TruckMessage(true);
                stunUnlock = 0;
                knockBackChance = 30;
            }
        }
    }

    //-----------------------------------------------------------------------------
    // BEHAVIORS

    internal void BigTruckDead() {
        BigTruckSmokeHide();
        BigTruckSleepHide();
        GameManager.SetLayer(thisMeshRenderer.transform, 0);
        GameManager.SetLayer(thisShadow, 0);
        
        bigTruckSleepCover.gameObject.layer = 0;

        AudioManager.instance.PlayCollection(audioTypes.explosion, thisTransform.position);

        truckExplotion1.transform.gameObject.layer = 0;
        truckExplotion2.gameObject.layer = 0;
        truckExplotion1.Play("Explotion", 0, 0);
        
        // Started on GuiManager, so the victory coroutine runs on GuiManager's object rather than
        // on this one.
        GuiManager.instance.StartCoroutine(GuiManager.instance.VictoryUI());
    }

    /// <summary>
    /// Each pass plays one chop animation and schedules CutTreeHit after attackTime. If any
    /// condition fails, the chain ends through CutTreeEnd after 0.2 seconds.
    /// </summary>
    public void CutTree() {
        if (actionState == actionStates.cutTree && !gettingKnocked && !stunned && treeController != null && treeController.health > 0 && TreeInRange(treeController)) {
            
            // Plays the timber warning when about three hits remain. For example, damage 10
            // against tree health 30 triggers it. Trees tagged homeTree never trigger it.
            if (treeController.health <= currentDamage * 3 && treeController.thisTransform.tag != "homeTree") {
                AudioManager.instance.PlayCollection(audioTypes.jackTimber, thisTransform.position);
            }

            // Random.Range(0, 100) returns 0 to 99, so "> 50" holds for 49 of 100 values. The big
            // truck always grunts.
            if (clipCutTree2 != null && Random.Range(0, 100) > 50) {
                cutTreeAnimation = clipCutTree2;
            } else {
                cutTreeAnimation = clipCutTree1;
            }

            if (audioGrunt != 0 && (Random.Range(0, 100) > 50 || objectType == objectTypes.jackBigTruck)) {
                AudioManager.instance.PlayCollection(audioGrunt, thisTransform.position);
            }

            thisAnimation.CrossFade(cutTreeAnimation, 0.1f);

            if (thisMeshRenderer.isVisible && dmgEffects != null) {
                DmgEffectsTreePosition(treeController.trunkCollider);
            }

            Invoke("CutTreeHit", attackTime);
        } else {
            Invoke("CutTreeEnd", 0.2f);
        }
    }

    /// <summary>
    /// Checks whether the tree's right edge reaches past the unit's left edge + 0.4 -
    /// treeAttackRange. For example, with a left edge at 10 and range 1, the threshold is 9.4, so a
    /// tree edge at 9.5 counts as in range.
    /// </summary>
    private bool TreeInRange(TreeController tree) {
        if (tree.trunkCollider.bounds.max.x > thisCollider.bounds.min.x + 0.4f - treeAttackRange) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Applies the hit and reschedules CutTree. Melee units damage the tree directly, and ranged
    /// units spawn a bullet above the collider and shoot it. With currentAttackSpeed 3, the next
    /// chop comes 3.5 to 3.8 seconds later.
    /// </summary>
    public void CutTreeHit() {
        if (actionState == actionStates.cutTree && treeController != null && treeController.health > 0) {
            AudioManager.instance.PlayCollection(audioCutTree, thisTransform.position);

            switch (attackType) {
                case attackTypes.melee: {
                        treeController.TakeDamage(enemyController);
                    }
                    break;

                case attackTypes.ranged: {
                        bullet = GameManager.instance.AddObject((int)eKind.Bullet, (int)bulletType, new Vector2(thisCollider.bounds.center.x + bulletXOffset, thisCollider.bounds.max.y + bulletYOffset));
                        GameManager.instance.bulletControllerTable[bullet].Shoot(enemyController);
                    }
                    break;
            }

            Invoke("CutTree", 0.5f + currentAttackSpeed + Random.Range(0f, 0.3f));
        } else {
            // The hit effects go to layer 1 before the chain ends.
            if (dmgEffects != null) {
                dmgEffects.gameObject.layer = 1;
            }
            Invoke("CutTreeEnd", 0.2f);
        }
    }

    /// <summary>
    /// Walks only if still in the cut state, so a state change made meanwhile is kept.
    /// </summary>
    public void CutTreeEnd() {
        if (actionState == actionStates.cutTree) {
            NewActionState(actionStates.walk);
        }
    }

    /// <summary>
    /// Cancels all three names, which breaks the chain at any step.
    /// </summary>
    internal void CutTreeStop() {
        CancelInvoke("CutTree");
        CancelInvoke("CutTreeHit");
        CancelInvoke("CutTreeEnd");
    }

    internal void DmgEffectsTreePosition(BoxCollider treeCollider) {
        // Places the hit effect at the tree's right edge, shifted by thisOffset; y and z stay the
        // same.
        dmgEffects.position = new Vector3(treeCollider.bounds.max.x - 0.1f + thisOffset * 0.08f, dmgEffects.position.y, dmgEffects.position.z);
    }

    public void JackGrunt() {
        if (actionState == actionStates.walk) {
            AudioManager.instance.PlayCollection(audioGrunt, thisTransform.position);
        }
    }

    //-----------------------------------------------------------------------------
    // ANIM STATES

    private void ParachuteSpawn() {
        actionState = actionStates.parachute;
        nextActionState = actionStates.none;

        thisAnimation.Play("parachute");
        // For example, a collider 2 tall with thisOffset 1 lands at 1 - 0.34 - 0.09 = 0.57.
        thisGroundPosY = thisCollider.bounds.size.y * 0.5f - 0.34f - thisOffset * 0.09f;

        StartCoroutine("ParachuteDrop");
        Invoke("Notification", 1f);
    }

    /// <summary>
    /// Descends 1.3 units per second and then snaps to the ground, removing the last frame's
    /// overshoot. The action state stays none for the length of the landing clip. Afterwards the
    /// unit walks if the game is running, or cheers if the game finished in a loss.
    /// </summary>
    public IEnumerator ParachuteDrop() {
        while (thisTransform.position.y > thisGroundPosY) {
            thisTransform.Translate(0, -1.3f * Time.deltaTime, 0);
            yield return null;
        }
        thisTransform.position = new Vector3(thisTransform.position.x, thisGroundPosY, thisTransform.position.z);
        thisAnimation.CrossFade("parachuteLand", 0.2f);

        actionState = actionStates.none;
        yield return new WaitForSeconds(thisAnimation["parachuteLand"].length);

        if (GameManager.instance.gameState == gameStates.running) {
            NewActionState(actionStates.walk);
        } else if (GameManager.instance.gameState == gameStates.finished && !DataManager.lastLevelVictory) {
            NewActionState(actionStates.cheer);
        }
    }

    /// <summary>
    /// Stops the normal descent before falling faster, so the two coroutines never move the unit
    /// together.
    /// </summary>
    internal void parachuteDead() {
        StopCoroutine("ParachuteDrop");

        actionState = actionStates.dead;
        thisAnimation.Stop();

        AudioManager.instance.PlayCollection(audioDead, thisTransform.position);
        thisAnimation.CrossFade("parachuteDead", 0.2f);
        StartCoroutine(parachuteDeadAnim());
    }

    /// <summary>
    /// Falls at 4 units per second, snaps to the ground, then enters the dead state.
    /// </summary>
    private IEnumerator parachuteDeadAnim() {
        while (thisTransform.position.y > thisGroundPosY) {
            thisTransform.Translate(0, -4f * Time.deltaTime, 0);
            yield return null;
        }

        thisTransform.position = new Vector3(thisTransform.position.x, thisGroundPosY, thisTransform.position.z);
        actionState = actionStates.none;
        NewActionState(actionStates.dead);
    }

    //-----------------------------------------------------------------------------
    // NOTIFICATION

    public void Notification() {
        if (!thisMeshRenderer.isVisible) {
            if (thisTransform.position.x > PlayerController.instance.thisTransform.position.x) {
                GameManager.instance.tooltipNotifRightTimer = 100;
                GameManager.instance.tooltipNotifRightTransform = thisMeshRenderer;
            } else if (thisTransform.position.x < PlayerController.instance.thisTransform.position.x) {
                GameManager.instance.tooltipNotifLeftTimer = 100;
                GameManager.instance.tooltipNotifLeftTransform = thisMeshRenderer;
            }
        }
    }
      
    //-----------------------------------------------------------------------------
    // NINJA

    private void NinjaSpawn() {
        thisTransform.gameObject.layer = 0;
        actionState = actionStates.none;
        nextActionState = actionStates.none;

        //effect
        thisAnimation.Play("spawn");

        StartCoroutine(NinjaSpawnAnim());
    }

    /// <summary>
    /// Raises _Fade by 0.07 every 0.04 seconds. Fourteen steps reach 0.98, so the fifteenth step,
    /// at about 0.6 seconds, ends the loop. The unit then gets the shared unit material, layer 13
    /// and the walk state.
    /// </summary>
    private IEnumerator NinjaSpawnAnim() {
        NpcFadeMaterial(false);
        currentFade = 0;

        while (currentFade < 1) {
            currentFade += 0.07f;
            thisMeshRenderer.sharedMaterial.SetFloat("_Fade", currentFade);
            yield return new WaitForSeconds(0.04f);
        }

        thisMeshRenderer.sharedMaterial = PrefabManager.instance.unitMaterial;
        thisTransform.gameObject.layer = 13;
        NewActionState(actionStates.walk);
    }

    //-----------------------------------------------------------------------------
    // SANTA

    private IEnumerator RocketCheck() {
        float rand = 1;
        float rocketLastTime = 0;

        while (health > 0 && actionState != actionStates.dead && GameManager.instance.gameState == gameStates.running) {

            if (rocketLastTime > 5) {
                if (actionState == actionStates.idle || actionState == actionStates.walk) {
                    rocketTargets.Clear();

                    for (int i = 0; i < GameManager.instance.activeNpcController.Count; i++) {
                        if (GameManager.instance.activeNpcController[i].objectKind == objectKinds.player && GameManager.instance.activeNpcController[i].health > 0 && TargetInRange(GameManager.instance.activeNpcController[i], 7)) {
                            rocketTargets.Add(GameManager.instance.activeNpcController[i]);
                        }
                    }
                
                    if (PlayerInRange(7)) {
                        rocketTargets.Add(PlayerController.instance.npcController);
                    } 

                    if (rocketTargets.Count > 0) {

                        actionState = actionStates.none;
                        thisAnimation.CrossFade("rocket", 0.2f);
                        // The waits split the rocket clip into 35%, 43% and 22% of its length. The
                        // bullet spawns after 78% of the clip, and idle resumes at its end.
                        yield return new WaitForSeconds(thisAnimation["rocket"].length * 0.35f);
                        AudioManager.instance.PlayCollection(audioTypes.fireworkLight, thisTransform.position);
                        yield return new WaitForSeconds(thisAnimation["rocket"].length * 0.43f);

                        // The bullet is placed 0.1 in front of the skeleton in z. ShootRocket is
                        // called only if the new object is registered in the bullet table.
                        bullet = GameManager.instance.AddObject((int)eKind.Bullet, (int)bulletType, new Vector3(thisCollider.bounds.center.x + bulletXOffset, thisCollider.bounds.max.y + bulletYOffset, thisSkeleton.position.z - 0.1f));
                        if (GameManager.instance.bulletControllerTable.ContainsKey(bullet)) {
                            GameManager.instance.bulletControllerTable[bullet].ShootRocket(this);
                        }

                        rocketLastTime = 0;
                        yield return new WaitForSeconds(thisAnimation["rocket"].length * 0.22f);
                        NewActionState(actionStates.idle);                        
                    }
                }
            }

            rand = Random.Range(1f, 2f);
            yield return new WaitForSeconds(rand);
            rocketLastTime += rand;
        }
    }
}
