/*
 * Keeps track of one multiplayer peer and tries to reconnect to it after a drop.
 * startReconnectionMgrWithPeer stores the peer id and subscribes to FFPFController messages.
 * startReconnection tries a connection, arms a TOTAL_WAIT_TIME timeout and makes this object
 * FFPFController's delegator so peer callbacks arrive here. Failed attempts are retried until
 * their summed time runs out, and the outcome is reported to the optional delegator.
 * closeReConnectionManager undoes both subscriptions.
 */
using UnityEngine;
using System;
using Valtelor;
using Playfield;

[RequireComponent( typeof(MessageListener) )]
public class FFReConnectionMgr: SingletonScript<FFReConnectionMgr>, PeerStatusDelegator
{
	public event Action onLostConnection;

  //Total time to wait for peer to reconnect.
  public const int TOTAL_WAIT_TIME = 10;
  //Alert message to be shown once the connected peer has been disconnected.
  public const string ALERT_TITLE = "Your peer has been disconnected";
  public const string ALERT_MSG = "Do you want to search again for same peer?";
  

  public FFReConnectionMgrDelegator delegator { get; set; }
	public string connectedPeerId { get; private set; }
  public bool isClosedReconnectivityMgr { private get; set; }

  public bool isStartGameAgain { private get; set; }
  public bool isPeerDisconnected { get; private set; }

  /// <summary>
  /// Unity's Invoke and CancelInvoke find the method by this name, so it has to stay equal to the
  /// reconnectionFailed method name or the timeout no longer reaches that method.
  /// </summary>
  public const string ReconnectionFailedStr = "reconnectionFailed";
	private MessageListener listener;

	//Time elapsed since last peer connection attempt.
	private double timeSinceLastAttempt = 0.0f;

  public const string BEGIN_RECONNECTION = "Begin Reconnection";
  /// <summary>
  /// Set by retryConnection when an attempt starts, and NaN when no attempt is being timed.
  /// </summary>
  private double reconnectionStartTime = double.NaN;

	private int deviceId;

	private string timestamp = null;
	/// <summary>
	/// Resets the flags and the stored peer, then registers BeginReconnection for
	/// BEGIN_RECONNECTION. RequireComponent guarantees the MessageListener that GetComponent looks
	/// up.
	/// </summary>
	protected override void InternalInit()
	{
		ReleaseConnectedPeer();
		isClosedReconnectivityMgr = false;
		isStartGameAgain = false;
		isPeerDisconnected = false;
    isPeerTerminated = false;

		listener = GetComponent<MessageListener>();
		listener.AddMessageAction(BEGIN_RECONNECTION, BeginReconnection);
  }
	
	//Stop searching for the peer. "Reconnection Failed".
	private void reconnectionFailed()
	{
		// Reached from the timer or from connectionWithPeerFailed. Cancelling the pending Invoke
		// keeps the timer from reporting the same failure a second time.
		timeSinceLastAttempt = 0;
		//stop repeating.
		CancelInvoke(ReconnectionFailedStr);

    //Inform delegator that reconnection failed.
    if(delegator.IsNotNull()) {
      delegator.reconnectionWithPeerFailed(connectedPeerId);
    }
	}

	/// <summary>
	/// Clears the disconnected state and the pending timeout, then resyncs with the stored peer
	/// before telling the delegator.
	/// </summary>
	private void reconnectionSucceeded()
	{

    Log.t("FFReConnectionMgr", "Reconnection Succeeded");

    //Peer won't be disconnected anymore, no need to keep any track of time that was passed.
    isPeerDisconnected = false;
		timeSinceLastAttempt = 0.0f;
		//Stop calling this function. Peer is found.
		CancelInvoke(ReconnectionFailedStr);

    //Synchronize our peer data with the peer that we are connecting to.
    SingletonScript<FFPFController>.Instance.resyncWithPeer(connectedPeerId);
		//Inform delegator we successfully reconnected.
		if(delegator.IsNotNull()) {
        delegator.reconnectionWithPeerSucceeded(connectedPeerId);
		}
	}

