using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The level jobs from the main menu: a new account's saved levels (the backend stand-in gives it
// "Practice 1" and "Practice 2"), the level play scene, publishing, the preview, rating, packs and Community.
[Collection("Engine")]
public class LevelTests
{
	// Delete a saved level: Cancel keeps the level; OK deletes it on the backend.
	[Fact]
	public void SavedLevelIsDeletedAfterTheConfirm()
	{
		SignUpAndOpenSavedLevels();
		Play.Row("Practice 1", 2);
		Play.Do("click Cancel");
		Assert.True(Play.Shows("Practice 1"));
		Play.Row("Practice 1", 2);
		Play.Do("click OK");
		Assert.True(Play.Until(() => Play.Shows("Congratulations") && !Play.Shows("Practice 1")));
		string saved = Post("app/get", ("filter", "OWNER"), ("packIds", "-1"), ("responseGroups", "MISSION_DEFAULT_LEVELS_SAVED"));
		Assert.DoesNotContain("Practice 1", saved);
		Assert.Contains("Practice 2", saved);
	}

	// Saved levels, publish, then preview, rate, comment, flag and share: a saved level is played (editor mode), then published to everyone
	// (an empty name is refused with the NeedText alert); from the profile: favourite, flag (dialog)
	// and unflag, comments, share, play; the winner dialog's rate with nothing chosen sends nothing,
	// then a like and a comment that the preview shows afterwards.
	[Fact]
	public void PreviewRatePlayAndComment()
	{
		SignUpAndOpenSavedLevels();
		Play.Row("Practice 2", 3);
		Assert.True(Play.Until(() => Play.Shows("Level: Practice 2")));
		Assert.Equal(ApplicationSettings.Instance.GameScene, Application.loadedLevelName);
		Publish("Top Corner", "Aim for the top corner");
		Assert.True(Play.Until(() => Play.Shows("Select User Level") && Play.Shows("Top Corner")));
		Assert.Contains("\"publicPermissions\":{\"read\":true}", Post("app/get", ("filter", "OWNER"), ("packIds", "-2"), ("responseGroups", "MISSION_DEFAULT_LEVELS_COMMUNITY")));
		Play.Do("click Back");
		// The profile and the preview find the image caches they read, and their lists see whole taps.
		Play.LogsNoFault(OpenPreview);
		Play.Do("click Favorite");
		Assert.True(Play.Until(() => Play.Shows("Unfavorite")));
		Play.Do("click Flag");
		Play.Do("type 2 Too easy");
		Play.Do("click Submit");
		Assert.True(Play.Until(() => Play.Shows("Flag Level done.") && Play.Shows("Unflag")));
		Assert.True(Play.Until(() => !Play.Shows("Flag Level done.")));
		Assert.True(Play.Until(() => Level().Contains("\"hasLiked\":true") && Level().Contains("\"hasFlagged\":true")));
		Play.Do("click Unflag");
		Assert.True(Play.Until(() => Level().Contains("\"hasFlagged\":false")));
		Play.Do("click 0 Comments");
		Assert.True(Play.Until(() => Play.Shows("Nothing here yet.")));
		Play.Do("click Back");
		Assert.Contains("FacebookShare: level " + MenuManager.Instance.LevelId + " \"Top Corner\" by Lev", Play.Printed(() => Play.Do("click Share")));
		Play.Do("click Play");
		Assert.True(Play.Until(() => Play.Shows("Level: Top Corner")));
		Assert.False(Play.Shows("Publish"));
		Play.Do("click Finish");
		Play.Do("click Comment/Rate");
		Play.Do("click OK");
		Assert.False(Play.Shows("Thanks for rating!"));
		Play.Do("click Comment/Rate");
		Play.Do("click 0 Dislikes");
		Play.Do("type \"\" Great level");
		Play.Do("click OK");
		Assert.True(Play.Until(() => Play.Shows("Thanks for rating!")));
		Assert.True(Play.Until(() => Level().Contains("\"dislikesCount\":1") && Level().Contains("Great level")));
		Play.Do("click Main Menu");
		Assert.True(Play.Until(() => Play.Shows("Profile")));
		OpenPreview();
		Play.Do("click 1 Comment");
		Assert.True(Play.Until(() => Play.Shows("Lev: Great level")));
	}

