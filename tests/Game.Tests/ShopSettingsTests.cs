using System;
using System.Linq;
using UnityEngine;
using Valtelor;
using Xunit;

// The leaderboard, shop, locker, badges, settings, help and ad jobs from the start, as a new player types them.
[Collection("Engine")]
public class ShopSettingsTests
{
	// A new account made on the team screen, then the main menu with the start coins.
	static string SignUp()
	{
		string name = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
		Play.SignUp(name);
		Assert.True(Play.Until(() => Coins() == 20));
		return name;
	}

	static int Coins()
	{
		return MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable;
	}

	static bool Has(string kind, string text)
	{
		return ScreenControls.Current().Any(c => c.Kind == kind && c.Text == text);
	}

	// Clicks the n-th control of that kind after the label (the list rows' own buttons have no text).
	static void ClickAfter(string label, string kind, int n = 1)
	{
		var screen = ScreenControls.Current();
		int at = screen.FindIndex(c => c.Kind == "label" && c.Text == label);
		Assert.True(at >= 0, label);
		for (int i = at + 1; i < screen.Count; i++)
			if (screen[i].Kind == kind && --n == 0)
			{
				Play.Do("click " + i);
				return;
			}
		Assert.Fail("no " + kind + " after " + label);
	}

	// Leaderboards (by points, Global/Local) and tutorials (the tutorial shows on first visit, and again once re-enabled).
	[Fact]
	public void LeaderboardAndTutorials()
	{
		string name = SignUp();
		ValtelorAPI.CreateScore(APIHandler.Instance.AppSettings.AppKey, MenuManager.Instance.LoginAccountId, 0, 0, 0, 0, 40, 12);
		Play.Frames(10);
		Play.Do("click Leaderboard");
		Assert.True(Play.Until(() => Play.Shows("See how your points rank against every player.")));
		Play.Do("click Got it");
		Assert.True(Play.Until(() => Has("label", name) && Has("label", "40")));
		long[] points = ScreenControls.Current().Where(c => c.Text.StartsWith("Points: ")).Select(c => long.Parse(c.Text.Substring(8))).ToArray();
		Assert.True(points.Length > 0 && points.SequenceEqual(points.OrderByDescending(p => p)));
		Play.Do("click Local");
		Assert.True(Play.Until(() => Has("label", "Local") && ScreenControls.Current().Count(c => c.Text.StartsWith("Points: ")) == 1));
		Assert.True(Has("label", name));

		Play.Do("click NavButton");
		Play.Do("click Settings");
		Play.Do("click Show Tutorials Again");
		Assert.True(Play.Shows("Show all the tutorials again?"));
		Play.Do("click OK");
		Assert.True(Play.Until(() => Play.Shows("The tutorials will show again.")));
		Play.Do("click OK");
		Play.Do("click Back");
		Play.Do("click Leaderboard");
		Assert.True(Play.Until(() => Play.Shows("See how your points rank against every player.")));
		Play.Do("click Next");
		Assert.True(Play.Until(() => Play.Shows("Local shows you and your friends.")));
		Play.Do("click Got it");
		Assert.False(TutorialContainer.IsTutorialEnabled(1));
	}

