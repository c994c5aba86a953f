/*
 * Collects the shared enums and constant holders that the rest of the game switches on: object
 * kinds, scenes, action and damage states, audio cues, button kinds, and the numeric ids for
 * prefabs, shop products and unlocks. Enums without explicit values number their members from 0 in
 * declaration order, so reordering them changes every later value. The sets with explicit numbers
 * overlap: eNpc, eItems, eCollects, unlockTypes and others reuse objectTypes numbers, often under
 * other names. UnitController casts objectType to int and uses that number both for DataManager
 * lookups and, through the unlock id, for the int case labels of UnitUnlockEffect.
 */
using UnityEngine;

public enum objectKinds
{
    unit,
    enemy,
    collect,
    effect,
    bullet,
    tree,
    actionDrop,
    actionThrow,
    action,
    special,
    player,   
    specialUnlock,
    sUnlock,
    hardCurrency,
    softCurrency,
    powerup
}

/// <summary>
/// UnitController.Start skips its initialization in mapMenu and unlockMenu, while Init and AddStart
/// only do work in level.
/// </summary>
internal enum gameScenes
{
    loader,
    mainMenu,
    mapMenu,
    selectMenu,
    level,
    unlockMenu,
    movieIntro,
    luckyDraw,
    dataLoad,
    placeHolder
}

internal enum gameStates
{
    start,
    running,
    finished
}

public enum attackColors { red, green, blue, orange, truck, ice }

public enum mapTypes
{
    normal,
    winter
}

public enum attackTypes
{
    melee,
    ranged
}

/// <summary>
/// Numbered from dd = 0 to freeze = 5; the lion's unlock effect in UnitController switches its
/// damageType to knockBack.
/// </summary>
public enum damageTypes { dd, dot, slow, knockBack, none, freeze}

/// <summary>
/// In UnitController, CollectItemCheck keeps polling until the state becomes dead, runAway or
/// cheer, and plays the collect animation only from walk or idle; PandaSitPause drops back to idle
/// once the unit is not in attack with a living target in range; AddStart moves units other than
/// the coconut and stick apes to walk.
/// </summary>
public enum actionStates
{
    spawn,
    idle,
    busy,
    walk,
    attack,
    dead,
    runAway,
    cheer
}

internal enum damageStates
{
    none,
    dot,
    slow
}

internal enum languages
{
    en,
    cn
}

internal enum androidPlatforms
{
    google,
    amazon,
    samsung,
    nokia,
    appland,
    aptoide,
    skubit,
    slideme,
    yandex
}

/// <summary>
/// Implicitly numbered from none = 0; CollectItemCheck plays playerCollect once per poll that finds
/// items, not once per item.
/// </summary>
public enum audioTypes
{
    none,
    punchLight,
    punchMedium,
    punchHeavy,
    axeTree,
    axeTreeDouble,
    axeFlesh,
    axeFleshDouble,
    sawTree,
    sawFlesh,
    chainsawIdle,
    chainsaw,
    treeFall,
    truck,
    acornDrop,
    foodDrop,
    apeStart,
    gorillaStart,
    tigerStart,
    cobraStart,
    cobraSpit,
    pandaStart,
    pandaHit,
    kangarooStart,
    kangarooHit,
    lionStart,
    deerStart,
    deerHeal,
    rhinoStart,
    beeHiveStart,
    jackBoost,
    jackDead,
    jackHeal,
    pelican,
    unitPickup,
    playerCollect,
    throwCoconut,
    actionDrop,
    truckDead,
    jackRifle,
    click,
    victory,
    defeat,
    crocodileStart,
    fanfare,
    animalCheer,
    harp,
    jackCheer,
    jackTimber,
    playerDamage,
    cageBreak,
    playerEat,
    waveMessage,
    waveFinal,
    playerBoost,
    apeDead,
    gorillaDead,
    tigerDead,
    snakeDead,
    pandaDead,
    rhinoDead,
    jackDamage,
    beaverStart,
    mapLevelSelect,
    apeGrunt,
    gorillaGrunt,
    tigerGrunt,
    rhinoGrunt,
    playerBig,
    jackGrunt,
    instantBanana,
    explosion,
    playerDead,
    playerStart,
    truckIdle,
    truckGrunt,
    truckHit,
    playerBigStart,
    homeTreeBroken,
    cling,
    burgerBite,
    timeTrick,
    confirmDing,
    mushroomSick,
    melonMend,
    upgrade,
    cardsShuffle,
    bonus,
    teleport,
    fireworkLight,
    fireworkFly,
    fireworkExplosion,
    fireworkPop,
    levelUnlock,
    rankUp,
    menuOpen,
    pling,
    treeReward,
    notif,
    submarine
}

