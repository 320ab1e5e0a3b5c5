// Stand-in for the engine's input and screen (Input, Touch, KeyCode, Screen, LocationInfo): fed by Simulate* calls, one queued step per frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27, KeypadEnter = 271
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	public struct LocationInfo
	{
		public float latitude;
		public float longitude;
	}

	public enum SleepTimeout { NeverSleep = -1, SystemSetting = -2 }

	public static class Screen
	{
		public static int width = Size("GAME_SCREEN_WIDTH", 1024);
		public static int height = Size("GAME_SCREEN_HEIGHT", 768);
		public static int sleepTimeout = (int)SleepTimeout.SystemSetting;

		static int Size(string variable, int fallback)
		{
			int value;
			return int.TryParse(Environment.GetEnvironmentVariable(variable), out value) && value > 0 ? value : fallback;
		}
	}

	// Positions are screen pixels with the origin at the bottom left, as the engine reports them.
	public static class Input
	{
		public static bool simulateMouseWithTouches = true;
		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches { get; private set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }

		static readonly Queue<Action> steps = new Queue<Action>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
		static bool button, buttonDown, buttonUp;

		public static bool GetMouseButton(int button) { return button == 0 && Input.button; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && buttonDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && buttonUp; }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }

		// A tap: pressed on the next frame, held in place (stationary) on the one after, then released.
		public static void SimulateTouch(float x, float y)
		{
			SimulateDrag(x, y, x, y, 1);
		}

		// Press at (x1, y1), move to (x2, y2) over `frames` frames, release there.
		public static void SimulateDrag(float x1, float y1, float x2, float y2, int frames = 10)
		{
			steps.Enqueue(() => Pointer(new Vector2(x1, y1), TouchPhase.Began));
			for (int i = 1; i <= frames; i++)
			{
				float t = (float)i / frames;
				Vector2 p = new Vector2(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t);
				steps.Enqueue(() => Pointer(p, TouchPhase.Moved));
			}
			steps.Enqueue(() => Pointer(new Vector2(x2, y2), TouchPhase.Ended));
		}

		// Key down on the next frame, up on the one after.
		public static void SimulateKey(KeyCode key)
		{
			steps.Enqueue(() => { held.Add(key); pressed.Add(key); });
			steps.Enqueue(() => held.Remove(key));
		}

		static void Pointer(Vector2 p, TouchPhase phase)
		{
			if (phase == TouchPhase.Moved && p.x == mousePosition.x && p.y == mousePosition.y)
				phase = TouchPhase.Stationary;
			Vector2 delta = phase == TouchPhase.Began ? Vector2.zero : new Vector2(p.x - mousePosition.x, p.y - mousePosition.y);
			mousePosition = new Vector3(p.x, p.y, 0);
			touches = new Touch[] { new Touch { fingerId = 0, position = p, deltaPosition = delta, deltaTime = Time.deltaTime, phase = phase } };
			button = phase != TouchPhase.Ended;
			buttonDown = phase == TouchPhase.Began;
			buttonUp = phase == TouchPhase.Ended;
		}

		internal static KeyCode FirstKeyDown()
		{
			foreach (KeyCode key in pressed)
				return key;
			return KeyCode.None;
		}

		internal static void BeginFrame()
		{
			touches = new Touch[0];
			buttonDown = buttonUp = false;
			pressed.Clear();
			if (steps.Count > 0)
				steps.Dequeue()();
		}
	}
}
