/*
 * Runs one shootout match between a left and a right Team: it picks the side that shoots first,
 * swaps the active team after each finished shot, and puts the rule controller in shooting or
 * blocking mode depending on which side the local device plays. Shot results, dialog button
 * presses and purchase choices arrive as named messages through the MessageListener registered in
 * Start, so the names that dialogs post must match those registered there. Pause, quit and
 * unblockable-shot purchase dialogs are built as CreateDialog messages. At the end of the game,
 * scores are sent once, either to the score handler or to the tournament service, before the
 * controller navigates away. Virtual hooks such as enableUserPlay and IsLocalDeviceLeftSide let
 * subclasses supply input and side logic.
 */
using Valtelor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Playfield;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Games;
using Valtelor.Services.Requests;
using Valtelor.Services.Requests.Game;
using Valtelor.Services.Responses.Profile;

/// <summary>
/// This is what controls the turns and enables or disables different bits of
/// input to allow one teams player to take a turn independent of the other.
/// </summary>

[RequireComponent(typeof(MessageListener))]
public class GameController : Parent, IGameStatusUpdater
{
	//Handlers
	public const string GOAL_SCORED = "Goal Scored";
    /// <summary>
    /// These outcome names double as message names registered in Start, so whatever posts a shot
    /// result must use exactly these strings.
    /// </summary>
    public const string GOAL_BLOCKED = "Goal Blocked";
    public const string GOAL_MISSED = "Goal Missed";
    /// <summary>
    /// Choice messages posted by the purchase dialogs and registered in Start against
    /// UseTicketsForAccuracyToken and BuyTicketsForAccuracyToken; changing the string in one place
    /// but not the other leaves the dialog button with no handler.
    /// </summary>
    protected const string USE_TICKETS = "UseTicketsForAccuracyToken";
    protected const string BUY_TICKETS = "BuyTicketsForAccuracyToken";
	
	public iPhoneTouchListner touchListener;
	public Animation shooterAnimation;
	
	public Camera shooterCamera;
	public Camera goalieCamera;
	public GameObject goalColliderObject;
	
	public RuleController ruleController;
	public StrikerController strikerController;
	public BlockerController blockerController;
    public AudioManager audioManager;

	public Team leftSide_Team; //team1
	public Team rightSide_Team; //team2
	public Team activeTeam; //The team that will take a shot
	protected int playsInQuarter;
	protected int playsPerQuarter;
	/// <summary>
	/// While true, a team switch that finds the newly active team's turn count even and the score
	/// not level opens the end-of-period dialog instead of starting the next turn; it also makes
	/// pauseButtonAction ignore the pause button.
	/// </summary>
	public bool showStatsScreen = false; 
    protected bool isShowingPauseDialog = false;
    protected bool isShowingQuitDialog = false;
    
	protected string offenceTeam; //This is the team that the input will be directed to for shots.

	//UI
	public string UILeftTeamLeague;
	public UISprite UILeftTeamLogo;
	public string UIRightTeamLeague;
	public UISprite UIRightTeamLogo;
	public UISprite UILeftTeamFootball;
	public UISprite UIRightTeamFootball;
	public UIButton UIButtonPause;
	public UIButton UIButtonCheat;
	public UILabel messageLabel;

	public GameObject InfoDialogPrefab;
	public GameObject ChoiceDialogPrefab;
	public GameObject QuitDialogPrefab;
	public GameObject EndQuarterDialogPrefab;

	protected ScoreHandler scoreHandler;
    public ScoreHandler.GameType gameType;

    protected MessageListener messageListener;
	
	public bool accuracyTokensAllowed = true;

	public UIPanel UIHUDTop;

	public bool CheatForNextShot = false;

	/// <summary>
	/// Objects the current turn should aim at, rebuilt by HighlightIdentifer each turn; callers of
	/// getCurrentTargets receive this same list object, not a copy.
	/// </summary>
	private List<GameObject> currentTargets = new List<GameObject>();
	
	protected HintExtension hintExtension;

	public int Difficulty;

	/// <summary>
	/// Guards SendScoresForGame so results go out at most once; reset in Start.
	/// </summary>
	protected bool scoresSent = false;

	#region IGameStatusUpdater
	public bool stateLoggingActivated = false;
	public float stateLoggingRepeatInSeconds = 60;
	/// <summary>
	/// Filled through AddStatusUpdater and read by StatusUpdate when stateLoggingActivated is set.
	/// </summary>
	List<IGameStatusUpdater> updaters = new List<IGameStatusUpdater>();
	#endregion IGameStatusUpdater


    public bool IsShowingPauseMenu
    {
        // Lets other components check whether the pause dialog is open; the flag is cleared when
        // its BACK or QUIT choice is handled.
        get { return isShowingPauseDialog; }
    }

