// Stand-in for the menu scene's settings, shop, leaderboard, badge, locker, tutorial and ad objects: the values an editor would set on them.
using P31.Widgets;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses.Common;

public static partial class Scenes
{
	static partial void AddSettingsMenus()
	{
		GameObject.Find("LeaderboardMenu").GetComponent<LeaderboardMenu>().tutorialToShow = "Leaderboard";
		ShopMenu shopMenu = GameObject.Find("ShopMenu").GetComponent<ShopMenu>();
		shopMenu.ticketsToggled = true;
		shopMenu.packsToggled = true;

		// The image caches these screens draw from; the themes' icons come with the app.
		foreach (string name in new[] { "Photos", "Videos", "Badges", "PurchaseItems", "TutorialImages", "MissionImages", "MissionLargeImages", "ProfileImages", "PackImages" })
			NamedCache(name);
		ImageCache themeIcons = NamedCache(ThemeManager.Instance.ImageResourceLocation);
		foreach (string theme in new[] { "Default", "Night", "Snow" })
		{
			if (themeIcons.DefinedAssets.Exists(a => a.imageURL == theme + "_icon"))
				continue;
			ImageAsset icon = new ImageAsset(theme + "_icon") { predefined = true, assetStatus = AssetStatus.COMPLETE };
			icon.actualImage = Resources.Load(theme + "_icon") as Texture2D;
			themeIcons.DefinedAssets.Add(icon);
		}

		// One holder of the achievements for the badge grid and the locker.
		AchievementMapper map = new GameObject("AchievementMapper").AddComponent<AchievementMapper>();
		BadgesMenu badges = GameObject.Find("BadgesMenu").GetComponent<BadgesMenu>();
		badges.achievementMap = map;
		badges.defaultDisplayImage = Resources.Load("Locked") as Texture2D;
		DigitalLockerMenu locker = GameObject.Find("DigitalLockerMenu").GetComponent<DigitalLockerMenu>();
		locker.achievementMap = map;
		locker.defaultDisplayImage = Resources.Load("Locked") as Texture2D;

		// The coin dialog makes its own scroll list; the serializer fills the list's rects.
		ScrollViewer coins = GameObject.Find("TicketsDialog").GetComponent<TicketsDialog>().viewer;
		coins.scrollARRect = coins.scrollARRect ?? new ARRect();
		coins.scrollViewARRect = coins.scrollViewARRect ?? new ARRect();
		GameObject themes = GameObject.Find("DefaultThemeSelectorDialog");
		DefaultThemeSelectorDialog themeDialog = themes.GetComponent<DefaultThemeSelectorDialog>();
		themeDialog.defaultTheme.themeName = "Default";
		themeDialog.defaultTheme.description = "Default";
		themeDialog.cancelText = "Cancel";
		// The theme dialog's "GetItem" is answered beside it: the confirm and the balance check call back SendTicketRequest.
		themes.AddComponent<TicketExtension>();

		// The tutorial dialog's pages, and its ad banner (the game's own ads come as click_full).
		GameObject tutorials = GameObject.Find("TutorialDialog");
		TutorialDialog tutorial = tutorials.GetComponent<TutorialDialog>();
		tutorial.buttonText = "Got it";
		tutorial.prevText = "Previous";
		tutorial.nextText = "Next";
		tutorial.adCycler = tutorials.AddComponent<AdCycler>();
		tutorial.adCycler.adType = AdLayoutType.click_full;
		tutorial.adCycler.cycleAtStartup = true;
		tutorials.AddComponent<AdSpot>();
		if (MenuManager.Instance.tutorials.tutorials.Count == 0)
		{
			MenuManager.Instance.tutorials.tutorials.Add(TutorialPages(1, "Leaderboard", "Leaderboards", "See how your points rank against every player.", "Local shows you and your friends."));
		}

		// The ad networks, kept across scenes; they load no ad here.
		if (ChartBoostService.Instance == null)
			new GameObject("ChartBoostService").AddComponent<ChartBoostService>();
		if (InMobiService.Instance == null)
			new GameObject("InMobiService").AddComponent<InMobiService>();
		if (iAdService.Instance == null)
			new GameObject("iAdService").AddComponent<iAdService>();
	}

	static ImageCache NamedCache(string name)
	{
		ImageCache cache = MenuManager.Instance.caches.caches.Find(c => c.cacheName == name);
		if (cache == null)
		{
			cache = new ImageCache { cacheName = name, defaultImage = Resources.Load(name) as Texture2D };
			MenuManager.Instance.caches.caches.Add(cache);
		}
		return cache;
	}

	// A tutorial of text pages, one page per text.
	static Tutorial TutorialPages(int id, string name, string title, params string[] pages)
	{
		Tutorial tutorial = new Tutorial { tutorialId = id, name = name };
		foreach (string text in pages)
		{
			Page page = new Page { title = title };
			page.messages.Add(new PageItem { Text = text, imagePosition = PageItem.ImageLocation.TEXT_ONLY });
			tutorial.pages.Add(page);
		}
		return tutorial;
	}
}

/// <summary>
/// The ad spot beside an ad cycler (part of the slot's prefab): draws the game's own ad that the cycler renders, labelled
/// "Ad" on the console; a click is the ad's click.
/// </summary>
public class AdSpot : MonoBehaviour
{
	void RenderWrapper(MessageParams message)
	{
		AdWrapper ad = message.GetParameter<AdWrapper>("ObjectToRender");
		if (ad.adImage != null && GUI.Button(message.GetParameter<Rect>("Rect"), new GUIContent("Ad", ad.adImage.actualImage)))
			ad.adClicked();
	}
}
