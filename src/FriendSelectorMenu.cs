/*
 * Lets the user pick connections from a scrolling list with Selected, Friends, Pending, Following
 * and Blocked sections, keeping the picks in the static selectedFriends list for other code to
 * read. OnEnable clears state, then either restores the lists from the menu back-stack object or
 * requests each list from the server, and a completion handler stores each response in its own
 * field. OnGUI draws a title bar, a search bar, the list and a background as separate windows each
 * frame. drawList sizes the scroll content from the row count, then draws the sections top to
 * bottom by moving one set of row rectangles down a row at a time, starting a coroutine for each
 * missing profile picture.
 */
using UnityEngine;
using System.Collections;
using Valtelor.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Connection;
using Valtelor;
using Valtelor.Services.Responses;
using System;
using System.Collections.Generic;
using P31.ResourceManagement;

public class FriendSelectorMenu: MonoBehaviour {
	/// <summary>
	/// Keys for values read from the menu manager's back-stack object on returning to this menu:
	/// the cached lists, their expanded flags, the search text and the scroll position.
	/// </summary>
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
	
	/// <summary>
	/// Public keys read from the forward-stack object: the account whose connections to show, and a
	/// flag that starts a fresh empty selection.
	/// </summary>
	public static string ACCOUNT_ID = "Account_ID";
	public static string CLEAR_ON_ENABLE = "Clear_On_Enable";
	
	/// <summary>
	/// Static, so the picks outlive this component's enable cycles and can be read elsewhere.
	/// Cancel sets it to null, and both OnEnable and the guard in drawList handle that.
	/// </summary>
	public static ConnectionListResponse selectedFriends;
	/// <summary>
	/// Profile textures and in-flight flags run parallel to the connections of the matching list
	/// and are indexed by connection position. They are allocated in drawList and filled by
	/// PerformLoadImage.
	/// </summary>
	private Texture2D[] selectedFriendsPics;
	private bool[] selectedFriendsPicsLoading;

	private ConnectionListResponse respFriends;
	private bool expandedFriends = true;
	private Texture2D[] myFriendsPics;
	private bool[] myFriendsPicsLoading;
	
	private ConnectionListResponse respPending;
	private bool expandedPending = true;
	private Texture2D[] myPendingPics;
	private bool[] myPendingPicsLoading;
	
	private ConnectionListResponse respFollowing;
	private bool expandedFollowing = true;
	private Texture2D[] myFollowingPics;
	private bool[] myFollowingPicsLoading;
	
	private ConnectionListResponse respBlocked;
	private bool expandedBlocked = false;
	private Texture2D[] myBlockedPics;
	private bool[] myBlockedPicsLoading;
	
	private string userAccountId;

	private ScrollableView myScrollView;
	
	private GUIStyle emptyStyle = new GUIStyle();
	private GUIStyle nameStyle;
	
	private Rect rowRect;
	private Rect picRect;
	private Rect underlineRect;
	private Rect arrowRect;
	private Rect friendArrowRect;
	private Rect nameRect;
	private Rect dividerTitleRect;
	
	private GUIStyle middleCenterText;
	private GUIStyle scrollViewDividerStyle;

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
	
	public ARRect containerARRect;
	private ARRect dummycontainerARRect;

	public Texture2D emptyProfilePicture;
	
	public Texture underline;
	
	public Texture empty;

	public Texture2D arrowDownForDivider;
	public Texture2D arrowUpForDivider;
	public Texture2D toggledOnTexture;
	public Texture2D toggledOffTexture;
	public Vector2 SearchBarDiff;
	public Texture2D searchTexture;

	/// <summary>
	/// Static, case-insensitive filter applied to every section by display name.
	/// </summary>
	private static string searchString = string.Empty;
	/// <summary>
	/// True when the list shown is the logged-in user's own. Only then are Pending, Following and
	/// Blocked fetched and counted.
	/// </summary>
	private bool isLoggedInUsersFriendList;
	
	private void Awake(){
		// The component starts disabled, so OnEnable and OnGUI run only after another component
		// enables it.
		enabled = false;
	}
	