	public virtual void Start()
	{
        // Each name registered here is the message that a dialog choice or shot event posts; the
        // dialog builders further down refer to these same strings.
        messageListener = GetComponent<MessageListener>();
        messageListener.AddMessageAction("OnClickPauseQuit", this.OnClickPauseQuit);
        messageListener.AddMessageAction("OnClickPauseBack", this.OnClickPauseBack);
        messageListener.AddMessageAction("OnClickQuitNo", this.OnClickQuitNo);
        messageListener.AddMessageAction("OnClickQuitYes", this.OnClickQuitYes);
        messageListener.AddMessageAction("OnClickBackStatsDialog", this.OnClickBackStatsDialog);
        messageListener.AddMessageAction("OnDismissCantCheatDialog", this.OnDismissCantCheatDialog);
        messageListener.AddMessageAction("OnCancelBuyAccuracyBonusClicked", this.OnCancelBuyAccuracyBonusClicked);
        messageListener.AddMessageAction("OnCancelBuyTicketsClicked", this.OnCancelBuyTicketsClicked);
        messageListener.AddMessageAction("OnBuyAccuracyBonusClicked", this.OnBuyAccuracyBonusClicked);
        messageListener.AddMessageAction("OnBuyTicketsClicked", this.OnBuyTicketsClicked);

        messageListener.AddMessageAction("SHOT_TAKEN", this.ShotTaken);
        messageListener.AddMessageAction("SHOT_FINISHED", this.ShotFinished);
        messageListener.AddMessageAction(GOAL_SCORED, this.GoalScored);
        messageListener.AddMessageAction(GOAL_BLOCKED, this.GoalBlocked);
        messageListener.AddMessageAction(GOAL_MISSED, this.ShotMissed);
        hintExtension = GetComponent<HintExtension>();
        messageListener.AddMessageAction(USE_TICKETS, UseTicketsForAccuracyToken);
        messageListener.AddMessageAction(BUY_TICKETS, BuyTicketsForAccuracyToken);
	    // Stops the device screen from dimming or sleeping while the match runs.
	    Screen.sleepTimeout = (int)UnityEngine.SleepTimeout.NeverSleep;


		AttachRedeemTicketHandlers();
	    
        AudioListener.volume = PlayerPrefs.GetFloat("SOUND_VALUE", 1);
        AudioListener.volume = PlayerPrefs.GetFloat("MUSIC_VALUE", 1);
        // The mode name comes from the gameplay variables and defaults to SINGLE_PLAYER;
        // Enum.Parse ignores case here but throws if the name matches no GameType value.
        gameType = (ScoreHandler.GameType)Enum.Parse(typeof(ScoreHandler.GameType), FFUtility.GetGamePlayVar("GameTypeMode", ScoreHandler.GameType.SINGLE_PLAYER.ToString()), true);
        // Each mode reads its own saved difficulty key with its own default: challenge and
        // tournament default to 2, multiplayer and every other mode to 1.
        switch (gameType)
        {
            case ScoreHandler.GameType.CHALLENGE:
                Difficulty = PlayerPrefs.GetInt("CHALL_DIFFICULTY_LEVEL", 2);
                break;
            case ScoreHandler.GameType.MULTIPLAYER:
                Difficulty = PlayerPrefs.GetInt("MP_DIFFICULTY_LEVEL", 1);
                break;
            case ScoreHandler.GameType.TOURNAMENT:
                Difficulty = PlayerPrefs.GetInt("TOURN_DIFFICULTY_LEVEL", 2);
                break;
            default:
                Difficulty = PlayerPrefs.GetInt("PLAYER_SKILL_LEVEL", 1);
                break;
        }

		//default the tournament scoring handlers for whatever system control is set
		this.AttachTournamentScoringEventHandlers();

		// Reset here so that this controller can send the end-of-game scores once.
		this.scoresSent = false;

		// StartGame parses the game type again, sets up both teams and schedules the first turn.
		this.StartGame();
		
	}

    public void Awake()
    {
        // Removing before adding keeps a single subscription even if Awake runs again; delegates
        // built from the same instance method compare equal, so the removal finds the earlier one.
        MenuManager.Instance.onBackAction -= new Action(OnClickPause);
        MenuManager.Instance.onBackAction += new Action(OnClickPause);
    }
	
	public virtual void OnDestroy()
	{
        // Unsubscribes from the menu back action and the static ValtelorAPI events, so that these
        // events no longer call a destroyed controller.
        MenuManager.Instance.onBackAction -= new Action(OnClickPause);
        DetachTournamentScoringEventHandlers();
        DetachRedeemTicketHandlers();
	}

	public void OnEnable()
	{
		// Unity runs OnEnable before Start, so scoreHandler and the team logos are set before
		// StartGame. The league defaults to "0" and the logo to "mascot1" when nothing is saved;
		// the league selects which mascot atlas holds the logo sprite.
		UILeftTeamLeague = PlayerPrefs.GetString("L_USER_LEAGUE","0");
		UILeftTeamLogo.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(UILeftTeamLeague);
		UILeftTeamLogo.spriteName = PlayerPrefs.GetString("L_USER_LOGO","mascot1");

		UIRightTeamLeague = PlayerPrefs.GetString("R_USER_LEAGUE","0");
		UIRightTeamLogo.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(UIRightTeamLeague);
		UIRightTeamLogo.spriteName = PlayerPrefs.GetString("R_USER_LOGO","mascot1");

		scoreHandler = GetComponent<ScoreHandler>();
	}
	
	private void StartGame()
	{
		string mode = FFUtility.GetGamePlayVar("GameTypeMode", ScoreHandler.GameType.SINGLE_PLAYER.ToString());
        // Parses the mode the same way Start does, so gameType reflects the current gameplay
        // variable when the match begins.
        gameType = (ScoreHandler.GameType)Enum.Parse(typeof(ScoreHandler.GameType), mode, true);
        ToggleHUDButtons(true);
		// Holds the per-period play count read from PLAYS_PER_PERIOD, with a default of 5.
		playsInQuarter = PlayerPrefs.GetInt("PLAYS_PER_PERIOD", 5);
		SetupTeams();
		shooterAnimation.Play("idle");
	}
	
	protected virtual void SetupTeams()
	{
		leftSide_Team.setSide(Sides.LEFT_SIDE,true);
		rightSide_Team.setSide(Sides.RIGHT_SIDE,true);
		
		// GetString without a default returns an empty string when the key is missing, which takes
		// the else branch below.
		offenceTeam = PlayerPrefs.GetString("Offense");
		
		// activeTeam is set to the opposite of the chosen side because switchTeam flips it
		// straight away. With Offense "Right", the left team is set here and the right team ends
		// up active; any other value ends with the left team active.
		if(offenceTeam == "Right")
		{
			activeTeam = leftSide_Team;
		}
		else
		{
			activeTeam = rightSide_Team;
		}
		
		// Performs the first flip, sets the control mode and schedules the opening turn.
		switchTeam(Vector3.zero,true);
	}
	
