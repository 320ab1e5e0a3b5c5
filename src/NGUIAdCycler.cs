using System;
using System.Collections;
using Valtelor;


/// <summary>
/// Helper class for displaying the Valtelor ads: Used to cycle on all the ads for the user within regular intervals
/// </summary>
public class NGUIAdCycler : UnityEngine.MonoBehaviour
{
	// Currently displayed ad
	private AdWrapper currentAd = null;
	// Next ad that will be displayed
	private AdWrapper nextAd = null;
	
	/// <summary>
	/// The ad service.
	/// Which ad site to display ads for
	/// </summary>
	private AdServices adService = AdServices.VALTELOR;
	/// <summary>
	/// The ad layout type.
	/// Whether the ad's a popup or full screen image, etc.
	/// </summary>
	public AdLayoutType adType = AdLayoutType.click_full;
	
	/// <summary>
	/// Backing field for EnableCycling. The setter acts only on a change of value, so assigning the
	/// current value again neither restarts nor tears down cycling.
	/// </summary>
	private bool cyclingEnabled = false;
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="NGUIAdCycler"/> enable cycling.
	/// Whether this object should be cycling ads
	/// </summary>
	/// <value>
	/// <c>true</c> if enable cycling; otherwise, <c>false</c>.
	/// </value>
	public bool EnableCycling
	{
		get{ return this.cyclingEnabled; }
		set
		{
			// A true to false change stops both the waiting coroutine and the self-rescheduling
			// Invoke. If only one were stopped, the request loop would continue. The string names
			// must match the method names exactly.
			if (cyclingEnabled == true && value == false)
			{
				StopCoroutine("StartRequestingAds");
				CancelInvoke("requestAndPlaceAds");
				DiscardAdImage();
				//Remove ads whose types don't match this object
				if (currentAd.IsNotNull() && !currentAd.adType.Equals(adType))
				{
					currentAd = null;
				}
				if (nextAd.IsNotNull() && !nextAd.adType.Equals(adType))
				{
					nextAd = null;
				}
			}
			// adType is public and may have changed while cycling was off. Held ads of another
			// type are dropped before requesting starts again.
			if (cyclingEnabled == false && value == true)
			{
				//Remove ads whose types don't match this object
				if (currentAd.IsNotNull() && !currentAd.adType.Equals(adType))
				{
					currentAd = null;
				}
				if (nextAd.IsNotNull() && !nextAd.adType.Equals(adType))
				{
					nextAd = null;
				}
				DiscardAdImage ();
				StartCoroutine("StartRequestingAds");
			}
			// This is assigned after both branches because they compare the old value with the new
			// one.
			cyclingEnabled = value;
		}
	}
	/// <summary>
	/// The cycle refresh rate.
	/// How often to retrieve new ads
	/// </summary>
	public int cycleRefreshRate = 30;
	/// <summary>
	/// The cycle at startup.
	/// Whether ad cycling should be enabled at startup
	/// </summary>
	public bool cycleAtStartup = false;
	/// <summary>
	/// The allow ads property.
	/// Ads are enabled for this object
	/// </summary>
	public bool allowAds = true;
	/// <summary>
	/// The NGUI ad placement.
	/// The object used to display the ad image
	/// </summary>
	public UITexture NGUIAdPlacement;

	/// <summary>
	/// The one ad per enable.
	/// Whether to only display one ad every time this object is set to cycle
	/// </summary>
	public bool oneAdPerEnable = false;

	/// <summary>
	/// Starts retrieving an ad when one is available
	/// </summary>
	/// <returns>The requesting ads.</returns>
	private IEnumerator StartRequestingAds()
	{

		UnityEngine.Debug.Log("AdCycler: StartRequestingAds: "+adType.ToString());

		// Have to wait for the constructor for AdManager to finish executing
		bool somethingAvailable = allowAds && ValtelorAdManager.Instance.AdsAvailableFor(adType);
		// This polls every frame until ads are available. allowAds is re-read each frame, so
		// switching it on later still lets cycling begin.
		while(somethingAvailable == false)
		{
			yield return new UnityEngine.WaitForEndOfFrame();
			somethingAvailable = allowAds && ValtelorAdManager.Instance.AdsAvailableFor(adType);
		}

		// The first request is scheduled by name. requestAndPlaceAds then keeps rescheduling
		// itself every cycleRefreshRate seconds.
		Invoke ("requestAndPlaceAds", 0.1f);
	}
	
	/// <summary>
	/// Raises the start event.
	/// Function executed when this object starts
	/// </summary>
	void Start()
	{
		this.currentAd = null;
		this.nextAd = null;
		
		//Check to see whether we should begin cycling at startup
		if (this.cycleAtStartup == true)
		{
			this.EnableCycling = true;
		}
	}

	/// <summary>
	/// Raises the update event.
	/// Update is called once per frame
	/// </summary>
	void Update()
	{
		// Update runs whether or not cycling is enabled, so an ad still pending when cycling stops
		// is promoted once it loads. Clearing nextAd lets the next request fetch another one.
		if(CheckNextAdReady())
		{
			currentAd = nextAd;
			nextAd = null;
			currentAd.clearSystemActions();
			currentAd.adLoaded();
			adLoaded(currentAd);
		}
	}
	
	/// <summary>
	/// Renders the ad.
	/// Called by the NGUIAd object prefab when being activated
	/// </summary>
	public void Render()
	{
		if(currentAd.IsNull())
		{
			UnityEngine.Debug.Log("NGUIAdCycler failed to render, currentAd is NULL");
			return;
		}

		currentAd.clearSystemActions();
		currentAd.onAdLoaded += adLoaded;
		ValtelorAdManager.Instance.ShowAd(currentAd);
	}
	
