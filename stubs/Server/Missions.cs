// Stands in for the game's backend web API: the challenge missions of the game itself, their invites, shares and completion, and the ads.
using System.Text.Json.Nodes;

namespace Server
{
	public partial class Api
	{
		// Missions and levels of the game itself (owner 0) come from the coach.
		object Owner(long id, Req r)
		{
			return Short(db.Accounts.GetValueOrDefault(id), r) ?? new { accountId = 0L, display = "Coach", profileImage = "" };
		}

		// The friends as the group of type FRIENDS that the audience pickers (share a mission, publish a level) list beside the private groups.
		object FriendsGroup(Account a, Req r)
		{
			return new { connectionGroupId = 0L, name = "Friends", groupType = "FRIENDS", ownerId = a.Id, connections = db.Friends(a.Id).Where(db.Accounts.ContainsKey).Select(id => Conn(a, db.Accounts[id], r)).ToList() };
		}

		// An account asking for its missions is invited to the game's open missions it has not had yet.
		void InviteToOpenMissions(Account me)
		{
			foreach (Mission m in db.Missions.Values.Where(m => m.OpenStatus != "" && !m.Invites.ContainsKey(me.Id)))
				m.Invites[me.Id] = m.OpenStatus;
		}

		// Sharing (assignMission) a level of a mission one was invited to makes a new challenge of it, owned by the sharer, for the chosen audience.
		bool ShareChallenge(Account me, JsonNode entry, JsonObject stored)
		{
			JsonObject sent = entry["level"] as JsonObject;
			Mission from = db.Missions.GetValueOrDefault(N(stored["missionId"]));
			if (!(sent?["assignMission"] is JsonValue am && am.TryGetValue(out bool assign) && assign) || from == null || !from.Invites.ContainsKey(me.Id))
				return false;
			Mission m = Challenge(me, stored, sent["userPermissionsList"]?["userPermissions"] as JsonArray);
			m.Name = from.Name;
			m.Description = from.Description;
			return true;
		}

		// ads/find: a page (start, limit) of the ads of the asked creative type, each a mission to advertise with its image;
		// the seeded ones are default ads, so none when only targeted ads are asked.
		object AdsFind(Req r)
		{
			string type = r.S("type").ToUpperInvariant();
			int start = (int)Math.Max(0, r.L("start")), limit = r.Has("limit") ? (int)r.L("limit") : 5;
			return Ok(new
			{
				item = db.Ads.Where(a => a.Type == type && !r.B("targetedAdsOnly")).Skip(start).Take(limit > 0 ? limit : int.MaxValue)
					.Select(a => new { missionId = a.Id, title = a.Title, image = new { fullURL = Url(r, a.AssetId) } }).ToList(),
			});
		}

		// A challenge is completed once the account has a score for each of its levels.
		void ChallengeScored(Score s)
		{
			Mission m = db.Missions.GetValueOrDefault(s.MissionId);
			if (m != null && m.Type == "CHALLENGE" && m.Invites.ContainsKey(s.AccountId)
				&& m.LevelIds.All(id => db.Scores.Any(x => x.AccountId == s.AccountId && x.MissionId == m.Id && x.LevelId == id)))
				m.Invites[s.AccountId] = "COMPLETED";
		}
	}
}
