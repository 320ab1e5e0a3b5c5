/*
 * Lets the user pick a display language from a scrollable list of buttons, one per supported
 * language, with a Cancel button below. Activation parents the rects to the dialog, loads skin
 * styles and registers RenderLanguages as the viewer's only renderer, and deactivation unregisters
 * it. Picking a language closes the dialog and asks LocalizationManager to switch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Valtelor;

public class ChangeLanguageDialog : MonoBehaviour, IDialogRenderer {
    // Assignable Variables
    private string currentMsg;
    public ARRect overlayRect;
    public ARRect dialogRect;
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

    // IDialogRenderer.
    public int getDialogId() {
        return 307;
    }
    public bool isActive() {
        return dialogActive;
    }
    public void setActive(bool active) {
        dialogActive = active;
        if (active) {
            this.Init();
            // Cleared first so that repeated activations don't register RenderLanguages more than
            // once.
            this.viewer.ClearRenderingEvents();
            this.viewer.onRenderList += this.RenderLanguages;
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

    // Methods
    void Init() {
        dialogRect.parent = overlayRect;
        dividerRect.parent = dialogRect;
        subtitleRect.parent = dialogRect;
        buttonRect.parent = dialogRect;
        this.viewer.scrollARRect.parent = dialogRect;

        //set up style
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
        // The group's caption comes from the localization key, not from setTitle, so the title
        // follows the active language.
        GUI.BeginGroup(rect, LocalizationManager.Instance["Dialog.ChangeLanguage.Title"], dialogStyle);

        rect = dividerRect.GetRectAR();
        viewer.Render();

        rect = buttonRect.GetRectAR();
        if (GUI.Button(rect, LocalizationManager.Instance["Dialog.ChangeLanguage.Button.Cancel"])) {
            setActive(false);
        }
        GUI.EndGroup();
    }

    private void Update() {
        this.viewer.Update();
    }

    private void RenderLanguages()
    {
        // Read on every render, so the list reflects the supported languages at draw time.
        LanguageLocalization[] languages = LocalizationManager.Instance.SupportedLanguageLocalizations();
        GUILayout.FlexibleSpace();
        foreach(LanguageLocalization l in languages)
        {
            // Fills the localized template with the entry's languageLocal and language values.
            string name = LocalizationManager.Instance["Dialog.ChangeLanguage.Button.Formatted", l.languageLocal, l.language];
            // A click counts only while viewer.selected is true; otherwise the button still draws
            // but the press is ignored.
            if(GUILayout.Button(name, GUILayout.ExpandWidth(true) ) && viewer.selected) {
                // Closing first clears the viewer's renderers. The loop still finishes drawing
                // this pass, and the language change then applies with the dialog already
                // inactive.
                setActive(false);
                LocalizationManager.Instance.ChangeLanguage(l.language);
            }
            // Flexible spaces between and around the buttons spread them evenly down the available
            // height.
            GUILayout.FlexibleSpace();
        }
        GUILayout.FlexibleSpace();
    }

    #endregion

    #region Obsolete
    public void showDialog(Dictionary<string, object> data) {
        return;
    }
    #endregion
}
