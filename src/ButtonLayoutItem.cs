/*
 * Layout item drawn as a GUI.Button; on a click it runs the assigned action, then sends callMethod
 * to sendMessageTo if both are set.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ButtonLayoutItem : LayoutItem {

	public GameObject sendMessageTo = null;
	public string callMethod = String.Empty;

	protected event Action onButtonPressed;

	public Action OnButtonPressed
	{
		// Assignment replaces any earlier handler instead of adding to it.
		set {onButtonPressed = value;}
	}
	
	protected override void DrawLayout() {
		
		if(GUI.Button(layoutRect.GetRectAR(), LayoutContent, layoutStyle))
		{
			if (onButtonPressed != null)
				onButtonPressed();
			
			if (sendMessageTo != null && !string.IsNullOrEmpty(callMethod)) {
				sendMessageTo.SendMessage(callMethod, SendMessageOptions.DontRequireReceiver);
			}
		};
		
		base.DrawLayout();
	}
	
}
