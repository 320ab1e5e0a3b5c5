/*
 * Turns game outcomes into score submissions. The win, tie and loss handlers each have three
 * overloads. Two of them pick a fixed base score from the game type, send an outcome analytic, and
 * submit a "Submit_Score" analytic request whose increment is scaled by the stored Difficulty
 * preference. The tournament overload takes a ready-made score and creates a score record for the
 * player's or the opponent's account through ValtelorAPI.CreateScore. OnQuit uses the quit scores
 * and never attaches an account id.
 */
using Valtelor;
using UnityEngine;

public class ScoreHandler : MonoBehaviour
{
    /// <summary>
    /// Tag set on every analytic score request built by BuildScoreRequest.
    /// </summary>
    private const string SCORING_TAG = "Submit_Score";
    /// <summary>
    /// These are base points before difficulty scaling; the tournament overloads do not use them.
    /// </summary>
    private const int WIN_SINGLE_PLAYER = 7;
    private const int TIE_SINGLE_PLAYER = 4;
    private const int LOSS_SINGLE_PLAYER = 1;
    private const int QUIT_SINGLE_PLAYER = 1;
    private const int WIN_MULTIPLAYER = 9;
    private const int TIE_MULTIPLAYER = 5;
    private const int LOSS_MULTIPLAYER = 1;
    private const int QUIT_WIN_MULTIPLAYER = 3;
    private const int QUIT_LOSS_MULTIPLAYER = 2;
    /// <summary>
    /// Passed as the time taken on every tournament score, because those overloads receive no
    /// timing.
    /// </summary>
    private const int DEFAULT_TIME_TAKEN = 1;

    /// <summary>
    /// Only MULTIPLAYER scores 9 and reports Win_Game_User. Every other type, including CHALLENGE
    /// and TOURNAMENT, falls to the default branch and scores 7 with Win_Game_AI.
    /// </summary>
    private int CalculateWinScore(GameType type)
    {
        int score = 0;

        switch (type)
        {
            case GameType.MULTIPLAYER:
                ValtelorAPI.SendAnalytic("Win_Game_User");
                score = WIN_MULTIPLAYER;
                break;

            default:
                ValtelorAPI.SendAnalytic("Win_Game_AI");
                score = WIN_SINGLE_PLAYER;
                break;
        }

        return score;
    }

    public void OnWin(GameType type)
    {
        int score = CalculateWinScore(type);
        SendScoreRequest(score);
    }

    /// <summary>
    /// Same as the first overload, except that the request is credited to the given account instead
    /// of leaving AccountID unset.
    /// </summary>
    public void OnWin(GameType type, long accountId)
    {
        int score = CalculateWinScore(type);
        SendScoreRequest(score, accountId);
    }

    /// <summary>
    /// The score is used exactly as given, with no difficulty scaling. It goes to the logged-in
    /// account unless forOpponent is true, in which case it goes to settings.OpponentId.
    /// </summary>
    public void OnWin(GameType type, int score, FFTournamentSettings settings, bool forOpponent)
    {
        long accountId = MenuManager.Instance.LoginAccountId;
        if (forOpponent)
        {
            accountId = settings.OpponentId;
        }

        // The tournament, game, round and match ids fill the missionId, gameId, packId and levelId
        // slots of SendScoreRequest in that order.
        SendScoreRequest(score, DEFAULT_TIME_TAKEN, accountId, settings.TournamentId, settings.GameId, settings.RoundId, settings.MatchId);
    }

    private int CalculateTieScore(GameType type)
    {
        int score = 0;

        switch (type)
        {
            case GameType.MULTIPLAYER:
                ValtelorAPI.SendAnalytic("Tie_Game_User");
                score = TIE_MULTIPLAYER;
                break;

            default:
                ValtelorAPI.SendAnalytic("Tie_Game_AI");
                score = TIE_SINGLE_PLAYER;
                break;
        }

        return score;
    }

    public void OnTie(GameType type)
    {
        int score = CalculateTieScore(type);
        SendScoreRequest(score);
    }

    public void OnTie(GameType type, long accountId)
    {
        int score = CalculateTieScore(type);
        SendScoreRequest(score, accountId);
    }

    /// <summary>
    /// Same account choice and id mapping as the tournament OnWin.
    /// </summary>
    public void OnTie(GameType type, int score, FFTournamentSettings settings, bool forOpponent)
    {
        long accountId = MenuManager.Instance.LoginAccountId;
        if (forOpponent)
        {
            accountId = settings.OpponentId;
        }

        SendScoreRequest(score, DEFAULT_TIME_TAKEN, accountId, settings.TournamentId, settings.GameId, settings.RoundId, settings.MatchId);

    }