	public void ActivateShooterCamera(bool enable)
	{
		// A Unity object tests false when unassigned or destroyed, so a scene without this camera
		// is skipped instead of throwing.
		if(shooterCamera)
		{
			shooterCamera.gameObject.SetActive(enable);
		}
	}
	
	public void ActivateGoalieCamera(bool enable)
	{
		if(goalieCamera)
		{
			goalieCamera.gameObject.SetActive(enable);
		}
	}
	
	public virtual void switchTeam(Vector3 strikerPosition, bool showOptions)
	{
		//Switch team
		if (activeTeam == rightSide_Team)
		{
			switchToLeftTeam(strikerPosition);
		}
		else
		{
			switchToRightTeam(strikerPosition);
		}
		//Switch control mode;
		GameModes mode = GameModes.Shooting;
		// The active team shoots only if it is the side the local device plays; otherwise the
		// local player blocks. Because the base IsLocalDeviceLeftSide returns true, the left
		// team's turns are played as shooting and the right team's as blocking.
		if ((activeTeam == leftSide_Team && !IsLocalDeviceLeftSide()) ||
            (activeTeam == rightSide_Team && IsLocalDeviceLeftSide()))
        {
            mode = GameModes.Blocking;
		}
		
		if(mode == GameModes.Blocking)
		{
			ruleController.SwitchToBlockingMode();
		}
		else
		{
			ruleController.SwitchToShooterMode();
		}

		//If both players have taken a shot, the stats screen should be shown (at the end of the quarter)
		if( showStatsScreen &&
			BothPlayersShot() &&
			!IsGameTied())
		{
			// Reached only when showStatsScreen is set, the newly active team's turn count is even
			// and the goals differ; a level score lets play go on with another turn.
			ShowStatsScreen();
		}
		else
		{
            // Starts the next turn after roughly five frames' time. Invoke calls by name the
            // parameterless DiceAnimationCompleted overload, which forwards false.
            this.Invoke("DiceAnimationCompleted", Time.deltaTime * 5);
		}
		
	}
	
	public void switchToRightTeam(Vector3 strikerPosition)
	{
		activeTeam = rightSide_Team;
		
		UILeftTeamFootball.gameObject.SetActive(false);
		UIRightTeamFootball.gameObject.SetActive(true);
	}
	
	public void switchToLeftTeam(Vector3 strikerPosition)
	{
		activeTeam = leftSide_Team;
		
		UILeftTeamFootball.gameObject.SetActive(true);
		UIRightTeamFootball.gameObject.SetActive(false);
	}
	
	
	
	public Team getActiveTeam()
	{
		return activeTeam;
	}
	
	public Team getInactiveTeam()
	{
		// Returns the right team unless it is the active one; if activeTeam is null, the right
		// team is returned.
		Team team = rightSide_Team;
		if(team == activeTeam)
		{
			team = leftSide_Team;
		}
		
		return team;
	}
	
	void DiceAnimationCompleted()
	{
		DiceAnimationCompleted(false);
	}
	
	public virtual void DiceAnimationCompleted(bool checkForTackle)
	{
		// A purchased unblockable shot is meant for one turn, so the flag is cleared as each new
		// turn begins.
		CheatForNextShot = false;

		// This count feeds BothPlayersShot at the next team switch. Because switchTeam checks it
		// before scheduling this method, it sees the count from before the new turn is added.
		activeTeam.IncrementGameTurns();
		
		
		enableUserPlay(true);
		HighlightIdentifer();
		shooterAnimation.Play("idle");
	}
	
	public void HighlightIdentifer()
	{
		// Rebuilt from scratch each turn; only blocking mode adds a target, the goal collider.
		currentTargets.Clear();
		
		bool activateArrows = true;
		switch(ruleController.getGameMode())
		{
		case GameModes.Shooting:
			break;
		case GameModes.Blocking:
			currentTargets.Add(goalColliderObject);
			break;
		case GameModes.Challenge:
			break;
		}
		
		// ShowTargetArrows has an empty body here; the HUD refresh then re-evaluates the cheat
		// button for the new mode.
		ShowTargetArrows(activateArrows);
		ToggleHUDButtons(true);
	}
	
	public void ShowTargetArrows(bool activateArrows)
	{
	}
	
	
	public List<GameObject> getCurrentTargets()
	{
		return currentTargets;
	}
	
	public void SetMessage(string message)
	{
		// Stopping the named coroutine cancels any pending timed reset, so an earlier timer does
		// not replace a message set now. StopCoroutine by name only stops coroutines started with
		// the string overload, which is why the timed SetMessage uses it.
		messageLabel.text = message;
		StopCoroutine("HideMessage");
	}
	
	public void SetMessage(string message, float forSeconds)
	{
		SetMessage(message);
	
		StartCoroutine("HideMessage", forSeconds);
	}
	
	private IEnumerator HideMessage(float inSeconds)
	{
	   yield return new WaitForSeconds(inSeconds);

        // The active team is read when the timer ends, not when the message was set, so a team
        // switch in between names the new team.
        string username = getActiveTeam().userName;

        messageLabel.text = string.Format("Take your shot {0}", username);
	}
	
	public virtual void enableUserPlay(bool enabled)
	{
	}
	
