// Stands in for the game's backend web API: the levels a new account starts with, and which levels everyone may see.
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
	}
}
