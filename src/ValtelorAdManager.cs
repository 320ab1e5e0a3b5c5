using System;
using System.Collections.Generic;
using UnityEngine;
using Valtelor;

/// <summary>
/// Front of the ad services: the platform's own ads (ValtelorAdService) and the Chartboost, InMobi
/// and iAd services placed in the scene. Services with ads for a layout take turns; with none,
/// NextAdService answers ANY.
/// </summary>
public class ValtelorAdManager
{
	private static ValtelorAdManager instance;

	public static ValtelorAdManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new ValtelorAdManager();
			}
			return instance;
		}
	}

	private static readonly AdServices[] services = { AdServices.VALTELOR, AdServices.CHARTBOOST, AdServices.INMOBI, AdServices.IAD };
	private readonly Dictionary<AdLayoutType, int> turns = new Dictionary<AdLayoutType, int>();

	public bool AdsAvailableFor(AdLayoutType type)
	{
		return Array.Exists(services, service => AdsAvailableFor(type, service));
	}

	public AdServices NextAdService(AdLayoutType type)
	{
		int turn;
		turns.TryGetValue(type, out turn);
		for (int i = 0; i < services.Length; i++)
		{
			AdServices service = services[(turn + i) % services.Length];
			if (AdsAvailableFor(type, service))
			{
				turns[type] = (turn + i + 1) % services.Length;
				return service;
			}
		}
		return AdServices.ANY;
	}

	public AdWrapper RequestAd(AdLayoutType type, AdServices service)
	{
		switch (service == AdServices.ANY ? NextAdService(type) : service)
		{
		case AdServices.VALTELOR:
			return ValtelorAdService.Instance.RequestAd(type);
		case AdServices.CHARTBOOST:
			return ChartBoostService.Instance != null ? ChartBoostService.Instance.RequestAd(type) : null;
		case AdServices.INMOBI:
			return InMobiService.Instance != null ? InMobiService.Instance.RequestAd(type) : null;
		case AdServices.IAD:
			return iAdService.Instance != null ? iAdService.Instance.RequestAd(type) : null;
		default:
			return null;
		}
	}

	/// <summary>
	/// The callback gets the ad once its service has one (the platform's own ads answer at once, or
	/// not at all when there is none).
	/// </summary>
	public void RequestAd(AdLayoutType type, Action<AdWrapper, AdServices> callback, AdServices service)
	{
		service = service == AdServices.ANY ? NextAdService(type) : service;
		switch (service)
		{
		case AdServices.VALTELOR:
			AdWrapper ad = ValtelorAdService.Instance.RequestAd(type);
			if (ad != null)
			{
				callback(ad, service);
			}
			break;
		case AdServices.CHARTBOOST:
			if (ChartBoostService.Instance != null)
			{
				ChartBoostService.Instance.RequestAd(type, callback);
			}
			break;
		case AdServices.INMOBI:
			if (InMobiService.Instance != null)
			{
				InMobiService.Instance.RequestAd(type, callback);
			}
			break;
		case AdServices.IAD:
			if (iAdService.Instance != null)
			{
				iAdService.Instance.RequestAd(type, callback);
			}
			break;
		}
	}

	/// <summary>
	/// Starts loading a platform ad's image each time it is its turn (other services load their own ads).
	/// </summary>
	public void PrepareAd(AdWrapper ad)
	{
		if (ad.adService == AdServices.VALTELOR && ad.loadImage == null)
		{
			ad.loadImage = MenuManager.Instance.caches.GetAsset("MissionImages", ad.imageURL);
		}
	}

	/// <summary>
	/// A platform ad is drawn by whoever listens to its load (the cyclers' RenderWrapper), every time
	/// it is shown; the other services show it themselves.
	/// </summary>
	public void ShowAd(AdWrapper ad)
	{
		switch (ad.adService)
		{
		case AdServices.VALTELOR:
			ad.adLoaded();
			if (!ad.isShowing)
			{
				ad.adShown();
			}
			break;
		case AdServices.CHARTBOOST:
			if (ChartBoostService.Instance != null)
			{
				ChartBoostService.Instance.Show(ad);
			}
			break;
		case AdServices.INMOBI:
			if (InMobiService.Instance != null)
			{
				InMobiService.Instance.Show(ad);
			}
			break;
		case AdServices.IAD:
			if (iAdService.Instance != null)
			{
				iAdService.Instance.Show(ad);
			}
			break;
		}
	}

	public void HideAd(AdCycler cycler)
	{
		HideAd(cycler.CurrentAd);
	}

	public void HideAd(AdWrapper ad)
	{
		if (ad == null)
		{
			return;
		}
		switch (ad.adService)
		{
		case AdServices.VALTELOR:
			ad.isShowing = false;
			break;
		case AdServices.CHARTBOOST:
			if (ChartBoostService.Instance != null)
			{
				ChartBoostService.Instance.Hide();
			}
			break;
		case AdServices.INMOBI:
			if (InMobiService.Instance != null)
			{
				InMobiService.Instance.Hide(ad);
			}
			break;
		case AdServices.IAD:
			if (iAdService.Instance != null)
			{
				iAdService.Instance.Hide();
			}
			break;
		}
	}

	/// <summary>
	/// Whether the cycler takes an ad this time: never when it allows no ads; when it mixes missions
	/// and ads, with its missionToAdRatio percent chance.
	/// </summary>
	public bool ShouldFetchAd(AdCycler cycler)
	{
		return cycler.allowAds && (!cycler.allowMissions || UnityEngine.Random.Range(0f, AdCycler.MAX_RATIO) < cycler.missionToAdRatio);
	}

	/// <summary>
	/// Whether the mission is one of the platform's ads (those are not listed as missions).
	/// </summary>
	public bool MissionIsAdvert(DefaultMission mission)
	{
		return ValtelorAdService.Instance.IsDataReady(mission.missionId);
	}

	private bool AdsAvailableFor(AdLayoutType type, AdServices service)
	{
		switch (service)
		{
		case AdServices.VALTELOR:
			return ValtelorAdService.Instance.AdsAvailableFor(type);
		case AdServices.CHARTBOOST:
			return ChartBoostService.Instance != null && ChartBoostService.Instance.AdsAvailableFor(type);
		case AdServices.INMOBI:
			return InMobiService.Instance != null && InMobiService.Instance.AdsAvailableFor(type);
		case AdServices.IAD:
			return iAdService.Instance != null && iAdService.Instance.AdsAvailableFor(type);
		default:
			return false;
		}
	}
}
