/*
 * Extends the scroll view window with a strip of tabs and divider textures drawn inside the
 * window. Start builds the items and hooks DrawTabsAndDividers into the window's draw callback, so
 * every render of the window draws the tabs inside it. Tabs are parented to tabAreaRect and drawn
 * within a GUI group at that rect. Pressing a tab runs UntoggleAll, which, together with the order
 * of steps in TabLayoutItem's CurrentState setter, leaves only the pressed tab of group 0 on.
 */
using UnityEngine;
using System.Collections.Generic;


public class TabbedScrollViewWindowLayout : ScrollViewWindowLayout, ILayoutItemType<TabLayoutItem>
{
    public ARRect tabAreaRect;
    public Rect debugArea;
    public TextureLayoutItem verticalDivider;
    public TextureLayoutItem horizontalDivider;
    public List<TabLayoutItem> tabs = new List<TabLayoutItem>();
    public List<Vector2> dividerVerticalPositions = new List<Vector2>();
    public List<Vector2> dividerHorizontalPositions = new List<Vector2>();

    /// <summary>
    /// Returns the live tab list itself, so changes through the interface affect these tabs.
    /// </summary>
    List<TabLayoutItem> ILayoutItemType<TabLayoutItem>.Items
    {
        get
        {
            return tabs;
        }
    }

    private void Start()
    {
        InitLayoutItems();

        window.OnWindowDraw = DrawTabsAndDividers;
    }

    private void Update()
    {
        if(scrollViewer != null)
            scrollViewer.viewer.Update();
    }

    private void OnGUI()
    {
        GUI.skin = MenuManager.Instance.menuSkin;
        debugArea = tabAreaRect.GetRectAR();
        window.Render();
    }

    public override void InitARRects()
    {
    }

    public override void InitStyles()
    {
    }

    public override void InitLayoutItems()
    {
        window.InitStyles(MenuManager.Instance.menuSkin);
        scrollViewer.InitStyles(MenuManager.Instance.menuSkin);
        verticalDivider.InitStyles(MenuManager.Instance.menuSkin);
        horizontalDivider.InitStyles(MenuManager.Instance.menuSkin);

        window.AddChild(scrollViewer);
        verticalDivider.layoutRect.parent = tabAreaRect;
        horizontalDivider.layoutRect.parent = tabAreaRect;
        // Tabs are styled and parented but not added to the window as children; DrawTabs renders
        // them instead.
        foreach(TabLayoutItem tab in tabs)
        {
            tab.InitStyles(MenuManager.Instance.menuSkin);
            tab.layoutRect.parent = tabAreaRect;
            tab.OnTabChanged = UntoggleAll;
        }
    }

    protected void DrawTabsAndDividers()
    {
        // Inside the group, GUI coordinates are relative to the top-left corner of the tab area.
        GUI.BeginGroup(tabAreaRect.GetRectAR());
        DrawTabs();
        DrawVerticalDividers();
        DrawHorizontalDividers();
        GUI.EndGroup();
    }

    protected void DrawTabs()
    {
        foreach(TabLayoutItem tab in tabs)
            tab.Render();
    }

    protected void DrawVerticalDividers()
    {
        foreach(Vector2 vec2 in dividerVerticalPositions)
        {
            // One divider item is moved to each stored position and rendered again, so a single
            // texture item draws every divider in the list.
            verticalDivider.layoutRect.screenPosition = vec2;
            verticalDivider.Render();
        }
    }

    protected void DrawHorizontalDividers()
    {
        foreach(Vector2 vec2 in dividerHorizontalPositions)
        {
            horizontalDivider.layoutRect.screenPosition = vec2;
            horizontalDivider.Render();
        }
    }

    private void UntoggleAll()
    {
        // Only tabs in group 0 are cleared, and tabs with any other tabGroupId keep their state.
        // Toggle bypasses the callbacks, and the tab that triggered this is set back on when its
        // CurrentState setter finishes.
        int tabGroupId = 0;
        foreach(TabLayoutItem tab in tabs)
        {
            if(tab.tabGroupId == tabGroupId)
                tab.Toggle(false);
        }
    }
}
