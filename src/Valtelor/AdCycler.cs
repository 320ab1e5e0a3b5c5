using UnityEngine;
using System;
using System.Collections;
using Valtelor;


namespace Valtelor
{
/// <summary>
/// Start reads MessageListener without a null check; this attribute makes Unity add one alongside
/// this component.
/// </summary>
[RequireComponent(typeof(MessageListener))]
public class AdCycler : MonoBehaviour
{
	public const float MAX_RATIO = 100.0f;

	private MessageListener listener;
	public AdWrapper currentAd;
	public AdWrapper nextAd;

	// count the # of ads we fetch (cached and returned from the server)
	private uint adsFetched = 0;

	private bool cyclingEnabled = false;

	// AdCycler can auto disable if any of the its children are in need of ads
	private AdDisabler adDisabler = null;

	public bool cycleAtStartup = false;

	public bool renderSelf = false;
	public bool allowMissions = false;

	// allow the ad cyler to fetch an ad from any ad providers, or enforce a certain provider
	public AdServices adService = AdServices.ANY;

	// if using mission and advertisements, the percentage of usage that ads should be presented
	public float missionToAdRatio = 100.0f;

	public float adCycleRefresh = 15.0f;
	public bool allowAds = true;

	// stop cycling once a single ad has been fetched
	public bool oneAdPerEnable = false;

	// ad layout type oject for determining the size and proportions of the ad
	public AdLayoutType adType;
	public ARAlignment alignment;
	public Vector2 screenPosition = new Vector2(0.5f, 0.5f);

	// scale for banners
	public float scale = 1.0f;

	// initial delay to cycle AFTER the enabling
	public float adCycleDelay = 0.0f;

	// request ads through a callback instead of fetching them directly
	public bool useCallback = false;

	// check if we're actively cycling ads or if things are disabled
	public bool isEnabled;



	//*** Starting: inMobi/Ad ***

	// position of the banner
	public InMobiAdPosition inMobiAdPosition;
	public GoogleMobileAds.Api.AdPosition adMobAdPosition;

	//*** End: inMobi/Ad ***




	public AdWrapper CurrentAd
	{
		get { return currentAd; }
	}

	public float CurrentRatio
	{
		get
		{
			uint totalAds = adsFetched;

			if(totalAds == 0)
				return 0.0f;
			else
				return (float)adsFetched / (float)totalAds;
		}
	}


	public bool EnableCycling
	{
		get
		{
			return cyclingEnabled;
		}

		set
		{
			//here we check to see if we are turning the ad cycling off when its currently on...
			if(cyclingEnabled && !value)
			{
				//...if it's true then we are gonna kill off the cycling
				StopCoroutine(  "StartRequestingAds"  );


				// Cancels only the job for the current useCallback mode, matching the one
				// StartRequestingAds scheduled.
				if(useCallback)
					CancelInvoke("CycleAdWithCallback");	//... cancel the callback cycle job
				else
					CancelInvoke("CycleAd");				//... or cancel the ad cycle job


				DiscardAdImage();


				// An ad of a different layout type is dropped; one matching adType is kept.
				if(currentAd != null && !currentAd.adType.Equals(adType))
					currentAd = null;

				if(nextAd != null && !nextAd.adType.Equals(adType))
					nextAd = null;
			}



			//here we check to see if we are trying to enable ad cycling when it isn't already on...
			if(!cyclingEnabled && value)
			{
				//...if it's true then we need to start this baby up

				if(currentAd != null && !currentAd.adType.Equals(adType))
					currentAd = null;

				if(nextAd != null && !nextAd.adType.Equals(adType))
					nextAd = null;


				DiscardAdImage();

				
				// Started by name, because StopCoroutine with a string only stops coroutines
				// started with the string overload.
				StartCoroutine("StartRequestingAds");
			}

			// Assigned last, so both branches above test the previous state.
			cyclingEnabled = value;
		}
	}




	//----------------------------------------------------
	void Start()
	{
		adDisabler = gameObject.GetComponent<AdDisabler>();
		listener = gameObject.GetComponent<MessageListener>();
		listener.AddMessageAction("ReleaseAds", ReleaseAds);

		// only start at startup
		if(cycleAtStartup)
			EnableCycling = true;
	}


	void Update()
	{
		// Clamped every frame, so edits from the inspector or from scripts stay within 0 to
		// MAX_RATIO (100).
		missionToAdRatio = Mathf.Clamp(missionToAdRatio, 0.0f, MAX_RATIO);

		// nextAd is promoted only once it is displayable. CheckAdReady may also set nextAd to null
		// itself.
		if(CheckNextAdReady())
		{
			currentAd = nextAd;
			nextAd = null;
		}
	}


