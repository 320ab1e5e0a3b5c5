/*
 * Static front for the web API. Most calls hand a caller-built request straight to APIHandler, and
 * a few build the request themselves from plain arguments. Redeeming tickets and sending
 * tournament scores also attach Report, which turns the request's completion, error and failure
 * callbacks into four outcomes (success, invalid, failure, exception) and routes them to static
 * handler fields. The remaining static fields are those four outcomes for other calls, with Post
 * methods that raise each one only when it is set.
 */
using System;
using System.Collections.Generic;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

namespace Valtelor
{
	/// <summary>
	/// The calls of the web API. Each sends its request through APIHandler; the callers' own
	/// handlers on the request see the outcome. Requests that report through static events
	/// (scores, missions, configs, tickets) raise them here.
	/// </summary>
	public static class ValtelorAPI
	{
		/// <summary>
		/// Passed to failure handlers when the request reports OnRequestFailed, since there is no
		/// server text then.
		/// </summary>
		const string NOT_CONNECTED = "Not connected to the internet";

		#region Account, profile and friends

		/// <summary>
		/// These forwarders send the request exactly as given, with whatever fields and handlers
		/// the caller set.
		/// </summary>
		public static void Login(LoginRequestEncoded request) { Send(request); }
		public static void LoginWFacebook(LoginWFacebookRequest request) { Send(request); }
		public static void GetFBToken(GetFBTokenRequest request) { Send(request); }
		public static void Signup(SignupFullNameRequestEncoded request) { Send(request); }
		public static void RegisterNotificationToken(RegisterNotificationTokenRequest request) { Send(request); }
		public static void RegisterApnsToken(RegisterApnsTokenRequest request) { Send(request); }
		public static void GetUserProfile(ProfileRequest request) { Send(request); }
		public static void ProfileEdit(ProfileEditRequest request) { Send(request); }
		public static void PublishMediaImage(PublishMediaImageRequest request) { Send(request); }
		public static void SearchUsers(SearchUsersRequest request) { Send(request); }
		public static void ConnectionGet(ConnectionGetRequest request) { Send(request); }
		public static void ConnectionAdd(ConnectionAddRequest request) { Send(request); }
		public static void RequestFriend(RequestFriendRequest request) { Send(request); }
		public static void AcceptFriend(AcceptFriendRequest request) { Send(request); }
		public static void RejectFriend(RejectFriendRequest request) { Send(request); }
		public static void RemoveFriend(RemoveFriendRequest request) { Send(request); }
		public static void GroupAdd(GroupAddRequest request) { Send(request); }
		public static void GetGroupsList(GetGroupsRequest request) { Send(request); }
		public static void BlockAccount(BlockAccountRequest request) { Send(request); }
		public static void FlagObject(FlagObjectRequest request) { Send(request); }
		public static void DeleteFlag(DeleteFlagRequest request) { Send(request); }

		#endregion

		#region Levels, leaderboards, missions

		public static void FindLevels(FindLevelRequest request) { Send(request); }
		public static void LeaderboardUpdate(LeaderboardRequest request) { Send(request); }

		/// <summary>
		/// Builds the status request from the id and status, and attaches no handlers of its own.
		/// </summary>
		public static void UpdateMissionInvite(int missionId, MissionInviteStatus status)
		{
			Send(new MissionStatusRequest() { MissionId = missionId, Status = status });
		}

		#endregion

		#region Tickets

		/// <summary>
		/// A redeem (REDEEMED) also reports through the TicketAPI events.
		/// </summary>
		public static void UpdateTickets(TicketUpdateRequest request)
		{
			// Only a REDEEMED action gets the TicketAPI routing. Other ticket actions are sent as
			// they come.
			if (request.ActionType == TicketActionType.REDEEMED)
			{
				// Handlers are attached before Send, so they are in place however soon the answer
				// comes. A redeem answer is read as a ProfileResponse.
				Report<ProfileResponse>(request, r => Raise(TicketAPI.onRedeemTicketSuccess, r), r => Raise(TicketAPI.onRedeemTicketInvalid, r),
					e => Raise(TicketAPI.onRedeemTicketFailure, e), x => Raise(TicketAPI.onRedeemTicketException, x));
			}
			Send(request);
		}

