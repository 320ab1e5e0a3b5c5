/*
 * Shows the current profile's saved levels as a paged, searchable list, and lets the user play,
 * edit, delete or create a level, or log out in contest builds. OnEnable resets the screen to the
 * Saved tab and calls FindLevels for page 0. FindLevels sends a server request whose callbacks
 * show alerts or, through PerformSearch, raise how many rows are shown. Each frame OnGUI draws the
 * banner, search and container windows, and the ScrollViewer calls DisplayLevel for the rows and
 * DisplayEnd for the paging buttons. Search state is kept in static fields, so it is shared by all
 * instances and kept between visits to the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Games;
using UnityEngine;

public class SelectUserLevelMenu : MonoBehaviour {
	
	/// <summary>
	/// Default for both the server page size and how many more rows each reveal step shows.
	/// </summary>
	private const int LIMIT_MAX_RESULTS = 10;
	
	/// <summary>
	/// The last search's page, sort field and text; FindLevels compares new calls against these to
	/// tell a new search from a follow-on page.
	/// </summary>
	private static int lastPage = 0;
	private static SortFields lastSearchType = SortFields.LEVEL_UPDATED;
	private static string lastSearchString = string.Empty;
	
	/// <summary>
	/// Number of rows DisplayLevel draws. ResetSearch sets it to 0 and each successful search adds
	/// showResultIncrement, so a fresh search shows exactly one increment, for example 0 then 10.
	/// </summary>
	private static int showResultCount = 25;
	/// <summary>
	/// Text bound to the search bar; it only becomes the active query when a page-0 search runs.
	/// </summary>
	private static string searchString = string.Empty;
	
	public ARRect windowRect, bannerARRect, backButtonARRect, createButtonARRect,
		searchARRect, searchBarARRect, searchButtonARRect, containerARRect, scrollARRect,
			listButtonARRect, actionBarARRect, savedButtonARRect, downloadedButtonARRect, clearSearchXARRect;
	private ARRect dummycontainerARRect;


	/// <summary>
	/// Scrolling list; Start hooks the row and end callbacks into it, and its selected flag gates
	/// every click inside a row.
	/// </summary>
	public ScrollViewer viewer = new ScrollViewer();
	
	private GUIStyle levelTitleStyle, imageStyle, navButtonStyle, bannerWindowStyle, scrollViewDividerStyle, dividerStyle;
	public Texture2D playTexture, editTexture, deleteTexture, levelSeparator, searchTexture, clearSearchXImage;
	
	/// <summary>
	/// Passed as PageSize and used to turn page indexes into item offsets in FindLevels and
	/// DeleteLevel.
	/// </summary>
	public int searchPageSize = LIMIT_MAX_RESULTS;
	public int showResultIncrement = LIMIT_MAX_RESULTS;
	public bool IncludeGameDataInSearch = true;
	
	/// <summary>
	/// True on the Saved tab; it decides whether rows show an edit button and which pack onReponse
	/// removes a deleted level from.
	/// </summary>
	private bool showSaved;
	private string title;
	
	/// <summary>
	/// The seachbar diff.  This offset timer copies the offset that gets added to the serach bar because of the android keyboard.
	/// </summary>
	public Vector2 SearchBarDiff;

	/// <summary>
	/// Keeps Update and OnGUI from running until something enables the component, which then also
	/// triggers OnEnable and the first search.
	/// </summary>
	void Awake(){
		enabled = false;
	}
	
	// Use this for initialization
	void Start () {
		
		// initial window titles;
		title = LocalizationManager.Instance["Menu.SelectUserLevel.Banner.Title"];
		
		// intial window selections / view settings
		this.showSaved = true;
		
		// Start runs once per component, so these handlers are attached only once even though the
		// screen can be enabled many times.
		viewer.onRenderList += DisplayLevel;
		viewer.onRenderListEnd += DisplayEnd;
		
		// Builds a parent chain: the row area is laid out inside the viewer's scroll rect, which
		// is laid out inside the container.
		viewer.scrollARRect.parent = containerARRect;
		scrollARRect.parent = viewer.scrollARRect;
	}
	
	/// <summary>
	/// Runs on every enable, so styles, the tab, the active pack id and the first page are all
	/// refreshed each time the screen opens.
	/// </summary>
	void OnEnable(){
	
		// initialize the appropriate styles
		InitStyles();
		
		// clear standard scenerio
		MenuManager.Instance.SetToDefaultMission();

		// send analytic beacon
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.MyLevels_Viewed);
		
		// always default to 'Saved' tab
		showSaved = true;
		
		// assign pack id of saved levels
		MenuManager.Instance.PackId = MenuManager.Instance.profiles.currentProfile.savedPack.packId;

		// perform first page find
		FindLevels(0, SortFields.LEVEL_UPDATED);
	}
	
	/// <summary>
	/// Inits the styles.
	/// </summary>
	private void InitStyles() {
		this.levelTitleStyle = MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium");
		levelTitleStyle.alignment = TextAnchor.MiddleLeft;
		
		this.imageStyle = MenuManager.Instance.menuSkin.FindStyle("Image");
		
		this.navButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
		this.bannerWindowStyle = MenuManager.Instance.menuSkin.FindStyle("BannerWindow");
		this.scrollViewDividerStyle = MenuManager.Instance.menuSkin.FindStyle("ScrollViewItem");
		this.dividerStyle = MenuManager.Instance.menuSkin.FindStyle("divider");
	}
	
	
	// reset search client state
	private void ResetSearch() {
		// Clears the static query state and the saved pack's level list so the next response
		// starts from an empty list; showResultCount drops to 0 so PerformSearch brings it to one
		// increment.
		lastSearchString = string.Empty;
		lastPage = 0;
		lastSearchType = SortFields.LEVEL_UPDATED;
		showResultCount = 0;
		
		MenuManager.Instance.profiles.currentProfile.savedPack.hasMoreResults = false;
		MenuManager.Instance.profiles.currentProfile.savedPack.Levels.Clear();
	}
	
	/// <summary>
	/// Determines whether the  new search is the case; else its a page load.
	/// </summary>
	/// <returns>
	/// <c>true</c> if is new search; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='page'>
	/// If set to <c>true</c> page.
	/// </param>
	/// <param name='search'>
	/// If set to <c>true</c> search.
	/// </param>
	/// <param name='type'>
	/// If set to <c>true</c> type.
	/// </param>
	private bool IsNewSearch(int page, string search, SortFields type) {
		// Page 0 always counts as a new search. A follow-on page needs the same text and sort
		// field: page 1 with "abc" and LEVEL_UPDATED after an "abc" search returns false.
		bool result = true;
		
		if (search.Equals(lastSearchString) && type == lastSearchType && page != 0) {
			result = false;
		}
		
		return result;
	}

	// Find levels
	private void FindLevels(int page, SortFields sortField) {
		// Page 0 takes the text now in the search bar. Later pages reuse the last query, so
		// editing the bar without pressing search does not change paging.
		string search = (page == 0) ? searchString : lastSearchString;
		// A new search always restarts at page 0, even when a higher page was asked for.
		if (IsNewSearch(page, search, sortField)) {
			ResetSearch();
			page = 0;
		}

		// Recorded before the request is sent, so lastPage holds the requested page even if the
		// request fails.
		lastSearchString = search;
		lastPage = page;
		lastSearchType = sortField;

		int searchPageSize = this.searchPageSize;
		
		FindLevelRequest request = new FindLevelRequest();
		request.SortField = sortField;
		request.IncludeGameData = IncludeGameDataInSearch;
		
		// Page is sent as an item offset, not a page index: page 2 with a page size of 10 sends
		// 20.
		request.Page = page * searchPageSize;
		request.PageSize = searchPageSize;
		request.SearchString = search;
		
		request.ResultsInDescendingOrder = true;
		request.ReturnScores = true;
		request.AddOwnershipFilters(Ownership.State);
		request.ReturnGameObjectCount = true;
		request.AddPackIds(new int[] { -1 });
		
		request.AddResponseGroups(ResponseGroup.MISSION_DEFAULT_LEVELS_SAVED);
		// Completion goes to PerformSearch and errors go to ServerDown. Begin and end show and
		// hide the loading dialog, and begin also sends the search analytic.
		request.OnRequestCompletion += PerformSearch;
		request.OnRequestError += ServerDown;
		request.OnRequestBegin += DialogManager.Instance.ShowLoading;
		request.OnRequestBegin += SendSearchAnalytic;
		request.OnRequestEnd += DialogManager.Instance.HideLoading;
		request.OnRequestFailed += (APIRequest obj) => {
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);	
			return;
		};
		
		request.OnRequestInvalid += (APIRequest obj) => {
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.InvalidData.Title"], LocalizationManager.Instance["Dialog.Alert.InvalidIdentifier.Message"]);	
			return;
		};
		ValtelorAPI.FindLevels(request);
	}
	
	// OnServerDown event handler
	private void ServerDown(APIRequest request) {
      		DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
	
	}
	
	/// <summary>
	/// On a valid response the data is parsed with the logged-in account id and showResultCount
	/// grows by one increment, so the newly loaded rows become visible; a null or invalid response
	/// shows the no-connection alert.
	/// </summary>
	private void PerformSearch(APIRequest request){
		AppResponse res = request.GetResponse<AppResponse>();
		
		if (res != null && res.valid) {
			AppDataHelper helper = new AppDataHelper();
			MissionResponse parsedData = helper.ParseAppResponse(MenuManager.Instance.LoginAccountId.ToString(), res);

			//show last searched result
			helper.Clear();
			showResultCount += this.showResultIncrement;
			
		} else {
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Title"],
				LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
		}
	}
	
	/// <summary>
	/// Sends the search analytic.
	/// </summary>
	/// <param name='request'>
	/// Request.
	/// </param>
	private void SendSearchAnalytic(APIRequest request) {
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Saved_Levels_Searched);
	}
	
	// Update is called once per frame
	void Update () {
		viewer.Update();
	}
	
	// Render UI
	void OnGUI () {
		
		// The window ids separate the banner (1), search (4), container (2) and background (1000).
		GUI.skin = MenuManager.Instance.menuSkin;
		GUI.depth = 0;
		
		GUI.Window(1, bannerARRect.GetRectAR(), BannerWindow, title, this.bannerWindowStyle);

		//search windows
		dummycontainerARRect = containerARRect.Duplicate();
		dummycontainerARRect.screenPosition += SearchBarDiff;
		dummycontainerARRect.rect.height -= searchARRect.rect.height;
		GUI.Window(4, searchARRect.GetRectAR(), SearchWindow,string.Empty, this.bannerWindowStyle);

		Rect containerARRectTemp = containerARRect.GetRectAR();

		// The container window only asks the viewer to render, which in turn calls DisplayLevel
		// and DisplayEnd.
		GUI.Window(2, containerARRectTemp, ContainerWindow, string.Empty, imageStyle);

		// window placement
		GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));

	}

	/// <summary>
	/// Repsonse handler.
	/// </summary>
	/// <param name='ok'>
	/// If set to <c>true</c> ok.
	/// </param>
	private void onReponse(bool ok) {
		
		
		// Callback of the delete confirmation. On confirm on the Saved tab the server delete is
		// sent first, because DeleteLevel reads deleteLevel, and then the level is removed from
		// the local list. On the other tab it is only removed from the community pack. Cancel
		// clears the marked level.
		if (ok && deleteLevel != null) {
			if (showSaved) {
				DeleteLevel();
				MenuManager.Instance.profiles.currentProfile.savedPack.Levels.Remove(deleteLevel);
			} else {
				MenuManager.Instance.profiles.currentProfile.communityPack.Levels.Remove(deleteLevel);
			}
		} else {
			deleteLevel = null;
		}
	}
	
	/// <summary>
	/// Level picked for deletion in DisplayLevel; onReponse and DeleteLevel read it once the user
	/// confirms.
	/// </summary>
	private DefaultGameLevel deleteLevel;
	
	// Load selected level
	private void loadUserLevel(DefaultGameLevel level) {
		
		
		// dpon't render OnGui anymore
		this.enabled = false;
		
		// editorMode on with Editable off opens the level for play rather than editing.
		MenuManager.Instance["editorMode"] = true;
		MenuManager.Instance["Editable"] = false;
		
		MenuManager.Instance.LevelId = level.GameLevelId;
		
		string levelName = level == null ? LocalizationManager.Instance["Core.Level.DefaultName"] : level.LevelName;
		
		MessageParams messages = new MessageParams();
		messages["LevelName"] = levelName;
		
		MenuManager.Navigation.NavigateToGame(MenuManager.Navigation.Game, true, messages, new MenuIdentifier[] { });
	}
	
	
	/// <summary>
	/// Opens the level for editing by turning Editable on and going to the level objects screen,
	/// with LevelId telling that screen which level.
	/// </summary>
	private void editUserLevel(DefaultGameLevel gameLevel) {
		MenuManager.Instance["editorMode"] = true;
		MenuManager.Instance["Editable"] = true;
		
		MenuManager.Instance.LevelId = gameLevel.GameLevelId;
		
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MyLevelObjects, true);
	}
	
	/// <summary>
	/// Lowers the depth and pushes this window to the back so the full-screen background stays
	/// behind the other windows.
	/// </summary>
	private void BackgroundWindow(int id) {
		GUI.depth--;
		GUI.BringWindowToBack(id);
	}
	
	// Display banner UI
	private void BannerWindow(int id) {
		
		// Contest builds replace the back button with a logout button.
		if(MenuManager.Instance.AppSettings.ContestBuild){
			if (GUI.Button(backButtonARRect.GetRectAR(), LocalizationManager.Instance["Menu.Navigation.Logout"], navButtonStyle)) {
				performLogOut();
			}
		}
		else{
			if (GUI.Button(backButtonARRect.GetRectAR(), LocalizationManager.Instance["Menu.Navigation.Back"], navButtonStyle)) {
				DialogManager.Instance.HideDialog("LoadingDialog");
				MenuManager.Instance.onBack();
			}
		}
		
		// LevelId 0 marks a new level; navigation waits in WaitForObjectSave until the object
		// files exist.
		if (GUI.Button(createButtonARRect.GetRectAR(), LocalizationManager.Instance["Menu.Navigation.Create"], navButtonStyle)) {
			DialogManager.Instance.HideDialog<LoadingDialog>();
			ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Level_Created);

			// mark level for new creation
			MenuManager.Instance.LevelId = 0;
			
			StartCoroutine(WaitForObjectSave());
		}
	}
	
	/// <summary>
	/// Polls every 0.25 seconds until each object in myLevelObjects has a file at
	/// PersistentDataPath/GameObjects/&lt;id&gt;. When object data isn't required or the list is
	/// empty, the first pass succeeds at once. Then it navigates to the objects screen and hides
	/// the loading dialog.
	/// </summary>
	IEnumerator WaitForObjectSave(){
		DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.LoadLevel.Loading.Formatted", string.Empty]);

		bool running  = true;
		float delay = .25f;
		do{
		bool objectsOk = true;
		
		if(MenuManager.Instance.AppSettings.GamePlayRequiresObjectData){
			List<DefaultGameLevelObject> objects = MenuManager.Instance.profiles.currentProfile.myLevelObjects;
			
			if(objects.Count > 0){
				foreach (DefaultGameLevelObject go in objects) {
					string dataPath = string.Format("{0}/{1}/{2}",
	                                                MenuManager.Instance.PersistentDataPath, "GameObjects", go.gameObjectId);
					
					// The &= makes a single missing file fail the whole pass.
					objectsOk &= System.IO.File.Exists(dataPath);
				}
			}
		}
		
		if(objectsOk){
			running = false;
		}
		else{
			yield return new WaitForSeconds(delay);
		}
		}while(running);
		
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MyLevelObjects, true);
		DialogManager.Instance.HideDialog<LoadingDialog>();
	}
	
	/// <summary>
	/// The clear button empties the query, and the search button runs a page-0 search sorted by
	/// LEVEL_UPDATED. The X image is drawn only while there is text.
	/// </summary>
	private void SearchWindow(int id) {
		
		bool clearXVisible = false;

		if (GUI.Button(this.clearSearchXARRect.GetRectAR(), clearSearchXImage, GUIStyle.none)) {
			searchString = string.Empty;
			clearXVisible = true;
		}

		GUI.SetNextControlName("searchBar");
		// The text field accepts at most 20 characters.
		searchString = GUI.TextField(this.searchBarARRect.GetRectAR(), searchString, 20);
		
		if (GUI.Button(this.searchButtonARRect.GetRectAR(), searchTexture, navButtonStyle)) {
			FindLevels(0, SortFields.LEVEL_UPDATED);
		}
		
		//display clear 'X' if string length > 0
		if (!string.IsNullOrEmpty(searchString)) {
			GUI.DrawTexture(this.clearSearchXARRect.GetRectAR(), clearSearchXImage);
			clearXVisible = true;
		}
	}

	private void ContainerWindow(int id) {
		viewer.Render();
	}
	
	/// <summary>
	/// Switches between the Saved and Downloaded tabs by setting showSaved and the banner title.
	/// </summary>
	private void ActionBarWindow(int id) {

		if (GUI.Button(savedButtonARRect.GetRectAR(), LocalizationManager.Instance["Menu.Navigation.Levels.Saved"], navButtonStyle)) {
			title = LocalizationManager.Instance["Menu.SelectUserLevel.Banner.Title"];
			showSaved = true;
		}

		if (GUI.Button(this.downloadedButtonARRect.GetRectAR(), LocalizationManager.Instance["Menu.Navigation.Levels.Downloaded"], navButtonStyle)) {
			title = LocalizationManager.Instance["Menu.SelectUserLevel.Banner.Title"];
			showSaved = false;
		}
	}
	
	/// <summary>
	/// Draws rows from a copy of the saved pack's list. The loop runs to showResultCount and skips
	/// indexes past the end, so with showResultCount 20 and 13 levels, rows 0 to 12 are drawn. An
	/// empty list shows the zero-state message instead.
	/// </summary>
	private void DisplayLevel() {
		float buttonWidth = this.listButtonARRect.GetRectAR().width;
		float buttonHeight = this.listButtonARRect.GetRectAR().height;
		List<DefaultGameLevel> levels = new List<DefaultGameLevel>(MenuManager.Instance.profiles.currentProfile.savedPack.Levels);
		
		if(levels.Count == 0){
		
			ShowZeroState();
		} else {
			for (int i=0; i<showResultCount; i++) {
	
				if (i >= levels.Count) {
					continue;
				} 
				
				DefaultGameLevel level = levels[i];

				GUILayout.BeginVertical(GUILayout.MaxWidth(scrollARRect.GetRectAR().width));

				// title/action bar
				GUILayout.BeginHorizontal(GUILayout.MaxWidth(scrollARRect.GetRectAR().width));
				GUILayout.Label(playTexture, imageStyle, GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight));
				GUILayout.Label(level.levelName, levelTitleStyle, GUILayout.Height(buttonHeight), GUILayout.ExpandWidth(true));

				// edit/download
				if (showSaved && GUILayout.Button(editTexture, imageStyle, GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight))) {
					if (viewer.selected) {
						editUserLevel(level);
					}
				}
	
				// save/delete/delete
				if (GUILayout.Button(deleteTexture, imageStyle, GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight))) {
					if (viewer.selected) {
						deleteLevel = level;
	                    DialogManager.Instance.ShowConfirm(this.onReponse,
						                                   LocalizationManager.Instance["Dialog.Confirm.DeleteLevel.Title"],
						                                   LocalizationManager.Instance["Dialog.Confirm.DeleteLevel.Message"]);
					}
				}
				
				GUILayout.EndHorizontal();
				
				GUILayout.Label(levelSeparator, dividerStyle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width));
	
				GUILayout.EndVertical();
			
				// After EndVertical this is the whole row's rect. A styled, textless button drawn
				// over it makes the rest of the row load the level for play.
				var lastRect = GUILayoutUtility.GetLastRect();

				// load level Listener
				if (GUI.Button(lastRect, string.Empty, scrollViewDividerStyle)) {
					if (viewer.selected) {
						loadUserLevel(level);
					}
				}
	
				// update ScrollView spacers
				viewer.resetSpacerCount();
			} // end for
		} // end else
	}
	
	
	/// <summary>
	/// Centers the empty-list message, which has the Create button's label inserted into it, both
	/// ways with flexible space.
	/// </summary>
	private void ShowZeroState(){
		
		
		string message = LocalizationManager.Instance["Menu.SelectUserLevel.ZeroState",    LocalizationManager.Instance["Menu.Navigation.Create"]];
		
		GUIStyle centerMessageStyle = MenuManager.Instance.menuSkin.FindStyle("MiddleCenterText");
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.Label(message, centerMessageStyle);
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Shows a button that loads the previous server page when levels are loaded and lastPage is
	/// above 0.
	/// </summary>
	private void DisplayBegin() {
		float buttonHeight = this.listButtonARRect.GetRectAR().height;
		List<DefaultGameLevel> levels = MenuManager.Instance.profiles.currentProfile.savedPack.Levels;
		
		if (levels.Count > 0){
			if ( lastPage > 0) {
				if (GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.ShowMeMore"], navButtonStyle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.Height(buttonHeight))) {
					FindLevels(lastPage - 1, lastSearchType);
				}
			}
		}
	}

	/// <summary>
	/// Rows already loaded but hidden are revealed locally first: with 25 levels and 20 shown,
	/// "show me more" raises the count to 30 without a request. Once all are shown and the server
	/// reports more, "load more" requests lastPage + 1, which IsNewSearch treats as a follow-on
	/// page, so the list is not reset.
	/// </summary>
	private void DisplayEnd() {
		float buttonHeight = this.listButtonARRect.GetRectAR().height;
		List<DefaultGameLevel> levels = MenuManager.Instance.profiles.currentProfile.savedPack.Levels;
		
		if (levels.Count > 0) {
			if (showResultCount < levels.Count) {
				if (GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.ShowMeMore"], navButtonStyle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.Height(buttonHeight))) {
					showResultCount = showResultCount + showResultIncrement;
				}
			} else if (MenuManager.Instance.profiles.currentProfile.savedPack.hasMoreResults) {
				if (GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.LoadMeMore"], navButtonStyle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.Height(buttonHeight))) {
					FindLevels(lastPage + 1, lastSearchType);
				}
			}
		}
	}

	/// <summary>
	/// Sends a logout request with a loading message; completion goes to onLogOutSuccess and errors
	/// to OnLogoutFailed.
	/// </summary>
	public void performLogOut(){
		
		LogoutRequest request = new LogoutRequest();
		request.ExternalData = new APILoadingData(true, true, false,  LocalizationManager.Instance["API.Load.Logout"]);
		request.OnRequestBegin += DialogManager.Instance.ShowLoading;
		request.OnRequestEnd += DialogManager.Instance.HideLoading;
		request.OnRequestError += this.OnLogoutFailed;
		request.OnRequestCompletion += onLogOutSuccess;
		
		APIHandler.Instance.MakeAPIRequest(request);
	}
	
	public void onLogOutSuccess(APIRequest obj){
	
		ValtelorResponse res = obj.GetResponse<ValtelorResponse>();
	
		// On success the login state is cleared and a profile for account 0 is loaded from disk,
		// else the guest profile, else a new empty one. Then the back stack is cleared and the app
		// goes to the main menu.
		if (res != null && res.valid) {
	
			ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Logged_Out);
			MenuManager.Instance.LoginStatus = false;
		
			MenuManager.Instance.LoginAccountId = 0;
	
			UserProfile profile;
			if (!MenuManager.Instance.profiles.LoadProfileFromDisk(MenuManager.Instance.LoginAccountId, out profile)) {
				if (!MenuManager.Instance.profiles.LoadGuestProfile(out profile)) {
					profile = new UserProfile();
				}
			}
			
			MenuManager.Instance.profiles.currentProfile = profile;
			MenuManager.Navigation.ClearBackStack();
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu);
		
		} else {
			ShowLogoutFailure();
		}
	}
	private void OnLogoutFailed(APIRequest obj) {
		ShowLogoutFailure();
	}
	private void ShowLogoutFailure() {
		DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.LogoutError.Title"],
			LocalizationManager.Instance["Dialog.Alert.LogoutError.Message"]);
	}
	
	/// <summary>
	/// Posts a DELETE action for the marked level. The same request re-queries the list from offset
	/// 0 with a size covering every page loaded so far, plus the profile: with lastPage 2 and a
	/// page size of 10 it asks for 30 items with the last search text.
	/// </summary>
	public void DeleteLevel()
	{
		AppDataHelper helper = new AppDataHelper();
		helper.SetLevel(0, 
					0, 
					-1, 
					deleteLevel.GameLevelId, 
					"DELETE");
			string data = helper.GetAppResponse();
		
			// build payload
			AppDataPostRequest request = new AppDataPostRequest();
			request.Data = data;
		
			// search criteria
			request.SortField = SortFields.LEVEL_UPDATED;
			request.Page = 0;
			request.PageSize = (lastPage+1) * searchPageSize;
			request.SearchString = lastSearchString;
			request.IncludeGameData = true;
		
			request.ResultsInDescendingOrder = true;
			request.ReturnScores = true;
			request.AddOwnershipFilters(Ownership.State);
			request.ReturnGameObjectCount = true;
			request.AddPackIds(new int[] { -1 });
		
			request.AddResponseGroups(ResponseGroup.MISSION_DEFAULT_LEVELS_SAVED, ResponseGroup.PROFILE);
			request.OnRequestCompletion += DeleteLevelResponse;
			request.OnRequestError += DeleteLevelError;
			request.OnRequestBegin += ShowIndicator;
			request.OnRequestEnd += HideIndicator;
			
			APIHandler.Instance.MakeAPIRequest(request);
	}
	
	/// <summary>
	/// A valid response is parsed through the helper and a success alert is shown; otherwise a
	/// server error alert is shown.
	/// </summary>
	private void DeleteLevelResponse(APIRequest request){
		
		AppResponse res = request.GetResponse<AppResponse>();
		
		if (res != null && res.valid) {
			AppDataHelper helper = new AppDataHelper();
			
			helper.ParseAppResponse(res);
			helper.Clear();
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Congratulations.Title"],
			                                 LocalizationManager.Instance["Dialog.Alert.Level.Deleted.Message"]);
		} else {
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"],
			                                 LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
		}
	}

	private void DeleteLevelError(APIRequest request){
		// Uses the raw response text of the failed request as the alert message.
		DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], request.Response);
	}

	/// <summary>
	/// Shown while the delete request runs and hidden by HideIndicator when it ends.
	/// </summary>
	private void ShowIndicator(APIRequest request){
		DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.Loading.DeleteLevel"]);
	}
	
	private void HideIndicator(APIRequest request) {
		DialogManager.Instance.HideDialog("LoadingDialog");
	}
	
}
