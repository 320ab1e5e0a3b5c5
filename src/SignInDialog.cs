/*
 * Runs a Unity immediate-mode sign-up and log-in dialog and the account flow behind it. Draw
 * renders DrawWindow, whose buttons start email sign-up, email login or Facebook login; each path
 * builds a request, wires its callbacks to loading, alert and analytics calls, and sends it
 * through ValtelorAPI. Successful logins converge on LoginSuccess, which stores the account id and
 * calls FetchProfile to load or create the local profile. FetchProfile may ask about push
 * notifications, and the waitingForAPNS flag holds the WaitForAPNS coroutine until that choice is
 * made; Resume then syncs updates and closes the dialog. setActive(true) must run before drawing,
 * because Init wires the rects and styles that DrawWindow uses.
 */
using Valtelor;
using Newtonsoft.Json;
using UnityEngine;
using System.Collections;
using Valtelor.Services.Responses.Common;
using System.Collections.Generic;
using Valtelor.Services.Responses;

/// <summary>
/// Implements IDialogRenderer so a dialog manager can read its id, depth and active flag and call
/// Draw. All state lives in instance fields shared by the GUI callbacks, the request handlers and
/// the coroutines below.
/// </summary>
public class SignInDialog : MonoBehaviour, IDialogRenderer
{
    /// <summary>
    /// PlayerPrefs key that Init reads and writes; whether the key exists, not the value stored
    /// under it, decides firstRun.
    /// </summary>
    public static string FIRST_RUN = "First_Run";

    /// <summary>
    /// When true, DrawWindow draws the sign-up form (name, email, password); when false, it draws
    /// the log-in form with the social buttons. One button in each view flips this flag to show the
    /// other view.
    /// </summary>
    public bool signInView;

    /// <summary>
    /// Placeholder texts drawn over a text field while its value is empty; they are never copied
    /// into username, email or password.
    /// </summary>
    public string defaultName;
    public string defaultEmail;
    public string defaultPassword;

    /// <summary>
    /// Full window rect passed to GUI.Window; Init makes it the parent of dialogRect.
    /// </summary>
    public ARRect overlayRect;

    /// <summary>
    /// Shared layout rects, each given dialogRect as its parent in Init. textFieldRect,
    /// textOverlayRect and buttonRect are drawn several times per pass, and each GetRectAR call on
    /// them is given one of the position vectors below.
    /// </summary>
    public ARRect dialogRect;
    public ARRect titleRect;
    public ARRect textFieldRect;
    public ARRect textOverlayRect;
    public ARRect facebookButtonRect;
    public ARRect twitterButtonRect;
    public ARRect buttonRect;

    public ARRect cancelXARRect;

    /// <summary>
    /// Positions handed to buttonRect.GetRectAR for the two buttons that appear in both views.
    /// </summary>
    public Vector2 signUpPosition;
    public Vector2 signInPosition;

    /// <summary>
    /// Positions for the text fields and for their placeholder labels; the overlay positions go to
    /// textOverlayRect so a label can sit over its empty field.
    /// </summary>
    public Vector2 namePosition;
    public Vector2 nameOverlayPosition;
    public Vector2 emailPosition;
    public Vector2 emailOverlayPosition;
    public Vector2 passwordPosition;
    public Vector2 passwordOverlayPosition;

    /// <summary>
    /// Filled in Init from the dialog manager's skin. subtitleStyle is built as a new GUIStyle from
    /// the skin's style, so changing its alignment does not alter the style held by the skin.
    /// </summary>
    private GUIStyle titleStyle;
    private GUIStyle subtitleStyle;
    private GUIStyle overlayStyle;
    private GUIStyle dialogStyle;

    private GUIStyle cancelXStyle;

    private GUIStyle fbButtonStyle;
    private GUIStyle twButtonStyle;

    // Mobile and HTML5
    private bool onFacebookGUI = false;

    // HTML5
    private bool standaloneFacebook = false;

    // iOS and Android
    private bool mobileFacebook = false;

    // State of invoking of Sign-In Call
    private bool signinWFB = false;

    // Flag for FIRST_RUN
    private bool firstRun;

    // sign in view
    private string username = string.Empty;
    /// <summary>
    /// Written back from the text fields on every GUI pass. Login sends email as the username, and
    /// SignupSuccess relies on both values still being here to log in after a sign-up.
    /// </summary>
    private string email = string.Empty;
    private string password = string.Empty;
    /// <summary>
    /// Set by afterGetFBToken from the token response; Init clears it.
    /// </summary>
    private string MagicToken = string.Empty;

    // APNS

    // add some simple little flag to wait until APNS dialog will not be completed
    private bool waitingForAPNS = true;

    // Standard fields string & style
    private string DEBUG_A_PNS;
    GUIStyle DEBUG_A_PNS_STYLE = new GUIStyle();
    /// <summary>
    /// Last parsed token-registration responses. Each is replaced only when GetResponse succeeds,
    /// so after an exception the previous value is the one checked. DEBUG_A_PNS above receives
    /// response or exception text from the Facebook login and token handlers.
    /// </summary>
    private ValtelorResponse registerApnsTokenResponse;
    private ValtelorResponse registerGCMTokenResponse;

    #region IDialogRenderer implementation

