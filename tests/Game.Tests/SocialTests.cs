using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The social jobs with two accounts, each on its own device (prefs, data, device id) as two copies of the program.
[Collection("Engine")]
public class SocialTests : IDisposable
{
	static readonly string[] Settings = { "GAME_PREFS", "GAME_DEVICE_ID" };
	readonly Dictionary<string, string> saved = new Dictionary<string, string>();
	readonly string run = Guid.NewGuid().ToString("N").Substring(0, 6);
	readonly string ann, bob;

	public SocialTests()
	{
		foreach (string s in Settings)
			saved[s] = Environment.GetEnvironmentVariable(s);
		ann = "Ann" + run;
		bob = "Bob" + run;
	}

	public void Dispose()
	{
		foreach (string s in Settings)
			Environment.SetEnvironmentVariable(s, saved[s]);
	}

	// Starts the program as this account; the first time, signs it up on a new device.
	void As(string name, bool signUp = false)
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId, name);
		Environment.SetEnvironmentVariable("GAME_PREFS", Path.Combine(dir, "prefs.json"));
		Environment.SetEnvironmentVariable("GAME_DEVICE_ID", "device-" + name);
		if (signUp)
			Play.SignUp(name);
		else
			Play.Start();
		Play.Do("wait 3");
		Until(() => Play.Shows("Settings") && Play.Shows("Sync"));
	}

	// Waits for the screen to show it; the screen in the failure message.
	static void Until(Func<bool> condition)
	{
		Assert.True(Play.Until(condition), string.Join(" | ", ScreenControls.Current().ConvertAll(c => c.Kind + " " + c.Text)));
	}

	static int Index(string text)
	{
		return ScreenControls.Current().FindIndex(c => c.Text == text);
	}

	static bool Has(string text)
	{
		return Index(text) >= 0;
	}

	// The rows and texture buttons have no text: the one that follows the given text.
	static void ClickAfter(string text, int offset = 1)
	{
		Assert.True(Has(text), text);
		Play.Do("click " + (Index(text) + offset));
	}

	// Profile -> a row (they follow "Badges": 1 Friends, 2 Groups, 3 Levels, 4 Badges).
	static void MyList(int row)
	{
		Play.Do("click Profile");
		Until(() => Has("Badges"));
		ClickAfter("Badges", row);
	}

	// Profile -> Friends -> that friend's profile.
	static void FriendProfile(string name)
	{
		MyList(1);
		Until(() => Has(name));
		ClickAfter(name);
	}

	// Community -> search for the name -> Add.
	void RequestFriend(string name)
	{
		Play.Do("click Community");
		Play.Do("type " + ScreenControls.Current().FindIndex(c => c.Kind == "textfield") + " " + name);
		ClickAfter(name);
		Until(() => Has("Add"));
		Play.Do("click Add");
		Until(() => Has("Pending"));
	}

	// As the asked one: Profile -> Friends -> the pending row -> Answer Request -> Accept or Reject.
	void Answer(string from, string choice, string after)
	{
		MyList(1);
		Until(() => Has("Pending (1)") && Has(from));
		ClickAfter(from);
		Until(() => Has("Answer Request"));
		Play.Do("click Answer Request");
		Play.Do("click " + choice);
		Until(() => Has(after));
	}

	void Befriend()
	{
		As(ann, true);
		As(bob, true);
		As(ann);
		RequestFriend(bob);
		As(bob);
		Answer(ann, "Accept", "Remove Friend");
		As(ann);
	}

	// Player search (an empty search is invalid), a friend request (the toggle while pending; accept), another player's profile, the friend lists on both sides and their search.
	[Fact]
	public void SearchRequestAcceptAndFriendLists()
	{
		As(ann, true);
		As(bob, true);
		As(ann);
		Play.Do("click Community");
		int search = ScreenControls.Current().FindIndex(c => c.Kind == "textfield");
		Play.Do("type " + search);
		Play.Do("click " + (search + 1));
		Until(() => Has("Invalid Search"));
		Play.Do("click OK");
		Play.Do("click Back");
		RequestFriend(bob);
		Play.Do("click ScrollViewItem");
		Until(() => Has("Request Pending"));
		Play.Do("click Request Pending");
		Until(() => Has("Waiting For User To Respond"));

		As(bob);
		Answer(ann, "Accept", "Remove Friend");
		Play.Do("click Back");
		Play.Do("click Back");
		ClickAfter("Badges", 1);
		Until(() => Has("Friends (1)") && Has(ann) && Has("Pending (0)"));

		As(ann);
		MyList(1);
		Until(() => Has("Friends (1)") && Has(bob));
		Play.Do("type " + ScreenControls.Current().FindIndex(c => c.Kind == "textfield") + " zz");
		Assert.False(Has(bob));
	}

	// A rejected friend request, then a request from the profile's friend toggle the other way.
	[Fact]
	public void RejectRequest()
	{
		As(ann, true);
		As(bob, true);
		As(ann);
		RequestFriend(bob);
		As(bob);
		Answer(ann, "Reject", "Friend Request");
		Play.Do("click Friend Request");
		Until(() => Has("Request Pending"));
		Play.Do("click Back");
		Play.Do("click Back");
		ClickAfter("Badges", 1);
		Until(() => Has("Pending (1)") && Has("Friends (0)"));
	}

	// Follow, block (it asks to remove the friend, then to unfollow; unblock), flag and unflag, then remove the friend.
	[Fact]
	public void FollowBlockFlagAndRemoveFriend()
	{
		Befriend();
		FriendProfile(bob);
		Until(() => Has("Follow"));
		Play.Do("click Follow");
		Until(() => Has("Unfollow"));
		Play.Do("click More");
		Play.Do("click Block");
		Until(() => Has("Remove Friend") && Has("Yes"));
		Play.Do("click No");
		Until(() => Has("Unfollow User") && Has("Yes"));
		Play.Do("click No");
		Play.Do("click More");
		Assert.True(Has("Unblock"));
		Play.Do("click Unblock");
		Until(() => Has("Unblock User done."));
		Play.Do("click Unfollow");
		Until(() => Has("Follow"));
		Play.Do("click More");
		Play.Do("click Flag User");
		Until(() => Has("Flag User done."));
		Play.Do("click More");
		Play.Do("click Remove Flag");
		Until(() => Has("Remove Flag done."));
		Play.Do("click More");
		Assert.True(Has("Block") && Has("Flag User"));
		Play.Do("click CancelXButton");
		Play.Do("click Remove Friend");
		Until(() => Has("Friend Request"));

		// Bob blocks Ann: her request is refused once, and the toggle set back sends no second one.
		Play.Post("block/account", ("accountId", MenuManager.Instance.userProfileId), ("accountIdBeingBlocked", MenuManager.Instance.LoginAccountId.ToString()));
		int failed = Play.Sent("Request_Friend_Failed");
		Play.Do("click Friend Request");
		Play.Do("wait 3");
		Assert.Equal(failed + 1, Play.Sent("Request_Friend_Failed"));
	}

	// Create a group (an empty name is refused), the group and its member, my profile (counts and the public level), a level published
	// to the friend alone, then the groups list of a player with groups and no friends.
	[Fact]
	public void CreateGroupAndMyProfile()
	{
		Befriend();
		Publish("Cup" + run);
		MyList(2);
		Until(() => Has("Add"));
		Play.Do("click Add");
		Until(() => Has("Create Group"));
		Play.Do("click Save");
		Until(() => Has("Please enter a name for the group."));
		Play.Do("click OK");
		Play.Do("type " + ScreenControls.Current().FindIndex(c => c.Kind == "textfield") + " Pals");
		Play.Do("click " + (ScreenControls.Current().FindIndex(c => c.Kind == "textfield") + 1));
		Until(() => Has("Friend Selector") && Has(bob));
		ClickAfter(bob);
		Play.Do("click Select");
		Until(() => Has("Create Group") && Has(bob));
		Play.Do("click Save");
		Until(() => Has("Pals") && Has("1 members"));
		ClickAfter("1 members");
		Until(() => Has("Pals") && Has(bob) && !Has("Add"));
		Play.Do("click Back");
		Play.Do("click Back");
		Until(() => Has("Friends (1)") && Has("Groups (1)") && Play.Shows("Cup" + run));

		// A saved level published to the friend alone (My Friends expanded, the friend's row) reaches the friend's Missions and the owner's profile.
		As(ann);
		Play.Do("click " + ScreenControls.Current().FindLastIndex(c => c.Text == "Digital Locker"));
		Until(() => Play.Shows("Practice 1"));
		Play.Row("Practice 1", 3);
		Until(() => Play.Shows("Level: Practice 1"));
		Play.Do("click Publish");
		Until(() => Play.Shows("User Audience"));
		Play.Do("click " + (Index("My Friends") + 1));
		ClickAfter(bob);
		Play.Do("click Publish");
		Until(() => Play.Shows("Description"));
		Play.Do("type 4 For my friend");
		Play.Do("click 7");
		Until(() => Play.Shows("Congratulations"));
		As(bob);
		Play.Do("click Missions");
		Until(() => Play.Shows("Practice 1") && Play.Shows("Pending (3)"));
		// The friend also finds it on the owner's profile.
		As(bob);
		FriendProfile(ann);
		Until(() => Has("Remove Friend") && Play.Shows("Practice 1"));

		// Groups and no friends: the groups list still shows the group.
		As(ann);
		FriendProfile(bob);
		Until(() => Has("Remove Friend"));
		Play.Do("click Remove Friend");
		Until(() => Has("Friend Request"));
		Play.Do("click Back");
		Play.Do("click Back");
		ClickAfter("Badges", 2);
		Until(() => Has("Pals") && Has("1 members"));
	}

	// A public level of the logged-in account, sent the way the publish path sends it (app/post).
	static void Publish(string name)
	{
		string data = "{\"levels\":[{\"missionId\":0,\"gameId\":0,\"packId\":-2,\"action\":\"SAVE\",\"level\":{\"gameLevelId\":0,\"name\":\"" + name
			+ "\",\"userPermissionsList\":{\"publicPermissions\":{\"read\":true}}}}]}";
		Assert.Contains("\"valid\":true", Play.Post("app/post", ("accountId", MenuManager.Instance.LoginAccountId.ToString()), ("data", data)));
	}
}
