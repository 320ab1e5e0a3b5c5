/*
 * Adapts the base game controller for a match played across two devices. Local actions are
 * mirrored as integer condition codes sent through MessageHandler, and codes coming in are
 * replayed by ReceivedMessage. Two flags, receivedMessageToPause and receivedMessageToQuit, tell
 * whether the current pause or quit began here or on the other device. They decide whether to send
 * a message or only update the local UI. MPTeamController supplies turn ownership, which gates
 * touch input, HUD buttons, dialog buttons and most analytics. As a result only the device on turn
 * can act or report.
 */
using UnityEngine;
using System.Collections;

public class MPGameController : GameController {

	private const string _OTHER_PLAYERS_PAUSED_THE_GAME = "Other Players paused the game";
	private const string _OTHER_PLAYERS_EXITED_THE_GAME = "Other Players exited the game";
	
	/// <summary>
	/// The integer value of each entry travels as parameters[1] after the listener id. Both devices
	/// must agree on this order.
	/// </summary>
	public enum GameControllerMessageConditions
	{
		PAUSE_GAME = 0,
		EXIT_PAUSE,
		EXIT_GAME,
		EXIT_GAME_CONFIRMED,
		EXIT_GAME_DECLINED,
	}
	
	public MessageHandler messageSender;
	public MPTeamController teamController;
	public iPhoneTouchListner touchListner;
	
	/// <summary>
	/// Set when the other device started the exit, so local quit and no-quit handling skips sending
	/// a reply.
	/// </summary>
	private bool receivedMessageToQuit;
	/// <summary>
	/// Set when the pause came from the other device. The pause dialog then opens with its buttons
	/// disabled, and back or quit clears the flag instead of sending a message.
	/// </summary>
	private bool receivedMessageToPause;

	public GameObject PauseDialogPrefab;
	
	public override void Start ()
	{
		base.Start ();
		
		// Any lost connection hides the pause dialog. OnDestroy removes this handler, but only
		// when the reconnection manager still exists.
		FFReConnectionMgr.Instance.onLostConnection += HidePauseMenu;
	}

	public override void OnDestroy ()
	{
		base.OnDestroy ();
		
		if(FFReConnectionMgr.InstanceExists())
			FFReConnectionMgr.Instance.onLostConnection -= HidePauseMenu;
	}
	
	private void HidePauseMenu()
	{
		Extensions.PostMessage("HidePauseDialog");
	}
	
	protected override void SetupTeams ()
	{
		// A stored "Right" offense makes the left side active; any other value, including an empty
		// or missing one, makes the right side active. The turn owner is set before
		// base.SetupTeams runs.
		offenceTeam = PlayerPrefs.GetString("Offense");
		if(offenceTeam=="Right")
		{
			teamController.setActiveTeam(Sides.LEFT_SIDE);
			
		}
		else
		{
			teamController.setActiveTeam(Sides.RIGHT_SIDE);
		}
		base.SetupTeams();
	}
	
	// The device on turn is the one whose side shoots.
	public override void switchTeam(Vector3 strikerPosition, bool showOptions)
	{
		// Flips the turn owner before the base switch runs, so the base logic already sees the new
		// active side.
		teamController.switchTeam();
		base.switchTeam(strikerPosition, showOptions);
	}

	public void sendSynchronizeMessage()
	{
		ArrayList arrayList = new ArrayList();
		
		// Sends an empty list, so the message is only the listener id. MessageHandler stops
		// dispatching incoming messages until the native layer reports that synchronization is
		// done.
		messageSender.sendSynchronizeMessage(messageListnerID,arrayList);
	}
	
	public void showTerminateGameDialog()
	{
		// Runs the base quit directly. This skips the multiplayer score report and the
		// EXIT_GAME_CONFIRMED message that the override below adds.
		base.quitMenuYesButtonAction();
	}
	
	/// <summary>
	/// Overloads taking MessageParams forward to the parameterless overrides, giving them the
	/// signature message callbacks need.
	/// </summary>
	private void quitMenuNoButtonAction(MessageParams msg)
	{
		this.quitMenuNoButtonAction();
	}
	
