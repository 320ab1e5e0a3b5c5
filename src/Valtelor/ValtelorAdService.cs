using System.Collections.Generic;
using UnityEngine;
using Valtelor.Services.Responses.Games;

namespace Valtelor
{
	/// <summary>
	/// The platform's own ads: missions that the backend's ads search (AdsFindRequest) returns, shown
	/// full screen with the mission's image. They are searched for once per session, on first use;
	/// the "AdsDisabled" purchase turns them off.
	/// </summary>
	public class ValtelorAdService
	{
		private static ValtelorAdService instance;

		public static ValtelorAdService Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ValtelorAdService();
				}
				return instance;
			}
		}

		private readonly AdContainer ads = new AdContainer();
		private readonly List<long> advertisedMissions = new List<long>();

		public bool AdsAvailableFor(AdLayoutType type)
		{
			if (ads.FetchStatus == AssetStatus.UNFETCHED)
			{
				Fetch();
			}
			return type == AdLayoutType.click_full && PlayerPrefs.GetInt("AdsDisabled", 0) != 1 && ads.AdAvailable;
		}

		public AdWrapper RequestAd(AdLayoutType type)
		{
			return AdsAvailableFor(type) ? ads.RequestAd() : null;
		}

		/// <summary>
		/// Whether the advertised mission (an ad's levelId) came with the ads.
		/// </summary>
		public bool IsDataReady(long missionId)
		{
			return advertisedMissions.Contains(missionId);
		}

		private void Fetch()
		{
			ads.FetchStatus = AssetStatus.IN_PROGRESS;
			ValtelorAPI.onGetBrandsAppConfigSuccess += Received;
			APIHandler.Instance.MakeAPIRequest(new AdsFindRequest(APIHandler.Instance.AppSettings.AppKey, CreativeType.MISSION));
		}

		private void Received(MissionResponse[] missions)
		{
			ValtelorAPI.onGetBrandsAppConfigSuccess -= Received;
			List<AdWrapper> found = new List<AdWrapper>();
			foreach (MissionResponse mission in missions ?? new MissionResponse[0])
			{
				advertisedMissions.Add(mission.missionId);
				found.Add(new AdWrapper(AdLayoutType.click_full, mission.missionId, mission.image != null ? mission.image.fullURL : null));
			}
			ads.AddAdvertisements(found);
			ads.FetchStatus = AssetStatus.COMPLETE;
		}
	}
}
