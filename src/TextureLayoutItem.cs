/*
 * Draws layoutImage fitted into the layout rect using scaleMode, skips the draw when no image is
 * set, and then runs the base drawing.
 */
using UnityEngine;
using System;

[Serializable]public class TextureLayoutItem : LayoutItem
{
    public ScaleMode scaleMode = ScaleMode.ScaleToFit;

    protected override void DrawLayout ()
    {
        if(layoutImage != null)
            GUI.DrawTexture(layoutRect.GetRectAR(),layoutImage,scaleMode);
        base.DrawLayout ();
    }
}
