/*
 * Fills an info dialog from a MessageParams bundle read with the three key constants. On dismissal
 * it posts the stored button message immediately through MessengerService, then destroys the
 * dialog object.
 */
using UnityEngine;

public class InfoDialogActions : MonoBehaviour {
	
	public const string TEXT = "Text";
	public const string BUTTON_TEXT = "ButtonText";
	public const string BUTTON_MESSAGE = "ButtonMessage";
	
	public UILabel messageLabel;
	public UILabel buttonLabel;
	public UIButton button;
	private string buttonMessage;
	
	public void Setup(MessageParams mp)
	{
		messageLabel.text = mp.GetParameter<string>(TEXT);
		buttonLabel.text = mp.GetParameter<string>(BUTTON_TEXT);
		buttonMessage = mp.GetParameter<string>(BUTTON_MESSAGE);
		button.isEnabled = true;
	}
	
	public void OnDismissed()
	{
		Debug.Log("OnDismissed Info Dialog");
		MessengerService.Instance.PostMessage(buttonMessage, MessageMode.Immediate);
		Destroy(gameObject);
	}
}
