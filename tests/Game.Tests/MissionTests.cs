using System;
using System.Linq;
using UnityEngine;
using Valtelor;
using Xunit;

// The mission jobs from the main menu, against the backend stand-in's own missions (Warm-Up: 1 goal in
// 8 s, accepted; Sharp Shooter and Beat the Clock: pending; Cup Qualifier: active, with a reward).
[Collection("Engine")]
public class MissionTests
{
	// Missions and a timed challenge: the list by section, the preview, Start into the timed challenge, its result (the
	// score reaches the backend, the mission is then completed) and Try Again.
	[Fact]
	public void BrowsePreviewStartAndPlayTheChallenge()
	{
		long account = SignUpAndOpenMissions();
		Assert.True(Play.Shows("Active (2)") && Play.Shows("Pending (2)") && Play.Shows("Completed (0)"));
		Play.Row("Warm-Up", -2);
		Assert.True(Play.Until(() => Play.Shows("Coach: Warm-Up") && Play.Shows("Score a goal in 8 seconds.")));
		Play.Do("click Tasks");
		Assert.True(Play.Shows("To do"));
		Play.Do("click Start");
		Assert.True(Play.Until(() => Play.Shows("Complete 1 shot in 8 seconds!")));
		Assert.Equal("ChallengeGamePlay", Application.loadedLevelName);
		Play.Do("click OK");
		Play.Do("drag 512 120 393 408");
		Assert.True(Play.Until(() => Play.Shows("You scored 1 goals!"), 400));
		Assert.Contains("\"points\":1", Play.Post("score/get", ("accountId", account.ToString())));
		Play.Do("click Try Again");
		Assert.True(Play.Until(() => Play.Shows("Complete 1 shot in 8 seconds!")));
		Assert.Equal(0, GameObject.Find("LeftSide_Team").GetComponent<Team>().goals);
		Play.Do("click OK");
		Play.Do("click Pause");
		Play.Do("click QUIT");
		Assert.True(Play.Until(() => Play.Shows("You scored 0 goals!")));
		Play.Do("click Quit");
		Assert.True(Play.Until(() => Play.Shows("Missions")));
		Play.Do("click Missions");
		Assert.True(Play.Until(() => Play.Shows("Completed (1)") && Play.Shows("Active (1)")));
	}

	// Accept and quit a mission: the status icon of a pending row accepts it, the quit icon of another drops it (no confirmation).
	[Fact]
	public void AcceptOneInviteAndQuitAnother()
	{
		SignUpAndOpenMissions();
		Play.Row("Sharp Shooter", 4);
		Assert.True(Play.Until(() => Play.Shows("Active (3)") && Play.Shows("Pending (1)")));
		Play.Row("Beat the Clock", 2);
		Assert.True(Play.Until(() => Play.Shows("Pending (0)") && !Play.Shows("Beat the Clock")));
		Play.Do("click Back");
		Play.Do("click Missions");
		Assert.True(Play.Until(() => Play.Shows("Active (3)") && Play.Shows("Pending (0)")));
	}

	// Share a mission, with its checks: a mission with a reward is not shared; with no friend or group there is
	// no audience; shared with the friend alone, the backend stores it as that friend's invite and not as one of the sharer's.
	[Fact]
	public void ShareAMission()
	{
		SignUpAndOpenMissions();
		Play.Row("Cup Qualifier", -2);
		Play.Do("click More");
		Play.Do("click Share");
		Assert.True(Play.Until(() => Play.Shows("A mission with rewards cannot be shared.")));
		Play.Do("click OK");
		Play.Do("click Back");
		Play.Row("Warm-Up", -2);
		Play.Do("click More");
		Play.Do("click Share");
		Assert.True(Play.Until(() => Play.Shows("My Friends")));
		Play.Do("click Share");
		Assert.True(Play.Until(() => Play.Shows("Choose at least one friend or group to share with.")));
		Play.Do("click OK");

		// A friend (made on the backend: both ask), whom the sync of the next start brings.
		string friend = "friend-" + Guid.NewGuid().ToString("N");
		long bo = Play.NewAccount(friend + "@example.com", "Bo");
		Play.Post("consumer/login", ("username", friend + "@example.com"), ("password", "pw"), ("deviceId", friend));
		Play.Post("consumer/connection/friend/request", ("deviceId", friend), ("connectionAccountId", MenuManager.Instance.LoginAccountId.ToString()));
		Play.Post("consumer/connection/friend/request", ("deviceId", SystemInfo.deviceUniqueIdentifier), ("connectionAccountId", bo.ToString()));
		Play.Start();
		Assert.True(Play.Until(() => Play.Shows("Missions") && Play.Shows("Sync")));
		Assert.True(Play.Until(() => Friends() != null && Friends().groups.Any(g => g.groupType == "FRIENDS" && g.connections.Count == 1)));
		Play.Do("click Missions");
		Assert.True(Play.Until(() => Play.Shows("Warm-Up")));
		Play.Row("Warm-Up", -2);
		Play.Do("click More");
		Play.Do("click Share");
		// The friend alone: My Friends expanded, its header cleared, the friend's row chosen.
		Play.Do("click Expand");
		Play.Row("Bo", -1);
		Play.Row("Bo", 1);
		Play.Do("click Share");
		Assert.True(Play.Until(() => ScreenControls.Current().Any(c => c.Kind == "label" && c.Text == "Friends")));
		Assert.Matches("\"title\":\"Warm-Up\"[^{}]*\"inviteStatus\":\"PENDING\"", Play.Post("challenge/get", ("deviceId", friend)));
		// The sharer's own list keeps its missions: the share is not an invite of hers.
		Play.Do("click OK");
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MissionMenu);
		Assert.True(Play.Until(() => Play.Shows("Pending (2)")));
		Assert.Single(ScreenControls.Current(), c => c.Text == "Warm-Up");
	}

	static FriendInfoData Friends()
	{
		return MenuManager.Instance.profiles.currentProfile.friendInfo;
	}

	// A new account (the team screen's Create Account), then Missions on the main menu.
	static long SignUpAndOpenMissions()
	{
		Play.SignUp("Ann");
		// The list opens on the click's release and finds the mission pictures' cache.
		Play.LogsNoFault(() =>
		{
			Play.Do("click Missions");
			Assert.True(Play.Until(() => Play.Shows("Warm-Up")));
		});
		return MenuManager.Instance.LoginAccountId;
	}
}
