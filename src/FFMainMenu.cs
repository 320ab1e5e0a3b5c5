/*
 * Draws the main menu with immediate-mode GUI and routes each button press to an analytics tag and
 * a navigation target. The component disables itself in Awake, so Update and OnGUI run only once
 * something enables it; OnEnable then resets the mission, logs a view and rebuilds the GUI styles
 * from the shared menu skin. OnGUI opens a content window drawn by DrawWindow and a background
 * window that sends itself to the back, and DrawWindow shows a different set of buttons depending
 * on login status. Most actions share one gate: offline shows an alert, an account id of zero
 * shows the log-in-or-sign-up choice, and otherwise the menu navigates. The character-selection
 * handlers record a chosen name and hand off to GoToGamePlay, which picks a playable pack and
 * opens its first level.
 */
using UnityEngine;
using System.Collections;
using Valtelor;
using P31RestKit;

/// <summary>
/// Unity adds a MessageListener alongside this component, so the GetComponent call in Start has one
/// to find.
/// </summary>
[RequireComponent(typeof(MessageListener))]
public class FFMainMenu : MonoBehaviour, IShowsTutorialAtStartup
{
	private const string MenuItemClick = "SetupCharacter";
	
	MessageListener listener;

	public string tutorialToShow = string.Empty;
	public string TutorialToShow
	{
		get { return this.tutorialToShow; }
	}

	public void ShowTutorial()
	{
		DialogManager.Instance.ShowTutorial(TutorialToShow);
	}
	
	public ARRect windowRect;
	
	public ARRect sponsorRect;
	public Texture2D sponsorTexture;
	
	// data for the banner
	public ARRect bannerRect;
	public Texture2D bannerTexture;
	
	public ARRect multiButtonAreaRect;
	public ARRect buttonRect;	 // used for all 4 buttons
	public Vector2 leftButtonPos;
	public Vector2 middleButtonPos;
	public Vector2 rightButtonPos;
	public Vector2 signUpPos;
	public Vector2 loginPos;
	
	// data for the button title
	public ARRect subtitleRect;
	public Vector2 subtitlePos;
	public Vector2 subtitleDropPos;
	
	public ARRect titleRect;
	public Vector2 titlePos;
	public Vector2 titleDropPos;
	
	public ARRect SettingsRect;
	public ARRect LeadboardRect;
	public ARRect ShopRect;
	public ARRect ProfileRect;
	public ARRect MissionRect;
	public ARRect TicketRect;
	public ARRect TicketAreaRect;
	public ARRect NeedToLoginRect;
	public ARRect BottomBannerRect;
	public ARRect tosButtonRect;
	public ARRect SyncButtonRect;
	public ARRect DigitalLockerRect;
	public ARRect SavedLevelsRect;
	
	public string tosURL;
	
	public Texture2D SettingsImage;
	public Texture2D LeadboardImage;
	public Texture2D ShopImage;
	public Texture2D ProfileImage;
	public Texture2D MissionImage;
	public Texture2D TicketImage;
	public Texture2D BottomBannerImage;
	public Texture2D SyncImage;
	public Texture2D DigitalLockerImage;
	public Texture2D SavedLevelsImage;

	public ARRect CommunityRect;
	public Texture2D CommunityImage;
	
	GUIStyle buttonTitleStyle;
	GUIStyle communityButtonTitleStyle;
	
	GUIStyle signUpStyle;
	GUIStyle signInStyle;
	GUIStyle playButtonTitleStyle;
	GUIStyle creatorButtonTitleStyle;
	
	GUIStyle buttonHeaderStyle;
	GUIStyle buttonHeaderDropStyle;
	GUIStyle buttonSubtitleStyle;
	GUIStyle buttonSubtitleDropStyle;
	GUIStyle imageStyle;
	
	GUIStyle menuActionButtonStyle;
	
	GUIStyle windowStyle;
	GUIStyle needToLoginStyle;
	GUIStyle tosStyle;
	
	GUIStyle SyncStyle;

