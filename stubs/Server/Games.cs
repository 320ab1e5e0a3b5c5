// Stands in for the game's backend web API: levels and app data, missions, tournaments, scores, rankings, tickets.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
	public partial class Api
	{
		static long N(JsonNode node)
		{
			if (node is JsonValue v)
			{
				long l;
				if (v.TryGetValue(out l))
					return l;
				double d;
				if (v.TryGetValue(out d))
					return (long)d;
				string s;
				if (v.TryGetValue(out s) && long.TryParse(s, out l))
					return l;
			}
			return 0;
		}

		static string Str(JsonNode node)
		{
			return node is JsonValue v ? v.ToString() : "";
		}

		List<object> Items(Account a, string type)
		{
			return db.Catalogue.Where(c => type == "" || type.Split(',', '|').Contains(c.PurchaseType, StringComparer.OrdinalIgnoreCase)).Select(c =>
			{
				int owned = a == null ? 0 : a.Owned.GetValueOrDefault(c.Id);
				return (object)new Dictionary<string, object>
				{
					["Id"] = c.Id, ["Name"] = c.Name, ["name"] = c.Name, ["PurchaseCode"] = c.PurchaseCode, ["purchaseCode"] = c.PurchaseCode, ["Tickets"] = c.Tickets,
					["Price"] = c.Price, ["PurchaseType"] = c.PurchaseType, ["Quantity"] = owned, ["quantity"] = owned, ["PurchaseLimit"] = c.PurchaseLimit, ["image"] = new { thumbnailURL = "" },
				};
			}).ToList();
		}

		object Like(Req r)
		{
			Account me = Me(r);
			string type = r.S("likableType").ToUpperInvariant();
			long id = r.L("likableId");
			if (me == null)
				return Fail("Please log in");
			if (type == "" || id == 0)
				return Fail("Nothing to like");
			if (r.Has("like"))
				db.Likes[(type, id, me.Id)] = r.B("like");
			else
				db.Likes.Remove((type, id, me.Id));
			return Ok(new { likesCount = LikeCount(type, id, true), dislikesCount = LikeCount(type, id, false) });
		}

		int LikeCount(string type, long id, bool like)
		{
			return db.Likes.Count(kv => kv.Key.Item1 == type && kv.Key.Item2 == id && kv.Value == like);
		}

		object Comment(Req r)
		{
			Account me = Me(r);
			string text = Uri.UnescapeDataString(r.S("comment")).Trim();
			if (me == null)
				return Fail("Please log in");
			if (text == "" || r.L("notableId") == 0)
				return Fail("Nothing to comment on");
			Note note = db.Notes.FirstOrDefault(n => n.Id == r.L("noteId") && n.AccountId == me.Id);
			if (note == null)
			{
				note = new Note { Id = db.NextId(), AccountId = me.Id, Type = r.S("notableType").ToUpperInvariant(), NotableId = r.L("notableId") };
				db.Notes.Add(note);
			}
			note.Text = text;
			note.Date = Store.Now;
			return Ok(new { noteId = note.Id });
		}

		object ScoreJson(Score s)
		{
			return new { scoreId = s.Id, accountId = s.AccountId, points = s.Points, timeTaken = s.TimeTaken, missionId = s.MissionId, gameId = s.GameId, packId = s.PackId, gameLevelId = s.LevelId, dateCreated = s.Date };
		}

		JsonObject LevelJson(JsonObject stored, Account me, Req r, bool withScores, bool withGameData)
		{
			JsonObject level = (JsonObject)stored.DeepClone();
			long id = N(level["gameLevelId"]);
			if (!withGameData)
				level.Remove("gameData");
			level["owner"] = JsonSerializer.SerializeToNode(Owner(N(level["ownerId"]), r));
			level["likesCount"] = LikeCount("GAME_LEVEL", id, true);
			level["dislikesCount"] = LikeCount("GAME_LEVEL", id, false);
			level["hasLiked"] = me != null && db.Likes.ContainsKey(("GAME_LEVEL", id, me.Id));
			level["hasFlagged"] = me != null && db.Flags.ContainsKey(("GAME_LEVEL", id, me.Id));
			List<Note> notes = db.Notes.Where(n => n.Type == "GAME_LEVEL" && n.NotableId == id).ToList();
			level["commentsCount"] = notes.Count;
			level["comments"] = JsonSerializer.SerializeToNode(notes.Select(n => new { noteId = n.Id, comment = n.Text, owner = Short(db.Accounts.GetValueOrDefault(n.AccountId), r), createdDate = DateTimeOffset.FromUnixTimeMilliseconds(n.Date).ToString("yyyy-MM-dd HH:mm") }).ToList());
			if (withScores)
			{
				List<object> scores = db.Scores.Where(s => s.LevelId == id).OrderByDescending(s => s.Points).Select(ScoreJson).ToList();
				level["scores"] = JsonSerializer.SerializeToNode(new { count = scores.Count, items = scores });
			}
			return level;
		}

		static object List<T>(List<T> items)
		{
			return new { count = items.Count, hasMoreResults = false, items };
		}

		object PackJson(long packId, string title, IEnumerable<JsonObject> levels, Account me, Req r, bool withScores, bool withGameData = true)
		{
			(string Title, int Cost) pack;
			bool known = db.PackCatalogue.TryGetValue(packId, out pack);
			return new
			{
				packId, title = known ? pack.Title : title, description = "", packType = known ? (pack.Cost == 0 ? "BUILTIN" : "UNITY") : "NONE", costToReedeem = known ? pack.Cost : 0,
				downloaded = !known || pack.Cost == 0 || (me != null && me.Packs.Contains(packId)),
				gameLevels = List(levels.Select(l => LevelJson(l, me, r, withScores, withGameData)).ToList()),
			};
		}

		// A mission holds games, a game packs, a pack levels; a tournament's packs are its rounds and their levels its matches.
		object MissionJson(Mission m, Account me, Req r, bool withScores)
		{
			string status = me != null && m.Invites.ContainsKey(me.Id) ? m.Invites[me.Id] : "";
			List<object> games = m.Type == "TOURNAMENT"
				? new List<object> { new { gameId = m.GameId, title = m.Name, description = m.Description, startDate = m.Start, endDate = m.End, updatedDate = m.Created,
					packs = List(m.Rounds.Select(x => (object)new { packId = x.RoundId, title = x.Name, description = "", packType = "NONE", costToReedeem = 0, downloaded = true,
						levels = List(x.MatchIds.Select((id, i) => (object)new { gameLevelId = id, name = "Match " + (i + 1), startDate = x.Start, endDate = x.End,
							scores = withScores ? List(db.Scores.Where(s => s.LevelId == id).Select(ScoreJson).ToList()) : null }).ToList()) }).ToList()) } }
				: m.LevelIds.Where(db.Levels.ContainsKey).Select(id => db.Levels[id]).GroupBy(l => N(l["gameId"])).Select(g => (object)new
				{
					gameId = g.Key, title = m.Name, description = m.Description, startDate = m.Start, endDate = m.End, updatedDate = m.Created,
					packs = List(g.GroupBy(l => N(l["packId"])).Select(p => PackJson(p.Key, m.Name, p, me, r, withScores)).ToList()),
				}).ToList();
			return new
			{
				missionId = m.Id, type = m.Type, title = m.Name, description = m.Description, inviteStatus = status,
				completed = status == "COMPLETED" || (m.End > 0 && m.End < Store.Now), owner = Owner(m.OwnerId, r),
				icon = new { fullURL = "" }, image = new { fullURL = "" }, rewards = m.Rewards.Select(c => new { redemptionCode = c }).ToList(),
				startDate = m.Start, endDate = m.End, games = List(games),
				invites = m.Invites.Where(i => db.Accounts.ContainsKey(i.Key)).Select(i => new { accountId = i.Key, display = db.Accounts[i.Key].Name, inviteStatus = i.Value }).ToList(),
			};
		}

		object RoundJson(Round round)
		{
			return new { roundId = round.RoundId, packId = round.RoundId, missionId = round.MissionId, title = round.Name, startDate = round.Start, endDate = round.End, matchIds = round.MatchIds };
		}

		// app/get (and the answer of app/post): the stored levels that match the sent filters.
		object AppGet(Req r, List<object> messages)
		{
			Account me = Me(r);
			string groups = r.S("responseGroups").ToUpperInvariant(), q = Uri.UnescapeDataString(r.S("q")).Trim();
			string filter = r.S("filter").ToUpperInvariant();
			bool ownOnly = filter.Contains("OWNER");
			List<long> owners = r.Ids("ownerId"), levelIds = r.Ids("gameLevelIds"), packIds = r.Ids("packIds"), gameIds = r.Ids("gameIds"), missionIds = r.Ids("missionIds").Concat(r.Ids("challengeIds")).ToList();
			IEnumerable<JsonObject> levels = db.Levels.Values.Where(l =>
				(owners.Count == 0 || owners.Contains(N(l["ownerId"])))
				&& (levelIds.Count == 0 || levelIds.Contains(N(l["gameLevelId"])))
				&& (packIds.Count == 0 || packIds.Contains(N(l["packId"])) || (packIds.Contains(-2) && N(l["missionId"]) == 0 && (IsPublic(l) || (filter.Contains("FRIENDS") && CanRead(l, me)))))
				&& (!ownOnly || (me != null && N(l["ownerId"]) == me.Id))
				&& (gameIds.Count == 0 || gameIds.Contains(N(l["gameId"])))
				&& (missionIds.Count == 0 || missionIds.Contains(N(l["missionId"])))
				&& (groups.Contains("LEVELS_COMMUNITY") || owners.Count > 0 || N(l["missionId"]) != 0 || (me != null && N(l["ownerId"]) == me.Id))
				&& (!groups.Contains("LEVELS_COMMUNITY") || me == null || N(l["ownerId"]) != me.Id || owners.Contains(me.Id) || ownOnly)
				&& N(l["dateCreated"]) > r.L("dateCreated")
				&& (q == "" || Str(l["name"]).Contains(q, StringComparison.OrdinalIgnoreCase) || Str(l["description"]).Contains(q, StringComparison.OrdinalIgnoreCase)));
			string sort = r.S("sortField").ToUpperInvariant();
			Func<JsonObject, IComparable> key = sort == "LEVEL_UPDATED" ? l => N(l["updatedDate"]) : (Func<JsonObject, IComparable>)(l => N(l["dateCreated"]));
			List<JsonObject> all = (r.B("_descending") ? levels.OrderByDescending(key) : levels.OrderBy(key)).ToList();
			int start = (int)Math.Max(0, r.L("_i")), limit = (int)r.L("_l");
			List<JsonObject> page = all.Skip(start).Take(limit > 0 ? limit : int.MaxValue).ToList();
			bool scores = r.B("scores"), gameData = r.B("includeGameData", true);
			// Levels outside missions come in their pack (-1 the saved pack); asked as community levels, in pack -2.
			// The catalogue packs come when no response group is asked (the sync), or by packIds.
			Func<JsonObject, long> packOf = l => groups.Contains("LEVELS_COMMUNITY") ? -2 : N(l["packId"]);
			List<object> packs = page.Where(l => N(l["missionId"]) == 0).Select(packOf).Concat(db.PackCatalogue.Keys.Where(id => groups == "" || packIds.Contains(id))).Distinct()
				.Select(id => PackJson(id, id == -2 ? "Community" : id == -1 ? "Saved" : "Pack " + id, page.Where(l => N(l["missionId"]) == 0 && packOf(l) == id), me, r, scores, gameData)).ToList();
			Dictionary<string, object> answer = Ok(new
			{
				hasMoreResults = start + page.Count < all.Count,
				packs,
				missions = me == null ? new List<object>() : db.Missions.Values.Where(m => m.Type == "CHALLENGE" && m.Invites.ContainsKey(me.Id)
					&& (missionIds.Count == 0 || missionIds.Contains(m.Id))).Select(m => MissionJson(m, me, r, false)).ToList(),
				messages = messages ?? new List<object>(),
			});
			if (groups.Contains("PROFILE") && me != null)
				answer["profile"] = Profile(me, null, r);
			return answer;
		}

		// app/post: data is {"levels":[{missionId, gameId, packId, action: SAVE|DELETE, level: {gameLevelId, name, gameData, ...}}]}.
		// SAVE stores the level (a new id when gameLevelId is unknown; message code 6003, updateValue = the id);
		// DELETE removes an own level (code 6004). A level with assignMission becomes a challenge for its userPermissionsList.
		object AppPost(Req r)
		{
			Account me = Me(r);
			if (me == null)
				return Fail("Please log in");
			JsonNode data;
			try { data = JsonNode.Parse(r.S("data")); }
			catch (JsonException) { return Fail("The data is not valid JSON"); }
			JsonArray list = data?["levels"] as JsonArray;
			if (list == null || list.Count == 0)
				return Fail("No levels in the data");
			List<object> messages = new List<object>();
			foreach (JsonObject entry in list.OfType<JsonObject>())
			{
				JsonObject sent = entry["level"] as JsonObject ?? new JsonObject();
				long id = N(sent["gameLevelId"]);
				JsonObject stored = db.Levels.GetValueOrDefault(id);
				if (stored != null && N(stored["ownerId"]) != me.Id && ShareChallenge(me, entry, stored))
					continue;
				if (stored != null && N(stored["ownerId"]) != me.Id)
					return Fail("You do not own level " + id);
				string action = Str(entry["action"]).ToUpperInvariant();
				if (action == "DELETE")
				{
					if (stored == null)
						return Fail("Level " + id + " not found");
					db.Levels.Remove(id);
					messages.Add(new { code = 6004, updateValue = id.ToString(), missionId = N(stored["missionId"]), gameId = N(stored["gameId"]), packId = N(stored["packId"]) });
					continue;
				}
				if (stored == null)
				{
					id = db.NextId();
					stored = new JsonObject { ["dateCreated"] = Store.Now };
					db.Levels[id] = stored;
				}
				foreach (var kv in sent)
					stored[kv.Key] = kv.Value?.DeepClone();
				foreach (string k in new[] { "missionId", "gameId", "packId" })
					stored[k] = N(entry[k]);
				stored["gameLevelId"] = id;
				stored["ownerId"] = me.Id;
				stored["updatedDate"] = Store.Now;
				if (sent["assignMission"] is JsonValue am && am.TryGetValue(out bool assign) && assign)
					Challenge(me, stored, sent["userPermissionsList"]?["userPermissions"] as JsonArray);
				stored["assignMission"] = false;
				messages.Add(new { code = 6003, updateValue = id.ToString(), missionId = N(stored["missionId"]), gameId = N(stored["gameId"]), packId = N(stored["packId"]) });
			}
			return AppGet(r, messages);
		}

		Mission Challenge(Account me, JsonObject level, JsonArray permissions)
		{
			Mission m = new Mission { Id = db.NextId(), OwnerId = me.Id, Name = Str(level["name"]), Description = Str(level["description"]), Created = Store.Now, Start = Store.Now };
			m.LevelIds.Add(N(level["gameLevelId"]));
			foreach (JsonObject p in (permissions ?? new JsonArray()).OfType<JsonObject>())
				foreach (long id in Audience(me.Id, p).Where(db.Accounts.ContainsKey))
					m.Invites[id] = "PENDING";
			db.Missions[m.Id] = m;
			return m;
		}

		object LevelInvite(Req r)
		{
			Account me = Me(r);
			JsonObject level = db.Levels.GetValueOrDefault(r.L("gameLevelId"));
			if (me == null)
				return Fail("Please log in");
			if (level == null)
				return Fail("Level not found");
			Mission m = Challenge(me, level, new JsonArray(new JsonObject { ["friendGroup"] = true }));
			return Ok(new { item = MissionJson(m, me, r, false) });
		}

		object ChallengeGet(Req r)
		{
			Account me = Me(r);
			if (me == null)
				return Fail("Please log in");
			InviteToOpenMissions(me);
			Dictionary<string, object> answer = (Dictionary<string, object>)AppGet(r, null);
			answer["missions"] = db.Missions.Values.Where(m => m.Type == "CHALLENGE" && m.Invites.ContainsKey(me.Id) && m.Created > r.L("addedSince"))
				.Select(m => MissionJson(m, me, r, false)).ToList();
			return answer;
		}

		object ChallengeInvite(Req r)
		{
			Account me = Me(r);
			Mission m = db.Missions.GetValueOrDefault(r.L("missionId"));
			if (me == null)
				return Fail("Please log in");
			if (m == null || (!m.Invites.ContainsKey(me.Id) && m.OwnerId != me.Id))
				return Fail("You have no invite to this mission");
			m.Invites[me.Id] = r.S("status", "ACTIVE").ToUpperInvariant();
			return r.B("returnAppResponse", true) ? ChallengeGet(r) : Ok(null, "Invite " + m.Invites[me.Id]);
		}

		object MissionAnswer(Req r, string kind)
		{
			Account me = Me(r);
			Mission m = db.Missions.GetValueOrDefault(r.L("missionId"));
			if (m == null)
				return Fail("Mission not found");
			if (kind == "invite" && (me == null || !m.Invites.ContainsKey(me.Id)))
				return Fail("You have no invite to this mission");
			return Ok(new { item = MissionJson(m, me, r, r.B("includeScores")) });
		}

		object InviteCreate(Req r)
		{
			Account me = Me(r);
			Mission m = db.Missions.GetValueOrDefault(r.L("missionId"));
			if (me == null)
				return Fail("Please log in");
			if (m == null)
				return Fail("Mission not found");
			if (m.End > 0 && m.End < Store.Now)
				return Fail("This mission has ended");
			if (!m.Invites.ContainsKey(me.Id))
				m.Invites[me.Id] = "ACTIVE";
			return Ok(new { item = MissionJson(m, me, r, false) });
		}

		object TournamentSearch(Req r)
		{
			Account me = Me(r);
			string filter = r.S("filter", "UPCOMING").ToUpperInvariant();
			long now = Store.Now;
			return Ok(new
			{
				missions = db.Missions.Values.Where(m => m.Type == "TOURNAMENT" && (filter == "UPCOMING" ? m.Start > now : filter == "ACTIVE" ? m.Start <= now && m.End >= now : filter == "PAST" ? m.End < now : true))
					.OrderBy(m => m.Start).Select(m => MissionJson(m, me, r, false)).ToList(),
			});
		}

		object RoundSearch(Req r)
		{
			long missionId = r.L("missionId");
			return Ok(new
			{
				rounds = db.Missions.Values.Where(m => m.Type == "TOURNAMENT" && m.End >= Store.Now && (missionId == 0 || m.Id == missionId))
					.SelectMany(m => m.Rounds).OrderBy(x => x.Start).Select(RoundJson).ToList(),
			});
		}

		// Another player of the tournament who has played the match least (ties: lowest points).
		object Substitute(Req r)
		{
			Account me = Me(r);
			Mission m = db.Missions.GetValueOrDefault(r.L("missionId"));
			if (m == null)
				return Fail("Mission not found");
			long level = r.L("gameLevelId");
			Account sub = m.Invites.Keys.Where(id => db.Accounts.ContainsKey(id) && (me == null || id != me.Id)).Select(id => db.Accounts[id])
				.OrderBy(a => db.Scores.Count(s => s.AccountId == a.Id && s.LevelId == level)).ThenBy(a => Points(a.Id)).FirstOrDefault();
			return sub == null ? Fail("No substitute player available") : Ok(new { item = Short(sub, r) });
		}

		Score AddScore(long account, long mission, long game, long pack, long level, int points, int time)
		{
			Score s = new Score { Id = db.NextId(), AccountId = account, MissionId = mission, GameId = game, PackId = pack, LevelId = level, Points = points, TimeTaken = time, Date = Store.Now };
			db.Scores.Add(s);
			return s;
		}

		// score/create (a tournament match: tournament = missionId, round = packId, match = gameLevelId) replaces the account's score for that match.
		object ScoreSave(Req r, long account, bool replace)
		{
			if (!db.Accounts.ContainsKey(account))
				return Fail("Account not found");
			if (replace)
				db.Scores.RemoveAll(s => s.AccountId == account && s.MissionId == r.L("missionId") && s.PackId == r.L("packId") && s.LevelId == r.L("gameLevelId"));
			Score s = AddScore(account, r.L("missionId"), r.L("gameId"), r.L("packId"), r.L("gameLevelId"), (int)r.L("points"), (int)r.L("timeTaken"));
			ChallengeScored(s);
			return Ok(new { item = ScoreJson(s) }, "Score saved");
		}

		object ScoreGet(Req r)
		{
			Account me = Me(r);
			long mission = r.L("missionId"), game = r.L("gameId"), pack = r.L("packId"), level = r.L("levelId");
			Score best = db.Scores.Where(s => (me == null || s.AccountId == me.Id) && (mission == 0 || s.MissionId == mission) && (game == 0 || s.GameId == game)
				&& (pack == 0 || s.PackId == pack) && (level == 0 || s.LevelId == level)).OrderByDescending(s => s.Points).ThenBy(s => s.TimeTaken).FirstOrDefault();
			return best == null ? Fail("No score yet") : Ok(new { item = ScoreJson(best) });
		}

		// ranking: GLOBAL ranks everyone, LOCAL the caller and friends (or withinAccountIds); ordered by the value.
		// What is not sent takes the defaults GLOBAL, POINTS, TOTAL, and the answer names the board it gives.
		object Ranking(Req r)
		{
			Account me = Me(r);
			string mode = r.S("leaderboardMode", "GLOBAL").ToUpperInvariant(), type = r.S("rankType", "POINTS").ToUpperInvariant(), sort = r.S("sortField", "TOTAL").ToUpperInvariant(), q = r.S("keyword");
			List<long> within = r.Ids("withinAccountIds");
			if (within.Count == 0 && mode == "LOCAL" && me != null)
				within = db.Friends(me.Id).Append(me.Id).ToList();
			Func<Account, long> value = type == "ACTIONS" ? a => db.Scores.Count(s => s.AccountId == a.Id)
				: type == "CREATIONS" ? a => db.Levels.Values.Count(l => N(l["ownerId"]) == a.Id)
				: type == "INVITATIONS" ? a => db.Missions.Values.Where(m => m.OwnerId == a.Id).Sum(m => (long)m.Invites.Count)
				: sort == "TOP" ? a => db.Scores.Where(s => s.AccountId == a.Id).Select(s => (long)s.Points).DefaultIfEmpty(0).Max()
				: (Func<Account, long>)(a => Points(a.Id));
			List<(Account a, long v)> ranked = db.Accounts.Values.Where(a => (within.Count == 0 || within.Contains(a.Id)) && Matches(a, q))
				.Select(a => (a, value(a))).OrderByDescending(x => x.Item2).ThenBy(x => x.a.Name).ToList();
			List<object> items = ranked.Select((x, i) => (object)new { rank = (i + 1).ToString(), scoreValue = x.v, owner = Short(x.a, r) }).ToList();
			int mine = me == null ? -1 : ranked.FindIndex(x => x.a == me);
			int start = (int)Math.Max(0, r.L("start")), limit = r.Has("limit") ? (int)r.L("limit") : 100;
			return Ok(new
			{
				leaderboardMode = mode, rankType = type, sortField = sort,
				items = items.Skip(start).Take(limit > 0 ? limit : int.MaxValue).ToList(),
				user = mine < 0 ? null : items[mine],
				hasMoreResults = start + limit < items.Count,
			});
		}

		// ticket/update: REDEEMED spends (catalogue item price for APPLICATION, pack cost for PACK, else count).
		object TicketUpdate(Req r)
		{
			Account me = Me(r);
			if (me == null)
				return Fail("Please log in");
			string action = r.S("actionType").ToUpperInvariant(), objectType = r.S("objectType").ToUpperInvariant();
			long objectId = r.L("objectId");
			int count = (int)Math.Max(1, r.L("count"));
			CatalogueItem item = db.Catalogue.FirstOrDefault(c => c.Id == objectId);
			string message;
			if (action == "REDEEMED")
			{
				int cost;
				if (objectType == "PACK")
				{
					if (!db.PackCatalogue.ContainsKey(objectId))
						return Fail("Pack not found");
					cost = me.Packs.Contains(objectId) ? 0 : db.PackCatalogue[objectId].Cost;
				}
				else if (objectType == "APPLICATION")
				{
					if (item == null || item.PurchaseType != "VALTELOR")
						return Fail("Item not found");
					if (item.PurchaseLimit > 0 && me.Owned.GetValueOrDefault(item.Id) + count > item.PurchaseLimit)
						return Fail("You already own " + item.Name);
					cost = item.Tickets * count;
				}
				else
					cost = count;
				if (cost > me.Tickets)
					return Fail("Not enough tickets");
				me.Tickets -= cost;
				if (objectType == "PACK")
					me.Packs.Add(objectId);
				else if (item != null)
					me.Owned[item.Id] = me.Owned.GetValueOrDefault(item.Id) + count;
				message = cost + " tickets redeemed";
			}
			else
				return Fail("Unknown ticket action");
			if (r.B("returnProfileResponse"))
			{
				Dictionary<string, object> profile = Profile(me, null, r);
				profile["message"] = message;
				return profile;
			}
			Dictionary<string, object> app = (Dictionary<string, object>)AppGet(r, new List<object> { new { code = 6010, updateValue = me.Tickets.ToString(), missionId = 0, gameId = 0, packId = objectType == "PACK" ? objectId : 0 } });
			app["message"] = message;
			app["profile"] = Profile(me, null, r);
			return app;
		}

		// consumer/achievement/get: the account's badges, completed from what it has sent (scores, friends, levels,
		// coins redeemed); each badge's locker assets (photos IMAGE, videos APPLICATION) unlock with it.
		object Achievements(Req r)
		{
			Account a = Target(r, "connectionAccountId", "connectionAccountEmail");
			if (a == null)
				return Fail("Account not found");
			int plays = db.Scores.Count(s => s.AccountId == a.Id);
			var all = new[]
			{
				new { achievementTierId = 1L, title = "First Match", completed = plays >= 1, assets = new[] { ("IMAGE", "First goal") } },
				new { achievementTierId = 2L, title = "Ten Matches", completed = plays >= 10, assets = new[] { ("APPLICATION", "Best saves") } },
				new { achievementTierId = 3L, title = "Team Mate", completed = db.Friends(a.Id).Any(), assets = new (string, string)[0] },
				new { achievementTierId = 4L, title = "Level Maker", completed = db.Levels.Values.Any(l => N(l["ownerId"]) == a.Id), assets = new (string, string)[0] },
				new { achievementTierId = 5L, title = "Collector", completed = a.Owned.Values.Any(n => n > 0), assets = new[] { ("IMAGE", "Trophy room"), ("APPLICATION", "Cup final") } },
			};
			string media = r.BaseUrl + "/game/locker/";
			return Ok(new
			{
				item = all.Where(x => x.completed || r.B("includeUndiscovered", true)).Select(x => new
				{
					x.achievementTierId, x.title, x.completed,
					icon = new { assetId = x.achievementTierId, thumbnailURL = "", fullURL = "" },
					assets = x.assets.Select((y, i) => new
					{
						assetId = x.achievementTierId * 10 + i, assetType = y.Item1, caption = y.Item2, thumbnailURL = "", fullURL = "",
						attachedAssetURL = y.Item1 == "APPLICATION" ? media + x.achievementTierId + "_" + i + ".mp4" : "",
					}).ToList(),
				}).ToList(),
			});
		}

		object AppConfig(Req r)
		{
			string version = r.S("configVersion");
			return Ok(new { item = new { configVersion = version == "" ? "default" : version, appId = r.S("appId"), ticketsOnSignup = Store.StartTickets, updateAvailable = false } });
		}

		object Analytic(Req r)
		{
			string tag = r.S("tag");
			if (tag == "")
				return Fail("No tag");
			Count(tag, Me(r), r.L("achievementIncrement"));
			return Ok();
		}

		// Counts the tag; a Submit_Score's increment counts to the sending account's points.
		void Count(string tag, Account sender, long increment)
		{
			db.Analytics[tag] = db.Analytics.GetValueOrDefault(tag) + 1;
			if (tag == "Submit_Score" && sender != null)
				sender.MatchPoints += increment;
		}

		object AnalyticBatch(Req r)
		{
			JsonNode data;
			try { data = JsonNode.Parse(r.S("data", "{}")); }
			catch (JsonException) { return Fail("The data is not valid JSON"); }
			JsonArray items = data?["items"] as JsonArray ?? new JsonArray();
			foreach (JsonNode item in items)
			{
				JsonObject o = item as JsonObject;
				string tag = o == null ? "" : Str(o["tag"]);
				if (tag != "")
					Count(tag, db.Accounts.GetValueOrDefault(N(o["accountId"])), N(o["achievementIncrement"]));
			}
			return Ok(new { count = items.Count });
		}
	}
}
