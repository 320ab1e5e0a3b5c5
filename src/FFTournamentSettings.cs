/*
 * Extends the base tournament settings with opponent, play-count, play-call, difficulty and
 * match-start properties plus tournament, round and match titles.
 */
using System;

public class FFTournamentSettings : BaseTournamentSettings
{
	public string OpponentName { get; set; }
	public string OpponentType { get; set; }
	public int PlaysPerQuarter { get; set; }
	public string PlayCalls { get; set; }
	public int Difficulty { get; set;}
	public DateTime MatchStart { get; set; }
	public string tournamentTitle;
	public string roundTitle;
	public string matchTitle;
}
