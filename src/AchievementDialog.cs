/*
 * Shows a timed achievement banner that slides between two positions. Activation runs Init, which
 * parents the child rects to dialogRect, loads styles from the shared dialog skin, resets the
 * position and computes the on-screen target. Each Draw call moves currentPosition toward the
 * target (SHOW) or back to the start (HIDE), draws the window there, and lets CheckTransition
 * advance the state. SHOW snaps and waits displayTime seconds in DISPLAY, a delayed
 * SwitchTransition starts HIDE, and reaching the start again deactivates the dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using Valtelor.Services.Responses.Games;

public class AchievementDialog : MonoBehaviour, IDialogRenderer {
    // Assignable Variables
    public ARRect dialogRect;
    public ARRect titleRect;
    public ARRect subtitleRect;
    public ARRect imageRect;
    private GUIStyle dialogStyle;
    private GUIStyle titleStyle;
    private GUIStyle subtitleStyle;
    private GUIStyle imageStyle;

    public Texture2D achievementTexture;
    public Vector2 initialPosition;
    public Vector2 targetPosition;
    public Vector2 currentPosition;
    /// <summary>
    /// The fraction of the remaining distance covered per Draw call. Draw clamps it to 0..1, and at
    /// 0 the position never moves, so SHOW never finishes.
    /// </summary>
    public float transitionRate;
    // Display Variables
    bool dialogActive;
    int depth;
    string title, message;
    TransitionState transition = TransitionState.HIDE;
    public float displayTime = 1.0f;
    
    // IDialogRenderer.
    public int getDialogId() {
        return 305;
    }
    public bool isActive() {
        return dialogActive;
    }
    public void setActive(bool active) {
        dialogActive = active;
        if (active) {
            Init();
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
        InitRects();
        InitStyles();
        currentPosition = initialPosition;
        // Only y is computed; x keeps whatever was assigned. For example, a 120-pixel-high dialog
        // on a 1200-pixel screen gives 1 - 120/1200 = 0.9, one dialog height up from 1.0.
        float dialogHeight = dialogRect.GetRectAR().height;
        targetPosition.y = 1.0f - (dialogHeight / Screen.height);
        transition = TransitionState.SHOW;
    }
    void InitRects() {
        titleRect.parent = dialogRect;
        subtitleRect.parent = dialogRect;
        imageRect.parent = dialogRect;
    }
    void InitStyles() {
        dialogStyle = DialogManager.Instance.dialogSkin.FindStyle("Achievement");
        imageStyle = DialogManager.Instance.dialogSkin.FindStyle("Image");
        titleStyle = DialogManager.Instance.dialogSkin.FindStyle("PrimaryTextSmall");
        // Copied into a new GUIStyle so that changing its alignment leaves the skin's own style
        // untouched.
        subtitleStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("PrimaryText2XSmall"));
        subtitleStyle.alignment = TextAnchor.LowerCenter;
    }

    #region Mono
    public void Draw() {
        GUI.depth = this.getDepth();

        // Lerp transition.
        transitionRate = Mathf.Clamp01(transitionRate);
        switch (transition) {
            case TransitionState.SHOW:
                // Lerp covers transitionRate of the remaining gap per call. With rate 0.2, a gap
                // of 1.0 shrinks to 0.8, then 0.64, and so on, approaching but never reaching the
                // target, which is why CheckTransition snaps within 0.01.
                currentPosition = Vector2.Lerp(currentPosition, targetPosition, transitionRate);
                break;
            case TransitionState.HIDE:
                currentPosition = Vector2.Lerp(currentPosition, initialPosition, transitionRate);
                break;
        }

        GUI.Window(this.getDialogId(), dialogRect.GetRectAR(currentPosition), this.DrawWindow, string.Empty, dialogStyle);

        CheckTransition();
    }
    void DrawWindow(int id) {
        Rect rect;
        rect = titleRect.GetRectAR();
        GUI.Label(rect, title, titleStyle);
        rect = subtitleRect.GetRectAR();
        GUI.Label(rect, getMessage(), subtitleStyle);

        rect = imageRect.GetRectAR();

        GUI.Label(rect, achievementTexture, imageStyle);
    }
    #endregion

    public void showDialog(Dictionary<string, object> data) {
        return;
    }

    #region Transitions
    enum TransitionState { SHOW, DISPLAY, HIDE };
    void CheckTransition() {
        switch (transition) {
            case TransitionState.SHOW:
                float distance = Vector2.Distance(currentPosition, targetPosition);
                if (distance < 0.01f) {
                    currentPosition = targetPosition;
                    transition = TransitionState.DISPLAY;
                    // Invoke finds the method by its name string, so renaming SwitchTransition
                    // would stop the banner from ever hiding.
                    Invoke("SwitchTransition", displayTime);
                }
                break;
            case TransitionState.HIDE:
                float distanceLeft = Vector2.Distance(currentPosition, initialPosition);
                if (distanceLeft < 0.01f) {
                    currentPosition = initialPosition;
                    setActive(false);
                }
                break;
        }
    }

    void SwitchTransition() {
        transition = TransitionState.HIDE;
    }
    #endregion
}