	// Digital locker and badges (locked, then unlocked by what the account did), coins for money (unpaid), redeeming with coins (enough and too few coins), remove ads (only a completed purchase).
	[Fact]
	public void ShopLockerAndBadges()
	{
		SignUp();
		Play.Do("click Digital Locker");
		Play.Do("click Badges");
		Assert.True(Play.Until(() => Has("choice", "Locked")));
		Assert.False(Has("choice", "Collector"));
		Play.Do("click Locked");
		Assert.True(Play.Until(() => Play.Shows("This is still locked. Keep playing to unlock it.")));
		Play.Do("click OK");
		Play.Do("click Back");

		Play.Do("click Shop");
		Assert.True(Play.Until(() => Play.Shows("Theme - Snow") && Play.Shows("Remove Ads")));
		Play.Do("click 0.99");
		Assert.True(Play.Until(() => Play.Shows("Buy 10 Tickets for 0.99?")));
		Play.Do("click OK");
		Play.Frames(30);
		Assert.Equal(20, Coins());
		Play.Do("click 15 Tickets");
		Play.Do("click OK");
		Assert.True(Play.Until(() => Coins() == 5 && Has("button", "Purchased") && Has("label", "5")));
		Play.Do("click 10 Tickets");
		Play.Do("click OK");
		Assert.True(Play.Until(() => Play.Shows("Not enough tickets")));
		Play.Do("click OK");
		Assert.Equal(5, Coins());

		InAppPurchaseScript store = IAPSingleton.Instance.purchaseScript;
		Assert.Equal(0, PlayerPrefs.GetInt("AdsDisabled", 0));
		store.CompletePurchaseForTest(store.products.Find(p => p.PurchaseCode == "disable_ads"));
		Assert.Equal(1, PlayerPrefs.GetInt("AdsDisabled", 0));
		Assert.False(ValtelorAdService.Instance.AdsAvailableFor(AdLayoutType.click_full));
		PlayerPrefs.DeleteKey("AdsDisabled");
		Play.Do("click Back");

		Play.Do("click Digital Locker");
		Play.Do("click Badges");
		Assert.True(Play.Until(() => Has("choice", "Collector")));
		Play.Do("click Collector");
		Assert.True(Play.Until(() => Has("window", "Badge") && Has("label", "Collector")));
		Play.Do("click Back");
		Play.Do("click Videos");
		Assert.True(Play.Until(() => Has("choice", "Videos")));
		Play.Do("click Videos");
		Assert.True(Play.Until(() => Has("window", "Video") && Has("label", "Cup final")));
		string played = Play.Printed(() => Play.Do("click " + ScreenControls.Current().FindLastIndex(c => c.Kind == "button")));
		Assert.Contains("PlayMovie: ", played);
		Assert.Contains(".mp4", played);
		Play.Do("click Back");
		Play.Do("click Back");

		// The profile's Badges link, as ProfileMenu sends it.
		MenuManager.Navigation.SetForwardParameter("ACCOUNT_ID", MenuManager.Instance.LoginAccountId);
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.BadgesMenu);
		Assert.True(Play.Until(() => Has("window", "Your Badges") && Has("choice", "Collector") && Has("choice", "Locked")));
		// A locked badge tells why.
		Play.Do("click Locked");
		Assert.True(Play.Until(() => Has("label", LocalizationManager.Instance["Dialog.Alert.Default.Title"]) && Has("label", LocalizationManager.Instance["Dialog.Alert.ContentLocked.Message"]) && Has("button", "OK")));
	}

	// Settings: version, push and location rows, volume, theme (download with enough coins, too few offers the coin shop, open), language.
	[Fact]
	public void SettingsVersionVolumeThemeAndLanguage()
	{
		SignUp();
		Play.Do("click Settings");
		Assert.True(Play.Until(() => Has("label", "Version " + MenuManager.Instance.AppSettings.AppVersion + " (" + MenuManager.Instance.AppSettings.revision + ")")));
		// The push and location rows are hidden by the menu itself.
		Assert.False(Play.Shows(LocalizationManager.Instance["Menu.AppSettings.EnableAPNS.Text"]) || Play.Shows(LocalizationManager.Instance["Menu.AppSettings.EnableLocation.Text"]));
		Play.Do("type " + ScreenControls.Current().FindIndex(c => c.Kind == "slider") + " 0.25");
		Assert.Equal(0.25f, MenuManager.Instance.AppSettings.VolumeSFX);
		Assert.Equal(0.25f, AudioListener.volume);

		Play.Do("click Change Theme");
		Assert.True(Play.Until(() => Play.Shows("Theme - Snow")));
		ClickAfter("Theme - Snow", "button");
		Assert.True(Play.Until(() => Play.Shows("Spend 15 Tickets on theme?")));
		Play.Do("click OK");
		Assert.True(Play.Until(() => Coins() == 5));
		ClickAfter("Theme - Night", "button");
		Play.Do("click OK");
		Assert.True(Play.Until(() => Play.Shows("You do not have enough Tickets.")));
		Play.Do("click Yes");
		Assert.True(Play.Until(() => Play.Shows("50 Tickets") && Play.Shows("3.99")));
		Assert.False(Play.Shows("Remove Ads"));
		Play.Do("click CancelXButton");
		Assert.True(Play.Until(() => !Play.Shows("50 Tickets")));
		ClickAfter("Theme - Snow", "button");
		Assert.True(Play.Until(() => Has("label", "Snow") && !Play.Shows("Default Theme Selector")));
		Assert.Equal("Theme - Snow", ThemeManager.Instance.UserDefaultTheme);

		try
		{
			Play.Do("click Change Language");
			Play.Do("click Spanish");
			Assert.True(Play.Until(() => Play.Shows("Cambiar idioma") && Play.Shows("Ajustes")));
			Play.Do("click Cambiar idioma");
			Play.Do("click English");
			Assert.True(Play.Until(() => Play.Shows("Change Language")));
		}
		finally
		{
			LocalizationManager.Instance.ChangeLanguage("English");
		}

		// The volume is kept over a restart.
		Play.Start();
		Assert.True(Play.Until(() => Play.Shows("Sync")));
		Play.Do("click Settings");
		Assert.True(Play.Until(() => Has("slider", "0.25")));
	}

	// Leaderboard (the NGUI twin) and how-to: the screens that only the NGUI game-mode menu's buttons open.
	[Fact]
	public void NguiLeaderboardAndHowTo()
	{
		string name = SignUp();
		Play.Do("click Play");
		Play.Do("click Leaderboard");
		LeaderboardActions actions = (LeaderboardActions)UnityEngine.Object.FindObjectOfType(typeof(LeaderboardActions));
		Assert.True(Play.Until(() => Play.Shows(name) && !actions.message.gameObject.activeSelf));
		Play.Do("click Tournament");
		Assert.Equal(5, actions.tournamentTab.depth);
		Assert.True(Play.Until(() => !actions.message.gameObject.activeSelf && actions.grid.transform.childCount > 0));
		Play.Do("click Back");
		Play.Do("click How To");
		Assert.Contains("PlayMovie: shooting.mp4", Play.Printed(() => Play.Do("click Shooting")));
		Assert.Contains("OpenURL: " + MenuManager.Instance.AppSettings.HostMachine + "/game/fingerfootball/rules.html", Play.Printed(() => Play.Do("click Rules")));
	}
}