    // flag for active dialog
    private bool dialogActive;
    /// <summary>
    /// Fixed value that Draw passes to GUI.Window as the window id.
    /// </summary>
    public int getDialogId()
    {
        return 303;
    }

    public bool isActive()
    {
        return dialogActive;
    }

    /// <summary>
    /// Activating re-runs Init, so each showing starts with empty inputs, cleared Facebook flags
    /// and a fresh first-run check. Deactivating only clears the flag; the cancel button and Resume
    /// use it to close the dialog.
    /// </summary>
    public void setActive(bool active)
    {
        dialogActive = active;
        if (active)
            Init();
    }

    // depth
    private int depth;
    /// <summary>
    /// Draw copies this value into GUI.depth before queuing the window.
    /// </summary>
    public int getDepth()
    {
        return depth;
    }

    public void setDepth(int depth)
    {
        this.depth = depth;
    }

    // title
    private string title;
    /// <summary>
    /// DrawWindow overwrites title with a localized string on every pass, so a value set through
    /// setTitle lasts only until the next draw.
    /// </summary>
    public string getTitle()
    {
        return title;
    }

    public void setTitle(string title)
    {
        this.title = title;
    }

    // message
    private string message;
    /// <summary>
    /// Read by RenderMessage.
    /// </summary>
    public string getMessage()
    {
        return message;
    }

    public void setMessage(string message)
    {
        this.message = message;
    }

    #endregion

    // Initialize the dialog's values
    private void Init()
    {
        // These parent links must exist before DrawWindow calls GetRectAR. dialogRect hangs under
        // overlayRect, and every inner rect hangs under dialogRect.
        dialogRect.parent = overlayRect;
        titleRect.parent = dialogRect;
        buttonRect.parent = dialogRect;
        textFieldRect.parent = dialogRect;
        textOverlayRect.parent = dialogRect;
        facebookButtonRect.parent = dialogRect;
        twitterButtonRect.parent = dialogRect;

        cancelXARRect.parent = dialogRect;

        titleStyle = DialogManager.Instance.dialogSkin.FindStyle("Title");
        subtitleStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("Subtitle"));
        subtitleStyle.alignment = TextAnchor.UpperCenter;
        overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
        dialogStyle = DialogManager.Instance.dialogSkin.FindStyle("Dialog");

        cancelXStyle = DialogManager.Instance.dialogSkin.FindStyle("CancelXButton");

        fbButtonStyle = DialogManager.Instance.dialogSkin.FindStyle("FBLoginButton");
        twButtonStyle = DialogManager.Instance.dialogSkin.FindStyle("TwitterLoginButton");

        // Resetting inputs and flags here means a reopened dialog carries nothing over from an
        // earlier Facebook or email attempt.
        username = string.Empty;
        email = string.Empty;
        password = string.Empty;
        onFacebookGUI = false;
        standaloneFacebook = false;
        mobileFacebook = false;
        signinWFB = false;

        MagicToken = string.Empty;
        // waitingForAPNS starts true; FetchProfile later decides whether it stays held until a
        // push choice is made.
        waitingForAPNS = true;

