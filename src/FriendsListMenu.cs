/*
 * Draws a scrollable, searchable friends screen with Unity's immediate-mode GUI, grouping the
 * viewed account's connections into collapsible Friends, Pending, Following and Blocked sections.
 * When the component is enabled, it either requests each section's connection list from the
 * service API or restores the lists, expanded flags, search text, scroll position and account id
 * saved on the navigation back stack. Completion handlers store each response in a field, and
 * drawList reads those fields on every GUI pass. Profile pictures are downloaded on demand by a
 * coroutine into per-section texture arrays, which OnDisable destroys.
 */
using UnityEngine; 
using System.Collections;
using Valtelor;

public class FriendsListMenu : MonoBehaviour
{
	//	FRIENDS MENU IDENTIFIERS
	private static string FRIENDSLIST_INFO = "Friends_List_Info";
	private static string FRIENDS_EXPANDED = "Friends_Expanded";
	private static string PENDINGLIST_INFO = "PendingFriends_List_Info";
	private static string PENDING_EXPANDED = "Pending_Expanded";
	private static string FOLLOWINGLIST_INFO = "Following_List_Info";
	private static string FOLLOWING_EXPANDED = "Following_Expanded";
	private static string BLOCKEDLIST_INFO = "Blocked_List_Info";
	private static string BLOCKED_EXPANDED = "Blocked_Expanded";
	private static string SEARCHSTRING = "Search_String";
	private static string SCROLL_POSITION = "Scroll_Position";
	private static string ACCOUNT_ID = "Account_ID";

	//	Texture Array Handling
	private Texture2D[] myFriendsPics;
	private bool[] myFriendsPicsLoading;
	private Texture2D[] myPendingPics;
	private bool[] myPendingPicsLoading;
	private Texture2D[] myFollowingPics;
	private bool[] myFollowingPicsLoading;
	private Texture2D[] myBlockedPics;
	private bool[] myBlockedPicsLoading;

	//	Services Data
	private Valtelor.Services.Responses.Common.ConnectionListResponse respFriends;
	/// <summary>
	/// One connection list per section. Null means not yet fetched or restored: OnEnable uses that
	/// to decide whether to send a request, and drawList shows a count of 0 for it.
	/// </summary>
	private Valtelor.Services.Responses.Common.ConnectionListResponse respPending;
	private Valtelor.Services.Responses.Common.ConnectionListResponse respBlocked;
	private Valtelor.Services.Responses.Common.ConnectionListResponse respFollowing;

	//	User Account Data
	private string userAccountId;

	//	Variables for object preperation
	private ScrollableView myScrollView;
	/// <summary>
	/// Working copies of the row layout rects. drawList recomputes them from the ARRect fields at
	/// the start of each pass, and stepDownByRowHeight moves them down as each row is drawn.
	/// </summary>
	private Rect rowRect;
	private Rect picRect;
	private Rect underlineRect;
	private Rect arrowRect;
	private Rect friendArrowRect;
	private Rect nameRect;
	private Rect dividerTitleRect;

	//	Expanded Variables
	private bool expandedFriends = true; // Friends Expanded
	/// <summary>
	/// Friends, Following and Pending start open and Blocked starts closed. OnEnable resets these
	/// defaults unless it restores them from the back stack.
	/// </summary>
	private bool expandedFollowing = true; // Following Expanded
	private bool expandedPending = true; // Pending Expanded
	private bool expandedBlocked = false; // Blocked Expanded


	//	Styles
	private GUIStyle nameStyle;
	private GUIStyle middleCenterText;
	private GUIStyle emptyStyle = new GUIStyle(); //This is a possible solution for having empty buttons
	private GUIStyle scrollViewDividerStyle;

	//	Regular Variables
	private bool isLoggedInUsersFriendList;
	/// <summary>
	/// Filter text typed in SearchWindow. Rows whose display name does not contain it are skipped
	/// both when counting lines and when drawing.
	/// </summary>
	private static string searchString = string.Empty;

	//	AR Rect Variables
	public ARRect windowRect;
	public ARRect rect_root;
	public ARRect rect_ListView;
	public ARRect rect_ListView_Row;
	public ARRect rect_ListView_List;
	public ARRect rect_ListView_Row_Pic;
	public ARRect rect_ListView_Row_Name;
	public ARRect rect_ListView_Row_Arrow;
	public ARRect rect_ListView_Row_FriendArrow;
	public ARRect rect_ListView_Row_Underline;
	public ARRect searchARRect;
	public ARRect searchBarARRect;
	public ARRect searchButtonARRect;
	public ARRect rect_TitleBar;
	public Vector2 backButtonPosition;
	public Vector2 editButtonPosition;
	public ARRect navButtonARRect;
	public ARRect dividerTitleARRect;
	public ARRect containerARRect; //hack to create a modified view when the search bar goes up
	private ARRect dummycontainerARRect; 

