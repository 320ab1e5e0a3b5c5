using UnityEngine;

/// <summary>
/// One matchmaking attempt: init() drops the last match, names this device "&lt;id&gt;_&lt;player
/// type&gt;" on the network and activates a new peer, whose delegator is FFPFController.
/// </summary>
public class FFQuickPlayClient
{
	public FFPeer peer { get; private set; }

	public void init()
	{
		FFPFController controller = SingletonScript<FFPFController>.Instance;
		controller.deactivateNetwork();
		SingletonScript<FFReConnectionMgr>.Instance.closeReConnectionManager();
		SingletonScript<FFMessageHandler>.Instance.resetMessageHandler();
		SingletonScript<PFNetworkScript>.Instance.PeerIdentifierGenerator = ModifyPeerID;
		peer = GeneratePeer();
		peer.delegator = controller;
		peer.init();
		peer.activatePeer();
	}

	protected virtual FFPeer GeneratePeer()
	{
		return new FFClientPeer();
	}

	protected virtual string ModifyPeerID(string peerId)
	{
		return peerId + "_" + FFMPlayerType.kFFQuickPlayer;
	}
}
