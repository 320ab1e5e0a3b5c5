// Stands in for the game's backend web API: the levels a new account starts with, and who may see a level.
using System.Text.Json.Nodes;

namespace Server
{
	public partial class Api
	{
		// A new account finds two private levels in its saved pack (-1), to play, publish or delete (no screenshot yet).
		void StarterLevels(Account a)
		{
			for (int i = 1; i <= 2; i++)
			{
				long id = db.NextId();
				db.Levels[id] = new JsonObject
				{
					["gameLevelId"] = id, ["ownerId"] = a.Id, ["missionId"] = 0L, ["gameId"] = 0L, ["packId"] = -1L,
					["name"] = "Practice " + i, ["description"] = "", ["dateCreated"] = Store.Now + i, ["updatedDate"] = Store.Now + i,
					["image"] = new JsonObject { ["assetId"] = 0L, ["caption"] = "", ["coverURL"] = "", ["fullURL"] = "", ["thumbnailURL"] = "" },
					["userPermissionsList"] = new JsonObject { ["visibility"] = "PUBLIC", ["publicPermissions"] = new JsonObject { ["read"] = false } },
				};
			}
		}

		// Published to everyone: its public permissions allow reading.
		static bool IsPublic(JsonObject level)
		{
			return level["userPermissionsList"]?["publicPermissions"]?["read"] is JsonValue v && v.TryGetValue(out bool read) && read;
		}

		// The accounts one of the owner's permissions names: the owner's friends, a group's members or one connection.
		IEnumerable<long> Audience(long owner, JsonObject p)
		{
			return p["friendGroup"] is JsonValue fg && fg.TryGetValue(out bool friends) && friends ? db.Friends(owner)
				: p["connectionGroup"] is JsonObject g && N(g["connectionGroupId"]) != 0 ? db.Groups.GetValueOrDefault(N(g["connectionGroupId"]))?.Members ?? new List<long>()
				: p["connection"] is JsonObject c ? new[] { N(c["connectionAccountId"]) != 0 ? N(c["connectionAccountId"]) : N(c["accountId"]) } : new long[0];
		}

		// Published to the account: one of the level's permissions that allow reading names it.
		bool CanRead(JsonObject level, Account a)
		{
			return a != null && (level["userPermissionsList"]?["userPermissions"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
				.Any(p => p["permissions"]?["read"] is JsonValue v && v.TryGetValue(out bool read) && read && Audience(N(level["ownerId"]), p).Contains(a.Id));
		}
	}
}
