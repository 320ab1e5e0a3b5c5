using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Playfield;
using UnityEngine;

/// <summary>
/// The game's side of the peer-to-peer network. It starts and stops the network for the client's
/// peer, passes the network's peer events to the reconnection manager while it is the delegator
/// and to the client's peer otherwise, and carries FFMessages: a message goes out under its
/// selector's name, and on arrival the method of that name taking (PFPortableData, string peer)
/// is called on the client's peer and on every message listener. A message for a peer that is not
/// connected waits until resyncWithPeer.
/// </summary>
public class FFPFController : SingletonScript<FFPFController>, PFNetworkDelegator, FFPeerDelegator
{
	static readonly Type[] MESSAGE_SIGNATURE = new Type[] { typeof(PFPortableData), typeof(string) };

	public FFQuickPlayClient client { get; set; }
	public PeerStatusDelegator delegator { get; set; }
	public string sessionId;
	/// <summary>
	/// Seconds a connection attempt may stay pending before it is dropped; 0 waits for ever.
	/// </summary>
	public float connectionTimeout;

	/// <summary>
	/// The opponent's profile of the last match made.
	/// </summary>
	public UserProfileData peerProfile { get; private set; }

	private List<object> listeners = new List<object>();
	private Dictionary<string, Queue<FFMessage>> unsentMessages = new Dictionary<string, Queue<FFMessage>>();
	private Dictionary<string, float> connectionStarts = new Dictionary<string, float>();
	private int lastMessageID;

	private PeerStatusDelegator peerTarget
	{
		get
		{
			if (delegator.IsNotNull())
			{
				return delegator;
			}
			return client.IsNotNull() ? client.peer : null;
		}
	}

	#region Network

	/// <summary>
	/// Starts the network (if it is not running) under sessionId and the player's name, and makes
	/// this device available to others.
	/// </summary>
	public void activateClient()
	{
		PFNetworkScript network = SingletonScript<PFNetworkScript>.Instance;
		if (!network.Initialized)
		{
			if (!string.IsNullOrEmpty(sessionId))
			{
				network.sessionId = sessionId;
			}
			string name = GetActiveProfile().pUserName;
			if (!string.IsNullOrEmpty(name))
			{
				network.displayName = name;
			}
			network.StartNetwork();
			network.AddDelegator(this);
		}
		if (client.IsNotNull() && client.peer.IsNotNull())
		{
			listenFor(client.peer);
		}
		network.Available = true;
	}

	/// <summary>
	/// The tournament peer checks the settings itself; the network is the same as for quick play.
	/// </summary>
	public void activateTournament(BaseTournamentSettings settings)
	{
		activateClient();
	}

	public void deactivateNetwork()
	{
		connectionStarts.Clear();
		unsentMessages.Clear();
		PFNetworkScript network = SingletonScript<PFNetworkScript>.Instance;
		if (network.Initialized)
		{
			network.RemoveDelegator(this);
			network.ShutdownNetwork();
		}
	}

	public void connectWithPeer(string peerId)
	{
		connectionStarts[peerId] = Time.time;
		SingletonScript<PFNetworkScript>.Instance.Connect(peerId, InternetRoute.SharedRoute());
	}

	public void disconnectWithPeer(string peerId)
	{
		connectionStarts.Remove(peerId);
		SingletonScript<PFNetworkScript>.Instance.Disconnect(peerId);
	}

	public string getPeerName(string peerId)
	{
		PFPeer peer = PFNetwork.SharedNetwork().PeerForID(peerId);
		return peer.IsNotNull() ? peer.DisplayName : peerId;
	}

	public PFPeerState getPeerStateForPeer(string peerId)
	{
		PFPeer peer = PFNetwork.SharedNetwork().PeerForID(peerId);
		return peer.IsNotNull() ? peer.State : PFPeerState.kPFPeerStateDisconnected;
	}

	/// <summary>
	/// The profile made active in the profile editor, else the name, league and logo stored by it.
	/// </summary>
	public UserProfileData GetActiveProfile()
	{
		UserProfileData profile = UserData.sharedUser().GetActiveProfile();
		if (profile.IsNull())
		{
			profile = new UserProfileData(PlayerPrefs.GetString(FFConstants.USER_NAME), PlayerPrefs.GetString(FFConstants.USER_LEAGUE_INDEX),
				PlayerPrefs.GetString(FFConstants.USER_TEAM_LOGO));
		}
		return profile;
	}

	void Update()
	{
		if (connectionTimeout <= 0 || connectionStarts.Count == 0)
		{
			return;
		}
		foreach (string peerId in new List<string>(connectionStarts.Keys))
		{
			if (getPeerStateForPeer(peerId) != PFPeerState.kPFPeerStateConnectPending)
			{
				connectionStarts.Remove(peerId);
			}
			else if (Time.time - connectionStarts[peerId] > connectionTimeout)
			{
				disconnectWithPeer(peerId);
			}
		}
	}

	#endregion

	#region Messages

	public void addMessageListener(object listener)
	{
		if (!listeners.Contains(listener))
		{
			listeners.Add(listener);
		}
		listenFor(listener);
	}

