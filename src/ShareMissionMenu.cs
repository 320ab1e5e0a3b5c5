/*
 * Shows a share screen for the active mission. It loads the current profile's friends and private
 * groups, lets the user tick an audience in a searchable list with collapsible sections, and posts
 * read permissions for every level of the mission to the server. The component turns itself off in
 * Awake, so its work starts in OnEnable, which clears state, rebuilds the friend and group lists,
 * creates the header entries, preselects everything and builds the visible rows, in that order.
 * The IMGUI windows drawn each frame read and edit two pieces of shared state: connectionsList,
 * which holds the rows on screen, and selectedMap, which holds the chosen audience keyed by type
 * and id. Share turns selectedMap into permission records and sends them in one post request,
 * whose callbacks report the result.
 */
using UnityEngine;
using System.Collections.Generic;
using Valtelor;

public class ShareMissionMenu : MonoBehaviour, IShowsTutorialAtStartup {

    /// <summary>
    /// When set to a scene other than the one currently loaded, the back button leaves for the game
    /// instead of calling onBack.
    /// </summary>
    public string SceneOnGoBack;

    public ARRect windowRect;
    public ARRect bannerARRect;
    public ARRect backButtonARRect;
    public ARRect searchARRect;
    public ARRect searchBarARRect;
    public ARRect searchButtonARRect;
    public ARRect containerARRect;
    public ARRect scrollARRect;
    public ARRect listButtonARRect;
    public ARRect actionBarARRect;
    public ARRect actionButtonARRect;
    /// <summary>
    /// Offset passed to actionButtonARRect.GetRectAR to place the share button inside the action
    /// bar.
    /// </summary>
    public Vector2 shareButtonPos;

    private GUIStyle levelTitleStyle;
    private GUIStyle imageStyle;
    private GUIStyle navButtonStyle;
    private GUIStyle bannerWindowStyle;
    private GUIStyle backgroundStyle;
	
	public Texture2D searchTexture;
	public Texture2D selectedTexture;
	public Texture2D unselectedTexture;
    public Texture2D upArrow;
    public Texture2D downArrow;

    /// <summary>
    /// Whether the friends section is expanded. When false, DisplayConnections lists only the
    /// friends header.
    /// </summary>
    private bool showFriends;
    private bool showGroups;

    /// <summary>
    /// Backing field for TutorialToShow, the read-only property that ShowTutorial passes to the
    /// dialog manager.
    /// </summary>
    public string tutorialToShow = string.Empty;
    public string TutorialToShow {
        get {
            return this.tutorialToShow;
        }
    }

    /// <summary>
    /// Case-insensitive filter that DisplayConnections applies to friend and group names. The empty
    /// string matches every name.
    /// </summary>
    private string searchString = string.Empty;

    /// <summary>
    /// Header entries rebuilt by InitConnections with the fixed ids -1, -2 and -3. These ids
    /// produce the keys EVERYONE_-1, ALL_FRIENDS_-2 and ALL_GROUPS_-3 used throughout selectedMap.
    /// </summary>
    private ConnectionEntity everyoneConn;
    private ConnectionEntity friendsConn;
    private ConnectionEntity groupsConn;

    /// <summary>
    /// Supplies the scroll position and the selected flag that every row click in ContainerWindow
    /// checks.
    /// </summary>
    private ScrollableView myScrollView;

    /// <summary>
    /// Keeps the menu inactive until another component enables it. OnEnable then does all the
    /// setup.
    /// </summary>
    void Awake() {
        this.enabled = false;
    }

    void Start() {
        this.myScrollView = this.GetComponent<ScrollableView>();
    }

