using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Valtelor;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

/// <summary>
/// Builds the app data that app/post sends ("data" = {"levels": [{missionId, gameId, packId, action,
/// level}]}, action SAVE or DELETE; mission and game 0 mean a pack of the profile itself, -1 the saved
/// pack) and merges an AppResponse into the local profiles.
/// </summary>
public class AppDataHelper
{
	private List<object> levels = new List<object>();

	public void Clear()
	{
		levels.Clear();
	}

	/// <summary>
	/// Adds the level with this id (the active level, or one of the profile's saved or community levels).
	/// </summary>
	public void SetLevel(int missionId, int gameId, int packId, int levelId, string action)
	{
		DefaultGameLevel level = MenuManager.Instance.ActiveLevel;
		if (level == null || level.GameLevelId != levelId)
		{
			UserProfile profile = MenuManager.Instance.profiles.currentProfile;
			level = profile.savedPack.Levels.Find((l) => l.GameLevelId == levelId)
				?? profile.communityPack.Levels.Find((l) => l.GameLevelId == levelId);
		}
		GameLevelResponse response = level != null ? (GameLevelResponse)level : new GameLevelResponse { gameLevelId = levelId };
		AddLevel(missionId, gameId, packId, response, action);
	}

	/// <summary>
	/// Adds the level with the given audience in place of its own.
	/// </summary>
	public void SetLevelPermissions(int missionId, int gameId, DefaultGamePack pack, DefaultGameLevel level, List<UserPermissionsData> permissions, string action)
	{
		GameLevelResponse response = (GameLevelResponse)level;
		response.userPermissionsList.userPermissions = permissions.ConvertAll((p) => (UserPermissionsResponse)p);
		AddLevel(missionId, gameId, pack.packId, response, action);
	}

	private void AddLevel(int missionId, int gameId, int packId, GameLevelResponse level, string action)
	{
		levels.Add(new { missionId = missionId, gameId = gameId, packId = packId, action = action, level = level });
	}

	public string GetAppResponse()
	{
		return JsonConvert.SerializeObject(new { levels = levels }, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
	}

	public Dictionary<string, int> GetIds(MessageData message)
	{
		Dictionary<string, int> ids = new Dictionary<string, int>();
		ids["mission"] = message.missionId;
		ids["game"] = message.gameId;
		ids["pack"] = message.packId;
		return ids;
	}

	public MissionResponse ParseAppResponse(AppResponse response)
	{
		return ParseAppResponse(response, null);
	}

	public MissionResponse ParseAppResponse(AppResponse response, Action<MessageData> onMessage)
	{
		return Parse(MenuManager.Instance.profiles.currentProfile, response, onMessage);
	}

	public MissionResponse ParseAppResponse(string accountId, AppResponse response)
	{
		return Parse(MenuManager.Instance.profiles.getProfile(accountId), response, null);
	}

	public MissionResponse ParseAppResponse(UserProfile profile, AppResponse response)
	{
		return Parse(profile, response, null);
	}

	/// <summary>
	/// Updates the profile's info, merges the packs (levels by id, so pages add up) and the missions (by
	/// id), then hands each message on. Returns the first mission of the answer, or null.
	/// </summary>
	private MissionResponse Parse(UserProfile profile, AppResponse response, Action<MessageData> onMessage)
	{
		if (response == null) return null;
		var profiles = MenuManager.Instance.profiles;
		if (profile != null && response.profile != null && response.profile.profileInfo != null)
		{
			profiles.UpdateProfile(new UserProfile(profile.accountId, response.profile.profileInfo, response.profile.appInfo, response.profile.friendInfo), true);
		}
		if (profile != null)
		{
			foreach (PackResponse pack in response.packs ?? new List<PackResponse>())
			{
				MergePack(profile, pack);
			}
			foreach (MissionResponse mission in response.missions ?? new List<MissionResponse>())
			{
				int index = profile.missions.FindIndex((m) => m.missionId == mission.missionId);
				if (index >= 0) profile.missions[index] = ToMission(mission);
				else profile.missions.Add(ToMission(mission));
			}
		}
		profiles.messageList.Clear();
		if (response.messages != null) profiles.messageList.AddRange(response.messages);
		if (onMessage != null)
		{
			foreach (MessageData message in profiles.messageList) onMessage(message);
		}
		return response.missions != null && response.missions.Count > 0 ? response.missions[0] : null;
	}

	private static DefaultMission ToMission(MissionResponse response)
	{
		DefaultMission mission = new DefaultMission();
		mission.missionId = response.missionId;
		mission.title = response.title;
		mission.description = response.description;
		mission.completed = response.completed;
		mission.owner = response.owner;
		mission.icon = (AssetData)response.icon;
		mission.image = (AssetData)response.image;
		mission.rewards = response.rewards ?? mission.rewards;
		if (!string.IsNullOrEmpty(response.inviteStatus))
		{
			mission.InviteStatus = (MissionInviteStatus)Enum.Parse(typeof(MissionInviteStatus), response.inviteStatus, true);
		}
		if (response.games != null)
		{
			mission.games = response.games.items.ConvertAll((g) => (DefaultGame)g);
		}
		return mission;
	}

	/// <summary>
	/// The saved and community packs gain the answer's levels (by id, so pages add up); another pack
	/// replaces the kept one of that id.
	/// </summary>
	private static void MergePack(UserProfile profile, PackResponse pack)
	{
		DefaultGamePack target = null;
		if (profile.savedPack != null && profile.savedPack.packId == pack.packId) target = profile.savedPack;
		else if (profile.communityPack != null && profile.communityPack.packId == pack.packId) target = profile.communityPack;
		else
		{
			target = (DefaultGamePack)pack;
			int index = profile.packs.FindIndex((p) => p.packId == pack.packId);
			if (index >= 0) profile.packs[index] = target;
			else profile.packs.Add(target);
		}
		if (pack.gameLevels == null) return;
		foreach (GameLevelResponse item in pack.gameLevels.items)
		{
			DefaultGameLevel level = (DefaultGameLevel)item;
			int index = target.Levels.FindIndex((l) => l.GameLevelId == level.GameLevelId);
			if (index >= 0) target.Levels[index] = level;
			else target.Levels.Add(level);
		}
		target.hasMoreResults = pack.gameLevels.hasMoreResults;
	}
}
