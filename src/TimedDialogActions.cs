/*
 * Keeps a timed dialog open for its duration. It then posts the completion message, calls the
 * completion delegate once and requests "DestroyDialog".
 */
using UnityEngine;
using System.Collections;

public class TimedDialogActions : MonoBehaviour
{
	public UISprite mascot;
	private string onCompleteMessage;
	private System.Action onCompleteDelegate;
	private float duration = 2.0f;
	
	public void Setup(MessageParams mp)
	{
		// Replaces the 2-second field default with the message's "Duration" value.
		this.duration = mp.GetParameter<float>("Duration");
		if(mp.HasParameter<string>("ConfirmMessage"))
		{
			this.onCompleteMessage = mp.GetParameter<string>("ConfirmMessage");
		}
		if(mp.HasParameter<string>("OnCompleteDelegate"))
		{
			this.onCompleteDelegate = mp.GetParameter<System.Action>("OnCompleteDelegate");
		}
		
		StartCoroutine(Wait());
	}
	
	public IEnumerator Wait()
	{
		yield return new WaitForSeconds(this.duration);
		
		// The confirm message is posted immediately, before the delegate runs and before the
		// destroy request.
		if(!string.IsNullOrEmpty(this.onCompleteMessage))
		{
			MessengerService.Instance.PostMessage(this.onCompleteMessage, MessageMode.Immediate);
		}
		this.onCompleteDelegate.SafeFire();
		// Cleared after firing so the delegate cannot be called twice.
		this.onCompleteDelegate = null;
		MessengerService.Instance.PostMessage("DestroyDialog");
	}
}
