// Stand-in for the challenge scene file (ChallengeGamePlay) and the editor-made layouts of the mission menus of the menu scene.
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterChallengeScenes()
	{
		EngineLoop.RegisterScene(SceneLoader.MODE_CHALLENGE, ChallengeScene);
	}

	/// <summary>
	/// The timed challenge: the shared field with a touch striker and a keeper who stays in the
	/// middle, the HUD timer, the goal collider (width 1 = the whole 7-unit mouth, which the
	/// difficulty narrows) and the twelve shot spots L_Pass_Inner_1..12 at the ball.
	/// </summary>
	static void ChallengeScene()
	{
		ChallengeGameController game = (ChallengeGameController)GameField.Build(typeof(ChallengeGameController), typeof(StrikerController), typeof(BlockerController));
		GameObject timer = new GameObject("Timer");
		timer.transform.parent = game.UIHUDTop.transform;
		game.challengeTimer = timer.AddComponent<UITimer>();
		game.challengeTimer.timerLabel = timer.AddComponent<UILabel>();
		game.goalColliderObject.transform.localScale = new Vector3(7, 1, 1);
		game.goalCollider = game.goalColliderObject.GetComponent<BoxCollider>();
		game.goalCollider.size = new Vector3(1, 2.5f, 1);
		for (int i = 1; i <= 12; i++)
			new GameObject("L_Pass_Inner_" + i).transform.position = new Vector3(0, 0.5f, 0);
		game.gameObject.SetActive(true);
	}

	/// <summary>
	/// The layouts of the mission list (MissionMenu: title bar with Back, search bar, the list in a
	/// scroll window), of the mission preview (tabs Description/Tasks/Comments, the owner, and
	/// Back/Start/More) and the share menu's pictures. Positions are in the 800x480
	/// reference of their parent.
	/// </summary>
	static partial void AddMissionMenus()
	{
		MissionViewExtension missions = (MissionViewExtension)Object.FindObjectOfType(typeof(MissionViewExtension));
		GameObject go = missions.gameObject;
		missions.rect_root = Area(0, 0, 800, 480, null);
		missions.rect_ListView = Area(0, 110, 800, 370, null);
		missions.rect_ListView_List = Area(0, 0, 800, 480, null);
		missions.rect_Row = Area(0, 0, 800, 60, null);
		missions.rect_Row_Pic = Area(10, 40, 80, 400, null);
		missions.rect_Row_Name = Area(100, 20, 450, 200, null);
		missions.rect_Row_Description = Area(100, 240, 450, 200, null);
		missions.dividerTitleARRect = Area(100, 40, 500, 400, null);
		missions.rect_Row_Quit = Area(600, 80, 80, 320, null);
		missions.rect_Row_Status = Area(690, 80, 80, 320, null);
		missions.rect_Row_Expand = Area(770, 120, 30, 240, null);
		missions.rect_Row_Underline = Area(0, 460, 800, 20, null);
		missions.quit = Art("Quit");
		missions.activeMission = Art("Active");
		missions.updatedMission = Art("Updated");
		missions.acceptedMission = Art("Accepted");
		missions.pendingMission = Art("Accept");
		missions.empty = Art(string.Empty);
		ScrollViewWindowLayout list = go.GetComponent<ScrollViewWindowLayout>();
		list.window = Item(new WindowLayoutItem { layoutId = 11, layoutStyleName = string.Empty }, string.Empty, missions.rect_ListView);
		list.scrollViewer = List();
		list.scrollViewer.layoutRect = missions.rect_ListView_List;
		LocalSearchBarLayout search = go.AddComponent<LocalSearchBarLayout>();
		search.searchWindow = Window(12, string.Empty);
		search.searchBar = Item(new TextFieldLayoutItem(), string.Empty, Area(20, 60, 600, 40, null));
		search.searchResetButton = Item(new ButtonLayoutItem(), "Clear", Area(640, 60, 140, 40, null));
		TitleBar(go, "Missions", 13, "Back", "GoBack");
		Hide(go);

		MissionPreviewMenu preview = (MissionPreviewMenu)Object.FindObjectOfType(typeof(MissionPreviewMenu));
		go = preview.gameObject;
		preview.windowRect = Area(0, 0, 800, 480, null);
		preview.largeIconRect = Area(20, 20, 200, 200, null);
		preview.missionDescriptionRect = Area(240, 20, 540, 200, null);
		preview.rowRectTasks = Area(0, 0, 800, 60, null);
		preview.rowPicRectTasks = Area(10, 40, 80, 400, null);
		preview.rowTitleRectTasks = Area(100, 20, 300, 200, null);
		preview.rowUsernameRectTasks = Area(100, 240, 300, 200, null);
		preview.rowPlaysRectTasks = Area(420, 240, 100, 200, null);
		preview.rowLikesRectTasks = Area(540, 20, 100, 200, null);
		preview.rowDislikesRectTasks = Area(540, 240, 100, 200, null);
		preview.rowStatusRectTasks = Area(700, 80, 80, 320, null);
		preview.rowUnderlineTasks = Area(0, 460, 800, 20, null);
		preview.uncheckedTex = Art("To do");
		preview.checkedTex = Art("Done");
		preview.lockedTex = Art("Locked");
		TabbedScrollViewWindowLayout tabs = go.AddComponent<TabbedScrollViewWindowLayout>();
		tabs.window = Item(new WindowLayoutItem { layoutId = 14, layoutStyleName = string.Empty }, string.Empty, Area(0, 110, 800, 370, null));
		tabs.scrollViewer = List();
		tabs.scrollViewer.layoutRect = Area(0, 60, 800, 420, null);
		tabs.tabAreaRect = Area(0, 0, 800, 60, tabs.window.layoutRect);
		tabs.verticalDivider = new TextureLayoutItem { layoutRect = Area(0, 0, 2, 480, null) };
		tabs.horizontalDivider = new TextureLayoutItem { layoutRect = Area(0, 0, 800, 2, null) };
		tabs.tabs.Add(Item(new TabLayoutItem { layoutName = "DescriptionTab" }, "Description", Area(0, 0, 266, 480, null)));
		tabs.tabs.Add(Item(new TabLayoutItem { layoutName = "TasksTab" }, "Tasks", Area(266, 0, 266, 480, null)));
		tabs.tabs.Add(Item(new TabLayoutItem { layoutName = "CommentsTab" }, "Comments", Area(532, 0, 268, 480, null)));
		OwnerPreviewLayout owner = go.AddComponent<OwnerPreviewLayout>();
		owner.ownerWindow = Item(new WindowLayoutItem { layoutId = 15, layoutStyleName = string.Empty }, string.Empty, Area(0, 50, 800, 60, null));
		owner.ownerPic = new TextureLayoutItem { layoutRect = Area(10, 40, 80, 400, null) };
		owner.title = Item(new LabelLayoutItem(), string.Empty, Area(100, 20, 680, 200, null));
		owner.description = Item(new LabelLayoutItem(), string.Empty, Area(100, 240, 680, 200, null));
		ActionBarWindowLayout bar = TitleBar(go, "Mission", 16, "Back", "GoBack");
		bar.buttons.Add(Command(go, "Start", "StartMission", Area(540, 5, 120, 40, null)));
		bar.buttons.Add(Command(go, "More", "HandleMoreButton", Area(670, 5, 120, 40, null)));
		Hide(go);

		ShareMissionMenu share = (ShareMissionMenu)Object.FindObjectOfType(typeof(ShareMissionMenu));
		share.selectedTexture = Art("Selected");
		share.unselectedTexture = Art("Not selected");
		share.upArrow = Art("Collapse");
		share.downArrow = Art("Expand");
		share.searchTexture = Art("Search");
	}

	// A rect at (x, y) of its parent (top-left aligned), w by h, in the parent's 800x480 reference.
	static ARRect Area(float x, float y, float w, float h, ARRect parent)
	{
		return new ARRect { rect = new Rect(0, 0, w, h), alignment = ARAlignment.TOP_LEFT, screenPosition = new Vector2(x, y), screenPositionIsPercentage = false, parent = parent };
	}

	// Art with a name, so the console shows what a picture stands for.
	static Texture2D Art(string name)
	{
		Texture2D art = new Texture2D(2, 2);
		art.name = name;
		return art;
	}

	static T Item<T>(T item, string title, ARRect rect) where T : LayoutItem
	{
		item.layoutTitle = title;
		item.localized = false;
		item.layoutRect = rect;
		return item;
	}

	static WindowLayoutItem Window(int id, string title)
	{
		return Item(new WindowLayoutItem { layoutId = id, layoutStyleName = string.Empty }, title, Area(0, 0, 800, 480, null));
	}

	// The scroll list item: the touch viewer and its content rect (the menu sets the area).
	static ScrollViewLayoutItem List()
	{
		return new ScrollViewLayoutItem { layoutRect = Area(0, 0, 800, 480, null), viewer = new ScrollViewer { scrollViewARRect = Area(0, 0, 800, 480, null) } };
	}

	// A button that sends method to the menu's object.
	static ButtonLayoutItem Command(GameObject menu, string title, string method, ARRect rect)
	{
		ButtonLayoutItem button = Item(new ButtonLayoutItem(), title, rect);
		button.sendMessageTo = menu;
		button.callMethod = method;
		return button;
	}

	// The menu's layouts are off until navigation shows the menu.
	static void Hide(GameObject menu)
	{
		foreach (BaseLayout layout in menu.GetComponents<BaseLayout>())
			layout.enabled = false;
	}

	// The title bar with its first button at the left.
	static ActionBarWindowLayout TitleBar(GameObject menu, string title, int id, string button, string method)
	{
		ActionBarWindowLayout bar = menu.AddComponent<ActionBarWindowLayout>();
		bar.actionBarWindow = Window(id, title);
		bar.buttons.Add(Command(menu, button, method, Area(10, 5, 120, 40, null)));
		return bar;
	}
}
