/*
 * Shows a search window holding a reset button and a text field, and exposes what the user typed
 * through SearchString. Start styles the three items, nests the button and field in the window and
 * wires the button to ResetSearch. Update then copies the field's text into SearchString every
 * frame, so readers see the text as of the last Update.
 */
using UnityEngine;
using System;
using Valtelor;

public class LocalSearchBarLayout : BaseLayout
{
    public WindowLayoutItem searchWindow;
    public ButtonLayoutItem searchResetButton;
    public TextFieldLayoutItem searchBar;
    private string _text = string.Empty;

    public string SearchString
    {
        get
        {
            // Null assigned through the setter reads back as an empty string.
            if(_text == null)
                _text = string.Empty;
            return _text;
        }
        set
        {
            _text = value;
        }
    }

    private void Start()
    {
        InitLayoutItems();
    }

    private void Update()
    {
        SearchString = searchBar.TextString;    //we need to update the searchbox because the user changing the filter will result in the frame reseting
    }

    private void OnGUI()
    {

        searchWindow.Render();

    }

    public override void InitARRects()
    {
    }

    public override void InitStyles()
    {
    }

    public override void InitLayoutItems()
    {
        searchWindow.InitStyles(MenuManager.Instance.menuSkin);
        searchResetButton.InitStyles(MenuManager.Instance.menuSkin);
        searchBar.InitStyles(MenuManager.Instance.menuSkin);

        searchWindow.AddChild(searchResetButton);
        searchWindow.AddChild(searchBar);

        searchResetButton.OnButtonPressed = ResetSearch;
    }

    private void ResetSearch()
    {
        Valtelor.ValtelorAPI.SendAnalytic("Mission_Menu_Reset_Search_Pressed");
        // Clearing the field is enough, because the next Update copies the now empty text into
        // SearchString.
        searchBar.TextString = String.Empty;

    }
}
