// Stands in for the game's backend web API: accounts, profiles, connections, groups and media.
using System.Text;

namespace Server
{
	public partial class Api
	{
		readonly Store db = new Store();
		readonly Dictionary<string, Func<Req, object>> routes;

		public Api()
		{
			routes = new Dictionary<string, Func<Req, object>>
			{
				{ "consumer/signup", Signup },
				{ "consumer/login", r => Login(r, false) },
				{ "consumer/login/validate", r => Login(r, true) },
				{ "consumer/logout", Logout },
				{ "facebook/login", FacebookLogin },
				{ "consumer/getfbtoken", FbToken },
				{ "consumer/profile/get", ProfileGet },
				{ "consumer/profile/edit", ProfileEdit },
				{ "consumer/media/add", MediaAdd },
				{ "consumer/album/get", AlbumGet },
				{ "consumer/search", Search },
				{ "consumer/connection/get", ConnectionGet },
				{ "consumer/connection/add", ConnectionAdd },
				{ "consumer/connection/friend/request", r => Friend(r, "request") },
				{ "consumer/connection/friend/accept", r => Friend(r, "accept") },
				{ "consumer/connection/friend/reject", r => Friend(r, "reject") },
				{ "consumer/connection/friend/remove", r => Friend(r, "remove") },
				{ "block/account", Block },
				{ "consumer/connection/group", GroupAdd },
				{ "consumer/connection/group/get", GroupGet },
				{ "consumer/notification/register", r => Push(r, true) },
				{ "consumer/apns/register", r => Push(r, r.B("isActive", true)) },
				{ "consumer/achievement/get", Achievements },
				{ "flag", r => FlagSet(r, true) },
				{ "flag/delete", r => FlagSet(r, false) },
				{ "like", Like },
				{ "comment", Comment },
				{ "app/get", r => AppGet(r, null) },
				{ "app/post", AppPost },
				{ "consumer/gamelevel/invite", LevelInvite },
				{ "challenge/get", ChallengeGet },
				{ "challenge/invite", ChallengeInvite },
				{ "mission/get", r => MissionAnswer(r, null) },
				{ "mission/invite/create", InviteCreate },
				{ "mission/invite/get", r => MissionAnswer(r, "invite") },
				{ "mission/find", r => Ok(new { item = new object[0] }) },
				{ "ads/find", AdsFind },
				{ "tournament/search", TournamentSearch },
				{ "tournament/round/search", RoundSearch },
				{ "tournament/substitute", Substitute },
				{ "score/create", r => ScoreSave(r, r.L("accountId"), true) },
				{ "score/save", r => ScoreSave(r, Me(r) == null ? 0 : Me(r).Id, false) },
				{ "score/get", ScoreGet },
				{ "ranking", Ranking },
				{ "ticket/update", TicketUpdate },
				{ "purchase/list", r => Ok(new { item = Items(Me(r), r.S("purchaseType")) }) },
				{ "appconfig/getbyversion", AppConfig },
				{ "config/get", r => Ok(new { item = new { globalConfigId = r.L("globalConfigId"), ticketsOnSignup = Store.StartTickets, packs = db.PackCatalogue.Count } }) },
				{ "analytics/usage", Analytic },
				{ "analytics/usage/batch", AnalyticBatch },
				{ "analytics/count", r => Ok(new { tags = db.Analytics }) },
			};
		}

		public object Handle(string path, Req r)
		{
			Func<Req, object> route;
			if (!routes.TryGetValue(path, out route))
				return null;
			lock (db)
				return route(r);
		}

		public Media FindMedia(long id)
		{
			lock (db)
				return db.Media.GetValueOrDefault(id);
		}

		public static Dictionary<string, object> Ok(object fields = null, string message = "")
		{
			Dictionary<string, object> d = new Dictionary<string, object> { ["valid"] = true, ["message"] = message };
			if (fields is IDictionary<string, object> map)
				foreach (var kv in map)
					d[kv.Key] = kv.Value;
			else if (fields != null)
				foreach (var p in fields.GetType().GetProperties())
					d[p.Name] = p.GetValue(fields);
			return d;
		}

		public static Dictionary<string, object> Fail(string message)
		{
			return new Dictionary<string, object> { ["valid"] = false, ["message"] = message };
		}

		// The caller: the sent accountId, else the account logged in on the sent deviceId.
		Account Me(Req r)
		{
			return db.Accounts.GetValueOrDefault(r.L("accountId")) ?? Session(r);
		}

