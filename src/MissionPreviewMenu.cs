using System.Collections.Generic;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;

/// <summary>
/// Mission Preview Menu
/// 
/// This menu in called from the Home Menu and handles navigation and display
/// functionality for the MissionPreview Menu
/// 
/// This class is also implements a Monobehavior and has been added to the
/// MissionPreviewMenu prefab and aslo resides in each prefab resource that
/// defines the GUI for this menus layout and display
/// </summary>

public class MissionPreviewMenu : MonoBehaviour
{
    /**************************************************
     ****Tab Layout Variables
     **************************************************/
    public Color likeTextColor = new Color(0, 0.44f, 0);
    public Color dislikeTextColor = Color.red;

    private TabbedScrollViewWindowLayout tabLayout;             // Tab Layout Identifier
    private OwnerPreviewLayout ownerLayout;                     // Info on Who created this mission
    private int state = 0;                                      // Identifier of the currently selected Tab

    private List<MissionLevelDescriptor> levelList = new List<MissionLevelDescriptor>();

    /**************************************************
     ****Style Variables
     **************************************************/
    private GUIStyle imageStyle;                                // Style for the Icon Image
    private GUIStyle descriptionStyle;                          // Style of the text for the mission description
    private GUIStyle listTitleStyle;                            // Style of the text for the mission title in the game list
    private GUIStyle listDescriptionStyle;                      // Style of the text for the mission description in the game list
    private GUIStyle listPlaysStyle;                            // Style of the text for the Play count in the game list
    private GUIStyle listLikesStyle;                            // Style of the text for the Like count in the game list
    private GUIStyle listDislikesStyle;                         // Style of the text for the Dislike count in the gmelist
    private GUIStyle scrollViewDividerStyle;


    /**************************************************
     ****Rect Sizng Variables
     **************************************************/
    public ARRect windowRect;

    public ARRect largeIconRect;                                // Rect that defines the layout of the mission icon in the Description Tab
    public ARRect missionDescriptionRect;                       // Rect that defines the layout of the mission description

    public ARRect rowRectTasks;                                 // Rect that defines the GUI layout of a row in the mission game list
    public ARRect rowPicRectTasks;                              // Rect that defines the GUI layout for the profile image of the game creator
    public ARRect rowTitleRectTasks;                            // Rect that defines the GUI layout for the game name
    public ARRect rowUsernameRectTasks;                         // Rect that defines the GUI layout for the game creator
    public ARRect rowPlaysRectTasks;                            // Rect that defines the GUI layout for the Play count
    public ARRect rowLikesRectTasks;                            // Rect that defines the GUI layout for the Like count
    public ARRect rowDislikesRectTasks;                         // Rect that defines the GUI layout for the Dislike count
    public ARRect rowStatusRectTasks;                           // Rect that defines the GUI layout for the game status (Locked/Unlocked/Completed)
    public ARRect rowUnderlineTasks;                            // Rect that defines the GUI layout of the row divider graphic

    /**************************************************
     ****Texture Variables
     **************************************************/
    public Texture2D uncheckedTex;                              // Texture for unsolved game status
    public Texture2D checkedTex;                                // Texture for solved game status
    public Texture2D lockedTex;                                 // Texture for locked game status
    public Texture2D underline;                                 // Texture for the divider between rows in the game list

    /**************************************************
     ****Rect Instance Variables
     **************************************************/
    private Rect _rowRect;
    private Rect _rowPicRect;
    private Rect _rowTitleRect;
    private Rect _rowUsernameRect;
    private Rect _rowPlaysRect;
    private Rect _rowLikesRect;
    private Rect _rowDislikesRect;
    private Rect _rowStatusRect;
    private Rect _rowUnderline;
    private Rect _defaultRect;

    private bool AnalyticsOK = false;

    /// <summary>
    /// Automatically called on Unity Instantiation
    /// </summary>
    private void Start()
    {
        InitActions();

        GenerateLevelList();

        // Unity calls OnEnable before Start on first activation. At that point AnalyticsOK is
        // still false, so the OnEnable call sends nothing. Start sends the first preview analytic,
        // and every later re-enable sends one from OnEnable.
        AnalyticsOK = true;

        SendAnalytic();
    }

