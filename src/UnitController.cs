using UnityEngine;
using System.Collections;

/// <summary>
/// Unit side of the shared NPC behaviour: sets stats from saved level data at level start, applies
/// unlock and faction bonuses, collects items and plays panda sit and cheer animations.
/// </summary>
public class UnitController : NpcController
{
    private RaycastHit collectHitInfo;

    public void Awake()
    {
        // Each unit's own typed reference, through which NpcController reaches this class.
        if (unitController == null)
        {
            unitController = this;
        }
        GetDefaultComponents();
        GetComponents();
        // Layer 13 is the only layer this unit looks for targets on.
        targetLayer = 1 << 13;
    }

    //get components
    void GetComponents() 
    {
        //units can have a unlocked version if unlocked. 
        //when having a unlocked version they need to contain a child gameobject with the same model but with unselected transparent colors. and name them:
        //unit type + unlock example: ape + unlock, turtle + unlock
        //NOTE this is based on naming of the units in the unitType enum
        if (thisUnlockMesh == null)
        {
            // The child must be named after the enum value with its first letter upper-cased plus
            // "Unlock", for example apeUnlock becomes "ApeUnlock"; if no child matches,
            // thisUnlockMesh stays null and the plain mesh is used.
            thisUnlockMesh = thisTransform.Find(GameManager.UppercaseFirst(objectType.ToString()) + "Unlock");
        }

    }		

    //init on start based on parameters
    void Start()
    {
        // The init flag makes this run once, and only for active units outside the map and unlock
        // menus.
        if (thisActive == true && init == false)
        {
            if (GameManager.instance.gameScene != gameScenes.mapMenu && GameManager.instance.gameScene != gameScenes.unlockMenu)
            {
                // Order matters: default values must be set before Init scales them, and attack
                // effects and the saved animation speed depend on the final stats.
                DefaultInit();
                Init();
                SetAttackEffects();
                AnimationSpeedSave();
                init = true;
            }
        }
    }



