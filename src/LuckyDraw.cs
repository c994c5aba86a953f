/*
 * Runs a card draw: Start puts a random prize behind each card, the player picks one, every card
 * is shown and only the pick is paid. The pick can be doubled once, free when a rewarded ad is
 * ready or for acorns, and accepting credits DataManager's counters and loads the map scene.
 * CardChoose sets chosen, which DoubleReward, DoublePay and LuckyDrawAccept then use.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class LuckyDraw : MonoBehaviour
{
	internal static LuckyDraw instance;

	public ButtonController[] cards;
	public ButtonController acceptButton, doubleFreeButton, doublePayButton;

	// Prizes a card may hold; -1 is one of the consumables.
	static readonly int[] prizeTypes = { (int)objectTypes.leaf, (int)objectTypes.leaf, (int)objectTypes.leaf, (int)objectTypes.acorn, (int)objectTypes.acorn, -1 };
	/// <summary>
	/// Parallel to prizeTypes: leaves 25, 50 or 100, acorns 5 or 10, one item.
	/// </summary>
	static readonly int[] prizeAmounts = { 25, 50, 100, 5, 10, 1 };
	/// <summary>
	/// Acorns charged by DoublePay.
	/// </summary>
	const int doubleCost = 10;

	int[] cardTypes, cardAmounts;
	int chosen = -1;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void Start()
	{
		cardTypes = new int[cards.Length];
		cardAmounts = new int[cards.Length];
		for (int i = 0; i < cards.Length; i++)
		{
			// Every entry is equally likely, so a card holds leaves 3 times in 6, acorns 2 in 6
			// and one item 1 in 6, the item then picked evenly from inventoryList.
			int prize = UnityEngine.Random.Range(0, prizeTypes.Length);
			cardTypes[i] = prizeTypes[prize];
			cardAmounts[i] = prizeAmounts[prize];
			if (cardTypes[i] < 0)
			{
				cardTypes[i] = DataManager.inventoryList[UnityEngine.Random.Range(0, DataManager.inventoryList.Length)];
			}
			cards[i].textMesh.text = "?";
		}
		// Kept off until a card is picked.
		acceptButton.DeActivateButton();
		doubleFreeButton.DeActivateButton();
		doublePayButton.DeActivateButton();
		AudioManager.instance.PlayCollection(audioTypes.cardsShuffle);
	}

	string PrizeText(int i)
	{
		if (cardTypes[i] == (int)objectTypes.leaf) return "+" + cardAmounts[i] + " leaves";
		if (cardTypes[i] == (int)objectTypes.acorn) return "+" + cardAmounts[i] + " acorns";
		// Shop title without its pack size ("5 Melon Mend" -> "Melon Mend").
		return "+" + cardAmounts[i] + " " + Regex.Replace((string)SManager.sData[GameManager.IndexOfInt(SManager.sList, cardTypes[i])]["title"], @"^\d+ ", string.Empty);
	}

	// Every card is turned; only the chosen one is won.
	internal void CardChoose(ButtonController card)
	{
		chosen = Array.IndexOf(cards, card);
		for (int i = 0; i < cards.Length; i++)
		{
			cards[i].textMesh.text = PrizeText(i);
			// Every card is switched off, so only one pick is possible.
			cards[i].DeActivateButton();
		}
		AudioManager.instance.PlayCollection(audioTypes.bonus);
		acceptButton.ActivateButton();
		// The free double is offered only while a rewarded ad is ready.
		if (AdsManager.instance.IsAdsRewardReady())
		{
			doubleFreeButton.ActivateButton();
		}
		// The paid double is offered only when the player holds at least doubleCost acorns.
		if (DataManager.acornAmount >= doubleCost)
		{
			doublePayButton.ActivateButton();
		}
	}

	internal void DoubleReward()
	{
		// 50 leaves become 100; both double buttons go off, so a pick doubles at most once.
		cardAmounts[chosen] *= 2;
		cards[chosen].textMesh.text = PrizeText(chosen);
		doubleFreeButton.DeActivateButton();
		doublePayButton.DeActivateButton();
	}

	internal void DoublePay()
	{
		// Counted as spent acorns, which UpdateAcornAmount subtracts from the total.
		DataManager.acornAS += doubleCost;
		DataManager.instance.UpdateAcornAmount(true);
		DoubleReward();
	}

	// Leaving the scene saves (GameManager.LoadScene: DataManager.SPP).
	internal void LuckyDrawAccept()
	{
		int type = cardTypes[chosen], amount = cardAmounts[chosen];
		if (type == (int)objectTypes.leaf)
		{
			// Leaves go to the achieved counter and are included in the recomputed leaf total.
			DataManager.leafAmountAchieved += amount;
			DataManager.instance.UpdateLeafAmount();
			TrackManager.Track(trackEventNames.resourceLuckyDraw, amount);
		}
		else if (type == (int)objectTypes.acorn)
		{
			DataManager.acornAchieved += amount;
			DataManager.instance.UpdateAcornAmount(true);
		}
		else
		{
			// An item is added to the amount of its inventoryList slot.
			DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, type)]["amount"] += amount;
		}
		ScoreManager.instance.FacebookPostLuckyDraw(type, amount);
		acceptButton.DeActivateButton();
		doubleFreeButton.DeActivateButton();
		doublePayButton.DeActivateButton();
		AudioManager.instance.PlayCollection(audioTypes.confirmDing);
		GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MapMenu"));
	}
}
