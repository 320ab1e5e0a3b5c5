using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Names a menu: the class name of its component and the scene that holds it (empty: the current
/// scene).
/// </summary>
public class MenuIdentifier
{
	public string menuName;
	public string sceneName;

	public MenuIdentifier()
	{
	}

	public MenuIdentifier(string menuName)
	{
		this.menuName = menuName;
	}
}

public static class AllenexMainMenuItemIdentifers
{
	public const int HOCKEY_HEADS_USER_MENU_ITEM_IDENTIFIER = 16;
}

/// <summary>
/// The menus of the game and the moves between them. Showing a menu enables its component (found
/// by class name among the scene's components) and the layouts on its object, and disables the
/// one shown before; a menu in
/// another scene has that scene loaded first ("LoadMenuScene"/"LoadGameScene" to DialogManager)
/// and is shown once it is loaded. Back entries keep the parameters set with SetBackParameter;
/// the menu shown finds them in MenuManager.tempBackStackObject (after going back) or
/// tempForwardStackObject (after going forward) when it is enabled.
/// </summary>
public class MenuNavigation
{
	public MenuIdentifier MainMenu, LogInMenu, SignUpMenu, ProfileMenu, EditProfileMenu, UserProfileMenu, AppSettingsMenu,
		LeaderboardMenu, ShopMenu, MissionMenu, MissionPreviewMenu, ShareMissionMenu, MySavedLevels, MyLevelObjects, Game,
		PackMenu, LevelMenu, LevelPreview, CommentsMenu, CommunityMenu, CommunityUserMenu, DigitalLockerMenu,
		ContentPreviewMenu, BadgesMenu, FriendsListMenu, FriendSelectorMenu, GroupsListMenu, GroupDetailMenu, CreateGroupMenu;
	public MenuIdentifier[] CustomMenus = new MenuIdentifier[AllenexMainMenuItemIdentifers.HOCKEY_HEADS_USER_MENU_ITEM_IDENTIFIER + 1];

	private readonly List<MenuIdentifier> all = new List<MenuIdentifier>();
	private readonly Dictionary<string, MonoBehaviour> found = new Dictionary<string, MonoBehaviour>();
	private readonly BackStack backStack = new BackStack();
	private BackStackObject backParameters, forwardParameters;
	private MenuIdentifier current, pending;

	public MenuNavigation()
	{
		MainMenu = Add("FFMainMenu"); LogInMenu = Add("LogInMenu"); SignUpMenu = Add("SignUpMenu");
		ProfileMenu = Add("ProfileMenu"); EditProfileMenu = Add("EditProfileMenu"); UserProfileMenu = Add("UserProfileMenu");
		AppSettingsMenu = Add("AppSettingsMenu"); LeaderboardMenu = Add("LeaderboardMenu"); ShopMenu = Add("ShopMenu");
		MissionMenu = Add("MissionViewExtension"); MissionPreviewMenu = Add("MissionPreviewMenu");
		ShareMissionMenu = Add("ShareMissionMenu"); MySavedLevels = Add("SelectUserLevelMenu");
		MyLevelObjects = Add("MyLevelObjects"); Game = Add("Game"); PackMenu = Add("DPSelectPackMenu");
		LevelMenu = Add("LevelMenu"); LevelPreview = Add("LevelPreviewMenu"); CommentsMenu = Add("CommentsMenu");
		CommunityMenu = Add("CommunityMenu"); CommunityUserMenu = Add("CommunityUserMenu");
		DigitalLockerMenu = Add("DigitalLockerMenu"); ContentPreviewMenu = Add("ContentPreviewMenu");
		BadgesMenu = Add("BadgesMenu"); FriendsListMenu = Add("FriendsListMenu"); FriendSelectorMenu = Add("FriendSelectorMenu");
		GroupsListMenu = Add("GroupsListMenu"); GroupDetailMenu = Add("GroupDetailMenu"); CreateGroupMenu = Add("CreateGroupMenu");
		for (int i = 0; i < CustomMenus.Length; i++)
			CustomMenus[i] = Add(null);
		CustomMenus[0].menuName = "GameModeActions";
		CustomMenus[1].menuName = "EditProfileActions";
	}

	private MenuIdentifier Add(string menuName)
	{
		MenuIdentifier menu = new MenuIdentifier(menuName);
		all.Add(menu);
		return menu;
	}

	/// <summary>
	/// Gives every menu without a scene the menu scene, and Game the game scene (what an editor
	/// would have set).
	/// </summary>
	public void SetDefaultScenes(string menuScene, string gameScene)
	{
		foreach (MenuIdentifier menu in all)
			if (string.IsNullOrEmpty(menu.sceneName))
				menu.sceneName = menu == Game ? gameScene : menuScene;
	}

	/// <summary>
	/// addToBackStack keeps the menu shown now (with its back parameters) to come back to; backMenus
	/// are put on the back stack after it, so Back from menu goes to the last of them.
	/// </summary>
	public void NavigateTo(MenuIdentifier menu, bool addToBackStack = true, params MenuIdentifier[] backMenus)
	{
		Forward(addToBackStack, backMenus);
		Show(menu, null);
	}

	/// <summary>
	/// Loads the game scene with parameters (e.g. "LevelName") through the "LoadGameScene" message.
	/// </summary>
	public void NavigateToGame(MenuIdentifier menu, bool addToBackStack, MessageParams parameters, params MenuIdentifier[] backMenus)
	{
		Forward(addToBackStack, backMenus);
		SetVisible(current, false);
		current = pending = menu;
		MessageParams msg = parameters ?? new MessageParams();
		msg.message = "LoadGameScene";
		msg["MenuIdentifier"] = menu;
		MessengerService.Instance.PostMessage(msg);
	}

	public void NavigateBack()
	{
		if (backStack.Count == 0)
		{
			// Nothing behind this menu (the stack was cleared): back leads to the main menu.
			if (current != MainMenu)
				Show(MainMenu, new BackStackObject(MainMenu));
			return;
		}
		BackStackObject entry = backStack.pop();
		Show(entry.menuIdentifier, entry);
	}

	/// <summary>
	/// Goes back to menu, dropping the entries above it; without one on the stack it is shown fresh.
	/// </summary>
	public void NavigateBack(MenuIdentifier menu)
	{
		while (backStack.Count > 0 && backStack.getPreviousMenuName() != menu.menuName)
			backStack.pop();
		if (backStack.Count > 0)
			NavigateBack();
		else
			Show(menu, new BackStackObject(menu));
	}

	/// <summary>
	/// Goes back to the first menu of the back stack (the main menu when the stack is empty).
	/// </summary>
	public void NavigateBackToTop()
	{
		while (backStack.Count > 1)
			backStack.pop();
		if (backStack.Count == 0)
			backStack.add(MainMenu.menuName, new BackStackObject(MainMenu));
		NavigateBack();
	}

	public void ClearBackStack()
	{
		backStack.clearAll();
		backParameters = null;
	}

	public void PushToBackStack(MenuIdentifier menu)
	{
		backStack.add(menu.menuName, new BackStackObject(menu));
	}

	/// <summary>
	/// A value kept with the menu shown now when the next NavigateTo puts it on the back stack.
	/// </summary>
	public void SetBackParameter(string key, object value)
	{
		if (backParameters == null)
			backParameters = new BackStackObject(current);
		backParameters.stateData[key] = value;
	}

	/// <summary>
	/// A value handed to the menu shown by the next NavigateTo.
	/// </summary>
	public void SetForwardParameter(string key, object value)
	{
		if (forwardParameters == null)
			forwardParameters = new BackStackObject();
		forwardParameters.stateData[key] = value;
	}

	/// <summary>
	/// Called by MenuManager once a scene is loaded: finds its menus, switches off all but the
	/// current one (without telling them), then shows the one that waited for this scene.
	/// </summary>
	public void SceneLoaded()
	{
		foreach (MenuIdentifier menu in all)
			if (menu != pending && menu != current)
				SetVisible(menu, false, false);
		if (pending != null && pending.sceneName == Application.loadedLevelName)
		{
			current = pending;
			SetVisible(current, true);
		}
		pending = null;
	}

	private void Forward(bool addToBackStack, MenuIdentifier[] backMenus)
	{
		if (addToBackStack && current != null)
			backStack.add(current.menuName, backParameters ?? new BackStackObject(current));
		if (backMenus != null)
			foreach (MenuIdentifier back in backMenus)
				PushToBackStack(back);
		backParameters = null;
		MenuManager.Instance.tempForwardStackObject = forwardParameters;
		forwardParameters = null;
	}

	private void Show(MenuIdentifier menu, BackStackObject back)
	{
		MenuManager.Instance.tempBackStackObject = back;
		if (back != null)
			MenuManager.Instance.tempForwardStackObject = null;
		backParameters = null;
		SetVisible(current, false);
		current = menu;
		if (!string.IsNullOrEmpty(menu.sceneName) && menu.sceneName != Application.loadedLevelName)
		{
			pending = menu;
			MessageParams msg = new MessageParams("LoadMenuScene");
			msg["MenuIdentifier"] = menu;
			MessengerService.Instance.PostMessage(msg);
			return;
		}
		SetVisible(menu, true);
	}

	private void SetVisible(MenuIdentifier menu, bool visible, bool tell = true)
	{
		MonoBehaviour component = Find(menu);
		if (component == null)
		{
			if (visible)
				Debug.Log("MenuNavigation: no menu component " + menu.menuName + " in this scene");
			return;
		}
		IMenuVisibilty visibility = component as IMenuVisibilty;
		if (visibility != null && !visible && tell && component.enabled)
			visibility.OnHide();
		if (visibility != null)
			component.gameObject.SetActive(visible);
		foreach (BaseLayout layout in component.GetComponents<BaseLayout>())
			layout.enabled = visible;
		component.enabled = visible;
		if (visibility != null && visible && tell)
			visibility.OnShow();
		IShowsTutorialAtStartup tutorial = component as IShowsTutorialAtStartup;
		if (tutorial != null && visible && tell)
			tutorial.ShowTutorial();
	}

	/// <summary>
	/// The menu's component in the loaded scene; remembered, so a menu whose object was switched
	/// off is still found.
	/// </summary>
	private MonoBehaviour Find(MenuIdentifier menu)
	{
		if (menu == null || string.IsNullOrEmpty(menu.menuName))
			return null;
		MonoBehaviour component;
		if (found.TryGetValue(menu.menuName, out component) && component != null)
			return component;
		foreach (MonoBehaviour candidate in EngineLoop.All<MonoBehaviour>())
			if (candidate.GetType().Name == menu.menuName)
				return found[menu.menuName] = candidate;
		return null;
	}
}
