/*
 * Runs the coin toss for a two-device match by mirroring each local choice to the other device
 * through MessageHandler. Only the device whose side is active, or that won the toss, sends a
 * message; the other device replays what it receives and shows a timed waiting dialog in the
 * meantime. This keeps replays from echoing back. Messages arrive as slash-separated strings split
 * into a list: index 0 is the listener id, index 1 is a Messages value and index 2 is an optional
 * integer payload. Both choice paths schedule ExitCoinToss after two seconds, which moves on to
 * the MPGamePlay scene name set in Start.
 */
using UnityEngine;
using System.Collections;

public class MPCoinToss : CoinToss {
	
	/// <summary>
	/// Lengths passed to ShowTimedDialog: the long one while waiting for the other player, the
	/// short one after a final choice.
	/// </summary>
	private const float _LONG_ALERT_TIME = 120f;
	private const float _SHORT_ALERT_TIME = 2f;
	private const string _WAITING_FOR_CHOICE = "Waiting for {0} to choose heads or tails";
	
	public MessageHandler messageSender;
	public MPTeamController teamController;
	
	private enum Messages
	{
		SELECT_COIN_FACE = 0,
		START_COIN_ANIMATION,
		SELECT_DEFENSE,
		SELECT_OFFENSE,
	}
	
	public override void Start ()
	{
		base.Start ();
		_NextLevel = "MPGamePlay";
		// The left side always calls the coin, so only the left device sends its upFace value and
		// opens the selection UI. The right device shows the waiting text built from the left
		// team's user name.
		teamController.setActiveTeam(Sides.LEFT_SIDE);
		if(teamController.getIsActiveTeamOnDevice())
		{
			ArrayList arrayList = new ArrayList();
			int index = (int)Messages.SELECT_COIN_FACE;
			// Sends two entries, for example "0" and the upFace value, which the other device
			// receives as parameters[1] and parameters[2].
			arrayList.Add(string.Empty+index);
			arrayList.Add(string.Empty+upFace);


			messageSender.sendMessage(messageListnerID,arrayList);
			
			// Opens the selection after a 0.1 delay rather than at once.
			Invoke("ShowCoinTossSelection",0.1f);
		}
		else
		{
			message = string.Format(_WAITING_FOR_CHOICE,leftSide_Team.userName);
			DialogManager.Instance.ShowTimedDialog(_LONG_ALERT_TIME,message);
		}
	}
	
	protected override void StartCoinTossAnimation (int choiceMade)
	{
		base.StartCoinTossAnimation (choiceMade);
		// A receiving device replays this through ReceivedMessage, but it is not the active side,
		// so it does not send the choice back.
		if(teamController.getIsActiveTeamOnDevice())
		{
			ArrayList arrayList = new ArrayList();
			int index = (int)Messages.START_COIN_ANIMATION;
			arrayList.Add(string.Empty+index);
			arrayList.Add(string.Empty+choiceMade);
			
			
			messageSender.sendMessage(messageListnerID,arrayList);
		}
	}
	
	public override void CheckResult ()
	{
		base.CheckResult ();
	}
	
	public override void ReceivedMessage(ArrayList parameters) {
		int msgValue;
		// Parameters are checked by count and integer parse, and bad input returns without effect.
		// For example, "3/1/0" routes here with msgValue 1 (START_COIN_ANIMATION) and payload 0.
		if(parameters.Count<2 || !int.TryParse(string.Empty+parameters[1], out msgValue))
			return;
		Messages msg = (Messages)( msgValue);
		switch(msg)
		{
		case Messages.SELECT_COIN_FACE:
			int ranNumber;
			if(parameters.Count<3 || !int.TryParse(string.Empty+parameters[2], out ranNumber))
				break;
			createDiceFaces(ranNumber);
			break;
		case Messages.START_COIN_ANIMATION:
			int choiceMade;
			if(parameters.Count<3 || !int.TryParse(string.Empty+parameters[2], out choiceMade))
				break;
			StartCoinTossAnimation(choiceMade);
			break;
		case Messages.SELECT_DEFENSE:
			DefenseButtonAction();
			break;
		case Messages.SELECT_OFFENSE:
			OffenseButtonAction();
			break;
		}
	}
	
	
	public override void DefenseButtonAction ()
	{
		base.DefenseButtonAction();
		// Only the toss winner broadcasts the side choice. The loser, reaching this point through
		// ReceivedMessage, instead sees the current message for the short alert time.
		if(teamController.getDeviceTeam()==winner)
		{
			ArrayList arrayList = new ArrayList();
			int index = (int)Messages.SELECT_DEFENSE;
			arrayList.Add(string.Empty+index);
			
			messageSender.sendMessage(messageListnerID,arrayList);
		}
		else
		{
			DialogManager.Instance.ShowTimedDialog(_SHORT_ALERT_TIME,message);
		}
		Invoke("ExitCoinToss",_SHORT_ALERT_TIME);
	}
	
	public override void OffenseButtonAction()
	{
		base.OffenseButtonAction();
		if(teamController.getDeviceTeam()==winner)
		{
			ArrayList arrayList = new ArrayList();
			int index = (int)Messages.SELECT_OFFENSE;
			arrayList.Add(string.Empty+index);
			
			messageSender.sendMessage(messageListnerID,arrayList);
		}
		else
		{
			DialogManager.Instance.ShowTimedDialog(_SHORT_ALERT_TIME,message);
		}
		Invoke("ExitCoinToss",_SHORT_ALERT_TIME);
	}
	
	public override void ShowCoinTossOptionsSelection ()
	{
		// The options panel appears only on the winner's device. Other devices get the long
		// waiting dialog.
		if(teamController.getDeviceTeam()==winner)
		{
			base.ShowCoinTossOptionsSelection();
		}
		else
		{
			DialogManager.Instance.ShowTimedDialog(_LONG_ALERT_TIME,message);
		}
	}
	
	public override void ShowCoinTossSelection ()
	{
		if(teamController.getIsActiveTeamOnDevice())
		{
			base.ShowCoinTossSelection();
		}
		else
		{
			DialogManager.Instance.ShowTimedDialog(_LONG_ALERT_TIME,message);
		}
	}
}
