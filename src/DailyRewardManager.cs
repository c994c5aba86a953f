/*
 * Runs a seven-step daily reward cycle of leaves and acorns. DataManager keeps the day number of
 * the last claim and the position of the next reward, and both are saved. Refresh labels each day
 * and enables the accept button only once a later day begins. Accept grants the reward, advances
 * the position and may enable the double button when a rewarded ad is ready, and DoubleReward
 * grants that same reward once more.
 */
using UnityEngine;

public class DailyRewardManager : MonoBehaviour
{
	internal static DailyRewardManager instance;

	public Transform window;
	public ButtonController[] dayItems;
	public ButtonController acceptButton, doubleButton;

	// One reward a day, in turn; DataManager.dailyRewardIndex is the next one to claim.
	static readonly objectTypes[] rewardTypes = { objectTypes.leaf, objectTypes.leaf, objectTypes.acorn, objectTypes.leaf, objectTypes.leaf, objectTypes.acorn, objectTypes.acorn };
	static readonly int[] rewardAmounts = { 20, 30, 5, 40, 50, 10, 25 };

	/// <summary>
	/// Position of the reward just claimed, or -1 when there is none to double.
	/// </summary>
	int lastIndex = -1;

	void Awake()
	{
		// A second copy destroys itself, so instance stays the first one.
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	// Days since 1970; 0 while the date is unknown, so nothing can be claimed then.
	static int Today()
	{
		return DataManager.CurrentDate() / 86400;
	}

	internal void PrepareWindow()
	{
		Refresh();
		doubleButton.DeActivateButton();
	}

	void Refresh()
	{
		bool open = Today() > DataManager.dailyRewardDate;
		for (int i = 0; i < dayItems.Length; i++)
		{
			// For i 2 the label reads "Day 3", "+5 acorns", plus "Claimed" or "Today" by position.
			dayItems[i].textMesh.text = "Day " + (i + 1) + "\n+" + rewardAmounts[i] + (rewardTypes[i] == objectTypes.acorn ? " acorns" : " leaves")
				+ (i < DataManager.dailyRewardIndex ? "\nClaimed" : i == DataManager.dailyRewardIndex && open ? "\nToday" : string.Empty);
		}
		if (open)
		{
			acceptButton.ActivateButton();
		}
		else
		{
			acceptButton.DeActivateButton();
		}
	}

	internal void ToggleWindow()
	{
		if (!GuiManager.instance.dailyWindowOpen)
		{
			GuiManager.instance.dragTransform = null;
			GuiManager.instance.SaveBackButtonProcedure();
			GuiManager.instance.backButtonProcedure = new Procedure(ToggleWindow);
			GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleWindow(window, true, true, PrefabManager.instance.aCamera));
			GuiManager.instance.dailyWindowOpen = true;
		}
		else
		{
			GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleWindow(window));
			GuiManager.instance.dailyWindowOpen = false;
		}
	}

	internal void Accept()
	{
		if (Today() <= DataManager.dailyRewardDate)
		{
			return;
		}
		lastIndex = DataManager.dailyRewardIndex;
		Give(lastIndex);
		DataManager.dailyRewardDate = Today();
		// Wraps after the seventh reward: claiming index 6 sets the next one to 0.
		DataManager.dailyRewardIndex = (lastIndex + 1) % rewardAmounts.Length;
		DataManager.instance.SaveData();
		Refresh();
		if (AdsManager.instance.IsAdsRewardReady())
		{
			doubleButton.ActivateButton();
		}
	}

	internal void DoubleReward()
	{
		if (lastIndex >= 0)
		{
			Give(lastIndex);
			DataManager.instance.SaveData();
			// Reset so one claim can be doubled only once.
			lastIndex = -1;
			doubleButton.DeActivateButton();
		}
	}

	void Give(int i)
	{
		if (rewardTypes[i] == objectTypes.acorn)
		{
			DataManager.acornAchieved += rewardAmounts[i];
			DataManager.instance.UpdateAcornAmount(true);
			TrackManager.Track(trackEventNames.resourceDailyAcorn, rewardAmounts[i]);
		}
		else
		{
			DataManager.leafAmountAchieved += rewardAmounts[i];
			DataManager.instance.UpdateLeafAmount();
			TrackManager.Track(trackEventNames.resourceDailyLeaf, rewardAmounts[i]);
		}
		AudioManager.instance.PlayCollection(audioTypes.confirmDing);
	}
}
