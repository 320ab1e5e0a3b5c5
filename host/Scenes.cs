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
	}

	// The single-player scenes (AICoinToss, AIGamePlay) and the multiplayer ones (MPCoinToss, MPGamePlay).
	static partial void RegisterGameScenes();
	static partial void RegisterMultiplayerScenes();

	// The custom menus of play, added to the menu scene beside the other menus.
	static partial void AddPlayMenus();
	static partial void AddMultiplayerMenus();

	// The menu scene (the settings' MainMenuScene): the dialogs and every menu; the managers come from the entry scene.
	static void MainMenu()
	{
		AddDialogs();
		AddMenus();
		AddPlayMenus();
		AddMultiplayerMenus();
	}
}
