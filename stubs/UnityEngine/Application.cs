// Stand-in for the engine's Application, PlayerPrefs (JSON file), SystemInfo, Time and Debug (log to stderr only when GAME_LOG is set).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; }

		public static void LoadLevel(string name) { EngineLoop.LoadScene(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return EngineLoop.LoadSceneAsync(name); }
		/// <summary>
		/// Only writes the address to standard output, unlike Unity, which opens it in the system
		/// browser.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }

		public static void ExternalCall(string functionName, params object[] args)
		{
			// Only prints the call, unlike Unity, which calls the named JavaScript function in the
			// hosting web page.
			Console.Out.WriteLine("ExternalCall: " + functionName + "(" + string.Join(", ", args) + ")");
		}
	}

	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store;

		static string FilePath
		{
			get { return Environment.GetEnvironmentVariable("GAME_PREFS") ?? Path.Combine(Directory.GetCurrentDirectory(), "prefs", "playerprefs.json"); }
		}

		static Store Data
		{
			get
			{
				if (store == null)
					store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), Floats) : new Store();
				return store;
			}
		}

		internal static void Reload() { store = null; }

		// Any float is kept, NaN and infinity too (e.g. an accuracy of 0 of 0 shots), as the engine does.
		static readonly JsonSerializerOptions Floats = new JsonSerializerOptions { NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals };

		static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(store, Floats));
		}

		static void Set<T>(Dictionary<string, T> into, string key, T value)
		{
			DeleteKey(key);
			into[key] = value;
			// Every set is written to the file at once, unlike Unity, which writes the store to
			// disk on PlayerPrefs.Save or when the application quits.
			Save();
		}

		static T Get<T>(Dictionary<string, T> from, string key, T defaultValue)
		{
			T value;
			return from.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			Store s = Data;
			if (s.ints.Remove(key) | s.floats.Remove(key) | s.strings.Remove(key))
				Save();
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(Data.ints, key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0) { return Get(Data.floats, key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(Data.strings, key, defaultValue); }
		public static void SetInt(string key, int value) { Set(Data.ints, key, value); }
		public static void SetFloat(string key, float value) { Set(Data.floats, key, value); }
		public static void SetString(string key, string value) { Set(Data.strings, key, value); }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Unlike Unity, which derives this from the device, the identifier is GAME_DEVICE_ID or
		/// else the fixed "device-1".
		/// </summary>
		public static string deviceUniqueIdentifier { get { return Environment.GetEnvironmentVariable("GAME_DEVICE_ID") ?? "device-1"; } }
		public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
		public static string deviceModel { get { return "Host"; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	public static class Debug
	{
		static void Write(string kind, object message)
		{
			if (Environment.GetEnvironmentVariable("GAME_LOG") != null)
				Console.Error.WriteLine("[" + kind + "] " + message);
		}

		public static void Log(object message) { Write("Log", message); }
		public static void Log(object message, Object context) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogException(Exception exception) { Write("Exception", exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
	}
}