	protected override void quitMenuNoButtonAction ()
	{
		base.quitMenuNoButtonAction ();
		// When the other device began the exit, nothing is sent back. Otherwise the other device
		// learns the quit was declined.
		if(receivedMessageToQuit)
		{
			
		}
		else
		{
			ArrayList arrayList = new ArrayList()
			;			
			int noMessageType = ((int)GameControllerMessageConditions.EXIT_GAME_DECLINED);
			arrayList.Add(string.Empty+noMessageType);
			messageSender.sendMessage(messageListnerID,arrayList);
		}
	}
	
	private void quitMenuYesButtonAction(MessageParams msg)
	{
		this.quitMenuYesButtonAction();
	}
	
	protected override void quitMenuYesButtonAction ()
	{
		// For multiplayer or tournament games, reports the quit as a win only when this device's
		// team leads. For example, left 2 and right 1 gives true for the left device, and a tie
		// gives false on both devices.
		if(GameTypeIsMultiplayer(true))
		{
			bool isWinner = false;
			if(leftSide_Team==teamController.getDeviceTeam())
			{
	            isWinner = leftSide_Team.goals>rightSide_Team.goals;
			}
			else
			{
	            isWinner = rightSide_Team.goals>leftSide_Team.goals;
			}
			
	        scoreHandler.OnQuit(gameType,isWinner);
		}
		
		// The base quit is deferred by half a second, so the confirmation message below is sent
		// first.
		Invoke("BaseQuitMenuYesButtonAction",0.5f);
		if(receivedMessageToQuit)
		{
		}
		else
		{
			ArrayList arrayList = new ArrayList()
			;			
			int yesMessageType = ((int)GameControllerMessageConditions.EXIT_GAME_CONFIRMED);
			arrayList.Add(string.Empty+yesMessageType);
			messageSender.sendMessage(messageListnerID,arrayList);
		}
	}
	
	private void BaseQuitMenuYesButtonAction()
	{
		base.quitMenuYesButtonAction();
	}
	
	protected override void ShowQuitMenu ()
	{
		// The isShowingQuitDialog guard keeps repeated calls from stacking dialogs. The pause
		// dialog is hidden first so the quit dialog replaces it.
		if(!isShowingQuitDialog)
		{
			Extensions.PostMessage("HidePauseDialog");
			
			MessageParams quitDialogParams = new MessageParams("CreateDialog");
			
			quitDialogParams["Prefab"] = QuitDialogPrefab;
			quitDialogParams["Text"] = "Are you sure you want to quit the current game and return to the main menu?";
			quitDialogParams["ChoiceOneText"] = "YES";
			quitDialogParams["ChoiceTwoText"] = "NO";
			quitDialogParams["ChoiceOneMessage"] = "OnClickQuitYes";
			quitDialogParams["ChoiceTwoMessage"] = "OnClickQuitNo";
			
			// Only the device on turn can answer yes or no. The other device sees the dialog with
			// both choices disabled.
			if(teamController.getIsActiveTeamOnDevice())
			{
				quitDialogParams["ChoiceOneEnabled"] = true;
				quitDialogParams["ChoiceTwoEnabled"] = true;
			}
			else
			{
				quitDialogParams["ChoiceOneEnabled"] = false;
				quitDialogParams["ChoiceTwoEnabled"] = false;
			}
	
			
			MessengerService.Instance.PostMessage(quitDialogParams, MessageMode.Immediate);
			isShowingQuitDialog=true;
		}
	}
	
