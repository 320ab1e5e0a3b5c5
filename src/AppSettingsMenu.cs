/*
 * Shows and handles the app settings screen with Unity's immediate-mode GUI. OnGUI draws three
 * windows each frame; the container window calls one Show method per setting, in a fixed order.
 * Push and location toggles each keep a stored state plus the last value acted on, so a server
 * call or service broadcast fires only on the frame the toggle changes. Push registration runs
 * through callbacks assigned on EtceteraContainer, and every failure path calls togglePushEnabled
 * to put the toggle back. Logout resets the login state, loads a fallback profile and sends
 * navigation to the login menu.
 */
using System;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses;

public class AppSettingsMenu : MonoBehaviour 
{
	public Vector2 backButtonPosition;

	public ARRect	windowRect;
	public ARRect	bannerARRect;
	public ARRect	containerARRect;
	public ARRect navButtonARRect;

	/// <summary>
	/// Starts at 0.5 but Start replaces it with the saved SFX volume; ShowVolume writes it back
	/// every frame.
	/// </summary>
	public float sFXValue = 0.5f;
	public ARRect		textRect;
	public ARRect		versionRect;

	public Vector2		enablePushTextPos;	
	public Vector2		enableSFXTextPos;
	public Vector2		defaultThemeTextPos;
	public Vector2		enableLocationTextPos;
	
	public ARRect		toggleRect;
	
	public Vector2		enablePushPos;
	public Vector2		enableLocationPos;
	bool pushEnabled = false;
	/// <summary>
	/// Last push value acted on; ShowAPNS starts a request only when the toggle's result differs
	/// from this.
	/// </summary>
	bool pushComparison = false;			// Push enabled comparison
	
	bool locationEnabled = false;
	/// <summary>
	/// Set each frame from the location toggle and compared with locationEnabled to spot a change.
	/// </summary>
	bool locationComparison = false;			// Location enabled comparison
	/// <summary>
	/// Toggle output for the current frame, before it is taken into pushEnabled.
	/// </summary>
	bool pushResult;			// Result
	
	public Vector2		enableSFXPos;
	public Vector2		changeLanguageTextPos;

	public ARRect		sliderRect;
	
	public bool			enableAPNSDebug = false;
	public bool isAPNSButtonVisible = false;
	public bool isLocationButtonVisible = false;
	public bool isTutorialButtonVisible = true;
	public bool isThemeButtonVisible = true;
	public bool isLanguageButtonVisible = true;
	
//	A_PNS debug parameters --begin--
	private ValtelorResponse 	registerApnsTokenResponse = null;
	/// <summary>
	/// Holds the text of an exception thrown while reading an APNS response; ShowAPNSDebug draws it
	/// only when enableAPNSDebug is set.
	/// </summary>
	private string			DEBUG_A_PNS = null;
	private GUIStyle		DEBUG_A_PNS_STYLE = new GUIStyle();
//	A_PNS debug parameters --end--
	
	public ARRect changeThemeRect;
	
	public ARRect tutorialButtonRect;
	
	public ARRect logoutButtonRect;
	
	public ARRect changeLanguageRect;
	
	public string contactEmail = string.Empty;
	public ARRect contactARRect;
	public string contactTextStyle = "SecondaryTextSmall";
	
	// Menu Related Styles
	private GUIStyle	bannerStyle;
	private GUIStyle	containerStyle;
	private GUIStyle	backgroundStyle;
	
	private GUIStyle	navButtonStyle;
	private GUIStyle	titleStyle;
	private GUIStyle	buttonStyle;
	private GUIStyle	contactStyle;
	private GUIStyle	subtitleStyle;
	
	/// <summary>
	/// Turns the component off at load, so the menu draws nothing until some other code enables it.
	/// </summary>
	private void Awake()
	{
		this.enabled = false;
	}
	
	// Use this for initialization
	void Start () {
		// Start runs only once, so the saved volume is read only once; later values come from the
		// scrollbar.
		this.sFXValue			= MenuManager.Instance.AppSettings.VolumeSFX;
		this.DEBUG_A_PNS_STYLE.normal.textColor	= Color.black;
	}
	
