using Playfield;

/// <summary>
/// Base of the matchmaking peers. FFPFController hands it the network's peer events while no
/// reconnection is going on.
/// </summary>
public class FFPeer : PeerStatusDelegator
{
	public FFPeerDelegator delegator { get; set; }

	public FFPeer init()
	{
		initAction();
		return this;
	}

	public void activatePeer()
	{
		activatePeerAction();
	}

	public void deactivatePeer()
	{
		deactivatePeerAction();
	}

	protected virtual void initAction()
	{
	}

	protected virtual void activatePeerAction()
	{
	}

	protected virtual void deactivatePeerAction()
	{
	}

	public virtual void peerAppeared(string peerID)
	{
	}

	public virtual void peerDisappeared(string peerID)
	{
	}

	public virtual bool peerShouldAcceptConnection(string peerID)
	{
		return false;
	}

	/// <summary>
	/// Calls the subclass's connectionAttemptFailedWithPeer(peerID), if it has one.
	/// </summary>
	public virtual void connectionWithPeerFailed(string peerID)
	{
		FFPFController.Perform(this, "connectionAttemptFailedWithPeer", new System.Type[] { typeof(string) }, peerID);
	}

	public virtual void peerConnected(string peerID)
	{
	}

	public virtual void peerConnectionPending(string peerID)
	{
	}

	public virtual void peerDisconnected(string peerID)
	{
	}
}
