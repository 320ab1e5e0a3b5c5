using System;
using System.Collections.Generic;
using System.Linq;

using Valtelor;
using Valtelor.Services.Responses.Games;

using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Defines all of the behaviors for the leaderboard menu
/// </summary>
public class LeaderboardMenu : MonoBehaviour, IShowsTutorialAtStartup {
    public string tutorialToShow = string.Empty;
    public string TutorialToShow {
        get {return tutorialToShow;}
    }
    public void ShowTutorial()
    {
        // The tutorial is named by the inspector field and may be an empty string.
        DialogManager.Instance.ShowTutorial(this.TutorialToShow, null);
    }
	
	private ScrollableView myScrollView = null;
	
    // Misc vectors
    public Vector2 backButtonPosition;
    public Vector2 globalButtonPosition;
    public Vector2 localButtonPosition;

    // Base areas
    public ARRect windowRect;
    public ARRect bannerARRect;
    public ARRect myLeaderboardInfoARRect;
    public ARRect leaderboardInfoARRect;

    /// <summary>
    /// Blocks that define button positions 
    /// </summary>
    public ARRect navButtonARRect;
    public ARRect actionButtonARRect;

    /// <summary>
    /// Button positions that can be added to the button rect's
    /// </summary>
	public Vector2 pointsButtonPosition;
    public Vector2 levelsButtonPosition;
    public Vector2 invitationsButtonPosition;

    /// <summary>
    /// Blocks that serve as windows
    /// </summary>
    public ARRect actionBarARRect;

    /// <summary>
    /// Blocks that holds the leaderboard for the current user ranking
    /// </summary>
    public ARRect myScoreLabel;
    public ARRect myScoreValue;
    public ARRect myRankLabel;
    public ARRect myRankValue;
    public ARRect userDividerRect;
    public ARRect rect_ListView;
    public ARRect rect_ListView_Row;
    public ARRect rect_ListView_List;
    public ARRect rect_ListView_Row_Rank;
    public ARRect rect_ListView_Row_RankLabel;
    public ARRect rect_ListView_Row_Name;
    public ARRect rect_ListView_Row_Score;
    public ARRect rect_ListView_Row_Arrow;
    public ARRect rect_ListView_Row_Underline;

    /// <summary>
    /// Blocks that act as buttons
    /// </summary>
    public ARRect listButtonARRect;
    
    /// <summary>
    /// backing storage for blocks
    /// </summary>
    private Rect rowRect;
    private Rect underlineRect;
    private Rect arrowRect;
    private Rect nameRect;
    private Rect lastPlayedRect;
    private Rect rankRect;
    private Rect rankLabelRect;

    /// <summary>
    /// Toggles for turning on and off leaderboard modes
    /// </summary>
    public bool pointsToggled = false;
    public bool levelsToggled = false;
    public bool invitationsToggled = false;

    /// <summary>
    /// Miscellaneous 
    /// </summary>
    public Color numberColor;

    // Holds handles for current leaderboard state
    private LeaderboardMode mode = LeaderboardMode.GLOBAL;
    private RankType type = RankType.POINTS;

    private string searchString = string.Empty;

    /// <summary>
    /// Styles are loaded from the Skin's style list
    /// </summary>
    private GUIStyle bannerWindowStyle;
    private GUIStyle containerWindowStyle;
    private GUIStyle actionBarWindowStyle;

    private GUIStyle navButtonStyle;
    private GUIStyle navButtonToggledStyle;
    private GUIStyle columnButtonStyle;
    private GUIStyle columnButtonToggledStyle;
    private GUIStyle labelStyle;
    private GUIStyle valueStyle;
    private GUIStyle nameStyle;
    private GUIStyle numberStyle;
    private GUIStyle lastPlayedStyle;
    private GUIStyle scoreValueStyle;
    private GUIStyle scrollViewDividerStyle;