    private void OnEnable()
    {
        // The level list is rebuilt on every enable so it matches whichever mission is active when
        // the menu is shown again.
        GenerateLevelList();

        SendAnalytic();
    }

    /// <summary>
    /// Automatically calls at a rate defined by Unity Internals
    /// </summary>
    private void Update()
    {
        switch (state)
        {
            case 1:
                DescriptionTabPressed();
                break;
            case 2:
                TasksTabPressed();
                break;
            case 3:
                CommentsTabPressed();
                break;
        }

        // Clearing the state after dispatch makes each tab handler run only once per press. Those
        // handlers swap the scroll viewer callbacks and send an analytic, so running them every
        // frame would repeat both.
        state = 0;  // Clear current event after handling

        // The owner picture is fetched from the cache every frame, so it appears once the image
        // becomes available.
        Valtelor.ImageAsset owner = MenuManager.Instance.caches.GetAsset("ProfileImages", MenuManager.Instance.ActiveMission.owner.profileImage);
        ownerLayout.ownerPic.layoutImage = owner.GetImage();
    }

    /// <summary>
    /// Sends an analytic based on the mission the player is previewing
    /// </summary>
    private void SendAnalytic()
    {
        if (AnalyticsOK)
        {
            ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Mission_Previewed, MenuManager.Instance.MissionId);
        }
    }

    /// <summary>
    /// Used to return to the previous menu
    /// </summary>
    private void GoBack()
    {
        ValtelorAPI.SendAnalytic("Mission_Preview_Back_Pressed");
        MenuManager.Instance.onBack();
    }

    /// <summary>
    /// Use to start the currently active mission
    /// </summary>
    private void StartMission()
    {
        ValtelorAPI.SendAnalytic("Mission_Preview_Start_Mission_Pressed");

        DefaultMission mission = MenuManager.Instance.ActiveMission;

        // Create request and prepare to sent it to the server
        MissionStatusRequest request = new MissionStatusRequest();

        request.Status = MissionInviteStatus.ACTIVE;
        request.MissionId = mission.missionId;
        // The mission is carried in the request so the completion callback updates that same
        // mission object, even if the active mission changes while the request is in flight.
        request.InternalData = mission;

        // The loading dialog text is set here, and the begin and end hooks below show and hide it
        // around the request.
        request.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.Mission.Start"]);
        request.OnRequestBegin += DialogManager.Instance.ShowLoading;
        request.OnRequestEnd += DialogManager.Instance.HideLoading;
        // All three response paths handle success the same way: mark the mission ACTIVE, then
        // resume it, returning to the previous menu through BackToMissions.
        request.OnRequestCompletion += (APIRequest obj) =>
        {
            DefaultMission m = obj.GetInternalData<DefaultMission>();

            MissionStatusRequest r = obj as MissionStatusRequest;

            // Handle Result based on return type for MissionStatusRequest
            if (r.ReturnAppResponse)
            {
                Valtelor.Services.Responses.Games.AppResponse appObj = obj.GetResponse<Valtelor.Services.Responses.Games.AppResponse>();
                if (appObj != null)
                {
                    if (appObj.valid)
                    {
                        AppDataHelper appHelper = new AppDataHelper();
                        // The helper is used only to apply the app data from the response and is
                        // then cleared. The mission is resumed after that.
                        appHelper.ParseAppResponse(appObj, null);

                        appHelper.Clear();

                        m.InviteStatus = MissionInviteStatus.ACTIVE;

                        MenuManager.Instance.profiles.currentProfile.ResumeMission(MenuManager.Instance.MissionId, BackToMissions);
                    }
                    else
                    {
                        string message = appObj.message;

                        // A failed response with a null or empty message shows no alert at all.
                        if (message != null && message.Length > 0)
                        {
                            DialogManager.Instance.ShowAlert(message);
                        }
                    }
                }
                else
                {
                    ValtelorResponse resp = obj.GetResponse<ValtelorResponse>();

                    if (resp != null)
                    {
                        if (resp.valid)
                        {
                            m.InviteStatus = MissionInviteStatus.ACTIVE;

                            MenuManager.Instance.profiles.currentProfile.ResumeMission(MenuManager.Instance.MissionId, BackToMissions);
                        }
                        else
                        {
                            string message = resp.message;

                            if (message != null && message.Length > 0)
                            {
                                DialogManager.Instance.ShowAlert(message);
                            }
                        }
                    }
                    else
                    {
                        // The generic server error alert is shown only when no response object
                        // could be read.
                        DialogManager.Instance.ShowAlert(
                            LocalizationManager.Instance["Dialog.Alert.ServerError.Title"],
                            LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
                    }
                }
            }
            else
            {
                ValtelorResponse resp = obj.GetResponse<ValtelorResponse>();

                if (resp != null)
                {
                    if (resp.valid)
                    {
                        m.InviteStatus = MissionInviteStatus.ACTIVE;

                        MenuManager.Instance.profiles.currentProfile.ResumeMission(MenuManager.Instance.MissionId, BackToMissions);
                    }
                    else
                    {
                        string message = resp.message;

                        if (message != null && message.Length > 0)
                        {
                            DialogManager.Instance.ShowAlert(message);
                        }
                    }
                }
                else
                {
                    DialogManager.Instance.ShowAlert(
                        LocalizationManager.Instance["Dialog.Alert.ServerError.Title"],
                        LocalizationManager.Instance["Dialog.Alert.ServerError.Message"]);
                }
            }
        };

        APIHandler.Instance.MakeAPIRequest(request);
    }

    private void BackToMissions()
    {
        MenuManager.Instance.onBack();
    }

    private void HandleMoreButton()
    {
        ValtelorAPI.SendAnalytic("Mission_Preview_More_Pressed");

        // The options dialog offers one button, Share, whose action is GoToMissionShare.
        DialogManager.Instance.ShowMultibuttonDialog(
            LocalizationManager.Instance["Dialog.MultiButton.MissionOptions.Title"],
            true,
            new string[] { LocalizationManager.Instance["Menu.MissionPreview.Button.Share"] },
            new System.Action[] { GoToMissionShare });
    }

    private void GoToMissionShare()
    {
        // Sharing is allowed only when the mission has no rewards. A null reward list counts as
        // none.
        if (MenuManager.Instance.ActiveMission.rewards == null || MenuManager.Instance.ActiveMission.rewards.Count == 0)
        {
            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ShareMissionMenu, true);
        }
        else
        {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ShareMissionError.Message"]);
        }
    }

    /// <summary>
    /// Used to generate the list of the of games in the currently active mission
    /// </summary>
    private void GenerateLevelList()
    {
        // The list is cleared before the null checks, so an unavailable manager or mission leaves
        // it empty rather than showing the previous mission's levels.
        levelList.Clear();

        if (MenuManager.Instance == null)
        {
            return;
        }

        DefaultMission mission = MenuManager.Instance.ActiveMission;

        if (mission != null)
        {
            int mid = mission.missionId;

            // Levels are flattened in mission, game, pack, level order, and that order is the row
            // order in the Tasks tab.
            foreach (DefaultGame game in mission.games)
            {
                int gid = game.gameId;

                foreach (DefaultGamePack pack in game.packs)
                {
                    int pid = pack.packId;

                    foreach (DefaultGameLevel level in pack.Levels)
                    {
                        levelList.Add(new MissionLevelDescriptor(mid, gid, pid, level));
                    }
                }
            }
        }
    }

    /// <summary>
    /// General initialize for all menu controllers
    /// </summary>
    private void InitActions()
    {
        // Setting up the primary tab controller
        tabLayout = GetComponent<TabbedScrollViewWindowLayout>();

        ownerLayout = GetComponent<OwnerPreviewLayout>();

        // Setting up displays styles
        imageStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("Image"));
        // Styles built with new GUIStyle are copies, so changing alignment or colour here leaves
        // the shared skin style untouched.
        imageStyle.alignment = TextAnchor.UpperLeft;

        // This style and the divider style are the skin's own instances, so any change made to
        // them would also affect other menus using the skin.
        descriptionStyle = MenuManager.Instance.menuSkin.FindStyle("Title");

        listTitleStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextXSmall"));
        listTitleStyle.alignment = TextAnchor.UpperLeft;

        listDescriptionStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextXSmall"));
        listDescriptionStyle.alignment = TextAnchor.LowerLeft;

        listPlaysStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextXSmall"));
        listPlaysStyle.alignment = TextAnchor.LowerLeft;

        listLikesStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextXSmall"));
        listLikesStyle.alignment = TextAnchor.LowerRight;
        // The colours are read once, at Start, so editing likeTextColor or dislikeTextColor later
        // does not restyle the labels.
        listLikesStyle.normal.textColor = likeTextColor;

        listDislikesStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextXSmall"));
        listDislikesStyle.alignment = TextAnchor.UpperRight;
        listDislikesStyle.normal.textColor = dislikeTextColor;

        scrollViewDividerStyle = MenuManager.Instance.menuSkin.FindStyle("ScrollViewItem");

        //Setting up the tabs available to the Mission Preview Menu
        if (tabLayout != null)
        {
            // The viewer's starting content rect is kept so the Description tab can restore it
            // after the Tasks tab resizes the content.
            _defaultRect = tabLayout.scrollViewer.viewer.scrollViewARRect.rect;

            TabLayoutItem item = tabLayout.FindLayoutItem<TabLayoutItem>("DescriptionTab");
            item.CurrentState = true;
            item.OnTabPressed = () => { state = 1; };

            item = tabLayout.FindLayoutItem<TabLayoutItem>("TasksTab");
            item.CurrentState = false;
            item.OnTabPressed = () => { state = 2; };

            item = tabLayout.FindLayoutItem<TabLayoutItem>("CommentsTab");
            item.CurrentState = false;
            item.OnTabPressed = () => { state = 3; };

            // Starting in state 1 makes the first Update wire up the Description tab callbacks,
            // matching the tab that is marked as selected.
            state = 1;

            // For the games tab, update the parent rects that don't update automatically
            rowRectTasks.parent = tabLayout.scrollViewer.layoutRect;
            rowPicRectTasks.parent = rowRectTasks;
            rowDislikesRectTasks.parent = rowRectTasks;
            rowLikesRectTasks.parent = rowRectTasks;
            rowPlaysRectTasks.parent = rowRectTasks;
            rowStatusRectTasks.parent = rowRectTasks;
            rowTitleRectTasks.parent = rowRectTasks;
            rowUnderlineTasks.parent = rowRectTasks;
            rowUsernameRectTasks.parent = rowRectTasks;
        }

        if (ownerLayout != null)
        {
            DefaultMission mission = MenuManager.Instance.ActiveMission;

            if (mission != null)
            {
                AccountShortResponse owner = mission.owner;

                ownerLayout.title.layoutTitle =
                    LocalizationManager.Instance["Menu.MissionPreview.Challenge.Display.Formatted", owner.display, MenuManager.Instance.ActiveMission.title];

                ownerLayout.description.layoutTitle = owner.display;
            }
        }
    }

    /// <summary>
    /// Method that calls when the Description Tab is pressed
    /// </summary>
    private void DescriptionTabPressed()
    {
        ValtelorAPI.SendAnalytic("Mission_Preview_Description_Pressed");

        tabLayout.scrollViewer.OnRenderListBegin = onDescriptionBegin;
        tabLayout.scrollViewer.OnRenderList = onDescription;
        tabLayout.scrollViewer.OnRenderListEnd = onDescriptionEnd;
    }

    /// <summary>
    /// Method that calls when the Tasks Tab is pressed
    /// </summary>
    private void TasksTabPressed()
    {
        ValtelorAPI.SendAnalytic("Mission_Preview_Tasks_Pressed");

        tabLayout.scrollViewer.OnRenderListBegin = onTasksBegin;
        tabLayout.scrollViewer.OnRenderList = onTasks;
        tabLayout.scrollViewer.OnRenderListEnd = onTasksEnd;
    }

    /// <summary>
    /// Method that calls when the Comments Tab is pressed
    /// </summary>
    private void CommentsTabPressed()
    {
        ValtelorAPI.SendAnalytic("Mission_Preview_Comments_Pressed");

        tabLayout.scrollViewer.OnRenderListBegin = onCommentsBegin;
        tabLayout.scrollViewer.OnRenderList = onComments;
        tabLayout.scrollViewer.OnRenderListEnd = onCommentsEnd;

        // Opening the Comments tab sends two analytics: the tab press, and a comments-viewed event
        // tagged with the mission id.
        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Mission_Comments_Viewed, MenuManager.Instance.MissionId);
    }

    /// <summary>
    /// Method that calls once to setup a render update cycle when displaying the Description Tab
    /// </summary>
    private void onDescriptionBegin()
    {
        // This puts back the content size saved at init, undoing the height set by onTasksBegin.
        tabLayout.scrollViewer.viewer.scrollViewARRect.rect = _defaultRect;
    }

    /// <summary>
    /// Method that calls once per update in a render cycle when displaying the Description Tab
    /// </summary>
    private void onDescription()
    {
        // Only download if needed, most likely to cache
        Valtelor.ImageAsset icon = MenuManager.Instance.caches.GetAsset("MissionLargeImages", MenuManager.Instance.ActiveMission.image.fullURL);
        // The icon is fetched from the large image cache on every GUI pass, so the same URL is
        // requested repeatedly rather than once.
        GUI.Label(largeIconRect.GetRectAR(), icon.GetImage(), imageStyle);

        GUI.Label(missionDescriptionRect.GetRectAR(), MenuManager.Instance.ActiveMission.description, descriptionStyle);
    }

    /// <summary>
    /// Method that calls once after the render pass for the Description Tab
    /// </summary>
    private void onDescriptionEnd()
    {

    }

    /// <summary>
    /// Method that calls once to setup a render update cycle when displaying the Tasks Tab
    /// </summary>
    private void onTasksBegin()
    {
        // The row rects are recomputed at the start of every render cycle because
        // stepDownByRowHeight moves them down during the pass. Without this, rows would drift
        // further each frame.
        _rowRect = rowRectTasks.GetRectAR();
        _rowDislikesRect = rowDislikesRectTasks.GetRectAR();
        _rowLikesRect = rowLikesRectTasks.GetRectAR();
        _rowPicRect = rowPicRectTasks.GetRectAR();
        _rowPlaysRect = rowPlaysRectTasks.GetRectAR();
        _rowStatusRect = rowStatusRectTasks.GetRectAR();
        _rowTitleRect = rowTitleRectTasks.GetRectAR();
        _rowUnderline = rowUnderlineTasks.GetRectAR();
        _rowUsernameRect = rowUsernameRectTasks.GetRectAR();

        int count = levelList.Count;

        // The content height is one row per level. For example, 12 levels with 80-pixel rows give
        // a height of 960. An empty list gives zero height.
        tabLayout.scrollViewer.viewer.scrollViewARRect.rect = new Rect(0, 0, _rowRect.width, count * _rowRect.height);
    }

    /// <summary>
    /// Method that calls once per update in a render cycle when displaying the Tasks Tab
    /// </summary>
    private void onTasks()
    {
        foreach (MissionLevelDescriptor level in levelList)
        {
            DefaultGameLevel gl = level.Level;
            if (GUI.Button(_rowRect, string.Empty, scrollViewDividerStyle))
            {
                if (tabLayout.scrollViewer.viewer.selected)
                {
                }
            }

            // Missing profile images are skipped, so the picture cell stays blank until the cache
            // supplies the image.
            Valtelor.ImageAsset ownerProfile = MenuManager.Instance.caches.GetAsset("ProfileImages", gl.owner.profileImage);
            if (ownerProfile != null)
            {
                Texture2D iconImg = ownerProfile.GetImage();

                if (iconImg != null)
                {
                    GUI.DrawTexture(_rowPicRect, iconImg);
                }
            }

            GUI.Label(_rowTitleRect, gl.LevelName, listTitleStyle);
            GUI.Label(_rowUsernameRect, gl.Author, listDescriptionStyle);

            GUI.Label(_rowPlaysRect, LocalizationManager.Instance["..."], listPlaysStyle);

            long value = gl.LikesCount;
            // The singular word is used only when the count is exactly 1, so 0 gets the plural
            // form.
            string label = (value == 1) ? LocalizationManager.Instance["App.Like"] : LocalizationManager.Instance["App.Likes"];
            GUI.Label(_rowLikesRect, LocalizationManager.Instance["App.Likes.Display.Formatted", value, label], listLikesStyle);

            value = gl.DislikesCount;
            label = (value == 1) ? LocalizationManager.Instance["App.Dislike"] : LocalizationManager.Instance["App.Dislikes"];
            GUI.Label(_rowDislikesRect, LocalizationManager.Instance["App.Dislikes.Display.Formatted", value, label], listDislikesStyle);

            Texture2D status = uncheckedTex;
            // A locked level shows the locked icon even if it is also completed. Only unlocked
            // levels can show the checked icon.
            if (gl.locked == true)
            {
                status = lockedTex;
            }
            else if (gl.Completed == true)
            {
                status = checkedTex;
            }

            GUI.DrawTexture(_rowStatusRect, status);
            GUI.DrawTexture(_rowUnderline, underline);

            // Every rect of the row moves down one row height after each level is drawn, so the
            // next level's row starts directly below it.
            stepDownByRowHeight();
        }
    }

    /// <summary>
    /// Method that calls once after the render pass for the Tasks Tab
    /// </summary>
    private void onTasksEnd()
    {

    }

    /// <summary>
    /// Method that calls once to setup a render update cycle when displaying the Comments Tab
    /// </summary>
    private void onCommentsBegin()
    {

    }

    /// <summary>
    /// Method that calls once per update in a render cycle when displaying the Comments Tab
    /// </summary>
    private void onComments()
    {
        ShowCommentZeroState();
    }

    /// <summary>
    /// Method that calls once after the render pass for the Comments Tab
    /// </summary>
    private void onCommentsEnd()
    {

    }

    /// <summary>
    /// Method specific for the comments tab
    /// </summary>
    private void ShowCommentZeroState()
    {
        string text = LocalizationManager.Instance["Menu.MissionPreview.Comments.ZeroState"];
        GUIStyle ZeroStateStyle = MenuManager.Instance.menuSkin.FindStyle("MiddleCenterText");

        // Generate the UI
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        GUILayout.Label(text, ZeroStateStyle);
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Method specific for the Tasks Tab
    /// </summary>
    private void stepDownByRowHeight()
    {
        // Moving relative to the Row Height
        _rowRect.y += _rowRect.height;
        _rowPicRect.y += _rowRect.height;
        _rowUnderline.y += _rowRect.height;
        _rowDislikesRect.y += _rowRect.height;
        _rowLikesRect.y += _rowRect.height;
        _rowStatusRect.y += _rowRect.height;
        _rowTitleRect.y += _rowRect.height;
        _rowUsernameRect.y += _rowRect.height;
        _rowPlaysRect.y += _rowRect.height;
    }

    /// <summary>
    /// Automatically called by Unity Internals during GUI window renders
    /// </summary>
    private void OnGUI()
    {
        // The background is drawn as a window so it can be sent behind the other GUI windows.
        GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
    }

    private void BackgroundWindow(int id)
    {
        // Lowering the depth and sending the window to the back keeps the background behind the
        // tab layout drawn over it.
        GUI.depth--;
        GUI.BringWindowToBack(id);
    }
}
