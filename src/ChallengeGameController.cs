/*
 * Runs a timed shooting challenge. Level data sets the time limit, whether misses are allowed, the
 * goals required, whether accuracy tokens are allowed and a bonus time, and the level difficulty
 * sets the goal collider's width. An alert states the goal and starts the timer, and play begins
 * from one of twelve randomly chosen pass positions with the right side made active. When the
 * timer expires, or the player quits from the pause menu, the goal count is checked, a mission
 * score is reported on success, and a retry dialog is shown. Time-bonus purchase dialogs pause the
 * timer, and the dismiss, cancel, buy and purchase-failure handlers here resume it.
 */
using UnityEngine;
using System;
using Valtelor; 

public class ChallengeGameController:GameController {
	public new enum Difficulty { EASY, MEDIUM, HARD, VERY_HARD } // nested: hides the inherited int field here
    private const string CHALLENGE_POINTS_TAG = "submit_challenge";
    private const string CHALLENGE_WON_TAG = "challenge_won";

	private const Difficulty DEFAULT_DIFFICULTY = Difficulty.EASY;
	private const int DEFAULT_TIMER = 60;
	private const bool DEFAULT_MISS = false;
	private const int DEFAULT_MIN_SHOTS = 0;
	private const bool DEFAULT_ALLOW_ACC_TOKENS = true;
	private const double DEFAULT_TIME_BONUS = 0.0;
	
	public bool challengerCanMiss;
	public int numberOfShotsRequired;
	public double timeBonus;
	public UITimer challengeTimer;
	public int timeAlotted = DEFAULT_TIMER;
	public double timePenaltyRed = 5.0;
	public double timePenaltyYellow = 3.0;
	public int challengeTestCase;
	public BoxCollider goalCollider;

	
	public override void Start ()
	{
		SetupIAPCallbacks ();
		
		// Level data is parsed before base.Start, so the timer, rules and goal width are already
		// set when the base controller starts.
		InitializeFromGameLevelData ();
		base.Start ();
        messageListener.AddMessageAction("OnClickRetryChallenge", OnClickRetryChallenge);
		
		playsInQuarter = 1;
		ruleController.gameModes = GameModes.Challenge;
		
		StartChallenge ();
	}

    void OnClickRetryChallenge(MessageParams mp)
    {
        StartChallenge();
    }
	
	protected override void pauseMenuQuitButtonAction()
	{
		base.pauseMenuQuitButtonAction();
		EndChallenge();
	}

    protected override void quitMenuYesButtonAction()
    {
        int missionId = MenuManager.Instance.MissionId;
        // Only a mission with a non-zero id that has not been completed gets its invite status set
        // back to ACCEPTED before quitting.
        if (missionId != 0 && !SingletonScript<ValtelorChallengeSingleton>.Instance.ChallengeIsCompleted) {
            ValtelorAPI.UpdateMissionInvite(missionId, MissionInviteStatus.ACCEPTED);
        }
        base.quitMenuYesButtonAction();
    }

    protected override void onCheatButtonAction() {
		challengeTimer.PauseTimer(true);
		ShowUseTicketsDialog("Would you like to spend " + MenuManager.Instance.AppSettings.PerHintTicketCost + " coins on an timer bonus?");
    }
	
	protected override void onNotEnoughTicketsStandardAction ()
	{
		ShowBuyTicketsDialog("You do not have enough coins to purchase an timer bonus. Would you like to purchase more coins now?\n\nCoins: " + MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable);
	}
	
	protected override void OnDismissCantCheatDialog (MessageParams mp)
	{
		base.OnDismissCantCheatDialog (mp);
		challengeTimer.PauseTimer(false);
	}
	
	protected override void OnCancelBuyAccuracyBonusClicked (MessageParams mp)
	{
		base.OnCancelBuyAccuracyBonusClicked (mp);
		challengeTimer.PauseTimer(false);
	}
	
	protected override void OnCancelBuyTicketsClicked (MessageParams mp)
	{
		base.OnCancelBuyTicketsClicked (mp);
		challengeTimer.PauseTimer(false);
	}

    protected override void OnBuyAccuracyBonusClicked(MessageParams mp)
    {
        ValtelorAPI.SendAnalytic("Buy_Time");
        challengeTimer.PauseTimer(false);
		// Resumes the timer and adds ten seconds; the message shown states the same amount, so the
		// two change together.
		challengeTimer.AddTime(10.0,true);
		SetMessage("Time Bonus: +10 sec.", 2);
    }

