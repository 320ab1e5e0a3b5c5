/*
 * Shows a message in a dialog, optionally with a spinning indicator, and closes it after
 * displayTime seconds. setActive(true) runs Init, which stops any earlier timer, loads styles,
 * parents the rects, and starts the Wait coroutine. When Wait ends it closes the dialog and raises
 * OnTimeExpire once. The setters configure message, overlay, indicator and title bar before or
 * while the dialog is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using P31.Widgets;

public class TimedDialog : MonoBehaviour, IDialogRenderer
{
	public float rotationSpeed = 1.0f;
	public float displayTime = 0.0f;
	public Texture2D indicatorTexture;
	
	public ARRect overlayRect;
	public ARRect dialogRect;
	public ARRect messageRect;
	public ARRect indicatorRect;
	
	private float currentRotation;
	
	private GUIStyle subtitleStyle;
	private GUIStyle overlayStyle;
	private GUIStyle dialogStyle;
	private GUIStyle imageStyle;
	
	private bool dialogActive;
	private int depth;
	private string message;
	private bool overlaid;
	private bool showIndicator;
	private bool titlebarEnabled;
	
	public int getDialogId()
	{
		return 213;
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

		currentRotation = 0;
	}
	
	public int getDepth()
	{
		return depth;
	}
	
	public void setDepth(int depth)
	{
		this.depth = depth;
	}

	public string getMessage()
	{
		return message;
	}
	
	public void setMessage(string message)
	{
		this.message = message;
	}
	
	public bool isOverlaid()
	{
		return overlaid;
	}
	
	public void setOverlaid(bool overlaid)
	{
		this.overlaid = overlaid;
	}
	
	public bool isShowIndicator()
	{
		return showIndicator;
	}
	
	public void setShowIndicator(bool showIndicator)
	{
		this.showIndicator = showIndicator;
	}
	
	public bool isTitlebarEnabled()
	{
		return titlebarEnabled;
	}

	public void setTitlebarEnabled(bool titlebarEnabled)
	{
		this.titlebarEnabled = titlebarEnabled;
	}

	private void Init()
	{
		// Stopping earlier coroutines means that reopening restarts the countdown instead of
		// letting an old timer close the new dialog. Only this call stops Wait; setActive(false)
		// leaves it running.
		StopAllCoroutines();
		
		subtitleStyle = DialogManager.Instance.dialogSkin.FindStyle("MiddleCenterText");
		overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
		dialogStyle = DialogManager.Instance.dialogSkin.FindStyle("Dialog");
		imageStyle = DialogManager.Instance.dialogSkin.FindStyle("Image");
		
		dialogRect.parent = overlayRect;
		messageRect.parent = dialogRect;
		indicatorRect.parent = dialogRect;
		
		// Overwrites texture given with texture of the loading dialog and sets time on dialog.
		GUIStyle style = DialogManager.Instance.dialogSkin.FindStyle("LoadingIndicator");
		// The skin's LoadingIndicator background, when present, replaces the assigned
		// indicatorTexture.
		if( null != style && null != style.normal.background )
			indicatorTexture = style.normal.background;
		
		StartCoroutine(Wait());
	}

	public void Draw()
    {
		GUI.depth = this.getDepth();
		// When overlaid, the overlay height is set to 400 with a title bar and to 480 without one.
		// When not overlaid, the Image style is used as the window background.
		if (overlaid)
		{
			if (titlebarEnabled)
				overlayRect.rect.height = 400f;
			else
				overlayRect.rect.height = 480f;

			GUI.Window(this.getDialogId(), overlayRect.GetRectAR(), this.DrawWindow, string.Empty, overlayStyle);
		}
		else
			GUI.Window(this.getDialogId(), overlayRect.GetRectAR(), this.DrawWindow, string.Empty, imageStyle);
	}
	
	private void DrawWindow(int id)
	{
		Rect rect = dialogRect.GetRectAR();
		GUI.BeginGroup(rect, dialogStyle);
		
		rect = messageRect.GetRectAR();
		GUI.Label(rect, message, subtitleStyle);
		
		if (showIndicator)
		{
			rect = indicatorRect.GetRectAR();
			// The indicator advances by rotationSpeed on each DrawWindow call. GUI.matrix is reset
			// to identity after drawing so nothing drawn later is rotated.
			GUIUtility.RotateAroundPivot(this.currentRotation, new Vector2(rect.x + (rect.width / 2), rect.y + (rect.height / 2)));
			GUI.DrawTexture(rect, indicatorTexture);
		    this.currentRotation += this.rotationSpeed;
			GUI.matrix = Matrix4x4.identity;
		}
		
		GUI.EndGroup();
	}

	public IEnumerator Wait()
	{
		yield return new WaitForSeconds(displayTime);
		
		// Subscribers are called once and then dropped, so handlers added for one showing do not
		// fire on the next.
		setActive(false);

		if( null != OnTimeExpire ) OnTimeExpire();
		OnTimeExpire = null;
	}

	public event Action OnTimeExpire = null;

	public void showDialog(Dictionary<String, object> data) {}
}