		/// <summary>
		/// These are plain delegate fields, not events: += adds a listener, while = replaces all
		/// listeners already there.
		/// </summary>
		public static class TicketAPI
		{
			public static Action<ProfileResponse> onRedeemTicketSuccess;
			public static Action<ValtelorResponse> onRedeemTicketInvalid;
			public static Action<string> onRedeemTicketFailure;
			public static Action<Exception> onRedeemTicketException;
		}

		#endregion

		#region Scores

		public static void CreateScore(string appKey, long accountId, long missionId, long gameId, long packId, long levelId, int score, int timeTaken)
		{
			// The account id is set after construction through AccountID, because the constructor
			// takes none.
			Send(new CreateScoreRequest(appKey, missionId, gameId, packId, levelId, score, timeTaken) { AccountID = accountId });
		}

		/// <summary>
		/// Tournament score outcomes, raised by the Report that SendTournamentScore attaches to
		/// each request.
		/// </summary>
		public static Action<ValtelorResponse> onSendTournamentScoreSuccess;
		public static Action<ValtelorResponse> onSendTournamentScoreInvalid;
		public static Action<string> onSendTournamentScoreFailure;
		public static Action<Exception> onSendTournamentScoreException;

		/// <summary>
		/// One score per player of the match: the tournament is the mission, the round the pack and
		/// the match the level.
		/// </summary>
		public static void SendTournamentScore(FFTournamentSettings settings, ScoreResponse[] scores)
		{
			// Each score is its own request with its own Report, so the success handler fires once
			// per player: two scores give two calls. An empty array sends nothing and raises
			// nothing.
			foreach (ScoreResponse score in scores)
			{
				// Arguments follow CreateScore's order: TournamentId as mission, GameId as game,
				// RoundId as pack and MatchId as level.
				CreateScoreRequest request = new CreateScoreRequest(APIHandler.Instance.AppSettings.AppKey, settings.TournamentId, settings.GameId,
					settings.RoundId, settings.MatchId, score.points, score.timeTaken) { AccountID = score.accountId };
				Report<ValtelorResponse>(request, r => Raise(onSendTournamentScoreSuccess, r), r => Raise(onSendTournamentScoreInvalid, r),
					e => Raise(onSendTournamentScoreFailure, e), x => Raise(onSendTournamentScoreException, x));
				Send(request);
			}
		}

		#endregion

		#region Analytics

		/// <summary>
		/// Predefined tags go in an AnalyticRequest, and string tags in a CustomeAnalyticRequest.
		/// </summary>
		public static void SendAnalytic(AnalyticDefinedTags tag)
		{
			Send(new AnalyticRequest(tag));
		}

		/// <summary>
		/// SendAnalytic(tag, 5L) binds here as a custom id, because long matches exactly. Only a
		/// long? value or null reaches the clientTime overload below.
		/// </summary>
		public static void SendAnalytic(AnalyticDefinedTags tag, long customId)
		{
			Send(new AnalyticRequest(tag) { CustomID = customId });
		}

		public static void SendAnalytic(AnalyticDefinedTags tag, long? clientTime)
		{
			// A null client time is sent as 0.
			Send(new AnalyticRequest(tag) { ClientTime = clientTime ?? 0 });
		}

		public static void SendAnalytic(string tag)
		{
			Send(new CustomeAnalyticRequest(tag));
		}

		public static void SendAnalytic(string tag, long customId)
		{
			// TournamentSingleton calls this form with a tournament or match id.
			Send(new CustomeAnalyticRequest(tag) { CustomID = customId });
		}

