/*
 * Shows the current profile's missions in a scrolling list with four collapsible sections (active,
 * available, pending and completed), drawn with Unity's immediate-mode GUI, and lets the player
 * open, quit or accept a mission. GenerateMissionLists sorts the profile's missions into four
 * lists. Update rebuilds those lists whenever the initialized flag has been cleared, or when an
 * API callback or a status message sets refresh. Each GUI pass, the scroll viewer calls
 * RenderMissionsBegin, RenderMissions and RenderMissionsEnd in that order. Begin caches the first
 * row's rectangles and sizes the scroll content, the render methods draw rows while moving those
 * rectangles down one row at a time, and End closes the GUI group that Begin opened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Valtelor;
using Valtelor.Model;
using Valtelor.Services;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Games;

/// <summary>
/// Unity adds these two components along with this one, so the GetComponent calls for them in Start
/// find them.
/// </summary>
[RequireComponent(typeof(ScrollViewWindowLayout))]
[RequireComponent(typeof(MessageListener))]
public class MissionViewExtension : MonoBehaviour {

    
    /// <summary>
    /// Owns the window and the scroll viewer. Start points the viewer's render callbacks at this
    /// class, and InitRects gives both their layout rectangles.
    /// </summary>
    private ScrollViewWindowLayout scrollViewWindow;
    /// <summary>
    /// Delivers the "UpdateMissionsStatus" message to HandleMissionUpdateStatus once Start has
    /// registered it.
    /// </summary>
    private MessageListener listener;

    /// <summary>
    /// Its SearchString is copied into searchString every Update, and Start limits its bar to 20
    /// characters.
    /// </summary>
    private LocalSearchBarLayout search;

    /// <summary>
    /// Every cycler with a current ad adds one row to the content height counted in
    /// RenderMissionsBegin, but only indices 0 and 1 are drawn, above and below the active
    /// missions. Cycling is switched on in OnEnable and off in OnDisable.
    /// </summary>
    public AdCycler[] adCyclers;

    /// <summary>
    /// Layout rectangles that InitRects chains into a parent hierarchy: root, list view, list, one
    /// row, then the parts of that row. GetRectAR on each gives the pixel rectangle for the first
    /// row of a pass.
    /// </summary>
    public ARRect rect_root;
    public ARRect rect_ListView;
    public ARRect rect_ListView_List;
    public ARRect rect_Row;
    public ARRect rect_Row_Pic;
    public ARRect rect_Row_Name;
    public ARRect rect_Row_Description;
    public ARRect rect_Row_Expand;
    public ARRect rect_Row_Quit;
    public ARRect rect_Row_Status;
    public ARRect rect_Row_Underline;
    
    /// <summary>
    /// Working copies of the row rectangles. RenderMissionsBegin refills them from the ARRects, and
    /// stepDownByRowHeight moves them down after every header, ad and mission row, so within a pass
    /// they always point at the next free row.
    /// </summary>
    private Rect rowRect;
    private Rect picRect;
    private Rect underlineRect;
    private Rect expandRect;
    private Rect quitRect;
    private Rect statusRect;
    private Rect titleRect;
    private Rect descriptionRect;
    private Rect dividerTitleRect;
    /// <summary>
    /// Parented to the row in InitRects; its rectangle places the title label of each section
    /// header.
    /// </summary>
    public ARRect dividerTitleARRect;
    public Vector2 dividerTitlePosition;
    /// <summary>
    /// When false, the available section is left out of both the line count and the drawing, so the
    /// content height and the drawn rows stay equal.
    /// </summary>
    public bool showAvailable;
    
    /// <summary>
    /// Static, so all instances share the filter text and it survives disable and enable. Both
    /// getLineCountForSection and DrawMission filter on it, and an empty string matches every
    /// title.
    /// </summary>
    static string searchString = String.Empty;

    /// <summary>
    /// Filled by GenerateMissionLists from the current profile. Missions are appended, so
    /// ClearMissions must run first or every mission appears twice.
    /// </summary>
    private List<DefaultMission> activeMissions = new List<DefaultMission>();
    private List<DefaultMission> pendingMissions = new List<DefaultMission>();
    private List<DefaultMission> completedMissions = new List<DefaultMission>();
    private List<DefaultMission> availableMissions = new List<DefaultMission>();
    
    /// <summary>
    /// Expanded state of each section, toggled by clicking its header. A collapsed section still
    /// keeps its header row.
    /// </summary>
    private bool expandedActive = true;
    private bool expandedPending = true;
    private bool expandedAvailable = true;
    private bool expandedCompleted = true;

    /// <summary>
    /// Created from or looked up in the menu skin by InitStyles. middleCenterText draws header
    /// titles, and nameStyle draws mission titles and descriptions.
    /// </summary>
    private GUIStyle nameStyle;
    public GUIStyle profilePicStyle;
    private GUIStyle searchBarStyle;
    private GUIStyle middleCenterText;
    private GUIStyle scrollViewDividerStyle;
    /// <summary>
    /// A default GUIStyle with no background, which turns the section header buttons into invisible
    /// click areas.
    /// </summary>
    GUIStyle emptyStyle = new GUIStyle();
    
    /// <summary>
    /// quit is drawn over each row's quit button. The four status textures mark active, updated,
    /// accepted and pending missions. empty is drawn for every other status and also serves as the
    /// header button image.
    /// </summary>
    public Texture2D quit;
    /// <summary>
    /// Holds the status texture picked for the mission being drawn; DrawMission resets it for each
    /// row.
    /// </summary>
    private Texture2D status;
    public Texture2D activeMission;
    public Texture2D updatedMission;
    public Texture2D acceptedMission;
    public Texture2D pendingMission;
    public Texture2D underline;
    public Texture2D empty;
    /// <summary>
    /// Header arrow: down while the section is expanded, up while it is collapsed.
    /// </summary>
    public Texture2D arrowDownForDivider;
    public Texture2D arrowUpForDivider;

    /// <summary>
    /// Set by GenerateMissionLists. OnDisable clears it so the next OnEnable or Update rebuilds the
    /// lists.
    /// </summary>
    private bool initialized;
    /// <summary>
    /// Set by API callbacks and status messages. Update consumes it on the next frame by rebuilding
    /// the lists.
    /// </summary>
    private bool refresh;
    
    /// <summary>
    /// Rebuilds the lists if they were cleared; this needs MenuManager.Instance, because
    /// GenerateMissionLists reads the profile from it. On the first enable Start hasn't run yet, so
    /// started is false and Start makes the mission request. Later enables send the viewed analytic
    /// and request updates here.
    /// </summary>
    void OnEnable()
    {
        if (!initialized && MenuManager.Instance != null)
        {
            ClearMissions();
            GenerateMissionLists();
        }
        if (started)
        {
            ValtelorAPI.SendAnalytic(AnalyticDefinedTags.MyMissions_Viewed);
            GetMissions();
        }
        EnableCyclers(true);
    }

	/// <summary>
	/// Clears initialized so the lists are rebuilt from the profile on the next enable, closes any
	/// loading dialog left open by GetMissions, and stops the ad cyclers.
	/// </summary>
	void OnDisable()
	{
        initialized = false;
        DialogManager.Instance.HideDialog<LoadingDialog>();
        EnableCyclers(false);
    }

    /// <summary>
    /// Set at the end of Start. It lets OnEnable tell the first enable, which comes before Start,
    /// from a later re-enable.
    /// </summary>
    private bool started;

    /// <summary>
    /// Wires the components and render callbacks, builds the lists if OnEnable hasn't, and sets up
    /// rectangles and styles. It then sends the first viewed analytic and mission request.
    /// </summary>
    void Start()
    {
        scrollViewWindow = GetComponent<ScrollViewWindowLayout>();
        listener = GetComponent<MessageListener>();

        // Status messages about mission updates arrive through this listener and end in
        // HandleMissionUpdateStatus.
        listener.AddMessageAction("UpdateMissionsStatus", HandleMissionUpdateStatus);        

        search = GetComponent<LocalSearchBarLayout>();
        // The scroll viewer calls these three in order during its GUI pass. Begin opens a GUI
        // group that End closes.
        scrollViewWindow.scrollViewer.OnRenderListBegin = RenderMissionsBegin;
        scrollViewWindow.scrollViewer.OnRenderList = RenderMissions;
        scrollViewWindow.scrollViewer.OnRenderListEnd = RenderMissionsEnd;
        
        // OnEnable may already have built the lists; this flag keeps them from being built twice.
        if (!initialized)
        {
            ClearMissions();
            GenerateMissionLists();
        }
        // InitRects has to run before any render pass, so the ARRect parents are set by the time
        // RenderMissionsBegin reads them.
        InitRects();
        InitStyles();
        search.searchBar.MaxCharacters = 20;

        // started is true from here on, so the first view always sends the viewed analytic and
        // asks for mission updates.
        started = true;

        if (started)
        {
            ValtelorAPI.SendAnalytic(AnalyticDefinedTags.MyMissions_Viewed);
            GetMissions();
        }
    }
    
    /// <summary>
    /// Links the layout rectangles into a hierarchy so each child is placed relative to its parent.
    /// Every row part, including the divider title, hangs off the single row rectangle.
    /// </summary>
    void InitRects()
    {
        rect_ListView.parent = rect_root;
        rect_ListView_List.parent = rect_ListView;
        rect_Row.parent = rect_ListView_List;
        rect_Row_Pic.parent = rect_Row;
        rect_Row_Name.parent = rect_Row;
        rect_Row_Expand.parent = rect_Row;
        rect_Row_Quit.parent = rect_Row;
        rect_Row_Status.parent = rect_Row;
        rect_Row_Underline.parent = rect_Row;
        rect_Row_Description.parent = rect_Row;
        dividerTitleARRect.parent = rect_Row;

        // The window lays out in the list view rectangle and the scroll viewer in the inner list
        // rectangle, which RenderMissionsBegin also opens as its GUI group.
        scrollViewWindow.window.layoutRect = rect_ListView;
        scrollViewWindow.scrollViewer.layoutRect = rect_ListView_List;

    }

    /// <summary>
    /// Needs MenuManager.Instance and its skin. middleCenterText and nameStyle are new copies, so
    /// setting nameStyle's alignment leaves the skin's style unchanged. scrollViewDividerStyle is
    /// the skin's own style.
    /// </summary>
    void InitStyles()
    {
        middleCenterText = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("PrimaryTextSmall"));
        nameStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextSmall"));
        nameStyle.alignment = TextAnchor.UpperLeft;
        scrollViewDividerStyle = MenuManager.Instance.menuSkin.FindStyle("ScrollViewItem");
    }

    /// <summary>
    /// Rebuilds the lists when OnDisable has cleared them or when refresh has been set; refresh is
    /// cleared before the rebuild. The search text is copied last so the next GUI pass filters with
    /// it.
    /// </summary>
    void Update()
    {
        if (!initialized)
        {
            ClearMissions();
            GenerateMissionLists();
        }
        if (refresh)
        {
            refresh = false;
            ClearMissions();
            GenerateMissionLists();
        }
        searchString = search.SearchString;
    }

    /// <summary>
    /// Skips a null array and null entries, so unassigned cycler slots are harmless.
    /// </summary>
    public void EnableCyclers(bool enableThem)
    {
        if (adCyclers != null)
        {
            foreach (AdCycler cycler in adCyclers)
            {
                if (cycler != null)
                {
                    cycler.EnableCycling = enableThem;
                }
            }
        }
    }
    
    /// <summary>
    /// Sends the back-press analytic, then hands navigation to MenuManager.
    /// </summary>
    public void GoBack()
    {
        ValtelorAPI.SendAnalytic("Mission_Menu_Back_Pressed");
        MenuManager.Instance.onBack();
    }

    #region Mission Management

    /// <summary>
    /// Starts the mission update and shows a loading dialog. HandleMissionUpdateStatus hides the
    /// dialog when the status message arrives, and OnDisable hides it if the view closes first.
    /// </summary>
    void GetMissions()
    {
        MissionService.Instance.GetMissionUpdates();
        DialogManager.Instance.ShowLoading(true, true, true, LocalizationManager.Instance["API.Load.GetUpdates"]);
    }

    /// <summary>
    /// Handles a finished update request. A valid AppResponse stores the update timestamp and is
    /// parsed into the app data, an invalid one shows the server's message, and a missing one shows
    /// the generic server error.
    /// </summary>
    private void MissionUpdateSuccess(APIRequest obj)
    {
        AppResponse response = obj.GetResponse<AppResponse>();
        if (response != null)
        {
            if (response.valid)
            {
                MenuManager.Instance.StoreMissionUpdateTimestamp();
                AppDataHelper helper = new AppDataHelper();
                // Parses with the request's account ID, then clears the helper. Setting refresh
                // makes the next Update rebuild the lists from the profile.
                helper.ParseAppResponse(obj.AccountID.ToString(), response);
                helper.Clear();
                refresh = true;
            }
            else
            {
                DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], response.message);
            }
        }
        else
        {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
        }
    }
    
    /// <summary>
    /// Empties all four lists; it must come before GenerateMissionLists, which only appends.
    /// </summary>
    void ClearMissions()
    {
        activeMissions.Clear();
        pendingMissions.Clear();
        completedMissions.Clear();
        availableMissions.Clear();
    }

    /// <summary>
    /// Walks the current profile's missions and skips those with missionId 0 and those the ad
    /// manager reports as adverts. It puts the rest in a list by InviteStatus; statuses not named
    /// in the switch, such as QUIT, are dropped.
    /// </summary>
    void GenerateMissionLists()
    {
        foreach (DefaultMission mission in MenuManager.Instance.profiles.currentProfile.missions)
        {
            if (mission.missionId == 0)
            {
                continue;
            }
            if (ValtelorAdManager.Instance.MissionIsAdvert(mission))
            {
                continue;
            }
            
            switch (mission.InviteStatus)
            {
                // Active, updated and accepted missions share the active section; each row's
                // status icon still shows its own status.
                case MissionInviteStatus.ACTIVE:
                case MissionInviteStatus.UPDATED:
                case MissionInviteStatus.ACCEPTED:
                    activeMissions.Add(mission);
                    break;
                case MissionInviteStatus.PENDING:
                    pendingMissions.Add(mission);
                    break;
                case MissionInviteStatus.COMPLETED:
                    completedMissions.Add(mission);
                    break;
                case MissionInviteStatus.AVAILABLE:
                    availableMissions.Add(mission);
                    break;
            }
        }

        // Sorts by the numeric value of InviteStatus, so the active section groups missions by
        // status in enum order. List.Sort is unstable, so missions with equal status may swap
        // places between rebuilds.
        activeMissions.Sort(delegate(DefaultMission x, DefaultMission y) {
            int result = (int)x.InviteStatus - (int)y.InviteStatus;
            if (result == 0)
            {
                return 0;
            }
            return result;
        });
        
        // Marks the lists as built so Update and OnEnable don't rebuild them again until OnDisable
        // or refresh asks.
        initialized = true;
    }
    
    /// <summary>
    /// Runs at the start of every scroll viewer GUI pass. Refilling the cached rectangles here puts
    /// drawing back at the first row, because the render methods move them down as they go.
    /// </summary>
    public void RenderMissionsBegin()
    {
        rowRect = rect_Row.GetRectAR();
        picRect = rect_Row_Pic.GetRectAR();
        underlineRect = rect_Row_Underline.GetRectAR();
        expandRect = rect_Row_Expand.GetRectAR();
        quitRect = rect_Row_Quit.GetRectAR();
        statusRect = rect_Row_Status.GetRectAR();
        titleRect = rect_Row_Name.GetRectAR();
        descriptionRect = rect_Row_Description.GetRectAR();
        dividerTitleRect = dividerTitleARRect.GetRectAR();

        GUI.BeginGroup(rect_ListView_List.GetRectAR());

        // Counts rows the same way the render methods draw them: one header per shown section,
        // plus, when expanded, each mission that passes the search filter, plus one row per cycler
        // with a current ad in the active section. Example: 3 matching active missions and 1 ad,
        // pending collapsed with 2, available hidden, completed expanded but empty gives 5 + 1 + 1
        // = 7 rows.
        int numOfLines = 0;
        if (activeMissions != null)
        {
            if (expandedActive)
            {
                numOfLines += getLineCountForSection(activeMissions);
                foreach (AdCycler adCycler in adCyclers)
                {
                    if (adCycler != null && adCycler.CurrentAd != null)
                    {
                        numOfLines++;
                    }
                }
            }
            numOfLines++;
        }
        if (pendingMissions != null)
        {
            if (expandedPending)
            {
                numOfLines += getLineCountForSection(pendingMissions);
            }
            numOfLines++;
        }
        if (showAvailable && availableMissions != null)
        {
            if (expandedAvailable)
            {
                numOfLines += getLineCountForSection(availableMissions);
            }
            numOfLines++;
        }
        if (completedMissions != null)
        {
            if (expandedCompleted)
            {
                numOfLines += getLineCountForSection(completedMissions);
            }
            numOfLines++;
        }

        // The scroll content is one row wide and numOfLines rows tall; 7 rows of height 80 make it
        // 560 high.
        scrollViewWindow.scrollViewer.viewer.scrollViewARRect.rect = new Rect(0, 0, rowRect.width, numOfLines * rowRect.height);  
    }

    /// <summary>
    /// Sections are drawn top to bottom in this order, each moving the row rectangles down past its
    /// own rows.
    /// </summary>
    public void RenderMissions()
    {
        RenderActiveMissions();
        RenderAvailableMissions();
        RenderPendingMissions();
        RenderCompletedMissions();
    }

    /// <summary>
    /// Closes the group opened in RenderMissionsBegin; the two must stay paired on every pass.
    /// </summary>
    public void RenderMissionsEnd()
    {
        GUI.EndGroup();
    }

    /// <summary>
    /// Draws the active header row. When the section is expanded it then draws ad 0, the active
    /// missions and ad 1.
    /// </summary>
    private void RenderActiveMissions()
    {
        // The header button uses the empty style, so it is an invisible click area over the row. A
        // click only toggles the section while the scroll viewer's selected flag is true.
        if (GUI.Button(rowRect, empty, emptyStyle) && scrollViewWindow.scrollViewer.viewer.selected)
        {
            expandedActive = !expandedActive;
        }
        if (activeMissions != null)
        {
            // The header count is the full list size, not the number of rows left after the search
            // filter.
            GUI.Label(dividerTitleRect, LocalizationManager.Instance["Menu.Mission.Active.Formatted", activeMissions.Count], middleCenterText);
        }
        else
        {
            GUI.Label(dividerTitleRect, LocalizationManager.Instance["Menu.Mission.Active.Formatted", 0], middleCenterText);
        }
        GUI.DrawTexture(underlineRect, underline);
        if (expandedActive)
        {
            GUI.DrawTexture(expandRect, arrowDownForDivider);
        }
        else
        {
            GUI.DrawTexture(expandRect, arrowUpForDivider);
        }
        // Moves to the row below the header before any ad or mission is drawn.
        stepDownByRowHeight();
        if (expandedActive)
        {
            RenderAd(0);
            if (activeMissions != null && activeMissions.Count > 0)
            {
                DrawMissions(activeMissions);
            }
            RenderAd(1);
        }
    }

    /// <summary>
    /// Draws the pending header and, when it is expanded, the pending missions. Clicking a pending
    /// mission's status icon accepts it.
    /// </summary>
    private void RenderPendingMissions()
    {
        if (GUI.Button(rowRect, empty, emptyStyle) && scrollViewWindow.scrollViewer.viewer.selected)
        {
            expandedPending = !expandedPending;
        }
        if (pendingMissions != null)
        {
            GUI.Label(dividerTitleRect, LocalizationManager.Instance["Menu.Mission.Pending.Formatted", pendingMissions.Count], middleCenterText);
        }
        else
        {
            GUI.Label(dividerTitleRect, LocalizationManager.Instance["Menu.Mission.Pending.Formatted", 0], middleCenterText);
        }
        GUI.DrawTexture(underlineRect, underline);
        if (expandedPending)
        {
            GUI.DrawTexture(expandRect, arrowDownForDivider);
        }
        else
        {
            GUI.DrawTexture(expandRect, arrowUpForDivider);
        }
        stepDownByRowHeight();
        if (expandedPending)
        {
            if (pendingMissions != null && pendingMissions.Count > 0)
            {
                DrawMissions(pendingMissions);
            }
        }
    }

    /// <summary>
    /// Returns before drawing anything when showAvailable is false, which matches
    /// RenderMissionsBegin leaving this section out of the count.
    /// </summary>
    private void RenderAvailableMissions()
    {
        if (!showAvailable)
        {
            return;
        }
        if (GUI.Button(rowRect, empty, emptyStyle) && scrollViewWindow.scrollViewer.viewer.selected)
        {
            expandedAvailable = !expandedAvailable;
        }
        if (availableMissions != null)
        {
            GUI.Label(dividerTitleRect, LocalizationManager.Instance["Menu.Mission.Available.Formatted", availableMissions.Count], middleCenterText);
        }
        else
        {
            GUI.Label(dividerTitleRect, LocalizationManager.Instance["Menu.Mission.Available.Formatted", 0], middleCenterText);
        }
        GUI.DrawTexture(underlineRect, underline);
        if (expandedAvailable)
        {
            GUI.DrawTexture(expandRect, arrowDownForDivider);
        }
        else
        {
            GUI.DrawTexture(expandRect, arrowUpForDivider);
        }
        stepDownByRowHeight();
        if (expandedAvailable)
        {
            if (availableMissions != null && availableMissions.Count > 0)
            {
                DrawMissions(availableMissions);
            }
        }
    }
    
    /// <summary>
    /// Draws the completed header and, when it is expanded, the completed missions; these rows show
    /// the empty status texture.
    /// </summary>
    private void RenderCompletedMissions()
    {
        if (GUI.Button(rowRect, empty, emptyStyle) && scrollViewWindow.scrollViewer.viewer.selected)
        {
            expandedCompleted = !expandedCompleted;
        }
        if (completedMissions != null)
        {
            GUI.Label(dividerTitleRect, LocalizationManager.Instance["Menu.Mission.Completed.Formatted", completedMissions.Count], middleCenterText);
        }
        else
        {
            GUI.Label(dividerTitleRect, LocalizationManager.Instance["Menu.Mission.Completed.Formatted", 0], middleCenterText);
        }
        GUI.DrawTexture(underlineRect, underline);
        if (expandedCompleted)
        {
            GUI.DrawTexture(expandRect, arrowDownForDivider);
        }
        else
        {
            GUI.DrawTexture(expandRect, arrowUpForDivider);
        }
        stepDownByRowHeight();
        if (expandedCompleted)
        {
            if (completedMissions != null && completedMissions.Count > 0)
            {
                DrawMissions(completedMissions);
            }
        }
    }

    /// <summary>
    /// Draws the cycler at the given index in one full row with an underline. A missing index, a
    /// null cycler or a cycler with no current ad takes no row at all, which keeps the drawn rows
    /// in step with the count in RenderMissionsBegin.
    /// </summary>
    private void RenderAd(int adNumberSpot)
    {
        if (adCyclers != null && adCyclers.Length > adNumberSpot)
        {
            AdCycler cycler = adCyclers[adNumberSpot];
            if (cycler != null && cycler.CurrentAd != null)
            {
                cycler.Render(rowRect);
                GUI.DrawTexture(underlineRect, underline);
                stepDownByRowHeight();
            }
        }
    }

    /// <summary>
    /// Draws each mission in turn; each call moves the rectangles down only if it actually draws a
    /// row.
    /// </summary>
    void DrawMissions(List<DefaultMission> missions)
    {
        if (missions == null)
        {
            return;
        }

        foreach (DefaultMission mission in missions)
        {
            DrawMission(mission);
        }
    }
    
    /// <summary>
    /// Draws one mission row (picture, title, description, quit button and status button), then
    /// moves down one row. Missions with no title, or whose title doesn't contain the search text,
    /// are skipped without taking a row; this is the same filter getLineCountForSection counts
    /// with.
    /// </summary>
    void DrawMission(DefaultMission mission)
    {
        if (mission == null)
        {
            return;
        }

        string title = mission.title;
        if (String.IsNullOrEmpty(title))
        {
            return;
        }
        if (!Contains(title, searchString, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        // The picture is looked up in the "MissionImages" cache by the icon's URL. It is drawn
        // only when both the asset and its image are present.
        ImageAsset asset = MenuManager.Instance.caches.GetAsset("MissionImages", mission.icon.fullURL);

        // COMPLETED, AVAILABLE and any other status get the empty texture.
        status = null;
        switch (mission.InviteStatus)
        {
            case MissionInviteStatus.ACTIVE:
                status = activeMission;
                break;
            case MissionInviteStatus.UPDATED:
                status = updatedMission;
                break;
            case MissionInviteStatus.ACCEPTED:
                status = acceptedMission;
                break;
            case MissionInviteStatus.PENDING:
                status = pendingMission;
                break;
            default:
                status = empty;
                break;
        }

        // In Unity's immediate-mode GUI, the row-wide button drawn first would take a click meant
        // for the quit or status button on top of it. The row button is therefore skipped while
        // the mouse is over either of them.
        bool quitInside = quitRect.Contains(Event.current.mousePosition);
        bool statusInside = statusRect.Contains(Event.current.mousePosition);

        // A click elsewhere on the row opens the mission preview, again only while the scroll
        // viewer's selected flag is true.
        if (!quitInside && !statusInside && GUI.Button(rowRect, String.Empty, scrollViewDividerStyle) && scrollViewWindow.scrollViewer.viewer.selected)
        {
            MissionPreview(mission);
        }

        if (asset != null)
        {
            Texture2D image = asset.GetImage();
            if (image != null)
            {
                GUI.DrawTexture(picRect, image, ScaleMode.ScaleToFit);
            }
        }
        GUI.Label(titleRect, title, nameStyle);
        GUI.Label(descriptionRect, mission.description, nameStyle);
        // Invisible button under the quit texture drawn next; a click asks the server to quit this
        // mission.
        if (GUI.Button(quitRect, String.Empty, GUIStyle.none))
        {
            ValtelorAPI.SendAnalytic("Mission_Quit_Pressed");
            MissionQuit(mission);
        }
        GUI.DrawTexture(quitRect, quit);

        // The status button opens the preview for completed, active, accepted and updated missions
        // and accepts pending ones; see MissionStatusCheck.
        if (GUI.Button(statusRect, String.Empty, GUIStyle.none))
        {
            MissionStatusCheck(mission);
        }
        GUI.DrawTexture(statusRect, status);

        GUI.DrawTexture(underlineRect, underline);
        stepDownByRowHeight();
    }
    
    /// <summary>
    /// Sends a detail analytic for the mission's status; AVAILABLE and other statuses send none. It
    /// then stores the mission ID on MenuManager and navigates to the preview menu.
    /// </summary>
    void MissionPreview(DefaultMission mission)
    {
        switch (mission.InviteStatus)
        {
            case MissionInviteStatus.ACCEPTED:
                ValtelorAPI.SendAnalytic("Mission_Menu_Accepted_Mission_Detail_Pressed");
                break;
            case MissionInviteStatus.ACTIVE:
                ValtelorAPI.SendAnalytic("Mission_Menu_Active_Mission_Detail_Pressed");
                break;
            case MissionInviteStatus.PENDING:
                ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Detail_Pressed");
                break;
            case MissionInviteStatus.UPDATED:
                ValtelorAPI.SendAnalytic("Mission_Menu_Updated_Mission_Detail_Pressed");
                break;
            case MissionInviteStatus.COMPLETED:
                ValtelorAPI.SendAnalytic("Mission_Menu_Completed_Mission_Detail_Pressed");
                break;
        }
        MenuManager.Instance.MissionId = mission.missionId;
        MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MissionPreviewMenu);
    }

    /// <summary>
    /// Sends a request that sets the mission's status to QUIT. The completion handler reads an
    /// AppResponse or, failing that, a ValtelorResponse. On success it removes the mission from the
    /// profile, sends success analytics and sets refresh. On failure it sends a failed analytic and
    /// shows the server's message or a generic server error.
    /// </summary>
    void MissionQuit(DefaultMission mission)
    {
        switch (mission.InviteStatus)
        {
            case MissionInviteStatus.ACCEPTED:
                ValtelorAPI.SendAnalytic("Mission_Menu_Accepted_Mission_Declined");
                break;
            case MissionInviteStatus.ACTIVE:
                ValtelorAPI.SendAnalytic("Mission_Menu_Active_Mission_Declined");
                break;
            case MissionInviteStatus.PENDING:
                ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Declined");
                break;
            case MissionInviteStatus.UPDATED:
                ValtelorAPI.SendAnalytic("Mission_Menu_Updated_Mission_Declined");
                break;
            case MissionInviteStatus.COMPLETED:
                ValtelorAPI.SendAnalytic("Mission_Menu_Completed_Mission_Declined");
                break;
        }
        MissionStatusRequest request = new MissionStatusRequest();
        request.Status = MissionInviteStatus.QUIT;
        request.MissionId = mission.missionId;
        // The mission travels with the request as internal data, so the completion handler can get
        // it back with GetInternalData.
        request.InternalData = mission;
        request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.Mission.Quit", mission.title]);
        // The loading dialog is shown when the request begins and hidden when it ends, whatever
        // the outcome.
        request.OnRequestBegin += DialogManager.Instance.ShowLoading;
        request.OnRequestEnd += DialogManager.Instance.HideLoading;
        // The analytics in this handler switch on the status of the captured mission parameter,
        // while the removal uses the mission read back from the request.
        request.OnRequestCompletion += delegate(APIRequest obj) {
            DefaultMission _mission = obj.GetInternalData<DefaultMission>();
            MissionStatusRequest updateRequest = (obj as MissionStatusRequest);
            // When the request returns an AppResponse, it is parsed into the app data first. If
            // none came back, the plain ValtelorResponse is tried.
            if (updateRequest.ReturnAppResponse)
            {
                AppResponse response = obj.GetResponse<AppResponse>();
                if (response != null)
                {
                    if (response.valid)
                    {
                        AppDataHelper appHelper = new AppDataHelper();
                        // Unlike MissionUpdateSuccess, this parse passes no account ID.
                        appHelper.ParseAppResponse(response);
                        appHelper.Clear();
                        
                        // Removing the mission from the profile is what drops it from the lists
                        // once refresh triggers the rebuild in Update.
                        MenuManager.Instance.profiles.currentProfile.missions.Remove(_mission);
                        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Mission_Quit, obj.GetInternalData<DefaultMission>().missionId);

                        switch (mission.InviteStatus)
                        {
                            case MissionInviteStatus.ACCEPTED:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Accepted_Mission_Declined_Success");
                                break;
                            case MissionInviteStatus.ACTIVE:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Active_Mission_Declined_Success");
                                break;
                            case MissionInviteStatus.PENDING:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Declined_Success");
                                break;
                            case MissionInviteStatus.UPDATED:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Updated_Mission_Declined_Success");
                                break;
                            case MissionInviteStatus.COMPLETED:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Completed_Mission_Declined_Success");
                                break;
                        }
                        
                        refresh = true;
                    }
                    else
                    {
                        // An invalid response shows its message only if there is one; with an
                        // empty message only the failed analytic is sent.
                        if (response.message != null && response.message.Length > 0)
                        {
                            DialogManager.Instance.ShowAlert(response.message);
                        }

                        switch (mission.InviteStatus)
                        {
                            case MissionInviteStatus.ACCEPTED:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Accepted_Mission_Declined_Failed");
                                break;
                            case MissionInviteStatus.ACTIVE:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Active_Mission_Declined_Failed");
                                break;
                            case MissionInviteStatus.PENDING:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Declined_Failed");
                                break;
                            case MissionInviteStatus.UPDATED:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Updated_Mission_Declined_Failed");
                                break;
                            case MissionInviteStatus.COMPLETED:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Completed_Mission_Declined_Failed");
                                break;
                        }
                    }
                }
                else
                {
                    // No AppResponse: falls back to the plain response, with the same success and
                    // failure handling but no app data parse.
                    ValtelorResponse _response = obj.GetResponse<ValtelorResponse>();
                    if (_response != null)
                    {
                        if (_response.valid)
                        {
                            MenuManager.Instance.profiles.currentProfile.missions.Remove(_mission);
                            
                            switch (mission.InviteStatus)
                            {
                                case MissionInviteStatus.ACCEPTED:
                                    ValtelorAPI.SendAnalytic("Mission_Menu_Accepted_Mission_Declined_Success");
                                    break;
                                case MissionInviteStatus.ACTIVE:
                                    ValtelorAPI.SendAnalytic("Mission_Menu_Active_Mission_Declined_Success");
                                    break;
                                case MissionInviteStatus.PENDING:
                                    ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Declined_Success");
                                    break;
                                case MissionInviteStatus.UPDATED:
                                    ValtelorAPI.SendAnalytic("Mission_Menu_Updated_Mission_Declined_Success");
                                    break;
                                case MissionInviteStatus.COMPLETED:
                                    ValtelorAPI.SendAnalytic("Mission_Menu_Completed_Mission_Declined_Success");
                                    break;
                            }
                            
                            ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Mission_Quit, obj.GetInternalData<DefaultMission>().missionId);
                            refresh = true;
                        }
                        else
                        {
                            if (_response.message != null && _response.message.Length > 0)
                            {
                                DialogManager.Instance.ShowAlert(_response.message);
                            }

                            switch (mission.InviteStatus)
                            {
                                case MissionInviteStatus.ACCEPTED:
                                    ValtelorAPI.SendAnalytic("Mission_Menu_Accepted_Mission_Declined_Failed");
                                    break;
                                case MissionInviteStatus.ACTIVE:
                                    ValtelorAPI.SendAnalytic("Mission_Menu_Active_Mission_Declined_Failed");
                                    break;
                                case MissionInviteStatus.PENDING:
                                    ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Declined_Failed");
                                    break;
                                case MissionInviteStatus.UPDATED:
                                    ValtelorAPI.SendAnalytic("Mission_Menu_Updated_Mission_Declined_Failed");
                                    break;
                                case MissionInviteStatus.COMPLETED:
                                    ValtelorAPI.SendAnalytic("Mission_Menu_Completed_Mission_Declined_Failed");
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Neither kind of response came back, so a failed analytic is sent and a
                        // generic server error alert is shown.
                        switch (mission.InviteStatus)
                        {
                            case MissionInviteStatus.ACCEPTED:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Accepted_Mission_Declined_Failed");
                                break;
                            case MissionInviteStatus.ACTIVE:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Active_Mission_Declined_Failed");
                                break;
                            case MissionInviteStatus.PENDING:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Declined_Failed");
                                break;
                            case MissionInviteStatus.UPDATED:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Updated_Mission_Declined_Failed");
                                break;
                            case MissionInviteStatus.COMPLETED:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Completed_Mission_Declined_Failed");
                                break;
                        }

                        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
                    }
                }
            }
            else
            {
                // When the request doesn't return an AppResponse, only the plain response is read;
                // the outcomes are the same as above.
                ValtelorResponse _response = obj.GetResponse<ValtelorResponse>();
                if (_response != null)
                {
                    if (_response.valid)
                    {
                        MenuManager.Instance.profiles.currentProfile.missions.Remove(_mission);

                        switch (mission.InviteStatus)
                        {
                            case MissionInviteStatus.ACCEPTED:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Accepted_Mission_Declined_Success");
                                break;
                            case MissionInviteStatus.ACTIVE:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Active_Mission_Declined_Success");
                                break;
                            case MissionInviteStatus.PENDING:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Declined_Success");
                                break;
                            case MissionInviteStatus.UPDATED:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Updated_Mission_Declined_Success");
                                break;
                            case MissionInviteStatus.COMPLETED:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Completed_Mission_Declined_Success");
                                break;
                        }
                        
                        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Mission_Quit, obj.GetInternalData<DefaultMission>().missionId);
                        refresh = true;
                    }
                    else
                    {
                        switch (mission.InviteStatus)
                        {
                            case MissionInviteStatus.ACCEPTED:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Accepted_Mission_Declined_Failed");
                                break;
                            case MissionInviteStatus.ACTIVE:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Active_Mission_Declined_Failed");
                                break;
                            case MissionInviteStatus.PENDING:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Declined_Failed");
                                break;
                            case MissionInviteStatus.UPDATED:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Updated_Mission_Declined_Failed");
                                break;
                            case MissionInviteStatus.COMPLETED:
                                ValtelorAPI.SendAnalytic("Mission_Menu_Completed_Mission_Declined_Failed");
                                break;
                        }

                        if (_response.message != null && _response.message.Length > 0)
                        {
                            DialogManager.Instance.ShowAlert(_response.message);
                        }
                    }
                }
                else
                {
                    switch (mission.InviteStatus)
                    {
                        case MissionInviteStatus.ACCEPTED:
                            ValtelorAPI.SendAnalytic("Mission_Menu_Accepted_Mission_Declined_Failed");
                            break;
                        case MissionInviteStatus.ACTIVE:
                            ValtelorAPI.SendAnalytic("Mission_Menu_Active_Mission_Declined_Failed");
                            break;
                        case MissionInviteStatus.PENDING:
                            ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Declined_Failed");
                            break;
                        case MissionInviteStatus.UPDATED:
                            ValtelorAPI.SendAnalytic("Mission_Menu_Updated_Mission_Declined_Failed");
                            break;
                        case MissionInviteStatus.COMPLETED:
                            ValtelorAPI.SendAnalytic("Mission_Menu_Completed_Mission_Declined_Failed");
                            break;
                    }
                    DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
                }
            }
        };

        APIHandler.Instance.MakeAPIRequest(request);
    }

    /// <summary>
    /// Sends a request that sets the mission's status to ACCEPTED. Responses are handled as in
    /// MissionQuit, except that the mission stays in the profile; on success only refresh is set,
    /// and the lists are rebuilt from the profile.
    /// </summary>
    void MissionAccept(DefaultMission mission)
    {
        ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Accepted");

        MissionStatusRequest request = new MissionStatusRequest();
        request.Status = MissionInviteStatus.ACCEPTED;
        request.MissionId = mission.missionId;
        request.InternalData = mission;
        request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.Mission.Accept"]);
        request.OnRequestBegin += DialogManager.Instance.ShowLoading;
        request.OnRequestEnd += DialogManager.Instance.HideLoading;
        request.OnRequestCompletion += delegate(APIRequest obj) {
            DefaultMission _mission = obj.GetInternalData<DefaultMission>();
            MissionStatusRequest updateRequest = (obj as MissionStatusRequest);
            if (updateRequest.ReturnAppResponse)
            {
                AppResponse response = obj.GetResponse<AppResponse>();
                if (response != null)
                {
                    if (response.valid)
                    {
                        // A valid AppResponse is parsed into the app data before refresh is set,
                        // so the rebuild reads the parsed data.
                        AppDataHelper appHelper = new AppDataHelper();
                        appHelper.ParseAppResponse(response);
                        appHelper.Clear();
                        
                        refresh = true;

                        ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Accepted_Success");
                        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Mission_Accepted, obj.GetInternalData<DefaultMission>().missionId);
                    }
                    else
                    {
                        ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Accepted_Failed");

                        if (response.message != null && response.message.Length > 0)
                        {
                            DialogManager.Instance.ShowAlert(response.message);
                        }
                    }
                }
                else
                {
                    // No AppResponse: falls back to the plain response, with the same success and
                    // failure handling but no app data parse.
                    ValtelorResponse _response = obj.GetResponse<ValtelorResponse>();
                    
                    if (_response != null)
                    {
                        if (_response.valid)
                        {
                            refresh = true;

                            ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Accepted_Success");
                            ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Mission_Accepted, obj.GetInternalData<DefaultMission>().missionId);
                        }
                        else
                        {
                            ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Accepted_Failed");

                            if (_response.message != null && _response.message.Length > 0)
                            {
                                DialogManager.Instance.ShowAlert(_response.message);
                            }
                        }
                    }
                    else
                    {
                        ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Accepted_Failed");

                        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
                    }
                }
            }
            else
            {
                // When the request doesn't return an AppResponse, only the plain response is read;
                // the outcomes are the same as above.
                ValtelorResponse _response = obj.GetResponse<ValtelorResponse>();
                
                if (_response != null)
                {
                    if (_response.valid)
                    {
                        refresh = true;

                        ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Accepted_Success");
                        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Mission_Accepted, obj.GetInternalData<DefaultMission>().missionId);
                    }
                    else
                    {
                        ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Accepted_Failed");

                        if (_response.message != null && _response.message.Length > 0)
                        {
                            DialogManager.Instance.ShowAlert(_response.message);
                        }
                    }
                }
                else
                {
                    ValtelorAPI.SendAnalytic("Mission_Menu_Pending_Mission_Accepted_Failed");

                    DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
                }
            }
        
        };

        APIHandler.Instance.MakeAPIRequest(request);
    }
    
    /// <summary>
    /// Handles a click on a mission's status icon. Pending missions are accepted; completed,
    /// active, accepted and updated ones open the preview; any other status does nothing.
    /// </summary>
    void MissionStatusCheck(DefaultMission mission)
    {
        switch (mission.InviteStatus)
        {
            case MissionInviteStatus.COMPLETED:
            case MissionInviteStatus.ACTIVE:
            case MissionInviteStatus.ACCEPTED:
            case MissionInviteStatus.UPDATED:
                MissionPreview(mission);
                break;

            case MissionInviteStatus.PENDING:
                MissionAccept(mission);
                break;
        }
    }
    #endregion
    
    #region utilities

    /// <summary>
    /// Counts the missions DrawMission will actually draw, using the same title and search checks,
    /// so RenderMissionsBegin sizes the scroll content to the drawn rows. With titles "Alpha",
    /// "Beta" and "" and the search "a", it returns 2.
    /// </summary>
    int getLineCountForSection(List<DefaultMission> missions)
    {
        int count = missions.Count;
        int numOfLines = 0;
        for (int i = 0; i < count; i++)
        {
            DefaultMission mission = missions[i];
            string title = mission.title;
            if (String.IsNullOrEmpty(title))
            {
                continue;
            }
            if (!Contains(title, searchString, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            numOfLines++;
        }
        return numOfLines;
    }

    /// <summary>
    /// Case-insensitive substring test through IndexOf. An empty value is found at index 0, so an
    /// empty search matches every title.
    /// </summary>
    bool Contains(string str, string value, StringComparison comparisonType)
    {
        return str.IndexOf(value, comparisonType) >= 0;
    }

    /// <summary>
    /// Moves every cached rectangle down by one row height, keeping each part's offset within the
    /// row. With a row height of 80, a row at y 0 with its picture at y 10 moves to 80 and 90. The
    /// step doesn't change rowRect's height, so every shift is equal.
    /// </summary>
    void stepDownByRowHeight()
    {
        rowRect.y += rowRect.height;
        picRect.y += rowRect.height;
        underlineRect.y += rowRect.height;
        expandRect.y += rowRect.height;
        quitRect.y += rowRect.height;
        statusRect.y += rowRect.height;
        titleRect.y += rowRect.height;
        descriptionRect.y += rowRect.height;
        dividerTitleRect.y += rowRect.height;
    }
    
    #endregion

	#region Message Handlers

	/// <summary>
	/// Reacts to the status message for mission updates by reading its "Status" and "Info"
	/// parameters. Each handled status hides the loading dialog shown by GetMissions. COMPLETE also
	/// sets refresh, INVALID shows Info as the alert text, ERROR shows the generic server error,
	/// and FAILED only hides the dialog. Other statuses are ignored.
	/// </summary>
	void HandleMissionUpdateStatus(MessageParams message) {
		AssetStatus status = message.GetParameter<AssetStatus> ("Status");
		string info = message.GetParameter<string> ("Info");

		switch(status) {
		    case AssetStatus.COMPLETE:
				HandleCompleteStatus();
			    break;
				
			case AssetStatus.INVALID:
				HandleInvalidStatus(info);
				break;
				
			case AssetStatus.ERROR:
				HandleErrorStatus(info);
				break;
				
			case AssetStatus.FAILED:
				HandleFailedStatus();
				break;	
		}
	}
	
	/// <summary>
	/// Hides the loading dialog and marks the lists for a rebuild on the next Update.
	/// </summary>
	void HandleCompleteStatus() {
		DialogManager.Instance.HideDialog<LoadingDialog> ();
		refresh = true;
	}
	
	/// <summary>
	/// Shows the server's info text under the server error title, then hides the loading dialog.
	/// </summary>
	void HandleInvalidStatus(string message) {		
		DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], message);
		DialogManager.Instance.HideDialog<LoadingDialog> ();
	}
	
	/// <summary>
	/// The alert uses the generic localized text rather than the message passed in.
	/// </summary>
	void HandleErrorStatus(string message) {
		DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerError.Title"], LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
		DialogManager.Instance.HideDialog<LoadingDialog> ();
	}
	
	/// <summary>
	/// Only hides the loading dialog; no alert is shown and the lists are not rebuilt.
	/// </summary>
	void HandleFailedStatus() {
		DialogManager.Instance.HideDialog<LoadingDialog> ();
	}

	#endregion
}
