using UnityEngine;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services.Responses.Games;

/// <summary>
/// Lists other players' public levels matching a search, reveals the fetched results in steps of
/// showResultIncrement and opens a level's preview on a row press.
/// </summary>
public class CommunityMenu : MonoBehaviour {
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
	
	public ScrollViewer viewer;
    
    int lastPage = 0;
    public int searchPageSize = 20;
    public int showResultIncrement = 10;
    private int showResultCount = 0;
    
    public Vector2 SearchBarDiff;
    public Texture2D searchTexture;
    
    /// <summary>
    /// Static, so the results and the typed text outlive a visit to a level's preview; the
    /// DeleteSearchCache flag is what clears them. The levels are kept in this profile's community
    /// pack, where AppDataHelper merges each page by level id.
    /// </summary>
    private static UserProfile searchResults = new UserProfile();
    private static string searchString = string.Empty;
    // The text of the last search pressed; later pages go on with it, whatever is typed since.
    private static string lastSearchString = string.Empty;
    
    private LevelInfoDisplay levelInfoDisplay;
    
    GUIStyle navButtonStyle;
    GUIStyle navButtonToggledStyle;
    GUIStyle bannerWindowStyle;
    GUIStyle containerWindowStyle;
	
	void Awake() {
		// Starts disabled, so Update and OnGUI stay idle until the menu is turned on.
		enabled = false;
	}
    
    void Start() {
        viewer.scrollARRect.parent = containerARRect;
        scrollARRect.parent = viewer.scrollARRect;
        
        viewer.onRenderList += DisplayLevels;
        viewer.onRenderListEnd += DisplayEnd;
        
        levelInfoDisplay = GetComponent<LevelInfoDisplay>();
    }
	
	void Update () {
        viewer.Update();
        levelInfoDisplay.maxWidth = scrollARRect.GetRectAR().width;
        levelInfoDisplay.selected = viewer.selected;
	}
    
    /// <summary>
    /// Callers set DeleteSearchCache when they start a new visit; a return from a preview or the
    /// Users tab keeps the last results. An empty list is fetched again.
    /// </summary>
    void OnEnable() {
        navButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
        navButtonToggledStyle = MenuManager.Instance.menuSkin.FindStyle("NavButtonToggled");
        bannerWindowStyle = MenuManager.Instance.menuSkin.FindStyle("BannerWindow");
        containerWindowStyle = MenuManager.Instance.menuSkin.FindStyle("ContainerWindow");
        
        if (true.Equals(MenuManager.Instance["DeleteSearchCache"])) {
            MenuManager.Instance["DeleteSearchCache"] = false;
            searchString = string.Empty;
            searchResults.communityPack.Levels.Clear();
        }
        if (searchResults.communityPack.Levels.Count == 0) {
            SearchLevels(0);
        }
    }
    
    void OnGUI() {
        
        GUI.skin = MenuManager.Instance.menuSkin;
        GUI.depth = 0;
        
        GUI.Window(0, bannerARRect.GetRectAR(), BannerWindow, LocalizationManager.Instance["Menu.Community.Banner.Titles"], bannerWindowStyle);
        
        dummycontainerARRect = containerARRect.Duplicate();
        dummycontainerARRect.screenPosition += SearchBarDiff;
        dummycontainerARRect.rect.height -= searchARRect.rect.height;
        
        GUI.Window(3, searchARRect.GetRectAR(), SearchWindow, string.Empty, bannerWindowStyle);
        GUI.Window(1, dummycontainerARRect.GetRectAR(), ContainerWindow, string.Empty, containerWindowStyle);
        GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
    }
    
    void BackgroundWindow(int id) {
        GUI.depth--;
        GUI.BringWindowToBack(id);
    }
    
