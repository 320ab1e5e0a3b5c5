/*
 * Shows a searchable, scrollable list of connections as a title bar with a back button, a search
 * field, the list and a background, each drawn as an IMGUI window every frame. OnEnable clears
 * earlier state and then loads it from one of two places. After forward navigation it takes the
 * connection list and title from the forward stack object. After a back navigation it restores the
 * saved responses, expansion flags, search text, account id and scroll position. drawList counts
 * the rows that match the search to size the scroll area, then draws them and starts profile image
 * downloads on demand. Clicking a row saves back parameters and opens a profile menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services.Responses.Common;

public class GroupDetailMenu : MonoBehaviour {
	/// <summary>
	/// Public keys for reading the forward stack object; the trailing comments give the value type
	/// stored under each key.
	/// </summary>
	public static string TITLE = "Title";	//String
	public static string CONNECTIONS = "Connections";	//List<ConnectionResponse>
	/// <summary>
	/// Keys for back parameters. A row click writes them and OnEnable or Start reads them after a
	/// return.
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
	private static string ACCOUNT_ID = "Account_ID";
	
	/// <summary>
	/// Only set from the back stack, and handed back as back parameters when drawConnections
	/// handles a click.
	/// </summary>
	private ConnectionListResponse 				respFriends = null;
	/// <summary>
	/// Parallel to connections by index: slot i holds row i's downloaded picture, or null until its
	/// download completes.
	/// </summary>
	private Texture2D[] 						myFriendsPics = null;
	/// <summary>
	/// Marks rows whose download has already started, so the per-frame draw does not start a second
	/// one.
	/// </summary>
	private bool[]								myFriendsPicsLoading;
	private bool expandedFriends = true;
	
	private ConnectionListResponse 				respPending = null;
	private Texture2D[] 						myPendingPics = null;
	private bool expandedPending = true;
	
	private ConnectionListResponse 				respBlocked = null;
	private Texture2D[] 						myBlockedPics = null;
	private bool expandedBlocked = false;
	
	private ConnectionListResponse 				respFollowing = null;
	private Texture2D[] 						myFollowingPics = null;
	private bool expandedFollowing = true;
	private string userAccountId = null;
	
	/// <summary>
	/// Static, so it is shared by all instances and outlives a disable. OnEnable clears it unless
	/// it is restoring from the back stack.
	/// </summary>
	private static string searchString = string.Empty;
	/// <summary>
	/// Static list drawn as the rows. Only forward navigation replaces it, so a back return shows
	/// the list from the last forward visit.
	/// </summary>
	private static List<ConnectionResponse> connections = new List<ConnectionResponse>();
		
	private GUIStyle nameStyle;
	private GUIStyle scrollViewDividerStyle;
	private GUIStyle emptyStyle = new GUIStyle();
	public ARRect windowRect;
	public ARRect rect_root;
	public ARRect rect_ListView;
	public ARRect rect_ListView_Row;
	public ARRect rect_ListView_List;
	public ARRect rect_ListView_Row_Pic;
	public ARRect rect_ListView_Row_Name;
	public ARRect rect_ListView_Row_FriendArrow;
	public ARRect rect_ListView_Row_Underline;
	public ARRect searchARRect;
	public ARRect searchBarARRect;
	public ARRect searchButtonARRect;
	public ARRect rect_TitleBar;
	public Vector2 backButtonPosition;
	public Vector2 editButtonPosition;
	public ARRect navButtonARRect;
	public ARRect containerARRect;
	private ARRect dummycontainerARRect;
	public Texture2D emptyProfilePicture;
	public Texture arrow;
	public Texture underline;
	public Texture empty;
	public Vector2 SearchBarDiff;
	public Texture2D searchTexture;
	
	private ScrollableView myScrollView;
	
	/// <summary>
	/// Row part rects are read fresh at the start of each drawList and moved down one row height
	/// after each drawn row.
	/// </summary>
	private Rect rowRect;
	
	private Rect picRect;
	
	private Rect underlineRect;
	
	private Rect friendArrowRect;
	
	private Rect nameRect;

	string title = string.Empty;

	/// <summary>
	/// Starts disabled, so neither OnEnable nor OnGUI runs until something enables the component.
	/// </summary>
	void Awake() {
		
		this.enabled = false;
	}

	/// <summary>
	/// Links each rect to its parent in the chain root, list view, list, row, row parts. This must
	/// happen before the first OnGUI reads the rects.
	/// </summary>
	void Start() {
		rect_ListView.parent = rect_root;

		rect_ListView_List.parent = rect_ListView;
		rect_ListView_Row.parent = rect_ListView_List;
		rect_ListView_Row_Pic.parent = rect_ListView_Row;
		rect_ListView_Row_Name.parent = rect_ListView_Row;
		rect_ListView_Row_FriendArrow.parent = rect_ListView_Row;
		rect_ListView_Row_Underline.parent = rect_ListView_Row;
		
		// On the first enable, OnEnable runs before Start while myScrollView is still null. The
		// back-stack scroll position is therefore applied here as well.
		this.myScrollView = this.GetComponent<ScrollableView>();
		this.myScrollView.scrollPosition = new Vector2(0,0);
		if (MenuManager.Instance.tempBackStackObject != null) {
			myScrollView.scrollPosition = MenuManager.Instance.tempBackStackObject.getVector2(SCROLL_POSITION);
		}
	}
			
	 /// <summary>
	 /// Releases the textures from the last visit and resets every list, flag and the search text
	 /// before loading the new state.
	 /// </summary>
	 void OnEnable() {
		FriendsListMenu.destroyPics(myFriendsPics);
		FriendsListMenu.destroyPics(myPendingPics);
		FriendsListMenu.destroyPics(myFollowingPics);
		FriendsListMenu.destroyPics(myBlockedPics);
		this.respFriends = null;
		this.myFriendsPics = null;
		myFriendsPicsLoading = null;
		this.expandedFriends = true;

		this.respPending = null;
		this.myPendingPics = null;
		this.expandedPending = true;

		this.respFollowing = null;
		this.myFollowingPics = null;
		this.expandedFollowing = true;

		this.respBlocked = null;
		this.myBlockedPics = null;
		this.expandedBlocked = false;

		searchString = string.Empty;

		this.nameStyle = MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium");
		this.scrollViewDividerStyle = MenuManager.Instance.menuSkin.FindStyle("ScrollViewItem");

		// Null on the first enable because Start has not yet fetched the component.
		if (this.myScrollView != null) {
			this.myScrollView.scrollPosition = new Vector2(0,0);
		}

		// No back stack object means forward navigation: take the list and title from the forward
		// object and the account id from MenuManager. Otherwise restore what a row click saved.
		if(MenuManager.Instance.tempBackStackObject == null)
		{

			if(MenuManager.Instance.tempForwardStackObject != null){
				connections = MenuManager.Instance.tempForwardStackObject.getConnectionList(CONNECTIONS);
				title = MenuManager.Instance.tempForwardStackObject.getString(TITLE);
			}

			// The title is not reset on a back return, so the field keeps its value from the
			// earlier visit.
			this.userAccountId = MenuManager.Instance.userProfileId;
		} else {
			Debug.Log("Response get bypassed because of on back");
			this.respFriends = MenuManager.Instance.tempBackStackObject.getConnectionListResponse(FRIENDSLIST_INFO);
			this.expandedFriends = MenuManager.Instance.tempBackStackObject.getBool(FRIENDS_EXPANDED);
			
			this.respPending = MenuManager.Instance.tempBackStackObject.getConnectionListResponse(PENDINGLIST_INFO);
			this.expandedPending = MenuManager.Instance.tempBackStackObject.getBool(PENDING_EXPANDED);
			
			this.respFollowing = MenuManager.Instance.tempBackStackObject.getConnectionListResponse(FOLLOWINGLIST_INFO);
			this.expandedFollowing = MenuManager.Instance.tempBackStackObject.getBool(FOLLOWING_EXPANDED);
			
			this.respBlocked = MenuManager.Instance.tempBackStackObject.getConnectionListResponse(BLOCKEDLIST_INFO);
			this.expandedBlocked = MenuManager.Instance.tempBackStackObject.getBool(BLOCKED_EXPANDED);

			searchString = MenuManager.Instance.tempBackStackObject.getString(SEARCHSTRING);

			this.userAccountId = MenuManager.Instance.tempBackStackObject.getString(ACCOUNT_ID);

			if (this.myScrollView != null) {
				this.myScrollView.scrollPosition = MenuManager.Instance.tempBackStackObject.getVector2(SCROLL_POSITION);
			}
		}
	}
	
	/// <summary>
	/// Uses window ids 1, 2, 3 and 1000. BackgroundWindow sends id 1000 to the back, so it sits
	/// behind the other windows.
	/// </summary>
	void OnGUI() {
		GUI.skin = MenuManager.Instance.menuSkin;			
		
		
		//Title Bar
		GUI.Window(1,rect_TitleBar.GetRectAR(), this.BannerWindow, this.title, MenuManager.Instance.menuSkin.FindStyle("BannerWindow"));

		// A copy of the container moved by SearchBarDiff and shortened by the search bar height.
		// It is rebuilt every frame so the offset does not build up.
		dummycontainerARRect = containerARRect.Duplicate();
		dummycontainerARRect.screenPosition = dummycontainerARRect.screenPosition+SearchBarDiff;
		dummycontainerARRect.rect.height -= searchARRect.rect.height;
		
		//Render Search 
		GUI.Window(2,searchARRect.GetRectAR(), this.SearchWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("BannerWindow"));
			
		//ListView
		GUI.Window(3, this.rect_ListView.GetRectAR(), this.drawList, string.Empty, MenuManager.Instance.menuSkin.FindStyle("ContainerWindow"));
		
		//Background
		GUI.Window(1000, this.windowRect.GetRectAR(), this.BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
	}
	
	/// <summary>
	/// Counts the matching rows before opening the scroll view, so content height equals matches
	/// times row height. For example, 12 connections with 5 matches and an 80-pixel row give a
	/// 400-pixel scroll area.
	/// </summary>
	void drawList(int id) {
		GUI.depth--;
		this.rowRect = rect_ListView_Row.GetRectAR();
		this.picRect = rect_ListView_Row_Pic.GetRectAR();
		this.underlineRect = rect_ListView_Row_Underline.GetRectAR();
		this.friendArrowRect = rect_ListView_Row_FriendArrow.GetRectAR();
		this.nameRect = rect_ListView_Row_Name.GetRectAR();
		
		GUI.BeginGroup(this.rect_ListView_List.GetRectAR());
		int scrollViewHeight = 0;
		
		scrollViewHeight += getLineCountForSection(connections);
		// Allocated once after each OnEnable, sized to the connection count at that moment.
		// OnEnable sets the arrays back to null, so the next visit sizes them again.
		if (myFriendsPics == null) {
			myFriendsPics = new Texture2D[connections.Count];
			myFriendsPicsLoading = new bool[connections.Count];
		}
		Rect scrollArea = new Rect(0, 0, this.rowRect.width, scrollViewHeight*this.rowRect.height);
		
		this.myScrollView.scrollPosition = GUI.BeginScrollView(this.rect_ListView_List.GetRectAR(), this.myScrollView.scrollPosition, scrollArea, GUIStyle.none, GUIStyle.none);
		
		drawConnectionList(connections, this.myFriendsPics, this.myFriendsPicsLoading, Filters.FRIENDS);
		GUI.EndScrollView();
		
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Counts entries whose display text contains the search text, ignoring case under the current
	/// culture. An empty search matches every entry, so the count equals connectionList.Count.
	/// </summary>
	private int getLineCountForSection(List<ConnectionResponse> connectionList) {
		int count = connectionList.Count;
		int retVal = 0;
		
		for(int i = 0; i < count; i++) {
			string display = connectionList[i].getDisplay();
			if (Contains(display, searchString, System.StringComparison.CurrentCultureIgnoreCase
			             )) {
				retVal++;
			}
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Same count for a ConnectionListResponse, going through getConnectionsCount and
	/// getConnection.
	/// </summary>
	private int getLineCountForSection(ConnectionListResponse connectionList) {
		int count = connectionList.getConnectionsCount();
		int retVal = 0;
		
		for(int i = 0; i < count; i++) {
			string display = connectionList.getConnection(i).getDisplay();
			if (Contains(display, searchString, System.StringComparison.CurrentCultureIgnoreCase
			             )) {
				retVal++;
			}
		}
		
		return retVal;
	}

	/// <summary>
	/// IndexOf returns 0 for an empty value, which makes an empty search match any string.
	/// </summary>
	private bool Contains(string str, string value, System.StringComparison comparisonType) {
		return str.IndexOf(value, comparisonType) >= 0;
	}

	/// <summary>
	/// Rows that do not match are skipped without stepping the rects, so matching rows pack
	/// together. Index i still addresses picList and loadingList by the unfiltered position.
	/// </summary>
	private void drawConnectionList(List<ConnectionResponse> connections, Texture2D[] picList, bool[] loadingList, Filters filter) {
		
		int count = connections.Count;
		for(int i = 0; i < count; i++) {
			string display = connections[i].getDisplay();
			if (!Contains(display, searchString, System.StringComparison.CurrentCultureIgnoreCase
			              )) {
				continue;
			}
			
			if (picList != null) {
				if (picList[i] != null) {
					GUI.DrawTexture(this.picRect, picList[i], ScaleMode.ScaleToFit);
				} else {
					
					// Starts a download only when the connection has an image URL and no download
					// is running for that row. In every other case, including while the download
					// runs, the placeholder picture is drawn.
					if (!connections[i].getProfileImage().Equals(string.Empty) && !loadingList[i]) {
						
						loadingList[i] = true;
						
						WWW www = new WWW(connections[i].getProfileImage());
						// The coroutine writes the finished texture into the array chosen by
						// filter at index i, and the row draws it on a later frame.
						StartCoroutine(PerformLoadImage(www, picList[i], i, filter));
					} else {
						GUI.DrawTexture(this.picRect, this.emptyProfilePicture);
					}
					
				}
			}
			
			GUI.DrawTexture(this.friendArrowRect, this.arrow);
			
			GUI.Label(this.nameRect, display, this.nameStyle);
			
			GUI.DrawTexture(this.underlineRect, this.underline);
			// A click acts only when the scroll view reports selected.
			if (GUI.Button(this.rowRect, this.empty, this.scrollViewDividerStyle) && (this.myScrollView.selected)) {
				Debug.Log("Clicked Friend #"+i.ToString()+" : "+connections[i].getConnectionAccountId());
				MenuManager.Instance.userProfileId = connections[i].getConnectionAccountId();
				// Saves the search text, scroll offset and viewed account id, so that returning
				// here restores the same view through OnEnable and Start.
				MenuManager.Navigation.SetBackParameter (SEARCHSTRING, searchString);
				MenuManager.Navigation.SetBackParameter(SCROLL_POSITION, this.myScrollView.scrollPosition);
				MenuManager.Navigation.SetBackParameter(ACCOUNT_ID, this.userAccountId);			
				// If the clicked id is the logged-in account, the own-profile menu opens; any
				// other id opens the other-user profile menu.
				if(MenuManager.Instance.userProfileId.Equals(MenuManager.Instance.LoginAccountId.ToString())) {
					
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ProfileMenu);
				} else {
					
					MenuManager.Navigation.NavigateTo(MenuManager.Navigation.UserProfileMenu);
				}
				
			}
			// Runs only for drawn rows, so the nth match lands n row heights below the first.
			stepDownByRowHeight();
		}
    }
	
	/// <summary>
	/// Does the same row drawing for a ConnectionListResponse and skips a null response or a null
	/// connections list. On a click it also saves all four responses and their expansion flags as
	/// back parameters.
	/// </summary>
	private void drawConnections(ConnectionListResponse connectionList, Texture2D[] picList, bool[] loadingList, Filters filter) {
		if (connectionList != null && connectionList.connections != null) {
			int count = connectionList.getConnectionsCount();
			
			for(int i = 0; i < count; i++) {
				string display = connectionList.getConnection(i).getDisplay();
				if (!Contains(display, searchString, System.StringComparison.CurrentCultureIgnoreCase
				              )) {
					continue;
				}
				
				if (picList != null) {
					if (picList[i] != null) {
						GUI.DrawTexture(this.picRect, picList[i], ScaleMode.ScaleToFit);
					} else {
						
						if (!connectionList.getConnection(i).getProfileImage().Equals(string.Empty) && !loadingList[i]) {
							
							loadingList[i] = true;
							
							WWW www = new WWW(connectionList.getConnection(i).getProfileImage());
							StartCoroutine(PerformLoadImage(www, picList[i], i, filter));
						} else {
							GUI.DrawTexture(this.picRect, this.emptyProfilePicture);
						}
						
					}
				}
				
				GUI.DrawTexture(this.friendArrowRect, this.arrow);
				
				GUI.Label(this.nameRect, display, this.nameStyle);
				
				GUI.DrawTexture(this.underlineRect, this.underline);
				if (GUI.Button(this.rowRect, this.empty, this.emptyStyle) && (this.myScrollView.selected)) {
					Debug.Log("Clicked Friend #"+i.ToString()+" : "+connectionList.getConnection(i).getConnectionAccountId());
					
					MenuManager.Instance.userProfileId = connectionList.getConnection(i).getConnectionAccountId();
					
					MenuManager.Navigation.SetBackParameter(FRIENDSLIST_INFO, this.respFriends);
					MenuManager.Navigation.SetBackParameter(FRIENDS_EXPANDED, this.expandedFriends);
					
					MenuManager.Navigation.SetBackParameter(PENDINGLIST_INFO, this.respPending);
					MenuManager.Navigation.SetBackParameter(PENDING_EXPANDED, this.expandedPending);
					
					MenuManager.Navigation.SetBackParameter(FOLLOWINGLIST_INFO, this.respFollowing);
					MenuManager.Navigation.SetBackParameter(FOLLOWING_EXPANDED, this.expandedFollowing);
					
					MenuManager.Navigation.SetBackParameter(BLOCKEDLIST_INFO, this.respBlocked);
					MenuManager.Navigation.SetBackParameter(BLOCKED_EXPANDED, this.expandedBlocked);

					MenuManager.Navigation.SetBackParameter(SEARCHSTRING, searchString);
					
					MenuManager.Navigation.SetBackParameter(SCROLL_POSITION, this.myScrollView.scrollPosition);
					
					MenuManager.Navigation.SetBackParameter(ACCOUNT_ID, this.userAccountId);					
					
					if(MenuManager.Instance.userProfileId.Equals(MenuManager.Instance.LoginAccountId.ToString())) {
						
						MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ProfileMenu);
					} else {
						
						MenuManager.Navigation.NavigateTo(MenuManager.Navigation.UserProfileMenu);
					}
					
				}
				stepDownByRowHeight();
			}
		}
	}
	
	/// <summary>
	/// Every part moves by the row's height, which stays the same. With an 80-pixel row, the third
	/// drawn row starts 160 pixels below the first.
	/// </summary>
	private void stepDownByRowHeight() {
		this.rowRect.y += this.rowRect.height;
		this.picRect.y += this.rowRect.height;
		this.underlineRect.y += this.rowRect.height;
		this.friendArrowRect.y += this.rowRect.height;
		this.nameRect.y += this.rowRect.height;
	}
	
	void BackgroundWindow(int id) {
		GUI.depth--;
		GUI.BringWindowToBack(id);
	}
	
	/// <summary>
	/// The back button hides the loading dialog before calling MenuManager.onBack.
	/// </summary>
	void BannerWindow(int id) {
		GUI.depth--;
		GUIStyle sortButton = MenuManager.Instance.menuSkin.FindStyle("NavButton");
		
		// top nav
		if (GUI.Button(navButtonARRect.GetRectAR(backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Back"], sortButton)) {
			DialogManager.Instance.HideDialog ("LoadingDialog");
			MenuManager.Instance.onBack();
		}
		
	}
	
	/// <summary>
	/// The field accepts at most 20 characters. Because searchString is shared with drawList, the
	/// next frame filters by the new text, and the button clears the filter.
	/// </summary>
	void SearchWindow(int id) {
		searchString = GUI.TextField(this.searchBarARRect.GetRectAR(), searchString,20);
		if (GUI.Button(this.searchButtonARRect.GetRectAR(), this.searchTexture, MenuManager.Instance.menuSkin.FindStyle("NavButton"))) {
			searchString = string.Empty;
		}
	}
	
	/// <summary>
	/// Polls once per frame until the request finishes or reports an error. It then creates a
	/// texture the size of the picture rect and loads the downloaded image into it. Unity's
	/// LoadImageIntoTexture resizes the texture to match the image.
	/// </summary>
	private IEnumerator PerformLoadImage(WWW www, Texture2D image, int index, Filters filter) {
		
		Debug.Log("LOAD IMAGE: "+www.url.ToString());
		while(!www.isDone && www.error == null) {
			yield return null;
		}
		
		Rect picRect = this.rect_ListView_Row_Pic.GetRectAR();
		// The filter picks which array receives the texture; drawList passes Filters.FRIENDS,
		// which fills myFriendsPics.
		if (filter == Filters.FRIENDS) {
			myFriendsPics[index] = new Texture2D((int)picRect.width,(int)picRect.height, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(myFriendsPics[index]);
			
		} else if (filter == Filters.PENDING) {
			myPendingPics[index] = new Texture2D((int)picRect.width,(int)picRect.height, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(myPendingPics[index]);
			
		} else if (filter == Filters.BLOCKED) {
			myBlockedPics[index] = new Texture2D((int)picRect.width,(int)picRect.height, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(myBlockedPics[index]);
			
		} else if (filter == Filters.FOLLOWING) {
			myFollowingPics[index] = new Texture2D((int)picRect.width,(int)picRect.height, TextureFormat.ARGB32, false);
			www.LoadImageIntoTexture(myFollowingPics[index]);
			
		}
		
	}
}
