/*
 * Shows a modal two-choice dialog with a title, a message, up to two buttons and an optional close
 * X. Callers set text and layout through the setters and subscribe onLeftPressed and
 * onRightPressed; setActive(true) then parents every rect to the dialog and reloads styles. Each
 * button is drawn only while its event has a subscriber. Any press, including the X, clears both
 * events and closes the dialog, so handlers last for one choice.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChoiceDialog : MonoBehaviour, IDialogRenderer {
    // Assignable Variables
    public ARRect overlayARRect;
    public ARRect dialogARRect;
    public ARRect titleARRect;
    public ARRect dividerARRect;
    public ARRect messageARRect;
    public ARRect button1ARRect;
    public ARRect button2ARRect;
    public ARRect button1StackedARRect;
    public ARRect button2StackedARRect;
    public ARRect cancelXARRect;
    public Texture2D dividerTexture;

    private GUIStyle overlayStyle;
    private GUIStyle dialogStyle;
    private GUIStyle windowTitleStyle;
    private GUIStyle subtitleStyle;
    private GUIStyle cancelXStyle;

    // Display Variables
    bool dialogActive;
    int depth;
    string title, message, button1, button2;
    /// <summary>
    /// Selects the stacked rects in place of the side-by-side ones for both buttons.
    /// </summary>
    bool stackButtons;
    bool displayCancelX;
	/// <summary>
	/// Added to the divider's y and to the message's height; only a negative value also moves the
	/// buttons up. Init resets it to 0.
	/// </summary>
	float heightOffset;

    // Events
    public event Action onLeftPressed;
    public event Action onRightPressed;
    
    // IDialogRenderer.
    public int getDialogId() {
        return 244;
    }
    public bool isActive() {
        return dialogActive;
    }
    public void setActive(bool active) {
        dialogActive = active;
        // Init leaves the events alone, so subscribing either before or after activation works.
        if (active) {
            this.Init();
        }
    }
    public int getDepth() {
        return depth;
    }
    public void setDepth(int depth) {
        this.depth = depth;
    }
    public string getTitle() {
        return title;
    }
    public void setTitle(string title) {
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
    public void setButton1(string button1)
    {
        this.button1 = button1;
    }
    public void setButton2(string button2)
    {
        this.button2 = button2;
    }
    public void setStackButtons(bool stackButtons)
    {
        this.stackButtons = stackButtons;
    }
    public void setDisplayCancelX(bool displayCancelX)
    {
        this.displayCancelX = displayCancelX;
    }

    // Methods
    void Init() {
        dialogARRect.parent = overlayARRect;
        titleARRect.parent = dialogARRect;
        dividerARRect.parent = dialogARRect;
        messageARRect.parent = dialogARRect;
        button1ARRect.parent = dialogARRect;
        button2ARRect.parent = dialogARRect;
		button1StackedARRect.parent = dialogARRect;
		button2StackedARRect.parent = dialogARRect;
        cancelXARRect.parent = dialogARRect;
		
        overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
        dialogStyle = DialogManager.Instance.dialogSkin.FindStyle("Dialog");
        windowTitleStyle = DialogManager.Instance.dialogSkin.FindStyle("Title");
        subtitleStyle = DialogManager.Instance.dialogSkin.FindStyle("Subtitle");
        cancelXStyle = DialogManager.Instance.dialogSkin.FindStyle("CancelXButton");
        heightOffset = 0;
    }

    #region Mono
    public void Draw() {
        GUI.depth = getDepth();
        GUI.Window(this.getDialogId(), overlayARRect.GetRectAR(), this.ChoiceWindow, string.Empty, overlayStyle);
        
    }
    void ChoiceWindow(int id) {

		Rect rectDialog = dialogARRect.GetRectAR();
		Rect rectMessage = messageARRect.GetRectAR();
		Rect rectDivider = dividerARRect.GetRectAR();
		Rect rectButton1 = button1ARRect.GetRectAR();
		Rect rectButton2 = button2ARRect.GetRectAR();

		GUI.BeginGroup(rectDialog,string.Empty,dialogStyle);
		
		if(displayCancelX)
        	if(GUI.Button(cancelXARRect.GetRectAR(),string.Empty,cancelXStyle)){
           		setActive(false);
				onLeftPressed = null;
				onRightPressed = null;
		   	}
		
	    GUI.Label(titleARRect.GetRectAR(), title, windowTitleStyle);
		rectDivider.y += heightOffset; // shift divider to align with title appropriately
		
		// An empty message skips the label entirely; a non-empty one is drawn in the
		// height-adjusted rect.
		if(message==null || !message.Equals(string.Empty)){
			rectMessage.height += heightOffset;
			GUI.Label(rectMessage, message, subtitleStyle);
		}
		
		// use the stacked button layout if stackButtons has been set to true
		if(stackButtons)
			rectButton1 = button1StackedARRect.GetRectAR();
			
		// For example, a heightOffset of -20 lifts button 1 by 20, while +20 leaves it in place
		// even though the message still grows by 20.
		if(heightOffset < 0){
			rectButton1.y += heightOffset;
		}

		// The subscriber check comes first, so with no handler the button isn't drawn at all and
		// can't be clicked.
		if(onLeftPressed != null && GUI.Button(rectButton1, button1))
        {
            if (onLeftPressed != null) {
                onLeftPressed();
            }
            // Both events are cleared after the handler returns. A handler that subscribes new
            // choices and reopens the dialog therefore loses them, and the following
            // setActive(false) closes the dialog again.
            onLeftPressed = null;
            onRightPressed = null;
            setActive(false);
        }
		
		if(stackButtons)
			rectButton2 = button2StackedARRect.GetRectAR();
		

		if(heightOffset < 0){
			rectButton2.y += heightOffset;
		}
		
		
        if (onRightPressed != null && GUI.Button(rectButton2, button2))
        {
            if (onRightPressed != null)
            {
                onRightPressed();
            }
            onRightPressed = null;
            onLeftPressed = null;
            setActive(false);
        }

        GUI.EndGroup();
    }

    #endregion

    #region Obsolete
    public void showDialog(Dictionary<string, object> data) {
        return;
    }
    #endregion
}