	// The winner dialog (with its Facebook share and the interstitial ad): the winner dialog of a saved level: Share, Favorite sends a like,
	// Play Again plays the level again, Main Menu leads to the main menu. (Next and Rewards need a
	// mission game.)
	[Fact]
	public void WinnerDialogButtons()
	{
		SignUpAndOpenSavedLevels();
		Play.Row("Practice 1", 3);
		Assert.True(Play.Until(() => Play.Shows("Level: Practice 1")));
		Play.Do("click Finish");
		AdShowsAndClosesOnClick();
		Assert.True(Play.Shows("Winner") && !Play.Shows("Next") && !Play.Shows("Rewards"));
		Assert.Contains("FacebookShare: level " + MenuManager.Instance.LevelId + " \"Practice 1\"", Play.Printed(() => Play.Do("click Share")));
		Play.Do("click Favorite");
		Assert.True(Play.Until(() => Play.Shows("Favorited")));
		Play.Do("click Play Again");
		Assert.True(Play.Until(() => Play.Shows("Level: Practice 1") && !Play.Shows("Winner")));
		Assert.True(Play.Until(() => Post("app/get", ("filter", "OWNER"), ("packIds", "-1"), ("responseGroups", "MISSION_DEFAULT_LEVELS_SAVED")).Contains("\"likesCount\":1")));
		Play.Do("click Finish");
		AdShowsAndClosesOnClick();
		Play.Do("click Main Menu");
		Assert.True(Play.Until(() => Play.Shows("Profile") && Play.Shows("Sync")));
	}

	// Ads: the interstitial shows one of the backend's ads each time; its click closes it.
	static void AdShowsAndClosesOnClick()
	{
		Assert.True(Play.Until(() => ScreenControls.Current().Exists(c => c.Text == "Ad")));
		Play.Do("click Ad");
		Assert.False(DialogManager.Instance.GetDialog<InterstitialAdDialog>().isActive());
	}

	// Community levels: Community lists other players' levels published for everyone, not their private ones; a
	// search narrows the list, one that matches nothing shows the zero state; a row opens the preview.
	[Fact]
	public void CommunityListsAndSearchesPublicLevels()
	{
		string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
		long other = Play.NewAccount(tag + "@example.com", "Cleo");
		foreach ((string name, string pack, string read) in new[] { ("Volley " + tag, "-2", "true"), ("Header " + tag, "-2", "true"), ("Secret " + tag, "-1", "false") })
			Play.Post("app/post", ("accountId", other.ToString()), ("data", "{\"levels\":[{\"packId\":" + pack + ",\"action\":\"SAVE\",\"level\":{\"name\":\"" + name
				+ "\",\"userPermissionsList\":{\"publicPermissions\":{\"read\":" + read + "}}}}]}"));
		Play.SignUp("Lev");
		Play.Do("click CommunityMenuButton");
		Assert.True(Play.Until(() => Play.Shows("Volley " + tag + " by Cleo") && Play.Shows("Header " + tag)));
		Assert.False(Play.Shows("Secret " + tag));
		int search = ScreenControls.Current().FindIndex(c => c.Kind == "textfield");
		Play.Do("type " + search + " zzz" + tag);
		Play.Do("click " + (search + 1));
		Assert.True(Play.Until(() => Play.Shows("No levels found.")));
		Play.Do("type " + search + " Volley " + tag);
		Play.Do("click " + (search + 1));
		Assert.True(Play.Until(() => Play.Shows("Volley " + tag)));
		Assert.False(Play.Shows("Header " + tag));
		Play.Do("click ScrollViewItem");
		Assert.True(Play.Until(() => Play.Shows("Level Preview") && Play.Shows("Volley " + tag + ": Cleo")));
	}

