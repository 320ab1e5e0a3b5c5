/*
 * A modal chooser: callers set the title, button labels, matching actions and the cancel X, then
 * activate it. Each GUI draw lays the buttons in a column below the title. A click on any button
 * or on the X closes the dialog, empties its buttons and then runs the chosen action, if there is
 * one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Modal list of buttons under a title, each running the action of the same index, with an
/// optional cancel X; any exit closes it and drops the actions.
/// </summary>
public class MultibuttonDialog : MonoBehaviour, IDialogRenderer
{
	public ARRect overlayARRect;
	public ARRect dialogARRect;
	public ARRect titleARRect;
	public ARRect buttonARRect;
	public ARRect cancelXARRect;
	/// <summary>
	/// Vertical distance between buttons, in the layout's 800x480 units.
	/// </summary>
	public float buttonSpacing = 50f;

	private GUIStyle overlayStyle;
	private GUIStyle dialogStyle;
	private GUIStyle windowTitleStyle;
	private GUIStyle cancelXStyle;

	bool dialogActive;
	int depth;
	string title;
	bool displayCancelX;
	string[] buttonNames = new string[0];
	Action[] buttonActions = new Action[0];

	public int getDialogId()
	{
		return 245;
	}

	public bool isActive()
	{
		return dialogActive;
	}

	public void setActive(bool active)
	{
		dialogActive = active;
		if (active)
			Init();
	}

	public int getDepth()
	{
		return depth;
	}

	public void setDepth(int depth)
	{
		this.depth = depth;
	}

	public void setTitle(string title)
	{
		this.title = title;
	}

	public void setDisplayCancelX(bool displayCancelX)
	{
		this.displayCancelX = displayCancelX;
	}

	public void setButtonNames(string[] buttons)
	{
		// Null becomes an empty array, so the draw loop always has one to walk.
		buttonNames = buttons ?? new string[0];
	}

	public void setButtonActions(Action[] actions)
	{
		// Actions pair with names by index, so both arrays need the same order.
		buttonActions = actions ?? new Action[0];
	}

	void Init()
	{
		dialogARRect.parent = overlayARRect;
		titleARRect.parent = dialogARRect;
		buttonARRect.parent = dialogARRect;
		cancelXARRect.parent = dialogARRect;

		overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
		dialogStyle = DialogManager.Instance.dialogSkin.FindStyle("Dialog");
		windowTitleStyle = DialogManager.Instance.dialogSkin.FindStyle("Title");
		cancelXStyle = DialogManager.Instance.dialogSkin.FindStyle("CancelXButton");
	}

	public void Draw()
	{
		GUI.depth = getDepth();
		GUI.Window(getDialogId(), overlayARRect.GetRectAR(), DrawWindow, string.Empty, overlayStyle);
	}

	void DrawWindow(int id)
	{
		GUI.BeginGroup(dialogARRect.GetRectAR(), string.Empty, dialogStyle);

		if (displayCancelX && GUI.Button(cancelXARRect.GetRectAR(), string.Empty, cancelXStyle))
			Close(null);

		GUI.Label(titleARRect.GetRectAR(), title, windowTitleStyle);

		Rect first = buttonARRect.GetRectAR();
		// Converts the spacing from layout units to drawn pixels using the button's own scale. For
		// example, a 40-unit button drawn 80 px tall with spacing 50 steps 100 px. Max(…, 1) keeps
		// a zero-height layout from dividing by zero.
		float step = first.height * buttonSpacing / Mathf.Max(buttonARRect.rect.height, 1f);
		for (int i = 0; i < buttonNames.Length; i++)
		{
			Rect rect = new Rect(first.x, first.y + i * step, first.width, first.height);
			if (GUI.Button(rect, buttonNames[i]))
				Close(i < buttonActions.Length ? buttonActions[i] : null);
		}

		GUI.EndGroup();
	}

	void Close(Action action)
	{
		// State is cleared before the action runs, so an action may set new buttons and reopen the
		// dialog without losing them. The draw loop also stops, because buttonNames is now empty.
		setActive(false);
		buttonNames = new string[0];
		buttonActions = new Action[0];
		if (action != null)
			action();
	}

	public void showDialog(Dictionary<string, object> data) {}
}
