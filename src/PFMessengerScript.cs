/*
 * Exposes the shared PFMessenger through a singleton: registering and unregistering handlers,
 * sending messages and toggling Enabled all pass straight to it. InternalInit makes this script
 * the messenger's delegator, so the messenger reports unhandled messages here, where they are
 * logged as warnings.
 */
using UnityEngine;
using Playfield;

public class PFMessengerScript : SingletonScript<PFMessengerScript>, PFMessengerDelegator{
	
	PFMessenger messenger;
	
    #region PFMessengerDelegator Methods
    void PFMessengerDelegator.PFUnhandledMessage(string message, PFPortableData data, string sender) {
        Debug.LogWarning(string.Format("Message: {0} was unhandled...", message));
    }
	#endregion
	
	#region Public API
	public void RegisterMessage(string message, PFMessageHandler handler){
        PFMessenger.SharedMessenger().RegisterMessage(message, handler);
	}
	
	/// <summary>
	/// Removes the handler by reference, not by message name.
	/// </summary>
	public void UnregisterMessage(PFMessageHandler handler){
        PFMessenger.SharedMessenger().UnregisterMessageHandler(handler);
	}
	
	public void SendPFMessage(string messageStr, PFPortableData data, string peerID){
        PFMessenger.SharedMessenger().sendMessage(messageStr, data, peerID);
	}
	
	/// <summary>
	/// Makes the same sendMessage call as SendPFMessage; nothing here adds separate delivery
	/// handling.
	/// </summary>
	public void SendReliableMessage(string messageStr, PFPortableData data, string peerID){
        PFMessenger.SharedMessenger().sendMessage(messageStr, data, peerID);
	}
	#endregion
	
	#region SingletonScript Methods
	protected override void InternalInit(){
		PFMessenger.SharedMessenger().Delegator = this;
	}
	#endregion
	
	#region Public Properties
	public bool Enabled {
		get {
			return PFMessenger.SharedMessenger().Enabled;
		}
		set {
            PFMessenger.SharedMessenger().Enabled = value;
		}
	}
	#endregion
	
}
