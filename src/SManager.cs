/*
 * Runs an in-game shop: a catalog of items keyed by type, price calculation, spending acorns on
 * items, and crediting store purchases confirmed through SListener. A store purchase starts in B,
 * which records the item and a fresh random key and hands both to SListener.P. The result comes
 * back through PComp, PC, PFailed or PCancelled, and PC credits an order only when its sku, key
 * and order id agree with that recorded state. Price overrides arrive as an encrypted inventory
 * payload: GetInvData makes a one-time key pair and request string, and CheckInv later decrypts
 * invData, checks the returned key against that pair and copies positive prices into savedP. All
 * members are static and shared, so one purchase and one inventory request are tracked at a time.
 */
using UnityEngine;
using ProtoBuf;
using SaveModels;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

public class SManager : MonoBehaviour
{
    internal static bool dataReady = false;
    internal static bool dataUpdated = false;
	/// <summary>
	/// CheckInv reads invData only while invDataReady is set; invDataUpdated is raised after
	/// CheckInv accepts a payload.
	/// </summary>
	internal static bool invDataReady = false;
    internal static bool invDataUpdated = false;
    /// <summary>
    /// Bu clears both flags whenever a new purchase starts; PComp sets gotVer.
    /// </summary>
    internal static bool gotSver = false;
	internal static bool gotVer = false;
    /// <summary>
    /// Per-purchase digit string from RandomNumbers, sent with SListener.P and expected back as
    /// devp in PC; PC nulls it once an order is accepted, and a null key skips the devp check.
    /// </summary>
    internal static string key = null;
	private static string keyP = null;
	/// <summary>
	/// invKey is the 12-character secret and invKeyP the 16-character AES key made by InvString;
	/// CheckInvKey needs both, and CheckInv nulls them after it accepts a payload.
	/// </summary>
	private static string invKey = null;
	private static string invKeyP = null;

    /// <summary>
    /// Type parsed from the sku of the purchase in progress; -1 when ParseType fails or before any
    /// purchase.
    /// </summary>
    private static int lastItem = -1;
	/// <summary>
	/// Sku of the purchase in progress; PC rejects a different sku unless this is still null.
	/// </summary>
	internal static string lastItemS = null;
    /// <summary>
    /// Order id of the last credited purchase; PC refuses that same id again until the next
    /// purchase starts, because Bu resets this to null.
    /// </summary>
    internal static string oid = null; //orderID
    internal static string currency = "$";
    internal static string savedCurrency = null;
    internal static int sale = 0;
    private static System.Random _random = new System.Random(Environment.TickCount);
    /// <summary>
    /// Encrypted inventory payload read by CheckInv; invDataTable holds its parsed JSON and is
    /// cleared after a payload is accepted.
    /// </summary>
    internal static string invData = null;
	internal static Hashtable invDataTable = new Hashtable();
	
	/// <summary>
	/// Catalog of item type ids; position i here matches sData[i], so sList and sData must keep the
	/// same order and length (40).
	/// </summary>
	internal static readonly int[] sList = { 85, 86, 87, 88, 89, 90, 75, 76, 77, 78, 79, 80, 63, 64, 62, 65, 96, 73, 50, 51, 67, 52, 53, 54, 14, 1, 5, 26, 25, 3, 2, 21, 23, 24, 97, 81, 82, 83, 84, 94 };

    /// <summary>
    /// Hard-currency prices in cents, e.g. 199 stands for 1.99.
    /// </summary>
    internal static Dictionary<int, int> basePrice = new Dictionary<int, int>() {
        { 73, 99 }, //aSaver
        { 85, 199 }, //200a 1.99
        { 86, 699 }, //800a 6.99
        { 87 ,1999 }, //2400a 19.99
        { 88, 2999 }, //3900a 29.99
        { 89, 4999 }, //7000a 49.99
        { 90, 9999 }, //15000a 99.99
    };
	/// <summary>
	/// Derived from SetAmount by subtraction; the number becomes part of the text GetC assembles,
	/// so changing either constant changes the key CheckInv decrypts with.
	/// </summary>
	private static int GetAmount()
	{
        return 15463 - SetAmount();
    }

