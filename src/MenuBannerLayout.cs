/*
 * Builds a banner window with a back button followed by any extra buttons. All of them are styled
 * from the menu skin at Start, and the banner is drawn on each OnGUI pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuBannerLayout : BaseLayout
{
    public WindowLayoutItem banner;
    public ButtonLayoutItem backButton;
    public List<ButtonLayoutItem> buttons = new List<ButtonLayoutItem>();

    private void OnEnable()
    {
        // Rewired on every enable, so the back button calls whatever onBack handler the manager
        // holds at that moment; Unity runs OnEnable before Start.
        backButton.OnButtonPressed = MenuManager.Instance.onBack;
    }

    private void Start()
    {
        InitLayoutItems();
    }

    private void OnGUI()
    {
        banner.Render();
    }

    public override void InitARRects()
    {
    }

    public override void InitStyles()
    {
    }

    public override void InitLayoutItems()
    {
        banner.InitStyles(MenuManager.Instance.menuSkin);
        backButton.InitStyles(MenuManager.Instance.menuSkin);

        banner.AddChild(backButton);

        foreach(ButtonLayoutItem button in buttons)
        {
            button.InitStyles(MenuManager.Instance.menuSkin);
            banner.AddChild(button);
        }
    }

    public ButtonLayoutItem FindButton(string buttonName)
    {
        ButtonLayoutItem item = null;
        // Matches layoutName exactly and returns null when nothing matches. The back button is not
        // in this list, so it cannot be found this way.
        item = buttons.Find( (obj) => { return obj.layoutName == buttonName; });
        return item;
    }
}
