// Stands in for the game's backend web API: the in-memory stores behind the answers (no database).
using System.Text.Json.Nodes;

namespace Server
{
	public class Account
	{
		public long Id;
		public string Email = "", Name = "", Password = "";
		public Dictionary<string, string> Fields = new Dictionary<string, string>();
		public long AssetId;
		public double Latitude, Longitude;
		public int Tickets = Store.StartTickets;
		// The achievementIncrement of its Submit_Score analytics (the scores of its matches).
		public long MatchPoints;
		public Dictionary<long, int> Owned = new Dictionary<long, int>();
		public HashSet<long> Packs = new HashSet<long>();
	}

	// The relation of Owner to Other, seen from Owner's side.
	public class Link
	{
		public long Id, Owner, Other, PendingId, ViewedDate;
		public bool Friend, Requested, Pending, Following, Blocked, Trusted;
		public bool Any { get { return Friend || Requested || Pending || Following || Blocked || Trusted; } }
	}

	public class Group
	{
		public long Id, OwnerId, AssetId;
		public string Name = "", Description = "", GroupType = "PRIVATE";
		public bool CanViewProfileInfo = true, CanViewGameInfo = true, CanViewFriendInfo = true;
		public List<long> Members = new List<long>();
	}

	public class Media
	{
		public long Id, OwnerId;
		public byte[] Data;
		public string ContentType = "image/png", Caption = "";
	}

	public class Mission
	{
		public long Id, OwnerId, GameId, Created, Start, End;
		public string Type = "CHALLENGE", Name = "", Description = "";
		public List<long> LevelIds = new List<long>();
		public Dictionary<long, string> Invites = new Dictionary<long, string>();
		public List<Round> Rounds = new List<Round>();
		// A mission of the game itself: every account asking for its missions is invited with this status.
		public string OpenStatus = "";
		public List<string> Rewards = new List<string>();
	}

	public class Round
	{
		public long RoundId, MissionId, Start, End;
		public string Name = "";
		public List<long> MatchIds = new List<long>();
	}

	public class Score
	{
		public long Id, AccountId, MissionId, GameId, PackId, LevelId, Date;
		public int Points, TimeTaken;
	}

	public class Note
	{
		public long Id, AccountId, Date;
		public string Type = "", Text = "";
		public long NotableId;
	}

	public class CatalogueItem
	{
		public long Id;
		public string Name, PurchaseCode, Price, PurchaseType;
		public int Tickets, PurchaseLimit;
	}

	// A plain ad of the game's own kind: a mission to advertise (creative type MISSION) with its image.
	public class Ad
	{
		public long Id, AssetId;
		public string Type = "MISSION", Title = "";
	}

