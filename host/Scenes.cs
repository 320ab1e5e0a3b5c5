// Stand-in for the engine's scene files: each scene name the code loads gets a builder that creates its objects in code.
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		EngineLoop.RegisterScene("EntryScene", AddStartup);
		EngineLoop.RegisterScene("MainMenu", MainMenu);
		RegisterGameScenes();
		RegisterMultiplayerScenes();
		RegisterChallengeScenes();
		RegisterLevelScenes();
	}

	// The single-player scenes (AICoinToss, AIGamePlay), the multiplayer ones (MPCoinToss, MPGamePlay), the challenge
	// (ChallengeGamePlay) and the level play scene (the settings' GameScene).
	static partial void RegisterGameScenes();
	static partial void RegisterMultiplayerScenes();
	static partial void RegisterChallengeScenes();
	static partial void RegisterLevelScenes();

	// The custom menus and the editor-set parts of the menus, added to the menu scene beside the other menus.
	static partial void AddPlayMenus();
	static partial void AddMultiplayerMenus();
	static partial void AddMissionMenus();
	static partial void AddLevelMenus();
	static partial void AddSettingsMenus();

	// The menu scene (the settings' MainMenuScene): the dialogs and every menu; the managers come from the entry scene.
	static void MainMenu()
	{
		AddDialogs();
		AddMenus();
		AddPlayMenus();
		AddMultiplayerMenus();
		AddMissionMenus();
		AddLevelMenus();
		AddSettingsMenus();
	}
}