    void BannerWindow(int id) {
        GUI.depth--;
        if(GUI.Button(navButtonARRect.GetRectAR(backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Back"], navButtonStyle)) {
            DialogManager.Instance.HideDialog("LoadingDialog");
            MenuManager.Instance.onBack();
        }
        if(GUI.Button(navButtonARRect.GetRectAR(levelsButtonPosition), LocalizationManager.Instance["Menu.Navigation.Levels"], navButtonToggledStyle)) {
        }
        if (GUI.Button(navButtonARRect.GetRectAR(usersButtonPosition), LocalizationManager.Instance["Menu.Navigation.Users"], navButtonStyle)) {
            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CommunityUserMenu, false);
        }
    }
    
    void SearchWindow(int id) {
        searchString = GUI.TextField(searchBarARRect.GetRectAR(), searchString, 20);
        if (GUI.Button(searchButtonARRect.GetRectAR(), searchTexture, navButtonStyle)) {
            SearchLevels(0);
        }
    }
    
    void ContainerWindow(int id) {
        GUI.depth--;
        
        viewer.Render();
    }
    
    /// <summary>
    /// Page 0 starts a new search, so the old results are dropped first; a later page adds to them.
    /// </summary>
    void SearchLevels(int page) {
        if (page == 0) {
            showResultCount = 0;
            searchResults.communityPack.Levels.Clear();
            lastSearchString = searchString;
        }
        lastPage = page;
        
        FindLevelRequest request = new FindLevelRequest();
        request.SearchString = lastSearchString;
        request.SortField = SortFields.LEVEL_CREATED;
        request.ResultsInDescendingOrder = true;
        // A zero-based page turns into an item offset, as on the profiles.
        request.Page = page * searchPageSize;
        request.PageSize = searchPageSize;
        request.ReturnScores = true;
        // Only levels shared with everyone, of any owner.
        request.AddOwnershipFilters(Ownership.PUBLIC);
        request.AddPackIds(-2);
        request.AddResponseGroups(ResponseGroup.MISSION_DEFAULT_LEVELS_COMMUNITY);
        
        request.ExternalData = new APILoadingData(true, true, true
                        , LocalizationManager.Instance["API.Load.FindLevels"]);
        
        request.OnRequestBegin += DialogManager.Instance.ShowLoading;
        request.OnRequestEnd += DialogManager.Instance.HideLoading;
        
        request.OnRequestFailed += (obj) =>
        {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"],
                LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
        };
        
        request.OnRequestInvalid += (obj) =>
        {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.InvalidSearch.Title"],
                LocalizationManager.Instance["Dialog.Alert.InvalidSearch.Message"]);
        };
        
        request.OnRequestError += ServerDown;
        request.OnRequestCompletion += PerformSearch;
        
        ValtelorAPI.FindLevels(request);
    }
    
    void ServerDown(APIRequest request){
    	DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"],
                LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
    }
    
    void PerformSearch(APIRequest request) {
        AppResponse response = request.GetResponse<AppResponse>();
        if (response != null && response.valid) {
            AppDataHelper helper = new AppDataHelper();
            helper.ParseAppResponse(searchResults, response);
            helper.Clear();
            // Every page that arrives reveals one more step of rows.
            showResultCount += showResultIncrement;
        } else {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Title"], LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
        }
    }
    
    private void ShowZeroState() {
        string zeroStateText = LocalizationManager.Instance["Menu.Community.ZeroState"];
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
    
    private void DisplayLevels() {
        // Walks a copy, so the rows stay put if the list changes during this pass.
        List<DefaultGameLevel> list = new List<DefaultGameLevel>(searchResults.communityPack.Levels);
        if (list.Count == 0) {
            ShowZeroState();
            return;
        }
        for (int i = 0; i < showResultCount && i < list.Count; i++) {
            levelInfoDisplay.DisplayLevelInfo(list[i]);
        }
    }
    
    private void DisplayEnd() {
        
        float buttonHeight = listButtonARRect.GetRectAR().height;
        
        int count = searchResults.communityPack.Levels.Count;
        if (count != 0) {
            // Rows that were fetched but are hidden get revealed first; the server is asked for
            // the next page only after every fetched row is on screen.
            if (showResultCount < count) {
                if (GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.ShowMeMore"], navButtonStyle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), 
                    GUILayout.Height(buttonHeight))) {
                    showResultCount += showResultIncrement;
                }
            } else if (searchResults.communityPack.hasMoreResults) {
                if (GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.LoadMeMore"], navButtonStyle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), 
                     GUILayout.Height(buttonHeight))) {
                    SearchLevels(lastPage + 1);
                }
            }
        }
    }
    
    /// <summary>
    /// Sent by LevelInfoDisplay on a row press; opens the preview as the profiles do.
    /// </summary>
    void LevelPressed(DefaultGameLevel result) {
        MenuManager.Instance.profiles.currentProfile.AddLevelToCommunity(result);
        MenuManager.Instance.MissionId = 0;
        MenuManager.Instance.GameId = 0;
        MenuManager.Instance.PackId = -2;
        MenuManager.Instance.LevelId = result.GameLevelId;
        MenuManager.Instance.levelToPreview = result;
        MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LevelPreview);
    }
}
