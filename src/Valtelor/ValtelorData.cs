global using BaseTournamentSettings = Valtelor.BaseTournamentSettings;
using System;
using System.Collections.Generic;
using UnityEngine;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

namespace Valtelor
{
	/// <summary>
	/// The account's friend count and groups, as profile answers carry them.
	/// </summary>
	[Serializable]
	public class FriendInfoData
	{
		public int friendCount;
		public int privateGroupCount;
		public List<ConnectionGroupResponse> groups = new List<ConnectionGroupResponse>();
	}

	/// <summary>
	/// A note from the server about what an app answer changed: code (e.g. 6003 level saved, with the
	/// level id in updateValue; 2002 packs changed) and where in mission/game/pack it happened.
	/// </summary>
	[Serializable]
	public class MessageData
	{
		public int code;
		public string updateValue;
		public int missionId;
		public int gameId;
		public int packId;
	}

	/// <summary>
	/// A friend, a group, or one of the fixed audience choices (everyone, all friends, all groups).
	/// </summary>
	public class ConnectionEntity
	{
		public long id;
		public string display;
		public ConnectionType type;
		public ConnectionData connection;
		public ConnectionGroupData connectionGroup;
	}

	[Serializable]
	public class ScoreData
	{
		public long accountId;
		public long points;
		public int timeTaken;
		public long ticketsEarned;

		public static explicit operator ScoreData(ScoreResponse score)
		{
			return score == null ? null : new ScoreData { accountId = score.accountId, points = score.points, timeTaken = score.timeTaken, ticketsEarned = score.ticketsEarned };
		}

		public static explicit operator ScoreResponse(ScoreData score)
		{
			return score == null ? null : new ScoreResponse { accountId = score.accountId, points = (int)score.points, timeTaken = score.timeTaken, ticketsEarned = score.ticketsEarned };
		}
	}

	public class BaseTournamentSettings
	{
		public long TournamentId;
		public long RoundId;
		public long MatchId;
		public long GameId;
		public long OpponentId;
	}

	/// <summary>
	/// A level of a mission with the mission, game and pack it sits in.
	/// </summary>
	public class MissionLevelDescriptor
	{
		public int MissionId;
		public int GameId;
		public int PackId;
		public DefaultGameLevel Level;

		public MissionLevelDescriptor(int missionId, int gameId, int packId, DefaultGameLevel level)
		{
			MissionId = missionId;
			GameId = gameId;
			PackId = packId;
			Level = level;
		}
	}

	/// <summary>
	/// Result of fetching a texture for a key: the texture, or the exception that stopped it.
	/// </summary>
	public class TextureFetchResponse
	{
		public string Identifier;
		public Texture2D Resource;
		public Exception Exception;

		public bool ResourceIsValid()
		{
			return Exception == null && Resource != null;
		}
	}

	public interface IGameLevel
	{
	}
}