/// <summary>
/// Implicitly numbered; the trailing comma after recordPlay is legal C#, and adding members at the
/// end leaves the earlier values unchanged.
/// </summary>
public enum buttonTypes
{
    unitSelect,
    unitDeSelect,
    actionSelect,
    actionDeSelect,
    selectContinue,
    selectBack,
    unit,
    action,
    pause,
    unPause,
    pauseMapMenu,
    pauseRestart,
    levelSelect,
    mainMenu,
    upgradeWindow,
    upgradeDone,
    upgradeReset,
    upgradeTab,
    upgrade,
    upgradeSelect,
    levelRetry,
    levelContinue,
    victoryShowUnlock,
    settings,
    musicToggle,
    sfxToggle,
    gamecenterToggle,
    endless,
    saveSlot,
    deleteSaveSlot,
    deleteSaveSlotYes,
    deleteSaveSlotNo,
    play,
    saveWindowClose,
    unlockObject,
    facebook,
    twitter,
    score,
    settingsWindowClose,
    toolTipStart,
    toolTipContinue,
    swipeToggle,
    facebookToggle,
    toolTipNext,
    creditsToggle,
    zalneliaWebsite,
    eulaWebsite,
    privacyWebsite,
    analyticsToggle,
    victoryButton,
    achievement,
    facebookSignIn,
    facebookQuestionNo,
    facebookShare,
    twitterShare,
    sTab,
    sSlider,
    sItem,
    sToggle,
    dailyWindowToggle,
    dailyFacebook,
    dailyTwitter,
    PopUpClose,
    PopUpAction,
    mailFeedback,
    inventoryToggle,
    inventoryItem,
    sConfirmBuy,
    sConfirmCancel,
    sConfirmBuyAcorn,
    sFailedRetry,
    sFailedCancel,
    upgradeResetConfirm,
    upgradeResetCancel,
    upgradeResetBuy,
    saveSlotConfirmDelete,
    saveSlotConfirmCancel,
    upgradeUnitBuy,
    upgradeLevelInfo,
    quit,
    cancelQuit,
    leaderboardToggle,
    googlePlayConnect,
    sWaitCancel,
    rateStar,
    rateYes,
    rateNo,
    amazonConnect,
    dailyAClaim,
    newVersion,
    showAd,
    mapDebug,
    mapNumbers,
    buySlot,
    closeBuyItem,
    unlockMap,
    tutorialContinue,
    tutorialRestart,
    powerUpSelect,
    gameOverSkip,
    aTab,
    aSlider,
    aItem,
    aAccept,
    aToggle,
    dailyItem,
    dailyAccept,
    endlessWindowClose,
    consumeItem,
    continueInventoryTooltip,
    movieSkip,
    comingSoonClose,
    windowBuyAcorn,
    windowBuyAcornCancel,
    cameraMove,
    cardChoose,
    galleryToggle,
    galleryTab,
    galleryItem,
    galleryToggleSpecial,
    buyFromOutsideShop,
    foodButton,
    sItemCurrency,
    shopCurrencyWindow,
    powerupNext,
    facebookBrag,
    watchIntroMovie,
    showAdNo,
    doubleFree,
    doublePay,
    luckyDrawAccept,
    inviteFriendToggle,
    inviteFriendInvite,
    inviteFriendRewardClose,
    inviteFriendRewardAccept,
    inviteFriendSelect,
    inviteFriendSelectAll,
    facebookLoginCancel,
    downloadGameItunes,
    downloadGameGoogle,
    downloadGameClose,
    downloadGameFacebook,
    mapUnlockLevelsClose,
    mapUnlockAskFriends,
    mapUnlockBuy,
    unlockMapWinter,
    levelsComingSoonClose,
    consumeWindowClose,
    recordOptionToggle,
    recordOptionFaceVideo,
    recordOptionFaceAudio,
    recordOptionFaceOff,
    recordOpen,
    recordShare,
    recordPlay,
}