        // Every Init writes the key, so firstRun is true only on an activation that finds no key.
        // On the first call the key is missing, 1 is stored and firstRun becomes true; later calls
        // find the key, store 0 and set firstRun to false.
        if (PlayerPrefs.HasKey(FIRST_RUN))
        {
            PlayerPrefs.SetInt(FIRST_RUN, 0);

            firstRun = false;
        }
        else
        {
            PlayerPrefs.SetInt(FIRST_RUN, 1);

            firstRun = true;
        }
    }

    /// <summary>
    /// GUI.Window calls DrawWindow with the window id. The Facebook notice is raised after the
    /// window has been queued.
    /// </summary>
    public void Draw()
    {
        GUI.depth = getDepth();
        GUI.Window(getDialogId(), overlayRect.GetRectAR(), DrawWindow, string.Empty, overlayStyle);

        // If onFacebookGUI is active, render the Facebook GUI ON TOP of the current GUI, with higher depth
        if (onFacebookGUI)
        {
            FacebookGUI();
        }
    }

    /// <summary>
    /// Immediate-mode body that runs on each GUI event. A button fires on the pass where it is
    /// clicked, and each text field returns the edited string, which must be stored back into its
    /// field to persist to the next pass.
    /// </summary>
    void DrawWindow(int id)
    {
        Rect tempRect = dialogRect.GetRectAR();
        // Everything up to EndGroup is laid out inside dialogRect.
        GUI.BeginGroup(tempRect, string.Empty, dialogStyle);
        {
            // SHOW SIGN UP
            if (signInView)
            {
                title = LocalizationManager.Instance["Dialog.SignIn.Title.SignUp"];

                tempRect = titleRect.GetRectAR();
                GUI.Label(tempRect, title, titleStyle);

                // In this view the first button submits the sign-up, and the second only switches
                // to the log-in view.
                if (GUI.Button(buttonRect.GetRectAR(signUpPosition), LocalizationManager.Instance["Dialog.SignIn.Button.SignUp"]))
                {
                    SignUp();
                }

                if (GUI.Button(buttonRect.GetRectAR(signInPosition), LocalizationManager.Instance["Dialog.SignIn.Button.LogIn"]))
                {
                    signInView = false;
                }

                string tempText = string.Empty;

                // An empty result draws the default text as a placeholder over the field and
                // stores string.Empty. Name and password are capped at 25 characters and email at
                // 50; the same pattern repeats for each field below.
                tempText = GUI.TextField(textFieldRect.GetRectAR(namePosition), username, 25);
                if (string.IsNullOrEmpty(tempText))
                {
                    GUI.Label(textOverlayRect.GetRectAR(nameOverlayPosition), defaultName);

                    username = string.Empty;
                }
                else
                {
                    username = tempText;
                }

                tempText = GUI.TextField(textFieldRect.GetRectAR(emailPosition), email, 50);
                if (string.IsNullOrEmpty(tempText))
                {
                    GUI.Label(textOverlayRect.GetRectAR(emailOverlayPosition), defaultEmail);

                    email = string.Empty;
                }
                else
                {
                    email = tempText;
                }

                tempText = GUI.TextField(textFieldRect.GetRectAR(passwordPosition), password, 25);
                if (string.IsNullOrEmpty(tempText))
                {
                    GUI.Label(textOverlayRect.GetRectAR(passwordOverlayPosition), defaultPassword);

                    password = string.Empty;
                }
                else
                {
                    password = tempText;
                }
            }
            // SHOW SIGN IN
            else
            {
                title = LocalizationManager.Instance["Dialog.SignIn.Title.LogIn"];

                tempRect = titleRect.GetRectAR();
                GUI.Label(tempRect, title, titleStyle);

                // The buttons are mirrored here: the first switches to the sign-up view and the
                // second submits Login.
                if (GUI.Button(buttonRect.GetRectAR(signUpPosition), LocalizationManager.Instance["Dialog.SignIn.Button.SignUp"]))
                {
                    signInView = true;
                }

                if (GUI.Button(buttonRect.GetRectAR(signInPosition), LocalizationManager.Instance["Dialog.SignIn.Button.LogIn"]))
                {
                    Login();
                }

                string tempText = string.Empty;

                // The social buttons have no text; their look comes from the FBLoginButton and
                // TwitterLoginButton skin styles.
                if (GUI.Button(facebookButtonRect.GetRectAR(), string.Empty, fbButtonStyle))
                {
                    onLogInWFacebookClicked();
                }

                if (GUI.Button(twitterButtonRect.GetRectAR(), string.Empty, twButtonStyle))
                {
                    onLogInWTwitterClicked();
                }

                tempText = GUI.TextField(textFieldRect.GetRectAR(emailPosition), email, 50);
                if (string.IsNullOrEmpty(tempText))
                {
                    GUI.Label(textOverlayRect.GetRectAR(emailOverlayPosition), defaultEmail);

                    email = string.Empty;
                }
                else
                {
                    email = tempText;
                }

                // In the log-in view the password is masked with '*'.
                tempText = GUI.PasswordField(textFieldRect.GetRectAR(passwordPosition), password, '*', 25);
                if (string.IsNullOrEmpty(tempText))
                {
                    GUI.Label(textOverlayRect.GetRectAR(passwordOverlayPosition), defaultPassword);

                    password = string.Empty;
                }
                else
                {
                    password = tempText;
                }
            }

            // Cancel only deactivates the dialog; inputs are cleared on the next setActive(true).
            if (GUI.Button(cancelXARRect.GetRectAR(), string.Empty, cancelXStyle))
            {
                setActive(false);
            }
        }
        GUI.EndGroup();
    }

    private void RenderMessage()
    {
        // Draws the message set through setMessage using the centred copy of the Subtitle style.
        GUILayout.Label(getMessage(), subtitleStyle, GUILayout.ExpandWidth(true));
    }

    public void showDialog(Dictionary<string, object> data)
    {
        
    }

    public void onLogInWFacebookClicked()
    {
        // A valid Facebook session goes straight to the login request. Otherwise FacebookContainer
        // logs in first, and performLogInWFacebook runs from its success callback.
        ValtelorAPI.SendAnalytic("Sign_In_FB_Pressed");

        // If Facebook is connected, invoke Valtelor.LoginWFacebook(), else attempt to sync/log in to facebook and THEN invoke Valtelor.LoginWFacebook()
        if (FacebookContainer.Instance.IsSessionValid)
        {
            performLogInWFacebook();
        }
        else
        {
            FacebookContainer.Instance.performFacebookLogIn(() => { performLogInWFacebook(); }, null);
        }
    }

    public void onLogInWTwitterClicked()
    {
    }

    /*
     * STANDALONE FACEBOOK SIGN IN METHODS
     * 
     * NEW STANDALONE FACEBOOK SIGN-IN PROCESS
     * PerformGetFBToken --> AfterGetFBToken --> openFacebookLoginIn --> performLoginWFacebook (Normal call)
     * */
    void getWebFBToken()
    {
        // Asks the hosting web page, through Application.ExternalCall, to run its getFacebookToken
        // function, then polls for the result in the coroutine below.
        DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.Loading.ContactingFacebook"]);

        Application.ExternalCall("getFacebookToken");
        StartCoroutine("WebFBTokenCoroutine");
    }

    /// <summary>
    /// Yields one frame at a time until FacebookContainer reports that a web token is set, then
    /// sends the Facebook login. The loop has no time limit.
    /// </summary>
    IEnumerator WebFBTokenCoroutine()
    {
        while (!FacebookContainer.Instance.webTokenSet)
        {
            yield return null;
        }

        performLogInWFacebook();
    }


    void performGetFBToken()
    {
        // Marks the standalone path. After this, an invalid result in LoginSuccess reopens the web
        // sign-in page instead of repeating the mobile logout and login.
        standaloneFacebook = true;

        GetFBTokenRequest getFBTokenRequest = new GetFBTokenRequest();

        // The error handlers and the empty-token branch of afterGetFBToken hide the loading dialog
        // explicitly. The non-empty-token branch goes straight to the Facebook login without
        // hiding it.
        getFBTokenRequest.OnRequestBegin += (obj) => { DialogManager.Instance.ShowLoading(obj); };
        getFBTokenRequest.OnRequestCompletion += afterGetFBToken;
        getFBTokenRequest.OnRequestError += (obj) =>
        {
            ValtelorAPI.SendAnalytic("Sign_In_Sign_In_FB_Failed");

            DialogManager.Instance.HideLoading(getFBTokenRequest);
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
        };
        getFBTokenRequest.OnRequestFailed += (obj) =>
        {
            ValtelorAPI.SendAnalytic("Sign_In_Sign_In_FB_Failed");

            DialogManager.Instance.HideLoading(getFBTokenRequest);
            DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoInternet"], () => { });
        };

        getFBTokenRequest.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.SignIn"]);

        ValtelorAPI.GetFBToken(getFBTokenRequest);
    }

    void afterGetFBToken(APIRequest request)
    {
        // A token other than string.Empty is stored in MagicToken and the Facebook login is sent.
        // An empty token hides the loading dialog and opens the web sign-in page. Only
        // string.Empty is tested, so a null token takes the first branch.
        TokenResponse tokenResponse = JsonConvert.DeserializeObject<TokenResponse>(request.Response);

        if (tokenResponse.getToken() != string.Empty)
        {
            MagicToken = tokenResponse.getToken();

            performLogInWFacebook();
        }
        else
        {
            DialogManager.Instance.HideLoading(request);

            openFacebookLogInWeb();
        }
    }

    void openFacebookLogInWeb()
    {
        // Opens the Facebook sign-in page on the configured host with this device's unique id as a
        // query parameter. It then sets onFacebookGUI so the next Draw shows the notice to return
        // to the app.
        Application.OpenURL(MenuManager.Instance.AppSettings.HostMachine + "/assets/1-0-0/ctx/FacebookSignin.html?deviceId=" + MenuManager.Instance.UniqueDeviceID);
        onFacebookGUI = true;
    }

    // iOS Completion Handler
    void completionHandler(string error, object result)
    {
        // A non-null error is only logged. A null error goes on to the Facebook login, and result
        // is ignored.
        if (error != null)
        {
            Debug.LogError(error);
        }
        else
        {
            performLogInWFacebook();
        }
    }

    /// <summary>
    /// Common end point of every Facebook path. It sets mobileFacebook and signinWFB so
    /// LoginSuccess can send the Facebook analytic and choose the retry branch, and it clears
    /// onFacebookGUI so a pending notice is dropped. The request carries FacebookContainer's access
    /// token and the last known location.
    /// </summary>
    public void performLogInWFacebook()
    {
        mobileFacebook = true;
        onFacebookGUI = false;

        signinWFB = true;

        LoginWFacebookRequest loginWFacebookRequest = new LoginWFacebookRequest();
        loginWFacebookRequest.AppName = MenuManager.Instance.AppSettings.AppName;
        loginWFacebookRequest.Token = FacebookContainer.Instance.AccessToken;
        loginWFacebookRequest.Latitude = LocationContainer.Instance.LastLatitude;
        loginWFacebookRequest.Longitude = LocationContainer.Instance.LastLongitude;

        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Login_FB_Android);

        loginWFacebookRequest.OnRequestBegin += (obj) => { DialogManager.Instance.ShowLoading(obj); };
        loginWFacebookRequest.OnRequestCompletion += LoginSuccess;
        loginWFacebookRequest.OnRequestError += (obj) =>
        {
            ValtelorAPI.SendAnalytic("Sign_In_Sign_In_FB_Failed");

            // Each failure handler keeps the raw response text in DEBUG_A_PNS before showing its
            // message.
            DEBUG_A_PNS = obj.Response.ToString();

            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
        };
        loginWFacebookRequest.OnRequestFailed += (obj) =>
        {
            ValtelorAPI.SendAnalytic("Sign_In_Sign_In_FB_Failed");

            DEBUG_A_PNS = obj.Response.ToString();

            DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoInternet"], () => { });
        };
        loginWFacebookRequest.OnRequestInvalid += (obj) =>
        {
            ValtelorAPI.SendAnalytic("Sign_In_Sign_In_FB_Failed");

            DEBUG_A_PNS = obj.Response.ToString();

            DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.FBLoginFailed"], () => { });
        };

        loginWFacebookRequest.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.SignIn"]);

        ValtelorAPI.LoginWFacebook(loginWFacebookRequest);
    }

    /*
     * VALTELOR SIGN-IN METHODS
     */
    void SignUp()
    {
        // GET LOCATION
        LocationInfo geoLocation = new LocationInfo();

        // Fields are sent as typed. There is no local emptiness check here, unlike Login.
        SignupFullNameRequestEncoded signupDefinition = new SignupFullNameRequestEncoded();
        signupDefinition.Name = username;
        signupDefinition.Email = email;
        signupDefinition.Password = password;
        // Coordinates come from the default-constructed LocationInfo above rather than from
        // LocationContainer, which the login requests use.
        signupDefinition.Latitude = geoLocation.latitude;
        signupDefinition.Longitude = geoLocation.longitude;
        signupDefinition.AppVersion = MenuManager.Instance.AppSettings.AppVersion;

        signupDefinition.OnRequestBegin += (obj) => {
            DialogManager.Instance.ShowLoading(obj);
        };
        // OnRequestEnd hides the loading dialog, so the error handlers here only report the
        // failure.
        signupDefinition.OnRequestEnd += (obj) => {
            DialogManager.Instance.HideLoading(obj);
        };
        signupDefinition.OnRequestInvalid += (obj) =>
        {
            ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Failed");

            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.InvalidSignup.Title"], LocalizationManager.Instance["Dialog.Alert.InvalidSignup.Message"]);
        };
        signupDefinition.OnRequestError += (obj) =>
        {
            ValtelorAPI.SendAnalytic("Sign_Up_Sign_Up_Failed");

            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.SignupError.Title"], LocalizationManager.Instance["Dialog.Alert.SignupError.Message"]);
        };
        signupDefinition.OnRequestCompletion += SignupSuccess;
        signupDefinition.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.CreateAccount"]);
        ValtelorAPI.Signup(signupDefinition);

        // The analytic is sent after the request has been handed to ValtelorAPI.
        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.SignUp_Valtelor);
    }

    private void SignupSuccess(APIRequest request)
    {
        // A valid response chains straight into Login, which reuses the email and password still
        // held in the fields, so a successful sign-up logs in with the same credentials. An
        // invalid response shows the server message inside the localized text, and a null response
        // shows the generic text.
        ProfileInfoResponse signupResponse = request.GetResponse<ProfileInfoResponse>();

        if (signupResponse != null)
        {
            if (signupResponse.valid == true)
            {
                ValtelorAPI.SendAnalytic(AnalyticDefinedTags.SignUp_Success);

                Login();
            }
            else if (signupResponse.valid == false)
            {
                ValtelorAPI.SendAnalytic(AnalyticDefinedTags.SignUp_Failed);

                DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Title"], LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Formatted.Message", signupResponse.message]);
                if (signupResponse.message.Length > 0)
                {
                    Debug.LogWarning(signupResponse.message);
                }
            }
        }
        else
        {
            ValtelorAPI.SendAnalytic(AnalyticDefinedTags.SignUp_Failed);

            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Title"], LocalizationManager.Instance["Dialog.Alert.SignupUnsuccessful.Generic.Message"]);
        }
    }

    void Login()
    {
        // Sends only when both email and password are non-empty. If either is empty, or the server
        // marks the request invalid, the same need-email-and-password notice appears.
        if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(password))
        {
            LoginRequestEncoded loginRequest = new LoginRequestEncoded();
            loginRequest.Username = email;
            loginRequest.Password = password;
            loginRequest.AppName = MenuManager.Instance.AppSettings.AppName;
            loginRequest.Latitude = LocationContainer.Instance.LastLatitude;
            loginRequest.Longitude = LocationContainer.Instance.LastLongitude;

            loginRequest.OnRequestBegin += (obj) => { DialogManager.Instance.ShowLoading(obj); };
            loginRequest.OnRequestEnd += (obj) => { DialogManager.Instance.HideLoading(obj); };
            loginRequest.OnRequestCompletion += LoginSuccess;
            loginRequest.OnRequestError += (obj) =>
            {
                // HideLoading is also wired to OnRequestEnd; each handler calls it again before
                // showing its own message.
                DialogManager.Instance.HideLoading(obj);
                DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
            };
            loginRequest.OnRequestFailed += (obj) =>
            {
                DialogManager.Instance.HideLoading(obj);
                DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoInternet"], () => { });
            };
            loginRequest.OnRequestInvalid += (obj) =>
            {
                DialogManager.Instance.HideLoading(obj);
                DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NeedEmailAndPassword"], () => { });
            };

            loginRequest.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.SignIn"]);

            ValtelorAPI.Login(loginRequest);
            ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Login_Valtelor);
        }
        else
        {
            DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NeedEmailAndPassword"], () => { });
        }
    }

    private void LoginSuccess(APIRequest request)
    {
        // Shared completion handler for email and Facebook logins. A valid account stores the
        // account and device ids in MenuManager before calling FetchProfile, which reads
        // LoginAccountId. A null response matches neither branch, so nothing happens.
        ProfileResponse account = request.GetResponse<ProfileResponse>();

        if (account != null)
        {
            if (account.valid == true)
            {
                MenuManager.Instance.LoginAccountId = account.profileInfo.accountId;
                MenuManager.Instance.LoginDeviceID = MenuManager.Instance.UniqueDeviceID;

                ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Login_Success);
                // signinWFB is set only by performLogInWFacebook, so only Facebook logins send
                // this extra analytic. Clearing it stops a later email login from sending it.
                if (signinWFB == true)
                {
                    ValtelorAPI.SendAnalytic("Sign_In_Sign_In_FB_Success");
                    signinWFB = false;
                }

                // Cast to LoginRequest to save location of email address in PlayerPrefs, if the cast fails, ignore it
                LoginRequestEncoded loginRequestEncoded = request as LoginRequestEncoded;
                // Only the email path sends a LoginRequestEncoded. For Facebook logins the cast
                // yields null and no email is stored.
                if (loginRequestEncoded != null)
                {
                    PlayerPrefs.SetString("lastEmail", loginRequestEncoded.GetUsernameUnencoded());
                }
                #region Web Edit
                FetchProfile(account.profileInfo);
                #endregion
            }
            else if (account.valid == false)
            {
                DialogManager.Instance.HideLoading(request);

                // standaloneFacebook is checked first. Once performGetFBToken has run, an invalid
                // result reopens the web page, even though performLogInWFacebook also set
                // mobileFacebook.
                if (standaloneFacebook == true)
                {
                    openFacebookLogInWeb();
                }
                else
                {
                    // since we are using Facebook signin
                    // we need to log out of facebook as well

                    ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Login_Failed);
                    if (mobileFacebook)
                    {
                        // Logs out of Facebook, logs in again, then retries the login.
                        // mobileFacebook is cleared at once and again right after the retry call,
                        // which sets it back to true. An invalid response arriving after that
                        // lambda has run therefore takes the message branch instead of another
                        // logout.
                        FacebookContainer.Instance.performFacebookLogout(() => {
                            FacebookContainer.Instance.performFacebookLogIn(() => { performLogInWFacebook(); mobileFacebook = false; }, null);
                        });
                        mobileFacebook = false;
                    }
                    else if (account.message.Length > 0)
                    {
                        // The server's message is shown when it is non-empty; the localized
                        // login-failed text is the fallback.
                        DialogManager.Instance.ShowTimedDialog(2f, account.message.ToString(), () => { });
                    }
                    else
                    {
                        DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.LoginFailed"], () => { });
                    }

                    if (account.message.Length > 0)
                    {
                        Debug.Log(account.message.ToString());
                    }
                }
            }
        }
    }

    #region Fetch Login Profile
    // Base on original MainMenu_Profile.FetchProfile
    private void FetchProfile(ProfileInfoResponse account)
    {
        // Process the profile information
        Debug.LogWarning("Using profile from disk loading...");
        // LoginSuccess writes this id just before calling FetchProfile.
        int accountId = MenuManager.Instance.LoginAccountId;
        UserProfile userProfile = null;

        // Try to locate the profile information from the player
        if (!MenuManager.Instance.profiles.LoadProfileFromDisk(accountId, out userProfile))
        {
            // NEW USER, IT WAS NOT FOUND!
            // Copy the information from the guest account, and load it into the current profile
            Debug.LogWarning("Profile couldn't be found. Copying guest and changing profile info");
            // The profile is new on this device. It starts from the guest profile (or a blank
            // one), its ids and display data are overwritten from the server response, and it is
            // then registered with UpdateProfile(..., true).
            LoginGuestAccount(out userProfile);
            userProfile.accountId = accountId;
            userProfile.profileInfo.accountId = accountId;
            userProfile.username = account.getUsername();
            userProfile.profileInfo.username = account.getUsername();
            userProfile.profileInfo.display = account.getDisplay();
            userProfile.profileInfo.locationDisplay = account.getLocationDisplay();
            userProfile.profileInfo.profileImage = account.getProfileImage();
            MenuManager.Instance.profiles.UpdateProfile(userProfile, true);
            MenuManager.Instance.profiles.currentProfile = userProfile;
        }
        else
        {
            // EXISTING USER, IT WAS FOUND!
            Debug.LogWarning("Profile was found. Updating profile container..");
            // Run the user's profile again to ensure that it has the right profile information (e.g. if a new user logged in and clobbered the information on this device
            MenuManager.Instance.profiles.UpdateProfile(userProfile);
            MenuManager.Instance.profiles.currentProfile = userProfile;
        }

        Debug.LogWarning("Marking user as logged in...");
        // We need to mark the user as logged in
        MenuManager.Instance.LoginStatus = true;

        // Save the profile to the device
        MenuManager.Instance.profiles.SaveProfileToDisk(MenuManager.Instance.profiles.currentProfile.accountId);

        // Opens the push gate by default. It is held only when GCM_QUESTION has never been stored.
        // enableGCMSelected and disableGCMSelected both store it, so after either answer the
        // question is not asked again.
        waitingForAPNS = false;

        if (!PlayerPrefs.HasKey("GCM_QUESTION"))
        {
            waitingForAPNS = true;
            performAskIfEnableGCM();
        }

        // Started in both cases; with the gate open it moves straight on to Resume.
        StartCoroutine(WaitForAPNS());
    }
    #endregion

    #region Requested Changes
    /// <summary>
    /// Checks the flag at each end of frame. FetchProfile and the enable/disable handlers for GCM
    /// and APNS are the code here that clears it.
    /// </summary>
    IEnumerator WaitForAPNS()
    {
        while (waitingForAPNS)
        {
            yield return new WaitForEndOfFrame();
        }

        // Waiting on the nested coroutine keeps this one alive until Resume has closed the dialog.
        yield return StartCoroutine(Resume());
    }

    /// <summary>
    /// Final step of a successful login. It waits for the request's loading dialog to close, shows
    /// its own loading text and waits for the updater to be Idle before starting a sync. It then
    /// waits for Idle again, hides the loading dialog and closes this dialog.
    /// </summary>
    IEnumerator Resume()
    {
        var loadingDialog = DialogManager.Instance.GetDialog<LoadingDialog>();

        // wait until loading dialog is closed
        while (loadingDialog.isActive())
        {
            yield return null;
        }

        DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["API.Load.GetUpdates"]);
        // 2014-06-25 - We now have to wait until a sync is available to perform it, as all syncs are now invoked in this way
        while (UpdaterService.Instance.SyncStatus != UpdaterServiceSyncStatus.Idle)
        {
            yield return null;
        }
        UpdaterService.Instance.StartSync(true, false);
        // This loop ends on the first check where the status reads Idle, including when it reads
        // Idle immediately after StartSync.
        while (UpdaterService.Instance.SyncStatus != UpdaterServiceSyncStatus.Idle)
        {
            yield return null;
        }
        DialogManager.Instance.HideDialog<LoadingDialog>();

        // need to close the login dialog
		setActive(false);
	}
	#endregion

	/// <summary>
	/// When LoadGuestProfile returns false, profile is replaced by a new UserProfile; otherwise the
	/// loaded guest profile is returned unchanged.
	/// </summary>
	private void LoginGuestAccount(out UserProfile profile)
	{
		// The Login Failed - Load the profile for the Guest, if the map info isn't there, then we have to regenerate
		if (MenuManager.Instance.profiles.LoadGuestProfile(out profile) == false)
		{
			// We need to generate the new profile
			profile = new UserProfile();
			// 2014-09-24 - Now, the server will populate the current mapContainerList if there is no container list currently available. 
			//              We don't need to do anything here
		}
	}

    private void FacebookGUI()
    {
        // Shows a five-second notice and clears the flag at once, so the notice fires on a single
        // Draw after openFacebookLogInWeb rather than on every frame.
        DialogManager.Instance.ShowTimedDialog(5f, LocalizationManager.Instance["Dialog.Timed.ReturnHere"], () => { });

        onFacebookGUI = false;
    }
