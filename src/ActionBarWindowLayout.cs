/*
 * Builds an action bar window whose buttons come from the inspector list. On Start every button
 * takes its style from the shared menu skin and is attached to the window in list order, and each
 * OnGUI pass renders the window with its buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionBarWindowLayout : BaseLayout
{
    public WindowLayoutItem actionBarWindow;
    public List<ButtonLayoutItem> buttons = new List<ButtonLayoutItem>();

    private void Start()
    {
        InitLayoutItems();
    }

    private void OnGUI()
    {
        actionBarWindow.Render();
    }

    public override void InitARRects()
    {
    }

    public override void InitStyles()
    {
    }

    public override void InitLayoutItems()
    {
        actionBarWindow.InitStyles(MenuManager.Instance.menuSkin);
        foreach(ButtonLayoutItem button in buttons)
        {
            button.InitStyles(MenuManager.Instance.menuSkin);
            actionBarWindow.AddChild(button);
        }
    }

    public ButtonLayoutItem FindButton(string buttonName)
    {
        ButtonLayoutItem item = null;
        // Returns the first button whose layoutName matches exactly, or null when none does.
        item = buttons.Find( (obj) => { return obj.layoutName == buttonName; });
        return item;
    }
}