	protected override void UseTicketsForAccuracyToken(MessageParams msg)
    {
        hintExtension.SendUsedHint("fs_time_bonus");
    }

	protected override void BuyTicketsForAccuracyToken (MessageParams msg)
	{
		hintExtension.HackQuickPurchase(true, "fs_time_bonus");
	}

    private void StartChallenge () 
    {
        string plural = string.Empty;
        if (numberOfShotsRequired != 1) {
            plural = "s";
        }
        
        string missConstraint = string.Empty;
        if (!challengerCanMiss) {
            missConstraint = ", without missing";
        }
        
        string timeRestraint = string.Empty;
        if (timeAlotted > 0) {
            timeRestraint = " in " + timeAlotted + " seconds";
        }
        
        // Example: 3 shots required, misses not allowed and 30 seconds gives "Complete 3 shots,
        // without missing in 30 seconds!", while 1 shot, misses allowed and no timer gives
        // "Complete 1 shot!". StartTimer is passed as the alert's callback, so the clock does not
        // start here.
        DialogManager.Instance.ShowAlert(string.Format("Complete {0} shot{3}{1}{2}!", numberOfShotsRequired, missConstraint, timeRestraint, plural), StartTimer);
        SetMessage("Start the challenge!!!", 3);
        // Goals are reset on every start, retries included, because EndChallenge compares the
        // active team's goal count with the requirement.
        activeTeam.ResetGoals();
        Invoke("PrepareShotPlacement", 0);
    }

    /// <summary>
    /// The challenger takes every shot: when a shot is over the turn comes back to the left side
    /// instead of going to the other team, who has no shooter here.
    /// </summary>
    public override void switchTeam(Vector3 strikerPosition, bool showOptions)
    {
        activeTeam = rightSide_Team;
        base.switchTeam(strikerPosition, showOptions);
    }

    private void ResetShotPlacement()
    {
        Invoke("PrepareShotPlacement", 0);
    }

	private void PrepareShotPlacement ()
	{
		// Random.Range(0, 120000) returns 0..119999, so the remainder is 0..11 and the choice is
		// 1..12, naming L_Pass_Inner_1 to L_Pass_Inner_12. If no object has that name, the
		// position falls back to the world origin.
		int randomChoice = (UnityEngine.Random.Range(0, 120000) % 12) + 1;
		string snapPos="L_Pass_Inner_"+randomChoice;
		GameObject passPosition=GameObject.Find(snapPos);
		Vector3 position=Vector3.zero;
		if(passPosition!=null)
		{
			position=passPosition.transform.position;
		}

		activeTeam=rightSide_Team;
		switchTeam(position,false);
	}


	private void InitializeFromGameLevelData ()
	{	
		// The test-case string is kept only when there is no active level; with an active level,
		// its difficulty and stored data replace it.
		string levelData = GenerateTestLevelData(challengeTestCase);
		string diff = Difficulty.EASY.ToString();

		DefaultGameLevel level=MenuManager.Instance.ActiveLevel;
		if(level.IsNotNull()) {
			diff = level.LevelDifficulty;
			levelData = ValtelorIO.LoadGameLevelData(level.GameLevelId);
		}

		ParseDifficulty(diff);
		string[] levelParams = null;
		if (!string.IsNullOrEmpty(levelData)) {
			// Empty entries are kept so each value stays at its index. A null or empty string
			// leaves levelParams null, and ParseLevelParams then applies only defaults.
			levelParams = levelData.Split(new string[]{","}, StringSplitOptions.None);
		}
		ParseLevelParams(levelParams);
		
		// Removing the handler before adding it keeps a single subscription if this runs more than
		// once.
		challengeTimer.onTimerExpire -= HandleGameTimerExpiration;
		challengeTimer.onTimerExpire += HandleGameTimerExpiration;
		
		challengeTimer.InitTimer(timeAlotted);
		// Must follow ParseDifficulty, which saves the level that this method reads back from
		// PlayerPrefs.
		ResizeGoalByDifficulty();

	}

	private void ParseDifficulty (string levelDiff)
	{
		int difficultyLevel = 0;
		if (levelDiff != null) {
			try {
			    // Parsing ignores case. A name not in the enum throws, is logged and leaves level
			    // 0, and a null name also gives 0. Enum.Parse also accepts digits, so "2" gives
			    // HARD, while a number outside the enum falls to the default branch.
			    Difficulty diff=(Difficulty) Enum.Parse(typeof(Difficulty),levelDiff,true);
				switch(diff) {
				case Difficulty.MEDIUM:
					difficultyLevel = 1;
					break;
				case Difficulty.HARD:
					difficultyLevel = 2;
					break;
				case Difficulty.VERY_HARD:
					difficultyLevel = 3;
					break;
				default:
					difficultyLevel = 0;
					break;
				}
			} catch (Exception e) {
				Debug.LogWarning(e.Message);
			}
		}
		PlayerPrefs.SetInt("CHALL_DIFFICULTY_LEVEL", difficultyLevel);
		
	}