		public static void SendAnalytic(string tag, long customId, long? clientTime)
		{
			Send(new CustomeAnalyticRequest(tag) { CustomID = customId, ClientTime = clientTime ?? 0 });
		}

		/// <summary>
		/// SendAnalytic("X", null) binds here, because this is the only two-argument string
		/// overload that takes null.
		/// </summary>
		public static void SendAnalytic(string tag, string message)
		{
			Send(new CustomeAnalyticRequest(tag) { ErrorMessage = message });
		}

		public static void SendAnalytic(CustomeAnalyticRequest request)
		{
			Send(request);
		}

		#endregion

		#region Events posted by the request classes

		/// <summary>
		/// Each group of four follows Report's outcomes: typed success, invalid answer, failure
		/// text and thrown exception. The Post methods give request classes a null-checked way to
		/// raise them.
		/// </summary>
		public static Action<MissionResponse[]> onGetBrandsAppConfigSuccess;
		public static Action<ValtelorResponse> onGetBrandsAppConfigInvalid;
		public static Action<string> onGetBrandsAppConfigFailure;
		public static Action<Exception> onGetBrandsAppConfigException;
		public static void PostOnGetBrandsAppConfigSuccess(MissionResponse[] r) { Raise(onGetBrandsAppConfigSuccess, r); }
		public static void PostOnGetBrandsAppConfigInvalid(ValtelorResponse r) { Raise(onGetBrandsAppConfigInvalid, r); }
		public static void PostOnGetBrandsAppConfigFailure(string r) { Raise(onGetBrandsAppConfigFailure, r); }
		public static void PostOnGetBrandsAppConfigException(Exception r) { Raise(onGetBrandsAppConfigException, r); }

		public static Action<ApplicationConfigurationResponse> onGetDefaultAppConfigSuccess;
		public static Action<ValtelorResponse> onGetDefaultAppConfigInvalid;
		public static Action<string> onGetDefaultAppConfigFailure;
		public static Action<Exception> onGetDefaultAppConfigException;
		public static void PostOnGetDefaultAppConfigSuccess(ApplicationConfigurationResponse r) { Raise(onGetDefaultAppConfigSuccess, r); }
		public static void PostOnGetDefaultAppConfigInvalid(ValtelorResponse r) { Raise(onGetDefaultAppConfigInvalid, r); }
		public static void PostOnGetDefaultAppConfigFailure(string r) { Raise(onGetDefaultAppConfigFailure, r); }
		public static void PostOnGetDefaultAppConfigException(Exception r) { Raise(onGetDefaultAppConfigException, r); }

		public static Action<MissionResponse> onCreateMissionInviteSuccess;
		public static Action<ValtelorResponse> onCreateMissionInviteInvalid;
		public static Action<string> onCreateMissionInviteFailure;
		public static Action<Exception> onCreateMissionInviteException;
		public static void PostOnCreateMissionInviteSuccess(MissionResponse r) { Raise(onCreateMissionInviteSuccess, r); }
		public static void PostOnCreateMissionInviteInvalid(ValtelorResponse r) { Raise(onCreateMissionInviteInvalid, r); }
		public static void PostOnCreateMissionInviteFailure(string r) { Raise(onCreateMissionInviteFailure, r); }
		public static void PostOnCreateMissionInviteException(Exception r) { Raise(onCreateMissionInviteException, r); }

		public static Action<ScoreResponse> onCreateScoreSuccess;
		public static Action<ValtelorResponse> onCreateScoreInvalid;
		public static Action<string> onCreateScoreFailure;
		public static Action<Exception> onCreateScoreException;
		public static void PostOnCreateScoreSuccess(ScoreResponse r) { Raise(onCreateScoreSuccess, r); }
		public static void PostOnCreateScoreInvalid(ValtelorResponse r) { Raise(onCreateScoreInvalid, r); }
		public static void PostOnCreateScoreFailure(string r) { Raise(onCreateScoreFailure, r); }
		public static void PostOnCreateScoreException(Exception r) { Raise(onCreateScoreException, r); }