	//	Public Objects
	public Texture2D emptyProfilePicture;
	public Texture arrow;
	public Texture underline;
	public Texture empty;
	public Texture2D arrowDownForDivider;
	public Texture2D arrowUpForDivider;

	//	Public Variables
	public Vector2 SearchBarDiff;
	public Texture2D searchTexture;

	/// <summary>
	/// Starts disabled, so nothing is fetched or drawn until the component is enabled.
	/// </summary>
	void Awake()
	{
		this.enabled = false;
	}

	/// <summary>
	/// Links each row part's ARRect to its parent, so their rects are computed relative to the row,
	/// the list and the root. On the first activation OnEnable runs before Start, so myScrollView
	/// is still null there; Start fetches it and repeats the back-stack scroll restore.
	/// </summary>
	void Start()
	{
		rect_ListView.parent = rect_root;
		rect_ListView_List.parent = rect_ListView;
		rect_ListView_Row.parent = rect_ListView_List;
		rect_ListView_Row_Pic.parent = rect_ListView_Row;
		rect_ListView_Row_Name.parent = rect_ListView_Row;
		rect_ListView_Row_Arrow.parent = rect_ListView_Row;
		rect_ListView_Row_FriendArrow.parent = rect_ListView_Row;
		rect_ListView_Row_Underline.parent = rect_ListView_Row;
		dividerTitleARRect.parent = rect_ListView_Row;

		myScrollView = GetComponent<ScrollableView>();
		myScrollView.scrollPosition = new Vector2 (); // Initialize scroll position

		//	Retreiving scroll position if back button is pressed
		if(MenuManager.Instance.tempBackStackObject != null)
		{
			myScrollView.scrollPosition = MenuManager.Instance.tempBackStackObject.getVector2(SCROLL_POSITION);
		}
	}

	//  Initialize by calling all seperate services for each friend identification
	void OnEnable()
	{
		//	Resetting Variables
		respFriends = null;
		// Drops all cached lists and pictures so that a re-enable never shows another account's
		// data. The fetch checks at the end of OnEnable rely on these nulls.
		myFriendsPics = null;
		myFriendsPicsLoading = null;
		expandedFriends = true;

		respPending = null;
		myPendingPics = null;
		myPendingPicsLoading = null;
		expandedPending = true;

		respFollowing = null;
		myFollowingPics = null;
		myFollowingPicsLoading = null;
		expandedFollowing = true;

		respBlocked = null;
		myBlockedPics = null;
		myBlockedPicsLoading = null;
		expandedBlocked = false;

		searchString = string.Empty;

		middleCenterText = MenuManager.Instance.menuSkin.FindStyle("SecondaryTextSmall");
		middleCenterText = MenuManager.Instance.menuSkin.FindStyle("SecondaryTextSmall");
		nameStyle = MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium");
		scrollViewDividerStyle = MenuManager.Instance.menuSkin.FindStyle("ScrollViewItem");

		// Null on the very first enable because Start has not run yet. On later enables this
		// resets the scroll to the top before a possible restore.
		if(myScrollView != null)
		{
			myScrollView.scrollPosition = new Vector2 ();  //ReInitializes scroll position
		}

		// With no back-stack object, the screen shows the profile id stored on MenuManager and
		// fetches fresh lists. With one, it restores the lists and UI state that drawConnections
		// saved, so the fetches below are skipped for every response that comes back non-null. A
		// response that was still null when saved is fetched again.
		if (MenuManager.Instance.tempBackStackObject == null) {
			userAccountId = MenuManager.Instance.userProfileId;
		} else {
			Debug.Log ("Response get bypassed because of on back");
			respFriends = MenuManager.Instance.tempBackStackObject.getConnectionListResponse (FRIENDSLIST_INFO);
			expandedFriends = MenuManager.Instance.tempBackStackObject.getBool (FRIENDS_EXPANDED);
			respPending = MenuManager.Instance.tempBackStackObject.getConnectionListResponse (PENDINGLIST_INFO);
			expandedPending = MenuManager.Instance.tempBackStackObject.getBool (PENDING_EXPANDED);
			respFollowing = MenuManager.Instance.tempBackStackObject.getConnectionListResponse (FOLLOWINGLIST_INFO);
			expandedFollowing = MenuManager.Instance.tempBackStackObject.getBool (FOLLOWING_EXPANDED);
			respBlocked = MenuManager.Instance.tempBackStackObject.getConnectionListResponse (BLOCKEDLIST_INFO);
			expandedBlocked = MenuManager.Instance.tempBackStackObject.getBool (BLOCKED_EXPANDED);
			searchString = MenuManager.Instance.tempBackStackObject.getString (SEARCHSTRING);
			userAccountId = MenuManager.Instance.tempBackStackObject.getString (ACCOUNT_ID);

			//	Retreiving scroll position if back button is pressed
			if (myScrollView != null) {
				myScrollView.scrollPosition = MenuManager.Instance.tempBackStackObject.getVector2 (SCROLL_POSITION);
			}
		}
		
		//	Send Analytics
		if (userAccountId.Equals (MenuManager.Instance.LoginAccountId.ToString ()) || userAccountId.Equals (string.Empty)) {
			// An empty id is treated as the logged-in user's own list. For another account the
			// analytic carries that account's numeric id, and it is skipped when the id does not
			// parse as a long.
			isLoggedInUsersFriendList = true;
			ValtelorAPI.SendAnalytic (AnalyticDefinedTags.MyProfile_Friends_Viewed);
		} else {
			isLoggedInUsersFriendList = false;
			long connectionAccountId;
			if (long.TryParse (userAccountId, out connectionAccountId)) {
				ValtelorAPI.SendAnalytic (AnalyticDefinedTags.TheirProfile_Friends_Viewed, connectionAccountId);
			}
		}
	
		//  Fetch the list of friends
		if (respFriends == null) {
			// Friends are fetched for any account. The other three sections are requested only for
			// the user's own list, which matches what drawList shows.
			performGetFriends (userAccountId, Valtelor.Filters.FRIENDS);
		}
		if (respFollowing == null && isLoggedInUsersFriendList) {
			performGetFriends (userAccountId, Valtelor.Filters.FOLLOWING);
		}
		if (respPending == null && isLoggedInUsersFriendList) {
			performGetFriends (userAccountId, Valtelor.Filters.PENDING);
		}
		if (respBlocked == null && isLoggedInUsersFriendList) {
			performGetFriends (userAccountId, Valtelor.Filters.BLOCKED);
		}
	}

