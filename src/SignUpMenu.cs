/*
 * Drives the sign-up screen with Unity's immediate-mode GUI. OnGUI draws a banner, a form
 * container and a background window every frame. The banner's buttons start a guest login, submit
 * a sign-up, or open the login menu, and the container binds the email, name and password fields.
 * A valid sign-up response leads to a login with the same credentials. FetchProfile then builds
 * and saves a profile from the server's profile info and may ask once about push notifications.
 * The shared waitingForAPNS flag is set by FetchProfile and the push-choice handlers, and
 * WaitForAPNS polls it before moving on to the startup sync or the guest welcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;

/// <summary>
/// Handles the Sign Up screen, and controls navigation from here.
/// </summary>
public class SignUpMenu : MonoBehaviour {
  #region Private Vars
  /// <summary>
  /// Taken from the same GameObject in Start, which calls AddMessageAction on it without a null
  /// check, so that GameObject must carry a MessageListener.
  /// </summary>
  private MessageListener messageListener;


  // windows
  public Vector2 signInButtonPosition;
  public Vector2 signUpButtonPosition;
  public Vector2 backButtonPosition;
  /// <summary>
  /// One rect serves all three navigation buttons; each button passes its own Vector2 position to
  /// GetRectAR to place it.
  /// </summary>
  public ARRect navButtonARRect;
  public ARRect windowRect;
  public ARRect bannerARRect;
  public ARRect containerARRect;

  /// <summary>
  /// These three rects get containerARRect as their parent in OnEnable, before ContainerWindow
  /// reads their sizes.
  /// </summary>
  public ARRect textFullFieldRect;
  public ARRect textPartialFieldRect;
  public ARRect textLabelRect;

  // container positions
  public Vector2 emailPosition;
  public Vector2 passwordPosition;
  public Vector2 namePosition;

  // style items
  private GUIStyle bannerStyle;
  private GUIStyle containerStyle;
  private GUIStyle backgroundStyle;
  private GUIStyle navButtonStyle;
  private GUIStyle levelTitleStyle;

  // current data for performing the action
  private ProfileInfoResponse response;
  private ProfileResponse logInResponse;
  /// <summary>
  /// While true, WaitForAPNS keeps yielding. FetchProfile and the enable/disable handlers for push
  /// notifications are the only code that clears it.
  /// </summary>
  private bool waitingForAPNS = true;

  private ValtelorResponse registerApnsTokenResponse;
  private ValtelorResponse registerGCMTokenResponse;

  /// <summary>
  /// Receives the exception text when parsing a push-token registration response throws.
  /// </summary>
  private string DEBUG_A_PNS;
  private GUIStyle DEBUG_A_PNS_STYLE = new GUIStyle();
  #endregion

  #region Public Vars
  /// <summary>
  /// Bound to the text fields every frame and sent exactly as typed by Signup and performLogIn; the
  /// initial strings show until the user edits them.
  /// </summary>
  public String email = "email";
  public String password = "password";
  public String _name = "name";

  /// <summary>
  /// Remembers the control name seen on the last GUI pass, so a focus analytic fires once per focus
  /// change rather than every frame.
  /// </summary>
  private string lastFocusedControl = string.Empty;

  #endregion

  /// <summary>
  /// Makes the disabled by default.
  /// </summary>
  private void Awake() {
    // Keeps OnGUI from drawing until the menu is enabled. In Unity, Start also waits for that
    // first enable, and OnEnable reruns setup on each later enable.
    enabled = false;
  }

  /// <summary>
  /// Used to get the message listener and init anything required after the gameobject has instantiated.
  /// </summary>
  private void Start() {
    // get a reference to the message listening component on this game object and add
    // the listener for the variety of types of messages we can receive
    messageListener = GetComponent<MessageListener>();
    // Routes "SetProgression" messages to SetProgression, which relabels an active loading dialog.
    messageListener.AddMessageAction("SetProgression", new ListenerAction(SetProgression));
    DEBUG_A_PNS_STYLE.normal.textColor = Color.black;
  }

  /// <summary>
  /// nab our styels after we've awakened
  /// </summary>
  private void OnEnable() {
    // Re-linked on every enable, so ContainerWindow always measures the field and label rects
    // against the container.
    textFullFieldRect.parent = this.containerARRect;
    textPartialFieldRect.parent = this.containerARRect;
    textLabelRect.parent = this.containerARRect;


    waitingForAPNS = true; //For android it will be used accross the board. We could simply use this for either platform, but this is easier to read whats going on.
    lastFocusedControl = string.Empty;

    // nab the correct styles for these
    this.bannerStyle = MenuManager.Instance.menuSkin.FindStyle("BannerWindow");
    this.containerStyle = MenuManager.Instance.menuSkin.FindStyle("ContainerWindow");
    this.backgroundStyle = MenuManager.Instance.menuSkin.FindStyle("Background");
    this.navButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
    // Copies the shared Title style before changing its alignment, so the skin's own Title style
    // stays unchanged for other menus.
    this.levelTitleStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("Title"));
    this.levelTitleStyle.alignment = TextAnchor.UpperLeft;
  }

  #region [Message Handling]
  /// <summary>
  /// Reads the "Text" parameter and shows it only when a loading dialog exists and is active;
  /// otherwise the message is dropped.
  /// </summary>
  private void SetProgression( MessageParams message ) {
    LoadingDialog ld = DialogManager.Instance.GetDialog<LoadingDialog>();
    if( ld != null && ld.isActive() ) {
      ld.setMessage(message.GetParameter<string>("Text"));
    }
  }
  #endregion

  #region Draw Method
  /// <summary>
  /// Renders any windows required to display in this menu.
  /// </summary>
  private void OnGUI() {
    // set skin
    GUI.skin = MenuManager.Instance.menuSkin;
    // Window ids are 1 for the banner, 2 for the container and 1000 for the background. The
    // background is declared last, so its callback must push it behind the others.
    GUI.depth = 0;

    // banner window
    GUI.Window(1, this.bannerARRect.GetRectAR(), BannerWindow, LocalizationManager.Instance["Menu.Signup.Banner.Title"], this.bannerStyle);
    // container window 
    GUI.Window(2, this.containerARRect.GetRectAR(), ContainerWindow, string.Empty, this.containerStyle);
    // background window
    GUI.Window(1000, this.windowRect.GetRectAR(), BackgroundWindow, string.Empty, this.backgroundStyle);
  }

  /// <summary>
  /// Config of the background window
  /// </summary>
  /// <param name="id">integer id for the window</param>
  private void BackgroundWindow(int id) {
    GUI.depth--;  // effectively send it the the back
    // Called on every pass of the background callback, so the background stays behind the banner
    // and container however focus changes.
    GUI.BringWindowToBack(id);
  }

  /// <summary>
  /// Callback for the banner window, which will display the back button and the mini-profile.
  /// </summary>
  /// <param name="id">integer id for the window</param>
  private void BannerWindow(int id) {
    // push back
    if (GUI.Button(this.navButtonARRect.GetRectAR(backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Back"], navButtonStyle)) {
      // Perform our initial login and load profiles afterwards
      StartCoroutine(logInGuestAccount());
    }
    // The Back button above does not navigate back; it starts the guest login flow. Sign Up logs
    // an analytic and then submits the form.
    if (GUI.Button(this.navButtonARRect.GetRectAR(signUpButtonPosition), LocalizationManager.Instance["Menu.Navigation.SignUp"], navButtonStyle)) {
      ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Pressed");
      this.Signup();
    }
    if (GUI.Button(this.navButtonARRect.GetRectAR(signInButtonPosition), LocalizationManager.Instance["Menu.Navigation.SignIn"], navButtonStyle)) {
      ValtelorAPI.SendAnalytic("Sign_Up_Sign_In_Pressed");
      MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LogInMenu, true);
    }
  }

  /// <summary>
  /// Callback which will create the controls on the container which will be rendered for the window.
  /// </summary>
  /// <param name="id">integer id for the window</param>
  private void ContainerWindow(int id) {
    // Builds a vertical stack with the email label and full-width field on top. Below it is a row
    // of two half-container-width columns, name on the left and password on the right.
    // FlexibleSpace keeps the stack packed upward.
    GUILayout.BeginVertical();
    GUILayout.Label( LocalizationManager.Instance["Menu.Signup.Email.Default"], levelTitleStyle, GUILayout.Width(textLabelRect.GetRectAR().width), GUILayout.Height(textLabelRect.GetRectAR().height));
    // Naming each field lets SendAnalyticOnControlFocus tell which one holds keyboard focus.
    GUI.SetNextControlName("email");
    // email
    email = GUILayout.TextField(email, GUILayout.Width(textFullFieldRect.GetRectAR().width), GUILayout.Height(textFullFieldRect.GetRectAR().height));
    GUILayout.BeginHorizontal();
    GUILayout.BeginVertical(GUILayout.Width(containerARRect.GetRectAR().width / 2));
    GUILayout.Label( LocalizationManager.Instance["Menu.Signup.Name.Default"], levelTitleStyle, GUILayout.Width(textLabelRect.GetRectAR().width), GUILayout.Height(textLabelRect.GetRectAR().height));
    GUI.SetNextControlName("name");
    // name
    _name = GUILayout.TextField(_name, GUILayout.Width(textPartialFieldRect.GetRectAR().width), GUILayout.Height(textPartialFieldRect.GetRectAR().height));
    GUILayout.EndVertical();
    GUILayout.BeginVertical(GUILayout.Width(containerARRect.GetRectAR().width / 2));
    GUILayout.Label( LocalizationManager.Instance["Menu.Signup.Password.Default"], levelTitleStyle, GUILayout.Width(textLabelRect.GetRectAR().width), GUILayout.Height(textLabelRect.GetRectAR().height));
    GUI.SetNextControlName("password");
    // password
    password = GUILayout.PasswordField(password, '*', GUILayout.Width(textPartialFieldRect.GetRectAR().width), GUILayout.Height(textPartialFieldRect.GetRectAR().height));
    GUILayout.EndVertical();
    GUILayout.EndHorizontal();
    GUILayout.FlexibleSpace();
    GUILayout.EndVertical();

    // Runs inside the container callback, after the named fields are laid out, so the focused
    // control's name can be matched against them.
    SendAnalyticOnControlFocus();
  }

  /// <summary>
  /// Compares the focused control with the name seen last pass. For example, focusing email, then
  /// name, then clicking away, then email again sends email, name and email events; clicking away
  /// gives a name matching no case and sends nothing.
  /// </summary>
  private void SendAnalyticOnControlFocus() {
    string focusedControl = GUI.GetNameOfFocusedControl();
    if (focusedControl != this.lastFocusedControl) {
      switch (focusedControl) {
        case "email":
          ValtelorAPI.SendAnalytic("Sign_Up_Email_Field_Pressed");
          break;
        case "name":
          ValtelorAPI.SendAnalytic("Sign_Up_Name_Field_Pressed");
          break;
        case "password":
          ValtelorAPI.SendAnalytic("Sign_Up_Password_Field_Pressed");
          break;
        default:
          break;

      }
      this.lastFocusedControl = focusedControl;
    }
  }
  #endregion

  #region Sign Up

  /// <summary>
  /// Builds a full-name sign-up request from the three fields. The begin and end hooks show and
  /// hide the loading dialog. The invalid and error hooks log a failure analytic and show different
  /// alerts. Completion goes to SignupSuccess, which still has to check the response's validity.
  /// </summary>
  private void Signup() {
    LocationInfo li = new LocationInfo();
    // performs a signup
    SignupFullNameRequestEncoded request = new SignupFullNameRequestEncoded();
    request.Name = this._name;
    request.Email = this.email;
    request.Password = this.password;
    request.Latitude = li.latitude;
    request.Longitude = li.longitude;
		request.AppVersion = MenuManager.Instance.AppSettings.AppVersion;
    request.OnRequestBegin += DialogManager.Instance.ShowLoading;
    request.OnRequestEnd += DialogManager.Instance.HideLoading;
    request.OnRequestInvalid += delegate(APIRequest obj) {
      ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Failed");
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.InvalidSignup.Title"], LocalizationManager.Instance["Dialog.Alert.InvalidSignup.Message"]);
    };
    request.OnRequestError+= delegate(APIRequest obj) {
      ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Failed");
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.SignupError.Title"], LocalizationManager.Instance["Dialog.Alert.SignupError.Message"]);
    };
    request.OnRequestCompletion += this.SignupSuccess;
  	request.ExternalData = new APILoadingData(true,true, false, LocalizationManager.Instance["API.Load.CreateAccount"] );
    ValtelorAPI.Signup(request);

    // Sent once Signup has been called, whatever the request's outcome.
    ValtelorAPI.SendAnalytic(AnalyticDefinedTags.SignUp_Valtelor);
  }

  /// <summary>
  /// A valid response leads to performLogIn, which reuses the email and password still held in the
  /// fields. An invalid one shows an alert with the server's message formatted in. A missing
  /// response shows a generic alert. Both failure paths log the failure analytic.
  /// </summary>
  private void SignupSuccess(APIRequest request) {
    response = request.GetResponse<ProfileInfoResponse>();
    if (response != null) {
      if (response.valid) {
        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.SignUp_Success);
        performLogIn();
      } else if (!response.valid) {
        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.SignUp_Failed);
				DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Title"], LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Formatted.Message", response.message]);
        if (response.message.Length > 0) {
          Debug.LogWarning(response.message);
        }
      }
    } else {
      ValtelorAPI.SendAnalytic(AnalyticDefinedTags.SignUp_Failed);
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Title"], LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Generic.Message"]);
    }
  }
  #endregion

  #region Login Methods

  /// <summary>
  /// Logs in with the credentials just used to sign up, and takes the position from
  /// LocationContainer's last known values. There is no end hook, so LoginSuccess hides the loading
  /// dialog itself.
  /// </summary>
  private void performLogIn() {
    LoginRequestEncoded request = new LoginRequestEncoded();
    request.Username = this.email;
    request.Password = this.password;
    request.AppName = MenuManager.Instance.AppSettings.AppName;
    request.Latitude = LocationContainer.Instance.LastLatitude;
    request.Longitude = LocationContainer.Instance.LastLongitude;
    request.OnRequestBegin += delegate(APIRequest obj) {
      DialogManager.Instance.ShowLoading(obj);
    };
    request.OnRequestCompletion += this.LoginSuccess;
    request.OnRequestError += delegate(APIRequest obj) {
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Title"], LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
    };
    request.OnRequestFailed += delegate(APIRequest obj) {
			DialogManager.Instance.ShowTimedDialog(2.0f,LocalizationManager.Instance["Dialog.Timed.NoInternet"],()=>{});
    };
    request.OnRequestInvalid += delegate(APIRequest obj) {
			DialogManager.Instance.ShowTimedDialog(2.0f,LocalizationManager.Instance["Dialog.Timed.NeedEmailAndPassword"],()=>{});
    };
  	request.ExternalData = new APILoadingData(true,true, false, LocalizationManager.Instance["API.Load.SignIn"] );
    ValtelorAPI.Login(request);

    ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Login_Valtelor);
  }

  /// <summary>
  /// On a valid response, saves the plain username as "lastEmail" and records the account id,
  /// device id and login status in MenuManager. It then calls FetchProfile as a non-guest. On an
  /// invalid response, it shows the server message for two seconds, or a localized fallback when
  /// the message is empty.
  /// </summary>
  private void LoginSuccess(APIRequest request) {
    logInResponse = request.GetResponse<ProfileResponse>();
    DialogManager.Instance.HideLoading(request);
    if (logInResponse != null) {
      if (logInResponse.valid) {
        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Login_Success);
        LoginRequestEncoded requestLogin = request as LoginRequestEncoded;
        // The cast yields null for any request that is not a LoginRequestEncoded, and then the
        // last email is left unchanged.
        if (requestLogin != null) { PlayerPrefs.SetString("lastEmail", requestLogin.GetUsernameUnencoded()); }

        MenuManager.Instance.LoginAccountId = logInResponse.profileInfo.accountId;
        MenuManager.Instance.LoginDeviceID = MenuManager.Instance.UniqueDeviceID;
        MenuManager.Instance.LoginStatus = true;
        // fetch the profile for this login
        FetchProfile(logInResponse.profileInfo, false);
      } else if (!logInResponse.valid) {
        DialogManager.Instance.HideLoading(request);
        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Login_Failed);
        if (logInResponse.message.Length > 0) {
					DialogManager.Instance.ShowTimedDialog(2.0f,logInResponse.message.ToString(),()=>{});
        } else {
					DialogManager.Instance.ShowTimedDialog(2.0f,LocalizationManager.Instance["Dialog.Timed.LoginFailed"],()=>{});
        }
        if (logInResponse.message.Length > 0) {
          Debug.Log(logInResponse.message.ToString());
        }
      }
    }
  }

  /// <summary>
  /// Performs/displays the login menu, by fetching user profile data
  /// </summary>
  /// <param name="account">the profile info of the account that logged in</param>
  /// <param name="guest">whether the account is a guest account</param>
  private void FetchProfile(ProfileInfoResponse account, bool guest) {
    // Starts from a new empty UserProfile and fills its ids from MenuManager.LoginAccountId, so
    // callers must set that first. Both callers do so before calling in. The username, display
    // name, location and image come from the account info.
    Debug.LogWarning("Using profile from disk loading...");

    int tempAccountId = MenuManager.Instance.LoginAccountId;
    UserProfile profile = null;
    Debug.LogWarning("Profile couldn't be found. Copying guest and changing profile info");
    LoginGuestAccount(out profile);
    profile.accountId = tempAccountId;
    profile.profileInfo.accountId = tempAccountId;
    profile.username = account.getUsername();
    profile.profileInfo.username = account.getUsername();
    profile.profileInfo.display = account.getDisplay();
    profile.profileInfo.locationDisplay = account.getLocationDisplay();
    profile.profileInfo.profileImage = account.getProfileImage();

    // currentProfile must be assigned before SaveProfileToDisk, because the save is keyed by
    // currentProfile's account id.
    MenuManager.Instance.profiles.UpdateProfile(profile, true); // update current stuff
    MenuManager.Instance.profiles.currentProfile = profile; // update current profile
    DialogManager.Instance.HideDialog<LoadingDialog>(); // force quit on hiding loading, since we're going another way.

    Debug.Log("Marking user as logged in...");
    MenuManager.Instance.LoginStatus = true;
    MenuManager.Instance.profiles.SaveProfileToDisk(MenuManager.Instance.profiles.currentProfile.accountId);

    // The push question is asked only when the "GCM_QUESTION" key has never been saved. The yes
    // and no handlers store 1 or 0 under that key, so later logins skip the dialog and continue at
    // once.
    this.waitingForAPNS = false; //Lets go ahead and allow the wait command to continue without APNS

    if(PlayerPrefs.HasKey("GCM_QUESTION") == false) {
      this.waitingForAPNS = true;
      //We'll just run APNS Automatically
      performAskIfEnableGCM();
    }

    // Started whether or not the question was asked. If it was not, the flag is already false and
    // the wait ends on its first check.
    StartCoroutine(this.WaitForAPNS( guest ));
  }

  /// <summary>
  /// Polls once per frame at end of frame until the flag clears. It then runs WelcomeGuest for
  /// guests or ResumeStartUp otherwise, and yielding on StartCoroutine keeps this coroutine alive
  /// until that one finishes.
  /// </summary>
  private IEnumerator WaitForAPNS( bool guest ) {
    // Waits for us to get the APNS before starting. We will then sync on our way to the game.
    while(this.waitingForAPNS) {
      yield return new WaitForEndOfFrame();
    }

    if( guest ) {
      yield return StartCoroutine( WelcomeGuest() );
    } else {
      yield return StartCoroutine( ResumeStartUp() );
    }
  }


  /// <summary>
  /// Only creates an empty UserProfile through the out parameter; FetchProfile fills in every field
  /// it uses.
  /// </summary>
  private void LoginGuestAccount(out UserProfile profile) {
    profile = new UserProfile();
  }
  #endregion

  #region [Push Notification Methods]
  // Ask Methods

  public void performAskIfEnableGCM() {    
    // Subscribed before the choice appears, so a registrationSucceededEvent raised after the user
    // answers reaches performRegisterGCMToken.
    GoogleCloudMessagingManager.registrationSucceededEvent += performRegisterGCMToken;

    // Either button resolves the choice, and both handlers release the WaitForAPNS loop.
    DialogManager.Instance.ShowChoice(LocalizationManager.Instance["Dialog.Choice.EnablePushNotification.Title"], LocalizationManager.Instance["Dialog.Choice.EnablePushNotification.Message"], false, false, LocalizationManager.Instance["Dialog.Choice.Positive.Yes"], delegate {
      enableGCMSelected();
    }, LocalizationManager.Instance["Dialog.Choice.Negative.No"], delegate {
      disableGCMSelected();
    });
  }

  /// <summary>
  /// Records the choice as 1 and starts registration. It releases the wait at once rather than
  /// waiting for a token or server reply.
  /// </summary>
  public void enableGCMSelected() {
    ValtelorAPI.SendAnalytic(AnalyticDefinedTags.GCM_Android_Enabled);
    GCMManager.Instance.register();
    PlayerPrefs.SetInt("GCM_QUESTION", 1);    
    this.waitingForAPNS = false;//Lets go ahead and allow the wait command to continue to the next part.
  }

  /// <summary>
  /// Turns push notifications off in the app settings, removes any stored push token, and records
  /// the choice as 0 so the question is not asked again.
  /// </summary>
  public void disableGCMSelected() {
    ValtelorAPI.SendAnalytic(AnalyticDefinedTags.GCM_Android_Disabled);
    MenuManager.Instance.LoginStatus = true;
    MenuManager.Instance.AppSettings.EnablePushNotifications = false;
    if(PlayerPrefs.HasKey(GCMManager.PUSH_TOKEN)) { PlayerPrefs.DeleteKey(GCMManager.PUSH_TOKEN); }
    PlayerPrefs.SetInt("GCM_QUESTION", 0);
    this.waitingForAPNS = false;//Lets go ahead and allow the wait command to continue to the next part.
  }

  /// <summary>
  /// Sends the GCM registration id to the server with push type "GCM". The error, failed and
  /// invalid hooks each hide the loading dialog themselves and then show their own alert or timed
  /// message.
  /// </summary>
  public void performRegisterGCMToken(string registrationId) {
    // Performs the register device
    RegisterNotificationTokenRequest request = new RegisterNotificationTokenRequest();
    request.Token = registrationId;
    request.PushType = "GCM";
    request.OnRequestBegin += delegate(APIRequest obj) {
      DialogManager.Instance.ShowLoading(obj);
    };
    request.OnRequestEnd += delegate(APIRequest obj) {
      DialogManager.Instance.HideLoading(obj);
    };
    request.OnRequestCompletion += this.registerGCMTokenSuccess;
    request.OnRequestError += delegate(APIRequest obj) {
      DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
    };
    request.OnRequestFailed += delegate(APIRequest obj) {
      DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoInternet"],()=>{});
    };
    request.OnRequestInvalid += delegate(APIRequest obj) {
      DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"],()=>{});
    };
  	request.ExternalData = new APILoadingData(true,true, false, LocalizationManager.Instance["API.Load.GCM.Register"] );
    ValtelorAPI.RegisterNotificationToken(request);
  }

  /// <summary>
  /// If GetResponse throws, the exception text is stored in DEBUG_A_PNS and the field keeps
  /// whatever it held before the call. Both the valid and invalid branches show a two-second dialog
  /// that sets LoginStatus when it finishes.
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
          Debug.Log(registerGCMTokenResponse.message.ToString());
        }

				String dialogText = string.Empty;
				dialogText = LocalizationManager.Instance["Dialog.Timed.APNSEnable.Successful"];
				DialogManager.Instance.ShowTimedDialog(2.0f,dialogText,()=>{MenuManager.Instance.LoginStatus = true;});
      } else {
        if (registerGCMTokenResponse.message.Length > 0) {
          Debug.Log(registerGCMTokenResponse.message.ToString());
        }

				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.APNS"],()=>{MenuManager.Instance.LoginStatus = true;});
      }
    }
  }

  // APNS - IOS
  public void performAskIfEnableApns() {
    // performs the question
    EtceteraContainer.Instance.EnablePushNotificationSuccess = delegate(string deviceTokenForPush) {
      // Only installs the success callback; the device token arrives later through it and is then
      // sent to the server. Nothing in this method changes waitingForAPNS.
      performRegisterApnsToken(deviceTokenForPush);

    };
  }
  /// <summary>
  /// Like disableApnsSelected, it only releases the WaitForAPNS loop; token registration goes
  /// through the callback installed above.
  /// </summary>
  public void enableApnsSelected() {
    this.waitingForAPNS = false;//Lets go ahead and allow the wait command to continue to the next part.
  }

  /// <summary>
  /// Registers an iOS push token under the app name, with the same loading, alert and timed-dialog
  /// handling as the other requests. The request analytic is sent once the call is made.
  /// </summary>
  private void performRegisterApnsToken(string deviceTokenForPush) {
    // Performs the register device
    RegisterApnsTokenRequest request = new RegisterApnsTokenRequest();
    request.App = MenuManager.Instance.AppSettings.AppName;
    request.Token = deviceTokenForPush;
    request.OnRequestBegin += delegate(APIRequest obj) {
      DialogManager.Instance.ShowLoading(obj);
    };
    request.OnRequestEnd += delegate(APIRequest obj) {
      DialogManager.Instance.HideLoading(obj);
    };
    request.OnRequestCompletion += this.registerApnsTokenSuccess;
    request.OnRequestError += delegate(APIRequest obj) {
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Title"], LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
    };
    request.OnRequestFailed += delegate(APIRequest obj) {
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoInternet"],()=>{});
    };
    request.OnRequestInvalid += delegate(APIRequest obj) {
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"],()=>{});
    };
  	request.ExternalData = new APILoadingData(true,true, false, LocalizationManager.Instance["API.Load.APNS.Register"] );
    ValtelorAPI.RegisterApnsToken(request);

    ValtelorAPI.SendAnalytic(AnalyticDefinedTags.APNS_iOS_Request);
  }

  /// <summary>
  /// Success and failure differ only in the analytic and the message text. Both then leave this
  /// screen, for saved levels in a contest build or for the main menu otherwise. A missing response
  /// does nothing and stays on this screen.
  /// </summary>
  public void registerApnsTokenSuccess(APIRequest request) {
    try {
      registerApnsTokenResponse = request.GetResponse<ValtelorResponse>();
    } catch (Exception e) {
      DEBUG_A_PNS = e.ToString();
    }

    if (registerApnsTokenResponse != null) {
      if (registerApnsTokenResponse.valid) {
        // we've successfully registered with the server for this APNS TOKEN, send a message to the player indicating this was successful
        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.APNS_iOS_Request_Success);

        if (registerApnsTokenResponse.message.Length > 0) {
          Debug.Log(registerApnsTokenResponse.message.ToString());
        }

        if (MenuManager.Instance.AppSettings.ContestBuild) {
					this.GotoSavedLevelsMenu(LocalizationManager.Instance["Dialog.Timed.APNSEnable.Successful"]);
        } else {
					this.GotoMainMenu(LocalizationManager.Instance["Dialog.Timed.APNSEnable.Successful"]);
        }
      } else {
        // oh noes, something went awry getting them registered with this server for the APNS TOKEN
        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.APNS_iOS_Request_Failed);
        if (registerApnsTokenResponse.message.Length > 0) {
          Debug.Log(registerApnsTokenResponse.message.ToString());
        }
        if (MenuManager.Instance.AppSettings.ContestBuild) {
					this.GotoSavedLevelsMenu( LocalizationManager.Instance["Dialog.Timed.Issue.APNS"]);
        } else {
          this.GotoMainMenu(LocalizationManager.Instance["Dialog.Timed.Issue.APNS"]);
        }
      }
    }
  }

  public void disableApnsSelected() {
    waitingForAPNS = false;
  }

  // - Navigation

  public void GotoSavedLevelsMenu(string message) {
  	// Navigation runs only in the callback that fires after the two-second message has been shown.
  	DialogManager.Instance.ShowTimedDialog(2.0f,message,()=>{
      MenuManager.Instance.LoginStatus = true;
      // clear the back stack so they dont attempt to come back to this mess from the saved levels menu
      MenuManager.Navigation.ClearBackStack();
      MenuManager.Navigation.NavigateTo( MenuManager.Navigation.MySavedLevels, false, null );
    });
  }

  /// <summary>
  /// Same as GotoSavedLevelsMenu but targets the main menu, again only after the timed message
  /// ends.
  /// </summary>
  public void GotoMainMenu(string message) {
  	DialogManager.Instance.ShowTimedDialog(2.0f,message,()=>{
      MenuManager.Instance.LoginStatus = true;

      // clear the back stack so they dont attempt to come back to this mess from the main menu
      MenuManager.Navigation.ClearBackStack();
      MenuManager.Navigation.NavigateTo( MenuManager.Navigation.MainMenu, false );
    });
  }
  #endregion

  #region Startup Methods
  /// <summary>
  /// Waits for any loading dialog to close, then shows a sync loader. The first Idle loop keeps a
  /// new sync from starting while another one runs; the second waits for this sync to finish. After
  /// that it routes like the APNS handlers.
  /// </summary>
  IEnumerator ResumeStartUp() {		
    // Continue on our route....
    LoadingDialog ld = DialogManager.Instance.GetDialog<LoadingDialog>();
    // GetDialog must return a dialog here, since isActive is called on it without a null check.
    while (ld.isActive()) {
      yield return null;
    }

    DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["API.Load.GetUpdates"]);

    // Wait for update service to not be busy
    while (UpdaterService.Instance.SyncStatus != UpdaterServiceSyncStatus.Idle) { yield return null; }

    // Passes false as the second argument, where guestAccountSync passes true.
    UpdaterService.Instance.StartSync(true, false);

    // Wait for update service to finish
    while (UpdaterService.Instance.SyncStatus != UpdaterServiceSyncStatus.Idle) { yield return null; }

    DialogManager.Instance.HideDialog<LoadingDialog>();
    if (MenuManager.Instance.AppSettings.ContestBuild) {
			this.GotoSavedLevelsMenu( LocalizationManager.Instance["Startup.Login.Successful"]);
    } else {
      this.GotoMainMenu(LocalizationManager.Instance["Startup.Login.Successful"]);
    }
  }
  #endregion

  #region Guest Methods

  /// <summary>
  /// Logs in as the device's guest account. An invalid request or an invalid response starts
  /// createGuestAccount, which calls this method again after a successful sign-up. A valid response
  /// records ids and calls FetchProfile as a guest.
  /// </summary>
  IEnumerator logInGuestAccount() {
    LoginRequestEncoded request = new LoginRequestEncoded();
    // Must match the email createGuestAccount registers, since both add the same suffix to
    // UniqueDeviceID.
    request.Username = MenuManager.Instance.UniqueDeviceID + "@guest.example";
    request.Password = "GUEST_PASSWORD_PLACEHOLDER"; // every guest device has the same password
    request.AppName = MenuManager.Instance.AppSettings.AppName;
    request.Latitude = LocationContainer.Instance.LastLatitude;
    request.Longitude = LocationContainer.Instance.LastLongitude;
    request.OnRequestCompletion += delegate(APIRequest RequestType) {
			// Reads the response from the captured request, which is the same object passed in as
			// RequestType.
			ProfileResponse response = request.GetResponse<ProfileResponse>();
      if (response != null) {
        if (response.valid) {
          MenuManager.Instance.LoginAccountId = response.profileInfo.accountId;
          MenuManager.Instance.LoginDeviceID = MenuManager.Instance.UniqueDeviceID;
          ValtelorAPI.SendAnalytic("Sign_In_Sign_In_Skip_Success");
          FetchProfile(response.profileInfo, true);          

          // phew we are logged in 
        } else if (!response.valid) {
          DialogManager.Instance.HideLoading(request);
          // we dont have an account, so we need to make one because there's always been one with this deviceid - that means that they had an account once
          // Create this guest account now
          StartCoroutine(createGuestAccount());                    
        }
      }
    };
    request.OnRequestError += delegate(APIRequest obj) {
      DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
      Debug.Log(obj.Response);
    };
    request.OnRequestFailed += delegate(APIRequest obj) {
      DialogManager.Instance.HideLoading(obj);
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoInternet"],()=>{});
    };
    request.OnRequestInvalid += delegate(APIRequest obj) {
      DialogManager.Instance.HideLoading(obj);
      StartCoroutine(createGuestAccount());
    };
  	request.ExternalData = new APILoadingData(true,true, false, LocalizationManager.Instance["API.Load.SignIn"] );
    ValtelorAPI.Login(request);

    // The request goes out before the first yield. The coroutine ends on the next frame, and the
    // result comes back only through the hooks above.
    yield return null;
  }

  IEnumerator createGuestAccount() {
    LocationInfo li = new LocationInfo();
    // performs a signup
    SignupFullNameRequestEncoded request = new SignupFullNameRequestEncoded();
    System.Random random = new System.Random();
    // random.Next() is never negative, so the suffix is in 0 to 9999; for example, 123456789 gives
    // "Guest-6789". Different devices can get the same name.
    request.Name = "Guest-" + random.Next() % 10000;
    // Must equal the username logInGuestAccount sends, or the login after creation would target a
    // different account.
    request.Email = MenuManager.Instance.UniqueDeviceID + "@guest.example";
    request.Password = "GUEST_PASSWORD_PLACEHOLDER"; // every guest device has the same password
    request.Latitude = li.latitude;
    request.Longitude = li.longitude;
		request.AppVersion = MenuManager.Instance.AppSettings.AppVersion;
    request.OnRequestInvalid += delegate(APIRequest obj) {
      // we cant really do anything for the user at this point in time, not much we can do other than retry later
      ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Failed");
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.InvalidSignup.Title"], LocalizationManager.Instance["Dialog.Alert.InvalidSignup.Message"]);
    };
    request.OnRequestError += delegate(APIRequest obj) {
      // we cant really do anything for the user at this point in time, not much we can do other than retry later
      ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Failed");
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.SignupError.Title"], LocalizationManager.Instance["Dialog.Alert.SignupError.Message"]);
    };
    // Only a valid sign-up response leads back to logInGuestAccount. Any other result logs the
    // failure analytic and shows the generic alert.
    request.OnRequestCompletion += delegate(APIRequest obj) {
      ProfileInfoResponse signupResponse = obj.GetResponse<ProfileInfoResponse>();
      if (signupResponse != null && signupResponse.valid) {
        // we were able to create the account, off to login we go
        StartCoroutine(logInGuestAccount());
      } else {
        ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Failed");
        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Title"], LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Generic.Message"]);
      }
    };
  	request.ExternalData = new APILoadingData(true,true, false, LocalizationManager.Instance["API.Load.CreateAccount"] );
    ValtelorAPI.Signup(request);

    ValtelorAPI.SendAnalytic(AnalyticDefinedTags.SignUp_Valtelor);

    yield return null;
  }

  /// <summary>
  /// Returns at once with yield break, so WaitForAPNS finishes before the welcome dialog closes.
  /// The sync starts only from the dialog's completion callback.
  /// </summary>
  IEnumerator WelcomeGuest() {
    DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Welcome.Unknown"], () => {
      guestAccountSync();
    });
    yield break;
  }

  /// <summary>
  /// Starts a sync only when the updater is idle; otherwise it joins the sync already running. Both
  /// paths show the same loader and rely on HideLoadingDialogCoroutine to finish the flow.
  /// </summary>
  public void guestAccountSync() {
    // Ensures a synch between the device and server

    if(UpdaterService.Instance.SyncStatus == UpdaterServiceSyncStatus.Idle) {
      UpdaterService.Instance.StartSync( true, true );
      DialogManager.Instance.ShowLoading( true, true, false, LocalizationManager.Instance["Dialog.Loading.Sync"] );
      StartCoroutine( HideLoadingDialogCoroutine() );
    } else {
      DialogManager.Instance.ShowLoading( true, true, false, LocalizationManager.Instance["Dialog.Loading.Sync"] );
      StartCoroutine( HideLoadingDialogCoroutine() );
    }
  }

  /// <summary>
  /// Polls once per frame at end of frame until the updater is idle. It then hides the loader,
  /// clears the back stack, marks the user as logged in and opens the main menu.
  /// </summary>
  private IEnumerator HideLoadingDialogCoroutine() {
    while( UpdaterService.Instance.SyncStatus != UpdaterServiceSyncStatus.Idle ) { yield return new WaitForEndOfFrame(); }
    DialogManager.Instance.HideDialog<LoadingDialog>();
    MenuManager.Navigation.ClearBackStack();
    ValtelorAPI.SendAnalytic("Sign_In_Back_Pressed");
    MenuManager.Instance.LoginStatus = true;
    MenuManager.Navigation.NavigateTo( MenuManager.Navigation.MainMenu, false );
  }
  #endregion
}