	/// <summary>
	/// Item definitions in sList order: amount is what a purchase credits (Ba and PC read it, not
	/// the number in the title), cat is the Scat category, p the base price and curr selects hard
	/// or soft; GetTheP scales and rounds soft prices only.
	/// </summary>
	internal static readonly Hashtable[] sData = new Hashtable[40] {
		new Hashtable {
			{ "title", "200 Acorns" },
			{ "desc", "Acorns! Acorns!\nA bunch of acorns!" },
			{ "amount", 200 },
			{ "cat", Scat.a },
            { "p", 1.99f },
            { "curr", Curr.hard },
        },
		new Hashtable {
			{ "title", "800 Acorns" },
			{ "desc", "More acorns, extra good quality!" },
			{ "amount", 800 },
			{ "cat", Scat.a },
            { "p", 6.99f },
            { "curr", Curr.hard },
        },
		new Hashtable {
			{ "title", "2400 Acorns" },
			{ "desc", "You can never have too many acorns!" },
			{ "amount", 2400 },
			{ "cat", Scat.a },
            { "p", 19.99f },
            { "curr", Curr.hard },
        },
		new Hashtable {
			{ "title", "3900 Acorns" },
			{ "desc", "Acorns can buy you love, squirrel love!" },
			{ "amount", 3900 },
			{ "cat", Scat.a },
			{ "p", 29.99f },
            { "curr", Curr.hard },
        },
		new Hashtable {
			{ "title", "7000 Acorns" },
			{ "desc", "Wonderful acorns, the more the better!" },
			{ "amount", 7000 },
			{ "cat", Scat.a },
			{ "p", 49.99f },
            { "curr", Curr.hard },
        },
		new Hashtable {
			{ "title", "15000 Acorns" },
			{ "desc", "Everyone likes acorns! Get them here!" },
			{ "amount", 15000 },
			{ "cat", Scat.a },
			{ "p", 99.99f },
            { "curr", Curr.hard },
        },
		new Hashtable {
			{ "title", "250 Leaf" },
			{ "desc", "Acorns! Acorns!\nA bunch of acorns!" },
			{ "amount", 400 },
			{ "cat", Scat.l },
			{ "p", 200f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "420 Leaf" },
			{ "desc", "More acorns, extra good quality!" },
			{ "amount", 1100 },
			{ "cat", Scat.l },
			{ "p", 500f },
			{ "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "1000 Leaf" },
			{ "desc", "You can never have too many acorns!" },
			{ "amount", 2300 },
			{ "cat", Scat.l },
			{ "p", 1000f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "1800 Leaf" },
			{ "desc", "Acorns can buy you love, squirrel love!" },
			{ "amount", 7200 },
			{ "cat", Scat.l },
            { "p", 3000f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "4200 Leaf" },
			{ "desc", "Wonderful acorns, the more the better!" },
			{ "amount", 12500 },
			{ "cat", Scat.l },
            { "p", 5000f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "7000 Leaf" },
			{ "desc", "Everyone likes acorns! Get them here!" },
			{ "amount", 23400 },
			{ "cat", Scat.l },
            { "p", 9000f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Animal Slot" },
			{ "desc", "An extra animal slot for your team!" },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 650f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Skill Slot" },
			{ "desc", "An extra skill slot for your skills!" },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 950f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Santa Hat" },
			{ "desc", "Let the holiday spirit protect you!\n(+1 life)" },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 50f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Pathfinder" },
			{ "desc", "Show paths to stages and rewards on continent No." },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 50f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Pathfinder" },
			{ "desc", "Show paths to stages and rewards on half of continent\nNo." },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 50f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Survival Bag" },
			{ "desc", "One of each consumable and powerup!" },
			{ "amount", 1 },
			{ "cat", Scat.i },
			{ "p", 0.99f },
			{ "curr", Curr.hard },
        },
		new Hashtable {
			{ "title", "5 Melon Mend" },
			{ "desc", "Heal all your animals at once with melon love!" },
			{ "amount", 5 },
			{ "cat", Scat.i },
			{ "p", 100f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "5 Fatal Fungi" },
			{ "desc", "Inflict damage & slow down all enemies for 10 sec." },
			{ "amount", 5 },
			{ "cat", Scat.i },
			{ "p", 120f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Teleport" },
			{ "desc", "Koko instantly teleport between the trees." },
			{ "amount", 1 },
			{ "cat", Scat.i },
			{ "p", 40f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "L.W. Burger" },
			{ "desc", "Lumberjacks drop tasty burgers (+food)." },
			{ "amount", 1 },
			{ "cat", Scat.i },
			{ "p", 40f },
            { "curr", Curr.soft },
		},
		new Hashtable {
			{ "title", "Time Trick" },
			{ "desc", "Double refresh speed on all animal & skill buttons." },
			{ "amount", 1 },
			{ "cat", Scat.i },
			{ "p", 40f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Hot Pepper" },
			{ "desc", "All animals attack, heal and walk much faster." },
			{ "amount", 1 },
			{ "cat", Scat.i },
			{ "p", 40f },
			{ "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Toughen Up" },
			{ "desc", "The Ape attack and throw coconuts\nmuch faster!\nPow! Pow!" },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 260f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Wild Champion" },
			{ "desc", "The Gorillas attack have a chance to Knockback!\nNuff said!" },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 300f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Sharpen Teeth" },
			{ "desc", "The Gators attacks reduce enemies walk speed by half!\nChomp! Chomp!" },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 340f },
			{ "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Hurried Heal" },
			{ "desc", "Cure bleed and heal your animals significantly faster!" },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 380f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Mega Roar" },
			{ "desc", "Boost animals a great deal more and deflect knockback & stun!" },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 420f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Infection" },
			{ "desc", "Enemies affected by the Cobras poison will attack much slower!" },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 460f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Shape Shift" },
			{ "desc", "Greatly faster run speed and bleed damage to attacks!\nGo! Goo!" },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 500f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Protection" },
			{ "desc", "Deflect bleed and increase the Pandas health significantly more!" },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 540f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Stunning Boots" },
			{ "desc", "Powerful stun effect on the Kickaroos knockback attacks! Ouch!" },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 580f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Enraged 3001" },
			{ "desc", "Insane Increase to attack speed & damage when below 60% health!" },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 620f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Ice Claw" },
			{ "desc", "Increases the duration of enemies staying frozen!" },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 660f },
			{ "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Production Rate" },
			{ "desc", "Increase the food production rate." },
			{ "amount", 1 },
			{ "cat", Scat.s },
			{ "p", 10f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Production Limit" },
			{ "desc", "Increase the max food limit." },
			{ "amount", 1 },
			{ "cat", Scat.s },
			{ "p", 10f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Tree Health" },
			{ "desc", "Increases the health of all trees." },
			{ "amount", 1 },
			{ "cat", Scat.s },
			{ "p", 10f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Hometree Health" },
			{ "desc", "Increases the health of the Hometree." },
			{ "amount", 1 },
			{ "cat", Scat.s },
			{ "p", 10f },
            { "curr", Curr.soft },
        },
		new Hashtable {
			{ "title", "Unlock Levels" },
			{ "desc", "Unlock new levels" },
			{ "amount", 1 },
			{ "cat", Scat.u },
			{ "p", 80f },
            { "curr", Curr.soft },
        },
    };
    internal static float[] p = new float[sList.Length];
	/// <summary>
	/// Starts at -1 in every slot; CheckInv overwrites slot i only with a positive price from the
	/// payload, indexed like sData.
	/// </summary>
	internal static float[] savedP = new float[]{ -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f, -1.0f };
    /// <summary>
    /// Display strings for hard-currency items keyed by type; each entry starts empty.
    /// </summary>
    internal static Dictionary<int, string> hardCurrFormatedPrice = new Dictionary<int, string>() {
        { 85, string.Empty }, //200a 1.99
        { 86, string.Empty }, //800a 6.99
        { 87, string.Empty }, //2400a 19.99
        { 88, string.Empty }, //3900a 29.99
        { 89, string.Empty }, //7000a 49.99
        { 90, string.Empty }, //15000a 99.99
        { 73, string.Empty }, //aSaver
    };

	/// <summary>
	/// Accepts an inventory payload only when invDataReady is set and invData is non-empty; it
	/// decrypts with the reversed GetC text, parses JSON, and requires a version v that is positive
	/// and newer than DataManager.invVersion, a non-empty price list p, and a k that passes
	/// CheckInvP and CheckInvKey. A failed check leaves savedP, the key pair and invVersion
	/// unchanged.
	/// </summary>
	public static void CheckInv() 
	{
		if (invDataReady && invData != null && invData.Length > 0)
		{
			string k = null; //key
			ArrayList p = null; //prices
			int v = 0; //version
			// Dec returns an empty string instead of throwing when the key or payload is wrong,
			// which the next check treats as no data.
			string data = Dec(invData, RT(GetC()));
			
			if (data != null && data.Length > 0)
			{
				invDataTable = DataManager.JsonToHashtable(data);
				if (invDataTable != null && invDataTable.Count > 0) {
				     // Example: with invVersion 3, a payload with v 3 is ignored and one with v 4
				     // is applied.
				     v = Convert.ToInt32(invDataTable["v"]);
					if (v > 0 && v > DataManager.invVersion) {
					     k = Convert.ToString(invDataTable["k"]);
					     p = (ArrayList)invDataTable["p"];
					    // CheckInvKey proves k answers the key pair from the latest InvString
					    // call, so a reply to an older request fails once a newer request has
					    // replaced invKey.
					    if (p != null && p.Count > 0 && CheckInvP(k) && CheckInvKey(k, invKey, invKeyP)) {
						    float w = 0.0f;
						    for (int i = 0; i < p.Count; i++) {
							     w = Convert.ToSingle(p[i]);
							    // Zero or negative prices, entries beyond savedP, sList or sData,
							    // and items whose category value is 0 are skipped.
							    if (savedP.Length > i && w > 0.0f && sList.Length > i && ((int)sData[i]["cat"]) != 0) {
								    savedP[i] = w;
							    }
						    }
						    // Recording v and nulling the key pair stop the same payload from
						    // being applied a second time; invDataUpdated tells other code that
						    // prices changed.
						    DataManager.invVersion = v;
							invKey = null;
							invKeyP = null;
						    invData = null;
						    invDataTable.Clear();
						    invDataUpdated = true;
					    }
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Current price of a catalog type; 0 for a type not in sList.
	/// </summary>
	internal static float GetP(int type)
    {
		return GetTheP(type);
    }
	
	/// <summary>
	/// Soft-currency items of category u or s are priced from how many the player owns: for types
	/// listed in the switch the base price is multiplied by (1 + amount), with amount capped at max
	/// - 1. Example: base 650, amount 2, max 5 gives 650 × 3 = 1950; amount 5 is capped to 4,
	/// giving 3250. Other types, hard items and amount 0 keep the base price.
	/// </summary>
	private static float GetTheP(int type)
	{
        if (GameManager.IntArrayContains(sList, type))
        {
            float p = (float)sData[GameManager.IndexOfInt(sList, type)]["p"];
            float sp = p;
            if ((int)sData[GameManager.IndexOfInt(sList, type)]["curr"] == Curr.soft) {
                if ((int)sData[GameManager.IndexOfInt(sList, type)]["cat"] == Scat.u || (int)sData[GameManager.IndexOfInt(sList, type)]["cat"] == Scat.s) {
                    // Requires every u or s type to also appear in DataManager.unlockList.
                    int amount = DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, type)]["amount"];
                    if (amount > 0) {                        
                        int max = DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, type)]["max"];
                        // The cap keeps the price at the step for the last level even when the
                        // player already owns the maximum.
                        if (amount >= max) {
                            amount = max - 1;
                        }
                        switch (type) {
                            case unlockTypes.zalneliaS:
                            case unlockTypes.lwLevels:
                            case unlockTypes.wLevels:
                                sp = p * (1 + amount);
                                break;
                            case unlockTypes.bear:
                            case unlockTypes.gator:
                            case unlockTypes.gorilla:
                            case unlockTypes.kanga:
                            case unlockTypes.panda:
                            case unlockTypes.ape:
                            case unlockTypes.cobra:
                            case unlockTypes.iceClaw:
                            case unlockTypes.shopShield:
                            case unlockTypes.shopChange:
                            case unlockTypes.shopTrick:
                            case unlockTypes.shopHeal:
                            case unlockTypes.shopHieu:
                            case unlockTypes.shopMel:
                            case unlockTypes.shopBcoca:
                                sp = p * (1 + amount);
                                break;
                        }
                    }
                }
            }
            // A raised soft price is rounded to a whole number; hard prices and unchanged prices
            // are returned as stored.
            if (sp > p) {
                if ((int)sData[GameManager.IndexOfInt(sList, type)]["curr"] == Curr.soft) {
					return Mathf.Round(sp);
                }
                else {
                    return sp;
                }
            }
            return p;
        }
        return 0.0f;
	}
	
	/// <summary>
	/// Returns the same reversed text CheckInv uses as its decryption key.
	/// </summary>
	internal static string Parse()
    {
        return RT(GetC());
    }
	
	private static bool CheckInvP (string k) 
    {
		if (k.Contains(RT(""))) {
			return true;
		}
		return false;
	}
	
    /// <summary>
    /// Starts a store purchase by sku name; an empty name does nothing.
    /// </summary>
    internal static void B(string item = "")
    {
        Bu(item);
    }

    /// <summary>
    /// Fixed tail piece of the text GetC assembles.
    /// </summary>
    private static string SetName()
    {
		return "Y_HERE";
    }
	
	/// <summary>
	/// Starts a store purchase for an objectTypes value; its enum name becomes the sku.
	/// </summary>
	internal static void B(int objectType)
    {
        Bu(objectType);
    }
	
    /// <summary>
    /// Opens the wait window, makes a fresh key and resets oid and both verification flags before
    /// handing sku and key to SListener.P; PC later checks the reply against this state. With no
    /// SListener instance the wait window stays open and nothing is sent.
    /// </summary>
    private static void Bu (string item = "")
    {
        if (item != string.Empty)
        {
            GuiManager.instance.ToggleSWaitWindow(true);
            key = RandomNumbers();
            lastItem = ParseType(item);
			lastItemS = item;
            oid = null;
			gotVer = false;
            gotSver = false;
            if (SListener.instance != null)
            {
                SListener.instance.P(item, key);
            }
        }
    }

    /// <summary>
    /// Same as the string version, but lastItem is the given type directly and lastItemS its
    /// objectTypes name.
    /// </summary>
    private static void Bu(int objectType)
    {
        GuiManager.instance.ToggleSWaitWindow(true);
        lastItem = objectType;
        lastItemS = ((objectTypes)objectType).ToString();
        key = RandomNumbers();
        oid = null;
		gotVer = false;
        gotSver = false;
        if (SListener.instance != null)
        {
            SListener.instance.P(lastItemS, key);
        }
    }
	
	/// <summary>
	/// Joins fixed text with SetCategory and SetName; callers reverse the result with RT before
	/// using it as a key.
	/// </summary>
	private static string GetC()
	{
		return "YO" + SetCategory() +  "KE" + SetName();
	}
	
	/// <summary>
	/// Buys a catalog item with acorns: the cost from GetP, or 0 when p is false, must not exceed
	/// DataManager.acornAmount and is added to DataManager.acornAS, then the item is credited by
	/// category. With too few acorns only the confirm window opens and nothing changes; types not
	/// in sList are ignored.
	/// </summary>
	internal static void Ba(int objectKind, int objectType, ButtonController sItem = null, bool p = true)
	{ 	
        if (GameManager.IntArrayContains(sList, objectType)) {
            float cost = GetP(objectType);
            if (!p) {
                cost = 0.0f;
            }
		    if (DataManager.acornAmount >= cost)
		    {
                int typeIndex = 0;
                int objIndex = 0;
			    DataManager.acornAS += Convert.ToInt32(cost);
                objIndex = GameManager.IndexOfInt(sList, objectType);
                if (sData.Length > objIndex && sData[objIndex] != null)
                {
                    int objCategory = ((int)sData[objIndex]["cat"]);
                    int objAmount = ((int)sData[objIndex]["amount"]);
                    // Leaf packs add their amount field (400 for the first pack, not the 250 in
                    // its title), then refresh the leaf display.
                    if (objCategory == Scat.l) //leaf
                    {
                        DataManager.leafAmountBuy += objAmount;
                        DataManager.instance.UpdateLeafAmount();
                    }
                    else if (objCategory == Scat.i) //powerup
                    {
                        // Power-ups found in inventoryList add amount to both the owned count and
                        // the buy count; with objectKind zalneliaItem and a button, that button's
                        // count is refreshed too.
                        if (GameManager.IntArrayContains(DataManager.inventoryList, objectType)) {
                            typeIndex = GameManager.IndexOfInt(DataManager.inventoryList, objectType);
                            if (DataManager.inventoryData.Length > typeIndex && DataManager.inventoryData[typeIndex] != null) {
                                DataManager.inventoryData[typeIndex]["amount"] = DataManager.inventoryData[typeIndex]["amount"] + objAmount;
                                DataManager.inventoryData[typeIndex]["buy"] = DataManager.inventoryData[typeIndex]["buy"] + objAmount;
                                if (objectKind == itemTypes.zalneliaItem && sItem != null) {
                                    sItem.powerUpAmount = DataManager.inventoryData[typeIndex]["amount"];
                                    sItem.TogglePowerUp();
                                }
                            }
                        }
                    }
                    else if (objCategory == Scat.u || objCategory == Scat.s) //upgrade && special
                    {
                        // sUpgrade items go through specialUnlockList; only endless has an effect,
                        // setting its level to 1 and moving the map button to layer 25.
                        if (objectKind == itemTypes.sUpgrade)
                        {
                            if (GameManager.IntArrayContains(DataManager.specialUnlockList, objectType)) {
                                typeIndex = GameManager.IndexOfInt(DataManager.specialUnlockList, objectType);
                                if (DataManager.specialUnlockDataList.Length > typeIndex && DataManager.specialUnlockDataList[typeIndex] != null) {
                                    switch (objectType)
                                    {
                                        case specialUnlockTypes.endless:
                                            DataManager.specialUnlockDataList[typeIndex]["lv"] = 1;
                                            if (PrefabManager.instance.mapEndlessButton != null) {
                                                GameManager.SetLayer(PrefabManager.instance.mapEndlessButton.transform, 25);
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                        else if (objectKind == itemTypes.fUpgrade)
                        {
                            // Adds objAmount, clamped to 1..max, to the owned amount and counts
                            // one more buy; every catalog upgrade has amount 1, so each buy adds
                            // 1.
                            typeIndex = GameManager.IndexOfInt(DataManager.unlockList, objectType);
                            if (DataManager.unlockDataList.Length > typeIndex && DataManager.unlockDataList[typeIndex] != null)
                            {
                                DataManager.unlockDataList[typeIndex]["amount"] += Mathf.Clamp(objAmount, 1, DataManager.unlockDataList[typeIndex]["max"]);
                                DataManager.unlockDataList[typeIndex]["buy"]++;
                                // Refreshes only the scene-specific UI that shows this upgrade;
                                // chestUnlock needs no refresh.
                                switch (objectType)
                                {
                                    case unlockTypes.lwUpgrades:
                                        GuiManager.instance.ToggleUpgradeDetails(0, unlockTypes.lwUpgrades, true);
                                        break;
                                    case unlockTypes.zalneliaS:
                                        if (GameManager.instance.gameScene == gameScenes.selectMenu) {
                                            GuiManager.instance.UpdateUnitSlotAmount();
                                        }
                                        break;
                                    case unlockTypes.actionS:
                                        if (GameManager.instance.gameScene == gameScenes.selectMenu) {
                                            GuiManager.instance.UpdateActionSlotAmount();
                                        }
                                        break;
                                    case unlockTypes.lwLevels:
                                        if (GameManager.instance.gameScene == gameScenes.mapMenu) {
                                            MapManager.instance.CreateLevelUnlockButtons(mapTypes.normal);
                                            MapManager.instance.CreateLevelConnections(mapTypes.normal);
                                        }
                                        break;
                                    case unlockTypes.wLevels:
                                        if (GameManager.instance.gameScene == gameScenes.mapMenu) {
                                            MapManager.instance.CreateLevelUnlockButtons(mapTypes.winter);
                                            MapManager.instance.CreateLevelConnections(mapTypes.winter);
                                        }
                                        break;
                                    case unlockTypes.unlockLevel:
                                        if (GameManager.instance.gameScene == gameScenes.mapMenu) {
                                            MapManager.instance.SetNewLevelUnlock();
                                        }
                                        break;
                                    case unlockTypes.chestUnlock:
                                        break;
                                }
                                // The upgrade window is refreshed in preference to the gallery
                                // when both flags are set.
                                if (GuiManager.instance.upgradeWindowOpen)
                                {
                                    GuiManager.instance.UpgradeUpdate(0, objectType);
                                }
                                else if (GuiManager.instance.galleryWindowOpen) {
                                    GalleryManager.instance.Unlock();
                                }
                            }
                        }
                    }
                    if (sItem != null)
                    {
                        GuiManager.instance.sItemActiveCheck(sItem);
                        GuiManager.instance.SetSItemText(sItem);
                        GuiManager.instance.sItemAmountCheck(sItem);
                    }
                    // Tracked for each credited item, with its category.
                    TrackManager.Track(trackEventNames.aBuy, objectType, objCategory);
                }
			    // Saving after all counters changed stores the spent acorns and the credited item
			    // together.
			    AchieveManager.CheckAStatus(achieveTypes.buyPowerUp);
                AchieveManager.CheckAStatus(achieveTypes.buyUpgrades);
                DataManager.instance.UpdateAcornAmount(true);
                DataManager.instance.SaveData();
			    AudioManager.instance.PlayCollection(audioTypes.confirmDing);
	        }
		    else
		    {
                // Too few acorns: opens the confirm window with nothing spent.
                GuiManager.instance.ToggleSConfirmWindow(true, null, objectKind, objectType, 0f);
		    }
        }
	}
	
    /// <summary>
    /// Called when the store reports a purchase awaiting verification: marks gotVer and lets the
    /// GUI show the order in its wait text.
    /// </summary>
    internal static void PComp(string orderId, string sku, string devp)
    {
		gotVer = true;
        if (GuiManager.instance != null)
        {
            GuiManager.instance.sUpdateWaitText();
            GuiManager.instance.SpCWait(orderId, sku, devp);
        }
    }
    /// <summary>
    /// Credits a completed store order. It needs sku to equal lastItemS, devp to equal key and
    /// orderId to differ from oid, each check skipped while the stored value is null, and the type
    /// parsed from sku must be in sList. Example: after a purchase stored key 1234567890, a reply
    /// with that devp and a new orderId passes; a second reply with the same orderId is refused.
    /// </summary>
    internal static void PC(string orderId, string sku, string devp)
    {
        int sType = -1;
        bool v = false;
        if (lastItemS == null || sku == lastItemS) {
            if (key == null || devp == key) {
                if (oid == null || orderId != oid) {
                    // Clearing key and storing orderId before crediting makes a repeated call for
                    // this order fail the oid test.
                    key = null;
	                keyP = null;
                    oid = orderId;
                    sType = ParseType(sku);
                    if (sType >= 0)
                    {
                        for (int j = 0; j < sList.Length; j++)
                        {
                            if (sList[j] == sType)
                            {
                                v = true;
                                break;
                            }
                        }
	                    if (v) {
		                    GuiManager.instance.ToggleSWaitWindow(false);
		                    // For item-category purchases only type 73 is credited here: its
		                    // amount is added to every inventory entry, then all shop buttons and
		                    // achievements refresh.
		                    if ((int)sData[GameManager.IndexOfInt(sList, sType)]["cat"] == Scat.i) {
			                    if (sType == 73) {
				                    for (int i = 0; i < DataManager.inventoryData.Length; i++) {
					                    DataManager.inventoryData[i]["amount"] = DataManager.inventoryData[i]["amount"] + (int)sData[GameManager.IndexOfInt(sList, sType)]["amount"];
					                    DataManager.inventoryData[i]["buy"] = DataManager.inventoryData[i]["buy"] + (int)sData[GameManager.IndexOfInt(sList, sType)]["amount"];
				                    }
				                    foreach (var sItem in GuiManager.instance.sItemList) {
					                    GuiManager.instance.sItemAmountCheck(sItem);
				                    }
					                AchieveManager.CheckAStatus(achieveTypes.buyPowerUp);
					                AchieveManager.CheckAStatus(achieveTypes.buyUpgrades);
			                    }
		                    }
		                    else if ((int)sData[GameManager.IndexOfInt(sList, sType)]["cat"] == Scat.a) {
			                    DataManager.acornAB += (int)sData[GameManager.IndexOfInt(sList, sType)]["amount"];
			                    DataManager.instance.UpdateAcornAmount(true);
		                    }
		                    // The credit is saved before SListener.Consume is called for the
		                    // order.
		                    DataManager.instance.SaveData();
		                    if (SListener.instance != null)
		                    {
                                SListener.instance.Consume(orderId);
			                }
			                AudioManager.instance.PlayCollection(audioTypes.confirmDing);
                            TrackManager.Track(trackEventNames.sBuy, 0, sType);
                            if (SListener.instance != null) {
                                SListener.instance.Tp(sku);
                            }
			                return;
	                    }
                    }
                }
            }
        }
	    // Every rejected reply ends here; it is reported as failed only while a shop window is
	    // open, otherwise it is dropped without a message.
	    if (GuiManager.instance.sWindowOpen || (GuiManager.instance.shopAcornWindow != null && GuiManager.instance.shopAcornWindow.windowOpen)) {
		    PFailed(sku);
	    }
    }
	
	/// <summary>
	/// Prefix plus the GetAmount number; another piece of the GetC text.
	/// </summary>
	private static string SetCategory()
    {
		return "UR_" + GetAmount();
    }
	
	/// <summary>
	/// Ends a failed purchase: clears SListener's processing flag, hides the wait window and shows
	/// the failure window; sVer selects the verification-failure variant and its tracking event.
	/// </summary>
	internal static void PFailed (string item, bool sVer = false)
	{
        if (SListener.instance != null)
        {
            SListener.instance.processingPurchase = false;
        }
        GuiManager.instance.ToggleSWaitWindow(false);
        if (sVer == false)
        {
            GuiManager.instance.ToggleSFailedWindow(true, item, false);
            TrackManager.Track(trackEventNames.sBuyFailed, unlockTypes.candy, ParseType(item));
        }
        else
        {
            GuiManager.instance.ToggleSFailedWindow(true, item, true);
            TrackManager.Track(trackEventNames.sBuyVerFailed, unlockTypes.candy, ParseType(item));
        }
    }
    /// <summary>
    /// Ends a cancelled purchase without a failure window; key, lastItemS and oid stay as they
    /// were.
    /// </summary>
    internal static void PCancelled ()
    {
        if (SListener.instance != null)
        {
            SListener.instance.processingPurchase = false;
        }
        GuiManager.instance.ToggleSWaitWindow(false);
    }

    /// <summary>
    /// Returns the first run of digits in text, e.g. "pack85x" gives 85, or -1 when there is none;
    /// a run too long for an int makes Int32.Parse throw.
    /// </summary>
    private static int extractNum(string text)
    {
        var match = Regex.Match(text, @"(\d+)");
        if (match.Success) return Int32.Parse(match.Groups[1].Value);
        return -1;
    }
	
	private static int SetAmount()
    {
        return 15227;
    }
	
	/// <summary>
	/// Maps an objectTypes name to its int value; any parse failure, including null or an unknown
	/// name, gives -1. Enum.Parse also accepts numeric text, so "85" yields 85 even without a
	/// matching name.
	/// </summary>
	internal static int ParseType (string text)
	{
		int sType = -1;
		try {
			sType = (int)Enum.Parse(typeof(objectTypes), text);
		}
        catch(Exception) {
		}
		return sType;
	}

    internal static string GetInvData()
    {
        return InvString();
    }

	/// <summary>
	/// Makes a fresh 12-character secret and 16-character key, encrypts the secret with that key
	/// and returns a request string carrying the build version, the ciphertext and the current
	/// inventory version, or empty if encryption failed. Each call replaces the pair, so only the
	/// answer to the latest request can pass CheckInvKey.
	/// </summary>
	private static string InvString()
    {
		invKey = RandomString(12);
		invKeyP = RandomString(16);
		string txt = Enc(invKey, invKeyP);
		if (txt != null && txt.Length > 0) {
			return "https://www.game-data.example/data/inv.php?bv=" + DataManager.version + "&p=" + txt + "&iv=" + DataManager.invVersion;
		}
        return string.Empty;
    }
	
	/// <summary>
	/// True only when text decrypts with stringKeyP to exactly stringKey; any null argument gives
	/// false.
	/// </summary>
	private static bool CheckKey(string text, string stringKey, string stringKeyP)
	{
		if (text != null && stringKey != null && stringKeyP != null && Dec(text, stringKeyP) == stringKey) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Like CheckKey, but first drops the last 14 characters of text and reverses the rest before
	/// decrypting; empty arguments also give false. text must be at least 14 characters long, since
	/// a shorter one makes Substring throw.
	/// </summary>
	private static bool CheckInvKey(string text, string stringKey, string stringKeyP)
	{
		if (text != null && text.Length > 0 && stringKey != null && stringKey.Length > 0 && stringKeyP != null && stringKeyP.Length > 0 && Dec(RT(text.Substring(0, text.Length - 14)), stringKeyP) == stringKey) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Wraps EncR so any failure, such as a key that is not 16, 24 or 32 bytes, yields an empty
	/// string.
	/// </summary>
	internal static string Enc(string plainText, string key)
	{
		string cipherText = string.Empty;
		try {
			cipherText = EncR(plainText, key);
		}
        catch(Exception) {
		}
		return cipherText;
	}

	/// <summary>
	/// Wraps DecR so bad base64, input shorter than 16 characters or a padding error yields an
	/// empty string instead of an exception.
	/// </summary>
	internal static string Dec(string plainText, string key)
	{
		string txt = string.Empty;
		try {
			txt = DecR(plainText, key);
		}
        catch(Exception) {
		}
		return txt;
	}

    /// <summary>
    /// AES with AesManaged defaults (CBC, PKCS7 padding); the key is the UTF-8 bytes of keyString,
    /// so a 16-character key gives AES-128. The IV is 16 random characters from RandomString, and
    /// the output is that IV text followed by the base64 ciphertext.
    /// </summary>
    private static string EncR(string plainText, string keyString)
    {
		string cipherText = null;
		byte[] key = Encoding.UTF8.GetBytes(keyString);
		byte[] iv = Encoding.UTF8.GetBytes(RandomString(16));
		
        using (var rijAlg = new AesManaged())
        {
			rijAlg.BlockSize = 128;
            rijAlg.Key = key;
            rijAlg.IV = iv;			

            using (var msEncrypt = new MemoryStream())
            {
                using (var csEncrypt = new CryptoStream(msEncrypt, rijAlg.CreateEncryptor(), CryptoStreamMode.Write)) {
                    using (var swEncrypt = new StreamWriter(csEncrypt)) {
                        swEncrypt.Write(plainText);
						swEncrypt.Flush();
                    }
                    // The writer has been disposed by this point, which closes the CryptoStream
                    // and writes the final padded block; reading msEncrypt earlier would lose that
                    // block.
                    cipherText = Encoding.UTF8.GetString(iv, 0, iv.Length) + Convert.ToBase64String(msEncrypt.ToArray()).Replace(" ", "+");
                }
            }
        }

        return cipherText;
    }

    /// <summary>
    /// Reverses EncR: the first 16 characters are the IV and the rest is base64 ciphertext; spaces
    /// become '+' again, since '+' can turn into a space when text passes through a URL query.
    /// </summary>
    private static string DecR(string cipherText, string keyString)
    {
        string plainText = null;
        byte[] cipher = Convert.FromBase64String(cipherText.Substring(16).Replace(" ", "+"));
        byte[] iv = Encoding.UTF8.GetBytes(cipherText.Substring(0, 16));
        byte[] key = Encoding.UTF8.GetBytes(keyString);

        using (var rijAlg = new AesManaged())
        {
			rijAlg.BlockSize = 128;
            rijAlg.Key = key;
            rijAlg.IV = iv;
            using (var msDecrypt = new MemoryStream(cipher))
            {
                using (var csDecrypt = new CryptoStream(msDecrypt, rijAlg.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    using (var srDecrypt = new StreamReader(csDecrypt))
                    {
                        plainText = srDecrypt.ReadToEnd();
                    }
                }
            }
        }

        return plainText;
    }

    /// <summary>
    /// Builds length characters from digits and lowercase letters, each picked by a cryptographic
    /// random 32-bit value mod 36, e.g. 40 gives index 4, the character '5'.
    /// </summary>
    internal static string RandomString(int length)
    {
        const string chars = "1234567890abcdefghijklmnopqrstuvwxyz";
        StringBuilder builder = new StringBuilder(length);
        using (var rng = new RNGCryptoServiceProvider())
        {
            byte[] buffer = new byte[4];
            for (int i = 0; i < length; i++)
            {
                rng.GetBytes(buffer);
                builder.Append(chars[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length)]);
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Reverses the characters of input, e.g. "abc" becomes "cba"; null input throws.
    /// </summary>
    internal static string RT(string input)
    {
        char[] charArray = input.ToCharArray();
        Array.Reverse(charArray);
        return new string(charArray);
    }

    /// <summary>
    /// Two five-digit halves from the two 32-bit words of 8 random bytes: 10000 + x mod 89999 lies
    /// in 10000..99998, so the result is always 10 digits; e.g. x = 90000 gives 10001.
    /// </summary>
    internal static string RandomNumbers()
    {
        byte[] buffer = new byte[8];
        using (var rng = new RNGCryptoServiceProvider())
        {
            rng.GetBytes(buffer);
        }
        string strRandom = "";
        strRandom = (10000 + BitConverter.ToUInt32(buffer, 0) % 89999).ToString() + (10000 + BitConverter.ToUInt32(buffer, 4) % 89999).ToString();
        return strRandom;
    }
}
