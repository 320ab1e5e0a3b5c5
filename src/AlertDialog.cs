/*
 * Shows a modal alert with a title, a scrollable message and one OK button. Activation runs Init,
 * which parents the child rects and the viewer's scroll rect to the dialog, scrolls back to the
 * top and loads skin styles. It then registers RenderMessage as the viewer's only list renderer.
 * Draw opens a window over overlayRect whose group holds the title, the viewer and the button, and
 * Update forwards each frame to the viewer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Valtelor;

public class AlertDialog : MonoBehaviour, IDialogRenderer {
    // Assignable Variables
    private string currentMsg;
    public ARRect overlayRect;
    public ARRect dialogRect;
    public ARRect titleRect;
    public ARRect dividerRect;
    public ARRect subtitleRect;
    public ARRect buttonRect;

    private GUIStyle titleStyle;
    private GUIStyle subtitleStyle;
    private GUIStyle overlayStyle;
    private GUIStyle dialogStyle;

    public Texture2D dividerTexture;
    public ScrollViewer viewer;

    // Display Variables
    bool dialogActive;
	int depth;
	string title;
	string message;

    // Events
    public event Action onConfirmPressed;

    // IDialogRenderer.
    public int getDialogId() {
        return 201;
    }
    public bool isActive() {
        return dialogActive;
    }
    public void setActive(bool active) {
        dialogActive = active;
        if (active) {
            this.Init();
            // Clearing before subscribing keeps RenderMessage registered once; otherwise repeated
            // activations would stack handlers and draw the message several times.
            this.viewer.ClearRenderingEvents();
            this.viewer.onRenderList += this.RenderMessage;
        } else {
            this.viewer.ClearRenderingEvents();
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
    public string getMessage() {
        return message;
    }
    public void setMessage(string message) {
        this.message = message;
    }

    // Methods
    void Init() {
        dialogRect.parent = overlayRect;
        dividerRect.parent = dialogRect;
        subtitleRect.parent = dialogRect;
        titleRect.parent = dialogRect;
        buttonRect.parent = dialogRect;
        this.viewer.scrollARRect.parent = dialogRect;

        // Reset on each activation so that a new alert starts at the top of its message.
        viewer.scrollPosition = Vector2.zero;

        //set up style
        titleStyle = DialogManager.Instance.dialogSkin.FindStyle("Title");
        subtitleStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("Subtitle"));
        subtitleStyle.alignment = TextAnchor.UpperCenter;
        overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
        dialogStyle = DialogManager.Instance.dialogSkin.FindStyle("Dialog");
    }

    #region Mono
    public void Draw() {
        GUI.depth = getDepth();
        GUI.Window(this.getDialogId(), overlayRect.GetRectAR(), this.DrawWindow, string.Empty, overlayStyle);

    }
    void DrawWindow(int id) {
        Rect rect;
        rect = dialogRect.GetRectAR();
        GUI.BeginGroup(rect, string.Empty, dialogStyle);

        rect = titleRect.GetRectAR();
        GUI.Label(rect, title, titleStyle);

        viewer.Render();

        rect = buttonRect.GetRectAR();
        // The dialog is deactivated before the handlers run, and onConfirmPressed is cleared
        // afterwards. Handlers therefore fire once per alert, and any handler that a callback
        // subscribes during the call is dropped as well.
        if (GUI.Button(rect, LocalizationManager.Instance["Dialog.Alert.Button.OK"])) {
            setActive(false);
            if(this.onConfirmPressed != null) {
                this.onConfirmPressed();
            }
            this.onConfirmPressed = null;
        }
        GUI.EndGroup();

    }

    private void Update() {
        this.viewer.Update();
    }

    private void RenderMessage() {
        // Called by the viewer through onRenderList. GUILayout lets the label's height follow the
        // message length, with its width stretched to the available space.
        GUILayout.Label(this.getMessage(), subtitleStyle, GUILayout.ExpandWidth(true));
    }

    #endregion

    #region Obsolete
    public void showDialog(Dictionary<string, object> data) {
        return;
    }
    #endregion
}
