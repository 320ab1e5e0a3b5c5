/*
 * Tracks one side's player details and match statistics, mirrors most counters into PlayerPrefs
 * and updates the score and turn labels. setSide prefixes the per-player keys with L, R or NULL,
 * so the two sides keep separate stats. The turn and half keys are never prefixed, so all Team
 * instances share them. ResetValues zeroes the counters and reloads the name, logo and league from
 * preferences and the account id from FFUtility.
 */
using UnityEngine;

public class Team
	:MonoBehaviour
	,IGameStatusUpdater
{
		public enum TeamEnums{USER_NAME, LOGO, LEAGUE, ACCOUNT_ID, WINS, LOSSES, WIN_STREAK, GOALS, SAVES, BLOCK_ACCURACY, GAME_TURNS, HALF, SHOTS, GOAL_ACCURACY};
		/// <summary>
		/// These two keys never get a side prefix, so both teams read and write the same turn and
		/// half counts.
		/// </summary>
		private string GAME_TURNS="GAME_TURNS";
		private string GAME_HALF="GAME_HALF";
		/// <summary>
		/// The per-player keys below have the side letter prepended by setSide.
		/// </summary>
		private string _USER_NAME="_USER_NAME";
		private string _USER_LOGO="_USER_LOGO";
		private string _USER_LEAGUE="_USER_LEAGUE";
		private string _USER_ID="_USER_ID";
		private string _USER_BLOCK_ATTEMPTED="_USER_BLOCK_ATTEMPTED";
		private string _USER_BLOCK_COMPLETED="_USER_BLOCK_COMPLETED";
		private string _USER_BLOCK_ACCURACY="_USER_BLOCK_ACCURACY";
		private string _USER_SHOTS="_USER_SHOTS";
		private string _USER_GOALS="_USER_GOALS";
		private string _USER_GOAL_ACCURACY="_USER_GOAL_ACCURACY";

		public string userName;
		public string league;
		public string logo;
		public long accountId;
		public int turns;
		public int half;
		public int blocksAttempted;
		public int blocksCompleted;
		public float blockAccuracy;
		public int shots;
		public int goals;
		public float goalAccuracy;

		public Sides teamSide;
		public GameController gameController;

		public UILabel UITeamScore;
		public UILabel UIGameTurns;
		public UILabel UIGameHalf;
		/// <summary>
		/// Read from the PLAYS_PER_PERIOD preference in ResetValues, defaulting to 5.
		/// </summary>
		private int playsPerPeriod;
	
	void Awake ()
	{
	
	}

	void Start ()
	{
		// If setSide has already run, this reset uses the prefixed keys; otherwise it uses the
		// bare keys. In both cases it leaves the score label alone.
		ResetValues(false);
	}

	public Sides getSide()
	{
		return teamSide;
	}

	public void setSide(Sides in_teamSide, bool setupUI)
	{
		teamSide = in_teamSide;
		string sideKey = string.Empty;
		if(teamSide == Sides.LEFT_SIDE)
		{
			sideKey="L";
		}
		else if(teamSide == Sides.RIGHT_SIDE)
		{
			sideKey="R";
		}
		else
		{
			sideKey="NULL";
		}
		// The prefix is prepended to the current value on every call, so calling setSide twice
		// stacks prefixes; for example "L" then "R" gives "RL_USER_NAME".
		_USER_NAME=sideKey+_USER_NAME;
		_USER_LOGO=sideKey+_USER_LOGO;
		_USER_LEAGUE=sideKey+_USER_LEAGUE;
		_USER_ID=sideKey+_USER_ID;
		_USER_BLOCK_ATTEMPTED=sideKey+_USER_BLOCK_ATTEMPTED;
		_USER_BLOCK_COMPLETED=sideKey+_USER_BLOCK_COMPLETED;
		_USER_BLOCK_ACCURACY=sideKey+_USER_BLOCK_ACCURACY;
		_USER_SHOTS=sideKey+_USER_SHOTS;
		_USER_GOALS=sideKey+_USER_GOALS;
		_USER_GOAL_ACCURACY=sideKey+_USER_GOAL_ACCURACY;
		ResetValues(setupUI);
	}

	public void IncrementGameTurns()
	{
		// The count is read back from PlayerPrefs first, so increments made by the other Team are
		// included.
		turns = GetGameTurns();
		turns++;
		PlayerPrefs.SetInt(GAME_TURNS, turns);

		half = PlayerPrefs.GetInt(GAME_HALF);

		// turns counts kicks from both sides, so it is halved and rounded up for display. For
		// example, turns 3 gives ceil(1.5) = 2, shown as "02 / 05" when playsPerPeriod is 5.
		UIGameTurns.text = "Penalty Kicks   " + Mathf.CeilToInt(turns / 2.0f).ToString("00") + " / " + playsPerPeriod.ToString("00");

		// With playsPerPeriod 5, the stats screen is flagged at turns 10, 20 and so on. A
		// playsPerPeriod of 0 makes this modulo throw DivideByZeroException.
		int shotGroup = turns % (playsPerPeriod * 2);
		if(shotGroup == 0)
		{
			gameController.showStatsScreen = true;
		}
	}

	/// <summary>
	/// Refreshes the cached turns field from the shared preference before returning it.
	/// </summary>
	public int GetGameTurns()
	{
		turns = PlayerPrefs.GetInt(GAME_TURNS);
		return turns;
	}

	public void IncrementGameHalf()
	{
		half = PlayerPrefs.GetInt(GAME_HALF);
		half ++;
		PlayerPrefs.SetInt(GAME_HALF, half);
	}

	public int GetGameHalf()
	{
		half = PlayerPrefs.GetInt(GAME_HALF);
		return half;
	}

	public string GetUserName()
	{
		return userName;
	}

	public string GetMascot()
	{
		return logo;
	}

	public long GetAccountId()
	{
		return accountId;
	}

	public void IncrementBlockAttempts()
	{
		// Counters are read from PlayerPrefs before incrementing, but the Get methods return the
		// cached fields.
		blocksAttempted = PlayerPrefs.GetInt(_USER_BLOCK_ATTEMPTED);
		blocksAttempted++;
		PlayerPrefs.SetInt(_USER_BLOCK_ATTEMPTED, blocksAttempted);
		CalculateBlockAccuracy();
	}

	public int GetBlockAttempts()
	{
		return blocksAttempted;
	}

	public void IncrementBlockCompleted()
	{
		blocksCompleted = PlayerPrefs.GetInt(_USER_BLOCK_COMPLETED);
		blocksCompleted++;
		PlayerPrefs.SetInt(_USER_BLOCK_COMPLETED, blocksCompleted);
		CalculateBlockAccuracy();
	}

	public int GetBlocksCompleted()
	{
		return blocksCompleted;
	}

	public void IncrementShots()
	{
		shots = PlayerPrefs.GetInt(_USER_SHOTS);
		shots++;
		PlayerPrefs.SetInt(_USER_SHOTS, shots);
		CalculateGoalAccuracy();
	}

	public int GetShots()
	{
		return shots;
	}

	public void IncrementGoals()
	{
		goals = PlayerPrefs.GetInt(_USER_GOALS);
		goals++;
		PlayerPrefs.SetInt(_USER_GOALS, goals);
		// The score label shows the goal count, so goals equal this side's score.
		UITeamScore.text = goals.ToString();
		CalculateGoalAccuracy();
	}

	public int GetGoals()
	{
		return goals;
	}

	public void ResetGoals()
	{
		goals = 0;
		PlayerPrefs.SetInt(_USER_GOALS, goals);
		UITeamScore.text = goals.ToString();
		CalculateGoalAccuracy();
	}

	public float GetBlockAccuracy()
	{
		return blockAccuracy;
	}

	public float GetGoalAccuracy()
	{
		return goalAccuracy;
	}

	/// <summary>
	/// Resets the stored team values
	/// </summary>
	/// <param name="setupUI">whether the score label is updated too</param>
	private void ResetValues(bool setupUI)
	{
		turns = 0;
		PlayerPrefs.SetInt(GAME_TURNS, turns);

		half = 0;
		PlayerPrefs.SetInt(GAME_HALF, half);
		playsPerPeriod = PlayerPrefs.GetInt("PLAYS_PER_PERIOD", 5);

		userName = PlayerPrefs.GetString(_USER_NAME);

		logo = PlayerPrefs.GetString(_USER_LOGO);

		league = PlayerPrefs.GetString(_USER_LEAGUE);

		accountId = 0;
		// If the returned text is not a plain integer (for example "0L"), TryParse fails and
		// accountId stays 0.
		long.TryParse(FFUtility.GetGamePlayVar(_USER_ID, "0L"), out accountId);

		blocksAttempted = 0;
		PlayerPrefs.SetInt(_USER_BLOCK_ATTEMPTED, blocksAttempted);

		blocksCompleted = 0;
		PlayerPrefs.SetInt(_USER_BLOCK_COMPLETED, blocksCompleted);

		blockAccuracy = 0;
		PlayerPrefs.SetFloat(_USER_BLOCK_ACCURACY, blockAccuracy);

		shots = 0;
		PlayerPrefs.SetInt(_USER_SHOTS, shots);
		
		goals = 0;
		PlayerPrefs.SetInt(_USER_GOALS, goals);

		goalAccuracy = 0;
		PlayerPrefs.SetFloat(_USER_GOAL_ACCURACY, goalAccuracy);

		if(setupUI)
		{
			UITeamScore.text = goals.ToString();
		}
	}

	private void CalculateBlockAccuracy()
	{
		// The result is a percentage; for example, 3 of 4 blocks gives 75. With no attempts, float
		// division yields NaN when completed is 0 and Infinity when completed is above 0.
		blockAccuracy = (float)blocksCompleted / (float)blocksAttempted * 100;
		PlayerPrefs.SetFloat(_USER_BLOCK_ACCURACY, blockAccuracy);
	}

	private void CalculateGoalAccuracy()
	{
		// Same rule as block accuracy. A goal before any shot gives Infinity, and ResetGoals with
		// no shots gives NaN.
		goalAccuracy = (float)goals / (float)shots * 100;
		PlayerPrefs.SetFloat(_USER_GOAL_ACCURACY, goalAccuracy);
	}

	public string GetStatusString()
	{
		return string.Format("Player: {0}, Logo: {1}, blocksAttempted: {2}, blocksCompleted: {3}, shots: {4}, goals: {5}, Account: {6}, Side: {7}",
		                     userName, logo, blocksAttempted, blocksCompleted, shots, goals, accountId, teamSide);
	}
}