    /// <summary>
    /// InitConnections has to run before SelectAll and DisplayConnections because both store or
    /// list the header entries it creates. Running them earlier, on the first enable, would store
    /// null headers. GetConnections has to run before SelectAll so that the friend and group
    /// children exist to be selected.
    /// </summary>
    void OnEnable() {
        ResetList();
        GetConnections();
        InitConnections();
        SelectAll();
        DisplayConnections();

        this.levelTitleStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium"));
        this.levelTitleStyle.alignment = TextAnchor.MiddleLeft;

        this.imageStyle = MenuManager.Instance.menuSkin.FindStyle("Image");
        this.navButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");

        this.bannerWindowStyle = MenuManager.Instance.menuSkin.FindStyle("BannerWindow");
        this.backgroundStyle = MenuManager.Instance.menuSkin.FindStyle("Background");
    }

    public void ShowTutorial() {
        DialogManager.Instance.ShowTutorial(this.TutorialToShow, null);
    }

    /// <summary>
    /// Creates new header objects on each enable. selectedMap is cleared just before this in
    /// ResetList, so it never keeps an old instance.
    /// </summary>
    void InitConnections() {
        everyoneConn = new ConnectionEntity();
        everyoneConn.id = -1;
        everyoneConn.display = LocalizationManager.Instance["App.ConnectionType.Everyone"];
        everyoneConn.type = ConnectionType.EVERYONE;

        friendsConn = new ConnectionEntity();
        friendsConn.id = -2;
        friendsConn.display = LocalizationManager.Instance["App.ConnectionType.MyFriends"];
        friendsConn.type = ConnectionType.ALL_FRIENDS;

        groupsConn = new ConnectionEntity();
        groupsConn.id = -3;
        groupsConn.display = LocalizationManager.Instance["App.ConnectionType.MyGroups"];
        groupsConn.type = ConnectionType.ALL_GROUPS;
    }

    /// <summary>
    /// Draws four content windows and then a full-screen background window with id 1000.
    /// BackgroundWindow pushes that background behind the others.
    /// </summary>
    void OnGUI() {
        GUI.skin = MenuManager.Instance.menuSkin;
        GUI.depth = 0;
        GUI.Window(1, this.bannerARRect.GetRectAR(), this.BannerWindow, LocalizationManager.Instance["Menu.ShareMission.Banner.Title"], this.bannerWindowStyle);
        GUI.Window(2, this.searchARRect.GetRectAR(), this.SearchWindow, string.Empty, this.bannerWindowStyle);
        GUI.Window(3, this.containerARRect.GetRectAR(), this.ContainerWindow, string.Empty, this.imageStyle);
        GUI.Window(4, this.actionBarARRect.GetRectAR(), this.ActionBarWindow, string.Empty, this.imageStyle);
                
        GUI.Window(1000, this.windowRect.GetRectAR(), this.BackgroundWindow, string.Empty, this.backgroundStyle) ;
    }

    void BackgroundWindow(int id) {
        // Runs inside the background window each frame and sends it to the back of the window
        // order, so it never covers the banner, search, list or action bar.
        GUI.depth--;
        GUI.BringWindowToBack(id);
    }

    void BannerWindow(int id) {
        // The loading dialog is hidden before leaving so it does not outlive this screen.
        if (GUI.Button(this.backButtonARRect.GetRectAR(), LocalizationManager.Instance["Menu.Navigation.Back"], this.navButtonStyle)) {
            DialogManager.Instance.HideDialog("LoadingDialog");
            if (!string.IsNullOrEmpty(this.SceneOnGoBack) && this.SceneOnGoBack != Application.loadedLevelName) {
                // Clears the editor mode flag and passes the active level's name on to the game
                // scene.
                MenuManager.Instance["editorMode"] = false;
                MessageParams modifierParams = new MessageParams();
                modifierParams["LevelName"] = MenuManager.Instance.ActiveLevel.levelName;
                MenuManager.Navigation.NavigateToGame(MenuManager.Navigation.Game, false, modifierParams);
            }
            else {
                MenuManager.Instance.onBack();
            }
        }
    }
    
