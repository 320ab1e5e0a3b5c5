/*
 * Relays string messages between this game and the connected peer and tracks when both sides are
 * ready. Outgoing text is wrapped in a one-item dictionary under MESSAGE_ID and sent through
 * FFPFController to the peer held by FFReConnectionMgr, with a selector naming the receiving
 * method. Incoming plain messages wait in messageQueue until polled with getMessageCount and
 * getMessage. Two handshakes run alongside: synchronize messages, counted as sent and received,
 * and handler activations, counted against getTotalPlayers. Waiting and connection alerts are
 * shown and hidden by posting named messages.
 */
using System;
using System.Collections.Generic;
using Playfield;
using UnityEngine;

public partial class FFMessageHandler:SingletonScript<FFMessageHandler>,FFMessageQueueDelegator,FFReConnectionMgrDelegator
{

	public const string MESSAGE_ID="Unity_Message";

	public const string WAIT_FOR_OTHER_PLAYERS="Please Wait For other Player...";

	public const string LOST_CONNECTION_WITH_PLAYER="Lost Connection with a Player, reconnecting ...";

	public const string RECONNECTION_FAILED="Reconnection failed with Player";

	public const string RECEIVED_SYCHRONIZE_MESSAGE="RECEIVED_SYNCHRONIZE_MESSAGE";

	public const string SENT_SYNCHRONIZE_MESSAGE="SENT_SYNCHRONIZE_MESSAGE";

	/// <summary>
	/// Filled by messageReceived and drained by getMessage; Queue.Dequeue throws on an empty queue,
	/// so callers check getMessageCount first.
	/// </summary>
	private Queue<string> messageQueue;

	/// <summary>
	/// Holds received synchronize messages; sendSynchronizeMessage compares its length with the
	/// number of other players, and it is emptied once synchronizationDone succeeds.
	/// </summary>
	private Queue<string> synchronizeMessageQueue;

	/// <summary>
	/// Holds two counters, sent and received, stored as objects and read back through
	/// Convert.ToInt32; they grow across rounds and return to zero only in
	/// ResetSynchronizationCounts.
	/// </summary>
	private Dictionary<string,object> synchronizeMessageCounts;

	/// <summary>
	/// Counts the local startMessageHandler call plus each activation notice from the peer;
	/// activateMessageHandler sets it back to zero once it equals the player total.
	/// </summary>
	public int totalMessageHandlersActivated;

	protected override	void InternalInit()
	{
		totalMessageHandlersActivated=0;
		messageQueue= new Queue<string>();
		synchronizeMessageQueue=new Queue<string>();
		synchronizeMessageCounts=new Dictionary<string, object>();
		// The counters must exist before sendSynchronizeMessage or synchronizationDone reads them,
		// or the dictionary lookup throws.
		ResetSynchronizationCounts();
		// Taking the delegator slot routes reconnection callbacks here; OnDestroy and
		// resetMessageHandler both check this slot.
		SingletonScript<FFReConnectionMgr>.Instance.delegator=this;
		SingletonScript<FFPFController>.Instance.addMessageListener(this);
	}

	void OnDestroy()
	{
		if(SingletonScript<FFReConnectionMgr>.InstanceExists())
		{
			// Clears the delegator only if it still points here, so a handler that has since taken
			// the slot keeps it.
			if(SingletonScript<FFReConnectionMgr>.Instance.delegator==this)
			{
				SingletonScript<FFReConnectionMgr>.Instance.delegator=null;
			}
		}

		if(messageQueue.IsNotNull())
		{
			messageQueue.Clear();
			messageQueue=null;
		}
		if(synchronizeMessageQueue.IsNotNull())
		{
			synchronizeMessageQueue.Clear();
			synchronizeMessageQueue=null;
		}
		removeLostConnectionAlert();
		removeRetryConnectionAlert();
		removeWaitAlert();
	}

	public int getMessageCount()
	{
		return messageQueue.Count;
	}

	public string getMessage()
	{
		return messageQueue.Dequeue();
	}

	public void sendMessage(string message)
	{
		Log.i("Sending Message :: {0}",message);

		Dictionary<string,object> dict=new Dictionary<string,object>();
		dict[MESSAGE_ID]=message;
		PFPortableData data= PFPortableData.PortableData();
		data.AddItem(dict);
		FFMessage msg=new FFMessage();
		msg.messageData=data;
		msg.peerID=SingletonScript<FFReConnectionMgr>.Instance.connectedPeerId;
		msg.selector="messageReceived";
		SingletonScript<FFPFController>.Instance.sendMessage(msg);
	}