	private void ResizeGoalByDifficulty ()
	{
		int difficultyLevel = PlayerPrefs.GetInt("CHALL_DIFFICULTY_LEVEL", 0);
		Vector3 goalSize = goalCollider.size;
		// Only the width changes, and it is set outright rather than scaled: VERY_HARD (3) gives
		// 0.7, HARD gives 0.8, MEDIUM gives 0.9, and EASY or any other value gives 1.
		switch (difficultyLevel) {
		case 3:
			goalSize.x = 0.7f; // width
			break;
		case 2:
			goalSize.x = 0.8f; // width
			break;
		case 1:
			goalSize.x = 0.9f; // width
			break;
		case 0:
		default:
			goalSize.x = 1f; // width
			break;
		}
		goalCollider.size = goalSize;
	}

	private void ParseLevelParams (string[] levelParams)
	{
		timeAlotted = DEFAULT_TIMER;
		challengerCanMiss = DEFAULT_MISS;
		numberOfShotsRequired = DEFAULT_MIN_SHOTS;
		accuracyTokensAllowed = DEFAULT_ALLOW_ACC_TOKENS;
		timeBonus = DEFAULT_TIME_BONUS;
		// Defaults apply only to fields that are absent. A field that is present but fails to
		// parse becomes 0 or false, because TryParse writes 0 on failure. Example: "30,1,2,0,10"
		// gives 30 seconds, misses allowed, 2 shots, no tokens and a bonus of 10. Extra fields are
		// ignored.
		if (levelParams.IsNotNull()) {
			if (levelParams.Length >= 1) {
				// Timer alotted in seconds
				int timer = 0;
				int.TryParse(levelParams[0], out timer);
				timeAlotted = timer;
			}
			if (levelParams.Length >= 2) {
				// Should challenger be allowed to make mistakes
				int miss = 0;
				int.TryParse(levelParams[1], out miss);
				challengerCanMiss = miss > 0;
			}
			if (levelParams.Length >= 3) {
				// Number of successful shots required
				int minShots = 0;
				int.TryParse(levelParams[2], out minShots);
				numberOfShotsRequired = minShots;
			}
			if(levelParams.Length >= 4) {
				// Should accuracy tokens be allowed
				int allowTokens = 0;
				int.TryParse(levelParams[3], out allowTokens);
				accuracyTokensAllowed = allowTokens > 0;
			}
			if(levelParams.Length >= 5) {
				// Bonus time
				double bonus = 0.0;
				// double.TryParse reads the value using the current culture's number format.
				double.TryParse(levelParams[4], out bonus);
				timeBonus = bonus;
			}
		}
	}

    private void ShowRetryDialog()
    {
        MessageParams mp = new MessageParams("CreateDialog");
        mp["Prefab"] = QuitDialogPrefab;
		mp["Text"] = string.Format("You scored {0} goals!", leftSide_Team.goals.ToString());
        mp["ChoiceOneText"] = "Try Again";
        // This message name must match the action registered in Start for a retry to restart the
        // challenge.
        mp["ChoiceOneMessage"] = "OnClickRetryChallenge";
        mp["ChoiceTwoText"] = "Quit";
        mp["ChoiceTwoMessage"] = "OnClickQuitYes";

        MessengerService.Instance.PostMessage(mp);
    }

	private void StartTimer()
	{
		challengeTimer.StartTimer();
	}
	
	private void StopTimer()
	{
		challengeTimer.StopTimer();
	}
	
	private void HandleGameTimerExpiration()
	{	
		EndChallenge();
	}

	private void EndChallenge()
	{
		audioManager.playClip(audioManager.endOfTheGame, false);
		StopTimer();
		
		bool success = false;
		
		// Succeeds when goals reach the requirement, so with the default of 0 shots required every
		// run succeeds. Both outcomes end in the retry dialog.
		if (activeTeam.goals >= numberOfShotsRequired) {
			success = true;
			Debug.LogWarning("Succeeded by completing shots");
		}

		if (success) {
			SingletonScript<ValtelorChallengeSingleton>.Instance.ChallengeCompleted();
			// Elapsed time is truncated to whole seconds.
			SendChallengeScore(activeTeam.goals, (int)challengeTimer.ElapsedTime, 
                               MenuManager.Instance.MissionId, MenuManager.Instance.GameId,
                               MenuManager.Instance.PackId, MenuManager.Instance.LevelId);
			ShowRetryDialog();
		} else {
			ShowRetryDialog();
		}
	}
	
