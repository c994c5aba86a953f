/*
 * Shows a scrolling gallery window with two tabs, the animals and the lumberjacks, and a detail
 * panel. Start makes one item button per position for the longer of the two lists; ShowTab
 * activates as many as the tab needs, labels them and resets GuiManager's drag state so the row
 * scrolls from its start; ShowDetails fills the panel for the selected item. Locked animals show
 * "???" and no text, and the static text tables are built from the shop data and enum names when
 * the class is first used.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class GalleryManager : MonoBehaviour
{
	internal static GalleryManager instance;

	// One entry per DataManager.unitOrder unit: its epic ability, the text of its epic upgrade in the shop.
	internal static Dictionary<string, string>[] unitSpecialText = Array.ConvertAll(DataManager.unitOrder, id => new Dictionary<string, string>() {
		{ "effect", (string)SManager.sData[GameManager.IndexOfInt(SManager.sList, id)]["desc"] }
	});
	// One entry per DataManager.enemyList enemy: its type name in words ("jackBigAxe" -> "Jack Big Axe").
	internal static Dictionary<string, string>[] enemyText = Array.ConvertAll(DataManager.enemyList, id => new Dictionary<string, string>() {
		{ "title", GameManager.UppercaseFirst(Regex.Replace(((objectTypes)id).ToString(), "(?<!^)([A-Z])", " $1")) }
	});

	public Camera galleryCamera;
	public Transform galleryButton;
	public Transform window;
	public Transform itemContainer;
	public ButtonController galleryItem;
	public ButtonController[] tabs;
	public TextMesh detailTitle, detailText;

	/// <summary>
	/// Spacing between items in container units; also sets the drag limit.
	/// </summary>
	const float itemWidth = 2.2f;

	List<ButtonController> items = new List<ButtonController>();
	int tab;
	/// <summary>
	/// -1 while nothing is selected.
	/// </summary>
	int selected = -1;
	bool special;

	/// <summary>
	/// Not kept across scenes, unlike DataManager.
	/// </summary>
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
		// 11 animals and 18 lumberjacks give 18 items; ShowTab hides the last seven on the animal
		// tab.
		for (int i = 0; i < Mathf.Max(DataManager.unitOrder.Length, DataManager.enemyList.Length); i++)
		{
			ButtonController item = Instantiate(galleryItem, galleryItem.transform.position, Quaternion.identity);
			item.transform.parent = itemContainer;
			item.transform.localScale = Vector3.one;
			// Item 0 stands at x -6 and item 17 at -6 + 17 * 2.2 = 31.4.
			item.transform.localPosition = new Vector3(-6f + i * itemWidth, 0f, 0f);
			item.index = i;
			items.Add(item);
		}
	}

	/// <summary>
	/// Opening stores the previous back-button action and points back at this method, so back
	/// closes the window; DragS is started and stopped by name so the close can find it.
	/// </summary>
	internal void ToggleWindow()
	{
		if (!GuiManager.instance.galleryWindowOpen)
		{
			GuiManager.instance.dragTransform = null;
			GuiManager.instance.SaveBackButtonProcedure();
			GuiManager.instance.backButtonProcedure = new Procedure(ToggleWindow);
			GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleWindow(window, true, true, galleryCamera));
			GuiManager.instance.galleryWindowOpen = true;
			ShowTab();
			GuiManager.instance.StartCoroutine("DragS");
		}
		else
		{
			GuiManager.instance.StopCoroutine("DragS");
			GuiManager.instance.dragTransform = null;
			GuiManager.instance.StartCoroutine(GuiManager.instance.ToggleWindow(window));
			GuiManager.instance.galleryWindowOpen = false;
		}
	}

	// Tab 0 the animals (DataManager.unitOrder), tab 1 the lumberjacks (DataManager.enemyList).
	internal void GalleryTab(ButtonController tabButton)
	{
		// A button not in tabs gives -1, which ShowTab treats like the lumberjack tab.
		tab = Array.IndexOf(tabs, tabButton);
		selected = -1;
		ShowTab();
	}

	void ShowTab()
	{
		int n = tab == 0 ? DataManager.unitOrder.Length : DataManager.enemyList.Length;
		for (int i = 0; i < items.Count; i++)
		{
			items[i].gameObject.SetActive(i < n);
			if (i < n)
			{
				items[i].textMesh.text = tab == 0 ? UnitTitle(i) : enemyText[i]["title"];
			}
		}
		// Scroll range is the row width past the visible 12 units: 18 items give 17 * 2.2 - 12 =
		// 25.4, times the window scale; short rows give 0.
		GuiManager.instance.sDragLimitX = Mathf.Max(0f, (n - 1) * itemWidth - 12f) * window.localScale.x;
		GuiManager.instance.drag = false;
		GuiManager.instance.dragPos = Vector3.zero;
		GuiManager.instance.dragOffset = Vector3.zero;
		itemContainer.localPosition = new Vector3(0f, itemContainer.localPosition.y, itemContainer.localPosition.z);
		GuiManager.instance.sDragTransform = itemContainer;
		ShowDetails();
	}

	// Index into DataManager.unitList of the unit at gallery position i, or -1 while it is locked.
	static int UnitIndex(int i)
	{
		int index = GameManager.IndexOfInt(DataManager.unitList, DataManager.unitOrder[i]);
		// A unit counts as unlocked from lv 1; SetDefaults starts only the ape there.
		return DataManager.unitDataList[index]["lv"] > 0 ? index : -1;
	}

	static string UnitTitle(int i)
	{
		return UnitIndex(i) < 0 ? "???" : DataManager.unitUpgradeDataList[UnitIndex(i)]["title"];
	}

	internal void GalleryItem(ButtonController item)
	{
		selected = items.IndexOf(item);
		special = false;
		ShowDetails();
	}

	// Animals: switches the details between the description and the epic ability.
	internal void ToggleSpecial()
	{
		special = !special;
		ShowDetails();
	}

	void ShowDetails()
	{
		// Lumberjacks show only a title; locked animals show "???" and no text.
		detailTitle.text = selected < 0 ? string.Empty : tab == 0 ? UnitTitle(selected) : enemyText[selected]["title"];
		detailText.text = string.Empty;
		if (selected >= 0 && tab == 0 && UnitIndex(selected) >= 0)
		{
			// The epic row is found by the unit's id in unlockList; amount 1 of max 3 reads "Epic
			// level 1/3".
			Dictionary<string, int> epic = DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, DataManager.unitOrder[selected])];
			detailText.text = special
				? GameManager.UppercaseFirst(unitSpecialText[selected]["effect"]) + "\nEpic level " + epic["amount"] + "/" + epic["max"]
				: DataManager.unitUpgradeDataList[UnitIndex(selected)]["text"];
		}
	}

	// An upgrade was bought while the gallery is open.
	internal void Unlock()
	{
		// Redraws the labels and details; the selection is kept so the detail shows the new state.
		ShowTab();
	}
}