    /// <summary>
    /// Textures for the various button elements of leaderboard
    /// </summary>
    public Texture arrow;
    public Texture underline;
    public Texture2D rank;

    /// <summary>
    /// Alignment applied to the row text styles
    /// </summary>
    public TextAnchor textAlignment;
    
    /// <summary>
    /// Container to hold the current leaderboard
    /// </summary>
    private LeaderboardObject leaderboard = new LeaderboardObject();

    void Awake() {
        // Disabling here stops Update and OnGUI from running until something enables the component
        // again.
        enabled = false; // wait for OnEnable() to be called
    }
	
	private void Start()
	{
		pointsToggled = true;
		type = RankType.POINTS;
		// Points is the starting tab, and its view analytic is sent once here.
		ViewLeaderBoard();
	}

    /// <summary>
    /// Over written so that the scroll view elements
    /// are oriented with the element they operate on
    /// </summary>
    void OnEnable()
    {
        ValtelorAPI.SendAnalytic("Leaderboard_Viewed");
		// Load the styles up
        LoadStyles();
        // Register the hierarchy of the rects
        this.myRankLabel.parent = this.leaderboardInfoARRect;
        this.myRankValue.parent = this.leaderboardInfoARRect;
        this.myScoreLabel.parent = this.leaderboardInfoARRect;
        this.myScoreValue.parent= this.leaderboardInfoARRect;
        this.userDividerRect.parent = this.leaderboardInfoARRect;
        this.rect_ListView.parent = this.leaderboardInfoARRect;
        // The list sits inside the list view, and each row inside the list, so a row's sub-rects
        // follow the list when it moves.
        this.rect_ListView_List.parent = this.rect_ListView;
        this.rect_ListView_Row.parent = this.rect_ListView_List;
        this.rect_ListView_Row_Rank.parent = this.rect_ListView_Row;
        this.rect_ListView_Row_RankLabel.parent = this.rect_ListView_Row;
        this.rect_ListView_Row_Name.parent = this.rect_ListView_Row;
        this.rect_ListView_Row_Arrow.parent = this.rect_ListView_Row;
        this.rect_ListView_Row_Underline.parent = this.rect_ListView_Row;
        this.rect_ListView_Row_Score.parent = this.rect_ListView_Row;

        // The ScrollableView is looked up on this same GameObject each time the menu is enabled.
        this.myScrollView = GetComponent<ScrollableView>();

        // Setup defaults
        mode = LeaderboardMode.GLOBAL;
        // The first load sends NONE for mode, type and sort, so the server's defaults decide what
        // comes back. The displayed mode is set to GLOBAL independently.
        GetLeaderboard(
            LeaderboardMode.NONE,
            RankType.NONE,
            LeaderboardSortFields.NONE,
            searchString,
            0);
    }

    /// <summary>
    /// Finds and copies the styles out of the Unity Skin and then pops them
    /// back in so that the objects can be modified via code
    /// </summary>
    private void LoadStyles() {
        // Find base window style
        bannerWindowStyle = MenuManager.Instance.menuSkin.FindStyle("BannerWindow");
        containerWindowStyle = MenuManager.Instance.menuSkin.FindStyle("ContainerWindow");
        actionBarWindowStyle = MenuManager.Instance.menuSkin.FindStyle("ActionBarWindow");

        // Find the styles for the elements
        navButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
        navButtonToggledStyle = MenuManager.Instance.menuSkin.FindStyle("NavButtonToggled");
        columnButtonStyle = MenuManager.Instance.menuSkin.FindStyle("ColumnButton");
        columnButtonToggledStyle = MenuManager.Instance.menuSkin.FindStyle("ColumnButtonToggled");
        labelStyle = MenuManager.Instance.menuSkin.FindStyle("Subtitle");
        valueStyle = MenuManager.Instance.menuSkin.FindStyle("Title");
        // These three styles are copies. Setting their alignment and colour here does not touch
        // the shared skin.
        nameStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium"));
        nameStyle.alignment = this.textAlignment;
        numberStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium"));
        numberStyle.alignment = this.textAlignment;
        numberStyle.normal.textColor = numberColor;
        lastPlayedStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextSmall"));
        lastPlayedStyle.alignment = this.textAlignment;
        scrollViewDividerStyle = MenuManager.Instance.menuSkin.FindStyle("ScrollViewItem");
    }

