/*
 * Draws a modal busy overlay with the immediate-mode GUI. setActive(true) resolves styles from the
 * dialog manager's skin and links the layout rects. Each Draw call then opens a window holding the
 * message and, when a texture is available, a spinning indicator. Turning it off also asks the
 * dialog manager to hide its loading display.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Busy dialog: an overlay with a message and a turning indicator, open until something hides it.
/// </summary>
public class LoadingDialog : MonoBehaviour, IDialogRenderer
{
	public float rotationSpeed = 1.0f;
	public Texture2D indicatorTexture;

	public ARRect overlayRect;
	public ARRect dialogRect;
	public ARRect messageRect;
	public ARRect indicatorRect;

	private float currentRotation;
	private GUIStyle subtitleStyle;
	private GUIStyle overlayStyle;
	private GUIStyle dialogStyle;

	private bool dialogActive;
	private int depth;
	private string message;

	public int getDialogId()
	{
		// Fixed id handed to GUI.Window for this dialog's window.
		return 214;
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
		else
			DialogManager.Instance.HideLoading(); // ShowLoading(...) shows the loading prefab: hiding the loading dialog closes it too
		// Each show or hide restarts the spin from zero.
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

	public void setMessage(string message)
	{
		this.message = message;
	}

	private void Init()
	{
		subtitleStyle = DialogManager.Instance.dialogSkin.FindStyle("MiddleCenterText");
		overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
		dialogStyle = DialogManager.Instance.dialogSkin.FindStyle("Dialog");

		// Parenting lays each rect out inside the one above it, so Init must run before the first
		// Draw.
		dialogRect.parent = overlayRect;
		messageRect.parent = dialogRect;
		indicatorRect.parent = dialogRect;

		GUIStyle style = DialogManager.Instance.dialogSkin.FindStyle("LoadingIndicator");
		// An indicator from the skin replaces the inspector texture. If the skin has none, the
		// assigned texture is kept.
		if (null != style && null != style.normal.background)
			indicatorTexture = style.normal.background;
	}

	public void Draw()
	{
		GUI.depth = getDepth();
		GUI.Window(getDialogId(), overlayRect.GetRectAR(), DrawWindow, string.Empty, overlayStyle);
	}

	private void DrawWindow(int id)
	{
		GUI.BeginGroup(dialogRect.GetRectAR(), dialogStyle);
		GUI.Label(messageRect.GetRectAR(), message, subtitleStyle);
		if (indicatorTexture != null)
		{
			Rect rect = indicatorRect.GetRectAR();
			GUIUtility.RotateAroundPivot(currentRotation, new Vector2(rect.x + (rect.width / 2), rect.y + (rect.height / 2)));
			GUI.DrawTexture(rect, indicatorTexture);
			// The angle grows by rotationSpeed degrees per draw call, so the spin rate follows how
			// often the GUI draws.
			currentRotation += rotationSpeed;
			// Restores the unrotated matrix so GUI drawing after this point is not turned.
			GUI.matrix = Matrix4x4.identity;
		}
		GUI.EndGroup();
	}

	public void showDialog(Dictionary<string, object> data) {}
}
