using System;
using System.IO;
using UnityEngine;
using Valtelor;
using Xunit;

[Collection("Engine")]
public class FrameworkTests
{
	[Fact]
	public void MessagesReachActiveListenersNowNextFrameOrAfterDelay()
	{
		EngineLoop.Reset();
		int active = 0, inactive = 0;
		new GameObject("On").AddComponent<MessageListener>().AddMessageAction("Ping", (MessageParams mp) => active += mp.GetParameter<int>("n"));
		GameObject off = new GameObject("Off");
		off.AddComponent<MessageListener>().AddMessageAction("Ping", (MessageParams mp) => inactive++);
		off.SetActive(false);
		MessageParams ping = new MessageParams("Ping");
		ping["n"] = 1;

		MessengerService.Instance.PostMessage(ping, MessageMode.Immediate);
		Assert.Equal(1, active);

		MessengerService.Instance.PostMessage(ping);
		Assert.Equal(1, active);
		EngineLoop.Step(0.1f);
		Assert.Equal(2, active);

		MessengerService.Instance.PostDelayedMessage(ping, 0.5f);
		for (int i = 0; i < 4; i++)
			EngineLoop.Step(0.1f);
		Assert.Equal(2, active);
		EngineLoop.Step(0.2f);
		Assert.Equal(3, active);
		Assert.Equal(0, inactive);
	}

	[Fact]
	public void ProfileSavesAndLoadsByAccount()
	{
		string old = Environment.GetEnvironmentVariable("GAME_PREFS");
		string dir = Path.Combine(Path.GetTempPath(), "h6-profiles-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_PREFS", Path.Combine(dir, "prefs.json"));
		try
		{
			EngineLoop.Reset();
			new GameObject("MenuManager").AddComponent<MenuManager>();
			UserProfile profile = new UserProfile { accountId = 42, username = "ann@example.com" };
			profile.appInfo.ticketsAvailable = 12;
			profile.missions.Add(new DefaultMission { missionId = 7, title = "Cup" });
			profile.savedPack.Levels.Add(new DefaultGameLevel { gameLevelId = 3, levelName = "Corner" });
			MenuManager.Instance.profiles.UpdateProfile(profile);
			MenuManager.Instance.profiles.SaveProfileToDisk(42);

			UserProfile loaded;
			Assert.True(new UserProfiles().LoadProfileFromDisk(42, out loaded));
			Assert.Equal("ann@example.com", loaded.username);
			Assert.Equal(12, loaded.appInfo.ticketsAvailable);
			Assert.Equal("Cup", loaded.getMissionByID(7).title);
			Assert.Equal("Corner", loaded.savedPack.Levels[0].levelName);
			Assert.False(new UserProfiles().LoadProfileFromDisk(99, out loaded));
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_PREFS", old);
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void SettingsAndStringsComeFromResources()
	{
		EngineLoop.Reset();
		Assert.Equal("1-0-0", ApplicationSettings.Instance.apiVersion);
		Assert.Equal(5, ApplicationSettings.Instance.PerHintTicketCost);

		LocalizationManager strings = LocalizationManager.Instance;
		strings.ChangeLanguage("English");
		Assert.Equal("Welcome back, Ann!", strings["Dialog.Timed.Welcome.User", "Ann"]);
		Assert.Equal("No.Such.Key", strings["No.Such.Key"]);
		strings.ChangeLanguage("Spanish");
		Assert.Equal("Español", strings.CurrentLocalLanguage);
		Assert.Equal("Jugar", strings["Menu.Main.Play.Title"]);
		Assert.Equal("Free", strings["Menu.Shop.Price.Free"]);
		strings.ChangeLanguage("English");
	}

	[Fact]
	public void SyncEndsIdleUnderEveryName()
	{
		EngineLoop.Reset();
		new GameObject("MenuManager").AddComponent<MenuManager>();
		MenuManager.Instance.LoginAccountId = 0;
		Assert.Equal(UpdaterServiceSyncStatus.SYNCED, UpdaterServiceSyncStatus.Idle);
		Assert.Equal(UpdaterServiceSyncStatus.NOT_STARTED, UpdaterServiceSyncStatus.Nothing);
		Assert.Equal(UpdaterServiceSyncStatus.SUCCESS, UpdaterService.Instance.SyncStatus);
		UpdaterService.Instance.StartSync(true, false);
		EngineLoop.Step(0.1f);
		Assert.Equal(UpdaterServiceSyncStatus.Idle, UpdaterService.Instance.SyncStatus);
	}
}