	#region ad selection and loading
	
	/// <summary>
	/// Requests the and place ads.
	/// Requests a new ad to cycle, and places it on the ad placement object. Invokes itself so that ads will eventually loop 
	/// until EnableCycling is false
	/// </summary>
	private void requestAndPlaceAds()
	{
		// A new ad is requested only once the previous one has been promoted. Otherwise the check
		// repeats after cycleRefreshRate seconds, which is 30 s by default.
		if(nextAd.IsNull())
		{
			nextAd = ValtelorAdManager.Instance.RequestAd(this.adType, this.adService);
			if(nextAd.IsNotNull())
			{
				ValtelorAdManager.Instance.PrepareAd(nextAd);
			}
			// Turning cycling off here runs the setter's teardown, which discards the current ad's
			// image. The freshly requested nextAd is kept, because its type matches.
			if(this.oneAdPerEnable)
			{
				this.EnableCycling = false;
			}
			else
			{
				Invoke ("requestAndPlaceAds", cycleRefreshRate);
			}
		}
		else
		{
			// try again later
			Invoke("requestAndPlaceAds", cycleRefreshRate);
		}
	}
	
	/// <summary>
	/// Handles the ad loaded event.
	/// Called when an ad has been loaded
	/// </summary>
	/// <param name='ad'>
	///ad which has been loaded.
	/// </param>
	private void adLoaded(AdWrapper ad)
	{
		// Only VALTELOR ads are drawn onto NGUIAdPlacement. The other services do nothing in this
		// handler.
		switch(ad.adService)
		{
			case AdServices.ADMOB:
				break;
			case AdServices.VALTELOR:
				placeAds();
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Places the ads.
	/// Actually place the ad texture onto the NGUIAdPlacement object
	/// </summary>
	private void placeAds()
	{
		if(currentAd.IsNotNull() && currentAd.adImage.IsNotNull())
		{
			NGUIAdPlacement.mainTexture = currentAd.adImage.actualImage;
		}
	}
	
	/// <summary>
	/// Checks to see whether the next ad's image is loaded, so we can display the ad.
	/// When an ad is not loaded yet it will call PrepareAd on that ad.
	/// </summary>
	/// <returns>
	/// <c>true</c> the next ad is loaded and ready to be displayed; otherwise, <c>false</c>.
	/// </returns>
	private bool CheckNextAdReady()
	{
		bool adReady = false;
		if(nextAd.IsNotNull())
		{
			adReady = CheckAdReady(nextAd);
		}
		return adReady;
	}
	
	/// <summary>
	/// Checks the image loading status and loads the image (if loaded) into the ad.
	/// </summary>
	/// <param name="ad"></param>
	/// <returns></returns>
	private bool CheckAdReady(AdWrapper ad)
	{
		switch(ad.adService)
		{
			case AdServices.VALTELOR:
				// No load has started yet. Preparing starts it, and the next frame's Update checks
				// again.
				if (ad.loadImage.IsNull())
				{
					ValtelorAdManager.Instance.PrepareAd(ad);
					return false;
				}

				if (ad.loadImage.assetStatus == AssetStatus.IN_PROGRESS)
				{
					return false;
				}

				// The image alone is not enough; the data for ad.levelId must also be ready before
				// the ad counts as ready.
				if (ValtelorAdService.Instance.IsDataReady(ad.levelId) == false)
				{
					return false;
				}

				// Generate the ad data so we have the key information for tracking the ad.
				// This is executed here so that the selected size for the ad is the same as the 
				// size that will be downloaded.
				ad.GenerateAdData();

				// The finished image moves from loadImage to adImage, which is the field placeAds
				// and DiscardAdImage use.
				if (ad.loadImage.assetStatus == AssetStatus.COMPLETE)
				{
					ad.adImage = ad.loadImage;
					ad.loadImage = null;
					return true;
				}

				// Any status other than IN_PROGRESS or COMPLETE counts as failure. Clearing nextAd
				// lets the next requestAndPlaceAds run request a replacement. The current ad's
				// image is discarded as well.
				UnityEngine.Debug.Log(string.Format("Error fetching image for ad {0}. Moving on to next ad", ad.levelId));
				DiscardAdImage();
				ad.loadImage = null;
				nextAd = null;
				UnityEngine.Debug.Log("Valtelor ad ready: FALSE");
				return false;

			case AdServices.ADMOB:
				UnityEngine.Debug.Log("Check AdMob ad is ready: "+!String.IsNullOrEmpty(ad.googleAdMobUnitId));
				return !(String.IsNullOrEmpty(ad.googleAdMobUnitId));

			case AdServices.CHARTBOOST:
				UnityEngine.Debug.Log("Check Chartboost ad is ready: "+ad.chartBoostAdLocation.IsNotNull());
				return ad.chartBoostAdLocation != null;

			case AdServices.INMOBI:
				UnityEngine.Debug.Log("Check InMobi ad is ready: "+(ad.inMobiSlotId != -1));
				return ad.inMobiSlotId != -1;

			case AdServices.IAD:
				UnityEngine.Debug.Log("Check iAd ad is ready");
				return false;

			default:
				ad = null;
				return false;
		}
	}
	
	#endregion // ad selection and loading
	
	/// <summary>
	/// Discards the loaded ad image
	/// </summary>
	private void DiscardAdImage()
	{
		// This does nothing when no ad is current, so it can be called before the first ad is
		// shown.
		if(currentAd.IsNotNull())
		{
			ValtelorAdManager.Instance.HideAd(currentAd);
			if (currentAd.adImage.IsNotNull())
			{
				currentAd.adImage.ClearData(true);
			}
			currentAd.adImage = null;
			NGUIAdPlacement.mainTexture = null;
		}
	}
}
