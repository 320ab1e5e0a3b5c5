using System;
using System.Collections.Generic;
using ChartboostSDK;
using UnityEngine;

namespace Valtelor
{
	/// <summary>
	/// The shapes an ad slot takes: full screen, banner, video.
	/// </summary>
	public enum AdLayoutType { click_full, click_banner, click_video }

	/// <summary>
	/// Who serves an ad. ANY lets ValtelorAdManager pick.
	/// </summary>
	public enum AdServices { ANY, VALTELOR, ADMOB, CHARTBOOST, INMOBI, IAD }

	/// <summary>
	/// What an ads search asks for (sent by name).
	/// </summary>
	public enum CreativeType { MISSION }

	/// <summary>
	/// One ad of one service: what identifies it to its service (Chartboost location, InMobi slot,
	/// AdMob unit, or for the platform's own ads the advertised mission and its image), its state, and
	/// the callbacks the service reports through.
	/// </summary>
	public class AdWrapper
	{
		public AdLayoutType adType;
		public AdServices adService;
		public AssetStatus fetchStatus;
		public ARAlignment alignment;
		public Rect adArea;

		public CBLocation chartBoostAdLocation;
		public int inMobiSlotId = -1;
		public InMobiAdSize InMobiAdSize;
		public InMobiAdPosition InMobiAdPosition;
		public string googleAdMobUnitId;

		/// <summary>The advertised mission (platform ads), and its image.</summary>
		public long levelId;
		public string imageURL;
		public ImageAsset loadImage;
		public ImageAsset adImage;

		public bool isLoading;
		public bool isLoaded;
		public bool isShowing;
		public bool didFail;

		public Action<AdWrapper> onAdCached;
		public Action<AdWrapper> onAdClicked;
		public Action<AdWrapper> onAdClosing;
		public Action<AdWrapper> onAdClosed;
		public Action<AdWrapper> onAdDismissed;
		public Action<AdWrapper> onAdFailedToLoad;
		public Action<AdWrapper> onAdLeftApplication;
		public Action<AdWrapper> onAdLoaded;
		public Action<AdWrapper> onAdShown;

		public AdWrapper(CBLocation location, AdLayoutType type)
		{
			adService = AdServices.CHARTBOOST;
			adType = type;
			chartBoostAdLocation = location;
		}

		public AdWrapper(AdLayoutType type, string slotId, InMobiAdSize size, InMobiAdPosition position)
		{
			adService = AdServices.INMOBI;
			adType = type;
			if (!int.TryParse(slotId, out inMobiSlotId))
			{
				inMobiSlotId = -1;
			}
			InMobiAdSize = size;
			InMobiAdPosition = position;
		}

		public AdWrapper(AdLayoutType type, long missionId, string imageURL)
		{
			adService = AdServices.VALTELOR;
			adType = type;
			levelId = missionId;
			this.imageURL = imageURL;
		}

		public void clearSystemActions()
		{
			onAdCached = onAdClicked = onAdClosing = onAdClosed = onAdDismissed = null;
			onAdFailedToLoad = onAdLeftApplication = onAdLoaded = onAdShown = null;
		}

		/// <summary>
		/// Records that the ad was seen (called once its data is ready to show).
		/// </summary>
		public void GenerateAdData()
		{
			ValtelorAPI.SendAnalytic("Ad_Viewed", levelId);
		}

		public void adCached()
		{
			Fire(onAdCached);
		}

		/// <summary>
		/// Also posted as the "AdClicked" message (with the ad as "AdWrapper") for dialogs showing it.
		/// </summary>
		public void adClicked()
		{
			Fire(onAdClicked);
			MessageParams message = new MessageParams("AdClicked");
			message["AdWrapper"] = this;
			MessengerService.Instance.PostMessage(message);
		}

		public void adClosed()
		{
			Fire(onAdClosing);
			isShowing = false;
			Fire(onAdClosed);
		}

		public void adDismissed()
		{
			isShowing = false;
			Fire(onAdDismissed);
		}

		public void adFailedToLoad()
		{
			isLoading = false;
			didFail = true;
			Fire(onAdFailedToLoad);
		}

		public void adLeftApplication()
		{
			Fire(onAdLeftApplication);
		}

		public void adLoaded()
		{
			isLoading = false;
			isLoaded = true;
			didFail = false;
			Fire(onAdLoaded);
		}

		public void adShown()
		{
			isShowing = true;
			Fire(onAdShown);
		}

		private void Fire(Action<AdWrapper> handler)
		{
			if (handler != null)
			{
				handler(this);
			}
		}
	}

	/// <summary>
	/// The ads of one layout type of one service, handed out in turn. An ad can be handed out once
	/// it is cached, or once the whole container is fetched.
	/// </summary>
	public class AdContainer
	{
		public AssetStatus FetchStatus;

		private readonly List<AdWrapper> ads = new List<AdWrapper>();
		private int next;

		public bool AdAvailable
		{
			get { return ads.Exists(Ready); }
		}

		public void AddAdvertisements(List<AdWrapper> advertisements)
		{
			ads.AddRange(advertisements);
		}

		public List<AdWrapper> GetAllAds()
		{
			return ads;
		}

		/// <summary>
		/// The next ready ad after the one handed out last, or null.
		/// </summary>
		public AdWrapper RequestAd()
		{
			for (int i = 0; i < ads.Count; i++)
			{
				AdWrapper ad = ads[(next + i) % ads.Count];
				if (Ready(ad))
				{
					next = (next + i + 1) % ads.Count;
					return ad;
				}
			}
			return null;
		}

		/// <summary>
		/// Back to not fetched (the service fetches again when it runs).
		/// </summary>
		public void Reset()
		{
			FetchStatus = AssetStatus.NOT_STARTED;
			foreach (AdWrapper ad in ads)
			{
				ad.fetchStatus = AssetStatus.UNFETCHED;
			}
		}

		private bool Ready(AdWrapper ad)
		{
			return ad.fetchStatus == AssetStatus.COMPLETE || FetchStatus == AssetStatus.COMPLETE;
		}
	}
}