    /// <summary>
    /// Basic monobehaviour update routine
    /// </summary>
	private void Update () {
        // UNKNOWN is only valid inside a request. Reaching it as the displayed type throws on the
        // next frame.
        if (this.type == RankType.UNKNOWN) {
            throw new ArgumentOutOfRangeException("RankType", this.type, "This value is only allowed for LeaderboardRequest!");
        }
	}

    /// <summary>
    /// Basic monobehaviour OnGUI call that render the menu elements and prevents
    /// a slide through problem
    /// </summary>
    void OnGUI() {
        GUI.skin = MenuManager.Instance.menuSkin;
        // Background
        GUI.Window(0, bannerARRect.GetRectAR(), BannerWindow,LocalizationManager.Instance["Menu.Leaderboard.Banner.Title"], bannerWindowStyle);
        GUI.Window(2, leaderboardInfoARRect.GetRectAR(), LeaderboardWindow, string.Empty, containerWindowStyle);
        GUI.Window(3, actionBarARRect.GetRectAR(), ActionBarWindow, string.Empty, actionBarWindowStyle);
        // Collecting the background at the end where it is GUILayout binded but set to a stationary position
        GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
    }

    /// <summary>
    /// Window wrapper for Unity's background elements
    /// </summary>
    void BackgroundWindow(int id)
    {
        // Reset the depth so that we always render the background at the bottom
        GUI.depth--;
        // Bring back to the back so that there is no overlap
        GUI.BringWindowToBack(id);
    }

    /// <summary>
    /// Banner for holding navigation components
    /// </summary>
    /// <param name="id"></param>
    void BannerWindow(int id) {
        if (GUI.Button(navButtonARRect.GetRectAR(backButtonPosition), string.Empty, navButtonStyle)) {
            ValtelorAPI.SendAnalytic("Leaderboards_Menu_Back_Pressed");
			// Always try to hide the loading and go back...
			DialogManager.Instance.HideDialog("LoadingDialog");
            MenuManager.Instance.onBack();
        }
        // GUI.Button is evaluated first so the button is still drawn every frame. A press on the
        // mode already shown is ignored and starts no request.
        if (GUI.Button(navButtonARRect.GetRectAR(globalButtonPosition), LocalizationManager.Instance["Menu.Navigation.Global"], mode == LeaderboardMode.GLOBAL ? navButtonToggledStyle : navButtonStyle) && mode != LeaderboardMode.GLOBAL) {
            ValtelorAPI.SendAnalytic("Leaderboards_Menu_Global_Pressed");
            // With two modes, flipping the current one always lands on the pressed one, since this
            // line only runs when they differ. The toggle also sends the view analytic for the new
            // mode before the request goes out.
            ToggleLeaderboardMode();
            GetLeaderboard(
                LeaderboardMode.GLOBAL,
                RankType.NONE,
                LeaderboardSortFields.NONE,
                searchString,
                0);
        }
        if (GUI.Button(navButtonARRect.GetRectAR(localButtonPosition), LocalizationManager.Instance["Menu.Navigation.Local"], mode == LeaderboardMode.LOCAL ? navButtonToggledStyle : navButtonStyle) && mode != LeaderboardMode.LOCAL) {
            ValtelorAPI.SendAnalytic("Leaderboards_Menu_Local_Pressed");
            // Same as the Global button: flipping away from the current mode reaches Local, and
            // the analytic is sent before the request.
            ToggleLeaderboardMode();
            GetLeaderboard(
                LeaderboardMode.LOCAL,
                RankType.NONE,
                LeaderboardSortFields.NONE,
                searchString,
                0);
        }
    }

