/// <summary>
/// The class name ends in "lds"; any code that uses these constants must spell it that way.
/// </summary>
public static class GPGSlds {
	public const string achievement_flopper = "ACHIEVEMENT_FLOPPER_ID";
	public const string achievement_beast_of_the_wild = "ACHIEVEMENT_BEAST_OF_THE_WILD_ID";
	public const string achievement_general = "ACHIEVEMENT_GENERAL_ID";
	public const string achievement_bamboo_sticks = "ACHIEVEMENT_BAMBOO_STICKS_ID";
	public const string achievement_leaf_stockpiler = "ACHIEVEMENT_LEAF_STOCKPILER_ID";
	public const string achievement_swiftpaw_tiger = "ACHIEVEMENT_SWIFTPAW_TIGER_ID";
	public const string achievement_forest_hero = "ACHIEVEMENT_FOREST_HERO_ID";
	public const string achievement_the_adventurer = "ACHIEVEMENT_THE_ADVENTURER_ID";
	public const string achievement_leaf_lover = "ACHIEVEMENT_LEAF_LOVER_ID";
	public const string achievement_grocery = "ACHIEVEMENT_GROCERY_ID";
	public const string achievement_sergeant = "ACHIEVEMENT_SERGEANT_ID";
	public const string achievement_guardian_of_nature = "ACHIEVEMENT_GUARDIAN_OF_NATURE_ID";
	public const string achievement_backattack_gator = "ACHIEVEMENT_BACKATTACK_GATOR_ID";
	public const string achievement_self_challenger_my_man = "ACHIEVEMENT_SELF_CHALLENGER_MY_MAN_ID";
	public const string achievement_jack_destroyer = "ACHIEVEMENT_JACK_DESTROYER_ID";
	public const string achievement_the_stag = "ACHIEVEMENT_THE_STAG_ID";
	/// <summary>
	/// Leaderboard ids are listed here with the achievement ids; the list order has no meaning.
	/// </summary>
	public const string leaderboard_leaf_reward = "LEADERBOARD_LEAF_REWARD_ID";
	public const string achievement_self_challenger_jr = "ACHIEVEMENT_SELF_CHALLENGER_JR_ID";
	public const string achievement_kickaroo = "ACHIEVEMENT_KICKAROO_ID";
	public const string achievement_self_challenger_zealous = "ACHIEVEMENT_SELF_CHALLENGER_ZEALOUS_ID";
	public const string achievement_smashback_gorilla = "ACHIEVEMENT_SMASHBACK_GORILLA_ID";
	public const string achievement_melon_mon = "ACHIEVEMENT_MELON_MON_ID";
	public const string achievement_nature_spirit = "ACHIEVEMENT_NATURE_SPIRIT_ID";
	public const string leaderboard_survival_time = "LEADERBOARD_SURVIVAL_TIME_ID";
	public const string achievement_wanderer = "ACHIEVEMENT_WANDERER_ID";
	public const string achievement_banana_magnet = "ACHIEVEMENT_BANANA_MAGNET_ID";
	public const string achievement_wild_thing = "ACHIEVEMENT_WILD_THING_ID";
	public const string achievement_punchbag_panda = "ACHIEVEMENT_PUNCHBAG_PANDA_ID";
	/// <summary>
	/// The double underscore is part of the constant name, so callers must use it as written.
	/// </summary>
	public const string achievement__mr_beaver = "ACHIEVEMENT_MR_BEAVER_ID";
	public const string achievement_forest_dweller = "ACHIEVEMENT_FOREST_DWELLER_ID";
	public const string achievement_supreme_survivor = "ACHIEVEMENT_SUPREME_SURVIVOR_ID";
	public const string achievement_jack_whacker = "ACHIEVEMENT_JACK_WHACKER_ID";
	public const string achievement_magician = "ACHIEVEMENT_MAGICIAN_ID";
	public const string achievement_rich_furball = "ACHIEVEMENT_RICH_FURBALL_ID";
	public const string achievement_fishy_leftovers = "ACHIEVEMENT_FISHY_LEFTOVERS_ID";
	public const string achievement_spit_cobra = "ACHIEVEMENT_SPIT_COBRA_ID";
	public const string achievement_suspicious_brew = "ACHIEVEMENT_SUSPICIOUS_BREW_ID";
	public const string achievement_jack_ravanger = "ACHIEVEMENT_JACK_RAVANGER_ID";
	public const string achievement_leaf_harvester = "ACHIEVEMENT_LEAF_HARVESTER_ID";
	/// <summary>
	/// The trailing underscores are part of these constant names, while the string values end in
	/// plain "_ID".
	/// </summary>
	public const string achievement_leaf_collector___ = "ACHIEVEMENT_LEAF_COLLECTOR_ID";
	public const string achievement_snowtail_leopard = "ACHIEVEMENT_SNOWTAIL_LEOPARD_ID";
	public const string leaderboard_trees_saved = "LEADERBOARD_TREES_SAVED_ID";
	public const string achievement_almostbright_ape = "ACHIEVEMENT_ALMOSTBRIGHT_APE_ID";
	public const string leaderboard_jacks_whacked = "LEADERBOARD_JACKS_WHACKED_ID";
	public const string achievement_king_furball = "ACHIEVEMENT_KING_FURBALL_ID";
	public const string achievement_army_general = "ACHIEVEMENT_ARMY_GENERAL_ID";
	public const string achievement_outdoorsman = "ACHIEVEMENT_OUTDOORSMAN_ID";
	public const string achievement_freezing_snowball = "ACHIEVEMENT_FREEZING_SNOWBALL_ID";
	public const string achievement_strategist = "ACHIEVEMENT_STRATEGIST_ID";
	public const string achievement_storage = "ACHIEVEMENT_STORAGE_ID";
	public const string achievement_poisoner = "ACHIEVEMENT_POISONER_ID";
	public const string achievement_nature_lover = "ACHIEVEMENT_NATURE_LOVER_ID";
	public const string achievement_head_cracking_coconuts = "ACHIEVEMENT_HEAD_CRACKING_COCONUTS_ID";
	public const string achievement_leaf_kleptomaniac___ = "ACHIEVEMENT_LEAF_KLEPTOMANIAC_ID";
	public const string achievement_hottie = "ACHIEVEMENT_HOTTIE_ID";
	public const string achievement_snow_hero = "ACHIEVEMENT_SNOW_HERO_ID";
	public const string achievement_beast_trainer = "ACHIEVEMENT_BEAST_TRAINER_ID";
	public const string achievement_circus_boss = "ACHIEVEMENT_CIRCUS_BOSS_ID";
	public const string achievement_one_with_nature = "ACHIEVEMENT_ONE_WITH_NATURE_ID";
	public const string achievement_energy_saving = "ACHIEVEMENT_ENERGY_SAVING_ID";
	public const string achievement_big_belly = "ACHIEVEMENT_BIG_BELLY_ID";
	public const string achievement_rhino_3000 = "ACHIEVEMENT_RHINO_3000_ID";
	public const string achievement_zoo_keeper = "ACHIEVEMENT_ZOO_KEEPER_ID";
	public const string achievement_occupied_beehive = "ACHIEVEMENT_OCCUPIED_BEEHIVE_ID";
	public const string achievement_royal_furball = "ACHIEVEMENT_ROYAL_FURBALL_ID";
	public const string achievement_food_maniac = "ACHIEVEMENT_FOOD_MANIAC_ID";
	public const string achievement_you_are_an_animal = "ACHIEVEMENT_YOU_ARE_AN_ANIMAL_ID";
	public const string achievement_soldier = "ACHIEVEMENT_SOLDIER_ID";
	public const string achievement_tree_hugger = "ACHIEVEMENT_TREE_HUGGER_ID";
	public const string achievement_rock_n_roar_lion = "ACHIEVEMENT_ROCK_N_ROAR_LION_ID";
	public const string achievement_time_traveller = "ACHIEVEMENT_TIME_TRAVELLER_ID";
	public const string achievement_unlock_survival_mode = "ACHIEVEMENT_UNLOCK_SURVIVAL_MODE_ID";
	public const string achievement_physicist = "ACHIEVEMENT_PHYSICIST_ID";
	public const string achievement_snow_walker = "ACHIEVEMENT_SNOW_WALKER_ID";
	public const string achievement_self_challenger_senior = "ACHIEVEMENT_SELF_CHALLENGER_SENIOR_ID";
	public const string achievement_jack_assassinator = "ACHIEVEMENT_JACK_ASSASSINATOR_ID";
	public const string achievement_captain = "ACHIEVEMENT_CAPTAIN_ID";
}