	/// <summary>
	/// Starting disabled keeps Update and OnGUI from drawing the menu until something turns it on;
	/// on that first enable Unity runs OnEnable and then Start, so InitStyles has run once before
	/// Start calls it again.
	/// </summary>
	void Awake()
	{
		enabled = false;
	}
	
	void Start()
	{
		listener = GetComponent<MessageListener>();
		listener.IsNull();
		
		// A stored theme is left as is; only a null or empty theme resets both the theme and its
		// music selection to "default".
		string theme = MenuManager.Instance.GetVariable<string>("CurrentTheme");
		if (string.IsNullOrEmpty(theme))
		{
			MenuManager.Instance["CurrentTheme"] = "default";
			MenuManager.Instance["CurrentThemeMusicSelection"] = "default";
		}
		
		InitStyles();
	}
	
	void OnEnable()
	{
		MenuManager.Instance.SetToDefaultMission();
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.MainMenu_Viewed);
		// Re-reading the styles on every enable means they always come from whatever menuSkin
		// MenuManager holds at that moment.
		InitStyles();
		MenuManager.Instance.profiles.currentProfile.RemoveItemsReadyForDeletion();
	}
	
	/// <summary>
	/// Styles taken straight from FindStyle are shared with the skin, while SyncStyle,
	/// buttonTitleStyle and needToLoginStyle are new GUIStyle copies, so the image-position,
	/// alignment and wrap changes made here do not alter the skin's own styles.
	/// </summary>
	void InitStyles()
	{
		communityButtonTitleStyle = MenuManager.Instance.menuSkin.FindStyle("CommunityMenuButton");
		signInStyle = MenuManager.Instance.menuSkin.FindStyle ("SignInMenuButton");
		signUpStyle = MenuManager.Instance.menuSkin.FindStyle ("SignUpMenuButton");
		playButtonTitleStyle = MenuManager.Instance.menuSkin.FindStyle("PlayMenuButton");
		creatorButtonTitleStyle = MenuManager.Instance.menuSkin.FindStyle("CreatorMenuButton");
		imageStyle = MenuManager.Instance.menuSkin.FindStyle("Image");
		
		// Copy of the action-button style with the image placed left of the text; it is reused for
		// the sync, digital locker, saved levels and community action buttons.
		SyncStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("MenuActionButton"));
		SyncStyle.imagePosition = ImagePosition.ImageLeft;
		
		buttonHeaderStyle = MenuManager.Instance.menuSkin.FindStyle("MenuButtonHeader");
		buttonHeaderDropStyle = MenuManager.Instance.menuSkin.FindStyle("MenuButtonHeaderDrop");
		buttonSubtitleStyle = MenuManager.Instance.menuSkin.FindStyle("MenuButtonSubtitle");
		buttonSubtitleDropStyle = MenuManager.Instance.menuSkin.FindStyle("MenuButtonSubtitleDrop");

		menuActionButtonStyle = MenuManager.Instance.menuSkin.FindStyle("MenuActionButton");
		windowStyle = MenuManager.Instance.menuSkin.FindStyle("ContainerWindow");

		// Right-aligned and non-wrapping so the ticket count sits against the icon and never
		// breaks across lines.
		buttonTitleStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextLarge"));
		buttonTitleStyle.alignment = TextAnchor.MiddleRight;
		buttonTitleStyle.wordWrap = false;
		
		needToLoginStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryText2XSmall"));
		needToLoginStyle.alignment = TextAnchor.MiddleCenter;
		
		tosStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
		
		MenuManager.Instance.profiles.currentProfile.RemoveItemsReadyForDeletion();
	}
	
	void Back()
	{
		if(this.enabled)
		{
			Debug.Log("Back from SelectGameMenu.cs");
		}
	}
	
	/// <summary>
	/// Shows the update notice at most once: it needs ShowUpdate true and UpdateShown false, and
	/// both flags are flipped before the two-second dialog opens, so the condition fails on every
	/// later frame.
	/// </summary>
	void Update()
	{
		if (MenuManager.Instance.GetVariable<bool>("ShowUpdate") && !MenuManager.Instance.GetVariable<bool>("UpdateShown"))
		{
			MenuManager.Instance["ShowUpdate"] = false;
			MenuManager.Instance["UpdateShown"] = true;
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["App.UpdateAvailable"]);
		}
	}
	
	void OnGUI () 
	{
		// Setting the skin on every OnGUI pass makes both windows draw unstyled controls with the
		// menu skin.
		GUI.skin = MenuManager.Instance.menuSkin;
		GUI.Window(0, windowRect.GetRectAR(), DrawWindow, string.Empty, windowStyle);
		// let's us click through the window when it draws the func to draw the window
		GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
	}

	void BackgroundWindow(int id)
	{
		// Lowering the depth and sending this window to the back keeps the content window, id 0,
		// drawn in front of the background.
		GUI.depth -= 1;
		GUI.BringWindowToBack(id);
	}
	
	void DrawWindow(int id) 
	{
		// draw sponsor logo
		if(sponsorTexture != null){
			GUI.DrawTexture(sponsorRect.GetRectAR(), sponsorTexture);
		}
		
		// draw banner
		GUI.DrawTexture(bannerRect.GetRectAR(), bannerTexture);
		
		// buttonRect is one ARRect shared by all the large buttons; it is parented to the button
		// area once, and its screenPosition is reassigned before each slot below.
		Rect buttonArea = multiButtonAreaRect.GetRectAR();
		
		// set the parent for the button rect once
		buttonRect.parent = multiButtonAreaRect;
		
		// Every path through the three slots reaches the EndGroup call below, so the group stays
		// balanced whatever the login state.
		GUI.BeginGroup(buttonArea);
		
		// MARK: Community Button
		buttonRect.screenPosition = leftButtonPos;
		// Left slot: logged in shows Community; logged out shows Sign Up instead, moved to
		// signUpPos.
		if (MenuManager.Instance.LoginStatus)
		{
			if (renderButton
			    (buttonRect,
			     LocalizationManager.Instance["Menu.Main.Community.Title"],
			     LocalizationManager.Instance["Menu.Main.Community.Caption"],
			     null,
			     communityButtonTitleStyle, false))
			{
				ValtelorAPI.SendAnalytic("Main_Menu_Community_Pressed");
				// The shared gate: offline shows the sorry alert, an account id of 0 gets the
				// log-in-or-sign-up choice, and only a non-zero account id navigates.
				if (!MenuManager.Instance.Online)
				{
					showOfflineAlert();
				}
				else if (MenuManager.Instance.LoginAccountId == 0)
				{
					showLogInOrCreatePrompt();
				}
				else
				{
					// The DeleteSearchCache flag is stored before navigating, so it is already set
					// when the community menu opens.
					MenuManager.Instance["DeleteSearchCache"] = true;
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CommunityMenu);
				}
			}
		}
		else
		{
			buttonRect.screenPosition = signUpPos;
			if (renderButton
			    (buttonRect,
			     LocalizationManager.Instance["Menu.Main.SignUp.Title"],
			     LocalizationManager.Instance["Menu.Main.SignUp.Caption"],
			     null,
			     signUpStyle, false))
			{
				ValtelorAPI.SendAnalytic("Main_Menu_Sign_Up_Pressed");
				// Sign Up checks only connectivity; it has no account id check.
				if (!MenuManager.Instance.Online)
				{
					showOfflineAlert();
				}
				else
				{
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.SignUpMenu);
				}
			}
		}
		
		// MARK: Play Button
		buttonRect.screenPosition = middleButtonPos;
		// The && short-circuits, so when logged out the Play button is neither drawn nor clickable
		// and the middle slot stays empty; Play has no online or account gate.
		if (MenuManager.Instance.LoginStatus && // only show this button if you're logged in
		    renderButton
		    (buttonRect,
		     LocalizationManager.Instance["Menu.Main.Play.Title"],
		     LocalizationManager.Instance["Menu.Main.Play.Caption"],
		     null,
		     playButtonTitleStyle, true))
		{
			ValtelorAPI.SendAnalytic("Main_Menu_Play_Pressed");
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[0]);
		}
		
		// MARK: Creator Button
		buttonRect.screenPosition = rightButtonPos;
		// Right slot mirrors the left: Creator when logged in, otherwise Sign In at loginPos.
		if (MenuManager.Instance.LoginStatus)
		{
			if (renderButton
			    (buttonRect,
			     LocalizationManager.Instance["Menu.Main.Create.Title"],
			     LocalizationManager.Instance["Menu.Main.Create.Caption"],
			     null,
			     creatorButtonTitleStyle, false))
			{
				ValtelorAPI.SendAnalytic("Main_Menu_Create_Pressed");
				if (!MenuManager.Instance.Online)
				{
					showOfflineAlert();
				}
				else if (MenuManager.Instance.LoginAccountId == 0)
				{
					showLogInOrCreatePrompt();
				}
				else
				{
					// Creator opens the same DigitalLockerMenu as the Digital Locker action button
					// further down.
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.DigitalLockerMenu);
				}
			}
		}
		else
		{
			buttonRect.screenPosition = loginPos;
			if (renderButton
			    (buttonRect,
			     LocalizationManager.Instance["Menu.Main.SignIn.Title"],
			     LocalizationManager.Instance["Menu.Main.SignIn.Caption"],
			     null,
			     signInStyle, false))
			{
				ValtelorAPI.SendAnalytic("Main_Menu_Sign_In_Pressed");
				if (!MenuManager.Instance.Online)
				{
					showOfflineAlert();
				}
				else
				{
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LogInMenu);
				}
			}
		}
		
		GUI.EndGroup();
		
		// Only show the following menu actions if you're logged in
		if (MenuManager.Instance.LoginStatus)
		{
			// Graphics.DrawTexture called from OnGUI only draws correctly in the repaint event, so
			// layout and input passes skip it, as does a missing banner image.
			if (Event.current.type == EventType.repaint && BottomBannerImage != null)
			{
				Graphics.DrawTexture(BottomBannerRect.GetRectAR(), BottomBannerImage);
			}

			// Settings navigates without the online or account gate used by the other action
			// buttons.
			if (RenderFakeButton(SettingsRect, LocalizationManager.Instance["Menu.Main.Settings.Caption"], SettingsImage, menuActionButtonStyle))
			{
				ValtelorAPI.SendAnalytic("Main_Menu_Settings_Pressed");
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.AppSettingsMenu);
			}
			
			if (RenderFakeButton(LeadboardRect, LocalizationManager.Instance["Menu.Main.Leaderboard.Caption"], LeadboardImage, menuActionButtonStyle))
			{
				ValtelorAPI.SendAnalytic("Main_Menu_Leaderboards_Pressed");
				if (!MenuManager.Instance.Online)
				{
					showOfflineAlert();
				}
				else if (MenuManager.Instance.LoginAccountId == 0)
				{
					showLogInOrCreatePrompt();
				}
				else
				{
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LeaderboardMenu);
				}
			}
			
			if (RenderFakeButton(ShopRect, LocalizationManager.Instance["Menu.Main.Shop.Caption"], ShopImage, menuActionButtonStyle))
			{
				ValtelorAPI.SendAnalytic("Main_Menu_Shop_Pressed");
				if (!MenuManager.Instance.Online)
				{
					showOfflineAlert();
				}
				else if (MenuManager.Instance.LoginAccountId == 0)
				{
					showLogInOrCreatePrompt();
				}
				else
				{
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ShopMenu);
				}
			}
			
			if (RenderFakeButton(ProfileRect, LocalizationManager.Instance["Menu.Main.Profile.Caption"], ProfileImage, menuActionButtonStyle))
			{
				ValtelorAPI.SendAnalytic("Main_Menu_My_Profile_Pressed");
				if (!MenuManager.Instance.Online)
				{
					showOfflineAlert();
				}
				else if (MenuManager.Instance.LoginAccountId == 0)
				{
					showLogInOrCreatePrompt();
				}
				else
				{
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ProfileMenu);
				}
			}
			
			int activeMissions = 0;
			int unacceptedMissions = 0;
			
			foreach(DefaultMission mission in MenuManager.Instance.profiles.currentProfile.missions)
			{
				if(mission.missionId == 0)
				{
					continue;
				}
				
				switch(mission.InviteStatus)
				{
				case MissionInviteStatus.ACTIVE:
				case MissionInviteStatus.UPDATED:
				case MissionInviteStatus.ACCEPTED:
					activeMissions++;
					break;
					
				case MissionInviteStatus.PENDING:
					activeMissions++;
					unacceptedMissions++;
					break;
				}
			}
			
			if (RenderFakeButton(MissionRect, LocalizationManager.Instance["Menu.Main.Mission.Caption"], MissionImage, menuActionButtonStyle))
			{
				ValtelorAPI.SendAnalytic("Main_Menu_Missions_Pressed");
				if (!MenuManager.Instance.Online)
				{
					showOfflineAlert();
				}
				else if (MenuManager.Instance.LoginAccountId == 0)
				{
					showLogInOrCreatePrompt();
				}
				else
				{
                    MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MissionMenu);
				}
			}
			
			if (RenderFakeButton(SyncButtonRect, LocalizationManager.Instance["Menu.Main.Sync.Title"], SyncImage, SyncStyle))
			{
				ValtelorAPI.SendAnalytic("Main_Menu_Sync_Pressed");
				if (!MenuManager.Instance.Online)
				{
					showOfflineAlert();
				}
				else if (MenuManager.Instance.LoginAccountId == 0)
				{
					showLogInOrCreatePrompt();
				}
				else
				{
					// After a sync that ended in SUCCESS, a new sync is started before the loading
					// dialog opens; otherwise the dialog opens without starting one. Either way
					// the coroutine hides it once SyncStatus reads SUCCESS.
					if (UpdaterService.Instance.SyncStatus == UpdaterServiceSyncStatus.SUCCESS)
					{
						UpdaterService.Instance.StartSync(true, true);
						DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.Loading.Sync"]);
						StartCoroutine(HideLoadingDialogCoroutine());
					}
					else
					{
						DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.Loading.Sync"]);
						StartCoroutine(HideLoadingDialogCoroutine());
					}
				}
			}
			
			if (RenderFakeButton(DigitalLockerRect, LocalizationManager.Instance["Menu.Main.DigitalLocker.Title"], DigitalLockerImage, SyncStyle))
			{
				ValtelorAPI.SendAnalytic("Main_Menu_DigitalLocker_Pressed");
				if (!MenuManager.Instance.Online)
				{
					showOfflineAlert();
				}
				else if (MenuManager.Instance.LoginAccountId == 0)
				{
					showLogInOrCreatePrompt();
				}
				else
				{
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.DigitalLockerMenu);
				}
			}
			
			if (RenderFakeButton (SavedLevelsRect, 
			                      LocalizationManager.Instance ["Menu.Main.DigitalLocker.Title"],
			                      SavedLevelsImage, SyncStyle)) {
				ValtelorAPI.SendAnalytic ("Main_Menu_CreateLevels_Pressed");
				if (!MenuManager.Instance.Online) {
					showOfflineAlert ();
				} else if (MenuManager.Instance.LoginAccountId == 0) {
					showLogInOrCreatePrompt ();
				} else {
					MenuManager.Navigation.NavigateTo (MenuManager.Navigation.MySavedLevels);
				}
			}
			
			// This action button sends the same analytics tag as the left-slot Community button
			// but navigates to CommunityUserMenu rather than CommunityMenu.
			if (RenderFakeButton(CommunityRect, LocalizationManager.Instance["Menu.Community.Banner.Titles"], CommunityImage, SyncStyle))
			{
				ValtelorAPI.SendAnalytic("Main_Menu_Community_Pressed");
				if (!MenuManager.Instance.Online)
				{
					showOfflineAlert();
				}
				else if (MenuManager.Instance.LoginAccountId == 0)
				{
					showLogInOrCreatePrompt();
				}
				else
				{
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CommunityUserMenu);
				}
			}
		}
		// If you're not logged in, we need to have you login to do stuff
		else
		{
			string message = LocalizationManager.Instance["App.NeedToLogin.iOSMac"];
			message = LocalizationManager.Instance["App.NeedToLogin.Standard"];
			
			GUI.Label(NeedToLoginRect.GetRectAR(), message, needToLoginStyle);
			
			// A null or empty tosURL still sends the analytics tag but opens nothing.
			if (GUI.Button(tosButtonRect.GetRectAR(), LocalizationManager.Instance["Menu.Main.Button.TermsOfService"], tosStyle))
			{
				ValtelorAPI.SendAnalytic("Main_Menu_ToS_Pressed");
				if (!string.IsNullOrEmpty(tosURL))
				{
					Application.OpenURL(tosURL);
				}
			}
		}
		
		// "N0" gives a whole number with group separators in the current culture, e.g. 12345
		// becomes "12,345" under en-US; the ticket area is drawn whether or not the user is logged
		// in.
		string XP = MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable.ToString("N0");
		GUILayout.BeginArea(TicketAreaRect.GetRectAR());
		GUILayout.BeginHorizontal();
		// The flexible space pushes the icon and count to the right edge of TicketAreaRect; the
		// icon takes TicketRect's size and the count stretches to the area's height.
		GUILayout.FlexibleSpace();
		GUILayout.Label(TicketImage, imageStyle, GUILayout.Width(TicketRect.GetRectAR().width), GUILayout.Height(TicketRect.GetRectAR().height));
		GUILayout.Label(XP, buttonTitleStyle, GUILayout.ExpandHeight(true));
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Checks SyncStatus at the end of each frame and hides the loading dialog on the first frame
	/// it reads SUCCESS.
	/// </summary>
	IEnumerator HideLoadingDialogCoroutine()
	{
		while (UpdaterService.Instance.SyncStatus != UpdaterServiceSyncStatus.SUCCESS)
		{
			yield return new WaitForEndOfFrame();
		}
		DialogManager.Instance.HideLoading();
	}

	/// <summary>
	/// Both choices clear the back stack before navigating, so neither the log-in nor the sign-up
	/// menu has this menu behind it.
	/// </summary>
	private void showLogInOrCreatePrompt()
	{
		DialogManager.Instance.ShowChoice(
			LocalizationManager.Instance["Dialog.Choice.NotLoggedIn.Title"], 
			LocalizationManager.Instance["Dialog.Choice.NotLoggedIn.Message"], 
			false, true, 
			LocalizationManager.Instance["Dialog.Choice.Positive.Login"],
			() =>
			{
				MenuManager.Navigation.ClearBackStack();
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LogInMenu);
			},
			LocalizationManager.Instance["Dialog.Choice.Negative.Signup"],
			() => 
			{
				MenuManager.Navigation.ClearBackStack();
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.SignUpMenu, false);
			});
	}
	
	private void showOfflineAlert()
	{
		DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Sorry.Title"], 
		                                 LocalizationManager.Instance["Dialog.Alert.Sorry.Message"]);
	}
	
	/// <summary>
	/// The full-size GUI.Button with empty text supplies the background and the click; each label
	/// is then drawn twice, first in the drop style at its drop position and then in the normal
	/// style at its main position, so the drop copy lies beneath.
	/// </summary>
	bool renderButton(ARRect buttonArea, string title, string subtitle, Texture2D texture, GUIStyle titleStyle, bool active)
	{
		bool button = false;
		
		// get the background rect
		Rect buttonAreaRect = buttonArea.GetRectAR();
		
		// start group/button
		GUI.BeginGroup(buttonAreaRect);
		button = GUI.Button(new Rect(0,0, buttonAreaRect.width, buttonAreaRect.height), string.Empty, titleStyle);
		
		// render title
		titleRect.parentRect = buttonAreaRect;
		GUI.Label(titleRect.GetRectAR(titleDropPos), title, buttonHeaderDropStyle);
		GUI.Label(titleRect.GetRectAR(titlePos), title, buttonHeaderStyle);
		
		// render subtitle
		subtitleRect.parentRect = buttonAreaRect;
		GUI.Label(subtitleRect.GetRectAR(subtitleDropPos), subtitle, buttonSubtitleDropStyle);
		GUI.Label(subtitleRect.GetRectAR(subtitlePos), subtitle, buttonSubtitleStyle);
		
		// store the state but don't exit before close out the group/button
		GUI.EndGroup();
		
		return button;
	}
	
	/// <summary>
	/// Combines the text and image in one GUIContent and returns GUI.Button's result, true only on
	/// the event in which the button is clicked.
	/// </summary>
	bool RenderFakeButton(ARRect rect, string text, Texture2D texture, GUIStyle style)
	{
		bool result = false;
		GUIContent buttonContent = new GUIContent(text, texture);
		result = GUI.Button(rect.GetRectAR(), buttonContent, style);
		return result;
	}
	
	void GoToGamePlay()
	{
		// Takes the first pack with a positive id that is downloaded or of BUILTIN or UNITY type,
		// and selects its first level; if none qualifies, PackId, LevelId and levelToPreview keep
		// their earlier values.
		foreach (DefaultGamePack pack in MenuManager.Instance.profiles.currentProfile.packs)
		{
			if (pack.packId <= 0)
				continue;
			
			if (pack.downloaded || pack.PackType == PackType.BUILTIN || pack.PackType == PackType.UNITY)
			{
				MenuManager.Instance.PackId = pack.packId;
				MenuManager.Instance.LevelId = pack.Levels[0].GameLevelId;
				MenuManager.Instance.levelToPreview = pack.Levels[0];
				break;
			}
		}
		
		// Clearing the back stack and pushing only MainMenu makes the main menu the one back
		// target from the level.
		MenuManager.Navigation.ClearBackStack();
		MenuManager.Navigation.PushToBackStack(MenuManager.Navigation.MainMenu);
		MenuManager.Instance["editorMode"] = false;
		MenuManager.Instance["Editable"] = false;
		
		// The tag is "Character_Selected_" followed by the stored Chosen value, so storing "X"
		// sends "Character_Selected_X".
		ValtelorAPI.SendAnalytic("Character_Selected_" + MenuManager.Instance.GetVariable<string>("Chosen"));
		
		DialogManager.Instance.ShowLoadLevel(MenuManager.Instance.levelToPreview.LevelName);
	}
	
	/// <summary>
	/// Each Selected handler stores its own name under Chosen before calling GoToGamePlay, which
	/// reads that value for its analytics tag.
	/// </summary>
	void SelectedCam(MessageParams message)
	{
		MenuManager.Instance ["Chosen"] = "Cam";
		GoToGamePlay(); 
	}
	void SelectedCarter(MessageParams message)
	{
		MenuManager.Instance ["Chosen"] = "Carter";	
		GoToGamePlay(); 
	}
	
	void SelectedHayes(MessageParams message)
	{
		MenuManager.Instance ["Chosen"] = "Hayes";	
		GoToGamePlay(); 
	}
	void SelectedMatt(MessageParams message)
	{
		MenuManager.Instance ["Chosen"] = "Matt";	
		GoToGamePlay(); 
	}
	void SelectedNash(MessageParams message)
	{
		MenuManager.Instance ["Chosen"] = "Nash";	
		GoToGamePlay(); 
	}
	void SelectedBryant(MessageParams message)
	{
		MenuManager.Instance ["Chosen"] = "Bryant";	
		GoToGamePlay(); 
	}
	void SelectedBart(MessageParams message)
	{
		MenuManager.Instance ["Chosen"] = "Bart";	
		GoToGamePlay(); 
	}
}