	protected override void pauseMenuQuitButtonAction ()
	{
		base.pauseMenuQuitButtonAction ();
		// When the pause came from the other device, this clears the flag and shows an alert whose
		// callback runs the base quit. Otherwise it sends EXIT_GAME so the other device learns an
		// exit is pending.
		if(receivedMessageToPause)
		{
			receivedMessageToPause=false;

			Extensions.PostMessage("HidePauseDialog");
			
			DialogManager.Instance.ShowAlert(_OTHER_PLAYERS_EXITED_THE_GAME,base.quitMenuYesButtonAction);
		}
		else
		{
			ArrayList arrayList = new ArrayList();
			
			int quitMessageType = ((int)GameControllerMessageConditions.EXIT_GAME);
			arrayList.Add(string.Empty+quitMessageType);
			
			messageSender.sendMessage(messageListnerID,arrayList);
		}
	}
	
	protected override void pauseMenuBackButtonAction ()
	{
		base.pauseMenuBackButtonAction ();
		// A remotely started pause is closed locally. A locally started one is mirrored to the
		// other device with EXIT_PAUSE, which then runs this method with its flag set.
		if(receivedMessageToPause)
		{
			receivedMessageToPause=false;
			Extensions.PostMessage("HidePauseDialog");   
		}
		else
		{
			ArrayList arrayList = new ArrayList();
			
			int backMessageType = ((int)GameControllerMessageConditions.EXIT_PAUSE);
			arrayList.Add(string.Empty+backMessageType);
			
			messageSender.sendMessage(messageListnerID,arrayList);
		}
	}


	protected override void ConfirmPauseAction()
	{
		MessageParams pauseDialogParams = new MessageParams("ShowPauseDialog");

		pauseDialogParams["Text"] = "Paused";
		pauseDialogParams["ChoiceOneText"] ="QUIT";
		pauseDialogParams["ChoiceTwoText"] ="BACK";
		pauseDialogParams["ChoiceOneMessage"] ="OnClickPauseQuit";
		pauseDialogParams["ChoiceTwoMessage"] ="OnClickPauseBack";
		// A device that did not start the pause gets a dialog it cannot operate.
		if(receivedMessageToPause)
		{
			pauseDialogParams["ChoiceOneEnabled"] = false;
			pauseDialogParams["ChoiceTwoEnabled"] = false;
		}
		else
		{
			pauseDialogParams["ChoiceOneEnabled"] = true;
			pauseDialogParams["ChoiceTwoEnabled"] = true;
		}
		
		MessengerService.Instance.PostMessage(pauseDialogParams, MessageMode.Immediate);
	}

	public override void pauseButtonAction ()
	{
		base.pauseButtonAction ();

		// Only a locally started pause is broadcast. When ReceivedMessage sets the flag and calls
		// this method, nothing is sent back.
		if(!receivedMessageToPause)
		{
			ArrayList arrayList = new ArrayList();
			int pauseMessageType = ((int)GameControllerMessageConditions.PAUSE_GAME);
			arrayList.Add(string.Empty+pauseMessageType);
			messageSender.sendMessage(messageListnerID,arrayList);
		}
	}

	public override void enableUserPlay (bool enabled)
	{
		base.enableUserPlay (enabled);
		// Touch is always disabled first, then re-enabled only when play is enabled and this
		// device owns the turn. So the waiting device never takes touch input.
		touchListner.DisableTouchInput();
		if(enabled && teamController.getIsActiveTeamOnDevice())
		{
			touchListner.EnableTouchInput();
		}
	}

	protected override void ToggleHUDButtons (bool enabled)
	{
		if(enabled)
		{
			// A request to enable is downgraded to false when this device is not on turn. The
			// cheat button is forced off in every case.
			enabled = teamController.getIsActiveTeamOnDevice();
		}
		base.ToggleHUDButtons(enabled);
		UIButtonCheat.isEnabled = false;
	}

	public override void OnClickBackStatsDialog (MessageParams mp)
	{
		// Asks for synchronization before leaving the stats dialog, which holds incoming message
		// dispatch until both sides are ready.
		sendSynchronizeMessage();
		base.OnClickBackStatsDialog(mp);
	}