    void MyLeaderboardWindow(int id) {
    }

    /// <summary>
    /// window for operating the rank of the user
    /// </summary>
    void LeaderboardWindow(int id) {
        ShowResults();
    }

    /// <summary>
    /// Wrapper for rendering the entries on a leaderboard
    /// </summary>
    void ShowResults()
    {
        // The row rects are read fresh every frame because stepDownByRowHeight moves them down in
        // place. Without this reset, the offsets would pile up from one frame to the next and the
        // rows would drift off screen.
        this.rowRect = rect_ListView_Row.GetRectAR();
        this.underlineRect = rect_ListView_Row_Underline.GetRectAR();
        this.arrowRect = rect_ListView_Row_Arrow.GetRectAR();
        this.nameRect = rect_ListView_Row_Name.GetRectAR();
        this.lastPlayedRect = rect_ListView_Row_Score.GetRectAR();
        this.rankRect = rect_ListView_Row_Rank.GetRectAR();
        this.rankLabelRect = rect_ListView_Row_RankLabel.GetRectAR();

        // Both the user's own entry and the list are read with the TOTAL sort field for the
        // current mode and type. They must match the key used when the data was stored.
        RankItem you = leaderboard.GetLeaderboardForUser(this.mode, LeaderboardSortFields.TOTAL, this.type);
        List<RankItem> entries = leaderboard.GetLeaderboardList(this.mode, LeaderboardSortFields.TOTAL, this.type);

        // If the user has no entry yet, an empty item is used so the score and rank labels still
        // draw.
        if (you == null) {
            you = new RankItem();
        }

        // Copy alignment so to not screw with other guys
        var alignment = labelStyle.alignment;
        labelStyle.alignment = TextAnchor.MiddleCenter;
        GUI.Label(myScoreLabel.GetRectAR(), LocalizationManager.Instance["Menu.Leaderboard.MyScore.Formatted", new object[] { GetScoreLabel() }], labelStyle);
        labelStyle.alignment = alignment;

        alignment = valueStyle.alignment;
        valueStyle.alignment = TextAnchor.MiddleCenter;
        // The user's score is shown raw, with no formatting or localization.
        GUI.Label(myScoreValue.GetRectAR(), you.scoreValue.ToString(), valueStyle);
        valueStyle.alignment = alignment;

        alignment = labelStyle.alignment;
        labelStyle.alignment = TextAnchor.MiddleCenter;
        GUI.Label(myRankLabel.GetRectAR(), GetRankLabel(), labelStyle);
        labelStyle.alignment = alignment;

        alignment = valueStyle.alignment;
        valueStyle.alignment = TextAnchor.MiddleCenter;
        string rankText = you.rank;
        // The server's literal "Unranked" text is swapped for the localized string. Any other rank
        // text is shown as it comes.
        if (rankText == "Unranked")
        {
            rankText = LocalizationManager.Instance["Core.Rank.Unranked"];
        }
        GUI.Label(myRankValue.GetRectAR(), rankText, valueStyle);
        valueStyle.alignment = alignment;

        GUI.DrawTexture(userDividerRect.GetRectAR(), underline);

        int count = entries.Count;
        // The content height grows with the list. For example, 20 entries with a 60 px row give a
        // 1200 px view, and the scroll range is that minus the visible list height.
        float height = count * rowRect.height;
        Rect viewRect = new Rect(0, 0, rowRect.width, height);
        // The scroll position is stored on the ScrollableView so it survives between OnGUI calls
        // and the drag handling can update it.
        myScrollView.scrollPosition = GUI.BeginScrollView(rect_ListView_List.GetRectAR(), myScrollView.scrollPosition, viewRect, GUIStyle.none, GUIStyle.none);
        for(int i = 0; i < count; i++)
        {
            RankItem item = entries[i];
            // The press result is not acted on, so tapping a row does nothing beyond drawing.
            bool selected = RenderFakeButton(item);
            // Each row is drawn at the current rects, then every rect moves down one row height
            // for the next entry.
            stepDownByRowHeight();
        }
        GUI.EndScrollView();
    }

