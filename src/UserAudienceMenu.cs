/*
 * Lets the user choose who a level is published to: everyone, all friends, all groups, or
 * individual friends and groups. GetConnections loads the friends and groups from the current
 * profile. BuildAudienceFromLevelPermissions rebuilds the starting selection from the active
 * level's permissions. DisplayConnections flattens the fixed header rows and the expanded,
 * search-filtered child rows into connectionsList, and the ScrollViewer draws that list through
 * ShowResults. The selection lives in selectedMap, and the Publish button hands that dictionary to
 * PublishDialog. OnGUI draws a banner, a search bar, a list container, an action bar and a
 * background window on every GUI pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valtelor;
using Valtelor.ExecutionObject;
using Valtelor.Services.Entities;
using Valtelor.Services.Enumerations;
using Valtelor.Services.Multiplayer;
using Valtelor.Services.Queries.Filters;
using Valtelor.Services.Requests;
using Valtelor.Services.Responses.UserManagement;

public class UserAudienceMenu : MonoBehaviour, IShowsTutorialAtStartup 
{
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
	
	public Vector2 shareButtonPos;
	
	public ScrollViewer viewer;
	
	private GUIStyle levelTitleStyle;
	private GUIStyle imageStyle;
	private GUIStyle navButtonStyle;
	private GUIStyle bannerWindowStyle;
	
	public Texture2D searchTexture;
	public Texture2D selectedTexture;
	public Texture2D unselectedTexture;
	public Texture2D upArrow;
	public Texture2D downArrow;

	public float dropDownButtonScale = 0.75f;

	private string searchString = string.Empty;

	/// <summary>
	/// These record whether the child rows of friends and of groups are expanded in the list; they
	/// affect only what is displayed, never what is selected.
	/// </summary>
	private bool showFriends, showGroups;

	/// <summary>
	/// These are the three header entries, with ids -1, -2 and -3. Those ids appear again as the
	/// literal key suffixes "_-1", "_-2" and "_-3" elsewhere in this class, so the ids and the
	/// literals must stay in step.
	/// </summary>
	private ConnectionEntity everyoneConn;
	private ConnectionEntity friendsConn;
	private ConnectionEntity groupsConn;
	
	/// <summary>
	/// These are the rows currently on screen. DisplayConnections refills the list in place, and
	/// ShowResults iterates over it.
	/// </summary>
	private List<ConnectionEntity> connectionsList = new List<ConnectionEntity>();
	
	private List<ConnectionEntity> friendsList = new List<ConnectionEntity>();
	
	private List<ConnectionEntity> groupsList = new List<ConnectionEntity>();
	
	/// <summary>
	/// Keys are the enum name, "_", and the id, so a friend with id 42 becomes "FRIEND_42". The
	/// type prefix keeps a friend and a group that share a numeric id apart.
	/// </summary>
	private Dictionary<string, ConnectionEntity> selectedMap = new Dictionary<string, ConnectionEntity>();

	public string tutorialToShow = string.Empty;

	public string TutorialToShow
	{
		get
		{
			return this.tutorialToShow;
		}
	}

	public void ShowTutorial()
	{
		DialogManager.Instance.ShowTutorial(this.TutorialToShow, null);
	}
	
	void Awake()
	{
		// The component starts disabled, so Update and OnGUI run only after something else enables
		// it, which also triggers OnEnable.
		this.enabled = false;
	}
	
    void Start()
	{
		// The viewer's scroll rect is parented to the list container, and this menu's scroll rect
		// is parented to the viewer's, so their sizes and positions are resolved relative to the
		// container.
		viewer.scrollARRect.parent = containerARRect;
		scrollARRect.parent = viewer.scrollARRect;
		
		// The viewer calls ShowResults to lay out the rows each time it renders.
		viewer.onRenderList += ShowResults;
		
		// On the first enable, OnEnable runs before Start. This branch builds the entries only
		// when OnEnable skipped that step because LocalizationManager was not yet available.
		if(!initialized){
			InitConnections();
			
			BuildAudienceFromLevelPermissions();
			
			DisplayConnections();
			
			initialized = true;
		}
	}
	
	void OnEnable()
	{
		// Every enable clears the search, the expansion and the selection, then reloads friends
		// and groups. GetConnections must run before BuildAudienceFromLevelPermissions, because
		// that method compares its counts with friendsList and groupsList. InitConnections must
		// also come first, because the build stores everyoneConn.
		ResetList();
		GetConnections();
		
		// The header entries need localized display names, so the rebuild waits until
		// LocalizationManager exists.
		if(LocalizationManager.Instance != null){
			InitConnections();
			
			BuildAudienceFromLevelPermissions();
			
			DisplayConnections();
			
			initialized = true;
		}
	}

	private bool initialized = false;

	private void InitConnections() {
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
	
	void Update()
	{
		viewer.Update();
	}

	void OnGUI()
	{
		GUI.skin = MenuManager.Instance.menuSkin;
		// The styles are fetched again on every GUI pass. The alignment set here is written onto
		// the shared skin style itself.
		levelTitleStyle = MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium");
		levelTitleStyle.alignment = TextAnchor.MiddleLeft;
		imageStyle = MenuManager.Instance.menuSkin.FindStyle("Image");
		navButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
		bannerWindowStyle = MenuManager.Instance.menuSkin.FindStyle("BannerWindow");
		
		GUI.depth = 0;
		GUI.Window(1, bannerARRect.GetRectAR (), BannerWindow, LocalizationManager.Instance["Menu.UserAudience.Banner.Title"], bannerWindowStyle);
		
		GUI.Window(2, searchARRect.GetRectAR (), SearchWindow, string.Empty, bannerWindowStyle);
		
        GUI.Window(3, containerARRect.GetRectAR(), ContainerWindow, string.Empty, imageStyle);
		
		GUI.Window(4, actionBarARRect.GetRectAR(), ActionBarWindow, string.Empty, imageStyle);
		
		// The background window uses id 1000 and sends itself to the back when drawn, so windows 1
		// to 4 stay in front of it.
		GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
	}

	private void BackgroundWindow(int id){
		GUI.depth--;
		GUI.BringWindowToBack(id);
	}
	
	private void BannerWindow(int id)
	{
		if (GUI.Button(backButtonARRect.GetRectAR(), LocalizationManager.Instance["Menu.Navigation.Back"], navButtonStyle))
		{
			DialogManager.Instance.HideDialog("LoadingDialog");

			// When a return scene is set and differs from the current one, editor mode is turned
			// off and navigation goes to the game with the active level's name; otherwise the
			// generic back handler runs.
			if (!string.IsNullOrEmpty(SceneOnGoBack) && SceneOnGoBack != Application.loadedLevelName)
			{
				MenuManager.Instance["editorMode"] = false;
				MessageParams msgParams = new MessageParams();
				msgParams["LevelName"] = MenuManager.Instance.ActiveLevel.levelName;
				MenuManager.Navigation.NavigateToGame(MenuManager.Navigation.Game, false, msgParams);
			}
			else
			{
				MenuManager.Instance.onBack();
			}
		}
	}
	
	private void SearchWindow(int id)
	{
		// Input is capped at 50 characters. The filter is applied only when the search button is
		// pressed, not on every keystroke.
		searchString = GUI.TextField(searchBarARRect.GetRectAR (), searchString, 50);
		
		if (GUI.Button(searchButtonARRect.GetRectAR(), searchTexture, navButtonStyle))
		{
			// Searching expands both sections so that matching children are visible; the header
			// rows are never filtered.
			showFriends = showGroups = true;
			DisplayConnections();
		}
	}
	
	private void DisplayConnections()
	{
		// The row order is Everyone, All Friends, the friends if expanded, All Groups, then the
		// groups if expanded. Matching is a case-insensitive substring test, so an empty search
		// keeps every child.
		List<ConnectionEntity> displayList = new List<ConnectionEntity>();
		displayList.Add(everyoneConn);
		displayList.Add(friendsConn);
		if(showFriends){
			foreach (ConnectionEntity entity in friendsList) {
				if (entity.display.ToLower().Contains(searchString.ToLower()))
				{
					displayList.Add(entity);
				}
			}
		}
		displayList.Add(groupsConn);
		if(showGroups){
			foreach (ConnectionEntity entity in groupsList) {
				if (entity.display.ToLower().Contains(searchString.ToLower()))
				{
					displayList.Add(entity);
				}
			}
		}
		connectionsList.Clear();
		connectionsList.AddRange(displayList);
	}
    
	private void ContainerWindow(int id)
	{
		viewer.Render();
	}
	
	private void ShowResults()
	{	
		float width = listButtonARRect.GetRectAR().width;
		float height = listButtonARRect.GetRectAR().height;
		for (int i = 0; i < connectionsList.Count; i++)
        {			
			ConnectionEntity cData = connectionsList[i];
			
			GUILayout.BeginHorizontal(GUILayout.MaxWidth(scrollARRect.GetRectAR().width));
			// Everyone is a plain label. The friends and groups headers are a text button plus an
			// arrow button, and both toggle expansion. Child rows get a blank cell as wide as the
			// select button, which indents them.
			switch(cData.type)
			{
				case ConnectionType.EVERYONE:				
					GUILayout.Label(cData.display, levelTitleStyle, GUILayout.Height(height), GUILayout.ExpandWidth(true));
					break;				
				case ConnectionType.ALL_FRIENDS:	
					// Clicks count only while the viewer reports selected.
					if (GUILayout.Button(cData.display, levelTitleStyle, GUILayout.Height(height), GUILayout.ExpandWidth(true)) && viewer.selected)
					{
						if(showFriends){
							showFriends = false;
						} else {
							showFriends = true;
						}
						DisplayConnections();
					}
					
					if (GUILayout.Button(showFriends ? upArrow : downArrow, imageStyle, GUILayout.Width(width * dropDownButtonScale), GUILayout.Height(height * dropDownButtonScale)) && viewer.selected)
					{
						if(showFriends){
							showFriends = false;
						} else {
							showFriends = true;
						}
						DisplayConnections();
					}
					break;				
				case ConnectionType.ALL_GROUPS:
					if (GUILayout.Button(cData.display, levelTitleStyle, GUILayout.Height(height), GUILayout.ExpandWidth(true)) && viewer.selected)
					{
						if(showGroups){
							showGroups = false;
						} else {
							showGroups = true;
						}
						DisplayConnections();
					}
					
					if (GUILayout.Button(showGroups ? upArrow : downArrow, imageStyle, GUILayout.Width(width * dropDownButtonScale), GUILayout.Height(height * dropDownButtonScale)) && viewer.selected)
					{
						if(showGroups){
							showGroups = false;
						} else {
							showGroups = true;
						}
						DisplayConnections();
					}
					break;				
				default:
					GUILayout.Label(string.Empty, GUILayout.Width(width), GUILayout.Height(height));
					GUILayout.Label(cData.display, levelTitleStyle, GUILayout.Height(height), GUILayout.ExpandWidth(true));						
					break;				
			}
			// The right-hand button shows the selected or unselected texture depending on whether
			// this row's key is in selectedMap.
			if(selectedMap.ContainsKey(cData.type + "_" + cData.id)){
				if (GUILayout.Button(selectedTexture, imageStyle, GUILayout.Width(width), GUILayout.Height(height)) && viewer.selected)
				{
					// Deselecting All Friends or All Groups also removes every child of that kind.
					// Deselecting a single friend or group removes the matching all-header key,
					// since not every member is still chosen.
					selectedMap.Remove (cData.type + "_" + cData.id);
					switch(cData.type)
					{
						case ConnectionType.EVERYONE:
							selectedMap.Remove(ConnectionType.EVERYONE + "_-1");
							break;
						case ConnectionType.ALL_FRIENDS:
							foreach (ConnectionEntity friend in friendsList) {
								selectedMap.Remove (friend.type + "_" + friend.id);
							}
							break;
						case ConnectionType.ALL_GROUPS:
							foreach (ConnectionEntity group in groupsList) {
								selectedMap.Remove (group.type + "_" + group.id);
							}
							break;
						case ConnectionType.FRIEND:
							selectedMap.Remove(ConnectionType.ALL_FRIENDS + "_-2");
							break;
						case ConnectionType.GROUP:
							selectedMap.Remove(ConnectionType.ALL_GROUPS + "_-3");
							break;
					}
				}
			} else {
				if (GUILayout.Button(unselectedTexture, imageStyle, GUILayout.Width(width), GUILayout.Height(height)) && viewer.selected)
				{
					// Selecting All Friends or All Groups also selects every child of that kind
					// and clears the search. The list is then rebuilt, but the expansion state is
					// left as it is.
					selectedMap[cData.type + "_" + cData.id] = cData;
					switch(cData.type)
					{
						case ConnectionType.EVERYONE:
							searchString = string.Empty;
							selectedMap[ConnectionType.EVERYONE + "_-1"] = everyoneConn;
							DisplayConnections();
							break;
						case ConnectionType.ALL_FRIENDS:
							searchString = string.Empty;
							foreach (ConnectionEntity friend in friendsList) {
								selectedMap[friend.type + "_" + friend.id] = friend;
							}
							DisplayConnections();
							break;
						case ConnectionType.ALL_GROUPS:
							searchString = string.Empty;
							foreach (ConnectionEntity group in groupsList) {
								selectedMap[group.type + "_" + group.id] = group;
							}
							DisplayConnections();
							break;
						case ConnectionType.FRIEND:
							selectedMap.Remove(ConnectionType.ALL_FRIENDS + "_-2");
							break;
						case ConnectionType.GROUP:
							selectedMap.Remove(ConnectionType.ALL_GROUPS + "_-3");
							break;
					}
				}
			}
			GUILayout.EndHorizontal();
		}
	}
	
	private void ActionBarWindow(int id)
	{
		// On contest builds, the user is first asked whether to randomize the level; either answer
		// sets the randomize flag and then opens the same PublishDialog. The dictionary is passed
		// by reference, so PublishDialog sees any later changes made here.
		if (GUI.Button(actionButtonARRect.GetRectAR(shareButtonPos), LocalizationManager.Instance["Menu.UserAudience.Button.Publish"], navButtonStyle))
		{
			if (MenuManager.Instance.AppSettings.ContestBuild)
            {
                DialogManager.Instance.ShowChoice(LocalizationManager.Instance["Dialog.Choice.PublishToContest.Title"], LocalizationManager.Instance["Dialog.Choice.PublishToContest.Message"], false, true, LocalizationManager.Instance["Dialog.Choice.Positive.Yes"],
                     () =>
                     {
                         MenuManager.Instance.ActiveLevel.randomize = true;
                         Debug.Log(selectedMap.Values.ToString());
                         PublishDialog.selectedMap = selectedMap;
                         DialogManager.Instance.ShowDialog<PublishDialog>(-10);
                     },
                     LocalizationManager.Instance["Dialog.Choice.Negative.No"],
                     () =>
                     {
                         MenuManager.Instance.ActiveLevel.randomize = false;
                         Debug.Log(selectedMap.Values.ToString());
                         PublishDialog.selectedMap = selectedMap;
                         DialogManager.Instance.ShowDialog<PublishDialog>(-10);
                     });
            }
            else {
				Debug.Log(selectedMap.Values.ToString());
                PublishDialog.selectedMap = selectedMap;
                DialogManager.Instance.ShowDialog<PublishDialog>(-10);
            }
		}
	}
	
	/// <summary>
	/// Marks all three headers and every loaded friend and group as selected.
	/// </summary>
	private void SelectAll()
	{
		selectedMap[ConnectionType.EVERYONE + "_-1"] = everyoneConn;
		selectedMap[ConnectionType.ALL_FRIENDS + "_-2"] = friendsConn;
		selectedMap[ConnectionType.ALL_GROUPS + "_-3"] = groupsConn;
		SelectAllFriends();
		SelectAllGroups();
	}
	
	private void SelectAllFriends()
	{
		selectedMap[ConnectionType.ALL_FRIENDS + "_-2"] = friendsConn;
		foreach (ConnectionEntity friend in friendsList) {
			selectedMap[friend.type + "_" + friend.id] = friend;	
		}
	}
	
	private void SelectAllGroups()
	{
		selectedMap[ConnectionType.ALL_GROUPS + "_-3"] = groupsConn;
		foreach (ConnectionEntity group in groupsList) {
			selectedMap[group.type + "_" + group.id] = group;
		}
		// Unlike SelectAllFriends, this also collapses the groups section.
		showGroups = false;
	}
	
	private void ResetList()
	{
		searchString = string.Empty;
		showFriends = false;
		showGroups = false;
		selectedMap.Clear();
	}
	
	public void GetConnections()
	{
		friendsList.Clear();
		groupsList.Clear();
		// A null friend info leaves both lists empty. Each "FRIENDS" group adds one row per
		// connection as a friend, each "PRIVATE" group becomes a single group row, and any other
		// group type is ignored.
		FriendInfoData infoData = MenuManager.Instance.profiles.currentProfile.friendInfo;
		if(infoData != null){
			foreach (Valtelor.Services.Responses.Common.ConnectionGroupResponse connGR in infoData.groups) {
				switch (connGR.groupType)
				{
					case "FRIENDS":
						 GenerateFriends(connGR);
						break;
					case "PRIVATE":
						GenerateGroups(connGR);
						break;
				}
			}
		}
	}
	
	public void GenerateFriends(Valtelor.Services.Responses.Common.ConnectionGroupResponse connGR){
		ConnectionEntity cData;
		
		foreach (Valtelor.Services.Responses.Common.ConnectionResponse conn in connGR.connections)
		{
			cData = new ConnectionEntity();
			cData.id = conn.connectionId;
			// Display names arrive URL-escaped and are unescaped here for showing and for search
			// matching.
			cData.display = WWW.UnEscapeURL(conn.getDisplay());
			cData.type = ConnectionType.FRIEND;
			cData.connection = (ConnectionData)conn;
			
			friendsList.Add(cData);
		}
	}
	
	public void GenerateGroups(Valtelor.Services.Responses.Common.ConnectionGroupResponse conn){
		ConnectionEntity cData = new ConnectionEntity();
		cData.id = conn.connectionGroupId;
		cData.display = WWW.UnEscapeURL(conn.getName());
		cData.type = ConnectionType.GROUP;
		cData.connectionGroup = (ConnectionGroupData) conn;
		
		groupsList.Add(cData);
	}
	
	
	/// <summary>
	/// Turns the level's stored permissions back into selectedMap entries. Every entry it finds is
	/// selected and expands its section, and the all-headers are ticked when the counts show full
	/// coverage.
	/// </summary>
	private void BuildAudienceFromLevelPermissions()
	{
		List<UserPermissionsData> connectionGroups = null;
		
		if(MenuManager.Instance.ActiveLevel != null){
			connectionGroups = MenuManager.Instance.ActiveLevel.permissions;
			// Because && binds tighter than ||, this reads as (published and publicly readable) or
			// a level id of 0.
			if(MenuManager.Instance.ActiveLevel.Visibility == GameLevelSaveModeEnum.PUBLISHED
				&& MenuManager.Instance.ActiveLevel.publicPermissions.read
				|| MenuManager.Instance.ActiveLevel.GameLevelId == 0){ //check public permissions
				selectedMap[ConnectionType.EVERYONE + "_-1"] = everyoneConn;
				Debug.Log("Community will be published to");
			}
		} else {
			connectionGroups = new List<UserPermissionsData>();
		}
		
		// If there are no permission entries and no public read access, the selection is cleared
		// and the method stops. This also drops an Everyone entry added just above for a level
		// with id 0.
		if(connectionGroups.Count == 0){
			if(MenuManager.Instance.ActiveLevel == null
				|| !MenuManager.Instance.ActiveLevel.publicPermissions.read){
				Debug.Log("No persmissions found and level is not marked for community!");
				selectedMap.Clear();
				return;
			}
		}
		
		
		bool friendsGroup = false;
		
		bool allFriendsSelected = false;
		bool allGroupsSelected = false;
		int totalFriends = 0;
		int totalGroups = 0;
		
		ConnectionEntity tempConn = null;
		
		//iterate through connections
		foreach (UserPermissionsData userPerms in connectionGroups) {
			// A friendGroup entry stands for the whole friends group. Any other entry with a
			// non-zero connectionId is a single friend; the rest are treated as groups.
			if(userPerms.friendGroup){ //found the friendsGroup
				Debug.Log ("Friends group found!");
				friendsGroup = true;
				continue;
			} else {
				if(userPerms.connection.connectionId != 0){
					Debug.Log ("Friend connection found!");
					totalFriends ++;
					
					tempConn = new ConnectionEntity();
					tempConn.id = userPerms.connection.connectionId;
					tempConn.display = WWW.UnEscapeURL(userPerms.connection.display);
					tempConn.type = ConnectionType.FRIEND;
					tempConn.connection = userPerms.connection;
					
					selectedMap[tempConn.type + "_" + tempConn.id] = tempConn;
					
					showFriends = true;
				} else {
					Debug.Log("Group connection found!");
					totalGroups ++;
					
					tempConn = new ConnectionEntity();
					tempConn.id = userPerms.connectionGroup.connectionGroupId;
					tempConn.display = WWW.UnEscapeURL(userPerms.connectionGroup.name);
					tempConn.type = ConnectionType.GROUP;
					tempConn.connectionGroup = userPerms.connectionGroup;
					
					selectedMap[tempConn.type + "_" + tempConn.id] = tempConn;
	
					showGroups = true;
				}
			}			
		}
		
		// All Friends is ticked when a friends-group entry exists or when the number of friend
		// entries equals friendsList.Count. For example, 3 entries against 3 loaded friends
		// selects them all, and 0 against 0 does too.
		if(friendsGroup){
			allFriendsSelected = true;
		} else {
			allFriendsSelected = (totalFriends == friendsList.Count);
			
		}
		
		if(allFriendsSelected)
			SelectAllFriends ();
		
		// Groups use only the count test. With no groups loaded and no group entries, 0 equals 0,
		// so All Groups is selected and its section is collapsed.
		allGroupsSelected = (totalGroups == groupsList.Count);
		if(allGroupsSelected)
			SelectAllGroups ();
	}
}