	public void removeMessageListener(object listener)
	{
		listeners.Remove(listener);
	}

	public void sendMessage(FFMessage message)
	{
		if (message.peerID.IsNull())
		{
			return;
		}
		message.messageID = ++lastMessageID;
		if (getPeerStateForPeer(message.peerID) == PFPeerState.kPFPeerStateConnected)
		{
			SingletonScript<PFMessengerScript>.Instance.SendReliableMessage(message.selector, message.messageData, message.peerID);
		}
		else
		{
			if (!unsentMessages.ContainsKey(message.peerID))
			{
				unsentMessages[message.peerID] = new Queue<FFMessage>();
			}
			unsentMessages[message.peerID].Enqueue(message);
		}
	}

	/// <summary>
	/// Sends, in order, what was held back while the peer was away.
	/// </summary>
	public void resyncWithPeer(string peerId)
	{
		Queue<FFMessage> queue;
		if (unsentMessages.TryGetValue(peerId, out queue))
		{
			unsentMessages.Remove(peerId);
			while (queue.Count > 0)
			{
				sendMessage(queue.Dequeue());
			}
		}
	}

	public void removeMessagesForPeer(string peerId)
	{
		unsentMessages.Remove(peerId);
	}

	/// <summary>
	/// Registers with the messenger every message name the target can receive.
	/// </summary>
	private void listenFor(object target)
	{
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 2 && parameters[0].ParameterType == MESSAGE_SIGNATURE[0] && parameters[1].ParameterType == MESSAGE_SIGNATURE[1])
				{
					SingletonScript<PFMessengerScript>.Instance.RegisterMessage(method.Name, messageArrived);
				}
			}
		}
	}

	private void messageArrived(string selector, PFPortableData data, string peerId)
	{
		List<object> targets = new List<object>(listeners);
		if (client.IsNotNull() && client.peer.IsNotNull())
		{
			targets.Insert(0, client.peer);
		}
		foreach (object target in targets)
		{
			if (!(target is UnityEngine.Object) || (UnityEngine.Object)target != null)
			{
				Perform(target, selector, MESSAGE_SIGNATURE, data, peerId);
			}
		}
	}

	/// <summary>
	/// Calls the target's method of that name and parameter types, private ones included; returns
	/// false when it has none.
	/// </summary>
	public static bool Perform(object target, string selector, Type[] types, params object[] args)
	{
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			MethodInfo method = type.GetMethod(selector, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
			if (method != null)
			{
				try
				{
					method.Invoke(target, args);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				return true;
			}
		}
		return false;
	}

	#endregion

	#region FFPeerDelegator

	void FFPeerDelegator.activeProfile(UserProfileData profile)
	{
		peerProfile = profile;
	}

	/// <summary>
	/// The match is made: the game's first scene (the coin toss) loads.
	/// </summary>
	void FFPeerDelegator.peerCompletedTask()
	{
		Application.LoadLevel(FFUtility.GetGamePlayVar(SceneLoader.LEVEL_TO_LOAD, SceneLoader.MODE_MULTI));
	}

	#endregion

	#region PFNetworkDelegator

	bool PFNetworkDelegator.networkShouldAcceptConnection(PFNetwork network, string peerId)
	{
		return peerTarget.IsNotNull() && peerTarget.peerShouldAcceptConnection(peerId);
	}

	void PFNetworkDelegator.networkPeerRouteChangedAvailability(PFNetwork network, string peerID, PFNetworkRoute route, bool available)
	{
		if (peerTarget.IsNull())
		{
			return;
		}
		if (available)
		{
			peerTarget.peerAppeared(peerID);
		}
		else
		{
			peerTarget.peerDisappeared(peerID);
		}
	}

	void PFNetworkDelegator.networkPeerChangedState(PFNetwork network, string peerID, PFPeerState state)
	{
		if (peerTarget.IsNull())
		{
			return;
		}
		switch (state)
		{
			case PFPeerState.kPFPeerStateConnected:
				connectionStarts.Remove(peerID);
				peerTarget.peerConnected(peerID);
				break;
			case PFPeerState.kPFPeerStateConnectPending:
				peerTarget.peerConnectionPending(peerID);
				break;
			default:
				peerTarget.peerDisconnected(peerID);
				break;
		}
	}

	void PFNetworkDelegator.networkConnectionAttemptFailed(PFNetwork network, string peerID, string error)
	{
		connectionStarts.Remove(peerID);
		if (peerTarget.IsNotNull())
		{
			peerTarget.connectionWithPeerFailed(peerID);
		}
	}

	void PFNetworkDelegator.networkReconnectionFailed(PFNetwork network, string peerID)
	{
		if (peerTarget.IsNotNull())
		{
			peerTarget.connectionWithPeerFailed(peerID);
		}
	}

	void PFNetworkDelegator.networkReceivedData(PFNetwork network, byte[] data, string peer)
	{
	}

	void PFNetworkDelegator.networkWillShutdown(PFNetwork network)
	{
	}

	#endregion
}