		Account Session(Req r)
		{
			long id;
			return db.Sessions.TryGetValue(r.S("deviceId"), out id) ? db.Accounts.GetValueOrDefault(id) : null;
		}

		static string Decode(string value)
		{
			try { return Encoding.UTF8.GetString(Convert.FromBase64String(value)); }
			catch (FormatException) { return null; }
		}

		string Url(Req r, long assetId)
		{
			return assetId > 0 && db.Media.ContainsKey(assetId) ? r.BaseUrl + "/media/" + assetId : "";
		}

		static string Location(Account a)
		{
			string zip = a.Fields.GetValueOrDefault("zipcode", "");
			if (zip != "")
				return zip;
			return a.Latitude != 0 || a.Longitude != 0 ? string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}, {1:F2}", a.Latitude, a.Longitude) : "";
		}

		Dictionary<string, object> Info(Account a, Req r)
		{
			Dictionary<string, object> d = new Dictionary<string, object>
			{
				["accountId"] = a.Id, ["username"] = a.Email, ["display"] = a.Name, ["name"] = a.Name,
				["profileImage"] = Url(r, a.AssetId), ["assetId"] = a.AssetId, ["locationDisplay"] = Location(a),
				["latitude"] = a.Latitude, ["longitude"] = a.Longitude,
			};
			foreach (var kv in a.Fields)
				d[kv.Key] = kv.Value;
			return d;
		}

		object Short(Account a, Req r)
		{
			return a == null ? null : new { accountId = a.Id, display = a.Name, profileImage = Url(r, a.AssetId) };
		}

		string Rank(Account a)
		{
			long mine = Points(a.Id);
			return (db.Accounts.Values.Count(o => Points(o.Id) > mine) + 1).ToString();
		}

		long Points(long id)
		{
			return db.Scores.Where(s => s.AccountId == id).Sum(s => (long)s.Points) + (db.Accounts.GetValueOrDefault(id)?.MatchPoints ?? 0);
		}

		Dictionary<string, object> Profile(Account a, Account viewer, Req r)
		{
			Link link = viewer == null || viewer == a ? new Link() : db.L(viewer.Id, a.Id);
			List<Group> groups = db.Groups.Values.Where(g => g.OwnerId == a.Id).ToList();
			return Ok(new
			{
				profileInfo = Info(a, r),
				appInfo = new { ticketsAvailable = a.Tickets, points = Points(a.Id), rank = Rank(a), purchaseItems = Items(a, "") },
				friendInfo = new { friendCount = db.Friends(a.Id).Count(), privateGroupCount = groups.Count(g => g.GroupType == "PRIVATE"), groups = groups.Select(g => GroupJson(g, r)).Prepend(FriendsGroup(a, r)).ToList() },
				isFriend = link.Friend, isFollowing = link.Following, isBlocked = link.Blocked, isTrusted = link.Trusted,
				isFriendRequested = link.Requested, isFriendRequestPending = link.Pending,
				isFlagged = viewer != null && db.Flags.ContainsKey(("ACCOUNT", a.Id, viewer.Id)),
			});
		}

		object Signup(Req r)
		{
			string email = r.S("email").Trim(), name = r.S("name").Trim(), password = Decode(r.S("password"));
			if (email == "" || name == "" || string.IsNullOrEmpty(password))
				return Fail("Name, email and password are required");
			if (db.ByEmail(email) != null)
				return Fail("An account with this email already exists");
			Account a = new Account { Id = db.NextId(), Email = email, Name = name, Password = password, Latitude = r.D("latitude"), Longitude = r.D("longitude") };
			db.Accounts[a.Id] = a;
			StarterLevels(a);
			return Ok(Info(a, r), "Account created");
		}

		object Login(Req r, bool encoded)
		{
			string user = encoded ? Decode(r.S("username")) : r.S("username"), pass = encoded ? Decode(r.S("password")) : r.S("password");
			Account a = user == null ? null : db.ByEmail(user);
			if (a == null)
				return Fail("Unknown username");
			if (a.Password != pass)
				return Fail("Wrong password");
			db.Sessions[r.S("deviceId")] = a.Id;
			return Profile(a, null, r);
		}

		// The sign-in stand-in's token is "fbtoken-" + the person's name; that person gets (or already has) an account.
		object FacebookLogin(Req r)
		{
			string token = r.S("token");
			if (!token.StartsWith("fbtoken-") || token.Length == 8)
				return Fail("Invalid Facebook token");
			string name = token.Substring(8), email = name + "@facebook.example";
			Account a = db.ByEmail(email);
			if (a == null)
				db.Accounts[(a = new Account { Id = db.NextId(), Email = email, Name = name, Password = Guid.NewGuid().ToString("N") }).Id] = a;
			db.Sessions[r.S("deviceId")] = a.Id;
			return Profile(a, null, r);
		}