	void OnGUI()
	{
		if(renderSelf)
			Render();
	}


	//----------------------------------------------------
	void OnDestroy()
	{
		// reset the ad image on destroy
		ValtelorAdManager.Instance.HideAd(this);
	}
	//----------------------------------------------------



	// new disable/enable for new ads stuff
	public void enable()
	{
		// Other listed slots are paused before this one starts.
		if(adDisabler != null)
			adDisabler.disableAds();

		isEnabled = true;

		// Cycling resumes only for slots set to cycle at startup.
		if(cycleAtStartup)
			EnableCycling = true;
	}




	public void disable()
	{
		// disable ad cycling
		EnableCycling = false;
		isEnabled = false;


		// cleanup
		currentAd = null;
		nextAd = null;
		DiscardAdImage();




		//we can handle this stuff through events
		if(adDisabler != null)
			adDisabler.enableAds();
	}


	//----------------------------------------------------
	System.Collections.IEnumerator StartRequestingAds()
	{
		Debug.Log("AdCycler: StartRequestingAds: " + adType.ToString());

		bool somethingAvailable = (allowAds && ValtelorAdManager.Instance.AdsAvailableFor(adType)) ||
								  (allowMissions && MissionService.Instance.MissionsAvailable);

		while(!somethingAvailable)
		{
			// With both allowAds and allowMissions off, this loop never exits on its own; only
			// StopCoroutine ends it.
			yield return new WaitForEndOfFrame();

			somethingAvailable = (allowAds && ValtelorAdManager.Instance.AdsAvailableFor(adType)) ||
								 (allowMissions && MissionService.Instance.MissionsAvailable);
		}


		// after an optional delay (not always needed when paging between screens) then cycle
		if(useCallback)
			Invoke("CycleAdWithCallback", adCycleDelay);
		else
			Invoke("CycleAd", adCycleDelay);
	}


	//----------------------------------------------------
	// cycle every X seconds
	void CycleAd()
	{
		AdServices currentService = ValtelorAdManager.Instance.NextAdService(adType);
		Debug.Log("AdCycler: cycling dem ads for " + adType.ToString() + " current: " + currentService.ToString());

		switch(currentService)
		{
			case AdServices.VALTELOR:
			case AdServices.ADMOB:
			case AdServices.CHARTBOOST:
			case AdServices.INMOBI:
			case AdServices.IAD:
				//-----------------------------------------------
				// If we have a nextAd, it hasn't been shown, and the adService is the same as the ad, don't request a new one
				if(nextAd == null || !nextAd.adService.Equals(adService))
				{
					// last minute check for density
					if(ValtelorAdManager.Instance.ShouldFetchAd(this))
					{
						nextAd = ValtelorAdManager.Instance.RequestAd(adType, currentService);	
					}

					if(nextAd != null)
					{
						ValtelorAdManager.Instance.PrepareAd(nextAd);
						adsFetched++;
					}

					// Cycling is switched off after the first attempt, even when nothing was
					// fetched.
					if(oneAdPerEnable)
						EnableCycling = false;
					else
						Invoke("CycleAd", adCycleRefresh);
				}
				else
				{
					if(oneAdPerEnable)
						EnableCycling = false;
					else
						Invoke("CycleAd", adCycleRefresh);
				}
				//-----------------------------------------------
				break;

			default:
				// For an unrecognised service, retry in one second rather than after
				// adCycleRefresh.
				Invoke("CycleAd", 1.0f);
				break;
		}
	}


	//----------------------------------------------------
	// cycle every X seconds, but don't fetch an ad until your last one is displayed
	void CycleAdWithCallback()
	{
		Debug.Log("AdCycler: cyling dem ads w/ callback");

		AdServices currentService = ValtelorAdManager.Instance.NextAdService(adType);
		switch(currentService)
		{
			case AdServices.VALTELOR:
			case AdServices.ADMOB:
			case AdServices.CHARTBOOST:
			case AdServices.INMOBI:
			case AdServices.IAD:
				// last minute check for density
				if(ValtelorAdManager.Instance.ShouldFetchAd(this))
					ValtelorAdManager.Instance.RequestAd(adType, AdCycleCallback, currentService);
				else
					Invoke("CycleAdWithCallback", adCycleRefresh);
				// After a request, the next CycleAdWithCallback comes from AdCycleCallback; a
				// refused fetch or an unknown service queues a retry here.
				break;

			default:
				Invoke("CycleAdWithCallback", 1.0f);
				break;
		}
	}


