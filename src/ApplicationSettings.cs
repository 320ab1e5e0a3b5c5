/*
 * Builds the app's settings once, on first use of Instance, and keeps that one object for the rest
 * of the run. Load starts from the JSON asset when one exists, otherwise from the field defaults,
 * and then applies the environment and saved-preference overrides.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The app's settings, read once from Resources/Settings (JSON whose keys are the member names).
/// The environment variable GAME_HOST overrides HostMachine, PlayerPrefs "SOUND_VALUE" VolumeSFX.
/// MenuManager.AppSettings and APIHandler.AppSettings both return Instance.
/// </summary>
public class ApplicationSettings
{
	public enum HOST_MODE
	{
		PRODUCTION,
		DEVELOPMENT,
		TEST
	}

	private static ApplicationSettings instance;

	public string HostMachine = "http://127.0.0.1:5080";
	public string apiVersion = "1-0-0";
	public string ValtelorKey = "";
	public string AppKey = "game-app-key";
	public long AppID = 2;
	public string AppName = "Game";
	public string AppVersion = "1.0.0";
	public string revision = "0";
	public string GameType = "Game";
	public string GameScene = "GameScene";
	public string MainMenuScene = "EntryScene";
	public bool AmazonBuild;
	public bool ContestBuild;
	public bool EnablePushNotifications;
	public bool GamePlayRequiresLevelData;
	public bool GamePlayRequiresObjectData;
	public float BaseScrollViewSpeed;
	public float VolumeSFX = 1;
	public int PerHintTicketCost = 5;
	public int maxTickets = 5;
	public string TicketCurrencyString = "Tickets";
	public Valtelor.ScoringType scoringType = Valtelor.ScoringType.GAME_OBJECT;

	public static ApplicationSettings Instance
	{
		get
		{
			// Only the first read loads. Later reads, and any changes made to the returned object,
			// share the same instance.
			if (instance == null)
				instance = Load();
			return instance;
		}
	}

	private static ApplicationSettings Load()
	{
		TextAsset file = Resources.Load<TextAsset>("Settings");
		// Keys missing from the JSON keep the defaults written on the fields, because
		// deserialization fills a newly constructed object.
		ApplicationSettings settings = file == null ? new ApplicationSettings() : JsonConvert.DeserializeObject<ApplicationSettings>(file.text);
		string host = Environment.GetEnvironmentVariable("GAME_HOST");
		if (!string.IsNullOrEmpty(host))
			settings.HostMachine = host;
		// When no volume has been saved, the JSON or default value passed as fallback is kept.
		settings.VolumeSFX = PlayerPrefs.GetFloat(FFConstants.SOUND_VALUE, settings.VolumeSFX);
		return settings;
	}
}