	/// <summary>
	/// Start runs after the first OnEnable, so the scroll view is looked up here and its position
	/// restored from the back stack. OnEnable checks myScrollView for null because on that first
	/// enable it isn't set yet.
	/// </summary>
	private void Start() {
		scrollViewDividerStyle = MenuManager.Instance.menuSkin.FindStyle("ScrollViewItem");
		
		// Chains the layout rectangles from parent to child: root, list view, list, row, then each
		// row part and the divider title.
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
		myScrollView.scrollPosition = Vector2.zero;
		
		if(MenuManager.Instance.tempBackStackObject != null) {
			myScrollView.scrollPosition = MenuManager.Instance.tempBackStackObject.getVector2(SCROLL_POSITION);
		}
	}
	
	private void OnEnable() {
		//reset
		FriendsListMenu.destroyPics(selectedFriendsPics);
		// Destroys textures from the previous visit before the arrays are dropped. Every list,
		// flag and the search text is then reset, so a new visit starts empty.
		FriendsListMenu.destroyPics(myFriendsPics);
		FriendsListMenu.destroyPics(myPendingPics);
		FriendsListMenu.destroyPics(myFollowingPics);
		FriendsListMenu.destroyPics(myBlockedPics);
		selectedFriendsPics = null;
		selectedFriendsPicsLoading = null;
		
		respFriends = null;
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
		nameStyle = MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium");
		
		if(myScrollView != null) {
			myScrollView.scrollPosition = Vector2.zero;
		}
		
		// No back-stack object means a forward visit. The account comes from the forward-stack
		// object if there is one, otherwise from the menu manager's profile id. CLEAR_ON_ENABLE
		// replaces any selection kept from an earlier visit.
		if(MenuManager.Instance.tempBackStackObject == null) {
			//might be less than optimal, but handles first call
			if(MenuManager.Instance.tempForwardStackObject != null) {
				userAccountId = MenuManager.Instance.tempForwardStackObject.getString(ACCOUNT_ID);
				if(selectedFriends==null || MenuManager.Instance.tempForwardStackObject.getBool(CLEAR_ON_ENABLE)) {
					selectedFriends = new ConnectionListResponse();
					selectedFriends.connections = new List<ConnectionResponse>();
				}
			} else {
				userAccountId = MenuManager.Instance.userProfileId;
			}
		} else {
			// Returning via back restores the cached lists, expanded flags, search text and
			// account, so a list that was cached is not requested again below.
			Debug.Log("Response get bypassed because of on back");
			respFriends = MenuManager.Instance.tempBackStackObject.getConnectionListResponse(FRIENDSLIST_INFO);
			expandedFriends = MenuManager.Instance.tempBackStackObject.getBool(FRIENDS_EXPANDED);
			
			respPending = MenuManager.Instance.tempBackStackObject.getConnectionListResponse(PENDINGLIST_INFO);
			expandedPending = MenuManager.Instance.tempBackStackObject.getBool(PENDING_EXPANDED);
			
			respFollowing = MenuManager.Instance.tempBackStackObject.getConnectionListResponse(FOLLOWINGLIST_INFO);
			expandedFollowing = MenuManager.Instance.tempBackStackObject.getBool(FOLLOWING_EXPANDED);
			
			respBlocked = MenuManager.Instance.tempBackStackObject.getConnectionListResponse(BLOCKEDLIST_INFO);
			expandedBlocked = MenuManager.Instance.tempBackStackObject.getBool(BLOCKED_EXPANDED);
			
			searchString = MenuManager.Instance.tempBackStackObject.getString(SEARCHSTRING);
			userAccountId = MenuManager.Instance.tempBackStackObject.getString(ACCOUNT_ID);
			if(myScrollView != null) {
			myScrollView.scrollPosition = MenuManager.Instance.tempBackStackObject.getVector2(SCROLL_POSITION);
			}
		}
		
		// Covers the back path and the path with no forward object after Cancel has set the
		// selection to null.
		if(selectedFriends==null) {
			selectedFriends = new ConnectionListResponse();
			selectedFriends.connections = new List<ConnectionResponse>();
		}
		
		// An empty id counts as the logged-in user's own list. For example, an id equal to the
		// string form of LoginAccountId gives true, while any other id gives false, and then only
		// Friends is fetched.
		if(userAccountId.Equals(MenuManager.Instance.LoginAccountId.ToString()) ||
		   userAccountId.Equals(string.Empty)) {
			isLoggedInUsersFriendList = true;
		} else {
			isLoggedInUsersFriendList = false;
		}
		
		// Requests go out only for lists that are still null. Each completes asynchronously
		// through its own handler.
		if(respFriends==null) {
			performGetFriends(userAccountId, Filters.FRIENDS);
		}
		if(respFollowing==null && isLoggedInUsersFriendList) {
			performGetFriends(userAccountId, Filters.FOLLOWING);
		}
		if(respPending==null && isLoggedInUsersFriendList) {
			performGetFriends(userAccountId, Filters.PENDING);
		}
		if(respBlocked==null && isLoggedInUsersFriendList) {
			performGetFriends(userAccountId, Filters.BLOCKED);
		}
	}
	