	/// <summary>
	/// Runs on each enable: reloads the push and location states, hides the APNS and location rows
	/// whatever the inspector set, parents the child rects and fetches styles.
	/// </summary>
	void OnEnable()
	{
		this.pushEnabled		= MenuManager.Instance.AppSettings.EnablePushNotifications;
		this.pushComparison		= this.pushEnabled;
		// Read from PlayerPrefs through the LocationEnabled property, which counts a missing key
		// as enabled.
		this.locationEnabled	= LocationEnabled;

		isAPNSButtonVisible		= false;
		isLocationButtonVisible	= false;
		
		InitRects ();
		InitStyles ();
		
		// Paired with the removal in OnDisable, so repeated enables do not stack handlers.
		LocalizationManager.Instance.onLanguageChanged += LanguageChanged;
	}
	
	private void InitRects()
	{
		// Makes these rects position relative to the container rect, so they follow it when it
		// moves.
		textRect.parent			= containerARRect;
		
		toggleRect.parent		= containerARRect;

		sliderRect.parent		= containerARRect;
		
		tutorialButtonRect.parent = containerARRect;
		
		logoutButtonRect.parent = containerARRect;
		
		contactARRect.parent	= containerARRect;
	}
	
	private void InitStyles()
	{
		bannerStyle		= MenuManager.Instance.menuSkin.FindStyle("BannerWindow");
		containerStyle	= MenuManager.Instance.menuSkin.FindStyle("ContainerWindow");
		backgroundStyle	= MenuManager.Instance.menuSkin.FindStyle("Background");
		
		navButtonStyle		= MenuManager.Instance.menuSkin.FindStyle("NavButton");
		titleStyle			= MenuManager.Instance.menuSkin.FindStyle("Title");
		buttonStyle			= MenuManager.Instance.menuSkin.FindStyle("NavButton");
		// Copied before changes, so clipping and word wrap do not alter the shared skin style.
		contactStyle		= new GUIStyle(MenuManager.Instance.menuSkin.FindStyle(this.contactTextStyle));
		contactStyle.clipping	= TextClipping.Overflow;
        contactStyle.wordWrap	= true;
		
		subtitleStyle		= new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("Subtitle"));
		subtitleStyle.alignment	= TextAnchor.MiddleRight;
	}
	
	void OnDisable()
	{
		// Skips the removal when no localization manager exists, since Instance may be null at
		// that point.
		if (LocalizationManager.Instance != null)
		{
			LocalizationManager.Instance.onLanguageChanged -= LanguageChanged;
		}
	}
	
	/// <summary>
	/// Only the banner style is fetched again; other styles keep the references from InitStyles.
	/// </summary>
	private void LanguageChanged(string language)
	{
		this.bannerStyle = MenuManager.Instance.menuSkin.FindStyle ("BannerWindow");
	}

	bool LocationEnabled
	{
		// Stored as 1 or 0; the default of 1 means a device with no saved value counts as enabled.
		get { return PlayerPrefs.GetInt("LocationEnabled", 1) == 1 ? true : false; }
		set { PlayerPrefs.SetInt("LocationEnabled", value ? 1 : 0); }
	}
	
	private void AlertClicked(string button)
	{
		// Any button text other than the localized Yes, including a null-free but different label,
		// turns push off; both push fields are set so ShowAPNS does not treat it as a change.
		if (button.Equals(LocalizationManager.Instance["App.External.Yes"]))
			pushEnabled = true;
		else
			pushEnabled = false;
		
		pushComparison = pushEnabled;
	}
	
	void OnGUI ()
	{
		GUI.skin = MenuManager.Instance.menuSkin;

		// Sizes the scrollbar from the slider rect height, with 10 as the floor. Example: height
		// 24 gives a thumb 24 high and 60 wide, with 24 overflow above and below; height 6 gives
		// 10 by 25.
		float sS = Math.Max (this.sliderRect.GetRectAR ().height, 10);
		GUI.skin.horizontalScrollbarThumb.fixedHeight = sS;
		GUI.skin.horizontalScrollbarThumb.fixedWidth = sS * 2.5f;
		GUI.skin.horizontalScrollbarThumb.overflow.top = (int)sS;
		GUI.skin.horizontalScrollbarThumb.overflow.bottom = (int)sS;
		GUI.skin.horizontalScrollbar.fixedHeight = sS;
		
		// Window ids are fixed: 0 for the banner, 1 for the container, 1000 for the background.
		GUI.Window (0, this.bannerARRect.GetRectAR(), 
			BannerWindow, 
			LocalizationManager.Instance["Menu.AppSettings.Banner.Title"], 
			bannerStyle);
		
		GUI.Window (1, this.containerARRect.GetRectAR(), 
			ContainerWindow, 
			string.Empty, 
			containerStyle);
		
		// Drawn last, but BackgroundWindow sends it to the back so it stays behind the other two.
		GUI.Window (1000, this.windowRect.GetRectAR(), 
			BackgroundWindow, string.Empty, 
			backgroundStyle);
	}
	
	void ContainerWindow (int id)
	{
		// Call order is draw order; later controls draw over earlier ones, so the debug labels sit
		// underneath.
		ShowAPNSDebug();
		ShowAPNS ();
		ShowLocation ();
		ShowVolume ();
		ShowLanguage ();
		ShowTheme ();
		ShowTutorial ();
		ShowLogout ();
		ShowContact ();
	}
	
	void BackgroundWindow(int id)
	{
		GUI.depth--;
		GUI.BringWindowToBack(id);
	}
	
	void BannerWindow(int id)
	{
		if (GUI.Button(navButtonARRect.GetRectAR (this.backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Back"], navButtonStyle))
		{
			// Hides any loading dialog before going back, so it does not stay on the next screen.
			DialogManager.Instance.HideDialog("LoadingDialog");
			MenuManager.Instance.onBack();
		}
		
		// The version label takes the app version and revision as format arguments of the
		// localized string.
		GUI.Label(versionRect.GetRectAR(), LocalizationManager.Instance["App.Version.Formatted", MenuManager.Instance.AppSettings.AppVersion, MenuManager.Instance.AppSettings.revision], subtitleStyle);
	}
	
	public void ShowAPNSDebug ()
	{
		if (this.enableAPNSDebug) {
			if (registerApnsTokenResponse != null && registerApnsTokenResponse.message != null)
			{
				// Both debug labels fill the whole area from its origin, so when both are set they
				// overlap.
				GUI.Label (new Rect (0, 0, Screen.width, Screen.height), registerApnsTokenResponse.message.ToString ());
			}
			
			if (DEBUG_A_PNS != null)
			{
				GUI.Label (new Rect (0, 0, Screen.width, Screen.height), DEBUG_A_PNS, DEBUG_A_PNS_STYLE);
			}
		}
	}
	
	public void ShowAPNS () 
	{
		if (isAPNSButtonVisible) 
		{
			GUI.Label (textRect.GetRectAR(enablePushTextPos), LocalizationManager.Instance["Menu.AppSettings.EnableAPNS.Text"], titleStyle);

			// The toggle value goes into pushResult; a change is taken into pushEnabled below, so a
			// failed request's togglePushEnabled reverts it.
			pushResult = GUI.Toggle (toggleRect.GetRectAR(enablePushPos), pushEnabled, pushEnabled ? LocalizationManager.Instance["Menu.AppSettings.APNSEnabled.On"] : LocalizationManager.Instance["Menu.AppSettings.APNSEnabled.Off"]); 
			
			// Runs before the change check below, so on the click frame the setting gets the old
			// value and takes the new one on the next frame.
			MenuManager.Instance.AppSettings.EnablePushNotifications = pushEnabled;
							
			// The branch runs once per change: both fields take the new value at once.
			if (pushResult != pushComparison) 
			{
				pushEnabled = pushComparison = pushResult;
				if (pushResult) 
				{
					// Only assigns the enable and disable callbacks; the register request is sent
					// when those callbacks are invoked.
					performAskIfEnableApns ();
				} 
				else 
				{
					disableApnsSelected ();
				}
			}
		}
	}
	
	public void ShowLocation ()
	{
		if (isLocationButtonVisible) 
		{
			GUI.Label (textRect.GetRectAR(enableLocationTextPos), LocalizationManager.Instance["Menu.AppSettings.EnableLocation.Text"], titleStyle);
			
			// The toggle returns locationEnabled unless it is clicked, so the comparison below
			// differs only on the click frame.
			locationComparison = GUI.Toggle (toggleRect.GetRectAR(enableLocationPos), locationEnabled, locationEnabled ? LocalizationManager.Instance["Menu.AppSettings.LocationEnabled.On"] : LocalizationManager.Instance["Menu.AppSettings.LocationEnabled.Off"]);
				
			if (locationComparison != locationEnabled)
			{
				locationEnabled = locationComparison;
				// Saves the new state to PlayerPrefs before the service broadcast, so the next
				// OnEnable reads the same value.
				LocationEnabled = locationEnabled;
					
				if (locationComparison) 
				{
					// DontRequireReceiver keeps the broadcast from logging an error when no child
					// handles StartService or StopService.
					LocationContainer.Instance.BroadcastMessage("StartService", SendMessageOptions.DontRequireReceiver);
				} 
				else 
				{
					LocationContainer.Instance.BroadcastMessage("StopService", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
	public void ShowVolume () 
	{
		GUI.Label (textRect.GetRectAR(enableSFXTextPos), LocalizationManager.Instance["Menu.AppSettings.EnableSoundFX.Text"], titleStyle);

		// Size 0 and range 0 to 1, so the scrollbar value is the volume fraction directly.
		sFXValue = GUI.HorizontalScrollbar (sliderRect.GetRectAR(enableSFXPos), sFXValue, 0, 0, 1);

		// Runs every frame, not only on change, so the stored volume and VolumeSettings always
		// match the scrollbar.
		MenuManager.Instance.AppSettings.VolumeSFX = sFXValue;
		
		VolumeSettings.SetVolume();
	}
	public void ShowLanguage ()
	{
		if (isLanguageButtonVisible) 
		{			
			GUI.Label (textRect.GetRectAR(changeLanguageTextPos), LocalizationManager.Instance.CurrentLocalLanguage, titleStyle);
			
			if (GUI.Button (changeLanguageRect.GetRectAR(), LocalizationManager.Instance["Menu.AppSettings.Button.ChangeLanguage"], buttonStyle)) 
			{
				DialogManager.Instance.ShowDialog< ChangeLanguageDialog > ( -10 );
			}
		}
	}

	public void ShowTheme ()
	{
		if (isThemeButtonVisible) 
		{
			string defaultTheme = ThemeManager.Instance.UserDefaultTheme;

			// An unset theme shows the localized no-default text instead of a blank label.
			if (string.IsNullOrEmpty (defaultTheme))
				defaultTheme = LocalizationManager.Instance ["Menu.AppSettings.Theme.NoDefaultTheme"];
			// Removes every occurrence of the prefix, for example "Theme - Dark" becomes "Dark".
			defaultTheme = defaultTheme.Replace ("Theme - ", string.Empty);

			GUI.Label (textRect.GetRectAR(this.defaultThemeTextPos), defaultTheme, titleStyle);
			
			if (GUI.Button(changeThemeRect.GetRectAR(), LocalizationManager.Instance ["Menu.AppSettings.Button.ChangeTheme"], buttonStyle))
			{
				DialogManager.Instance.ShowDialog<DefaultThemeSelectorDialog>(-10);
			}
		}
	}
	
	public void ShowTutorial ()
	{
		if (isTutorialButtonVisible) 
		{
			if (GUI.Button(tutorialButtonRect.GetRectAR(), LocalizationManager.Instance["Menu.AppSettings.Button.ReEnableTutorials"], buttonStyle))
			{
				// Tutorials are reset only after the user confirms; a cancel does nothing.
				DialogManager.Instance.ShowConfirm( delegate(bool ok) 
				{
					if (ok) 
					{
						EnableAllTutorials ();
                        DialogManager.Instance.ShowAlert (LocalizationManager.Instance["Dialog.Alert.Tutorial.Reset.Title"], LocalizationManager.Instance["Dialog.Alert.Tutorial.Reset.Message"]);
					}
				}, LocalizationManager.Instance["Dialog.Confirm.Tutorial.Title"], LocalizationManager.Instance["Dialog.Confirm.Tutorial.Message"]);
			}
		}
	}
	
	public void ShowLogout ()
	{
		string buttonTitle = LocalizationManager.Instance["Menu.AppSettings.Button.Logout"];
		
		// Account id 0 means no one is logged in, so the same button reads Login; performLogOut
		// then skips the server call.
		if (MenuManager.Instance.LoginAccountId == 0)
		{
			buttonTitle = LocalizationManager.Instance["Menu.AppSettings.Button.Login"];
		}
		
		if (GUI.Button(logoutButtonRect.GetRectAR(), buttonTitle, buttonStyle))
		{
			performLogOut ();
		}
	}
	
	public void ShowContact ()
	{
	}

	private void SetTutorialsStatus (bool status)
	{
		// Sets every tutorial in the menu manager's list to the same state.
		foreach (Tutorial tutorial in MenuManager.Instance.tutorials.tutorials) 
		{
			if (status) {
				TutorialContainer.EnableTutorial (tutorial.tutorialId);
			} 
			else 
			{
				TutorialContainer.DisableTutorial (tutorial.tutorialId);
			}
		}
	}
	
	private void EnableAllTutorials ()
	{
		SetTutorialsStatus (true);
	}
	
	public void performLogOut()
	{
		if (MenuManager.Instance.LoginAccountId != 0)
		{
			LogoutRequest request = new LogoutRequest();
			
			// Wires the loading dialog to the request's start and end, so it shows only while the
			// request is running.
			request.ExternalData = new APILoadingData( true, true, false, LocalizationManager.Instance["API.Load.Logout"]);
			request.OnRequestBegin += DialogManager.Instance.ShowLoading;
			request.OnRequestEnd += DialogManager.Instance.HideLoading;
			request.OnRequestError += OnLogoutFailed;
			request.OnRequestCompletion += onLogOutSuccess;
		
			APIHandler.Instance.MakeAPIRequest(request);
		}
		else
		{
			Logout(); 
		}
	}
	
	public void onLogOutSuccess(APIRequest obj)
	{
		ValtelorResponse response = obj.GetResponse<ValtelorResponse>();
		
		// A completed request can still carry an invalid or missing response, and that is treated
		// as a failure.
		if (response != null && response.valid)
		{
			ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Logged_Out);
			
			Logout();
		}
		else
		{
			ShowLogoutFailure();	
		}
	}
	
	private void OnLogoutFailed(APIRequest obj)
	{
		ShowLogoutFailure();
	}
	
	private void ShowLogoutFailure()
	{
        DialogManager.Instance.ShowAlert(LocalizationManager.Instance ["Dialog.Alert.LogoutError.Title"], LocalizationManager.Instance ["Dialog.Alert.LogoutError.Message"]);
	}
	
	private void Logout()
	{
		TwitterCombo.logout ();

		// Clears the saved GCM question so the next session asks again.
		PlayerPrefs.DeleteKey ("GCM_QUESTION");
			
		MenuManager.Instance.LoginStatus = false;
		MenuManager.Instance.LoginAccountId = 0;

		UserProfile activeProfile;

		// LoginAccountId is already 0 here, so this loads the profile saved under 0, then the
		// guest profile, then a new empty profile.
		if (!MenuManager.Instance.profiles.LoadProfileFromDisk( MenuManager.Instance.LoginAccountId, out activeProfile ))
		{
			if (!MenuManager.Instance.profiles.LoadGuestProfile(out activeProfile))
				activeProfile	= new UserProfile();
		}

		MenuManager.Instance.profiles.currentProfile	= activeProfile;
		
		// Clearing the back stack stops Back from going from the login menu to screens of the old
		// session.
		MenuManager.Navigation.ClearBackStack();
		
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LogInMenu);
	}

	public void performAskIfEnableApns ()
	{
		// Assignment replaces any handler set before, so only this menu's methods receive the
		// callbacks.
		EtceteraContainer.Instance.EnablePushNotificationSuccess = performRegisterApnsToken;
		EtceteraContainer.Instance.DisablePushNotificationSuccess = performDisableApnsToken;
	}
	
	public void enableApnsSelected ()
	{
	}
	
	public void disableApnsSelected ()
	{
	}
	
	private void performRegisterApnsToken (string deviceTokenForPush) 
	{
		RegisterApnsTokenRequest registerApnsTokenRequest =  new RegisterApnsTokenRequest();
		registerApnsTokenRequest.App = APIHandler.Instance.AppSettings.AppName;
		registerApnsTokenRequest.Token = deviceTokenForPush;
		registerApnsTokenRequest.OnRequestBegin += delegate(APIRequest obj) { DialogManager.Instance.ShowLoading(obj);};
		registerApnsTokenRequest.OnRequestEnd += delegate(APIRequest obj) { DialogManager.Instance.HideLoading(obj);};
		registerApnsTokenRequest.OnRequestCompletion += registerApnsTokenSuccess;
			
		// Error, failure and invalid outcomes each revert the toggle before showing their message,
		// so the UI matches the server state.
		registerApnsTokenRequest.OnRequestError += delegate(APIRequest obj) 
		{ 
			togglePushEnabled ();
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
		};
		
		registerApnsTokenRequest.OnRequestFailed += delegate(APIRequest obj) 
		{ 
			togglePushEnabled ();
            DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoInternet"], delegate {});
        };
		
		registerApnsTokenRequest.OnRequestInvalid += delegate(APIRequest obj) 
		{ 
			togglePushEnabled ();
			DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoAccountOfDeviceID"], delegate{});
		};
		
		registerApnsTokenRequest.ExternalData = new APILoadingData( true, true, false, LocalizationManager.Instance["API.Load.APNS.Enable"]);
		
		ValtelorAPI.RegisterApnsToken (registerApnsTokenRequest);
	}
	
	public void registerApnsTokenSuccess (APIRequest request) 
	{	
		
		try {
			
			// An exception here is kept as debug text instead of ending the callback.
			this.registerApnsTokenResponse = request.GetResponse<ValtelorResponse> ();
			
		}
		catch (Exception e) 
		{
			DEBUG_A_PNS = e.ToString ();
		}
		
		// A null response gives no message and leaves the toggle as it is.
		if (registerApnsTokenResponse!= null) 
		{
			if (registerApnsTokenResponse.valid) 
			{
				if (registerApnsTokenResponse.message.Length > 0) 
				{
					
				}
		
                DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.APNSEnable.Successful"], delegate{});
			} 
			else 
			{
				if (registerApnsTokenResponse.message.Length > 0)
				{
					Debug.Log (registerApnsTokenResponse.message.ToString ());
				}
				
				// The server rejected the token, so the toggle goes back to off.
				togglePushEnabled ();

                DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.Issue.APNS"], delegate{});
			}
		}
	}
	
	private void performDisableApnsToken (string error) 
	{
		RegisterApnsTokenRequest registerApnsTokenRequest = new RegisterApnsTokenRequest();
		registerApnsTokenRequest.App = APIHandler.Instance.AppSettings.AppName;
		// Turns push off on the server with an empty token and IsActive set to false.
		registerApnsTokenRequest.Token = string.Empty;
		registerApnsTokenRequest.IsActive = false;
		registerApnsTokenRequest.OnRequestBegin += delegate(APIRequest obj) { DialogManager.Instance.ShowLoading(obj);};
		registerApnsTokenRequest.OnRequestEnd += delegate(APIRequest obj) { DialogManager.Instance.HideLoading(obj);};
		registerApnsTokenRequest.OnRequestCompletion += disableApnsTokenSuccess;
		
		registerApnsTokenRequest.OnRequestError += delegate(APIRequest obj) 
		{ 
			togglePushEnabled ();
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
		};
		
		registerApnsTokenRequest.OnRequestFailed += delegate(APIRequest obj) 
		{
			togglePushEnabled ();
            DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoInternet"], delegate{});
		};
		
		registerApnsTokenRequest.OnRequestInvalid += delegate(APIRequest obj) 
		{
			togglePushEnabled ();
			DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], delegate{});
		};
		
		registerApnsTokenRequest.ExternalData = new APILoadingData( true, true, false, LocalizationManager.Instance["API.Load.APNS.Disable"]);

		ValtelorAPI.RegisterApnsToken (registerApnsTokenRequest);
	}
	
	public void disableApnsTokenSuccess (APIRequest request) 
	{	
		try {
			this.registerApnsTokenResponse = request.GetResponse<ValtelorResponse> ();
			
		} catch (Exception e) 
		{
			DEBUG_A_PNS = e.ToString ();
		}
		
		if (this.registerApnsTokenResponse != null) 
		{
			if (registerApnsTokenResponse.valid) 
			{
				if (registerApnsTokenResponse.message.Length > 0) 
				{
					Debug.Log (registerApnsTokenResponse.message.ToString ());
				}
				
				// The setting and stored token are changed only after the server accepts the
				// disable.
				MenuManager.Instance.AppSettings.EnablePushNotifications = false;
				
				if (PlayerPrefs.HasKey (EtceteraContainer.PUSH_TOKEN)) 
					PlayerPrefs.DeleteKey (EtceteraContainer.PUSH_TOKEN);

                DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.APNSDisable.Successful"], delegate{});
			} 
			else 
			{
				if (registerApnsTokenResponse.message.Length > 0)
				{
					Debug.Log (registerApnsTokenResponse.message.ToString ());
				}
				
				togglePushEnabled ();

                DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.Issue.APNS"], delegate{});
			}
		}		
	}
	
	private void togglePushEnabled ()
	{
		// Flips both fields together, so on the next frame the toggle returns the reverted value,
		// matches pushComparison and sends no new request.
		this.pushComparison = !this.pushEnabled;
		this.pushEnabled = this.pushComparison;
	}
}