    //INIT
    //initialize the stats of the unit before gameplay. 
    //and unlocked effects
    internal void Init()
    {
        // Stats are only computed inside a level; in menus the unit keeps its default values.
        if (GameManager.instance.gameScene == gameScenes.level)
        {

            // typeTemp is the type used for the unlock lookups below; ape variants replace it with
            // the normal ape type.
            int typeTemp = (int)objectType;

            //__1__SET UNIT STATS
            //coconut ape is a different type but the level setting is the same as normal ape
            if (objectType == objectTypes.apeCoconut)
            {
                typeTemp = (int)objectTypes.ape; //normal ape unit type
                // IndexOfInt returns a list position, so unitDataList and unitList must stay in
                // the same order.
                int i = GameManager.IndexOfInt(DataManager.unitList, (int)objectTypes.ape); //normal ape unit data list is the same for the coconut ape. Just different attack and model.

                health = GameManager.CalculateUnitHp(DataManager.unitDataList[i]["lv"], DataManager.unitDataList[i]["hp"]);

                //action damage is the same as the coconut action. Only the projectile graphics are different for coconut ape. NOTE -2 is the level hotfix
                int j = GameManager.IndexOfInt(DataManager.actionList, (int)objectTypes.coconuts); //star coconut
                // The sum is scaled to 35%; for example 20 + 10 gives 10.5.
                damage = (GameManager.CalculateUnitDamage(DataManager.unitDataList[i]["lv"], DataManager.unitDataList[i]["dmg"]) + GameManager.CalculateUnitDamage(DataManager.actionDataList[j]["lv"], DataManager.actionDataList[j]["dmg"] - 2)) * 0.35f; //35% for wild
            }

            //stick ape is a different type but the level setting is the same as normal ape
            else if (objectType == objectTypes.apeStick)
            {
                typeTemp = (int)objectTypes.ape; //normal ape unit type
                int i = GameManager.IndexOfInt(DataManager.unitList, (int)objectTypes.ape); //normal ape unit data list is the same for the stick ape. Just different attack and model.

                health = GameManager.CalculateUnitHp(DataManager.unitDataList[i]["lv"], DataManager.unitDataList[i]["hp"]);

                //action damage is the same as the stick action. Only the projectile graphics are different for stick ape. NOTE -2 is the level hotfix
                int j = GameManager.IndexOfInt(DataManager.actionList, (int)objectTypes.bambooSticks);
                damage = (GameManager.CalculateUnitDamage(DataManager.unitDataList[i]["lv"], DataManager.unitDataList[i]["dmg"]) + GameManager.CalculateUnitDamage(DataManager.actionDataList[j]["lv"], DataManager.actionDataList[j]["dmg"] - 2)) * 0.35f; //35% for wild

                knockBackPowerBase = 20f;
                // Action level 1 gives 25, clamped up to 30; level 2 gives 50; higher levels stay
                // capped at 50.
                knockBackChance = Mathf.Clamp(DataManager.actionDataList[j]["lv"] * 25, 30, 50);

            }

            //normal unit
            else
            {
                int i = GameManager.IndexOfInt(DataManager.unitList, (int)objectType);

                health = GameManager.CalculateUnitHp(DataManager.unitDataList[i]["lv"], DataManager.unitDataList[i]["hp"]);
                damage = GameManager.CalculateUnitDamage(DataManager.unitDataList[i]["lv"], DataManager.unitDataList[i]["dmg"]);
                healPower = GameManager.CalculateUnitDamage(DataManager.unitDataList[i]["lv"], DataManager.unitDataList[i]["healPower"]);

                //unit skills. values read from the original unit level data list
                boostPower = Mathf.Clamp(DataManager.unitDataList[i]["lv"] * 0.03f, 0.1f, 0.4f); //based on level (3% per level) max sprint speed boost = 40%. sprint time = 0.6. cool down time = 0.6. 

                //kangroo and deer knockback
                if (objectType == objectTypes.kangaroo || objectType == objectTypes.deer)
                {
                    knockBackPowerBase = 20f;
                    // Fixed 60% chance at every level, unlike the level-scaled chances of the ape
                    // variants.
                    knockBackChance = 60; //knockback immune still has higher priority so no problem here
                }

                //leopard spit freeze
                if (objectType == objectTypes.leopard)
                {
                    freezeTime = 2f;
                    // Level 5 gives 40%; the 80% cap is reached at level 25.
                    freezeChance = Mathf.Clamp(30 + (DataManager.unitDataList[i]["lv"] * 2), 30, 80);
                }

            }

            //gorilla malus nerf 10%
            if (objectType == objectTypes.gorilla)
            {
                // Runs after the level stats are set, so the 10% cut applies to the base stats,
                // before unlock and faction bonuses.
                health = Mathf.RoundToInt(health * 0.9f);
                damage = Mathf.RoundToInt(damage * 0.9f);
            }

            //crocodile knockImmune
            if (objectType == objectTypes.crocodile)
            {
                knockImmune = true;
            }

            //__2__CHECK LOCKED/UNLOCKED AND APPLY UNLOCK EFFECTS

            //check if the unit is unlocked instead of using a bool to track a mesh changes so we dont need to save this in the save files.
            if (GameManager.IntArrayContains(DataManager.unlockList, typeTemp) == true)
            {
                //is unit, but not being used in any active level power, showing by default the unlocked version
                if (DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, typeTemp)]["amount"] > 0)
                {
                    // The unlock child stays active; only the default mesh is hidden. If the child
                    // is missing, the unit has no visible mesh.
                    thisMeshRenderer.gameObject.SetActive(false);
                    if (thisUnlockMesh != null)
                    {
                        // thisMeshRenderer is switched so later renderer changes act on the
                        // visible unlock mesh.
                        thisMeshRenderer = thisUnlockMesh.GetComponent<Renderer>();
                    }
                    UnitUnlockEffect(typeTemp);
                }
                //is unit, not used in any level power, showing the default version
                else
                {
                    if (thisUnlockMesh != null)
                    {
                        thisUnlockMesh.gameObject.SetActive(false);
                    }
                }
            }
            //NOTE not unlocked or intended unlocked levels

            //__3__DOUBLE BACK DB FACTION EFFECTS DEFAULT NO DB

            DBEffect();