#region REFACTORED GCM Registration
    public void performAskIfEnableGCM()
	{
		// The token sender is subscribed before the choice is shown, so it is already attached
		// when a registration started from the Yes answer succeeds. Both answers release
		// waitingForAPNS.
		GoogleCloudMessagingManager.registrationSucceededEvent += performRegisterGCMToken;

		DialogManager.Instance.ShowChoice(
			LocalizationManager.Instance["Dialog.Choice.EnablePushNotification.Title"],
			LocalizationManager.Instance["Dialog.Choice.EnablePushNotification.Message"],
		false,
		false,
		LocalizationManager.Instance["Dialog.Choice.Positive.Yes"],
		() => {enableGCMSelected();},
		LocalizationManager.Instance["Dialog.Choice.Negative.No"],
		() => {disableGCMSelected();});
	}

	/// <summary>
	/// Requests registration, stores 1 under GCM_QUESTION and opens the push gate without waiting
	/// for a token. The token upload happens later in performRegisterGCMToken.
	/// </summary>
	public void enableGCMSelected()
	{
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.GCM_Android_Enabled);

		GCMManager.Instance.register();
		PlayerPrefs.SetInt("GCM_QUESTION",1);

		// need to mark as loading off
		waitingForAPNS = false;
	}

	/// <summary>
	/// Turns push notifications off in the app settings and removes any stored push token. Storing
	/// 0 still creates the GCM_QUESTION key, so FetchProfile does not ask again.
	/// </summary>
	public void disableGCMSelected()
	{
		// Disable push notifications
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.GCM_Android_Disabled);

		// 2014-07-07: Set this back just in case the user clicked disabled by accident.
		MenuManager.Instance.LoginStatus = true;

		MenuManager.Instance.AppSettings.EnablePushNotifications = false;

		if (PlayerPrefs.HasKey(GCMManager.PUSH_TOKEN))
		{
			PlayerPrefs.DeleteKey(GCMManager.PUSH_TOKEN);
		}

		// CODE: USE TO HANDLE CLOSE OF THIS DIALOG LATER
		PlayerPrefs.SetInt("GCM_QUESTION",0);

		// need to mark as loading off
		waitingForAPNS = false;
	}
	public void performRegisterGCMToken(string registrationId)
	{
		// Sends the registration id to the server, tagged as a GCM token. firstRun chooses the
		// loading text: the activation that first created the FIRST_RUN key uses the register
		// text, and later activations use the refresh text.
		RegisterNotificationTokenRequest requestDefinition = new RegisterNotificationTokenRequest();
		requestDefinition.Token = registrationId;
		requestDefinition.PushType = "GCM";

		requestDefinition.OnRequestBegin += (obj) => { DialogManager.Instance.ShowLoading(obj); };
		requestDefinition.OnRequestEnd += (obj) => { DialogManager.Instance.HideLoading(obj); };
		requestDefinition.OnRequestCompletion += registerGCMTokenSuccess;
		requestDefinition.OnRequestError += (obj) =>
		{
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
		};
		requestDefinition.OnRequestFailed += (obj) =>
		{
			DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoInternet"], () => { });
		};
		requestDefinition.OnRequestInvalid += (obj) =>
		{
			DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], () => { });
		};
		if (firstRun)
		{
			requestDefinition.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.GCM.Register"]);
		}
		else
		{
			requestDefinition.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.GCM.Refresh"]);
		}

		ValtelorAPI.RegisterNotificationToken(requestDefinition);
	}
    
	public void registerGCMTokenSuccess(APIRequest request)
	{
		// An exception from GetResponse is caught and its text stored in DEBUG_A_PNS; the
		// previously held response, which is null before any success, is then checked. A valid or
		// invalid response each shows a timed dialog whose close callback sets LoginStatus true,
		// while a null response shows nothing.
		try
		{
			registerGCMTokenResponse = request.GetResponse<ValtelorResponse>();
		}
		catch (System.Exception e)
		{
			DEBUG_A_PNS = e.ToString();
		}

		if (registerGCMTokenResponse != null)
		{
			if (registerGCMTokenResponse.valid)
			{
				if (registerGCMTokenResponse.message.Length > 0)
				{
					Debug.Log(registerGCMTokenResponse.message.ToString());
				}
				string timedText = string.Empty;
				if (firstRun)
				{
					timedText = LocalizationManager.Instance["Dialog.Timed.APNSEnable.Successful"];
				}
				else
				{
					timedText = LocalizationManager.Instance["Dialog.Timed.RefreshPushToken.Successful"];
				}

				DialogManager.Instance.ShowTimedDialog(2f, timedText, () => { MenuManager.Instance.LoginStatus = true; });
			}
			else
			{
				if (registerGCMTokenResponse.message.Length > 0)
				{
					Debug.Log(registerGCMTokenResponse.message.ToString());
				}

				DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.Issue.APNS"], () => { MenuManager.Instance.LoginStatus = true; });
			}
		}
	}
	#endregion
	#region Classic Consent flow
	public void performAskIfEnableApns()
	{
		// Only installs performRegisterApnsToken as EtceteraContainer's success callback; the
		// assignment replaces any earlier callback. It shows no choice and does not touch
		// waitingForAPNS.
		EtceteraContainer.Instance.EnablePushNotificationSuccess = performRegisterApnsToken;
	}

	/// <summary>
	/// This method and disableApnsSelected only open the push gate that WaitForAPNS is polling.
	/// </summary>
	public void enableApnsSelected()
	{
		// need to mark as loading off
		waitingForAPNS = false;
	}

	private void performRegisterApnsToken(string deviceTokenForPush)
	{
		// Wired like the GCM request, but sends the app name with the token and shows the
		// server-no-connection alert on error.
		RegisterApnsTokenRequest requestDefinition = new RegisterApnsTokenRequest();
		requestDefinition.App = MenuManager.Instance.AppSettings.AppName;
		requestDefinition.Token = deviceTokenForPush;

		requestDefinition.OnRequestBegin += (obj) => { DialogManager.Instance.ShowLoading(obj); };
		requestDefinition.OnRequestEnd += (obj) => { DialogManager.Instance.HideLoading(obj); };
		requestDefinition.OnRequestCompletion += registerApnsTokenSuccess;
		requestDefinition.OnRequestError += (obj) =>
		{
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Title"], LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
		};
		requestDefinition.OnRequestFailed += (obj) =>
		{
			DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoInternet"], () => { });
		};
		requestDefinition.OnRequestInvalid += (obj) =>
		{
			DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], () => { });
		};
		if (firstRun)
		{
			requestDefinition.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.APNS.Register"]);
		}
		else
		{
			requestDefinition.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.APNS.Refresh"]);
		}

		ValtelorAPI.RegisterApnsToken(requestDefinition);
	}

	public void registerApnsTokenSuccess(APIRequest request)
	{
		// Mirrors registerGCMTokenSuccess, using its own response field and the same localized
		// texts.
		try
		{
			registerApnsTokenResponse = request.GetResponse<ValtelorResponse>();
		}
		catch (System.Exception e)
		{
			DEBUG_A_PNS = e.ToString();
		}

		if (registerApnsTokenResponse != null)
		{
			if (registerApnsTokenResponse.valid)
			{
				if (registerApnsTokenResponse.message.Length > 0)
				{
					Debug.Log(registerApnsTokenResponse.message.ToString());
				}
				string timedText = string.Empty;
				if (firstRun)
				{
					timedText = LocalizationManager.Instance["Dialog.Timed.APNSEnable.Successful"];
				}
				else
				{
					timedText = LocalizationManager.Instance["Dialog.Timed.RefreshPushToken.Successful"];
				}

				DialogManager.Instance.ShowTimedDialog(2f, timedText, () => { MenuManager.Instance.LoginStatus = true; });
			}
			else
			{
				if (registerApnsTokenResponse.message.Length > 0)
				{
					Debug.Log(registerApnsTokenResponse.message.ToString());
				}

				DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.Issue.APNS"], () => { MenuManager.Instance.LoginStatus = true; });
			}
		}
	}

	public void disableApnsSelected()
	{
		// need to mark as loading off
		waitingForAPNS = false;
	}
	#endregion
}