	void AdCycleCallback(AdWrapper nextAdToShow, AdServices adService)
	{
		switch(adService)
		{
			case AdServices.VALTELOR:
			case AdServices.ADMOB:
			case AdServices.CHARTBOOST:
			case AdServices.INMOBI:
			case AdServices.IAD:
				// Overwrites any pending nextAd, even with null.
				nextAd = nextAdToShow;

				if(nextAd != null)
				{
					ValtelorAdManager.Instance.PrepareAd(nextAd);
					adsFetched++;
				}


				// check to see if we are looking for exactly one add
				if(oneAdPerEnable)
				{
					EnableCycling = false;
				}
				else
				{
					// then repeat to get more ads after a certain amount of time
					Invoke("CycleAdWithCallback", adCycleRefresh);
				}
				break;

			default:
				break;
		}
	}


	//----------------------------------------------------
	bool CheckNextAdReady()
	{
		bool nextAdIsReady = false;

		if(nextAd != null)
		{
			nextAdIsReady = CheckAdReady(nextAd);
		}

		return nextAdIsReady;
	}


	//----------------------------------------------------
	bool CheckAdReady(AdWrapper ad)
	{
		switch(ad.adService)
		{
			case AdServices.VALTELOR:
				// nextAd has no low resolution image, but should have an image being loaded
				if(ad.loadImage == null)
				{
					// Retried on the next Update, which calls this every frame while nextAd is
					// set.
					ValtelorAdManager.Instance.PrepareAd(ad);
					return false;
				}

				// make sure the image has finished loading (accept a complete when it failed, as we may still have data to show)
				if(ad.loadImage.assetStatus == AssetStatus.IN_PROGRESS)
					return false;


				//-------------------
				// check data
				if(!ValtelorAdService.Instance.IsDataReady(ad.levelId))
					return false;


				// Reached once loading is no longer in progress, including after a failed load,
				// and the level data is ready.
				ad.GenerateAdData();



				// we now have an image and some data, allow us to show
				if(ad.loadImage.assetStatus == AssetStatus.COMPLETE)
				{
					// The outgoing ad's image is released and DiscardAdImages is broadcast before
					// SetLowResImage, so receivers do not drop the new image.
					DiscardAdImage();

					ad.adImage = ad.loadImage;
					ad.loadImage = null;

					BroadcastMessage("SetLowResImage", ad.adImage);
					return true;
				}


				// should never encounter this case
				Debug.Log(string.Format("Error fetching image for ad {0}. Moving on to next ad", ad.levelId));
				// The load ended in neither COMPLETE nor IN_PROGRESS. Dropping nextAd lets the
				// next CycleAd request a fresh ad.
				DiscardAdImage();
				ad.loadImage = null;
				nextAd = null;


				Debug.Log("Valtelor ad ready: FALSE");
				return false;

				
			case AdServices.ADMOB:
				Debug.Log("Check AdMob ad is ready: " + (string.IsNullOrEmpty(ad.googleAdMobUnitId) == false));
				// Readiness for network ads only checks that an identifier has been assigned.
				return string.IsNullOrEmpty(ad.googleAdMobUnitId) == false;
				

			case AdServices.CHARTBOOST:
				Debug.Log("Check Chartboost ad is ready: " + (ad.chartBoostAdLocation != null));
				return ad.chartBoostAdLocation != null;


			case AdServices.INMOBI:
				Debug.Log("Check InMobi ad is ready: " + (ad.inMobiSlotId != -1));
				// -1 marks an InMobi slot id that was never set.
				return ad.inMobiSlotId != -1;


			case AdServices.IAD:
				Debug.Log("Check iAd ad is ready");
				// iAd ads never report ready, so they are never promoted to currentAd.
				return false;


			default:
				return false;
		}
	}



	//----------------------------------------------------
	// render the ad
	public void Render()
	{
		if(isEnabled == false || currentAd == null)
			return;


		// setup callbacks
		currentAd.clearSystemActions();
		// Handlers are cleared first so repeated Render calls do not stack them; OnGUI can run
		// several times per frame.
		currentAd.onAdCached 				+= adCached;
		currentAd.onAdClicked 				+= adClicked;
		currentAd.onAdClosing 				+= adClosing;
		currentAd.onAdClosed 				+= adClosed;
		currentAd.onAdDismissed 			+= adDismissed;
		currentAd.onAdFailedToLoad 			+= adFailedToLoad;
		currentAd.onAdLeftApplication 		+= adLeftApplication;
		currentAd.onAdLoaded 				+= adLoaded;
		currentAd.onAdShown 				+= adShown;


		// show the ad
		ValtelorAdManager.Instance.ShowAd(currentAd);
	}

