// Stand-in for the engine's GUI styling (GUIStyle, GUIStyleState, GUISkin, GUIContent): plain data, sizes are estimates.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds GUI style data only, so nothing here draws, and CalcHeight guesses from the font size
	/// where Unity measures the real glyphs; for example, 20 characters at the default size of 14
	/// in a 70-wide wrapping style give 20 * 14 * 0.5 / 70 = 2 lines, so 2 * 14 * 1.2 = 33.6.
	/// </summary>
	public class GUIContent
	{
		public string text = string.Empty;
		public Texture image;
		public string tooltip = string.Empty;

		public GUIContent(string text) { this.text = text ?? string.Empty; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) : this(text) { this.image = image; }
		public GUIContent(string text, string tooltip) : this(text) { this.tooltip = tooltip ?? string.Empty; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public class GUIStyle
	{
		public static GUIStyle none { get { return new GUIStyle(); } }

		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState();
		public TextAnchor alignment;
		public TextClipping clipping;
		public ImagePosition imagePosition;
		public Font font;
		public int fontSize;
		public bool wordWrap;
		public bool stretchWidth = true;
		public float fixedWidth, fixedHeight;
		public RectOffset overflow = new RectOffset();

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
			onNormal = new GUIStyleState { background = other.onNormal.background, textColor = other.onNormal.textColor };
			alignment = other.alignment;
			clipping = other.clipping;
			imagePosition = other.imagePosition;
			font = other.font;
			fontSize = other.fontSize;
			wordWrap = other.wordWrap;
			stretchWidth = other.stretchWidth;
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
			overflow = new RectOffset { left = other.overflow.left, right = other.overflow.right, top = other.overflow.top, bottom = other.overflow.bottom };
		}

		// Estimate: a character is half the font size wide, a line 1.2 font sizes high.
		public float CalcHeight(GUIContent content, float width)
		{
			float size = fontSize > 0 ? fontSize : 14;
			int lines = 1;
			if (wordWrap && width > 0)
				lines = Math.Max(1, (int)Math.Ceiling(content.text.Length * size * 0.5f / width));
			return lines * size * 1.2f;
		}
	}

	public class GUISettings
	{
		public Color cursorColor = Color.white;
	}

	public class GUISkin : ScriptableObject
	{
		public GUISettings settings = new GUISettings();
		public GUIStyle horizontalScrollbar = new GUIStyle { name = "horizontalscrollbar" };
		public GUIStyle horizontalScrollbarThumb = new GUIStyle { name = "horizontalscrollbarthumb" };
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		// Any name gives a style (made on first use and kept), so menus find the styles a skin asset held.
		public GUIStyle FindStyle(string styleName)
		{
			GUIStyle style;
			// An unknown name makes and keeps a new empty style here, unlike Unity, which returns
			// null for a style the skin lacks.
			if (!styles.TryGetValue(styleName, out style))
				styles[styleName] = style = new GUIStyle { name = styleName };
			return style;
		}
	}
}
