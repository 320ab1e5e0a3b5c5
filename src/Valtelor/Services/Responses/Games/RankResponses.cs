using System.Collections.Generic;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;

namespace Valtelor.Services.Responses.Games
{
	/// <summary>
	/// Answer of ranking: the leaderboard asked for (mode, sort field and rank type echoed back), the
	/// account's own entry and the list.
	/// </summary>
	public class RankFullResponse : ValtelorResponse
	{
		public string leaderboardMode;
		public string sortField;
		public string rankType;
		public RankItem user;
		public List<RankItem> items = new List<RankItem>();
	}

	public class RankItem
	{
		public string rank;
		public long scoreValue;
		public AccountShortResponse owner;
	}

	/// <summary>
	/// The leaderboards fetched so far, one per mode, sort field and rank type.
	/// </summary>
	public class LeaderboardObject
	{
		private Dictionary<string, RankFullResponse> boards = new Dictionary<string, RankFullResponse>();

		private static string Key(object mode, object sort, object type)
		{
			return string.Format("{0}_{1}_{2}", mode, sort, type).ToUpperInvariant();
		}

		public void Populate(RankFullResponse response)
		{
			boards[Key(response.leaderboardMode, response.sortField, response.rankType)] = response;
		}

		public void Cleanup()
		{
			boards.Clear();
		}

		public RankItem GetLeaderboardForUser(LeaderboardMode mode, LeaderboardSortFields sort, RankType type)
		{
			RankFullResponse board;
			return boards.TryGetValue(Key(mode, sort, type), out board) ? board.user : null;
		}

		public List<RankItem> GetLeaderboardList(LeaderboardMode mode, LeaderboardSortFields sort, RankType type)
		{
			RankFullResponse board;
			if (boards.TryGetValue(Key(mode, sort, type), out board) && board.items != null)
			{
				return board.items;
			}
			return new List<RankItem>();
		}
	}
}
