/*
 * Runs the app's startup sequence from one scene object. Start records whether this is the first
 * launch, replays end-of-session analytics left by the previous run, sends App_Started, and then
 * takes either the contest path or the standard path. The standard path waits for the singletons,
 * asks once about push notifications, loads a saved profile from disk, and then either welcomes
 * the user back after a data sync or opens the profile menu. The waitingForAPNS field is the
 * shared gate: the push-choice callbacks clear it, and both WaitForAPNS coroutines poll it every
 * frame. The guest methods chain login, account creation and local profile building, then sync and
 * resume startup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.Xml.Serialization;

using Valtelor;
using Valtelor.Services.Responses;
using Valtelor.Services.Requests;
using Valtelor.Services.Responses.Common;

/// <summary>
/// When this component is added, Unity also adds a MessageListener, so the GetComponent call in
/// Start has one to find.
/// </summary>
[RequireComponent (typeof(MessageListener))]
public class CheckStartupType : MonoBehaviour {
	#region Extra Startup Information
	/// <summary>
	/// Launch-argument marker that ValtelorCheck searches for. The token right after it is parsed
	/// as an integer ID.
	/// </summary>
	public string fromValtelorString = "-ValtelorID";
	/// <summary>
	/// Screen area and texture that OnGUI draws on every GUI pass.
	/// </summary>
	public ARRect bannerRect;
	public Texture2D bannerTexture;
	/// <summary>
	/// When set, ValtelorCheck builds a fake two-token argument list from fromValtelorString and
	/// debugFromValtelorID.
	/// </summary>
	public bool debugFromValtelor;
	public int debugFromValtelorID;
	
	private ProgressBarExtension progressBar;
	private MessageListener messageListener;
	
	/// <summary>
	/// Holds the integer parsed after the launch marker in ValtelorCheck.
	/// </summary>
	private int valtelorID;
	
	/// <summary>
	/// Copied from MenuManager.LoginAccountId at the start of StartupStandard and used as the key
	/// for loading the profile from disk.
	/// </summary>
	private int profileID;
	/// <summary>
	/// Null until SetActiveProfile or FetchProfile fills it. StartupStandard branches on whether it
	/// is still null.
	/// </summary>
	private UserProfile activeProfile;
	
	/// <summary>
	/// Set to IN_PROGRESS before the Facebook request is sent. The request callbacks then set it to
	/// COMPLETE, FAILED or INVALID, and LoginViaFB polls it.
	/// </summary>
	private AssetStatus LoginFBStatus;

	/// <summary>
	/// Gate for the push-notification question. The enable and disable handlers clear it, and the
	/// WaitForAPNS coroutines do not continue until it is false.
	/// </summary>
	private bool waitingForAPNS = true;
	
	/// <summary>
	/// Picks "register" or "refresh" wording for the GCM and APNS token requests and their result
	/// dialogs.
	/// </summary>
	private bool firstRun;

	/// <summary>
	/// PlayerPrefs key whose presence marks that the app has run before.
	/// </summary>
	public static String FIRST_RUN = "First_Run";

	#endregion
	
	private void Start ()
	{
		// ProgressBarExtension is taken from the same GameObject. Every SetProgression call in
		// this class goes through it.
		progressBar = GetComponent<ProgressBarExtension>();
		messageListener = GetComponent<MessageListener>();
		
		// Other code can send a "SetProgression" message to move the bar without holding a
		// reference to this component.
		messageListener.AddMessageAction("SetProgression", SetProgression);

		waitingForAPNS = true;
		
		// Only the presence of the key matters, not its value. On a fresh install there is no key,
		// so it is set to 1 and firstRun is true. On any later launch the key exists, so it is set
		// to 0 and firstRun is false.
		if(PlayerPrefs.HasKey(FIRST_RUN)) 
		{
			PlayerPrefs.SetInt(FIRST_RUN, 0); //Indicates that we do not need another first run. Turn this back to 1 to make the app think that its the first run again.
			firstRun = false;
		}
		else
		{
			PlayerPrefs.SetInt(FIRST_RUN, 1); //A prefs flag that indicates that this is the first run.
			firstRun = true;
		}
		
		// This has to run before ValtelorCheck. The Level_Escaped and App_Quit events from the last
		// session must be sent before App_Started for this session.
		CheckForPreviousGameplay(); //Note- this needs to go before valtelor checked!
		ValtelorCheck();
		
		// A contest build clears the login and resets the current profile. It then goes straight
		// to WelcomeContestant and skips the disk profile and push-notification steps.
		if(MenuManager.Instance.AppSettings.ContestBuild) 
		{ //Contest Build
			MenuManager.Instance.LoginStatus = false; // force user to login
			MenuManager.Instance.LoginAccountId = 0;
			if(MenuManager.Instance.profiles.currentProfile != null)
			{
				MenuManager.Instance.profiles.currentProfile.Reset();
			}
			StartCoroutine(WelcomeContestant());
		}
		else
		{
			StartCoroutine(Initialization());
		}
	}

	private void OnGUI()
	{
		// Draws the banner texture on every GUI event, in the rect returned by
		// bannerRect.GetRectAR().
		GUI.DrawTexture(bannerRect.GetRectAR(), bannerTexture);
	}
	
	private void SetProgression(MessageParams message)
	{
		// Expects the message to carry a float "Progress" and a string "Text", and passes both to
		// the progress bar.
		progressBar.SetProgression(message.GetParameter<float>("Progress"), message.GetParameter<string>("Text"));
	}

	/// <summary>
	/// Sets ValtelorMode, drops a login saved on another device, then sends App_Started and starts
	/// the configuration manager.
	/// </summary>
	private void ValtelorCheck()
	{
		// Launch arguments are only filled in when debugFromValtelor is set. Otherwise the loop
		// below has nothing to scan and ValtelorMode stays false.
		String[] launchArguments = new string[0];
		// Two tokens stand in for a command line, for example {"-ValtelorID", "42"}.
		if(debugFromValtelor) {
			launchArguments = new string[] { fromValtelorString, debugFromValtelorID.ToString() };
		}


		// Reset first, so the flag is true only when a marker followed by a number is found in
		// this run.
		MenuManager.Instance["ValtelorMode"] = false;
		
		//This bit with a defined debug script
		for(int i = 0; i < launchArguments.Length; i++) {
			// Tracing {"-ValtelorID", "42"}: index 0 matches, "42" parses, ValtelorMode becomes
			// true and valtelorID becomes 42. If the next token were "abc", TryParse would fail
			// and ValtelorMode would stay false.
			if(launchArguments[i].Equals(fromValtelorString)) {
				int trySirqID = 0;
				if(Int32.TryParse(launchArguments[i + 1], out trySirqID)) {
					MenuManager.Instance["ValtelorMode"] = true;
					valtelorID = trySirqID;
					trySirqID = valtelorID;
				}
			}
		}

		// A login recorded with a different device ID is dropped: the account ID goes to 0 and
		// LoginStatus to false.
		if (MenuManager.Instance.UniqueDeviceID != MenuManager.Instance.LoginDeviceID)
		{
			MenuManager.Instance.LoginStatus = false;
			MenuManager.Instance.LoginAccountId = 0 ;
		}

		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.App_Started); //Separated world top-level tag to start collecting the absolute application analytics for Crittercism and other stats.
		// The configuration manager starts only after the App_Started analytic has been queued.
		SingletonScript<ValtelorConfigurationManager>.Instance.Init();
	}
	
	private void CheckForPreviousGameplay()
	{
		// Runs when the previous session recorded a gameplay start. It sends Level_Escaped for
		// that level at the saved timestamp.
		if(GameplayAnalyticsExtension.WasGameplayStarted()) {
			long? lastTimestamp = TimestampToPlayerPrefs.GetSaveTimestamp();
			long lastLevelStart = GameplayAnalyticsExtension.GetLastLevelStarted();

			ValtelorAPI.SendAnalytic("Level_Escaped", lastLevelStart, lastTimestamp);
			// App_Quit is stamped 1000 units after the escape, so it sorts after it. For example,
			// a saved stamp of 5000 gives Level_Escaped at 5000 and App_Quit at 6000.
			long? ts_APP_QUIT = (lastTimestamp.Value + 1000);
			ValtelorAPI.SendAnalytic(AnalyticDefinedTags.App_Quit, ts_APP_QUIT);
		}
	}

	private IEnumerator Initialization()
	{
		// Polls once per frame until the API, menu and dialog singletons all exist, because
		// everything below uses them.
		while(APIHandler.Instance == null || MenuManager.Instance == null || DialogManager.Instance == null) {
			yield return new WaitForEndOfFrame();
		}

		progressBar.SetProgression(0.1f, LocalizationManager.Instance["Startup.Initializing"]);

		// LoadUserProfile yields on its first frame, so StartCoroutine returns right away.
		// COMPLETE is therefore set before the profile has actually loaded.
		MenuManager.Instance.DataFetchStatus = AssetStatus.INVALID;
		
		StartCoroutine(LoadUserProfile());
		MenuManager.Instance.DataFetchStatus = AssetStatus.COMPLETE;
	}

	private IEnumerator LoginViaFB()
	{
		// The status is already IN_PROGRESS when this call returns, so the wait below holds until
		// a request callback changes it.
		LoginToServerWithFBToken();
			
		while(LoginFBStatus == AssetStatus.IN_PROGRESS) {
			yield return new WaitForEndOfFrame();
		}
		
		// FAILED and INVALID both show the login alert. The coroutine then ends only after some
		// later attempt sets COMPLETE.
		if(LoginFBStatus != AssetStatus.COMPLETE) {
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.LoginError.Title"], LocalizationManager.Instance["Dialog.Alert.LoginError.FB.Message"]);
			
			while(LoginFBStatus != AssetStatus.COMPLETE) {
				yield return new WaitForEndOfFrame();
			}
		}
	}

	private void LoginToServerWithFBToken()
	{
		Debug.Log("Logging in with FB data");
		
		LoginWFacebookRequest request = new LoginWFacebookRequest();
		
		request.AppName = MenuManager.Instance.AppSettings.AppName;
		request.Token = FacebookContainer.Instance.AccessToken;

		request.Latitude = LocationContainer.Instance.LastLatitude;
		request.Longitude = LocationContainer.Instance.LastLongitude;
	
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Login_FB_Web);
		
		// Success is decided in LoginFBSuccess. Errors and failures set FAILED, and an invalid
		// response sets INVALID, each with its own dialog.
		request.OnRequestCompletion += LoginFBSuccess;
		request.OnRequestError += (APIRequest obj) => {
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection"]);
			LoginFBStatus = AssetStatus.FAILED;
		};
		request.OnRequestFailed += (APIRequest obj) => {
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NoInternet"], () => {});
			LoginFBStatus = AssetStatus.FAILED;
		};
		request.OnRequestInvalid += (APIRequest obj) => {
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.FBLoginFailed"], () => {});
			LoginFBStatus = AssetStatus.INVALID;
		};
		
		// Set before the request is sent, so a callback that fires during LoginWFacebook
		// overwrites IN_PROGRESS instead of being overwritten by it.
		LoginFBStatus = AssetStatus.IN_PROGRESS;
		
		progressBar.SetProgression(0.05f, LocalizationManager.Instance["Startup.FBLogin"]);
		
		ValtelorAPI.LoginWFacebook(request);
	}

	private void LoginFBSuccess(APIRequest request)
	{		
		// A null response counts as FAILED. A response that is present is split on its valid flag.
		ProfileResponse profile = request.GetResponse<ProfileResponse>();
		if(profile != null) {
			if(profile.valid) {
				MenuManager.Instance.LoginAccountId = profile.profileInfo.accountId;
				MenuManager.Instance.LoginDeviceID = MenuManager.Instance.UniqueDeviceID;

				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Login_Success);
				
				// The last email is stored only when the request object is a LoginRequest.
				// Otherwise nothing is saved.
				LoginRequest lr = request as LoginRequest;
				if (lr != null) 
					PlayerPrefs.SetString("lastEmail", lr.Username);
				
				LoginFBStatus = AssetStatus.COMPLETE;
			} else if (!profile.valid) {
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Login_Failed);
				
				LoginFBStatus = AssetStatus.FAILED;
				// Shows the server's message when it is non-empty, and the localized generic
				// login-failed text otherwise.
				if(profile.message.Length > 0)
				{
					DialogManager.Instance.ShowTimedDialog(2, profile.message.ToString(), () => {});
					Debug.Log(profile.message.ToString());
				}
				else
					DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.LoginFailed"], () => {});
			}
		} else {
			LoginFBStatus = AssetStatus.FAILED;
		}
	}

	private void ShowGuestShouldLogin()
	{
		// Only raises the MenuManager flag. This class never reads or clears it.
		MenuManager.Instance["ShowGuestShouldLogin"] = true;
	}

	/// <summary>
	/// Marks the user as logged in, clears the back stack, then opens the saved-levels menu.
	/// Contest builds reach this through ResumeStartUp.
	/// </summary>
	public void GotoSavedLevelsMenu(string message)
	{
		MenuManager.Instance.LoginStatus = true;
		MenuManager.Navigation.ClearBackStack();
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MySavedLevels);
	}
	
	/// <summary>
	/// Reached when no usable profile was loaded from disk. It logs the user out and opens the
	/// second entry in CustomMenus.
	/// </summary>
	public void GotoProfileMenu()
	{
		MenuManager.Instance.LoginStatus = false;
		MenuManager.Navigation.ClearBackStack();
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[1], false);
	}
	
	public void GotoMainMenu(string message)
	{
		MenuManager.Instance.LoginStatus = true;

		bool jumpingIntoLevel = false;

		Debug.Log ("Current profile id: " + MenuManager.Instance.profiles.currentProfile.accountId);

		if (jumpingIntoLevel)
		{	
			MenuManager.Navigation.ClearBackStack();
			
			MessageParams parameters = new MessageParams();
			parameters["LevelName"] = MenuManager.Instance.levelToPreview.LevelName;
			
			MenuManager.Instance["Chosen"] = "sceneAtlas";
			
			MenuManager.Navigation.NavigateToGame(MenuManager.Navigation.Game, false, parameters, MenuManager.Navigation.MainMenu, MenuManager.Navigation.PackMenu, MenuManager.Navigation.LevelMenu);
		}
		else
		{
			MenuManager.Navigation.ClearBackStack();
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu, false);
		}
	}

	/// <summary>
	/// Used as the completion callback of the welcome dialogs and after the guest sync. It picks
	/// the saved-levels menu for contest builds and the main menu otherwise.
	/// </summary>
	public void ResumeStartUp()
	{
		if(MenuManager.Instance.AppSettings.ContestBuild) { //Contest build
			GotoSavedLevelsMenu(LocalizationManager.Instance["Startup.Login.Successful"]);
		}
		else {
			GotoMainMenu(LocalizationManager.Instance["Startup.Login.Successful"]);
		}
	}

	private IEnumerator WelcomeBack()
	{
		// First waits for any sync already running to finish, starts a new one, then waits again
		// for that sync before finishing startup.
		while(UpdaterService.Instance.SyncStatus != UpdaterServiceSyncStatus.SYNCED) {
			yield return null;
		}
		
		UpdaterService.Instance.StartSync(true, false);
		
		progressBar.SetProgression(0.9f, LocalizationManager.Instance["Startup.GetUpdates"]);
		
		while(UpdaterService.Instance.SyncStatus != UpdaterServiceSyncStatus.SYNCED) {
			yield return null;
		}

		// Stops timedIncrement before pinning the bar at 1.0.
		progressBar.timedIncrement = false;
		progressBar.SetProgression(1.0f, LocalizationManager.Instance["Startup.StartingGame"]);
		
		// An account ID of 0 gets the localized guest name. Any other ID uses the profile's
		// display name, and the result fills the welcome text's format argument.
		string profileName = MenuManager.Instance.profiles.currentProfile.profileInfo.accountId != 0 ? MenuManager.Instance.profiles.currentProfile.profileInfo.getDisplay() : LocalizationManager.Instance["Dialog.Timed.Welcome.Guest"];
		DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.Welcome.User", profileName], ResumeStartUp);
		
	}

	/// <summary>
	/// Does not wait on anything. guestAccountSync runs when the two-second welcome dialog ends.
	/// </summary>
	private IEnumerator WelcomeGuest()
	{
		progressBar.timedIncrement = false;
		progressBar.SetProgression(1.0f, LocalizationManager.Instance["Startup.StartingGame"]);
		DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.Welcome.Unknown"], guestAccountSync);

		yield break;
	}

	public void guestAccountSync(){
		// Both branches show the sync loading dialog and hand off to HideLoadingDialogCoroutine.
		// Only when no sync is running does it start a new one; otherwise it waits for the current
		// one.
		if(UpdaterService.Instance.SyncStatus == UpdaterServiceSyncStatus.SYNCED) {
			UpdaterService.Instance.StartSync(true, true);
			DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.Loading.Sync"]);
	
			StartCoroutine (this.HideLoadingDialogCoroutine ());
		}
		else {
			DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.Loading.Sync"]);
			
			StartCoroutine (this.HideLoadingDialogCoroutine ());
		}
	}

	private IEnumerator HideLoadingDialogCoroutine () {
		// Hides the loading dialog and resumes startup only once the sync reports SYNCED.
		while(UpdaterService.Instance.SyncStatus != UpdaterServiceSyncStatus.SYNCED) {
			yield return new WaitForEndOfFrame();
		}

		DialogManager.Instance.HideDialog<LoadingDialog>();
		ResumeStartUp();
	}

	/// <summary>
	/// Same sync-twice pattern as WelcomeBack, but the welcome uses the fixed contestant text and
	/// no profile name.
	/// </summary>
	private IEnumerator WelcomeContestant(){

		// begin data sync
		while(UpdaterService.Instance.SyncStatus != UpdaterServiceSyncStatus.SYNCED) {
			yield return null;
		}
		
		UpdaterService.Instance.StartSync(true, false);
		progressBar.SetProgression(0.9f, LocalizationManager.Instance["Startup.GetUpdates"]);
		
		while(UpdaterService.Instance.SyncStatus != UpdaterServiceSyncStatus.SYNCED) {
			yield return null;
		}
		
		// complete startup
		progressBar.timedIncrement = false;
		progressBar.SetProgression(1.0f, LocalizationManager.Instance["Startup.StartingGame"]);
		DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.Welcome.Contestant"], ResumeStartUp);

	}
	
	// ANDROID EXCLUSIVE GOOGLE CLOUD MESSAGING CODE
	#region Android GCM Code 
	private IEnumerator LoadUserProfile()
	{
		// Waits one frame before asking about push notifications.
		yield return new WaitForEndOfFrame();

		// Both push answers write GCM_QUESTION (1 for yes, 0 for no). Once either is chosen, later
		// launches skip the prompt and the gate stays open.
		waitingForAPNS = false; //default behaviour regardless of how the game ends
		if(!PlayerPrefs.HasKey("GCM_QUESTION")) {
			waitingForAPNS = true;
			performAskIfEnableGCM();
		}

		// WaitForAPNS then runs StartupStandard once the gate is clear.
		StartCoroutine(WaitForAPNS());
	}
	
	private IEnumerator WaitForAPNS()
	{
		while(waitingForAPNS) {
			yield return new WaitForEndOfFrame();
		}

		yield return StartCoroutine(StartupStandard());
	}
	#endregion
	private IEnumerator StartupStandard()
	{
		profileID = MenuManager.Instance.LoginAccountId;

		// When nothing is loaded yet, the profile is read from disk through the SetActiveProfile
		// callback, and the local copy is taken after that coroutine finishes.
		if(activeProfile == null)
		{
			progressBar.SetProgression(0.5f, LocalizationManager.Instance["Startup.BuildingProfile"]);

			yield return new WaitForEndOfFrame();
	
			UserProfile profile = null;
			yield return StartCoroutine(MenuManager.Instance.profiles.LoadProfileFromDisk(profileID, SetActiveProfile));
			profile = activeProfile;
	
			// A loaded profile with account ID 0 is treated the same as no profile, which sends
			// the user to the profile menu.
			if(profile != null && profile.accountId == 0)
				profile = null;
				
			if(profile == null)
			{
				yield return new WaitForEndOfFrame();
				Debug.Log("Profile not loaded from disk, send to profile screen");
				DialogManager.Instance.HideDialog<LoadingDialog>();	
				GotoProfileMenu();
			}
			else
			{
				yield return new WaitForEndOfFrame();
				Debug.Log(string.Format ("Was able to load profile from disk for {0}", profile.accountId)); 
				if(profile.packs != null && profile.packs.Count > 0)
					Debug.Log (string.Format ("Pack {0} has {1} levels", profile.packs[0].title, profile.packs[0].Levels.Count));
				
				// This branch calls UpdateProfile without the extra flag. The already-loaded
				// branch below passes true.
				MenuManager.Instance.profiles.UpdateProfile(profile);
				MenuManager.Instance.profiles.currentProfile = profile;
				
				DialogManager.Instance.HideDialog<LoadingDialog>();			

				MenuManager.Instance.LoginAccountId = profile.accountId;
				MenuManager.Instance.LoginDeviceID = MenuManager.Instance.UniqueDeviceID;
			
				yield return (StartCoroutine(WelcomeBack()));	
			}
		}
		else
		{
			yield return new WaitForEndOfFrame();
			MenuManager.Instance.profiles.UpdateProfile(activeProfile, true);
			MenuManager.Instance.profiles.currentProfile = activeProfile;
			
			DialogManager.Instance.HideDialog<LoadingDialog>();			

			MenuManager.Instance.LoginAccountId = activeProfile.accountId;
			MenuManager.Instance.LoginDeviceID = MenuManager.Instance.UniqueDeviceID;
		
			yield return (StartCoroutine(WelcomeBack()));	
		}

		// After either branch, an account ID of 0 means the user is not logged in.
		if (MenuManager.Instance.LoginAccountId == 0) 
			MenuManager.Instance.LoginStatus = false;

		// The guest name is built from the device ID and compared without regard to case. For
		// device "AB12", "guest@ab12" matches a username of "Guest@AB12".
		var guestAcc = string.Format ("guest@{0}", MenuManager.Instance.UniqueDeviceID);
		if (MenuManager.Instance.profiles.currentProfile.username.ToLower () == guestAcc.ToLower ())
			ShowGuestShouldLogin ();
	}
		
	/// <summary>
	/// Only hands back a new, empty UserProfile. FetchProfile fills in its fields.
	/// </summary>
	private void LoginGuestAccount(out UserProfile profile)
	{
		profile = new UserProfile();
	}

	private IEnumerator createGuestAccount()
	{		
		Debug.Log ("Attempting to create a guest account.");
		// The coordinates come from a freshly constructed LocationInfo, not from LocationContainer
		// as in the login requests.
		LocationInfo li = new LocationInfo ();

		SignupFullNameRequestEncoded request = new SignupFullNameRequestEncoded ();
		
		System.Random rnd = new System.Random ();

		// Next() is non-negative, so the suffix is in 0..9999. For example, 123456 gives
		// "Guest-3456".
		request.Name = "Guest-" + rnd.Next () % 10000;
		// The email is the device ID plus a fixed domain, the same username logInGuestAccount
		// sends, so the login after signup finds this account.
		request.Email = MenuManager.Instance.UniqueDeviceID + "@valtelor.com";
		request.Password = "GUEST_PASSWORD_PLACEHOLDER";
		request.Latitude = li.latitude;
		request.Longitude = li.longitude;
		request.AppVersion = MenuManager.Instance.AppSettings.AppVersion;
		
		// An invalid response and a request error both log the request, send the failure analytic
		// and show an alert. Neither retries.
		request.OnRequestInvalid 	+= (APIRequest obj) => {
			SignupFullNameRequestEncoded req = obj as SignupFullNameRequestEncoded;
			Debug.Log ("name: "+req.Name.ToString ());
			Debug.Log ("email: "+req.Email.ToString ());
			Debug.Log ("Guest account create invalid.");
			ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Failed");
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.InvalidSignup.Title"], LocalizationManager.Instance["Dialog.Alert.InvalidSignup.Message"]);
		};
		
		request.OnRequestError 	+= (APIRequest obj) => {
			SignupFullNameRequestEncoded req = obj as SignupFullNameRequestEncoded;
			Debug.Log ("name: "+req.Name.ToString ());
			Debug.Log ("email: "+req.Email.ToString ());
			Debug.Log ("Guest account failed to create.");
			ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Failed");
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.SignupError.Title"], LocalizationManager.Instance["Dialog.Alert.SignupError.Message"]);
		};
		
		// Only a valid signup response moves on to logging in. Anything else shows the generic
		// signup-failed alert.
		request.OnRequestCompletion += (APIRequest obj) => {
			SignupFullNameRequestEncoded req = obj as SignupFullNameRequestEncoded;
			Debug.Log ("name: "+req.Name.ToString ());
			Debug.Log ("email: "+req.Email.ToString ());
			ValtelorResponse signupResponse = obj.GetResponse<ValtelorResponse>();
			if (signupResponse != null && signupResponse.valid) {
				Debug.Log ("Guest account created, now logging in...");
				StartCoroutine (logInGuestAccount());
			} else {
				ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Failed");
				DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Title"], LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Generic.Message"]);
			}
		};

		// Attaches loading-dialog data with the localized "create account" text to the request.
		request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.CreateAccount"]);
		
		ValtelorAPI.Signup(request);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.SignUp_Valtelor);

		yield return null;
	}

	private IEnumerator logInGuestAccount()
	{
		Debug.Log ("Attempting to log in guest");
		

		LoginRequestEncoded request = new LoginRequestEncoded();
		
		request.Username = MenuManager.Instance.UniqueDeviceID+"@valtelor.com";
		request.Password = "GUEST_PASSWORD_PLACEHOLDER";
		
		request.AppName = MenuManager.Instance.AppSettings.AppName;
		
		request.Latitude = LocationContainer.Instance.LastLatitude;
		request.Longitude = LocationContainer.Instance.LastLongitude;
				
		// The handler reads the response from the captured request, not from its parameter.
		request.OnRequestCompletion += (APIRequest RequestType) => {
			// report success & save data to prefs
			ProfileResponse profile = request.GetResponse<ProfileResponse>();
			if(profile != null) {
				if(profile.valid) {
					MenuManager.Instance.LoginAccountId = profile.profileInfo.accountId;
					MenuManager.Instance.LoginDeviceID = MenuManager.Instance.UniqueDeviceID;									
					ValtelorAPI.SendAnalytic("Sign_In_Sign_In_Skip_Success");
					StartCoroutine(FetchProfile(profile.profileInfo));

				} else if (!profile.valid) {
					Debug.Log ("GuestLogInCompletion: response invalid");
					DialogManager.Instance.HideLoading(request);
					StartCoroutine(createGuestAccount());
					//::: Failure indicates guest acc. not registered properly. Next step: create a new acc and log in.
				}
			}
		};

		// Errors and failures hide the loading dialog and show an alert. An invalid response,
		// below, falls back to creating the account.
		request.OnRequestError += (APIRequest obj) => {
			Debug.Log ("GuestLogInError");
			DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
			Debug.Log (obj.Response);
		};
		
		request.OnRequestFailed += (APIRequest obj) => {
			Debug.Log ("GuestLogInFailed");
			DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NoInternet"], () => {});
		};
		
		request.OnRequestInvalid += (APIRequest obj) => {
			Debug.Log ("GuestLogInInvalid");
			DialogManager.Instance.HideLoading(obj);
			StartCoroutine (createGuestAccount());
		};
		
		request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.SignIn"]);
		ValtelorAPI.Login(request);
		
		yield return null;
	}

	private IEnumerator FetchProfile(ProfileInfoResponse account)
	{
		Debug.LogWarning("Using profile from disk loading...");

		// This local profileID hides the field of the same name. It is read from LoginAccountId,
		// which the login handler has just set.
		int profileID = MenuManager.Instance.LoginAccountId;
		UserProfile profile = null;
		// The out overload reports whether a profile was found on disk. If not, a new one is
		// filled from the server's account data.
		if(!MenuManager.Instance.profiles.LoadProfileFromDisk(profileID, out profile)) {
			LoginGuestAccount (out profile);
			
			profile.accountId = profileID;
			profile.profileInfo.accountId = profileID;
			profile.username = account.getUsername();
			profile.profileInfo.username = account.getUsername();
			profile.profileInfo.display = account.getDisplay();
			profile.profileInfo.locationDisplay = account.getLocationDisplay();
			profile.profileInfo.profileImage = account.getProfileImage();
				
			MenuManager.Instance.profiles.UpdateProfile(profile, true);
			MenuManager.Instance.profiles.currentProfile = profile;
			
			activeProfile = profile;	
		} else {
			Debug.LogWarning("Profile was found. Updating profile container..");
			MenuManager.Instance.profiles.UpdateProfile(profile);
			MenuManager.Instance.profiles.currentProfile = profile;

			activeProfile = profile;
		}

		Debug.LogWarning("Marking user as logged in...");
		MenuManager.Instance.LoginStatus = true;
		// The profile is saved under the current profile's account ID after the login flag is set.
		MenuManager.Instance.profiles.SaveProfileToDisk(MenuManager.Instance.profiles.currentProfile.accountId);

		// error check for GCM/APNS permissions dialog
		waitingForAPNS = false; //default behaviour regardless of how the game ends
		// Same one-time push question as LoadUserProfile, gated by the GCM_QUESTION key.
		if(!PlayerPrefs.HasKey("GCM_QUESTION")) {
			waitingForAPNS = true;
			performAskIfEnableGCM();
		}
		yield return StartCoroutine(WaitForAPNS(profile));
	}

	/// <summary>
	/// Once the push question is answered, this hides the loading dialog, records the login IDs and
	/// shows the guest welcome.
	/// </summary>
	private IEnumerator WaitForAPNS(UserProfile profile)
	{
		while(waitingForAPNS) {
			yield return new WaitForEndOfFrame();
		}

		DialogManager.Instance.HideDialog<LoadingDialog>();	

		MenuManager.Instance.LoginAccountId = profile.accountId;
		MenuManager.Instance.LoginDeviceID = MenuManager.Instance.UniqueDeviceID;
		
		yield return StartCoroutine(WelcomeGuest());	
	}
	
	/// <summary>
	/// Callback that LoadProfileFromDisk invokes with the profile it read, which StartupStandard
	/// then picks up.
	/// </summary>
	private void SetActiveProfile(UserProfile profile)
	{
		activeProfile = profile;
	}

	#region Google Cloud Messaging
	public void performAskIfEnableGCM()
	{
		// Subscribes the token registration handler before asking. Each call adds another
		// subscription.
		GoogleCloudMessagingManager.registrationSucceededEvent += performRegisterGCMToken;

		DialogManager.Instance.ShowChoice(LocalizationManager.Instance["Dialog.Choice.EnablePushNotification.Title"], LocalizationManager.Instance["Dialog.Choice.EnablePushNotification.Message"], false, false, LocalizationManager.Instance["Dialog.Choice.Positive.Yes"],() => enableGCMSelected(), LocalizationManager.Instance["Dialog.Choice.Negative.No"],() => disableGCMSelected());
	}
	
	/// <summary>
	/// Starts GCM registration, records the answer as 1 and releases the startup gate. The token
	/// arrives later through registrationSucceededEvent.
	/// </summary>
	public void enableGCMSelected()
	{
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.GCM_Android_Enabled);

		GCMManager.Instance.register ();
		
		PlayerPrefs.SetInt("GCM_QUESTION", 1);
		waitingForAPNS = false;
	}
	
	/// <summary>
	/// Turns off push notifications, deletes any stored push token, records the answer as 0 and
	/// releases the gate.
	/// </summary>
	public void disableGCMSelected()
	{
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.GCM_Android_Disabled);

		MenuManager.Instance.LoginStatus = true;
		MenuManager.Instance.AppSettings.EnablePushNotifications = false;
		if(PlayerPrefs.HasKey(GCMManager.PUSH_TOKEN))
		{
			PlayerPrefs.DeleteKey(GCMManager.PUSH_TOKEN);
		}
		PlayerPrefs.SetInt("GCM_QUESTION", 0);
		waitingForAPNS = false;
	}
	
	public void performRegisterGCMToken(string registrationId)
	{
		// Sends the GCM registration ID with PushType "GCM". The loading dialog is shown on begin
		// and hidden on end.
		RegisterNotificationTokenRequest request = new RegisterNotificationTokenRequest();
		request.Token = registrationId;
		request.PushType = "GCM";
		
		request.OnRequestBegin += (APIRequest obj) => {
			DialogManager.Instance.ShowLoading(obj);
		};
		request.OnRequestEnd += (APIRequest obj) => {
			DialogManager.Instance.HideLoading(obj);
		};
		request.OnRequestCompletion += registerGCMTokenSuccess;
		request.OnRequestError += (APIRequest obj) => {
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
		};
		request.OnRequestFailed += (APIRequest obj) => {
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NoInternet"], () => {});
		};
		request.OnRequestInvalid += (APIRequest obj) => {
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], () => {});
		};
		
		// A first run uses the "register" loading text; later runs use "refresh".
		if(firstRun) {
			request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.GCM.Register"]);
		} else {					
			request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.GCM.Refresh"]);
		}
		
		ValtelorAPI.RegisterNotificationToken(request);
	}
	#endregion
	
	#region Android Push Token Utility
	/// <summary>
	/// If reading the response throws, the exception text goes to DEBUG_A_PNS and the response
	/// field keeps whatever it held before.
	/// </summary>
	public void registerGCMTokenSuccess(APIRequest request)
	{
		try
		{			
			registerGCMTokenResponse = request.GetResponse<ValtelorResponse>();
		}
		catch(Exception e)
		{
			DEBUG_A_PNS = e.ToString();
		}
		
		if(registerGCMTokenResponse != null) {
			if(registerGCMTokenResponse.valid) {
				if(registerGCMTokenResponse.message.Length > 0)
				{
					Debug.Log(registerGCMTokenResponse.message.ToString());
				}
				
				string displayText = string.Empty;
				if(firstRun) {
					displayText = LocalizationManager.Instance["Dialog.Timed.APNSEnable.Successful"];
				} else {
					displayText = LocalizationManager.Instance["Dialog.Timed.RefreshPushToken.Successful"];
				}
				// Valid and invalid results both set LoginStatus to true when the dialog closes.
				// Only the message differs.
				DialogManager.Instance.ShowTimedDialog(2, displayText, () => {
					MenuManager.Instance.LoginStatus = true;
				});
			} else {
				if(registerGCMTokenResponse.message.Length > 0)
				{
					Debug.Log(registerGCMTokenResponse.message.ToString());
				}
				
				DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.Issue.APNS"], () => {
					MenuManager.Instance.LoginStatus = true;
				});
			}
		}
	}
	#endregion
	
	#region Apple APNS Code
	/// <summary>
	/// Hooks the APNS success callback, then shows the same choice, with its answers going to
	/// enableGCMSelected and disableGCMSelected.
	/// </summary>
	public void performAskIfEnableApns()
	{
		EtceteraContainer.Instance.EnablePushNotificationSuccess = performRegisterApnsToken;
		

	    DialogManager.Instance.ShowChoice(LocalizationManager.Instance["Dialog.Choice.EnablePushNotification.Title"], LocalizationManager.Instance["Dialog.Choice.EnablePushNotification.Message"], false, false, LocalizationManager.Instance["Dialog.Choice.Positive.Yes"],() => enableGCMSelected(), LocalizationManager.Instance["Dialog.Choice.Negative.No"],() => disableGCMSelected());
	}
	
	/// <summary>
	/// Only releases the startup gate.
	/// </summary>
	public void enableApnsSelected()
	{
		waitingForAPNS = false;	
	}
	
	private void performRegisterApnsToken(string deviceTokenForPush)
	{
		// Sends the app name and device token, with the same dialog handling as the GCM request.
		RegisterApnsTokenRequest request = new RegisterApnsTokenRequest();
		request.App = MenuManager.Instance.AppSettings.AppName;
		request.Token = deviceTokenForPush;
		request.OnRequestBegin += (APIRequest obj) => {
			DialogManager.Instance.ShowLoading(obj);
		};
		request.OnRequestEnd += (APIRequest obj) => {
			DialogManager.Instance.HideLoading(obj);
		};
		request.OnRequestCompletion += registerApnsTokenSuccess;
		request.OnRequestError += (APIRequest obj) => {
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Title"], LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
		};
		request.OnRequestFailed += (APIRequest obj) => {
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NoInternet"], () => {});
		};
		request.OnRequestInvalid += (APIRequest obj) => {
			DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], () => {});
		};
		
		if(firstRun) {
			request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.APNS.Register"]);
		} else {				
			request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.APNS.Refresh"]);
		}
		
		ValtelorAPI.RegisterApnsToken(request);
	}
	
	/// <summary>
	/// Same response handling as registerGCMTokenSuccess, except that the main menu also opens
	/// after the dialog.
	/// </summary>
	public void registerApnsTokenSuccess(APIRequest request)
	{
		try
		{			
			registerApnsTokenResponse = request.GetResponse<ValtelorResponse>();
		}
		catch(Exception e)
		{
			DEBUG_A_PNS = e.ToString();
		}
		
		if(registerApnsTokenResponse != null) {
			if(registerApnsTokenResponse.valid) {
				if(registerApnsTokenResponse.message.Length > 0)
				{
					Debug.Log(registerApnsTokenResponse.message.ToString());
				}
				
				string displayText = string.Empty;
				if(firstRun) {
					displayText = LocalizationManager.Instance["Dialog.Timed.APNSEnable.Successful"];
				} else {
					displayText = LocalizationManager.Instance["Dialog.Timed.RefreshPushToken.Successful"];
				}
				DialogManager.Instance.ShowTimedDialog(2, displayText, () => {
					MenuManager.Instance.LoginStatus = true;
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu, false);
				});
			} else {
				if(registerApnsTokenResponse.message.Length > 0)
				{
					Debug.Log(registerApnsTokenResponse.message.ToString());
				}
				
				DialogManager.Instance.ShowTimedDialog(2, LocalizationManager.Instance["Dialog.Timed.Issue.APNS"], () => {
					MenuManager.Instance.LoginStatus = true;
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu, false);
				});
			}
		}
	}

	/// <summary>
	/// Only releases the startup gate.
	/// </summary>
	public void disableApnsSelected()
	{
		waitingForAPNS = false;
	}
	#endregion
	
	#region Server and Device Debug
	/// <summary>
	/// Last responses from the GCM and APNS token registrations, kept in fields by the success
	/// handlers.
	/// </summary>
	private ValtelorResponse registerGCMTokenResponse;
	private ValtelorResponse registerApnsTokenResponse;
	/// <summary>
	/// Holds the text of the last exception raised while reading a token registration response.
	/// </summary>
	private string DEBUG_A_PNS;
	private GUIStyle DEBUG_A_PNS_STYLE = new GUIStyle();
	
	#endregion	
	
}
