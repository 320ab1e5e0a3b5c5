// Stand-in for Prime31's InMobi plugin: it loads no ad, so every interstitial or banner request ends in its failed event.
using System;
using System.Collections.Generic;

public enum InMobiAdPosition
{
	CENTER
}

public enum InMobiAdSize
{
	IAB_BANNER,
	IAB_LEADERBOARD,
	IAB_MEDIUM_RECTANGLE,
	WEB
}

namespace Prime31
{
	public enum IMErrorCode
	{
		NO_FILL
	}

	public enum InMobiLogLevel
	{
		DEBUG
	}

	public static class InMobiAndroid
	{
		public static void init(string appId, Dictionary<string, string> parameters)
		{
		}

		public static void startSessionManually(Dictionary<string, string> parameters)
		{
		}

		public static void setLogLevel(InMobiLogLevel level)
		{
		}

		public static void loadInterstitial(string appId)
		{
			// The failed event fires before loadInterstitial returns, so its handlers run inside
			// this call; the plugin raises its events later, through native callbacks.
			InMobiAndroidManager.InterstitialFailed();
		}

		/// <summary>Never "ready": no interstitial is ever loaded.</summary>
		public static string getInterstitialState()
		{
			return "init";
		}

		public static void showInterstitial()
		{
		}

		public static void createBanner(InMobiAdPosition position, string appId, InMobiAdSize size, int refreshInterval)
		{
			InMobiAndroidManager.BannerFailed();
		}

		public static void destroyBanner()
		{
		}
	}

	public static class InMobiAndroidManager
	{
		public static event Action onInterstitialLoadedEvent;
		public static event Action<IMErrorCode> onInterstitialFailedEvent;
		public static event Action onShowInterstitialScreenEvent;
		public static event Action onDismissInterstitialScreenEvent;
		public static event Action<Dictionary<string, object>> onInterstitialInteractionEvent;
		public static event Action onLeaveApplicationEvent;
		public static event Action onBannerRequestSucceededEvent;
		public static event Action<IMErrorCode> onBannerRequestFailedEvent;
		public static event Action onShowBannerScreenEvent;
		public static event Action onDismissBannerScreenEvent;
		public static event Action<Dictionary<string, object>> onBannerInteractionEvent;

		internal static void InterstitialFailed()
		{
			if (onInterstitialFailedEvent != null)
				onInterstitialFailedEvent(IMErrorCode.NO_FILL);
		}

		internal static void BannerFailed()
		{
			if (onBannerRequestFailedEvent != null)
				onBannerRequestFailedEvent(IMErrorCode.NO_FILL);
		}
	}
}
