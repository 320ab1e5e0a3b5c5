/*
 * Shows a two-button confirmation with Unity's immediate-mode GUI and reports the choice through
 * the onReponse event. setActive(true) builds the rect hierarchy and loads the skin styles. On
 * each GUI pass, Draw opens a window over the overlay rect, and ConfirmWindow draws the title, the
 * message and both buttons inside it. Pressing either button raises onReponse, with true for the
 * first button and false for the second, and then deactivates the dialog.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConfirmDialog : MonoBehaviour, IDialogRenderer
{
	public ARRect overlayARRect;
	public ARRect dialogARRect;
	public ARRect titleRect;
	public ARRect dividerARRect;
	public ARRect messageARRect;
	public ARRect okButtonARRect;
	public ARRect cancelButtonARRect;
	public ARRect okButtonStackedARRect;
	public ARRect cancelButtonStackedARRect;
	public Texture2D dividerTexture;

	/// <summary>
	/// Receives true when the first button is pressed and false when the second is pressed.
	/// </summary>
	public delegate void ConfirmResponse(bool ok);
	public event ConfirmResponse onReponse;
	
	protected GUIStyle overlayStyle;
	protected GUIStyle dialogStyle;
	protected GUIStyle titleStyle;
	protected GUIStyle imageStyle;
	protected GUIStyle subtitleStyle;
	
	private bool dialogActive = false;
	private int depth;
	
	private string title;
	private string message;
	private string button1;
	private string button2;
	
	private bool stackButtons;
	
	/// <summary>
	/// The fixed value is passed to GUI.Window as the window id.
	/// </summary>
	public int getDialogId()
	{
		return 202;
	}

	public bool isActive()
	{
		return dialogActive;
	}
	
	/// <summary>
	/// The listener is cleared on activation as well as on deactivation, so callers must subscribe
	/// to onReponse after calling setActive(true), or their handler is dropped.
	/// </summary>
	public void setActive(bool active)
	{
		dialogActive = active;
		if(active)
		{
			Init();
		}
		//clear the listener
		onReponse = null;
		
	}
	
	public int getDepth()
	{
		return depth;
	}
	
	public void setDepth(int depth)
	{
		this.depth = depth;
	}
	
	public string getTitle()
	{
		return title;
	}
	
	public void setTitle(string title)
	{
		this.title = title;
	}
	
	public string getMessage()
	{
		return message;
	}
	
	public void setMessage(string message)
	{
		this.message = message;
	}
	
	public string Button1
	{
		get{return button1;}
		set{button1 = value;}
	}
	
	public void setButton1(string button1)
	{
		this.button1 = button1;
	}
	
	public string Button2
	{
		get{return button2;}
		set{button2 = value;}
	}
	
	public void setButton2(string button2)
	{
		this.button2 = button2;
	}
	
	public bool StackButtons
	{
		get{return stackButtons;}
		set{stackButtons = value;}
	}
	
	public void setStackButtons(bool stackButtons)
	{
		this.stackButtons = stackButtons;
	}
	
	/// <summary>
	/// Parents the dialog rect to the overlay and every content rect to the dialog rect, then looks
	/// up the styles by name in the DialogManager skin; this runs again on every activation.
	/// </summary>
	protected virtual void Init()
	{
			
		dialogARRect.parent = overlayARRect;
		titleRect.parent = dialogARRect;
		dividerARRect.parent = dialogARRect;
		messageARRect.parent = dialogARRect;
		okButtonARRect.parent = dialogARRect;
		cancelButtonARRect.parent = dialogARRect;
		okButtonStackedARRect.parent = dialogARRect;
		cancelButtonStackedARRect.parent = dialogARRect;
		
		overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
		dialogStyle = DialogManager.Instance.dialogSkin.FindStyle("Dialog");
		titleStyle = DialogManager.Instance.dialogSkin.FindStyle("Title");
		imageStyle = DialogManager.Instance.dialogSkin.FindStyle("Image");
		subtitleStyle = DialogManager.Instance.dialogSkin.FindStyle("Subtitle");
	}
	
	public virtual void Draw()
	{
		GUI.depth = getDepth();
		GUI.Window(getDialogId(), overlayARRect.GetRectAR() , ConfirmWindow, string.Empty, overlayStyle);
	}	
	
	private void ConfirmWindow(int id)
	{
		GUI.BeginGroup(dialogARRect.GetRectAR(), string.Empty, dialogStyle);
		
		//title
		GUI.Label(titleRect.GetRectAR(), title, titleStyle);
		//message
		GUI.Label(messageARRect.GetRectAR(), message, subtitleStyle);
		
		// When stackButtons is set, the stacked rect replaces the side-by-side rect, and the same
		// choice is made again for the second button.
		Rect tempRect = okButtonARRect.GetRectAR();
		
		if(stackButtons)
		{
			tempRect = okButtonStackedARRect.GetRectAR();
		}
		if(GUI.Button(tempRect, button1))
		{
			// The response is raised before setActive(false), because deactivating nulls the
			// listener and the event would then reach nobody.
			ExecuteOnResponse(true);
			setActive(false);
		}
		tempRect = cancelButtonARRect.GetRectAR();
		if(stackButtons)
		{
			tempRect = cancelButtonStackedARRect.GetRectAR();
		}
		
		if(GUI.Button(tempRect, button2))
		{
			ExecuteOnResponse(false);
			setActive(false);
		}
		
		GUI.EndGroup();
	}
	
	protected void ExecuteOnResponse(bool button)
	{
		if(onReponse != null)
		{
			onReponse(button);
		}
	}


	public void showDialog(Dictionary<string, object> data)
    {

    }
}
