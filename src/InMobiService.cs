using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

using Prime31;
using Valtelor;

// Notes on Positioning: http://www.inmobi.com/blog/2013/07/02/positioning-your-ads-right-to-optimize-revenue/

/// <summary>
/// This plugin is for InMobi.com
/// </summary>
public class InMobiService : MonoBehaviour {
	#region Inspector properties

	public bool isEnabled;
	public string androidInMobiPropertyId;
	public List<string> androidBannerSlotIds320X50;
    public List<string> androidBannerSlotIds300X250;
	public List<string> androidBannerSlotIds468X60;
	public List<string> androidBannerSlotIds728X90;
	public List<string> androidInterstitialSlotIds;

	public string iosInMobiPropertyId;
	public List<string> iosBannerSlotIds320X50;
    public List<string> iosBannerSlotIds300X250;
	public List<string> iosBannerSlotIds468X60;
	public List<string> iosBannerSlotIds728X90;
	public List<string> iosInterstitialSlotIds;

	public bool debuggingMode = false;

	public InMobiAdPosition defaultBanner320x50Position;
	public InMobiAdPosition defaultBanner300x250Position;
	public InMobiAdPosition defaultBanner468x60Position;
	public InMobiAdPosition defaultBanner728x90Position;

	#endregion

	#region Public members

	#endregion

	/// <summary>
	/// Singleton instance for this service
	/// </summary>
	static InMobiService instance = null;
	public static InMobiService Instance {
		get { return instance; }
	}

	/// <summary>
	/// Ad Identifier to Container map. This
	/// allows us to organize ads into specific
	/// layouts that only show a single type
	/// of ad (all interstitial, all banner, etc)
	/// </summary>
	Dictionary<AdLayoutType, AdContainer> supportedAdMap;

	/// <summary>
	/// The pre-set value that determines whether
	/// or not ads should be disabled
	/// </summary>
	bool adsDisabled;
	public bool AdsDisabled {
		get { return this.adsDisabled; }
		set { 
			adsDisabled = value; 
			// Writing true stops the service and resets every container; writing false restarts
			// it, which rebuilds the ad map and calls init on the plugin again.
			if(value == true) {
				StopService();
			} else {
				StartService();
			}
		}
	}

	/// <summary>
	/// The currently displaying ad
	/// </summary>
	AdWrapper currentAd;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake() {
		// A second copy created by a scene reload destroys its own GameObject, so only the first
		// instance keeps receiving plugin events and owns the ad map.
		if( instance != null && instance != this ) {
			Destroy(this.gameObject);
			return;
		}

		instance = this;

		// The service outlives scene changes, so the current ad and event subscriptions persist
		// across scenes.
		DontDestroyOnLoad(gameObject);

		// The map stays empty until StartService builds it, so AdsAvailableFor and RequestAd
		// report nothing before then.
		supportedAdMap = new Dictionary<AdLayoutType, AdContainer>();
		adsDisabled = false;
	}

	/// <summary>
	/// Subscribe to callbacks
	/// </summary>
	void OnEnable() {
		// android event handlers
		InMobiAndroidManager.onDismissInterstitialScreenEvent += onDismissInterstitialScreenEvent;
		InMobiAndroidManager.onInterstitialFailedEvent += onInterstitialFailedEvent;
		InMobiAndroidManager.onInterstitialInteractionEvent += onInterstitialInteractionEvent;
		InMobiAndroidManager.onInterstitialLoadedEvent += onInterstitialLoadedEvent;
		InMobiAndroidManager.onLeaveApplicationEvent += onLeaveApplicationEvent;
		InMobiAndroidManager.onShowInterstitialScreenEvent += onShowInterstitialScreenEvent;
		InMobiAndroidManager.onBannerInteractionEvent += onBannerInteractionEvent;
		InMobiAndroidManager.onBannerRequestFailedEvent += onBannerRequestFailedEvent;
		InMobiAndroidManager.onBannerRequestSucceededEvent += onBannerRequestSucceededEvent;
		InMobiAndroidManager.onDismissBannerScreenEvent += onDismissBannerScreenEvent;
		InMobiAndroidManager.onShowBannerScreenEvent += onShowBannerScreenEvent;
	}

	void Start() {
		// Recheck the in-app purchases to see if the ads were disabled
		IAPSingleton.Instance.GetComponent<InAppPurchaseScript>().onPurchaseComplete +=
			new Action<PurchaseItemData> (HandleDisableAdPurchase);
		CheckAdsDisabled();
	}