/// <summary>
/// One id space for every prefab (PrefabManager.prefabTable), spawn list, shop product and unlock. The numbers are
/// fixed by the code (prefabTable[27], the shop's product ids, UnitUnlockEffect's case labels...)
/// and the names are store SKUs and mesh names.
/// </summary>
public enum objectTypes
{
    /// <summary>
    /// Explicit values, so member order here carries no meaning. Init casts objectType to int to
    /// find the unit's row in DataManager.unitList, and the case labels 14, 1, 2, 5, 3, 21, 23, 26,
    /// 25, 24 and 97 in UnitUnlockEffect are all numbers from this line.
    /// </summary>
    ape = 14, gorilla = 1, tiger = 2, cobra = 3, crocodile = 5, panda = 21, kangaroo = 23, rhino = 24, lion = 25, deer = 26, leopard = 97,
    /// <summary>
    /// apeStick (15) and apeCoconut (18) have no stat rows of their own: Init reads the ape row
    /// (14) for them and checks the unlock list under 14 as well.
    /// </summary>
    apeStick = 15, apeCoconut = 18, player = 4, playerBig = 20,
    jackPigBlue = 0, jackAxe = 7, jackSaw = 8, jackRifle = 9, jackGun = 10, jackMedic = 12, jackBigAxe = 13, jackTruck = 27,
    jackDogRebel1 = 34, jackDogRed = 35, jackChainsaw = 37, jackAxeHelmet = 38, jackParachute = 42, jackNinja = 43, jackBoss = 45,
    jackBigTruck = 49, jackElf = 91, jackSanta = 92,
    /// <summary>
    /// coconuts (17) and bambooSticks (16) are the DataManager.actionList ids whose damage Init
    /// adds to the ape's own damage for the coconut and stick apes.
    /// </summary>
    instantBanana = 19, coconuts = 17, bambooSticks = 16, beeHive = 22, beaver = 28, fish = 29, snowball = 41,
    dynamite = 36, rocket = 39,
    banana = 6, acorn = 11, leaf = 30, meat = 31, meatBig = 32, burger = 33, chest = 40,
    inventoryMelon = 50, inventoryMushroom = 51, inventoryBurger = 52, inventoryTime = 53, inventoryPepper = 54, inventoryMagnet = 67,
    unit = 44, item = 46, iap = 47, endless = 48,
    santaHat = 62, animalSlot = 63, skillSlot = 64, pathfinder = 65, pathfinderWinter = 96, survivalBag = 73,
    leaf250 = 75, leaf420 = 76, leaf1000 = 77, leaf1800 = 78, leaf4200 = 79, leaf7000 = 80,
    productionRate = 81, productionLimit = 82, treeHealth = 83, homeTreeHealth = 84, unlockLevels = 94,
    acorn200 = 85, acorn800 = 86, acorn2400 = 87, acorn3900 = 88, acorn7000 = 89, acorn15000 = 90
}

