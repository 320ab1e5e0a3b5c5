/*
 * Puts a scroll view inside a window. Update feeds touch input to the viewer every frame, while
 * OnGUI sets the menu skin and renders the window, which draws the scroll view as its child.
 */
using UnityEngine;

public class ScrollViewWindowLayout : BaseLayout
{
    public WindowLayoutItem window;
    public ScrollViewLayoutItem scrollViewer;

    private void Start()
    {
        InitLayoutItems();
    }

    private void Update()
    {
        if(scrollViewer != null)
            scrollViewer.viewer.Update();
    }

    private void OnGUI()
    {
        // Set before rendering so GUILayout calls made by content callbacks without their own
        // style also use the menu skin.
        GUI.skin = MenuManager.Instance.menuSkin;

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

        window.AddChild(scrollViewer);
    }
}