    private int CalculateLossScore(GameType type)
    {
        int score = 0;

        switch (type)
        {
            case GameType.MULTIPLAYER:
                ValtelorAPI.SendAnalytic("Lose_Game_User");
                score = LOSS_MULTIPLAYER;
                break;

            default:
                ValtelorAPI.SendAnalytic("Lose_Game_AI");
                score = LOSS_SINGLE_PLAYER;
                break;
        }

        return score;
    }

    public void OnLoss(GameType type)
    {
        int score = CalculateLossScore(type);
        SendScoreRequest(score);
    }

    public void OnLoss(GameType type, long accountId)
    {
        int score = CalculateLossScore(type);
        SendScoreRequest(score, accountId);
    }

    /// <summary>
    /// Same account choice and id mapping as the tournament OnWin.
    /// </summary>
    public void OnLoss(GameType type, int score, FFTournamentSettings settings, bool forOpponent)
    {
        long accountId = MenuManager.Instance.LoginAccountId;
        if (forOpponent)
        {
            accountId = settings.OpponentId;
        }

        SendScoreRequest(score, DEFAULT_TIME_TAKEN, accountId, settings.TournamentId, settings.GameId, settings.RoundId, settings.MatchId);

    }

    /// <summary>
    /// A multiplayer quit scores 3 when winning and 2 otherwise. Every other type scores 1 whatever
    /// the value of winning. Both branches send the same Incomplete_Game_Win analytic whether or
    /// not the player was winning.
    /// </summary>
    public void OnQuit(GameType type, bool winning)
    {

        int score = 0;

        switch (type)
        {
            case GameType.MULTIPLAYER:
                ValtelorAPI.SendAnalytic("Incomplete_Game_Win_User");
                score = QUIT_LOSS_MULTIPLAYER;
                if(winning)
                {
                    score = QUIT_WIN_MULTIPLAYER;

                }
                break;

            default:
                ValtelorAPI.SendAnalytic("Incomplete_Game_Win_AI");
                score = QUIT_SINGLE_PLAYER;
                break;
        }

        SendScoreRequest(score);
    }

    /// <summary>
    /// Difficulty defaults to 1 when unset, and values outside 0 to 3 leave the score unchanged.
    /// For example, a base of 7 becomes CeilToInt(10.5) = 11 at difficulty 1 and CeilToInt(17.5) =
    /// 18 at difficulty 3.
    /// </summary>
    private CustomeAnalyticRequest BuildScoreRequest(int score)
    {
        // Apply difficulty setting (0 to 3)
        int difficulty = PlayerPrefs.GetInt("Difficulty", 1);

        switch (difficulty)
        {
            case 0:
                // no bonus
                break;

            case 1:
                score = Mathf.CeilToInt(score * 1.5f);
                // 50% higher value
                break;

            case 2:
                score = Mathf.CeilToInt(score * 2.0f);
                // 100% higher value
                break;

            case 3:
                score = Mathf.CeilToInt(score * 2.5f);
                // 150% higher value
                break;

        }

        CustomeAnalyticRequest request = new CustomeAnalyticRequest();

        request.Tag = SCORING_TAG;
        request.AchievementIncrement = score;

        return request;
    }

    private void SendScoreRequest(int score)
    {
        // A zero or negative score sends nothing, so no analytic request carries an increment
        // below 1.
        if(score <= 0)
        {
            return;
        }

        CustomeAnalyticRequest request = BuildScoreRequest(score);

        ValtelorAPI.SendAnalytic(request);
    }

    private void SendScoreRequest(int score, long accountId)
    {
        if (score <= 0)
        {
            return;
        }

        CustomeAnalyticRequest request = BuildScoreRequest(score);

        // AccountID is set after the request is built, so the difficulty-scaled increment is
        // credited to this account.
        request.AccountID = accountId;

        ValtelorAPI.SendAnalytic(request);
    }

    /// <summary>
    /// Unlike the other two overloads, this one rejects only negative scores, so a score of 0 still
    /// creates a record.
    /// </summary>
    private void SendScoreRequest(int score, int timeTaken, long accountId, long missionId, long gameId, long packId, long levelId)
    {
        if (score < 0)
        {
            return;
        }

        // The app key comes from APIHandler's settings; the other arguments are passed through in
        // the same order they arrive.
        ValtelorAPI.CreateScore(APIHandler.Instance.AppSettings.AppKey, accountId, missionId, gameId, packId, levelId, score, timeTaken);
    }

    /// <summary>
    /// Only MULTIPLAYER is distinguished by the score calculations; the other three values all take
    /// the default branches.
    /// </summary>
    public enum GameType
    {
        SINGLE_PLAYER,
        CHALLENGE,
        MULTIPLAYER,
        TOURNAMENT
    }

}
