/*
 * Shows a Unity IMGUI menu that lists a user's connection groups, filtered by a search string, and
 * fetches the groups again each time the component is enabled. OnEnable works out the account id,
 * or restores the search text and scroll position when the menu is reached by going back, then
 * calls PerformGetGroups. getGroupsSuccess stores the response in respGroups, which OnGUI reads on
 * every GUI event. OnGUI draws the title bar, search, list and background windows, and drawList
 * and drawGroups lay out the rows. Choosing a row or Add saves the search string, scroll position
 * and account id as back parameters before navigating, so coming back restores them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services.Responses.Common;

public class GroupsListMenu : MonoBehaviour {
	/// <summary>
	/// Keys for the navigation back and forward stack parameters; saving and restoring must use the
	/// same key.
	/// </summary>
	private static string SEARCHSTRING = "Search_String";
	private static string SCROLL_POSITION = "Scroll_Position";
	private static string ACCOUNT_ID = "Account_ID";
	
	public ARRect windowRect;
	public ARRect rect_root;
	public ARRect rect_ListView;
	public ARRect rect_ListView_Row;
	public ARRect rect_ListView_List;
	public ARRect rect_ListView_Row_Name;
	public ARRect rect_ListView_Row_Number;
	public ARRect rect_ListView_Row_Arrow;
	public ARRect rect_ListView_Row_Underline;
	public ARRect searchARRect;
	public ARRect searchBarARRect;
	public ARRect searchButtonARRect;
	public ARRect rect_TitleBar;
	public Vector2 backButtonPosition;
	public Vector2 addButtonPosition;
	public ARRect navButtonARRect;
	public ARRect containerARRect;
	
	private ARRect dummycontainerARRect;
	private GUIStyle nameStyle;
	private GUIStyle numberStyle;
	private GUIStyle scrollViewDividerStyle;
	
	public Texture arrow;
	public Texture underline;
	public Texture empty;
	
	public Vector2 SearchBarDiff;
	
	public Texture2D searchTexture;
	/// <summary>
	/// Static, so every instance shares it; OnEnable clears it unless it is restored from the back
	/// stack.
	/// </summary>
	private static string searchString = string.Empty;
	private string userAccountId = null;

	private ScrollableView myScrollView = null;
	
	/// <summary>
	/// Stays null until the request completes; until then drawList shows the zero-state message.
	/// </summary>
	private ConnectionInfoResponse respGroups = null;
	/// <summary>
	/// Working copies of the row rects, recomputed at the start of each drawList and moved down by
	/// stepDownByRowHeight for each drawn row.
	/// </summary>
	private Rect rowRect;
	private Rect underlineRect;
	private Rect arrowRect;
	private Rect nameRect;
	private Rect numberRect;
	
	private void Awake()
	{
		// The component starts disabled, so OnEnable and its group request run only when something
		// later enables it.
		enabled = false;
	}
	
	// Use this for initialization
	void Start () {
		
		// Links the list rects into a chain: root, list view, list, row, then the row's name,
		// number, arrow and underline.
		rect_ListView.parent = rect_root;
		rect_ListView_List.parent = rect_ListView;
		rect_ListView_Row.parent = rect_ListView_List;
		rect_ListView_Row_Name.parent  = rect_ListView_Row;
		rect_ListView_Row_Number.parent = rect_ListView_Row;
		rect_ListView_Row_Arrow.parent = rect_ListView_Row;
		rect_ListView_Row_Underline.parent = rect_ListView_Row;
		myScrollView = GetComponent<ScrollableView>( );
		myScrollView.scrollPosition = new Vector2();
		
		// Start runs after the first OnEnable, when myScrollView was still null and OnEnable
		// skipped the scroll restore, so a back-stack scroll position is applied here instead.
		if(MenuManager.Instance.tempBackStackObject != null )
		{
			myScrollView.scrollPosition = MenuManager.Instance.tempBackStackObject.getVector2(SCROLL_POSITION);
		}
	}
	
	void OnEnable()
	{
		ValtelorAPI.SendAnalytic( AnalyticDefinedTags.MyProfile_Groups_Viewed );
		searchString = string.Empty;
		
		//setup styles
		nameStyle = new GUIStyle( MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium") );
		nameStyle.alignment = TextAnchor.MiddleLeft;
		numberStyle = new GUIStyle( MenuManager.Instance.menuSkin.FindStyle("SecondaryTextXSmall") );
		numberStyle.alignment = TextAnchor.MiddleLeft;
		scrollViewDividerStyle = MenuManager.Instance.menuSkin.FindStyle("ScrollViewItem");
	
		//reset scroll position if list view exists
		if( myScrollView != null )
		{
			myScrollView.scrollPosition = new Vector2();
		}
		
		// There are three cases: a forward parameter supplies the account id; with no stack object
		// the user's own profile id is used; on back the saved values are restored.
		if( MenuManager.Instance.tempBackStackObject == null )
		{
			if( MenuManager.Instance.tempForwardStackObject != null )
			{
				userAccountId = MenuManager.Instance.tempForwardStackObject.getString(ACCOUNT_ID);
			}
			else
			{
				userAccountId = MenuManager.Instance.userProfileId;
			}
		}
		else
		{
			//this occurs if we hit only a back button from some other menu without hitting forward at all
			Debug.Log("Response get bypassed because of on back");
			searchString = MenuManager.Instance.tempBackStackObject.getString(SEARCHSTRING);
			userAccountId = MenuManager.Instance.tempBackStackObject.getString(ACCOUNT_ID);
			if( myScrollView != null )
			{
				myScrollView.scrollPosition = MenuManager.Instance.tempBackStackObject.getVector2(SCROLL_POSITION);
			}
		}
		
		//always perform request on load
		PerformGetGroups();
	}
	
	void OnGUI() 
	{
		// OnGUI runs several times per frame (layout and repaint events), so everything here is
		// rebuilt on each call.
		GUI.skin = MenuManager.Instance.menuSkin;
		
		GUI.Window(1, rect_TitleBar.GetRectAR(), BannerWindow, LocalizationManager.Instance["Menu.GroupsList.Banner.Title"], MenuManager.Instance.menuSkin.FindStyle("BannerWindow"));
		
		// Makes a copy of the container moved by SearchBarDiff and shorter by the search bar
		// height, e.g. 600 tall with an 80 tall bar gives 520.
		dummycontainerARRect = containerARRect.Duplicate();
		dummycontainerARRect.screenPosition = dummycontainerARRect.screenPosition + SearchBarDiff;
		dummycontainerARRect.rect.height -= searchARRect.rect.height;
		
		GUI.Window(2, searchARRect.GetRectAR(), SearchWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("BannerWindow"));
		
		GUI.Window(3, rect_ListView.GetRectAR() , drawList, string.Empty, MenuManager.Instance.menuSkin.FindStyle("ContainerWindow")); 
		
		// The background window uses id 1000, and its callback pushes it behind the other windows.
		GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
	}
	
	void drawList(int id) 
	{
		GUI.depth--;
		
		rowRect = rect_ListView_Row.GetRectAR();
		underlineRect = rect_ListView_Row_Underline.GetRectAR();
		arrowRect = rect_ListView_Row_Arrow.GetRectAR();
		nameRect = rect_ListView_Row_Name.GetRectAR();
		numberRect = rect_ListView_Row_Number.GetRectAR();
		
		GUI.BeginGroup( rect_ListView_List.GetRectAR( ) );
		int listCount = 0;
		
		if(respGroups != null)
		{
			// The content height uses friendCount, not groups.Count, and ignores the search
			// filter: 12 with 80 tall rows gives 960.
			listCount+= respGroups.friendCount;
		}
		
		if( respGroups == null || respGroups.friendCount <= 0 ) 
		{
			ShowZeroState();
		}
		else
		{
			Rect scrollView = new Rect(0, 0, rowRect.width, listCount * rowRect.height);
			// Storing the returned position keeps the scroll offset across GUI events and frames.
			myScrollView.scrollPosition = GUI.BeginScrollView( rect_ListView_List.GetRectAR(), myScrollView.scrollPosition, scrollView, GUIStyle.none, GUIStyle.none );
			drawGroups();
			GUI.EndScrollView();    
		}
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Counts the connections whose display text contains searchString, ignoring case; an empty
	/// search counts every connection.
	/// </summary>
	int getLineCountForSection(ConnectionListResponse connectionList)
	{
		int count = connectionList.getConnectionsCount();
		int linecount = 0;
		
		for(int i = 0; i < count; i++)
		{
			string display = connectionList.getConnection(i).getDisplay();
			if ( !Contains(display,searchString,StringComparison.OrdinalIgnoreCase) )
				continue;
			linecount++;
		}
		
		return linecount;
	}
	bool Contains(string str, string value, StringComparison comparisonType)
	{
		// IndexOf returns 0 for an empty value, so an empty search string matches every string.
		return str.IndexOf(value, comparisonType) >= 0;
	}
	
	void drawGroups()
	{
		if(respGroups != null)
		{
			if(respGroups.friendCount <= 0)
			{
				ShowZeroState();
			}
			else
			{
				int count = respGroups.groups.Count;
				
				for(int i = 0;i < count; i++)
				{
					string display = respGroups.groups[i].getName();
					// A group is kept if its name or its connection count as text matches; a
					// search for "3" matches a group with 13 connections.
					if ( !Contains(display,searchString,StringComparison.OrdinalIgnoreCase)  && !Contains(respGroups.groups[i].getConnectionsCount().ToString(),searchString,StringComparison.OrdinalIgnoreCase)) 
						continue;
					
					GUI.DrawTexture(underlineRect,underline);
					GUI.DrawTexture(arrowRect,arrow);
					GUI.Label( nameRect, display, nameStyle);
					GUI.Label( numberRect, LocalizationManager.Instance["Menu.GroupsList.UserCount.Formatted", respGroups.groups[i].getConnectionsCount()], numberStyle );
					GUI.DrawTexture(underlineRect,underline);
	
					// An invisible button covers the whole row, and a click only counts while
					// myScrollView.selected is true.
					if( GUI.Button( rowRect, empty, scrollViewDividerStyle ) && myScrollView.selected )
					{
						Debug.Log("Clicked Group: " + display);
						
						// These back parameters are what the back branch of OnEnable reads, so
						// they restore the filter, scroll offset and account.
						MenuManager.Navigation.SetBackParameter( SEARCHSTRING, searchString);
						MenuManager.Navigation.SetBackParameter( SCROLL_POSITION, myScrollView.scrollPosition);
						MenuManager.Navigation.SetBackParameter( ACCOUNT_ID, userAccountId);
						
						MenuManager.Navigation.SetForwardParameter(GroupDetailMenu.TITLE,respGroups.groups[i].getName());
					
						// The detail menu gets its own copy of this group's connection list.
						MenuManager.Navigation.SetForwardParameter(GroupDetailMenu.CONNECTIONS,new List<ConnectionResponse>(respGroups.groups[i].connections));	
						
						ValtelorAPI.SendAnalytic( AnalyticDefinedTags.Group_Previewed, respGroups.groups[i].connectionGroupId );
						
						MenuManager.Navigation.NavigateTo(MenuManager.Navigation.GroupDetailMenu, true);
					}
					
					// Only drawn rows move the rects down, so filtered rows stay packed: with 80
					// tall rows, the third match is drawn at y = 160.
					stepDownByRowHeight();
				}
			}
		}
		else
		{
			ShowZeroState();
		}
	}
	
	/// <summary>
	/// Flexible spaces on both sides, horizontally and vertically, centre the message in the
	/// current group.
	/// </summary>
	private void ShowZeroState()
	{
		string zeroMsg = LocalizationManager.Instance[ "Menu.GroupsList.ZeroState", LocalizationManager.Instance[ "Menu.GroupsList.Button.Add" ] ];
		GUIStyle zeroStyle = MenuManager.Instance.menuSkin.FindStyle("MiddleCenterText");
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.Label( zeroMsg, zeroStyle );
		GUILayout.FlexibleSpace();	
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();	
		GUILayout.EndHorizontal();
	}
	
	private void stepDownByRowHeight()
	{
		// Every rect moves by the same row height, so their offsets within the row are kept.
		rowRect.y += rowRect.height;
		underlineRect.y += rowRect.height;
		arrowRect.y += rowRect.height;
		nameRect.y += rowRect.height;
		numberRect.y += rowRect.height;
	}
	
	private void BackgroundWindow( int id )
	{
		// Lowers the depth and sends this window to the back so it never covers the banner, search
		// or list.
		GUI.depth--;
		GUI.BringWindowToBack( id );
	}
	
	private void BannerWindow( int id )
	{
		GUI.depth--;
		GUIStyle buttonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
		
		if( GUI.Button( navButtonARRect.GetRectAR(backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Back"], buttonStyle ) == true )
		{
			// A request may still be running, so its loading dialog is hidden before going back.
			DialogManager.Instance.HideDialog( typeof( LoadingDialog ).ToString() );
			MenuManager.Instance.onBack();
		}
		
		if( GUI.Button( navButtonARRect.GetRectAR(addButtonPosition), LocalizationManager.Instance["Menu.GroupsList.Button.Add"], buttonStyle ) == true )
		{
			// Saves the same state as a row click so that coming back from the create menu
			// restores it.
			MenuManager.Navigation.SetBackParameter( SEARCHSTRING, searchString);
			MenuManager.Navigation.SetBackParameter( SCROLL_POSITION, myScrollView.scrollPosition);
			MenuManager.Navigation.SetBackParameter( ACCOUNT_ID, userAccountId);
			
			MenuManager.Navigation.NavigateTo( MenuManager.Navigation.CreateGroupMenu, true );
		}
	}
	
	private void SearchWindow(int id)
	{
		// Each GUI event writes the edited text straight back to the static searchString, limited
		// to 20 characters; drawGroups uses it in the same frame.
		searchString = GUI.TextField( searchBarARRect.GetRectAR(), searchString, 20 );
		if(GUI.Button( searchButtonARRect.GetRectAR(),  searchTexture, MenuManager.Instance.menuSkin.FindStyle("NavButton")))
		{
			// The search icon button clears the filter, which shows every group again.
			searchString = string.Empty;
		}
	}
	
	/// <summary>
	/// Builds the request with a handler for each outcome: begin and end show and hide loading,
	/// completion stores the data, error shows a server alert, failure a no-internet alert, and
	/// invalid an invalid-data alert.
	/// </summary>
	private void PerformGetGroups()
	{
		GetGroupsRequest getGroupsRequest = new GetGroupsRequest();
		getGroupsRequest.OnRequestBegin += ( APIRequest obj ) => DialogManager.Instance.ShowLoading( obj );
		getGroupsRequest.OnRequestEnd += ( APIRequest obj ) => DialogManager.Instance.HideLoading( obj );
		getGroupsRequest.OnRequestCompletion += getGroupsSuccess;
		getGroupsRequest.OnRequestError += ServerDown;
		getGroupsRequest.OnRequestFailed += ( APIRequest obj ) => DialogManager.Instance.ShowAlert( LocalizationManager.Instance[ "Dialog.Alert.NoInternet.Title" ], LocalizationManager.Instance[ "Dialog.Alert.NoInternet.Message" ] );
		getGroupsRequest.OnRequestInvalid += ( APIRequest obj ) => DialogManager.Instance.ShowAlert( LocalizationManager.Instance[ "Dialog.Alert.InvalidData.Title" ], LocalizationManager.Instance[ "Dialog.Alert.InvalidIdentifier.Message" ] );
		getGroupsRequest.ExternalData = new APILoadingData( true, true, true, LocalizationManager.Instance[ "API.Load.GetGroups" ] );
		ValtelorAPI.GetGroupsList( getGroupsRequest );
	}
	
	private void getGroupsSuccess( APIRequest request ) 
	{
		// The response is assigned before the validity check, so an invalid response still becomes
		// what drawList draws.
		respGroups = request.GetResponse<ConnectionInfoResponse>();
		if (respGroups != null)
		{
			if (respGroups.valid) 
			{
			}
			else 
			{
				System.Action errorCallback = delegate()
				{
				};
				
				// Shows a two-second notice with a callback that does nothing.
				DialogManager.Instance.ShowTimedDialog( 2f, LocalizationManager.Instance[ "Dialog.Timed.Issue.GetGroups" ], errorCallback);
				
				if(respGroups.message.Length > 0) 
				{
					Debug.Log(respGroups.message.ToString());
				}
			}
		}
	}

	/// <summary>
	/// Bound to OnRequestError; it shows the server-unavailable alert and leaves respGroups
	/// unchanged.
	/// </summary>
	private void ServerDown( APIRequest request )
	{
		DialogManager.Instance.ShowAlert( LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"] );
	}
	
}
