/*
 * Connects game progress to outside services from one persistent singleton. It posts scores and
 * unlocks achievements on Google Play Games or Amazon, chosen from DataManager.androidPlatform,
 * handles Game Center alongside them, and publishes progress and invites on Facebook. Store calls
 * go through Unity's Social API and are sent only when the local user is authenticated and the
 * matching OnAuth callback has recorded a login. A UI request made before sign-in is kept in flags
 * and replayed by that callback. Facebook setup runs as a chain: CallFBInit, FBInitCheck,
 * CallFBLogin, FBLoginCheck, then FacebookAfterLogin, which loads friends, checks permissions,
 * clears app requests and runs any queued action.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using GooglePlayGames;
using Common;

public class ScoreManager : MonoBehaviour {
	/// <summary>
	/// Set by the first instance to run OwnAwake; later copies destroy themselves, so other code
	/// reaches the surviving object through this field.
	/// </summary>
	internal static ScoreManager instance;
	private List<string> completedAchievements = new List<string>();
	internal bool loggedIn;
	internal bool gotAchievements;
	//Facebook
	string FriendSelectorTitle = "Help me defend the forest!";
	string FriendSelectorMessage = "Team up fierce animals and help me battle the vicious lumberjacks!";
	string FriendSelectorFilters = "";
	string FriendSelectorData = "{}";
    string FriendSelectorExcludeIds = "";
    string FriendSelectorMax = "";
    /// <summary>
    /// Pending Facebook action stored by FacebookShare, FacebookBrag or
    /// FacebookInviteFriendsUnlockLevels when the player is not logged in; FacebookAfterLogin runs
    /// it once after login and then sets it to null.
    /// </summary>
    internal Procedure facebookLoginProcedure;
	bool FBGetFriends = false;
	bool gotFacebookSession = false;
	internal bool facebookPublishPermission;
	internal bool facebookFriendsPermission;

	//twitter
	bool canUseTweetSheet;

	bool dBFacebookPress = false;
	bool dBFacebookAskPermission = false;
	bool dBTwitterPress = false;
	bool twitterInit = false;
	bool mainMenuTwitterPress = false;
	/// <summary>
	/// Records that the leaderboard was requested before sign-in, so the platform's OnAuth callback
	/// can open it on success. If this and openAchievementUI are both set, OnAuth shows only the
	/// leaderboard and clears both.
	/// </summary>
	bool openLeaderboardUI = false;
	bool openAchievementUI = false;
	/// <summary>
	/// When true, FacebookPermissionCallback asks for publish permission if it was not granted. The
	/// share, brag and unlock-by-invite flows set it to false so they need only read permissions.
	/// </summary>
	internal bool askForFBPublishPermssion = true;
	/// <summary>
	/// initFB and loginFB stop CallFBInit and CallFBLogin from starting a second init or login
	/// while one is running. FBInitCheck clears initFB, and FBLoginCheck and LoginCallback clear
	/// loginFB.
	/// </summary>
	bool initFB =  false;
	bool loginFB = false;
	/// <summary>
	/// Set when login fails or the invite-to-unlock request returns nothing usable;
	/// FacebookLoginWindow stops waiting as soon as this is true and shows its failure text.
	/// </summary>
	bool FBLoginError = false;
	/// <summary>
	/// Asks the next FacebookLoginWindowCheck to open the waiting window; that check always resets
	/// it to false, so each request opens the window at most once.
	/// </summary>
	internal bool showFacebookLoginWindow = false;

	/// <summary>
	/// An extra goal FacebookLoginWindow waits for: FacebookInviteFriendsUnlockLevels sets it to
	/// false, and FBUnlockLevelsCallback sets it back to true once invites were sent.
	/// </summary>
	bool facebookFinalGoal = true;
	/// <summary>
	/// Becomes true at the end of FacebookParseFriendsData. FBLoginCheck skips FacebookAfterLogin
	/// when it is already true, and CallFBInit and CallFBLogin reset it before each new attempt.
	/// </summary>
	internal bool facebookFullInitComplete = false;
	internal bool FBLoginReward = false;
	internal bool facebookNewFriendsData = false;
	internal bool facebookRetrievingFriends = false;
	internal bool facebookReachable = false;
	/// <summary>
	/// Rebuilt by FacebookParseFriendsData from the invitable-friends response. Each entry maps the
	/// response keys to string values and always has an id longer than ten characters and a trimmed
	/// name longer than two.
	/// </summary>
	internal List<Dictionary<string,string>> facebookFriends = new List<Dictionary<string, string>>();
	/// <summary>
	/// Maps an achievement type number to the query string for the Facebook achievement object.
	/// Keys run from 1 to 34 and from 37 to 41; FacebookPostAchievement builds a generic query for
	/// every other type.
	/// </summary>
	Dictionary<int,string> facebookAchievementList = new Dictionary<int, string>(){
		{1,"kind=unit&type=ape"},
		{2,"kind=unit&type=gorilla"},
		{3,"kind=unit&type=tiger"},
		{4,"kind=unit&type=crocodile"},
		{5,"kind=unit&type=cobra"},
		{6,"kind=unit&type=panda"},
		{7,"kind=unit&type=kangaroo"},
		{8,"kind=unit&type=deer"},
		{9,"kind=unit&type=lion"},
		{10,"kind=unit&type=rhino"},
		{11,"kind=unit&type=leopard"},
		{12,"kind=action&type=instantBanana"},
		{13,"kind=action&type=coconuts"},
		{14,"kind=action&type=playerBig"},
		{15,"kind=action&type=bambooSticks"},
		{16,"kind=action&type=beeHive"},
		{17,"kind=action&type=beaver"},
		{18,"kind=action&type=fish"},
		{19,"kind=action&type=snowball"},
		{20,"kind=jack&type=jack100"},
		{21,"kind=jack&type=jack500"},
		{22,"kind=jack&type=jack1000"},
		{23,"kind=jack&type=jack2000"},
		{24,"kind=jack&type=jack3000"},
		{25,"kind=acorn&type=acorn100"},
		{26,"kind=acorn&type=acorn500"},
		{27,"kind=acorn&type=acorn1000"},
		{28,"kind=acorn&type=acorn2000"},
		{29,"kind=acorn&type=acorn3000"},
		{30,"kind=tree&type=tree10"},
		{31,"kind=tree&type=tree50"},
		{32,"kind=tree&type=tree100"},
		{33,"kind=tree&type=tree200"},
		{34,"kind=tree&type=tree300"},
		{37,"kind=time&type=time5"},
		{38,"kind=time&type=time10"},
		{39,"kind=time&type=time20"},
		{40,"kind=time&type=time30"},
		{41,"kind=time&type=time60"},
	};
	//game center
	bool useGameCenter;
	bool useGoogle;
	bool gameCenterInit = false;
	bool gameCenterLoggedIn = false;
	bool gameCenterGotA = false;
	/// <summary>
	/// Achievement states cached by GameCenterOnLoadAC and read by GameCenterANotCompleted.
	/// </summary>
	UnityEngine.SocialPlatforms.IAchievement[] gameCenterAList;
	/// <summary>
	/// Game Center ids for achievement types 0 to 72 except 64; GameCenterAddAchievement ignores
	/// any other type.
	/// </summary>
	Dictionary<int, string> gameCenterAchievementList = new Dictionary<int, string>(){
		{0,"tutorial"},
		{1,"lumberwhackape"},
		{2,"lumberwhackgorilla"},
		{3,"lumberwhacktiger"},
		{4,"lumberwhackcrocodile"},
		{5,"lumberwhackcobra"},
		{6,"lumberwhackpanda"},
		{7,"lumberwhackkangaroo"},
		{8,"lumberwhackdeer"},
		{9,"lumberwhacklion"},
		{10,"lumberwhackrhino"},
		{11,"lumberwhackleopard"},
		{12,"lumberwhackinstantBanana"},
		{13,"lumberwhackcoconuts"},
		{14,"lumberwhackplayerBig"},
		{15,"lumberwhackbambooSticks"},
		{16,"lumberwhackbeeHive"},
		{17,"lumberwhackbeaver"},
		{18,"lumberwhackfish"},
		{19,"lumberwhacksnowball"},
		{20,"lumberwhackjack100"},
		{21,"lumberwhackjack500"},
		{22,"lumberwhackjack1000"},
		{23,"lumberwhackjack2000"},
		{24,"lumberwhackjack3000"},
		{25,"lumberwhackacorn100"},
		{26,"lumberwhackacorn500"},
		{27,"lumberwhackacorn1000"},
		{28,"lumberwhackacorn2000"},
		{29,"lumberwhackacorn3000"},
		{30,"lumberwhacktree10"},
		{31,"lumberwhacktree50"},
		{32,"lumberwhacktree100"},
		{33,"lumberwhacktree200"},
		{34,"lumberwhacktree300"},
		{35,"clearAllLevels"},
		{36,"clearAllWinterLevels"},
		{37,"lumberwhacktime5"},
		{38,"lumberwhacktime10"},
		{39,"lumberwhacktime20"},
		{40,"lumberwhacktime30"},
		{41,"lumberwhacktime60"},
		{42,"lumberwhackendlessUnlock"},
		{43,"survivalPlay2"},
		{44,"survivalPlay3"},
		{45,"survivalPlay4"},
		{46,"survivalPlay5"},
		{47,"survivalKill1"},
		{48,"survivalKill2"},
		{49,"survivalKill3"},
		{50,"survivalKill4"},
		{51,"food1"},
		{52,"food2"},
		{53,"food3"},
		{54,"food4"},
		{55,"consume1"},
		{56,"consume2"},
		{57,"consume3"},
		{58,"consume4"},
		{59,"consume5"},
		{60,"consume6"},
		{61,"consume7"},
		{62,"upgrade1"},
		{63,"upgrade2"},
		{65,"unlockAll1"},
		{66,"unlockAll1Winter"},
		{67,"unlockAll2"},
		{68,"unlockAll3"},
		{69,"unlockAll4"},
		{70,"consumeAcorn1"},
		{71,"consumeAcorn2"},
		{72,"consumeAcorn3"},
		};
	//amazon
	bool useAmazon;
	bool amazonInit = false;
	bool amazonLoggedIn = false;
	bool amazonGotA = false;
	UnityEngine.SocialPlatforms.IAchievement[] amazonAList;
	/// <summary>
	/// Amazon ids for types 1 to 34 and 37 to 41. AmazonAddAchievement ignores any other type
	/// without a message, so type 36, for example, is never reported on Amazon.
	/// </summary>
	Dictionary<int, string> amazonAchievementList = new Dictionary<int, string>(){
		{1,"ape"},
		{2,"gorilla"},
		{3,"tiger"},
		{4,"crocodile"},
		{5,"cobra"},
		{6,"panda"},
		{7,"kangaroo"},
		{8,"deer"},
		{9,"lion"},
		{10,"rhino"},
		{11,"leopard"},
		{12,"instantBanana"},
		{13,"coconuts"},
		{14,"playerBig"},
		{15,"bambooSticks"},
		{16,"beeHive"},
		{17,"beaver"},
		{18,"fish"},
		{19,"snowball"},
		{20,"jack100"},
		{21,"jack500"},
		{22,"jack1000"},
		{23,"jack2000"},
		{24,"jack3000"},
		{25,"leaf100"},
		{26,"leaf500"},
		{27,"leaf1000"},
		{28,"leaf2000"},
		{29,"leaf3000"},
		{30,"tree10"},
		{31,"tree50"},
		{32,"tree100"},
		{33,"tree200"},
		{34,"tree300"},
		{37,"time5"},
		{38,"time10"},
		{39,"time20"},
		{40,"time30"},
		{41,"time60"},
		};
	//google
	bool googleInit = false;
	bool googleLoggedIn = false;
	bool googleGotA = false;
	/// <summary>
	/// Leaderboard ids passed to Social.ReportScore when Google Play Games is active; the Amazon
	/// calls use fixed names such as leaf or tree instead.
	/// </summary>
	string googleLeaderboardLeafs = "GOOGLE_LEADERBOARD_LEAFS_ID";
	string googleLeaderboardTrees = "GOOGLE_LEADERBOARD_TREES_ID";
	string googleLeaderboardJacks = "GOOGLE_LEADERBOARD_JACKS_ID";
	string googleLeaderboardEndless = "GOOGLE_LEADERBOARD_ENDLESS_ID";
	UnityEngine.SocialPlatforms.IAchievement[] googleAList;
	/// <summary>
	/// Google achievement ids for types 0 to 72, keyed by the same type number the game passes to
	/// AddAchievement.
	/// </summary>
	Dictionary<int, string> googleAchievementList = new Dictionary<int, string>(){
		{0,"GOOGLE_ACHIEVEMENT_ID_00"},
		{1,"GOOGLE_ACHIEVEMENT_ID_01"},
		{2,"GOOGLE_ACHIEVEMENT_ID_02"},
		{3,"GOOGLE_ACHIEVEMENT_ID_03"},
		{4,"GOOGLE_ACHIEVEMENT_ID_04"},
		{5,"GOOGLE_ACHIEVEMENT_ID_05"},
		{6,"GOOGLE_ACHIEVEMENT_ID_06"},
		{7,"GOOGLE_ACHIEVEMENT_ID_07"},
		{8,"GOOGLE_ACHIEVEMENT_ID_08"},
		{9,"GOOGLE_ACHIEVEMENT_ID_09"},
		{10,"GOOGLE_ACHIEVEMENT_ID_10"},
		{11,"GOOGLE_ACHIEVEMENT_ID_11"},
		{12,"GOOGLE_ACHIEVEMENT_ID_12"},
		{13,"GOOGLE_ACHIEVEMENT_ID_13"},
		{14,"GOOGLE_ACHIEVEMENT_ID_14"},
		{15,"GOOGLE_ACHIEVEMENT_ID_15"},
		{16,"GOOGLE_ACHIEVEMENT_ID_16"},
		{17,"GOOGLE_ACHIEVEMENT_ID_17"},
		{18,"GOOGLE_ACHIEVEMENT_ID_18"},
		{19,"GOOGLE_ACHIEVEMENT_ID_19"},
		{20,"GOOGLE_ACHIEVEMENT_ID_20"},
		{21,"GOOGLE_ACHIEVEMENT_ID_21"},
		{22,"GOOGLE_ACHIEVEMENT_ID_22"},
		{23,"GOOGLE_ACHIEVEMENT_ID_23"},
		{24,"GOOGLE_ACHIEVEMENT_ID_24"},
		{25,"GOOGLE_ACHIEVEMENT_ID_25"},
		{26,"GOOGLE_ACHIEVEMENT_ID_26"},
		{27,"GOOGLE_ACHIEVEMENT_ID_27"},
		{28,"GOOGLE_ACHIEVEMENT_ID_28"},
		{29,"GOOGLE_ACHIEVEMENT_ID_29"},
		{30,"GOOGLE_ACHIEVEMENT_ID_30"},
		{31,"GOOGLE_ACHIEVEMENT_ID_31"},
		{32,"GOOGLE_ACHIEVEMENT_ID_32"},
		{33,"GOOGLE_ACHIEVEMENT_ID_33"},
		{34,"GOOGLE_ACHIEVEMENT_ID_34"},
		{35,"GOOGLE_ACHIEVEMENT_ID_35"},
		{36,"GOOGLE_ACHIEVEMENT_ID_36"},
		{37,"GOOGLE_ACHIEVEMENT_ID_37"},
		{38,"GOOGLE_ACHIEVEMENT_ID_38"},
		{39,"GOOGLE_ACHIEVEMENT_ID_39"},
		{40,"GOOGLE_ACHIEVEMENT_ID_40"},
		{41,"GOOGLE_ACHIEVEMENT_ID_41"},
		{42,"GOOGLE_ACHIEVEMENT_ID_42"},
		{43,"GOOGLE_ACHIEVEMENT_ID_43"},
		{44,"GOOGLE_ACHIEVEMENT_ID_44"},
		{45,"GOOGLE_ACHIEVEMENT_ID_45"},
		{46,"GOOGLE_ACHIEVEMENT_ID_46"},
		{47,"GOOGLE_ACHIEVEMENT_ID_47"},
		{48,"GOOGLE_ACHIEVEMENT_ID_48"},
		{49,"GOOGLE_ACHIEVEMENT_ID_49"},
		{50,"GOOGLE_ACHIEVEMENT_ID_50"},
		{51,"GOOGLE_ACHIEVEMENT_ID_51"},
		{52,"GOOGLE_ACHIEVEMENT_ID_52"},
		{53,"GOOGLE_ACHIEVEMENT_ID_53"},
		{54,"GOOGLE_ACHIEVEMENT_ID_54"},
		{55,"GOOGLE_ACHIEVEMENT_ID_55"},
		{56,"GOOGLE_ACHIEVEMENT_ID_56"},
		{57,"GOOGLE_ACHIEVEMENT_ID_57"},
		{58,"GOOGLE_ACHIEVEMENT_ID_58"},
		{59,"GOOGLE_ACHIEVEMENT_ID_59"},
		{60,"GOOGLE_ACHIEVEMENT_ID_60"},
		{61,"GOOGLE_ACHIEVEMENT_ID_61"},
		{62,"GOOGLE_ACHIEVEMENT_ID_62"},
		{63,"GOOGLE_ACHIEVEMENT_ID_63"},
		{64,"GOOGLE_ACHIEVEMENT_ID_64"},
		{65,"GOOGLE_ACHIEVEMENT_ID_65"},
		{66,"GOOGLE_ACHIEVEMENT_ID_66"},
		{67,"GOOGLE_ACHIEVEMENT_ID_67"},
		{68,"GOOGLE_ACHIEVEMENT_ID_68"},
		{69,"GOOGLE_ACHIEVEMENT_ID_69"},
		{70,"GOOGLE_ACHIEVEMENT_ID_70"},
		{71,"GOOGLE_ACHIEVEMENT_ID_71"},
		{72,"GOOGLE_ACHIEVEMENT_ID_72"},
	};


	/// <summary>
	/// Unity calls Awake before Start; all setup lives in OwnAwake.
	/// </summary>
	public void Awake()
	{
		OwnAwake();
	}

	void OwnAwake()
	{
		// Singleton guard: the first instance survives scene loads through DontDestroyOnLoad, and
		// any later copy is destroyed.
		if(instance == null)
		{
			instance = this;
			DontDestroyOnLoad(transform.gameObject);

			// Sets exactly one of useAmazon and useGoogle from the build's Android platform.
			// AddAchievement and the post-score methods branch on these flags; useGameCenter turns
			// on only after a successful GameCenterOnAuth.
			if(DataManager.androidPlatform == androidPlatforms.amazon)
			{
				useAmazon = true;
				useGoogle = false;
			}
			else
			{
				useAmazon = false;
				useGoogle = true;
			}
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Routes on DataManager.androidPlatform directly. The chosen platform method either shows the
	/// leaderboard or starts sign-in and shows it from the auth callback.
	/// </summary>
	internal void OpenScore()
	{
		if(DataManager.androidPlatform != androidPlatforms.amazon)
		{
			GoogleDisplayLeaderboard();
		}
		else
		{
			AmazonDisplayLeaderboard();
		}
	}

	/// <summary>
	/// Non-Amazon builds go to Google Play Games and Amazon builds go to Amazon. Each either opens
	/// the system achievements UI or starts sign-in and lets the auth callback open it.
	/// </summary>
	internal void OpenAchievement()
	{
		if(DataManager.androidPlatform != androidPlatforms.amazon)
		{
			GoogleOpenAchievement();
		}
		else
		{
			AmazonOpenAchievement();
		}
	}

	/// <summary>
	/// Same routing as OpenScore.
	/// </summary>
	internal void DisplayLeaderboard()
	{
		if(DataManager.androidPlatform != androidPlatforms.amazon)
		{
			GoogleDisplayLeaderboard();
		}
		else
		{
			AmazonDisplayLeaderboard();
		}
	}

	/// <summary>
	/// Reports an achievement type to the active store, but only when the local user is
	/// authenticated and the matching OnAuth callback has recorded a login. Otherwise the call is
	/// dropped, not queued. The update parameter is not read here.
	/// </summary>
	internal void AddAchievement(int type,bool update = false){
		if(useGoogle && DataManager.androidPlatform != androidPlatforms.amazon)
		{
			if(Social.localUser != null && Social.localUser.authenticated && googleLoggedIn){
				GoogleAddAchievement(type);
			}
		}
		else if(useAmazon)
		{
			if(Social.localUser != null && Social.localUser.authenticated && amazonLoggedIn){
				// After the report, the reload refreshes amazonAList only when amazonGotA is
				// false, which AmazonOnUnlockAC sets after a successful unlock.
				AmazonAddAchievement(type);
				AmazonReloadAchievement();
			}
		}
		else if(useGameCenter)
		{
		}
	}

	/// <summary>
	/// Posts the saved leaf total, the tree count for the normal map and this run's kills for the
	/// current save slot. Store reports need a signed-in user. The Facebook post depends only on
	/// the facebook setting and on the checks inside FacebookPostScore.
	/// </summary>
	internal void VictoryPostScore(){
		int leaves = DataManager.instance.GetLeafSavedAmount(DataManager.saveSlot);
		int trees = DataManager.instance.TreeSavedAmount(DataManager.saveSlot, mapTypes.normal, true);
		if(useGoogle  && DataManager.androidPlatform != androidPlatforms.amazon)
		{
			if(Social.localUser != null && Social.localUser.authenticated && googleLoggedIn){
				Social.ReportScore(leaves, googleLeaderboardLeafs, GoogleOnSubmitScore);
				Social.ReportScore(trees, googleLeaderboardTrees, GoogleOnSubmitScore);
				Social.ReportScore(DataManager.enemiesKilled, googleLeaderboardJacks, GoogleOnSubmitScore);
			}
		}
		else if(useAmazon)
		{
			if(Social.localUser != null && Social.localUser.authenticated && amazonLoggedIn){
				// Amazon leaderboards are addressed by short fixed names rather than by the Google
				// id fields.
				Social.ReportScore(leaves, "leaf", AmazonOnSubmitScore);
				Social.ReportScore(trees, "tree", AmazonOnSubmitScore);
				Social.ReportScore(DataManager.enemiesKilled, "jack", AmazonOnSubmitScore);
			}
		}
		else if(useGameCenter)
		{
		}
		if(DataManager.settings["facebook"] == 1){
			// Uses the same argument mapping as EndlessPostScore; time is 0 for a level victory.
			FacebookPostScore("victory",trees,DataManager.enemiesKilled,leaves,0);
		}
	}

	/// <summary>
	/// A defeat reports leaves and kills but no tree count, and the Facebook post passes 0 trees.
	/// </summary>
	internal void DefeatPostScore(){
		int leaves = DataManager.instance.GetLeafSavedAmount(DataManager.saveSlot);
		if(useGoogle  && DataManager.androidPlatform != androidPlatforms.amazon)
		{
			if(Social.localUser != null && Social.localUser.authenticated && googleLoggedIn){
				Social.ReportScore(leaves, googleLeaderboardLeafs, GoogleOnSubmitScore);
				Social.ReportScore(DataManager.enemiesKilled, googleLeaderboardJacks, GoogleOnSubmitScore);
			}
		}
		else if(useAmazon)
		{
			if(Social.localUser != null && Social.localUser.authenticated && amazonLoggedIn){
				Social.ReportScore(leaves, "leaf", AmazonOnSubmitScore);
				Social.ReportScore(DataManager.enemiesKilled, "jack", AmazonOnSubmitScore);
			}
		}
		else if(useGameCenter)
		{

		}
		if(DataManager.settings["facebook"] == 1){
			FacebookPostScore("defeat",0,DataManager.enemiesKilled,leaves,0);
		}
	}

	/// <summary>
	/// Endless mode adds the survival time. Google receives endlessTimeScore unchanged, while
	/// Amazon receives it divided by 60 and rounded to whole minutes.
	/// </summary>
	internal void EndlessPostScore(){
		int leaves = DataManager.instance.GetLeafSavedAmount(DataManager.saveSlot);
		if(useGoogle  && DataManager.androidPlatform != androidPlatforms.amazon){
			if(Social.localUser != null && Social.localUser.authenticated && googleLoggedIn){
				Social.ReportScore(DataManager.endlessTimeScore, googleLeaderboardEndless, GoogleOnSubmitScore);
				Social.ReportScore(leaves, googleLeaderboardLeafs, GoogleOnSubmitScore);
				Social.ReportScore(DataManager.enemiesKilled, googleLeaderboardJacks, GoogleOnSubmitScore);
			}
		}
		else if(useAmazon)
		{
			if(Social.localUser != null && Social.localUser.authenticated && amazonLoggedIn){
				// For example, an endlessTimeScore of 600 reaches Amazon as 10.
				Social.ReportScore(Mathf.RoundToInt(DataManager.endlessTimeScore/60), "time", AmazonOnSubmitScore);
				Social.ReportScore(leaves, "leaf", AmazonOnSubmitScore);
				Social.ReportScore(DataManager.enemiesKilled, "jack", AmazonOnSubmitScore);
			}
		}
		else if(useGameCenter)
		{

		}
		if(DataManager.settings["facebook"] == 1){
			// FacebookPostScore takes (type, tree, acorn, jack, time), so the leaf amount is
			// passed as jack and the kill count as acorn.
			FacebookPostScore("endless",0,DataManager.enemiesKilled,leaves,Mathf.FloorToInt(DataManager.endlessTimeScore/60));
		}
	}

	/// <summary>
	/// Resubmits the stored totals of all three save slots. Each guard returns early when its store
	/// is selected but not signed in, or when the build's platform does not match that store.
	/// </summary>
	internal void UpdateScore(){
		if(useGoogle){
			if(Social.localUser == null || !Social.localUser.authenticated || !googleLoggedIn || DataManager.androidPlatform == androidPlatforms.amazon)
				return;
		}
		if(useAmazon)
		{
			if(Social.localUser == null || !Social.localUser.authenticated || !amazonLoggedIn || DataManager.androidPlatform != androidPlatforms.amazon)
				return;
		}

		int actual = 0;
		// Slots are numbered 1 to 3, and a slot with nothing saved (0) is skipped. If slot 1 has 0
		// leaves and slot 2 has 340, only 340 is reported.
		for(int k = 1; k < 4; k++){
			actual = DataManager.instance.GetLeafSavedAmount(k);
			if(actual > 0){
				if(useGoogle)
				{
					Social.ReportScore(actual, googleLeaderboardLeafs, GoogleOnSubmitScore);
				}
				else if(useAmazon)
				{
					Social.ReportScore(actual, "leaf", AmazonOnSubmitScore);
				}
				else if(useGameCenter)
				{

				}
			}
		}
		for(int k = 1; k < 4; k++){
			actual = DataManager.instance.TreeSavedAmount(k, mapTypes.normal, true);
			if(actual > 0){
				if(useGoogle)
				{
					Social.ReportScore(actual, googleLeaderboardTrees, GoogleOnSubmitScore);
				}
				else if(useAmazon)
				{
					Social.ReportScore(actual, "tree", AmazonOnSubmitScore);
				}
				else if(useGameCenter)
				{

				}
			}
		}
			
		// Kills and endless scores are read straight from each slot's save dictionary; each value
		// is the first element of its list.
		Dictionary<string, List<int>> saveData = null;
		for(int k = 1; k < 4; k++){
			switch(k){
				case 1:
					saveData = DataManager.instance.variablesforSaving.saveSlot1;
					break;
				case 2:
					saveData = DataManager.instance.variablesforSaving.saveSlot2;
					break;
				case 3:
					saveData = DataManager.instance.variablesforSaving.saveSlot3;
					break;
			}
			if(saveData != null){
				// Only active slots are reported. Endless scores under 60 are skipped, so Amazon
				// never receives a time of 0 minutes.
				if(saveData["active"][0] == 1){
					if(saveData["enemiesKilled"] != null && saveData["enemiesKilled"][0] > 0){
						actual = saveData["enemiesKilled"][0];
						if(useGoogle)
						{
							Social.ReportScore(actual, googleLeaderboardJacks, GoogleOnSubmitScore);
						}
						else if(useAmazon)
						{
							Social.ReportScore(actual, "jack", AmazonOnSubmitScore);
						}
						else if(useGameCenter)
						{

						}
					}
					if(saveData["endlessScore"] != null && saveData["endlessScore"][0] >= 60){
						actual = saveData["endlessScore"][0];
						if(useGoogle)
						{
							Social.ReportScore(actual, googleLeaderboardEndless, GoogleOnSubmitScore);
						}
						else if(useAmazon)
						{
							// actual is an int, so the division truncates before rounding: 150
							// becomes 150/60 = 2.
							Social.ReportScore(Mathf.RoundToInt(actual/60), "time", AmazonOnSubmitScore);
						}
						else if(useGameCenter)
						{

						}
					}
				}
			}
		}
	}
		

	//amazon
	internal void AmazonInit(){
		if(!amazonInit && DataManager.androidPlatform == androidPlatforms.amazon) {
		}
	}

	void AmazonLogin(){
	}

	/// <summary>
	/// Shows the Amazon connect button until the amazon setting is 1, then shows the signed-in
	/// button instead. The mail feedback button moves next to whichever is visible, with x
	/// positions taken from the Google Play button transforms. On non-Amazon builds both Amazon
	/// buttons are hidden.
	/// </summary>
	internal void AmazonMainMenuButton(){
		if(DataManager.androidPlatform == androidPlatforms.amazon){
			if(DataManager.settings["amazon"] == 0){
				if(PrefabManager.instance.amazonConnectButton != null){
					PrefabManager.instance.amazonConnectButton.gameObject.SetActive(true);
				}
				if(PrefabManager.instance.amazonButton != null){
					PrefabManager.instance.amazonButton.gameObject.SetActive(false);
				}
				if(PrefabManager.instance.mailFeedbackButton != null){
					// With no horizontal camera offset, the mail button goes 1.29 units lower at
					// the Google button's x; otherwise it goes 2.2 units to the right of the
					// connect button.
					if(GuiSize.cameraHOffset == 0){
						PrefabManager.instance.mailFeedbackButton.localPosition = new Vector2(PrefabManager.instance.googlePlayButton.localPosition.x,
						PrefabManager.instance.mailFeedbackButton.localPosition.y - 1.29f);
					}
					else{
						PrefabManager.instance.mailFeedbackButton.localPosition = new Vector2(PrefabManager.instance.googlePlayConnectButton.localPosition.x + 2.2f,
						PrefabManager.instance.mailFeedbackButton.localPosition.y);
					}
				}
			}
			else{
				if(PrefabManager.instance.amazonButton != null){
					PrefabManager.instance.amazonButton.gameObject.SetActive(true);
				}
				if(PrefabManager.instance.amazonConnectButton != null){
					PrefabManager.instance.amazonConnectButton.gameObject.SetActive(false);
				}
				if(PrefabManager.instance.mailFeedbackButton != null){
					PrefabManager.instance.mailFeedbackButton.localPosition = new Vector2(PrefabManager.instance.googlePlayButton.localPosition.x + 1.3f,
					PrefabManager.instance.mailFeedbackButton.localPosition.y);
				}
			}
		}
		else{
			if(PrefabManager.instance.amazonConnectButton != null){
				PrefabManager.instance.amazonConnectButton.gameObject.SetActive(false);
			}
			if(PrefabManager.instance.amazonButton != null){
				PrefabManager.instance.amazonButton.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// When the user is not signed in, openLeaderboardUI is set so AmazonOnAuth can show the
	/// leaderboard once sign-in succeeds.
	/// </summary>
	internal void AmazonDisplayLeaderboard(){
		if(Social.Active.localUser != null && Social.Active.localUser.authenticated) {
			openLeaderboardUI = false;
			Social.ShowLeaderboardUI();
		}
		else
		{
			openLeaderboardUI = true;
			AmazonLogin();
		}
	}

	internal void AmazonOpenAchievement(){
		if(Social.Active.localUser != null && Social.Active.localUser.authenticated) {
			openAchievementUI = false;
			Social.ShowAchievementsUI();
		}
		else
		{
			openAchievementUI = true;
			AmazonLogin();
		}
	}

	/// <summary>
	/// Returns false only when the cached list has an entry with this id marked completed. With no
	/// cached list or no authenticated user it returns true, so the progress report is still sent.
	/// </summary>
	bool AmazonANotCompleted(string aId){
		if(amazonAList != null){
			if(Social.Active.localUser != null && Social.Active.localUser.authenticated) {
				for(int i = 0; i < amazonAList.Length; i++){
					if(amazonAList[i].id == aId && amazonAList[i].completed){
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Loads the achievement list only when no fresh copy is cached; the result arrives in
	/// AmazonOnLoadAC.
	/// </summary>
	void AmazonReloadAchievement(){
		if(!amazonGotA && Social.Active.localUser != null && Social.Active.localUser.authenticated) {
			Social.LoadAchievements(AmazonOnLoadAC);
		}
	}

	internal void AmazonAddAchievement(int type){
		if(amazonAchievementList.ContainsKey(type) && AmazonANotCompleted(amazonAchievementList[type])){
			// A progress value of 100 marks the achievement as unlocked.
			Social.ReportProgress(amazonAchievementList[type],100f,AmazonOnUnlockAC);
		}
	}
		

	//amazon callbacks
	public void AmazonOnAuth(bool result) {
		// Handles only the first successful sign-in. Once amazonLoggedIn is true later calls are
		// ignored, while a failed result leaves it false so a retry can still succeed.
		if(!amazonLoggedIn){
			amazonLoggedIn = result;
			if(result) {
				// Saving amazon=1 is what makes AmazonMainMenuButton show the signed-in button.
				if(DataManager.settings["amazon"] != 1) {
					DataManager.settings["amazon"] = 1;
					DataManager.instance.SaveSettings();
				}
				if(!amazonGotA){
					Social.LoadAchievements(AmazonOnLoadAC);
				}
				if(GameManager.instance.gameScene == gameScenes.mainMenu){
					AmazonMainMenuButton();
				}
				// Replays a UI request made before sign-in. The leaderboard wins if both were
				// requested, and both flags are cleared afterwards.
				if(openLeaderboardUI){
					AmazonDisplayLeaderboard();
				}
				else if(openAchievementUI){
					AmazonOpenAchievement();
				}
				openAchievementUI = false;
				openLeaderboardUI = false;
			}
		}
	}

	public void AmazonOnSubmitScore(bool result) {
	}

	/// <summary>
	/// A null result leaves the previous cache and amazonGotA unchanged.
	/// </summary>
	public void AmazonOnLoadAC(UnityEngine.SocialPlatforms.IAchievement[] achievements) {
		if(achievements != null){
			amazonAList = achievements;
			amazonGotA = true;
		}
	}

	public void AmazonOnSubmitAC (bool result) {
	}

	/// <summary>
	/// A successful unlock marks the cache stale so the next reload fetches fresh completion
	/// states.
	/// </summary>
	public void AmazonOnUnlockAC (bool result) {
		if(result){
			amazonGotA = false;
		}
	}




	//google
	internal void GoogleInit(){
		// Activating PlayGamesPlatform makes it the backend behind the Social calls. googleInit
		// makes this run at most once while the object lives, and the method goes straight on to
		// GoogleLogin.
		if(!googleInit && DataManager.androidPlatform != androidPlatforms.amazon){
			PlayGamesPlatform.Activate();
			googleInit = true;
			GoogleLogin();
		}
	}

	/// <summary>
	/// Calling this before init runs GoogleInit, which calls back here with googleInit set, so
	/// either entry point ends in one Authenticate call. Nothing happens when the user is already
	/// authenticated.
	/// </summary>
	public void GoogleLogin(){
		if(googleInit){
			if(Social.localUser != null && !Social.localUser.authenticated && DataManager.androidPlatform != androidPlatforms.amazon){
				if(DataManager.settings["googlePlay"] == 1){
					Social.localUser.Authenticate(GoogleOnAuth);
				}
				else{
					Social.localUser.Authenticate(GoogleOnAuth);
				}
			}
		}
		else{
			GoogleInit();
		}
	}

	/// <summary>
	/// Mirrors AmazonMainMenuButton for the googlePlay setting, with the same offsets for the mail
	/// feedback button.
	/// </summary>
	internal void GoogleMainMenuButton(){
		if(DataManager.androidPlatform != androidPlatforms.amazon){
			if(DataManager.settings["googlePlay"] == 0){
				if(PrefabManager.instance.googlePlayConnectButton != null){
					PrefabManager.instance.googlePlayConnectButton.gameObject.SetActive(true);
				}
				if(PrefabManager.instance.googlePlayButton != null){
					PrefabManager.instance.googlePlayButton.gameObject.SetActive(false);
				}
				if(PrefabManager.instance.mailFeedbackButton != null){
					if(GuiSize.cameraHOffset == 0){
						PrefabManager.instance.mailFeedbackButton.localPosition = new Vector2(PrefabManager.instance.googlePlayButton.localPosition.x,
						PrefabManager.instance.mailFeedbackButton.localPosition.y - 1.29f);
					}
					else{
						PrefabManager.instance.mailFeedbackButton.localPosition = new Vector2(PrefabManager.instance.googlePlayConnectButton.localPosition.x + 2.2f,
						PrefabManager.instance.mailFeedbackButton.localPosition.y);
					}
				}
			}
			else{
				if(PrefabManager.instance.googlePlayButton != null){
					PrefabManager.instance.googlePlayButton.gameObject.SetActive(true);
				}
				if(PrefabManager.instance.googlePlayConnectButton != null){
					PrefabManager.instance.googlePlayConnectButton.gameObject.SetActive(false);
				}
				if(PrefabManager.instance.mailFeedbackButton != null){
					PrefabManager.instance.mailFeedbackButton.localPosition = new Vector2(PrefabManager.instance.googlePlayButton.localPosition.x + 1.3f,
					PrefabManager.instance.mailFeedbackButton.localPosition.y);
				}
			}
		}
		else{
			if(PrefabManager.instance.googlePlayConnectButton != null){
				PrefabManager.instance.googlePlayConnectButton.gameObject.SetActive(false);
			}
			if(PrefabManager.instance.googlePlayButton != null){
				PrefabManager.instance.googlePlayButton.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Uses the same deferred pattern: without an authenticated user the request is remembered and
	/// GoogleOnAuth opens the leaderboard.
	/// </summary>
	internal void GoogleDisplayLeaderboard(){
		if(Social.localUser != null && Social.localUser.authenticated) {
			openLeaderboardUI = false;
			Social.ShowLeaderboardUI();
		}
		else
		{
			openLeaderboardUI = true;
			GoogleLogin();
		}
	}

	internal void GoogleOpenAchievement(){
		if(Social.localUser != null && Social.localUser.authenticated) {
			openAchievementUI = false;
			Social.ShowAchievementsUI();
		}
		else
		{
			openAchievementUI = true;
			GoogleLogin();
		}
	}

	/// <summary>
	/// Returns true for every id, so the ContainsKey test in GoogleAddAchievement is the only
	/// filter.
	/// </summary>
	bool GoogleANotCompleted(string aId){
		return true;
	}

	void GoogleReloadAchievement(){
		if(!googleGotA && Social.localUser != null && Social.localUser.authenticated) {
		}
	}
		
	/// <summary>
	/// Types missing from googleAchievementList are ignored; a known type is reported at 100
	/// percent progress.
	/// </summary>
	internal void GoogleAddAchievement(int type){
		if(googleAchievementList.ContainsKey(type) && GoogleANotCompleted(googleAchievementList[type])){
			Social.ReportProgress(googleAchievementList[type],100f,GoogleOnUnlockAC);
		}
	}
		

	//google callbacks
	public void GoogleOnAuth(bool result) {
		// Handled like AmazonOnAuth: only the first success counts, googlePlay=1 is saved, the
		// main menu buttons refresh when on the main menu, and a pending UI request is replayed.
		if(!googleLoggedIn){
			googleLoggedIn = result;
			if(result) {
				if(DataManager.settings["googlePlay"] != 1) {
					DataManager.settings["googlePlay"] = 1;
					DataManager.instance.SaveSettings();
				}
				if(GameManager.instance.gameScene == gameScenes.mainMenu){
					GoogleMainMenuButton();
				}
				if(openLeaderboardUI){
					GoogleDisplayLeaderboard();
				}
				else if(openAchievementUI){
					GoogleOpenAchievement();
				}
				openAchievementUI = false;
				openLeaderboardUI = false;
			}
		}
	}

	public void GoogleOnSubmitScore(bool result) {
	}

	/// <summary>
	/// Caches the loaded list; null results are ignored.
	/// </summary>
	public void GoogleOnLoadAC(UnityEngine.SocialPlatforms.IAchievement[] achievements) {
		if(achievements != null){
			googleAList = achievements;
			googleGotA = true;
		}
	}

	public void GoogleOnSubmitAC (bool result) {
	}

	/// <summary>
	/// A successful unlock clears googleGotA.
	/// </summary>
	public void GoogleOnUnlockAC (bool result) {
		if(result){
			googleGotA = false;
		}
	}


	//facebook
	internal bool FBIsInitialized(){
		return FB.IsInitialized;
	}

	internal bool FBIsLoggedIn(){
		return FB.IsLoggedIn;
	}

	/// <summary>
	/// The first call guards against re-entry with initFB, may open the waiting window, starts
	/// FBInitCheck to poll for completion and calls FBInit half a second later. When the SDK is
	/// already initialised it goes straight to login.
	/// </summary>
	public void CallFBInit(){
		if(!FBIsInitialized() && !initFB){
			initFB = true;
			FBLoginError = false;
			facebookFullInitComplete = false;
			FacebookLoginWindowCheck();
			// Stopping the coroutine by name first keeps only one polling coroutine alive if this
			// path runs again.
			StopCoroutine("FBInitCheck");
			StartCoroutine("FBInitCheck");
			Invoke("FBInit",0.5f);
		}
		else if(FBIsInitialized()){
			CallFBLogin();
		}
	}

	public void FBInit(){
		// FBInitCheck detects completion by polling FB.IsInitialized, not through OnInitComplete.
		FB.Init(OnInitComplete, OnHideUnity);
	}

	private void OnHideUnity(bool isGameShown){
	}

	/// <summary>
	/// Starts login when the user is not logged in or lacks friends or publish permission; without
	/// init it falls back to CallFBInit, whose FBInitCheck calls back here. When logged in but
	/// missing a permission, FBLogin does nothing and FBLoginCheck ends at once, leading to
	/// FacebookAfterLogin and a fresh permission check.
	/// </summary>
	public void CallFBLogin(){
		if(FBIsInitialized()){
			if(!loginFB){
				if(!FBIsLoggedIn() || !facebookFriendsPermission || !facebookPublishPermission) {
					loginFB = true;
					FBLoginError = false;
					facebookFullInitComplete = false;
					FacebookLoginWindowCheck();
					StopCoroutine("FBLoginCheck");
					StartCoroutine("FBLoginCheck");
					Invoke("FBLogin",0.5f);
				}
			}
		}
		else{
			CallFBInit();
		}
	}

	/// <summary>
	/// Polls every 0.2 seconds with no time limit, then clears initFB and moves on to login.
	/// </summary>
	public IEnumerator FBInitCheck(){
		while(!FBIsInitialized()){
			yield return new WaitForSeconds(0.2f);
		}
		Debug.Log("FB.Init completed: Is user logged in? " + FBIsLoggedIn());
		initFB = false;
		CallFBLogin();
	}

	/// <summary>
	/// Waits in 0.5 second steps for a login while loginFB is still set, giving up after 200 steps,
	/// about 100 seconds. A timeout counts as a failed login through LoginCallback(null). Otherwise
	/// the sign-in button stops animating, and FacebookAfterLogin runs unless the friends list has
	/// already finished loading.
	/// </summary>
	public IEnumerator FBLoginCheck(){
		Debug.Log("Starting FBLoginCheck - " + Time.deltaTime);
		int timeOut = 0;
		while(timeOut < 200 && (!FBIsLoggedIn() || !loginFB)){
			yield return new WaitForSeconds(0.5f);
			timeOut++;
		}
		loginFB = false;
		if(timeOut >= 200){
			LoginCallback(null);
		}
		else
		{
			if(PrefabManager.instance.facebookSignIn != null){
				PrefabManager.instance.facebookSignIn.StopCoroutine("FacebookConnectAnim");
				GameManager.SetLayer(PrefabManager.instance.facebookSignIn.transform,1);
			}
			if(!facebookFullInitComplete){
				FacebookAfterLogin();
			}
		}
	}

	public void FBLogin() {
		if(!FBIsLoggedIn()){
			// Requests only read permissions here; publish permission is requested later from
			// FacebookPermissionCallback.
			FB.LogInWithReadPermissions(new List<string>() {"public_profile","user_friends"}, LoginCallback);
		}
	}

	private void FacebookLoginWindowCheck(){
		// The window opens only on the map menu, when its text exists and its parent is on layer
		// 1; the request flag is cleared either way.
		if(showFacebookLoginWindow && GameManager.instance.gameScene == gameScenes.mapMenu && PrefabManager.instance.facebookLoginWindowText != null &&
			PrefabManager.instance.facebookLoginWindowText.transform.parent.gameObject.layer == 1){
			StartCoroutine("FacebookLoginWindow");
		}
		showFacebookLoginWindow = false;
	}

	/// <summary>
	/// Modal progress window shown on layer 27, skipped if its text is already on that layer. While
	/// the map menu is open and no error has occurred, it waits until FB is initialised and logged
	/// in, friends permission is granted and facebookFinalGoal is true. Each second the dots cycle
	/// through ., .., ... and back to .; after 30 seconds a cancel button appears, and after 60 the
	/// wait fails.
	/// </summary>
	public IEnumerator FacebookLoginWindow(){
		if(PrefabManager.instance.facebookLoginWindowText != null && PrefabManager.instance.facebookLoginWindowText.gameObject.layer != 27){
			bool success = true;
			string message = "Contacting Facebook,\nplease wait";
			string timerText = ".";
			string dot = ".";
			int timer = 0;
			if(PrefabManager.instance.facebookLoginWindowCancel != null){
				PrefabManager.instance.facebookLoginWindowCancel.gameObject.SetActive(false);
			}
			if(PrefabManager.instance.facebookLoginWindowReward != null){
				PrefabManager.instance.facebookLoginWindowReward.gameObject.SetActive(false);
			}
			GuiManager.instance.ToggleConfirmWindow(PrefabManager.instance.facebookLoginWindowText.transform.parent,true,27);
			while(GameManager.instance.gameScene == gameScenes.mapMenu &&
				!FBLoginError && 
				(!FBIsInitialized() || !FBIsLoggedIn() || !facebookFriendsPermission || !facebookFinalGoal)){
				PrefabManager.instance.facebookLoginWindowText.text = message + timerText;
				yield return new WaitForSeconds(1);
				if(timer < 60){
					timer++;
					if(timerText.Length < 3){
						timerText += dot;
					}
					else{
						timerText = dot;
					}
					if(timer > 30 && PrefabManager.instance.facebookLoginWindowCancel != null){
						PrefabManager.instance.facebookLoginWindowCancel.gameObject.SetActive(true);
					}
				}
				else{
					success = false;
					break;
				}
			}
			// Pauses one second before showing the result, however the loop ended.
			yield return new WaitForSeconds(1);
			if(!FBLoginError && success){
				if(PrefabManager.instance.facebookLoginWindowCancel != null){
					PrefabManager.instance.facebookLoginWindowCancel.gameObject.SetActive(false);
				}
				if(PrefabManager.instance.facebookLoginWindowText != null){
					PrefabManager.instance.facebookLoginWindowText.text = "Success!";
				}
				// The login reward is given only once: FBGiveLoginReward sets facebookGift to 1,
				// which skips this block on later logins.
				if(FBLoginReward && DataManager.settings["facebookGift"] == 0){
					if(PrefabManager.instance.facebookLoginWindowReward != null){
						PrefabManager.instance.facebookLoginWindowReward.gameObject.SetActive(true);
						AudioManager.instance.PlayCollection(audioTypes.harp);
					}
					yield return new WaitForSeconds(2);
					FBGiveLoginReward();
					yield return new WaitForSeconds(1);
				}
				else{
					yield return new WaitForSeconds(1);
				}
				// After success, reopens the invite window or unlocks the next level if either
				// screen asked for a Facebook callback.
				if(InviteFriends.instance != null && InviteFriends.instance.openWindowCallback && !GuiManager.instance.inviteFriendsWindowOpen){
					InviteFriends.instance.ToggleWindow(true,true);
				}
				if(MapManager.instance != null && MapManager.instance.facebookCallback){
					MapManager.instance.SetNewLevelUnlock();
				}
				if(PrefabManager.instance.facebookLoginWindowText != null){
					GuiManager.instance.ToggleConfirmWindow(PrefabManager.instance.facebookLoginWindowText.transform.parent,false,1);
				}
			}
			else{
				// On failure the window stays open with the cancel button showing, and
				// FacebookLoginCancel closes it.
				if(PrefabManager.instance.facebookLoginWindowText != null){
					PrefabManager.instance.facebookLoginWindowText.text = "Not able to contact facebook,\nplease try again later.";
				}
				if(PrefabManager.instance.facebookLoginWindowCancel != null){
					PrefabManager.instance.facebookLoginWindowCancel.gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Stops the waiting coroutine and hides the window with its text, cancel and reward elements;
	/// the login itself carries on.
	/// </summary>
	internal void FacebookLoginCancel(){
		StopCoroutine("FacebookLoginWindow");
		if(PrefabManager.instance.facebookLoginWindowText != null){
			GuiManager.instance.ToggleConfirmWindow(PrefabManager.instance.facebookLoginWindowText.transform.parent,false,1);
			PrefabManager.instance.facebookLoginWindowText.text = string.Empty;
		}
		if(PrefabManager.instance.facebookLoginWindowCancel != null){
			PrefabManager.instance.facebookLoginWindowCancel.gameObject.SetActive(false);
		}
		if(PrefabManager.instance.facebookLoginWindowReward != null){
			PrefabManager.instance.facebookLoginWindowReward.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// With a session, opens the request dialog using the selector message, data and title, for up
	/// to 50 recipients. Without one, it queues itself in facebookLoginProcedure, skips the publish
	/// prompt and starts login.
	/// </summary>
	public void FacebookShare() {
		if(FBIsLoggedIn()){
			FB.AppRequest(FriendSelectorMessage, null, null, null, 50, FriendSelectorData, FriendSelectorTitle, ShareCallback);
		}
		else{
			askForFBPublishPermssion = false;
			facebookLoginProcedure = new Procedure(() =>
				{
					FacebookShare();
				});
			CallFBLogin();
		}
	}

	/// <summary>
	/// Runs for English only. The first post goes to the custom unlock action and also needs
	/// publish permission; the second goes to /me/achievements, needs only a login, and its query
	/// starts with realA=1. Types outside facebookAchievementList get a generic query.
	/// </summary>
	internal void FacebookPostAchievement(int cat, int type, string title = "", string text = ""){
		if((LANGUAGE)DataManager.language == LANGUAGE.English && FBIsInitialized() && FBIsLoggedIn()){
			if(facebookPublishPermission) {
				Dictionary<string,string> aData = new Dictionary<string, string>();
				if(facebookAchievementList.ContainsKey(type)){
					aData.Add("achievement", "http://www.game-site.example/achievements/?" + facebookAchievementList[type]);
				}
				else{
					// Casting to the enums writes their names into the query, and
					// Uri.EscapeDataString keeps spaces and ampersands in title or text from
					// breaking it.
					aData.Add("achievement", "http://www.game-site.example/achievements/?kind=new&acat="+ ((achievementCat)cat) +"&type=" + ((achievement)type) +"&title=" + Uri.EscapeDataString(title) + "&text=" + Uri.EscapeDataString(text));
				}
				FB.API("/me/lumberwhack:unlock", HttpMethod.POST, PostCallback, aData);
			}
			Dictionary<string,string> aData2 = new Dictionary<string, string>();
			if(facebookAchievementList.ContainsKey(type)){
				aData2.Add("achievement", "http://www.game-site.example/achievements/?realA=1&" + facebookAchievementList[type]);
			}
			else{
				aData2.Add("achievement", "http://www.game-site.example/achievements/?realA=1&kind=new&acat="+ ((achievementCat)cat) +"&type=" + ((achievement)type) + "&title=" + Uri.EscapeDataString(title) + "&text=" + Uri.EscapeDataString(text));
			}
			FB.API("/me/achievements", HttpMethod.POST, PostCallbackAchievement, aData2);
		}
	}

	/// <summary>
	/// Sends three Graph posts: a run summary built from the arguments, a level-completion record
	/// built from GameManager's live counters, and a score.
	/// </summary>
	internal void FacebookPostScore(string type, int tree, int acorn, int jack, int time){
		if((LANGUAGE)DataManager.language == LANGUAGE.English && FBIsInitialized() && FBIsLoggedIn() && facebookPublishPermission) {
			Dictionary<string,string> aData = new Dictionary<string, string>(){
				{
					"new_score", "http://www.game-site.example/achievements/?kind=score&type="+ type + "&tree=" + tree + "&acorn=" + acorn + "&jack=" + jack + "&time=" + time
				}
			};
			FB.API("/me/lumberwhack:accomplish", HttpMethod.POST, PostCallback, aData);

			// Endless time in whole minutes, rounded down: an endlessTimer of 150 gives 2, and a
			// value of zero or less leaves 0.
			int t = 0;
			if(GameManager.instance.endlessTimer > 0){
				t = Mathf.FloorToInt(GameManager.instance.endlessTimer/60);
			}
			// The tree count is the level's tree positions minus the trees lost, clamped to
			// 0..100: 12 positions with 3 lost gives 9.
			Dictionary<string,string> aData2 = new Dictionary<string, string>(){
				{
					"level", "http://www.game-site.example/achievements/?kind=complete&level="+ GameManager.level + "&levelname=" + Uri.EscapeDataString(DataManager.GetLevelName(GameManager.level)) + 
						"&type=" + type + "&time=" + t + "&jack=" + GameManager.instance.enemiesKilled + "&acorn=" + GameManager.instance.acornLevelCollected + "&tree=" + 
						Mathf.Clamp(LevelData.levelTreePos[GameManager.level].Length - GameManager.instance.treeLostAmount,0,100)
				}
			};
			FB.API("/me/lumberwhack:complete", HttpMethod.POST, PostCallback, aData2);
			Dictionary<string,string> aData3 = new Dictionary<string, string>();
			// In the three post-score methods above, acorn holds DataManager.enemiesKilled, so
			// that number is posted as the score.
			aData3.Add("score", acorn.ToString());
			FB.API("/me/scores", HttpMethod.POST, PostCallback, aData3);
		}
	}

	/// <summary>
	/// Posts a lucky-draw win with the reward type's enum name and amount, under the same language,
	/// login and publish checks as FacebookPostScore.
	/// </summary>
	internal void FacebookPostLuckyDraw(int type, int amount){
		if((LANGUAGE)DataManager.language == LANGUAGE.English && FBIsInitialized() && FBIsLoggedIn() && facebookPublishPermission) {
			Dictionary<string,string> aData = new Dictionary<string, string>(){
				{
					"reward", "http://www.game-site.example/achievements/?kind=win&type="+ ((objectTypes)type) + "&amount=" + amount
				}
			};
			FB.API("/me/lumberwhack:win", HttpMethod.POST, PostCallback, aData);
		}
	}

	/// <summary>
	/// Builds a share headline and body from the current run. Level 0 is treated as endless, with
	/// minutes equal to endlessTimer/60 rounded, so 170 seconds reads as 3 minutes. Other levels
	/// report kills, acorns, and the leaf award plus the replay bonus. Without a session it queues
	/// itself and logs in as FacebookShare does.
	/// </summary>
	internal void FacebookBrag() {
		if(FBIsLoggedIn()){
			string name = "I just survived for " + Mathf.RoundToInt(GameManager.instance.endlessTimer/60) + " minutes!";
			string text = string.Empty;
			if(GameManager.level == 0){
				name = "I just survived for " + Mathf.RoundToInt(GameManager.instance.endlessTimer/60) + " minutes!";
				text = "I also whacked " + GameManager.instance.enemiesKilled + " Lumberjacks and collected " + 
					GameManager.instance.leafLevelCollected + " Leafs";
			}
			else{
				name = "I just whacked " + GameManager.instance.enemiesKilled + " Lumberjacks!";
				text = "I also collected " + GameManager.instance.acornLevelCollected + " Acorns and was awarded " + 
					(GameManager.instance.leafLevelAward + GameManager.instance.leafReplayBonus) + " Leafs";
			}
			// Appends the level name with its first letter lowercased when one exists, and
			// otherwise just an exclamation mark.
			if(DataManager.levelNames.ContainsKey(GameManager.level)){
				text += " in " + GameManager.LowercaseFirst(DataManager.levelNames[GameManager.level]) + "!";
			}
			else{
				text += "!";
			}
			FB.ShareLink(new Uri("https://apps.facebook.com/lumberwhack/"), name + " Can you beat it?", 
				text, new Uri("http://www.game-site.example/achievements/Images/game-icon.png"), BragCallback);
		}
		else{
			askForFBPublishPermssion = false;
			facebookLoginProcedure = new Procedure(() =>
				{
					FacebookBrag();
				});
			CallFBLogin();
		}
	}

	internal void DBFacebookShare(){

		if((LANGUAGE)DataManager.language == LANGUAGE.English){
		}
	}
	/// <summary>
	/// Requests invitable friends, excluding up to 50 stored invite ids, and
	/// DeleteOldFacebookInvites runs first so old entries drop out. facebookRetrievingFriends
	/// blocks a second request while one runs, and FacebookParseFriendsData clears it.
	/// </summary>
	internal void FacebookGetFriends(){
		if(FBIsLoggedIn() && !facebookRetrievingFriends){
			Loader.DebugLog("*** Retrieve FB Invitable Friends ***");
			facebookRetrievingFriends = true;
			facebookNewFriendsData = false;
			string param = string.Empty;
			DataManager.instance.DeleteOldFacebookInvites();
			if(DataManager.facebookInvites.Count > 0){
				try{
					param = "?excluded_ids=[";
					string friendId = string.Empty;
					for(int i = 0, j = Mathf.Clamp(DataManager.facebookInvites.Count,0,50); i < j; i++){
						// Each stored entry is a friend id followed by GameManager.getTime() text,
						// so cutting the last ten characters leaves the id when that suffix is ten
						// characters long. Two entries give ?excluded_ids=['id1','id2'].
						friendId = DataManager.facebookInvites[i].Substring(0, DataManager.facebookInvites[i].Length-10);
						param += "'" + friendId + "'";
						if(i < j -1){
							param += ",";
						}
					}
					param += "]";
				}
				catch(Exception e){
					Loader.DebugLog("Adding exclude IDs Error: " + e);
				}
			}
			FB.API("/me/invitable_friends" + param , HttpMethod.GET, FacebookGetFriendsResult);
		}
	}
	/// <summary>
	/// Copies the chosen ids into the recipient array; an empty list leaves it null. The result
	/// goes to FacebookInviteFriendsCallback.
	/// </summary>
	internal void FacebookInviteFriends(List<string> selectedFriends){
		if(FBIsLoggedIn()){
			string[] to = null;
			if(selectedFriends.Count > 0){
				to = new string[selectedFriends.Count];
				for(int i = 0; i < selectedFriends.Count; i++){
					to[i] = selectedFriends[i];
				}
			}
			FB.AppRequest("Help me & Koko, the mad and brave monkey to defend the wildlife from vicious tree-cutters!", to, null, null, 50, null, "Confirm friends", FacebookInviteFriendsCallback);
		}
	}

	/// <summary>
	/// Show Facebook Invite frinds window then auto unlock levels after invite.
	/// Used as an extra way for players to unlock levels from Play community button.
	/// </summary>
	internal void FacebookInviteFriendsUnlockLevels(){
		// Opens the waiting window and makes it also wait for facebookFinalGoal, which only
		// FBUnlockLevelsCallback sets back to true. Logged-out players go through login first,
		// with this method queued to run again afterwards.
		showFacebookLoginWindow = true;
		facebookFinalGoal = false;
		if(!FBIsLoggedIn()){
			facebookLoginProcedure = new Procedure(() =>
				{
					FacebookInviteFriendsUnlockLevels();
				});
			askForFBPublishPermssion = false;
			CallFBLogin();
		}
		else{
			// Already logged in, so the waiting window opens now and the invite request is sent
			// directly.
			FacebookLoginWindowCheck();
			FB.AppRequest("Help me & Koko, the mad and brave monkey to defend the wildlife from vicious tree-cutters!", null, null, null, 50, null, "Confirm friends", FBUnlockLevelsCallback);
		}
	}

	internal void FacebookGetAllRequests(){
		if(FBIsLoggedIn()){
			// Fetches pending app requests so that FacebookDeleteRequests can remove each one.
			FB.API("/me/apprequests", HttpMethod.GET, FacebookGetAllRequestCallback);
		}
	}

	void FacebookGetRequest(string id){
		if(FBIsInitialized()){
			FB.API("/" + id, HttpMethod.GET, FacebookGetRequestCallback);
		}
	}

	public void OnInitComplete()
	{
	}
		
	/// <summary>
	/// Called by the SDK after FB.LogInWithReadPermissions, and by FBLoginCheck with null on
	/// timeout. A null result or a still-logged-out state sets FBLoginError, which ends the waiting
	/// window with its failure text. When logged out, the sign-in button stops animating, is
	/// switched to try-again or moved from layer 1 to 25, and becomes clickable again.
	/// </summary>
	public void LoginCallback(IResult result) {
		loginFB = false;
		if (result != null){
			if(FBIsLoggedIn()){
				GameManager.SetLayer(PrefabManager.instance.facebookSignIn.transform,1);
				PrefabManager.instance.facebookSignIn.StopCoroutine("FacebookConnectAnim");
			}
			else{
				FBLoginError = true;
			}
		}
		else{
			FBLoginError = true;
		}
		if(!FBIsLoggedIn() && PrefabManager.instance.facebookSignIn != null){
			PrefabManager.instance.facebookSignIn.StopCoroutine("FacebookConnectAnim");
			if(PrefabManager.instance.facebookSignIn.gameObject.layer != 1){
				PrefabManager.instance.facebookSignIn.FacebookTryAgain();
				PrefabManager.instance.facebookSignIn.buttonActive = true;
			}
			else{
				GameManager.SetLayer(PrefabManager.instance.facebookSignIn.transform,25);
				PrefabManager.instance.facebookSignIn.buttonActive = true;
			}
		}
	}

	/// <summary>
	/// Runs after a successful login: loads friends, checks permissions and fetches requests to
	/// delete, then runs and clears any queued action before calling TrackManager.SetFacebookID.
	/// </summary>
	void FacebookAfterLogin(){
		FacebookGetFriends();
		FacebookCheckPermission();
		FacebookGetAllRequests();
			if(facebookLoginProcedure != null){
			facebookLoginProcedure();
				facebookLoginProcedure = null;
			}
		TrackManager.SetFacebookID();
	}

	/// <summary>
	/// Adds 50 acorns, refreshes the shown amount, saves facebookGift=1 with the save data and
	/// tracks the reward with the same amount.
	/// </summary>
	private void FBGiveLoginReward(){
		FBLoginReward = false;
		DataManager.acornAchieved += 50;
		DataManager.instance.UpdateAcornAmount(true);
		DataManager.settings["facebookGift"] = 1;
		DataManager.instance.SaveData();
		AudioManager.instance.PlayCollection(audioTypes.confirmDing);
		TrackManager.Track(trackEventNames.facebookReward,50);
	}

	void FacebookCheckPermission() {
		if(FBIsLoggedIn()){
			FB.API("/me/permissions", HttpMethod.GET, FacebookPermissionCallback);
		}
	}

	/// <summary>
	/// Reads each permission entry that has permission and status keys and sets the two flags from
	/// whether the status is granted. Parsing errors are swallowed and leave the flags as they
	/// were. The Facebook setting turns on if publishing is granted, or if friends is granted and
	/// publishing is not being asked for. Otherwise, when asking is enabled, publish permission is
	/// requested without a callback.
	/// </summary>
	public void FacebookPermissionCallback(IResult result)
	{
		try{
			if(result != null){
				if(string.IsNullOrEmpty(result.Error) && result.ResultDictionary != null){
					if(result.ResultDictionary.ContainsKey("data") && result.ResultDictionary["data"] != null){
						List<object> dataList = (List<object>)result.ResultDictionary["data"];
						Dictionary<string, object> dic;
						for(int i = 0; i < dataList.Count; i++){
							dic = (Dictionary<string, object>)dataList[i];
							if(dic != null && dic.ContainsKey("permission") && dic.ContainsKey("status")){
								if(dic["permission"].ToString() == "user_friends"){
									facebookFriendsPermission = dic["status"].ToString() == "granted";
								}
								else if(dic["permission"].ToString() == "publish_actions"){
									facebookPublishPermission = dic["status"].ToString() == "granted";
								}
							}
						}
					}
				}
			}
		}
		catch(Exception){
		}
		if(facebookPublishPermission || (facebookFriendsPermission && !askForFBPublishPermssion)){
			FacebookSettingsToggle(1);
		}
		else if(askForFBPublishPermssion){
			FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, null);
		}
	}

	/// <summary>
	/// With 1, shows the sign-in element on layer 1 and, the first time only, flips the settings
	/// button and saves facebook=1, which turns on posting from VictoryPostScore and the others.
	/// Any other value moves the sign-in element to layer 25 and makes it clickable again.
	/// </summary>
	private void FacebookSettingsToggle(int i){
		if(i == 1){
			if(PrefabManager.instance.facebookSignIn != null){
				GameManager.SetLayer(PrefabManager.instance.facebookSignIn.transform,1);
			}
			if(DataManager.settings["facebook"] != 1){
				if(PrefabManager.instance.facebookSettingsButton != null && GuiManager.instance.buttonList.ContainsKey(PrefabManager.instance.facebookSettingsButton)){
					GuiManager.instance.buttonList[PrefabManager.instance.facebookSettingsButton].SettingsButtonsToggle();
				}
				DataManager.settings["facebook"] = 1;
				DataManager.instance.SaveSettings();
			}
		}
		else if(PrefabManager.instance.facebookSignIn != null){
			GameManager.SetLayer(PrefabManager.instance.facebookSignIn.transform,25);
			PrefabManager.instance.facebookSignIn.buttonActive = true;
		}
	}

	public void PostCallback(IGraphResult result) {
	}

	public void PostCallbackAchievement(IGraphResult result) {
	}

	public void ShareCallback(IResult result) {
	}

	public void BragCallback(IResult result) {
	}

	/// <summary>
	/// Null or failed responses are ignored, so requests are deleted only after a clean response.
	/// </summary>
	public void FacebookGetAllRequestCallback(IResult result)
	{
		if(result != null){
			if(string.IsNullOrEmpty(result.Error) && result.ResultDictionary != null){
				FacebookDeleteRequests(result);
			}
		}
	}

	/// <summary>
	/// Sends a Graph DELETE for each request id in the data list. Entries without an id are
	/// skipped, and any parse error is logged; the caller has already checked ResultDictionary for
	/// null.
	/// </summary>
	public void FacebookDeleteRequests(IResult result){
		if(result.ResultDictionary.Count > 0){
			try
			{
				if(result.ResultDictionary.ContainsKey("data") && result.ResultDictionary["data"] != null){
					List<object> dataList = result.ResultDictionary["data"] as List<object>;
					if(dataList != null && dataList.Count > 0){
						Dictionary<string,object> dic;
						foreach(object jsonRaw in dataList){
							dic = jsonRaw as Dictionary<string,object>;
							if(dic != null && dic.Count > 0){
								if(dic.ContainsKey("id")){
									FB.API(dic["id"].ToString(),HttpMethod.DELETE, FacebookDeleteRequestsCallback);
								}
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				Loader.DebugLog("Error deleting request: " + e);
			}
		}
	}

	public void FacebookDeleteRequestsCallback(IResult result)
	{
	}

	public void FacebookGetRequestCallback(IResult result)
	{
	}

	/// <summary>
	/// Facebook invite request simple call. Only unlocks levels in 'Play' section
	/// </summary>
	/// <param name="result">Result.</param>
	public void FBUnlockLevelsCallback(IResult result)
	{
		// Success needs more than one result entry, including non-null request and to. Each
		// recipient's earlier entry is found by id prefix and replaced with the id plus the
		// current time, then facebookFinalGoal is set and the method returns. Any other outcome,
		// including a dialog with no recipients or an exception, sets FBLoginError so the waiting
		// window reports failure.
		try{
			if(result != null){
				if(string.IsNullOrEmpty(result.Error) && result.ResultDictionary != null && result.ResultDictionary.Count > 1){
					if(result.ResultDictionary.ContainsKey("request") && result.ResultDictionary["request"] != null && 
						result.ResultDictionary.ContainsKey("to") && result.ResultDictionary["to"] != null){
						List<object> toList = result.ResultDictionary["to"] as List<object>;
						if(toList != null && toList.Count > 0){
							int existingIndex = -1;
							string sData = string.Empty;
							foreach(object toData in toList){
								string idData = toData as string;
								if(idData != null){
									existingIndex = GameManager.FindStartsWith(DataManager.facebookInvites,idData);
									if(existingIndex >= 0){
										DataManager.facebookInvites.RemoveAt(existingIndex);
									}
									sData = idData + GameManager.getTime().ToString();
									if(!DataManager.facebookInvites.Contains(sData)){
										DataManager.facebookInvites.Add(sData);
									}
								}
							}
							facebookFinalGoal = true;
							return;
						}
					}
				}
			}
		}
		catch(Exception e){
			Loader.DebugLog("FBUnlockLevelsCallback Exception" + e);
		}
		FBLoginError = true;
	}

	/// <summary>
	/// Facebook invite request results with invite counts
	/// </summary>
	/// <param name="result">Result.</param>
	public void FacebookInviteFriendsCallback(IResult result)
	{
		if(result != null){
			if(string.IsNullOrEmpty(result.Error) && result.ResultDictionary != null && result.ResultDictionary.Count > 1){
				FacebookSaveInvite(result.ResultDictionary);
			}
		}
	}
		
	/// <summary>
	/// Does the same bookkeeping as FBUnlockLevelsCallback but counts recipients with no earlier
	/// entry. With to = [A, B] and A already stored, both get fresh timestamps and
	/// inviteResultAmount is 1. inviteFinished is set even when no recipients were listed.
	/// </summary>
	private void FacebookSaveInvite(IDictionary<string, object> resultDictionary){
		try{
			if(resultDictionary.ContainsKey("request") && resultDictionary["request"] != null && resultDictionary.ContainsKey("to") && resultDictionary["to"] != null){
				List<object> toList = resultDictionary["to"] as List<object>;
				if(toList != null && toList.Count > 0){
					int newFriend = 0;
					int existingIndex = -1;
					string sData = string.Empty;
					foreach(object toData in toList){
						string idData = toData as string;
						if(idData != null){
							existingIndex = GameManager.FindStartsWith(DataManager.facebookInvites,idData);
							//If the player cancels after a request, update the date instead of counting a new friend
							if(existingIndex >= 0){
								DataManager.facebookInvites.RemoveAt(existingIndex);
							}
							else{
								newFriend++;
							}
							//Add new invite entry with current timestamp
							sData = idData + GameManager.getTime().ToString();
							if(!DataManager.facebookInvites.Contains(sData)){
								DataManager.facebookInvites.Add(sData);
							}
						}
					}
					if(InviteFriends.instance != null){
						InviteFriends.instance.inviteResultAmount = newFriend;
					}
				}
			}
			if(InviteFriends.instance != null){
				InviteFriends.instance.inviteFinished = true;
			}
		}
		catch(Exception e){
			Loader.DebugLog("FacebookSaveInvite Exception" + e);
		}
	}

	/// <summary>
	/// Facebooks invitable get count callback
	/// </summary>
	/// <param name="result">Result.</param>
	public void FacebookGetFriendsResult(IResult result)
	{
		if(result != null){
			if(string.IsNullOrEmpty(result.Error) && result.ResultDictionary != null){
				FacebookParseFriendsData(result.ResultDictionary);
			}
		}
	}

	/// <summary>
	/// Replaces facebookFriends with a new list. Friend values are kept only when they are strings;
	/// other values become null. Entries stay only with an id longer than ten characters and a
	/// trimmed name longer than two. facebookNewFriendsData is raised only when at least one friend
	/// was kept.
	/// </summary>
	private void FacebookParseFriendsData(IDictionary<string, object> resultDictionary){
		try{
			if(resultDictionary.ContainsKey("data") && resultDictionary["data"] != null){
				facebookFriends = new List<Dictionary<string, string>>(); //Clear and rebuild friends list
				Dictionary<string, object> friendDic;
				foreach(object jsonRaw in (resultDictionary["data"] as List<object>)){
					friendDic = null;
					if(jsonRaw != null){
						friendDic = (Dictionary<string, object>)jsonRaw;
					}
					if(friendDic != null){
						Dictionary<string,string> localDic = new Dictionary<string, string>();
						foreach(KeyValuePair<string, object> entry in friendDic){
							if(entry.Key != null && entry.Value != null && !localDic.ContainsKey(entry.Key)){
								localDic.Add(entry.Key, entry.Value as string);
							}
						}
						if(localDic.ContainsKey("id") && localDic["id"] != null && localDic["id"].Length > 10 && 
							localDic.ContainsKey("name") && localDic["name"] != null && localDic["name"].Trim().Length > 2 && !facebookFriends.Contains(localDic)){
							facebookFriends.Add(localDic);
						}
					}
				}
				if(facebookFriends.Count > 0){
					facebookNewFriendsData = true;
				}
			}
		}
		catch(Exception e){
			Loader.DebugLog("*** ParseFriend Exception: " + e);
		}
		// Runs even after an exception, so the retrieving flag is released and FBLoginCheck treats
		// the post-login setup as finished.
		facebookRetrievingFriends = false;
		facebookFullInitComplete = true;
	}

	private void FBLogResponse(IResult result){
	}

	private void FBLogResponse(IGraphResult result){
	}


	//Twitter
	private void TwitterInit(){
	}

	private void TwitterLogin(){
	}

	internal void TwitterShare(){
		if(!twitterInit){
			TwitterInit();
		}
	}

	internal void DBTwitterShare(){
	}

	private void tweetSheetCompleted(bool didSucceed){
	}


	//gamecenter
	internal void GameCenterMainMenuButton(){
		// Game Center builds hide both Amazon and both Google Play buttons, show the Game Center
		// button and place the mail feedback button 1.25 units to its right.
		if(PrefabManager.instance.amazonConnectButton != null){
			PrefabManager.instance.amazonConnectButton.gameObject.SetActive(false);
		}
		if(PrefabManager.instance.amazonButton != null){
			PrefabManager.instance.amazonButton.gameObject.SetActive(false);
		}
		if(PrefabManager.instance.googlePlayConnectButton != null){
			PrefabManager.instance.googlePlayConnectButton.gameObject.SetActive(false);
		}
		if(PrefabManager.instance.googlePlayButton != null){
			PrefabManager.instance.googlePlayButton.gameObject.SetActive(false);
		}
		if(PrefabManager.instance.gamecenterButton != null){
			PrefabManager.instance.gamecenterButton.gameObject.SetActive(true);
			if(PrefabManager.instance.mailFeedbackButton != null){
				PrefabManager.instance.mailFeedbackButton.localPosition = new Vector2(PrefabManager.instance.gamecenterButton.localPosition.x + 1.25f,
				PrefabManager.instance.mailFeedbackButton.localPosition.y);
			}
		}
	}

	/// <summary>
	/// Runs GameCenterLogin at most once; later sign-in attempts come from the display methods.
	/// </summary>
	internal void GameCenterInit(){
		if(!gameCenterInit) {
			gameCenterInit = true;
			GameCenterLogin();
		}
	}

	internal void GameCenterLogin(){
	}

	internal void GameCenterDisplayLeaderboard(){
		if(Social.localUser != null && Social.localUser.authenticated) {
			openLeaderboardUI = false;
			Social.ShowLeaderboardUI();
		}
		else
		{
			openLeaderboardUI = true;
			GameCenterLogin();
		}
	}

	internal void GameCenterOpenAchievement(){
		if(Social.localUser != null && Social.localUser.authenticated) {
			openAchievementUI = false;
			Social.ShowAchievementsUI();
		}
		else
		{
			openAchievementUI = true;
			GameCenterLogin();
		}
	}

	/// <summary>
	/// Works like AmazonANotCompleted on the Game Center cache: it returns false only for a cached
	/// entry that is marked completed.
	/// </summary>
	bool GameCenterANotCompleted(string aId){
		if(gameCenterAList != null){
			if(Social.localUser != null && Social.localUser.authenticated) {
				for(int i = 0; i < gameCenterAList.Length; i++){
					if(gameCenterAList[i].id == aId && gameCenterAList[i].completed){
						return false;
					}
				}
			}
		}
		return true;
	}

	void GameCenterReloadAchievement(){
		// Reloads only when the cache is stale; GameCenterOnLoadAC stores the result.
		if(!gameCenterGotA && Social.localUser != null && Social.localUser.authenticated) {
			Social.LoadAchievements(GameCenterOnLoadAC);
		}
	}

	/// <summary>
	/// Unlike the Amazon path, this reports 100 percent progress without a completion check.
	/// </summary>
	internal void GameCenterAddAchievement(int type){
		if(gameCenterAchievementList.ContainsKey(type)) {
				Social.ReportProgress(gameCenterAchievementList[type],100f,GameCenterOnUnlockAC);
		}
	}
		

	//game center callbacks
	public void GameCenterOnAuth(bool result) {
		// Uses the same first-success handling as the other auth callbacks; a success also sets
		// useGameCenter and saves gamecenter=1.
		if(!gameCenterLoggedIn){
			gameCenterLoggedIn = result;
			if(result) {
				useGameCenter = true;
				if(DataManager.settings["gamecenter"] != 1) {
					DataManager.settings["gamecenter"] = 1;
					DataManager.instance.SaveSettings();
				}
				if(openLeaderboardUI){
					GameCenterDisplayLeaderboard();
				}
				else if(openAchievementUI){
					GameCenterOpenAchievement();
				}
				openAchievementUI = false;
				openLeaderboardUI = false;
			}
		}
	}

	public void GameCenterOnSubmitScore(bool result) {
	}

	public void GameCenterOnLoadAC(UnityEngine.SocialPlatforms.IAchievement[] achievements) {
		if(achievements != null){
			gameCenterAList = achievements;
			gameCenterGotA = true;
		}
	}

	public void GameCenterOnSubmitAC (bool result) {
	}

	public void GameCenterOnUnlockAC (bool result) {
		if(result){
			gameCenterGotA = false;
		}
	}


	/// <summary>
	/// Returns the input with its characters in reverse order, so abc gives cba; a null input
	/// throws on ToCharArray.
	/// </summary>
	string RT(string input){
		char[] charArray = input.ToCharArray();
		Array.Reverse(charArray);
		return( new string( charArray ) );
	}

}
