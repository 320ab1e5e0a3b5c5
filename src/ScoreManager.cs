using UnityEngine;

/// <summary>
/// The points and tickets earned by the level just played, as stored under "CurrentScore" and
/// "TicketsEarned" (the values the pack winner dialog reads too).
/// </summary>
public class ScoreManager
{
	private static ScoreManager instance;

	public static ScoreManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new ScoreManager();
			}
			return instance;
		}
	}

	public long GetAggregateScore()
	{
		return PlayerPrefs.GetInt("CurrentScore", 0);
	}

	public long GetAggregateTickets()
	{
		return PlayerPrefs.GetInt("TicketsEarned", 0);
	}
}
