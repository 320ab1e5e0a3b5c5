/*
 * Shows a modal form for reporting a content item. The item is identified by objType and objId,
 * which DialogManager.ShowFlagDialog sets before activating the dialog. setActive(true) runs Init,
 * which parents the layout rects, takes styles from DialogManager's skin and resets the reason
 * text. Draw then renders window 301 on each GUI pass until Submit or Cancel deactivates it.
 * Submitting sends a flag request and an analytic, then shows a short timed confirmation.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Valtelor;

public class FlagDialog : MonoBehaviour, IDialogRenderer
{
	public ARRect overlayRect;
	public ARRect dialogRect;
	public ARRect titleRect;
	public ARRect reasonRect;
	public ARRect reasonTextRect;
	public ARRect submitButtonRect;
	public ARRect cancelButtonRect;
	
	private GUIStyle overlayStyle;
	private GUIStyle dialogStyle;
	private GUIStyle titleStyle;
	private GUIStyle reasonStyle;
	private GUIStyle reasonTextStyle;
	
	private string reasonText;
	public string defaultReasonText;

	public Valtelor.FlagObjectType objType;
	public long objId;
	
	private bool dialogActive;
	private int depth;

	public int getDialogId()
	{
		// The same id is passed to GUI.Window and returned to DialogManager, which uses it for
		// BringWindowToFront.
		return 301;
	}
	
	public bool isActive()
	{
		return dialogActive;
	}
	
	public void setActive(bool active)
	{
		dialogActive = active;
		if(active)
		{
			Init();
		}
	}

	public int getDepth()
	{
		return depth;
	}
	
	public void setDepth(int depth)
	{
		this.depth = depth;
	}
	
	private void Init()
	{
		dialogRect.parent = overlayRect;
		titleRect.parent = dialogRect;
		reasonRect.parent = dialogRect;
		reasonTextRect.parent = dialogRect;
		submitButtonRect.parent = dialogRect;
		cancelButtonRect.parent = dialogRect;
		
		overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
		dialogStyle = DialogManager.Instance.dialogSkin.FindStyle("Dialog");
		titleStyle = DialogManager.Instance.dialogSkin.FindStyle("Title");
		
		// Copied with new GUIStyle so that changing the alignment does not alter the shared skin's
		// style; the same applies to the text field style below.
		reasonStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("PrimaryTextMedium"));
		reasonStyle.alignment = TextAnchor.UpperLeft;

		reasonTextStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("TextField"));
		reasonTextStyle.alignment = TextAnchor.UpperLeft;

		// Every activation restarts from the default text, so an earlier report's reason is not
		// carried over.
		reasonText = defaultReasonText;
	}
	
	public void Draw()
	{
		GUI.depth = getDepth();
		GUI.Window(getDialogId(), overlayRect.GetRectAR(), DrawWindow, string.Empty, overlayStyle);
	}
	
	private void DrawWindow(int id)
	{
		Rect dRect = dialogRect.GetRectAR();
		GUI.BeginGroup(dRect, string.Empty, dialogStyle);
		
		dRect = titleRect.GetRectAR();
		GUI.Label(dRect, LocalizationManager.Instance["Dialog.Flag.Title"], titleStyle);
		
		
		dRect = reasonRect.GetRectAR();
		GUI.Label(dRect, LocalizationManager.Instance["Dialog.Flag.Reason"], reasonStyle);
		
		dRect = reasonTextRect.GetRectAR();
		reasonText = GUI.TextField(dRect, reasonText);

		dRect = submitButtonRect.GetRectAR();
		if(GUI.Button(dRect, LocalizationManager.Instance["Dialog.Flag.Button.Submit"]))
		{
			string txt = reasonText;
			// Placeholder text that was never edited is sent as an empty reason rather than as the
			// default wording.
			if(txt.Equals(defaultReasonText))
				txt = string.Empty;
			FlagObject(txt);
			setActive(false);
		}
		
		dRect = cancelButtonRect.GetRectAR();
		if(GUI.Button(dRect, LocalizationManager.Instance["Dialog.Flag.Button.Cancel"]))
		{
			setActive(false);
		}
		
		GUI.EndGroup();
	}
	
	private void FlagObject(string reason)
	{
		Valtelor.FlagObjectRequest request = new Valtelor.FlagObjectRequest (this.objType, this.objId);
		request.FlagDescription = reason;
		
		APIHandler.Instance.MakeAPIRequest(request);
		
		Valtelor.ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Flag_Level, this.objId);
		// The empty lambda selects the Action overload, so nothing runs when the timed notice
		// ends.
		DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.FlagLevel.Successful"], () =>
		{
				//Show no dialogs
		});
	}
	
	public void showDialog(Dictionary<string, object> data)
	{
	}
}
