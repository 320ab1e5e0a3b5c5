/*
 * Wraps the Chartboost SDK as a persistent singleton that pre-caches interstitial and
 * rewarded-video ads and shows one at a time. StartService builds a map from layout type to a
 * container holding one wrapper per named location. While enabled, Update fetches any container
 * still UNFETCHED. The SDK's static cache callbacks mark wrappers and containers COMPLETE, and
 * load failures schedule a delayed reset back to UNFETCHED. Show records the wrapper as currentAd
 * and asks the SDK to display it; SDK callbacks are forwarded to currentAd, and the ending ones
 * clear it through Hide. A PlayerPrefs flag, written when a purchase code contains "disable_ads",
 * is mirrored into AdsDisabled and keeps StartService from enabling the service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ChartboostSDK;
using Valtelor;

public class ChartBoostService : MonoBehaviour
{
    // Singleton instance
    private static ChartBoostService instance = null;
    /// <summary>
    /// Set by the first instance to run Awake, so it is null until then.
    /// </summary>
    public static ChartBoostService Instance { get { return instance; } }
    /// <summary>
    /// Gates Update's fetching and the SDK's shouldDisplayInterstitial answer; StartService sets it
    /// and StopService clears it.
    /// </summary>
    public bool isEnabled = false;

	/// <summary>
	/// Each name becomes one click_full wrapper in CreateAdMap, so editing this list in the
	/// inspector changes which locations are cached. A repeated name gives two wrappers at the same
	/// location, and one cache event marks both COMPLETE.
	/// </summary>
	public List<string> interstitialAdLocations = new List<string>()
	{
		"Default",
		"Startup",
		"Home Screen",
		"Main Menu",
		"Game Screen",
		"Achievements",
		"Quests",
		"Pause",
		"Level Start",
		"Level Complete",
		"Turn Complete",
		"IAP Store",
		"Item Store",
		"Game Over",
		"Leaderboard",
		"Settings",
		"Quit"
	};
	/// <summary>
	/// Same mapping as the interstitial list, but each name yields a click_video wrapper.
	/// </summary>
	public List<string> videoAdLocations = new List<string>()
	{
		"Default",
		"Startup",
		"Home Screen",
		"Main Menu",
		"Game Screen",
		"Achievements",
		"Quests",
		"Pause",
		"Level Start",
		"Level Complete",
		"Turn Complete",
		"IAP Store",
		"Item Store",
		"Game Over",
		"Leaderboard",
		"Settings",
		"Quit"
	};

    /// <summary>
    /// Empty until StartService runs CreateAdMap, which fills only the click_full and click_video
    /// keys.
    /// </summary>
    private Dictionary<AdLayoutType, AdContainer> supportedAdMap = new Dictionary<AdLayoutType, AdContainer>();
    private bool adsDisabled = false;
    /// <summary>
    /// Assigning through this property restarts or stops the service as a side effect: true runs
    /// StopService, false runs StartService. StartService reads the getter, so false must already
    /// be stored when it is called, which is why the field is written first.
    /// </summary>
    public bool AdsDisabled
    {
        get { return adsDisabled; }
        set
        {
            adsDisabled = value;
            if (value)
            {
                StopService();
            }
            else
            {
                StartService();
            }
        }
    }
    /// <summary>
    /// The ad last passed to Show, or null. Every SDK callback reports its events to this one
    /// wrapper, whichever location fired.
    /// </summary>
    private AdWrapper currentAd;

    /// <summary>
    /// A second copy destroys its own GameObject and returns, so only the first survives scene
    /// loads.
    /// </summary>
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

	/// <summary>
	/// Subscribes to the SDK's static events and to purchase completion; IAPSingleton must already
	/// exist here. It only loads the ads-disabled flag and does not start the service, which stays
	/// idle until StartService is called or AdsDisabled is set to false.
	/// </summary>
	void Start()
	{
        Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        Chartboost.didDismissInterstitial += didDismissInterstitial;
        Chartboost.didCloseInterstitial += didCloseInterstitial;
        Chartboost.didClickInterstitial += didClickInterstitial;
        Chartboost.didCacheInterstitial += didCacheInterstitial;
        Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
        Chartboost.didDisplayInterstitial += didDisplayInterstitial;
        Chartboost.didFailToRecordClick += didFailToRecordClick;

        Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo += didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
        Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
        Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;

        Chartboost.didPauseClickForConfirmation += didPauseClickForConfirmation;

        IAPSingleton.Instance.GetComponent<InAppPurchaseScript>().onPurchaseComplete += HandleDisableAdPurchase;

		CheckAdsDisabled();
	}

	/// <summary>
	/// Re-reads the disabled flag each frame, then starts a fetch for any container still
	/// UNFETCHED.
	/// </summary>
	void Update()
	{
		// If non-support, return
		if (!isEnabled)
		{
			return;
		}

        // First check ads disabled (because we may have purchased this during our session)
        CheckAdsDisabled();

        // check for changes every frame
		foreach (KeyValuePair<AdLayoutType, AdContainer> kp in supportedAdMap)
		{
			AdContainer data = kp.Value;

			// If no data object, skip it
			if (data == null) continue;

			// Now fetch this data
            switch (data.FetchStatus)
			{
				// IN_PROGRESS and COMPLETE containers are skipped, so each container is fetched
				// once until RefetchAfterFailure sets it back to UNFETCHED.
				case AssetStatus.UNFETCHED:
					// Fetch this data
					FetchAds(data);
					break;
			}
		}
	}

    /// <summary>
    /// Showing the wrapper that is already current does nothing; any other wrapper replaces it.
    /// </summary>
    public void Show(AdWrapper ad)
    {
        // Check to see if we can show this add
        if (currentAd != null)
        {
            if (currentAd.Equals(ad))
            {
                // Disallow multiple showings of the same ad
                return;
            }
            // The previous ad's actions are cleared before the new one becomes current.
            Hide();
        }
        // The old ad has already been hidden by this point, so Show(null) works the same as Hide.
        if (ad == null)
        {
            return;
        }
        currentAd = ad;

        // Now render the ad
        RenderAd(ad);
    }

    public void Hide()
    {
        // Check to see if we have a current...if not return
        if (currentAd == null)
        {
            return;
        }
        currentAd.clearSystemActions();
        currentAd = null;
    }

    /// <summary>
    /// Initializes the SDK lazily if StartService has not done so. Only click_full and click_video
    /// are rendered; any other type is tracked as current but nothing is displayed.
    /// </summary>
    private void RenderAd(AdWrapper ad)
    {
        if (!CBExternal.isInitialized())
        {
            // Initialize Chartboost
            CBExternal.init();
            CBExternal.setGameObjectName(gameObject.name);
        }

        switch (ad.adType)
        {
            case AdLayoutType.click_full:
                Chartboost.showInterstitial(ad.chartBoostAdLocation);
                break;
            case AdLayoutType.click_video:
                Chartboost.showRewardedVideo(ad.chartBoostAdLocation);
                break;
        }
    }

    /// <summary>
    /// Returns false when the type has no map entry or its container is null; otherwise it returns
    /// the container's AdAvailable value.
    /// </summary>
    public bool AdsAvailableFor(AdLayoutType type)
    {
        bool ret = false;

        if (supportedAdMap.ContainsKey(type))
        {
            if (supportedAdMap[type] != null)
            {
                ret = supportedAdMap[type].AdAvailable;
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns null for unsupported types, and otherwise whatever the container's RequestAd
    /// returns, which may also be null.
    /// </summary>
    public AdWrapper RequestAd(AdLayoutType type)
    {
        AdWrapper ret = null;

        if (supportedAdMap.ContainsKey(type))
        {
            ret = supportedAdMap[type].RequestAd();
        }
        else
        {
            Debug.Log(string.Format("ChartBoostService: The ad type {0} is not supported in this build. Please add it to Supported Ads in the inspector", type));
        }

        return ret;
    }

    /// <summary>
    /// For an unsupported type the callback is never invoked. Otherwise a coroutine polls until an
    /// ad is returned.
    /// </summary>
    public void RequestAd(AdLayoutType type, System.Action<AdWrapper,AdServices> callback)
    {
        if (supportedAdMap.ContainsKey(type))
        {
            StartCoroutine(RequestAdCoroutine(type, callback));
        }
        else
        {
            Debug.Log(string.Format("ChartBoostService: The ad type {0} is not supported in this build. Please add it to Supported Ads in the inspector", type));
        }
    }

    /// <summary>
    /// A running service is stopped first, which resets its containers. If ads are disabled it
    /// returns with isEnabled left false. Otherwise the map is rebuilt with new containers and the
    /// SDK is initialized.
    /// </summary>
    public void StartService()
    {
        if (isEnabled)
        {
            // It's already started
            StopService();
        }

        // Check for ads disabled
        if (AdsDisabled)
        {
            return;
        }

        isEnabled = true;

        Debug.Log ("ChartBoostService enabled!");
        // Create Ad Container Map
        CreateAdMap();

        // Initialize Chartboost
        CBExternal.init();
        CBExternal.setGameObjectName(gameObject.name);

        // Auto-caching lets the SDK recache a location after it is shown, alongside the explicit
        // cache calls in FetchAds.
        Chartboost.setAutoCacheAds(true);
        Chartboost.setShouldRequestInterstitialsInFirstSession(true);
    }

    /// <summary>
    /// Calls Reset on each container but leaves the map's entries in place. The next StartService
    /// overwrites them through CreateAdMap.
    /// </summary>
    public void StopService()
    {
        Debug.Log("ChartBoostService disabled!");
        // Stop processing
        isEnabled = false;

        // Clear out all Ad Containers
        List<AdContainer> containers = new List<AdContainer>(supportedAdMap.Values);
        foreach (AdContainer container in containers)
        {
            container.Reset();
        }
    }

    public void HideAllAds()
    {
        Hide();
    }
	
	/// <summary>
	/// The container is marked IN_PROGRESS before its ads are requested, so Update does not fetch
	/// it again on the next frame. Within the loop, only wrappers still UNFETCHED are cached. After
	/// a refetch reset, this means just the failed locations are requested again.
	/// </summary>
	public void FetchAds(AdContainer location)
	{
        // Only fetch containers that have not been fetched yet
        if (!location.FetchStatus.Equals(AssetStatus.UNFETCHED)) return;

        // Set status of fetch
        location.FetchStatus = AssetStatus.IN_PROGRESS;

        // Now fetch each ad
        List<AdWrapper> ads = location.GetAllAds();
        foreach (AdWrapper a in ads)
        {
            switch (a.adType)
            {
                case AdLayoutType.click_full:
                    if (a.fetchStatus == AssetStatus.UNFETCHED)
                    {
                        // Fetch
                        a.fetchStatus = AssetStatus.IN_PROGRESS;
                        Chartboost.cacheInterstitial(a.chartBoostAdLocation);
                    }
                    break;
                case AdLayoutType.click_video:
                    if (a.fetchStatus == AssetStatus.UNFETCHED)
                    {
                        // Fetch
                        a.fetchStatus = AssetStatus.IN_PROGRESS;
                        Chartboost.cacheRewardedVideo(a.chartBoostAdLocation);
                    }
                    break;

                // Banners and unknown types are marked INVALID. didCache* treats them as settled,
                // so they never hold their container out of COMPLETE.
                case AdLayoutType.click_banner:
                default:
                    // Mark ad as failed fetch
                    a.fetchStatus = AssetStatus.INVALID;
                    Debug.Log(string.Format("FetchAds: Invalid ad type, {0}, came through for Chartboost.", a.adType.ToString()));
                    break;
            }
        }
	}

	/// <summary>
	/// Always shows as an interstitial through the SDK, whatever the wrapper's adType. It bypasses
	/// Show, so currentAd is not updated.
	/// </summary>
	public static void PreviewAd( AdWrapper ad  )
	{
		PreviewAd( ad.chartBoostAdLocation, 0 );
	}

	public static void FlushImageCache( AdLayoutType layout )
	{
	}

    public static void PreviewAd( CBLocation ad, int timeTaken )
    {
        Chartboost.showInterstitial( ad );
    }

    /// <summary>
    /// A stored value of 1 means disabled; any other value, including the default 0 when the key is
    /// missing, means enabled.
    /// </summary>
    void CheckAdsDisabled()
    {
        int adsDisabledPref = PlayerPrefs.GetInt("AdsDisabled", 0);
        bool adsShouldBeDisabled = (adsDisabledPref == 1) ? true : false;

        if (adsShouldBeDisabled != AdsDisabled)
        {
            // Writes the field rather than the property, so StopService and StartService are not
            // run here. The change only affects the AdsDisabled getter and later StartService
            // calls.
            adsDisabled = adsShouldBeDisabled;
        }
    }

    /// <summary>
    /// Converts every location name to a CBLocation, then wraps each one in an AdWrapper of the
    /// matching layout type. The wrappers are grouped into one container per type.
    /// </summary>
    void CreateAdMap()
    {
		// Map over ad locations
		List<CBLocation> interstitialLocations = new List<CBLocation>();
		foreach (string aname in interstitialAdLocations)
		{
			interstitialLocations.Add(CBLocation.locationFromName(aname));
		}
	
		// Map over ad locations
		List<CBLocation> videoLocations = new List<CBLocation>();
		foreach (string aname in videoAdLocations)
		{
			videoLocations.Add(CBLocation.locationFromName(aname));
		}

        List<AdWrapper> chartboostInterstitialAds = new List<AdWrapper>();
        foreach (CBLocation loc in interstitialLocations)
        {
            AdWrapper ad = new AdWrapper(loc, AdLayoutType.click_full);

            chartboostInterstitialAds.Add(ad);
        }
		
        List<AdWrapper> chartboostRewardedVideoAds = new List<AdWrapper>();
        foreach (CBLocation loc in videoLocations)
        {
            AdWrapper ad = new AdWrapper(loc, AdLayoutType.click_video);
            
            chartboostRewardedVideoAds.Add(ad);
        }

        AdContainer interstitialAdContainer = new AdContainer();
        interstitialAdContainer.AddAdvertisements(chartboostInterstitialAds);

        AdContainer rewardedAdContainer = new AdContainer();
        rewardedAdContainer.AddAdvertisements(chartboostRewardedVideoAds);

        // The indexer replaces any previous container for the key, so repeated StartService calls
        // leave exactly these two entries.
        supportedAdMap[AdLayoutType.click_full] = interstitialAdContainer;
        supportedAdMap[AdLayoutType.click_video] = rewardedAdContainer;
    }

    // A failed cache is asked again after refetchDelay seconds, not on the next frame; the wrapper
    // stays IN_PROGRESS meanwhile.
    public float refetchDelay = 60f;

    /// <summary>
    /// Only wrappers at the failed location that are still IN_PROGRESS are reset. A wrapper cached
    /// during the delay stays COMPLETE. When any wrapper is reset, the container drops to UNFETCHED
    /// so Update's next frame calls FetchAds.
    /// </summary>
    IEnumerator RefetchAfterFailure(AdContainer container, CBLocation location)
    {
        yield return new WaitForSeconds(refetchDelay);
        foreach (AdWrapper ad in container.GetAllAds())
        {
            if (ad.chartBoostAdLocation.Equals(location) && ad.fetchStatus == AssetStatus.IN_PROGRESS)
            {
                ad.fetchStatus = AssetStatus.UNFETCHED;
                container.FetchStatus = AssetStatus.UNFETCHED;
            }
        }
    }

	/// <summary>
	/// Calls RequestAd once per frame and only invokes the callback when it returns a non-null
	/// wrapper. If the container never supplies one, the coroutine keeps polling.
	/// </summary>
	IEnumerator RequestAdCoroutine(AdLayoutType type, System.Action<AdWrapper,AdServices> callback)
    {
        AdWrapper ret = null;

        do
        {
            ret = RequestAd(type);
            yield return new WaitForEndOfFrame();
        }
        while (ret == null);

        callback(ret, AdServices.CHARTBOOST);
    }

    /// <summary>
    /// Only records the preference. CheckAdsDisabled picks it up on a later Update.
    /// </summary>
    void HandleDisableAdPurchase(PurchaseItemData item)
    {
        if (!string.IsNullOrEmpty(item.PurchaseCode) && item.PurchaseCode.Contains("disable_ads"))
        {
            PlayerPrefs.SetInt("AdsDisabled", 1);
        }
    }

    // Error events
    void didFailToLoadInterstitial(CBLocation location, CBImpressionError error)
    {
        Debug.Log( string.Format("didFailToLoadInterstitial: {0} at location {1}", error, location) );
        // The location reported by the SDK selects which wrappers RefetchAfterFailure resets; the
        // failed ad itself is reported to currentAd.
        if (supportedAdMap.ContainsKey(AdLayoutType.click_full))
        {
            StartCoroutine(RefetchAfterFailure(supportedAdMap[AdLayoutType.click_full], location));
        }
        if (currentAd != null)
        {
            currentAd.adFailedToLoad();
        }
        Hide();
    }

    void didDismissInterstitial(CBLocation location)
    {
        Debug.Log("didDismissInterstitial: " + location);
        if (currentAd != null)
        {
            currentAd.adDismissed();
        }
        Hide();
    }

    void didCloseInterstitial(CBLocation location)
    {
        Debug.Log("didCloseInterstitial: " + location);
        if (currentAd != null)
        {
            currentAd.adClosed();
        }
        Hide();
    }

    void didClickInterstitial(CBLocation location)
    {
        Debug.Log("didClickInterstitial: " + location);
        if (currentAd != null)
        {
            currentAd.adClicked();
        }
    }

    void didCacheInterstitial(CBLocation location)
    {
        Debug.Log("didCacheInterstitial: " + location);
        if (currentAd != null)
        {
            currentAd.adCached();
        }
        // Indexes the map directly, so StartService must already have built it.
        AdContainer currentContainer = supportedAdMap[AdLayoutType.click_full];
        // Wrappers still IN_PROGRESS or UNFETCHED at other locations hold the container back,
        // while COMPLETE and INVALID wrappers count as settled. For example, with 17 locations of
        // which 16 are already COMPLETE, caching the 17th marks the whole container COMPLETE.
        bool allAdsFetched = true;

        List<AdWrapper> ads = currentContainer.GetAllAds();
        foreach (AdWrapper ad in ads)
        {
            if (ad.chartBoostAdLocation.Equals(location))
            {
                ad.fetchStatus = AssetStatus.COMPLETE;
            }
            else if (ad.fetchStatus == AssetStatus.IN_PROGRESS || ad.fetchStatus.Equals(AssetStatus.UNFETCHED))
            {
                allAdsFetched = false;
            }
        }

        if (allAdsFetched)
        {
            supportedAdMap[AdLayoutType.click_full].FetchStatus = AssetStatus.COMPLETE;
            Debug.Log("didCacheInterstitial: entire container fetch COMPLETE");
        }
    }

    /// <summary>
    /// Returning false after StopService tells the SDK not to display interstitials while the
    /// service is off.
    /// </summary>
    bool shouldDisplayInterstitial(CBLocation location)
    {
        Debug.Log("shouldDisplayInterstitial: " + location);
        return isEnabled;
    }

    void didDisplayInterstitial(CBLocation location)
    {
        Debug.Log("didDisplayInterstitial: " + location);
        if (currentAd != null)
        {
            currentAd.adShown();
        }
    }

    /// <summary>
    /// Treated as a load failure for currentAd, but no refetch is scheduled because no cache
    /// failed.
    /// </summary>
    void didFailToRecordClick(CBLocation location, CBImpressionError error)
    {
        Debug.Log(string.Format("didFailToRecordClick: {0} at location: {1}", error, location));
        if (currentAd != null)
        {
            currentAd.adFailedToLoad();
        }
        Hide();
    }

    void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
    {
        Debug.Log(string.Format("didFailToLoadRewardedVideo: {0} at location {1}", error, location));
        if (supportedAdMap.ContainsKey(AdLayoutType.click_video))
        {
            StartCoroutine(RefetchAfterFailure(supportedAdMap[AdLayoutType.click_video], location));
        }
        if (currentAd != null)
        {
            currentAd.adFailedToLoad();
        }
        Hide();
    }

    void didDismissRewardedVideo(CBLocation location)
    {
        Debug.Log("didDismissRewardedVideo: " + location);
        if (currentAd != null)
        {
            currentAd.adDismissed();
        }
        Hide();
    }

    void didCloseRewardedVideo(CBLocation location)
    {
        Debug.Log("didCloseRewardedVideo: " + location);
        if (currentAd != null)
        {
            currentAd.adClosed();
        }
        Hide();
    }

    void didClickRewardedVideo(CBLocation location)
    {
        Debug.Log("didClickRewardedVideo: " + location);
        if (currentAd != null)
        {
            currentAd.adClicked();
        }
    }

    void didCacheRewardedVideo(CBLocation location)
    {
        Debug.Log("didCacheRewardedVideo: " + location);
        if (currentAd != null)
        {
            currentAd.adCached();
        }
        AdContainer currentContainer = supportedAdMap[AdLayoutType.click_video];
        bool allAdsFetched = true;

        List<AdWrapper> ads = currentContainer.GetAllAds();
        foreach (AdWrapper ad in ads)
        {
            if (ad.chartBoostAdLocation.Equals(location))
            {
                ad.fetchStatus = AssetStatus.COMPLETE;
            }
            else if (ad.fetchStatus == AssetStatus.IN_PROGRESS || ad.fetchStatus.Equals(AssetStatus.UNFETCHED))
            {
                allAdsFetched = false;
            }
        }

        if (allAdsFetched)
        {
            supportedAdMap[AdLayoutType.click_video].FetchStatus = AssetStatus.COMPLETE;
            Debug.Log("didCacheRewardedVideo: entire container fetch COMPLETE");
        }
    }

    /// <summary>
    /// Unlike interstitials, rewarded videos are allowed to display even when the service is
    /// disabled.
    /// </summary>
    bool shouldDisplayRewardedVideo(CBLocation location)
    {
        Debug.Log("shouldDisplayRewardedVideo: " + location);
        return true;
    }

    /// <summary>
    /// The reward amount is only logged; nothing is passed to currentAd.
    /// </summary>
    void didCompleteRewardedVideo(CBLocation location, int reward)
    {
        Debug.Log(string.Format("didCompleteRewardedVideo: reward {0} at location {1}", reward, location));
    }

    void didDisplayRewardedVideo(CBLocation location)
    {
        Debug.Log("didDisplayRewardedVideo: " + location);
        if (currentAd != null)
        {
            currentAd.adShown();
        }
    }

    void didPauseClickForConfirmation()
    {
        Debug.Log("didPauseClickForConfirmation called");
    }
}
