/*
 * Draws a GUI window whose contents come from the onWindowDraw callback followed by the base
 * drawing, both inside the window.
 */
using UnityEngine;
using System;

[Serializable]public class WindowLayoutItem : LayoutItem
{
    public int layoutId;
    protected event Action onWindowDraw;

    public Action OnWindowDraw
    {
        set{ onWindowDraw = value; }
    }
    protected override void DrawLayout()
    {
        Rect rect = layoutRect.GetRectAR();
        // layoutId must differ between windows shown at the same time, since Unity GUI tells
        // windows apart by id.
        GUI.Window(layoutId,rect,DrawWindow,LayoutContent,layoutStyle);
    }

   protected virtual void DrawWindow(int id)
    {
        if(onWindowDraw != null)
            onWindowDraw();
        // Runs inside the window callback after onWindowDraw, so the base drawing lands in the
        // window's space and over the callback's output.
        base.DrawLayout();
    }
}