	public void sendSynchronizeMessage(string message)
	{
		Log.d("FFMessageHandler :: sendSynchronizeMessage");
		int sentMessages=Convert.ToInt32(synchronizeMessageCounts[SENT_SYNCHRONIZE_MESSAGE]);
		sentMessages++;
		synchronizeMessageCounts[SENT_SYNCHRONIZE_MESSAGE]=sentMessages;

		Dictionary<string,object> dict=new Dictionary<string,object>();
		dict[MESSAGE_ID]=message;
		PFPortableData data= PFPortableData.PortableData();
		data.AddItem(dict);
		FFMessage msg=new FFMessage();
		msg.messageData=data;
		msg.peerID=SingletonScript<FFReConnectionMgr>.Instance.connectedPeerId;
		msg.selector="receivedSynchronizeMessage";
		SingletonScript<FFPFController>.Instance.sendMessage(msg);

		int totalPlayers=getTotalPlayers();
		// Shows the wait alert while fewer synchronize messages have arrived than there are other
		// players: with four players and one received, 3 > 1 shows it.
		if(totalPlayers-1>synchronizeMessageQueue.Count)
		{
			showWaitAlert();
		}
	}

	public bool synchronizationDone()
	{
		bool isSynchronized=false;
		int totalPlayers=getTotalPlayers();

		Log.t("FFMessageHandler","FFMessageHandler :: synchronizationDone :: {0}-{1}",synchronizeMessageQueue,totalPlayers);
		int sendSynchronizationMessages=Convert.ToInt32(synchronizeMessageCounts[SENT_SYNCHRONIZE_MESSAGE]);
		int receivedSynchronizationMessages=Convert.ToInt32(synchronizeMessageCounts[RECEIVED_SYCHRONIZE_MESSAGE]);
		Log.d("Testing :: FFMessageHandler :: synchronizationDone :: sent {0} : received {1}",
		      sendSynchronizationMessages,receivedSynchronizationMessages); 
		// Compares cumulative totals, not per-round counts: sent 3 and received 3 counts as done,
		// which hides the wait alert and discards the received messages.
		if(sendSynchronizationMessages==receivedSynchronizationMessages)
		{
			isSynchronized=true;
			removeWaitAlert();
			synchronizeMessageQueue.Clear();
		}

		return isSynchronized;
	}

	public void resetMessageHandler()
	{
		Log.d("Testing :: FFMessageHandler :: resetMessageHandler");
		// Resets only while this handler is the current reconnection delegator.
		if(SingletonScript<FFReConnectionMgr>.Instance.delegator==this)
		{
			messageQueue.Clear();
			synchronizeMessageQueue.Clear();
			ResetSynchronizationCounts();
			totalMessageHandlersActivated=0;
			removeLostConnectionAlert();
			removeRetryConnectionAlert();
			removeWaitAlert();
		}
	}

	/// <summary>
	/// Unpacks the layout sendMessage builds: the first item, under the MESSAGE_ID key.
	/// </summary>
	private void messageReceived(PFPortableData in_messageData, string in_peer)
	{
		Dictionary<string,object> dict=(Dictionary<string,object>)in_messageData.ItemAtIndex(0);
		string message=(string)dict[MESSAGE_ID];
		messageReceived(message);
	}

	public void messageReceived(string messageData)
	{
		Log.d("FFMessageHandler :: Message Received :: {0}",messageData);
		messageQueue.Enqueue(messageData);
	}

	/// <summary>
	/// The payload is ignored; the arrival of the notice is the signal.
	/// </summary>
	private void messageHandlerActivated(PFPortableData in_messageData, string in_peer)
	{
		
		totalMessageHandlersActivated++;
		Log.d("FFMessageHandler :: messageHandlerActivated :: {0}",totalMessageHandlersActivated);
	}

	private void receivedSynchronizeMessage(PFPortableData in_messageData, string in_peer)
	{
		Log.d("Testing :: FFMessageHandler :: receivedSynchronizeMessage");
		Dictionary<string,object> dict=(Dictionary<string,object>)in_messageData.ItemAtIndex(0);
		string message=(string)dict[MESSAGE_ID];
		receivedSynchronizeMessage(message);
	}
	
	public void receivedSynchronizeMessage(string messageData)
	{
		int receivedMessages=Convert.ToInt32(synchronizeMessageCounts[RECEIVED_SYCHRONIZE_MESSAGE]);
		receivedMessages++;
		synchronizeMessageCounts[RECEIVED_SYCHRONIZE_MESSAGE]=receivedMessages;
		Log.d("Testing :: FFMessageHandler :: receivedSynchronizeMessage :: received {0}",receivedMessages);
		synchronizeMessageQueue.Enqueue(messageData);
	}

