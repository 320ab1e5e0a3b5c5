/*
 * Drives a profile screen where a user creates an account, logs in, or edits their name and picks
 * a league and mascot from a scrolling grid of toggles. Awake loads the saved league and fills the
 * grid with leagues. The two tabs swap the grid contents, and each toggle's change handler writes
 * the chosen league or mascot into fields. OnShow resets the form according to login state. Save,
 * Skip and the social buttons store league, mascot and name locally first, then hand off to
 * LogInHandler or send a profile edit request. Each grid rebuild selects the current item in the
 * reposition callback and centers it some frames later.
 */
using UnityEngine;
using System.Collections;
using Valtelor;
using Valtelor.Services.Responses;

[RequireComponent(typeof(LogInHandler))]
public class EditProfileActions : MonoBehaviour, IMenuVisibilty
{
    /// <summary>
    /// Kept as a string because it is also a league id; OnShow parses it as the grid position to
    /// select for a user who is not logged in.
    /// </summary>
    public string defaultLeagueIndex = "0";
    public string defaultMascotName = "mascot01";
    public UIInput nameField;
    public UIInput emailField;
    public UIInput passwordField;
    public UIWidget buttonWidget;
    public UIWidget formWidget;
    public UIGrid grid;
    public UIButton saveButton;

    public UIWidget leagueTab;
    public UIWidget mascotTab;
    private string league;
    private string mascot;
    /// <summary>
    /// Depth given to the selected tab. The other tab is drawn one lower, so the selected tab is
    /// drawn on top.
    /// </summary>
    private int selectDepth = 1;
    public GameObject mascotListItemPrefab;
    public GameObject leagueListItemPrefab;
    public GameObject nameContainer;
    public GameObject emailContainer;
    public GameObject passwordContainer;

    UserData userData;
    UserProfileData activeUser;
    bool loginMode = false;

    private void PreventUnloggedInBack()
    {
        // Installed as a back action while the screen is shown; it navigates back only once
        // LoginAccountId is nonzero.
        if (MenuManager.Instance.LoginAccountId != 0)
        {
            MenuManager.Navigation.NavigateBack();
        }
    }

    public void Awake()
    {
        SingletonScript <MascotAtlasHelper>.Instance.SelectedLeagueIndex = PlayerPrefs.GetString("leagueIndex", defaultLeagueIndex);
        league = SingletonScript<MascotAtlasHelper>.Instance.SelectedLeagueIndex;
        GameController.SetActiveRecursively(formWidget.gameObject, false);
        GameController.SetActiveRecursively(buttonWidget.gameObject, false);

        UpdateLeagueList();
    }

    public void OnGUI()
    {
    }

    public void OnShow()
    {

        // Removing before adding prevents a second subscription when OnShow runs again without
        // OnHide in between.
        MenuManager.Instance.onBackAction -= PreventUnloggedInBack;
        MenuManager.Instance.onBackAction += PreventUnloggedInBack;


        Transform star;
        if (MenuManager.Instance.LoginStatus == false)
        {

            ValtelorAPI.SendAnalytic("Profile_Create_Viewed");


            // Parses the default index as a child position, e.g. "0" selects the first grid item.
            star = grid.GetChild(int.Parse(defaultLeagueIndex));
            star.GetComponent<UIToggle>().value = true;
            league = defaultLeagueIndex;
            mascot = defaultMascotName;

            nameField.value = string.Empty;
            emailField.value = string.Empty;
            emailField.enabled = true;

            GameController.SetActiveRecursively(formWidget.gameObject, false);
            GameController.SetActiveRecursively(buttonWidget.gameObject, true);
        }
        else
        {
            SingletonScript <MascotAtlasHelper>.Instance.SelectedLeagueIndex = PlayerPrefs.GetString("leagueIndex", defaultLeagueIndex);
            league = SingletonScript<MascotAtlasHelper>.Instance.SelectedLeagueIndex;
            mascot = PlayerPrefs.GetString("teamLogo", defaultMascotName);
            // Falls back to a random league, then a random mascot of that league, when a stored
            // value is null.
            if (league == null) league = SingletonScript<MascotAtlasHelper>.Instance.GetRandomLeagueIndex();
            if (mascot == null) mascot = SingletonScript<MascotAtlasHelper>.Instance.GetRandomMascotName(league);

            // Saved choices become grid positions. A name that is not found gives -1, which is
            // turned into 0, the first item.
            int leagueChildIndex = SingletonScript<MascotAtlasHelper>.Instance.activeLeagueIndicies.IndexOf(league);
	if (leagueChildIndex<0) leagueChildIndex = 0;
            int mascotChildIndex = SingletonScript<MascotAtlasHelper>.Instance.GetMascotIndexByName(league, mascot);
	if (mascotChildIndex<0) mascotChildIndex = 0;
            // The grid holds whichever list the league tab toggle selects, so the matching
            // position is used.
            if (leagueTab.GetComponent<UIToggle>().value)
            {
                star = grid.GetChild(leagueChildIndex);
            }
            else
            {
                star = grid.GetChild(mascotChildIndex);
            }
            star.GetComponent<UIToggle>().value = true;

            nameField.value = PlayerPrefs.GetString("name");
            emailField.value = PlayerPrefs.GetString("ValtelorLoginEmail", string.Empty);
            passwordField.value = PlayerPrefs.GetString("ValtelorLoginPassword", string.Empty);
            // Email cannot be edited once logged in; OnClickSave sends only the name for an
            // existing account.
            emailField.enabled = false;

            GameController.SetActiveRecursively(formWidget.gameObject, true);
            GameController.SetActiveRecursively(buttonWidget.gameObject, false);
        }
        if (star != null)
        {
            StartCoroutine(Recenter(star, false));
        }

        leagueTab.depth = selectDepth;
        mascotTab.depth = selectDepth-1;


        // Only the name row is shown here. OnClickCreate and OnClickLogin decide which rows appear
        // after that.
        nameContainer.SetActive(true);
        emailContainer.SetActive(false);
        passwordContainer.SetActive(false);

    }