	private void ShowStatsScreen()
	{
		// A half value of 0 is treated as the end of the game: period 1 is reported complete, the
		// end-of-game clip plays and the scores are sent. Any other value only shows the dialog.
		int currentQuarter = getActiveTeam().GetGameHalf();
		switch(currentQuarter)
		{
			case 0:
                SendAnalyticForPeriodComplete(1);
                audioManager.playClipQueue(audioManager.endOfTheGame);
				SendScoresForGame();
				break;
			default:
				break;
		}
        // The dialog's back button posts OnClickBackStatsDialog, registered in Start, which leaves
        // the match only when the half is still 0.
        MessageParams mp = new MessageParams("CreateDialog");
        mp["Prefab"] = this.EndQuarterDialogPrefab;
        mp["BackMessage"] = "OnClickBackStatsDialog";
        mp["CurrentQuarter"] = currentQuarter;
        MessengerService.Instance.PostMessage(mp, MessageMode.Immediate);
	}

	public void ExitGame(bool toPlayAgainScreen)
	{
		// The back stack is cleared so that pressing back after leaving cannot return to this
		// match.
		MenuManager.Navigation.ClearBackStack();

		if (toPlayAgainScreen) 
		{
            // Tournaments go to the main menu after 0.1 seconds instead of the replay screen.
            // Other modes set REPLAY_REQUEST to 1 before opening the team menu.
            if (GameTypeIsTournament())
            {
                Invoke("ToMainMenu", 0.1f);
            }
            else
            {
                PlayerPrefs.SetInt("REPLAY_REQUEST", 1);
                MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[(int)AllenexMainMenuItemIdentifers.HOCKEY_HEADS_USER_MENU_ITEM_IDENTIFIER]);
            }
		}
		else
		{
			// Hides the top HUD at once and navigates after about one frame's time.
			UIHUDTop.gameObject.SetActive(false);
            Invoke("ToMainMenu", Time.deltaTime);
		}
	}
	
	void ToMainMenu()
	{
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu);
	}
    
    protected virtual void quitMenuYesButtonAction()
    {
        // A tournament quit is reported to the tournament singleton with the current settings and
        // match id before analytics and navigation.
        if (GameTypeIsTournament())
        {
            Valtelor.BaseTournamentSettings settings = SingletonScript<TournamentSingleton>.Instance.CurrentSettings;
            SingletonScript<TournamentSingleton>.Instance.quitTournament(settings);
            SingletonScript<TournamentSingleton>.Instance.TournamantMatchQuit(settings.MatchId);
        }

        SendAnalyticForQuit();
        // Unfreezing before leaving undoes the freeze that was set when the pause dialog opened.
        DialogManager.Instance.freezeGame = false;
        ExitGame(false);
    }

    protected virtual void quitMenuNoButtonAction()
    {
        // Returns to play after the player declines to quit; here only input and the game freeze
        // are restored.
        enableUserPlay(true);
        DialogManager.Instance.freezeGame = false;
    }
    
    protected virtual void confirmQuitAction()
    {
        MessageParams mp = new MessageParams("CreateDialog");
        mp["Prefab"] = QuitDialogPrefab;
        mp["Text"] = "Are you sure you want to quit the current game and return to the main menu?";
        mp["ChoiceOneText"] = "YES";
        mp["ChoiceTwoText"] = "NO";
        mp["ChoiceOneMessage"] = "OnClickQuitYes";
        mp["ChoiceTwoMessage"] = "OnClickQuitNo";
        MessengerService.Instance.PostMessage(mp, MessageMode.Immediate);
    }

    protected virtual void ShowQuitMenu()
    {
        // Marks the quit dialog as open before posting it; OnClickQuitYes and OnClickQuitNo clear
        // the flag after their action.
        isShowingQuitDialog = true;
        confirmQuitAction();
    }


    protected virtual void pauseMenuQuitButtonAction()
    {
        // Once its QUIT choice leads on to the quit confirmation, the pause dialog counts as
        // closed.
        isShowingPauseDialog = false;
        ShowQuitMenu();
    }

    protected virtual void pauseMenuBackButtonAction()
    {
        enableUserPlay(true);
        ToggleHUDButtons(true);
        isShowingPauseDialog = false;
        DialogManager.Instance.freezeGame = false;
    }

    protected virtual void ConfirmPauseAction()
    {
        MessageParams mp = new MessageParams("CreateDialog");
        mp["Prefab"] = ChoiceDialogPrefab;
        mp["Text"] = "Paused";
        mp["ChoiceOneText"] = "QUIT";
        mp["ChoiceTwoText"] = "BACK";
        mp["ChoiceOneMessage"] = "OnClickPauseQuit";
        mp["ChoiceTwoMessage"] = "OnClickPauseBack";
        MessengerService.Instance.PostMessage(mp, MessageMode.Immediate);
    }

    protected virtual void ShowPauseDialog()
    {
        // Sets the flag, stops user play, posts the dialog, then freezes the game through
        // DialogManager; the BACK path undoes each of these steps.
        isShowingPauseDialog = true;
        enableUserPlay(false);
        ConfirmPauseAction();
        DialogManager.Instance.freezeGame = true;
    }

    public virtual void pauseButtonAction()
    {
        // The pause button is ignored while showStatsScreen is set.
        if (!showStatsScreen)
        {
            UIButtonPause.normalSprite = "btn_pause_active";
            ToggleHUDButtons(false);
            ShowPauseDialog();
        }
    }
    
    protected virtual void ToggleHUDButtons(bool enabled)
    {
        // Disabling turns both buttons off; enabling turns pause on and lets the cheat button
        // follow GetAccuracyBonusVisibility.
        UIButtonPause.isEnabled = enabled;
        UIButtonCheat.isEnabled = enabled;
        if (enabled)
        {
            UIButtonCheat.isEnabled = GetAccuracyBonusVisibility();
        }
    }

    private bool GetAccuracyBonusVisibility()
    {
        bool isLocalDeviceCoach = true;
        // The cheat button is offered only when tokens are allowed and the rule controller is in
        // shooting mode, so it stays off while blocking.
        if (accuracyTokensAllowed && isLocalDeviceCoach && ruleController.getGameMode() == GameModes.Shooting)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
	
	/// <summary>
	/// Sets the active flag on the root and then on every descendant, depth first, so each child's
	/// own flag matches, not only the root's.
	/// </summary>
	public static void SetActiveRecursively(GameObject rootObject, bool active)
    {
        rootObject.SetActive(active);

        foreach (Transform childTransform in rootObject.transform)
        {
            SetActiveRecursively(childTransform.gameObject, active);
        }
    }
    
    public virtual void OnClickQuitYes(MessageParams mp)
    {
        quitMenuYesButtonAction();
        isShowingQuitDialog = false;
    }

    public virtual void OnClickQuitNo(MessageParams mp)
    {
        quitMenuNoButtonAction();
        isShowingQuitDialog = false;
    }

    public virtual void OnClickPauseQuit(MessageParams mp)
    {
        pauseMenuQuitButtonAction();
    }

    public void OnClickPause()
    {
        pauseButtonAction();
    }

    public virtual void OnClickPauseBack(MessageParams mp)
    {
        pauseMenuBackButtonAction();
    }

    public virtual void OnClickBackStatsDialog(MessageParams mp)
    {
        // Only a half value of 0 ends the game here; any other value leaves the match running.
        int currentQuarter = getActiveTeam().GetGameHalf();
        switch (currentQuarter)
        {
            case 0:
                SendAnalyticForGameOver();
                ExitGame(true);
                break;
            default:
                break;
        }
    }

    protected void EnableTouchInput()
    {
        // The purchase flow turns touch input off when the cheat button is pressed; the cancel,
        // dismiss, error and completed-purchase paths turn it back on.
        touchListener.enableTouchInput = true;
    }

    protected void DisableTouchInput()
    {
        touchListener.enableTouchInput = false;
    }


    public void OnCheatButtonClicked()
    {
        onCheatButtonAction();
        // Touch is disabled so that no shot can be taken while the purchase dialog is open.
        DisableTouchInput();
    }

    protected virtual void OnDismissCantCheatDialog(MessageParams mp)
    {
        ValtelorAPI.SendAnalytic("Canceled_Cheat");

        EnableTouchInput();
    }


    protected virtual void OnBuyTicketsClicked(MessageParams mp)
    {
        ValtelorAPI.SendAnalytic("Buy_Tickets");
    }
    
    protected virtual void OnCancelBuyTicketsClicked(MessageParams mp)
    {
        ValtelorAPI.SendAnalytic("Cancel_Buy_Tickets");

        EnableTouchInput();
    }
    
    protected virtual void OnBuyAccuracyBonusClicked(MessageParams mp)
    {
        ValtelorAPI.SendAnalytic("Buy_Cheat");
        
        // The flag and the UNBLOCKABLE strike type apply to the next shot; DiceAnimationCompleted
        // clears the flag when the following turn starts.
        CheatForNextShot = true;
        strikerController.SetStrikeType(StrikerController.StrikeType.UNBLOCKABLE);
        Log.t("GameController", "CHEATING!");

        // Multiplayer and tournament games get a dialog that closes by itself after 3 seconds;
        // other modes get an alert that waits for the player. Both restore touch input when
        // closed.
        if (GameTypeIsMultiplayer(true))
        {
            DialogManager.Instance.ShowTimedDialog(3.0f, "Your next shot will be unblockable.", EnableTouchInput);
        }
        else
        {
            DialogManager.Instance.ShowAlert("Your next shot will be unblockable.", EnableTouchInput);
        }
    }

    protected virtual void OnCancelBuyAccuracyBonusClicked(MessageParams mp)
    {
        ValtelorAPI.SendAnalytic("Cancel_Buy_Cheat");

        EnableTouchInput();
    }

    
    protected virtual void onCheatButtonAction()
    {
        // The cost shown is AppSettings.PerHintTicketCost, the same value
        // OnNotEnoughTicketsForRedeem compares against the balance.
        ShowUseTicketsDialog("Would you like to spend " + MenuManager.Instance.AppSettings.PerHintTicketCost + " coins on an unblockable shot?");
    }

    public void OnNotEnoughTicketsForRedeem()
    {
        // Acts only when the balance is below the per-hint cost and does nothing otherwise.
        // Multiplayer and tournament players get an information dialog; others get an offer to buy
        // coins.
        if (MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable < MenuManager.Instance.AppSettings.PerHintTicketCost)
        {
            if (GameTypeIsMultiplayer(true))
            {
                onNotEnoughTicketsMPAction();
            }
            else
            {
                onNotEnoughTicketsStandardAction();
            }
        }
    }

    protected virtual void onNotEnoughTicketsMPAction()
    {
        // Its OK button posts OnDismissCantCheatDialog, which records the cancel and restores
        // touch input.
        ShowInfoDialog("Sorry, you do not have enough coins to purchase an unblockable shot, please purchase more from the shop before starting your next multiplayer game.\n\nCoins: " + MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable);
    }

    protected virtual void onNotEnoughTicketsStandardAction()
    {
        ShowBuyTicketsDialog("You do not have enough coins to purchase an unblockable shot. Would you like to purchase more coins now?\n\nCoins: " + MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable);
    }
    
    protected virtual void ShowUseTicketsDialog(string text)
    {
        MessageParams mp = new MessageParams("CreateDialog");
        mp["Prefab"] = ChoiceDialogPrefab;
        mp["Text"] = text;
        // PURCHASE posts USE_TICKETS and CANCEL posts OnCancelBuyAccuracyBonusClicked, both
        // registered in Start.
        mp["ChoiceOneMessage"] = GameController.USE_TICKETS;
        mp["ChoiceOneText"] = "PURCHASE";
        mp["ChoiceTwoMessage"] = "OnCancelBuyAccuracyBonusClicked";
        mp["ChoiceTwoText"] = "CANCEL";
        MessengerService.Instance.PostMessage(mp, MessageMode.Immediate);
    }

    protected virtual void ShowBuyTicketsDialog(string text)
    {
        MessageParams mp = new MessageParams("CreateDialog");
        mp["Prefab"] = ChoiceDialogPrefab;
        mp["ChoiceOneText"] = "BUY";
        // BUY posts BUY_TICKETS, handled by BuyTicketsForAccuracyToken; CANCEL restores touch
        // input through OnCancelBuyTicketsClicked.
        mp["ChoiceOneMessage"] = BUY_TICKETS;
        mp["ChoiceTwoText"] = "CANCEL";
        mp["ChoiceTwoMessage"] = "OnCancelBuyTicketsClicked";
        mp["Text"] = text;
        MessengerService.Instance.PostMessage(mp, MessageMode.Immediate);
    }

    protected virtual void ShowInfoDialog(string text)
    {
        MessageParams mp = new MessageParams("CreateDialog");
        mp["Prefab"] = InfoDialogPrefab;
        mp["Text"] = text;
        mp["ButtonText"] = "OK";
        mp["ButtonMessage"] = "OnDismissCantCheatDialog";
        MessengerService.Instance.PostMessage(mp, MessageMode.Immediate);
    }

    protected virtual void UseTicketsForAccuracyToken(MessageParams msg)
    {
        // Reports the hint under the id "shootout_unblockable_shot"; the unblockable shot itself
        // is applied in OnBuyAccuracyBonusClicked, which OnRedeemSuccess posts.
        hintExtension.SendUsedHint("shootout_unblockable_shot");
    }

    protected virtual void BuyTicketsForAccuracyToken(MessageParams msg)
    {
        hintExtension.HackQuickPurchase(true);
    }
	
	#region IsLocalDeviceLeftSide
	
	public virtual bool IsLocalDeviceLeftSide()
	{
		// The base answer is fixed at true, which makes the left team the local player's. It
		// decides shooting versus blocking in switchTeam and which team counts as local when
		// scoring.
		return true;
	}
	#endregion IsLocalDeviceLeftSide
	
	#region GameStateManagement
	private void ShotTaken(MessageParams msg)
	{
		// Counts the shot for the shooting team and locks the cheat button so that no purchase can
		// start mid-shot.
		getActiveTeam().IncrementShots();
		UIButtonCheat.isEnabled = false;
	}
	
	private void ShotFinished(MessageParams msg)
	{
		// The switch waits one second after the shot ends before handing the turn to the other
		// team.
		Invoke("InvokeSwitchTeam", 1);
	}
	
	private void GoalScored(MessageParams msg)
	{
        audioManager.playRandomClip(audioManager.goals, true);
        // The goal is credited to the active team; in blocking mode the local player has conceded,
        // and the camera shake is increased.
        getActiveTeam().IncrementGoals();
		
		if(ruleController.getGameMode() == GameModes.Blocking)
		{
			CameraShake.IncreaseMagnitude(2);
		}
	}
	
	private void GoalBlocked(MessageParams msg)
	{
		// A block is credited to the team that is not shooting, read at the moment the message
		// arrives.
		getInactiveTeam().IncrementBlockCompleted();
		audioManager.playRandomClip(audioManager.blocks, true);
	}
	
	private void ShotMissed(MessageParams msg)
	{
        audioManager.playRandomClip(audioManager.misses, true);
	}
	
	protected void InvokeSwitchTeam()
	{
		switchTeam(Vector3.zero, false);
	}
	
	private bool BothPlayersShot()
	{
		// True when the active team's turn count is even; for example, a count of 2 gives true and
		// a count of 3 gives false.
		return (getActiveTeam().GetGameTurns()%2 == 0);
	}

	protected bool IsGameTied()
	{
		return leftSide_Team.goals == rightSide_Team.goals;
	}

	public void SendScoresForGame()
	{
		if(!scoresSent)
		{
			if (GameTypeIsTournament())
			{
				HandleTournamentScoring();
				HandleTournamentStatus();
			}
			else
			{
				HandleStandardScoring();
			}

			scoresSent = true;
		}
	}

	protected virtual void HandleStandardScoring()
	{
		// Goals are compared from the local device's side: with local 3 and other 2, OnWin runs;
		// with 2 and 2, OnTie runs. Each call passes the current gameType.
		Team localTeam = IsLocalDeviceLeftSide() ? leftSide_Team : rightSide_Team;
		Team otherTeam = IsLocalDeviceLeftSide() ? rightSide_Team : leftSide_Team;
		if (localTeam.goals == otherTeam.goals)
		{
			scoreHandler.OnTie(gameType);
		}
		else if (localTeam.goals > otherTeam.goals)
		{
			scoreHandler.OnWin(gameType);
		}
		else if (localTeam.goals < otherTeam.goals)
		{
			scoreHandler.OnLoss(gameType);
		}
	}

	protected virtual void HandleTournamentScoring()
	{
		if(GameTypeIsTournament())
		{
			this.SendTournamentScores();
		}
	}

	protected virtual void HandleTournamentStatus()
	{
		if(GameTypeIsTournament())
		{
			FFTournamentSettings settings = SingletonScript<TournamentSingleton>.Instance.CurrentSettings as FFTournamentSettings;
			// The opponent counts as computer-controlled when its OpponentType string equals the
			// AI account type name.
			bool isComputerOpponent = settings.OpponentType == Valtelor.AccountType.AI.ToString();
			long oppAccountId = settings.OpponentId;

			// Goals are compared from the local device's team's point of view, the same as in
			// HandleStandardScoring.
			Team localTeam = IsLocalDeviceLeftSide() ? leftSide_Team : rightSide_Team;
			Team otherTeam = IsLocalDeviceLeftSide() ? rightSide_Team : leftSide_Team;
			if (localTeam.goals == otherTeam.goals)
			{
				SingletonScript<TournamentSingleton>.Instance.tieTournamentMatch(SingletonScript<TournamentSingleton>.Instance.CurrentSettings.TournamentId);
				SingletonScript<TournamentSingleton>.Instance.TournamentMatchTie(SingletonScript<TournamentSingleton>.Instance.CurrentSettings.TournamentId);
				
				// For a computer opponent, the same outcome calls are repeated with its account id
				// as an extra argument.
				if(isComputerOpponent)
				{
					SingletonScript<TournamentSingleton>.Instance.tieTournamentMatch(SingletonScript<TournamentSingleton>.Instance.CurrentSettings.TournamentId, oppAccountId);
					SingletonScript<TournamentSingleton>.Instance.TournamentMatchTie(SingletonScript<TournamentSingleton>.Instance.CurrentSettings.TournamentId, oppAccountId);
				}
			}
			else if (localTeam.goals > otherTeam.goals)
			{
				SingletonScript<TournamentSingleton>.Instance.wonTournamentMatch(SingletonScript<TournamentSingleton>.Instance.CurrentSettings.TournamentId);
				SingletonScript<TournamentSingleton>.Instance.TournamentMatchWon(SingletonScript<TournamentSingleton>.Instance.CurrentSettings.TournamentId);
				
				if(isComputerOpponent)
				{
					SingletonScript<TournamentSingleton>.Instance.wonTournamentMatch(SingletonScript<TournamentSingleton>.Instance.CurrentSettings.TournamentId, oppAccountId);
					SingletonScript<TournamentSingleton>.Instance.TournamentMatchWon(SingletonScript<TournamentSingleton>.Instance.CurrentSettings.TournamentId, oppAccountId);
				}
			}
			else if (localTeam.goals < otherTeam.goals)
			{
				SingletonScript<TournamentSingleton>.Instance.lostTournamentMatch(SingletonScript<TournamentSingleton>.Instance.CurrentSettings.TournamentId);
				SingletonScript<TournamentSingleton>.Instance.TournamentMatchLost(SingletonScript<TournamentSingleton>.Instance.CurrentSettings.TournamentId);
				
				if(isComputerOpponent)
				{
					SingletonScript<TournamentSingleton>.Instance.lostTournamentMatch(SingletonScript<TournamentSingleton>.Instance.CurrentSettings.TournamentId, oppAccountId);
					SingletonScript<TournamentSingleton>.Instance.TournamentMatchLost(SingletonScript<TournamentSingleton>.Instance.CurrentSettings.TournamentId, oppAccountId);
				}
			}
		}
	}


	public virtual bool GameTypeIsMultiplayer(bool checkTournamentAlso)
	{
		bool isMultiplayer =  gameType == ScoreHandler.GameType.MULTIPLAYER;
		
		if (checkTournamentAlso)
		{
			// With checkTournamentAlso set, a TOURNAMENT game also counts, so TOURNAMENT gives
			// true with the flag and false without it.
			isMultiplayer |= gameType == ScoreHandler.GameType.TOURNAMENT;
		}

		return isMultiplayer;
	}

	public virtual bool GameTypeIsSinglePlayer(bool checkTournamentAlso)
	{
		bool isSinglePlayer =  gameType == ScoreHandler.GameType.SINGLE_PLAYER;
		
		if (checkTournamentAlso)
		{
			// Tournament counts here too when the flag is set, so a tournament game passes both
			// this check and GameTypeIsMultiplayer when each is asked with true.
			isSinglePlayer |= gameType == ScoreHandler.GameType.TOURNAMENT;
		}

		return isSinglePlayer;
	}

	public virtual bool GameTypeIsTournament()
	{
		return gameType == ScoreHandler.GameType.TOURNAMENT;
	}
	#endregion GameStateManagement

	#region TournamentScoring

	////////////////////////////////////////////////////////////
	/// Tournament Scoring Handler
	private void AttachTournamentScoringEventHandlers()
	{
		// Detaching first keeps one subscription per handler if this is called more than once.
		DetachTournamentScoringEventHandlers();

		ValtelorAPI.onSendTournamentScoreSuccess += this.OnSendTournamentScoreSuccess;
		ValtelorAPI.onSendTournamentScoreInvalid += this.OnSendTournamentScoreInvalid;
		ValtelorAPI.onSendTournamentScoreFailure += this.OnSendTournamentScoreFailure;
		ValtelorAPI.onSendTournamentScoreException += this.OnSendTournamentScoreException;

	}

	private void DetachTournamentScoringEventHandlers()
	{
		ValtelorAPI.onSendTournamentScoreSuccess -= this.OnSendTournamentScoreSuccess;
		ValtelorAPI.onSendTournamentScoreInvalid -= this.OnSendTournamentScoreInvalid;
		ValtelorAPI.onSendTournamentScoreFailure -= this.OnSendTournamentScoreFailure;
		ValtelorAPI.onSendTournamentScoreException -= this.OnSendTournamentScoreException;
	}

	private void SendTournamentScores()
	{
		FFTournamentSettings settings = SingletonScript<TournamentSingleton>.Instance.CurrentSettings as FFTournamentSettings;
		// One entry per team, left then right, with goals as points and timeTaken fixed at 1.
		ScoreResponse[] scores =
			new ScoreResponse[2]
		{
			new ScoreResponse() { accountId = leftSide_Team.accountId, points = leftSide_Team.goals, timeTaken = 1 },
			new ScoreResponse() { accountId = rightSide_Team.accountId, points = rightSide_Team.goals, timeTaken = 1 },
		};

		ValtelorAPI.SendTournamentScore(settings, scores);
	}

	private void OnSendTournamentScoreSuccess(Valtelor.Services.Responses.ValtelorResponse response)
	{
		// Success and invalid responses are only logged at debug level; failures and exceptions go
		// to the error log.
		Playfield.Log.d(response.getMessage());
	}

	private void OnSendTournamentScoreInvalid(Valtelor.Services.Responses.ValtelorResponse response)
	{
		Playfield.Log.d(response.getMessage());
	}
	
	private void OnSendTournamentScoreFailure(string error)
	{
		Playfield.Log.e(error);
	}

	private void OnSendTournamentScoreException(Exception ex)
	{
		Playfield.Log.e( "EXCEPTION", ex);
	}
	////////////////////////////////////////////////////////////
	#endregion TournamentScoring

	#region IGameStatusUpdater
	public void AddStatusUpdater(IGameStatusUpdater updater)
	{
		// Updaters are kept in insertion order, which is the order their strings appear in
		// StatusUpdate; adding the same updater twice lists it twice.
		updaters.Add(updater);
	}
	
	public void ReleaseStatusUpdaters()
	{
		updaters.Clear();
	}
	
	void StatusUpdate()
	{
		if(stateLoggingActivated)
		{
			// Starting from null works because C# treats null as empty in concatenation. With no
			// updaters the value stays null and nothing is sent, but two updaters that return
			// empty strings still give two newline characters, which are sent.
			string statusString = null;
			foreach(IGameStatusUpdater gsu in updaters)
			{
				statusString += gsu.GetStatusString() + "\n";
			}
			if(!string.IsNullOrEmpty(statusString))
			{
				ValtelorAPI.SendAnalytic("GameState", statusString);
				Log.d(statusString);
			}
		}

	}
	
	public string GetStatusString()
	{
		// This controller adds nothing of its own to the status report.
		return string.Empty;
	}
	#endregion IGameStatusUpdater

	protected virtual void SendAnalyticForCompletion()
	{
		ValtelorAPI.SendAnalytic("Pass_Complete");
	}

	protected virtual void SendAnalyticForIncompletion()
	{
		ValtelorAPI.SendAnalytic("Pass_Incomplete");
	}

	protected virtual void SendAnalyticForGoal()
	{
		ValtelorAPI.SendAnalytic("Goal");
	}

	protected virtual void SendAnalyticForShot()
	{
		ValtelorAPI.SendAnalytic("Shot");
	}

	protected virtual void SendAnalyticForTurnover()
	{
		ValtelorAPI.SendAnalytic("Turnover");
	}

	protected virtual void SendAnalyticForPenalty()
	{
		ValtelorAPI.SendAnalytic("Penalty");
	}

	protected virtual void SendAnalyticForQuit()
	{
		ValtelorAPI.SendAnalytic("Quit");
	}

	protected virtual void SendAnalyticForPeriodStart(int period)
	{
		// Only periods 1 and 2 send an event; other values are ignored.
		switch (period)
		{
			case 1:
				ValtelorAPI.SendAnalytic("1st_Half_Start");
				break;
			case 2:
				ValtelorAPI.SendAnalytic("2nd_Half_Start");
				break;
		}
	}

	protected virtual void SendAnalyticForPeriodComplete(int period)
	{
		switch (period)
		{
			case 1:
				ValtelorAPI.SendAnalytic("1st_Half_Complete");
				break;
			case 2:
				ValtelorAPI.SendAnalytic("2nd_Half_Complete");
				break;
		}
	}

	protected virtual void SendAnalyticForGameOver()
	{
		ValtelorAPI.SendAnalytic("Game_Over");
	}

	private void DetachRedeemTicketHandlers()
	{
		ValtelorAPI.TicketAPI.onRedeemTicketSuccess -= this.OnRedeemSuccess;
		ValtelorAPI.TicketAPI.onRedeemTicketInvalid -= this.OnRedeemInvalid;
		ValtelorAPI.TicketAPI.onRedeemTicketFailure -= this.OnRedeemError;
		ValtelorAPI.TicketAPI.onRedeemTicketException -= this.OnRedeemException;
	}
	
	private void AttachRedeemTicketHandlers()
	{
		ValtelorAPI.TicketAPI.onRedeemTicketSuccess += this.OnRedeemSuccess;
		ValtelorAPI.TicketAPI.onRedeemTicketInvalid += this.OnRedeemInvalid;
		ValtelorAPI.TicketAPI.onRedeemTicketFailure += this.OnRedeemError;
		ValtelorAPI.TicketAPI.onRedeemTicketException += this.OnRedeemException;
	}

    private void OnRedeemSuccess(Valtelor.Services.Responses.Common.ProfileResponse response)
    {
		// Posting the message registered in Start reuses OnBuyAccuracyBonusClicked to apply the
		// unblockable shot after a successful redeem.
		Extensions.PostMessage("OnBuyAccuracyBonusClicked");
    }
    
    private void OnRedeemInvalid(Valtelor.Services.Responses.ValtelorResponse response)
    {
        // Once the player closes the alert with the server's message, OnNotEnoughTicketsForRedeem
        // checks the balance and offers the coin dialogs if it is short.
        DialogManager.Instance.ShowAlert(response.getMessage(), OnNotEnoughTicketsForRedeem);
    }

    private void OnRedeemError(string error)
    {
        // The error text is shown as it is, and closing the alert restores touch input.
        DialogManager.Instance.ShowAlert(error, EnableTouchInput);
    }

    private void OnRedeemException(Exception e)
    {
        UnityEngine.Debug.LogException(e);
        // The exception goes to the Unity log while the player sees localized server-error text;
        // closing the alert restores touch input.
        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"], EnableTouchInput);
    }
}
