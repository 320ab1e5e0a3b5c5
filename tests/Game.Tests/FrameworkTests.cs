/*
 * Checks three shared engine services: message delivery, localized string lookup and the updater's
 * sync status. Each test first calls EngineLoop.Reset and then drives time only through
 * EngineLoop.Step, so deferred work runs exactly when a test steps.
 */
using System;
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
		// This listener adds the message's "n" parameter to active, so each delivery of ping (n =
		// 1) raises active by one.
		new GameObject("On").AddComponent<MessageListener>().AddMessageAction("Ping", (MessageParams mp) => active += mp.GetParameter<int>("n"));
		GameObject off = new GameObject("Off");
		off.AddComponent<MessageListener>().AddMessageAction("Ping", (MessageParams mp) => inactive++);
		// The listener is switched off after it registers; the final check that inactive is still
		// 0 covers all three delivery modes.
		off.SetActive(false);
		MessageParams ping = new MessageParams("Ping");
		ping["n"] = 1;

		MessengerService.Instance.PostMessage(ping, MessageMode.Immediate);
		Assert.Equal(1, active);

		// With no mode given, delivery waits for the next frame, so active stays at 1 until the
		// step below.
		MessengerService.Instance.PostMessage(ping);
		Assert.Equal(1, active);
		EngineLoop.Step(0.1f);
		Assert.Equal(2, active);

		MessengerService.Instance.PostDelayedMessage(ping, 0.5f);
		// Four steps of 0.1 add up to 0.4, which is short of the 0.5 delay; the 0.2 step that
		// follows reaches 0.6 and delivers the message.
		for (int i = 0; i < 4; i++)
			EngineLoop.Step(0.1f);
		Assert.Equal(2, active);
		EngineLoop.Step(0.2f);
		Assert.Equal(3, active);
		Assert.Equal(0, inactive);
	}

	[Fact]
	public void StringsAreFormattedAndFallBack()
	{
		EngineLoop.Reset();
		LocalizationManager strings = LocalizationManager.Instance;
		strings.ChangeLanguage("English");
		Assert.Equal("Welcome back, Ann!", strings["Dialog.Timed.Welcome.User", "Ann"]);
		// An unknown key comes back unchanged as its own text.
		Assert.Equal("No.Such.Key", strings["No.Such.Key"]);
		strings.ChangeLanguage("Spanish");
		Assert.Equal("Free", strings["Menu.Shop.Price.Free"]);
		// The language is set back because LocalizationManager.Instance is shared with later
		// tests.
		strings.ChangeLanguage("English");
	}

	[Fact]
	public void SyncEndsIdleUnderEveryName()
	{
		EngineLoop.Reset();
		new GameObject("MenuManager").AddComponent<MenuManager>();
		MenuManager.Instance.LoginAccountId = 0;
		// Before any sync, the status reads SUCCESS; one step after StartSync it must read Idle.
		Assert.Equal(UpdaterServiceSyncStatus.SUCCESS, UpdaterService.Instance.SyncStatus);
		UpdaterService.Instance.StartSync(true, false);
		EngineLoop.Step(0.1f);
		Assert.Equal(UpdaterServiceSyncStatus.Idle, UpdaterService.Instance.SyncStatus);
	}
}