    void SearchWindow(int id) {
        // Caps input at 50 characters. Typing alone does not change the list; only the search
        // button below calls DisplayConnections.
        this.searchString = GUI.TextField(this.searchBarARRect.GetRectAR(), this.searchString, 50);
        
        if (GUI.Button(this.searchButtonARRect.GetRectAR(), this.searchTexture, this.navButtonStyle)) {
            // A search expands both sections so matches in either of them become visible.
            this.showFriends = true;
            this.showGroups = true;
            DisplayConnections();
        }
    }

    /// <summary>
    /// Builds the rows as the friends header, the matching friends if expanded, the groups header,
    /// then the matching groups if expanded. The Everyone entry is never listed. Example: with the
    /// search "an" and friends Dana and Bob, an expanded friends section shows only Dana.
    /// </summary>
    private void DisplayConnections() {
        List<ConnectionEntity> displayList = new List<ConnectionEntity>();
        displayList.Add(this.friendsConn);

        if (this.showFriends) {
            foreach (ConnectionEntity ent in this.friendsList) {
                if (ent.display.ToLower().Contains(this.searchString.ToLower())) {
                    displayList.Add(ent);
                }
            }
        }

        displayList.Add(this.groupsConn);

        if (this.showGroups) {
            foreach (ConnectionEntity ent in this.groupsList) {
                if (ent.display.ToLower().Contains(this.searchString.ToLower())) {
                    displayList.Add(ent);
                }
            }
        }

        // The list is replaced in place, not reassigned, so the same list object is kept across
        // rebuilds.
        this.connectionsList.Clear();
        this.connectionsList.AddRange(displayList);
    }

