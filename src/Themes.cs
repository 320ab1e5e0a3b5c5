using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A look the player can buy (a purchase item named "Theme - ..."): its name, description and
/// image names under ThemeManager.ImageResourceLocation.
/// </summary>
[System.Serializable]
public class ThemeData
{
	public string themeName = string.Empty;
	public string description = string.Empty;
	private Dictionary<string, string> images = new Dictionary<string, string>();

	/// <summary>
	/// Names its images (icon, background) after the theme.
	/// </summary>
	public void PrepareTheme()
	{
		string baseName = string.IsNullOrEmpty(themeName) ? "Default" : themeName.Replace("Theme - ", string.Empty);
		images["icon"] = baseName + "_icon";
		images["background"] = baseName + "_background";
	}

	public string GetImage(string key)
	{
		string image;
		if (!images.TryGetValue(key, out image))
		{
			PrepareTheme();
			images.TryGetValue(key, out image);
		}
		return image;
	}
}

/// <summary>
/// The themes by name and the player's chosen theme (PlayerPrefs "DefaultTheme"; empty = default).
/// </summary>
public class ThemeManager
{
	private static ThemeManager instance;
	private Dictionary<string, ThemeData> themes = new Dictionary<string, ThemeData>();

	public string ImageResourceLocation = "Themes";

	public static ThemeManager Instance
	{
		get
		{
			if (instance == null)
				instance = new ThemeManager();
			return instance;
		}
	}

	public ThemeData this[string name]
	{
		get
		{
			ThemeData theme;
			if (!themes.TryGetValue(name, out theme))
			{
				theme = new ThemeData { themeName = name, description = name.Replace("Theme - ", string.Empty) };
				theme.PrepareTheme();
				themes[name] = theme;
			}
			return theme;
		}
	}

	public string UserDefaultTheme
	{
		get { return PlayerPrefs.GetString("DefaultTheme", string.Empty); }
		set { PlayerPrefs.SetString("DefaultTheme", value ?? string.Empty); }
	}
}

/// <summary>
/// The pictures of the current profile's packs (from Resources by their icon/background names),
/// held while the pack menu shows.
/// </summary>
public class TextureManager
{
	private static TextureManager instance;

	public Dictionary<string, Texture2D> packTextures = new Dictionary<string, Texture2D>();
	public Texture2D defaultPackTexture;
	public bool UseHighResolution;

	public static TextureManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new TextureManager();
				instance.defaultPackTexture = Resources.Load("DefaultPack") as Texture2D;
			}
			return instance;
		}
	}

	public void LoadPacks()
	{
		Valtelor.UserProfile profile = MenuManager.Instance.profiles.currentProfile;
		if (profile == null)
			return;
		foreach (DefaultGamePack pack in profile.packs)
		{
			foreach (string location in new[] { pack.iconLocation, pack.backgroundLocation })
			{
				if (!string.IsNullOrEmpty(location) && !packTextures.ContainsKey(location))
					packTextures[location] = Resources.Load(location) as Texture2D;
			}
		}
	}

	public void UnloadPacks()
	{
		packTextures.Clear();
	}
}
