// Stand-in for the engine's scene files: each scene name the code loads gets a builder that creates its objects in code.
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		EngineLoop.RegisterScene("EntryScene", EntryScene);
	}

	static void EntryScene()
	{
	}
}
