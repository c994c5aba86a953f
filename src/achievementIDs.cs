//google play services user achievements - unlockables
internal enum achievement
{
    /// <summary>
    /// Members carry no explicit values, so tutorialComplete is 0 and each later name is one more
    /// than the one before; inserting or moving a member renumbers every member after it.
    /// </summary>
    tutorialComplete,

    //units
    ape,
    gorilla,
    tiger,
    crocodile,
    cobra,
    panda,
    kangaroo,
    deer,
    lion,
    rhino,
    leopard,

    //actions/items
    instantBanana,
    coconuts,
    playerBig,
    bambooSticks,
    beeHive,
    beaver,
    fish,
    snowball,

    //Kill Jacks
    kill1,
    kill2,
    kill3,
    kill4,
    kill5,

    //Collect Leaves
    leaf1,
    leaf2,
    leaf3,
    leaf4,
    leaf5,

    //Protect Trees
    tree1,
    tree2,
    tree3,
    tree4,
    tree5,

    completeAllLevels,
    completeAllWinterLevels,

    //Survival Achievements
    survivalTime1,
    survivalTime2,
    survivalTime3,
    survivalTime4,
    survivalTime5,

    survivalPlay1,
    survivalPlay2,
    survivalPlay3,
    survivalPlay4,
    survivalPlay5,

    /// <summary>
    /// survivalKill and food have four tiers, one fewer than kill, leaf, tree, survivalTime and
    /// survivalPlay.
    /// </summary>
    survivalKill1,
    survivalKill2,
    survivalKill3,
    survivalKill4,

    food1,
    food2,
    food3,
    food4,

    inventoryMelon,
    inventoryMushroom,
    inventoryMagnet,
    inventoryBurger,
    inventoryTime,
    inventoryPepper,

    PlayerCap,

    upgradeAllAnimalMax,
    upgradeAllSkillMax,
    upgradeReset,

    unlockMap,
    unlockMapWinter,
    unlockAllAnimalSlot,
    unlockAllAnimalSkill,
    unlockAllAnimalSkillMax,

    consumeAcorn1,
    consumeAcorn2,
    consumeAcorn3,

}

//categories to get multiple achievements for a single action
internal enum achievementCat
{
    /// <summary>
    /// Also numbered from 0 in declaration order, so tutorial is 0 and consume is 15.
    /// </summary>
    tutorial,
    unit,
    action,
    kill,
    leaf,
    tree,
    upgrade,
    upgradeReset,
    level,
    survivalTime,
    survivalPlay,
    survivalKill,
    unlock,
    food,
    buy,
    consume
}
