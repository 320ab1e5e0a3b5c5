/*
 * On Awake, loads every listed Resources path into FontManager, skipping paths already loaded.
 */
using UnityEngine;

public class FontLoader : MonoBehaviour {

	public string[] FontsToLoad;

	void Awake()
	{
		foreach(string fontPath in FontsToLoad)
		{
			if (!FontManager.Instance.IsDirectoryLoaded(fontPath))
				FontManager.Instance.LoadFonts (fontPath);
		}
	}
}
