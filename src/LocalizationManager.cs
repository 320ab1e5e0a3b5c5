using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// One language the game offers: its English name (language) and its own name (languageLocal).
/// </summary>
public class LanguageLocalization
{
	public string language;
	public string languageLocal;
	public string code;

	public LanguageLocalization(string language, string languageLocal, string code)
	{
		this.language = language;
		this.languageLocal = languageLocal;
		this.code = code;
	}
}

/// <summary>
/// The game's strings by key, read from Resources/Strings/&lt;code&gt; (a JSON object key -> text).
/// A key missing in the current language falls back to English, then to the key itself. The
/// chosen language is kept in PlayerPrefs "Language".
/// </summary>
public class LocalizationManager
{
	private static readonly LanguageLocalization[] languages =
	{
		new LanguageLocalization("English", "English", "en"),
		new LanguageLocalization("Spanish", "Español", "es")
	};

	private static LocalizationManager instance;
	private LanguageLocalization current;
	private Dictionary<string, string> strings;
	private Dictionary<string, string> english;

	public event Action<string> onLanguageChanged;

	public static LocalizationManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new LocalizationManager();
				instance.english = Load("en");
				instance.ChangeLanguage(PlayerPrefs.GetString("Language", "English"));
			}
			return instance;
		}
	}

	public string this[string key]
	{
		get
		{
			string text;
			if ((strings != null && strings.TryGetValue(key, out text)) || english.TryGetValue(key, out text))
				return text;
			return key;
		}
	}

	public string this[string key, params object[] args]
	{
		get
		{
			return string.Format(this[key], args);
		}
	}

	public string CurrentLocalLanguage
	{
		get
		{
			return current.languageLocal;
		}
	}

	public LanguageLocalization[] SupportedLanguageLocalizations()
	{
		return languages;
	}

	/// <summary>
	/// Switches to the language of that English name (unknown names are ignored).
	/// </summary>
	public void ChangeLanguage(string language)
	{
		LanguageLocalization chosen = Array.Find(languages, l => l.language == language);
		if (chosen == null)
			chosen = current ?? languages[0];
		current = chosen;
		strings = Load(chosen.code);
		PlayerPrefs.SetString("Language", chosen.language);
		onLanguageChanged.SafeFire(chosen.language);
	}

	private static Dictionary<string, string> Load(string code)
	{
		TextAsset file = Resources.Load<TextAsset>("Strings/" + code);
		if (file == null)
			return new Dictionary<string, string>();
		return JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text);
	}
}
