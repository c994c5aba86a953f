/*
 * Turns game events into GameAnalytics calls. Callers use the Track overloads, which fill a
 * missing value or category with 0 and pass everything to TrackEvent. TrackEvent does nothing
 * unless the "analytics" setting equals 1. Otherwise it switches on the event name and sends a
 * design, progression, resource or business event, reading level, collected amounts, power-ups and
 * shop data from GameManager, SManager and DataManager. What eventValue and eventCategory mean
 * changes from case to case. Victory and defeat also re-enter Track for balance spawn, power-up
 * selection and consumption, and helpers turn the level and a tree percentage into the text labels
 * these events use.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Scripts.Daily;

class TrackManager
{
    private static Dictionary<string,string> stringData = new Dictionary<string,string>();
    private static TimeSpan time = new TimeSpan(0,0,0);

    internal static void SetFacebookID()
    {
    }

    /// <summary>
    /// Sends the event with value and category both 0, for events that carry neither.
    /// </summary>
    internal static void Track(trackEventNames eventName)
    {
        TrackEvent(eventName, 0, 0);
    }

    /// <summary>
    /// Sends the event with category 0; the meaning of the value depends on the case in TrackEvent.
    /// </summary>
    internal static void Track(trackEventNames eventName, int eventValue)
    {
        TrackEvent(eventName, eventValue, 0);
    }

    internal static void Track(trackEventNames eventName, int eventValue, int eventCategory)
    {
        TrackEvent(eventName, eventValue, eventCategory);
    }

    internal static void TrackError(string eventName, string message)
    {
    }


    /// <summary>
    /// Sends one selectUnit event for each entry in the GUI's selected unit table, then one
    /// selectAction event for each selected action, passing the button's objectType as the value;
    /// it sends nothing when there is no GuiManager instance.
    /// </summary>
    internal static void TrackUnitAndActionSelect()
    {
        if (GuiManager.instance != null)
        {
            foreach(KeyValuePair<int,ButtonController> controller in GuiManager.instance.selectedUnitButtonTable)
            {
                Track (trackEventNames.selectUnit, (int)controller.Value.objectType);
            }
            foreach(KeyValuePair<int,ButtonController> controller in GuiManager.instance.selectedActionButtonTable)
            {
                Track (trackEventNames.selectAction, (int)controller.Value.objectType);
            }
        }
    }

    /// <summary>
    /// Central dispatcher that every Track overload and TrackUnitAndActionSelect reach. Each case
    /// reads eventValue and eventCategory in its own way, so a caller must pass them in the shape
    /// its case expects.
    /// </summary>
    private static void TrackEvent (trackEventNames eventName, int eventValue, int eventCategory, int extra = 0)
    {
        // Any exception thrown while reading the settings, game state or shop tables, or while
        // calling the SDK, is caught and dropped, so that event and any follow-up events are not
        // sent and the game carries on.
        try
        {
            if(DataManager.settings["analytics"] == 1)
            {
    
                // Cases that hold only a break send nothing, even when analytics is on.
                switch(eventName)
                {
                case trackEventNames.cracked:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Cracked", 1);
                    break;
                case trackEventNames.settingsMusic:
                    break;
                case trackEventNames.settingsSFX:
                    break;
                case trackEventNames.settingsVibration:
                    break;
                case trackEventNames.settingsTutorial:
                    break;
                case trackEventNames.settingsFacebook:
                    break;
                case trackEventNames.newSaveSlot:
                    break;
                case trackEventNames.deleteSaveSlot:
                    break;
                case trackEventNames.analytics:
                    break;
                case trackEventNames.adsViewed:
                    // The argument assigns 1 to eventValue, so each ad event is sent with the
                    // value 1 whatever the caller passed.
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Ads:Viewed", eventValue = 1);
                    break;
                case trackEventNames.adsRewarded:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Ads:Rewarded", eventValue = 1);
                    break;
                case trackEventNames.adsSkipped:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Ads:Skipped", eventValue = 1);
                    break;
                case trackEventNames.adsFinished:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Ads:Finished", eventValue = 1);
                    break;
                case trackEventNames.adsFailed:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Ads:Failed", eventValue = 1);
                    break;

                case trackEventNames.adsNotSupported:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Ads:NotSupported", eventValue = 1);
                    break;
                case trackEventNames.adsNotAvailable:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Ads:NotAvailable", eventValue = 1);
                    break;
                case trackEventNames.levelSelect:
                    break;

                case trackEventNames.upgrade:
                    // Only a positive cost is logged as a leaf sink. The item id is the category
                    // cast to objectTypes, so category must hold an objectTypes value.
                    if (eventValue > 0) {
                        GameAnalyticsSDK.GameAnalytics.NewResourceEvent (GameAnalyticsSDK.GAResourceFlowType.Sink, "leaf", eventValue, "upgrade", ((objectTypes)eventCategory).ToString ());
                    }
                    break;

                case trackEventNames.upgradeResetUnit:
                    break;
                case trackEventNames.upgradeResetAction:
                    break;
                case trackEventNames.selectUnit:
                    break;
                case trackEventNames.removeUnit:
                    break;
                case trackEventNames.selectAction:
                    break;
                case trackEventNames.removeAction:
                    break;

                case trackEventNames.balanceSpawn:
                    // The event id embeds the level as two digits, so level 5 gives "Level
                    // 05:Game:BalanceSpawn", and the value is the current balanceSpawnAmount.
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Level "+GameManager.level.ToString ("D2")+":Game:BalanceSpawn", GameManager.instance.balanceSpawnAmount);
                    break;
                case trackEventNames.defeat:
                    // Percentage of trees kept, clamped to 20..100. With 10 tree positions and 3
                    // lost: 3/10*100 = 30, 100-30 = 70, giving 70 and later "Tree100". With 9
                    // lost: 100-90 = 10, which is clamped up to 20 and gives "Tree35".
                    int defeatTreePercentage = Mathf.Clamp (Mathf.RoundToInt (100 - ((float)GameManager.instance.treeLostAmount /(float)Mathf.Clamp(LevelData.levelTreePos [GameManager.level].Length, 0, 100)) * 100), 20, 100);
                    int defeatTime = 0;
                    // Only level 0, the survival mode in GetContinent, reports a time, taken from
                    // the endless timer; every other level sends 0.
                    if (GameManager.level == 0) {
                        defeatTime = GameManager.instance.endlessTimer;
                    }
                    // The progression path is continent, two-digit level, tree bucket, with the
                    // time as the score.
                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent (
                        GameAnalyticsSDK.GAProgressionStatus.Fail,
                        GetContinent (),
                        GameManager.level.ToString ("D2"), GetTreeProgress(defeatTreePercentage), defeatTime);

                    // Leaves and acorns gathered during the level are logged as sources only when
                    // positive, with the two-digit level as item id.
                    if (GameManager.instance.leafLevelCollected > 0)
                        GameAnalyticsSDK.GameAnalytics.NewResourceEvent (GameAnalyticsSDK.GAResourceFlowType.Source, "leaf", GameManager.instance.leafLevelCollected, "level", GameManager.level.ToString ("D2"));
                    if (GameManager.instance.acornLevelCollected > 0)
                        GameAnalyticsSDK.GameAnalytics.NewResourceEvent (GameAnalyticsSDK.GAResourceFlowType.Source, "acorn", GameManager.instance.acornLevelCollected, "level", GameManager.level.ToString ("D2"));


                    // These nested Track calls re-enter TrackEvent, check the analytics setting
                    // again and run inside a new try block. powerUpSelect and consume are always
                    // sent after a defeat.
                    if (GameManager.instance.balanceSpawnAmount > 0)
                        Track (trackEventNames.balanceSpawn);
                    Track (trackEventNames.powerUpSelect);
                    Track (trackEventNames.consume);
                    break;
                case trackEventNames.victory:
                    // For victory the caller passes the score or time as eventValue and the tree
                    // percentage as eventCategory, which GetTreeProgress turns into a bucket.
                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent (
                        GameAnalyticsSDK.GAProgressionStatus.Complete, 
                        GetContinent (), 
                        GameManager.level.ToString ("D2"), GetTreeProgress(eventCategory), eventValue);

                    if (GameManager.instance.acornLevelCollected > 0)
                        GameAnalyticsSDK.GameAnalytics.NewResourceEvent (GameAnalyticsSDK.GAResourceFlowType.Source, "acorn", GameManager.instance.acornLevelCollected, "level", GameManager.level.ToString ("D2"));

                    // The same follow-up events as for a defeat, sent after the victory
                    // progression and acorn resource events.
                    if(GameManager.instance.balanceSpawnAmount > 0)
                        Track (trackEventNames.balanceSpawn);
                    Track (trackEventNames.powerUpSelect);
                    Track (trackEventNames.consume);
                    break;
                case trackEventNames.unlock:
                    break;
                case trackEventNames.sBuy:
                    // The price comes from SManager.basePrice keyed by the category. A missing key
                    // leaves it at 0, and nothing is sent.
                    int stagePrice = 0;
                    if (SManager.basePrice.ContainsKey (eventCategory))
                    {
                        stagePrice = SManager.basePrice [eventCategory];
                    }
                    if (stagePrice > 0) {
                        string currencyType = ((objectTypes)eventCategory).ToString();
                        // The item type is the category's objectTypes name only for iap; every
                        // other category is reported as "acorn". The item id is always the
                        // category name, and the cart type is "MainMenu".
                        if (eventCategory != (int)objectTypes.iap)
                            currencyType = "acorn";
                        GameAnalyticsSDK.GameAnalytics.NewBusinessEvent ("USD", stagePrice, currencyType, ((objectTypes)eventCategory).ToString (), "MainMenu");
                    }
                    break;
                case trackEventNames.sBuyFailed:
                    // The design event id joins a prefix with the category's objectTypes name; the
                    // value is sent unchanged.
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("sBuyFailed:" + ((objectTypes)eventCategory).ToString (), eventValue);
                    break;
                case trackEventNames.sBuyVerFailed:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("sBuyVerFailed:" + ((objectTypes)eventCategory).ToString (), eventValue);
                    break;
                case trackEventNames.aBuy:

                    // eventCategory chooses the kind of purchase and eventValue is the bought
                    // object's type.
                    string currency = string.Empty;
                    if (eventCategory == (int)objectTypes.leaf)
                    {
                        currency = "leaf";
                        // For leaf packs, the object's position in SManager.sList picks the row of
                        // SManager.sData whose "amount" is logged as a leaf source. The bounds
                        // check skips that log when the object is not listed or sData is shorter.
                        int index = GameManager.IndexOfInt (SManager.sList, eventValue);
                        if (index >= 0 && SManager.sData.Length > index)
                        {
                            GameAnalyticsSDK.GameAnalytics.NewResourceEvent (
                                GameAnalyticsSDK.GAResourceFlowType.Source,
                                "leaf", 
                                (int)SManager.sData [index] ["amount"],
                                "buy",
                                ((objectTypes)eventValue).ToString ()
                            );
                        }
                    } else if (eventCategory == (int)objectTypes.item)
                    {
                        currency = "item";
                    } else if (eventCategory == (int)objectTypes.unit)
                    {
                        currency = "unlock";
                    } else if (eventCategory == (int)objectTypes.iap)
                    {
                        currency = "stage";
                    }
                    // Every aBuy also logs an acorn sink priced by SManager.GetP. The item type is
                    // the label picked above; a category matching none of the four branches sends
                    // an empty string.
                    GameAnalyticsSDK.GameAnalytics.NewResourceEvent (
                        GameAnalyticsSDK.GAResourceFlowType.Sink, 
                        "acorn", 
                        SManager.GetP (eventValue), 
                        currency,
                        ((objectTypes)eventValue).ToString() 
                    );
                    break;


                case trackEventNames.notEnoughAcorn:
                    // The id names the category that lacked acorns, and the value is sent
                    // unchanged.
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("NotEnoughAcorn:" + ((objectTypes)eventCategory).ToString (), eventValue);
                    break;
                case trackEventNames.dailyFacebook:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Social:Facebook", eventValue);
                    break;
                case trackEventNames.dailyTwitter:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Social:Twitter", eventValue);
                    break;
                case trackEventNames.rate:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Rate", eventValue);
                    break;
                case trackEventNames.levelEnter:
                    // A start progression has no tree bucket or score, only continent and
                    // two-digit level.
                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent (
                        GameAnalyticsSDK.GAProgressionStatus.Start, 
                        GetContinent (), 
                        GameManager.level.ToString ("D2")
                    );
                    break;
                case trackEventNames.tutorialFinish:
                    // The label depends only on which scene GameManager reports when the tutorial
                    // ends.
                    if (GameManager.instance.gameScene == gameScenes.mapMenu)
                    {
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("TutorialFinish:Level", 1);
                    }
                    else
                    {
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("TutorialFinish:Map", 1);
                    }
                    break;
                case trackEventNames.powerUpSelect:
                    // One design event with value 1 for each power-up flag set, so zero to four
                    // events are sent.
                    if(GameManager.instance.powerTime)
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("PowerupSelect:Time", 1);
                    if(GameManager.instance.powerTeleport)
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("PowerupSelect:Teleport", 1);
                    if(GameManager.instance.powerPepper)
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("PowerupSelect:Pepper", 1);
                    if(GameManager.instance.powerBurger)
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("PowerupSelect:Burger", 1);
                    break;
                case trackEventNames.consume:
                    // Each consumable is sent with its consumed count, and only when that count is
                    // positive.
                    if(GameManager.instance.melonConsumed > 0)
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Consume:Melon", GameManager.instance.melonConsumed);
                    if(GameManager.instance.mushroomConsumed > 0)
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Consume:Mushroom", GameManager.instance.mushroomConsumed);
                    break;
                case trackEventNames.resourceAchievement:
                    // The category is cast to the achievement enum to name the source, and
                    // eventValue is the leaf amount.
                    GameAnalyticsSDK.GameAnalytics.NewResourceEvent (
                        GameAnalyticsSDK.GAResourceFlowType.Source, 
                        "leaf", 
                        eventValue,
                        "achievement", 
                        ((achievement)eventCategory).ToString ()
                    );
                    break;
                case trackEventNames.resourceDailyAcorn:
                    // Daily rewards use the current DataManager.dailyRewardIndex as item id, so it
                    // must match the reward being logged.
                    GameAnalyticsSDK.GameAnalytics.NewResourceEvent (
                        GameAnalyticsSDK.GAResourceFlowType.Source, 
                        "acorn", 
                        eventValue,
                        "dailyreward", 
                        DataManager.dailyRewardIndex.ToString()
                    );
                    break;
                case trackEventNames.resourceDailyLeaf:
                    GameAnalyticsSDK.GameAnalytics.NewResourceEvent (
                        GameAnalyticsSDK.GAResourceFlowType.Source, 
                        "leaf", 
                        eventValue,
                        "dailyreward", 
                        DataManager.dailyRewardIndex.ToString()
                    );
                    break;
                case trackEventNames.resourceLuckyDraw:
                    // Lucky draw leaves use the current level, as two digits, as item id.
                    GameAnalyticsSDK.GameAnalytics.NewResourceEvent (
                        GameAnalyticsSDK.GAResourceFlowType.Source, 
                        "leaf", 
                        eventValue,
                        "luckydraw", 
                        GameManager.level.ToString("D2")
                    );
                        break;
                    case trackEventNames.facebookReward:
                        break;

                case trackEventNames.resourceInviteFriends:
                    break;
                case trackEventNames.inviteFriends:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("InviteFriends", eventValue);
                    break;
                }
                

            }
        }catch(Exception exc)
        {
            
        }
    }

    /// <summary>
    /// Maps the level number to a progression label. 0 is "Survival", 1..16 Continent01, 17..28
    /// Continent02, 29..56 Continent03, 57..66 Continent04, and anything above falls to "Winter";
    /// a negative level counts as Continent01.
    /// </summary>
    private static string GetContinent ()
    {
        string continent = "Continent01";
        if (GameManager.level == 0) {
            continent = "Survival";
        } else if (GameManager.level <= 16) {
            continent = "Continent01";
        } else if (GameManager.level > 16 && GameManager.level <= 28) {
            continent = "Continent02";
        } else if (GameManager.level > 28 && GameManager.level <= 56) {
            continent = "Continent03";
        } else if (GameManager.level > 56 && GameManager.level <= 66) {
            continent = "Continent04";
        } else {
            continent = "Winter";
        }
        return continent;
    }

    /// <summary>
    /// Buckets a kept-tree percentage: below 35 gives "Tree35", 35..59 gives "Tree60", and 60 or
    /// more gives "Tree100". For example 34 maps to Tree35 and 60 to Tree100.
    /// </summary>
    private static string GetTreeProgress(int amount)
    {
        string treeProgress = "Tree100";
        if (amount < 35) {
            treeProgress = "Tree35";
        } else if (amount < 60) {
            treeProgress = "Tree60";
        }
        return treeProgress;
    }

    private static string PowerUpString ()
    {
        // Builds a comma-separated list of active power-ups in the fixed order time, teleport,
        // pepper, burger. For example time and pepper give "time, pepper", and none gives an empty
        // string.
        string powerups = string.Empty;
        if (GameManager.instance.powerTime) {
            powerups += "time";
        }
        if (GameManager.instance.powerTeleport) {
            powerups = AddComma (powerups);
            powerups += "teleport";
        }
        if (GameManager.instance.powerPepper) {
            powerups = AddComma (powerups);
            powerups += "pepper";
        }
        if (GameManager.instance.powerBurger) {
            powerups = AddComma (powerups);
            powerups += "burger";
        }
        return powerups;
    }

    private static string ConsumeString ()
    {
        // Lists consumables with a positive count: both give "melon, mushroom", and neither gives
        // an empty string.
        string powerups = string.Empty;
        if (GameManager.instance.melonConsumed > 0) {
            powerups += "melon";
        }
        if (GameManager.instance.mushroomConsumed > 0) {
            powerups = AddComma (powerups);
            powerups += "mushroom";
        }
        return powerups;
    }

    /// <summary>
    /// Adds ", " only to text that is not empty, so the first item in a list has no leading
    /// separator.
    /// </summary>
    private static string AddComma (string text)
    {
        if (text.Length > 0) {
            text += ", ";
        }
        return text;
    }
}