    public void OnHide()
    {
        MenuManager.Instance.onBackAction -= PreventUnloggedInBack;
    }

    public void OnChangeLogo()
    {
        // Each list toggle calls this on change. It stops at the first toggle that is on: an item
        // with a mascot updates mascot, any other item updates league.
        foreach (Transform child in grid.GetChildList())
        {
            if (child.GetComponent<UIToggle>().value)
            {
                SetupPlayerToggle team = child.GetComponent<SetupPlayerToggle>();
                if (team.mascot != null)
                {
                    mascot = team.mascot.spriteName;
                    Debug.Log("OnChangeLogo: " + mascot);
                }
                else
                {
                    league = team._leagueIndex;
                    Debug.Log("OnChangeLogo: " + league);
                }

                break;
            }
        }
    }

    public void OnClickCreate()
    {
        Debug.Log("OnClickCreate");
        loginMode = false;
        GameController.SetActiveRecursively(buttonWidget.gameObject, false);
        GameController.SetActiveRecursively(formWidget.gameObject, true);

        nameContainer.SetActive(true);
        emailContainer.SetActive(true);
        passwordContainer.SetActive(true);
    }

    public void OnClickLogin()
    {
        Debug.Log("OnClickLogin");
        loginMode = true;
        GameController.SetActiveRecursively(buttonWidget.gameObject, false);
        GameController.SetActiveRecursively(formWidget.gameObject, true);

        nameContainer.SetActive(false);
        emailContainer.SetActive(true);
        passwordContainer.SetActive(true);
    }

    public void OnClickPrevious()
    {
        // Steps back through whichever list the active tab shows, wrapping around. Example: league
        // at position 0 gives -1, so the last child is chosen. A league that is not found gives
        // -2, which also wraps to the last child.
        int current_val = 0;
        if (leagueTab.GetComponent<UIToggle>().value)
        {
            current_val = SingletonScript<MascotAtlasHelper>.Instance.activeLeagueIndicies.IndexOf(league) - 1;
        }
        else
        {
            current_val = SingletonScript<MascotAtlasHelper>.Instance.GetMascotIndexByName(league, mascot) - 1;
        }

        if (current_val < 0) current_val = grid.GetChildList().Count - 1;

        Transform star = grid.GetChild(current_val);
        // Turning the toggle on runs its onChange, so OnChangeLogo records the new choice.
        star.GetComponent<UIToggle>().value = true;

        StartCoroutine(Recenter(star, false));
    }

    public void OnClickNext()
    {
        int current_val = 0;
        if (leagueTab.GetComponent<UIToggle>().value)
        {
            current_val = SingletonScript<MascotAtlasHelper>.Instance.activeLeagueIndicies.IndexOf(league) + 1;
        }
        else
        {
            current_val = SingletonScript<MascotAtlasHelper>.Instance.GetMascotIndexByName(league, mascot) + 1;
        }
        // Example: with 5 children and the current item at 4, the value 5 reaches the count and
        // wraps to 0.
        int count = grid.GetChildList().Count;
        if (current_val >= count) current_val = 0;

        Transform star = grid.GetChild(current_val);
        star.GetComponent<UIToggle>().value = true;

        StartCoroutine(Recenter(star, false));
    }

