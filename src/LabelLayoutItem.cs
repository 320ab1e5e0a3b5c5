/*
 * Layout item drawn as a GUI.Label, then its children.
 */
using UnityEngine;

[System.Serializable]
public class LabelLayoutItem : LayoutItem {
	
	protected override void DrawLayout() {
		GUI.Label(layoutRect.GetRectAR(), LayoutContent, layoutStyle);
		base.DrawLayout();
	}

}