		object Logout(Req r)
		{
			return db.Sessions.Remove(r.S("deviceId")) ? Ok(null, "Logged out") : Fail("Not logged in on this device");
		}

		object FbToken(Req r)
		{
			string token = Guid.NewGuid().ToString("N");
			db.FbTokens[r.S("deviceId")] = token;
			return Ok(new { token });
		}

		Account Target(Req r, string idField, string emailField)
		{
			return r.L(idField) != 0 ? db.Accounts.GetValueOrDefault(r.L(idField)) : r.S(emailField) != "" ? db.ByEmail(r.S(emailField)) : Me(r);
		}

		object ProfileGet(Req r)
		{
			Account a = Target(r, "connectionAccountId", "connectionAccountEmail");
			return a == null ? Fail("Account not found") : Profile(a, Me(r), r);
		}

		static readonly string[] EditFields = { "prefixName", "firstName", "middleName", "lastName", "suffixName", "gender", "age", "makeProfileInfoPublic", "makeGameInfoPublic", "makeFriendsInfoPublic", "streetAddress", "zipcode", "showAsZipcode", "showExactLocation", "showOthersExactLocation" };

		object ProfileEdit(Req r)
		{
			Account a = Me(r);
			if (a == null)
				return Fail("Please log in");
			if (r.S("name") != "")
				a.Name = r.S("name");
			if (r.L("assetId") > 0)
			{
				if (!db.Media.ContainsKey(r.L("assetId")))
					return Fail("Unknown asset");
				a.AssetId = r.L("assetId");
			}
			if (r.Has("latitude"))
				a.Latitude = r.D("latitude");
			if (r.Has("longitude"))
				a.Longitude = r.D("longitude");
			foreach (string f in EditFields.Where(r.Has))
				a.Fields[f] = r.S(f);
			return Ok(Info(a, r), "Profile saved");
		}

		object MediaAdd(Req r)
		{
			Account a = Me(r);
			if (a == null)
				return Fail("Please log in");
			if (r.File == null || r.File.Length == 0)
				return Fail("No media sent");
			using MemoryStream ms = new MemoryStream();
			r.File.CopyTo(ms);
			Media m = new Media { Id = db.NextId(), OwnerId = a.Id, Data = ms.ToArray(), ContentType = r.File.ContentType ?? "image/png", Caption = r.S("caption", r.File.FileName) };
			db.Media[m.Id] = m;
			return Ok(Asset(m, r));
		}

		object Asset(Media m, Req r)
		{
			string url = r.BaseUrl + "/media/" + m.Id;
			return new { assetId = m.Id, thumbnailURL = url, fullURL = url, coverURL = url, caption = m.Caption };
		}

		object AlbumGet(Req r)
		{
			long owner = r.L("albumId");
			if (!db.Accounts.ContainsKey(owner))
				return Fail("Album not found");
			return Ok(new { albumId = owner, assets = db.Media.Values.Where(m => m.OwnerId == owner).Select(m => Asset(m, r)).ToList() });
		}

		object Conn(Account me, Account other, Req r)
		{
			Link l = me == null ? new Link() : db.L(me.Id, other.Id);
			return new
			{
				connectionId = l.Id, connectionAccountId = other.Id.ToString(), connectionPendingId = l.PendingId > 0 ? l.PendingId.ToString() : "",
				display = other.Name, title = other.Name, profileImage = Url(r, other.AssetId), locationDisplay = Location(other),
				isFriend = l.Friend, isFollowing = l.Following, isBlocked = l.Blocked, isTrusted = l.Trusted,
				isFriendRequested = l.Requested, isFriendRequestPending = l.Pending, connectionViewedDate = l.ViewedDate,
			};
		}

		object Page(Req r, IEnumerable<object> all)
		{
			List<object> list = all.ToList();
			int start = (int)Math.Max(0, r.L("_i")), limit = (int)r.L("_l");
			List<object> page = list.Skip(start).Take(limit > 0 ? limit : int.MaxValue).ToList();
			return Ok(new { connections = page, hasMoreResults = start + page.Count < list.Count, count = list.Count });
		}

		static bool Matches(Account a, string q)
		{
			return q == "" || a.Name.Contains(q, StringComparison.OrdinalIgnoreCase) || a.Email.Contains(q, StringComparison.OrdinalIgnoreCase);
		}

