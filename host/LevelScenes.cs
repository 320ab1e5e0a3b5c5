// Stand-in for the level play scene file (the settings' GameScene) and the editor-set parts of the level menus and dialogs of the menu scene.
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterLevelScenes()
	{
		EngineLoop.RegisterScene(ApplicationSettings.Instance.GameScene, LevelScene);
	}

	/// <summary>
	/// The audience menu (no navigation member names it; Back returns to the play scene it was
	/// opened from), the pack menu's purchase part, the saved levels' row icons, the winner
	/// dialog's button art, the publish dialog's audience texts.
	/// </summary>
	static partial void AddLevelMenus()
	{
		UserAudienceMenu audience = (UserAudienceMenu)Add(Inactive("UserAudienceMenu"), typeof(UserAudienceMenu), false);
		audience.SceneOnGoBack = ApplicationSettings.Instance.GameScene;
		audience.selectedTexture.name = "Selected";
		audience.unselectedTexture.name = "Not selected";
		Fill(GameObject.Find("DPSelectPackMenu").AddComponent<PackExtension>());
		SelectUserLevelMenu saved = (SelectUserLevelMenu)Object.FindObjectOfType(typeof(SelectUserLevelMenu));
		saved.viewer.scrollARRect = new ARRect();
		saved.editTexture.name = "Edit";
		saved.deleteTexture.name = "Delete";
		WinnerArt();
		// The publish alert's text for each audience (index bits: 1 everyone, 2 friends, 4 groups).
		PublishDialog publish = (PublishDialog)Object.FindObjectOfType(typeof(PublishDialog));
		foreach (string audienceText in new[] { "Private", "Everyone", "Friends", "EveryoneFriends", "Groups", "EveryoneGroups", "FriendsGroups", "All" })
			publish.audienceResponses.Add("Dialog.Publish.Response." + audienceText);
	}

	/// <summary>
	/// The level play scene: the dialogs and the level's play panel. The play code (levels, editor)
	/// is not in src; the panel only ends the level, which opens the winner dialog.
	/// </summary>
	static void LevelScene()
	{
		AddDialogs();
		WinnerArt();
		// The interstitial's ad slot, filled as the scene starts.
		GameObject interstitial = GameObject.Find("InterstitialAdDialog");
		Valtelor.AdCycler ads = interstitial.GetComponent<InterstitialAdDialog>().adCycler = interstitial.AddComponent<Valtelor.AdCycler>();
		ads.cycleAtStartup = true;
		interstitial.AddComponent<AdSpot>();
		GameObject go = Inactive("LevelPlay");
		go.AddComponent<InterstitialNotifier>();
		go.AddComponent<LevelPlay>();
		go.SetActive(true);
	}

	// The winner dialog's buttons are pictures: each is named after what it does, and labelled.
	static void WinnerArt()
	{
		WinnerDialog winner = (WinnerDialog)Object.FindObjectOfType(typeof(WinnerDialog));
		winner.nextButtonTexture.name = "Next";
		winner.playAgainButtonTexture.name = "Play Again";
		winner.mainMenuButtonTexture.name = "Main Menu";
		winner.commentRateButtonTexture.name = "Comment/Rate";
		winner.fBButtonTexture.name = "Share";
		winner.instantReplayButtonTexture.name = "Instant Replay";
		winner.favoriteButtonTexture.name = "Favorited";
		winner.notfavoriteButtonTexture.name = "Favorite";
		winner.rewardsButtonTexture.name = "Rewards";
	}
}

/// <summary>
/// What the level play scene shows in place of its play code: the level's name, Finish (the level
/// is over: the winner dialog, whose Play Again and Next load this scene again) and, for a level
/// of one's own (editor mode), Publish (the audience menu).
/// </summary>
public class LevelPlay : MonoBehaviour
{
	void OnGUI()
	{
		if (DialogManager.Instance.GetDialog<WinnerDialog>().isActive())
			return;
		DefaultGameLevel level = MenuManager.Instance.ActiveLevel;
		GUI.Label(new Rect(20, 20, 600, 30), "Level: " + (level == null ? string.Empty : level.LevelName));
		if (GUI.Button(new Rect(20, 60, 200, 40), "Finish"))
			DialogManager.Instance.ShowWinnerDialog(false, null, Replay, Replay, null, null);
		if (MenuManager.Instance.GetVariable<bool>("editorMode") && GUI.Button(new Rect(240, 60, 200, 40), "Publish"))
			MenuManager.Navigation.NavigateTo(new MenuIdentifier("UserAudienceMenu") { sceneName = ApplicationSettings.Instance.MainMenuScene });
	}

	static void Replay()
	{
		DialogManager.Instance.ShowLoadLevel(MenuManager.Instance.ActiveLevel.LevelName);
	}
}