		/// <summary>
		/// TournamentSingleton adds to the FindRounds, FindTournaments, GetSubstitutePlayer and
		/// GetTournament fields, so assigning any of them with = would drop its listeners.
		/// </summary>
		public static Action<RoundSearchResponse> onFindRoundsSuccess;
		public static Action<ValtelorResponse> onFindRoundsInvalid;
		public static Action<string> onFindRoundsFailure;
		public static Action<Exception> onFindRoundsException;
		public static void PostOnFindRoundsSuccess(RoundSearchResponse r) { Raise(onFindRoundsSuccess, r); }
		public static void PostOnFindRoundsInvalid(ValtelorResponse r) { Raise(onFindRoundsInvalid, r); }
		public static void PostOnFindRoundsFailure(string r) { Raise(onFindRoundsFailure, r); }
		public static void PostOnFindRoundsException(Exception r) { Raise(onFindRoundsException, r); }

		public static Action<MissionSearchResponse> onFindTournamentsSuccess;
		public static Action<ValtelorResponse> onFindTournamentsInvalid;
		public static Action<string> onFindTournamentsFailure;
		public static Action<Exception> onFindTournamentsException;
		public static void PostOnFindTournamentsSuccess(MissionSearchResponse r) { Raise(onFindTournamentsSuccess, r); }
		public static void PostOnFindTournamentsInvalid(ValtelorResponse r) { Raise(onFindTournamentsInvalid, r); }
		public static void PostOnFindTournamentsFailure(string r) { Raise(onFindTournamentsFailure, r); }
		public static void PostOnFindTournamentsException(Exception r) { Raise(onFindTournamentsException, r); }

		public static Action<MissionResponse> onGetMissionSuccess;
		public static Action<ValtelorResponse> onGetMissionInvalid;
		public static Action<string> onGetMissionFailure;
		public static Action<Exception> onGetMissionException;
		public static void PostOnGetMissionSuccess(MissionResponse r) { Raise(onGetMissionSuccess, r); }
		public static void PostOnGetMissionInvalid(ValtelorResponse r) { Raise(onGetMissionInvalid, r); }
		public static void PostOnGetMissionFailure(string r) { Raise(onGetMissionFailure, r); }
		public static void PostOnGetMissionException(Exception r) { Raise(onGetMissionException, r); }

		public static Action<MissionResponse> onGetMissionInviteSuccess;
		public static Action<ValtelorResponse> onGetMissionInviteInvalid;
		public static Action<string> onGetMissionInviteFailure;
		public static Action<Exception> onGetMissionInviteException;
		public static void PostOnGetMissionInviteSuccess(MissionResponse r) { Raise(onGetMissionInviteSuccess, r); }
		public static void PostOnGetMissionInviteInvalid(ValtelorResponse r) { Raise(onGetMissionInviteInvalid, r); }
		public static void PostOnGetMissionInviteFailure(string r) { Raise(onGetMissionInviteFailure, r); }
		public static void PostOnGetMissionInviteException(Exception r) { Raise(onGetMissionInviteException, r); }

		public static Action<ScoreResponse> onGetScoreSuccess;
		public static Action<ValtelorResponse> onGetScoreInvalid;
		public static Action<string> onGetScoreFailure;
		public static Action<Exception> onGetScoreException;
		public static void PostOnGetScoreSuccess(ScoreResponse r) { Raise(onGetScoreSuccess, r); }
		public static void PostOnGetScoreInvalid(ValtelorResponse r) { Raise(onGetScoreInvalid, r); }
		public static void PostOnGetScoreFailure(string r) { Raise(onGetScoreFailure, r); }
		public static void PostOnGetScoreException(Exception r) { Raise(onGetScoreException, r); }

