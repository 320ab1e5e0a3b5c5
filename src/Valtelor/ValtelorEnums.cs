namespace Valtelor
{
	public enum AccountType { AI }

	/// <summary>
	/// Fetch state of an asset; a new asset is UNFETCHED.
	/// </summary>
	public enum AssetStatus { UNFETCHED, NOT_STARTED, IN_PROGRESS, COMPLETE, ERROR, FAILED, INVALID, BAD_FORMAT }

	public enum CacheDeleteType { COUNT, SIZE }

	public enum ConnectionType { EVERYONE, ALL_FRIENDS, ALL_GROUPS, FRIEND, GROUP }

	public enum Filters { FRIENDS, FOLLOWING, PENDING, BLOCKED, EXCLUDE_THIRD_PARTY }

	public enum FlagObjectType { NOT_USED, ACCOUNT, GAME_LEVEL }

	/// <summary>
	/// Level data formats a search may ask for (none is named by the game yet).
	/// </summary>
	public enum GameDataSuffix { }

	public enum LeaderboardMode { NONE, GLOBAL, LOCAL }

	public enum LeaderboardSortFields { NONE, TOP, TOTAL }

	public enum MissionInviteStatus { PENDING, ACCEPTED, ACTIVE, UPDATED, COMPLETED, AVAILABLE, QUIT }

	public enum PackType { NONE, ALL, BUILTIN, THEME, THRESHOLD, UNITY, PLACEHOLDER }

	public enum PermissionsVisibility { PUBLIC }

	public enum ProfileFilters { PROFILE, PROFILE_CONTACT, APPS, APPS_STATS, CONNECTIONS, CONNECTIONS_FRIENDS_GROUP, CONNECTIONS_PRIVATE_GROUP }

	public enum PurchaseType { VALTELOR, GOOGLE, AMAZON, IOS, MAC, WP8 }

	public enum RankType { NONE, POINTS, ACTIONS, CREATIONS, INVITATIONS, UNKNOWN }

	public enum ScoringType { GAME_OBJECT }

	public enum SequenceType { ALL_AVAILABLE }

	/// <summary>
	/// Whose levels a search returns (sent by name): PUBLIC everyone's published levels, FRIENDS those
	/// shared with the account, OWNER the account's own levels.
	/// </summary>
	public sealed class Ownership
	{
		public static readonly Ownership PUBLIC = new Ownership("PUBLIC");
		public static readonly Ownership FRIENDS = new Ownership("FRIENDS");
		public static readonly Ownership[] PERSONAL = { new Ownership("OWNER") };
		public static readonly Ownership[] State = PERSONAL;

		private readonly string name;

		private Ownership(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}
	}

	/// <summary>
	/// What an app answer carries (sent by name): the levels of the saved pack (-1), of the community
	/// pack (-2), and the profile.
	/// </summary>
	public sealed class ResponseGroup
	{
		public static readonly ResponseGroup MISSION_DEFAULT_LEVELS_SAVED = new ResponseGroup("MISSION_DEFAULT_LEVELS_SAVED");
		public static readonly ResponseGroup MISSION_DEFAULT_LEVELS_COMMUNITY = new ResponseGroup("MISSION_DEFAULT_LEVELS_COMMUNITY");
		public static readonly ResponseGroup PROFILE = new ResponseGroup("PROFILE");

		private readonly string name;

		private ResponseGroup(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}
	}
}
