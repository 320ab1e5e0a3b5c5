using System.Collections.Generic;
using P31.Widgets;
using UnityEngine;
using Valtelor;

/// <summary>
/// A tutorial: pages shown by TutorialDialog until the player has seen it.
/// </summary>
public class Tutorial
{
	public int tutorialId;
	public string name = string.Empty;
	public TicketObjectType ObjectType;
	public List<Page> pages = new List<Page>();
}

/// <summary>
/// The tutorials of the app (MenuManager.tutorials), found by name.
/// </summary>
public class Tutorials
{
	public List<Tutorial> tutorials = new List<Tutorial>();

	public Tutorial GetTutorial(string name)
	{
		return tutorials.Find(t => t.name == name);
	}
}

/// <summary>
/// Whether each tutorial still shows, kept in PlayerPrefs "Tutorial_&lt;id&gt;" (shown until disabled).
/// </summary>
public static class TutorialContainer
{
	public static bool IsTutorialEnabled(int tutorialId)
	{
		return PlayerPrefs.GetInt("Tutorial_" + tutorialId, 1) == 1;
	}

	public static void EnableTutorial(int tutorialId)
	{
		PlayerPrefs.SetInt("Tutorial_" + tutorialId, 1);
	}

	public static void DisableTutorial(int tutorialId)
	{
		PlayerPrefs.SetInt("Tutorial_" + tutorialId, 0);
	}
}
