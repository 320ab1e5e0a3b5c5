/*
 * Holds one outgoing network message: its payload, target peer, selector name, ID and type.
 */
using Playfield;
using UnityEngine;

public class FFMessage
{
	public FFMessage()
	{
		init();
	}

	public int messageID{ get; set; }

	public PFPortableData messageData{ get; set; }

	public string peerID{ get; set; }

	public string selector{ get; set; }

	public FFMessageType messageType{ get; set; }
	
	/// <summary>
	/// Clears only payload, selector and peer, and returns the same instance.
	/// </summary>
	public FFMessage init()
	{
		messageData=null;
		selector=null;
		peerID=null;
		return this;
	}
}