	//This function will try to connect to the peer.
  //Returns true of peer was already connected.
	private bool retryConnection() 
	{
    bool retVal = false;

    reconnectionStartTime = Time.time;

    Playfield.PFPeerState connectedPeerState = SingletonScript<FFPFController>.Instance.getPeerStateForPeer (connectedPeerId);

    Log.t("FFReConnectionMgr", "Testing :: FFReConnectionManager :: retryConnection :: "+ connectedPeerState);
    //If already connected to the peer, don't connect again.
    switch (connectedPeerState)
    {
        // Already connected, so success is reported now and true is returned, which tells
        // startReconnection not to arm the timeout.
        case Playfield.PFPeerState.kPFPeerStateConnected:
            reconnectionSucceeded();
            retVal = true;
            break;
        // A pending attempt is dropped and the network is marked available again. This branch
        // starts no new connection.
        case Playfield.PFPeerState.kPFPeerStateConnectPending:
            //Available to search for the peer again
            if (!SingletonScript<PFNetworkScript>.Instance.Available)
            {
                SingletonScript<PFNetworkScript>.Instance.Available = true;
            }
            //Disconnect from the peer.
            SingletonScript<FFPFController>.Instance.disconnectWithPeer(connectedPeerId);
            break;
        case Playfield.PFPeerState.kPFPeerStateDisconnected:
        default :
            //Try connecting to the peer.
            SingletonScript<FFPFController>.Instance.connectWithPeer(connectedPeerId);
            break;
    }

    return retVal;
	}

	private bool checkPeerStatus (string peerID)
	{
    // The stored peer always passes. Any other peer passes only when its game mode pairs with
    // ours, so a different peer in a matching mode is also accepted.
    if (peerID == connectedPeerId)
      return true;

    return checkGameStatus(peerID);
	}

	//Check if the peer broadcasting its presence is ready for the game.
	//ie. other peer is also interested in playing the sameGameMode.
	//match can not be started if both are host or client.
	private bool checkGameStatus(string peerID)
	{
		bool retVal = true;

    FFMPlayerType thisPlayerType = FFUtility.GetMultiplayerTypeFromStorage();
    FFMPlayerType peerPlayerType = getGameStatusFromPeerId(peerID);

    // Allowed pairs are quick with quick, host with join, and join with host. Every other local
    // type, tournament player included, returns false. Example: as host, peer id ab_kFFJoinPlayer
    // passes.
    switch (thisPlayerType)
    {
          case FFMPlayerType.kFFQuickPlayer:
              if (peerPlayerType != FFMPlayerType.kFFQuickPlayer)
                  retVal = false;
              break;
          case FFMPlayerType.kFFHostPlayer:
              if (peerPlayerType != FFMPlayerType.kFFJoinPlayer)
                  retVal = false;
              break;
          case FFMPlayerType.kFFJoinPlayer:
              if (peerPlayerType != FFMPlayerType.kFFHostPlayer)
                  retVal = false;
              break;
          default:
              retVal = false;
              break;
    }

    Log.t("FFReConnectionMgr", "FFReConnectionMgr :: checkGameStatus : returnValue : "+retVal);

    return retVal;
	}

	private void peerOutOfGameMsg(PFPortableData data, string peerID) 
	{
    isClosedReconnectivityMgr = true;
    
    if(delegator.IsNotNull()) {
      delegator.displayAlertForPeerDisconnedted();
    }
	}

	private void startGameAgain(PFPortableData data, string peerID)
	{
	  isStartGameAgain = true;
	}

	private void acceptedYesMessage(PFPortableData data, string peerID) 
	{
    if(delegator.IsNotNull()) {
      delegator.againStartTheSameGame();
    }
	}

