/*
 * Drives a waiting dialog. Setup hooks "UpdateLoadingMessage" to rewrite the label and keeps an
 * optional close message, which OnDestroy posts when the dialog goes away.
 */
using UnityEngine;

[RequireComponent(typeof(MessageListener))]
public class WaitingDialogActions : MonoBehaviour
{
	public UILabel messageLabel;
	
	private string onCloseMessage;
	
	
	
	private MessageListener listener;
	
	void OnDestroy()
	{
		// Nothing is posted when Setup was never called or received no "OnCloseMessage".
		if(!string.IsNullOrEmpty(onCloseMessage))
		{
			MessengerService.Instance.PostMessage(onCloseMessage);
		}
	}
	
	public void Setup(MessageParams mp)
	{
		this.listener = GetComponent<MessageListener>();
		this.listener.AddMessageAction("UpdateLoadingMessage", onUpdateLoadingMessage);
		
		if(mp.HasParameter<string>("OnCloseMessage"))
		{
			this.onCloseMessage = mp.GetParameter<string>("OnCloseMessage");
		}
	}
	
	private void onUpdateLoadingMessage(MessageParams mp)
	{
		this.messageLabel.text = mp.GetParameter<string>("Message");
	}
}
