using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

/// <summary>
/// Where UpdaterService's sync is. The first names are one value: not syncing (never started, or
/// done); the screens wait for it under whichever name they use.
/// </summary>
public enum UpdaterServiceSyncStatus
{
	SYNCED,
	Idle = SYNCED,
	NOT_STARTED = SYNCED,
	SUCCESS = SYNCED,
	Nothing = SYNCED,
	SYNCING
}

/// <summary>
/// Brings the current profile up to date with the server: its app data (/app/get, merged by
/// AppDataHelper), its coin balance (its profile), the items it can buy (/purchase/list), then saves
/// it; and the account's achievements, which the scene's AchievementMapper keeps.
/// </summary>
public class UpdaterService : SingletonScript<UpdaterService>
{
	public enum Status
	{
		Idle,
		Updating
	}

	public const float ACHIEVEMENT_CHECK_SECONDS = 60f;

	public UpdaterServiceSyncStatus SyncStatus = UpdaterServiceSyncStatus.SYNCED;
	public Status AchievementUpdateStatus = Status.Idle;
	private Coroutine achievementCheck;

	/// <summary>
	/// Starts a sync unless one is running (force: even then). rescindProfileDeletions removes
	/// from the profile what the sync marked as deleted.
	/// </summary>
	public void StartSync(bool force, bool rescindProfileDeletions)
	{
		if (SyncStatus == UpdaterServiceSyncStatus.SYNCING && !force)
			return;
		SyncStatus = UpdaterServiceSyncStatus.SYNCING;
		StartCoroutine(Sync(rescindProfileDeletions));
	}

	private IEnumerator Sync(bool rescindProfileDeletions)
	{
		UserProfiles profiles = MenuManager.Instance.profiles;
		int accountId = MenuManager.Instance.LoginAccountId;
		if (accountId != 0 && profiles.currentProfile != null)
		{
			AppDataRequest request = new AppDataRequest();
			request.OnRequestCompletion += (APIRequest obj) =>
			{
				AppResponse response = obj.GetResponse<AppResponse>();
				if (response != null && response.valid)
					new AppDataHelper().ParseAppResponse(profiles.currentProfile, response);
			};
			yield return StartCoroutine(Send(request));
			// The own profile brings the coin balance (appInfo), the friends and the groups up to date.
			ProfileRequest profile = new ProfileRequest();
			profile.OnRequestCompletion += (APIRequest obj) =>
			{
				ProfileResponse response = obj.GetResponse<ProfileResponse>();
				if (response != null && response.valid)
					profiles.UpdateProfile(new UserProfile(profiles.currentProfile.accountId, response.profileInfo, response.appInfo, response.friendInfo), true);
			};
			yield return StartCoroutine(Send(profile));
			yield return StartCoroutine(StartIAPFetch());
			if (rescindProfileDeletions)
				profiles.currentProfile.RemoveItemsReadyForDeletion();
			profiles.SaveProfileToDisk(profiles.currentProfile.accountId);
		}
		SyncStatus = UpdaterServiceSyncStatus.SYNCED;
	}

	/// <summary>
	/// Fetches the purchase items into the current profile's app info.
	/// </summary>
	public IEnumerator StartIAPFetch()
	{
		UserProfiles profiles = MenuManager.Instance.profiles;
		GetPurchaseItemsRequest request = new GetPurchaseItemsRequest();
		request.OnRequestCompletion += (APIRequest obj) =>
		{
			List<PurchaseItemData> items = ItemList<PurchaseItemData>(obj.Response);
			if (items != null && profiles.currentProfile != null)
				profiles.currentProfile.appInfo.purchaseItems = items;
		};
		yield return StartCoroutine(Send(request));
	}

	public void UpdateAchievements(bool notify)
	{
		UpdateAchievements(MenuManager.Instance.LoginAccountId, notify);
	}

	/// <summary>
	/// Fetches the account's achievements; with notify, posts "AchievementUpdateComplete" after.
	/// </summary>
	public void UpdateAchievements(int accountId, bool notify)
	{
		StartCoroutine(FetchAchievements(accountId, notify));
	}

	private IEnumerator FetchAchievements(int accountId, bool notify)
	{
		AchievementUpdateStatus = Status.Updating;
		GetAchievementsRequest request = new GetAchievementsRequest(accountId == MenuManager.Instance.LoginAccountId ? 0 : accountId);
		request.OnRequestCompletion += (APIRequest obj) =>
		{
			List<AchievementProgressResponse> list = ItemList<AchievementProgressResponse>(obj.Response);
			AchievementMapper map = (AchievementMapper)FindObjectOfType(typeof(AchievementMapper));
			if (list != null && map != null)
				map.SetAchievements(list);
		};
		yield return StartCoroutine(Send(request));
		AchievementUpdateStatus = Status.Idle;
		if (notify)
			MessengerService.Instance.PostMessage("AchievementUpdateComplete");
	}

	public void StartAchievementCheck()
	{
		CancelAchievementCheck();
		achievementCheck = StartCoroutine(AchievementCheck());
	}

	public void CancelAchievementCheck()
	{
		if (achievementCheck != null)
			StopCoroutine(achievementCheck);
		achievementCheck = null;
	}

	private IEnumerator AchievementCheck()
	{
		while (true)
		{
			yield return new WaitForSeconds(ACHIEVEMENT_CHECK_SECONDS);
			if (MenuManager.Instance.LoginAccountId != 0)
				UpdateAchievements(false);
		}
	}

	/// <summary>
	/// Sends the request and waits until it has ended (answered, failed or invalid).
	/// </summary>
	private static IEnumerator Send(APIRequest request)
	{
		bool done = false;
		request.OnRequestEnd += (APIRequest obj) => done = true;
		request.OnRequestInvalid += (APIRequest obj) => done = true;
		APIHandler.Instance.MakeAPIRequest(request);
		while (!done)
			yield return null;
	}

	/// <summary>
	/// The list in a JSON answer: its "item" or "items", or else its first array.
	/// </summary>
	private static List<T> ItemList<T>(string json)
	{
		try
		{
			JObject answer = JObject.Parse(json);
			JToken list = answer["items"] as JArray ?? answer["item"] as JArray;
			if (list == null)
			{
				foreach (JProperty property in answer.Properties())
				{
					if (property.Value is JArray)
					{
						list = property.Value;
						break;
					}
				}
			}
			return list == null ? null : list.ToObject<List<T>>();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			return null;
		}
	}
}
