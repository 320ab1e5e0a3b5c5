using System.Collections.Generic;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;

namespace Valtelor.Services.Responses.Games
{
	/// <summary>
	/// Answer of app/get, app/post, challenge/get and the ticket and mission updates: the profile (when the
	/// PROFILE response group was asked for), the missions, the packs that belong to the profile itself
	/// (saved pack -1, community pack -2, bought packs) and messages about what changed.
	/// </summary>
	public class AppResponse : ValtelorResponse
	{
		public ProfileResponse profile;
		public List<MissionResponse> missions = new List<MissionResponse>();
		public List<PackResponse> packs = new List<PackResponse>();
		public List<Valtelor.MessageData> messages = new List<Valtelor.MessageData>();
	}

	public class MissionResponse
	{
		public int missionId;
		public string title;
		public string description;
		public string inviteStatus;
		public bool completed;
		public AccountShortResponse owner;
		public AssetShortResponse icon;
		public AssetShortResponse image;
		public ItemListResponse<GameResponse> games;
		public List<DefaultMission.Reward> rewards;
	}

	public class GameResponse
	{
		public int gameId;
		public string title;
		public string description;
		public string authorOverride;
		public string sequenceType;
		public long updatedDate;
		public long startDate;
		public long endDate;
		public AssetShortResponse icon;
		public AssetShortResponse image;
		public ItemListResponse<PackResponse> packs;
		public ItemListResponse<RuleResponse> rules;
	}

	/// <summary>
	/// A pack of levels; packType is a PackType name.
	/// </summary>
	public class PackResponse
	{
		public int packId;
		public string title;
		public string description;
		public string packType = "NONE";
		public int costToReedeem;
		public bool downloaded;
		public string iconLocation;
		public string backgroundLocation;
		public ItemListResponse<GameLevelResponse> gameLevels;
	}

	public class RuleResponse
	{
	}

	public class RulesData
	{
		public static explicit operator RulesData(RuleResponse rule)
		{
			return rule == null ? null : new RulesData();
		}
	}

	public class ScoreResponse
	{
		public long accountId;
		public int points;
		public int timeTaken;
		public long ticketsEarned;
	}

	public class MissionSearchResponse : ValtelorResponse
	{
	}

	public class RoundSearchResponse : ValtelorResponse
	{
	}

	/// <summary>
	/// Base of the saved game classes built from an answer: the common fields, and a hook that runs last.
	/// </summary>
	public abstract class ResponseConverter<T>
	{
		public string title;
		public string description;
		public bool hasMoreResults;

		public virtual void ConvertToData(T response)
		{
		}
	}

	public interface IDeletable
	{
	}
}
