/*
 * Unity immediate-mode GUI menu for creating a group: the user types a name, taps the plus icon to
 * pick friends in FriendSelectorMenu, then saves. The chosen connections live in the static
 * FriendSelectorMenu.selectedFriends, which this menu reads every OnGUI pass to list members,
 * sizing its picture cache to match. Profile pictures download lazily through WWW coroutines into
 * an array indexed like the connection list, and tapping a row removes that friend from the shared
 * selection. Save checks the name and selection, then sends a GroupAddRequest with the connection
 * ids joined by commas. The typed name survives the trip to the friend selector through a
 * back-stack parameter that OnEnable restores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services.Responses.Common;

/// <summary>
/// One menu screen with three GUI windows: banner, scrolling container and background. Layout comes
/// from the inspector ARRect fields.
/// </summary>
public class CreateGroupMenu : MonoBehaviour
{
    private GUIStyle navButtonStyle;
    private GUIStyle middleCenterTextStyle;
    private GUIStyle middleLeftTextStyle;
    private GUIStyle nameStyle;
    private GUIStyle imageStyle;
    
    #region Inspector Members
    public ARRect windowRect;
    public ARRect bannerRect;
    public Vector2 backButtonPosition;
    public Vector2 settingsButtonPosition;
    public ARRect navButtonARRect;
    
    public ARRect containerRect;
    public ARRect scrollViewARRect;

    public ARRect addUsersTextARRect;
    public Vector2 addUsersTextPosition;
    
    public ARRect doodleBorderARRect;
    public Vector2 changePictureBorderPosition;
    public Vector2 changeNameBorderPosition;

    public ARRect groupEditTextRect;
    public Vector2 groupEditTextPosition;
    
    public ARRect plusImageARRect;
    public Vector2 plusImagePosition;
    
    public Texture2D profilePictureToUpload;
    public Texture2D placeholderProfilePicture;
    public Texture2D doodleBorder;
    public Texture2D doodleBottomBorder;
    public Texture2D plusImage;
    public Texture2D xRemoveImage;
    public Texture2D empty;
    #endregion
    
    #region Private Members
    ScrollableView myScrollView; // reference to scrollView

    /// <summary>
    /// Back-stack key for the typed group name; it is written before opening the friend selector
    /// and read in OnEnable.
    /// </summary>
    public static string GROUP_NAME = "Group_Name";

    private string newGroupName = string.Empty;
    /// <summary>
    /// Parallel arrays with one slot per selected connection: the downloaded texture, or null, and
    /// whether a download has already started.
    /// </summary>
    private Texture2D[] selectedFriendsPics;
    private bool[] selectedFriendsPicsLoading;
    
    /// <summary>
    /// Working copies of the row rects, reset from their ARRects on each container draw and moved
    /// down one row per drawn item.
    /// </summary>
    Rect rowRect;
    Rect picRect;
    Rect underlineRect;
    Rect arrowRect;
    Rect friendArrowRect;
    Rect nameRect;
    Rect lastPlayedRect;
    Rect dividerTitleRect;
    
    public ARRect rect_ListView_Row;
    public ARRect rect_ListView_List;
    public ARRect rect_ListView_Row_Pic;
    public ARRect rect_ListView_Row_Name;
    public ARRect rect_ListView_Row_LastPlayed;
    public ARRect rect_ListView_Row_Arrow;
    public ARRect rect_ListView_Row_FriendArrow;

    public ARRect rect_ListView_Row_Underline;

    public ARRect dividerTitleARRect;
    public Vector2 dividerTitlePosition;
    
    #endregion

    public static string CONNECTION_LIST = "Connection_List";
    /// <summary>
    /// Back-stack key for the scroll offset that OnEnable restores.
    /// </summary>
    private static string SCROLL_POSITION = "Scroll_Position";
    #region Unity Calltacks
    /// <summary>
    /// Starts disabled, so OnEnable and OnGUI run only after something enables this component.
    /// </summary>
    void Awake() { enabled = false; }
    void Start() { rect_ListView_Row.parent = containerRect; }
    #endregion


    // ----------------------------------------------------------------------
    // OnEnable()
    //
    // This function is called when the menu is called in and links to
    // appropriate GUIStyles.
    // ----------------------------------------------------------------------
    void OnEnable() {
        // Clears the state from any earlier visit; a saved back-stack object overwrites it below
        // when returning from another menu.
        newGroupName = string.Empty;
        profilePictureToUpload = null;
        navButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
        middleCenterTextStyle = MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium");
        // Copies the skin style, so setting left alignment does not change the shared
        // SecondaryTextMedium style that middleCenterTextStyle and nameStyle still use.
        middleLeftTextStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium"));
        middleLeftTextStyle.alignment = TextAnchor.MiddleLeft;
        nameStyle = MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium");
        imageStyle = MenuManager.Instance.menuSkin.FindStyle("Image");

        myScrollView = GetComponent<ScrollableView>();
        // Resets the scroll to the top unless a saved position is restored just below.
        myScrollView.scrollPosition = new Vector2();
        if (MenuManager.Instance.tempBackStackObject != null)
        {
            myScrollView.scrollPosition = MenuManager.Instance.tempBackStackObject.getVector2(SCROLL_POSITION);
            newGroupName = MenuManager.Instance.tempBackStackObject.getString(GROUP_NAME);
        }
        }




    // ----------------------------------------------------------------------
    // OnGUI()
    //
    // This function is responsible for drawing the menu's HUD. It is also
    // where all user input is processed in relation to the menu.
    // ----------------------------------------------------------------------
    void OnGUI() {
        GUI.skin = MenuManager.Instance.menuSkin;
        GUI.Window(1, bannerRect.GetRectAR(), BannerWindow, LocalizationManager.Instance["Menu.CreateGroup.Banner.Title"], MenuManager.Instance.menuSkin.FindStyle("BannerWindow"));
        GUI.Window(2, containerRect.GetRectAR(), ContainerWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("ContainerWindow"));
        // The background uses id 1000, and its window function pushes it behind the other windows
        // so banner and container draw on top.
        GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
    }
    
    void BackgroundWindow(int id) {
        GUI.depth--;
        GUI.BringWindowToBack(id);
    }
    
    void BannerWindow(int id) {
        GUI.depth--;
        // Cancel clears the static selection, so the next visit starts with no friends chosen.
        if (GUI.Button(navButtonARRect.GetRectAR(backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Cancel"], navButtonStyle)) {
            DialogManager.Instance.HideDialog("LoadingDialog");
            FriendSelectorMenu.clearSelected();
            MenuManager.Instance.onBack();
        }
        if (GUI.Button(navButtonARRect.GetRectAR(settingsButtonPosition), LocalizationManager.Instance["Menu.CreateGroup.Button.Save"], navButtonStyle)) {

            // Checks run in order, so a missing name is reported before a missing selection. Only
            // null selection data is rejected here.
            if (string.IsNullOrEmpty(newGroupName)) {
                DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Error.Title"], LocalizationManager.Instance["Dialog.Alert.Error.GroupName.Message"]);
            }
            else if (FriendSelectorMenu.selectedFriends == null || FriendSelectorMenu.selectedFriends.connections == null) {
                DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Error.Title"], LocalizationManager.Instance["Dialog.Alert.Error.Group0.Message"]);
            }
            else {
                DialogManager.Instance.HideDialog("LoadingDialog");
                ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Group_Created);
                performCreateGroup();
            }
        }
    }
    
    void ContainerWindow(int id) {
        GUI.depth--;

        // Four fixed rows, plus one per selected friend, set the scroll content height. For
        // example, 3 friends and a border height of 100 give 7 rows and a 700-unit view.
        int rowCount = 0;
        rowCount += 4;//currently 4 rows extra

        if (FriendSelectorMenu.selectedFriends != null)
        {
            rowCount += FriendSelectorMenu.selectedFriends.getConnectionsCount();//friends count
        }
        
        Rect viewRect = new Rect(
            0, 
            0,
            scrollViewARRect.GetRectAR().width, 
            rowCount * doodleBorderARRect.GetRectAR().height);
        
        GUI.BeginScrollView(
            scrollViewARRect.GetRectAR(), 
            myScrollView.scrollPosition, 
            viewRect, 
            GUIStyle.none,
            GUIStyle.none);
        
        
        // draw the stencils for the table
        GUI.DrawTexture(doodleBorderARRect.GetRectAR(changePictureBorderPosition), doodleBorder);
        GUI.DrawTexture(doodleBorderARRect.GetRectAR(changeNameBorderPosition), doodleBorder);
        // The hint label shares the text field's rect and appears only while the name is empty,
        // showing through behind the field.
        if (newGroupName.Equals(string.Empty)) {
            GUI.Label(groupEditTextRect.GetRectAR(groupEditTextPosition), LocalizationManager.Instance["Menu.CreateGroup.GroupName"], middleCenterTextStyle);
        }
        newGroupName = GUI.TextField(groupEditTextRect.GetRectAR(groupEditTextPosition), newGroupName, middleLeftTextStyle);
        
        // draw the plus icon
        if (GUI.Button(plusImageARRect.GetRectAR(plusImagePosition), plusImage, imageStyle) && myScrollView.selected) {
            DialogManager.Instance.HideDialog("LoadingDialog");
            // save the new group name and go to the friend selector
            MenuManager.Navigation.SetBackParameter(GROUP_NAME, newGroupName);
            MenuManager.Navigation.SetForwardParameter(FriendSelectorMenu.CLEAR_ON_ENABLE, false);
            MenuManager.Navigation.SetForwardParameter(FriendSelectorMenu.ACCOUNT_ID, MenuManager.Instance.userProfileId);
            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.FriendSelectorMenu);
        }
        
        // draw the add users text
        GUI.Label(addUsersTextARRect.GetRectAR(addUsersTextPosition), LocalizationManager.Instance["Menu.CreateGroup.AddMembers"], middleCenterTextStyle);
        
        
        // Reloads the base rects each pass, because stepDownByRowHeight moves these copies down as
        // rows are drawn.
        rowRect = rect_ListView_Row.GetRectAR();
        picRect = rect_ListView_Row_Pic.GetRectAR();
        underlineRect = rect_ListView_Row_Underline.GetRectAR();
        arrowRect = rect_ListView_Row_Arrow.GetRectAR();
        friendArrowRect = rect_ListView_Row_FriendArrow.GetRectAR();
        nameRect = rect_ListView_Row_Name.GetRectAR();
        lastPlayedRect = rect_ListView_Row_LastPlayed.GetRectAR();
        dividerTitleRect = dividerTitleARRect.GetRectAR();

        // One step down before the list puts the first friend one row height below the base rect
        // positions.
        stepDownByRowHeight();
        if (FriendSelectorMenu.selectedFriends != null)
        {
            rowCount += FriendSelectorMenu.selectedFriends.getConnectionsCount();//friends count
           
            // Keeps the cache arrays the same length as the selection. Any change in count
            // reallocates them and drops loaded textures, so every picture downloads again; a
            // count of zero sets them to null.
            if (selectedFriendsPics == null)
            {
                selectedFriendsPics = new Texture2D[FriendSelectorMenu.selectedFriends.getConnectionsCount()];
                selectedFriendsPicsLoading = new bool[FriendSelectorMenu.selectedFriends.getConnectionsCount()];
            }
            else
            {
                if (selectedFriendsPics.Length != FriendSelectorMenu.selectedFriends.getConnectionsCount())
                {
                    if (FriendSelectorMenu.selectedFriends.getConnectionsCount() == 0)
                    {
                        selectedFriendsPics = null;
                        selectedFriendsPicsLoading = null;
                    }
                    else
                    {
                        selectedFriendsPics = new Texture2D[FriendSelectorMenu.selectedFriends.getConnectionsCount()];
                        selectedFriendsPicsLoading = new bool[FriendSelectorMenu.selectedFriends.getConnectionsCount()];
                    }

                }
            }
            // drawConnections runs only when there is at least one connection.
            if (FriendSelectorMenu.selectedFriends.getConnectionsCount() != 0)
            {
                drawConnections(FriendSelectorMenu.selectedFriends, selectedFriendsPics, selectedFriendsPicsLoading, Filters.EXCLUDE_THIRD_PARTY);
            }
        }
        GUI.EndScrollView();
    }
    

    /// <summary>
    /// Draws one row per connection: picture, remove icon, name and underline, with an invisible
    /// button over the whole row. It advances the row rects after each row.
    /// </summary>
    private void drawConnections(ConnectionListResponse connectionList, Texture2D[] picList, bool[] loadingList, Filters filter) {
        if (connectionList != null && connectionList.connections != null) {
            int connectionCount = connectionList.getConnectionsCount();
            for (int i = 0; i < connectionCount; i++ )
            {
                string name = connectionList.getConnection(i).getDisplay();

                if (picList != null)
                {
                    // A cached texture is drawn directly. With no texture, a non-empty URL and no
                    // download yet, a download starts and nothing is drawn in this pass. Otherwise
                    // the placeholder is shown, including while a download is pending.
                    if (picList[i] != null)
                    {
                        GUI.DrawTexture(picRect, picList[i], ScaleMode.ScaleAndCrop);
                    }
                    else
                    {
                        if (!connectionList.getConnection(i).getProfileImage().Equals(string.Empty) && !loadingList[i])
                        {
                            // OnGUI runs several times per frame, so this flag keeps one download
                            // per slot instead of starting a new one on every pass.
                            loadingList[i] = true;
                            WWW www = new WWW(connectionList.getConnection(i).getProfileImage());
                            // The coroutine stores its result in selectedFriendsPics at index i,
                            // not through the texture argument, so this row shows its picture from
                            // the next pass onward.
                            StartCoroutine(PerformLoadImage(www, picList[i], i, filter));
                        }
                        else {
                            GUI.DrawTexture(picRect, placeholderProfilePicture);
                        }
                    }
                }

                // draw the appropriate arrow
                GUI.DrawTexture(friendArrowRect, xRemoveImage);

                // draw the name
                GUI.Label(nameRect, name, nameStyle);

                // draw the underline
                GUI.DrawTexture(underlineRect, doodleBottomBorder);
                
                // check for row selection
                if (GUI.Button(rowRect, empty, GUIStyle.none) && myScrollView.selected)
                {
                    // Removing a friend changes the count, so the next pass reallocates the
                    // picture cache. The scroll moves up one row, matching the shorter content.
                    FriendSelectorMenu.removeSelected(connectionList.getConnection(i).connectionAccountId);
                    myScrollView.scrollPosition.y -=rowRect.height;
            }
                
                // skip height by Row Height
                stepDownByRowHeight();
            }
        }
    }


    /// <summary>
    /// Builds and sends the create request. Selected connection ids are joined with commas, so ids
    /// 12, 40 and 7 become "12,40,7".
    /// </summary>
    public void performCreateGroup() {
        GroupAddRequest req = new GroupAddRequest();
        req.Name = newGroupName;

        string connectionString = string.Empty;
        if (FriendSelectorMenu.selectedFriends != null && FriendSelectorMenu.selectedFriends.connections != null) {
            for (int i = 0; i < FriendSelectorMenu.selectedFriends.getConnectionsCount(); i++) {
                connectionString += FriendSelectorMenu.selectedFriends.getConnection(i).connectionId.ToString();
                if (i + 1 != FriendSelectorMenu.selectedFriends.getConnectionsCount())
                    connectionString += ",";
            }
        }

        // With no selected connections, Connections is left unset rather than sent as an empty
        // string.
        if (!string.IsNullOrEmpty(connectionString))
        {
            req.Connections = connectionString;
        }

        // The loading dialog is shown for the life of the request. A failure shows a no-connection
        // alert and records a failed-creation analytic.
        req.OnRequestBegin += (APIRequest obj) => DialogManager.Instance.ShowLoading(obj);
        req.OnRequestEnd += (APIRequest obj) => DialogManager.Instance.HideLoading(obj);
        req.OnRequestError += (APIRequest obj) => {
            DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Title"], LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
            ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Group_Created_Failed);
        };
        req.OnRequestCompletion += onCreateGroupSuccess;
        // Attaches the localized "creating group" text and loading options for the request's
        // loading display.
        req.ExternalData = new APILoadingData(
                true,
                true,
                false,
                LocalizationManager.Instance["API.Load.CreatingGroup"]);

         // The call returns right away, and the outcome arrives through the handlers attached
         // above.
         ValtelorAPI.GroupAdd(req);
      }

    /// <summary>
    /// A null response does nothing. A valid one shows a two-second dialog, then clears the
    /// selection, goes back and records success. An invalid one shows an issue dialog, logs any
    /// server message and records failure, leaving the menu open.
    /// </summary>
    private void onCreateGroupSuccess(APIRequest request) {
        ConnectionGroupResponse response = request.GetResponse<ConnectionGroupResponse>();
        if (response != null) {
            if (response.valid)
            {
                DialogManager.Instance.ShowTimedDialog(
                    2f,
                    LocalizationManager.Instance["Dialog.Timed.GroupCreate.Successful"],
                    delegate()
                    {
                        DialogManager.Instance.HideDialog("LoadingDialog");
                        FriendSelectorMenu.clearSelected();
                        MenuManager.Instance.onBack();
                        ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Group_Created_Success);
                    });
            }
            else {
                DialogManager.Instance.ShowTimedDialog(2f,
                    LocalizationManager.Instance["Dialog.Timed.Issue.CreateGroup"],
                    () => { });

                // lets print this out for our end then?
                if (response.message.Length > 0)
                {
                    Debug.Log(response.message.ToString());
                }
                ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Group_Created_Failed);
            }
        }
    }

    /// <summary>
    /// Uses the doodle border height as the row height, the same unit used for the scroll content
    /// height, so drawn rows line up with the computed view size.
    /// </summary>
    private void stepDownByRowHeight()
    {
        rowRect.y += doodleBorderARRect.GetRectAR().height;
        picRect.y += doodleBorderARRect.GetRectAR().height;
        underlineRect.y += doodleBorderARRect.GetRectAR().height;
        arrowRect.y += doodleBorderARRect.GetRectAR().height;
        friendArrowRect.y += doodleBorderARRect.GetRectAR().height;
        nameRect.y += doodleBorderARRect.GetRectAR().height;
        lastPlayedRect.y += doodleBorderARRect.GetRectAR().height;
        dividerTitleRect.y += doodleBorderARRect.GetRectAR().height;
    }

    #region Network Calls
    /// <summary>
    /// Polls once per frame until the download finishes or reports an error. It then creates a
    /// texture at the picture rect's size and loads the downloaded image into it.
    /// </summary>
    private IEnumerator PerformLoadImage(WWW www, Texture2D image, int index, Filters filter)
    {
        Debug.Log("LOAD IMAGE: " + www.url.ToString());
        // Wait for download to complete
        while (!www.isDone && www.error == null)
        {
            yield return null;
        }

        // Reads the picture rect from its ARRect, which is not moved by stepDownByRowHeight, so
        // only its width and height matter here.
        Rect picRect = rect_ListView_Row_Pic.GetRectAR();

        // assign texture
        if (filter == Filters.EXCLUDE_THIRD_PARTY)
        {
            selectedFriendsPics[index] = new Texture2D(
                    (int)picRect.width,
                    (int)picRect.height,
                    TextureFormat.ARGB32,
                    false);
            www.LoadImageIntoTexture(selectedFriendsPics[index]);
        }
    }
    #endregion
    #region Event Handling
    /// <summary>
    /// Shows the server-unavailable alert for the given request.
    /// </summary>
    private void ServerDown(APIRequest request) {
        DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
    }
    #endregion
}