    public void OnClickCancel()
    {
        Debug.Log("OnClickCancel");
        // With no account (id 0 or below) the screen returns to the create/login buttons;
        // otherwise it leaves the screen.
        if (MenuManager.Instance.LoginAccountId <= 0)
        {
            GameController.SetActiveRecursively(buttonWidget.gameObject, true);
            GameController.SetActiveRecursively(formWidget.gameObject, false);
        }
        else
        {
            MenuManager.Instance.navigation.NavigateBack();
        }
    }

    public void OnClickSave()
    {
        Debug.Log("OnClickSave");

        Debug.Log("Name: " + nameField.value);
        Debug.Log("Email: " + emailField.value);
        Debug.Log("Logo: " + mascot);

        // Profile data is stored locally before any network call. For a new user, loginMode, set
        // by OnClickCreate or OnClickLogin, chooses between logging in and creating an account.
        SaveProfileInfo();

        if (MenuManager.Instance.LoginAccountId <= 0)
        {

            if (loginMode)
            {
                Playfield.Log.i("Attempting to Login");
                GetComponent<LogInHandler>().onLogInClicked(emailField.value, passwordField.value);
            }
            else
            {
                Playfield.Log.i("Attempting to Create a new profile");
                GetComponent<LogInHandler>().OnCreateAccountClicked(nameField.value, emailField.value, passwordField.value);
            }
        }
        else
        {
            // For an existing account, only the name is sent.
            ProfileEditRequest chatEditRequest = new ProfileEditRequest();
            chatEditRequest.AccountID = MenuManager.Instance.LoginAccountId;
            chatEditRequest.Name = nameField.value;
            // Begin and end show and hide the loading dialog. An invalid response shows the
            // server's message, completion leaves the screen, and an error shows the localized
            // server-unavailable alert.
            chatEditRequest.OnRequestBegin += delegate(APIRequest obj) {
                DialogManager.Instance.ShowLoading("Saving Profile"); 
            };
            chatEditRequest.OnRequestEnd += DialogManager.Instance.HideLoading;
            chatEditRequest.OnRequestInvalid += delegate(APIRequest obj)
            {
                ValtelorResponse r= chatEditRequest.GetResponse<ValtelorResponse>();
                DialogManager.Instance.ShowAlert(r.getMessage());
            };
            chatEditRequest.OnRequestCompletion += delegate(APIRequest obj)
            {
                MenuManager.Instance.navigation.NavigateBack();
            };
            chatEditRequest.OnRequestError += delegate(APIRequest obj)
            {
                DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
            };

            ValtelorAPI.ProfileEdit(chatEditRequest);
        }
    }

    public void OnClickSkip()
    {
        Debug.Log("OnClickSkip");
        System.Random random = new System.Random();
        // random.Next() is never negative, so the suffix is 0 to 9999; e.g. 123456789 gives
        // Guest-6789.
        nameField.value = "Guest-" + random.Next() % 10000;
        Debug.Log("Name: " + nameField.value);
        Debug.Log("Email: " + emailField.value);
        Debug.Log("Logo: " + mascot);

        SaveProfileInfo();

        GetComponent<LogInHandler>().OnSkipClicked();
    }

    public void OnClickFB()
    {
        SaveProfileInfo();
        GetComponent<LogInHandler>().onLogInWFacebookClicked();
    }

    public void OnClickTwitter()
    {
        SaveProfileInfo();
        GetComponent<LogInHandler>().onLogInWTwitterClicked();
    }

    public void OnChangeLeagueTab()
    {
        if (UIToggle.current.value)
        {
            Debug.Log("OnChangeLeagueTab");
            leagueTab.depth = selectDepth;
            mascotTab.depth = selectDepth - 1;
            UpdateLeagueList();
        }
    }

    public void OnChangeMascotTab()
    {
        if (UIToggle.current.value)
        {
            Debug.Log("OnChangeMascotTab");
            leagueTab.depth = selectDepth - 1;
            mascotTab.depth = selectDepth;
            UpdateMascotList();
        }
    }

    /// <summary>
    /// Writes league, mascot and name under the PlayerPrefs keys that Awake and OnShow read back.
    /// It then copies them into the first cached profile, makes that profile active and saves the
    /// profiles. At least one cached profile must exist.
    /// </summary>
    private void SaveProfileInfo()
    {
        Playfield.Log.i("Storing username and team logo");
        PlayerPrefs.SetString("leagueIndex", league);
        PlayerPrefs.SetString("teamLogo", mascot);
        PlayerPrefs.SetString("name", nameField.value);

        Playfield.Log.i("Getting cached FF profile");
        UserProfileData cacheUser = UserData.sharedUser().profiles[0];
        Playfield.Log.i("Storing username and team logo in cached profile");
        cacheUser.pUserName = nameField.value;
        cacheUser.pTeamLeague = league;
        cacheUser.pTeamLogo = mascot;

        Playfield.Log.i("Setting the cached profile as the user's active profile");
        UserData.sharedUser().setActiveProfile(0);

        Playfield.Log.i("Saving cached profile...");
        UserData.sharedUser().saveProfiles();

        Playfield.Log.i("Cached profile saved");
    }

