/*
 * Process-wide registry of fonts loaded from Resources, indexed by base name and point size parsed
 * from each asset name. LoadFonts fills the maps once per path. The lookup methods scale a
 * requested design size by the screen width over an 800-pixel target, then choose an exact or
 * nearest loaded size. Lookups throw when a name or size is missing, so the needed paths must be
 * loaded first, for example by FontLoader.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FontManager
{
	private static readonly FontManager m_Instance = new FontManager();
	private Dictionary<string, Font> m_FontList = new Dictionary<string, Font>();
	/// <summary>
	/// Base name to size to font; e.g. an asset named Title_24 is stored as m_FontMap["Title"][24].
	/// </summary>
	private Dictionary<string, Dictionary<int, Font>> m_FontMap = new Dictionary<string, Dictionary<int, Font>>();

	/// <summary>
	/// Names are split at load time, so changing the delimiter only affects paths loaded
	/// afterwards.
	/// </summary>
	public static string m_Delimiter = "_";

	public static Vector2 TargetResolution = new Vector2(800f, 480);

	/// <summary>
	/// Static and kept for the whole run; nothing here removes a path, so each path loads at most
	/// once.
	/// </summary>
	private static Dictionary<string, byte> directoriesLoaded = new Dictionary<string, byte>();

	public enum FontMatch
	{
		EXACT, CLOSEST, CLOSEST_NEXT,
	}

	private FontManager()
	{
	}

	static FontManager()
	{
		// m_Instance is assigned by its field initializer before this static constructor body
		// runs, so Instance is not null here.
		Instance.Initialize();
	}

	public static FontManager Instance
	{
		get
		{
			return m_Instance;
		}
	}

	public static string FontSizeDelimeter
	{
		set
		{
			m_Delimiter = value;
		}
	}

	private void Initialize()
	{
	}

	public bool IsDirectoryLoaded(string pathOrFileName)
	{
		return directoriesLoaded.ContainsKey (pathOrFileName);
	}

	/// <summary>
	/// Throws on the first asset whose name lacks a parseable size; the path is marked loaded only
	/// after every asset succeeds, so a failed path can be loaded again.
	/// </summary>
	public void LoadFonts(string pathOrFileName)
	{
		if (IsDirectoryLoaded (pathOrFileName)) {
			Debug.LogWarning (pathOrFileName + "has already been loaded");
			return;
		}

		Object[] myFonts = Resources.LoadAll(pathOrFileName, typeof(Font));

		foreach(Object font in myFonts)
		{
			Font newFont = font as Font;

			if (newFont == null)
			{
				Debug.LogError("This asset is not a Font. Please move it to another folder or choose a different file.");
				throw new System.Exception(string.Format("{0} is not a Font. Please move it to another folder or choose a different file.", newFont.name));
			}

			m_FontList[newFont.name] = newFont;

			string[] split = null;
			// With a count of 2 the split keeps at most two parts, so Title_Big_24 gives Title and
			// Big_24, which fails the size parse below and throws.
			split = newFont.name.Split(new string[] {m_Delimiter}, 2, System.StringSplitOptions.RemoveEmptyEntries);

			if (split.Length < 2)
			{
				Debug.LogError("The Font's name did not contain the string delimiter defined in the FontSizeDelimiter. Either change the FontSizeDelimiter property or change the name of the Font");
				throw new System.ArgumentException("The Font's name did not contain the string delimiter defined in the FontSizeDelimiter. Either change the FontSizeDelimiter property or change the name of the Font", font.name);
			}
			
			if (split.Length > 2)
			{
				Debug.LogError("The Font's name contained multiple occurances of the string delimiter defined in the FontSizeDelimiter property.");
				throw new System.ArgumentException("The Font's name contained multiple occurances of the string delimiter defined in the FontSizeDelimiter property.", newFont.name);
			}
			
			string name = split[0];
			
			int size;
			bool success = int.TryParse(split[1], out size);
			
			if (!success)
			{
				Debug.LogError("The size of the Font should follow the string delimiter defined in the FontSizeDelimiter property and should contain only numbers.");
				throw new System.ArgumentException("The size of the Font should follow the string delimiter defined in the FontSizeDelimiter property and should contain only numbers.", font.name);
			}
			
			if (!m_FontMap.ContainsKey(name))
				m_FontMap.Add(name, new Dictionary<int, Font>());
			
			// A later font with the same base name and size replaces the earlier one.
			m_FontMap[name][size] = newFont;
		}

		directoriesLoaded.Add (pathOrFileName, 0);
	}

	public int GetFontSizeForResolution(int fontSize)
	{
		// Scales by the width ratio only and truncates, e.g. size 24 on a 1024-wide screen gives
		// 24 * 1.28 = 30.72, returned as 30.
		Vector2 aspectCorrection = new Vector2(Screen.width/TargetResolution.x, Screen.height/TargetResolution.y);

		return (int)((float)fontSize * aspectCorrection.x);
	}

	public int[] GetAvailableFontSizes(string fontName)
	{
		if (!m_FontMap.ContainsKey(fontName))
		{
			Debug.LogError(string.Format("The key {0} was not in the list of loaded fonts.", fontName));
			throw new System.Exception(string.Format("The key {0} was not in the list of loaded fonts.", fontName));
		}

		return m_FontMap[fontName].Keys.ToArray();
	}

	/// <summary>
	/// diff is requested minus available size. EXACT stops at the equal size. CLOSEST and
	/// CLOSEST_NEXT keep the smallest distance, and when a later size ties the current best they
	/// take the smaller (CLOSEST) or larger (CLOSEST_NEXT) of the two and stop scanning; e.g. sizes
	/// 20 and 28 for 24 give 20 or 28. No pick leaves -1 and throws.
	/// </summary>
	private Font GetFont(string fontName, int fontSize, FontMatch match)
	{
		if (!m_FontMap.ContainsKey(fontName))
		{
			Debug.LogError(string.Format("The key {0} ({1}) was not in the list of loaded fonts.", fontName, fontSize));
			throw new System.Exception(string.Format("The key {0} ({1}) was not in the list of loaded fonts.", fontName, fontSize));
		}

		int[] availableSizes = GetAvailableFontSizes(fontName);

		bool foundMatch = false;
		int bestResolution = -1;
		int bestDiff = 0;
		int bestAbsDiff = int.MaxValue;

		foreach(int size in availableSizes)
		{
			int diff = fontSize - size;
			int absDiff = System.Math.Abs(diff);

			switch(match)
			{
				case FontMatch.EXACT:
					if (size == fontSize)
					{
						bestResolution = size;
						foundMatch = true;
					}

					break;
				case FontMatch.CLOSEST:
					if (bestAbsDiff > absDiff)
					{
						bestDiff = diff;
						bestAbsDiff  = absDiff;
						bestResolution = size;
					}
					else if (bestAbsDiff == absDiff)
					{
						if (bestDiff < diff)
							bestResolution = size;

						foundMatch = true;
					}

					break;
				case FontMatch.CLOSEST_NEXT:
					if (bestAbsDiff > absDiff)
					{
						bestDiff = diff;
						bestAbsDiff  = absDiff;
						bestResolution = size;
					}
					else if (bestAbsDiff == absDiff)
					{
						if (bestDiff > diff)
							bestResolution = size;

						foundMatch = true;
					}
					break;
			}

			if (foundMatch)
				break;
		}

		if (bestResolution == -1)
		{
			Debug.LogError(string.Format("There was no matching font for size {0} for {1}.", fontSize, fontName));
			throw new System.Exception(string.Format("There was no matching font for size {0} for {1}.", fontSize, fontName));
		}

		return m_FontMap[fontName][bestResolution];
	}

	public Font GetFont(string fontName, int fontSize)
	{
		return GetFont (fontName, fontSize, FontMatch.EXACT);
	}

	public Font GetFontByResolution(string fontName, int fontSize, Vector2 screenResolution, FontMatch match)
	{
		Vector2 aspectCorrection = new Vector2(screenResolution.x / TargetResolution.x, screenResolution.y / TargetResolution.y);
		
		// Same width-only scaling as GetFontSizeForResolution, but against the given resolution.
		int toBeLoaded = (int)((float)fontSize * aspectCorrection.x);
		
		return GetFont (fontName, toBeLoaded, match);
	}

	public Font GetFontByResolution(string fontName, int fontSize, Vector2 screenResolution)
	{
		return GetFontByResolution (fontName, fontSize, screenResolution, FontMatch.CLOSEST);
	}

	public Font GetFontByResolution(string fontName, int fontSize)
	{
		return GetFontByResolution (fontName, fontSize, new Vector2 (Screen.width, Screen.height), FontMatch.CLOSEST);
	}

	public Font GetFontByResolution(string fontName, int fontSize, FontMatch match)
	{
		return GetFontByResolution (fontName, fontSize, new Vector2 (Screen.width, Screen.height), match);
	}

	/// <summary>
	/// Lists each rounded size needed to cover every font size at every screen width, without
	/// duplicates and in ascending order; e.g. size 24 for widths 800 and 1280 gives 24 and 38
	/// (38.4 rounded).
	/// </summary>
	public List<float> CalculateNecessaryFontSizes(List<float> screenWidths, List<int> fontSizes)
	{
		List<float> output = new List<float>();

		foreach(int size in fontSizes)
		{
			foreach (float screenWidth in screenWidths)
			{
				float neededSize = Mathf.Round (size * (screenWidth/FontManager.TargetResolution.x));

				if (output.Contains(neededSize))
					continue;

				output.Add (neededSize);
			}
		}

		output.Sort ();

		return output;
	}

}