		object Search(Req r)
		{
			Account me = Me(r);
			string q = Uri.UnescapeDataString(r.S("q")).Trim();
			if (q == "")
				return Fail("Please enter a search term");
			return Page(r, db.Accounts.Values.Where(a => a != me && Matches(a, q)).OrderBy(a => a.Name).Select(a => Conn(me, a, r)));
		}

		object ConnectionGet(Req r)
		{
			Account me = Me(r), owner = r.L("connectionAccountId") > 0 ? db.Accounts.GetValueOrDefault(r.L("connectionAccountId")) : me;
			if (owner == null)
				return Fail("Please log in");
			string filter = r.S("filter").ToUpperInvariant(), q = Uri.UnescapeDataString(r.S("q")).Trim();
			IEnumerable<Link> links = db.Links.Values.Where(l => l.Owner == owner.Id && l.Any && (filter == "FRIENDS" ? l.Friend
				: filter == "PENDING" ? l.Pending || l.Requested : filter == "BLOCKED" ? l.Blocked : filter == "FOLLOWING" ? l.Following : !l.Blocked));
			List<Account> others = links.Select(l => db.Accounts[l.Other]).Where(a => Matches(a, q)).OrderBy(a => a.Name).ToList();
			if (r.B("descending"))
				others.Reverse();
			return Page(r, others.Select(a => Conn(owner, a, r)));
		}

		object ConnectionAdd(Req r)
		{
			Account me = Me(r), other = db.Accounts.GetValueOrDefault(r.L("connectionAccountId"));
			if (me == null)
				return Fail("Please log in");
			if (other == null && r.L("pendingId") > 0)
				other = db.Links.Values.Where(l => l.Owner == me.Id && l.Pending && l.PendingId == r.L("pendingId")).Select(l => db.Accounts[l.Other]).FirstOrDefault();
			if (other == null || other == me)
				return Fail("Account not found");
			Link l = db.L(me.Id, other.Id);
			if (r.Has("isFollowing"))
				l.Following = r.B("isFollowing");
			if (r.Has("isTrusted"))
				l.Trusted = r.B("isTrusted");
			if (r.Has("isBlocked"))
				SetBlocked(me, other, r.B("isBlocked"), false);
			if (r.L("pendingId") > 0 && l.Pending)
				Befriend(me.Id, other.Id);
			if (r.L("groupId") > 0)
			{
				Group g = db.Groups.GetValueOrDefault(r.L("groupId"));
				if (g == null || g.OwnerId != me.Id)
					return Fail("Group not found");
				if (!g.Members.Contains(other.Id))
					g.Members.Add(other.Id);
			}
			l.ViewedDate = Store.Now;
			return Ok(Conn(me, other, r), "Connection saved");
		}

		void Befriend(long a, long b)
		{
			foreach (Link l in new[] { db.L(a, b), db.L(b, a) })
			{
				l.Friend = true;
				l.Requested = l.Pending = false;
				l.PendingId = 0;
			}
		}

		void SetBlocked(Account me, Account other, bool blocked, bool removeFromGroups)
		{
			Link l = db.L(me.Id, other.Id), back = db.L(other.Id, me.Id);
			l.Blocked = blocked;
			if (!blocked)
				return;
			// Friendship and follow stay: the game asks afterwards whether to drop them.
			l.Requested = l.Pending = back.Requested = back.Pending = false;
			if (removeFromGroups)
				foreach (Group g in db.Groups.Values.Where(g => g.OwnerId == me.Id))
					g.Members.Remove(other.Id);
		}

		object Block(Req r)
		{
			Account me = Me(r), other = db.Accounts.GetValueOrDefault(r.L("accountIdBeingBlocked"));
			if (me == null)
				return Fail("Please log in");
			if (other == null || other == me)
				return Fail("Account not found");
			bool blocked = r.B("blockFlagValue", true);
			SetBlocked(me, other, blocked, r.B("removeFromGroupsIfBlocked"));
			return Ok(null, blocked ? "Account blocked" : "Account unblocked");
		}