    IEnumerator Recenter(Transform item, bool longWait)
    {
        // Waits one frame end, or 20 when longWait is set, so the grid has laid out its children
        // before centering. Nothing happens if UICenterOnChild is missing or disabled.
        yield return new WaitForEndOfFrame();
        if (longWait)
        {
            for (int i = 0; i < 19; i++)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        UICenterOnChild center = grid.GetComponent<UICenterOnChild>();
        if (center != null && center.enabled)
        {
            center.CenterOn(item);
        }
    }

    private void UpdateLeagueList()
    {
        // The loop ends because NGUITools.Destroy detaches each child from the grid, so childCount
        // falls even though destruction is deferred.
        while (grid.transform.childCount > 0)
        {
            NGUITools.Destroy(grid.transform.GetChild(0).gameObject);
        }
        foreach (string leagueIndex in SingletonScript<MascotAtlasHelper>.Instance.activeLeagueIndicies)
        {
            AddLeagueToList(leagueIndex);
        }

        // Selection is done in the reposition callback, once the new children exist and have been
        // placed.
        grid.onReposition = OnRepositionLeague;
        grid.Reposition();
    }

    private void OnRepositionLeague()
    {
        // foundIndex is -1 when league is not in the active list; the first league is taken then.
        int foundIndex = SingletonScript<MascotAtlasHelper>.Instance.activeLeagueIndicies.IndexOf(league);
        if (foundIndex < 0) foundIndex = 0;
        Transform star = grid.GetChild(foundIndex);
        star.GetComponent<UIToggle>().value = true;
        if (star != null)
        {
            // The long wait is used because the grid was just rebuilt.
            StartCoroutine(Recenter(star, true));
        }
    }

    private void UpdateMascotList()
    {
        while (grid.transform.childCount > 0)
        {
            NGUITools.Destroy(grid.transform.GetChild(0).gameObject);
        }
        foreach (string spriteName in SingletonScript<MascotAtlasHelper>.Instance.GetNames(league))
        {
            AddMascotToList(league, spriteName);
        }

        grid.onReposition = OnRepositionMascot;
        grid.Reposition();
    }

    private void OnRepositionMascot()
    {
        // A mascot that is not in this league's list gives -1 and falls back to the first mascot.
        int foundIndex = SingletonScript<MascotAtlasHelper>.Instance.GetMascotIndexByName(league, mascot);
        if (foundIndex < 0) foundIndex = 0;
        Transform star = grid.GetChild(foundIndex);
        star.GetComponent<UIToggle>().value = true;

        if (star != null)
        {
            StartCoroutine(Recenter(star, true));
        }
    }

    private GameObject AddLeagueToList(string leagueIndex)
    {
        // Each item is parented under the grid with unit scale at the origin, then laid out by the
        // grid's Reposition.
        GameObject go = Instantiate(leagueListItemPrefab) as GameObject;
        grid.AddChild(go.transform);
        go.transform.parent = grid.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        SetupPlayerToggle possibleTeam = go.GetComponent<SetupPlayerToggle>();
        possibleTeam.SetupLeague(leagueIndex);


        UIToggle star = go.GetComponent<UIToggle>();
        // The delegate names OnChangeLogo as a string, so the handler must keep that exact name.
        star.onChange.Add(new EventDelegate(this, "OnChangeLogo"));

        GameController.SetActiveRecursively(go.gameObject, true);
        return go;
    }

    private GameObject AddMascotToList(string leagueIndex, string spriteName)
    {
        GameObject go = Instantiate(mascotListItemPrefab) as GameObject;
        grid.AddChild(go.transform);
        go.transform.parent = grid.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        SetupPlayerToggle possibleTeam = go.GetComponent<SetupPlayerToggle>();
        // The item's mascot is set here; OnChangeLogo relies on it to tell mascot items from
        // league items.
        possibleTeam.SetupMascot(leagueIndex, spriteName);


        UIToggle star = go.GetComponent<UIToggle>();
        star.onChange.Add(new EventDelegate(this, "OnChangeLogo"));

        GameController.SetActiveRecursively(go.gameObject, true);
        return go;
    }


}
