/*
 * Drives the shared PFNetwork from a singleton script. StartNetwork starts the network from a
 * config or from the inspector fields, registers this script as a delegator, starts a coroutine
 * that ticks the network once per frame, and enables the messenger and internet route.
 * ShutdownNetwork stops the ticks, marks the network unavailable and shuts it down. The delegator
 * callbacks here do nothing except refuse connections, and the deprecated section forwards
 * directly to PFNetwork.
 */
using UnityEngine;
using System.Collections;
using Playfield;

public class PFNetworkScript : SingletonScript<PFNetworkScript>, PFNetworkDelegator {

	/// <summary>
	/// Used only by the parameterless StartNetwork; PlayfieldManagerFactoryScript may overwrite
	/// these three fields from PlayfieldSettings.
	/// </summary>
	public string sessionId = "com.playfield.test";
	public string displayName = "GUEST";
	public PFNetworkMode mode = PFNetworkMode.kPFNetworkModePeer;
	
	#region PFNetworkDelegator Methods
	/// <summary>
	/// This delegator answers false to every connection request.
	/// </summary>
	bool PFNetworkDelegator.networkShouldAcceptConnection(PFNetwork network, string peerId){
		bool acceptConnection = false;
		
		return acceptConnection;
	}

	void PFNetworkDelegator.networkPeerRouteChangedAvailability(PFNetwork network, string peerID, PFNetworkRoute route, bool available) {
		
	}

	void PFNetworkDelegator.networkPeerChangedState(PFNetwork network, string peerID, PFPeerState state) {
		
	}

	void PFNetworkDelegator.networkConnectionAttemptFailed(PFNetwork network, string peerID, string error) {
		
	}

	void PFNetworkDelegator.networkReconnectionFailed(PFNetwork network, string peerID) {
		
	}

	void PFNetworkDelegator.networkReceivedData(PFNetwork network, byte[] data, string peer) {
		
	}

	void PFNetworkDelegator.networkWillShutdown(PFNetwork network) {
		
	}
	#endregion
	
	#region Public Properties
	public bool Available {
		get {
			bool retVal = false;
			
			// Guarded against a missing shared network: reads give false and writes log an error.
			// Initialized below has no such guard.
			if (PFNetwork.SharedNetwork().IsNotNull()){
				retVal = PFNetwork.SharedNetwork().Available;
			}
			
			return retVal;
		}
		set {
			
			if (PFNetwork.SharedNetwork().IsNotNull()){
				PFNetwork.SharedNetwork().Available = value;
			}else{
				Log.e("PFNetwork has not been initialized...");
			}
		}
	}
	
	public bool Initialized {
		get {
			return PFNetwork.SharedNetwork().Initialized;
		}
	}
	
	public PeerIdentifierGenerator PeerIdentifierGenerator {
		set {
			PFNetwork.PeerIdentifierGenerator = value;
		}
	}
	
	public static string UniqueDeviceId {
		get {
			return PFNetwork.UniqueDeviceId;
		}
	}
	
	#endregion
	
	#region Public API
	public static string SystemIdentifier(){
		return PFNetwork.SystemIdentifier();
	}

	public void StartNetwork(PFNetworkConfig config) {
		PFNetwork.SharedNetwork().Startup(config);
		PFNetwork.SharedNetwork().AddDelegator(this);
		
		// Started by name so that ShutdownNetwork can stop it with StopCoroutine(string), which
		// only stops coroutines started through a string.
		StartCoroutine("TickCoroutine");
		
		// The messenger and route are switched on after the network starts; ShutdownNetwork does
		// not switch them off.
		SingletonScript<PFMessengerScript>.Instance.Enabled = true;
		SingletonScript<InternetRouteScript>.Instance.Enabled = true;
	}
	
	public void StartNetwork () {
		PFNetwork.SharedNetwork().Startup(sessionId, displayName, mode);
		PFNetwork.SharedNetwork().AddDelegator(this);
		
		StartCoroutine("TickCoroutine");
		
		SingletonScript<PFMessengerScript>.Instance.Enabled = true;
		SingletonScript<InternetRouteScript>.Instance.Enabled = true;
	}
	

	public void ShutdownNetwork() {
		// Stopping the coroutine ends the per-frame Tick calls; the delegator added at start is
		// not removed here.
		StopCoroutine("TickCoroutine");
		PFNetwork.SharedNetwork().Available = false;
		PFNetwork.SharedNetwork().Shutdown();
	}
	#endregion
	
	#region Private
	IEnumerator TickCoroutine(){

		// Loops until stopped, yielding null so that Tick runs once per frame.
		while(true){
			PFNetwork.SharedNetwork().Tick();

			yield return null;
		}
	}
	
	#endregion
	
	#region SingletonScript Methods
	protected override void InternalInit(){
		
	}
	#endregion
	
	#region Deprecated
	
	/// <summary>
	/// Only calls Shutdown; unlike ShutdownNetwork, it neither stops the tick coroutine nor clears
	/// Available.
	/// </summary>
	public void Shutdown() {
		PFNetwork.SharedNetwork().Shutdown();
	}

	public PFPeer PeerForID(string peerID) {
		return PFNetwork.SharedNetwork().PeerForID(peerID);
	}

	public void AddDelegator(PFNetworkDelegator delegator) {
		PFNetwork.SharedNetwork().AddDelegator(delegator);
	}

	public void RemoveDelegator(PFNetworkDelegator delegator) {
		PFNetwork.SharedNetwork().RemoveDelegator(delegator);
	}

	public void EnableRoute(PFNetworkRoute route) {
		PFNetwork.SharedNetwork().EnableRoute(route);
	}

	public void Connect(string peerId, PFNetworkRoute route) {
		PFNetwork.SharedNetwork().Connect(peerId, route);
	}

	public void Disconnect(string peerId) {
		PFNetwork.SharedNetwork().Disconnect(peerId);
	}

	public System.Collections.Generic.HashSet<string> ConnectedPeers() {
		return PFNetwork.SharedNetwork().ConnectedPeers();
	}

	public void DisconnectAll() {
		PFNetwork.SharedNetwork().DisconnectAll();
	}

	public System.Collections.Generic.HashSet<string> AvailablePeers() {
		return PFNetwork.SharedNetwork().AvailablePeers();
	}
	
	#endregion
}
