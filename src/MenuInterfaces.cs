using System.Collections.Generic;

/// <summary>
/// A menu told by MenuNavigation when it is shown and hidden.
/// </summary>
public interface IMenuVisibilty
{
	void OnShow();
	void OnHide();
}

/// <summary>
/// A menu whose tutorial (by name) MenuNavigation offers each time it is shown.
/// </summary>
public interface IShowsTutorialAtStartup
{
	string TutorialToShow { get; }
	void ShowTutorial();
}

/// <summary>
/// A layout holding layout items of type T.
/// </summary>
public interface ILayoutItemType<T>
{
	List<T> Items { get; }
}

/// <summary>
/// Adds a line to the game's status text.
/// </summary>
public interface IGameStatusUpdater
{
	string GetStatusString();
}

public enum ARAlignment
{
	TOP_LEFT,
	TOP_CENTER,
	TOP_RIGHT,
	MIDDLE_LEFT,
	MIDDLE_CENTER,
	MIDDLE_RIGHT,
	BOTTOM_LEFT,
	BOTTOM_CENTER,
	BOTTOM_RIGHT
}

/// <summary>
/// Which side of a rect keeps the rect's own aspect when the screen's differs from the target;
/// NONE (the default) scales each side with the screen.
/// </summary>
public enum PreserveAR
{
	NONE,
	WIDTH,
	HEIGHT
}
