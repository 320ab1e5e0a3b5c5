/*
 * Shows a community user search screen built with Unity's immediate-mode GUI: a banner with
 * navigation buttons, a search bar, and a scrolling list drawn through a ScrollViewer. Pressing
 * search sends a paged SearchUsersRequest. Its completion callback only stores the returned
 * connections in responseData, and Update later merges them into the static searchResults list,
 * dropping duplicate account ids. Rows are revealed in steps of showResultIncrement. Once every
 * cached row is shown, the end of the list offers to load the next server page with the same
 * search string. Each row opens the user's profile or sends a friend request, and a successful
 * request marks that row as pending.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses;

public class CommunityUserMenu : MonoBehaviour {
	public Vector2 backButtonPosition;
	public Vector2 levelsButtonPosition;
	public Vector2 usersButtonPosition;
	public ARRect windowRect;
	public ARRect bannerARRect;
	public ARRect searchARRect;
	public ARRect searchBarARRect;
	public ARRect searchButtonARRect;
	public ARRect navButtonARRect;
	public ARRect containerARRect;
	private ARRect dummycontainerARRect;
	public ARRect scrollARRect;
	public ARRect listButtonARRect;
	public ARRect profileImageARRect;
	public ARRect profileActionButtonARRect;
	
	public ScrollViewer viewer;
    
    /// <summary>
    /// Page, search type and text of the most recent request; IsNewSearch compares against them to
    /// decide whether results accumulate or start over.
    /// </summary>
    int lastPage = 0;
    int lastSearchType = 0;
    /// <summary>
    /// Number of users asked for per request, and also the stride for StartIndex, so page n starts
    /// at n * searchPageSize.
    /// </summary>
    public int searchPageSize = 100;
    private string lastSearchString = string.Empty;
    /// <summary>
    /// showResultCount is how many cached rows DisplayUsers tries to draw. It grows by
    /// showResultIncrement after each merged batch and after each press of the show-more button,
    /// and it may exceed the number of cached rows.
    /// </summary>
    public int showResultIncrement = 10;
    private int showResultCount = 0;
    
    ConnectionListResponse searchResponse;
    /// <summary>
    /// Hand-off slot: PerformSearch fills it from the request callback, and Update consumes and
    /// clears it so each response batch is merged once.
    /// </summary>
    ConnectionResponse[] responseData;
    
    /// <summary>
    /// Set from the server's hasMoreResults; DisplayEnd offers the load-more button only while this
    /// is true and every cached row is already shown.
    /// </summary>
    bool searchHasMoreResults = false;
    
    public Vector2 SearchBarDiff;
    public Texture2D searchTexture;
    public Texture2D separatorTexture;
    
    /// <summary>
    /// Static, so the collected results and the typed text are shared by every instance and remain
    /// when the menu is disabled and enabled again; only ResetSearch empties the list.
    /// </summary>
    private static List<ConnectionResponse> searchResults = new List<ConnectionResponse>();
    private static string searchString = string.Empty;
    
    GUIStyle navButtonStyle;
    GUIStyle navButtonToggledStyle;
    GUIStyle imageStyle;
    GUIStyle bannerWindowStyle;
    GUIStyle containerWindowStyle;
    GUIStyle titleStyle;
    GUIStyle playButtonStyle;
    GUIStyle scrollViewDividerStyle;
    GUIStyle dividerStyle;
	
	void Awake() {
		// Starts disabled, so no Update or OnGUI runs until the component is enabled, at which
		// point OnEnable loads the styles those methods need.
		enabled = false;
	}
    
    void Start() {
        // Chains layout parents: the viewer's scroll area is placed inside the container, and
        // scrollARRect inside that, so row widths follow the container.
        viewer.scrollARRect.parent = containerARRect;
        scrollARRect.parent = viewer.scrollARRect;
        
        // The viewer calls DisplayUsers to draw the rows, and DisplayEnd after them for the
        // show-more and load-more buttons.
        viewer.onRenderList += DisplayUsers;
        viewer.onRenderListEnd += DisplayEnd;
    }
	
	// Update is called once per frame
	void Update () {
        // Merging happens here rather than in PerformSearch, so searchResults changes only in the
        // frame loop. Clearing responseData afterwards keeps the same batch from being added
        // twice.
        if( responseData != null ) {
            AddResults(new List<ConnectionResponse>(responseData));
            responseData = null;
        }
        viewer.Update();
	}
    
    void OnEnable() {
    	ValtelorAPI.SendAnalytic(AnalyticDefinedTags.CommunityUsersPreviewed);
    
        // Styles are looked up each time the menu is enabled, before any OnGUI call uses them.
        scrollViewDividerStyle = MenuManager.Instance.menuSkin.FindStyle("ScrollViewItem");
        navButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
        navButtonToggledStyle = MenuManager.Instance.menuSkin.FindStyle("NavButtonToggled");
        imageStyle = MenuManager.Instance.menuSkin.FindStyle("Image");
        bannerWindowStyle = MenuManager.Instance.menuSkin.FindStyle("BannerWindow");
        containerWindowStyle = MenuManager.Instance.menuSkin.FindStyle("ContainerWindow");
        titleStyle = MenuManager.Instance.menuSkin.FindStyle("Title");
        playButtonStyle = MenuManager.Instance.menuSkin.FindStyle("PlayButton");
        dividerStyle = MenuManager.Instance.menuSkin.FindStyle("divider");
        
        // Clears any loading dialog that is still open when the menu appears.
        DialogManager.Instance.HideDialog("LoadingDialog");
    }
    
    void OnGUI() {
        
        GUI.skin = MenuManager.Instance.menuSkin;
        GUI.depth = 0;
        
        GUI.Window(0, bannerARRect.GetRectAR(), BannerWindow, LocalizationManager.Instance["Menu.CommunityUser.Banner.Title"], bannerWindowStyle);
        
        // Rebuilt every frame from containerARRect, moved by SearchBarDiff and shortened by the
        // search window's height, so the list sits below the search bar.
        dummycontainerARRect = containerARRect.Duplicate();
        dummycontainerARRect.screenPosition += SearchBarDiff;
        dummycontainerARRect.rect.height -= searchARRect.rect.height;
        
        GUI.Window(3, searchARRect.GetRectAR(), SearchWindow, string.Empty, bannerWindowStyle);
        
        Rect scrollRect = dummycontainerARRect.GetRectAR();
        GUI.Window(1, scrollRect, ContainerWindow, string.Empty, containerWindowStyle);
        
        // Full-screen background window, which BackgroundWindow sends behind the others.
        GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
    }
    
    void BackgroundWindow(int id) {
        GUI.depth--;
        // Keeps the background from covering the banner, search and list windows.
        GUI.BringWindowToBack(id);
    }
    
    void BannerWindow(int id) {
        GUI.depth--;
        if(GUI.Button(navButtonARRect.GetRectAR(backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Back"], navButtonStyle)) {
            ValtelorAPI.SendAnalytic("Communit_Users_Back_Pressed");
            DialogManager.Instance.HideDialog("LoadingDialog");
            MenuManager.Instance.onBack();
        }
        if(GUI.Button(navButtonARRect.GetRectAR(levelsButtonPosition), LocalizationManager.Instance["Menu.Navigation.Levels"],navButtonStyle)) {
            ValtelorAPI.SendAnalytic("Communit_Users_Levels_Pressed");
            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CommunityMenu, false);
        }
        if (GUI.Button(navButtonARRect.GetRectAR(usersButtonPosition), LocalizationManager.Instance["Menu.Navigation.Users"],navButtonToggledStyle)) {
        }
    }
    
    void SearchWindow(int id) {
        // Input is capped at 20 characters; the static searchString keeps the typed text between
        // frames and between enablings.
        searchString = GUI.TextField(searchBarARRect.GetRectAR(), searchString, 20);
        if (GUI.Button(searchButtonARRect.GetRectAR(), searchTexture, navButtonStyle)) {
            // Page 0 always counts as a new search, so pressing the button discards earlier
            // results and starts again from the first page.
            SearchUsers(0, 0);
        }
    }
    
    void ContainerWindow(int id) {
        GUI.depth--;
        
        viewer.Render();
    }
    
    /// <summary>
    /// Returns all paging state to its initial values and empties searchResults. SearchUsers calls
    /// it only when a request starts a new search, not for later pages.
    /// </summary>
    void ResetSearch() {
        searchHasMoreResults = false;
        lastSearchString = string.Empty;
        lastPage = 0;
        lastSearchType = 0;
        showResultCount = 0;
        responseData = null;
        searchResults.Clear();
    }
    
    void SendSearchAnalytic(APIRequest request) {
    	ValtelorAPI.SendAnalytic(AnalyticDefinedTags.CommunityUsers_Searched);
    }
    
    /// <summary>
    /// A request continues the previous search only when the text and type match and the page is
    /// not 0. Example: searching "ann" sends page 0 and resets; load-more then sends page 1 with
    /// "ann" and type 0, this returns false, and the new rows are appended.
    /// </summary>
    bool IsNewSearch(int page, string search, int type) {
        bool ret = true;
        if (search.Equals(lastSearchString) && type == lastSearchType && page != 0) {
            ret = false;
        }
        return ret;
    }
    
    void SearchUsers(int page, int type) {
        // Later pages reuse lastSearchString rather than the text box, so editing the box after a
        // search does not change which query is paged.
        string search = (page == 0) ? searchString : lastSearchString;
        if (IsNewSearch(page, search, type)) {
            ResetSearch();
        }
            
        // Recorded after any reset, so the next IsNewSearch call compares against this request.
        lastSearchString = search;
        lastPage = page;
        lastSearchType = type;
        
        int resultsPerPage = searchPageSize;
        
        SearchUsersRequest request = new SearchUsersRequest();
        
        request.ResultsPerPage = resultsPerPage;
        request.SearchString = search;
        // Zero-based offset: with searchPageSize 100, page 2 starts at index 200.
        request.StartIndex = (page * resultsPerPage);

        request.ExternalData = new APILoadingData(true, true, true
                        , LocalizationManager.Instance["API.Load.FindUsers"]);
        
        // The loading dialog is shown when the request begins and hidden when it ends; the search
        // analytic is also sent on begin.
        request.OnRequestBegin += DialogManager.Instance.ShowLoading;
        request.OnRequestBegin += SendSearchAnalytic;
        request.OnRequestEnd += DialogManager.Instance.HideLoading;
        
        // The failure, invalid-input and error callbacks each show a different alert; none of them
        // changes the current results.
        request.OnRequestFailed += (obj) =>
        {
        	ValtelorAPI.SendAnalytic("Communit_Users_Search_Failed");
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"],
                LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
        };
        
        request.OnRequestInvalid += (obj) =>
        {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.InvalidSearch.Title"],
                LocalizationManager.Instance["Dialog.Alert.InvalidSearch.Message"]);
        };
        
        request.OnRequestError += ServerDown;
        // PerformSearch only reads the response; the rows are merged later in Update.
        request.OnRequestCompletion += PerformSearch;
        
        ValtelorAPI.SearchUsers(request);
    }
    
    void ServerDown(APIRequest request){
    	DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"],
                LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
    }
    
    /// <summary>
    /// On a valid response the connections go to responseData and the more-results flag is updated.
    /// On an invalid one, further paging stops and any server message is shown. A missing response
    /// only records the failure analytic.
    /// </summary>
    void PerformSearch(APIRequest request) {
        searchResponse = request.GetResponse<ConnectionListResponse>();
        if (searchResponse != null) {
            if (searchResponse.valid) {
            	ValtelorAPI.SendAnalytic("Communit_Users_Search_Success");
                
                responseData = searchResponse.connections.ToArray();
                searchHasMoreResults = searchResponse.hasMoreResults;
            } else {
                searchHasMoreResults = false;
            	ValtelorAPI.SendAnalytic("Communit_Users_Search_Failed");
            	if (searchResponse.message != null && searchResponse.message.Length > 0) {
                	DialogManager.Instance.ShowAlert(searchResponse.message.ToString());
            	}
            }
        } else {
        	ValtelorAPI.SendAnalytic("Communit_Users_Search_Failed");
        }
    }
    
    /// <summary>
    /// Appends only connections whose connectionAccountId is not already present, so overlapping
    /// pages do not duplicate users; each check scans the whole list. Afterwards one more step of
    /// rows is revealed, even if nothing new was added. Example: with showResultIncrement 10, a
    /// first batch of 100 users raises showResultCount from 0 to 10.
    /// </summary>
    private void AddResults(List<ConnectionResponse> newResults) {
    			
    	Debug.LogWarning(string.Format("community users search returned {0} results", newResults.Count));
    	
        foreach (ConnectionResponse newResult in newResults) {
            int index = searchResults.FindIndex(obj => obj.connectionAccountId.Equals(newResult.connectionAccountId));
            if (index < 0) {
                searchResults.Add(newResult);
            }
        }
        
        showResultCount += showResultIncrement;
    }
    
    /// <summary>
    /// Centers the localized no-results text in the list area, using flexible space on both axes.
    /// </summary>
    private void ShowZeroState() {
        string zeroStateText = LocalizationManager.Instance["Menu.CommunityUser.ZeroState"];
        GUIStyle style = MenuManager.Instance.menuSkin.FindStyle("MiddleCenterText");

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        GUILayout.Label(zeroStateText, style);
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }
    
    private void DisplayUsers() {
        // An empty result list shows the zero-state message instead of rows.
        if (searchResults.Count == 0) {
            ShowZeroState();
        }else{
	        
	        Rect profileImageRect = profileImageARRect.GetRectAR();
	        Rect actionButtonRect = profileActionButtonARRect.GetRectAR();
	        
	        // Draws from a copy of searchResults.
	        List<ConnectionResponse> list = new List<ConnectionResponse>(searchResults);
	        // Loops up to showResultCount. Indices past the cached list are skipped. Entries with
	        // an empty display name are also skipped but still use up a slot, so fewer rows than
	        // showResultCount can appear.
	        for(int i = 0; i < showResultCount; i++) {
	            if ( i >= list.Count) {
	            	continue;
	            }
	            
	            ConnectionResponse currentResponse = list[i];
	            if (string.IsNullOrEmpty(currentResponse.display)) {
	                continue;
	            }
	
	            GUILayout.BeginVertical();
	            //User Info and Interaction row
	            GUILayout.BeginHorizontal(GUILayout.MaxWidth(scrollARRect.GetRectAR().width));
	            
	            // Profile images come from the shared "ProfileImages" cache, keyed by the
	            // connection's profile image value.
	            ImageAsset profileImage = MenuManager.Instance.caches.GetAsset("ProfileImages", currentResponse.getProfileImage());
	            
	            GUILayout.Label(profileImage.GetImage(), imageStyle, GUILayout.Width(profileImageRect.width), GUILayout.Height(profileImageRect.height));
	            
	            GUILayout.Label(
	                LocalizationManager.Instance["App.User.Name.Display.Formatted", currentResponse.display], titleStyle);
	            
	            GUILayout.FlexibleSpace();
	            
	            // Friend state picks the action: a friend label, a pending label, or an add button
	            // that sends a request only when viewer.selected is true.
	            if (currentResponse.isFriend) {
	                GUILayout.Label(LocalizationManager.Instance["Menu.CommunityUser.Friended"], playButtonStyle, GUILayout.Width(actionButtonRect.width), GUILayout.Height(actionButtonRect.height));
	            } else if (currentResponse.isFriendRequestPending) {
                    GUILayout.Label(LocalizationManager.Instance["Menu.CommunityUser.Pending"], navButtonStyle, GUILayout.Width(actionButtonRect.width), GUILayout.Height(actionButtonRect.height));
	            } else {
	                if(GUILayout.Button(LocalizationManager.Instance["Menu.CommunityUser.Button.Add"], navButtonStyle, GUILayout.Width(actionButtonRect.width), GUILayout.Height(actionButtonRect.height))
                        && viewer.selected)
                    { 
                        performRequestFriend(currentResponse);
                    }
	            }
	            
                GUILayout.EndHorizontal();
                    
                    GUILayout.Label(this.separatorTexture, dividerStyle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width));
	            
	            GUILayout.EndVertical();
	            
	            
	            // The rect of the vertical group that just ended covers the whole row. An empty
	            // button laid over it makes the row open that user's profile, again only when
	            // viewer.selected is true.
	            Rect lastRect = GUILayoutUtility.GetLastRect();
	            if (GUI.Button(lastRect, string.Empty, scrollViewDividerStyle) && viewer.selected) {
	                ValtelorAPI.SendAnalytic("Communit_Users_User_Pressed");
	                // The profile id is stored on MenuManager before navigating, so the profile
	                // menu can read it.
	                MenuManager.Instance.userProfileId = currentResponse.getConnectionAccountId();
	                MenuManager.Navigation.NavigateTo(MenuManager.Navigation.UserProfileMenu, true);
	            }
	        }
        }
    }
    
    private void DisplayBegin() {
        
        float buttonHeight = listButtonARRect.GetRectAR().height;
        
        List<ConnectionResponse> list = new List<ConnectionResponse>(searchResults);
        if (list.Count != 0 && this.lastPage > 0) {
            if (GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.ShowMeMore"], navButtonStyle, 
                GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.Height(buttonHeight))) {
                SearchUsers(lastPage - 1, lastSearchType);
            }
        }
    }
    
    /// <summary>
    /// Two-stage paging. While more rows are cached than shown, the button reveals
    /// showResultIncrement more rows locally. Once all are shown and the server reported more, it
    /// requests lastPage + 1 with the same query. Example: 100 cached, 100 shown and hasMoreResults
    /// true sends page 1.
    /// </summary>
    private void DisplayEnd() {
        
        float buttonHeight = listButtonARRect.GetRectAR().height;
              
        List<ConnectionResponse> list = new List<ConnectionResponse>(searchResults);
        if (list.Count != 0) {

            if (showResultCount < list.Count) {
                //Next window to display show more
                if (GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.ShowMeMore"], navButtonStyle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), 
                    GUILayout.Height(buttonHeight))) {
                    showResultCount += showResultIncrement;
                }
            } else if (searchHasMoreResults) {
                if (GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.LoadMeMore"], navButtonStyle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), 
                     GUILayout.Height(buttonHeight))) {
                    SearchUsers(lastPage + 1, lastSearchType);
                }
            }
            
        }
    }
    
    /// <summary>
    /// The account id is parsed with long.Parse, which throws FormatException for a non-numeric id.
    /// The connection is kept in InternalData so the completion handler knows which entry to
    /// update.
    /// </summary>
    public void performRequestFriend(ConnectionResponse result) {
		RequestFriendRequest requestFriendRequest = new RequestFriendRequest(
			long.Parse(result.getConnectionAccountId()));
			
		requestFriendRequest.InternalData = result;
		requestFriendRequest.OnRequestBegin += obj => DialogManager.Instance.ShowLoading(obj);
		requestFriendRequest.OnRequestEnd += obj => DialogManager.Instance.HideLoading(obj);
		requestFriendRequest.OnRequestCompletion += onRequestFriendSuccess;
		requestFriendRequest.OnRequestError += onRequestFriendFailure;
		
		requestFriendRequest.ExternalData = new APILoadingData(true, true, false, 
			LocalizationManager.Instance["API.Load.User.RequestFriend"]);
			
		ValtelorAPI.RequestFriend(requestFriendRequest);
		
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Request_Friend);
	}
	
	/// <summary>
	/// Wired as the completion handler; a null response shows nothing. A valid one marks the
	/// connection held in InternalData as pending, so its row shows the pending label instead of
	/// the add button, and shows a two-second confirmation. An invalid one shows a two-second
	/// notice and logs the server message if there is one.
	/// </summary>
	public void onRequestFriendSuccess(APIRequest obj) {
		
		ValtelorResponse response = obj.GetResponse<ValtelorResponse>();
		if (response != null) {
			if (response.valid) {
				
				ConnectionResponse result = (ConnectionResponse)obj.InternalData;
				result.isFriendRequestPending = true;

        		DialogManager.Instance.ShowTimedDialog(2f,
                    LocalizationManager.Instance["Dialog.Timed.RequestFriend.Successful"],
                    () => {});
        		
        		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Request_Friend_Success);
        		
			}else{
        		DialogManager.Instance.ShowTimedDialog(2f,
					LocalizationManager.Instance["Dialog.Timed.Issue.RequestFriend"],
					() => {});
					
        		if (response.message != null && response.message.Length > 0) {
 					Debug.Log(response.message.ToString());
 				}
				
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Request_Friend_Failed);
			}
		}
	}
	
	/// <summary>
	/// Wired to OnRequestError; shows the same two-second notice as an invalid response.
	/// </summary>
	public void onRequestFriendFailure(APIRequest obj) {
		DialogManager.Instance.ShowTimedDialog(2f,
					LocalizationManager.Instance["Dialog.Timed.Issue.RequestFriend"],
					() => {});
		
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Request_Friend_Failed);
	}
}
