/*
 * Runs the sign-in screen, drawn with Unity's immediate-mode GUI: email/password, Facebook,
 * Twitter and guest ("Back") logins all build an API request with event handlers and send it
 * through ValtelorAPI. Every successful login ends in LoginSuccess or the guest completion
 * handler, then FetchProfile, which loads or creates the local profile and marks the user logged
 * in. The flag waitingForAPNS holds the WaitForAPNS coroutine until an optional push-notification
 * prompt is answered; it then syncs and navigates away. enterPressed is shared by all paths: set
 * when a request starts, cleared by failure handlers, so Enter cannot resend while a request is
 * pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Valtelor;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;

[RequireComponent(typeof(MessageListener))]
public class LogInMenu : MonoBehaviour {
	/// <summary>
	/// Fetched in Start; it routes "SetProgression" messages to SetProgression.
	/// </summary>
	private MessageListener messageListener;
	
    /// <summary>
    /// Inspector defaults are overwritten in OnEnable: email from the saved "lastEmail", password
    /// with an empty string.
    /// </summary>
    public string email = "email";
    public string password = "password";
	/// <summary>
	/// Written by afterGetFBToken when the server returns a non-empty token; cleared in OnEnable.
	/// </summary>
	private string MagicToken = string.Empty;

	/// <summary>
	/// Each position here is passed to GetRectAR of a shared ARRect, so one rect size serves
	/// several controls, e.g. navButtonARRect for all three banner buttons.
	/// </summary>
	public Vector2 backButtonPosition;
	public Vector2 signUpButtonPosition;
	public Vector2 signInButtonPosition;
	public ARRect navButtonARRect;
	public ARRect windowRect;
	public ARRect bannerARRect;
	public ARRect containerARRect;
	public Vector2 emailPosition;
	public Vector2 passwordPosition;
	public ARRect textFieldRect;
	public Vector2 emailLabelPosition;
	public Vector2 passwordLabelPosition;
	public ARRect textLabelRect;
	public ARRect facebookButtonRect;
	public ARRect twitterButtonRect;
	public ARRect orRect;
	public ARRect extraRect;
	
	/// <summary>
	/// Set when a login request starts and cleared by its failure handlers; OnGUI submits on Enter
	/// only while it is false.
	/// </summary>
	private bool enterPressed = false;
	
	/// <summary>
	/// Set by openFacebookLogInWeb; the next OnGUI shows one timed dialog and FacebookGUI clears it
	/// again.
	/// </summary>
	private bool onFacebookGUI = false;
	/// <summary>
	/// Set by performGetFBToken; an invalid login response then reopens the web Facebook page
	/// instead of showing an error.
	/// </summary>
	private bool standaloneFacebook = false;
	/// <summary>
	/// Set by performLogInWFacebook; an invalid login response then logs out of Facebook and
	/// retries instead of showing the server message.
	/// </summary>
	private bool mobileFacebook = false;
	
	/// <summary>
	/// Polled by WaitForAPNS. FetchProfile sets it true only when the push prompt is shown, and
	/// both answers clear it.
	/// </summary>
	private bool waitingForAPNS = true;
	
	/// <summary>
	/// Marks a Facebook login so LoginSuccess sends the Facebook success analytic once and clears
	/// it.
	/// </summary>
	private bool signinWFB = false;
	
	/// <summary>
	/// Last focused control name seen by SendAnalyticOnControlFocus, so each focus change is
	/// reported once rather than every frame.
	/// </summary>
	private string lastFocusedControl = string.Empty;

	/// <summary>
	/// True only when OnEnable finds no FIRST_RUN key; picks "register" versus "refresh" wording
	/// for push-token requests and dialogs.
	/// </summary>
	private bool firstRun;
	/// <summary>
	/// PlayerPrefs key: stored as 1 on the first enable on a device and rewritten to 0 on every
	/// later enable.
	/// </summary>
	public static string FIRST_RUN = "First_Run";
	
	/// <summary>
	/// Disabling in Awake keeps Start, OnEnable and OnGUI from running until the component is
	/// enabled.
	/// </summary>
	private void Awake() {
		enabled = false;
	}
	
	// Use this for initialization
	private void Start () {
		// RequireComponent guarantees the MessageListener is present, so this lookup does not
		// return null.
		messageListener = GetComponent<MessageListener>();
		messageListener.AddMessageAction("SetProgression", SetProgression);
		
		// These rects get containerARRect as parent; their controls are drawn inside the container
		// window in ContainerWindow.
		textFieldRect.parent = containerARRect;
		textLabelRect.parent = containerARRect;
		facebookButtonRect.parent = containerARRect;
		orRect.parent = containerARRect;
		
		DEBUG_A_PNS_STYLE.normal.textColor = Color.black;
	}
	
	/// <summary>
	/// Resets every flag and field on each enable, so reopening the menu never carries a
	/// half-finished login, focus state or stale token.
	/// </summary>
	private void OnEnable() {
		// Example: the first enable finds no key, stores 1 and sets firstRun true; every later
		// enable finds the key, stores 0 and sets it false.
		if (PlayerPrefs.HasKey(FIRST_RUN)) {
			PlayerPrefs.SetInt(FIRST_RUN, 0);
			firstRun = false;
		} else {
			PlayerPrefs.SetInt(FIRST_RUN, 1);
			firstRun = true;
		}
		
		enterPressed = false;

		onFacebookGUI = false;
		standaloneFacebook = false;
		mobileFacebook = false;
		
		waitingForAPNS = true;
		
		signinWFB = false;
	
		lastFocusedControl = string.Empty;
		
		MagicToken = string.Empty;
		
		// Prefills the email saved by LoginSuccess after a successful email login; empty when none
		// was saved.
		email = PlayerPrefs.GetString("lastEmail", string.Empty);
		password = string.Empty;

		// Styles are looked up on each enable rather than in Start, because OnGUI needs them from
		// the first frame after enabling.
		bannerStyle = MenuManager.Instance.menuSkin.FindStyle("BannerWindow");
		navButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
		
		levelTitleStyle = MenuManager.Instance.menuSkin.FindStyle("Title");
		fbButtonStyle = MenuManager.Instance.menuSkin.FindStyle("FBLoginButton");
		twButtonStyle = MenuManager.Instance.menuSkin.FindStyle("TwitterLoginButton");
		
		// Copies the "Title" style so centering the text for the "Or" label leaves the shared skin
		// style unchanged.
		extraTextStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("Title"));
		extraTextStyle.alignment = TextAnchor.MiddleCenter;
	}
	
	private void OnDisable() {
		// Stops pending waits such as WaitForAPNS, WebFBTokenCoroutine and
		// HideLoadingDialogCoroutine when the menu is hidden.
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Only updates text on a loading dialog that is already showing; the message's "Text"
	/// parameter becomes the dialog text.
	/// </summary>
	private void SetProgression(MessageParams message) {
		LoadingDialog dialog = DialogManager.Instance.GetDialog<LoadingDialog>();
		if (dialog != null && dialog.isActive()) {
			dialog.setMessage(message.GetParameter<string>("Text"));
		}
	}
	
	GUIStyle bannerStyle;
	GUIStyle navButtonStyle;

	GUIStyle levelTitleStyle;
	
	GUIStyle fbButtonStyle;
	GUIStyle twButtonStyle;
	
	GUIStyle extraTextStyle;
	
	/// <summary>
	/// OnGUI can run several times per frame (layout and repaint), so everything here runs per GUI
	/// event, not once per frame.
	/// </summary>
	void OnGUI () {
		GUI.skin = MenuManager.Instance.menuSkin;
		GUI.depth = 0;
		
		// Window ids 1, 2 and 1000 must stay distinct; GUI.Window tracks each window's state by
		// its id.
		GUI.Window(1, bannerARRect.GetRectAR(), BannerWindow, LocalizationManager.Instance["Menu.Login.Banner.Title"], bannerStyle);
		
		GUI.Window(2, containerARRect.GetRectAR(), ContainerWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("ContainerWindow"));
		
		if (onFacebookGUI) {
			FacebookGUI();
		}
		
		// Input.GetKey is true for every frame the key is held, so only the enterPressed gate
		// keeps a held Enter from sending repeated requests. With no key held, the current GUI
		// event's keyCode is checked as well, catching a Return event that reaches the GUI while
		// the key state reads false.
		if (Input.GetKey(KeyCode.KeypadEnter) || Input.GetKey(KeyCode.Return)) {
			if (!enterPressed) {
				Debug.Log("Pressed Enter");
				onLogInClicked();
			}
		} else {
			if (!enterPressed) {
				Event e = Event.current;
				if (e.keyCode == KeyCode.Return) {
					Debug.Log("Pressed Enter");
					onLogInClicked();
				}
			}
		}
		
		// Drawn last but pushed behind the other windows by BackgroundWindow, so the background
		// never covers the banner or container.
		GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
	}
	
	/// <summary>
	/// Shows a 5-second notice once, then clears the flag so the next OnGUI call does not queue the
	/// dialog again.
	/// </summary>
	private void FacebookGUI() {
		DialogManager.Instance.ShowTimedDialog(5, LocalizationManager.Instance["Dialog.Timed.ReturnHere"], ()=>{});
		onFacebookGUI = false;
	}
	
	private void BackgroundWindow(int id) {
		GUI.depth -= 1;
		GUI.BringWindowToBack(id);
	}
	
	/// <summary>
	/// "Back" does not navigate back: it starts a guest login through logInGuestAccount.
	/// </summary>
	private void BannerWindow(int id) {
		if (GUI.Button(navButtonARRect.GetRectAR(backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Back"], navButtonStyle)) {
			StartCoroutine(logInGuestAccount());
		}
		
		if (GUI.Button(navButtonARRect.GetRectAR(signUpButtonPosition), LocalizationManager.Instance["Menu.Navigation.SignUp"], navButtonStyle)) {
			ValtelorAPI.SendAnalytic("Sign_In_Sign_Up_Pressed");
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.SignUpMenu);
		}
		
		if (GUI.Button(navButtonARRect.GetRectAR(signInButtonPosition), LocalizationManager.Instance["Menu.Navigation.SignIn"], navButtonStyle)) {
			ValtelorAPI.SendAnalytic("Sign_In_Sign_In_Pressed");
			onLogInClicked();
		}
	}
	
	/// <summary>
	/// GUI.SetNextControlName must come directly before the field it names; the names "email" and
	/// "password" are what SendAnalyticOnControlFocus matches.
	/// </summary>
	private void ContainerWindow(int id) {
		
		if (GUI.Button(facebookButtonRect.GetRectAR(), string.Empty, fbButtonStyle)) {
            onLogInWFacebookClicked();
        }

        if (GUI.Button(twitterButtonRect.GetRectAR(), string.Empty, twButtonStyle)) {
            onLogInWTwitterClicked();
        }
		
		GUI.Label(orRect.GetRectAR(), LocalizationManager.Instance["Menu.Login.Or"], extraTextStyle);
		
		GUI.Label(textLabelRect.GetRectAR(emailLabelPosition), LocalizationManager.Instance["Menu.Login.Email.Default"], levelTitleStyle);
		GUI.SetNextControlName("email");
		email = GUI.TextField(textFieldRect.GetRectAR(emailPosition), email);
		
		GUI.Label(textLabelRect.GetRectAR(passwordLabelPosition), LocalizationManager.Instance["Menu.Login.Password.Default"], levelTitleStyle);
		GUI.SetNextControlName("password");
		password = GUI.PasswordField(textFieldRect.GetRectAR(passwordPosition), password, '*');

		SendAnalyticOnControlFocus();
	}
	
	/// <summary>
	/// Switching focus to an unnamed control, or losing focus, sends nothing but still updates
	/// lastFocusedControl, so a later return to a field is reported again.
	/// </summary>
	private void SendAnalyticOnControlFocus() {
		var focusedControl = GUI.GetNameOfFocusedControl();
		if (focusedControl != lastFocusedControl) {
			switch (focusedControl) {
			case "email":
				ValtelorAPI.SendAnalytic("Sign_In_Email_Field_Pressed");
				break;
			case "password":
				ValtelorAPI.SendAnalytic("Sign_In_Password_Field_Pressed");
				break;
			}
			
			lastFocusedControl = focusedControl;
		}
	}
	
	/// <summary>
	/// A valid Facebook session goes straight to the server login; otherwise the Facebook SDK login
	/// runs first and the server login starts in its success callback.
	/// </summary>
	public void onLogInWFacebookClicked() {
		ValtelorAPI.SendAnalytic("Sign_In_FB_Pressed");
		if (FacebookContainer.Instance.IsSessionValid) {
			performLogInWFacebook();
		} else {
			FacebookContainer.Instance.performFacebookLogIn(()=>{
				performLogInWFacebook();
			}, null);
		}
	}

    /// <summary>
    /// Both callbacks are assigned before Login so the result lands in LoginViaTwitter or
    /// LoginViaTwitterFailed; assignment replaces any earlier handlers.
    /// </summary>
    public void onLogInWTwitterClicked() {
        TwitterContainer.Instance.LogInSuccess = LoginViaTwitter;
        TwitterContainer.Instance.LogInFailure = LoginViaTwitterFailed;

        TwitterContainer.Instance.Login();
    }

	/// <summary>
	/// Application.ExternalCall calls the JavaScript function "getFacebookToken" in the hosting web
	/// page; the coroutine is started by name and waits for the token it delivers.
	/// </summary>
	private void getWebFBToken()
	{
		DialogManager.Instance.ShowLoading(true,true,false, LocalizationManager.Instance["Dialog.Loading.ContactingFacebook"]);
		Application.ExternalCall("getFacebookToken");
		StartCoroutine("WebFBTokenCoroutine");
	}

	private System.Collections.IEnumerator WebFBTokenCoroutine()
	{
		// Polls once per frame until FacebookContainer reports the web token, then starts the
		// server login with it.
		while (!FacebookContainer.Instance.webTokenSet) {
			yield return null;
		}
		performLogInWFacebook();
	}

	
	/// <summary>
	/// Asks the server for a stored Facebook token. standaloneFacebook makes a later invalid login
	/// reopen the web page, and afterGetFBToken continues the flow.
	/// </summary>
	private void performGetFBToken() {
		enterPressed = true;
		standaloneFacebook = true;
		
		GetFBTokenRequest request = new GetFBTokenRequest();
		
		request.OnRequestBegin += (APIRequest obj) => {
			DialogManager.Instance.ShowLoading(obj);
		};
		
		request.OnRequestCompletion += afterGetFBToken;
		
		request.OnRequestError += (APIRequest obj) => {
			ValtelorAPI.SendAnalytic("Sign_In_Sign_In_FB_Failed");
			DialogManager.Instance.HideLoading(request);
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
			enterPressed = false;
		};
		
		request.OnRequestFailed += (APIRequest obj) => {
			ValtelorAPI.SendAnalytic("Sign_In_Sign_In_FB_Failed");
			DialogManager.Instance.HideLoading(request);
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NoInternet"], ()=>{});
			enterPressed = false;
		};
		
		request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.SignIn"]);
		
		ValtelorAPI.GetFBToken(request);
	}
	
	/// <summary>
	/// A null response or empty token hides the loading dialog, re-enables Enter and sends the user
	/// to the web Facebook sign-in; a non-empty token goes on to performLogInWFacebook.
	/// </summary>
	private void afterGetFBToken(APIRequest request) {
		TokenResponse response = request.GetResponse<TokenResponse>();
		
		if (response != null) {
			if (response.getToken() != string.Empty) {
				MagicToken = response.getToken();
				performLogInWFacebook();
			} else {
				DialogManager.Instance.HideLoading(request);
				enterPressed = false;

				openFacebookLogInWeb();
			}	
		} else {
			DialogManager.Instance.HideLoading(request);
			enterPressed = false;
			openFacebookLogInWeb();
		}
	}

	/// <summary>
	/// The flags are set before sending so LoginSuccess can tell a Facebook login: signinWFB drives
	/// the success analytic and mobileFacebook the logout-and-retry on an invalid response.
	/// </summary>
	public void performLogInWFacebook() {
		mobileFacebook = true;
		onFacebookGUI = false;
		enterPressed = true;
		signinWFB = true;

		LoginWFacebookRequest request = new LoginWFacebookRequest();
		request.AppName = MenuManager.Instance.AppSettings.AppName;
		// Uses the SDK's access token and the last known location from LocationContainer.
		request.Token = FacebookContainer.Instance.AccessToken;
		request.Latitude = LocationContainer.Instance.LastLatitude;
		request.Longitude = LocationContainer.Instance.LastLongitude;
		
		//Perform Analytic on Device
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Login_FB_Android);
		
		request.OnRequestBegin += (APIRequest obj) => {
			DialogManager.Instance.ShowLoading(obj);
		};
		
		// OnRequestEnd hides the loading dialog, so the error and failure handlers below only
		// report and reset enterPressed.
		request.OnRequestEnd += (APIRequest obj) => {
			DialogManager.Instance.HideLoading(obj);
		};
		
		request.OnRequestCompletion += LoginSuccess;
		
		request.OnRequestError += (APIRequest obj) => {
			ValtelorAPI.SendAnalytic("Sign_In_Sign_In_FB_Failed");
			DEBUG_A_PNS = obj.Response.ToString();
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
			enterPressed = false;
		};
		
		request.OnRequestFailed += (APIRequest obj) => {
			ValtelorAPI.SendAnalytic("Sign_In_Sign_In_FB_Failed");
			DEBUG_A_PNS = obj.Response.ToString();
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NoInternet"], ()=>{});
			enterPressed = false;
		};
		
		request.OnRequestInvalid += (APIRequest obj) => {
			ValtelorAPI.SendAnalytic("Sign_In_Sign_In_FB_Failed");
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.FBLoginFailed"], ()=>{});
			enterPressed = false;
		};
		
		request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.SignIn"]);
		
		ValtelorAPI.LoginWFacebook(request);
	}
	
	/// <summary>
	/// Empty email or password shows a hint and returns before enterPressed is set, so no request
	/// goes out.
	/// </summary>
	public void onLogInClicked() {
		if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)) {
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NeedEmailAndPassword"], ()=>{});
			return;
		}
		
		enterPressed = true;
        // LoginSuccess later casts the request back to LoginRequestEncoded to read the plain
        // username, so this type matters for saving "lastEmail".
        LoginRequestEncoded request = new LoginRequestEncoded();
		request.Username = email;
		request.Password = password;
		request.AppName = MenuManager.Instance.AppSettings.AppName;
		request.Latitude = LocationContainer.Instance.LastLatitude;
		request.Longitude = LocationContainer.Instance.LastLongitude;
		
		request.OnRequestBegin += obj => DialogManager.Instance.ShowLoading(obj);
		
		request.OnRequestEnd += (APIRequest obj) => {
			DialogManager.Instance.HideLoading(obj);
		};
		
		request.OnRequestCompletion += LoginSuccess;
		
		// Error is for a server fault, Failed for no connection, Invalid for a rejected request;
		// each shows its own message and re-enables Enter.
		request.OnRequestError += (APIRequest obj) => {
			DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
			Debug.Log(obj.Response);
			enterPressed = false;
                };
		
		request.OnRequestFailed += (APIRequest obj) => {
			DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NoInternet"], ()=>{});
			enterPressed = false;
		};
		
		request.OnRequestInvalid += (APIRequest obj) => {
			DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NeedEmailAndPassword"], ()=>{});
			enterPressed = false;
		};
		
		request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.SignIn"]);
		ValtelorAPI.Login(request);
		
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Login_Valtelor);
	}
	
	/// <summary>
	/// Opens the external browser on the host's Facebook sign-in page with this device's id in the
	/// query, then flags OnGUI to show the "return here" notice.
	/// </summary>
	private void openFacebookLogInWeb()
	{
        Application.OpenURL(MenuManager.Instance.AppSettings.HostMachine + "/assets/1-0-0/ctx/FacebookSignin.html?deviceId=" + MenuManager.Instance.UniqueDeviceID);
		onFacebookGUI = true;
	}

    /// <summary>
    /// Shared completion handler for email, Facebook and Twitter logins. A valid response records
    /// the account and device ids and continues to FetchProfile; an invalid one takes a branch by
    /// login kind; a null response shows a generic failure.
    /// </summary>
    private void LoginSuccess(APIRequest request) {
		ProfileResponse response = request.GetResponse<ProfileResponse>();
		
		if (response != null) {
			if (response.valid) {
				MenuManager.Instance.LoginAccountId = response.profileInfo.accountId;
				MenuManager.Instance.LoginDeviceID = MenuManager.Instance.UniqueDeviceID;

				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Login_Success);
				if (signinWFB) {
					ValtelorAPI.SendAnalytic("Sign_In_Sign_In_FB_Success");
					signinWFB = false;
				}
				
				// The cast yields null for LoginWFacebookRequest, so only email and Twitter logins
				// can reach the "lastEmail" save.
				LoginRequestEncoded accountRequest = request as LoginRequestEncoded;
				
				// Twitter logins are skipped so the generated Twitter address is not prefilled on
				// the next visit.
				if (accountRequest != null && !this.loggedInViaTwitter) {
					PlayerPrefs.SetString("lastEmail", accountRequest.GetUsernameUnencoded());
				}
				
				// Cleared on every valid login so a later email login is not treated as Twitter.
				this.loggedInViaTwitter = false;
				
				// Create a profile for this account
				FetchProfile(response.profileInfo, false);
				
				return;
			} else if (!response.valid) {
                // Hide and unlock first so every branch below leaves the form usable again.
                DialogManager.Instance.HideLoading(request);
                enterPressed = false;
				if (standaloneFacebook) {
					openFacebookLogInWeb();
				} else 	{
					ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Login_Failed);

					if (mobileFacebook) {
						// Logs out of Facebook, logs in again and retries the server login; the
						// inner callback clears mobileFacebook after starting the retry.
						FacebookContainer.Instance.performFacebookLogout( ()=> {
							FacebookContainer.Instance.performFacebookLogIn(()=>{
								performLogInWFacebook();
								mobileFacebook = false;
							}, null);
						});
						mobileFacebook = false;
					} else {
						// A non-empty server message is shown as is; otherwise the localized
						// generic failure text.
						if (response.message.Length > 0) {
                            DialogManager.Instance.ShowTimedDialog(2, response.message.ToString(), () => {});
						} else {
                            DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.LoginFailed"], ()=>{});
						}
					}
					
					if (response.message.Length > 0) {
						Debug.Log(response.message.ToString());
					}
				}
			}
		} else {
			DialogManager.Instance.HideLoading(request);
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.LoginFailed"], ()=>{});
		}
	}
	
	/// <summary>
	/// Loads the profile stored on disk for LoginAccountId; when none exists, builds a new one and
	/// fills its ids, names and image from the server's profile info. It then marks the user logged
	/// in, saves the profile and, if the push question was never answered, asks it before
	/// WaitForAPNS continues.
	/// </summary>
	private void FetchProfile(ProfileInfoResponse account, bool guest) {
		
		UnityEngine.Debug.LogWarning("Using profile from disk loading...");
		
		int accountId = MenuManager.Instance.LoginAccountId;
		
		UserProfile currentProfile = null;
		
		// The account argument is only read in this not-found branch; a profile found on disk
		// keeps its own names and image.
		if ( !MenuManager.Instance.profiles.LoadProfileFromDisk(accountId, out currentProfile) ) {
			Debug.LogWarning("Profile couldn't be found. Copying guest and changing profile info");
			
			LoginGuestAccount(out currentProfile);
			
			currentProfile.accountId = accountId;
			currentProfile.profileInfo.accountId = accountId;
			currentProfile.username = account.getUsername();
			currentProfile.profileInfo.username = account.getUsername();
			currentProfile.profileInfo.display = account.getDisplay();
			currentProfile.profileInfo.locationDisplay = account.getLocationDisplay();
			currentProfile.profileInfo.profileImage = account.getProfileImage();
			
			// The second argument is true only for a newly created profile.
			MenuManager.Instance.profiles.UpdateProfile(currentProfile, true);
			MenuManager.Instance.profiles.currentProfile = currentProfile;
		} else {
			Debug.LogWarning("Profile was found. Updating profile container..");
			
			MenuManager.Instance.profiles.UpdateProfile(currentProfile);
			MenuManager.Instance.profiles.currentProfile = currentProfile;
		}
		
		Debug.LogWarning("Marking user as logged in...");
		MenuManager.Instance.LoginStatus = true;
		
		// Saves under currentProfile.accountId, the same id set just above in either branch.
		MenuManager.Instance.profiles.SaveProfileToDisk(MenuManager.Instance.profiles.currentProfile.accountId);
		
		// Cleared first so WaitForAPNS runs straight through when no question is needed; the
		// "GCM_QUESTION" key exists once either answer has been chosen, so the prompt appears at
		// most once per device.
		waitingForAPNS = false;

		if (!PlayerPrefs.HasKey("GCM_QUESTION")) {
			waitingForAPNS = true;
			performAskIfEnableGCM();
		}
		
		StartCoroutine(WaitForAPNS(guest));
	}
	
	/// <summary>
	/// Checks the flag once per frame, at end of frame. guest true leads to WelcomeGuest, false to
	/// ResumeStartUp.
	/// </summary>
	private IEnumerator WaitForAPNS(bool guest) {
		
		while(waitingForAPNS) {
			yield return new WaitForEndOfFrame();
		}
		
		if (guest) {
			yield return StartCoroutine(WelcomeGuest());
		} else {
			yield return StartCoroutine(ResumeStartUp());
		}
		
		yield break;
	}
	
	/// <summary>
	/// Only creates a blank UserProfile; FetchProfile fills in the account fields.
	/// </summary>
	private void LoginGuestAccount(out UserProfile profile) {
		profile = new UserProfile();
	}
	
	/// <summary>
	/// Subscribes to the registration event before showing the choice, so the token obtained after
	/// "Yes" reaches performRegisterGCMToken.
	/// </summary>
	public void performAskIfEnableGCM() {
		GoogleCloudMessagingManager.registrationSucceededEvent += performRegisterGCMToken;
		
		DialogManager.Instance.ShowChoice(LocalizationManager.Instance["Dialog.Choice.EnablePushNotification.Title"], LocalizationManager.Instance["Dialog.Choice.EnablePushNotification.Message"],
			false, false,
			LocalizationManager.Instance["Dialog.Choice.Positive.Yes"], ()=>{
			enableGCMSelected();
		},
			LocalizationManager.Instance["Dialog.Choice.Negative.No"], ()=>{
			disableGCMSelected();
		});

	}
	
	/// <summary>
	/// Stores 1 and releases WaitForAPNS at once; token registration runs on its own when the
	/// registration event fires.
	/// </summary>
	public void enableGCMSelected() {
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.GCM_Android_Enabled);
		GCMManager.Instance.register();
		PlayerPrefs.SetInt("GCM_QUESTION", 1);
		waitingForAPNS = false;
	}
	
	/// <summary>
	/// Stores 0 so the question is not asked again, turns push notifications off in settings and
	/// deletes any saved push token.
	/// </summary>
	public void disableGCMSelected() {
		enterPressed = false;
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.GCM_Android_Disabled);
		MenuManager.Instance.LoginStatus = true;
		MenuManager.Instance.AppSettings.EnablePushNotifications = false;
		if (PlayerPrefs.HasKey(GCMManager.PUSH_TOKEN)) {
			PlayerPrefs.DeleteKey(GCMManager.PUSH_TOKEN);
		}
		PlayerPrefs.SetInt("GCM_QUESTION", 0);
		waitingForAPNS = false;
	}
	
	/// <summary>
	/// Sends the registration id to the server as push type "GCM"; the loading text reads
	/// "register" on first run and "refresh" otherwise.
	/// </summary>
	public void performRegisterGCMToken(string registrationId) {
		RegisterNotificationTokenRequest request = new RegisterNotificationTokenRequest();
		request.Token = registrationId;
		request.PushType = "GCM";
		
		request.OnRequestBegin += obj => DialogManager.Instance.ShowLoading(obj);
		request.OnRequestEnd += obj => DialogManager.Instance.HideLoading(obj);
		request.OnRequestCompletion += registerGCMTokenSuccess;
		request.OnRequestError += (APIRequest obj) => {
			DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
			enterPressed = false;
		};
		request.OnRequestFailed += (APIRequest obj) => {
			DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NoInternet"], ()=>{});
			enterPressed = false;
		};
		request.OnRequestInvalid += (APIRequest obj) => {
			DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], ()=>{});
			enterPressed = false;
		};
		
		if (firstRun) {
			request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.GCM.Register"]);
		} else {
			request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.GCM.Refresh"]);
		}
		
		ValtelorAPI.RegisterNotificationToken(request);
	}
	
	ValtelorResponse registerGCMTokenResponse = null;
	/// <summary>
	/// The response is kept in a field, and a parse exception is written to DEBUG_A_PNS instead of
	/// being thrown; a null response shows nothing.
	/// </summary>
	public void registerGCMTokenSuccess(APIRequest request) {
		try {
			registerGCMTokenResponse = request.GetResponse<ValtelorResponse>();
		} catch (Exception e) {
			DEBUG_A_PNS = e.ToString();
		}
		if (registerGCMTokenResponse != null) {
			if (registerGCMTokenResponse.valid) {
				
				if (registerGCMTokenResponse.message.Length > 0) {
					Debug.Log (registerGCMTokenResponse.message.ToString());
				}
				
				string message = string.Empty;
				
				if (firstRun) {
					message = LocalizationManager.Instance["Dialog.Timed.APNSEnable.Successful"];
				} else {
					message = LocalizationManager.Instance["Dialog.Timed.RefreshPushToken.Successful"];
				}
				
				// On success LoginStatus is set and Enter unlocked only after the timed dialog
				// closes; on an invalid response Enter unlocks immediately.
				DialogManager.Instance.ShowTimedDialog(2, message, ()=>{
					enterPressed = false;
					MenuManager.Instance.LoginStatus = true;
				});
			} else {
				enterPressed = false;
				
				if (registerGCMTokenResponse.message.Length > 0) {
					Debug.Log (registerGCMTokenResponse.message.ToString());
				}
				
				DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.Issue.APNS"], ()=>{
					MenuManager.Instance.LoginStatus = true;
				});
			}
		}
	}
	
	/// <summary>
	/// Only assigns performRegisterApnsToken as the success callback for enabling push
	/// notifications; it shows no prompt itself.
	/// </summary>
	public void performAskIfEnableApns() {
		EtceteraContainer.Instance.EnablePushNotificationSuccess = performRegisterApnsToken;
	}
	
	public void enableApnsSelected() {
		waitingForAPNS = false;
	}
	
	public void disableApnsSelected() {
		waitingForAPNS = false;
	}
	
	/// <summary>
	/// iOS counterpart of performRegisterGCMToken; the app name comes from APIHandler's settings,
	/// and its error handlers leave hiding the loading dialog to OnRequestEnd.
	/// </summary>
	private void performRegisterApnsToken(string deviceTokenForPush) {
		RegisterApnsTokenRequest request = new RegisterApnsTokenRequest();
		request.App = APIHandler.Instance.AppSettings.AppName;
		request.Token = deviceTokenForPush;
		
		request.OnRequestBegin += obj => DialogManager.Instance.ShowLoading(obj);
		request.OnRequestEnd += obj => DialogManager.Instance.HideLoading(obj);
		request.OnRequestCompletion += registerApnsTokenSuccess;
		request.OnRequestError += (APIRequest obj) => {
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
			enterPressed = false;
		};
		request.OnRequestFailed += (APIRequest obj) => {
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NoInternet"], ()=>{});
			enterPressed = false;
		};
		request.OnRequestInvalid += (APIRequest obj) => {
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], ()=>{});
			enterPressed = false;
		};
		
		if (firstRun) {
			request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.APNS.Register"]);
		} else {
			request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.APNS.Refresh"]);
		}
		
		ValtelorAPI.RegisterApnsToken(request);
	}
	
	ValtelorResponse registerApnsTokenResponse = null;
	/// <summary>
	/// Same flow as registerGCMTokenSuccess, with its own response field and the same messages.
	/// </summary>
	public void registerApnsTokenSuccess(APIRequest request) {
		try {
			registerApnsTokenResponse = request.GetResponse<ValtelorResponse>();
		} catch (Exception e) {
			DEBUG_A_PNS = e.ToString();
		}
		if (registerApnsTokenResponse != null) {
			if (registerApnsTokenResponse.valid) {
				
				if (registerApnsTokenResponse.message.Length > 0) {
					Debug.Log (registerApnsTokenResponse.message.ToString());
				}
				
				string message = string.Empty;
				
				if (firstRun) {
					message = LocalizationManager.Instance["Dialog.Timed.APNSEnable.Successful"];
				} else {
					message = LocalizationManager.Instance["Dialog.Timed.RefreshPushToken.Successful"];
				}
				
				DialogManager.Instance.ShowTimedDialog(2, message, () =>{
					enterPressed = false;
					MenuManager.Instance.LoginStatus = true;
				});
			} else {
				enterPressed = false;
				
				if (registerApnsTokenResponse.message.Length > 0) {
					Debug.Log (registerApnsTokenResponse.message.ToString());
				}
				
				DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.Issue.APNS"], ()=>{
					MenuManager.Instance.LoginStatus = true;
				});
			}
		}
	}
	
	/// <summary>
	/// Clearing the back stack after the dialog keeps navigation from returning to this login menu.
	/// </summary>
	public void GotoSavedLevelsMenu(string message) {
		DialogManager.Instance.ShowTimedDialog(2, message, () => {
			MenuManager.Instance.LoginStatus = true;
			MenuManager.Navigation.ClearBackStack();
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MySavedLevels);
		});
	}
	
	public void GotoMainMenu(string message) {
		DialogManager.Instance.ShowTimedDialog(2, message, () => {
			MenuManager.Instance.LoginStatus = true;
			MenuManager.Navigation.ClearBackStack();
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu);
		});
	}
	
	/// <summary>
	/// Waits until the login loading dialog closes and any sync already running ends. It then runs
	/// StartSync(true, false) under a "get updates" loading dialog, waits for that sync to end, and
	/// goes to saved levels on contest builds or the main menu otherwise.
	/// </summary>
	public IEnumerator ResumeStartUp() {
		
		LoadingDialog loadingDialog = DialogManager.Instance.GetDialog<LoadingDialog>();
		while(loadingDialog.isActive()) {
			yield return null;
		}
		
		DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["API.Load.GetUpdates"]);
		while (UpdaterService.Instance.SyncStatus != UpdaterServiceSyncStatus.Nothing) {
			yield return null;
		}
		UpdaterService.Instance.StartSync(true, false);
		while (UpdaterService.Instance.SyncStatus != UpdaterServiceSyncStatus.Nothing) {
			yield return null;
		}
		DialogManager.Instance.HideDialog<LoadingDialog>();
		
		if (MenuManager.Instance.AppSettings.ContestBuild) {
			GotoSavedLevelsMenu(LocalizationManager.Instance["Startup.Login.Successful"]);
		} else {
			GotoMainMenu(LocalizationManager.Instance["Startup.Login.Successful"]);
		}
	}

    /// <summary>
    /// Twitter username captured in LoginViaTwitter and used as the account name by
    /// SignupViaTwitter.
    /// </summary>
    private string _name = string.Empty;
    
    /// <summary>
    /// Set by LoginViaTwitter and read and cleared by LoginSuccess to skip saving "lastEmail".
    /// </summary>
    private bool loggedInViaTwitter = false;

    /// <summary>
    /// Derives stable credentials from the Twitter name and device id, so the same user on the same
    /// device always maps to one account. Example: name "a b" and device id "d1" give the local
    /// part "a_b_d1" before the fixed domain.
    /// </summary>
    private void LoginViaTwitter(string username) {

        //get the username
        _name = TwitterContainer.Instance.Username;

        this.email = string.Format("{0}_{1}@valtelor.example", _name, MenuManager.Instance.UniqueDeviceID);
        // Replaces spaces in both the Twitter name and the device id part.
        this.email = this.email.Replace(" ", "_");

        // Every Twitter-derived account gets this same fixed password.
        this.password = "TWITTER_ACCOUNT_PASSWORD_PLACEHOLDER";

        this.loggedInViaTwitter = true;


        // Create account
        SignupViaTwitter();
    }

    /// <summary>
    /// Tries to create the account, then logs in with the same credentials through onLogInClicked.
    /// Both completion and error go on to the login, so an error here still leads to a login
    /// attempt.
    /// </summary>
    private void SignupViaTwitter() {
        // A default-constructed LocationInfo, so both coordinates sent are zero.
        var location = new LocationInfo();

        var request = new SignupFullNameRequestEncoded();
        request.Name = this._name;
        request.Email = this.email;
        request.Password = this.password;
        request.Latitude = location.latitude;
        request.Longitude = location.longitude;
        request.AppVersion = MenuManager.Instance.AppSettings.AppVersion;

        request.OnRequestBegin += DialogManager.Instance.ShowLoading;
        request.OnRequestEnd += DialogManager.Instance.HideLoading;
        request.OnRequestError += obj => {
            onLogInClicked();
        };
        request.OnRequestCompletion += obj => {
            onLogInClicked();
        };

        request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.SignIn"]);

        ValtelorAPI.Signup(request);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.SignUp_Valtelor);
    }

    /// <summary>
    /// Logs the error with a stack trace, closes any loading dialog and re-enables Enter so the
    /// form can be used again.
    /// </summary>
    private void LoginViaTwitterFailed(string error) {
        Debug.LogError(error);
        var trace = new System.Diagnostics.StackTrace();
        Debug.LogError("Stack Trace: " + trace.ToString());

        DialogManager.Instance.HideDialog<LoadingDialog>();

        DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.TwitterLoginFailure"], () => {
        });

        enterPressed = false;
    }
	
	/// <summary>
	/// Logs in with credentials derived from the device id. Valid goes to FetchProfile as a guest;
	/// an invalid response, or an invalid request, creates the guest account first. The coroutine
	/// only sends the request and ends; the handlers do the rest.
	/// </summary>
	private IEnumerator logInGuestAccount() {
		
		LoginRequestEncoded request = new LoginRequestEncoded();
		request.Username = MenuManager.Instance.UniqueDeviceID + "@valtelor.example";
		request.Password = "GUEST_ACCOUNT_PASSWORD_PLACEHOLDER";
		request.AppName = MenuManager.Instance.AppSettings.AppName;
		request.Latitude = LocationContainer.Instance.LastLatitude;
		request.Longitude = LocationContainer.Instance.LastLongitude;
		
		request.OnRequestCompletion += (APIRequest RequestType) => {
			// Reads the response from the captured request rather than from the handler's
			// parameter.
			ProfileResponse response = request.GetResponse<ProfileResponse>();
				
			if (response != null) {
				if (response.valid) {
					MenuManager.Instance.LoginAccountId = response.profileInfo.accountId;
					MenuManager.Instance.LoginDeviceID = MenuManager.Instance.UniqueDeviceID;

					ValtelorAPI.SendAnalytic("Sign_In_Sign_In_Skip_Success");
					
					// Create a profile for this guest account
					FetchProfile(response.profileInfo, true);
				} else if (!response.valid) {
					DialogManager.Instance.HideLoading(request);
					StartCoroutine(createGuestAccount());
				}
			}
		};
		
		request.OnRequestError += (APIRequest obj) => {
			DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
			Debug.Log(obj.Response);
		};
		
		request.OnRequestFailed += (APIRequest obj) => {
			DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NoInternet"], ()=>{});
		};
		
		request.OnRequestInvalid += (APIRequest obj) => {
			DialogManager.Instance.HideLoading(obj);
			
			StartCoroutine(createGuestAccount());
		};
		
		request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.SignIn"]);
		
		ValtelorAPI.Login(request);
		
		yield return null;
		
		yield break;
	}
	
	/// <summary>
	/// Registers the device-id guest account under a random display name. Example: random.Next()
	/// returning 123456789 gives 123456789 % 10000 = 6789, so the name is "Guest-6789"; since
	/// Next() is never negative, the suffix is 0 to 9999.
	/// </summary>
	private IEnumerator createGuestAccount() {
		
		// Default-constructed, so the signup sends zero latitude and longitude.
		LocationInfo li = new LocationInfo();
		
		SignupFullNameRequestEncoded request = new SignupFullNameRequestEncoded();
		
		System.Random random = new System.Random();
		request.Name = "Guest-" + (random.Next() % 10000);
		request.Email = MenuManager.Instance.UniqueDeviceID + "@valtelor.example";
		request.Password = "GUEST_ACCOUNT_PASSWORD_PLACEHOLDER";
		request.Latitude = li.latitude;
		request.Longitude = li.longitude;
		request.AppVersion = MenuManager.Instance.AppSettings.AppVersion;
		
		request.OnRequestInvalid += (APIRequest obj) => {
			ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Failed");
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.InvalidSignup.Title"], LocalizationManager.Instance["Dialog.Alert.InvalidSignup.Message"]);
		};
		
		request.OnRequestError += (APIRequest obj) => {
			ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Failed");
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.SignupError.Title"], LocalizationManager.Instance["Dialog.Alert.SignupError.Message"]);
		};
		
		request.OnRequestCompletion += (APIRequest obj) => {
			ValtelorResponse signupResponse = obj.GetResponse<ValtelorResponse>();
			if (signupResponse != null && signupResponse.valid) {
				// A valid signup starts logInGuestAccount again, which this time finds the new
				// account.
				StartCoroutine(logInGuestAccount());
			} else {
				ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Failed");
				DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Title"], LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Generic.Message"]);
			}
		};
		
		request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.CreateAccount"]);
		
		ValtelorAPI.Signup(request);
		
		//Perform Analytic on Device
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.SignUp_Valtelor);
		
		yield return null;
	}
	
	/// <summary>
	/// Shows the welcome message and starts the guest sync only after the dialog closes.
	/// </summary>
	private IEnumerator WelcomeGuest() {
		DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.Welcome.Unknown"], () => {
			guestAccountSync();
		});
		yield break;
	}
	
	/// <summary>
	/// Starts a new sync only when the updater is idle; when one is already running it just waits
	/// for that sync. In both cases the loading dialog is shown and closed by
	/// HideLoadingDialogCoroutine.
	/// </summary>
	public void guestAccountSync() {
		if (UpdaterService.Instance.SyncStatus == UpdaterServiceSyncStatus.Nothing) {
			UpdaterService.Instance.StartSync(true, true);
			DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.Loading.Sync"]);
			// Wait until done to close this menu
			StartCoroutine(HideLoadingDialogCoroutine());
		} else {
			DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.Loading.Sync"]);
			// Wait until done to close this menu
			StartCoroutine(HideLoadingDialogCoroutine());
		}
	}
	
	/// <summary>
	/// Checks every frame until the updater is idle, then closes the loading dialog, clears the
	/// back stack, marks the user logged in and opens the main menu.
	/// </summary>
	private IEnumerator HideLoadingDialogCoroutine() {
		while (UpdaterService.Instance.SyncStatus != UpdaterServiceSyncStatus.Nothing) {
			yield return new WaitForEndOfFrame();
		}
		DialogManager.Instance.HideDialog<LoadingDialog>();
		MenuManager.Navigation.ClearBackStack();
		ValtelorAPI.SendAnalytic("Sign_In_Back_Pressed");
		MenuManager.Instance.LoginStatus = true;
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu);
	}

    /// <summary>
    /// Receives response text or exception text from the Facebook login and push-token handlers;
    /// its style is made black in Start.
    /// </summary>
    private string DEBUG_A_PNS;
    private GUIStyle DEBUG_A_PNS_STYLE = new GUIStyle();
}