	public class Store
	{
		public const int StartTickets = 20;
		long nextId = 1;
		public long NextId() { return nextId++; }
		public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); } }

		public Dictionary<long, Account> Accounts = new Dictionary<long, Account>();
		public Dictionary<string, long> Sessions = new Dictionary<string, long>();
		public Dictionary<(long, long), Link> Links = new Dictionary<(long, long), Link>();
		public Dictionary<long, Group> Groups = new Dictionary<long, Group>();
		public Dictionary<long, Media> Media = new Dictionary<long, Media>();
		public Dictionary<long, JsonObject> Levels = new Dictionary<long, JsonObject>();
		public Dictionary<long, Mission> Missions = new Dictionary<long, Mission>();
		public List<Score> Scores = new List<Score>();
		public List<Note> Notes = new List<Note>();
		public Dictionary<(string, long, long), bool> Likes = new Dictionary<(string, long, long), bool>();
		public Dictionary<(string, long, long), string> Flags = new Dictionary<(string, long, long), string>();
		public Dictionary<string, int> Analytics = new Dictionary<string, int>();
		public Dictionary<string, string> FbTokens = new Dictionary<string, string>();
		public List<Ad> Ads = new List<Ad>();

		// Packs the game offers and their ticket cost.
		public Dictionary<long, (string Title, int Cost)> PackCatalogue = new Dictionary<long, (string, int)>
		{
			{ 1, ("Starter", 0) }, { 2, ("Pro", 5) }, { 3, ("Legend", 15) }, { 4, ("Champion", 50) },
		};

		// Store bundles give Tickets; VALTELOR items cost Tickets.
		public List<CatalogueItem> Catalogue = new List<CatalogueItem>();

		public Store()
		{
			nextId = 100;
			foreach (string type in new[] { "IOS", "GOOGLE", "AMAZON", "MAC", "WP8" })
			{
				Catalogue.Add(new CatalogueItem { Id = NextId(), Name = "10 Tickets", PurchaseCode = "tickets_10", Price = "0.99", PurchaseType = type, Tickets = 10 });
				Catalogue.Add(new CatalogueItem { Id = NextId(), Name = "50 Tickets", PurchaseCode = "tickets_50", Price = "3.99", PurchaseType = type, Tickets = 50 });
				Catalogue.Add(new CatalogueItem { Id = NextId(), Name = "Remove Ads", PurchaseCode = "disable_ads", Price = "1.99", PurchaseType = type, PurchaseLimit = 1 });
			}
			Catalogue.Add(new CatalogueItem { Id = NextId(), Name = "Theme - Night", PurchaseCode = "theme_night", Price = "10", PurchaseType = "VALTELOR", Tickets = 10, PurchaseLimit = 1 });
			Catalogue.Add(new CatalogueItem { Id = NextId(), Name = "Theme - Snow", PurchaseCode = "theme_snow", Price = "15", PurchaseType = "VALTELOR", Tickets = 15, PurchaseLimit = 1 });
			Catalogue.Add(new CatalogueItem { Id = NextId(), Name = "Accuracy Bonus", PurchaseCode = "hint_accuracy", Price = "2", PurchaseType = "VALTELOR", Tickets = 2 });

			long day = 24L * 3600 * 1000;
			string[] names = { "Spring Cup", "Summer Shoot-out" };
			for (int t = 0; t < names.Length; t++)
			{
				Mission m = new Mission { Id = NextId(), GameId = NextId(), Type = "TOURNAMENT", Name = names[t], Description = names[t] + " knockout", Created = Now, Start = Now + (t + 1) * day, End = Now + (t + 8) * day };
				for (int r = 1; r <= 2; r++)
				{
					Round round = new Round { RoundId = NextId(), MissionId = m.Id, Name = "Round " + r, Start = m.Start + (r - 1) * 3 * day, End = m.Start + r * 3 * day };
					round.MatchIds.Add(NextId());
					round.MatchIds.Add(NextId());
					m.Rounds.Add(round);
				}
				Missions[m.Id] = m;
			}
			SeedChallenges();

			// Two default (not targeted) ads with a blank image.
			Media blank = new Media { Id = NextId(), Data = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="), Caption = "Blank" };
			Media[blank.Id] = blank;
			for (int i = 1; i <= 2; i++)
				Ads.Add(new Ad { Id = NextId(), AssetId = blank.Id, Title = "Ad " + i });
		}

		// The game's own challenge missions, one level each (gameData "timer,canMiss,shots,tokens,bonus").
		void SeedChallenges()
		{
			string[][] seeds =
			{
				new[] { "Warm-Up", "Score a goal in 8 seconds.", "ACCEPTED", "8,1,1,1,5", "EASY", "" },
				new[] { "Sharp Shooter", "3 goals in 45 seconds without a miss.", "PENDING", "45,0,3,1,0", "MEDIUM", "" },
				new[] { "Beat the Clock", "3 goals in 20 seconds.", "PENDING", "20,1,3,0,0", "HARD", "" },
				new[] { "Cup Qualifier", "5 goals in a minute wins the cup badge.", "ACTIVE", "60,1,5,1,5", "VERY_HARD", "cup_badge" },
			};
			foreach (string[] seed in seeds)
			{
				Mission m = new Mission { Id = NextId(), GameId = NextId(), Name = seed[0], Description = seed[1], OpenStatus = seed[2], Created = Now, Start = Now };
				long level = NextId();
				m.LevelIds.Add(level);
				if (seed[5] != "")
					m.Rewards.Add(seed[5]);
				Levels[level] = new JsonObject
				{
					["gameLevelId"] = level, ["ownerId"] = 0, ["missionId"] = m.Id, ["gameId"] = m.GameId, ["packId"] = NextId(), ["name"] = seed[0],
					["description"] = seed[1], ["gameData"] = seed[3], ["difficulty"] = seed[4], ["dateCreated"] = Now, ["updatedDate"] = Now,
				};
				Missions[m.Id] = m;
			}
		}

		public Link L(long owner, long other)
		{
			Link link;
			if (!Links.TryGetValue((owner, other), out link))
			{
				link = new Link { Id = NextId(), Owner = owner, Other = other };
				Links[(owner, other)] = link;
			}
			return link;
		}

		public Account ByEmail(string email)
		{
			return Accounts.Values.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
		}

		public IEnumerable<long> Friends(long id)
		{
			return Links.Values.Where(l => l.Owner == id && l.Friend).Select(l => l.Other);
		}
	}
}