	//----------------------------------------------------
	// render the ad inside of a certain area
	public void Render(Rect adArea)
	{
		if(isEnabled == false || currentAd == null)
			return;


		// setup callbacks
		currentAd.clearSystemActions();
		// adLoadedRect sends this area in place of alignment, screen position and scale.
		currentAd.adArea					= adArea;

		currentAd.onAdCached 				+= adCached;
		currentAd.onAdClicked 				+= adClicked;
		currentAd.onAdClosing 				+= adClosing;
		currentAd.onAdClosed 				+= adClosed;
		currentAd.onAdDismissed 			+= adDismissed;
		currentAd.onAdFailedToLoad 			+= adFailedToLoad;
		currentAd.onAdLeftApplication 		+= adLeftApplication;
		currentAd.onAdLoaded 				+= adLoadedRect;
		currentAd.onAdShown 				+= adShown;

		// show the ad
		ValtelorAdManager.Instance.ShowAd(currentAd);
	}




	private void adCached(AdWrapper ad)
	{
	}
	
	private void adClicked(AdWrapper ad)
	{
	}
	
	private void adClosing(AdWrapper ad)
	{
		// With oneAdPerEnable, cycling has already stopped, so releasing leaves the slot empty.
		if(oneAdPerEnable)
			ReleaseAds();
	}
	
	private void adClosed(AdWrapper ad)
	{
		if(oneAdPerEnable)
			ReleaseAds();
	}
	
	private void adDismissed(AdWrapper ad)
	{
		if(oneAdPerEnable)
			ReleaseAds();
	}
	
	private void adFailedToLoad(AdWrapper ad)
	{
		switch(ad.adService)
		{
			case AdServices.VALTELOR:
			case AdServices.ADMOB:
				break;

			case AdServices.CHARTBOOST:
				// Only Chartboost and InMobi failures release the slot; the other services keep
				// their ads.
				ReleaseAds();
				break;

			case AdServices.INMOBI:
				ReleaseAds();
				break;

			case AdServices.IAD:
				break;

			default:
				break;
		}
	}
	
	private void adLeftApplication(AdWrapper ad)
	{
	}

	private void adLoaded(AdWrapper ad)
	{
		switch(ad.adService)
		{
			case AdServices.VALTELOR:
				MessageParams message = new MessageParams("RenderAdSpot");
				message["ObjectToRender"] = ad;
				message["LayoutType"] = adType;
				message["Alignment"] = alignment;
				message["ScreenPosition"] = screenPosition;
				message["Scale"] = scale;
				message["AdService"] = ad.adService;
				BroadcastMessage("RenderWrapper", message);
			break;
			
			case AdServices.ADMOB:
				// nothing to do
			break;
		}
	}

	private void adLoadedRect(AdWrapper ad)
	{		
		switch(ad.adService)
		{
			case AdServices.VALTELOR:
				MessageParams message = new MessageParams("RenderAdSpot");
				message["ObjectToRender"] = ad;
				message["LayoutType"] = adType;
				message["Rect"] = ad.adArea;
				message["AdService"] = ad.adService;
				BroadcastMessage("RenderWrapper", message);
			break;
			
			case AdServices.ADMOB:
				// nothing to do
			break;
		}
	}
	
	private void adShown(AdWrapper ad)
	{
	}


	/// <summary>
	/// This signature matches the "ReleaseAds" message action registered in Start.
	/// </summary>
	private void ReleaseAds(MessageParams message)
	{
		ReleaseAds();
	}

	private void ReleaseAds()
	{
		currentAd = null;
		nextAd = null;
		DiscardAdImage();	
	}

	//----------------------------------------------------
	// once the ad has been shown, turn it off and allow the assets to move into
	// the cache as unused but still cached
	void DiscardAdImage()
	{
		ValtelorAdManager.Instance.HideAd(this);

		//if an ad is currently being presented, release its asset
		if(currentAd != null)
		{
			if(currentAd.adImage != null)
				currentAd.adImage.ClearData(true);

			currentAd.adImage = null;
		}

		// DontRequireReceiver avoids an error when no child handles this message.
		BroadcastMessage("DiscardAdImages", SendMessageOptions.DontRequireReceiver);
	}
}
}
