using UnityEngine;

/// <summary>
/// The level a session started and has not completed is kept in PlayerPrefs "LastLevelStarted"
/// (with its time in TimestampToPlayerPrefs), so the next startup can report a session that died
/// mid-level.
/// </summary>
public static class GameplayAnalyticsExtension
{
	private const string LAST_LEVEL = "LastLevelStarted";

	public static bool WasGameplayStarted()
	{
		return PlayerPrefs.HasKey(LAST_LEVEL) && TimestampToPlayerPrefs.GetSaveTimestamp().HasValue;
	}

	public static long GetLastLevelStarted()
	{
		long level;
		long.TryParse(PlayerPrefs.GetString(LAST_LEVEL, "0"), out level);
		return level;
	}

	public static void CompleteLevel(object levelId)
	{
		PlayerPrefs.DeleteKey(LAST_LEVEL);
	}
}

/// <summary>
/// A saved time stamp (milliseconds) in PlayerPrefs "SaveTimestamp"; null when none was saved.
/// </summary>
public static class TimestampToPlayerPrefs
{
	public static long? GetSaveTimestamp()
	{
		long value;
		if (PlayerPrefs.HasKey("SaveTimestamp") && long.TryParse(PlayerPrefs.GetString("SaveTimestamp"), out value))
			return value;
		return null;
	}
}
