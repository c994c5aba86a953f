/*
 * Decides when and where video ads are shown and routes their results. Unity Ads serves a rewarded
 * zone and a default zone. When the default zone is not ready, or the country code derived from
 * the system language is listed, a secondary interstitial manager is used instead, and only on the
 * map menu. A persistent singleton keeps throttle state in static fields: the next allowed time
 * and view counts. ShowAd stores the caller's callbacks statically and HandleShowResult fires
 * them, so result handlers update counters and tracking, hand out rewards to the open window and
 * clear the pop-up flag.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;
using System.Collections.Generic;

public class AdsManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance, which survives scene loads; later copies destroy themselves.
	/// </summary>
	internal static AdsManager instance;

	private bool isTestModeEnabled;
	private bool enableTestMode;
	private bool isSecAdsShowing;

	private string rewardZone = "rewardedVideoZone";
	private string normalZone = "defaultVideoAndPictureZone";

	public void Awake ()
	{
		if(instance == null)
		{
			instance = this;
			DontDestroyOnLoad(transform.gameObject);
			// The first interstitial can pass CheckAds only adsInterval minutes after this
			// instance wakes.
			adsShowDate = DateTime.Now.AddMinutes(adsInterval);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Static throttle state shared by all instances: the earliest time for the next interstitial
	/// and the view counters.
	/// </summary>
	private static DateTime adsShowDate = new DateTime();
	private static int adsInterval = 10;
	/// <summary>
	/// Counts views; CheckAds refuses once it reaches 10.
	/// </summary>
	private static int adsAmountViewed = 0;
	/// <summary>
	/// Rewarded views since the last CheckAds after the interval passed; CheckAds requires fewer
	/// than 2.
	/// </summary>
	private static int adsAmountViewedSelf = 0;
	private static int adsAmountFailed = 0;
	private static bool secAdsReady = false;

	internal bool CheckAds ()
	{
		// Nothing passes before adsShowDate. After that, the view limits, a played and won level,
		// status 1 at level index 6 and a ready default zone must all hold.
		if(DateTime.Now.CompareTo(adsShowDate) >= 0)
		{
			if(adsAmountViewedSelf < 2 && adsAmountViewed < 10 && DataManager.playedALevel && DataManager.playedALevelNum > 0 && DataManager.lastLevelVictory && DataManager.levelDataList[6]["status"] == 1 && IsAdsNormalReady())
			{
				// Once the interval has passed, the rewarded-view count is reset to 0 in both
				// outcomes.
				adsAmountViewedSelf = 0;
				return true;
			}
			else
			{
				adsAmountViewedSelf = 0;
			}
		}
		
		return false;
	}

	internal bool CheckSecAds ()
	{
		if(DataManager.playedALevel)
		{
			// Needs a played level plus status 1 at level index 3 or 6.
			if(DataManager.levelDataList[3]["status"] == 1 || DataManager.levelDataList[6]["status"] == 1)
			{
				
				return true;
			}
		}
		return false;
	}

	internal void SaveAdsTime ()
	{
		// Moves the next allowed interstitial adsInterval minutes (10) past now.
		adsShowDate = DateTime.Now.AddMinutes(adsInterval);
	}

	internal void AdsFailed ()
	{
		adsAmountFailed ++;
		TrackManager.Track(trackEventNames.adsFailed);
	}

	internal void AdsSkipped ()
	{
		SaveAdsTime();
		adsAmountViewed ++;
		TrackManager.Track(trackEventNames.adsViewed);
		TrackManager.Track(trackEventNames.adsSkipped);
	}

	internal void AdsFinished ()
	{
		SaveAdsTime();
		adsAmountViewed ++;
		TrackManager.Track(trackEventNames.adsViewed);
		TrackManager.Track(trackEventNames.adsFinished);
	}

	internal void AdsContinue ()
	{
		GuiManager.instance.popUpShowing = false;
	}
	
	internal void AdsReward ()
	{
		// Gives the reward first, then counts the view in both counters and restarts the interval.
		GiveReward();
		adsAmountViewed ++;
		adsAmountViewedSelf ++;
		SaveAdsTime();
		TrackManager.Track(trackEventNames.adsViewed);
		TrackManager.Track(trackEventNames.adsFinished);
		TrackManager.Track(trackEventNames.adsRewarded);
	}

	private void GiveReward ()
	{
		// The reward goes to the first open window in this order; other scenes, or no open window,
		// give nothing.
		if(GameManager.instance.gameScene == gameScenes.luckyDraw)
		{
			LuckyDraw.instance.DoubleReward();
		}
		else if(GameManager.instance.gameScene == gameScenes.mapMenu)
		{
			if(GuiManager.instance.dailyWindowOpen)
			{
				DailyRewardManager.instance.DoubleReward();
			}
			else if(GuiManager.instance.aWindowOpen)
			{
				AchieveManager.instance.DoubleReward();
			}
			else if(GuiManager.instance.shopAcornWindow != null && GuiManager.instance.shopAcornWindow.windowOpen)
			{
				GuiManager.instance.shopAcornWindow.FreeReward();
			}
			else if(GuiManager.instance.shopLeafWindow != null && GuiManager.instance.shopLeafWindow.windowOpen)
			{
				GuiManager.instance.shopLeafWindow.FreeReward();
			}
		}
	}

	//First adsNetwork
	private static readonly List<string> badTierCountry = new List<string> { "RO", "TR", "RU", "CZ", "BA", "BY", "CY", "HR", "HU", "LT", "LV", "MD", "MK", "PL", "RS", "SA", "SI", "SK", "ZA",
		"DO", "BR", "MX", "AR", "BO", "BS", "CL", "CO", "EC", "GT", "HN", "JM", "LC", "MQ", "PA", "PE", "SV", "TT", "UY", "VE", "VN", "TH", "IN", "ID", "PH", "CN",
		"AM", "AZ", "IQ", "JO", "KH", "LA", "MM", "MO", "OM", "PK", "PS", "QA", "SY", "TM", "UZ", "MG", "EG", "LY", "MA", "RE" };

	public void Start()
	{
		Advertisement.debugLevel = Advertisement.DebugLevel.ERROR;
		isTestModeEnabled = Debug.isDebugBuild && enableTestMode;
	}

	internal bool IsAdsRewardReady ()
	{
		if(IsFirstAdsRewardReady())
		{
			return true;
		}
		return false;
	}

	internal bool IsAdsNormalReady ()
	{
		if(IsFirstAdsNormalReady())
		{
			return true;
		}
		return false;
	}

	internal void ShowAdsForReward ()
	{
		// Nothing happens while an ad is showing or when the rewarded zone is not ready.
		if(!isShowing)
		{
			if(IsFirstAdsRewardReady())
			{
				ShowFirstAdsForReward();
			}
		}
	}

	internal void ShowAds ()
	{
		if(!isShowing && !isSecAdsShowing)
		{
			// The first network is used only when its default zone is ready and the
			// system-language country code is not in badTierCountry; otherwise the secondary
			// interstitial is tried.
			if(IsFirstAdsNormalReady() && !badTierCountry.Contains(Locale.ToCountryCode(Application.systemLanguage)))
			{
				ShowFirstAds();
			}
			else
			{
				ShowSecAds();
			}
		}
	}

	// Properties

	/// <summary>
	/// Gets a value indicating whether an ad is currently showing.
	/// </summary>
	/// <value><c>true</c> if an ad is being show; otherwise, <c>false</c>.</value>
	internal static bool isShowing
	{
		get { return Advertisement.isShowing; }
	}

	/// <summary>
	/// Gets a value indicating whether the platform and installed version support advertisements.
	/// </summary>
	/// <value><c>true</c> if supported; otherwise, <c>false</c>.</value>
	internal static bool isSupported
	{
		get
		{
			return Advertisement.isSupported;
		}
	}

	/// <summary>
	/// Gets a value indicating whether the Advertising service is initialized.
	/// </summary>
	/// <value><c>true</c> if the service has been initialized; otherwise, <c>false</c>.</value>
	internal static bool isInitialized
	{
		get { return Advertisement.isInitialized; }
	}

	internal bool IsFirstAdsRewardReady ()
	{
		if(IsAdsReady() && Advertisement.IsReady(rewardZone))
		{
			return true;
		}
		return false;
	}

	internal bool IsFirstAdsNormalReady ()
	{
		if(IsAdsReady() && Advertisement.IsReady(normalZone))
		{
			return true;
		}
		return false;
	}

	internal bool IsAdsReady ()
	{
		if(isInitialized && isSupported)
		{
			return true;
		}
		return false;
	}

	//Ads for reward (first network)
	internal void ShowFirstAdsForReward ()
	{
		// A finished rewarded view calls AdsReward; skips and failures give no reward. AdsContinue
		// runs after all three results.
		ShowAd(rewardZone, AdsContinue, AdsReward, AdsSkipped, AdsFailed);
	}

	internal void ShowFirstAds ()
	{
		ShowAd(normalZone, AdsContinue, AdsFinished, AdsSkipped, AdsFailed);
	}

	public static void ShowAd()
	{
		ShowAd(null, null, null, null, null);
	}
	
	public static void ShowAd(string zoneID)
	{
		ShowAd(zoneID, null, null, null, null);
	}
	
	public static void ShowAd(string zoneID, Action onContinue)
	{
		ShowAd(zoneID, onContinue, null, null, null);
	}
	
	public static void ShowAd(string zoneID, Action onContinue, Action handleFinished)
	{
		ShowAd(zoneID, onContinue, handleFinished, null, null);
	}
	
	public static void ShowAd(string zoneID, Action onContinue, Action handleFinished, Action handleSkipped)
	{
		ShowAd(zoneID, onContinue, handleFinished, handleSkipped, null);
	}

	public static void ShowAd(string zoneID, Action onContinue, Action handleFinished, Action handleSkipped, Action handleFailed)
	{
		if(string.IsNullOrEmpty(zoneID))
		{
			// An empty zone id is passed on as null.
			zoneID = null;
		}
		
		// Callbacks live in static fields, so a later ShowAd replaces those of an ad still
		// pending.
		_onContinue = onContinue;
		_handleFinished = handleFinished;
		_handleSkipped = handleSkipped;
		_handleFailed = handleFailed;
		
		if(Advertisement.IsReady(zoneID))
		{
			var options = new ShowOptions {resultCallback = HandleShowResult};
			Advertisement.Show(zoneID, options);
		}
		else
		{
			// When the zone is not ready, only the tracking event fires; no callback, onContinue
			// included, runs.
			TrackManager.Track(trackEventNames.adsNotAvailable);
		}
	}

	private static Action _onContinue;
	private static Action _handleFinished;
	private static Action _handleSkipped;
	private static Action _handleFailed;

	private static void HandleShowResult(ShowResult result)
	{
		// Fires the one handler matching the result, then onContinue; null handlers are skipped.
		switch (result)
		{
			case ShowResult.Finished:
				if(!ReferenceEquals(_handleFinished, null))
				{
					_handleFinished.Invoke();
				}
				break;
			case ShowResult.Skipped:
				if(!ReferenceEquals(_handleSkipped, null))
				{
					_handleSkipped.Invoke();
				}
				break;
			case ShowResult.Failed:
				if(!ReferenceEquals(_handleFailed, null))
				{
					_handleFailed.Invoke();
				}
				break;
		}
		
		if(!ReferenceEquals(_onContinue, null))
		{
			_onContinue.Invoke();
		}
	}

	internal bool isSecAdsReady ()
	{
		if(TappxManagerUnity.instance != null)
		{
			// The secondary network counts as ready only when its manager exists and reports its
			// ads loaded.
			return TappxManagerUnity.instance.adsLoaded;
		}
		return false;
	}

	internal void ShowSecAds ()
	{
		if(GameManager.instance != null && GameManager.instance.gameScene == gameScenes.mapMenu)
		{
			// isSecAdsShowing blocks ShowAds for one second, until ShowSecAdsDone clears the
			// pop-up flag and tracks the view.
			ShowSecInterstitial();
			isSecAdsShowing = true;
			Invoke("ShowSecAdsDone", 1f);
		}
	}

	internal void ShowSecInterstitial ()
	{
		if(TappxManagerUnity.instance != null)
		{
			TappxManagerUnity.instance.interstitialShow();
		}
	}

	internal void ShowSecAdsDone ()
	{
		AdsContinue();
		isSecAdsShowing = false;
		TrackManager.Track(trackEventNames.adsViewed, 2);
		TrackManager.Track(trackEventNames.adsFinished, 2);
	}
}