    /// <summary>
    /// Renders the entire row with rank number, rank label, name, score value, and
    /// cheat rank image
    /// </summary>
    /// <param name="item">the data to use to render the row</param>
    /// <returns>if the row was selected</returns>
    bool RenderFakeButton(RankItem item)
    {
        // draw rank image
        if(rank != null)
            GUI.DrawTexture(rankRect, rank);

        // draw rank label
        var alignment = nameStyle.alignment;
        nameStyle.alignment = TextAnchor.MiddleCenter;

        // numberStyle is a private copy, so its alignment is left changed. nameStyle's alignment
        // is put back below.
        numberStyle.alignment = TextAnchor.MiddleCenter;
        GUI.Label(rankLabelRect, item.rank.ToString(), numberStyle);

        nameStyle.alignment = alignment;

        // draw arrow decoration
        GUI.DrawTexture(arrowRect, arrow); 

        // draw name text
        GUI.Label(nameRect, item.owner.display, nameStyle);

        // draw last played text
        GUI.Label(lastPlayedRect,
            LocalizationManager.Instance["Menu.Leaderboard.UserScore.Formatted", new object[] { GetScoreLabel(), item.scoreValue }],
            lastPlayedStyle);

        // draw underline decoration
        GUI.DrawTexture(underlineRect, underline);

        // check for button press
        var b = GUI.Button(rowRect, string.Empty, scrollViewDividerStyle);
        //Because scroll view is implemented with a drag an drop esc behavior 
        // we must explicitly block the propagation of a touch as a user select here
        // When the user presses this element without the scroll view already being selected
        // until a mouse up event happens
        return b && myScrollView.selected;
    }

    /// <summary>
    /// Used for layout of element
    /// </summary>
    void stepDownByRowHeight()
    {
        // The row's own height is used for every sub-rect, so all parts of the row keep their
        // offsets from one another.
        rowRect.y += rowRect.height;
        underlineRect.y += rowRect.height;
        arrowRect.y += rowRect.height;
        nameRect.y += rowRect.height;
        lastPlayedRect.y += rowRect.height;
        rankRect.y += rowRect.height;
        rankLabelRect.y += rowRect.height;
    }

    /// <summary>
    /// used for layout of element
    /// </summary>
    void stepDownByPageButtonHeight()
    {
        // This moves every row rect down by the height of the list button rather than a row. It is
        // meant for leaving room for a page button between rows.
        float stepHeight = listButtonARRect.GetRectAR().height;
        rowRect.y += stepHeight;
        underlineRect.y += stepHeight;
        arrowRect.y += stepHeight;
        nameRect.y += stepHeight;
        lastPlayedRect.y += stepHeight;
        rankRect.y += stepHeight;
        rankLabelRect.y += stepHeight;
    }
    
