using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Valtelor;

/// <summary>
/// Singleton kept across scene loads that holds what the menus share: the session (login, device,
/// the chosen mission/game/pack/level), a bag of named variables, the menu skin, the profiles, the
/// tutorials, the image caches, and the navigation between menus.
/// </summary>
public class MenuManager : MonoBehaviour
{
	private static MenuManager instance;

	public static MenuManager Instance
	{
		get { return instance; }
	}

	public static MenuNavigation Navigation
	{
		get { return instance.navigation; }
	}

	public MenuNavigation navigation = new MenuNavigation();
	public GUISkin menuSkin;
	public ImageCacheContainer caches;
	public Tutorials tutorials = new Tutorials();
	public UserProfiles profiles = new UserProfiles();

	private readonly Dictionary<string, object> variables = new Dictionary<string, object>();

	public BackStackObject tempBackStackObject;
	public BackStackObject tempForwardStackObject;

	/// <summary>
	/// Set while something (gameplay, a menu) takes over the back button; onBack calls it instead
	/// of going back.
	/// </summary>
	public event Action onBackAction;

	public bool LoginStatus;
	public AssetStatus DataFetchStatus;
	public int PackId;
	public int LevelId;
	public int MissionId;
	public long GameId;
	public string userProfileId;
	public DefaultGameLevel levelToPreview;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		if (caches == null)
			caches = ScriptableObject.CreateInstance<ImageCacheContainer>();
		navigation.SetDefaultScenes(AppSettings.MainMenuScene, AppSettings.GameScene);
	}

	void Start()
	{
		if (this == instance)
			navigation.SceneLoaded();
	}

	/// <summary>
	/// The device's back key (Escape) goes back like the menus' Back buttons.
	/// </summary>
	void Update()
	{
		if (this == instance && Input.GetKeyDown(KeyCode.Escape))
			onBack();
	}

	void OnLevelWasLoaded(int level)
	{
		if (this == instance)
			navigation.SceneLoaded();
	}

	/// <summary>
	/// A named variable shared by the menus; null when it was never set.
	/// </summary>
	public object this[string key]
	{
		get
		{
			object value;
			return variables.TryGetValue(key, out value) ? value : null;
		}
		set { variables[key] = value; }
	}

	/// <summary>
	/// The variable as T, or default(T) when it is missing or of another type.
	/// </summary>
	public T GetVariable<T>(string key)
	{
		object value = this[key];
		return value is T ? (T)value : default(T);
	}

	public ApplicationSettings AppSettings
	{
		get { return ApplicationSettings.Instance; }
	}

	public void onBack()
	{
		if (onBackAction != null)
			onBackAction();
		else
			navigation.NavigateBack();
	}

	/// <summary>
	/// The logged-in account, kept in PlayerPrefs so the next start finds it (0: nobody).
	/// </summary>
	public int LoginAccountId
	{
		get { return PlayerPrefs.GetInt("LoginAccountId", 0); }
		set { PlayerPrefs.SetInt("LoginAccountId", value); }
	}

	/// <summary>
	/// The device the login was made on, kept in PlayerPrefs.
	/// </summary>
	public string LoginDeviceID
	{
		get { return PlayerPrefs.GetString("LoginDeviceID", string.Empty); }
		set { PlayerPrefs.SetString("LoginDeviceID", value); }
	}

	public string UniqueDeviceID
	{
		get { return SystemInfo.deviceUniqueIdentifier; }
	}

	/// <summary>
	/// False once a request to the API host got no answer, true again when one answers.
	/// </summary>
	public bool Online
	{
		get { return APIHandler.Instance.HasInternetConnection; }
	}

	/// <summary>
	/// Folder of the saved files (levels, objects, images): beside the PlayerPrefs file, so two
	/// copies of the program keep separate ones.
	/// </summary>
	public string PersistentDataPath
	{
		get { return Path.GetDirectoryName(Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_PREFS") ?? "prefs/playerprefs.json")); }
	}

	public DefaultMission ActiveMission
	{
		get { return profiles.currentProfile == null ? null : profiles.currentProfile.getMissionByID(MissionId); }
	}

	public DefaultGame ActiveGame
	{
		get { return ActiveMission == null ? null : ActiveMission.getGameById((int)GameId); }
	}

	/// <summary>
	/// The pack PackId of the active mission's game, or of the profile (-1: saved levels, -2:
	/// community levels).
	/// </summary>
	public DefaultGamePack ActivePack
	{
		get
		{
			DefaultGame game = ActiveGame;
			if (game != null)
				return game.getPackById(PackId);
			return profiles.currentProfile == null ? null : profiles.currentProfile.getGamePackById(PackId);
		}
	}

	/// <summary>
	/// The level LevelId of the active pack, or the level being previewed when it is that level.
	/// </summary>
	public DefaultGameLevel ActiveLevel
	{
		get
		{
			DefaultGameLevel level = profiles.currentProfile == null ? null : profiles.currentProfile.getGameLevelById(MissionId, GameId, PackId, LevelId);
			if (level == null && levelToPreview != null && levelToPreview.GameLevelId == LevelId)
				level = levelToPreview;
			return level;
		}
	}

	/// <summary>
	/// Leaves mission mode: the app's own game and packs are played.
	/// </summary>
	public void SetToDefaultMission()
	{
		MissionId = 0;
		GameId = 0;
	}

	/// <summary>
	/// Remembers when the missions were last fetched (Unix seconds).
	/// </summary>
	public void StoreMissionUpdateTimestamp()
	{
		PlayerPrefs.SetString("MissionUpdateTimestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
	}
}
