/*
 * Serializable base for nested GUI elements. Each item holds an ARRect, a style looked up by name
 * in its skin and sized for the screen, and a list of children. Render switches to the menu skin
 * and draws the item through the virtual DrawLayout, whose base version records debugArea and
 * renders the children, then restores the previous skin. InitStyles has to run before drawing so
 * that layoutStyle is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public abstract class LayoutItem {

	// For debugging..
	public Rect debugArea;

	public string layoutName;
	
	public bool enabled = true;
	public bool renderChildren = true;

	public ARRect layoutRect;

	public string layoutTitle;
	public bool localized = true;
	public string layoutStyleName = "Window";
	protected GUIStyle layoutStyle;

	protected LayoutItem parent;
	protected List<LayoutItem> children = new List<LayoutItem>();

	public string layoutFontName = string.Empty;
	public int layoutFontSize = 24;

	public Texture2D layoutImage;

	protected GUISkin layoutSkin;

	public bool renderChildrenWhenDisabled;

	#region ILAYOUTITEM PROPERTIES
	/// <summary>
	/// Setting a parent adds this item to that parent's children once; setting null removes it from
	/// the current parent's list.
	/// </summary>
	public LayoutItem Parent { 

		get {
			return parent;
		} set {
			if (value != null) {
				if (!value.children.Contains(this))
					value.children.Add(this);

				parent = value;
			} else if (parent != null) {
				parent.children.Remove(this);
			}
		}
	}

	public GUIContent LayoutContent {
		get {

			// With localized set, layoutTitle is a key into LocalizationManager rather than the
			// shown text.
			string title = layoutTitle;

			if (localized)
				title = LocalizationManager.Instance[layoutTitle];

			return new GUIContent(title, layoutImage);
		}
	}
	#endregion

	public virtual void InitARRects()
	{
	}


	public virtual void InitStyles(GUISkin skin)
	{
		layoutSkin = skin;
		SetStyle (ref layoutStyle, layoutStyleName);
	}
	
	public void Render()
	{
		GUISkin oldSkin = GUI.skin;
		GUI.skin = MenuManager.Instance.menuSkin;

		if (enabled) {
			DrawLayout ();
		}else if (renderChildrenWhenDisabled)
		{
			RenderChildren ();
		}

		GUI.skin = oldSkin;
	}
	
	#region Layout Rendering Methods
	protected virtual void DrawLayout()
	{
		debugArea = layoutRect.GetRectAR ();
		RenderChildren();
	}
	#endregion

	protected void SetStyle (ref GUIStyle styleToSet, string styleName)
	{
		if (layoutSkin != null){
			
			if (!string.IsNullOrEmpty(layoutStyleName)){
				// The style is copied so the font size change below does not alter the skin's own
				// style.
				GUIStyle checkStyle = new GUIStyle(layoutSkin.FindStyle(layoutStyleName));
				
				if (checkStyle != null)
				{
					styleToSet = checkStyle;
				}
				else
				{
					styleToSet = GUIStyle.none;
				}
			}else{
				styleToSet = GUIStyle.none;
			}
		}else{
			styleToSet = GUIStyle.none;
		}

		styleToSet.fontSize = FontManager.Instance.GetFontSizeForResolution (layoutFontSize);
	}
	
	void SetStyleFont()
	{
		if (string.IsNullOrEmpty (layoutFontName))
			return;

		if (layoutFontSize <= 0)
			return;

		// Needs layoutStyle from InitStyles, and throws if the font name is not loaded in
		// FontManager.
		layoutStyle.font = FontManager.Instance.GetFontByResolution (layoutFontName, layoutFontSize);
	}

	public void SetStyleFont(string fontName, int fontSize)
	{
		layoutFontName = fontName;
		layoutFontSize = fontSize;
		SetStyleFont ();
	}
	
	public void AddChild(LayoutItem child)
	{
		AddChild (child, true);
	}

	public void AddChild(LayoutItem child, bool useParentRect)
	{
		child.Parent = this;
		child.layoutSkin = layoutSkin;

		// With useParentRect the child's rect is sized and positioned against this item's rect
		// instead of the screen.
		if (useParentRect)
			child.layoutRect.parent = layoutRect;
	}
	
	private void RenderChildren()
	{
		if (!renderChildren) return;
		
		foreach(LayoutItem child in children)
		{
			child.Render();
		}
	}
}