	private bool ScoreChallengeMet(int score)
	{
		if (numberOfShotsRequired <= 0) {
			return false;
		}
		
		if (score >= numberOfShotsRequired) {
			return true;
		} else {
			return false;
		}
	}
	
	private void SendChallengeScore (int score, int timeTaken, long missionId, 
                                     long gameId, long packId, long gameLevelId)
	{
		// Nothing is sent, analytics included, unless the mission id is positive.
		if (missionId > 0) {
            ScoreSaveRequest request = new ScoreSaveRequest();
            request.Points = score;
            request.TimeTaken = timeTaken;
            request.MissionId = missionId;
            request.GameId = gameId;
            request.PackId = packId;
            request.GameLevelId = gameLevelId;

            APIHandler.Instance.MakeAPIRequest(request);
			SendAnalyticForChallengeScore(missionId);
		}
	}

	public string GenerateTestLevelData (int testCase)
	{
		// Strings follow the ParseLevelParams field order: timer, miss allowed, shots required,
		// tokens allowed, bonus time.
		switch(testCase) {
		case 1:
			return "0,0,0,1,0";
		case 2:
			return "0,1,0,1,0";
		case 3:
			return "0,0,2,1,0";
		case 4:
			return "0,1,2,1,0";
		case 5:
			return "30,0,0,1,0";
		case 6:
			return "30,1,0,1,0";
		case 7:
			return "30,0,2,1,0";
		case 8:
			return "30,1,2,1,0";
		case 9:
			return "30,1,2,0,10";
		default:
			Debug.Log("Test data not supported case " + testCase + ". Default data will be supplied.");
			return "60,1,0,1,4";
		}
	}
	
	private void SendAnalyticForChallengeScore (long missionId)
	{
		// Sends two events: one with the left side's goals as its increment, and one counting a
		// win against this mission id.
		ValtelorAPI.SendAnalytic(new CustomeAnalyticRequest() {
			Tag = CHALLENGE_POINTS_TAG, AchievementIncrement = leftSide_Team.goals, CustomID = 1
		});
		ValtelorAPI.SendAnalytic(new CustomeAnalyticRequest() {
			Tag = CHALLENGE_WON_TAG, AchievementIncrement = 1, CustomID = missionId
		});
	}

    /// <summary>
    /// Empty overrides drop turnover and period analytics for challenges.
    /// </summary>
    protected override void SendAnalyticForTurnover()
    {}

    protected override void SendAnalyticForPeriodStart(int period)
    {}

    protected override void SendAnalyticForPeriodComplete(int period)
    {}
	
	public override bool IsLocalDeviceLeftSide ()
	{
		return true;
	}
	
	public override bool GameTypeIsMultiplayer (bool checkTournamentAlso)
	{
		return false;
	}

	/// <summary>
	/// Both game-type checks return false, so a challenge counts as neither single-player nor
	/// multiplayer.
	/// </summary>
	public override bool GameTypeIsSinglePlayer (bool checkTournamentAlso)
	{
		return false;
	}

	#region IAP util methods
	private void SetupIAPCallbacks ()
	{
		// Detaching first keeps each handler attached only once even if Start runs again; removing
		// a handler that is not attached does nothing.
		DetachIAPCallbacks();
		IAPSingleton.Instance.purchaseScript.onPurchaseCanceled += PurchaseCanceled;
		IAPSingleton.Instance.purchaseScript.onPurchaseFailed += PurchaseFailed;
	}

	private void DetachIAPCallbacks ()
	{
		IAPSingleton.Instance.purchaseScript.onPurchaseCanceled -= PurchaseCanceled;
		IAPSingleton.Instance.purchaseScript.onPurchaseFailed -= PurchaseFailed;
	}

	private void PurchaseFailed (string error)
	{
		challengeTimer.PauseTimer(false);
		Playfield.Log.t("IAP", error);
	}
	
	private void PurchaseCanceled (string error)
	{
		challengeTimer.PauseTimer(false);
		Playfield.Log.t("IAP", error);
	}
	#endregion
}