    void ContainerWindow(int id) {
        GUI.BeginGroup(this.scrollARRect.GetRectAR());
        this.myScrollView.scrollPosition = GUILayout.BeginScrollView(this.myScrollView.scrollPosition, false, false, new GUIStyle(), new GUIStyle());

        // listButtonARRect supplies two sizes: its width is used for every icon column and its
        // height for every row.
        float tempImageWidth = this.listButtonARRect.GetRectAR().width;
        float tempEntityHeight = this.listButtonARRect.GetRectAR().height;

        for (int i = 0; i < this.connectionsList.Count; i++) {
            ConnectionEntity ent = this.connectionsList[i];                
            GUILayout.BeginHorizontal();

            switch (ent.type) {
                case ConnectionType.EVERYONE:
                    GUILayout.Label(ent.display, this.levelTitleStyle, GUILayout.Height(tempEntityHeight), GUILayout.ExpandWidth(true));
                    break;
                case ConnectionType.ALL_FRIENDS:
                    // A click counts only while the scroll view's selected flag is set. The same
                    // test guards every button in this window. Both the header label and its arrow
                    // toggle the section.
                    if (GUILayout.Button(ent.display, this.levelTitleStyle, GUILayout.Height(tempEntityHeight), GUILayout.ExpandWidth(true)) && this.myScrollView.selected) {
                        if (showFriends) {
                            this.showFriends = false;
                        }
                        else {
                            this.showFriends = true;
                        }
                        DisplayConnections();
                    }
                    // The up arrow marks an expanded section and the down arrow a collapsed one.
                    if (GUILayout.Button(this.showFriends ? this.upArrow : this.downArrow, this.imageStyle, GUILayout.Width(tempImageWidth), GUILayout.Height(tempEntityHeight)) && this.myScrollView.selected) {
                        if (showFriends) {
                            this.showFriends = false;
                        }
                        else {
                            this.showFriends = true;
                        }
                        DisplayConnections();
                    }
                    break;
                case ConnectionType.ALL_GROUPS:
                    if (GUILayout.Button(ent.display, this.levelTitleStyle, GUILayout.Height(tempEntityHeight), GUILayout.ExpandWidth(true)) && this.myScrollView.selected) {
                        if (this.showGroups) {
                            this.showGroups = false;
                        }
                        else {
                            this.showGroups = true;
                        }
                        DisplayConnections();
                    }
                    if (GUILayout.Button(this.showGroups ? this.upArrow : this.downArrow, this.imageStyle, GUILayout.Width(tempImageWidth), GUILayout.Height(tempEntityHeight)) && this.myScrollView.selected) {
                        if (showGroups) {
                            this.showGroups = false;
                        }
                        else {
                            this.showGroups = true;
                        }
                        DisplayConnections();
                    }
                    break;
                default:
                    // A friend or group row starts with a blank cell as wide as an arrow, which
                    // offsets its name from the header names.
                    GUILayout.Label(string.Empty, GUILayout.Width(tempImageWidth), GUILayout.Height(tempEntityHeight));
                    GUILayout.Label(ent.display, this.levelTitleStyle, GUILayout.Height(tempEntityHeight), GUILayout.ExpandWidth(true));
                    break;
            }

            // Selection is tested by key, type name plus underscore plus id, for example
            // FRIEND_12. A friend and a group with the same id therefore never collide.
            if (this.selectedMap.ContainsKey(ent.type + "_" + ent.id)) {
                if (GUILayout.Button(this.selectedTexture, this.imageStyle, GUILayout.Width(tempImageWidth), GUILayout.Height(tempEntityHeight)) && this.myScrollView.selected) {
                    // Deselecting a header also drops all of its children. Deselecting a child
                    // drops its header, so the header is never left marked while one of its
                    // children is missing.
                    this.selectedMap.Remove(ent.type + "_" + ent.id);
                    switch (ent.type) {
                        case ConnectionType.EVERYONE:
                            this.selectedMap.Remove(ConnectionType.EVERYONE + "_-1");
                            break;
                        case ConnectionType.ALL_FRIENDS:
                            foreach (ConnectionEntity childEnt in this.friendsList) {
                                this.selectedMap.Remove(childEnt.type + "_" + childEnt.id);
                            }
                            break;
                        case ConnectionType.ALL_GROUPS:
                            foreach (ConnectionEntity childEnt in this.groupsList) {
                                this.selectedMap.Remove(childEnt.type + "_" + childEnt.id);
                            }
                            break;
                        case ConnectionType.FRIEND:
                            this.selectedMap.Remove(ConnectionType.ALL_FRIENDS + "_-2");
                            break;
                        case ConnectionType.GROUP:
                            this.selectedMap.Remove(ConnectionType.ALL_GROUPS + "_-3");
                            break;
                    }
                }
            }
            else {
                if (GUILayout.Button(this.unselectedTexture, this.imageStyle, GUILayout.Width(tempImageWidth), GUILayout.Height(tempEntityHeight)) && this.myScrollView.selected) {
                    // Selecting a header clears the search and selects every child, including
                    // children hidden by the filter, then rebuilds the list. Selecting a single
                    // child removes its header key, so the section as a whole is marked only by
                    // ticking the header itself.
                    this.selectedMap[ent.type + "_" + ent.id] = ent;
                    switch (ent.type) {
                        case ConnectionType.EVERYONE:
                            this.searchString = string.Empty;
                            this.selectedMap[ConnectionType.EVERYONE + "_-1"] = this.everyoneConn;
                            DisplayConnections();
                            break;
                        case ConnectionType.ALL_FRIENDS:
                            this.searchString = string.Empty;
                            foreach (ConnectionEntity childEnt in this.friendsList) {
                                this.selectedMap[childEnt.type + "_" + childEnt.id] = childEnt;
                            }
                            DisplayConnections();
                            break;
                        case ConnectionType.ALL_GROUPS:
                            this.searchString = string.Empty;
                            foreach (ConnectionEntity childEnt in this.groupsList) {
                                this.selectedMap[childEnt.type + "_" + childEnt.id] = childEnt;
                            }
                            DisplayConnections();
                            break;
                        case ConnectionType.FRIEND:
                            this.selectedMap.Remove(ConnectionType.ALL_FRIENDS + "_-2");
                            break;
                        case ConnectionType.GROUP:
                            this.selectedMap.Remove(ConnectionType.ALL_GROUPS + "_-3");
                            break;
                    }
                }
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();

        GUI.EndGroup();
    }

    void ActionBarWindow(int id) {
        // Sends the whole current selection. ShareTheMission checks whether it holds any friend or
        // group.
        if (GUI.Button(this.actionButtonARRect.GetRectAR(this.shareButtonPos), LocalizationManager.Instance["Menu.ShareMission.Button.Share"], this.navButtonStyle)) {
            this.ShareTheMission(selectedMap);
        }
    }

    /// <summary>
    /// Marks both headers and every loaded friend and group. The header keys are also written again
    /// inside the two helpers.
    /// </summary>
    void SelectAll() {
        this.selectedMap[ConnectionType.ALL_FRIENDS + "_-2"] = this.friendsConn;
        this.selectedMap[ConnectionType.ALL_GROUPS + "_-3"] = this.groupsConn;

        this.SelectAllFriends();
        this.SelectAllGroups();
    }

    /// <summary>
    /// Leaves showFriends unchanged, unlike SelectAllGroups, which collapses the groups section.
    /// </summary>
    private void SelectAllFriends() {
        this.selectedMap[ConnectionType.ALL_FRIENDS + "_-2"] = this.friendsConn;

        foreach (ConnectionEntity ent in this.friendsList) {
            this.selectedMap[ent.type + "_" + ent.id] = ent;
        }
    }

    private void SelectAllGroups() {
        this.selectedMap[ConnectionType.ALL_GROUPS + "_-3"] = this.groupsConn;

        foreach (ConnectionEntity ent in this.groupsList) {
            this.selectedMap[ent.type + "_" + ent.id] = ent;
        }

        this.showGroups = false;
    }

    /// <summary>
    /// Clears the search, collapses both sections and empties the selection, so each enable starts
    /// from a blank state.
    /// </summary>
    private void ResetList() {
        this.searchString = string.Empty;

        this.showFriends = false;
        this.showGroups = false;

        this.selectedMap.Clear();
    }

    /// <summary>
    /// Rows currently drawn by ContainerWindow, rebuilt only by DisplayConnections.
    /// </summary>
    private List<ConnectionEntity> connectionsList = new List<ConnectionEntity>();
    private List<ConnectionEntity> friendsList = new List<ConnectionEntity>();
    private List<ConnectionEntity> groupsList = new List<ConnectionEntity>();
    /// <summary>
    /// The chosen audience. Headers map to the header entries, and children map to entities from
    /// the friend and group lists.
    /// </summary>
    private Dictionary<string, ConnectionEntity> selectedMap = new Dictionary<string, ConnectionEntity>();

    /// <summary>
    /// If the profile has no friendInfo, both lists stay empty and only the two headers can be
    /// shown. Groups of type FRIENDS add their members as friends, PRIVATE groups become single
    /// group entries, and every other type is skipped.
    /// </summary>
    public void GetConnections() {
        this.friendsList.Clear();
        this.groupsList.Clear();

        FriendInfoData friendInfo = MenuManager.Instance.profiles.currentProfile.friendInfo;

        if (friendInfo != null) {
            foreach (Valtelor.Services.Responses.Common.ConnectionGroupResponse conn in friendInfo.groups) {
                switch (conn.groupType) {
                    case "FRIENDS":
                        this.GenerateFriends(conn);
                        break;
                    case "PRIVATE":
                        this.GenerateGroups(conn);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Each connection in the group becomes one FRIEND entity with a URL-unescaped display name.
    /// Several FRIENDS groups all add to the same list.
    /// </summary>
    public void GenerateFriends(Valtelor.Services.Responses.Common.ConnectionGroupResponse connGR) {
        foreach (Valtelor.Services.Responses.Common.ConnectionResponse conn in connGR.connections) {
            ConnectionEntity ent = new ConnectionEntity();
            ent.id = conn.connectionId;
            ent.display = WWW.UnEscapeURL(conn.getDisplay());
            ent.type = ConnectionType.FRIEND;
            ent.connection = (ConnectionData)conn;
            this.friendsList.Add(ent);
        }
    }

    /// <summary>
    /// The group itself, not its members, becomes one GROUP entity keyed by its group id.
    /// </summary>
    public void GenerateGroups(Valtelor.Services.Responses.Common.ConnectionGroupResponse conn) {
        ConnectionEntity ent = new ConnectionEntity();
        ent.id = conn.connectionGroupId;
        ent.display = WWW.UnEscapeURL(conn.getName());
        ent.type = ConnectionType.GROUP;
        ent.connectionGroup = (ConnectionGroupData)conn;
        this.groupsList.Add(ent);
    }

    /// <summary>
    /// Rebuilds a selection from the active level's saved permissions. Each saved friend or group
    /// is marked directly, and the matching section is expanded.
    /// </summary>
    private void BuildAudienceFromLevelPermissions() {
        List<UserPermissionsData> permissions = MenuManager.Instance.ActiveLevel.permissions;
        // && binds tighter than ||, so a level whose GameLevelId is 0 is marked for Everyone
        // whatever its visibility.
        if (MenuManager.Instance.ActiveLevel.Visibility == MissionNode.VisibilityEnum.PUBLIC && MenuManager.Instance.ActiveLevel.publicPermissions.read || MenuManager.Instance.ActiveLevel.GameLevelId == 0) {
            this.selectedMap[ConnectionType.EVERYONE + "_-1"] = this.everyoneConn;
            Debug.Log("Community will be published to");
        }
        // With no saved permissions and no public read, the selection is wiped, including an
        // Everyone mark made just above.
        if (permissions.Count == 0 && !MenuManager.Instance.ActiveLevel.publicPermissions.read) {
            Debug.Log("No persmissions found and level is not marked for community!");
            this.selectedMap.Clear();
            return;
        }
        bool isFriendsGroup = false, isFriendsAllSelected = false, isGroupsAllSelected = false;
        int friends = 0, groups = 0;
        ConnectionEntity ent = null;
        foreach (UserPermissionsData permission in permissions) {
            if (permission.friendGroup) {
                Debug.Log("Friends group found!");
                isFriendsGroup = true;
            }
            else if (permission.connection.connectionId != 0) {
                Debug.Log("Friend connection found!");
                ++friends;
                ent = new ConnectionEntity();
                ent.id = permission.connection.connectionId;
                ent.display = WWW.UnEscapeURL(permission.connection.display);
                ent.type = ConnectionType.FRIEND;
                ent.connection = permission.connection;
                this.selectedMap[ent.type + "_" + ent.id] = ent;
                this.showFriends = true;
            }
            else {
                Debug.Log("Group connection found!");
                ++groups;
                ent = new ConnectionEntity();
                ent.id = permission.connectionGroup.connectionGroupId;
                ent.display = WWW.UnEscapeURL(permission.connectionGroup.name);
                ent.type = ConnectionType.GROUP;
                ent.connectionGroup = permission.connectionGroup;
                this.selectedMap[ent.type + "_" + ent.id] = ent;
                this.showGroups = true;
            }
        }

        if (isFriendsGroup) {
            isFriendsAllSelected = true;
        }
        else {
            // Without a friend-group permission, every friend counts as chosen only when the
            // counts match. Example: 3 saved friends and 3 loaded friends select all, while 3 of 4
            // keep the individual picks.
            isFriendsAllSelected = (friends == this.friendsList.Count);
        }
        if (isFriendsAllSelected) {
            this.SelectAllFriends();
        }

        // Counts are compared, not ids. With no group permissions and an empty groupsList, 0
        // equals 0, so the groups header is still marked.
        isGroupsAllSelected = (groups == this.groupsList.Count);
        if (isGroupsAllSelected) {
            this.SelectAllGroups();
        }
    }

    private void ShareTheMission(Dictionary<string, ConnectionEntity> whom) {
        int friends = 0;
        int groups = 0;
        // Only FRIEND and GROUP entries are counted. A selection holding just headers or Everyone
        // gives 0 and 0, and the alert below is shown.
        this.InitContacts(out friends, out groups, whom);
        if (friends == 0 && groups == 0) {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ShareMissionError.Title"], LocalizationManager.Instance["Dialog.Alert.ShareMission.NeedAudience.Message"]);
            return;
        }
        List<UserPermissionsData> permissions = this.InitPermissions(whom);
        // A null helper means the mission or part of its game, pack or level tree was missing.
        AppDataHelper helper = this.GenerateHelperForSharing(permissions);
        if (helper == null) {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.DataShareError.Title"], LocalizationManager.Instance["Dialog.Alert.DataShareError.Message"]);
            return;
        }
        // The message is chosen before posting and carried on the request, so the completion
        // callback can show it.
        string display = this.SetDisplayString(friends, groups);
        this.PostShare(helper, display);
    }

    private void InitContacts(out int friends, out int groups, Dictionary<string, ConnectionEntity> whom) {
        friends = 0;
        groups = 0;
        // Null values are skipped rather than counted.
        foreach (ConnectionEntity ent in whom.Values) {
            if (ent == null) {
                continue;
            }
            if (ent.type == ConnectionType.FRIEND) {
                ++friends;
            }
            else if (ent.type == ConnectionType.GROUP) {
                ++groups;
            }
        }
        Debug.Log(string.Format("friends: {0} groups: {1}", friends, groups));
    }

    /// <summary>
    /// Reads the component's selectedMap. When the all-friends header is selected, one friendGroup
    /// permission stands in for every friend and individual friend entries are skipped. Groups
    /// always get one permission each, and header and Everyone entries add nothing.
    /// </summary>
    private List<UserPermissionsData> InitPermissions(Dictionary<string, ConnectionEntity> whom) {
        List<UserPermissionsData> permissions = new List<UserPermissionsData>();
        permissions.Clear();
        bool friendsAll = false;
        if (this.selectedMap.ContainsKey(ConnectionType.ALL_FRIENDS + "_-2")) {
            UserPermissionsData data = new UserPermissionsData();
            data.permissions = new PermissionsData();
            data.permissions.read = true;
            data.friendGroup = true;
            permissions.Add(data);
            friendsAll = true;
        }
        foreach (ConnectionEntity ent in this.selectedMap.Values) {
            switch (ent.type) {
                case ConnectionType.EVERYONE:
                case ConnectionType.ALL_FRIENDS:
                case ConnectionType.ALL_GROUPS:
                    break;
                case ConnectionType.FRIEND:
                    if (!friendsAll) {
                        UserPermissionsData data = new UserPermissionsData();
                        data.permissions = new PermissionsData();
                        data.permissions.read = true;
                        data.connection = ent.connection;
                        permissions.Add(data);
                    }
                    break;
                case ConnectionType.GROUP:
                    UserPermissionsData gdata = new UserPermissionsData();
                    gdata.permissions = new PermissionsData();
                    gdata.permissions.read = true;
                    gdata.connectionGroup = ent.connectionGroup;
                    permissions.Add(gdata);
                    break;
            }
        }
        return permissions;
    }

    /// <summary>
    /// Returns null as soon as the mission, its games, any game's packs or any pack's levels are
    /// missing. Work already done on earlier levels is then discarded along with the helper.
    /// </summary>
    private AppDataHelper GenerateHelperForSharing(List<UserPermissionsData> permissions) {
        AppDataHelper helper = new AppDataHelper();
        DefaultMission mission = MenuManager.Instance.ActiveMission;
        if (mission == null) {
            return null;
        }
        int missionId = mission.missionId;
        if (mission.games == null) {
            return null;
        }
        foreach (DefaultGame game in mission.games) {
            int gameId = game.gameId;
            if (game.packs == null) {
                return null;
            }
            foreach (DefaultGamePack pack in game.packs) {
                if (pack.Levels == null) {
                    return null;
                }
                foreach (DefaultGameLevel level in pack.Levels) {
                    // assignMission is true only for the duration of the SetLevelPermissions call
                    // that applies the permissions to this level with the SAVE action.
                    level.assignMission = true;
                    helper.SetLevelPermissions(missionId, gameId, pack, level, permissions, "SAVE");
                    level.assignMission = false;
                }
            }
        }
        return helper;
    }

    /// <summary>
    /// The begin and end handlers show and hide the loading dialog around the request. The display
    /// text travels as InternalData.
    /// </summary>
    private void PostShare(AppDataHelper helper, string display) {
        string data = helper.GetAppResponse();
        AppDataPostRequest req = new AppDataPostRequest();
        req.Data = data;
        req.ResponseGroups = string.Empty;
        req.InternalData = display;
        req.OnRequestCompletion += ShareMissionCompletion;
        req.OnRequestError += ShareMissionError;
        req.OnRequestBegin += ShowIndicator;
        req.OnRequestEnd += HideIndicator;
        APIHandler.Instance.MakeAPIRequest(req);
    }

    private void ShareMissionCompletion(APIRequest request) {
        Valtelor.Services.Responses.Games.AppResponse response = request.GetResponse<Valtelor.Services.Responses.Games.AppResponse>();
        // A valid response is parsed into a throwaway helper that is then cleared. The success
        // alert returns to the previous menu when it is dismissed.
        if (response != null && response.valid) {
            AppDataHelper helper = new AppDataHelper();
            helper.ParseAppResponse(response);
            helper.Clear();
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Congratulations.Title"], request.GetInternalData<string>(), delegate { MenuManager.Instance.onBack(); });
        }
        else {
            // A missing or invalid response gets a generic server error, which is separate from
            // the request-error path below.
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
        }
    }

    private void ShareMissionError(APIRequest request) {
        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ShareMissionError.Title"], LocalizationManager.Instance["Dialog.Alert.ShareMission.ServerError"]);
    }

    private void ShowIndicator(APIRequest request) {
        DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.Loading.ShareMission"]);
    }

    private void HideIndicator(APIRequest request) {
        DialogManager.Instance.HideDialog("LoadingDialog");
    }

    /// <summary>
    /// Builds a bit mask: bit 1 is set when there are friends and bit 2 when there are groups.
    /// Example: friends 2 and groups 0 give 2, the friends message, while friends 1 and groups 3
    /// give 6, the friends-and-groups message.
    /// </summary>
    public string SetDisplayString(int friends, int groups) {
        string display = "your level has been saved to your device";
        int prefix = 0;
        prefix |= ((friends > 0 ? 1 : 0) << 1);
        prefix |= ((groups > 0 ? 1 : 0) << 2);
        switch (prefix) {
            case 7:
                display = "your level has been saved to your device, published to the community, and shared with your friends and groups!";
                break;
            case 6:
                display = LocalizationManager.Instance["Menu.ShareMission.Shared.FriendAndGroups"];
                break;
            case 5:
                display = "your level has been saved to your device, published to the community, and shared with your groups!";
                break;
            case 4:
                display = LocalizationManager.Instance["Menu.ShareMission.Shared.Groups"];
                break;
            case 3:
                display = "your level has been saved to your device, published to the community, and shared with your friends!";
                break;
            case 2:
                display = LocalizationManager.Instance["Menu.ShareMission.Shared.Friends"];
                break;
            case 1:
                display = "your level has been saved to your device and published to the community!";
                break;
            default:
                display = "your level has been saved to your device. Try sharing it with the community,your friends or groups!";
                break;
        }

        return display;
    }
}
