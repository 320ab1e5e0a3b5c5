// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, Event): records what each frame draws; a click takes effect when its tap is released, typing next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScreenControl
	{
		public string Kind;
		public string Text;
		public Rect Rect;
		public bool On;
		public Action Click;
		public Action<string> Type;
	}

	public static class ScreenControls
	{
		public static readonly List<Func<IEnumerable<ScreenControl>>> Providers = new List<Func<IEnumerable<ScreenControl>>>();

		public static List<ScreenControl> Current()
		{
			List<ScreenControl> list = new List<ScreenControl>(GUI.lastFrame);
			foreach (Func<IEnumerable<ScreenControl>> provider in Providers)
				list.AddRange(provider());
			return list;
		}
	}

	public enum EventType { KeyDown = 4, Repaint = 7, repaint = 7, Used = 12 }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextClipping { Overflow }
	public enum ImagePosition { ImageLeft = 0, TextOnly = 3 }

	public class Event
	{
		public static Event current = new Event();
		public EventType type = EventType.Repaint;
		public Vector2 mousePosition;
		public KeyCode keyCode;

		public void Use()
		{
			type = EventType.Used;
		}
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static int depth;
		/// <summary>
		/// Stored but never applied: recorded rectangles ignore this matrix, which in Unity
		/// transforms all GUI drawing.
		/// </summary>
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static string tooltip = string.Empty;
		static GUISkin currentSkin;
		public static GUISkin skin { get { return currentSkin ?? (currentSkin = new GUISkin()); } set { currentSkin = value; } }

		internal static List<ScreenControl> lastFrame = new List<ScreenControl>();
		static List<ScreenControl> frame = new List<ScreenControl>();
		static Dictionary<string, int> seen = new Dictionary<string, int>();
		static HashSet<string> pendingClicks = new HashSet<string>(), clicks = new HashSet<string>();
		static Dictionary<string, string> pendingTexts = new Dictionary<string, string>(), texts = new Dictionary<string, string>();
		static Stack<Vector2> offsets = new Stack<Vector2>();
		static Vector2 offset;
		static string nextName, focused = string.Empty;
		internal static Rect lastRect;

		internal static void BeginFrame()
		{
			frame = new List<ScreenControl>();
			seen.Clear();
			offsets.Clear();
			offset = Vector2.zero;
			// A button fires on the release of the tap that pressed it, as the engine's does.
			clicks = new HashSet<string>();
			if (Input.GetMouseButtonUp(0))
			{
				clicks = pendingClicks;
				pendingClicks = new HashSet<string>();
			}
			texts = pendingTexts;
			pendingTexts = new Dictionary<string, string>();
			tooltip = string.Empty;
			KeyCode key = Input.FirstKeyDown();
			// There is one event per frame: KeyDown for the first key pressed, else Repaint. Unity
			// gives a separate event for each key and mouse action, plus Layout.
			Event.current = new Event { type = key == KeyCode.None ? EventType.Repaint : EventType.KeyDown, keyCode = key, mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) };
		}

		internal static void EndFrame()
		{
			lastFrame = frame;
		}

		// Records one drawn thing; the key (kind, text, occurrence) finds the same control next frame.
		internal static ScreenControl Record(string kind, string text, Rect r, out string key)
		{
			ScreenControl c = new ScreenControl { Kind = kind, Text = text ?? string.Empty, Rect = new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height) };
			key = kind + "\n" + c.Text;
			int n;
			seen.TryGetValue(key, out n);
			seen[key] = n + 1;
			key += "\n" + n;
			lastRect = r;
			frame.Add(c);
			return c;
		}

		internal static void Show(string kind, string text, Rect r)
		{
			string key;
			if (!string.IsNullOrEmpty(text))
				Record(kind, text, r, out key);
		}

		internal static bool Clickable(string kind, string text, Rect r, bool on = false)
		{
			string key;
			ScreenControl c = Record(kind, text, r, out key);
			c.On = on;
			// A click is a tap on the control, as on a device (touch lists check that the pointer is down).
			c.Click = () => { pendingClicks.Add(key); Input.SimulateTouch(c.Rect.x + c.Rect.width / 2, Screen.height - c.Rect.y - c.Rect.height / 2); };
			return clicks.Remove(key);
		}

		internal static string Typeable(string kind, string text, Rect r, char mask = '\0')
		{
			string key, name = nextName, typed;
			nextName = null;
			ScreenControl c = Record(kind, mask == '\0' ? text : new string(mask, (text ?? string.Empty).Length), r, out key);
			c.Type = value => { pendingTexts[key] = value; if (name != null) focused = name; };
			return texts.TryGetValue(key, out typed) ? typed : text;
		}

		internal static string Name(GUIContent content, GUIStyle style)
		{
			if (content != null && !string.IsNullOrEmpty(content.text))
				return content.text;
			if (content != null && content.image != null)
				return content.image.name;
			if (style != null && style.normal.background != null)
				return style.normal.background.name;
			return style != null ? style.name : string.Empty;
		}

		// Inside a group or window the pointer is in the group's coordinates, as the engine gives it.
		static void Push(Vector2 by)
		{
			offsets.Push(offset);
			offset += by;
			Event.current.mousePosition -= by;
		}

		static void Pop()
		{
			if (offsets.Count > 0)
			{
				Event.current.mousePosition += offset - offsets.Peek();
				offset = offsets.Pop();
			}
		}

		public static void BeginGroup(Rect position) { Push(new Vector2(position.x, position.y)); }
		public static void BeginGroup(Rect position, GUIStyle style) { BeginGroup(position); }
		public static void BeginGroup(Rect position, string text, GUIStyle style) { Show("label", text, position); BeginGroup(position); }
		public static void EndGroup() { Pop(); }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
		{
			Push(new Vector2(position.x - scrollPosition.x, position.y - scrollPosition.y));
			// The scroll position comes back as given and nothing is clipped to position, whereas
			// in Unity the user's scrolling changes the returned value.
			return scrollPosition;
		}
		public static void EndScrollView() { Pop(); }

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { return Window(id, clientRect, func, new GUIContent(text), style); }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style)
		{
			Show("window", content.text, clientRect);
			Push(new Vector2(clientRect.x, clientRect.y));
			// The window function runs at once inside this call and the rectangle comes back
			// unchanged, so windows never move. Unity runs window functions after the rest of the
			// GUI and returns the rectangle as the user moved it.
			func(id);
			Pop();
			return clientRect;
		}
		public static void BringWindowToBack(int windowID) { }
		public static void BringWindowToFront(int windowID) { }

		public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), GUIStyle.none); }
		public static bool Button(Rect position, GUIContent content) { return Button(position, content, GUIStyle.none); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, new GUIContent(image), style); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Clickable("button", Name(content, style), position); }

		public static bool Toggle(Rect position, bool value, string text) { return Toggle(position, value, new GUIContent(text), GUIStyle.none); }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, new GUIContent(text), style); }
		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
		{
			return Clickable("toggle", Name(content, style), position, value) ? !value : value;
		}

		public static void Label(Rect position, string text) { Label(position, new GUIContent(text), GUIStyle.none); }
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
		public static void Label(Rect position, Texture image, GUIStyle style) { Label(position, new GUIContent(image), style); }
		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
			if (!string.IsNullOrEmpty(content.text))
				Show("label", content.text, position);
			else if (content.image != null)
				Show("texture", content.image.name, position);
		}

		public static void Box(Rect position, Texture image, GUIStyle style) { Show("box", image != null ? image.name : null, position); }
		public static void Box(Rect position, string text, GUIStyle style) { Show("box", text, position); }

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			if (image != null)
				Show("texture", image.name, position);
		}

		public static string TextField(Rect position, string text) { return Typeable("textfield", text, position); }
		public static string TextField(Rect position, string text, int maxLength) { return TextField(position, text, maxLength, GUIStyle.none); }
		public static string TextField(Rect position, string text, GUIStyle style) { return Typeable("textfield", text, position); }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return Clip(Typeable("textfield", text, position), maxLength); }

		public static string PasswordField(Rect position, string password, char maskChar) { return Typeable("password", password, position, maskChar); }
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength) { return Clip(Typeable("password", password, position, maskChar), maxLength); }
		public static string PasswordField(Rect position, string password, char maskChar, GUIStyle style) { return Typeable("password", password, position, maskChar); }
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style) { return Clip(Typeable("password", password, position, maskChar), maxLength); }

		static string Clip(string text, int maxLength)
		{
			return text != null && maxLength > 0 && text.Length > maxLength ? text.Substring(0, maxLength) : text;
		}

		public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue)
		{
			float typed;
			string text = Typeable("slider", value.ToString(System.Globalization.CultureInfo.InvariantCulture), position);
			// size is ignored, so the value may reach rightValue. Unity's bar stops where its
			// start plus size meets rightValue.
			return float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out typed) ? Mathf.Clamp(typed, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue)) : value;
		}

		public static void SetNextControlName(string name) { nextName = name; }
		public static void FocusControl(string name) { focused = name ?? string.Empty; }
		public static string GetNameOfFocusedControl() { return focused; }
	}

	public static class GUIUtility
	{
		/// <summary>
		/// Does nothing, unlike Unity, which rotates GUI.matrix about the pivot.
		/// </summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture) { GUI.DrawTexture(screenRect, texture); }
	}

	public sealed class GUILayoutOption
	{
		internal string kind;
		internal float value;
	}

	public static class GUILayoutUtility
	{
		public static Rect GetLastRect() { return GUI.lastRect; }
	}

	// Layout is not computed: each control gets a rect at its area's origin sized by its Width/Height options.
	public static class GUILayout
	{
		static Rect Place(GUILayoutOption[] options)
		{
			float w = 100, h = 20;
			foreach (GUILayoutOption o in options)
			{
				if (o.kind == "Width" || o.kind == "MinWidth" || o.kind == "MaxWidth")
					w = o.value;
				else if (o.kind == "Height" || o.kind == "MinHeight" || o.kind == "MaxHeight")
					h = o.value;
			}
			return new Rect(0, 0, w, h);
		}

		static GUILayoutOption Option(string kind, float value) { return new GUILayoutOption { kind = kind, value = value }; }
		public static GUILayoutOption Width(float width) { return Option("Width", width); }
		public static GUILayoutOption Height(float height) { return Option("Height", height); }
		public static GUILayoutOption MinWidth(float width) { return Option("MinWidth", width); }
		public static GUILayoutOption MinHeight(float height) { return Option("MinHeight", height); }
		public static GUILayoutOption MaxWidth(float width) { return Option("MaxWidth", width); }
		public static GUILayoutOption MaxHeight(float height) { return Option("MaxHeight", height); }
		public static GUILayoutOption ExpandWidth(bool expand) { return Option("ExpandWidth", expand ? 1 : 0); }
		public static GUILayoutOption ExpandHeight(bool expand) { return Option("ExpandHeight", expand ? 1 : 0); }

		public static void BeginArea(Rect screenRect) { GUI.BeginGroup(screenRect); }
		public static void EndArea() { GUI.EndGroup(); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { GUI.lastRect = Place(options); }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { GUI.lastRect = Place(options); }
		public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Show("label", text, Place(options)); }
		public static void BeginVertical(Texture image, GUIStyle style, params GUILayoutOption[] options) { GUI.Show("texture", image != null ? image.name : null, Place(options)); }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
		{
			return GUI.BeginScrollView(Place(options), scrollPosition, Place(options), horizontalScrollbar, verticalScrollbar);
		}
		public static void EndScrollView() { GUI.EndScrollView(); }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(Place(options), text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(Place(options), text, style); }
		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(Place(options), image, style); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.Box(Place(options), text, GUIStyle.none); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Box(Place(options), text, style); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(Place(options), text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(Place(options), text, style); }
		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(Place(options), image, style); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.TextField(Place(options), text); }
		public static string PasswordField(string password, char maskChar, params GUILayoutOption[] options) { return GUI.PasswordField(Place(options), password, maskChar); }

		public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, GUIStyle style, params GUILayoutOption[] options)
		{
			Rect r = Place(options);
			int result = selected;
			// xCount is ignored and every cell gets the same rectangle; if several cells are
			// clicked in one frame, the last one wins.
			for (int i = 0; i < contents.Length; i++)
			{
				if (GUI.Clickable("choice", GUI.Name(contents[i], style), r, i == selected))
					result = i;
			}
			return result;
		}
	}
}
