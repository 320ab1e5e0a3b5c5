/*
 * Keeps a striker flick in step across two devices. The device on turn sends the flick end
 * position when an action starts, and the other device rebuilds that position from the message and
 * runs the same flick. While it is not this device's turn, setting up for a flick posts
 * PAUSE_QUEUE right away. Both the send and the flick depend on MPTeamController's turn state.
 */
using UnityEngine;
using System.Collections;

public class MPStrikerController : StrikerController {

	public enum StrikerMessageConditions
	{
		FLICK_STRIKER = 0,
	}
	
	public MessageHandler messageSender;
	public MPTeamController teamController;
	
	
	public override void initStrikerForFlick ()
	{
		base.initStrikerForFlick ();
		if(!teamController.getIsActiveTeamOnDevice())
		{
			
			Extensions.PostMessageImmediately(MessageHandler.PAUSE_QUEUE);
		}
	}
	
	protected override void OnActionStarted()
	{
		// The flick is sent before the base action runs. SendPFFlickStrikerMessage does nothing
		// off turn.
		SendPFFlickStrikerMessage(actionLocation.Value);
		base.OnActionStarted();
	}

	// FLICK_STRIKER x y z from the device on turn: the same shot is taken here.
	public override void ReceivedMessage(ArrayList parameters)
	{
		// Indices 2 to 4 follow the listener id at 0 and the condition at 1. For example,
		// "1/0/0.5/0/3.2/0" gives a position of (0.5, 0, 3.2).
		actionLocation = new Vector3(float.Parse((string)parameters[2]), float.Parse((string)parameters[3]), float.Parse((string)parameters[4]));
		flickStriker(actionLocation.Value);
	}

	private void SendPFFlickStrikerMessage(Vector3 endposition)
	{
		if(teamController.getIsActiveTeamOnDevice())
		{
			ArrayList arrayList = new ArrayList();
			int strikeID = (int)StrikerMessageConditions.FLICK_STRIKER;
			arrayList.Add(string.Empty+strikeID);
			arrayList.Add(string.Empty+endposition.x);
			arrayList.Add(string.Empty+endposition.y);
			arrayList.Add(string.Empty+endposition.z);
			arrayList.Add(string.Empty+0f);
			
			
			messageSender.sendMessage(messageListnerID,arrayList);
		}
	}
}