	private void performGetFriends(string id, Filters filter) {
		ConnectionGetRequest request = new ConnectionGetRequest();
		
		request.SearchString = string.Empty;

		// A non-numeric id, including an empty one, falls back to the current profile's account
		// id. For example, "42" requests account 42 and "" requests the current profile.
		long result = 0;
		if (long.TryParse(id, out result))
		{
			request.ConnectionAccountId = result;
		} else {
			request.ConnectionAccountId = MenuManager.Instance.profiles.currentProfile.accountId;
		}
		
		request.FilterOption = filter.ToString();
		request.SortingOption = SortFields.DISPLAY.ToString();
		
		//Loading Control
		request.OnRequestBegin += delegate(APIRequest obj) {
			// The shared loading dialog is shown when the request begins and hidden when it ends,
			// keyed by the request object.
			DialogManager.Instance.ShowLoading(obj);
		};

		request.OnRequestEnd += delegate(APIRequest obj) {
			DialogManager.Instance.HideLoading(obj);
		};
		
		// Each filter routes the result to a different handler that stores it in that section's
		// field. The loading data is the same for all four.
		if(filter.Equals(Filters.FRIENDS)) {
			request.OnRequestCompletion += new Action<APIRequest>(fetchFriendsSuccess);
			request.ExternalData = new APILoadingData(
				true,
				true,
				false,
				LocalizationManager.Instance["API.Load.GetFriendsList"]);
		} else if(filter.Equals(Filters.PENDING)) {
			request.OnRequestCompletion += new Action<APIRequest>(fetchPendingSuccess);
			request.ExternalData = new APILoadingData(
				true,
				true,
				false,
				LocalizationManager.Instance["API.Load.GetFriendsList"]);
		} else if(filter.Equals(Filters.BLOCKED)) {
			request.OnRequestCompletion += new Action<APIRequest>(fetchBlockedSuccess);
			request.ExternalData = new APILoadingData(
				true,
				true,
				false,
				LocalizationManager.Instance["API.Load.GetFriendsList"]);
		} else if(filter.Equals(Filters.FOLLOWING)) {
			request.OnRequestCompletion += new Action<APIRequest>(fetchFollowingSuccess);
			request.ExternalData = new APILoadingData(
				true,
				true,
				false,
				LocalizationManager.Instance["API.Load.GetFriendsList"]);
		}
		// Server errors show an alert, while failed and invalid requests show two-second timed
		// dialogs. None of these sets the response field, so that section stays unloaded until the
		// next enable.
		request.OnRequestError += delegate(APIRequest obj) {
			DialogManager.Instance.ShowAlert(
				LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Title"],
				LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
		};
		request.OnRequestFailed += delegate(APIRequest obj) {
			DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.NoInternet"], delegate() {
			});
		};
		request.OnRequestInvalid += delegate(APIRequest obj) {
			DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Please Provide a DeviceID and AccountID"], delegate() {
			});
		};
		
		// An analytic is logged for each request made, so an own-list visit with nothing cached
		// logs four.
		ValtelorAPI.ConnectionGet(request);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get);
	}
	
	/// <summary>
	/// Stores the response even when it is invalid, so drawList shows whatever connections it
	/// holds. An invalid response also logs a failure analytic, shows a timed notice, and logs the
	/// server message when there is one.
	/// </summary>
	private void fetchFriendsSuccess(APIRequest request) {
		respFriends = request.GetResponse<ConnectionListResponse>();
		if(respFriends!=null) {
			if(respFriends.valid) {
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Success);
			} else {
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Failed);
				DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.Issue.GetFriends"], delegate() {
				});
				if(respFriends.message.Length > 0) {
					Debug.Log(respFriends.message.ToString());
				}
			}
		}
	}
	
	/// <summary>
	/// Same flow as fetchFriendsSuccess, for the Pending section with its own notice text.
	/// </summary>
	private void fetchPendingSuccess(APIRequest request) {
		respPending = request.GetResponse<ConnectionListResponse>();
		if(respPending!=null) {
			if(respPending.valid) {
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Success);
			} else {
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Failed);
				DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.Issue.GetPendingFriends"], delegate() {
				});
				if(respPending.message.Length > 0) {
					Debug.Log(respPending.message.ToString());
				}
			}
		}
	}
	
	/// <summary>
	/// Same flow as fetchFriendsSuccess, for the Blocked section with its own notice text.
	/// </summary>
	private void fetchBlockedSuccess(APIRequest request) {
		respBlocked = request.GetResponse<ConnectionListResponse>();
		if(respBlocked!=null) {
			if(respBlocked.valid) {
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Success);
			} else {
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Failed);
				DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.Issue.GetBlockedUsers"], delegate() {
				});
				if(respBlocked.message.Length > 0) {
					Debug.Log(respBlocked.message.ToString());
				}
			}
		}
	}
	
	/// <summary>
	/// Same flow as fetchFriendsSuccess, for the Following section with its own notice text.
	/// </summary>
	private void fetchFollowingSuccess(APIRequest request) {
		respFollowing = request.GetResponse<ConnectionListResponse>();
		if(respFollowing!=null) {
			if(respFollowing.valid) {
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Success);
			} else {
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Connection_Get_Failed);
				DialogManager.Instance.ShowTimedDialog(2f, LocalizationManager.Instance["Dialog.Timed.Issue.GetFollowingUsers"], delegate() {
				});
				if(respFollowing.message.Length > 0) {
					Debug.Log(respFollowing.message.ToString());
				}
			}
		}
	}
	
	private void OnGUI() {
		GUI.skin = MenuManager.Instance.menuSkin;
		// Window ids keep the four windows apart. The background uses id 1000 and sends itself to
		// the back each frame, so the title, search and list windows draw over it.
		GUI.Window(1, rect_TitleBar.GetRectAR(), BannerWindow, LocalizationManager.Instance["Menu.FriendSelector.Banner.Title"], MenuManager.Instance.menuSkin.FindStyle("BannerWindow"));
		// Rebuilt every frame as a copy of the container rectangle, moved by SearchBarDiff and
		// shortened by the search bar's height.
		dummycontainerARRect = containerARRect.Duplicate();
		dummycontainerARRect.screenPosition+=SearchBarDiff;
		dummycontainerARRect.rect.height-=searchARRect.rect.height;
		GUI.Window(2, searchARRect.GetRectAR(), SearchWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("BannerWindow"));
		GUI.Window(3, rect_ListView.GetRectAR(), drawList, string.Empty, MenuManager.Instance.menuSkin.FindStyle("ContainerWindow"));
		
		GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
	}
	
	private void drawList(int id) {
		// Cancel (BannerWindow) sets selectedFriends to null before this window is drawn in the
		// same pass.
		if(selectedFriends==null) {
			return;
		}
		GUI.depth--;
		// Row rectangles are read fresh on each call, so every frame starts at the top row and
		// stepDownByRowHeight moves them down from there.
		rowRect = rect_ListView_Row.GetRectAR();
		picRect = rect_ListView_Row_Pic.GetRectAR();
		underlineRect = rect_ListView_Row_Underline.GetRectAR();
		arrowRect = rect_ListView_Row_Arrow.GetRectAR();
		friendArrowRect = rect_ListView_Row_FriendArrow.GetRectAR();
		nameRect = rect_ListView_Row_Name.GetRectAR();
		dividerTitleRect = dividerTitleARRect.GetRectAR();
		GUI.BeginGroup(rect_ListView_List.GetRectAR());
		//total number of lines
		int lineNumber = 0;
		// Selected rows are counted in full, while the other sections count only rows that match
		// the search text. Example: 2 selected, Friends expanded with 3 of 10 names matching, the
		// other sections collapsed or empty, plus 4 header rows gives 9 rows of content.
		lineNumber += FriendSelectorMenu.selectedFriends.getConnectionsCount();
		// Keeps the selected-picture arrays the same length as the selection. Any change in count
		// allocates new empty arrays, so those pictures load again. When the selection drops to
		// zero, the arrays are set to null and reallocated at length zero on the next frame.
		if(selectedFriendsPics==null) {
			selectedFriendsPics = new Texture2D[selectedFriends.getConnectionsCount()];
			selectedFriendsPicsLoading = new bool[selectedFriends.getConnectionsCount()];
		} else if(selectedFriendsPics.Length != selectedFriends.getConnectionsCount()) {
			if(selectedFriends.getConnectionsCount()==0) {
				selectedFriendsPics = null;
				selectedFriendsPicsLoading = null;
				clearSelected();
			} else {
				selectedFriendsPics = new Texture2D[selectedFriends.getConnectionsCount()];
				selectedFriendsPicsLoading = new bool[selectedFriends.getConnectionsCount()];
			}
		}
		if(respFriends!=null) {
			if(expandedFriends) {
				lineNumber += getLineCountForSection(respFriends);
				// Picture arrays are allocated only once the response exists and the section is
				// expanded. They are sized to the full connection count, not the filtered count,
				// because drawConnections indexes them by connection position.
				if(myFriendsPics==null) {
					myFriendsPics = new Texture2D[respFriends.getConnectionsCount()];
					myFriendsPicsLoading = new bool[respFriends.getConnectionsCount()];
				}
			}
		}
		// The header row counts even when the section is collapsed or not loaded, since its toggle
		// button is still drawn.
		lineNumber++;
		// For another user's list these responses stay null, so only the header row is counted.
		if(respPending!=null && isLoggedInUsersFriendList) {
			if(expandedPending) {
				lineNumber += getLineCountForSection(respPending);
				if(myPendingPics==null) {
					myPendingPics = new Texture2D[respPending.getConnectionsCount()];
					myPendingPicsLoading = new bool[respPending.getConnectionsCount()];
				}
			}
		}
		lineNumber++;
		if(respFollowing!=null && isLoggedInUsersFriendList) {
			if(expandedFollowing) {
				lineNumber += getLineCountForSection(respFollowing);
				if(myFollowingPics==null) {
					myFollowingPics = new Texture2D[respFollowing.getConnectionsCount()];
					myFollowingPicsLoading = new bool[respFollowing.getConnectionsCount()];
				}
			}
		}
		lineNumber++;
		if(respBlocked!=null && isLoggedInUsersFriendList) {
			if(expandedBlocked) {
				lineNumber += getLineCountForSection(respBlocked);
				if(myBlockedPics==null) {
					myBlockedPics = new Texture2D[respBlocked.getConnectionsCount()];
					myBlockedPicsLoading = new bool[respBlocked.getConnectionsCount()];
				}
			}
		}
		lineNumber++;
		
		// Content height is rows times row height. With 9 rows of 80 pixels, the scrollable
		// content is 720 pixels tall.
		Rect scrolContainerContent = new Rect(0f, 0f, rowRect.width, lineNumber * rowRect.height);
		myScrollView.scrollPosition = GUI.BeginScrollView(rect_ListView_List.GetRectAR(), myScrollView.scrollPosition, scrolContainerContent, GUIStyle.none, GUIStyle.none);
		
		//Selected
		if(selectedFriends.getConnectionsCount() != 0) {
			// Selected rows come first, above every section. Their pictures are routed by the
			// EXCLUDE_THIRD_PARTY tag.
			drawConnections(selectedFriends, selectedFriendsPics, selectedFriendsPicsLoading, Filters.EXCLUDE_THIRD_PARTY);
		}

		//Friends
		if(GUI.Button(rowRect, empty, emptyStyle)) {
			if(myScrollView.selected) {
				expandedFriends = !expandedFriends;
			}
		}
		if(respFriends!=null) {
			// A null response shows a count of 0. The count is the full list size, not the number
			// of names matching the search.
			GUI.Label(dividerTitleRect, LocalizationManager.Instance["App.Users.Friends.Formatted", respFriends.getConnectionsCount()], middleCenterText);
		} else {
			GUI.Label(dividerTitleRect, LocalizationManager.Instance["App.Users.Friends.Formatted", 0], middleCenterText);
		}
		GUI.DrawTexture(underlineRect, underline);
		if(expandedFriends) {
			GUI.DrawTexture(arrowRect, arrowDownForDivider);
		} else {
			GUI.DrawTexture(arrowRect, arrowUpForDivider);
		}
		// Moves past the header row before the section's connection rows.
		stepDownByRowHeight();
		if(expandedFriends && respFriends!=null && respFriends.getConnectionsCount() != 0) {
			drawConnections(respFriends, myFriendsPics, myFriendsPicsLoading, Filters.FRIENDS);
		}
		
		//Pending
		if(GUI.Button(rowRect, empty, emptyStyle)) {
			if(myScrollView.selected) {
				expandedPending = !expandedPending;
			}
		}
		if(respPending!=null) {
			GUI.Label(dividerTitleRect, LocalizationManager.Instance["App.Users.PendingFriends.Formatted", respPending.getConnectionsCount()], middleCenterText);
		} else {
			GUI.Label(dividerTitleRect, LocalizationManager.Instance["App.Users.PendingFriends.Formatted", 0], middleCenterText);
		}
		GUI.DrawTexture(underlineRect, underline);
		if(expandedPending) {
			GUI.DrawTexture(arrowRect, arrowDownForDivider);
		} else {
			GUI.DrawTexture(arrowRect, arrowUpForDivider);
		}
		stepDownByRowHeight();
		if(expandedPending && respPending!=null&& respPending.getConnectionsCount() != 0) {
			drawConnections(respPending, myPendingPics, myPendingPicsLoading, Filters.PENDING);
		}
		
		//Following
		if(GUI.Button(rowRect, empty, emptyStyle)) {
			if(myScrollView.selected) {
				expandedFollowing = !expandedFollowing;
			}
		}
		if(respFollowing!=null) {
			GUI.Label(dividerTitleRect, LocalizationManager.Instance["App.Users.Following.Formatted", respFollowing.getConnectionsCount()], middleCenterText);
		} else {
			GUI.Label(dividerTitleRect, LocalizationManager.Instance["App.Users.Following.Formatted", 0], middleCenterText);
		}
		GUI.DrawTexture(underlineRect, underline);
		if(expandedFollowing) {
			GUI.DrawTexture(arrowRect, arrowDownForDivider);
		} else {
			GUI.DrawTexture(arrowRect, arrowUpForDivider);
		}
		stepDownByRowHeight();
		if(expandedFollowing && respFollowing!=null && respFollowing.getConnectionsCount() != 0) {
			drawConnections(respFollowing, myFollowingPics, myFollowingPicsLoading, Filters.FOLLOWING);
		}
		
		//Blocked
		if(GUI.Button(rowRect, empty, emptyStyle)) {
			if(myScrollView.selected) {
				expandedBlocked = !expandedBlocked;
			}
		}
		if(respBlocked!=null) {
			GUI.Label(dividerTitleRect, LocalizationManager.Instance["App.Users.Blocked.Formatted", respBlocked.getConnectionsCount()], middleCenterText);
		} else {
			GUI.Label(dividerTitleRect, LocalizationManager.Instance["App.Users.Blocked.Formatted", 0], middleCenterText);
		}
		GUI.DrawTexture(underlineRect, underline);
		if(expandedBlocked) {
			GUI.DrawTexture(arrowRect, arrowDownForDivider);
		} else {
			GUI.DrawTexture(arrowRect, arrowUpForDivider);
		}
		stepDownByRowHeight();
		if(expandedBlocked && respBlocked!=null&& respBlocked.getConnectionsCount() != 0) {
			drawConnections(respBlocked, myBlockedPics, myBlockedPicsLoading, Filters.BLOCKED);
		}

		GUI.EndScrollView();
		
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Counts the rows drawConnections will draw for a list, using the same case-insensitive
	/// display-name test. For example, with search "an", the names Anna, Dan and Bob give 2.
	/// </summary>
	private int getLineCountForSection(ConnectionListResponse connectionList) {
		int connectionCount = connectionList.getConnectionsCount();
		int lineCount = 0;
		for(int index = 0; index < connectionCount; index++) {
			ConnectionResponse connection = connectionList.getConnection(index);
			string friendName = connection.getDisplay();
			if (!Contains(friendName, searchString, StringComparison.OrdinalIgnoreCase)) {
				continue;
			}
			lineCount++;
		}
		return lineCount;
	}

	//Replicates String.Contains with a comparison type, for any framework version.
	bool Contains(string str, string value, StringComparison comparisonType) { 
		// IndexOf with an empty value returns 0, so an empty search matches every name.
		return (str.IndexOf(value, comparisonType) >= 0);
	}
	
	/// <summary>
	/// Draws one row per connection whose name matches the search. The row rectangles advance only
	/// after a drawn row, so skipped connections take no space.
	/// </summary>
	private void drawConnections(ConnectionListResponse connectionList, Texture2D[] picList, bool[] loadingList, Filters filter) {
		if(connectionList!=null && connectionList.connections != null) {
			int connectionCount = connectionList.getConnectionsCount();
			for(int index = 0; index < connectionCount; index++) {
				ConnectionResponse connection = connectionList.getConnection(index);
				string friendName = connection.getDisplay();
				if (!Contains(friendName, searchString, StringComparison.OrdinalIgnoreCase)) {
					continue;
				}

				// A cached texture is drawn directly. Otherwise a download starts once per index,
				// guarded by the loading flag, and later frames show the placeholder until
				// PerformLoadImage fills the slot. Connections with no image URL show the
				// placeholder.
				if(picList!=null) {
					if(picList[index] != null) {
						GUI.DrawTexture(picRect, picList[index], ScaleMode.ScaleToFit);
					}else if (!connection.getProfileImage().Equals(string.Empty)&&!loadingList[index]) {
						loadingList[index] = true;
						WWW www = new WWW(connection.getProfileImage());
						StartCoroutine(PerformLoadImage(www, picList[index], index, filter));
					}else {
						GUI.DrawTexture(picRect, emptyProfilePicture);
					}
				}
				
				// Selection is decided by comparing account ids, and the toggle texture reflects
				// it.
				bool selected = isSelected(connection.connectionAccountId, connection.connectionPendingId);
				if(selected) {
					GUI.DrawTexture(friendArrowRect, toggledOnTexture);
				} else {
					GUI.DrawTexture(friendArrowRect, toggledOffTexture);
				}
				GUI.Label(nameRect, friendName, nameStyle);
				GUI.DrawTexture(underlineRect, underline);
				
				// Tapping a row toggles its selection. Adding puts a row in the Selected section
				// above, so the scroll offset moves down one row height to keep the tapped row in
				// place. Removing moves it up one row.
				if(GUI.Button(rowRect, empty, scrollViewDividerStyle)) {
					if(myScrollView.selected) {
						if(selected) {
							removeSelected(connection.connectionAccountId);
							myScrollView.scrollPosition.y -= rowRect.height;
						} else {
							addSelected(connection);
							myScrollView.scrollPosition.y += rowRect.height;
						}
					}
				}
				stepDownByRowHeight();
			}
		}
	}
	
	/// <summary>
	/// Empties the selection in place, keeping the list object. Does nothing when the selection or
	/// its list is null.
	/// </summary>
	public static void clearSelected() {
		if(selectedFriends != null && selectedFriends.connections!=null) {
			selectedFriends.connections.Clear();
		}
	}
	/// <summary>
	/// Removes the first connection with the given account id. The loop stops right after, since
	/// the list has just changed. An unknown id leaves the selection as it is.
	/// </summary>
	public static void removeSelected(string accountId) {
		for(int index = 0; index < selectedFriends.getConnectionsCount(); index++) {
			if(selectedFriends.getConnection(index).connectionAccountId.Equals(accountId)) {
				selectedFriends.connections.Remove(selectedFriends.getConnection(index));
				break;
			}
		}
	}
	
	/// <summary>
	/// Appends only when no selected connection already has this account id, so repeated taps
	/// cannot add duplicates.
	/// </summary>
	private void addSelected(ConnectionResponse toAdd) {
		for(int index = 0; index < selectedFriends.getConnectionsCount(); index++) {
			if(selectedFriends.getConnection(index).connectionAccountId.Equals(toAdd.connectionAccountId)) {
				return;
			}
		}
		selectedFriends.connections.Add(toAdd);
	}
	
	private bool isSelected(string accountId, string pendingId) {
		for(int index = 0; index < selectedFriends.getConnectionsCount(); index++) {
			if(selectedFriends.getConnection(index).connectionAccountId.Equals(accountId)) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Moves every row-relative rectangle down by one row height together. With 80-pixel rows, a
	/// row at y 160 moves to 240.
	/// </summary>
	private void stepDownByRowHeight() {
		rowRect.y += rowRect.height;
		picRect.y += rowRect.height;
		underlineRect.y += rowRect.height;
		arrowRect.y += rowRect.height;
		friendArrowRect.y += rowRect.height;
		nameRect.y += rowRect.height;
		dividerTitleRect.y += rowRect.height;
	}
	
	private void BackgroundWindow(int id) {
		GUI.depth--;
		GUI.BringWindowToBack(id);
	}
	
	/// <summary>
	/// Select goes back and leaves the selection in place for whoever reads selectedFriends, while
	/// Cancel drops it first. Both hide the loading dialog before going back.
	/// </summary>
	private void BannerWindow(int id) {
		GUI.depth--;
		GUIStyle buttonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
		
		if (GUI.Button(navButtonARRect.GetRectAR(backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Cancel"], buttonStyle )) {
			DialogManager.Instance.HideDialog("LoadingDialog");
			FriendSelectorMenu.selectedFriends = null;
			MenuManager.Instance.onBack();
		}
		if (GUI.Button(navButtonARRect.GetRectAR(editButtonPosition), LocalizationManager.Instance["Menu.Navigation.Select"], buttonStyle)) {
			DialogManager.Instance.HideDialog("LoadingDialog");
			MenuManager.Instance.onBack();
		}
	}
	
	private void SearchWindow(int id)
	{
		// The search field holds at most 20 characters and filters every section as it is typed.
		// The button next to it clears it.
		searchString = GUI.TextField(searchBarARRect.GetRectAR(), searchString, 20);
		if (GUI.Button(searchButtonARRect.GetRectAR(), searchTexture, MenuManager.Instance.menuSkin.FindStyle("NavButton")))
		{
			searchString = string.Empty;
		}
	}

	/// <summary>
	/// Waits frame by frame until the download is done or reports an error, then creates a texture
	/// the size of the row picture rectangle and loads the downloaded image into it. The filter
	/// picks which picture array receives it, at the index the row had when the download began.
	/// </summary>
	private IEnumerator PerformLoadImage(WWW www, Texture2D image, int index, Filters filter) {
		Debug.Log("LOAD IMAGE: " + www.url.ToString());
		while(!www.isDone && www.error == null) { 
			yield return null; 
		}
		
		Rect picRect = rect_ListView_Row_Pic.GetRectAR();
		
		if(filter.Equals(Filters.FRIENDS)) {
			myFriendsPics[index] = new Texture2D((int)picRect.width,
		                                (int)picRect.height, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(myFriendsPics[index]);
		}else if(filter.Equals(Filters.PENDING)) {
			myPendingPics[index] = new Texture2D((int)picRect.width,
		                                (int)picRect.height, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(myPendingPics[index]);
		}else if(filter.Equals(Filters.BLOCKED)) {
			myBlockedPics[index] = new Texture2D((int)picRect.width,
		                                (int)picRect.height, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(myBlockedPics[index]);
		}else if(filter.Equals(Filters.FOLLOWING)) {
			myFollowingPics[index] = new Texture2D((int)picRect.width,
		                                (int)picRect.height, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(myFollowingPics[index]);
		}else if(filter.Equals(Filters.EXCLUDE_THIRD_PARTY)) {
			selectedFriendsPics[index] = new Texture2D((int)picRect.width,
		                                (int)picRect.height, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(selectedFriendsPics[index]);
		}
	}
}