	void OnDisable()
	{
		//	Clearing Textures
		destroyPics (myFriendsPics);
		destroyPics (myPendingPics);
		destroyPics (myFollowingPics);
		destroyPics (myBlockedPics);
		myFriendsPics = null;
		myFriendsPicsLoading = null;
		myPendingPics = null;
		myPendingPicsLoading = null;
		myFollowingPics = null;
		myFollowingPicsLoading = null;
		myBlockedPics = null;
		myBlockedPicsLoading = null;
	}

	/// <summary>
	/// Destroys every texture in a cache. Null arrays and empty slots, meaning pictures that never
	/// loaded, are skipped.
	/// </summary>
	public static void destroyPics(Texture2D[] pics)
	{
		if (pics == null) return;
		for (int i = 0; i < pics.Length; i++) {
			if (pics[i] != null) Destroy (pics[i]);
		}
	}

	/// <summary>
	/// Builds one connection request for the given account and filter, sorted by the display field,
	/// and sends it. Results arrive later through the filter's completion handler, so drawList must
	/// cope with null responses in the meantime.
	/// </summary>
	private void performGetFriends(string id, Valtelor.Filters filter)
	{
		ConnectionGetRequest req = new ConnectionGetRequest ();

		// The server-side search is left empty; filtering by searchString happens locally while
		// drawing.
		req.SearchString = string.Empty;

		long connectionAccountId;
		// If the id does not parse, for example when it is empty, ConnectionAccountId keeps its
		// default value.
		if (long.TryParse (id, out connectionAccountId)) {
			req.ConnectionAccountId = connectionAccountId;
		}
		req.FilterOption = filter.ToString ();
		req.SortingOption = SortFields.DISPLAY.ToString ();

		//  Setup actions for this request
		req.OnRequestBegin += (obj) => {
			DialogManager.Instance.ShowLoading(obj);
		};
		
		req.OnRequestEnd += (obj) => {
			DialogManager.Instance.HideLoading(obj);
		};

		// Each filter binds its own completion handler, so the response lands in the matching
		// field. A filter outside these four gets no completion handler.
		if (filter == Valtelor.Filters.FRIENDS) {
			req.OnRequestCompletion += fetchFriendsSuccess;
			req.ExternalData = new APILoadingData (true, true, true, LocalizationManager.Instance ["API.Load.GetFriendsList"]);
		} else if (filter == Valtelor.Filters.PENDING) {
			req.OnRequestCompletion += fetchPendingSuccess; 
			req.ExternalData = new APILoadingData (true, true, true, LocalizationManager.Instance ["API.Load.GetFriendsList"]);
		} else if (filter == Valtelor.Filters.BLOCKED) {
			req.OnRequestCompletion += fetchBlockedSuccess;
			req.ExternalData = new APILoadingData (true, true, true, LocalizationManager.Instance ["API.Load.GetFriendsList"]);
		} else if (filter == Valtelor.Filters.FOLLOWING) {
			req.OnRequestCompletion += fetchFollowingSuccess;
			req.ExternalData = new APILoadingData (true, true, true, LocalizationManager.Instance ["API.Load.GetFriendsList"]);
		}

		// The error, failure and invalid-request cases only show a dialog. The section's response
		// stays null and is not requested again until the next OnEnable.
		req.OnRequestError +=  (obj) => { 
			DialogManager.Instance.ShowAlert( LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Title"], LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
		};
		
		req.OnRequestFailed +=  (obj) => {
			DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoInternet"], () => {}); 
		};
		
		req.OnRequestInvalid +=  (obj) => { 
			DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Please Provide a DeviceID and AccountID"],() => {});
		};

		ValtelorAPI.ConnectionGet(req);

		// These analytics are sent when the request is issued, not when it completes, so one set
		// is recorded per section requested.
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get);
		if (isLoggedInUsersFriendList) {
			ValtelorAPI.SendAnalytic (AnalyticDefinedTags.MyProfile_Friends_Searched);
		} else {
			long profileAccountId;
			if (long.TryParse (userAccountId, out profileAccountId)) {
				ValtelorAPI.SendAnalytic (AnalyticDefinedTags.TheirProfile_Friends_Searched, profileAccountId);
			}
		}

	}//performGetFriends

