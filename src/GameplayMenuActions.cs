/*
 * Shows and hides a pause dialog in response to two named messages on the required
 * MessageListener; Start registers both handlers and hides the dialog at once, and showing
 * activates the dialog object before passing the message to its Setup.
 */
using UnityEngine;


[RequireComponent(typeof(MessageListener))]
public class GameplayMenuActions : MonoBehaviour
{
	public const string SHOW_PAUSE_DIALOG = "ShowPauseDialog";
	public const string HIDE_PAUSE_DIALOG = "HidePauseDialog";
	
	private MessageListener listener;

	public PauseDialogActions pauseDialog;
	
	void Start()
	{
		listener = GetComponent<MessageListener>();
		
		listener.AddMessageAction(SHOW_PAUSE_DIALOG, ShowPauseMenu);
		listener.AddMessageAction(HIDE_PAUSE_DIALOG, HidePauseMenu);
		
		HidePauseMenu(null);
	}

	void ShowPauseMenu(MessageParams msg)
	{
		if (pauseDialog.IsNotNull())
		{
			pauseDialog.gameObject.SetActive(true);
			pauseDialog.Setup(msg);
		}
	}
	
	void HidePauseMenu(MessageParams msg)
	{
		if (pauseDialog.IsNotNull())
		{
			pauseDialog.gameObject.SetActive(false);
		}
	}
}
