/*
 * Drives a collectible pickup through spawn, idle, collection and removal. Bananas hang from a
 * tree (treeController) and can fall, be touched or be pulled by the magnet. Other items drop from
 * a spawn point and slide to the ground. Collect only acts while the object sits on layer 12,
 * which SpawnActivate and GroundSpawnAnim set and Collect clears at once, so each pickup is
 * credited once. Bananas collected without touch are queued in GameManager.instance.bananaCollect,
 * while touched bananas and other items play the amount popup and then call Remove, which hands
 * the transform to GameManager.RemoveObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollectController : MonoBehaviour
{
    internal TreeController treeController;
    public audioTypes audioSpawn;
	public objectTypes objectType;
	public int foodAmount;
    private int baseFoodAmount;
    public Transform thisTransform;
    public Animation thisAnimation;
	public BoxCollider thisCollider;
    public Transform thisMesh, thisShadow, amountDisplay;
    internal Animation amountDisplayAnim;
    public actionStates actionState;
    Vector3 startPos;
    Vector3 targetPos;
    Quaternion startRot;
    /// <summary>
    /// Local mesh offset applied by GroundSpawn; GroundSpawnAnim later pushes its z to -6.1 once
    /// the slide is 30% done.
    /// </summary>
    Vector3 thisMeshGroundPos = new Vector3(0, 0, -5);
    Quaternion bananaMeshGroundRot;
    Vector3 bananaMeshGroundPos;
    float moveTime;
    /// <summary>
    /// SpawnActivate copies the base values back into collectSpeed and rotateSpeed on each
    /// activation.
    /// </summary>
    internal float baseSpeed = 6.0f, collectSpeed = 6.0f, rotateBaseSpeed = 70.0f, rotateSpeed = 70.0f;
    internal float instantCollectRandomPosX, instantCollectRandomPosY;
    internal Vector3 oldPos;
    internal Quaternion collectRot;
    /// <summary>
    /// Half-width of the band around the camera's x used by SetInstantCollectPos; OwnAwake replaces
    /// the 9.0 default with 1 + half of GuiSize.sWidth, e.g. sWidth 16 gives 9.
    /// </summary>
    float InstantCollectWith = 9.0f;
	
	public void Awake()
    {
        OwnAwake();
    }
    void OwnAwake()
    {
		if (thisTransform == null)
		{
            thisTransform = this.transform;
		}
        if (thisMesh == null)
        {
            // Without an assigned mesh, looks up a child whose name is the object type plus "Mesh"
            // passed through GameManager.UppercaseFirst.
            thisMesh = thisTransform.Find(GameManager.UppercaseFirst(objectType + "Mesh")).transform;
        }
		if (thisCollider == null)
		{
			thisCollider = thisTransform.GetComponent<BoxCollider>();
		}
        if (thisMesh != null)
        {
            thisAnimation = thisMesh.GetComponent<Animation>();
        }
        if (amountDisplay != null)
        {
            amountDisplayAnim = amountDisplay.GetComponent<Animation>();
        }
        // Each banana gets its own random offsets and a ground rotation of 290 to 319 degrees
        // about z, since the integer Random.Range(0, 30) yields 0 to 29.
        if (objectType == objectTypes.banana)
        {
            thisAnimation["spawn"].speed = 0.9f;
            instantCollectRandomPosX = Random.Range(-0.4f, 0.4f);
            instantCollectRandomPosY = Random.Range(-0.4f, 0.4f);
			bananaMeshGroundPos = new Vector3(thisMesh.localPosition.x, thisMesh.localPosition.y, -0.8f);
			bananaMeshGroundRot = Quaternion.AngleAxis(290 + Random.Range(0, 30), Vector3.forward);
            if (thisAnimation["BananaPulsate"])
            {
                // Animation layer 2 lets the pulsate clip play above clips on lower layers such as
                // spawn or idle.
                thisAnimation["BananaPulsate"].layer = 2;
            }
        }
        InstantCollectWith = 1.0f + (GuiSize.sWidth * 0.5f);

        if (foodAmount > 0)
        {
            baseFoodAmount = foodAmount;
        }
        if (thisAnimation["ItemDropPulsate"])
        {
            thisAnimation["ItemDropPulsate"].layer = 2;
        }
    }

	public void BananaSpawn()
	{
		// Moves the shadow to layer 1 and resets the mesh to local origin while spawn plays; the
		// banana becomes collectible only when SpawnActivate runs after the clip length.
		thisShadow.gameObject.layer = 1;
		thisAnimation.Play("spawn");
		if (thisMesh.localPosition.z != 0)
		{
			thisMesh.localPosition = new Vector3(0, 0, 0);
		}
		Invoke("SpawnActivate", thisAnimation["spawn"].length);
        // amountDisplay goes to layer 1 here and back to 0 only when the popup plays in
        // CollectItem or BananaCollectFinish.
        GameManager.SetLayer(amountDisplay, 1);
	}

	/// <summary>
	/// Only a banana still parented to a tree falls: it leaves the tree's foodControllers unless
	/// the tree is dead or falling, asks the tree to refill the slot at its old position, detaches
	/// and animates down.
	/// </summary>
	public void BananaFall()
	{
		if (thisTransform.parent != null && treeController != null)
		{
			if (treeController.actionState != TreeController.actionStates.dead && treeController.actionState != TreeController.actionStates.fall && treeController.foodControllers.Contains(this))
            {
                treeController.foodControllers.Remove(this);
            }
            oldPos = thisTransform.position;
			treeController.AddFoodSlotDelayed(oldPos);
			thisTransform.parent = null;
			thisMesh.localPosition = bananaMeshGroundPos;
            // Landing point: x moves by 0.2 plus half the random offset, y is 0.2 plus a fifth of
            // the other offset; e.g. offsets 0.4 and -0.4 give x + 0.4 and y 0.12.
            targetPos = new Vector3(thisTransform.position.x + 0.2f + (instantCollectRandomPosX * 0.5f), 0.2f + (instantCollectRandomPosY * 0.2f), 0.0f);
			startPos = thisTransform.position;
			startRot = thisMesh.rotation;
			StartCoroutine(BananaFallAnim());
		}
	}
	
	/// <summary>
	/// moveTime grows by 3 per second, so the fall lasts about a third of a second; the final
	/// assignments snap to the exact end, since the last lerp used a value below 1.
	/// </summary>
	IEnumerator BananaFallAnim()
	{
        moveTime = 0;
        while (moveTime < 1.0f)
        {
            thisTransform.position = Vector3.Lerp(startPos, targetPos, moveTime);
            // Rotation goes on the mesh's parent; Remove later zeroes both the mesh and parent
            // rotations.
            thisMesh.parent.rotation = Quaternion.Lerp(startRot, bananaMeshGroundRot, moveTime);
            moveTime += 3.0f * Time.deltaTime;
            yield return null;
        }
		thisTransform.position = targetPos;
		thisMesh.parent.rotation = bananaMeshGroundRot;
		thisShadow.gameObject.layer = 0;
		// Removes a banana left on the ground after 30 seconds; an earlier Remove cancels this
		// through CancelInvoke.
		Invoke("Remove", 30.0f);
		yield break;
	}

    /// <summary>
    /// Slides 0.6 right of the spawn point, or 0.6 left when past levelWidth + 1, to a y of half
    /// the collider height minus 1.
    /// </summary>
    internal void GroundSpawn()
	{
		thisMesh.localPosition = thisMeshGroundPos;
		thisAnimation.Play("spawn");
        AudioManager.instance.PlayCollection(audioSpawn, thisTransform.position, true);
		startPos = thisTransform.position;
        if (startPos.x < (GameManager.instance.levelWidth + 1.0f))
		{
            targetPos = new Vector3(startPos.x + 0.6f, (thisCollider.bounds.size.y * 0.5f) - 1.0f, 0.0f);
		}
		else
        {
            targetPos = new Vector3(startPos.x - 0.6f, (thisCollider.bounds.size.y * 0.5f) - 1.0f, 0.0f);
		}
		// Shifts 1 left when within 1 of the previous drop; e.g. spawn x 10 with lastDropPos 10.3
		// aims at 10.6, which is 0.3 away, so it lands at 9.6.
		if (Mathf.Abs(targetPos.x - GameManager.instance.lastDropPos) < 1.0f)
		{
			targetPos = new Vector3(targetPos.x - 1.0f, targetPos.y, targetPos.z);
		}
		GameManager.instance.lastDropPos = targetPos.x;
		StartCoroutine(GroundSpawnAnim());
	}
	
	/// <summary>
	/// Slerps over about 0.22 seconds at 4.5 per second; the item goes on layer 12 only at the end,
	/// so it cannot be collected mid-slide.
	/// </summary>
	IEnumerator GroundSpawnAnim()
	{
        moveTime = 0;
        while (moveTime < 1.0f)
        {
            thisTransform.position = Vector3.Slerp(startPos, targetPos, moveTime);
			moveTime += 4.5f * Time.deltaTime;
			if (thisMesh.localPosition.z > -6.1f && moveTime > 0.3f)
                {
                    thisMesh.localPosition = new Vector3(thisMesh.localPosition.x, thisMesh.localPosition.y, -6.1f);
                }
			yield return null;
		}
		thisTransform.position = targetPos;
		thisTransform.gameObject.layer = 12; // collect layer
        if (thisAnimation["ItemDropPulsate"])
        {
            thisAnimation.Play("ItemDropPulsate");
        }
		yield break;
	}
	
	/// <summary>
	/// For non-banana items: show the popup, wait half its NumPopup2 length, credit the amount,
	/// play deSpawn, wait the other half, hide the popup and remove.
	/// </summary>
	IEnumerator CollectItem()
	{
        if (amountDisplayAnim != null)
        {
            GameManager.SetLayer(amountDisplay, 0);
            amountDisplayAnim.Play();
            yield return new WaitForSeconds(amountDisplayAnim["NumPopup2"].length * 0.5f);
        }

        CollectAmount();

		thisAnimation.Play("deSpawn");

        if (amountDisplay != null)
        {
            yield return new WaitForSeconds(amountDisplayAnim["NumPopup2"].length * 0.5f);
            GameManager.SetLayer(amountDisplay, 1);
        }
        Remove();
		yield break;
	}

	/// <summary>
	/// Layer 12 and the idle state are what make Collect accept this pickup.
	/// </summary>
	public void SpawnActivate()
	{
		thisTransform.gameObject.layer = 12;
		actionState = actionStates.idle;
        collectSpeed = baseSpeed;
        rotateSpeed = rotateBaseSpeed;
        if (thisAnimation["BananaPulsate"])
        {
            thisAnimation.Play("BananaPulsate");
        }
	}

	/// <summary>
	/// Queues a banana at most once for magnet pull; layer 2 stops Collect from acting on it, and
	/// collectRot tilts 35 degrees when the player is to the right, otherwise -30.
	/// </summary>
	public void PowerMagnet()
	{
        if (!GameManager.instance.bananaCollect.Contains(this))
        {
            if (thisAnimation["idle"] != null)
            {
                thisAnimation.Play("idle");
            }
            thisTransform.gameObject.layer = 2;
            if (PlayerController.instance.thisTransform.position.x > thisTransform.position.x)
            {
                collectRot = Quaternion.AngleAxis(35.0f, Vector3.forward);
            }
            else
            {
                collectRot = Quaternion.AngleAxis(-30.0f, Vector3.forward);
            }
            SetInstantCollectPos();
            GameManager.instance.bananaCollect.Add(this);
        }
	}

	public void DeSpawn()
	{
		thisAnimation.Play("deSpawn");
		// Remove runs after the deSpawn clip length unless an earlier Remove cancels the invoke.
		Invoke("Remove", thisAnimation["deSpawn"].clip.length);
	}
	
	internal void Shake()
	{
		thisAnimation.CrossFade("shake", 0.2f);
	}

	internal void Collect(bool touch = true)
    {
		// Ignored off layer 12 or while the camera is in its button-driven move; switching to
		// layer 0 first makes repeated calls do nothing.
		if (thisTransform.gameObject.layer == 12 && !CameraController.instance.cameraMove)
		{
			thisTransform.gameObject.layer = 0;
			AudioManager.instance.PlayCollection(audioTypes.playerCollect);
			switch (objectType)
			{
                case objectTypes.banana:
					// Note that Collect passes touch as true by default, whereas BananaCollect
					// defaults it to false.
					if (!GameManager.instance.bananaCollect.Contains(this))
					{
                        BananaCollect(touch);
					}
    				break;
				default:
                    StartCoroutine(CollectItem());
					break;
			}
		}
    }

    /// <summary>
    /// Acorns and leaves count per level, food types add foodAmount through the GUI, inventory
    /// types increment survivalItemCollect at the type's index in DataManager.inventoryList; other
    /// types add nothing.
    /// </summary>
    internal void CollectAmount()
    {
        switch (objectType)
        {
            case objectTypes.acorn:
                GameManager.instance.acornLevelCollected++;
                break;
            case objectTypes.leaf:
                GameManager.instance.leafLevelCollected++;
                break;
            case objectTypes.meat:
            case objectTypes.meatBig:
            case objectTypes.burger:
                GuiManager.instance.UpdateFoodAmount(foodAmount);
                break;
            case objectTypes.inventoryMelon:
            case objectTypes.inventoryMushroom:
            case objectTypes.inventoryBurger:
            case objectTypes.inventoryTime:
            case objectTypes.inventoryPepper:
            case objectTypes.inventoryMagnet:
                int i = GameManager.IndexOfInt(DataManager.inventoryList, (int)objectType);
                // The index is used only when it is below the array length.
                if (GameManager.instance.survivalItemCollect.Length > i)
                {
                    GameManager.instance.survivalItemCollect[i]++;
                }
                break;
        }
    }

	/// <summary>
	/// Detaches from the tree as BananaFall does, or for a loose banana moves the shadow to layer
	/// 1; with magnet set nothing is queued or finished here, otherwise touch finishes at once and
	/// non-touch queues it.
	/// </summary>
	internal void BananaCollect(bool touch = false, bool magnet = false)
	{
		thisTransform.gameObject.layer = 2;
		if (thisTransform.parent != null && treeController != null)
		{
			if (treeController.actionState != TreeController.actionStates.dead && treeController.actionState != TreeController.actionStates.fall && treeController.foodControllers.Contains(this))
            {
                treeController.foodControllers.Remove(this);
            }
            oldPos = thisTransform.position;
			treeController.AddFoodSlotDelayed(oldPos);
			thisTransform.parent = null;
		}
		else
		{
			thisShadow.gameObject.layer = 1;
		}
        if (PlayerController.instance.thisTransform.position.x > thisTransform.position.x)
        {
            collectRot = Quaternion.AngleAxis(35.0f, Vector3.forward);
        }
        else
        {
            collectRot = Quaternion.AngleAxis(-30.0f, Vector3.forward);
        }
        if (!magnet)
        {
            if (touch)
            {
                StartCoroutine(BananaCollectFinish());
            }
            else
            {
                GameManager.instance.bananaCollect.Add(this);
            }
        }
	}

    /// <summary>
    /// Clamps x into camera x plus or minus InstantCollectWith, setting y to the midpoint of its y
    /// and the player's y; e.g. camera 20, width 9, banana at 35 moves to x 29. Bananas take z -5
    /// while the player is on the ground or in the air.
    /// </summary>
    internal void SetInstantCollectPos()
    {
        float zPos = thisTransform.position.z;
        if (objectType == objectTypes.banana)
        {
            if (PlayerController.instance.groundContact == PlayerController.groundContacts.ground || PlayerController.instance.groundContact == PlayerController.groundContacts.air)
            {
                zPos = -5.0f;
            }
        }
        if (thisTransform.position.x < CameraController.instance.thisTransform.position.x - InstantCollectWith)
        {
            thisTransform.position = new Vector3(CameraController.instance.thisTransform.position.x - InstantCollectWith, (thisTransform.position.y + PlayerController.instance.thisTransform.position.y) * 0.5f, zPos);
        }
        else if (thisTransform.position.x > CameraController.instance.thisTransform.position.x + InstantCollectWith)
        {
            thisTransform.position = new Vector3(CameraController.instance.thisTransform.position.x + InstantCollectWith, (thisTransform.position.y + PlayerController.instance.thisTransform.position.y) * 0.5f, zPos);
        }
        else if (zPos != thisTransform.position.z)
        {
            thisTransform.position = new Vector3(thisTransform.position.x, thisTransform.position.y, zPos);
        }
    }

    /// <summary>
    /// Credits foodAmount unless updateFood is false, shows the popup for its full NumPopup2
    /// length, then removes.
    /// </summary>
    internal IEnumerator BananaCollectFinish(bool updateFood = true)
    {
        if (updateFood)
        {
            GuiManager.instance.UpdateFoodAmount(foodAmount);
        }
        if (amountDisplayAnim != null)
        {
            GameManager.SetLayer(amountDisplay, 0);
            amountDisplayAnim.Play();
            yield return new WaitForSeconds(amountDisplayAnim["NumPopup2"].length);
            GameManager.SetLayer(amountDisplay, 1);
        }
        Remove();
        yield break;
    }

	public void Remove()
	{
        // Stopping invokes and coroutines first keeps pending Remove, SpawnActivate or animations
        // from acting on the object after it is handed to GameManager.
        CancelInvoke();
        StopAllCoroutines();
        if (objectType == objectTypes.banana)
        {
            thisMesh.rotation = Quaternion.AngleAxis(0.0f, Vector3.forward);
            thisMesh.parent.rotation = Quaternion.AngleAxis(0.0f, Vector3.forward);
            thisTransform.rotation = Quaternion.AngleAxis(0.0f, Vector3.forward);
            if (GameManager.instance.bananaCollect.Contains(this))
            {
                GameManager.instance.bananaCollect.Remove(this);
            }
        }
        thisTransform.parent = null;
		// Bananas have already left bananaCollect above, so the queue holds no handed-off entries.
		GameManager.instance.RemoveObject((int)eKind.Collect, (int)objectType, thisTransform, -1);
	}
}
