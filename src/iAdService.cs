/*
 * Runs one persistent ad service that shows a single banner or interstitial at a time through
 * native AdBinding calls. Ad containers are stored by layout type; while the service is enabled,
 * Update marks unfetched ones as fetched, and ad requests go to the matching container. Show and
 * Hide track the current ad, and the AdViewDidChange and interstitial callbacks pass load, show,
 * close and failure events on to it. A purchase whose code contains disable_ads stores a
 * preference that CheckAdsDisabled reads back each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valtelor;

public class iAdService : MonoBehaviour
{

	/// <summary>
	/// Set by StartService and cleared by StopService; while it is false Update does nothing, not
	/// even the preference check.
	/// </summary>
	public bool isEnabled = false;
    private bool adsDisabled = false;
    public bool AdsDisabled
    {
        // The setter drives the service: true stops it and false starts it. CheckAdsDisabled
        // writes the backing field directly, so a change in the preference calls neither.
        set
        {
            adsDisabled = value;
            if (value == true)
            {
                StopService();
            }
            else
            {
                StartService();
            }
        }
        get
        {
            return adsDisabled;
        }
    }
    private Valtelor.AdWrapper currentAd = null;
    private Dictionary<Valtelor.AdLayoutType, Valtelor.AdContainer> supportedAdMap = new Dictionary<Valtelor.AdLayoutType, Valtelor.AdContainer>();

	private static iAdService instance = null;
	public static iAdService Instance
	{
		get
		{
			return instance;
		}
	}

    void Awake()
    {
        // A second instance destroys its whole GameObject and leaves the first one as Instance.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }
    // Use this for initialization
	void Start ()
    {
        // IAPSingleton and its InAppPurchaseScript must already exist when Start runs.
        IAPSingleton.Instance.GetComponent<InAppPurchaseScript>().onPurchaseComplete += HandleDisableAdPurchase;

	}

    void Update()
    {
        if (!isEnabled)
        {
            return;
        }
        CheckAdsDisabled();
        foreach (var mapItem in supportedAdMap)
        {
            var container = mapItem.Value;
            if (container == null)
            {
                continue;
            }
            if (container.FetchStatus == Valtelor.AssetStatus.UNFETCHED)
            {
                FetchAds(container);
            }
        }
    }

	public void Hide()
	{
        if (currentAd == null)
        {
            return;
        }

        // A banner is taken off screen but stays current, so showing the same banner again does
        // nothing; for an interstitial the native side is left alone and current is cleared below.
        // Any other type returns before its actions are cleared.
        switch (currentAd.adType)
        {
            case Valtelor.AdLayoutType.click_banner:
                {
                    AdBinding.destroyAdBanner();
                    currentAd.isShowing = false;
                    currentAd.didFail = false;
                    break;
                }

            case Valtelor.AdLayoutType.click_full:
                {
                    break;
                }

            default:
                return;
        }
        currentAd.clearSystemActions();
        if (currentAd.adType.Equals(Valtelor.AdLayoutType.click_full))
        {
            currentAd = null;
        }
    }

    public bool AdsAvailableFor(Valtelor.AdLayoutType type)
    {
        bool available = false;
        if (supportedAdMap.ContainsKey(type))
        {
            if (supportedAdMap[type] != null)
            {
                available = supportedAdMap[type].AdAvailable;
            }
        }
        return available;
    }
    private void RenderAd(Valtelor.AdWrapper ad)
    {
        ad.isLoading = true;
        ad.isLoaded = false;

        switch (ad.adType)
        {
            case Valtelor.AdLayoutType.click_banner:
                {
					Debug.Log ("iAdService: Requesting banner.");
                    // Any of the three bottom alignments passes true; every other alignment passes
                    // false.
                    bool alignBannerToBottom = ad.alignment.Equals(ARAlignment.BOTTOM_CENTER) || ad.alignment.Equals(ARAlignment.BOTTOM_LEFT) || ad.alignment.Equals(ARAlignment.BOTTOM_RIGHT);
                    AdBinding.destroyAdBanner();
                    AdBinding.createAdBanner(alignBannerToBottom);
                    break;
                }

            case Valtelor.AdLayoutType.click_full:
                {
					Debug.Log ("iAdService: Requesting interstitial.");
                    // If nothing is loaded yet, initializeInterstitial starts a load, and
                    // InterstitialAdLoaded shows the ad when the plugin reports back.
                    if (AdBinding.isInterstitalLoaded())
                    {
                        AdBinding.showInterstitial();
                    }
                    else
                    {
                        AdBinding.initializeInterstitial();
                        ad.isLoaded = false;
                        ad.isLoading = true;
                    }

                    break;
                }

            default:
                break;
        }
    }
    public void Show(Valtelor.AdWrapper ad)
    {
        if (currentAd != null)
        {
            // Asking for the ad that is already current does nothing; any other current ad is
            // hidden first, and a null ad only hides the current one.
            if (currentAd.Equals(ad))
            {
                return;
            }
            Hide();
        }
        if (ad == null)
        {
            return;
        }
        currentAd = ad;
        RenderAd(currentAd);
    }
    public Valtelor.AdWrapper RequestAd(Valtelor.AdLayoutType type)
    {
        Valtelor.AdWrapper ret = null;
        if (supportedAdMap.ContainsKey(type))
        {
            ret = supportedAdMap[type].RequestAd();
        }
        else
        {
			Debug.Log(string.Format("iAdService: The ad type {0} is not supported in this build. Please add it to Supported Ads in the inspector", type));
        }
        return ret;
    }
    /// <summary>
    /// Asynchronous form: the coroutine asks the container once per frame until it returns an ad.
    /// </summary>
    public void RequestAd(Valtelor.AdLayoutType type, System.Action<Valtelor.AdWrapper, Valtelor.AdServices> callback)
    {
        if (supportedAdMap.ContainsKey(type))
        {
            StartCoroutine(RequestAdCoroutine(type, callback));
        }
        else
        {
			Debug.Log(string.Format("iAdService. The ad type {0} is not supported in this build. Please add it to Supported Ads in the inspector", type));
        }
    }
    public void StartService()
    {
        // A restart resets every container before the map is cleared again.
        if (isEnabled)
        {
            StopService();
        }
        if (AdsDisabled)
        {
            return;
        }
        isEnabled = true;
        Debug.Log("iAdService enabled!");
        CreateAdMap();
    }
    public void StopService()
    {
        isEnabled = false;
        Debug.Log("iAdService disabled!");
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
    public void FetchAds(AdContainer container)
    {
        if (container.FetchStatus != Valtelor.AssetStatus.UNFETCHED)
        {
            return;
        }
        // Marks the container as fetched without loading anything, so Update stops calling this
        // for it.
        container.FetchStatus = Valtelor.AssetStatus.COMPLETE;
    }
    public static void PreviewAd(AdWrapper ad)
    {
        PreviewAd(ad, 0);
    }
    /// <summary>
    /// timeTaken is not used; both overloads only show the ad through the shared instance.
    /// </summary>
    public static void PreviewAd(AdWrapper ad, int timeTaken)
    {
        Instance.Show(ad);
    }
    public static void FlushImageCache(AdLayoutType layout)
    {
    }
    #region PRIVATE
    private void CheckAdsDisabled()
    {
        // A missing key reads as 0, which means ads are allowed.
        bool adsDisabled = (PlayerPrefs.GetInt("AdsDisabled", 0) == 1) ? true : false;
        if (adsDisabled != AdsDisabled)
        {
            this.adsDisabled = adsDisabled;
        }
    }
    private void CreateAdMap()
    {
        supportedAdMap.Clear();
    }

    IEnumerator RequestAdCoroutine(Valtelor.AdLayoutType type, System.Action<Valtelor.AdWrapper, Valtelor.AdServices> callback)
    {
        AdWrapper ret = null;

        do
        {
            ret = RequestAd(type);
            // One attempt per frame; the loop ends only once the container returns a non-null ad,
            // which the callback then receives together with AdServices.IAD.
            yield return new WaitForEndOfFrame();
        }
        while (ret == null);

        callback(ret, AdServices.IAD);
    }
	private void HandleDisableAdPurchase(PurchaseItemData item)
	{
		if (string.IsNullOrEmpty(item.purchaseCode)) return;
		// Only a purchase code that contains disable_ads turns ads off, and the stored flag takes
		// effect through CheckAdsDisabled.
		if (item.PurchaseCode.Contains("disable_ads"))
		{
            PlayerPrefs.SetInt("AdsDisabled", 1);
		}
	}
    #endregion
	#region ADSERVICE CALLBACK

	public void AdViewDidChange(bool adViewIsShowing)								
							{
								//Ad has been loaded and is showing on the screen. Or ad has been dismissed and is uninteractable
		Debug.Log("iAdService: AdViewDidChange. AdViewIsShowing: "+adViewIsShowing.ToString());
								if(currentAd!=null)
								{
			if(adViewIsShowing)
											{
												// Interstitials already received adLoaded from
												// InterstitialAdLoaded, so only other types get it
												// here before adShown.
												if(!currentAd.adType.Equals(Valtelor.AdLayoutType.click_full))
														{
															currentAd.adLoaded();
														}
												currentAd.adShown();
											}
											else
											{
												currentAd.adClosed();
												// Dismissing an interstitial ends it: Hide clears
												// its actions and drops it as the current ad.
												if(currentAd.adType.Equals(Valtelor.AdLayoutType.click_full))
														{
															Hide();
														}
											}
								}
							}

	public void InterstitialAdFailed(string error)									
							{
								//Ad failed to load an interstitial. Interstitial should no longer be visible.
		Debug.Log("iAdService: InterstitialAdFailed. Error: "+error.ToString());
								if(currentAd!=null)
								{
									currentAd.adFailedToLoad();
								}
								// Hide is called even when there is no current ad, and in that
								// case it returns at once.
								Hide();
							}
							
	public void InterstitialAdLoaded()												
							{
								//Ad has successfully loaded an interstitial. Interstitial should now be visible.
		Debug.Log("iAdService: InterstitialAdLoaded.");
								if(currentAd!=null)
								{
									currentAd.adLoaded();
								}
								// The interstitial is shown as soon as it loads, whether or not an
								// ad is current.
								AdBinding.showInterstitial();
							}

	#endregion
}
