/*
 * Records the outcome of a finished level and drives the game's window transitions. On a win,
 * VictoryUI first writes scores, leaf awards, unlocks and tutorial progress into DataManager
 * through SaveVictoryData, then fills the game-over window. On a loss, DefeatUI adds the level's
 * collected totals and shows the same window with a retry button. Windows open and close by moving
 * them or playing animations, and by switching layers, with layer 1 used as the hidden state.
 * During each transition buttonLayer is raised to 40 and lowered when it ends, while the fade and
 * loading screens animate the "_Fade" value of their shared materials. The upgrade and s-window
 * regions refill a details panel and rebuild a scrollable row of item buttons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class GuiManager : MonoBehaviour
{
	
	/// <summary>
	/// Computes the win's leaf award from the stored best before overwriting any bests, then
	/// applies unlocks and saves. The order matters: currentLevelAward must read the old "leaf" and
	/// "percent" values, and "victory" is only incremented after the replay bonus has read it.
	/// </summary>
	private void SaveVictoryData()
	{
		// Share of the level's trees still standing, kept within 20..100. For example, 10 tree
		// positions with 3 lost gives round(100 - 30) = 70, and losing all 10 gives 0, which is
		// raised to 20.
		GameManager.instance.treePercentage = Mathf.Clamp(Mathf.RoundToInt(100f - ((float)GameManager.instance.treeLostAmount / (float)Mathf.Clamp(LevelData.levelTreePos[GameManager.level].Length, 0, 100) * 100f)), 20, 100);
		
		// Award already earned on this level, worked out from the stored best kill count and tree
		// percentage. For example, leaf 40 at percent 70 gives 28.
		int currentLevelAward = Mathf.RoundToInt(DataManager.levelDataList[GameManager.level]["leaf"] * DataManager.levelDataList[GameManager.level]["percent"] * 0.01f);
		// Kill count capped at half the spawn array's length plus 20. VictoryUI reads that array
		// as rows of two, so Length / 2 is its row count; 30 rows gives a cap of 50.
		int enemiesKilled = Mathf.Clamp(GameManager.instance.enemiesKilled, 0, GameManager.instance.currentSpawnList.Length / 2 + 20);
		// This run's award on the same scale: 45 kills at 80% gives 36.
		int newLevelAward = Mathf.RoundToInt(enemiesKilled * GameManager.instance.treePercentage * 0.01f);
		
		// Level 1 is left out here because the tutorial branch below sets its "leaf" directly.
		if (enemiesKilled > DataManager.levelDataList[GameManager.level]["leaf"] && GameManager.level != 1)
		{
			DataManager.levelDataList[GameManager.level]["leaf"] = enemiesKilled;
		}
		
		// Only the gain over the previous best is paid, capped at 200. Current 28 against new 36
		// pays 8. When the new value is not higher, leafLevelAward is not touched in this method.
		if (newLevelAward > currentLevelAward)
		{
			GameManager.instance.leafLevelAward = Mathf.Clamp(newLevelAward - currentLevelAward, 0, 200);
		}
		
		GameManager.instance.leafReplayBonus = 0;
		
		// The replay bonus is based on the win count before this run's increment. The first win
		// pays none, the second pays 50% of newLevelAward and later wins pay 30%. With 36 that is
		// 18, then round(10.8) = 11.
		if (GameManager.level != 1)
		{
			if (DataManager.levelDataList[GameManager.level]["victory"] > 1)
			{
				GameManager.instance.leafReplayBonus = Mathf.RoundToInt(newLevelAward * 0.3f);
			}
			else if (DataManager.levelDataList[GameManager.level]["victory"] > 0)
			{
				GameManager.instance.leafReplayBonus = Mathf.RoundToInt(newLevelAward * 0.5f);
			}
			
			DataManager.levelDataList[GameManager.level]["bonus"] += GameManager.instance.leafReplayBonus;
		}
		
		if (GameManager.instance.treePercentage > DataManager.levelDataList[GameManager.level]["percent"])
		{
			DataManager.levelDataList[GameManager.level]["percent"] = GameManager.instance.treePercentage;
		}
		
		if (GameManager.instance.enemiesKilled > DataManager.levelDataList[GameManager.level]["killed"])
		{
			DataManager.levelDataList[GameManager.level]["killed"] = GameManager.instance.enemiesKilled;
		}
		
		// Running totals across all levels, while the "percent" and "killed" entries above keep
		// only per-level bests.
		DataManager.acornAC += GameManager.instance.acornLevelCollected;
		DataManager.enemiesKilled += GameManager.instance.enemiesKilled;
		DataManager.levelDataList[GameManager.level]["victory"]++;
		
		if (GameManager.instance.foodAmount > DataManager.foodAmountSaved)
		{
			DataManager.foodAmountSaved = GameManager.instance.foodAmount;
		}
		
		// Winning level 16 sets the endless special unlock to level 1. That happens only if its
		// index is inside the list and the entry exists.
		if (GameManager.level == 16)
		{
			int index = GameManager.IndexOfInt(DataManager.specialUnlockList, specialUnlockTypes.endless);
			
			if (DataManager.specialUnlockDataList.Length > index && DataManager.specialUnlockDataList[index] != null)
			{
				DataManager.specialUnlockDataList[index]["lv"] = 1;
			}
		}
		
		// On level 1, tutorialLevel picks the step. Step 0 on an unfinished level raises the
		// stored "leaf" to at least 3, sets the ape unit to level 1 unless it is already 2 or
		// higher, and shows the unlock. Step 1 raises "leaf" to at least 6 and reports the
		// tutorial as finished.
		if (GameManager.level == 1)
		{
			switch (DataManager.tutorialLevel)
			{
				case 0:
					if (DataManager.levelDataList[GameManager.level]["status"] == 0)
					{
						if (DataManager.levelDataList[GameManager.level]["leaf"] < 3)
						{
							GameManager.instance.leafLevelAward = 3;
							DataManager.levelDataList[GameManager.level]["leaf"] = 3;
						}
						else
							GameManager.instance.leafLevelAward = 0;
						
						if (DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int)objectTypes.ape)]["lv"] < 2)
							DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, (int)objectTypes.ape)]["lv"] = 1;
						
						showUnlock = true;
					}
					else
						showUnlock = false;
				break;
				case 1:
					if (DataManager.levelDataList[GameManager.level]["status"] == 0)
					{
						if (DataManager.levelDataList[GameManager.level]["leaf"] < 6)
						{
							GameManager.instance.leafLevelAward = 3;
							DataManager.levelDataList[GameManager.level]["leaf"] = 6;
						}
						else
							GameManager.instance.leafLevelAward = 0;
						
						// The map tutorial is turned on only for a player who has not finished
						// level 2 and has no acorns bought or spent and no leaves spent.
						if (DataManager.levelDataList[2]["status"] == 0 && DataManager.acornAB == 0 && DataManager.acornAS == 0 && DataManager.leafAmountSpent == 0)
							DataManager.mapTutorial = 2;
						
						TrackManager.Track(trackEventNames.tutorialFinish);
					}
					
					showUnlock = false;
				break;
			}
			
			// Steps the tutorial forward and stops at 2: 0 becomes 1, 1 becomes 2, and 2 stays 2,
			// because the clamp's upper bound is 2.
			DataManager.tutorialLevel = Mathf.Clamp(DataManager.tutorialLevel + 1, DataManager.tutorialLevel, 2);
		}
		else if (GameManager.factoryLevels.Contains(GameManager.level) && DataManager.levelDataList[GameManager.level]["status"] == 0)
		{
			showUnlock = true;
			
			if (DataManager.levelDataList[GameManager.level]["unlockKind"] == 12 && GameManager.IntArrayContains(DataManager.inventoryList, DataManager.levelDataList[GameManager.level]["unlockType"]))
			{
				DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, DataManager.levelDataList[GameManager.level]["unlockType"])]["amount"] += 3;
			}
		}
		else if (DataManager.levelDataList[GameManager.level]["unlockType"] >= 0)
		{
			if (DataManager.levelDataList[GameManager.level]["unlockKind"] == 0)
			{
				if (DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, DataManager.levelDataList[GameManager.level]["unlockType"])]["lv"] == 0)
				{
					DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, DataManager.levelDataList[GameManager.level]["unlockType"])]["lv"] = 1;
					showUnlock = true;
				}
			}
			else if (DataManager.levelDataList[GameManager.level]["unlockKind"] == 8)
			{
				if (DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, DataManager.levelDataList[GameManager.level]["unlockType"])]["lv"] == 0)
				{
					DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, DataManager.levelDataList[GameManager.level]["unlockType"])]["lv"] = 1;
					showUnlock = true;
				}
			}
			else if (DataManager.levelDataList[GameManager.level]["unlockKind"] == 11)
			{
				if (DataManager.specialUnlockDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, DataManager.levelDataList[GameManager.level]["unlockType"])]["lv"] == 0)
				{
					DataManager.specialUnlockDataList[GameManager.IndexOfInt(DataManager.specialUnlockList, DataManager.levelDataList[GameManager.level]["unlockType"])]["lv"] = 1;
					showUnlock = true;
				}
			}
			else if (DataManager.levelDataList[GameManager.level]["unlockKind"] == 12)
			{
				if (DataManager.levelDataList[GameManager.level]["status"] == 0 && GameManager.IntArrayContains(DataManager.inventoryList, DataManager.levelDataList[GameManager.level]["unlockType"]))
				{
					DataManager.inventoryData[GameManager.IndexOfInt(DataManager.inventoryList, DataManager.levelDataList[GameManager.level]["unlockType"])]["amount"]++;
					showUnlock = true;
				}
			}
		}
		
		// Level 1 opens the next maps only once tutorialLevel is above 1. Its first win moves
		// tutorialLevel from 0 to 1 and leaves "status" at 0, so that step 1 can still run on the
		// second win.
		if (GameManager.level != 1 || (GameManager.level == 1 && DataManager.tutorialLevel > 1))
		{
			// Make the next maps available
			if (DataManager.levelDataList[GameManager.level]["status"] == 0)
			{
				// Stamped before "status" is set to 1, so the child levels get their unlock date
				// only on the first win.
				SetLevelUnlockDate(GameManager.level);
				
				DataManager.levelDataList[GameManager.level]["status"] = 1;
			}
		}
		
		// Saves everything changed above in one step, including the tutorial and unlock changes.
		DataManager.instance.SaveData();
	}
	
	/// <summary>
	/// Gives each level that follows the won one its first-unlock date, and never overwrites a date
	/// already set. The branch test reads GameManager.level, which is the value passed in here.
	/// Levels past the main path are shifted into the winter path: with 20 main entries, level 23
	/// uses winter entry 3. Child indices outside levelDataList are skipped.
	/// </summary>
	private void SetLevelUnlockDate(int level)
	{
		// Get the level's child
		if (GameManager.level < MapManager.levelPath.Length)
		{
			for (int i = 0; i < MapManager.levelPath[level].Length; i++)
			{
				if (DataManager.levelDataList.Length > MapManager.levelPath[level][i] &&
				    DataManager.levelDataList[MapManager.levelPath[level][i]]["levelUnlockDate"] == 0)
				{
					DataManager.levelDataList[MapManager.levelPath[level][i]]["levelUnlockDate"] = DataManager.CurrentDate(); 
				}
			}
		}
		else
		{
			level -= MapManager.levelPath.Length;
			
			if (MapManager.levelWinterPath.Length > level)
			{
				for (int i = 0; i < MapManager.levelWinterPath[level].Length; i++)
				{
					if (DataManager.levelDataList.Length > MapManager.levelWinterPath[level][i] &&
					    DataManager.levelDataList[MapManager.levelWinterPath[level][i]]["levelUnlockDate"] == 0)
					{
						DataManager.levelDataList[MapManager.levelWinterPath[level][i]]["levelUnlockDate"] = DataManager.CurrentDate();
					}
				}
			}
		}
	}
	
	internal void CreateUnlockWindow()
	{
		// Creates a fresh copy at the prefab's own position. Each path looked up below must exist
		// in the prefab, because GetComponent is called on the result without a null check.
		unlockWindow = Instantiate(PrefabManager.instance.unlockWindow, PrefabManager.instance.unlockWindow.position, Quaternion.identity);
		
		Transform title = unlockWindow.Find("Title");
		
		Transform textTitle = unlockWindow.Find("TextTitle");
		Transform text = unlockWindow.Find("Text");
		
		Transform detailsTextTitle = unlockWindow.Find("Details/TextTitle");
		Transform detailsText = unlockWindow.Find("Details/Text");
		
		Transform detailsSpecialTextTitle = unlockWindow.Find("Details/Epic details/SpecialTitle");
		Transform detailsSpecialText = unlockWindow.Find("Details/Epic details/SpecialText");
		
		Transform statsLevelText = unlockWindow.Find("Details/Stats/LevelText");
		Transform statsHP = unlockWindow.Find("Details/Stats/Hp");
		Transform statsDmg = unlockWindow.Find("Details/Stats/Dmg");
		
		Transform portraitContainer = unlockWindow.Find("Details/PortraitContainer");
		
		TextMesh titleTxt = title.GetComponent<TextMesh>();
		TextMesh textTitleTxt = textTitle.GetComponent<TextMesh>();
		TextMesh textTxt = text.GetComponent<TextMesh>();
		TextMesh detailTitleTxt = detailsTextTitle.GetComponent<TextMesh>();
		TextMesh detailTxt = detailsText.GetComponent<TextMesh>();
		
		TextMesh detailSpecialTitleTxt = detailsSpecialTextTitle.GetComponent<TextMesh>();
		TextMesh detailSpecialTxt = detailsSpecialText.GetComponent<TextMesh>();
		
		TextMesh statsLevelTxt = statsLevelText.GetComponent<TextMesh>();
		TextMesh statsHPTxt = statsHP.GetComponent<TextMesh>();
		TextMesh statsDmgTxt = statsDmg.GetComponent<TextMesh>();
		
		// Language support
		if (DataManager.language != languages.en)
		{
			// All non-English languages take translated labels. Chinese also gets a number font
			// for the level value, smaller text and small position nudges.
			detailSpecialTitleTxt.text = TextManager.GetText("epic ability");
			statsLevelTxt.text = TextManager.GetText("level");
			
			if (DataManager.language == languages.cn)
			{
				Transform statsLevel = unlockWindow.Find("Details/Stats/Level");
				if (statsLevel != null)
				{
					TextMesh statsLevelNumberTxt = statsLevel.GetComponent<TextMesh>();
					
					if (statsLevelNumberTxt != null && PrefabManager.instance.fontNumber != null && PrefabManager.instance.helsinkiWhite != null)
					{
						statsLevelNumberTxt.font = PrefabManager.instance.fontNumber.font;
						statsLevelNumberTxt.GetComponent<Renderer>().sharedMaterial = PrefabManager.instance.helsinkiWhite;
						statsLevelNumberTxt.transform.position = new Vector3(statsLevelNumberTxt.transform.position.x - 0.3f, statsLevelNumberTxt.transform.position.y, statsLevelNumberTxt.transform.position.z);
						statsLevelNumberTxt.characterSize = 0.1f;
					}
				}
				
				titleTxt.characterSize = 0.18f;
				detailTitleTxt.characterSize = 0.13f;
				detailTxt.characterSize = 0.13f;
				detailTxt.lineSpacing = 0.8f;
				
				detailTxt.transform.position = new Vector3(
					detailTxt.transform.position.x,
					detailTxt.transform.position.y + 0.04f,
					detailTxt.transform.position.z);
				
				detailSpecialTitleTxt.characterSize = 0.13f;
				detailSpecialTitleTxt.lineSpacing = 0.8f;
				
				detailsSpecialTextTitle.transform.position = new Vector3(
					detailsSpecialTextTitle.transform.position.x,
					detailsSpecialTextTitle.transform.position.y - 0.37f,
					detailsSpecialTextTitle.transform.position.z);
				
				detailSpecialTxt.characterSize = 0.13f;
				detailSpecialTxt.lineSpacing = 0.8f;
				
				detailsSpecialText.transform.position = new Vector3(
					detailsSpecialText.transform.position.x,
					detailsSpecialText.transform.position.y + 0.09f,
					detailsSpecialText.transform.position.z);
				
				statsLevelTxt.characterSize = 0.135f;
				statsHPTxt.characterSize = 0.12f;
				statsDmgTxt.characterSize = 0.12f;
			}
		}
		
		// Title color
		MaterialPropertyBlock mpb = new MaterialPropertyBlock();
		// A single property block is reused here, and its _Color is set again before it is handed
		// to each renderer.
		mpb.SetColor("_Color", colorBrown);
		title.GetComponent<Renderer>().SetPropertyBlock(mpb);
		
		// Stats level color
		mpb.SetColor("_Color", colorMilk);
		statsLevelText.GetComponent<Renderer>().SetPropertyBlock(mpb);
		
		// Create portrait
		CreateUpgradePortrait(DataManager.levelDataList[GameManager.level]["unlockKind"], DataManager.levelDataList[GameManager.level]["unlockType"], portraitContainer, 0);
		
		// Scale the Unlock window in case the player is using a non 3:2 ratio
		if (GuiSize.cameraHOffset != 0 || GuiSize.cameraVOffset != 0)
		{
			// When either camera offset is non-zero, the window is scaled up from a base of 0.98.
			// If the horizontal offset is larger, the vertical offset sets the scale: at 1.5 it is
			// 1 + 0.98 - 7.5 / 9, about 1.147.
			if (GuiSize.cameraHOffset > GuiSize.cameraVOffset)
				unlockWindow.localScale = new Vector3(1 + (0.98f - (7.5f / (7.5f + GuiSize.cameraVOffset))), 1 + (0.98f - (7.5f / (7.5f + GuiSize.cameraVOffset))), 1);
			else
				unlockWindow.localScale = new Vector3(1 + (0.98f - (5 / (5 + GuiSize.cameraHOffset))), 1 + (0.98f - (5 / (5 + GuiSize.cameraHOffset))), 1);
		}
		
		// It is the scaled width of the unlock window in case the player is using a non 3:2 ratio
		float textWidth = (7.1f) * unlockWindow.localScale.x;
		
		// These start empty and are filled only by the unit and action cases.
		Dictionary<string, int> dict = new Dictionary<string, int>();
		Dictionary<string, string> upgradeText = new Dictionary<string, string>();
		
		int unlockType = DataManager.levelDataList[GameManager.level]["unlockType"];
		
		switch (DataManager.levelDataList[GameManager.level]["unlockKind"])
		{
			case 0: // unit
				dict = DataManager.unitDataList[GameManager.IndexOfInt(DataManager.unitList, unlockType)];
				upgradeText = DataManager.unitUpgradeDataList[GameManager.IndexOfInt(DataManager.unitList, unlockType)];
				
				titleTxt.text = TextManager.GetText("new animal");

				// The head mesh is looked up by the unit's enum name with its first letter
				// uppercased. If it is found, it is moved to layer 25, and if not, no head is
				// shown.
				Transform headMesh = unlockWindow.Find("HeadPortraits/UIHead" + GameManager.UppercaseFirst(((objectTypes)unlockType).ToString()) + "Mesh");
				if (headMesh != null)
				{
					headMesh.gameObject.layer = 25;
				}
				
				mpb.SetColor("_Color", colorUnitLight);
				detailsTextTitle.GetComponent<Renderer>().SetPropertyBlock(mpb);
				
				mpb.SetColor("_Color", colorEpicLight);
				detailsSpecialTextTitle.GetComponent<Renderer>().SetPropertyBlock(mpb);
				
				// The epic ability text comes from the gallery table, found by the unit's position
				// in unitOrder rather than in unitList.
				WrapText(detailSpecialTxt, GameManager.UppercaseFirst(GalleryManager.unitSpecialText[GameManager.IndexOfInt(DataManager.unitOrder, unlockType)]["effect"]), textWidth);
			break;
			case 8: // action
				dict = DataManager.actionDataList[GameManager.IndexOfInt(DataManager.actionList, unlockType)];
				upgradeText = DataManager.actionUpgradeDataList[GameManager.IndexOfInt(DataManager.actionList, unlockType)];
				
				titleTxt.text = TextManager.GetText("new skill");
				
				// Actions share one tooltip head. This Find has no null check, unlike the unit
				// case.
				unlockWindow.Find("HeadPortraits/UITooltipHeadMesh").gameObject.layer = 25;
				
				// Colors
				mpb.SetColor("_Color", colorActionLight);
				detailsTextTitle.GetComponent<Renderer>().SetPropertyBlock(mpb);
				
				// Hide epic special
				GameManager.SetLayer(detailsSpecialTextTitle.parent, 1);
			break;
		}
		
		// Only unit and action unlocks fill dict and upgradeText. Any other kind leaves them empty, and
		// these key lookups would throw.
		textTitleTxt.text = upgradeText["unlockTitle"];
		
		// The body text wraps two units narrower than the detail text.
		WrapText(textTxt, upgradeText["unlockText"], textWidth - 2);
		detailTitleTxt.text = upgradeText["title"];
		
		WrapText(detailTxt, upgradeText["text"], textWidth);
		
		// Stats are shown at four times their stored value, so hp 12 reads "48". A zero becomes
		// "-" below.
		statsHPTxt.text = "" + dict["hp"] * 4;
		statsDmgTxt.text = "" + dict["dmg"] * 4;
		
		// If stat value is 0, display "-"
		if (statsHPTxt.text == "0")
			statsHPTxt.text = "-";
		if (statsDmgTxt.text == "0")
			statsDmgTxt.text = "-";
	}
	
	/// <summary>
	/// Shows only when asked to and the screen is hidden on layer 1. Any other call fades it out,
	/// so passing true while the screen is visible hides it, which ToggleSmallWindow's hide path
	/// relies on. The change goes to sharedMaterial, so every renderer that uses that material
	/// fades with it.
	/// </summary>
	internal IEnumerator ToggleFadeScreen(bool state = true)
	{
		if (state && PrefabManager.instance.fadeScreen.gameObject.layer == 1)
		{
			// Show fade screen
			PrefabManager.instance.fadeScreen.sharedMaterial.SetFloat("_Fade", 0f);
			PrefabManager.instance.fadeScreen.gameObject.layer = 23;
			
			// Eleven frames from 0 to 0.4 in steps of 0.04, ending half-opaque at most.
			for (float i = 0; i <= 10f; i++)
			{
				PrefabManager.instance.fadeScreen.sharedMaterial.SetFloat("_Fade", i * 0.04f);
				
				yield return null;
			}
		}
		else
		{
			// Hide fade screen
			for (int i = 10; i >= 0; i--)
			{
				PrefabManager.instance.fadeScreen.sharedMaterial.SetFloat("_Fade", i * 0.04f);
				
				yield return null;
			}
			
			// Only after the last frame is it moved to layer 1, with _Fade reset, so the fade-out
			// stays visible.
			PrefabManager.instance.fadeScreen.gameObject.layer = 1;
			PrefabManager.instance.fadeScreen.sharedMaterial.SetFloat("_Fade", 0f);
		}
	}
	
	/// <summary>
	/// Flips the loading screen by its layer, so calls have to come in pairs. ToggleWindow's
	/// fadeOut call covers the screen and its fadeIn call uncovers it. Clicks stay blocked until
	/// 0.1 s after either direction ends.
	/// </summary>
	internal IEnumerator ToggleLoadingScreen()
	{
		clickAllowed = false;
		
		if (PrefabManager.instance.loadingScreen.gameObject.layer == 1)
		{
			// Show loading screen
			PrefabManager.instance.loadingScreen.sharedMaterial.SetFloat("_Fade", 0f);
			PrefabManager.instance.loadingScreen.gameObject.layer = 23;
			
			// Twenty-one frames from 0 to 1 in steps of 0.05. At frame 10 (_Fade 0.5) the special
			// cameras are switched off while the screen hides the view.
			for (float i = 0; i <= 20; i++)
			{
				PrefabManager.instance.loadingScreen.sharedMaterial.SetFloat("_Fade", i * 0.05f);
				
				// Hide unused special cameras while the screen is faded
				if (i == 10)
					HideAllSpecialCameras();
				
				yield return null;
			}
		}
		else
		{
			// Hide loading screen
			for (int i = 20; i >= 0; i--)
			{
				PrefabManager.instance.loadingScreen.sharedMaterial.SetFloat("_Fade", i * 0.05f);
				
				yield return null;
			}
			
			// Once hidden, _Fade is left at 1. The show path resets it to 0 before it starts.
			PrefabManager.instance.loadingScreen.gameObject.layer = 1;
			PrefabManager.instance.loadingScreen.sharedMaterial.SetFloat("_Fade", 1);
			
			// Outside the map menu, hiding the loading screen puts buttons back on layer 25.
			if (GameManager.instance.gameScene != gameScenes.mapMenu)
			{
				buttonLayer = 25;
			}
		}
		yield return new WaitForSeconds(0.1f);
		clickAllowed = true;
	}
	
	/// <summary>
	/// A window at y 10 or higher counts as closed and is shown. Any lower window is hidden.
	/// buttonLayer stays at 40 until the animation ends.
	/// </summary>
	internal IEnumerator ToggleSmallWindow(Transform window)
	{
		buttonLayer = 40;
		Animation windowAnim = window.GetComponent<Animation>();
		
		if (window.position.y >= 10)
		{
			// In the main menu the play button and then the banner play their hide clips. Each
			// wait lasts the clip's length, so the window appears only after both have finished.
			if (GameManager.instance.gameScene == gameScenes.mainMenu)
			{
				Animation mainMenuPlayButtonAnim = PrefabManager.instance.mainMenuPlayButton.GetComponent<Animation>();
				Animation mainMenuBannerAnim = PrefabManager.instance.mainMenuBanner.GetComponent<Animation>();
				
				mainMenuPlayButtonAnim.Stop();
				mainMenuBannerAnim.Stop();
				
				mainMenuPlayButtonAnim.Play("PlayButtonHide");
				yield return new WaitForSeconds(mainMenuPlayButtonAnim["PlayButtonHide"].clip.length);
				mainMenuBannerAnim.Play("BannerHide");
				yield return new WaitForSeconds(mainMenuBannerAnim["BannerHide"].clip.length + 0.1f);
			}
			else if (GameManager.instance.gameScene == gameScenes.mapMenu)
			{
				dragLayer = 40;
			}
			
			// When save slots 2 and 3 are both inactive (outside debug mode), the slot window is
			// skipped and slot 1 loads directly. buttonLayer stays at 40 while the scene loads.
			if (window == PrefabManager.instance.saveSlotWindow && !Loader.debugMode && DataManager.instance.variablesforSaving.saveSlot2["active"][0] == 0 && DataManager.instance.variablesforSaving.saveSlot3["active"][0] == 0)
			{
				StartCoroutine(SetSaveSlot(1));
				yield break;
			}
			
			StartCoroutine(ToggleFadeScreen(true));
			windowAnim.Play("SmallWindowShow");
			yield return new WaitForSeconds(windowAnim["SmallWindowShow"].clip.length);
			buttonLayer = 26;
			
			// The back button closes this same window by running this coroutine again, which then
			// takes the hide path.
			backButtonProcedure = () => { StartCoroutine(ToggleSmallWindow(window)); };
		}
		else
		{
			backButtonProcedure = null;
			// The fade screen is visible at this point, so passing true fades it out (see
			// ToggleFadeScreen).
			StartCoroutine(ToggleFadeScreen(true));
			windowAnim.Play("SmallWindowHide");
			yield return new WaitForSeconds(windowAnim["SmallWindowHide"].clip.length);
			
			// The banner and play button come back only in the main menu with no slot chosen. The
			// button starts when 70% of the banner clip has played.
			if (GameManager.instance.gameScene == gameScenes.mainMenu && DataManager.saveSlot == 0)
			{
				Animation mainMenuPlayButtonAnim = PrefabManager.instance.mainMenuPlayButton.GetComponent<Animation>();
				Animation mainMenuBannerAnim = PrefabManager.instance.mainMenuBanner.GetComponent<Animation>();
				
				mainMenuPlayButtonAnim.Stop();
				mainMenuBannerAnim.Stop();
				
				yield return new WaitForSeconds(0.1f);
				mainMenuBannerAnim.Play("BannerShow");
				yield return new WaitForSeconds(mainMenuBannerAnim["BannerShow"].clip.length * 0.7f);
				mainMenuPlayButtonAnim.Play("PlayButtonShow");
				yield return new WaitForSeconds(mainMenuPlayButtonAnim["PlayButtonShow"].clip.length);
			}
			else if (GameManager.instance.gameScene == gameScenes.mapMenu)
			{
				// Dragging on the map is restored to layer 27, after being blocked at 40 while the
				// window was open.
				dragLayer = 27;
			}
			
			buttonLayer = 25;
		}
	}
	
	/// <summary>
	/// Opens a window that is not at y 0 by moving it to the origin, and closes it by moving it to
	/// (500, 500). By default the change happens behind the loading screen. sLayer and buttonLayer
	/// are raised to 40 for the duration and set back at the end. bLayer is 25 on both paths.
	/// </summary>
	internal IEnumerator ToggleWindow(Transform window, bool fadeOut = true, bool fadeIn = true, Camera specialCamera = null)
	{
		int bLayer = 25;
		int sLayerTemp = sLayer;
		
		oldButtonLayer = buttonLayer;
		buttonLayer = 40;
		
		sLayer = 40;
		
		// This waits for the loading screen to cover the view. That fade switches off all special
		// cameras, so the camera passed in is enabled only after it.
		if (fadeOut)
			yield return StartCoroutine(ToggleLoadingScreen());
		
		if (window.position.y != 0)
		{
			// Show a special camera if there is one
			if (specialCamera != null)
				specialCamera.gameObject.SetActive(true);
			
			bLayer = 25;
			window.position = new Vector3(0, 0, window.position.z);
			
			// An existing back action is kept, and the unlock window never gets one. The s window
			// replaces it below with its own close call.
			if (instance.backButtonProcedure == null && window != unlockWindow)
				backButtonProcedure = () => { StartCoroutine(ToggleWindow(window, true, true)); };
			
			// While a window is open on the map, map dragging stops and the map menu is
			// deactivated. Closing restores both.
			if (GameManager.instance.gameScene == gameScenes.mapMenu && MapManager.instance != null)
			{
				MapManager.instance.StopCoroutine("DragMap");
				MapManager.instance.mapMenu.gameObject.SetActive(false);
				
				if (window == PrefabManager.instance.upgradeWindow)
				{
					upgradeWindowOpen = true;
					
					// Tabs must be set before the arrows, because ToggleUpgradeArrows counts
					// buttons using the tab stored here.
					ToggleUpgradeTabs(0);
					ToggleUpgradeArrows();
				}
				else if (window == PrefabManager.instance.sWindow)
				{
					backButtonProcedure = () => { ToggleSWindow(Scat.i, -1, true, true); };
				}
			}
			
			// If the user is in the purchase window
			if (PrefabManager.instance.windowBuyAcorn != null)
			{
				// The buy windows are told which window is open, and the reference is cleared on
				// close.
				PrefabManager.instance.windowBuyAcorn.window = window;
			}
			
			// If the user is in the cancel purchase window
			if (PrefabManager.instance.windowBuyAcornCancel != null)
			{
				PrefabManager.instance.windowBuyAcornCancel.window = window;
			}
		}
		else
		{
			backButtonProcedure = null;
			window.position = new Vector3(500, 500, window.position.z);
		
			if (GameManager.instance.gameScene == gameScenes.mapMenu && MapManager.instance != null)
			{
				// Save data
				if (window == PrefabManager.instance.upgradeWindow ||
				    window == PrefabManager.instance.sWindow ||
					window == DailyRewardManager.instance.window ||
					window == AchieveManager.instance.window)
				{
					// Closing any of these four windows on the map saves the data.
					DataManager.instance.SaveData();
					
					if (window == PrefabManager.instance.upgradeWindow)
					{
						upgradeWindowOpen = false;
					}
				}
				
				MapManager.instance.mapMenu.gameObject.SetActive(true);
				
				// The map bars are shown again if either one is off screen beyond the camera's
				// vertical offset.
				if (MapManager.instance.mapMenuBottomBar.transform.position.y < -5 - GuiSize.cameraVOffset || MapManager.instance.mapMenuTopBar.transform.position.y > 5 + GuiSize.cameraVOffset)
					StartCoroutine(MapMenuShow());
				
				MapManager.instance.StartCoroutine("DragMap");
			}
			
			// If the user is in the purchase window
			if (PrefabManager.instance.windowBuyAcorn != null)
			{
				PrefabManager.instance.windowBuyAcorn.window = null;
			}
			
			// If the user is in the cancel purchase window
			if (PrefabManager.instance.windowBuyAcornCancel != null)
			{
				PrefabManager.instance.windowBuyAcornCancel.window = null;
			}
			
			if (PrefabManager.instance.mapUpgradeButton != null)
			{
				PrefabManager.instance.mapUpgradeButton.UpgradeNotification();
			}
		}
		
		// Workaround!!!
		if (popUpShowing)
		{
			// Before the screen is uncovered, any pop-up is hidden and the fade screen is set
			// straight to hidden without animation.
			PopUpHide(-1);
		}
		
		if (PrefabManager.instance.fadeScreen.gameObject.layer != 1)
		{
			PrefabManager.instance.fadeScreen.sharedMaterial.SetFloat("_Fade", 0f);
			PrefabManager.instance.fadeScreen.gameObject.layer = 1;
		}
		
		// This second toggle removes the cover only if the fadeOut call put it up. With fadeOut
		// false and fadeIn true, it would put the cover up instead.
		if (fadeIn)
			yield return StartCoroutine(ToggleLoadingScreen());
		
		sLayer = sLayerTemp;
		
		buttonLayer = bLayer;
	}
	
	/// <summary>
	/// Switches off the two prefab cameras and the gallery camera, skipping any that are missing.
	/// It runs halfway through the loading fade.
	/// </summary>
	private void HideAllSpecialCameras()
	{
		if (PrefabManager.instance.aCamera != null)
			PrefabManager.instance.aCamera.gameObject.SetActive(false);
		
		if (PrefabManager.instance.sCamera != null)
			PrefabManager.instance.sCamera.gameObject.SetActive(false);
		
		// Hide the Gallery camera
		if (GalleryManager.instance != null && GalleryManager.instance.galleryCamera != null)
		{
			GalleryManager.instance.galleryCamera.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Slides a window from y 10 down to just under the top border, or back up to 10, at
	/// windowSpeed units per second. buttonLayer ends at 26 when the window opened and 25 when it
	/// closed.
	/// </summary>
	internal IEnumerator ToggleWindowAnimation(Transform window)
	{
		int bLayer = 25;
		
		oldButtonLayer = buttonLayer;
		buttonLayer = 40;
		
		float startY = 10f;
		// The window's top edge sits at the border: with borderTop 5 and height 4 the target is 3.
		float targetY = GuiSize.borderTop - (window.localScale.y * 0.5f);
		
		if (window.position.y >= startY)
		{
			bLayer = 26;
		}
		else
		{
			targetY = startY;
		}
		
		// Fades the screen in when it is hidden, and out when it is already visible.
		StartCoroutine(ToggleFadeScreen(true));
		
		// MoveTowards lands exactly on the target, so this loop ends.
		while (window.position.y != targetY)
		{
			window.position = new Vector3(window.position.x, Mathf.MoveTowards(window.position.y, targetY, windowSpeed * Time.deltaTime), window.position.z);
			
			yield return null;
		}
		
		buttonLayer = bLayer;
	}
	
	/// <summary>
	/// Runs once per level, because gameState set to finished turns away later calls. Data is saved
	/// before the result window appears one second later.
	/// </summary>
	internal IEnumerator VictoryUI()
	{
		if (GameManager.instance.gameState == gameStates.finished)
			yield break;
		
		GameManager.instance.gameState = gameStates.finished;
		GameManager.instance.victory = true;
		buttonLayer = 40;
		
		// Winning level 2 ends the map tutorial; SaveVictoryData saves it.
		if (GameManager.level == 2)
			DataManager.mapTutorial = 0;
		
		SaveVictoryData();
		// Runs after SaveVictoryData, so the acorn and leaf amounts it updates already include
		// this win.
		SetLevelPlayed(true);
		
		// The enemies of a won level are no longer marked new in the pre-show.
		for (int i = 0; i < GameManager.instance.currentSpawnList.Length / 2; i++)
		{
			// Column 1 of each spawn row holds the enemy type. Types not found in enemyList are
			// skipped.
			int index = GameManager.IndexOfInt(DataManager.enemyList, GameManager.instance.currentSpawnList[i, 1]);
			
			if (index >= 0 && DataManager.enemyDefeated.Length > index)
				DataManager.enemyDefeated[index] = 1;
		}
		
		TrackManager.Track(trackEventNames.victory, GameManager.instance.leafLevelAward, GameManager.instance.treePercentage);
		ScoreManager.instance.VictoryPostScore();
		AudioManager.instance.PlayCollection(audioTypes.victory);
		
		yield return new WaitForSeconds(1f);
		
		// The window shows the award plus the replay bonus. showUnlock picks whether the continue
		// button leads to the unlock window.
		ShowGameOverWindow(GameManager.instance.leafLevelAward + GameManager.instance.leafReplayBonus, showUnlock ? buttonTypes.victoryShowUnlock : buttonTypes.levelContinue);
	}
	
	/// <summary>
	/// Uses the same once-only guard as VictoryUI. A loss adds the level's kills, acorns and leaves
	/// to the totals but records no bests and no unlocks.
	/// </summary>
	internal IEnumerator DefeatUI()
	{
		if (GameManager.instance.gameState == gameStates.finished)
			yield break;
		
		GameManager.instance.gameState = gameStates.finished;
		buttonLayer = 40;
		
		// A lost level keeps what was collected; SPP saves it when the level is left.
		DataManager.levelDataList[GameManager.level]["defeat"]++;
		DataManager.enemiesKilled += GameManager.instance.enemiesKilled;
		DataManager.acornAC += GameManager.instance.acornLevelCollected;
		DataManager.leafAmountAchieved += GameManager.instance.leafLevelCollected;
		
		// Level 0 keeps the longest endless run.
		if (GameManager.level == 0 && GameManager.instance.endlessTimer > DataManager.endlessTimeScore)
			DataManager.endlessTimeScore = GameManager.instance.endlessTimer;
		
		SetLevelPlayed(false);
		
		TrackManager.Track(trackEventNames.defeat);
		
		if (GameManager.level == 0)
			ScoreManager.instance.EndlessPostScore();
		else
			ScoreManager.instance.DefeatPostScore();
		
		AudioManager.instance.PlayCollection(audioTypes.defeat);
		
		yield return new WaitForSeconds(1f);
		
		// The retry button takes the left slot. ShowGameOverWindow fills the centre and right
		// slots.
		NewButton(buttonTypes.levelRetry, -1, new Vector3(-2f, -3f, -1f), PrefabManager.instance.gameOverWindow);
		ShowGameOverWindow(GameManager.instance.leafLevelCollected, buttonTypes.levelContinue);
	}
	
	/// <summary>
	/// Called on both outcomes to mark that a level was played and to refresh the acorn and leaf
	/// totals.
	/// </summary>
	private void SetLevelPlayed(bool victory)
	{
		DataManager.lastLevelVictory = victory;
		DataManager.playedALevel = true;
		DataManager.playedALevelNum++;
		DataManager.instance.UpdateAcornAmount(true);
		DataManager.instance.UpdateLeafAmount();
	}
	
	/// <summary>
	/// Writes the three result counts and adds the continue button (right) and brag button (centre)
	/// on the row at y -3.
	/// </summary>
	private void ShowGameOverWindow(int leaves, buttonTypes continueType)
	{
		Transform window = PrefabManager.instance.gameOverWindow;
		
		window.Find("Leaf").GetComponent<TextMesh>().text = "" + leaves;
		window.Find("Acorn").GetComponent<TextMesh>().text = "" + GameManager.instance.acornLevelCollected;
		window.Find("Enemies").GetComponent<TextMesh>().text = "" + GameManager.instance.enemiesKilled;
		
		// Kept in continueButton so other code can reach it.
		continueButton = NewButton(continueType, -1, new Vector3(2f, -3f, -1f), window).transform;
		NewButton(buttonTypes.facebookBrag, -1, new Vector3(0f, -3f, -1f), window);
		
		// Above the level bar, whose buttons stop reacting.
		GameManager.SetLayer(window, 26);
		buttonLayer = 26;
	}
	
	/// <summary>
	/// Blocks buttons, picks the slot and loads the map scene.
	/// </summary>
	internal IEnumerator SetSaveSlot(int slot)
	{
		buttonLayer = 40;
		DataManager.saveSlot = slot;
		
		// Started on GameManager's instance, so the load is owned by that component rather than
		// this one.
		yield return GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("MapMenu"));
	}
	
	// index 0 is the unlock window's portrait, any other the upgrade details' one.
	internal void CreateUpgradePortrait(int objectKind, int objectType, Transform container, int index)
	{
		// Types with no prefab get no portrait and keep no reference.
		if (!PrefabManager.instance.prefabTable.ContainsKey(objectType))
			return;
		
		Transform portrait = Instantiate(PrefabManager.instance.prefabTable[objectType], container.position, Quaternion.identity);
		portrait.SetParent(container);
		GameManager.SetLayer(portrait, 25);
		
		Animation portraitAnim = portrait.GetComponent<Animation>();
		
		// Only units (kind 0) play an idle animation, and only if the prefab has an Animation.
		if (objectKind == 0 && portraitAnim != null)
			portraitAnim.Play("idle");
		
		// The unlock window's portrait is only stored here. An upgrade-details portrait replaces
		// and destroys the previous one, so at most one is kept.
		if (index == 0)
		{
			tempPortrait = portrait;
			tempPortraitAnim = portraitAnim;
		}
		else
		{
			if (upgradeDetailsPortrait != null)
				Destroy(upgradeDetailsPortrait.gameObject);
			
			upgradeDetailsPortrait = portrait;
		}
	}
	
	/// <summary>
	/// The prefab must be in prefabTable and carry either an ActionController or an NpcController.
	/// Otherwise the lookup or GetComponent call throws.
	/// </summary>
	internal void PlayUnitActionSounds(int objectType)
	{
		ActionController action = PrefabManager.instance.prefabTable[objectType].GetComponent<ActionController>();
		
		if (action != null)
		{
			AudioManager.instance.PlayCollection(action.audioAction);
			// The effect sound plays half a second after the action sound, at the camera's
			// position.
			AudioManager.instance.PlayCollectionDelayed(action.audioEffect, CameraController.instance.thisTransform.position, 0.5f);
		}
		else
		{
			AudioManager.instance.PlayCollection(PrefabManager.instance.prefabTable[objectType].GetComponent<NpcController>().audioStart);
		}
	}
	
	#region Upgrade window
	
	/// <summary>
	/// The upgrade tab last chosen. Tab 0 shows units, and any other value shows everything that is
	/// not a unit.
	/// </summary>
	int upgradeTab;
	
	// Tab 0 lists the units, tab 1 the actions.
	internal void ToggleUpgradeTabs(int tab)
	{
		upgradeTab = tab;
		
		foreach (Transform button in upgradeSelectButtonList)
		{
			bool unit = GameManager.IntArrayContains(DataManager.unitList, (int)button.GetComponent<ButtonController>().objectType);
			
			// A button is shown when being a unit matches the tab. A unit button on tab 1 compares
			// true with false and goes to layer 1.
			GameManager.SetLayer(button, unit == (tab == 0) ? 25 : 1);
		}
	}
	
	// The page arrows show when the open tab holds more than a row of six buttons.
	internal void ToggleUpgradeArrows()
	{
		int amount = 0;
		
		foreach (Transform button in upgradeSelectButtonList)
		{
			// Counts buttons with the same rule ToggleUpgradeTabs uses for the stored tab.
			if (GameManager.IntArrayContains(DataManager.unitList, (int)button.GetComponent<ButtonController>().objectType) == (upgradeTab == 0))
				amount++;
		}
		
		GameManager.SetLayer(PrefabManager.instance.upgradeWindow.Find("ArrowLeft"), amount > 6 ? 25 : 1);
		GameManager.SetLayer(PrefabManager.instance.upgradeWindow.Find("ArrowRight"), amount > 6 ? 25 : 1);
	}
	
	internal void ToggleUpgradeDetails(int objectKind, int objectType, bool show)
	{
		// Hiding only changes the layer. The last portrait and texts stay until the next
		// UpgradeUpdate.
		GameManager.SetLayer(PrefabManager.instance.upgradeWindow.Find("Details"), show ? 25 : 1);
		
		if (show)
			UpgradeUpdate(objectKind, objectType);
	}
	
	// Fills the details with the unit's or action's upgrade texts and level, or with the shop texts
	// and bought amount of any other upgrade.
	internal void UpgradeUpdate(int objectKind, int objectType)
	{
		Transform details = PrefabManager.instance.upgradeWindow.Find("Details");
		// Kind 8 looks in the action list. Every other kind is first looked up as a unit.
		int[] list = objectKind == 8 ? DataManager.actionList : DataManager.unitList;
		int index = GameManager.IndexOfInt(list, objectType);
		string title, text;
		int level;
		
		if (index >= 0)
		{
			Dictionary<string, string> upgradeText = objectKind == 8 ? DataManager.actionUpgradeDataList[index] : DataManager.unitUpgradeDataList[index];
			
			title = upgradeText["title"];
			text = upgradeText["text"];
			level = (objectKind == 8 ? DataManager.actionDataList[index] : DataManager.unitDataList[index])["lv"];
		}
		else
		{
			// Types that are neither a unit nor an action take their title and description from
			// the shop data. The number shown as the level is the amount unlocked.
			index = GameManager.IndexOfInt(SManager.sList, objectType);
			title = (string)SManager.sData[index]["title"];
			text = (string)SManager.sData[index]["desc"];
			level = DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, objectType)]["amount"];
		}
		
		details.Find("Title").GetComponent<TextMesh>().text = title;
		// The details text wraps at a fixed width of 5, unlike the unlock window's scaled width.
		WrapText(details.Find("Text").GetComponent<TextMesh>(), text, 5f);
		details.Find("Level").GetComponent<TextMesh>().text = "" + level;
		
		// Index 1 replaces the previous details portrait rather than stacking a new one.
		CreateUpgradePortrait(objectKind, objectType, details.Find("PortraitContainer"), 1);
		
		if (PrefabManager.instance.mapUpgradeButton != null)
			PrefabManager.instance.mapUpgradeButton.UpgradeNotification();
	}
	
	#endregion
	
	#region S window
	
	/// <summary>
	/// The flag flips whatever the window's position is, so it stays in step with ToggleWindow's
	/// position-based toggle only while every open and close goes through here.
	/// </summary>
	internal void ToggleSWindow(int category, int objectType, bool fadeOut, bool fadeIn)
	{
		sWindowOpen = !sWindowOpen;
		
		if (sWindowOpen)
		{
			ToggleSTabs(category, objectType);
			// DragS is started and stopped by name, because StopCoroutine with a string only stops
			// coroutines started with that string.
			StartCoroutine("DragS");
		}
		else
		{
			StopCoroutine("DragS");
			dragTransform = null;
		}
		
		// Passing sCamera lets ToggleWindow turn it on once the loading cover is up.
		StartCoroutine(ToggleWindow(PrefabManager.instance.sWindow, fadeOut, fadeIn, PrefabManager.instance.sCamera));
	}
	
	// Lists the shop items of a category in one row on the s layer, scrolled to objectType when it is
	// one of them.
	internal void ToggleSTabs(int category, int objectType = -1)
	{
		sCatTransform = PrefabManager.instance.sWindow.Find("Items");
		sDragTransform = sCatTransform;
		
		// Old items are removed from buttonList as well as destroyed, so that list holds no
		// destroyed buttons.
		foreach (ButtonController item in sItemList)
		{
			buttonList.Remove(item.transform);
			Destroy(item.gameObject);
		}
		
		sItemList.Clear();
		
		float focusX = 0;
		
		for (int i = 0; i < SManager.sList.Length; i++)
		{
			// Items of the category are placed 3 units apart, starting at -4.5. focusX records the
			// offset of the requested item.
			if ((int)SManager.sData[i]["cat"] == category)
			{
				if (SManager.sList[i] == objectType)
					focusX = sItemList.Count * 3f;
				
				ButtonController sItem = NewButton(buttonTypes.sItem, SManager.sList[i], new Vector3(sItemList.Count * 3f - 4.5f, 0, -1f), sCatTransform);
				GameManager.SetLayer(sItem.transform, sLayer);
				
				sItemActiveCheck(sItem);
				SetSItemText(sItem);
				sItemAmountCheck(sItem);
				sItemList.Add(sItem);
			}
		}
		
		// Four items fit without scrolling, and each extra item adds 3 units of drag. The row
		// scrolls to the focused item but no further than that limit. With 7 items and the focus
		// on the sixth, focusX is 15, the limit is 9, and the row sits at -9.
		sDragLimitX = Mathf.Max(0, (sItemList.Count - 4) * 3f);
		sCatTransform.localPosition = new Vector3(-Mathf.Min(focusX, sDragLimitX), 0, 0);
	}
	
	#endregion
	
}
