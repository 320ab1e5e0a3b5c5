/*
 * Drives one side of a quick-play match: it finds or accepts a single peer, exchanges game
 * settings with it, and decides which side hosts. A connection moves through peerState from
 * disconnected, to connect-pending when connectWithPeer asks FFPFController to connect, to
 * connected in peerConnected, which then sends this side's settings. The peer's settings arrive in
 * matchSettingMsg. connectedPeers holds the peer being negotiated and rejectedPeers those whose
 * settings failed to match, and activatePeerAction empties both. On a match, this side fills the
 * L_ and R_ gameplay variables, gives the peer's profile to the delegator and hands the peer to
 * FFReConnectionMgr.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Playfield;

public class FFClientPeer : FFPeer
{
	/// <summary>
	/// Set to disconnected by initAction, activatePeerAction and connectionAttemptFailedWithPeer,
	/// to pending only by connectWithPeer, and to connected only by peerConnected.
	/// </summary>
	protected PFPeerState peerState;
	/// <summary>
	/// Never holds more than one ID, because connectWithPeer, the only place that adds to it,
	/// returns early unless the list is empty.
	/// </summary>
	protected List<string> connectedPeers=new List<string>();
	/// <summary>
	/// Peers whose settings failed matchSettings after connecting; connectWithPeer and
	/// connectWithOtherPeers skip them until activatePeerAction clears the list.
	/// </summary>
	protected List<string> rejectedPeers=new List<string>();

	public FFClientPeer()
	{
	}

	protected override void initAction()
	{
		peerState=PFPeerState.kPFPeerStateDisconnected;
		// peerAppeared compares each peer's game mode with this stored type, so it only connects
		// on appearance to peers in quick-play mode.
		FFUtility.SaveMultiplayerTypeToStorage(FFMPlayerType.kFFQuickPlayer);
	}

	/// <summary>
	/// Posts a "Playfield Status" update with a numeric code and an optional peer ID and name: 0 on
	/// activation, 1 when connecting to a found peer, 2 when accepting an incoming one, 3 after
	/// settings are sent, 4 when the match starts, and 255 inside ResetState.
	/// </summary>
	private void PostPFSTatusMessage(int code, string peerId, string peerName)
	{
		MessageParams messageParams=new MessageParams("Playfield Status");
		messageParams["status"]=code;
		messageParams["peerId"]=peerId;
		messageParams["peerName"]=peerName;
		MessengerService.Instance.PostMessage(messageParams,MessageMode.Update);
	}

	protected override void activatePeerAction()
	{
		SingletonScript<FFPFController>.Instance.activateClient();
		// Clearing both lists and returning to disconnected lets connectWithPeer and
		// peerShouldAcceptConnection take a new peer, including one rejected earlier.
		connectedPeers.Clear();
		peerState=PFPeerState.kPFPeerStateDisconnected;
		rejectedPeers.Clear();
		PostPFSTatusMessage(0,null,null);

	}

	protected override void deactivatePeerAction()
	{
		SingletonScript<FFPFController>.Instance.deactivateNetwork();
	}

	/// <summary>
	/// The peer's settings dictionary is the first item; sendSettingsToHost sends with the selector
	/// "matchSettingMsg", which is this method's name, so keep the two in step.
	/// </summary>
	protected virtual void matchSettingMsg(PFPortableData data,string peerId)
	{
		Dictionary<string,object> gameSettings=data.Items[0] as Dictionary<string,object>;
		bool matched=matchSettings(gameSettings);
		if(matched==false)
		{
			Debug.LogWarning("Disconnecting peer - Settings do not match with peer: "+peerId);
			SingletonScript<FFPFController>.Instance.disconnectWithPeer(peerId);
			// Marks this side available again, undoing what peerConnected set when the connection
			// was made.
			SingletonScript<PFNetworkScript>.Instance.Available=true;
			// Only a peer that reached the connected state is remembered as rejected, so later
			// discovery skips it.
			if(peerState==PFPeerState.kPFPeerStateConnected)
			{
				rejectedPeers.Add(peerId);
			}
			return;
		}
		// Match setup runs only while FFReConnectionMgr has no connected peer; otherwise matching
		// settings change neither roles nor variables.
		if(SingletonScript<FFReConnectionMgr>.Instance.connectedPeerId==null)
		{
			string peerName=(string)gameSettings["PEER_NAME"];
			string peerLogo=(string)gameSettings["PEER_LOGO"];
			string peerLeague;

			// We're adding Index of selected league as key in here
			// If supplied use it rather than generating it randomly
			if(gameSettings.ContainsKey("PEER_LEAGUE"))
			{
				peerLeague=(string)gameSettings["PEER_LEAGUE"];
			}
			else
			{
				peerLeague=SingletonScript<MascotAtlasHelper>.Instance.GetRandomLeagueIndex();
			}

			int hashKeyCalculated=Convert.ToInt32(gameSettings["PEER_HASH_KEY"]);
			int hashKeyBuilt=PFNetworkScript.SystemIdentifier().GetHashCode();
			UserProfileData peerData=new UserProfileData(peerName,peerLeague,peerLogo);

			UserProfileData activeProfileData= SingletonScript<FFPFController>.Instance.GetActiveProfile();
			// Each side sends the hash of its own SystemIdentifier and compares the received hash
			// with its own, and the larger one hosts. Example: own 900 and peer's 400 gives 900 >
			// 400, so this side hosts and its profile fills the L_ variables, while the peer,
			// testing 400 > 900, takes the client path. Equal hashes send both sides down the
			// client branch.
			if(hashKeyBuilt>hashKeyCalculated)
			{
				//Host Code
				Log.t("FFClientPeer","FFClientPeer :: Starting as host");
				FFUtility.SetGamePlayHost(true);
				FFUtility.SetGamePlayStringVar("L_USER_NAME",activeProfileData.pUserName);
				FFUtility.SetGamePlayStringVar("L_USER_LEAGUE",activeProfileData.pTeamLeague);
				FFUtility.SetGamePlayStringVar("L_USER_LOGO",activeProfileData.pTeamLogo);
				FFUtility.SetGamePlayStringVar("R_USER_NAME",peerName);
				FFUtility.SetGamePlayStringVar("R_USER_LEAGUE",peerLeague);
				FFUtility.SetGamePlayStringVar("R_USER_LOGO",peerLogo);
			}
			else
			{
				//Client Code
				Log.t("FFClientPeer","FFClientPeer :: Starting as client");
				FFUtility.SetGamePlayHost(false);
				FFUtility.SetGamePlayStringVar("R_USER_NAME",activeProfileData.pUserName);
				FFUtility.SetGamePlayStringVar("R_USER_LEAGUE",activeProfileData.pTeamLeague);
				FFUtility.SetGamePlayStringVar("R_USER_LOGO",activeProfileData.pTeamLogo);
				FFUtility.SetGamePlayStringVar("L_USER_NAME",peerName);
				FFUtility.SetGamePlayStringVar("L_USER_LEAGUE",peerLeague);
				FFUtility.SetGamePlayStringVar("L_USER_LOGO",peerLogo);
			}

			if(delegator.IsNotNull())
			{
				delegator.activeProfile(peerData);
			}
			else
			{
				Log.t("FFClientPeer","No delegator set");
			}

			FFReConnectionMgr reconManager=SingletonScript<FFReConnectionMgr>.Instance;
			// The coroutine is started on the reconnection manager's object, so Unity stops it if
			// that object is destroyed.
			reconManager.startReconnectionMgrWithPeer(peerId);
			SingletonScript<FFReConnectionMgr>.Instance.StartCoroutine(peerStartedGame(peerId));
		}
	}

	/// <summary>
	/// Posts status 4 at once, then waits two seconds of scaled game time before telling the
	/// delegator the peer task is complete.
	/// </summary>
	protected IEnumerator peerStartedGame(string peerId)
	{
		PostPFSTatusMessage(4,peerId,null);
		yield return new WaitForSeconds(2.0f);
		if(delegator.IsNotNull())
		{
			delegator.peerCompletedTask();
		}
	}

	/// <summary>
	/// Connects only when the peer is not rejected, no other peer is being negotiated and the state
	/// is disconnected; each failed guard logs and returns without posting anything.
	/// </summary>
	private void connectWithPeer(string peerId)
	{
		if(rejectedPeers.Contains(peerId))
		{
			Log.t("FFClientPeer",string.Format("Testing :: {0} :: connectWithPeer :: {1} :: cancel connection rejected peer",this.GetType().Name,SingletonScript<FFPFController>.Instance.getPeerName(peerId)));
			return;
		}
		if(connectedPeers.Count>0)
		{
			Log.t("FFClientPeer",string.Format("Testing :: {0} :: connectWithPeer :: {1} :: inconsistant State",this.GetType().Name,SingletonScript<FFPFController>.Instance.getPeerName(peerId)));
			return;
		}
		if(peerState!=PFPeerState.kPFPeerStateDisconnected)
		{
			Log.t("FFClientPeer",string.Format("Testing :: {0} :: connectWithPeer :: {1} :: cancel Connection :: peerState :: {2}",this.GetType().Name,SingletonScript<FFPFController>.Instance.getPeerName(peerId),peerState));
			return;
		}
		// The state becomes pending and the ID is recorded, because peerConnected needs both
		// before it accepts the connection.
		peerState=PFPeerState.kPFPeerStateConnectPending;
		SingletonScript<FFPFController>.Instance.connectWithPeer(peerId);
		connectedPeers.Add(peerId);
		Log.t("FFClientPeer",string.Format("Testing :: FFclientPeer :: connectWithPeer :: {0} :: connected Peers :: {1}",SingletonScript<FFPFController>.Instance.getPeerName(peerId),connectedPeers));
	}

	/// <summary>
	/// Picks one available, non-rejected peer at random; the integer Random.Range excludes its
	/// upper bound, so with three candidates the index is 0, 1 or 2. Status 1 is posted even when
	/// connectWithPeer declines.
	/// </summary>
	private void connectWithOtherPeers()
	{
		Log.t("FFClientPeer","Testing :: FFClientPeer :: connectWithOtherPeers");
		List<string> peersList=new List<string>();
		foreach (string peerId in SingletonScript<PFNetworkScript>.Instance.AvailablePeers())
		{
			if(rejectedPeers.Contains(peerId)==false)
			{
				peersList.Add(peerId);
			}
		}
		Log.t("FFClientPeer",string.Format("Testing :: {0} :: Available Peers To Connect With :: {1}",this.GetType().Name,peersList));
		if(peersList.Count>0)
		{
			int peerIndex=UnityEngine.Random.Range(0,peersList.Count);
			connectWithPeer(peersList[peerIndex]);
			PostPFSTatusMessage(1,peersList[peerIndex],null);
		}
	}

	/// <summary>
	/// Frees the single negotiation slot so connectWithPeer can try again.
	/// </summary>
	private void connectionAttemptFailedWithPeer(string peerId)
	{
		peerState=PFPeerState.kPFPeerStateDisconnected;
		connectedPeers.Remove(peerId);
	}

	/// <summary>
	/// Packs this side's settings, profile, quick-play mode and system hash into one dictionary
	/// item. The receiver checks mode, plays per period and play call in matchSettings and compares
	/// the hash to choose the host. The fallback values 5 and "Offense" are the same ones
	/// matchSettings reads locally, so two sides that never set them still agree.
	/// </summary>
	protected virtual void sendSettingsToHost(string peerId)
	{
		int noOfPlayers=FFUtility.GetGamePlayVar("NO_OF_PLAYERS",0);
		int noPlaysPerPeriod=FFUtility.GetGamePlayVar("PLAYS_PER_PERIOD",5);
		string playCallType=FFUtility.GetGamePlayVar("PLAY_CALL","Offense");
		Dictionary<string,object> settingsDictionary=new Dictionary<string,object>();
		settingsDictionary["NO_OF_PLAYERS"]=noOfPlayers;
		settingsDictionary["PLAYS_PER_PERIOD"]=noPlaysPerPeriod;
		settingsDictionary["PLAY_CALL"]=playCallType;
		UserProfileData activeProfile= SingletonScript<FFPFController>.Instance.GetActiveProfile();
		settingsDictionary["PEER_NAME"]=activeProfile.pUserName;
		settingsDictionary["PEER_LEAGUE"]=activeProfile.pTeamLeague;
		settingsDictionary["PEER_LOGO"]=activeProfile.pTeamLogo;
		settingsDictionary["MP_GAME_MODE"]= (int)FFMPlayerType.kFFQuickPlayer;
		settingsDictionary["PEER_HASH_KEY"]=Convert.ToInt32(PFNetworkScript.SystemIdentifier().GetHashCode());
		PFPortableData settingsPortableDataObj=PFPortableData.PortableData();
		settingsPortableDataObj.AddItem(settingsDictionary);
		FFMessage message=new FFMessage();
		message.messageData=settingsPortableDataObj;
		message.peerID=peerId;
		message.selector="matchSettingMsg";
		SingletonScript<FFPFController>.Instance.sendMessage(message);
		PostPFSTatusMessage(3,peerId,null);
	}

	/// <summary>
	/// Returns false for a null dictionary, a join-player mode, or a different plays-per-period or
	/// play-call value; any other combination matches. A missing key makes the dictionary indexer
	/// throw KeyNotFoundException.
	/// </summary>
	protected virtual bool matchSettings(Dictionary<string,object> gameSettings)
	{
		if(gameSettings.IsNull())
		{
			return false;
		}
		FFMPlayerType playerType=(FFMPlayerType)Convert.ToInt32(gameSettings["MP_GAME_MODE"]);
		if(playerType==FFMPlayerType.kFFJoinPlayer)
		{
			Log.t("FFClientPeer","Devtest: FFClientPeer: Not matched with Joinee");
			return false;
		}
		int noPlaysPerPeriod=Convert.ToInt32(gameSettings["PLAYS_PER_PERIOD"]);
		int myNoPlaysPerPeriod=FFUtility.GetGamePlayVar("PLAYS_PER_PERIOD",5);
		if(myNoPlaysPerPeriod!=noPlaysPerPeriod)
		{
			return false;
		}
		string playCallType=(string)gameSettings["PLAY_CALL"];
		string myPlayCallType=FFUtility.GetGamePlayVar("PLAY_CALL","Offense");
		if(myPlayCallType!=playCallType)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Connects only when FFReConnectionMgr reports the same multiplayer type for this peer as the
	/// one initAction stored; status 1 is posted whether or not connectWithPeer goes ahead.
	/// </summary>
	public override void peerAppeared(string peerID)
	{
        Log.t("FFClientPeer", string.Format("Testing :: {0} :: AvailablePeers :: {1}", this.GetType().Name, SingletonScript<PFNetworkScript>.Instance.AvailablePeers()));
		Log.t("FFClientPeer",string.Format("Testing :: {0} :: Peer Appeared :: {1}",this.GetType().Name,SingletonScript<FFPFController>.Instance.getPeerName(peerID)));
		FFMPlayerType multiplayerType=FFUtility.GetMultiplayerTypeFromStorage();
		FFMPlayerType gameMode=SingletonScript<FFReConnectionMgr>.Instance.getGameStatusFromPeerId(peerID);

		if(gameMode!=multiplayerType)
		{
			return;
		}
		connectWithPeer(peerID);
		PostPFSTatusMessage(1,peerID,null);
	}


	//Accept a connection only if disconnected with last........
	public override bool peerShouldAcceptConnection(string peerID)
	{
			Log.t("FFClientPeer",string.Format("Testing :: FFClientPeer :: peerShouldAcceptConnection :: {0} :: connectedPeers :: {1}",SingletonScript<FFPFController>.Instance.getPeerName(peerID),connectedPeers));
		bool acceptConnection=false;
		// There are three cases. If idle with no peer, it starts connecting and accepts. If the
		// same peer is already pending, it accepts again. Otherwise it rejects and logs against
		// the peer in the first slot.
		if(connectedPeers.Count==0&&peerState==PFPeerState.kPFPeerStateDisconnected)
		{
			Log.t("FFClientPeer","Creating New Connection");
			connectWithPeer(peerID);
			PostPFSTatusMessage(2,peerID,null);
			acceptConnection=true;
		}
		else if(connectedPeers.Contains(peerID))
		{
			Log.t("FFClientPeer","Already trying to connect");
			acceptConnection=true;
		}
		else
		{
			string peerName=SingletonScript<FFPFController>.Instance.getPeerName(peerID);
			string myPeerName=SingletonScript<FFPFController>.Instance.getPeerName(connectedPeers[0]);
			Log.t("FFClientPeer",string.Format("Rejecting Connection to :: {0} :: since already in middle of a connection with :: {1}",peerName,myPeerName));
		}
		Log.t("FFClientPeer",string.Format("Accepting Connection :: {0}",acceptConnection));
		return acceptConnection;
	}

	public override void peerConnected(string peerID)
	{
				Log.t("FFClientPeer",string.Format("Testing  :: {0} :: peerConnected :: {1}",this.GetType().Name,SingletonScript<FFPFController>.Instance.getPeerName(peerID)));
		// Keeps only the connection this side asked for while it is still pending; any other
		// connection is dropped at once.
		if(peerState==PFPeerState.kPFPeerStateConnectPending&&connectedPeers.Contains(peerID))
		{
			SingletonScript<PFNetworkScript>.Instance.Available=false;
			peerState=PFPeerState.kPFPeerStateConnected;
			sendSettingsToHost(peerID);
		}
		else
		{
			SingletonScript<FFPFController>.Instance.disconnectWithPeer(peerID);
		}
	}

	public override void peerDisconnected(string peerID)
	{
		Log.t("FFClientPeer",string.Format("Testing :: {0} :: peerDisconnected :: {1} :: Connected Peers :: {2}",this.GetType().Name,SingletonScript<FFPFController>.Instance.getPeerName(peerID),connectedPeers));
		// The peer tracked by FFReConnectionMgr goes to its lost-connection handling. A peer still
		// in negotiation has its queued messages discarded and resets the client. Disconnects from
		// any other peer are ignored.
		if(peerID==SingletonScript<FFReConnectionMgr>.Instance.connectedPeerId)
		{
			if(SingletonScript<FFReConnectionMgr>.InstanceExists())
			{
				SingletonScript<FFReConnectionMgr>.Instance.NotifyLostConnection();
			}
		}
		else if(connectedPeers.Contains(peerID))
		{
			SingletonScript<FFPFController>.Instance.removeMessagesForPeer(peerID);
			ResetState();
		}
	}

	/// <summary>
	/// Cycles the peer through the base class's deactivate and activate calls and posts status 255
	/// between them.
	/// </summary>
	public void ResetState()
	{
		deactivatePeer();
		PostPFSTatusMessage(255,null,null);
		activatePeer();
	}

}
