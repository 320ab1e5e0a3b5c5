// Stand-in for the Chartboost SDK: it loads no ad, so every cache or show request ends in the load-failure event.
using System;

namespace ChartboostSDK
{
	public class CBLocation
	{
		private readonly string name;

		private CBLocation(string name)
		{
			this.name = name;
		}

		public static CBLocation locationFromName(string name)
		{
			return new CBLocation(name);
		}

		public override string ToString()
		{
			return name;
		}
	}

	public enum CBImpressionError
	{
		NoAdFound
	}

	public static class CBExternal
	{
		private static bool initialized;

		public static void init()
		{
			initialized = true;
		}

		public static bool isInitialized()
		{
			return initialized;
		}

		public static void setGameObjectName(string name)
		{
		}
	}

	public static class Chartboost
	{
		public static event Action<CBLocation> didCacheInterstitial;
		public static event Action<CBLocation> didClickInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Func<CBLocation, bool> shouldDisplayInterstitial;
		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Action<CBLocation> didClickRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation> didDisplayRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToRecordClick;
		public static event Action didPauseClickForConfirmation;

		public static void setAutoCacheAds(bool autoCache)
		{
		}

		public static void setShouldRequestInterstitialsInFirstSession(bool shouldRequest)
		{
		}

		public static void cacheInterstitial(CBLocation location)
		{
			// The failure event fires before cacheInterstitial returns, and the show calls come
			// here too, so handlers run inside the caller's own request; the SDK reports load
			// results later, through native callbacks.
			if (didFailToLoadInterstitial != null)
				didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
		}

		public static void showInterstitial(CBLocation location)
		{
			cacheInterstitial(location);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			if (didFailToLoadRewardedVideo != null)
				didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			cacheRewardedVideo(location);
		}
	}
}
