/*
 * Drives the tournament screens. Requests put their results into Tournaments, Rounds or
 * CurrentSettings and then fire Updated: null for success, or a message for any invalid answer,
 * failure or exception. Playing a match takes two steps. PlayMatch builds the match settings and
 * asks for an opponent, and the answer completes those settings, switches gameplay to tournament
 * mode and starts a tournament client. Win, loss and tie counts are kept per tournament and
 * account as comma-separated strings in PlayerPrefs, while the capitalized result methods only
 * send analytics.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

/// <summary>
/// The tournaments of the web API: the list (tournament/search), the rounds with their matches
/// (tournament/round/search) and, to play a match, the opponent
/// (tournament/substitute), which becomes CurrentSettings. It also keeps each account's won, lost
/// and tied matches per tournament in PlayerPrefs and reports results as analytics.
/// </summary>
public class TournamentSingleton : SingletonScript<TournamentSingleton>
{
	/// <summary>
	/// The order of matchIds gives the match numbers shown to the player.
	/// </summary>
	public class TournamentRound
	{
		public long roundId;
		public long missionId;
		public string title;
		public long startDate;
		public List<long> matchIds = new List<long>();
	}

	class TournamentList
	{
		public List<MissionResponse> missions = new List<MissionResponse>();
	}

	class RoundList
	{
		public List<TournamentRound> rounds = new List<TournamentRound>();
	}

	/// <summary>
	/// Raised when a list or match arrives, or with the reason a request failed.
	/// </summary>
	public event Action<string> Updated;

	public List<MissionResponse> Tournaments { get; private set; }
	public List<TournamentRound> Rounds { get; private set; }
	public BaseTournamentSettings CurrentSettings { get; set; }

	/// <summary>
	/// The latest requests are kept because the success handlers read the raw JSON from them, not
	/// from the event argument.
	/// </summary>
	private APIRequest tournamentsRequest;
	private APIRequest roundsRequest;
	/// <summary>
	/// Match settings waiting for the opponent answer. It is null when no PlayMatch is pending.
	/// </summary>
	private FFTournamentSettings pendingMatch;

	protected override void InternalInit()
	{
		Tournaments = new List<MissionResponse>();
		Rounds = new List<TournamentRound>();
		// Delegates run in the order they were added, so the list is replaced before Raise tells
		// listeners.
		ValtelorAPI.onFindTournamentsSuccess += r => Tournaments = JsonConvert.DeserializeObject<TournamentList>(tournamentsRequest.Response).missions;
		ValtelorAPI.onFindTournamentsSuccess += r => Raise(null);
		ValtelorAPI.onFindRoundsSuccess += r => Rounds = JsonConvert.DeserializeObject<RoundList>(roundsRequest.Response).rounds;
		ValtelorAPI.onFindRoundsSuccess += r => Raise(null);
		ValtelorAPI.onGetSubstitutePlayerSuccess += OnOpponentFound;
		// Invalid answers, failures and exceptions all reach listeners as a non-null message.
		ValtelorAPI.onFindTournamentsInvalid += r => Raise(r.getMessage());
		ValtelorAPI.onFindRoundsInvalid += r => Raise(r.getMessage());
		ValtelorAPI.onGetTournamentInvalid += r => Raise(r.getMessage());
		ValtelorAPI.onGetSubstitutePlayerInvalid += r => Raise(r.getMessage());
		ValtelorAPI.onFindTournamentsFailure += Raise;
		ValtelorAPI.onFindRoundsFailure += Raise;
		ValtelorAPI.onGetTournamentFailure += Raise;
		ValtelorAPI.onGetSubstitutePlayerFailure += Raise;
		ValtelorAPI.onFindTournamentsException += e => Raise(e.Message);
		ValtelorAPI.onFindRoundsException += e => Raise(e.Message);
		ValtelorAPI.onGetTournamentException += e => Raise(e.Message);
		ValtelorAPI.onGetSubstitutePlayerException += e => Raise(e.Message);
	}

	/// <summary>
	/// Listeners read null as success and any other text as an error to show.
	/// </summary>
	private void Raise(string error)
	{
		if (Updated != null)
		{
			Updated(error);
		}
	}

	#region Requests

	/// <summary>
	/// filter: UPCOMING, ACTIVE or PAST.
	/// </summary>
	public void FindTournaments(string filter)
	{
		tournamentsRequest = new FindTournamentsRequest(APIHandler.Instance.AppSettings.AppKey, filter);
		APIHandler.Instance.MakeAPIRequest(tournamentsRequest);
	}

	public void FindRounds()
	{
		roundsRequest = new FindRoundsRequest(APIHandler.Instance.AppSettings.AppKey);
		APIHandler.Instance.MakeAPIRequest(roundsRequest);
	}

	/// <summary>
	/// Asks for the opponent of the match; when it comes, the match's settings become
	/// CurrentSettings and a tournament client looks for that player on the network.
	/// </summary>
	public void PlayMatch(MissionResponse tournament, TournamentRound round, long matchId)
	{
		// The tournament's first game supplies GameId. When there is none, GameId is 0.
		GameResponse game = tournament.games != null && tournament.games.items.Count > 0 ? tournament.games.items[0] : null;
		pendingMatch = new FFTournamentSettings();
		pendingMatch.TournamentId = tournament.missionId;
		pendingMatch.GameId = game != null ? game.gameId : 0;
		pendingMatch.RoundId = round.roundId;
		pendingMatch.MatchId = matchId;
		pendingMatch.tournamentTitle = tournament.title;
		pendingMatch.roundTitle = round.title;
		// Match numbers count from 1 by position. matchIds [11, 12, 13] with matchId 12 gives
		// Match 2, and an id not in the list gives Match 0.
		pendingMatch.matchTitle = "Match " + (round.matchIds.IndexOf(matchId) + 1);
		// startDate is milliseconds since the Unix epoch and is kept as UTC.
		pendingMatch.MatchStart = DateTimeOffset.FromUnixTimeMilliseconds(round.startDate).UtcDateTime;
		pendingMatch.PlaysPerQuarter = FFUtility.GetGamePlayVar("PLAYS_PER_PERIOD", 5);
		pendingMatch.PlayCalls = FFUtility.GetGamePlayVar("PLAY_CALL", "Offense");
		GetSubstitutePlayerRequest request = new GetSubstitutePlayerRequest();
		request.TournamentId = pendingMatch.TournamentId;
		request.RoundId = pendingMatch.RoundId;
		request.MatchId = pendingMatch.MatchId;
		request.GameId = pendingMatch.GameId;
		APIHandler.Instance.MakeAPIRequest(request);
	}

	private void OnOpponentFound(WrappedValtelorResponse<AccountShortResponse> response)
	{
		// This is also reached when an answer arrives with no pending match, such as a second
		// answer after the first was used.
		if (pendingMatch.IsNull() || response.item.IsNull())
		{
			Raise("No opponent for this match");
			return;
		}
		pendingMatch.OpponentId = response.item.accountId;
		pendingMatch.OpponentName = response.item.display;
		// Set before the client is built, because the opponent name and FFTournamentClient both
		// read CurrentSettings.
		CurrentSettings = pendingMatch;
		// Cleared so a later answer cannot reuse these settings.
		pendingMatch = null;
		SceneLoader.SetGamePlayToTournament();
		FFUtility.SetGamePlayStringVar("R_USER_NAME", ((FFTournamentSettings)CurrentSettings).OpponentName);
		SingletonScript<FFPFController>.Instance.client = new FFTournamentClient(CurrentSettings);
		SingletonScript<FFPFController>.Instance.client.init();
		Raise(null);
	}

	#endregion

	#region Results

	/// <summary>
	/// Matches won, lost and tied by an account (the player's when accountId is 0) in a tournament.
	/// </summary>
	public int[] GetRecord(long tournamentId, long accountId)
	{
		// A missing key reads as 0,0,0. The three numbers are won, lost and tied.
		string[] parts = PlayerPrefs.GetString(RecordKey(tournamentId, accountId), "0,0,0").Split(',');
		return new int[] { int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]) };
	}

	private string RecordKey(long tournamentId, long accountId)
	{
		// Account 0 means the current profile's account, and with no profile the key keeps 0. For
		// example, tournament 7 and account 42 give TOURNAMENT_RECORD_7_42.
		if (accountId == 0 && MenuManager.Instance.profiles.currentProfile.IsNotNull())
		{
			accountId = MenuManager.Instance.profiles.currentProfile.accountId;
		}
		return string.Format("TOURNAMENT_RECORD_{0}_{1}", tournamentId, accountId);
	}

	private void Record(long tournamentId, long accountId, int column)
	{
		int[] record = GetRecord(tournamentId, accountId);
		// Column 0 counts wins, 1 losses and 2 ties, so a stored 2,1,0 plus a loss becomes 2,2,0.
		record[column]++;
		PlayerPrefs.SetString(RecordKey(tournamentId, accountId), string.Join(",", record));
	}

	/// <summary>
	/// These record overloads only update the stored counts and send no analytic.
	/// </summary>
	public void wonTournamentMatch(long tournamentId)
	{
		Record(tournamentId, 0, 0);
	}

	public void wonTournamentMatch(long tournamentId, long accountId)
	{
		Record(tournamentId, accountId, 0);
	}

	public void lostTournamentMatch(long tournamentId)
	{
		Record(tournamentId, 0, 1);
	}

	public void lostTournamentMatch(long tournamentId, long accountId)
	{
		Record(tournamentId, accountId, 1);
	}

	public void tieTournamentMatch(long tournamentId)
	{
		Record(tournamentId, 0, 2);
	}

	public void tieTournamentMatch(long tournamentId, long accountId)
	{
		Record(tournamentId, accountId, 2);
	}

	/// <summary>
	/// The capitalized result methods only send the analytic and leave the stored record unchanged.
	/// </summary>
	public void TournamentMatchWon(long tournamentId)
	{
		Report("WON", tournamentId, 0);
	}

	public void TournamentMatchWon(long tournamentId, long accountId)
	{
		Report("WON", tournamentId, accountId);
	}

	public void TournamentMatchLost(long tournamentId)
	{
		Report("LOST", tournamentId, 0);
	}

	public void TournamentMatchLost(long tournamentId, long accountId)
	{
		Report("LOST", tournamentId, accountId);
	}

	public void TournamentMatchTie(long tournamentId)
	{
		Report("TIE", tournamentId, 0);
	}

	public void TournamentMatchTie(long tournamentId, long accountId)
	{
		Report("TIE", tournamentId, accountId);
	}

	/// <summary>
	/// Analytic TOURNAMENT_MATCH_&lt;result&gt; about the tournament; _OPPONENT when it is the
	/// opponent's result.
	/// </summary>
	private void Report(string result, long tournamentId, long accountId)
	{
		// The tournament id goes as the custom id. For example, a loss reported for account 42
		// sends TOURNAMENT_MATCH_LOST_OPPONENT.
		ValtelorAPI.SendAnalytic("TOURNAMENT_MATCH_" + result + (accountId != 0 ? "_OPPONENT" : ""), tournamentId);
	}

	/// <summary>
	/// Leaving a match loses it and takes the device off the network.
	/// </summary>
	public void quitTournament(BaseTournamentSettings settings)
	{
		// Records a loss for the player's own account only, and sends no analytic here.
		lostTournamentMatch(settings.TournamentId);
		SingletonScript<FFPFController>.Instance.deactivateNetwork();
	}

	public void TournamantMatchQuit(long matchId)
	{
		// Unlike the other results, the custom id here is the match id.
		ValtelorAPI.SendAnalytic("TOURNAMENT_MATCH_QUIT", matchId);
	}

	#endregion
}
