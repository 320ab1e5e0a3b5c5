/*
 * Extends the confirm dialog with a label and a value that show the current profile's ticket
 * balance. Init adds the two ticket rects and their styles after the base setup. Draw replaces the
 * base drawing with its own window callback, which lays out the message, the tickets and the two
 * buttons, and uses the stacked button rects when StackButtons is set.
 */
using UnityEngine;

public class HintConfirmDialog : ConfirmDialog
{
	public ARRect ticketCountRect;
	public ARRect ticketValueRect;
	
	protected GUIStyle ticketCountStyle;
	protected GUIStyle ticketValueStyle;
	
	protected override void Init()
	{
		base.Init();
		ticketCountRect.parent = dialogARRect;
		ticketValueRect.parent = dialogARRect;
		
		ticketCountStyle = DialogManager.Instance.dialogSkin.FindStyle("Title");
		ticketValueStyle = DialogManager.Instance.dialogSkin.FindStyle("Subtitle");
	}
	
	public override void Draw()
	{
		GUI.depth = getDepth();
		GUI.Window(getDialogId(), overlayARRect.GetRectAR(), ConfirmWindow, string.Empty, overlayStyle);
	}
	
	
	private void ConfirmWindow(int id)
	{
		GUI.BeginGroup(dialogARRect.GetRectAR(), getTitle(), dialogStyle);
		GUI.Label(messageARRect.GetRectAR(), getMessage(), subtitleStyle);

		GUI.Label(ticketCountRect.GetRectAR(), LocalizationManager.Instance["Dialog.Hint.TicketCount.Formatted", LocalizationManager.Instance["App.TicketCurrency"]], ticketCountStyle);
		// Read on every GUI pass, so the displayed balance follows profile changes while the
		// dialog is open; the format "0" prints no decimal places.
		string ticketsText = MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable.ToString("0");
		GUI.Label(ticketValueRect.GetRectAR(), ticketsText, ticketValueStyle);
				
		Rect okRect = okButtonARRect.GetRectAR();
		if(StackButtons)
		{
			okRect = okButtonStackedARRect.GetRectAR();
		}
		
		if(GUI.Button(okRect, Button1))
		{
			// The response runs before the dialog is deactivated; OK reports true and Cancel
			// reports false.
			ExecuteOnResponse(true);
			setActive(false);
		}
			
		Rect cancelRect = cancelButtonARRect.GetRectAR();
		
		if(StackButtons)
		{
			cancelRect = cancelButtonStackedARRect.GetRectAR();
		}
		
		if(GUI.Button(cancelRect, Button2))
		{
			ExecuteOnResponse(false);
			setActive(false);
		}
		
		GUI.EndGroup();
	}		
}
