using UnityEngine;
using System.Collections.Generic;

public class PrefabManager : MonoBehaviour
{
	internal static PrefabManager instance;

	// objectType id -> prefab, for every kind GameManager.PrepareObject pools; iconTable: inventory id -> power-up icon.
	internal Dictionary<int, Transform> prefabTable = new Dictionary<int, Transform>();
	internal Dictionary<int, Transform> iconTable = new Dictionary<int, Transform>();

	// level
	public Transform background, grassLine, playerGround, stopSign, hpBar, snow, notifAmount, ItemSlide, unlockWindow;
	public TreeController homeTree, tree;
	public RopeController rope;
	public Animation manyApproaching, finalWave, finishIt, watchOut;
	public Transform tooltipNotifLeft, tooltipNotifRight, tooltipTrunkLeft, tooltipTrunkRight, tooltipFightLeft, tooltipFightRight;
	public Transform tooltipLeft, tooltipRight, pauseWindow, gameOverWindow, quitWindow;

	// screens, windows, cameras
	public Renderer fadeScreen, loadingScreen;
	public Transform upgradeWindow, sWindow, settingsWindow, saveSlotWindow;
	public Camera aCamera, sCamera;

	// main menu
	public Transform credits, mainMenuBG, mainMenuTopBar, mainMenuBottomBar, settingsButton, facebookShare, saveSlotTitle;
	public Transform facebookButton, twitterButton, mailFeedbackButton, googlePlayButton, googlePlayConnectButton;
	public Transform amazonButton, amazonConnectButton, gamecenterButton, facebookSettingsButton;
	public Animation mainMenuPlayButton, mainMenuBanner;

	// map menu
	public ButtonController mapUpgradeButton, buyUnlockMapButton, buyUnlockMapWinterButton, tutorialContinue, tutorialRestart, facebookSignIn;
	public Transform mapBackButton, mapSettingsButton, mapScoreButton, mapAchievementButton, mapEndlessButton, mapShopButton;
	public Transform dailyWindowButton, inviteFriendsButton;
	public TextMesh mapTreeAmount, mapLeafAmount, mapAcornAmount;

	// pop-ups
	public ButtonController popUpButton, popUpCloseButton, popUpFeedback, windowBuyAcorn, windowBuyAcornCancel;
	public TextMesh rateText, facebookLoginWindowText, sWaitText;
	public Transform[] rateStars;
	public Transform rateSubmitYes, rateSubmitNo, facebookLoginWindowReward, facebookLoginWindowCancel;

	// materials and fonts
	public Material guiMaterial, guiMaterialHighlight, guiMaterialGreyscale, guiMaterialFade1, guiMaterialFade2, guiMaterialFade3;
	public Material unitMaterial, unitMaterialRed, unitMaterialBlue, unitMaterialGreen, unitMaterialOrange, unitMaterialIce;
	public Material fontTitleWhite, helsinkiWhite;
	public TextMesh fontNormal, fontBold, fontNumber;

	public Transform trash;

	Transform prefabs;

