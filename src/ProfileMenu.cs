/*
 * Draws the player's own profile screen with Unity's immediate-mode GUI. It has a banner with back
 * and edit-profile buttons, an information panel with picture, name, details line, friend and
 * group counts and four action tiles, a title strip, and a scrolling list of the player's personal
 * levels. The component disables itself in Awake. Each time it is enabled, OnEnable clears the
 * current profile's community level list, resets the paging counters, rebuilds the styles and
 * requests page 0. The request callbacks toggle loadingLevels and the title, and a successful
 * fetch raises showResultCount. The ScrollViewer draws the list through DisplayLevels and
 * DisplayEnd, which read the community pack's levels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services.Responses.Games;
using UnityEngine;

public class ProfileMenu : MonoBehaviour 
{
    /// <summary>
    /// Taken from the same GameObject in Start. Update feeds it the list width and the current
    /// selection, and DisplayLevels asks it to draw each level.
    /// </summary>
    private LevelInfoDisplay levelInfoDisplay;
    
    // GUI Styles
    private GUIStyle levelTitleStyle;
    /// <summary>
    /// Set up in OnEnable. The styles wrapped in new GUIStyle are copies, so their alignment
    /// changes leave the skin untouched. navButtonStyle, middleCenterText and imageStyle are the
    /// skin's own instances.
    /// </summary>
    private GUIStyle largeTextStyle;
    private GUIStyle smallTextStyle;
    private GUIStyle navButtonStyle;
    private GUIStyle middleLeftText;
    private GUIStyle middleCenterText;
    private GUIStyle imageStyle;
    
    // ARRects & Textures
    public ARRect windowRect;
    
    public ARRect bannerRect;
    public Vector2 backButtonPosition;
    public Vector2 settingsButtonPosition;
    public ARRect navButtonARRect;
    
    public ARRect infoContainerRect;
    public ARRect profilePictureARRect;
    public Vector2 profilePicturePosition;
    public ARRect nameARRect;
    public Vector2 namePosition;
    public ARRect informationARRect;
    public Vector2 informationPosition;
    
    public ARRect containerARRect;
    public ARRect listButtonARRect;
    /// <summary>
    /// Start chains its scrollARRect under containerARRect and this class's scrollARRect under that
    /// one. Update advances it each frame and LevelsWindow renders it, drawing rows through the two
    /// handlers Start subscribes.
    /// </summary>
    public ScrollViewer viewer;
    
    public ARRect dividerARRect;
    public Vector2 topDividerPosition;
    public Vector2 bottomDividerPosition;
    
    public ARRect verticalDividerARRect;
    public Vector2 leftVerticalDividerPosition;
    public Vector2 middleVerticalDividerPosition;
    public Vector2 rightVerticalDividerPosition;
    
    public ARRect actionArrowARRect;
    public Vector2 friendsArrowPosition;
    public Vector2 groupsArrowPosition;
    public Vector2 levelsArrowPosition;
    public Vector2 badgesArrowPosition;
    
    public ARRect actionTextARRect;
    public Vector2 friendsTextPosition;
    public Vector2 groupsTextPosition;
    public Vector2 levelsTextPosition;
    public Vector2 badgesTextPosition;
    
    public ARRect actionClickableARRect;
    public Vector2 friendsClickablePosition;
    public Vector2 groupsClickablePosition;
    public Vector2 levelsClickablePosition;
    public Vector2 badgesClickablePosition;
    
    public ARRect levelTitleRect;
    public ARRect titleLevelsARRect;
    public Vector2 titleLevelsPosition;
    
    // Images
    public Texture2D profilePicture;
    public Texture2D arrow;
    public Texture2D underline;
    public Texture2D divider;
    public Texture2D empty;
    
    // Loading Flags
    private bool profileImageLoaded = true;
    private bool profileImageLoading = false;
    /// <summary>
    /// The request callbacks replace this with localized loading and loaded strings, so the literal
    /// only shows until the first request begins.
    /// </summary>
    private string levelTitle = "My Published Levels";
    
    // Others
    private ProfileInfoData profileInfo;
    private FriendInfoData friendInfo;
    public ARRect scrollARRect;
    /// <summary>
    /// Number of loaded levels DisplayLevels draws. It starts at 0, so nothing is listed until a
    /// successful fetch or a "show more" click adds showResultIncrement.
    /// </summary>
    private int showResultCount = 0;
    public int showResultIncrement = 10;
    /// <summary>
    /// Page size sent to the server. performGetLevels multiplies the page index by it to get the
    /// request offset.
    /// </summary>
    public int getResultIncrement = 20;
    /// <summary>
    /// Page index of the most recent request; the load-more button asks for lastPage + 1.
    /// </summary>
    private int lastPage = 0;
    /// <summary>
    /// True between a request's begin and end callbacks; while set, LevelsWindow draws no list.
    /// </summary>
    private bool loadingLevels = false;
    
    /// <summary>
    /// Starting disabled keeps Update, OnGUI and the fetch in OnEnable from running until another
    /// script enables the component.
    /// </summary>
    private void Awake()
    {
        enabled = false;
    }
    
    // Use this for initialization
    void Start () 
    {
        // Start runs only once, so the viewer handlers are subscribed a single time however often
        // the menu is re-enabled.
        viewer.scrollARRect.parent = containerARRect;
        scrollARRect.parent = viewer.scrollARRect;
        viewer.onRenderList += DisplayLevels;
        viewer.onRenderListEnd += DisplayEnd;
        
        // Update dereferences this every frame, so a LevelInfoDisplay must sit on the same
        // GameObject.
        levelInfoDisplay = GetComponent<LevelInfoDisplay>();
    }
    
    // Update is called once per frame
    void Update () 
    {
        viewer.Update();
        // Passing the scroll rect's width lets each level entry size itself to the list.
        levelInfoDisplay.maxWidth = scrollARRect.GetRectAR().width;
        levelInfoDisplay.selected = viewer.selected;
    }
    
    void OnEnable()
    {
        // Clearing first keeps levels from an earlier visit out of the list, so the list and
        // showResultCount, reset to 0 below, start from the same empty state.
        MenuManager.Instance.profiles.currentProfile.communityPack.Levels.Clear();
        
        // Cached here and read each frame by InformationWindow. getLevelsSuccess refreshes them.
        profileInfo = MenuManager.Instance.profiles.currentProfile.profileInfo;
        friendInfo = MenuManager.Instance.profiles.currentProfile.friendInfo;
        
        profileImageLoaded = true;
        profileImageLoading = false;
        
        showResultCount = 0;
        lastPage = 0;
        loadingLevels = false;
        
        navButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
        
        levelTitleStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("PrimaryTextMedium"));
        levelTitleStyle.alignment = TextAnchor.UpperLeft;
        
        middleLeftText = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextSmall"));
        middleLeftText.alignment = TextAnchor.MiddleLeft;
        
        middleCenterText = MenuManager.Instance.menuSkin.FindStyle("SecondaryTextSmall");
        
        imageStyle = MenuManager.Instance.menuSkin.FindStyle("Image");
        
        smallTextStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextXSmall"));
        smallTextStyle.alignment = TextAnchor.UpperLeft;
        
        largeTextStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium"));
        largeTextStyle.alignment = TextAnchor.UpperLeft;
        
        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.MyProfile_Viewed);
        
        // Page 0, newest updates first; each enable repeats this fetch.
        performGetLevels(0, SortFields.LEVEL_UPDATED);
    }
    
    void OnGUI()
    {
        // Window 1000 is the full-screen background. BackgroundWindow sends it to the back so
        // windows 1–4 stay on top of it.
        GUI.skin = MenuManager.Instance.menuSkin;
        GUI.Window(1, bannerRect.GetRectAR(), BannerWindow, LocalizationManager.Instance["Menu.Profile.Banner.Title"], MenuManager.Instance.menuSkin.FindStyle("BannerWindow"));
        GUI.Window(2, infoContainerRect.GetRectAR(), InformationWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("ContainerWindow"));
        GUI.Window(3, levelTitleRect.GetRectAR(), LevelsTitleWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("ContainerWindow"));
        GUI.Window(4, containerARRect.GetRectAR(), LevelsWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("ContainerWindow"));
        GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
    }
    
    private void BackgroundWindow(int id)
    {
        GUI.depth--;
        GUI.BringWindowToBack(id);
    }
    
    private void BannerWindow(int id)
    {
        GUI.depth--;
        // The back button hides any LoadingDialog before leaving, so a dialog from a pending fetch
        // does not remain over the previous menu.
        if(GUI.Button(navButtonARRect.GetRectAR(backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Back"], navButtonStyle))
        {
            DialogManager.Instance.HideDialog("LoadingDialog"); 
            ValtelorAPI.SendAnalytic("My_Profile_Back_Pressed");
            MenuManager.Instance.onBack();
        }
        if(GUI.Button(navButtonARRect.GetRectAR(settingsButtonPosition), LocalizationManager.Instance["Menu.Navigation.EditProfile"], navButtonStyle))
        {
            ValtelorAPI.SendAnalytic("My_Profile_Edit_Pressed");
			// Edit profile only navigates when online; otherwise the shared offline alert is
			// shown.
			if(!MenuManager.Instance.Online)
			{
				showOfflineAlert();
			}
			else
			{
            	DialogManager.Instance.HideDialog("LoadingDialog");
            	MenuManager.Navigation.NavigateTo(MenuManager.Navigation.EditProfileMenu);
			}
        }
    }
    
    private void InformationWindow(int id)
    {
        GUI.depth--;
        
        // Until profile data exists, only the empty window frame is drawn.
        if(profileInfo == null)
        {
            return;
        }
        
        // The picture comes from the "ProfileImages" asset cache, keyed by the profile's image
        // value.
        Valtelor.ImageAsset imageAsset = MenuManager.Instance.caches.GetAsset("ProfileImages", profileInfo.getProfileImage());
        GUI.Label(profilePictureARRect.GetRectAR(profilePicturePosition), imageAsset.GetImage(), GUIStyle.none);
        GUI.Label(nameARRect.GetRectAR(namePosition), profileInfo.getDisplay(), largeTextStyle);
        // The details line has four outcomes. No gender and no city or state gives NoInformation.
        // No gender with a location gives the city/region format. A gender with no location gives
        // the gender alone. Both give the combined format. The empty test checks getState, but the
        // format uses getStateCode. So a city "X" with an empty state still uses the formatted
        // branch, with whatever the state code holds.
        if(profileInfo.getGender().Equals(string.Empty))
        {
            // A null contact, contactInfo or address counts the same as an empty city and state.
            if(profileInfo.contact != null
               && profileInfo.contact.contactInfo != null
               && profileInfo.contact.contactInfo.address != null)
            {
                if(profileInfo.contact.contactInfo.address.getCity().Equals(string.Empty)
                   && profileInfo.contact.contactInfo.address.getState().Equals(string.Empty))
                {
                    GUI.Label(informationARRect.GetRectAR(informationPosition), LocalizationManager.Instance["Menu.Profile.NoInformation"], smallTextStyle);
                }
                else
                {
                    GUI.Label(informationARRect.GetRectAR(informationPosition), LocalizationManager.Instance["Menu.Profile.CityRegion.Formatted", profileInfo.contact.contactInfo.address.getCity(), profileInfo.contact.contactInfo.address.getStateCode()], smallTextStyle);
                }
            }
            else
            {
                GUI.Label(informationARRect.GetRectAR(informationPosition), LocalizationManager.Instance["Menu.Profile.NoInformation"], smallTextStyle);
            }
        }
        else
        {
            if(profileInfo.contact != null
            && profileInfo.contact.contactInfo != null
            && profileInfo.contact.contactInfo.address != null)
            {
                if(profileInfo.contact.contactInfo.address.getCity().Equals(string.Empty)
                    && profileInfo.contact.contactInfo.address.getState().Equals(string.Empty))
                {
                    GUI.Label(informationARRect.GetRectAR(informationPosition), profileInfo.getGender(), smallTextStyle);
                }
                else
                {
                    GUI.Label(informationARRect.GetRectAR(informationPosition), LocalizationManager.Instance["Menu.Profile.Gender.CityRegion.Formatted", profileInfo.getGender(), profileInfo.contact.contactInfo.address.getCity(), profileInfo.contact.contactInfo.address.getStateCode()], smallTextStyle);
                }
            }
            else
            {
                GUI.Label(informationARRect.GetRectAR(informationPosition), profileInfo.getGender(), smallTextStyle);
            }
        }
        
        GUI.DrawTexture(dividerARRect.GetRectAR(topDividerPosition), underline);
        // Friend and group counts fall back to 0 while friendInfo is null.
        int friendsCount = 0;
        if(friendInfo != null)
        {
            friendsCount = friendInfo.friendCount;
        }
        GUI.Label(actionTextARRect.GetRectAR(friendsTextPosition), LocalizationManager.Instance["App.Friends.Formatted", friendsCount], middleLeftText);
        GUI.DrawTexture(actionArrowARRect.GetRectAR(friendsArrowPosition), arrow);
        GUI.DrawTexture(verticalDividerARRect.GetRectAR(leftVerticalDividerPosition), divider);
        GUI.DrawTexture(verticalDividerARRect.GetRectAR(middleVerticalDividerPosition), divider);
        
        int groupsCount = 0;
        if(friendInfo != null)
        {
            groupsCount =  friendInfo.privateGroupCount;
        }
        GUI.Label(actionTextARRect.GetRectAR(groupsTextPosition), LocalizationManager.Instance["App.Groups.Formatted", groupsCount], middleLeftText);
        GUI.DrawTexture(actionArrowARRect.GetRectAR(groupsArrowPosition), arrow);
        GUI.DrawTexture(verticalDividerARRect.GetRectAR(rightVerticalDividerPosition), divider);
        
        GUI.Label(actionTextARRect.GetRectAR(levelsTextPosition), LocalizationManager.Instance["App.Levels"], middleLeftText);
        GUI.DrawTexture(actionArrowARRect.GetRectAR(levelsArrowPosition), arrow);
        
        GUI.Label(actionTextARRect.GetRectAR(badgesTextPosition), LocalizationManager.Instance["App.Badges"], middleLeftText);
        GUI.DrawTexture(actionArrowARRect.GetRectAR(badgesArrowPosition), arrow);
        GUI.DrawTexture(dividerARRect.GetRectAR(bottomDividerPosition), underline);
        
        // The tiles' text and arrows are drawn above as plain labels and textures. These buttons,
        // showing the empty texture in the Image style, sit over them to catch clicks. Each click
        // sends an analytic, then shows the offline alert or calls the tile's handler.
        if(GUI.Button(actionClickableARRect.GetRectAR(friendsClickablePosition), empty, imageStyle))
        {
            ValtelorAPI.SendAnalytic("My_Profile_Friends_Pressed");
			if(!MenuManager.Instance.Online)
			{
				showOfflineAlert();
			}
			else
			{
            	friendsClicked();
			}
        }
        if(GUI.Button(actionClickableARRect.GetRectAR(groupsClickablePosition), empty, imageStyle))
        {
            ValtelorAPI.SendAnalytic("My_Profile_Groups_Pressed");
			if(!MenuManager.Instance.Online)
			{
				showOfflineAlert();
			}
			else
			{
            	groupsClicked();
			}
        }
        if(GUI.Button(actionClickableARRect.GetRectAR(levelsClickablePosition), empty, imageStyle))
        {
            ValtelorAPI.SendAnalytic("My_Profile_Levels_Pressed");
			if(!MenuManager.Instance.Online)
			{
				showOfflineAlert();
			}
			else
			{
            	levelsClicked();
			}
        }
        if(GUI.Button(actionClickableARRect.GetRectAR(badgesClickablePosition), empty, imageStyle))
        {
            ValtelorAPI.SendAnalytic("My_Profile_Badges_Pressed");
			if(!MenuManager.Instance.Online)
			{
				showOfflineAlert();
			}
			else
			{
            	badgesClicked();
			}
        }
    }
    
    private void LevelsTitleWindow(int id)
    {
        GUI.depth--;
        GUI.Label(titleLevelsARRect.GetRectAR(titleLevelsPosition), levelTitle, levelTitleStyle);
    }
    
    private void LevelsWindow(int id)
    { 
        // Skipping Render while a fetch is in flight leaves the window blank instead of showing a
        // partly updated list.
        if(loadingLevels)
            return;
        
        viewer.Render();
    }
    
    void DisplayLevels()
    {     
        // Works on a copy of the community pack's levels, so the loop sees a fixed snapshot while
        // drawing.
        List<DefaultGameLevel> list = new List<DefaultGameLevel>(MenuManager.Instance.profiles.currentProfile.communityPack.Levels);
        // An empty list shows the zero-state button instead of rows. This also happens after a
        // fetch that returned no levels.
        if(list.Count == 0)
        {
            ShowZeroState();
            return;
        }
        
        
        // The loop runs to showResultCount, and indices past the loaded count are skipped. For
        // example, with showResultCount 30 and 25 levels loaded, 25 rows are drawn.
        for(int i = 0; i < showResultCount; i++)
        {
            if(i >= list.Count)
            {
                continue;
            }
            
            DefaultGameLevel level = list[i];
            levelInfoDisplay.DisplayLevelInfo(level);
        }
    }
    
    void DisplayBegin()
    {
        float height = listButtonARRect.GetRectAR().height;
        List<DefaultGameLevel> list = MenuManager.Instance.profiles.currentProfile.communityPack.Levels;
        if(list.Count > 0 && lastPage > 0)
        {
            if(GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.ShowMeMore"], navButtonStyle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.Height(height)))
            {
                performGetLevels(lastPage-1, SortFields.LEVEL_UPDATED);
            }
        }
    }
    
    /// <summary>
    /// Drawn after the rows. If more levels are loaded than shown, "show me more" raises
    /// showResultCount locally without a request. Once all loaded levels are shown and the pack
    /// reports more results, "load me more" fetches the next page. Example with increments 10 and
    /// 20: the first fetch shows 10 rows. A click shows 20. Then, if more results exist, page 1 is
    /// requested at offset 20, and its success adds another 10.
    /// </summary>
    void DisplayEnd()
    {
        float height = listButtonARRect.GetRectAR().height;
        List<DefaultGameLevel> list = MenuManager.Instance.profiles.currentProfile.communityPack.Levels;
        if(list.Count > 0)
        {
            if(showResultCount < list.Count)
            {
                if(GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.ShowMeMore"], navButtonStyle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.Height(height)))
                {
                    showResultCount += showResultIncrement;
                }
            }
            else if(MenuManager.Instance.profiles.currentProfile.communityPack.hasMoreResults)
            {
                if(GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.LoadMeMore"], navButtonStyle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.Height(height)))
                {
                    performGetLevels(lastPage+1, SortFields.LEVEL_UPDATED);
                }
            }
        }
    }
    
    void LevelPressed(DefaultGameLevel result)
    {
        MenuManager.Instance.profiles.currentProfile.AddLevelToCommunity(result);
        MenuManager.Instance.MissionId = 0;
        MenuManager.Instance.GameId = 0;
        MenuManager.Instance.PackId = -2;
        MenuManager.Instance.LevelId = result.GameLevelId;
        MenuManager.Instance.levelToPreview = result;
        MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LevelPreview);
    }
    
    private void gamesClicked()
    {
        Debug.Log("Games Clicked");
    }
    
    private void levelsClicked()
    {
        Debug.Log("Levels Clicked");
    }
    
    private void badgesClicked()
    {
        Debug.Log("Badges Clicked");
        // The badges menu receives the profile's account id as a forward parameter. This relies on
        // profileInfo being set, which InformationWindow ensures before drawing the tile.
        MenuManager.Navigation.SetForwardParameter("ACCOUNT_ID", profileInfo.accountId);
        MenuManager.Navigation.NavigateTo(MenuManager.Navigation.BadgesMenu);
    }
    
    private void groupsClicked()
    {
        Debug.Log("Groups Clicked");
        // The groups and friends lists are both opened with userProfileId cleared to an empty
        // string.
        MenuManager.Instance.userProfileId = string.Empty;
        MenuManager.Navigation.NavigateTo(MenuManager.Navigation.GroupsListMenu);
    }
    
    private void friendsClicked()
    {
        Debug.Log("Friends Clicked!");
        MenuManager.Instance.userProfileId = string.Empty;
        MenuManager.Navigation.NavigateTo(MenuManager.Navigation.FriendsListMenu);
    }
    
    private IEnumerator PerformLoadImage(WWW www)
    {
        Debug.Log("LOAD IMAGE: " + www.url.ToString());
        while(!www.isDone && www.error == null)
        {
            yield return null;
        }
        
        profilePicture = new Texture2D((int)profilePictureARRect.GetRectAR(profilePicturePosition).width, (int)profilePictureARRect.GetRectAR(profilePicturePosition).height, TextureFormat.RGB24, false);
        www.LoadImageIntoTexture(profilePicture);
        
        profileImageLoaded = true;
    }
    
    private void performGetLevels(int page, SortFields sortField)
    {
        // Recorded before the request is sent, so lastPage holds the requested page even if the
        // request fails.
        lastPage = page;
        int pageSize = getResultIncrement;
        
        FindLevelRequest request = new FindLevelRequest();

        request.SortField = sortField;
        request.IncludeGameData = true;
        // Page is an item offset, not a page index. For example, page 2 with pageSize 20 sends
        // Page 40.
        request.Page = page * pageSize;
        request.PageSize = pageSize;
        request.ResultsInDescendingOrder =  true;
        request.ReturnScores = true;
        // Limits results to personally owned levels in pack -2, newest first, with scores, game
        // data and object counts included.
        request.AddOwnershipFilters(Ownership.PERSONAL);
        request.ReturnGameObjectCount = true;
        request.AddPackIds(-2);
        // Asking for the PROFILE group lets getLevelsSuccess re-read profile and friend info
        // afterwards.
        request.AddResponseGroups(ResponseGroup.MISSION_DEFAULT_LEVELS_COMMUNITY, ResponseGroup.PROFILE); 
        request.OnRequestCompletion += getLevelsSuccess;
        request.OnRequestError += ServerDown;
        // The begin and end callbacks bracket the request. They drive loadingLevels, which hides
        // the list, and swap the title text.
        request.OnRequestBegin += delegate(APIRequest obj) 
        {
            loadingLevels = true;
            levelTitle = LocalizationManager.Instance["Menu.Profile.LevelTitle.Loading"];
        };
        request.OnRequestEnd += delegate(APIRequest obj) 
        {
            loadingLevels = false;
            levelTitle = LocalizationManager.Instance["Menu.Profile.LevelTitle.Loaded"];
        };
        // Failed and invalid requests each get their own alert, separate from the OnRequestError
        // handler ServerDown.
        request.OnRequestFailed += delegate(APIRequest obj) 
        {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
        };
        request.OnRequestInvalid  += delegate(APIRequest obj) 
        {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.InvalidData.Title"], LocalizationManager.Instance["Dialog.Alert.InvalidIndentifier.Message"]);
        };
        
        ValtelorAPI.FindLevels(request);
    }
    
    private void getLevelsSuccess(APIRequest request)
    {
        // A null or invalid response shows the server-connection alert and leaves showResultCount
        // unchanged.
        AppResponse response = request.GetResponse<AppResponse>();
        if(response != null
            && response.valid)
        {
            // A fresh helper per response parses it, then it is cleared once parsing is done.
            AppDataHelper appDataHelper = new AppDataHelper();
            MissionResponse mResponse = appDataHelper.ParseAppResponse( response );
            appDataHelper.Clear();
            // Each successful page reveals showResultIncrement more rows. With the defaults, 10 of
            // the 20 fetched rows are shown until "show me more" is pressed.
            showResultCount += showResultIncrement;
            
            // Re-read after parsing so the information panel draws the profile's current data.
            profileInfo = MenuManager.Instance.profiles.currentProfile.profileInfo;
            friendInfo = MenuManager.Instance.profiles.currentProfile.friendInfo;
        }
        else
        {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Title"], LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
        }
    }
    
    /// <summary>
    /// Handler for OnRequestError on the level fetch.
    /// </summary>
    private void ServerDown(APIRequest request)
    {
        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
    }
    
    private void ShowZeroState()
    {
        string publicLevelZeroState = LocalizationManager.Instance["Menu.Profile.ZeroState"];
        // The zero-state text fills the whole list area as one button. Pressing it while online
        // opens MySavedLevels with PackId -1 and LevelId 0.
        if(GUILayout.Button(publicLevelZeroState, middleCenterText, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
        {
            ValtelorAPI.SendAnalytic("My_Profile_Zero_State_Pressed");
			if(!MenuManager.Instance.Online)
			{
				showOfflineAlert();
			}
			else
			{
            	MenuManager.Instance.PackId = -1;
            	MenuManager.Instance.LevelId = 0;
            	MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MySavedLevels, false);
			}
        }
    }
	
	/// <summary>
	/// Shared offline alert for the edit button, the four action tiles and the zero-state button.
	/// </summary>
	private void showOfflineAlert()
	{
		DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Sorry.Title"], LocalizationManager.Instance["Dialog.Alert.Sorry.Message"]);
	}
}
