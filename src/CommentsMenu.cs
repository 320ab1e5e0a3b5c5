/*
 * Lists the comments on the level being previewed inside a scrolling container and lets the user
 * open a commenter's profile. Each row shows the commenter's profile image, a formatted line with
 * their name and comment text, and the comment date. OnEnable copies the level's comments into a
 * static list, and ShowResults, which Start registers as the scroll viewer's render callback,
 * draws that list on each pass. Tapping a row stores the commenter's account id on the menu
 * manager and navigates to the user profile menu.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class CommentsMenu : MonoBehaviour
{
    public Vector2 backButtonPosition;
    public ARRect windowRect;
    public ARRect bannerARRect;
    public ARRect navButtonARRect;
    public ARRect containerARRect;
    ARRect dummycontainerARRect;
    public ARRect scrollARRect;
    public ARRect profileImageARRect;
    public ARRect listButtonARRect;

	public ScrollViewer viewer;
    GUIStyle scrollViewDividerStyle;
    GUIStyle navButtonStyle;

    public Texture2D levelSeparator;
    /// <summary>
    /// This list is static and so shared by every instance; OnEnable clears it and refills it from
    /// the previewed level.
    /// </summary>
    private static List<Comment> searchResults = new List<Comment>();

    Vector2 scrollPosition;
    public Comment[] results;
    /// <summary>
    /// DisplayBegin and DisplayEnd step this page index, and OnEnable resets it to 0.
    /// </summary>
    int page;
    public int showResultCount = 5;

    void Awake()
	{
        // The menu starts switched off, so OnEnable loads comments only when the menu is shown.
        enabled = false;
	}

    void Start()
    {
        // The viewer's scroll area is nested in the container, and this menu's scroll rect is
        // nested in the viewer's.
        viewer.scrollARRect.parent = containerARRect;
        scrollARRect.parent = viewer.scrollARRect;

        viewer.onRenderList += ShowResults;
        scrollViewDividerStyle = MenuManager.Instance.menuSkin.FindStyle( "ScrollViewItem" );
        navButtonStyle = MenuManager.Instance.menuSkin.FindStyle( "NavButton" );
    }

    void OnEnable()
    {
        // The list is cleared first so that comments from a previously previewed level do not
        // remain.
        searchResults.Clear();

        // A missing level and a level without comments both end in an empty list, which
        // ShowResults draws as the zero state.
        if( MenuManager.Instance.levelToPreview != null )
        {
            if(MenuManager.Instance.levelToPreview.comments != null)
                results = MenuManager.Instance.levelToPreview.comments;
            else
                results = new Comment[0];
        }
        else
        {
            results = new Comment[0];
        }
        searchResults.AddRange(results);
        page = 0;

		if( MenuManager.Instance.levelToPreview != null )
			Valtelor.ValtelorAPI.SendAnalytic( Valtelor.AnalyticDefinedTags.Comments_Viewed, MenuManager.Instance.levelToPreview.gameLevelId );
    }

    void Update()
    {
        viewer.Update();
    }

    void OnGUI()
    {
        GUI.skin = MenuManager.Instance.menuSkin;
        GUI.depth = 0;
        GUI.Window(0, bannerARRect.GetRectAR(), BannerWindow, LocalizationManager.Instance["Menu.Comments.Banner.Title"], MenuManager.Instance.menuSkin.FindStyle("BannerWindow"));
        dummycontainerARRect = containerARRect.Duplicate();
        Rect r = dummycontainerARRect.GetRectAR();
        GUI.Window( 1, r, ContainerWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("ContainerWindow") );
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

        if (GUI.Button(navButtonARRect.GetRectAR( backButtonPosition ), LocalizationManager.Instance["Menu.Navigation.Back"], navButtonStyle))
        {
			DialogManager.Instance.HideDialog("LoadingDialog");
			MenuManager.Navigation.NavigateBack();
        }
    }

    void ContainerWindow( int id )
    {
        GUI.depth--;

        viewer.Render();
    }

    void ShowZeroState()
    {
        string zeroState = LocalizationManager.Instance["Menu.Comments.ZeroState"];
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

    void ShowResults()
    {
		GUIStyle titleStyle = MenuManager.Instance.menuSkin.FindStyle( "Subtitle" );
        GUIStyle imageStyle = MenuManager.Instance.menuSkin.FindStyle("Image");
        GUIStyle dateStyle = MenuManager.Instance.menuSkin.FindStyle("RightAlignedText");

		if(searchResults.Count == 0)
        {
		    ShowZeroState();
        }
        else
        {
            Rect pir = profileImageARRect.GetRectAR();
            int i = 0;
		    // The do-while loop runs only when Count is above zero, so index 0 always exists.
		    do
		    {
                Comment comment = searchResults[i];
                // The stored comment stays as received; each repaint shows it unescaped once.
                string commentText = WWW.UnEscapeURL( comment.comment );

                // All gaps are scaled from the profile image width: at 60 pixels, width/10 gives 6
                // pixels and width/6 gives 10 pixels.
                GUILayout.Space( pir.width / 10.0f );
                GUILayout.BeginVertical();
                GUILayout.BeginHorizontal(GUILayout.MaxWidth(scrollARRect.GetRectAR().width));
                Valtelor.ImageAsset asset = MenuManager.Instance.caches.GetAsset("ProfileImages", comment.owner.profileImage);
                GUILayout.Space( pir.width / 10.0f );
                GUILayout.Label(asset.GetImage(), imageStyle, GUILayout.Width(pir.width), GUILayout.Height(pir.height));
                GUILayout.Space( pir.width / 6.0f );
                GUILayout.Label(string.Format(LocalizationManager.Instance["Menu.Comments.Comment.Formatted"], comment.owner.display, commentText), titleStyle);
                GUILayout.Space( pir.width / 6.0f );
                GUILayout.Label(comment.createdDate.ToString(), dateStyle);
                GUILayout.Space( pir.width / 10.0f );
                GUILayout.EndHorizontal();
                GUILayout.Space( pir.width / 10.0f );
                GUILayout.Label( levelSeparator, GUIStyle.none, GUILayout.MaxWidth(scrollARRect.GetRectAR().width));
                GUILayout.EndVertical();

                // After EndVertical, the last rect is the whole row just laid out, including its
                // separator.
                Rect lastRect = GUILayoutUtility.GetLastRect();

                // A style-only button covers the row, and a click on it acts only while
                // viewer.selected is true.
                if (GUI.Button(lastRect, string.Empty, scrollViewDividerStyle ) && viewer.selected )
                {
                    GoToUserProfile(comment);
                }

                i ++;
            } while(i < searchResults.Count);
        }
    }
		
    void DisplayBegin()
    {
        float buttonHeight = listButtonARRect.GetRectAR().height;
		// The back-a-page button appears only when there are comments and the page is past the
		// first.
		if (searchResults.Count != 0 && page > 0)
		{
			if (GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.ShowMeMore"], navButtonStyle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.Height(buttonHeight)))
			{
				page--;
			}
		}
	}

    void DisplayEnd()
    {
        float buttonHeight = listButtonARRect.GetRectAR().height;
        // For example, with showResultCount 5 and 12 comments, page 0 gives 5 < 12 and page 1
        // gives 10 < 12, so the button shows; on page 2, 15 < 12 fails and the button is hidden.
        if(searchResults.Count != 0 && (page + 1) * showResultCount < searchResults.Count)
        {
            if (GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.ShowMeMore"], navButtonStyle, GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.Height(buttonHeight)))
            {
                page++;
            }
        }
    }

    void GoToUserProfile( Comment comment)
    {
        MenuManager.Instance["DeleteSearchCache"] = true;
        // The account id is stored as a string; BadgesMenu reads userProfileId back with
        // int.TryParse.
        MenuManager.Instance.userProfileId = comment.owner.accountId.ToString();
        MenuManager.Navigation.NavigateTo(MenuManager.Navigation.UserProfileMenu);
    }
}
