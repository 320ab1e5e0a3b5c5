/*
 * Shows and hides three multiplayer alerts (waiting, lost connection and retry connection) when
 * their paired show and hide messages arrive. Start registers the handlers on the required
 * MessageListener. Each handler first checks its alert for null, so an unassigned alert is
 * ignored. Start also configures the retry alert once, before any show message can arrive.
 */
using UnityEngine;

[RequireComponent(typeof(MessageListener))]
public class MultiplayerDialogActions : MonoBehaviour {
	
	public const string ALERT_SHOW_WAITING = "ShowWaiting";
	public const string ALERT_HIDE_WAITING = "HideWaiting";
	
	public const string ALERT_SHOW_LOST_CONNECTION = "ShowLostConn";
	public const string ALERT_HIDE_LOST_CONNECTION = "HideLostConn";
	
	public const string ALERT_SHOW_RETRY_CONNECTION = "ShowRetryConn";
	public const string ALERT_HIDE_RETRY_CONNECTION = "HideRetryConn";
	
	private MessageListener listener;
	
	public GameObject waitAlert;
	public GameObject lostConnAlert;
	public GameObject retryConnAlert;
	
	void Start () 
	{
		this.listener = GetComponent<MessageListener>();
		this.listener.AddMessageAction(ALERT_SHOW_WAITING, ShowWaiting);
		this.listener.AddMessageAction(ALERT_HIDE_WAITING, HideWaiting);
		this.listener.AddMessageAction(ALERT_SHOW_LOST_CONNECTION, ShowLostConnection);
		this.listener.AddMessageAction(ALERT_HIDE_LOST_CONNECTION, HideLostConnection);
		this.listener.AddMessageAction(ALERT_SHOW_RETRY_CONNECTION, ShowRetryConnection);
		this.listener.AddMessageAction(ALERT_HIDE_RETRY_CONNECTION, HideRetryConnection);

		if(this.retryConnAlert.IsNotNull())
        {
		    // Pairs the "Quit" confirm label with the "terminateGame" message and the "Continue"
		    // cancel label with the "Begin Reconnection" message.
		    MessageParams mp = new MessageParams("CreateDialog");
		    mp["Message"] = "Reconnection failed with Player";
		    mp["ConfirmLabel"] = "Quit";
		    mp["CancelLabel"] = "Continue";
		    mp["ConfirmMessage"] = "terminateGame";
		    mp["CancelMessage"] = "Begin Reconnection";
		
		    // The alert is activated only to receive the Setup message and is then hidden again,
		    // so it stays invisible until ShowRetryConn arrives.
		    this.retryConnAlert.SetActive(true);
		    this.retryConnAlert.SendMessage("Setup", mp);
		    this.retryConnAlert.SetActive(false);
        }
	}
	
	private void ShowWaiting(MessageParams msg)
	{
		if(this.waitAlert.IsNotNull())
			this.waitAlert.SetActive(true);
	}
	
	private void HideWaiting(MessageParams msg)
	{
		if(this.waitAlert.IsNotNull())
			this.waitAlert.SetActive(false);
	}
	
	private void ShowLostConnection(MessageParams msg)
	{
		if(this.lostConnAlert.IsNotNull())
			this.lostConnAlert.SetActive(true);
	}
	
	private void HideLostConnection(MessageParams msg)
	{
		if(this.lostConnAlert.IsNotNull())
			this.lostConnAlert.SetActive(false);
	}
	
	private void ShowRetryConnection(MessageParams msg)
	{
		if(this.retryConnAlert.IsNotNull())
			this.retryConnAlert.SetActive(true);
	}
	
	private void HideRetryConnection(MessageParams msg)
	{
		if(this.retryConnAlert.IsNotNull())
			this.retryConnAlert.SetActive(false);
	}
}