    /// <summary>
    /// Allows for the action of using the UI to change the leaderboard to be
    /// displayed
    /// </summary>
    void ActionBarWindow(int id) {
        // Use this to detect if any of the buttons will change the leaderboard state
        bool tempSubmit = false;
   
        // note the score has to be hardcoded here until the points are retrieved
		// Point
        tempSubmit = GUI.Button(actionButtonARRect.GetRectAR(pointsButtonPosition), GetScoreLabel(RankType.POINTS), pointsToggled ? columnButtonToggledStyle : columnButtonStyle);
        if (tempSubmit) {
            // only need to submit change if it wasnt the one set first pass
			if( type != RankType.POINTS ) {
            	GetLeaderboard(
	            	mode,
	                RankType.POINTS,
	                LeaderboardSortFields.NONE,
	                searchString,
	                0);
			}
            pointsToggled = true;
            levelsToggled = false;
            invitationsToggled = false;
            // The request above was given the new type directly, so setting the field after it is
            // safe. The analytic below then reads this new type.
            type = RankType.POINTS;
            ViewLeaderBoard();
        }
		// Actions
        tempSubmit = GUI.Button(actionButtonARRect.GetRectAR(levelsButtonPosition), GetScoreLabel(RankType.ACTIONS), levelsToggled ? columnButtonToggledStyle : columnButtonStyle);
        if (tempSubmit) {
            // Actions
			if( type != RankType.ACTIONS ) {
            	// As with Points, the request is skipped when Actions is already selected.
            	GetLeaderboard(
                	mode,
                	RankType.ACTIONS,
                	LeaderboardSortFields.NONE,
                	searchString,
                	0);
			}
            pointsToggled = false;
            levelsToggled = true;
            invitationsToggled = false;
            type = RankType.ACTIONS;
            ViewLeaderBoard();
        }
		// Invitation
        tempSubmit = GUI.Button(actionButtonARRect.GetRectAR(invitationsButtonPosition), GetScoreLabel(RankType.INVITATIONS), invitationsToggled ? columnButtonToggledStyle : columnButtonStyle);
        if (tempSubmit) {
            if( type != RankType.INVITATIONS ) {
            	// As with Points, the request is skipped when Invitations is already selected.
            	GetLeaderboard(
	                mode,
	                RankType.INVITATIONS,
	                LeaderboardSortFields.NONE,
	                searchString,
	                0);
			}
            pointsToggled = false;
            levelsToggled = false;
            invitationsToggled = true;
            type = RankType.INVITATIONS;
            ViewLeaderBoard();
        }
    }

    /// <summary>
    /// Gets the content managed label string for the score based on the
    /// current type of leaderboard
    /// </summary>
    /// <returns>the localized string for the current leaderboard type</returns>
    string GetScoreLabel() {
        return GetScoreLabel(this.type);
    }

    /// <summary>
    /// Gets the content managed label string for the score based on the
    /// specified score type
    /// </summary>
    /// <param name="type">what leaderboard type to get a label for</param>
    /// <returns>the localized string for the specified leaderboard type</returns>
    string GetScoreLabel(RankType type) {
		switch (type) {
            case RankType.POINTS:
                return LocalizationManager.Instance["Menu.Leaderboard.RankType.Points"];
            case RankType.ACTIONS:
                return LocalizationManager.Instance["Menu.Leaderboard.RankType.Actions"];
            case RankType.INVITATIONS:
                return LocalizationManager.Instance["Menu.Leaderboard.RankType.Invitations"];
        }
        // Types without a label, such as NONE, give an empty string, so the label shows nothing.
        return string.Empty;
    }

    /// <summary>
    /// Gets the content managed label string for the rank type based on the
    /// current ranking mode
    /// </summary>
    /// <returns>the localized string for the current ranking mode</returns>
    string GetRankLabel() {
        switch (this.mode) {
            case LeaderboardMode.GLOBAL:
                return LocalizationManager.Instance["Menu.Leaderboard.LeaderboardMode.Global"];
            case LeaderboardMode.LOCAL:
                return LocalizationManager.Instance["Menu.Leaderboard.LeaderboardMode.Local"];
        }
        // Any mode other than GLOBAL or LOCAL gives an empty rank label.
        return string.Empty;
    }