            //keep track of thisHealth in order to calculate max health for the bar script
            maxHealth = health;
        }
    }

    //unlocked effects/ storage->store
    //read: unit data list level for all the unlocked effects
    //	value a values: 1-3

    void UnitUnlockEffect(int type)
    {

        //determine the unlock amount based on the unit type
        int amount = DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, type)]["amount"];

        // The case labels are objectType values, so they must match the enum numbers.
        switch (type)
        {
            //ape: faster attackspeed
            case 14:

                // amount = 1 cuts 15%, amount = 3 cuts 45%; the clamp keeps the delay at or above 0.2 s and
                // never longer than before.
                attackSpeed = Mathf.Clamp(attackSpeed * (1 - ((amount * 1.5f) * 0.1f)), 0.2f, attackSpeed);

                break;

            //lion: more chance to knockback
            case 1:

                damageType = damageTypes.knockBack;
                if (amount == 1)
                {
                    knockBackPowerBase = 20f;
                    knockBackChance = 30;
                }
                else
                    if (amount == 2)
                    {
                        knockBackPowerBase = 20f;
                        knockBackChance = 40;
                    }
                    else
                        if (amount == 3)
                        {
                            knockBackPowerBase = 20f;
                            knockBackChance = 50;
                        }

                break;

            //rhino: faster movement, higher chance of poison
            case 2:

                // amount = 1 gives 1.2x speed, amount = 3 gives 1.4x.
                speed = speed * (1.1f + (amount * 0.1f));
                if (amount == 1)
                {
                    dotChance = 50;
                }
                else
                    if (amount == 2)
                    {
                        dotChance = 80;
                    }
                    else
                        if (amount == 3)
                        {
                            dotChance = 100;
                        }

                break;

            //tiger: more snare
            case 5:

                // amount = 3 gives 5.
                snareUnlock = 2 + amount;
                break;

            //cobra: more dot dmg
            case 3:

                // amount = 1 gives 1.5, amount = 3 gives 2.5.
                dotUnlock = 1 + (amount * 0.5f);
                break;

            //panda: more hp and change currupt in to an immunity
            case 21:

                // Runs after the level stats are set, so amount = 2 gives 1.4x the already computed
                // health.
                health = health * (1 + (amount * 0.2f));
                if (amount == 1)
                {
                    dotDeflectChance = 50;
                }
                else
                    if (amount == 2)
                    {
                        dotDeflectChance = 80;
                    }
                    else
                        if (amount == 3)
                        {
                            dotDeflectChance = 100;
                        }

                break;

            //kangaroo: more stun
            case 23:

                if (amount == 1)
                {
                    stunUnlock = 2;
                }
                else
                    if (amount == 2)
                    {
                        stunUnlock = 3;
                    }
                    else
                        if (amount == 3)
                        {
                            stunUnlock = 4;
                        }


                break;

            //melon mon: more heal, buff to recover bleeding units
            case 26:

                if (amount == 1)
                {
                    // healSpeed is the time between heals; it is cut by 20%, 30% or 40% depending on amount.
                    healSpeed = healSpeed * 0.8f;
                    healBleedChance = 20;
                }
                else
                    if (amount == 2)
                    {
                        healSpeed = healSpeed * 0.7f;
                        healBleedChance = 40;
                    }
                    else
                        if (amount == 3)
                        {
                            healSpeed = healSpeed * 0.6f;
                            healBleedChance = 60;
                        }

                break;

            //deer: more boost, more knockback deflect
            case 25:

                if (amount == 1)
                {
                    // Multiplies the boost power that Init already computed from the level, so amount =
                    // 3 can lift a 0.4 cap to 1.0.
                    boostPower = boostPower * 1.5f;
                    knockBackDeflectBoost = 20;
                }
                else
                    if (amount == 2)
                    {
                        boostPower = boostPower * 2;
                        knockBackDeflectBoost = 40;
                    }
                    else
                        if (amount == 3)
                        {
                            boostPower = boostPower * 2.5f;
                            knockBackDeflectBoost = 60;
                        }

                break;

            //gorilla: get more rage
            case 24:

                if (amount == 1)
                {
                    enrageUnlock = 1.5f;
                }
                else
                    if (amount == 2)
                    {
                        enrageUnlock = 1.75f;
                    }
                    else
                        if (amount == 3)
                        {
                            enrageUnlock = 2f;
                        }

                break;

            //leopard: longer freeze
            case 97:

                if (amount == 1)
                {
                    freezeTime = 4;
                }
                else
                    if (amount == 2)
                    {
                        freezeTime = 5;
                    }
                    else
                        if (amount == 3)
                        {
                            freezeTime = 6;
                        }

                break;

        }
    }

    void DBEffect()
    {
        //compare factions, if same: give buff. else reset to normal
        //NOTE top tower and bot tower faction can never be the same
        if (DataManager.dbFUnlock == 0 || DataManager.dbTUnlock == 0)
        {
            damage = damage * 1.1f;
        }
        if (DataManager.dbFUnlock == 1 || DataManager.dbTUnlock == 1)
        {
            speed = speed * 1.1f;
        }
        if (DataManager.dbFUnlock == 3 || DataManager.dbTUnlock == 3)
        {
            // Never below a 0.2 s delay and never slower than before.
            attackSpeed = Mathf.Clamp(attackSpeed * 0.9f, 0.2f, attackSpeed);
        }
        if (DataManager.dbFUnlock == 5 || DataManager.dbTUnlock == 5)
        {
            health = health * 1.1f;
        }
    }

    //UNPAUSE
    internal void AddStart()
    {
        //play the start sound close to the camera. less sound fading when furrest from player
        if (GameManager.instance.gameScene == gameScenes.level)
        {
            // Ape variants play no start sound and do not start walking here.
            if (objectType != objectTypes.apeCoconut && objectType != objectTypes.apeStick)
            {
                // x is clamped between the listener's x minus 12 and the listener's x, so units
                // far from the camera are heard as if at most 12 units away.
                AudioManager.instance.PlayCollection(audioStart, new Vector3(Mathf.Clamp(CameraController.instance.audioListener.transform.position.x - 12, thisTransform.position.x, CameraController.instance.audioListener.transform.position.x), thisTransform.position.y, thisTransform.position.z));

                //change the unit state to the walk
                NewActionState(actionStates.walk);
            }
        }

    }


    //collect check
    public void CollectCheck()
    {	
        // Does the ray intersect any objects on the collect layer
        if (Physics.Raycast(new Vector2(thisCollider.bounds.min.x - 0.5f, 0.2f), moveDirection, out collectHitInfo, thisCollider.size.x + 0.5f, 1 << 19))
        {
            // The hit object must be registered in actionControllerTable, or the lookup throws.
            GameManager.instance.actionControllerTable[collectHitInfo.transform].Collect(unitController);
        }
    }

    //check every 0.1 seconds for collect items around the unit until it dies, runs away or cheers
    internal IEnumerator CollectItemCheck() 
    {
        while (actionState != actionStates.dead && actionState != actionStates.runAway && actionState != actionStates.cheer)
        {
            //the radius is based on the thisCollider bounds
            collectHit = Physics.OverlapSphere(new Vector2(thisCollider.bounds.center.x, thisCollider.bounds.center.y), thisCollider.size.x, 1 << 12);
            if (collectHit.Length > 0)
            {
                if (actionState == actionStates.walk || actionState == actionStates.idle)
                {
                    // Indexing an Animation by a missing clip name gives null, so units without a
                    // collectItem clip skip the animation but still collect.
                    if (thisAnimation["collectItem"])
                    {
                        foreach (Collider collectCollider in collectHit)
                        {
                            if (collectCollider.transform.position.x > thisTransform.position.x)
                            {
                                thisAnimation.CrossFade("collectItem", 0.1f);
                                // Waits out the clip minus its 0.1 s cross-fade, and plays it only
                                // once however many items are ahead.
                                yield return new WaitForSeconds(thisAnimation["collectItem"].length - 0.1f);
                                break;
                            }
                        }
                    }
                }
                // Plays once for every check that finds anything, even when several items are
                // collected at once.
                AudioManager.instance.PlayCollection(audioTypes.playerCollect);
                foreach (Collider collectCollider in collectHit)
                {
                    // Every item in range is collected, including items behind the unit.
                    GameManager.instance.CollectItem(GameManager.instance.collectControllerTable[collectCollider.transform]);
                }
            }
            yield return new WaitForSeconds(0.1f); //0.1f seems to be the lowest delay possible.
        }
    }

    //panda sit and attack
    public void PandaSit()
    {
        thisAnimation.CrossFade("sit", 0.1f);
        Invoke("PandaSitAnim", 0.2f);
    }

    public void PandaSitAnim()
    {
        thisAnimation.CrossFade("idle", 0.1f);
        // The repeat gap is 0.5 s plus the attack speed plus up to 0.3 s; the jitter is drawn
        // once, when the repeat is set.
        InvokeRepeating("PandaSitPause", 1, 0.5f + currentAttackSpeed + Random.Range(0f, 0.3f));
    }

    public void PandaSitPause()
    {

        // Stops the sit loop and returns to idle once the unit stops attacking or its target is
        // gone, dead or out of range.
        if (!(actionState == actionStates.attack && targetController != null && targetController.health > 0 && TargetInRange(targetController, attackRange)))
        {
            CancelInvoke("PandaSitPause");
            NewActionState(actionStates.idle);
        }
    }

    //reset panda sit
    internal void PandaSitStop()
    {
        CancelInvoke("PandaSit");
        CancelInvoke("PandaSitAnim");
        // Cancels every step of the sit chain, including the ones still waiting to start.
        CancelInvoke("PandaSitPause");
    }

    //cheer for helping the player to win
    internal IEnumerator Unlock()
    {
        thisAnimation.CrossFade("cheer", 0.2f);
        AudioManager.instance.PlayCollection(audioStart, thisTransform.position, true);

        // Moves left at 1.5 units per second until x reaches levelWidth; a unit already at or left
        // of it does not move.
        while (thisTransform.position.x > GameManager.instance.levelWidth)
        {
            transform.Translate(-1.5f * Time.deltaTime, 0, 0);
            yield return null;
        }
        yield break;
    }
}