	/// <summary>
	/// Runs on completion of the friends request whether the response is valid or not. An invalid
	/// response is still stored and drawn. A null response leaves the section showing 0 and is not
	/// fetched again while the screen stays enabled.
	/// </summary>
	private void fetchFriendsSuccess(Valtelor.APIRequest request)
	{
		respFriends = request.GetResponse<Valtelor.Services.Responses.Common.ConnectionListResponse>();
		if(respFriends != null)
		{
			if(respFriends.valid == true)
			{
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Success);
			}
			else
			{
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Failed);
				DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.Issue.GetFriends"],() => {});
				if(respFriends.message.Length > 0)
				{
					Debug.Log(respFriends.message.ToString());
				}
			}
		}
	}//fetchFriendsSuccess	
	
	/// <summary>
	/// Same flow as fetchFriendsSuccess for the pending list, with its own issue dialog.
	/// </summary>
	private void fetchPendingSuccess(Valtelor.APIRequest request)
	{
		respPending = request.GetResponse<Valtelor.Services.Responses.Common.ConnectionListResponse>();
		if(respPending != null)
		{
			if(respPending.valid == true)
			{
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Success);
			}
			else
			{
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Failed);
				DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.Issue.GetPendingFriends"],() => {});
				if(respPending.message.Length > 0)
				{
					Debug.Log(respPending.message.ToString());
				}
			}
		}
	}//fetchPendingSuccess

	/// <summary>
	/// Same flow as fetchFriendsSuccess for the blocked list.
	/// </summary>
	private void fetchBlockedSuccess(Valtelor.APIRequest request)
	{
		respBlocked = request.GetResponse<Valtelor.Services.Responses.Common.ConnectionListResponse>();
		if(respBlocked != null)
		{
			if(respBlocked.valid == true)
			{
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Success);
			}
			else
			{
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Failed);
				DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.Issue.GetBlockedUsers"],() => {});
				if(respBlocked.message.Length > 0)
				{
					Debug.Log(respBlocked.message.ToString());
				}
			}
		}
	}//fetchBlockedSuccess
	
	/// <summary>
	/// Same flow as fetchFriendsSuccess for the following list.
	/// </summary>
	private void fetchFollowingSuccess(Valtelor.APIRequest request)
	{
		respFollowing = request.GetResponse<Valtelor.Services.Responses.Common.ConnectionListResponse>();
		if(respFollowing != null)
		{
			if(respFollowing.valid == true)
			{
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Success);
			}
			else
			{
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Failed);
				DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.Issue.GetFollowingUsers"],() => {});
				if(respFollowing.message.Length > 0)
				{
					Debug.Log(respFollowing.message.ToString());
				}
			}
		}
	}//fetchFollowingSuccess

	/// <summary>
	/// Draws four windows on every GUI event: the title bar with the back button, the search bar,
	/// the list, and a full-screen background that BackgroundWindow pushes behind the others.
	/// Distinct window ids keep each window separate from frame to frame.
	/// </summary>
	void OnGUI()
	{
		GUI.skin = MenuManager.Instance.menuSkin;
		GUI.Window(1, rect_TitleBar.GetRectAR(), BannerWindow, LocalizationManager.Instance["Menu.FriendsList.Banner.Title"], MenuManager.Instance.menuSkin.FindStyle("BannerWindow"));
		dummycontainerARRect = containerARRect.Duplicate ();
		dummycontainerARRect.screenPosition = dummycontainerARRect.screenPosition + SearchBarDiff;
		dummycontainerARRect.rect.height -= searchARRect.rect.height;
		GUI.Window(2, searchARRect.GetRectAR(), SearchWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("BannerWindow"));
		GUI.Window(3, rect_ListView.GetRectAR(), drawList, string.Empty, MenuManager.Instance.menuSkin.FindStyle("ContainerWindow"));
		GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
	}//OnGUI

	/// <summary>
	/// Draws the sections in a fixed order inside a scroll view: Friends, then Pending, Following
	/// and Blocked for the user's own list. It counts rows first to size the scroll content, then
	/// draws them, and the two must agree: each header and each row that passes the search is one
	/// row height. Example: on the user's own list, with friends expanded, 5 friends of which 2
	/// match the search, and the other sections collapsed, the count is 2 + 4 headers = 6, so
	/// 60-pixel rows give 360 pixels of content.
	/// </summary>
	void drawList(int id)
	{
		GUI.depth--;

		//	Prepare Rects to Use
		rowRect = rect_ListView_Row.GetRectAR ();
		picRect = rect_ListView_Row_Pic.GetRectAR ();
		underlineRect = rect_ListView_Row_Underline.GetRectAR ();
		arrowRect = rect_ListView_Row_Arrow.GetRectAR ();
		friendArrowRect = rect_ListView_Row_FriendArrow.GetRectAR ();
		nameRect = rect_ListView_Row_Name.GetRectAR ();
		dividerTitleRect = dividerTitleARRect.GetRectAR();

		GUI.BeginGroup (rect_ListView_List.GetRectAR ());

		int totalLineCount = 0;
		if (respFriends != null) {
			//	If SECTION is open, loop through connectionlist and add to line count.
			if (expandedFriends) {
				totalLineCount += getLineCountForSection (respFriends);

				//	Instantiate lines within if section
				if (myFriendsPics == null) {
					myFriendsPics = new Texture2D[respFriends.getConnectionsCount ()];
					myFriendsPicsLoading = new bool[respFriends.getConnectionsCount ()];
				}
			}
		}
		// A section's header row is drawn before its response arrives, so it counts either way.
		totalLineCount++;

		if (respPending != null && isLoggedInUsersFriendList) {
			if (expandedPending) {
				totalLineCount += getLineCountForSection (respPending);
				if (myPendingPics == null) {
					myPendingPics = new Texture2D[respPending.getConnectionsCount ()];
					myPendingPicsLoading = new bool[respPending.getConnectionsCount ()];
				}
			}
		}
		// Header rows for Pending, Following and Blocked exist only on the user's own list, which
		// mirrors the isLoggedInUsersFriendList block in the drawing code.
		if (isLoggedInUsersFriendList) {
			totalLineCount++;
		}

		if (respFollowing != null && isLoggedInUsersFriendList) {
			if (expandedFollowing) {
				totalLineCount += getLineCountForSection (respFollowing);
				if (myFollowingPics == null) {
					myFollowingPics = new Texture2D[respFollowing.getConnectionsCount ()];
					myFollowingPicsLoading = new bool[respFollowing.getConnectionsCount ()];
				}
			}
		}
		if (isLoggedInUsersFriendList) {
			totalLineCount++;
		}

		if (respBlocked != null && isLoggedInUsersFriendList) {
			if (expandedBlocked) {
				totalLineCount += getLineCountForSection (respBlocked);
				if (myBlockedPics == null) {
					myBlockedPics = new Texture2D[respBlocked.getConnectionsCount ()];
					myBlockedPicsLoading = new bool[respBlocked.getConnectionsCount ()];
				}
			}
		}
		if (isLoggedInUsersFriendList) {
			totalLineCount++;
		}

		//	Set the required contents size to scroll view
		Rect viewRect = new Rect (0, 0, rowRect.width, totalLineCount * rowRect.height);
		
		//	ScrollView
		myScrollView.scrollPosition = GUI.BeginScrollView (rect_ListView_List.GetRectAR (), myScrollView.scrollPosition, viewRect, GUIStyle.none, GUIStyle.none);

		//	Compartment Friends ON AWAKE
		if (GUI.Button (rowRect, empty, emptyStyle) && myScrollView.selected) {
			// A header click toggles the section only when the scroll view's selected flag is set.
			// The button covers the whole header row and draws nothing itself.
			expandedFriends = !expandedFriends;
		}

		if (respFriends != null) {
			// The header label always shows the unfiltered connection count, not the number of
			// rows that match the search.
			GUI.Label (dividerTitleRect, LocalizationManager.Instance ["App.Users.Friends.Formatted", respFriends.getConnectionsCount ()], middleCenterText);
		} else {
			GUI.Label (dividerTitleRect, LocalizationManager.Instance ["App.Users.Friends.Formatted", 0], middleCenterText);
		}

		GUI.DrawTexture (underlineRect, underline);
		if (expandedFriends) {
			GUI.DrawTexture (arrowRect, arrowDownForDivider);
		} else {
			GUI.DrawTexture (arrowRect, arrowUpForDivider);
		}
		// Moves past the header so the section's first connection row lands below it.
		stepDownByRowHeight ();

		//	Adding Friends Users to Scroll View
		if (expandedFriends && respFriends != null && respFriends.getConnectionsCount () != 0) {
			drawConnections (respFriends, myFriendsPics, myFriendsPicsLoading, Valtelor.Filters.FRIENDS);
		}

		if (isLoggedInUsersFriendList) {
			//	Compartment Pending
			if (GUI.Button (rowRect, empty, emptyStyle) && myScrollView.selected) {
				expandedPending = !expandedPending;
			}

			if (respPending != null) {
				GUI.Label (dividerTitleRect, LocalizationManager.Instance ["App.Users.PendingFriends.Formatted", respPending.getConnectionsCount ()], middleCenterText);
			} else {
				GUI.Label (dividerTitleRect, LocalizationManager.Instance ["App.Users.PendingFriends.Formatted", 0], middleCenterText);
			}

			GUI.DrawTexture (underlineRect, underline);
			if (expandedPending) {
				GUI.DrawTexture (arrowRect, arrowDownForDivider);
			} else {
				GUI.DrawTexture (arrowRect, arrowUpForDivider);
			}
			stepDownByRowHeight ();

			//	Adding Pending Friends Users to Scroll View
			if (expandedPending && respPending != null && respPending.getConnectionsCount () != 0) {
				drawConnections (respPending, myPendingPics, myPendingPicsLoading, Valtelor.Filters.PENDING);
			}

			//	Compartment Following
			if (GUI.Button (rowRect, empty, emptyStyle) && myScrollView.selected) {
				expandedFollowing = !expandedFollowing;
			}

			if (respFollowing != null) {
				GUI.Label (dividerTitleRect, LocalizationManager.Instance ["App.Users.Following.Formatted", respFollowing.getConnectionsCount ()], middleCenterText);
			} else {
				GUI.Label (dividerTitleRect, LocalizationManager.Instance ["App.Users.Following.Formatted", 0], middleCenterText);
			}

			GUI.DrawTexture (underlineRect, underline);
			if (expandedFollowing) {
				GUI.DrawTexture (arrowRect, arrowDownForDivider);
			} else {
				GUI.DrawTexture (arrowRect, arrowUpForDivider);
			}
			stepDownByRowHeight ();

			//	Adding Following Users to Scroll View
			if (expandedFollowing && respFollowing != null && respFollowing.getConnectionsCount () != 0) {
				drawConnections (respFollowing, myFollowingPics, myFollowingPicsLoading, Valtelor.Filters.FOLLOWING);
			}

			//	Compartment Blocked
			if (GUI.Button (rowRect, empty, emptyStyle) && myScrollView.selected) {
				expandedBlocked = !expandedBlocked;
			}

			if (respBlocked != null) {
				GUI.Label (dividerTitleRect, LocalizationManager.Instance ["App.Users.Blocked.Formatted", respBlocked.getConnectionsCount ()], middleCenterText);
			} else {
				GUI.Label (dividerTitleRect, LocalizationManager.Instance ["App.Users.Blocked.Formatted", 0], middleCenterText);
			}

			GUI.DrawTexture (underlineRect, underline);
			if (expandedBlocked) {
				GUI.DrawTexture (arrowRect, arrowDownForDivider);
			} else {
				GUI.DrawTexture (arrowRect, arrowUpForDivider);
			}
			stepDownByRowHeight ();

			//	Adding Blocked Users to Scroll View
			if (expandedBlocked && respBlocked != null && respBlocked.getConnectionsCount () != 0) {
				drawConnections (respBlocked, myBlockedPics, myBlockedPicsLoading, Valtelor.Filters.BLOCKED);
			}
		}
		// The scroll view and the group are closed in the reverse of the order they were opened,
		// which keeps Unity's GUI clip stack balanced.
		GUI.EndScrollView ();
		
		GUI.EndGroup ();
	}//drawList

	/// <summary>
	/// Counts the connections whose display name contains searchString, ignoring case. An empty
	/// search matches every name, because IndexOf with an empty value returns 0. Example: for names
	/// Ann, Bob and Dan and the search "an", Ann and Dan match, giving 2.
	/// </summary>
	private int getLineCountForSection(Valtelor.Services.Responses.Common.ConnectionListResponse connectionList)
	{
		int totalConnections = connectionList.getConnectionsCount ();
		int localLineCount = 0;
		for (int i = 0; i < totalConnections; i++) {
			string display = connectionList.getConnection(i).getDisplay();
			//	Search Functionality
			if(!Contains(display,searchString, System.StringComparison.OrdinalIgnoreCase)) continue;
			localLineCount++;
		}
		return localLineCount;
	}//getLineCountForSection

	/// <summary>
	/// Returns true when value occurs anywhere in str under the given comparison; IndexOf returns
	/// -1 when there is no match.
	/// </summary>
	private bool Contains(string str, string value, System.StringComparison comparisonType) 
	{ 
		return str.IndexOf(value, comparisonType) >= 0;
	}

	/// <summary>
	/// Draws one row per connection that passes the search filter, using i from the unfiltered list
	/// to index the picture and loading arrays. Filtered-out rows do not step the rects down, which
	/// is why getLineCountForSection applies the same test.
	/// </summary>
	private void drawConnections(Valtelor.Services.Responses.Common.ConnectionListResponse connectionList, Texture2D[] picList, bool[] loadingList, Valtelor.Filters filter) 
	{
		if (connectionList != null && connectionList.connections != null) {
			int connectionCount = connectionList.getConnectionsCount ();
			for (int i = 0; i < connectionCount; i++) {
				string display = connectionList.getConnection(i).getDisplay();

				//	Search Functionality
				if(!Contains(display,searchString, System.StringComparison.OrdinalIgnoreCase)) continue;

				if(picList != null)
				{	
					// A picture slot has three states. A loaded texture is drawn. A non-empty
					// image URL with no download started starts one and draws nothing on this
					// pass. Otherwise, meaning there is no URL or a download is in progress, the
					// placeholder is drawn.
					if (picList[i] != null) {
						GUI.DrawTexture (picRect, picList [i], ScaleMode.ScaleToFit);
					} else if (!connectionList.getConnection(i).getProfileImage().Equals(string.Empty) && !loadingList[i]) {
						// Marked before the coroutine starts, so later GUI passes, of which there
						// can be several per frame, do not start the same download again.
						loadingList[i] = true;
						WWW image = new WWW(connectionList.getConnection(i).getProfileImage());
						StartCoroutine(PerformLoadImage(image, picList[i], i, filter));
					}

					else{
						GUI.DrawTexture(picRect, emptyProfilePicture);
					}
				}

				GUI.DrawTexture (friendArrowRect, arrow);
				GUI.Label (nameRect, display, nameStyle);
				GUI.DrawTexture(underlineRect, underline);

				// A click on the row, accepted only when the scroll view's selected flag is set,
				// opens that connection's profile.
				if (GUI.Button (rowRect, empty, scrollViewDividerStyle) && myScrollView.selected) {
					Debug.Log("Clicked Friend #" + i + " : " + connectionList.getConnection(i).getConnectionAccountId());
					// The chosen id is stored on MenuManager, which OnEnable reads when a screen
					// opens without a back-stack object.
					MenuManager.Instance.userProfileId = connectionList.getConnection(i).getConnectionAccountId();

					//Local Storage to reformat the scroll view
					MenuManager.Navigation.SetBackParameter(FRIENDSLIST_INFO, respFriends);
					// Every section's response and expanded flag, plus the search text, scroll
					// position and viewed account id, are saved whichever section was clicked, so
					// returning restores this screen without fetching the lists again.
					MenuManager.Navigation.SetBackParameter(FRIENDS_EXPANDED, expandedFriends);
					MenuManager.Navigation.SetBackParameter(PENDINGLIST_INFO, respPending);
					MenuManager.Navigation.SetBackParameter(PENDING_EXPANDED, expandedPending);
					MenuManager.Navigation.SetBackParameter(FOLLOWINGLIST_INFO, respFollowing);
					MenuManager.Navigation.SetBackParameter(FOLLOWING_EXPANDED, expandedFollowing);
					MenuManager.Navigation.SetBackParameter(BLOCKEDLIST_INFO, respBlocked);
					MenuManager.Navigation.SetBackParameter(BLOCKED_EXPANDED, expandedBlocked);
					MenuManager.Navigation.SetBackParameter(SEARCHSTRING, searchString);
					MenuManager.Navigation.SetBackParameter(SCROLL_POSITION, myScrollView.scrollPosition);
					MenuManager.Navigation.SetBackParameter(ACCOUNT_ID, userAccountId);

					//  Check if account id is the same as ours else go to UserProfileMenu
					if (MenuManager.Instance.userProfileId.Equals(MenuManager.Instance.LoginAccountId.ToString())) //My User Profile == Profile Menu
					{
						// The logged-in account's own entry goes to the profile menu and any other
						// account goes to the user profile menu; the ids are compared as strings.
						MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ProfileMenu, true);
					}
					else // Other User Profiles == User Profile Menu
					{
						MenuManager.Navigation.NavigateTo(MenuManager.Navigation.UserProfileMenu, true);
					}
				}//friends name button

				// Steps down once per drawn connection, keeping the drawing in line with the row
				// count used for the scroll height.
				stepDownByRowHeight();
			}//for
		}//if
	}//drawConnections

	private void stepDownByRowHeight()
	{
		// rowRect.y changes first, but only its height is read afterwards, so every later line
		// still adds the same amount.
		rowRect.y += rowRect.height;
		picRect.y += rowRect.height;
		underlineRect.y += rowRect.height;
		arrowRect.y += rowRect.height;
		friendArrowRect.y += rowRect.height;
		nameRect.y += rowRect.height;
		dividerTitleRect.y += rowRect.height;
	}//stepDownByRowHeight

	//	WINDOWS
	void BackgroundWindow(int id)
	{
		GUI.depth--;
		// Pushes the background window behind the title, search and list windows on every pass.
		GUI.BringWindowToBack(id);
	}//BackgroundWindow

	void BannerWindow(int id)
	{
		GUI.depth--;
		GUIStyle backButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
		if(GUI.Button(navButtonARRect.GetRectAR(backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Back"], backButtonStyle))
		{
			// Hides any loading dialog left open by a request in progress before leaving the
			// screen.
			DialogManager.Instance.HideDialog("LoadingDialog");
			MenuManager.Instance.onBack();
		}//Back
	}//BannerWindow
	
	void SearchWindow(int id)
	{
		//	Searchbar
		searchString = GUI.TextField (searchBarARRect.GetRectAR (), searchString, 20);
		// The text field caps the search at 20 characters. This button clears it, which makes
		// every row match again.
		if (GUI.Button (searchButtonARRect.GetRectAR (), searchTexture, MenuManager.Instance.menuSkin.FindStyle ("NavButton"))) {
			searchString = string.Empty;
		}
	}//SearchWindow

	/// <summary>
	/// Yields each frame until the download finishes or reports an error. It then creates a texture
	/// the size of the picture rect in the array chosen by filter and fills it from the downloaded
	/// data. Once that slot is non-null, drawConnections draws the texture on its next pass instead
	/// of the placeholder.
	/// </summary>
	IEnumerator PerformLoadImage(WWW www, Texture2D image, int index, Valtelor.Filters filter) 
	{
		Debug.Log ("LOAD IMAGE: " + www.url.ToString());
		while(!www.isDone && www.error == null)
		{
			yield return null;
		}

		// Reads the row picture rect again from its ARRect, because drawList's working copy may
		// have been stepped down.
		Rect picRect = rect_ListView_Row_Pic.GetRectAR();

		if (filter == Valtelor.Filters.FRIENDS) {
			myFriendsPics[index] = new Texture2D((int)picRect.width, (int)picRect.height, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(myFriendsPics[index]);
		} else if (filter == Valtelor.Filters.PENDING) {
			myPendingPics[index] = new Texture2D((int)picRect.width, (int)picRect.height, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(myPendingPics[index]);
		} else if (filter == Valtelor.Filters.BLOCKED) {
			myBlockedPics[index] = new Texture2D((int)picRect.width, (int)picRect.height, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(myBlockedPics[index]);
		} else if (filter == Valtelor.Filters.FOLLOWING) {
			myFollowingPics[index] = new Texture2D((int)picRect.width, (int)picRect.height, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(myFollowingPics[index]);
		}
	}//PerformLoadImage
}//class