    /// <summary>
    /// Wrapper for a leaderboards request
    /// </summary>
    /// <param name="mode">local or global request</param>
    /// <param name="rankType">what rank type to request the leaderboard for</param>
    /// <param name="sortField">what rank sort field to request the leaderboard for without the rank type</param>
    /// <param name="searchString">query for requested rows</param>
    /// <param name="pageNum">for pagenated leaderboards</param>
    /// <param name="accountIds">a list of a account ids to request</param>
    void GetLeaderboard(LeaderboardMode mode, RankType rankType, LeaderboardSortFields sortField, string
        searchString, int pageNum, params long[] accountIds) {
        // set up the request and options
        LeaderboardRequest request = new LeaderboardRequest();
        request.Query = searchString;
        request.LeaderboardMode = mode;
        request.RankType = rankType;
        request.SortField = sortField;
        // accountIds may be empty; the params array is passed on as given.
        request.AddAccountIds(accountIds);

        // add a localized loading dialog
        request.ExternalData = new APILoadingData(true, true, true, LocalizationManager.Instance["API.Load.GetLeaderboard"]);
        // The loading dialog is shown and hidden through the request's own events. It covers both
        // success and error, since any request may fail.
        request.OnRequestBegin += DialogManager.Instance.ShowLoading;
        request.OnRequestEnd += DialogManager.Instance.HideLoading;
        request.OnRequestCompletion += LeaderboardSuccess;
        // Any transport error gets one generic server-error alert. The response is not inspected
        // here.
        request.OnRequestError += (APIRequest obj) => DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);

        // make the request
        ValtelorAPI.LeaderboardUpdate(request);
    }

    /// <summary>
    /// Callback from a successful request for the leaderboards
    /// </summary>
    /// <param name="request">the request that was serviced</param>
    void LeaderboardSuccess(APIRequest request) {
        // just put the data in the local list
        RankFullResponse response = request.GetResponse<RankFullResponse>();
        // A null response is dropped silently. An invalid response raises an alert only when it
        // carries a non-empty message.
        if (response != null)
        {
            if (response.valid)
            {
                // Only a valid response replaces the stored leaderboard data. The list keeps its
                // old contents until then.
                leaderboard.Populate(response);
            }
            else if (response.message != null && response.message.Length > 0)
            {
                DialogManager.Instance.ShowAlert(response.message);
            }
        }
    }
	
	
	private void SendLeaderboardAnalytic() {
		string tagName = string.Empty;
        // Any mode other than GLOBAL, including NONE, is reported as Local.
        if( mode == LeaderboardMode.GLOBAL ) {
            tagName += "Global_";
        } else {
            tagName += "Local_";
        }
        // Only the three shown types have analytic tags. Any other type throws before a tag name
        // is built.
        switch (this.type) {
            case RankType.POINTS:
                tagName += "Points_";
                break;
            case RankType.ACTIONS:
                tagName += "Levels_";
                break;
            case RankType.INVITATIONS:
                tagName += "Invites_";
                break;
            default:
                // If it falls down here this is a build-out problem and we cannot ship
                throw new ArgumentOutOfRangeException("RankType", this.type, "This value is not allowed for analytics!");
        }
        tagName += "Leaderboard_Viewed";
        // The tag name is built from mode and type, for example
        // "Global_Points_Leaderboard_Viewed", and parsed ignoring case. Enum.Parse throws if no
        // enum member has that name.
        AnalyticDefinedTags analytic = (AnalyticDefinedTags) System.Enum.Parse( typeof(AnalyticDefinedTags), tagName, true );
        ValtelorAPI.SendAnalytic( analytic );
	}

    void ViewLeaderBoard() {
        SendLeaderboardAnalytic();
    }

    /// <summary>
    /// changes between two modes of leaderboard
    /// </summary>
    void ToggleLeaderboardMode() {
        switch (this.mode) {
            case LeaderboardMode.GLOBAL:
                this.mode = LeaderboardMode.LOCAL;
                break;
            case LeaderboardMode.LOCAL:
                this.mode = LeaderboardMode.GLOBAL;
                break;
            default:
                // A mode that is neither GLOBAL nor LOCAL, such as NONE, always falls back to
                // GLOBAL.
                this.mode = LeaderboardMode.GLOBAL;
                break;
        }
		// Update the analytics
		ViewLeaderBoard();
    }
}
