/*
 * Layout item that hosts a ScrollViewer; the three setters forward content callbacks to the
 * viewer, replacing any earlier ones.
 */
using UnityEngine;
using System;


[Serializable]public class ScrollViewLayoutItem : LayoutItem
{

    public ScrollViewer viewer;

    public Action OnRenderListBegin
    {
        set{viewer.onRenderListBegin = value;}
    }

    public Action OnRenderList
    {
        set{viewer.onRenderList = value;}
    }

    public Action OnRenderListEnd
    {
        set{viewer.onRenderListEnd = value;}
    }

    protected override void DrawLayout ()
    {
        // The viewer's area follows this item's layout rect on every draw, so moving the item
        // moves the scroll area.
        viewer.scrollARRect = base.layoutRect;
        viewer.Render();
        base.DrawLayout ();
    }

}