// Other names for objectTypes ids, and the kinds that GameManager.PrepareObject pools them under.
internal enum eKind { NPC = 0, Enemy = 1, Collect = 2, Bullet = 4, Action = 8 }
/// <summary>
/// jackPigBlue, jackDogRebel1, jackDogRed and jackBoss match objectTypes; the rest reuse numbers
/// that objectTypes names otherwise, for example 4 is player and 20 is playerBig there.
/// </summary>
internal enum eNpc { jackPigBlue = 0, jackCrazy = 4, jackBig = 20, jackMel = 27, jackYellowRuff = 32, jackDogRebel1 = 34, jackDogRed = 35, jackKajunk = 42, jackSurvivor = 43, jackBoss = 45, jackYellow = 50 }
/// <summary>
/// 55 is not among the objectTypes values.
/// </summary>
internal enum eObjects { Army = 55 }
// apple is the row of DataManager.dropDataList that holds the enemies' food drop.
internal enum eItems { apple = 0, burger = 52, cookie = 53, pepper = 54, ufo = 67 }
/// <summary>
/// Each value equals the matching objectTypes collectible: banana 6, acorn 11, leaf 30, chest 40.
/// </summary>
internal enum eCollects { Banana = 6, Acorn = 11, Leaf = 30, Chest = 40 }
/// <summary>
/// In objectTypes, 31 is meat and 51 is inventoryMushroom.
/// </summary>
internal enum eActions { NoFlybat = 31, MorelMushroom = 51 }

/// <summary>
/// Shop and unlock ids (SManager.sList, DataManager.unlockList), used as case labels of switches on an int.
/// </summary>
internal static class unlockTypes
{
    /// <summary>
    /// Every number here repeats an objectTypes value, several under different names, for example 2
    /// is tiger there and 24 is rhino. Being const ints, they work as case labels in a switch on an
    /// int with no cast.
    /// </summary>
    internal const int ape = 14, gorilla = 1, shopChange = 2, cobra = 3, gator = 5, panda = 21, kanga = 23, shopTrick = 24, bear = 25, shopHeal = 26, iceClaw = 97;
    internal const int shopShield = 62, zalneliaS = 63, actionS = 64, lwLevels = 65, wLevels = 96, shopHieu = 81, shopMel = 82, shopBcoca = 83, unlockLevel = 94;
    internal const int chestUnlock = 40, lwUpgrades = 44, candy = 46;
}

/// <summary>
/// 81 and 82 are also unlockTypes.shopHieu and shopMel, and productionRate and productionLimit in
/// objectTypes.
/// </summary>
internal enum unlocks { chemistry = 81, profile = 82 }

internal static class specialUnlockTypes
{
    /// <summary>
    /// Same number as objectTypes.endless.
    /// </summary>
    internal const int endless = 48;
}

internal static class itemTypes
{
    internal const int zalneliaItem = 0, sUpgrade = 1, fUpgrade = 2;
}

internal enum achieveTypes { buyPowerUp, buyUpgrades }

/// <summary>
/// GuiManager.PopUpShow's popUpType numbers; the names are PlayerPrefs keys.
/// </summary>
internal enum popUpTypes { facebook, rate, games, version }

internal enum trackEventNames
{
    cracked, adsViewed, adsRewarded, adsSkipped, adsFinished, adsFailed, adsNotSupported, adsNotAvailable,
    upgrade, balanceSpawn, defeat, victory, sBuy, sBuyFailed, sBuyVerFailed, aBuy, notEnoughAcorn, dailyFacebook, dailyTwitter, rate,
    levelEnter, tutorialFinish, powerUpSelect, consume, resourceAchievement, resourceDailyAcorn, resourceDailyLeaf, resourceLuckyDraw, inviteFriends,
    settingsMusic, settingsSFX, settingsVibration, settingsTutorial, settingsFacebook, newSaveSlot, deleteSaveSlot, analytics, levelSelect,
    upgradeResetUnit, upgradeResetAction, selectUnit, removeUnit, selectAction, removeAction, unlock, facebookReward, resourceInviteFriends
}

/// <summary>
/// Currency indices as constants: hard is 0, soft is 1.
/// </summary>
public static class Curr { public const int hard = 0, soft = 1; }

/// <summary>
/// Fits any parameterless method that returns void.
/// </summary>
internal delegate void Procedure();

/// <summary>
/// Five category indices, a through s, numbered 0 to 4.
/// </summary>
public static class Scat { public const int a = 0, u = 1, i = 2, l = 3, s = 4; }

/// <summary>
/// unClaimed is 0, claimed 1 and online 2; the semicolon after the closing brace is allowed and has
/// no effect.
/// </summary>
public enum aCategories { unClaimed, claimed, online };
