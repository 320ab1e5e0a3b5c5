/*
 * Maps a folder, a name and an optional extension to a path under
 * MenuManager.Instance.PersistentDataPath, then writes, reads or checks level text and asset bytes
 * on disc at that path, or keeps asset bytes in a memory map keyed by the same path; it also
 * passes URLs on to Unity.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Valtelor
{
	/// <summary>
	/// Files of the game under MenuManager.PersistentDataPath: level data (GameLevels/&lt;id&gt;) and
	/// cached assets (&lt;folder&gt;/&lt;name&gt;.&lt;extension&gt;), plus opening web pages.
	/// </summary>
	public static class ValtelorIO
	{
		/// <summary>
		/// Keys are the full paths built by PathOf, so a cached asset and its disc file share one
		/// key; entries here are only added or replaced.
		/// </summary>
		private static Dictionary<string, byte[]> memory = new Dictionary<string, byte[]>();

		private static string PathOf(string relativePath, string fileName, string fileExtension)
		{
			// A null or empty extension leaves the name bare, so level 7 maps to GameLevels/7 with
			// no dot.
			string name = string.IsNullOrEmpty(fileExtension) ? fileName : fileName + "." + fileExtension;
			return Path.Combine(MenuManager.Instance.PersistentDataPath, relativePath, name);
		}

		public static void OpenURL(string url)
		{
			Application.OpenURL(url);
		}

		public static void SaveGameLevelData(int gameLevelId, string data)
		{
			// Null data writes nothing and keeps any earlier save.
			if (data == null)
				return;
			string file = PathOf("GameLevels", gameLevelId.ToString(), null);
			// Creates the GameLevels folder on the first save; WriteAllText then replaces any
			// older file.
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, data);
		}

		/// <summary>
		/// The saved data of the level, or null when none was saved.
		/// </summary>
		public static string LoadGameLevelData(int gameLevelId)
		{
			string file = PathOf("GameLevels", gameLevelId.ToString(), null);
			return File.Exists(file) ? File.ReadAllText(file) : null;
		}

		public static bool AssetOnDisc(string directory, string url, string fileExtension)
		{
			// Only the URL's file name without its extension is used: a URL ending in img/pic.png,
			// with extension jpg, checks directory/pic.jpg.
			return File.Exists(PathOf(directory, Path.GetFileNameWithoutExtension(url), fileExtension));
		}

		public static string CreateLocalFileURL(string directory, string fileName, string fileExtension)
		{
			return "file://" + Path.GetFullPath(PathOf(directory, fileName, fileExtension));
		}

		public static bool SaveAssetToDisc(byte[] data, string relativePath, string fileName, string fileExtension, bool overrideIfExists)
		{
			string file = PathOf(relativePath, fileName, fileExtension);
			// When the file exists and overrideIfExists is false, it writes nothing and returns
			// false.
			if (File.Exists(file) && !overrideIfExists)
				return false;
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, data);
			return true;
		}

		public static bool CacheAssetToMemory(byte[] data, string relativePath, string fileName, string fileExtension, bool overrideIfExists)
		{
			string key = PathOf(relativePath, fileName, fileExtension);
			// Same rule as SaveAssetToDisc, applied to the memory map instead of the disc.
			if (memory.ContainsKey(key) && !overrideIfExists)
				return false;
			memory[key] = data;
			return true;
		}
	}
}