	public override void ReceivedMessage(ArrayList parameters) {
		int moduleID;
		if(parameters.Count<1 || !int.TryParse(string.Empty+parameters[0], out moduleID))
			return;
		
		// Drops messages whose id does not match this listener or that carry no condition. For
		// example, "4/0" with listener id 4 arrives as PAUSE_GAME.
		if(messageListnerID!=moduleID || parameters.Count<2)
			return;

		int conditionValue;
		if(!int.TryParse(string.Empty+parameters[1], out conditionValue))
			return;
		GameControllerMessageConditions messageCondition = (GameControllerMessageConditions )(conditionValue);
		switch(messageCondition)
		{
		case GameControllerMessageConditions.PAUSE_GAME:
			receivedMessageToPause=true;
			pauseButtonAction();
			break;
		case GameControllerMessageConditions.EXIT_PAUSE:
			pauseMenuBackButtonAction();
			break;
		case GameControllerMessageConditions.EXIT_GAME:
			// EXIT_GAME only records that the other device is exiting. The confirm or decline that
			// follows does the work.
			receivedMessageToQuit =true;
			
			break;
		case GameControllerMessageConditions.EXIT_GAME_CONFIRMED:
			pauseMenuQuitButtonAction();
			break;
		case GameControllerMessageConditions.EXIT_GAME_DECLINED:
			receivedMessageToQuit =false;
			pauseMenuBackButtonAction();
			break;
		}
	}
	
	protected override void SendAnalyticForCompletion ()
	{
		// Per-play analytics are sent only from the device on turn, so each event is counted once
		// per match. Quit and game-over events below are sent from both devices.
		if(GameTypeIsMultiplayer(true) && teamController.getIsActiveTeamOnDevice())
			base.SendAnalyticForCompletion ();
	}
	protected override void SendAnalyticForIncompletion ()
	{
		if(GameTypeIsMultiplayer(true) && teamController.getIsActiveTeamOnDevice())
			base.SendAnalyticForIncompletion ();
	}
	protected override void SendAnalyticForGoal ()
	{
		if(GameTypeIsMultiplayer(true) && teamController.getIsActiveTeamOnDevice())
			base.SendAnalyticForGoal ();
	}
	protected override void SendAnalyticForShot ()
	{
		if(GameTypeIsMultiplayer(true) && teamController.getIsActiveTeamOnDevice())
			base.SendAnalyticForShot ();
	}
	protected override void SendAnalyticForTurnover ()
	{
		if(GameTypeIsMultiplayer(true) && teamController.getIsActiveTeamOnDevice())
			base.SendAnalyticForTurnover ();
	}
	protected override void SendAnalyticForPenalty ()
	{
		if(GameTypeIsMultiplayer(true) && teamController.getIsActiveTeamOnDevice())
			base.SendAnalyticForPenalty ();
	}

	protected override void SendAnalyticForQuit ()
	{
		if(GameTypeIsMultiplayer(true))
			base.SendAnalyticForQuit ();
	}

	protected override void SendAnalyticForPeriodStart (int period)
	{
		base.SendAnalyticForPeriodStart (period);
	}

	protected override void SendAnalyticForPeriodComplete (int period)
	{
		base.SendAnalyticForPeriodComplete (period);
	}

	protected override void SendAnalyticForGameOver ()
	{
		if(GameTypeIsMultiplayer(true))
			base.SendAnalyticForGameOver ();
	}

	public override bool IsLocalDeviceLeftSide ()
	{
		return teamController.getDeviceTeam()	==	leftSide_Team;
	}
	
	public override bool GameTypeIsMultiplayer (bool checkTournamentAlso)
	{		
		// With the flag false only MULTIPLAYER counts. With it true, TOURNAMENT counts as well;
		// for example, a TOURNAMENT game gives false, then true.
		bool result = gameType == ScoreHandler.GameType.MULTIPLAYER;
		if(checkTournamentAlso)
			result|=(gameType==ScoreHandler.GameType.TOURNAMENT);
		return result;
			
	}
	
	public override bool GameTypeIsSinglePlayer(bool checkTournamentAlso)
	{
		// This controller never reports single-player, whatever the flag says.
		return false;
			
	}
}
