/*
 * Shows a grid of one account's achievement badges inside a scrolling container and lets the user
 * open a completed badge in a preview menu. On enable it picks the account from the menu manager's
 * back-stack object, its forward-stack object, or the stored profile id, in that order. It then
 * runs LoadBadges, which pauses the updater's periodic check, asks for an achievement refresh and
 * waits on "AchievementUpdateComplete" messages that BadgesComplete turns into flags. The scroll
 * viewer calls ShowItems while rendering, and ShowItems draws the badges from the achievement
 * mapper. When a completed badge is picked, it is stored on the menu manager and Update then
 * navigates to the preview menu.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Valtelor;
using Valtelor.Services.Responses.Common;

public class BadgesMenu : MonoBehaviour
{
	/// <summary>
	/// The badge list is read from here again on every render pass, so the grid always shows the
	/// result of the latest achievement update.
	/// </summary>
	public AchievementMapper achievementMap;
	MessageListener listener;

    public Vector2 backButtonPosition;
    public ARRect windowRect;
    public ARRect bannerARRect;
    public ARRect navButtonARRect;
    public ARRect containerARRect;
    /// <summary>
    /// This copy of containerARRect is rebuilt on every OnGUI call, and the container window is
    /// placed from it.
    /// </summary>
    ARRect dummycontainerARRect;
    public ARRect scrollARRect;

	public ScrollViewer viewer;
	string titleString = string.Empty;

    public Texture2D defaultDisplayImage;

    /// <summary>
    /// ShowBadges sets this when a completed badge is picked, and Update reads it to start
    /// navigation.
    /// </summary>
    bool showContent = false;

    /// <summary>
    /// A value of -1 means nothing is selected; any other value indexes both achievements and the
    /// grid contents, which ShowBadges builds in the same order.
    /// </summary>
    int selectedItem = -1;
    public int badgesPerRow = 1;

    GUIStyle navButtonStyle;
    GUIStyle bannerWindowStyle;
    GUIStyle containerWindowStyle;
    GUIStyle digitalLockerSytle;

    public string username = string.Empty;
    public int accountId = 0;

    /// <summary>
    /// This becomes true at the end of Start, so OnEnable starts the load itself only on later
    /// enables.
    /// </summary>
    bool started = false;
    /// <summary>
    /// runUpdate releases the first wait in LoadBadges and endUpdate releases the second; only
    /// BadgesComplete and LoadBadges change them.
    /// </summary>
    bool runUpdate=false;
    bool endUpdate=false;
    List<AchievementProgressResponse> achievements = new List<AchievementProgressResponse>();

    void Awake()
	{
        // The menu starts switched off, so OnEnable does its setup only when the menu is actually
        // shown.
        enabled = false;
	}

    void Start()
	{
        listener = this.GetComponent<MessageListener>();
        // Completion messages from the updater reach BadgesComplete, which is the only thing that
        // moves LoadBadges past its waits.
        listener.AddMessageAction( "AchievementUpdateComplete", BadgesComplete );


        // The viewer's scroll area is nested in the container, and this menu's scroll rect is
        // nested in the viewer's, so their rects resolve relative to each other.
        viewer.scrollARRect.parent = containerARRect;
        scrollARRect.parent = viewer.scrollARRect;

        viewer.onRenderList += ShowItems;

        StartCoroutine( "LoadBadges" );
        started = true;
    }

    void Update()
    {
        if( showContent )
        {
            // This navigation call repeats on every frame for as long as showContent stays true.
            MenuManager.Navigation.NavigateTo( MenuManager.Navigation.ContentPreviewMenu, true );
        }

        viewer.Update();
    }

	void OnEnable()
    {
        navButtonStyle = MenuManager.Instance.menuSkin.FindStyle( "NavButton" );
        bannerWindowStyle = MenuManager.Instance.menuSkin.FindStyle( "BannerWindow" );
        containerWindowStyle = MenuManager.Instance.menuSkin.FindStyle( "ContainerWindow" );
        digitalLockerSytle = MenuManager.Instance.menuSkin.FindStyle( "DigitalLocker" );

        // Both values are cleared so that a menu reused for another profile does not keep the
        // previous account.
        accountId = 0;
        username = string.Empty;

        ResetSelectedItem();
       
        // When returning via back, only the account id is read and username stays empty. Without
        // either stack object, accountId stays 0 unless userProfileId parses as an int.
        if( MenuManager.Instance.tempBackStackObject == null )
        {
            Debug.Log("tempBackStackObject was null...");
            if (MenuManager.Instance.tempForwardStackObject != null) {
                accountId = MenuManager.Instance.tempForwardStackObject.getInt("ACCOUNT_ID");
                username = MenuManager.Instance.tempForwardStackObject.getString("USERNAME");
            }
            //  You shouldnt get here, pressing profile from the nav menu always sets userProfileid. But just in case
            else
            {
                Debug.Log("tempForwardStackObject was ALSO null...");
                int result;
                if( int.TryParse(MenuManager.Instance.userProfileId, out result ) )
                    accountId = result;
            }
        }
        else
        {
            Debug.Log("Response get bypassed because of on back");
            accountId = MenuManager.Instance.tempBackStackObject.getInt("ACCOUNT_ID");
        }
       

        // Your own badges get a plain title; anyone else's title is formatted with their username.
        if(accountId == MenuManager.Instance.LoginAccountId)
        {
            titleString = LocalizationManager.Instance["Menu.Badges.YourBadges"];
			ValtelorAPI.SendAnalytic("MyProfile_Badges_Viewed");
		}
        else
        {
            titleString = LocalizationManager.Instance["Menu.Badges.UserBadges", username];
			ValtelorAPI.SendAnalytic( "UserProfile_Badges_Viewed", accountId );
        }

        if( started )
            StartCoroutine( "LoadBadges" ); // don't load the first time, Start will load instead
    }

    void OnDisable()
    {
        // Stopping the coroutine here keeps a load that is still waiting from hiding dialogs or
        // requesting updates after the menu is gone.
        StopCoroutine("LoadBadges");

        DialogManager.Instance.HideDialog("LoadingDialog");

        if( MenuManager.Instance != null )
        {
            MenuManager.Instance.caches.getCache( "Photos" ).ResetAllAssets();
            MenuManager.Instance.caches.getCache( "Videos" ).ResetAllAssets();
            MenuManager.Instance.caches.getCache( "Badges" ).ResetAllAssets();
        }
        // This resumes the updater check that LoadBadges cancelled.
        UpdaterService.Instance.StartAchievementCheck();
    }

	void OnGUI()
	{
		GUI.skin = MenuManager.Instance.menuSkin;
		GUI.depth = 0;
		
		// The windows use ids 0 for the banner, 1 for the container and 1000 for the background,
		// and the background window sends itself behind the other two.
		GUI.Window(0, bannerARRect.GetRectAR(), BannerWindow, titleString, bannerWindowStyle);
        dummycontainerARRect = containerARRect.Duplicate();
        Rect r = dummycontainerARRect.GetRectAR();
        GUI.Window( 1, r, ContainerWindow, string.Empty, containerWindowStyle );
        GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
	}

    void BackgroundWindow(int id)
    {
        GUI.depth--;
        GUI.BringWindowToBack(id);
    }

	void BannerWindow(int id)
	{
		GUI.depth--;
		// Pressing back hides any loading dialog still on screen before leaving the menu.
		if (GUI.Button(navButtonARRect.GetRectAR( backButtonPosition ), LocalizationManager.Instance["Menu.Navigation.Back"], navButtonStyle))
		{
			ValtelorAPI.SendAnalytic( "Badges_Menu_Back_Pressed" );

            DialogManager.Instance.HideDialog("LoadingDialog");
            MenuManager.Instance.onBack();
		}
	}

    void ContainerWindow( int id )
    {
        GUI.depth--;

        viewer.Render();
    }

    void ResetSelectedItem()
    {
        selectedItem = -1;
        showContent = false;
        // Besides the local state, this clears the shared selection keys that ShowBadges fills for
        // the preview menu.
        MenuManager.Instance["SelectedItem"] = null;
        MenuManager.Instance["SelectedItemType"] = string.Empty;
    }

	void ShowZeroStateBadges()
	{
		string zeroState = string.Empty;

		if(accountId == MenuManager.Instance.LoginAccountId)
			zeroState = LocalizationManager.Instance["Menu.Badges.ZeroState"];
		else
			zeroState = LocalizationManager.Instance["Menu.Badges.ZeroState.Formatted", username];

        GUIStyle centerText = MenuManager.Instance.menuSkin.FindStyle("MiddleCenterText");

		GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();
        GUILayout.Label(zeroState, centerText);
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}

    void ShowItems()
    {
        ShowBadges();
    }

    void ShowBadges()
    {
        List<GUIContent> badgeGUIContents = new List<GUIContent>();
		
		achievements = achievementMap.GetAchievementsList();

		if(achievements.Count == 0)
		{
			ShowZeroStateBadges();
			return;
		}
		
        // A locked badge shows defaultDisplayImage with an empty title. Only completed badges load
        // their thumbnail from the "Badges" cache, which OnDisable resets.
        for(int badge = 0; badge < achievements.Count; badge ++)
        {
			AchievementProgressResponse achievement = achievements[badge];
			AssetShortResponse displayImage = achievement.icon;
        
            Texture badgeDisplayImage = null;
            string title = string.Empty;

            if(achievement.completed)
            {
                ImageAsset asset = MenuManager.Instance.caches.GetAsset( "Badges", displayImage.thumbnailURL );
                badgeDisplayImage = asset.GetImage();
                title = achievement.title;
            }
            else
            {
                badgeDisplayImage = defaultDisplayImage;
            }

            badgeGUIContents.Add(new GUIContent(title, badgeDisplayImage));
        }

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
         
		// SelectionGrid returns the clicked index, or the index passed in when nothing is clicked.
		// badgesPerRow sets the number of columns, so 7 badges at 3 per row give rows of 3, 3 and
		// 1.
		selectedItem = GUILayout.SelectionGrid(selectedItem, badgeGUIContents.ToArray(), badgesPerRow, digitalLockerSytle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.ExpandHeight(false));
        GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();


       
        // A pick counts only while viewer.selected is true; on any other pass the selection and
        // showContent are cleared.
        if(selectedItem != -1 && selectedItem < badgeGUIContents.Count && viewer.selected )
        {
            Valtelor.ValtelorAPI.SendAnalytic( "Badge_Menu_Badge_Item_Pressed", achievements[selectedItem].achievementTierId );
            if(achievements[selectedItem].completed)
            {
                MenuManager.Instance["SelectedItem"] = achievements[selectedItem];
                MenuManager.Instance["SelectedItemType"] = "BADGE";
                showContent = true;
            }
            else
            {
                // For a locked badge, the alert is shown and the selection is dropped so the same
                // pick is not handled again.
                DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Default.Title"], LocalizationManager.Instance["Dialog.Alert.ContentLocked.Message"]);
                ResetSelectedItem();
            }
        }
        else
        {
            ResetSelectedItem();
        }
    }

    IEnumerator LoadBadges()
    {
        // Both flags are reset before the updater is touched, so messages from an earlier load
        // cannot count toward this one.
        runUpdate = false;
        endUpdate= false;

        DialogManager.Instance.ShowLoading(true, true, false, LocalizationManager.Instance["Dialog.Loading.Badges"]);

        UpdaterService.Instance.CancelAchievementCheck();
        // When the updater reports Idle, the first wait is skipped; otherwise the wait lasts until
        // BadgesComplete receives a message.
        if( UpdaterService.Instance.AchievementUpdateStatus == UpdaterService.Status.Idle)
        {
            runUpdate = true;
        }

        while (!runUpdate)
        {
            yield return new WaitForEndOfFrame();
        }

        UpdaterService.Instance.UpdateAchievements( accountId, true);

        while (!endUpdate)
        {
            yield return new WaitForEndOfFrame();
        }
        // The loading dialog is hidden only after the requested update has reported completion.
        DialogManager.Instance.HideDialog("LoadingDialog");
  
    }

    void BadgesComplete( MessageParams message )
    {
        // If the updater was busy, the first message sets runUpdate and the second sets endUpdate.
        // If it was idle, runUpdate is already true, so the first message sets endUpdate.
        if( !runUpdate )
        {
            runUpdate = true;
        }
        else
        {
            endUpdate = true;
        }

    }
}