  private bool isPeerTerminated = false;
  public bool GetIsPeerTerminated() {
    return isPeerTerminated;
  }

	public void ReleaseConnectedPeer()
	{
		if(connectedPeerId.IsNotNull())
		{
			connectedPeerId = null;
		}
	}

  //send all calls made by FFPFController to be delegated here.
  public void ffpfControllerDelegator()
  {
    SingletonScript<FFPFController>.Instance.delegator = this;
  }

  //stop delegating calls made by FFPFController here.
  public void ffpfControllerRemoveDelegator()
  {
    SingletonScript<FFPFController>.Instance.delegator = null;
  }

  //Cleanup connection and free things up before closing this controller.
  public void closeReConnectionManager()
  {
    Log.t("FFReConnectionMgr", "Closing Reconnection Manager");

    // Undoes the listener registration from startReconnectionMgrWithPeer and the delegator set by
    // startReconnection.
    SingletonScript<FFPFController>.Instance.removeMessageListener( this );
    ffpfControllerRemoveDelegator();
    ReleaseConnectedPeer();
  }

	//Start searching for the connected peer
	public void startReconnection()
	{
    Log.t("FFReConnectionMgr", string.Format("Testing :: {0} :: startReconnection :: delegator :: {1}", this.GetType().Name, delegator.IsNotNull() ? delegator.GetType().Name : "null"));

    isPeerDisconnected = true;
    
    bool retVal = retryConnection();
		//if we didn't get response from the peer within TOTAL_WAIT_TIME, reconnection failed, close the reconnection.
		if (!retVal)
		{
			// Unless the peer was already connected, reconnectionFailed runs after TOTAL_WAIT_TIME
			// seconds even if no callback arrives. Success cancels it.
			Invoke(ReconnectionFailedStr, TOTAL_WAIT_TIME);
		}

    ffpfControllerDelegator();
	}

	public void startReconnectionMgrWithPeer(string peerID) 
	{
    ReleaseConnectedPeer();

		// Must run before startReconnection, since retryConnection and checkPeerStatus compare
		// against this id. Any earlier peer is released first.
		connectedPeerId = String.Copy(peerID);
    SingletonScript<FFPFController>.Instance.addMessageListener( this );
	}

	static string[] peerSeparator = new string[] { "_" };
	public FFMPlayerType getGameStatusFromPeerId(string peerID)
	{
		// Only the second underscore-separated segment is read, so a_kFFHostPlayer_x yields
		// kFFHostPlayer, and an id with no underscore gives kFFNoGameMode. Enum.Parse ignores case
		// here and throws ArgumentException for a segment that is no FFMPlayerType name.
		string[] peerNamePart = peerID.Split(peerSeparator, StringSplitOptions.None);
		FFMPlayerType gameStatus = FFMPlayerType.kFFNoGameMode;
		if (peerNamePart.Length >= 2) {
			var modeName = peerNamePart[1];
			gameStatus = (FFMPlayerType)Enum.Parse(typeof(FFMPlayerType), modeName, true);
		}

		return gameStatus;
	}

	//Deactivate network
	public void closeConnection()
	{
    SingletonScript<FFPFController>.Instance.deactivateNetwork();
	}

	#region PeerStatusDelegator methods

  //When new peer appeared.
  //Let's check what peer is that.
  //check if its ours and if we are searching for him.
  //only continute with game if we need the peer.
	public void peerAppeared(string peerID)
	{
    Log.t("FFReConnectionMgr", "Testing :: FFReConnectionMgr :: peerAppeared");
		// Restarts reconnection for the stored peer or any mode-compatible one. Other peers are
		// ignored.
		bool ready = checkPeerStatus(peerID);
		if (ready)
		{
			startReconnection();
		}
  }

	public void peerDisappeared(string peerID)
	{
    //empty on purpose.
  }
	
