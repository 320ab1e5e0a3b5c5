/*
 * Carries messages between devices as slash-separated strings through the native FFMessageHandler,
 * and routes incoming ones to Parent listeners by index. Awake numbers the listeners and starts
 * the native side. Update then polls every tenth frame: it keeps trying to activate until that
 * succeeds, then dispatches one pending message per poll, unless a synchronization is in progress.
 * Outgoing text is the sender's listener id followed by its parameters. On receipt, the first
 * field picks the listener at that array index, so both devices need the same listener order.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (MessageListener))]
public class MessageHandler : MonoBehaviour {
	
	public const string PAUSE_QUEUE = "PauseMessageQueue";
	public const string UNPAUSE_QUEUE = "UnPauseMessageQueue";
	
	private const int SKIP_FRAME = 10;
	
	private MessageListener mListener;
	
	private bool messagingPaused;
	
	public Parent[] messageListners;
	
	private bool isMessageHandlerStarted;
	private bool isSynchronizing;
	// Initialize
	void Awake()
	{
		Playfield.Log.t("MessageHandler", "Unity :: MessageHandler :: Awake" );
		
		int counter = 0;
		startMessageHandler();
		
		// IDs follow array order, 0 to n-1. Routing on the other device depends on the same order.
		foreach(Parent listner in messageListners)
		{
			listner.messageListnerID = counter ;
			counter ++;
		}
		mListener = GetComponent<MessageListener>();
		
		mListener.AddMessageAction(PAUSE_QUEUE, PauseQueue);
		mListener.AddMessageAction(UNPAUSE_QUEUE, UnPauseQueue);
		
	}
	
	void Update () 
	{
		// Runs only on frames divisible by 10, so at most one message is handled per ten frames.
		// At 60 frames per second that is 6 a second.
		if(Time.frameCount%SKIP_FRAME==0)
		{
			if(isMessageHandlerStarted)
			{
				if(!isSynchronizing && !messagingPaused)
				{
					if(getMessageCount()>0)
					{
						Playfield.Log.t("UPDATE", "Unity :: MessageHandler :: Update :: disposeMessage");
						disposeMessage();
					}
				}
				else
				{

					Playfield.Log.t("UPDATE", "Unity :: MessageHandler :: Synchonizing" );
					// While synchronizing or paused, no messages are dispatched, and the
					// synchronizing flag is cleared once the native layer reports completion.
					if(synchronizationDone())
					{
						isSynchronizing = false;
					}
				}
			}
			else
			{
				Playfield.Log.t("UPDATE", "Unity :: MessageHandler :: Update :: isMessageHandlerStarted");
				isMessageHandlerStarted = activateMessageHandler();
			}
		}
	}
	
	private void PauseQueue(MessageParams msg)
	{
	}
	
	private void UnPauseQueue(MessageParams msg)
	{
	}
	
	//handles messages 
	private void disposeMessage()
	{
		string message = getMessage();
		Playfield.Log.t("MessageHandler", "Unity :: Message Received :: " + message);
		// The listener gets the whole split list, its own id included. For example, "2/1/5"
		// becomes ["2","1","5"] for listener 2, and an id that is non-numeric or out of range
		// drops the message.
		string[] temp = message.Split (new char[] {'/'});
		ArrayList msgParams = new ArrayList(temp);
		int senderID;
		if(!int.TryParse(string.Empty+msgParams[0], out senderID) || senderID<0 || senderID>=messageListners.Length)
			return;
		messageListners[senderID].ReceivedMessage(msgParams);
	}
	
	private string createMessage(int messageSenderID,ArrayList parameters)
	{
		string message = string.Empty+messageSenderID;
		// Each parameter must be a string, or the foreach cast throws, and it must not contain
		// '/', or the receiver splits it. For example, id 3 with ["0","4"] gives "3/0/4".
		foreach(string s in parameters)
		{
			message+= "/"+s;
		}
		return message;
	}
	
	public void sendMessage(int messageSenderID, ArrayList parameters)
	{
		string message = createMessage(messageSenderID,parameters);
		sendMessage(message);
	}
	
	private void sendMessage(string message)
	{
		Playfield.Log.t("MessageHandler", "Unity :: Sending Message :: "+ message);
		if(FFMessageHandler.InstanceExists())
		{
			FFMessageHandler.Instance.sendMessage(message);
		}
	}
	
	public void sendSynchronizeMessage(int messageSenderID,ArrayList parameters)
	{
		// Set before sending so Update stops dispatching at once.
		isSynchronizing = true;
		string message = createMessage(messageSenderID,parameters);
		sendSynchronizeMessage(message);
	}
	
	private void sendSynchronizeMessage(string message)
	{
		Playfield.Log.t("MessageHandler", "Unity :: Sending Synchronize Message :: "+ message);
		if(FFMessageHandler.InstanceExists())
		{
			FFMessageHandler.Instance.sendSynchronizeMessage(message);
		}
	}
	
	
	private bool synchronizationDone()
	{
		bool result = false;
		if(FFMessageHandler.InstanceExists())
		{
			result = FFMessageHandler.Instance.synchronizationDone();
		}
		return result;
	}
	
	private string getMessage()
	{
		string result = null;
		if(FFMessageHandler.InstanceExists())
		{
			result = FFMessageHandler.Instance.getMessage();
		}
		return result;
	}
	
	private int getMessageCount()
	{
		int result = 0;
		if(FFMessageHandler.InstanceExists())
		{
			result = FFMessageHandler.Instance.getMessageCount();
		}
		return result;
	}
	
	private bool activateMessageHandler()
	{
		bool result = false;
		if(FFMessageHandler.InstanceExists())
		{
			result = FFMessageHandler.Instance.activateMessageHandler();
		}
		return result;
	}
	
	private void startMessageHandler()
	{
		if(FFMessageHandler.InstanceExists())
		{
			FFMessageHandler.Instance.startMessageHandler();
		}
	}
}
