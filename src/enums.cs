using UnityEngine;

/// <summary>
/// Appending values at the end keeps the existing numbers.
/// </summary>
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

internal enum gameScenes
{
    loader,
    mainMenu,
    mapMenu,
    selectMenu,
    level,
    unlockMenu,
    movieIntro,
    luckyDraw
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
/// UnitController sets knockBack on the lion unlock; the order fixes each value's number.
/// </summary>
public enum damageTypes { dd, dot, slow, knockBack, none, freeze}

/// <summary>
/// The collect loop in UnitController stops on dead, runAway or cheer.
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
/// Values map to sound collections by number, so add new ones only at the end.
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
/// Entries are numbered in order; insert new ones only at the end.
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