	void Update() {
		// While disabled, no per-frame purchase check or fetch happens, so a purchase saved to
		// PlayerPrefs is not picked up here until the service is running.
		if(isEnabled == false) {
			return;
		}

		// Do any per-frame checks for status here
		CheckAdsDisabled();
		foreach( var entry in supportedAdMap ) {
			AdContainer container = entry.Value;
			if(container == null) { continue; }

			// A container whose status was reset to NOT_STARTED by StopService is marked as
			// fetched again on the next frame.
			if(container.FetchStatus == AssetStatus.NOT_STARTED) {
				FetchAds(container);
			}
		}
	}

	/// <summary>
	/// Determines if ads are available for a given type
	/// </summary>
	/// <returns><c>true</c>, if ads are available, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	public bool AdsAvailableFor(AdLayoutType type) {
		bool available = false;
		if( supportedAdMap.ContainsKey(type) ) {
			if( supportedAdMap[type] != null ) {
				available = supportedAdMap[type].AdAvailable;
			}
		}
		return available;
	}

	/// <summary>
	/// Shows the provided ad instance on the client, unless the current ad is already showing, in
	/// which case we do nothing.
	/// </summary>
	/// <param name="ad">Ad.</param>
	public void Show( AdWrapper ad ) {
		if(currentAd != null) {
			// The same ad is shown again only after it failed, which lets a failed banner or
			// interstitial be retried.
			if(currentAd.Equals(ad)) {
				// Don't show the same ad twice, if they haven't changed.
				if(currentAd.didFail == false) {
					return;
				}				
			} else {
				// The current ad is not the same, hide it before showing the other
				Hide(currentAd);
				currentAd = null;
			}
		}

		// A null ad still hides the previous one, so Show(null) works as "hide whatever is
		// showing".
		if( ad == null ) {
			return;
		}

		currentAd = ad;
		RenderAd(ad);
	}

	/// <summary>
	/// Hide the specified ad instance. Banners are destroyed; interstitials need no hiding.
	/// </summary>
	/// <param name="ad">Ad.</param>
	public void Hide( AdWrapper ad ) {
		if( ad == null ) {
			return;
		}

		switch(ad.adType) {
		case AdLayoutType.click_banner:
			InMobiAndroid.destroyBanner();
			break;
		case AdLayoutType.click_full:
			break;
		}

		ad.clearSystemActions();
	}

	/// <summary>
	/// Loads the provided ad using InMobi APIs. 
	/// </summary>
	/// <param name="ad">Ad.</param>
	void RenderAd( AdWrapper ad ) {
		switch(ad.adType) {
		case AdLayoutType.click_full:
			InMobiAndroid.loadInterstitial(androidInMobiPropertyId);
			break;
		case AdLayoutType.click_banner:
			// Only the Android property id is used; the iOS ids and slot lists are not read
			// anywhere in this class.
			InMobiAndroid.createBanner(ad.InMobiAdPosition, androidInMobiPropertyId, ad.InMobiAdSize, 20);
			break;
		}
	}

	/// <summary>
	/// Requests an ad of a given advertising type. 
	/// </summary>
	/// <returns>The ad, or <c>null</c> if none could be fetched.</returns>
	public AdWrapper RequestAd( AdLayoutType type ) {
		AdWrapper ad = null;
		if( supportedAdMap.ContainsKey(type) ) {
			ad = supportedAdMap[type].RequestAd();
		} else {
			Debug.Log(string.Format( "InMobService: The ad type {0} is not supported in this build. Please add it to Supported Ads in the inspector", type ));
		}
		return ad;
	}

	/// <summary>
	/// Requests an ad without blocking the message loop, and will invoke the specified callback with
	/// the appropriate ad, in the event that one passes validation.
	/// </summary>
	public void RequestAd( AdLayoutType type, Action<AdWrapper, AdServices> callback ) {
		if( supportedAdMap.ContainsKey(type) ) {
			StartCoroutine (RequestAdCoroutine (type, callback));
		} else {
			Debug.Log(string.Format( "InMobiService: The ad type {0} is not supported in this build. Please add it to Supported Ads in the inspector", type ));
		}
	}

	/// <summary>
	/// Starts the service; if the service is already running, it
	/// will be restarted
	/// </summary>
	public void StartService() {
		// Calling StartService while running goes through StopService first, which resets all
		// containers before the map is rebuilt.
		if(isEnabled == true) {
			StopService();
		}

		// When ads are disabled the service stays stopped and the map keeps whatever it held
		// before.
		if(AdsDisabled) {
			return;
		}

		isEnabled = true;

		Debug.Log("InMobiService enabled!");

		CreateAdMap();
		
		initializeService();
	}

	void initializeService() {
		Debug.Log ("InMobiService.initializeService() called.");

		// Start the session
		InMobiAndroid.init(androidInMobiPropertyId, null);
		InMobiAndroid.startSessionManually(null);
		// enable debug logging if it is turned on
		if(debuggingMode) {
			InMobiAndroid.setLogLevel(InMobiLogLevel.DEBUG);
		}
	}
	
	/// <summary>
	/// Stops the InMobi service from showing ads, if it is currently enabled.
	/// </summary>
	public void StopService() {
		isEnabled = false;

		Debug.Log("InMobiService disabled!");

		// The values are copied into a list before calling Reset on each container.
		List<AdContainer> containers = new List<AdContainer>(supportedAdMap.Values);
		foreach(AdContainer container in containers) {
			container.Reset();
		}
	}

	public void HideAllAds() {
		Hide(currentAd);
		currentAd = null;
	}

	/// <summary>
	/// Marks the container's ads as fetched.
	/// </summary>
	public void FetchAds(AdContainer container) {
		if(container.FetchStatus != AssetStatus.NOT_STARTED) {
			return;
		}

		container.FetchStatus = AssetStatus.COMPLETE;
	}

	/// <summary>
	/// Previews an Ad with the default duration of 0 time
	/// </summary>
	/// <param name="ad">Ad.</param>
	public static void PreviewAd( AdWrapper ad ) {
		PreviewAd ( ad, 0 );
	}

	public static void FlushImageCache(AdLayoutType layout) {
	}

	/// <summary>
	/// Records a preview event for an ad.
	/// </summary>
	/// <param name="ad">Ad.</param>
	public static void PreviewAd( AdWrapper ad, int timeTaken ) {
	}

	private void CheckAdsDisabled() {
		// A value of 1 under "AdsDisabled" is the only thing treated as disabled; a missing key
		// reads as 0.
		bool testDisabled = (PlayerPrefs.GetInt("AdsDisabled", 0)==1);
		if( testDisabled != AdsDisabled ) {
			adsDisabled = testDisabled;
		}
	}

	/// <summary>
	/// Creates the ad map. Call during configuration.
	/// </summary>
	public void CreateAdMap() {
		// Make sure we don't repeat ourselves
		supportedAdMap.Clear();
		
		// By default we will have two supported ads
		AdContainer bannerAds = new AdContainer();
		List<AdWrapper> ads = new List<AdWrapper>();
		
		AdContainer interstialAds = new AdContainer();
		List<AdWrapper> interstials = new List<AdWrapper>();


		// Banner sizes are added in the order 300x250, 320x50, 468x60, 728x90, so all banner slots
		// share one container in that order.
		foreach(string id in androidBannerSlotIds300X250) {
			AdWrapper ad = new AdWrapper(AdLayoutType.click_banner, id, InMobiAdSize.IAB_MEDIUM_RECTANGLE, defaultBanner300x250Position);
			ads.Add(ad);
		}

		foreach(string id in androidBannerSlotIds320X50) {
			AdWrapper ad = new AdWrapper(AdLayoutType.click_banner, id, InMobiAdSize.WEB, defaultBanner320x50Position);
			ads.Add(ad);
		}

		foreach(string id in androidBannerSlotIds468X60) {
			AdWrapper ad = new AdWrapper(AdLayoutType.click_banner, id, InMobiAdSize.IAB_BANNER, defaultBanner468x60Position);
			ads.Add(ad);
		}

		foreach(string id in androidBannerSlotIds728X90) {
			AdWrapper ad = new AdWrapper(AdLayoutType.click_banner, id, InMobiAdSize.IAB_LEADERBOARD, defaultBanner728x90Position);
			ads.Add(ad);
		}

		foreach(string id in androidInterstitialSlotIds) {
			// Interstitials carry a size and position only because the wrapper needs them;
			// RenderAd ignores both for click_full.
			AdWrapper ad = new AdWrapper(AdLayoutType.click_full, id, InMobiAdSize.IAB_LEADERBOARD, InMobiAdPosition.CENTER);
			interstials.Add(ad);
		}

		bannerAds.AddAdvertisements(ads);
		supportedAdMap.Add(AdLayoutType.click_banner, bannerAds);

		interstialAds.AddAdvertisements(interstials);
		supportedAdMap.Add(AdLayoutType.click_full, interstialAds);
	}

	/// <summary>
	/// Requests an ad as a coroutine
	/// </summary>
	IEnumerator RequestAdCoroutine( AdLayoutType type, Action<AdWrapper, AdServices> callback ) {
		AdWrapper ret = null;
		
		// Iterate until we have a valid ad from the service
		do {
			ret = RequestAd(type);
			yield return new WaitForEndOfFrame();
		}
		while(ret == null);
		
		// Invoke the callback, with the ad
		callback.Invoke (ret, AdServices.INMOBI);
	}

	/// <summary>
	/// Determines if this is the "Disable Ads" in-app purchase
	/// </summary>
	void HandleDisableAdPurchase (PurchaseItemData item) {
		// Any purchase code containing "disable_ads" counts, so several product codes can switch
		// ads off.
		if(!String.IsNullOrEmpty(item.PurchaseCode) && item.PurchaseCode.Contains("disable_ads")) {
			PlayerPrefs.SetInt("AdsDisabled", 1);
		}
	}
	
	#region Callbacks

	/// <summary>
	/// This is called when the full screen interstitial ad is dismissed, either after a user clicks through,
	/// or because the dialog was dismissed.
	/// </summary>
	void onDismissInterstitialScreenEvent() {
		Debug.Log("InMobiService: onDismissInterstitialScreenEvent");

		// Hide clears the ad's system actions before adDismissed is reported on it.
		Hide (currentAd);
		if( currentAd != null ) {
			currentAd.adDismissed();
		}
	}
	
	/// <summary>
	/// This is called if the interstitial ad fails to come back from the server.
	/// Handle this by not showing the interstital ad.
	/// </summary>
	void onInterstitialFailedEvent( IMErrorCode error ) {
		Debug.Log("InMobiService: onInterstitialFailedEvent: " + error.ToString());

		// Hide runs before adFailedToLoad so the failure is reported after cleanup; didFail then
		// lets Show retry the same ad.
		Hide (currentAd);
		if( currentAd != null ) {
			currentAd.adFailedToLoad();
		}
	}
	
	/// <summary>
	/// This is called when the user clicks the interstitial ad.
	/// </summary>
	void onInterstitialInteractionEvent( Dictionary<string, object> data ) {
		Debug.Log("InMobiService: onInterstitialInteractionEvent");
		Utils.logObject(data);

		if( currentAd != null ) {
			currentAd.adClicked();
		}
	}
	
	/// <summary>
	/// This is called when the user gets back an ad from the ad server and the interstitial ad finishes loading.
	/// The interstitial is shown once it is ready.
	/// </summary>
	void onInterstitialLoadedEvent() {
		Debug.Log("InMobiService: onInterstitialLoadedEvent");

		if( currentAd != null ) {
			currentAd.adLoaded();
		}

		// The interstitial is shown right away only when the plugin reports the state "ready";
		// otherwise the load is reported but nothing appears.
		if(InMobiAndroid.getInterstitialState().Equals("ready")) {
			InMobiAndroid.showInterstitial();
		}
	}

	/// <summary>
	/// This is called when the user leaves the application in order to get to the landing page.
	/// </summary>
	void onLeaveApplicationEvent() {
		Debug.Log("InMobiService: onLeaveApplicationEvent");

		if( currentAd != null ) {
			currentAd.adLeftApplication();
		}
	}

	/// <summary>
	/// This is called before the interstitial is shown with an animation.
	/// </summary>
	void onShowInterstitialScreenEvent() {
		Debug.Log("InMobiService: onShowInterstitialScreenEvent");

		if( currentAd != null ) {
			currentAd.adShown();
		}
	}
	
	/// <summary>
	/// This is called when the user clicks the banner ad.
	/// </summary>
	void onBannerInteractionEvent( Dictionary<string, object> data ) {
		Debug.Log("InMobiService: onBannerInteractionEvent");
		Utils.logObject(data);

		if( currentAd != null ) {
			currentAd.adClicked();
		}
	}
	
	/// <summary>
	/// This is called when the banner ad is unable to load and couldn't show the Banner Ad.
	/// </summary>
	void onBannerRequestFailedEvent( IMErrorCode error ) {
		Debug.Log("InMobiService: onBannerRequestFailedEvent: " + error );

		// Unlike the interstitial failure, no Hide happens here, so the banner view is left for
		// the caller to remove.
		if( currentAd != null ) {
			currentAd.adFailedToLoad();
		}
	}
	
	/// <summary>
	/// This is called when the user gets back an ad from the ad server and it is ready to show the banner ad
	/// on the UI canvas.
	/// </summary>
	void onBannerRequestSucceededEvent() {
		Debug.Log("InMobiService: onBannerRequestSucceededEvent");

		if( currentAd != null ) {
			currentAd.adLoaded();
		}
	}
	
	/// <summary>
	/// This is called before the Banner is dismissed. Once the banner is dismissed, the control flow is immediately passed back to the App.
	/// </summary>
	void onDismissBannerScreenEvent() {
		Debug.Log("InMobiService: onDismissBannerScreenEvent");

		if( currentAd != null ) {
			currentAd.adDismissed();
		}
	}
	
	/// <summary>
	/// This is called before the banner is shown to the user.
	/// </summary>
	void onShowBannerScreenEvent() {
		Debug.Log("InMobiService: onShowBannerScreenEvent");

		if( currentAd != null ) {
			currentAd.adShown();
		}
	}
    #endregion
}