	private void ResetSynchronizationCounts()
	{
		synchronizeMessageCounts[SENT_SYNCHRONIZE_MESSAGE]=0;
		synchronizeMessageCounts[RECEIVED_SYCHRONIZE_MESSAGE]=0;
	}

	/// <summary>
	/// Zero NO_OF_PLAYERS means two players and any other value means four; for example, 1 and 3
	/// both give 4.
	/// </summary>
	public int getTotalPlayers()
	{
		int numberOfmegaPackPlayers=FFUtility.GetGamePlayVar("NO_OF_PLAYERS",0);
		int totalPlayers=0;
		if(numberOfmegaPackPlayers==0)
		{
			totalPlayers=2;
		}
		else 
		{
			totalPlayers=4;
		}
		Log.t("FFMessageHandler","total players : {0}",totalPlayers);
		return totalPlayers;
	}

	/// <summary>
	/// Counts this side first, shows the wait alert unless the count already equals the total, then
	/// sends an empty notice with the selector messageHandlerActivated. With two players and the
	/// peer's notice already in, the count becomes 2 and no alert appears.
	/// </summary>
	public void startMessageHandler()
	{
		Log.d("Testing :: start message handler");
		totalMessageHandlersActivated++;
		int requiredPlayers=getTotalPlayers();
		Log.d("Testing :: startMessageHandler :: {0} - {1}",totalMessageHandlersActivated,requiredPlayers);
		if(requiredPlayers!=totalMessageHandlersActivated)
		{
			showWaitAlert();
		}
		FFMessage message=new FFMessage();
		message.messageData=PFPortableData.PortableData();;
		message.peerID=SingletonScript<FFReConnectionMgr>.Instance.connectedPeerId;
		message.selector="messageHandlerActivated";
		SingletonScript<FFPFController>.Instance.sendMessage(message);
	}

	/// <summary>
	/// Returns true only when the count exactly equals the player total, then zeroes it for the
	/// next round and hides the wait alert; a count above the total stays false until reset.
	/// </summary>
	public bool activateMessageHandler()
	{
		Log.d("Testing :: activate message handler");
		bool isMessageHandlerActivatedForAll=false;
		int requiredPlayers=getTotalPlayers();
		Log.d("Testing :: activateMessageHandler :: {0} - {1}",totalMessageHandlersActivated,requiredPlayers);
		if(requiredPlayers==totalMessageHandlersActivated)
		{
			Log.i("Testing :: Message handlers are activated for all players");
			isMessageHandlerActivatedForAll=true;
			totalMessageHandlersActivated=0;
			removeWaitAlert();
		}
		return isMessageHandlerActivatedForAll;
	}

	private void removeAlert(GameObject alert)
	{
		MessengerService.Instance.PostMessage("DestroyDialog");
	}

	private void showWaitAlert()
	{
		Log.i("show wait alert");
		// The alert helpers only post named messages, and whatever listens for "ShowWaiting" and
		// the others does the display.
		Extensions.PostMessage("ShowWaiting");
	}

	private void removeWaitAlert()
	{
		Log.i("remove wait alert");
		Extensions.PostMessage("HideWaiting");
	}

	private void showLostConnectionAlert()
	{
		Log.i("show lost connection alert");
		Extensions.PostMessage("ShowLostConn");
	}

	private void removeLostConnectionAlert()
	{
		Log.i("remove lost connection alert");
		Extensions.PostMessage("HideLostConn");
	}

	private void showRetryConnectionAlert()
	{
		Log.i("show retry connection alert");
		Extensions.PostMessage("ShowRetryConn");
	}

	private void removeRetryConnectionAlert()
	{
		Log.i("remove retry connection alert");
		Extensions.PostMessage("HideRetryConn");
	}

	/// <summary>
	/// The reconnection callbacks toggle only the retry alert; the lost-connection alert is removed
	/// only by resetMessageHandler and OnDestroy.
	/// </summary>
	public void reconnectionWithPeerFailed(string peerID)
	{
		Log.d("Testing :: FFMessageHandler :: reconnectionWithPeerFailed");
		showRetryConnectionAlert();
	}

	public void reconnectionWithPeerSucceeded(string peerID)
	{
		Log.d("Testing :: FFMessageHandler :: reconnectionWithPeerSucceeded");
		removeRetryConnectionAlert();
	}

	public void displayAlertForPeerDisconnedted()
	{
	}

	public void againStartTheSameGame()
	{
	}

	public void peerDisconnected(string peerID)
	{
	}
}