		/// <summary>
		/// Success carries the opponent wrapped, and TournamentSingleton reads it from item.
		/// </summary>
		public static Action<WrappedValtelorResponse<AccountShortResponse>> onGetSubstitutePlayerSuccess;
		public static Action<ValtelorResponse> onGetSubstitutePlayerInvalid;
		public static Action<string> onGetSubstitutePlayerFailure;
		public static Action<Exception> onGetSubstitutePlayerException;
		public static void PostOnGetSubstitutePlayerSuccess(WrappedValtelorResponse<AccountShortResponse> r) { Raise(onGetSubstitutePlayerSuccess, r); }
		public static void PostOnGetSubstitutePlayerInvalid(ValtelorResponse r) { Raise(onGetSubstitutePlayerInvalid, r); }
		public static void PostOnGetSubstitutePlayerFailure(string r) { Raise(onGetSubstitutePlayerFailure, r); }
		public static void PostOnGetSubstitutePlayerException(Exception r) { Raise(onGetSubstitutePlayerException, r); }

		public static Action<MissionResponse> onGetTournamentSuccess;
		public static Action<ValtelorResponse> onGetTournamentInvalid;
		public static Action<string> onGetTournamentFailure;
		public static Action<Exception> onGetTournamentException;
		public static void PostOnGetTournamentSuccess(MissionResponse r) { Raise(onGetTournamentSuccess, r); }
		public static void PostOnGetTournamentInvalid(ValtelorResponse r) { Raise(onGetTournamentInvalid, r); }
		public static void PostOnGetTournamentFailure(string r) { Raise(onGetTournamentFailure, r); }
		public static void PostOnGetTournamentException(Exception r) { Raise(onGetTournamentException, r); }

		public static Action<List<MissionResponse>> onMissionFindSuccess;
		public static Action<ValtelorResponse> onMissionFindInvalid;
		public static Action<string> onMissionFindFailure;
		public static Action<Exception> onMissionFindException;
		public static void PostOnMissionFindSuccess(List<MissionResponse> r) { Raise(onMissionFindSuccess, r); }
		public static void PostOnMissionFindInvalid(ValtelorResponse r) { Raise(onMissionFindInvalid, r); }
		public static void PostOnMissionFindFailure(string r) { Raise(onMissionFindFailure, r); }
		public static void PostOnMissionFindException(Exception r) { Raise(onMissionFindException, r); }

		#endregion

		static void Send(APIRequest request)
		{
			APIHandler.Instance.MakeAPIRequest(request);
		}

		/// <summary>
		/// handler is a parameter copy, so the null check and the call use the same delegate even
		/// if the field changes in between.
		/// </summary>
		static void Raise<T>(Action<T> handler, T value)
		{
			if (handler != null)
			{
				handler(value);
			}
		}

		/// <summary>
		/// Reads the answer as T and reports it: valid, invalid (valid:false), failure (an error
		/// status or no connection) or exception (an answer that does not read as T).
		/// </summary>
		static void Report<T>(APIRequest request, Action<T> success, Action<ValtelorResponse> invalid, Action<string> failure, Action<Exception> exception) where T : ValtelorResponse
		{
			// Added with +=, so handlers the caller already put on the request still run too.
			request.OnRequestCompletion += (APIRequest r) => {
				T response = r.GetResponse<T>();
				// An answer that does not read as T becomes a format-mismatch exception carrying
				// the raw text and the expected type.
				if (response == null)
					exception(new ValtelorJsonFormatMismatchException(r.Response, typeof(T)));
				else if (response.valid)
					success(response);
				else
					invalid(response);
			};
			// On an error status, the raw response text becomes the failure message.
			request.OnRequestError += (APIRequest r) => failure(r.Response);
			// There is no response here, so the fixed not-connected message is used.
			request.OnRequestFailed += (APIRequest r) => failure(NOT_CONNECTED);
		}
	}
}
