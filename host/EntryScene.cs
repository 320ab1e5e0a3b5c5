// Stand-in for the entry and menu scene files: the startup object, the managers, the dialogs and their prefabs, and the menus, with the values an editor would set.
using System;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	static GUISkin skin;

	static void AddStartup()
	{
		skin = ScriptableObject.CreateInstance<GUISkin>();
		GameObject managers = new GameObject("MenuManager");
		managers.AddComponent<MenuManager>().menuSkin = skin;
		managers.AddComponent<APIHandler>();
		managers.AddComponent<UpdaterService>();
		managers.AddComponent<LocationContainer>();
		managers.AddComponent<IAPSingleton>();
		Fill(managers.AddComponent<FFMasterConfigurationFactoryScript>()).Register();

		GameObject dialogs = new GameObject("DialogManager");
		DialogManager dialogManager = dialogs.AddComponent<DialogManager>();
		dialogs.AddComponent<DialogsActions>();
		dialogManager.alertDialogPrefab = DialogPrefab("AlertDialog", "OK");
		dialogManager.confirmDialogPrefab = DialogPrefab("ConfirmDialog", "OK", "Cancel");
		dialogManager.loadingDialogPrefab = DialogPrefab("LoadingDialog");
		dialogManager.loadingDialogPrefab.AddComponent<LoadingDialogActions>().messageLabel = dialogManager.loadingDialogPrefab.GetComponent<MessageDialog>().message;
		dialogManager.timedDialogPrefab = DialogPrefab("TimedDialog");
		dialogManager.timedDialogPrefab.AddComponent<TimedDialogActions>().mascot = dialogManager.timedDialogPrefab.AddComponent<UISprite>();
		AddDialogs();
		Fill(dialogManager);

		GameObject startup = new GameObject("Startup");
		Fill(startup.AddComponent<ProgressBarExtension>());
		Fill(startup.AddComponent<CheckStartupType>());
	}

	// One object per menu of the navigation that src has, and the team-identity screen.
	static void AddMenus()
	{
		foreach (FieldInfo f in typeof(MenuNavigation).GetFields())
		{
			MenuIdentifier menu = f.GetValue(MenuManager.Navigation) as MenuIdentifier;
			Type type = menu == null ? null : typeof(MenuManager).Assembly.GetType(menu.menuName);
			if (type != null)
				Add(Inactive(menu.menuName), type, false);
		}
		// The parts the menus look up on their own object: the touch-scrolled lists and the level rows of the profiles and Community.
		foreach (Type menu in new[] { typeof(FriendsListMenu), typeof(GroupsListMenu), typeof(GroupDetailMenu), typeof(CreateGroupMenu), typeof(FriendSelectorMenu), typeof(LeaderboardMenu), typeof(ShopMenu), typeof(ShareMissionMenu) })
			Part(menu, typeof(ScrollableView));
		Part(typeof(ProfileMenu), typeof(LevelInfoDisplay));
		Part(typeof(UserProfileMenu), typeof(LevelInfoDisplay));
		Part(typeof(CommunityMenu), typeof(LevelInfoDisplay));
		AddTeamIdentity();
	}

	// Adds a component the menu's object holds, its fields set before it wakes.
	static void Part(Type menu, Type part)
	{
		GameObject go = GameObject.Find(menu.Name);
		go.SetActive(false);
		Fill((MonoBehaviour)go.AddComponent(part));
		go.SetActive(true);
	}

	/// <summary>
	/// The NGUI team-identity screen (EditProfileActions): league/mascot tabs and carousel, the
	/// create/log-in/skip/Facebook/Twitter buttons, and the name/e-mail/password form.
	/// </summary>
	static void AddTeamIdentity()
	{
		GameObject go = Inactive("EditProfileActions");
		EditProfileActions menu = go.AddComponent<EditProfileActions>();
		menu.grid = Child(go, "Grid").AddComponent<UIGrid>();
		menu.grid.gameObject.AddComponent<UICenterOnChild>();
		menu.leagueTab = Tab(go, menu, "League", "OnChangeLeagueTab");
		menu.mascotTab = Tab(go, menu, "Mascot", "OnChangeMascotTab");
		Button(go, menu, "Previous", "OnClickPrevious");
		Button(go, menu, "Next", "OnClickNext");
		menu.buttonWidget = Child(go, "Buttons").AddComponent<UIWidget>();
		Button(menu.buttonWidget.gameObject, menu, "Create Account", "OnClickCreate");
		Button(menu.buttonWidget.gameObject, menu, "Log In", "OnClickLogin");
		Button(menu.buttonWidget.gameObject, menu, "Skip", "OnClickSkip");
		Button(menu.buttonWidget.gameObject, menu, "Facebook", "OnClickFB");
		Button(menu.buttonWidget.gameObject, menu, "Twitter", "OnClickTwitter");
		menu.formWidget = Child(go, "Form").AddComponent<UIWidget>();
		menu.nameField = Field(menu.formWidget.gameObject, "Team Name", out menu.nameContainer);
		menu.emailField = Field(menu.formWidget.gameObject, "Email", out menu.emailContainer);
		menu.passwordField = Field(menu.formWidget.gameObject, "Password", out menu.passwordContainer);
		menu.saveButton = Button(menu.formWidget.gameObject, menu, "Save", "OnClickSave");
		Button(menu.formWidget.gameObject, menu, "Cancel", "OnClickCancel");
		menu.leagueListItemPrefab = ListItem("League");
		menu.mascotListItemPrefab = ListItem("Mascot");
		menu.enabled = false;
		go.SetActive(true);
	}

	static UIWidget Tab(GameObject parent, MonoBehaviour target, string text, string method)
	{
		UIToggle tab = Child(parent, text).AddComponent<UIToggle>();
		tab.group = 1;
		tab.gameObject.AddComponent<UILabel>().text = text;
		tab.value = text == "League";
		tab.onChange.Add(new EventDelegate(target, method));
		return tab.gameObject.AddComponent<UIWidget>();
	}

	static UIButton Button(GameObject parent, MonoBehaviour target, string text, string method)
	{
		UIButton button = Child(parent, text).AddComponent<UIButton>();
		button.gameObject.AddComponent<UILabel>().text = text;
		button.onClick.Add(new EventDelegate(target, method));
		return button;
	}

	static UIInput Field(GameObject parent, string text, out GameObject container)
	{
		container = Child(parent, text);
		container.AddComponent<UILabel>().text = text;
		return Child(container, "Input").AddComponent<UIInput>();
	}

	// A carousel entry: a toggle (one on at a time) showing a league's or a mascot's picture.
	static GameObject ListItem(string name)
	{
		GameObject prefab = EngineLoop.NewPrefab(name);
		prefab.AddComponent<UIToggle>().group = 2;
		prefab.AddComponent<SetupPlayerToggle>().logo = prefab.AddComponent<UISprite>();
		return prefab;
	}

	// A menu (switched off until shown, with the parts it requires) or a dialog, its fields set before Awake.
	static Component Add(GameObject go, Type type, bool enabled)
	{
		Component component = go.AddComponent(type);
		foreach (MonoBehaviour part in go.GetComponents<MonoBehaviour>())
			Fill(part).enabled = enabled || part is MessageListener;
		if (component is FFMainMenu)
			((FFMainMenu)component).tosURL = "http://127.0.0.1/terms";
		go.SetActive(true);
		return component;
	}

	/// <summary>
	/// The IMGUI dialogs, one object each, tagged "Dialog" as DialogManager looks for them.
	/// </summary>
	public static void AddDialogs()
	{
		foreach (Type type in typeof(DialogManager).Assembly.GetTypes())
		{
			if (typeof(IDialogRenderer).IsAssignableFrom(type) && typeof(MonoBehaviour).IsAssignableFrom(type) && !type.IsAbstract)
			{
				GameObject go = Inactive(type.Name);
				go.tag = "Dialog";
				Add(go, type, true);
			}
		}
	}

	// An object that is not active yet: components added to it get their fields before Awake.
	static GameObject Inactive(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.AddComponent<MessageListener>();
		return go;
	}

	// An NGUI dialog prefab: title and message labels, and a button per label given (the first confirms).
	static GameObject DialogPrefab(string name, params string[] buttons)
	{
		GameObject prefab = EngineLoop.NewPrefab(name);
		prefab.AddComponent<MessageListener>();
		MessageDialog dialog = prefab.AddComponent<MessageDialog>();
		dialog.message = Child(prefab, "Message").AddComponent<UILabel>();
		dialog.title = Child(prefab, "Title").AddComponent<UILabel>();
		for (int i = 0; i < buttons.Length; i++)
		{
			UIButton button = Child(prefab, buttons[i]).AddComponent<UIButton>();
			button.gameObject.AddComponent<UILabel>().text = buttons[i];
			button.onClick.Add(new EventDelegate(dialog, i == 0 ? "OnConfirm" : "OnCancel"));
		}
		return prefab;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// What the engine's serializer gives public fields the scene leaves empty: empty strings and
	/// arrays, new instances of serializable classes; blank textures and the menu skin as the art.
	/// </summary>
	static T Fill<T>(T component) where T : Component
	{
		foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			if (f.GetValue(component) != null || f.IsInitOnly)
				continue;
			if (t == typeof(string))
				f.SetValue(component, string.Empty);
			else if (t.IsAssignableFrom(typeof(Texture2D)))
				f.SetValue(component, new Texture2D(2, 2));
			else if (t == typeof(GUISkin))
				f.SetValue(component, skin);
			else if (t.IsArray)
				f.SetValue(component, Array.CreateInstance(t.GetElementType(), 0));
			else if (t.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
				f.SetValue(component, New(t, 1));
		}
		return component;
	}

	// A serializable class as the serializer makes it: its own class fields (not of its own type, such as ARRect.parent) made too.
	static object New(Type t, int depth)
	{
		object o = Activator.CreateInstance(t);
		foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type ft = f.FieldType;
			if (depth > 0 && ft != t && ft.IsClass && ft != typeof(string) && ft.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null && f.GetValue(o) == null)
				f.SetValue(o, New(ft, depth - 1));
		}
		return o;
	}
}

/// <summary>
/// The script of the alert, confirm, loading and timed dialog prefabs: shows the title and message
/// it is set up with; its buttons post the confirm or cancel message, run the confirm action, and
/// close the dialog.
/// </summary>
public class MessageDialog : MonoBehaviour
{
	public UILabel title, message;
	private MessageParams setup;

	public void Setup(MessageParams mp)
	{
		setup = mp;
		title.text = mp.GetParameter<string>("Title") ?? string.Empty;
		message.text = mp.GetParameter<string>("Message") ?? string.Empty;
	}

	void OnConfirm()
	{
		Close("ConfirmMessage");
		setup.GetParameter<Action>("ConfirmAction").SafeFire();
	}

	void OnCancel()
	{
		Close("CancelMessage");
	}

	void Close(string reply)
	{
		if (!string.IsNullOrEmpty(setup.GetParameter<string>(reply)))
			MessengerService.Instance.PostMessage(setup.GetParameter<string>(reply));
		MessageParams destroy = new MessageParams(DialogsActions.DESTROY_DIALOG);
		destroy[DialogsActions.DIALOG_INSTANCE] = gameObject;
		MessengerService.Instance.PostMessage(destroy, MessageMode.Immediate);
	}
}
