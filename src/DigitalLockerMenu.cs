/*
 * Draws a full-screen locker menu with Unity's immediate-mode GUI: a banner with a back button, a
 * scrolling container, and an action bar whose three tabs switch between photos, videos and
 * badges. Each OnGUI pass opens four windows. The container window hands drawing to the
 * ScrollViewer, which calls back into ShowItems through its onRenderList event, and ShowItems
 * draws a selection grid for whichever tab flag is set. When an unlocked item is picked, it is
 * stored on MenuManager under "SelectedItem" and "SelectedItemType", and showContent makes Update
 * navigate to the content preview menu; ResetSelectedItem undoes both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses.Common;

public class DigitalLockerMenu : MonoBehaviour {
    public AchievementMapper achievementMap;
    public bool forceShow = false;

    /// <summary>
    /// Grid index shared by all three tabs; -1 means no cell is selected. A tab switch resets it so
    /// an index picked on one tab is never applied to another tab's list.
    /// </summary>
    int selectedItem = -1;

    public int photosPerRow = 1;
    public int videosPerRow = 1;
    public int badgesPerRow = 1;

    public Vector2 backButtonPosition;
    public ARRect windowRect;
    public ARRect bannerARRect;
    public ARRect searchARRect;
    public ARRect searchBarARRect;
    public ARRect searchButtonARRect;
    public ARRect navButtonARRect;
    public ARRect actionButtonARRect;
    public Vector2 recentButtonPosition;
    public Vector2 downloadedButtonPosition;
    public Vector2 likedButtonPosition;
    public ARRect containerARRect;
    /// <summary>
    /// Rebuilt every OnGUI pass as a Duplicate of containerARRect, and the container window's rect
    /// is read from this copy rather than from the original.
    /// </summary>
    ARRect dummycontainerARRect;
    public ARRect scrollARRect;
    public ARRect actionBarARRect;
    public ARRect clearSearchXARRect;

    public ScrollViewer viewer;
    public Vector2 SearchBarDiff;
    public Texture2D searchTexture;
    public Texture2D defaultDisplayImage;
    public Texture2D clearSearchXImage;

    public List<Texture2D> photos = new List<Texture2D>();
    List<Asset> photoAssets = new List<Asset>();
    List<Asset> videoAssets = new List<Asset>();
    List<AchievementProgressResponse> achievements = new List<AchievementProgressResponse>();

    /// <summary>
    /// Only flags that are true get a grid in ShowItems, so with all three false the container
    /// draws nothing. The action bar keeps exactly one flag true after any tab press.
    /// </summary>
    public bool photosToggled = false;
    public bool videoToggled = false;
    public bool badgesToggled = false;

    /// <summary>
    /// Set only when an unlocked item is chosen. Update keeps navigating to the preview menu for as
    /// long as it stays true.
    /// </summary>
    bool showContent = false;

    GUIStyle navButtonStyle;
    GUIStyle columnButtonStyle;
    GUIStyle columnButtonToggledStyle;
    GUIStyle bannerWindowStyle;
    GUIStyle containerWindowStyle;
    GUIStyle actionBarWindowStyle;
    GUIStyle digitalLockerSytle;

    /// <summary>
    /// Static, so the text is shared by every instance and survives disable and enable cycles.
    /// </summary>
    private static string searchString = string.Empty;
    /// <summary>
    /// Lets OnEnable skip the achievements refresh on the first enable, because Start makes that
    /// request itself.
    /// </summary>
    bool started = false;

    /// <summary>
    /// Keeps the menu hidden and its OnGUI silent until something else enables the component.
    /// </summary>
    void Awake() {
        enabled = false;
    }


    /// <summary>
    /// Chains the rect parents (container, then the viewer's scroll rect, then this menu's scroll
    /// rect) so the grid is laid out relative to the container. It also subscribes ShowItems, which
    /// is how the item grids ever get drawn.
    /// </summary>
    void Start() {
        viewer.scrollARRect.parent = containerARRect;
        scrollARRect.parent = viewer.scrollARRect;
        viewer.onRenderList += ShowItems;

        UpdaterService.Instance.UpdateAchievements(false);
        started = true;
    }

    /// <summary>
    /// While showContent is true, NavigateTo is called again on every frame. viewer.Update runs on
    /// every frame regardless of the tab.
    /// </summary>
    void Update() {
        if (showContent) {
            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ContentPreviewMenu);
        }
        viewer.Update();
    }

    /// <summary>
    /// Looks the GUI styles up again on each enable and caches them in fields that the draw methods
    /// use. ResetSelectedItem then clears any pick left from an earlier visit, so the preview menu
    /// does not reopen at once.
    /// </summary>
    void OnEnable() {
        navButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");

        columnButtonStyle = MenuManager.Instance.menuSkin.FindStyle("ColumnButton");
        columnButtonToggledStyle = MenuManager.Instance.menuSkin.FindStyle("ColumnButtonToggled");

        bannerWindowStyle = MenuManager.Instance.menuSkin.FindStyle("BannerWindow");
        containerWindowStyle = MenuManager.Instance.menuSkin.FindStyle("ContainerWindow");
        actionBarWindowStyle = MenuManager.Instance.menuSkin.FindStyle("ActionBarWindow");

        digitalLockerSytle = MenuManager.Instance.menuSkin.FindStyle("DigitalLocker");

        ResetSelectedItem();

        if (started) {
            UpdaterService.Instance.UpdateAchievements(false);
        }
    }

    /// <summary>
    /// Resets the three thumbnail caches that the grids read from, so each visit loads them again.
    /// This is skipped when MenuManager.Instance is null.
    /// </summary>
    void OnDisable() {
        if (MenuManager.Instance != null) { 
            MenuManager.Instance.caches.getCache("Photos").ResetAllAssets();
            MenuManager.Instance.caches.getCache("Videos").ResetAllAssets();
            MenuManager.Instance.caches.getCache("Badges").ResetAllAssets();
        }
    }

    /// <summary>
    /// Window ids 0, 1, 2 and 1000 must stay distinct for GUI.Window. The background window is
    /// declared last, but it sends itself behind the others.
    /// </summary>
    void OnGUI() {
        GUI.skin = MenuManager.Instance.menuSkin;
        GUI.depth = 0;

        GUI.Window(0, bannerARRect.GetRectAR(), BannerWindow, LocalizationManager.Instance["Menu.DigitalLocker.Banner.Title"], bannerWindowStyle);

        dummycontainerARRect = containerARRect.Duplicate();
        Rect containerWindowRectAR = dummycontainerARRect.GetRectAR();

        GUI.Window(1, containerWindowRectAR, ContainerWindow, string.Empty, containerWindowStyle);

        GUI.Window(2, actionBarARRect.GetRectAR(), ActionBarWindow, string.Empty, actionBarWindowStyle);

        GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
    }

    /// <summary>
    /// BringWindowToBack keeps this full-size window behind the banner, container and action bar,
    /// even though OnGUI declares it after them.
    /// </summary>
    void BackgroundWindow(int id) {
        GUI.depth--;
        GUI.BringWindowToBack(id);

    }

    /// <summary>
    /// The loading dialog is hidden before onBack runs, so it is not left showing over the previous
    /// menu.
    /// </summary>
    void BannerWindow(int id) {
        GUI.depth--;

        if (GUI.Button(navButtonARRect.GetRectAR(backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Back"], navButtonStyle)) {
            ValtelorAPI.SendAnalytic("My_Digital_Locker_Back_Pressed");
            DialogManager.Instance.HideDialog("LoadingDialog");
            MenuManager.Instance.onBack();
        }
    }

    void SearchWindow(int id) {
        bool mouseWasClicked = false;
        if (GUI.Button(clearSearchXARRect.GetRectAR(), clearSearchXImage, GUIStyle.none)) {
            searchString = string.Empty;
            mouseWasClicked = true;
        }
        GUI.SetNextControlName("searchBar");
        searchString = GUI.TextField(searchBarARRect.GetRectAR(), searchString, 20);

        GUI.Button(searchButtonARRect.GetRectAR(), searchTexture, navButtonStyle);

        if (!string.IsNullOrEmpty(searchString)) {
            GUI.DrawTexture(clearSearchXARRect.GetRectAR(), clearSearchXImage);
            mouseWasClicked = true;
        }

        if (mouseWasClicked) {
            GUI.FocusControl("searchBar");
        }
    }

    /// <summary>
    /// viewer.Render raises onRenderList, which runs ShowItems inside this window.
    /// </summary>
    void ContainerWindow(int id) {
        GUI.depth--;

        viewer.Render();
    }

    /// <summary>
    /// The three buttons share actionButtonARRect and differ only by their offset. The toggled
    /// style marks the active tab, and each press sends its analytic, sets its own flag, clears the
    /// other two and resets the selection.
    /// </summary>
    void ActionBarWindow(int id) {
        GUI.depth--;

        bool pressed = false;
        pressed = GUI.Button( actionButtonARRect.GetRectAR(recentButtonPosition), LocalizationManager.Instance["Menu.DigitalLocker.Action.Photos"], photosToggled ? columnButtonToggledStyle : columnButtonStyle);

        if ( pressed )
        {
            ValtelorAPI.SendAnalytic("My_Digital_Locker_Photos_Pressed");
            photosToggled = true;
            videoToggled = false;
            badgesToggled = false;

            ResetSelectedItem();
        }

        pressed = GUI.Button( actionButtonARRect.GetRectAR(downloadedButtonPosition), LocalizationManager.Instance["Menu.DigitalLocker.Action.Videos"], videoToggled ? columnButtonToggledStyle : columnButtonStyle);
        
        if ( pressed )
        {
            ValtelorAPI.SendAnalytic("My_Digital_Locker_Videos_Pressed");
            photosToggled = false;
            videoToggled = true;
            badgesToggled = false;
            
            ResetSelectedItem();
        }

        pressed = GUI.Button( actionButtonARRect.GetRectAR(likedButtonPosition), LocalizationManager.Instance["Menu.DigitalLocker.Action.Badges"], badgesToggled ? columnButtonToggledStyle : columnButtonStyle);

        if ( pressed )
        {
            ValtelorAPI.SendAnalytic("My_Digital_Locker_Badges_Pressed");
            photosToggled = false;
            videoToggled = false;
            badgesToggled = true;
            
            ResetSelectedItem();
        }
    }

    /// <summary>
    /// Clears the local selection and the shared MenuManager keys together, so Update stops
    /// navigating and the preview menu sees no item.
    /// </summary>
    void ResetSelectedItem()
    {
        selectedItem = -1;
        showContent = false;
        MenuManager.Instance["SelectedItem"] = null;
        MenuManager.Instance["SelectedItemType"] = string.Empty;
    }

    /// <summary>
    /// Flexible space on both sides of each layout group centres the label both ways within the
    /// container; the videos and badges versions differ only in their text key.
    /// </summary>
    void ShowZeroStatePhotos()
    {
        string text = LocalizationManager.Instance["Menu.DigitalLocker.ZeroState.Photos"];
        GUIStyle zeroStyle = MenuManager.Instance.menuSkin.FindStyle("MiddleCenterText");

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        GUILayout.Label(text, zeroStyle);
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

    }

    void ShowZeroStateVideos()
    {
        string text = LocalizationManager.Instance["Menu.DigitalLocker.ZeroState.Videos"];
        GUIStyle zeroStyle = MenuManager.Instance.menuSkin.FindStyle("MiddleCenterText");

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        GUILayout.Label(text, zeroStyle);
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    void ShowZeroStateBadges()
    {
        string text = LocalizationManager.Instance["Menu.DigitalLocker.ZeroState.Badges"];
        GUIStyle zeroStyle = MenuManager.Instance.menuSkin.FindStyle("MiddleCenterText");

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        GUILayout.Label(text, zeroStyle);
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }


    /// <summary>
    /// Each flag is checked on its own, so every flag that is set draws its own grid in this order.
    /// </summary>
    void ShowItems()
    {
        if (photosToggled) {
            ShowImages();
        }
        if (videoToggled) {
            ShowVideos();
        }
        if (badgesToggled) {
            ShowBadges();
        }
        
    }

    /// <summary>
    /// Rebuilds the image list from the mapper on every GUI pass. A cell whose loop index is not an
    /// album index gets the default image. Any other cell shows its cached thumbnail when its album
    /// position is unlocked or forceShow is on. Names are always empty, so the cells show images
    /// only.
    /// </summary>
    void ShowImages() {
        List<GUIContent> contents = new List<GUIContent>();

        photoAssets = achievementMap.GetAssetList(new string[]{"IMAGE"});

        if (photoAssets.Count == 0)
        {
            ShowZeroStatePhotos();
            return;
        }

        for (int i = 0; i < photoAssets.Count; i++) {
            string displayName = string.Empty;

            if (!achievementMap.ContainsAlbumIndex(i)) {
                contents.Add( new GUIContent(displayName, defaultDisplayImage) );
            } else {
                Asset asset = photoAssets[i];

                int assetAlbumLocation = achievementMap.GetIndexOfAsset(asset);

                Texture displayImage = null;
                if ( achievementMap.IsContentUnlocked(assetAlbumLocation) || forceShow) {
                    ImageAsset assetImage = MenuManager.Instance.caches.GetAsset("Photos", asset.thumbnailURL);

                    displayImage = assetImage.GetImage();
                } else {
                    displayImage = defaultDisplayImage;
                }

                contents.Add( new GUIContent(displayName, displayImage) );
            }
        }
        
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // The flexible spaces centre the grid, and MaxWidth caps it at the scroll rect's width.
        // For example, 7 photos with photosPerRow at 3 give rows of 3, 3 and 1.
        selectedItem = GUILayout.SelectionGrid(selectedItem, contents.ToArray(), photosPerRow, digitalLockerSytle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.ExpandHeight(false));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        // Acts only when the index is in range and the viewer reports selected. Otherwise the
        // selection resets, so a cell chosen while viewer.selected is false goes back to -1 on the
        // next pass.
        if (selectedItem != -1 && selectedItem < contents.Count && viewer.selected) {
            Asset asset = photoAssets[selectedItem];

            int index = achievementMap.GetIndexOfAsset(asset);

            ValtelorAPI.SendAnalytic("My_Digital_Locker_Photo_Item_Pressed", index);

            // The unlock check ignores forceShow, so forceShow only reveals thumbnails. A locked
            // item still raises the alert and clears the selection.
            if (achievementMap.IsContentUnlocked(index) ) {
                MenuManager.Instance["SelectedItem"] = photoAssets[selectedItem];
                MenuManager.Instance["SelectedItemType"] = "IMAGE";
                showContent = true;
            }
            else {
                DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ContentLocked.Message"]);

                ResetSelectedItem();
            }
        } else {
            ResetSelectedItem();
        }
    }

    /// <summary>
    /// Same flow as ShowImages, but it lists assets of the types "APPLICATION" and "TEXT", reads
    /// thumbnails from the "Videos" cache and stores the pick with the type "VIDEO".
    /// </summary>
    void ShowVideos() {
        List<GUIContent> contents = new List<GUIContent>();

        videoAssets = achievementMap.GetAssetList(new string[]{"APPLICATION", "TEXT"});

        if (videoAssets.Count == 0)
        {
            ShowZeroStateVideos();
            return;
        }

        for (int i = 0; i < videoAssets.Count; i++) {
            string displayName = string.Empty;

            if (!achievementMap.ContainsAlbumIndex(i)) {
                contents.Add( new GUIContent(displayName, defaultDisplayImage) );
            } else {
                Asset asset = videoAssets[i];

                int assetAlbumLocation = achievementMap.GetIndexOfAsset(asset);

                Texture displayImage = null;
                if ( achievementMap.IsContentUnlocked(assetAlbumLocation) || forceShow ) {
                    ImageAsset assetImage = MenuManager.Instance.caches.GetAsset("Videos", asset.thumbnailURL);

                    displayImage = assetImage.GetImage();
                } else {
                    displayImage = defaultDisplayImage;
                }

                contents.Add( new GUIContent(displayName, displayImage) );
            }
        }
        
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        selectedItem = GUILayout.SelectionGrid(selectedItem, contents.ToArray(), videosPerRow, digitalLockerSytle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.ExpandHeight(false));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        if (selectedItem != -1 && selectedItem < contents.Count && viewer.selected) {
            Asset asset = videoAssets[selectedItem];

            int index = achievementMap.GetIndexOfAsset(asset);

            ValtelorAPI.SendAnalytic("My_Digital_Locker_Video_Item_Pressed", index);

            if (achievementMap.IsContentUnlocked(index) ) {
                MenuManager.Instance["SelectedItem"] = videoAssets[selectedItem];
                MenuManager.Instance["SelectedItemType"] = "VIDEO";
                showContent = true;
            }
            else {
                DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ContentLocked.Message"]);

                ResetSelectedItem();
            }
        } else {
            ResetSelectedItem();
        }
    }

    /// <summary>
    /// Builds badge cells from the mapper's achievement list. A cell gets its icon thumbnail and
    /// title only when it has an icon and the achievement is completed, or forceShow is on. Every
    /// other cell shows the default image with an empty name.
    /// </summary>
    void ShowBadges() {
        List<GUIContent> contents = new List<GUIContent>();

        achievements = achievementMap.GetAchievementsList();

        if (achievements.Count == 0)
        {
            ShowZeroStateBadges();
            return;
        }

        for (int i = 0; i < achievements.Count; i++) {
            AchievementProgressResponse achieve = achievements[i];

            AssetShortResponse assetShortResponse = achieve.icon;

            Texture displayImage = null;
            string displayName = string.Empty;
            if (assetShortResponse != null) {
                if (achieve.completed || forceShow) {
                    ImageAsset assetImage = MenuManager.Instance.caches.GetAsset("Badges", assetShortResponse.thumbnailURL);

                    displayImage = assetImage.GetImage();
                    displayName = achieve.title;
                } else {
                    displayImage = defaultDisplayImage;
                }

            } else {
                displayImage = defaultDisplayImage;
            }
            
            contents.Add( new GUIContent(displayName, displayImage) );
        }
        
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        selectedItem = GUILayout.SelectionGrid(selectedItem, contents.ToArray(), badgesPerRow, digitalLockerSytle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.ExpandHeight(false));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        if (selectedItem != -1 && selectedItem < contents.Count && viewer.selected) {
            // The analytic carries the achievement's tier id, whereas the photo and video
            // analytics pass the mapper index.
            ValtelorAPI.SendAnalytic("My_Digital_Locker_Badge_Item_Pressed", achievements[selectedItem].achievementTierId);

            // Opening a badge requires completed to be true, whatever forceShow is set to.
            if (achievements[selectedItem].completed) {
                MenuManager.Instance["SelectedItem"] = achievements[selectedItem];
                MenuManager.Instance["SelectedItemType"] = "BADGE";
                showContent = true;
            } else {
                DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ContentLocked.Message"]);

                ResetSelectedItem();
            }
        } else {
            ResetSelectedItem();
        }
    }
}