		// Friend requests: the sent accountId names the friend; the caller is the device's session.
		object Friend(Req r, string action)
		{
			Account me = Session(r), other = db.Accounts.GetValueOrDefault(r.L("connectionAccountId") > 0 ? r.L("connectionAccountId") : r.L("accountId"));
			if (me == null)
				return Fail("Please log in");
			if (other == null || other == me)
				return Fail("Account not found");
			Link mine = db.L(me.Id, other.Id), theirs = db.L(other.Id, me.Id);
			switch (action)
			{
				case "request":
					if (mine.Friend)
						return Fail("You are already friends");
					if (theirs.Blocked)
						return Fail("This account does not accept your requests");
					if (mine.Pending)
					{
						Befriend(me.Id, other.Id);
						return Ok(null, "You are now friends");
					}
					mine.Requested = theirs.Pending = true;
					mine.PendingId = theirs.PendingId = db.NextId();
					return Ok(null, "Friend request sent");
				case "accept":
					if (!mine.Pending)
						return Fail("No friend request from this account");
					Befriend(me.Id, other.Id);
					return Ok(null, "Friend request accepted");
				case "reject":
					if (!mine.Pending)
						return Fail("No friend request from this account");
					mine.Pending = theirs.Requested = false;
					mine.PendingId = theirs.PendingId = 0;
					return Ok(null, "Friend request rejected");
				default:
					if (!mine.Friend)
						return Fail("You are not friends");
					mine.Friend = theirs.Friend = false;
					return Ok(null, "Friend removed");
			}
		}

		object GroupJson(Group g, Req r)
		{
			Account owner = db.Accounts.GetValueOrDefault(g.OwnerId);
			return new
			{
				connectionGroupId = g.Id, name = g.Name, description = g.Description, groupType = g.GroupType, ownerId = g.OwnerId,
				thumbnailURL = Url(r, g.AssetId),
				groupPermissions = new { canViewProfileInfo = g.CanViewProfileInfo, canViewGameInfo = g.CanViewGameInfo, canViewFriendInfo = g.CanViewFriendInfo },
				connections = g.Members.Where(db.Accounts.ContainsKey).Select(id => Conn(owner, db.Accounts[id], r)).ToList(),
			};
		}

		object GroupAdd(Req r)
		{
			Account me = Me(r);
			if (me == null)
				return Fail("Please log in");
			Group g;
			if (r.L("groupId") > 0)
			{
				g = db.Groups.GetValueOrDefault(r.L("groupId"));
				if (g == null || g.OwnerId != me.Id)
					return Fail("Group not found");
			}
			else
			{
				g = new Group { Id = db.NextId(), OwnerId = me.Id };
				g.Name = "Group " + g.Id;
				db.Groups[g.Id] = g;
			}
			if (r.S("name") != "")
				g.Name = r.S("name");
			if (r.Has("description"))
				g.Description = r.S("description");
			if (r.L("assetId") > 0)
				g.AssetId = r.L("assetId");
			// The game sends the connection ids of the caller's own list.
			if (r.Has("connections"))
				g.Members = r.Ids("connections").Select(id => db.Links.Values.Where(l => l.Owner == me.Id && l.Id == id).Select(l => l.Other).FirstOrDefault()).Where(id => db.Accounts.ContainsKey(id) && id != me.Id).Distinct().ToList();
			g.CanViewProfileInfo = r.B("canViewProfileInfo", g.CanViewProfileInfo);
			g.CanViewGameInfo = r.B("canViewGameInfo", g.CanViewGameInfo);
			g.CanViewFriendInfo = r.B("canViewFriendInfo", g.CanViewFriendInfo);
			return Ok(GroupJson(g, r), "Group saved");
		}

		object GroupGet(Req r)
		{
			Account a = Target(r, "connectionAccountId", "connectionAccountEmail");
			if (a == null)
				return Fail("Account not found");
			List<object> groups = db.Groups.Values.Where(g => g.OwnerId == a.Id).Select(g => GroupJson(g, r)).ToList();
			// The game shows and sizes the groups list by friendCount: the number of groups listed.
			return Ok(new { groups, friendCount = groups.Count });
		}

		object Push(Req r, bool active)
		{
			Account me = Me(r);
			if (me == null)
				return Fail("No account or device id");
			if (r.S("token") == "")
				return Fail("No push token");
			return Ok(null, active ? "Push token registered" : "Push token removed");
		}

		object FlagSet(Req r, bool set)
		{
			Account me = Me(r);
			string type = r.S("itemBeingFlaggedType").ToUpperInvariant();
			long id = r.L("itemBeingFlaggedId");
			if (me == null)
				return Fail("Please log in");
			if (type == "" || id == 0)
				return Fail("Nothing to flag");
			if (set)
				db.Flags[(type, id, me.Id)] = r.S("flagDescription");
			else if (!db.Flags.Remove((type, id, me.Id)))
				return Fail("Not flagged");
			return Ok(null, set ? "Flagged" : "Flag removed");
		}
	}
}
