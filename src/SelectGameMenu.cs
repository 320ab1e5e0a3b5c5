/*
 * Draws the main menu with Unity's immediate-mode GUI and sends each button press to a screen
 * through MenuManager.Navigation, after first sending an analytic tag. The component disables
 * itself in Awake and builds its GUIStyles from MenuManager's menu skin in OnEnable and Start.
 * OnGUI opens a content window and a background window on every GUI pass, and DrawWindow lays out
 * three large buttons, a row of icon buttons and the ticket count. What is drawn depends on
 * MenuManager.Instance.LoginStatus, and most actions also require being online and a nonzero
 * LoginAccountId; otherwise they fall back to an offline alert or a log-in/sign-up choice dialog.
 * The Selected* message handlers record a character name and call GoToGamePlay, which picks a
 * playable pack and opens a level-loading dialog.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// RequireComponent makes Unity add a MessageListener next to this component, so the GetComponent
/// call in Start always finds one.
/// </summary>
[RequireComponent (typeof (MessageListener))]
public class SelectGameMenu : MonoBehaviour, IShowsTutorialAtStartup
{
	#region MenuItems
	const string MenuItemClick  = "SetupCharacter";
	#endregion

	MessageListener listener;
	/// <summary>
	/// Both windows opened in OnGUI use this rect, so the background window exactly covers the
	/// content window.
	/// </summary>
	public ARRect windowRect;
	public ARRect sponsorRect;
	public Texture2D sponsorTexture;
	public ARRect bannerRect;
	public Texture2D bannerTexture;
	/// <summary>
	/// One rect is reused for all three large buttons. DrawWindow moves it by assigning one of the
	/// Vector2 positions below before each render, and multiButtonAreaRect is the area that groups
	/// them.
	/// </summary>
	public ARRect buttonRect, multiButtonAreaRect;
	public Vector2 leftButtonPos, middleButtonPos, rightButtonPos, signUpPos, loginPos;
	public ARRect subtitleRect;
	/// <summary>
	/// renderButton draws each label twice: once at the Drop position with the drop style, then at
	/// the normal position on top of it.
	/// </summary>
	public Vector2 subtitlePos, subtitleDropPos;
	public ARRect titleRect;
	public Vector2 titlePos, titleDropPos;
	
	public ARRect SettingsRect, LeadboardRect, ShopRect, ProfileRect, MissionRect, SavedLevelsRect, TicketRect, TicketAreaRect, NeedToLoginRect, BottomBannerRect;
	
	public ARRect tosButtonRect;
	
	public ARRect SyncButtonRect;
	
	public string tosURL;
	public Texture2D SettingsImage, LeadboardImage, ShopImage, ProfileImage, MissionImage, TicketImage, BottomBannerImage, SyncImage, SavedLevelsImage, DigitalLockerImage;
	public ARRect DigitalLockerRect;
	public ARRect CommunityRect;
	public Texture2D CommunityImage;
	
	/// <summary>
	/// Filled by InitStyles. Some are references to styles shared in the skin, and others are
	/// copies that are then altered.
	/// </summary>
	GUIStyle buttonTitleStyle, communityButtonTitleStyle, signUpStyle, signInStyle, playButtonTitleStyle, creatorButtonTitleStyle, 
		buttonHeaderStyle, buttonHeaderDropStyle, buttonSubtitleStyle, buttonSubtitleDropStyle, imageStyle, menuActionButtonStyle, windowStyle, needToLoginStyle, tosStyle,SyncStyle;
	
	#region IShowsTutorialAtStartup implementation
	/// <summary>
	/// Serialized name passed to DialogManager by ShowTutorial. It stays empty unless it is set in
	/// the inspector.
	/// </summary>
	public string tutorialToShow = string.Empty;
	public string TutorialToShow { get{ return tutorialToShow; } }
	#endregion
	public void ShowTutorial()
	{	
		DialogManager.Instance.ShowTutorial(TutorialToShow);
	}

	/// <summary>
	/// Awake this instance. Start in a disabled state until the MenuManager is done.
	/// </summary>
	void Awake(){
		this.enabled = false;
	}


	/// <summary>
	/// Awake disables the component, so this runs only after something first enables it. A missing
	/// or empty CurrentTheme variable is seeded with "default" for both the theme and its music
	/// selection.
	/// </summary>
	void Start ()
	{
		this.listener = GetComponent<MessageListener>();

		string theme = MenuManager.Instance.GetVariable<string>("CurrentTheme");
		if(string.IsNullOrEmpty(theme))
		{
			MenuManager.Instance["CurrentTheme"] = "default";
			MenuManager.Instance["CurrentThemeMusicSelection"] = "default";
		}

		InitStyles();
	}

	/// <summary>
	/// Raises the enable event. Reset some things that could be out of whack from game play
	/// </summary>
	void OnEnable()
	{
		// Reset mission mode
		MenuManager.Instance.SetToDefaultMission();

		Valtelor.ValtelorAPI.SendAnalytic(Valtelor.AnalyticDefinedTags.MainMenu_Viewed);

		// Styles are rebuilt every time the menu is re-enabled, so they follow whatever skin
		// MenuManager holds at that moment.
		InitStyles();

		MenuManager.Instance.profiles.currentProfile.RemoveItemsReadyForDeletion();
	}
	
	/// <summary>
	/// Looks up each named style in MenuManager's menu skin. Styles built with new GUIStyle(...)
	/// are copies, so changing their alignment, wrapping or image position leaves the skin's shared
	/// style untouched for other users. The remaining styles are direct references into the skin.
	/// </summary>
	void InitStyles(){
		communityButtonTitleStyle = MenuManager.Instance.menuSkin.FindStyle("CommunityMenuButton");
		signInStyle = MenuManager.Instance.menuSkin.FindStyle("SignInMenuButton");
		signUpStyle = MenuManager.Instance.menuSkin.FindStyle("SignUpMenuButton");
		playButtonTitleStyle = MenuManager.Instance.menuSkin.FindStyle("PlayMenuButton");
		creatorButtonTitleStyle = MenuManager.Instance.menuSkin.FindStyle("CreatorMenuButton");
		imageStyle = MenuManager.Instance.menuSkin.FindStyle("Image");
		// Copy of MenuActionButton with the icon placed left of the text. The Digital Locker,
		// Saved Levels and Community icon buttons use it as well.
		SyncStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("MenuActionButton"));
		SyncStyle.imagePosition = ImagePosition.ImageLeft;
		
		// Button Header/Subtitle Styles
		buttonHeaderStyle = MenuManager.Instance.menuSkin.FindStyle("MenuButtonHeader");
		buttonHeaderDropStyle = MenuManager.Instance.menuSkin.FindStyle("MenuButtonHeaderDrop");
		buttonSubtitleStyle = MenuManager.Instance.menuSkin.FindStyle("MenuButtonSubtitle");
		buttonSubtitleDropStyle = MenuManager.Instance.menuSkin.FindStyle("MenuButtonSubtitleDrop");
			
		menuActionButtonStyle = MenuManager.Instance.menuSkin.FindStyle("MenuActionButton");
		windowStyle = MenuManager.Instance.menuSkin.FindStyle("ContainerWindow");
			
		// Button Header/Subtitle Styles
		buttonTitleStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextLarge"));
		buttonTitleStyle.alignment = TextAnchor.MiddleRight;
		buttonTitleStyle.wordWrap = false;
			
		needToLoginStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryText2XSmall"));
		needToLoginStyle.alignment = TextAnchor.MiddleCenter;
		
		tosStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
		
		//Remove items from profile
		MenuManager.Instance.profiles.currentProfile.RemoveItemsReadyForDeletion();
	}
	
	/// <summary>
	/// Does nothing beyond writing a log line, and only while this menu is enabled.
	/// </summary>
	void Back(){
		if(this.enabled)
		{
			Debug.Log("Back from SelectGameMenu.cs");
		}
	}
	
	/// <summary>
	/// Shows the "update available" notice for two seconds, at most once, when another part of the
	/// app has set ShowUpdate.
	/// </summary>
	void Update(){
		if(MenuManager.Instance.GetVariable<bool>("ShowUpdate") && ! MenuManager.Instance.GetVariable<bool>("UpdateShown"))
		{
			// Both flags are set before the dialog opens, so the condition fails on the next frame
			// and the notice is not shown again.
			MenuManager.Instance["ShowUpdate"] = false;
			MenuManager.Instance["UpdateShown"] = true;
			DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["App.UpdateAvailable"], delegate{});
		}
	}
	
	void OnGUI(){
		GUI.skin = MenuManager.Instance.menuSkin;
		// Window 0 holds the menu content. Window 1000 draws the Background style over the same
		// rect and pushes itself to the back, so it acts as a backdrop behind window 0.
		GUI.Window(0, windowRect.GetRectAR(), DrawWindow, string.Empty, windowStyle);
		GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
	}

	/// <summary>
	/// Lowers GUI depth and sends this window behind the others each time it is drawn, so the
	/// backdrop never covers the content window.
	/// </summary>
	void BackgroundWindow(int id){
		GUI.depth--;
		GUI.BringWindowToBack(id);
	}
	
	/// <summary>
	/// Window function for window 0, called by Unity for every GUI event. Button presses are
	/// therefore detected and handled here, in the same pass that draws the buttons.
	/// </summary>
	void DrawWindow(int id){
		if(sponsorTexture != null){
			GUI.DrawTexture(sponsorRect.GetRectAR(), sponsorTexture);
		}
		
		GUI.DrawTexture(bannerRect.GetRectAR(), bannerTexture);

		Rect buttonArea = multiButtonAreaRect.GetRectAR();
		// Inside BeginGroup, GUI coordinates are relative to buttonArea, so the shared button rect
		// is resolved against the area rect as its parent.
		buttonRect.parent = multiButtonAreaRect;
		GUI.BeginGroup(buttonArea);
		// Left slot position. When the user is logged out it is replaced by signUpPos.
		buttonRect.screenPosition = this.leftButtonPos;
		// Logged in: the left slot is Community, which needs a connection and a nonzero account id
		// before it navigates. Logged out: the left slot becomes Sign Up, which only checks the
		// connection.
		if(MenuManager.Instance.LoginStatus == true)
		{	
			if(renderButton(buttonRect, LocalizationManager.Instance["Menu.Main.Community.Title"], LocalizationManager.Instance["Menu.Main.Community.Caption"], null, communityButtonTitleStyle, false))
			{
				// Community
				Valtelor.ValtelorAPI.SendAnalytic("Main_Menu_Community_Pressed");
				if(! MenuManager.Instance.Online){
					//no internet connection!
					showOfflineAlert();
				}
				else if(MenuManager.Instance.LoginAccountId == 0)
				{
					showLogInOrCreatePrompt();
				}
				else
				{
					// Clear community cache
					MenuManager.Instance["DeleteSearchCache"] = true;
					
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CommunityMenu, true);
				}
			}
		}
		else
		{
			// SIGN UP
			this.buttonRect.screenPosition = this.signUpPos;
			if(renderButton(buttonRect, LocalizationManager.Instance["Menu.Main.SignUp.Title"], LocalizationManager.Instance["Menu.Main.SignUp.Caption"], null, signUpStyle, false))
			{
				Valtelor.ValtelorAPI.SendAnalytic("Main_Menu_Sign_Up_Pressed");
				if(! MenuManager.Instance.Online){
					//no internet connection!
					showOfflineAlert();
				}
				else {
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.SignUpMenu);
				}
			}
		}

		
		this.buttonRect.screenPosition = this.middleButtonPos;
		// Short-circuit: when the user is logged out, renderButton is never called, so no Play
		// button is drawn at all.
		if(MenuManager.Instance.LoginStatus && renderButton(buttonRect, LocalizationManager.Instance["Menu.Main.Play.Title"], LocalizationManager.Instance["Menu.Main.Play.Caption"], null, playButtonTitleStyle, true))
		{
			// MainMenu
			Valtelor.ValtelorAPI.SendAnalytic("Main_Menu_Play_Pressed");
			// Opens the first custom menu, so CustomMenus must hold at least one entry.
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[0], true);
		}

		this.buttonRect.screenPosition = this.rightButtonPos;
		// Right slot: Create when logged in (with the online and account-id checks, opening
		// DigitalLockerMenu), otherwise Sign In at loginPos.
		if(MenuManager.Instance.LoginStatus == true)
		{
			if(renderButton(buttonRect, LocalizationManager.Instance["Menu.Main.Create.Title"], LocalizationManager.Instance["Menu.Main.Create.Caption"], null, creatorButtonTitleStyle, false))
			{
				// BUILD
				Valtelor.ValtelorAPI.SendAnalytic("Main_Menu_Create_Pressed");
				if(! MenuManager.Instance.Online){
					//no internet connection!
					showOfflineAlert();
				}
				else if(MenuManager.Instance.LoginAccountId == 0)
				{
					showLogInOrCreatePrompt();
				}
				else
				{     
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.DigitalLockerMenu, true);
				}
			}
		}
		else
		{
			// SIGN IN
			buttonRect.screenPosition = this.loginPos;
			if(renderButton(buttonRect, LocalizationManager.Instance["Menu.Main.SignIn.Title"], LocalizationManager.Instance["Menu.Main.SignIn.Caption"], null, signInStyle, false))
			{
				Valtelor.ValtelorAPI.SendAnalytic("Main_Menu_Sign_In_Pressed");
				if(! MenuManager.Instance.Online){
					//no internet connection!
					showOfflineAlert();
				}
				else {
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LogInMenu);
				}
			}
		}
		
		// Closes the group opened for the large buttons. Everything after this uses window
		// coordinates again.
		GUI.EndGroup();
		
		if(MenuManager.Instance.LoginStatus == true)
		{			
			// Bottom Banner
			if(Event.current.type.Equals(EventType.Repaint) && BottomBannerImage != null)
				Graphics.DrawTexture(BottomBannerRect.GetRectAR(), BottomBannerImage);

			// Settings
			if(RenderFakeButton(SettingsRect, LocalizationManager.Instance["Menu.Main.Settings.Caption"], SettingsImage, menuActionButtonStyle))
			{
				Valtelor.ValtelorAPI.SendAnalytic("Main_Menu_Settings_Pressed");
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.AppSettingsMenu, true);
			}
			
			// Leaderboard
			if(RenderFakeButton(LeadboardRect, LocalizationManager.Instance["Menu.Main.Leaderboard.Caption"], LeadboardImage, menuActionButtonStyle))
			{
				Valtelor.ValtelorAPI.SendAnalytic("Main_Menu_Leaderboards_Pressed");
				if(! MenuManager.Instance.Online){
					//no internet connection!
					showOfflineAlert();
				}
				else if(MenuManager.Instance.LoginAccountId == 0)
				{
					showLogInOrCreatePrompt();
				}
				else
				{
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LeaderboardMenu);
				}
			}
			
			// Shop
			if(RenderFakeButton(ShopRect, LocalizationManager.Instance["Menu.Main.Shop.Caption"], ShopImage, menuActionButtonStyle))
			{
				Valtelor.ValtelorAPI.SendAnalytic("Main_Menu_Shop_Pressed");
				if(! MenuManager.Instance.Online){
					//no internet connection!
					showOfflineAlert();
				}
				else if(MenuManager.Instance.LoginAccountId == 0)
				{
					showLogInOrCreatePrompt();
				}
				else
				{
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ShopMenu, true);
				}
			}
			
			// My Profile
			if(RenderFakeButton(ProfileRect, LocalizationManager.Instance["Menu.Main.Profile.Caption"], ProfileImage, menuActionButtonStyle))
			{
				Valtelor.ValtelorAPI.SendAnalytic("Main_Menu_My_Profile_Pressed");
				if(! MenuManager.Instance.Online){
					//no internet connection!
					showOfflineAlert();
				}
				else if(MenuManager.Instance.LoginAccountId == 0)
				{
					showLogInOrCreatePrompt();
				}
				else
				{
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ProfileMenu, true);
				}
			}

			// Mission
			int numMissionsActive = 0;
			int numMissionsPending = 0;
			foreach (var defaultMission in MenuManager.Instance.profiles.currentProfile.missions) 
			{
				// Mission id 0 is the default mission and is never counted.
				if (defaultMission.missionId == 0) 
				{
					continue; // ignore default, since by definition this is a players
				}
				
				switch (defaultMission.InviteStatus) 
				{
				case Valtelor.MissionInviteStatus.ACTIVE:   // synonmous for this context
				case Valtelor.MissionInviteStatus.UPDATED:  // ditto
				case Valtelor.MissionInviteStatus.ACCEPTED: // ditto
					++numMissionsActive;
					break;
				// Pending invites count toward both totals.
				case Valtelor.MissionInviteStatus.PENDING:
					++numMissionsActive;
					++numMissionsPending;
					break;
				}
				
			}

			if(RenderFakeButton(MissionRect, LocalizationManager.Instance["Menu.Main.Mission.Caption"], MissionImage, menuActionButtonStyle))
			{
				Valtelor.ValtelorAPI.SendAnalytic("Main_Menu_Missions_Pressed");
				if(! MenuManager.Instance.Online){
					//no internet connection!
					showOfflineAlert();
				}
				else if(MenuManager.Instance.LoginAccountId == 0)
				{
					showLogInOrCreatePrompt();
				}
				else
				{
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MissionMenu, true);
				}
			}

					if(RenderFakeButton(SyncButtonRect, LocalizationManager.Instance["Menu.Main.Sync.Title"], SyncImage, SyncStyle))
		{
			Valtelor.ValtelorAPI.SendAnalytic("Main_Menu_Sync_Pressed");
			
			if(! MenuManager.Instance.Online){
				//no internet connection!
				showOfflineAlert();
			}
			else if(MenuManager.Instance.LoginAccountId == 0)
			{
				showLogInOrCreatePrompt();
			}
			else
			{
				// A sync is started, forced, only when none is running. Otherwise the code just
				// shows the loading dialog again, without restarting the sync.
				if(UpdaterService.Instance.SyncStatus == UpdaterServiceSyncStatus.NOT_STARTED){
					UpdaterService.Instance.StartSync(force: true, rescindProfileDeletions: true);
					DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.Loading.Sync"]);
					// The coroutine hides the loading dialog once the updater reports NOT_STARTED
					// again. This covers both branches.
					StartCoroutine(HideLoadingDialogCoroutine());
				}
				else {
					//Repeated sync...but we don't want to keep pushing
					//	the update of the progress, so we don't force another
					//	start of the sync
					DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.Loading.Sync"]);
					StartCoroutine(HideLoadingDialogCoroutine());
				}
			}
		}
		
		
		// My Digital Locker
		if(RenderFakeButton(DigitalLockerRect, LocalizationManager.Instance["Menu.Main.DigitalLocker.Title"], DigitalLockerImage, SyncStyle))
		{
			Valtelor.ValtelorAPI.SendAnalytic("Main_Menu_DigitalLocker_Pressed");
			if(! MenuManager.Instance.Online){
				//no internet connection!
				showOfflineAlert();
			}
			else if(MenuManager.Instance.LoginAccountId == 0)
			{
				showLogInOrCreatePrompt();
			}
			else
			{
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.DigitalLockerMenu, true);
			}
		}
		
		
		// Opens MySavedLevels under the same online and account checks.
		if(RenderFakeButton(SavedLevelsRect, LocalizationManager.Instance["Menu.Main.DigitalLocker.Title"], SavedLevelsImage, SyncStyle))
		{
			Valtelor.ValtelorAPI.SendAnalytic("Main_Menu_CreateLevels_Pressed");
			
			if(! MenuManager.Instance.Online){
				//no internet connection!
				showOfflineAlert();
			}
			else if(MenuManager.Instance.LoginAccountId == 0)
			{
				showLogInOrCreatePrompt();
			}
			else
			{
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MySavedLevels, true);
			}
		}
		
		// Second Community entry. Unlike the large Community button, it opens CommunityUserMenu
		// and does not set DeleteSearchCache.
		if(RenderFakeButton(CommunityRect, LocalizationManager.Instance["Menu.Community.Banner.Titles"], CommunityImage, SyncStyle))
		{
			Valtelor.ValtelorAPI.SendAnalytic("Main_Menu_Community_Pressed");
			if(! MenuManager.Instance.Online){
				//no internet connection!
				showOfflineAlert();
			}
			else if(MenuManager.Instance.LoginAccountId == 0)
			{
				showLogInOrCreatePrompt();
			}
			else
			{
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CommunityUserMenu, true);
			}
		}
		}
		else
		{

			string needToLoginMessage = LocalizationManager.Instance["App.NeedToLogin.iOSMac"];
			needToLoginMessage = LocalizationManager.Instance["App.NeedToLogin.Standard"];
			// Logged out: instead of the icon buttons, a login message and a Terms of Service link
			// are shown.
			GUI.Label(NeedToLoginRect.GetRectAR(), needToLoginMessage, needToLoginStyle);
			
			// Terms Of Service
			if(GUI.Button(tosButtonRect.GetRectAR(), LocalizationManager.Instance["Menu.Main.Button.TermsOfService"], tosStyle)){
				Valtelor.ValtelorAPI.SendAnalytic("Main_Menu_ToS_Pressed");
				// The link opens only when tosURL is set. With an empty field, a press only sends
				// the analytic tag.
				if(! string.IsNullOrEmpty(tosURL)) {
					Application.OpenURL(tosURL);				
				}
			}
		}

		// Ticket Bank 
		string nTickets = MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable.ToString("N0");
		
		// The "N0" format above gives a grouped whole number; for example, 12345 becomes "12,345"
		// under an English culture. FlexibleSpace pushes the icon and the count to the right edge
		// of TicketAreaRect, and TicketRect supplies only the icon's width and height. The count
		// is shown whether or not the user is logged in.
		GUILayout.BeginArea(TicketAreaRect.GetRectAR());
			GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.Label(TicketImage, imageStyle, GUILayout.Width(TicketRect.GetRectAR().width), GUILayout.Height(TicketRect.GetRectAR().height));
				GUILayout.Label(nTickets, buttonTitleStyle, GUILayout.ExpandHeight(true));
			GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	
	/// <summary>
	/// Polls once per frame, at end of frame, until the updater's status reads NOT_STARTED, then
	/// hides the loading dialog. If the status never returns to NOT_STARTED, the dialog stays open.
	/// </summary>
	private IEnumerator HideLoadingDialogCoroutine() {
		while(UpdaterService.Instance.SyncStatus != UpdaterServiceSyncStatus.NOT_STARTED) {
			yield return new WaitForEndOfFrame();
		}
		
		DialogManager.Instance.HideDialog<LoadingDialog>();
	}
	
	/// <summary>
	/// Two-choice dialog: the positive choice goes to LogInMenu and the negative choice goes to
	/// SignUpMenu.
	/// </summary>
	void showLogInOrCreatePrompt()
	{
		DialogManager.Instance.ShowChoice(LocalizationManager.Instance["Dialog.Choice.NotLoggedIn.Title"], 
            LocalizationManager.Instance["Dialog.Choice.NotLoggedIn.Message"],
            false, true,
            LocalizationManager.Instance["Dialog.Choice.Positive.Login"],   delegate{
		                // Both choices clear the back stack before navigating, so the chosen
		                // screen starts with empty history.
		                MenuManager.Navigation.ClearBackStack();
                        MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LogInMenu, true);
		            },
            LocalizationManager.Instance["Dialog.Choice.Negative.Signup"], delegate{ 
		          MenuManager.Navigation.ClearBackStack();
		          MenuManager.Navigation.NavigateTo(MenuManager.Navigation.SignUpMenu, false);
		      });
	}
	
	/// <summary>
	/// Generic "sorry" alert, shown whenever an action needs a connection and MenuManager reports
	/// offline.
	/// </summary>
	void showOfflineAlert()
	{
		DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Sorry.Title"], LocalizationManager.Instance["Dialog.Alert.Sorry.Message"]);
	}
	
	/// <summary>
	/// Draws one large menu button and reports whether it was pressed this event. The button's rect
	/// becomes a GUI group, and the title and subtitle rects are resolved against it as their
	/// parent.
	/// </summary>
	bool renderButton(ARRect buttonArea, string title, string subtitle, Texture2D texture, GUIStyle titleStyle, bool active) 
	{
		bool pressed = false;
		Rect b = buttonArea.GetRectAR();
   		GUI.BeginGroup(b);
		// The button is drawn with no text so the labels drawn after it sit on top. Rect(0, 0,
		// width, height) fills the whole group, so the entire button area responds to clicks.
		pressed = GUI.Button(new Rect(0, 0, b.width, b.height), string.Empty, titleStyle);
		titleRect.parentRect = b;
		// The drop-style label is drawn first at titleDropPos, then the main label at titlePos
		// over it, giving an offset shadow. The subtitle repeats this below.
		GUI.Label(titleRect.GetRectAR(this.titleDropPos), title, buttonHeaderDropStyle);
		GUI.Label(titleRect.GetRectAR(this.titlePos), title, buttonHeaderStyle);
		subtitleRect.parentRect = b;
		GUI.Label(subtitleRect.GetRectAR(this.subtitleDropPos), subtitle, buttonSubtitleDropStyle);
		GUI.Label(subtitleRect.GetRectAR(this.subtitlePos), subtitle, buttonSubtitleStyle);
   		GUI.EndGroup();
		return pressed;
	}
	
	/// <summary>
	/// Single-call button with caption text and an icon. The style decides where the image sits
	/// relative to the text.
	/// </summary>
	bool RenderFakeButton(ARRect rect, string text, Texture2D texture, GUIStyle style){
		bool pressed = false;
		pressed = GUI.Button(rect.GetRectAR(), new GUIContent(text, texture), style);
		return pressed;
	}
	
	/// <summary>
	/// Chooses the first pack with a positive id that is downloaded, built in or a placeholder, and
	/// makes its first level the one to load. Then it resets editor flags and opens the load-level
	/// dialog for that level.
	/// </summary>
	void GoToGamePlay()
	{
		foreach(var pack in MenuManager.Instance.profiles.currentProfile.packs)
		{
			if(pack.packId <= 0)
				continue;
			if(pack.downloaded || pack.PackType == Valtelor.PackType.BUILTIN || pack.PackType == Valtelor.PackType.PLACEHOLDER) {
				MenuManager.Instance.PackId = pack.packId;
				// Reads Levels[0], so the chosen pack must have at least one level. If no pack
				// matches, PackId, LevelId and levelToPreview keep their previous values.
				MenuManager.Instance.LevelId = pack.Levels[0].GameLevelId;
				MenuManager.Instance.levelToPreview = pack.Levels[0];
				break;
			}
		}

		// Leaves MainMenu as the only back-stack entry.
		MenuManager.Navigation.ClearBackStack();
		MenuManager.Navigation.PushToBackStack(MenuManager.Navigation.MainMenu);
		MenuManager.Instance["editorMode"] = false;
		MenuManager.Instance["Editable"] = false;
		
		// Analyitc of Character Selected
		Valtelor.ValtelorAPI.SendAnalytic("Character_Selected_" + MenuManager.Instance.GetVariable<string>("Chosen"));
		
		// Opens the dialog for levelToPreview, whether it was set by the loop above or earlier.
		DialogManager.Instance.ShowLoadLevel(MenuManager.Instance.levelToPreview.LevelName);
	}
	
	/// <summary>
	/// Each Selected* handler stores a fixed character name under "Chosen" and then calls
	/// GoToGamePlay. For example, SelectedNash leads to the analytic tag "Character_Selected_Nash".
	/// The message parameter is not read.
	/// </summary>
	void SelectedCam(MessageParams message)
	{
		MenuManager.Instance["Chosen"] = "Cam";
		GoToGamePlay();
	}
	
	void SelectedCarter(MessageParams message)
	{
		MenuManager.Instance["Chosen"] = "Carter";
		GoToGamePlay();
	}
	
	void SelectedHayes(MessageParams message)
	{
		MenuManager.Instance["Chosen"] = "Hayes";
		GoToGamePlay();
	}
	
	void SelectedMatt(MessageParams message)
	{
		MenuManager.Instance["Chosen"] = "Matt";
		GoToGamePlay();
	}
	
	void SelectedNash(MessageParams message)
	{
		MenuManager.Instance["Chosen"] = "Nash";
		GoToGamePlay();
	}

	void SelectedBryant(MessageParams message)
	{
		MenuManager.Instance["Chosen"] = "Bryant";
		GoToGamePlay();
	}

	void SelectedBart(MessageParams message)
	{
		MenuManager.Instance["Chosen"] = "Bart";
		GoToGamePlay();
	}
}