	// Level packs: the pack menu (as the winner dialog opens it): a free pack is open, Pro is bought with
	// 5 of the 20 tickets, Champion (50) is refused and the tickets dialog is offered.
	[Fact]
	public void PackIsUnlockedWithCoinsOrRefused()
	{
		Play.SignUp("Lev");
		Play.Do("click Sync");
		Assert.True(Play.Until(() => MenuManager.Instance.profiles.currentProfile.packs.Count >= 4));
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.PackMenu);
		Assert.True(Play.Until(() => After("Pro") == "5 Tickets"));
		Play.Row("Pro", 2);
		Assert.True(Play.Shows("Get 5 for Tickets tickets?"));
		Play.Do("click OK");
		Assert.True(Play.Until(() => MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable == 15 && After("Pro") == "0 of 0 levels completed"));
		Play.Row("Champion", 2);
		Play.Do("click OK");
		Assert.True(Play.Until(() => Play.Shows("You do not have enough Tickets.")));
		Play.Do("click Yes");
		Assert.True(Play.Until(() => DialogManager.Instance.GetDialog<TicketsDialog>().isActive()));
		Assert.Contains("\"ticketsAvailable\":15", Post("consumer/profile/get"));
	}

	static void SignUpAndOpenSavedLevels()
	{
		Play.SignUp("Lev");
		// The saved-levels button is the second one labelled "Digital Locker".
		Play.Do("click " + ScreenControls.Current().FindLastIndex(c => c.Text == "Digital Locker"));
		Assert.True(Play.Until(() => Play.Shows("Practice 1") && Play.Shows("Practice 2")));
	}

	// The text of the control after the label.
	static string After(string label)
	{
		List<ScreenControl> screen = ScreenControls.Current();
		int index = screen.FindIndex(c => c.Kind == "label" && c.Text == label);
		return index >= 0 && index + 1 < screen.Count ? screen[index + 1].Text : null;
	}

	// From the level play scene: Publish, Everyone, the dialog with an empty name, then name and description.
	static void Publish(string name, string description)
	{
		Play.Do("click Publish");
		Assert.True(Play.Until(() => Play.Shows("User Audience")));
		Play.Row("Everyone", 1);
		Play.Do("click Publish");
		Assert.True(Play.Shows("Description"));
		Play.Do("type 2");
		Play.Do("click 7");
		Assert.True(Play.Shows("Please enter a name and a description."));
		Play.Do("click OK");
		Play.Do("type 2 " + name);
		Play.Do("type 4 " + description);
		Play.Do("click 7");
		Assert.True(Play.Until(() => Play.Shows("Congratulations") && Play.Shows("Published for everyone.")));
		Play.Do("click OK");
		Play.Do("click No");
	}

	// From the main menu: Profile, then the level's row.
	static void OpenPreview()
	{
		Assert.True(Play.Until(() => Play.Shows("Profile")));
		Play.Do("click Profile");
		Assert.True(Play.Until(() => Play.Shows("Top Corner by Lev")));
		Play.Do("click ScrollViewItem");
		Assert.True(Play.Until(() => Play.Shows("Level Preview")));
	}

	// The published level as the backend gives it to its owner.
	static string Level()
	{
		return Post("app/get", ("filter", "OWNER"), ("packIds", "-2"), ("responseGroups", "MISSION_DEFAULT_LEVELS_COMMUNITY"));
	}

	// A request to the backend stand-in as the logged-in account.
	static string Post(string path, params (string, string)[] fields)
	{
		return Play.Post(path, fields.Append(("accountId", MenuManager.Instance.LoginAccountId.ToString())).ToArray());
	}
}