	void Awake()
	{
		instance = this;

		// The prefabs sit under an inactive holder so they never run; their Instantiate copies are active roots.
		prefabs = new GameObject("Prefabs").transform;
		prefabs.SetParent(transform, false);
		prefabs.gameObject.SetActive(false);

		// One prefab per id (a later list would win).
		Dictionary<int, eKind> kinds = new Dictionary<int, eKind>();
		SetKind(kinds, eKind.NPC, DataManager.unitList);
		SetKind(kinds, eKind.NPC, (int)objectTypes.apeStick, (int)objectTypes.apeCoconut);
		SetKind(kinds, eKind.Enemy, DataManager.enemyList);
		SetKind(kinds, eKind.Collect, (int)eCollects.Banana, (int)eCollects.Acorn, (int)eCollects.Chest, (int)eCollects.Leaf,
			(int)eActions.NoFlybat, (int)eActions.MorelMushroom, (int)eNpc.jackYellow, (int)eNpc.jackYellowRuff,
			(int)eItems.burger, (int)eItems.ufo, (int)eItems.pepper, (int)eItems.cookie);
		SetKind(kinds, eKind.Collect, DataManager.dropList);
		SetKind(kinds, eKind.Collect, DataManager.inventoryList);
		SetKind(kinds, eKind.Bullet, (int)objectTypes.dynamite, (int)objectTypes.rocket);
		SetKind(kinds, eKind.Action, DataManager.actionList);

		Vector3 npcSize = new Vector3(1f, 1.5f, 1f);
		foreach (KeyValuePair<int, eKind> entry in kinds)
		{
			objectTypes type = (objectTypes)entry.Key;
			GameObject prefab = NewObject(type.ToString(), 0);
			prefabTable[entry.Key] = prefab.transform;
			switch (entry.Value)
			{
				case eKind.NPC:
					prefab.layer = 16;
					prefab.AddComponent<BoxCollider>().size = npcSize;
					prefab.AddComponent<UnitController>().objectType = type;
					break;
				case eKind.Enemy:
					prefab.layer = 13;
					prefab.AddComponent<BoxCollider>().size = npcSize;
					EnemyController enemy = prefab.AddComponent<EnemyController>();
					enemy.objectType = type;
					// Santa's RocketCheck fires its bulletType.
					if (type == objectTypes.jackSanta)
					{
						enemy.bulletType = objectTypes.rocket;
					}
					break;
				case eKind.Collect:
					prefab.AddComponent<BoxCollider>();
					// A body of its own, so a touch finds the pickup itself on a tree's body too.
					prefab.AddComponent<Rigidbody>().useGravity = false;
					CollectController collect = prefab.AddComponent<CollectController>();
					collect.objectType = type;
					if (type == objectTypes.banana || type == objectTypes.meat)
					{
						collect.foodAmount = 10;
					}
					else if (type == objectTypes.meatBig || type == objectTypes.burger)
					{
						collect.foodAmount = 25;
					}
					break;
				case eKind.Action:
					ActionController action = prefab.AddComponent<ActionController>();
					action.objectType = type;
					// Sticks and coconuts are dropped for the apes, whose ray picks them up on layer 19;
					// bee hives and fish are thrown (ButtonController reads objectKind).
					if (type == objectTypes.bambooSticks || type == objectTypes.coconuts)
					{
						prefab.layer = 19;
						prefab.AddComponent<BoxCollider>();
						action.objectKind = objectKinds.actionDrop;
					}
					else if (type == objectTypes.beeHive || type == objectTypes.fish)
					{
						action.objectKind = objectKinds.actionThrow;
					}
					break;
				case eKind.Bullet:
					prefab.AddComponent<BulletController>().objectType = type;
					break;
			}
		}
		GameObject player = NewObject("player", 10);
		player.AddComponent<BoxCollider>().size = npcSize;
		player.AddComponent<PlayerController>().objectType = objectTypes.player;
		prefabTable[(int)objectTypes.player] = player.transform;

		homeTree = NewTree("HomeTree");
		homeTree.tag = "homeTree";
		tree = NewTree("Tree");
		rope = NewObject("Rope", 0).AddComponent<RopeController>();
		rope.line = rope.GetComponent<LineRenderer>();

		foreach (int id in DataManager.inventoryList)
		{
			Transform icon = new GameObject("Icon" + (objectTypes)id).transform;
			icon.SetParent(transform, false);
			icon.gameObject.layer = 1;
			iconTable[id] = icon;
		}
	}

	GameObject NewObject(string name, int layer)
	{
		GameObject prefab = new GameObject(name);
		prefab.layer = layer;
		prefab.transform.SetParent(prefabs, false);
		return prefab;
	}

	static void SetKind(Dictionary<int, eKind> kinds, eKind kind, params int[] ids)
	{
		foreach (int id in ids)
		{
			kinds[id] = kind;
		}
	}

	// Enemies find trees by a ray at height 0.5 on layer 18: it hits the trunk, a part of the tree's body, whose
	// right side the cuts wear away (ShrinkTrunk), so they step up to it. The tree's own collider is its crown.
	TreeController NewTree(string name)
	{
		GameObject prefab = NewObject(name, 18);
		BoxCollider crown = prefab.AddComponent<BoxCollider>();
		crown.center = new Vector3(0f, 2.5f, 0f);
		crown.size = new Vector3(2f, 5f, 1f);
		prefab.AddComponent<Rigidbody>().useGravity = false;
		Transform trunk = new GameObject("Trunk").transform;
		trunk.gameObject.layer = 18;
		trunk.SetParent(prefab.transform, false);
		trunk.localPosition = new Vector3(0f, -2.5f, 0f);
		trunk.localScale = new Vector3(2.2f, 5f, 1f);
		trunk.gameObject.AddComponent<BoxCollider>();
		TreeController tree = prefab.AddComponent<TreeController>();
		// A trunk mesh for the whole tree and for each of the six shrink steps (ShrinkTrunk).
		tree.treeTrunk = new Transform[7];
		for (int i = 0; i < tree.treeTrunk.Length; i++)
		{
			tree.treeTrunk[i] = new GameObject("TrunkMesh" + i).transform;
			tree.treeTrunk[i].SetParent(prefab.transform, false);
		}
		return tree;
	}

	internal void Trash(Transform item)
	{
		GameManager.SetLayer(item, 1);
		item.SetParent(trash, false);
		item.gameObject.SetActive(false);
	}

	internal void EmptyTrash()
	{
		foreach (Transform child in trash)
		{
			Destroy(child.gameObject);
		}
	}
}
