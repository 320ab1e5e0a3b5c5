/*
 * Drives a loading dialog. Setup registers an "UpdateLoadingMessage" handler that replaces the
 * label text and stores an optional close message, which OnDestroy posts when the dialog is
 * removed.
 */
using UnityEngine;

[RequireComponent(typeof(MessageListener))]
public class LoadingDialogActions : MonoBehaviour
{
	public UILabel messageLabel;
	
	private string onCloseMessage;
	
	
	
	private MessageListener listener;
	
	void OnDestroy()
	{
		// Posts nothing if Setup never ran or had no "OnCloseMessage".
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
