using System;
using System.Collections.Generic;
using Valtelor.Services.Responses.Common;

namespace Valtelor
{
	/// <summary>
	/// Everything the game keeps about one account: its info, missions, packs, saved and community
	/// levels. Saved per account by UserProfiles.
	/// </summary>
	public class UserProfile
	{
		public int accountId;
		public string username = string.Empty;
		public ProfileInfoData profileInfo = new ProfileInfoData();
		public AppInfoData appInfo = new AppInfoData();
		public FriendInfoData friendInfo;
		public List<DefaultMission> missions = new List<DefaultMission>();
		public List<DefaultGamePack> packs = new List<DefaultGamePack>();
		public DefaultGamePack savedPack = new DefaultGamePack { packId = -1 };
		public DefaultGamePack communityPack = new DefaultGamePack { packId = -2 };
		public List<DefaultGameLevelObject> myLevelObjects = new List<DefaultGameLevelObject>();

		public UserProfile()
		{
		}

		public UserProfile(int accountId, ProfileInfoResponse profileInfo, AppInfoData appInfo, FriendInfoData friendInfo)
		{
			this.accountId = accountId;
			if (profileInfo != null)
			{
				this.profileInfo = (ProfileInfoData)profileInfo;
				this.profileInfo.accountId = accountId;
				this.username = this.profileInfo.username;
			}
			if (appInfo != null)
				this.appInfo = appInfo;
			this.friendInfo = friendInfo;
		}

		/// <summary>
		/// Drops the account's content (missions, packs, levels), keeping who it is.
		/// </summary>
		public void Reset()
		{
			missions.Clear();
			packs.Clear();
			savedPack.Levels.Clear();
			communityPack.Levels.Clear();
			myLevelObjects.Clear();
		}

		public void AddLevelToCommunity(DefaultGameLevel level)
		{
			communityPack.Levels.RemoveAll(l => l.GameLevelId == level.GameLevelId);
			communityPack.Levels.Add(level);
		}

		public DefaultMission getMissionByID(int missionId)
		{
			return missions.Find(m => m.missionId == missionId);
		}

		public DefaultGamePack getGamePackById(int packId)
		{
			DefaultGamePack pack = packs.Find(p => p.packId == packId);
			if (pack == null && savedPack.packId == packId)
				pack = savedPack;
			if (pack == null && communityPack.packId == packId)
				pack = communityPack;
			return pack;
		}

		/// <summary>
		/// The level in the mission's game pack, or (mission 0) in the account's own packs.
		/// </summary>
		public DefaultGameLevel getGameLevelById(int missionId, long gameId, int packId, long levelId)
		{
			DefaultGamePack pack = null;
			DefaultMission mission = getMissionByID(missionId);
			if (mission != null)
			{
				DefaultGame game = mission.getGameById((int)gameId);
				if (game != null)
					pack = game.getPackById(packId);
			}
			else
			{
				pack = getGamePackById(packId);
			}
			return pack == null ? null : pack.Levels.Find(l => l.GameLevelId == levelId);
		}

		public void RemoveItemsReadyForDeletion()
		{
			packs.RemoveAll(p => p.ReadyForDeletion);
			foreach (DefaultGamePack pack in packs)
				pack.RemoveItemsReadyForDeletion();
			savedPack.RemoveItemsReadyForDeletion();
			communityPack.RemoveItemsReadyForDeletion();
			foreach (DefaultMission mission in missions)
			{
				foreach (DefaultGame game in mission.games)
					game.RemoveItemsReadyForDeletion();
			}
			myLevelObjects.RemoveAll(o => o.ReadyForDeletion);
		}

		/// <summary>
		/// Makes the mission the active one and plays its first level not completed yet (the first
		/// level when all are) as a challenge (SceneLoader's scene to load); without a level, goes
		/// on with onNoLevel.
		/// </summary>
		public void ResumeMission(int missionId, Action onNoLevel)
		{
			DefaultMission mission = getMissionByID(missionId);
			MissionLevelDescriptor next = null;
			if (mission != null)
			{
				MenuManager.Instance.MissionId = missionId;
				foreach (DefaultGame game in mission.games)
					foreach (DefaultGamePack pack in game.packs)
						foreach (DefaultGameLevel level in pack.Levels)
							if (next == null || (next.Level.Completed && !level.Completed))
								next = new MissionLevelDescriptor(missionId, game.gameId, pack.packId, level);
			}
			if (next == null)
			{
				onNoLevel.SafeFire();
				return;
			}
			MenuManager.Instance.GameId = next.GameId;
			MenuManager.Instance.PackId = next.PackId;
			MenuManager.Instance.LevelId = next.Level.GameLevelId;
			SingletonScript<ValtelorChallengeSingleton>.Instance.SetChallengeValues();
			DialogManager.Instance.ShowLoadLevel(next.Level.LevelName, FFUtility.GetGamePlayVar(SceneLoader.LEVEL_TO_LOAD, SceneLoader.MODE_CHALLENGE));
		}
	}
}