	public bool peerShouldAcceptConnection(string peerID)
	{
    Log.t("FFReConnectionMgr", "Testing :: FFReConnectionMgr :: peerShouldAcceptConnection");
    //If we are planning to reconnect with the same peer, then we should only send connection to that perticular peer.
    return checkPeerStatus(peerID);
	}

	public void connectionWithPeerFailed(string peerID)
	{
    Log.t("FFReConnectionMgr", "Testing :: FFReConnectionMgr :: connectionWithPeerFailed");
    // Adds this attempt's duration: an attempt started at 100.0 s that fails at 103.5 s adds 3.5
    // s. Retries continue while the sum stays under TOTAL_WAIT_TIME.
    timeSinceLastAttempt += Time.time - reconnectionStartTime;
    if(!double.IsNaN(reconnectionStartTime)) {
        reconnectionStartTime = Double.NaN;
    }
    if ( timeSinceLastAttempt < TOTAL_WAIT_TIME)
    {
			//try again to reconnect.
			retryConnection();
		}
		else
		{
			//stop searching, show reconnect attempt failed.
			reconnectionFailed();
		}
	}

	public void peerConnected(string peerID)
	{
    Log.t("FFReConnectionMgr", "Testing :: FFReConnectionMgr :: peerConnected");
    // Connections are ignored until startReconnectionMgrWithPeer has stored a peer, and again
    // after ReleaseConnectedPeer.
    if(connectedPeerId.IsNull())
		{
			return;
		}

    // A mode-compatible peer replaces the stored id, so the resync in reconnectionSucceeded
    // targets the peer that actually connected. The network is marked unavailable to stop the
    // search.
    bool correctPeer = checkPeerStatus(peerID);
		if (correctPeer)
		{
			//stop searching for peers.
			connectedPeerId = peerID;
			//Not available to search for the peer.
			SingletonScript<PFNetworkScript>.Instance.Available = false;
			//Peer is connected, inform reconnection is success.
			reconnectionSucceeded();
		}
	}

	public void peerConnectionPending(string peerID)
	{
  }

	//This will only called when both peers are connected and lost connection.
	public void peerDisconnected(string peerID)
	{
    Log.t("FFReConnectionMgr", "Testing :: FFReConnectionMgr :: peerDisconnected");

    Log.t("FFReConnectionMgr", string.Format("Testing :: {0} :: connected peer disconnected : {1}", this.GetType().Name, SingletonScript<FFPFController>.Instance.getPeerName(peerID)));
    bool closeReconnectionMgr = checkPeerStatus(peerID);
		if (closeReconnectionMgr)
		{
      NotifyLostConnection();
		}
	}
	#endregion
  #region Legacy Code

  public void NotifyLostConnection() {
    // The confirm button runs HandleLostConnection. onLostConnection is raised right after
    // posting, without waiting for the button.
    MessageParams modalDialog = new MessageParams("CreateModalDialog");
    modalDialog["Prefab"] = lostConnectionPrefab;
    modalDialog["Message"] = "You have been disconnected from the other player";
    modalDialog["ConfirmLabel"] = "OK";
    modalDialog["ConfirmAction"] = new Action(HandleLostConnection);
    MessengerService.Instance.PostMessage(modalDialog);

    if(onLostConnection != null) {
      onLostConnection();
    }
  }

  public GameObject lostConnectionPrefab;
  private void BeginReconnection(MessageParams message) {
    startReconnection();
  }
  
  
  public void HandleLostConnection() {
    // Restores normal game speed, sends the analytic, and clears the back stack before going to
    // the main menu.
    Time.timeScale = 1.0f;

    SendAnalyticForLostConnection();

    MenuManager.Navigation.ClearBackStack();
    MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu);
  }

  private void SendAnalyticForLostConnection()
  {
    const string LOST_CONNECTION_ANALYTIC = "MULTIPLAYER_LOST_CONNECTION";
    ValtelorAPI.SendAnalytic(LOST_CONNECTION_ANALYTIC);
  }
  #endregion
}
