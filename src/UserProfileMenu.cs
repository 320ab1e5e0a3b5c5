/*
 * Renders another player's profile screen as immediate-mode GUI windows and keeps it in step with
 * the server through request objects whose callbacks write back into shared fields. OnEnable
 * resets all state and takes the account id either from MenuManager or from the back-stack object,
 * then calls FetchProfile. That fetch's success caches the profile, derives the button labels in
 * updateButtons and asks performGetLevels for the first page of levels. OnGUI draws every window
 * each frame, and the friend and follow toggles turn a changed value into one action per click by
 * comparing it against shadow values. Each perform method hooks dialogs to a request and sends it.
 * Its success handler edits the cached ProfileResponse and calls updateButtons again instead of
 * refetching, while failure handlers put the toggle back through the setBoth methods.
 */
using UnityEngine;
using System.Linq;
using Valtelor;
using Valtelor.Services;
using Valtelor.Services.Responses;
using Valtelor.Services.Core;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

/// <summary>
/// Menu screen for another player's profile. It shows picture, name, gender and location, and
/// friend count. It lists their published levels with local and server paging. It drives the
/// friend, follow, block and flag actions through Valtelor requests. The button labels double as
/// state, so every branch that compares a label must use the same localization keys that
/// updateButtons assigns.
/// </summary>
public class UserProfileMenu : MonoBehaviour {
	
	/// <summary>
	/// Paired with profileImageLoading to track the picture download. The idle values are
	/// true/false, a started download sets them to false/true, and PerformLoadImage sets this back
	/// to true while profileImageLoading stays true. So InformationWindow starts at most one
	/// download per enable.
	/// </summary>
	private bool profileImageLoaded = true;
	
	//Level Variables:
	private LevelInfoDisplay levelInfoDisplay;
	private GUIStyle levelTitleStyle;
	/// <summary>
	/// The literal is only a starting value: OnEnable and the level request's begin and end
	/// callbacks replace it with localized text before anything draws it.
	/// </summary>
	private string levelsListTitle = "My Published Levels";
	
	//Style Variables:
	private GUIStyle subtitleStyle,
					 largeTextStyle,
					 smallTextStyle,
					 RegularButtonBlobStyle,
					 navButtonStyle,
					 middleLeftText,
					 imageStyle;
	
	//Window Holders:
	public ARRect windowRect, bannerRect;
	public Vector2 backButtonPosition, settingsButtonPosition;
	public ARRect navButtonARRect;
	public ARRect infoContainerRect;
	public ARRect userProfilePictureARRect;
	public Vector2 profilePicturePosition;
	public ARRect nameARRect;
	public Vector2 namePosition;
	public ARRect informationARRect;
	public Vector2 informationPosition;
	public ARRect containerARRect, listButtonARRect;
	public ScrollViewer viewer;
	/// <summary>
	/// showResultIncrement is how many more cached levels each local "show more" reveals, and how
	/// much the visible count grows after each fetched page; getResultIncrement is the server page
	/// size. With 10 and 20, page 0 fetches up to 20 levels and shows 10, one "show more" shows 20,
	/// and only then does DisplayEnd offer a server load.
	/// </summary>
	public int showResultIncrement = 10, getResultIncrement = 20;
	public ARRect dividerARRect;
	public Vector2 topDividerPosition;
	public Vector2 bottomDividerPosition;
	public ARRect verticalDividerARRect;
	public Vector2 verticalDividerPosition, badgesDividerPosition;
	public ARRect actionArrowARRect;
	public Vector2 arrowFriendsPosition, arrowLevelsPosition, arrowBadgesPosition;
	public ARRect actionTextARRect;
	public Vector2 friendsTextPosition, levelsTextPosition, badgesTextPosition;
	public ARRect actionClickableARRect;
	public Vector2 friendsClickablePosition, levelsClickablePosition, badgesClickablePosition;
	public ARRect levelTitleRect;
	public ARRect titleLevelsARRect;
	public Vector2 titleLevelsPosition;
	public ARRect Add_RemoveFriendARRect;
	public Vector2 Add_RemoveFriendPosition;
	public ARRect FollowARRect;
	public Vector2 FollowPosition;
	public ARRect checkMarkARRect;
	public Vector2 friendCheckMarkPosition, followCheckMarkPosition;
	public Texture2D userProfilePicture, emptyProfilePicture, arrow, underline, divider, empty, checkMark;
	
	/// <summary>
	/// Cached server answer for this profile. updateButtons reads its flags, and each action's
	/// success handler edits them locally. It can come from the back-stack object, and
	/// badgesClicked, groupsClicked and friendsClicked store it there for the return trip.
	/// </summary>
	private ProfileResponse resp;
	
	private bool profileImageLoading = false;
	
	/// <summary>
	/// Holds GUI.tooltip for the control under the pointer; both toggles use their label as
	/// tooltip, so this equals the hovered toggle's label.
	/// </summary>
	private string hover;
	
	private bool hoverFriend = false;
	private bool friendSelected = false;
	private bool hoverFollow = false;
	private bool followSelected = false;
	
	/// <summary>
	/// Idle value is true. checkFriendToggled flips it to false when a click changes the toggle,
	/// and InformationWindow then sets it back to true and dispatches one action; the follow flag
	/// works the same way.
	/// </summary>
	private bool friendToggleLoading = false;
	private bool followToggleLoading = false;
	
	/// <summary>
	/// These labels double as state: the action branches compare them to the localization strings
	/// updateButtons assigns. An empty friend label, as after OnEnable and before updateButtons,
	/// matches no friend branch.
	/// </summary>
	private string friendButtonText = string.Empty;
	private string followButtonText = string.Empty;
	private string blockButtonText = string.Empty;
	private string flagButtonText = string.Empty;
	
	private ProfileInfoData profileInfo;
	private FriendInfoData friendInfo;
	
	private string accountId;
	private UserProfile thisProfile;
	/// <summary>
	/// True only when restoring from the back stack; FetchProfile then leaves out the
	/// loading-dialog hooks, so the restored profile stays usable while the refresh runs.
	/// </summary>
	private bool loadProfileInBackground = false;
	
	public ARRect scrollARRect;

	/// <summary>
	/// Keys under which the navigation methods store the account id and response as back
	/// parameters, and under which OnEnable reads them back from tempBackStackObject; both sides
	/// must use the same values.
	/// </summary>
	private static string ACCOUNT_ID = "Account_Id";
	private static string PROFILE_RESP = "Profile_Resp";
	
	/// <summary>
	/// Stays empty until the first level request ends, so an empty list draws a blank label while
	/// loading.
	/// </summary>
	private string zeroStateText = string.Empty;
	
	/// <summary>
	/// Count of cached levels the list draws. It can exceed the number actually loaded, because
	/// DisplayLevels skips missing indexes.
	/// </summary>
	private int showResultCount = 0;
	/// <summary>
	/// Page index of the most recent level request, set by performGetLevels; DisplayEnd counts the
	/// next page from it and DisplayBegin the previous one.
	/// </summary>
	private int lastPage = 0;
	
	/// <summary>
	/// Shadow of the last friend toggle value checkFriendToggled accepted; a toggle value that
	/// differs from it is treated as a click.
	/// </summary>
	private bool tempFriendValue = false;
	private bool tempFollowValue = false;
	
	/// <summary>
	/// Starts disabled so neither Update nor OnGUI runs until something enables it; each enable
	/// runs OnEnable, which resets the screen for the account chosen at that moment.
	/// </summary>
	void Awake(){
		enabled = false;
	}
	
	/// <summary>
	/// Runs once per component. The rects are nested so the scroll area lays out inside the
	/// container. The list callbacks are subscribed here, not in OnEnable, so repeated visits don't
	/// add duplicate handlers.
	/// </summary>
	void Start(){
		
		viewer.scrollARRect.parent = containerARRect;
		scrollARRect.parent = viewer.scrollARRect;
		
		viewer.onRenderList += new System.Action(DisplayLevels);
		viewer.onRenderListEnd += new System.Action(DisplayEnd);
		
		// Taken from the same GameObject; Update writes into it every frame, so the component must
		// be present.
		levelInfoDisplay = GetComponent<LevelInfoDisplay>();
	}
	
	/// <summary>
	/// Advances the viewer, then copies the scroll width and the viewer's selection into
	/// levelInfoDisplay, so the DisplayLevelInfo calls made while rendering use this frame's
	/// values.
	/// </summary>
	void Update(){
		viewer.Update();
		levelInfoDisplay.maxWidth = scrollARRect.GetRectAR().width;
		levelInfoDisplay.selected = viewer.selected;
	}
	
	void OnEnable(){
		// Reset the State
		friendButtonText = string.Empty;
		followButtonText = string.Empty;
		blockButtonText = string.Empty;
		flagButtonText = string.Empty;
		
		levelsListTitle = LocalizationManager.Instance["Menu.UserProfile.LevelListTitle.Loading"];
		
		profileImageLoaded = true;
		profileImageLoading = false;
		
		tempFollowValue = false;
		followSelected = false;
		tempFriendValue = false;
		friendSelected = false;
		// Both trigger flags start at their idle value true, so the first OnGUI pass fires no
		// action even though the toggles start false.
		friendToggleLoading = true;
		followToggleLoading = true;
		// Cleared so an unfollow question left pending from the block flow on an earlier visit
		// doesn't appear on this one.
		followWithUnfollowQuestion = false;
		
		// Reset Data
		resp = null;
		showResultCount = 0;
		lastPage = 0;
		zeroStateText = string.Empty;
		loadProfileInBackground = false;
		profileInfo = null;
		// Frees the texture PerformLoadImage created on the previous visit; each download makes a
		// new texture.
		Destroy(userProfilePicture);
		
		// Grab Profile Info
		if(MenuManager.Instance.tempBackStackObject == null){
			// When this page is initially navigated to, grab the ID
			accountId = MenuManager.Instance.userProfileId;
		}else{
			// When navigation from the Badges Screen, grab the stored ID & Profile
			UnityEngine.Debug.Log("Response get bypassed because of on back");
			accountId = MenuManager.Instance.tempBackStackObject.getString(ACCOUNT_ID);
			resp = MenuManager.Instance.tempBackStackObject.getProfileResponse(PROFILE_RESP);
			// With profileInfo, resp and the labels set here, the windows draw the restored
			// profile at once, before FetchProfile's answer arrives.
			profileInfo = (ProfileInfoData)resp.profileInfo;
			// and load it in the background while the levels load
			loadProfileInBackground = true;
			
			updateButtons();
		}
		
		// Grab User Profile
		thisProfile = MenuManager.Instance.profiles.getProfile(accountId);
		
		// Clear Old Levels
		if(thisProfile != null && thisProfile.communityPack != null && thisProfile.communityPack.Levels != null){
			// Drops levels left by a previous visit, so the list doesn't show stale entries before
			// page 0 arrives; the viewer callbacks read this same list.
			thisProfile.communityPack.Levels.Clear();
		}
		
		// Initialize Styles
		navButtonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
		RegularButtonBlobStyle = MenuManager.Instance.menuSkin.FindStyle("IdolwildButtonBlob");
		
		// Styles are copied with the GUIStyle copy constructor, so setting alignment and stretch
		// here doesn't change the skin's shared styles.
		subtitleStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextXSmall"));
		subtitleStyle.alignment = TextAnchor.MiddleLeft;
		subtitleStyle.stretchWidth = true;
		
		levelTitleStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("PrimaryTextMedium"));
		levelTitleStyle.alignment = TextAnchor.UpperLeft;
		
		middleLeftText = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextSmall"));
		middleLeftText.alignment = TextAnchor.MiddleLeft;
		
		imageStyle = MenuManager.Instance.menuSkin.FindStyle("Image");
		
		smallTextStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextXSmall"));
		smallTextStyle.alignment = TextAnchor.UpperLeft;
		
		largeTextStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("SecondaryTextMedium"));
		largeTextStyle.alignment = TextAnchor.UpperLeft;
		
		// Track Visit Out To Another Profile
		long accountIdNum = 0L;
		// The view analytic goes out only when accountId parses as a long; a non-numeric id skips
		// it without notice.
		if (long.TryParse(accountId, out accountIdNum))
		{
            ValtelorAPI.SendAnalytic(AnalyticDefinedTags.TheirProfile_Viewed, accountIdNum);
		}
		
		// Grab The Profile
		FetchProfile();
	}
	
	/// <summary>
	/// Each frame draws five windows with distinct ids. The background window at id 1000 pushes
	/// itself behind the others through BringWindowToBack in its own function.
	/// </summary>
	void OnGUI(){
		GUI.skin = MenuManager.Instance.menuSkin;
		
		GUI.Window(1, bannerRect.GetRectAR(), BannerWindow, LocalizationManager.Instance["Menu.UserProfile.Banner.Title"], MenuManager.Instance.menuSkin.FindStyle("BannerWindow"));
		GUI.Window(2, infoContainerRect.GetRectAR(), InformationWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("ContainerWindow"));
		GUI.Window(3, levelTitleRect.GetRectAR(), LevelsTitleWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("ContainerWindow"));
		
		GUI.Window(4, containerARRect.GetRectAR(), LevelsWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("ContainerWindow"));
		GUI.Window(1000, windowRect.GetRectAR(), BackgroundWindow, string.Empty, MenuManager.Instance.menuSkin.FindStyle("Background"));
	}
	
	private void BackgroundWindow(int id){
		GUI.depth -= 1;
		GUI.BringWindowToBack(id);
	}
	
	/// <summary>
	/// Both buttons hide LoadingDialog before acting, so an open loading dialog is closed before
	/// navigating back or showing the choice.
	/// </summary>
	private void BannerWindow(int id){
		GUI.depth -= 1;
		
		GUIStyle buttonStyle = MenuManager.Instance.menuSkin.FindStyle("NavButton");
		
		// Back button
		if(GUI.Button(navButtonARRect.GetRectAR(backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Back"], buttonStyle)){
			DialogManager.Instance.HideDialog("LoadingDialog");
			MenuManager.Instance.onBack();
		}
		
		// Options button
		if(GUI.Button(navButtonARRect.GetRectAR(settingsButtonPosition), LocalizationManager.Instance["Menu.UserProfile.Button.More"], buttonStyle)){
			DialogManager.Instance.HideDialog("LoadingDialog");
			
			ValtelorAPI.SendAnalytic("User_Profile_More_Pressed");
			if (!MenuManager.Instance.Online) {
				showOfflineAlert();
				return;
			}
			
			 // The choice offers the current block and flag labels as its two options. Each
			 // callback picks its action by comparing that label with the key updateButtons
			 // assigned. It checks Online again because it runs when the user picks, which can be
			 // later than when the dialog opened.
			 DialogManager.Instance.ShowChoice(LocalizationManager.Instance["Dialog.Choice.MoreOptions.Title"],
							LocalizationManager.Instance["Dialog.Choice.MoreOptions.Message"],
							true,
							true,
							blockButtonText, 
							() => {
				
								if (blockButtonText.Equals(LocalizationManager.Instance["Menu.UserProfile.BlockButton.Unblock"])) {
									// Unblock The User
									ValtelorAPI.SendAnalytic("User_Profile_Unblock_Pressed");
									if (!MenuManager.Instance.Online) {
										showOfflineAlert();
										return;
									}
									performUnblockUser();
								}
								else
								{
									// Block The User
									ValtelorAPI.SendAnalytic("User_Profile_Block_Pressed");
									if (!MenuManager.Instance.Online) {
										showOfflineAlert();
										return;
									}
									performBlockUser();
								}
			}, 
							flagButtonText, 
							() => {
								if (flagButtonText.Equals(LocalizationManager.Instance["Menu.UserProfile.FlagButton.RemoveFlag"])) {
									// Remove the flag
									ValtelorAPI.SendAnalytic("User_Profile_Unflag_Pressed");
									if (!MenuManager.Instance.Online) {
										showOfflineAlert();
										return;
									}
									performDeleteFlag();
								}
								else
								{
									ValtelorAPI.SendAnalytic("User_Profile_Flag_Pressed");
									if (!MenuManager.Instance.Online) {
										showOfflineAlert();
										return;
									}
									performFlagUser();
								}
			});
		}
	}
	
	/// <summary>
	/// Draws nothing until profileInfo is set by FetchProfileSuccess or the back-stack restore.
	/// Besides drawing, it runs the friend and follow toggles as click detectors: GUI.Toggle
	/// returns the new value, the check method compares it with the shadow value, and a change lets
	/// exactly one action run.
	/// </summary>
	private void InformationWindow(int id){
		GUI.depth -= 1;
		
		if(profileInfo == null){
			return;
		}
		
		// Image From Server
		if(profileImageLoaded && !profileInfo.getProfileImage().Equals(string.Empty)){

			if(!profileImageLoading && APIHandler.Instance.HasInternetConnection){
				
				Debug.Log(profileInfo.getProfileImage());
				WWW www = new WWW(profileInfo.getProfileImage());
				
				profileImageLoading = true;
				profileImageLoaded = false;
				StartCoroutine(PerformLoadImage(www));
			}else{
				// Reached once a download has finished, or while there is no connection, in which
				// case userProfilePicture is drawn as it stands.
				if(GUI.Button(userProfilePictureARRect.GetRectAR(profilePicturePosition), userProfilePicture, GUIStyle.none)){
					
				}
			}
			
		}else{
			if(GUI.Button(userProfilePictureARRect.GetRectAR(profilePicturePosition), emptyProfilePicture, GUIStyle.none)){
				
			}
		}
		
		
		// Name
		GUI.Label(nameARRect.GetRectAR(namePosition), profileInfo.getDisplay(), largeTextStyle);
		
		// There are four outcomes. No gender and no location gives NoInformation, and no gender
		// with a location gives city and state code. A gender without location gives the gender
		// alone, and both give gender, city and state code. A location counts when city or state
		// is non-empty, and a missing contact, contactInfo or address counts as none. Emptiness is
		// tested on getState, while the text shows getStateCode.
		if(profileInfo.getGender().Equals(string.Empty)){

			if(profileInfo.contact != null 
				&& profileInfo.contact.contactInfo != null 
				&& profileInfo.contact.contactInfo.address != null){
				
				if(profileInfo.contact.contactInfo.address.getCity().Equals(string.Empty)
					&& profileInfo.contact.contactInfo.address.getState().Equals(string.Empty)){
					GUI.Label(informationARRect.GetRectAR(informationPosition), LocalizationManager.Instance["Menu.Profile.NoInformation"], smallTextStyle);
				}else{
					GUI.Label(informationARRect.GetRectAR(informationPosition)
					, 
					LocalizationManager.Instance["Menu.Profile.CityRegion.Formatted", new object[] { profileInfo.contact.contactInfo.address.getCity(),profileInfo.contact.contactInfo.address.getStateCode()}], 
					smallTextStyle);
				}
				
			}else{
				GUI.Label(informationARRect.GetRectAR(informationPosition), LocalizationManager.Instance["Menu.Profile.NoInformation"], smallTextStyle);
			}
			
		}else{

			if(profileInfo.contact != null 
				&& profileInfo.contact.contactInfo != null 
				&& profileInfo.contact.contactInfo.address != null){
				
				if(profileInfo.contact.contactInfo.address.getCity().Equals(string.Empty)
					&& profileInfo.contact.contactInfo.address.getState().Equals(string.Empty)){
					GUI.Label(informationARRect.GetRectAR(informationPosition), profileInfo.getGender(), smallTextStyle);
				}else{
					GUI.Label(informationARRect.GetRectAR(informationPosition), 
					LocalizationManager.Instance["Menu.Profile.Gender.CityRegion.Formatted", new object[] { profileInfo.getGender(), 
															profileInfo.contact.contactInfo.address.getCity(), 
															profileInfo.contact.contactInfo.address.getStateCode()}], 
					smallTextStyle);
				}

				
			}else{
				GUI.Label(informationARRect.GetRectAR(informationPosition), profileInfo.getGender(), smallTextStyle);
			}
			
		}
		
		// Friend Toggle Button
		friendSelected = GUI.Toggle(Add_RemoveFriendARRect.GetRectAR(Add_RemoveFriendPosition), friendSelected, new GUIContent(friendButtonText, friendButtonText), RegularButtonBlobStyle);
		
		// Runs every frame after the toggle is drawn; only a change from tempFriendValue, which
		// updateButtons and the handlers keep in step, counts as a click.
		checkFriendToggled(friendSelected);
		
		// The flag is false only in the pass right after a click changed the toggle. Setting it
		// back to true first makes this one-shot. The action is chosen by the label, not by the
		// toggle's new value.
		if (!friendToggleLoading) {
			
			friendToggleLoading = true;
			// A pending outgoing request can't be cancelled from here. The toggle is forced back
			// on through setBothFriendValues so the reset isn't read as another click, and the
			// return ends this window's drawing for the frame.
			if (friendButtonText.Equals(LocalizationManager.Instance["Menu.UserProfile.FriendButton.RequestPending"])) {
				// You can't cancel a friend request
				setBothFriendValues(true);
				DialogManager.Instance.ShowTimedDialog(2.0f,LocalizationManager.Instance["Dialog.Timed.WaitingForUserToRespond"], () =>{});
				return;
			}
			else if (friendButtonText.Equals(LocalizationManager.Instance["Menu.UserProfile.FriendButton.RemoveFriend"])) {
				// Remove the friend
				performRemoveFriend();
			}
			else if (friendButtonText.Equals(LocalizationManager.Instance["Menu.UserProfile.FriendButton.AnswerRequest"])) {
				// Friend Request, or answering a request
				DialogManager.Instance.ShowChoice(LocalizationManager.Instance["Dialog.Choice.AddFriend.Title"],
									LocalizationManager.Instance["Dialog.Choice.AddFriend.Message"],
									false,
									true,
									LocalizationManager.Instance["Dialog.Choice.Positive.Accept"], () => performAcceptFriend(),
									LocalizationManager.Instance["Dialog.Choice.Negative.Reject"], () => performRejectUser());
				
			}
			
			// was it to request a friendship?
			else if (friendButtonText.Equals(LocalizationManager.Instance["Menu.UserProfile.FriendButton.FriendRequest"])) {
				
				// Sends the request; its failure paths turn the toggle back off so the label and
				// toggle agree again.
				performRequestFriend();
			}
			
		}
		
		
		// Follow Toggle Button
		followSelected = GUI.Toggle(FollowARRect.GetRectAR(FollowPosition), followSelected, new GUIContent(followButtonText, followButtonText), RegularButtonBlobStyle);
		
		// The follow toggle uses the same shadow-and-flag scheme as the friend toggle above.
		checkFollowToggled(followSelected);
		
		if (!followToggleLoading) {
			
			followToggleLoading = true;

			// Unlike the friend toggle, follow picks its action from the new toggle value: on
			// means follow, off means unfollow, and a failed request puts the value back.
			if (followSelected) {
				performFollowUser();
			}
			else {
				performUnfollowUser();
			}
			
		}
		
		
		// Hover Crap
		hover = GUI.tooltip.ToString();
		
		// The check mark previews the state a click would produce. XOR with the current selection
		// shows it on a selected toggle when not hovered and on an unselected one when hovered.
		// For example, a friend has friendSelected true: the mark shows until the pointer rests on
		// the RemoveFriend label, where true XOR true hides it. The RequestPending label isn't
		// listed, so a pending request always shows the mark.
		if ((hover.Equals(LocalizationManager.Instance["Menu.UserProfile.FriendButton.FriendRequest"])
			|| hover.Equals(LocalizationManager.Instance["Menu.UserProfile.FriendButton.AnswerRequest"])
			|| hover.Equals(LocalizationManager.Instance["Menu.UserProfile.FriendButton.RemoveFriend"])) ^ friendSelected)
			hoverFriend = true;
		else
			hoverFriend = false;
		
		if ((hover.Equals(LocalizationManager.Instance["Menu.UserProfile.FollowButton.Follow"])
			|| hover.Equals(LocalizationManager.Instance["Menu.UserProfile.FollowButton.Unfollow"])) ^ followSelected)
			hoverFollow = true;
		else
			hoverFollow = false;
		
		if (hoverFriend)
			GUI.DrawTexture(checkMarkARRect.GetRectAR(friendCheckMarkPosition), checkMark);
		
		if (hoverFollow)
			GUI.DrawTexture(checkMarkARRect.GetRectAR(followCheckMarkPosition), checkMark);
		
		
		// Draw the Dividers & Items Between User Info and Levels List
		GUI.DrawTexture(dividerARRect.GetRectAR(topDividerPosition), underline);
		
		// Friend Count
		int friendCount = 0;
		
		// Stays zero until a fetch sets friendInfo.
		if(friendInfo != null){
			friendCount = friendInfo.friendCount;
		}
		
		GUI.Label(actionTextARRect.GetRectAR(friendsTextPosition), LocalizationManager.Instance["App.Friends.Formatted", new object[]{ friendCount }], middleLeftText);
		GUI.DrawTexture(actionArrowARRect.GetRectAR(arrowFriendsPosition), arrow);
		
		GUI.DrawTexture(verticalDividerARRect.GetRectAR(verticalDividerPosition), divider);
		GUI.DrawTexture(verticalDividerARRect.GetRectAR(badgesDividerPosition), divider);
		GUI.Label(actionTextARRect.GetRectAR(levelsTextPosition), LocalizationManager.Instance["App.Levels"], middleLeftText);
		GUI.DrawTexture(actionArrowARRect.GetRectAR(arrowLevelsPosition), arrow);
		GUI.Label(actionTextARRect.GetRectAR(badgesTextPosition), LocalizationManager.Instance["App.Badges"], middleLeftText);
		GUI.DrawTexture(actionArrowARRect.GetRectAR(arrowBadgesPosition), arrow);
		GUI.DrawTexture(dividerARRect.GetRectAR(bottomDividerPosition), underline);
		
		// Clickable Second Tier Buttons
		if(GUI.Button(actionClickableARRect.GetRectAR(friendsClickablePosition), empty, MenuManager.Instance.menuSkin.FindStyle("MiddleCenterText"))){
			ValtelorAPI.SendAnalytic("User_Profile_Friends_Pressed");
			if (!MenuManager.Instance.Online) {
				showOfflineAlert();
				return;
			}
			friendsClicked();
		}
		if(GUI.Button(actionClickableARRect.GetRectAR(levelsClickablePosition), empty, MenuManager.Instance.menuSkin.FindStyle("MiddleCenterText"))){
			ValtelorAPI.SendAnalytic("User_Profile_Levels_Pressed");
			if (!MenuManager.Instance.Online) {
				showOfflineAlert();
				return;
			}
			levelsClicked();
		}
		if(GUI.Button(actionClickableARRect.GetRectAR(badgesClickablePosition), empty, imageStyle)){
			ValtelorAPI.SendAnalytic("User_Profile_Badges_Pressed");
			if (!MenuManager.Instance.Online) {
				showOfflineAlert();
				return;
			}
			badgesClicked();
		}

		
	}
	
	/// <summary>
	/// Derives all four labels from resp, which must be non-null, and sets the toggles through the
	/// setBoth methods so the change isn't seen as a click. Friend state has a priority order.
	/// isFriend gives RemoveFriend with the toggle on; otherwise isFriendRequested gives
	/// RequestPending, on. Next, isFriendRequestPending gives AnswerRequest, off, and the fallback
	/// is FriendRequest, off.
	/// </summary>
	private void updateButtons() {
		
		bool hasBlocked = resp.isBlocked;
		bool hasFlagged = resp.isFlagged;
		
		
		if (hasBlocked) {
			blockButtonText = LocalizationManager.Instance["Menu.UserProfile.BlockButton.Unblock"];
		}
		else {
			blockButtonText = LocalizationManager.Instance["Menu.UserProfile.BlockButton.Block"];
		}
		
		if (hasFlagged) {
			flagButtonText = LocalizationManager.Instance["Menu.UserProfile.FlagButton.RemoveFlag"];
		}
		else {
			flagButtonText = LocalizationManager.Instance["Menu.UserProfile.FlagButton.FlagUser"];
		}
		
		
		if (resp.isFriend) {
			friendButtonText = LocalizationManager.Instance["Menu.UserProfile.FriendButton.RemoveFriend"];
			
			setBothFriendValues(true);
		}
		else {
			
			// Set off first so both answer labels start off; the outgoing-request case turns it
			// back on.
			setBothFriendValues(false);

			if (resp.isFriendRequested){
				friendButtonText = LocalizationManager.Instance["Menu.UserProfile.FriendButton.RequestPending"];
				setBothFriendValues(true);
			}
			else if (resp.isFriendRequestPending)
				friendButtonText = LocalizationManager.Instance["Menu.UserProfile.FriendButton.AnswerRequest"];
			else
			{
				friendButtonText = LocalizationManager.Instance["Menu.UserProfile.FriendButton.FriendRequest"];
			}
		}
		
		// Follow mirrors isFollowing directly: Unfollow with the toggle on, Follow with it off.
		if (resp.isFollowing)
		{
			followButtonText = LocalizationManager.Instance["Menu.UserProfile.FollowButton.Unfollow"];
			setBothFollowValues(true);
		}
		else
		{
			followButtonText = LocalizationManager.Instance["Menu.UserProfile.FollowButton.Follow"];
			setBothFollowValues(false);
		}

	}

	
	
	/// <summary>
	/// The title waits for profileInfo, so it appears together with the information window.
	/// </summary>
	private void LevelsTitleWindow(int id){
		GUI.depth -= 1;
		if(profileInfo == null){
			return;
		}
		
		GUI.Label(titleLevelsARRect.GetRectAR(titleLevelsPosition), levelsListTitle, levelTitleStyle);
	}
	
	/// <summary>
	/// Render drives the viewer, whose list events were hooked to DisplayLevels and DisplayEnd in
	/// Start; nothing is drawn until thisProfile is known.
	/// </summary>
	private void LevelsWindow(int id){
		if(thisProfile == null){
			return;
		}
		viewer.Render();
	}
	
	/// <summary>
	/// Draws the first showResultCount cached levels from a copy of Levels, so changes to the
	/// shared list during drawing don't affect this loop. Indexes past the end are skipped: with
	/// showResultCount 10 and 7 levels, indexes 7 to 9 draw nothing.
	/// </summary>
	void DisplayLevels(){
		
		System.Collections.Generic.List<DefaultGameLevel> levelsList = new System.Collections.Generic.List<DefaultGameLevel>(thisProfile.communityPack.Levels);
		
		if (levelsList.Count == 0) {
			GUILayout.Label(zeroStateText, subtitleStyle);
		}else{
			
			for (int i = 0; i < showResultCount; i++) {
				
				if(i >= levelsList.Count){
					continue;
				}
				
				DefaultGameLevel level = levelsList[i];
				levelInfoDisplay.DisplayLevelInfo(level);
			}
		}	
	}
	/// <summary>
	/// Offers a button that requests the page before lastPage, and only when a later page has been
	/// requested; performGetLevels then sets lastPage to that earlier page.
	/// </summary>
	void DisplayBegin() {
		
		float buttonHeight = listButtonARRect.GetRectAR().height;
		
		System.Collections.Generic.List<DefaultGameLevel> levelsList = thisProfile.communityPack.Levels;
		if(levelsList.Count != 0){
			if(lastPage > 0 && GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.ShowMeMore"], navButtonStyle,
				GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.Height(buttonHeight)))
			{
				performGetLevels(lastPage - 1,  SortFields.LEVEL_UPDATED);
			}
		}
	}
	/// <summary>
	/// Two-stage paging. While fewer levels are shown than are cached, the button reveals
	/// showResultIncrement more locally. Once all cached levels are shown and the pack reports
	/// hasMoreResults, a second button requests the next server page. Nothing appears for an empty
	/// list.
	/// </summary>
	void DisplayEnd(){
				
		float buttonHeight = listButtonARRect.GetRectAR().height;
		
		System.Collections.Generic.List<DefaultGameLevel> levelsList = thisProfile.communityPack.Levels;
		if(levelsList.Count != 0){
			if(showResultCount < levelsList.Count){
				if(GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.ShowMeMore"], navButtonStyle,
					GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.Height(buttonHeight)))
                {
                    showResultCount += showResultIncrement;
                }
			}else if(thisProfile.communityPack.hasMoreResults){
				if(GUILayout.Button(LocalizationManager.Instance["Menu.ScrollView.Button.LoadMeMore"], navButtonStyle,
					GUILayout.MaxWidth(scrollARRect.GetRectAR().width), GUILayout.Height(buttonHeight))){
						// Pre-increments so lastPage names the page being requested. All pages
						// sort by LEVEL_UPDATED.
						performGetLevels(++lastPage,  SortFields.LEVEL_UPDATED);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Copies the level into the current user's community pack and points MenuManager's ids at it
	/// before opening the preview. PackId -2 matches the pack id passed in performGetLevels, while
	/// the mission and game ids are cleared to 0.
	/// </summary>
	void LevelPressed(DefaultGameLevel result) {
		
		MenuManager.Instance.profiles.currentProfile.AddLevelToCommunity(result);
		
		MenuManager.Instance.MissionId = 0;
		MenuManager.Instance.GameId	= 0;
		MenuManager.Instance.PackId	= -2;
		MenuManager.Instance.LevelId	= result.GameLevelId;
		MenuManager.Instance.levelToPreview = result;
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LevelPreview, true);
	}
	
	
	
	/// <summary>
	/// Sets the toggle and its shadow together, so a change made by code isn't read by
	/// checkFriendToggled as a click; a direct write to friendSelected alone would be.
	/// </summary>
	private void setBothFriendValues(bool Value) {
		friendSelected = Value;
		tempFriendValue = Value;
	}
	
	/// <summary>
	/// Follow counterpart of setBothFriendValues, keeping followSelected and tempFollowValue equal.
	/// </summary>
	private void setBothFollowValues(bool Value) {
		followSelected = Value;
		tempFollowValue = Value;
	}
	
	/// <summary>
	/// On a change, flips friendToggleLoading and records the new value. Trace: idle with selected
	/// false, shadow false and flag true; a click makes selected true, so the flag becomes false
	/// and the shadow true. InformationWindow then sees false, restores true and runs one action.
	/// </summary>
	private bool checkFriendToggled(bool currentValue) {
		
		if (currentValue != tempFriendValue) {
			friendToggleLoading = !friendToggleLoading;
			
			tempFriendValue = currentValue;
			return true;
		}
		else {
			return false;
		}
		
	}
	
	private bool checkFollowToggled(bool currentValue) {
		
		if (currentValue != tempFollowValue) {
			followToggleLoading = !followToggleLoading;

			tempFollowValue = currentValue;
			return true;
		}
		else {
			return false;
		}
		
	}
	
	// -- Go To Actions
	private void gamesClicked(){
		Debug.Log("Games Clicked");
	}
	
	/// <summary>
	/// Called from the Levels area; it only writes a log line.
	/// </summary>
	private void levelsClicked(){
		Debug.Log("Levels Clicked");
	}
	
	/// <summary>
	/// Saves the account id and response as back parameters so OnEnable can restore them on return
	/// with a background refresh. Display name and id go forward under the literal keys shown,
	/// which the badges screen must read as written.
	/// </summary>
	private void badgesClicked(){
		
		Debug.Log("Badges Clicked");
		
		MenuManager.Navigation.SetBackParameter(ACCOUNT_ID, accountId);
		MenuManager.Navigation.SetBackParameter(PROFILE_RESP, resp);
		
		MenuManager.Navigation.SetForwardParameter("USERNAME", profileInfo.getDisplay());
		MenuManager.Navigation.SetForwardParameter("ACCOUNT_ID", profileInfo.accountId);
		
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.BadgesMenu, true);
	}
	
	/// <summary>
	/// Same back parameters as badgesClicked; the profile info and id go forward, the id under the
	/// ACCOUNT_ID constant's value.
	/// </summary>
	private void groupsClicked(){
		Debug.Log("Groups Clicked");
		
		MenuManager.Navigation.SetBackParameter(ACCOUNT_ID, accountId);
		MenuManager.Navigation.SetBackParameter(PROFILE_RESP, resp);
		MenuManager.Navigation.SetForwardParameter("Profile_Info", profileInfo);
		MenuManager.Navigation.SetForwardParameter(ACCOUNT_ID, accountId);
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.GroupsListMenu, true);
	}
	
	/// <summary>
	/// Stores only the back parameters for the return trip and passes nothing forward.
	/// </summary>
	private void friendsClicked(){
		Debug.Log("Friends Clicked! - From " + GetType().Name);
		
		MenuManager.Navigation.SetBackParameter(ACCOUNT_ID, accountId);
		MenuManager.Navigation.SetBackParameter(PROFILE_RESP, resp);
		
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.FriendsListMenu, true);
	}
	
	/// <summary>
	/// Polls once per frame until the request finishes or reports an error. It then creates a
	/// texture sized to the picture rect, fills it from the response, and sets profileImageLoaded
	/// so InformationWindow switches to it.
	/// </summary>
	private System.Collections.IEnumerator PerformLoadImage(WWW www){
		
		Debug.Log("LOAD IMAGE: " + www.url.ToString() );
		
		// Wait for download to complete
		while (!www.isDone && www.error == null) {
			yield return null;
		}
		
		userProfilePicture = new Texture2D((int)userProfilePictureARRect.GetRectAR(profilePicturePosition).width,
											(int)userProfilePictureARRect.GetRectAR(profilePicturePosition).height,
											TextureFormat.ARGB32,
											false);
				
		www.LoadImageIntoTexture(userProfilePicture);
		
		profileImageLoaded = true;
	}
	
	/// <summary>
	/// Checks profileInfo rather than resp because the request uses profileInfo.accountId; without
	/// it the toggle goes back off. Handlers are all attached before the send call. Every outcome
	/// other than a valid reply also turns the toggle back off through setBothFriendValues.
	/// </summary>
	public void performRequestFriend() {
		
		if (profileInfo == null) {
			setBothFriendValues(false);
			return;
		}
		
		RequestFriendRequest req = new RequestFriendRequest(profileInfo.accountId);
		
		req.OnRequestBegin += (obj) =>
		{
			DialogManager.Instance.ShowLoading(obj);
		};
		
		req.OnRequestEnd += (obj) =>
		{
			DialogManager.Instance.HideLoading(obj);
		};
		
		req.OnRequestFailed += (obj) =>
		{
			//no internet
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
			setBothFriendValues(false);
		};
		
		req.OnRequestCompletion += onRequestFriendSuccess;
		
		req.OnRequestInvalid += (obj) =>
		{
			//No Account or Device id
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], ()=>{});
			setBothFriendValues(false);
		};
		
		req.OnRequestError += onRequestFriendFailure;
		
		req.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.User.RequestFriend"]);
		
		ValtelorAPI.RequestFriend(req);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Request_Friend);
	}
	/// <summary>
	/// The local resp is the generic reply and hides the field; only this.resp is the cached
	/// profile. On valid, isFriendRequested is set and updateButtons turns the label into
	/// RequestPending without another fetch. A null reply changes nothing.
	/// </summary>
	public void onRequestFriendSuccess(APIRequest obj) {
		ValtelorResponse resp = obj.GetResponse<ValtelorResponse>();
		if (resp != null) {
			if (resp.valid) {
				this.resp.isFriendRequested = true;
				updateButtons();
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.RequestFriend.Successful"], ()=>{});
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Request_Friend_Success);
			}
			else {
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.RequestFriend"], ()=>{});
				if (resp.message.Length > 0) {
					Debug.Log(resp.message.ToString());
				}
				setBothFriendValues(false);
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Request_Friend_Failed);
			}
		}
	}
	
	/// <summary>
	/// Transport or server error: the toggle returns to off, matching the FriendRequest label still
	/// shown.
	/// </summary>
	public void onRequestFriendFailure(APIRequest obj) {
		setBothFriendValues(false);
		DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.RequestFriend"], ()=>{});
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Request_Friend_Failed);
	}
	
	/// <summary>
	/// Reached from the AnswerRequest choice. Without a cached response the toggle is set off,
	/// matching that label's off state, and the request isn't sent.
	/// </summary>
	public void performAcceptFriend() {
		
		if (resp == null) {
			setBothFriendValues(false);
			return;
		}
		
		AcceptFriendRequest req = new AcceptFriendRequest(resp.profileInfo.accountId);
		req.NotifyFriend = true;
		
		req.OnRequestBegin += (obj) =>
		{
			DialogManager.Instance.ShowLoading(obj);
		};
		
		req.OnRequestEnd += (obj) =>
		{
			DialogManager.Instance.HideLoading(obj);
		};
		
		req.OnRequestFailed += (obj) =>
		{
			//no internet
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
			setBothFriendValues(false);
		};
		
		req.OnRequestCompletion += onAcceptFriendSuccess;
		
		req.OnRequestInvalid += (obj) =>
		{
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], ()=>{});
			setBothFriendValues(false);
		};
		
		req.OnRequestError += onAcceptFriendFailure;
		
		req.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.AcceptFriend"]);
		
		ValtelorAPI.AcceptFriend(req);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Accept_Friend);
	}
	/// <summary>
	/// Sets isFriend, which outranks the request flags in updateButtons, so the label becomes
	/// RemoveFriend with the toggle on.
	/// </summary>
	public void onAcceptFriendSuccess(APIRequest obj) {
		ValtelorResponse resp = obj.GetResponse<ValtelorResponse>();
		if (resp != null) {
			if (resp.valid) {
				this.resp.isFriend = true;
				updateButtons();
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.FriendAccept.Successful"], ()=>{});
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Accept_Friend_Success);
			}
			else {
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.AcceptFriend"], ()=>{});
				if (resp.message.Length > 0) {
					Debug.Log(resp.message.ToString());
				}
				setBothFriendValues(false);
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Accept_Friend_Failed);
			}
		}
	}
	
	public void onAcceptFriendFailure(APIRequest obj) {
		setBothFriendValues(false);
		DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.AcceptFriend"], ()=>{});
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Accept_Friend_Failed);
	}
	
	/// <summary>
	/// Reached from the reject side of the AnswerRequest choice; failures put the toggle back off.
	/// </summary>
	public void performRejectUser() {
		
		if (resp == null) {
			setBothFriendValues(false);
			return;
		}
		
		RejectFriendRequest req = new RejectFriendRequest(resp.profileInfo.accountId);
		req.NotifyFriend = true;
		
		req.OnRequestBegin += (obj) =>
		{
			DialogManager.Instance.ShowLoading(obj);
		};
		
		req.OnRequestEnd += (obj) =>
		{
			DialogManager.Instance.HideLoading(obj);
		};
		
		req.OnRequestFailed += (obj) =>
		{
			//no internet
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
			setBothFriendValues(false);
		};
		
		req.OnRequestCompletion += onRejectUserSuccess;
		
		req.OnRequestInvalid += (obj) =>
		{
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], ()=>{});
			setBothFriendValues(false);
		};
		
		req.OnRequestError += onRejectUserFailure;
		
		req.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.User.Reject"]);
		
		ValtelorAPI.RejectFriend(req);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Reject_Friend);
	}
	/// <summary>
	/// A valid reply clears all three friend flags, so updateButtons falls through to the
	/// FriendRequest label.
	/// </summary>
	public void onRejectUserSuccess(APIRequest obj) {
		ValtelorResponse resp = obj.GetResponse<ValtelorResponse>();
		if (resp != null) {
			if (resp.valid) {
				this.resp.isFriend = false;
				this.resp.isFriendRequested = false;
				this.resp.isFriendRequestPending = false;
				
				updateButtons();
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.RejectUser.Successful"], ()=>{});
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Reject_Friend_Success);
			}
			else {
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.RejectUser"], ()=>{});
				if (resp.message.Length > 0) {
					Debug.Log(resp.message.ToString());
				}
				setBothFriendValues(false);
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Reject_Friend_Failed);
			}
		}
	}
	
	public void onRejectUserFailure(APIRequest obj) {
		setBothFriendValues(false);
		DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.RejectUser"], ()=>{});
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Reject_Friend_Failed);
	}
	
	/// <summary>
	/// Reached from the toggle and from alsoRemoveFriendDialog. The starting state is friend, so
	/// every failure path sets the toggle back on.
	/// </summary>
	public void performRemoveFriend() {
		
		if (resp == null) {
			setBothFriendValues(true);
			return;
		}
		
		RemoveFriendRequest req = new RemoveFriendRequest(resp.profileInfo.accountId);
		
		req.OnRequestBegin += (obj) =>
		{
			DialogManager.Instance.ShowLoading(obj);
		};
		
		req.OnRequestEnd += (obj) =>
		{
			DialogManager.Instance.HideLoading(obj);
		};
		
		req.OnRequestFailed += (obj) =>
		{
			//no internet
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
			setBothFriendValues(true);
		};
		
		req.OnRequestCompletion += onRemoveFriendSuccess;
		
		req.OnRequestInvalid += (obj) =>
		{
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], ()=>{});
			setBothFriendValues(true);
		};
		
		req.OnRequestError += onRemoveFriendFailure;
		
		req.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.User.RemoveFriend"]);
		
		ValtelorAPI.RemoveFriend(req);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Remove_Friend);
	}
	/// <summary>
	/// After the timed dialog closes, asks about unfollowing when the block flow set
	/// followWithUnfollowQuestion, clearing the flag first so the question is asked once.
	/// </summary>
	public void onRemoveFriendSuccess(APIRequest obj) {
		ValtelorResponse resp = obj.GetResponse<ValtelorResponse>();
		if (resp != null) {
			if (resp.valid) {
				this.resp.isFriend = false;
				this.resp.isFriendRequested = false;
				this.resp.isFriendRequestPending = false;
				updateButtons();
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.RemoveFriend.Successful"], () =>{
					if (followWithUnfollowQuestion) {
						followWithUnfollowQuestion = false;
						alsoUnfollowFriendDialog();
					}
				});
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Remove_Friend_Success);
			}
			else {
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.RemoveFriend"], ()=>{});
				if (resp.message.Length > 0) {
					Debug.Log(resp.message.ToString());
				}
				setBothFriendValues(true);
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Remove_Friend_Failed);
			}
		}
	}
	
	public void onRemoveFriendFailure(APIRequest obj) {
		setBothFriendValues(true);
		DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.RemoveFriend"], ()=>{});
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Remove_Friend_Failed);
	}
	
	/// <summary>
	/// ConnectionAddRequest carries several connection flags at once: following is set, and the
	/// blocked and trusted values are copied from resp so the request carries their current values.
	/// Failures set the toggle back off.
	/// </summary>
	public void performFollowUser() {
		
		if (resp == null) {
			setBothFollowValues(false);
			return;
		}
		
		ConnectionAddRequest req = new ConnectionAddRequest(resp.profileInfo.accountId);
		req.IsFollowing = true;
		req.IsBlocked = resp.isBlocked;
		req.IsTrusted = resp.isTrusted;
		
		req.OnRequestBegin += (obj) =>
		{
			DialogManager.Instance.ShowLoading(obj);
		};
		
		req.OnRequestEnd += (obj) =>
		{
			DialogManager.Instance.HideLoading(obj);
		};
		
		req.OnRequestFailed += (obj) =>
		{
			//no internet
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
			setBothFollowValues(false);
		};
		
		req.OnRequestCompletion += onFollowUserSuccess;
		
		req.OnRequestInvalid += (obj) =>
		{
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], ()=>{});
			setBothFollowValues(false);
		};
		
		req.OnRequestError += onFollowUserFailure;
		
		req.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.User.Follow"]);
		
		ValtelorAPI.ConnectionAdd(req);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Follow_User);
		
	}
	/// <summary>
	/// A valid reply sets isFollowing, so updateButtons shows Unfollow with the toggle on.
	/// </summary>
	public void onFollowUserSuccess(APIRequest obj) {
		ValtelorResponse resp = obj.GetResponse<ValtelorResponse>();
		if (resp != null) {
			if (resp.valid) {
				this.resp.isFollowing = true;
				updateButtons();
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.FollowUser.Successful"], ()=>{});
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Follow_User_Success);
			}
			else {
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.FollowUser"], ()=>{});
				if (resp.message.Length > 0) {
					Debug.Log(resp.message.ToString());
				}
				setBothFollowValues(false);
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Follow_User_Failed);
			}
		}
	}
	
	public void onFollowUserFailure(APIRequest obj) {
		setBothFollowValues(false);
		DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.FollowUser"], ()=>{});
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Follow_User_Failed);
	}
	
	/// <summary>
	/// Uses the same request type as following, with IsFollowing false. It is reached from the
	/// toggle and from alsoUnfollowFriendDialog, and failures set the toggle back on.
	/// </summary>
	public void performUnfollowUser() {
		
		if (resp == null) {
			setBothFollowValues(true);
			return;
		}
		
		ConnectionAddRequest req = new ConnectionAddRequest(resp.profileInfo.accountId);
		req.IsFollowing = false;
		req.IsBlocked = resp.isBlocked;
		req.IsTrusted = resp.isTrusted;
		
		req.OnRequestBegin += (obj) =>
		{
			DialogManager.Instance.ShowLoading(obj);
		};
		
		req.OnRequestEnd += (obj) =>
		{
			DialogManager.Instance.HideLoading(obj);
		};
		
		req.OnRequestFailed += (obj) =>
		{
			//no internet
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
			setBothFollowValues(true);
		};
		
		req.OnRequestCompletion += onUnfollowUserSuccess;
		
		req.OnRequestInvalid += (obj) =>
		{
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], ()=>{});
			setBothFollowValues(true);
		};
		
		req.OnRequestError += onUnfollowUserFailure;
		
		req.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.User.Unfollow"]);
		
		ValtelorAPI.ConnectionAdd(req);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Unfollow_User);
		
	}
	/// <summary>
	/// A valid reply clears isFollowing, so updateButtons shows Follow with the toggle off.
	/// </summary>
	public void onUnfollowUserSuccess(APIRequest obj) {
		ValtelorResponse resp = obj.GetResponse<ValtelorResponse>();
		if (resp != null) {
			if (resp.valid) {
				this.resp.isFollowing = false;
				updateButtons();
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.UnfollowUser.Successful"], ()=>{});
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Unfollow_User_Success);
			}
			else {
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.UnfollowUser"], ()=>{});
				if (resp.message.Length > 0) {
					Debug.Log(resp.message.ToString());
				}
				setBothFollowValues(true);
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Unfollow_User_Failed);
			}
		}
	}
	
	public void onUnfollowUserFailure(APIRequest obj) {
		setBothFollowValues(true);
		DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.UnfollowUser"], ()=>{});
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Unfollow_User_Failed);
	}
	
	/// <summary>
	/// Block has no toggle, so failure paths only show messages. The label changes only when a
	/// valid reply reaches onBlockUserSuccess.
	/// </summary>
	public void performBlockUser() {
		
		if (resp == null) {
			return;
		}
		
		BlockAccountRequest req = new BlockAccountRequest(resp.profileInfo.accountId);
		req.BlockFlagValue = true;
		
		req.OnRequestBegin += (obj) =>
		{
			DialogManager.Instance.ShowLoading(obj);
		};
		
		req.OnRequestEnd += (obj) =>
		{
			DialogManager.Instance.HideLoading(obj);
		};
		
		req.OnRequestFailed += (obj) =>
		{
			//no internet
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
		};
		
		req.OnRequestCompletion += onBlockUserSuccess;
		
		req.OnRequestInvalid += (obj) =>
		{
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], () => {});
		};
		
		req.OnRequestError += onBlockUserFailure;
		
		req.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.User.Block"]);
		
		ValtelorAPI.BlockAccount(req);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Block_User);
	}
	
	/// <summary>
	/// Set by the block flow when the user is both a friend and followed. After the remove-friend
	/// question is answered, either way, the unfollow question comes next. Each reader clears it
	/// before acting.
	/// </summary>
	private bool followWithUnfollowQuestion;
	
	/// <summary>
	/// Yes removes the friend, and the unfollow question then comes from onRemoveFriendSuccess's
	/// dialog callback. No starts WaitForChoiceClose instead.
	/// </summary>
	public void alsoRemoveFriendDialog() {
		DialogManager.Instance.ShowChoice(LocalizationManager.Instance["Dialog.Choice.RemoveFriend.Title"],
										LocalizationManager.Instance["Dialog.Choice.RemoveFriend.Message"],
										false,
										false,
										LocalizationManager.Instance["Dialog.Choice.Positive.Yes"], () => performRemoveFriend(),
										LocalizationManager.Instance["Dialog.Choice.Negative.No"], () =>{
											if (followWithUnfollowQuestion) {
												followWithUnfollowQuestion = false;
												StartCoroutine(WaitForChoiceClose());
											}
										});
	}
	
	/// <summary>
	/// Waits, checking at the end of each frame, until the ChoiceDialog is no longer active, so the
	/// unfollow question isn't opened over the choice whose callback started this.
	/// </summary>
	private System.Collections.IEnumerator WaitForChoiceClose(){
		
		ChoiceDialog choice = DialogManager.Instance.GetDialog<ChoiceDialog>();
		
		while(choice.isActive()){
			yield return new WaitForEndOfFrame();
		}

		alsoUnfollowFriendDialog();
	}
	
	/// <summary>
	/// Yes sends performUnfollowUser, whose failure paths set the follow toggle back on; No does
	/// nothing.
	/// </summary>
	public void alsoUnfollowFriendDialog() {
		DialogManager.Instance.ShowChoice(LocalizationManager.Instance["Dialog.Choice.UnfollowUser.Title"],
										LocalizationManager.Instance["Dialog.Choice.UnfollowUser.Message"],
										false,
										false,
										LocalizationManager.Instance["Dialog.Choice.Positive.Yes"], () => performUnfollowUser(),
										LocalizationManager.Instance["Dialog.Choice.Negative.No"], () =>{});
	}
	
	/// <summary>
	/// Marks the user blocked and refreshes the labels. After the timed dialog closes, it offers to
	/// undo ties, reading this.resp at that moment. Friend and followed gives the remove question,
	/// then the unfollow question. A friend who isn't followed gets only the remove question, a
	/// followed non-friend only the unfollow question, and otherwise nothing is asked.
	/// </summary>
	public void onBlockUserSuccess(APIRequest obj) {
		ValtelorResponse resp = obj.GetResponse<ValtelorResponse>();
		if (resp != null) {
			if (resp.valid) {
				this.resp.isBlocked = true;
				updateButtons();
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.BlockUser.Successful"], () =>{
					if (this.resp.isFriend) {
						if (this.resp.isFollowing) {
							followWithUnfollowQuestion = true;
						}
						alsoRemoveFriendDialog();
					}
					else if (this.resp.isFollowing) {
						alsoUnfollowFriendDialog();
					}
				});
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Block_User_Success);
			}
			else {
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.BlockUser"], ()=>{});
				if (resp.message.Length > 0) {
					Debug.Log(resp.message.ToString());
				}
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Block_User_Failed);
			}
		}
	}
	
	public void onBlockUserFailure(APIRequest obj) {
		DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.BlockUser"], ()=>{});
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Block_User_Failed);
	}
	
	/// <summary>
	/// Same request as blocking with BlockFlagValue false; as with blocking there is no toggle to
	/// restore.
	/// </summary>
	public void performUnblockUser() {
		
		if (resp == null) {
			return;
		}
		
		BlockAccountRequest req = new BlockAccountRequest(resp.profileInfo.accountId);
		req.BlockFlagValue = false;
		
		req.OnRequestBegin += (obj) =>
		{
			DialogManager.Instance.ShowLoading(obj);
		};
		
		req.OnRequestEnd += (obj) =>
		{
			DialogManager.Instance.HideLoading(obj);
		};
		
		req.OnRequestFailed += (obj) =>
		{
			//no internet
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
		};
		
		req.OnRequestCompletion += onUnblockUserSuccess;
		
		req.OnRequestInvalid += (obj) =>
		{
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], () =>{});
		};
		
		req.OnRequestError += onUnblockUserFailure;
		
		req.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.User.Unblock"]);
		
		ValtelorAPI.BlockAccount(req);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Unblock_User);
	}
	
	
	/// <summary>
	/// A valid reply clears isBlocked so the options choice offers Block next time.
	/// </summary>
	public void onUnblockUserSuccess(APIRequest obj) {
		ValtelorResponse resp = obj.GetResponse<ValtelorResponse>();
		if (resp != null) {
			if (resp.valid) {
				this.resp.isBlocked = false;
				updateButtons();
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.UnblockUser.Successful"], ()=>{});
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Unblock_User_Success);
			}
			else {
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.UnblockUser"], ()=>{});
				if (resp.message.Length > 0) {
					Debug.Log(resp.message.ToString());
				}
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Unblock_User_Failed);
			}
		}
	}
	
	public void onUnblockUserFailure(APIRequest obj) {
		DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.UnblockUser"], ()=>{});
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Unblock_User_Failed);
	}
	
	
	/// <summary>
	/// Removes this viewer's flag on the account; the label switches only on a valid reply.
	/// </summary>
	public void performDeleteFlag() {
		
		if (resp == null) {
			return;
		}
		
		DeleteFlagRequest req = new DeleteFlagRequest(FlagObjectType.ACCOUNT, resp.profileInfo.accountId);
		
		req.OnRequestBegin += (obj) =>
		{
			DialogManager.Instance.ShowLoading(obj);
		};
		
		req.OnRequestEnd += (obj) =>
		{
			DialogManager.Instance.HideLoading(obj);
		};
		
		req.OnRequestFailed += (obj) =>
		{
			//no internet
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
		};
		
		req.OnRequestCompletion += onDeleteFlagSuccess;
		
		req.OnRequestInvalid += (obj) =>
		{
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], () =>{});
		};
		
		req.OnRequestError += onDeleteFlagFailure;
		
		req.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.User.Unflag"]);
		
		ValtelorAPI.DeleteFlag(req);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Delete_User_Flag);
	}
	/// <summary>
	/// A valid reply clears isFlagged so the options choice offers FlagUser again.
	/// </summary>
	public void onDeleteFlagSuccess(APIRequest obj) {
		ValtelorResponse resp = obj.GetResponse<ValtelorResponse>();
		if (resp != null) {
			if (resp.valid) {
				this.resp.isFlagged = false;
				updateButtons();
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.RemoveFlag.Successful"], ()=>{});
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Delete_User_Flag_Success);
			}
			else {
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.RemoveFlag"], ()=>{});
				if (resp.message.Length > 0) {
					Debug.Log(resp.message.ToString());
				}
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Delete_User_Flag_Failed);
			}
		}
	}
	
	public void onDeleteFlagFailure(APIRequest obj) {
		DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.RemoveFlag"], ()=>{});
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Delete_User_Flag_Failed);
	}
	
	
	/// <summary>
	/// Flags the account through FlagObjectType.ACCOUNT; the label switches only on a valid reply.
	/// </summary>
	public void performFlagUser() {
		
		if (resp == null) {
			return;
		}
		
		FlagObjectRequest req = new FlagObjectRequest(FlagObjectType.ACCOUNT, resp.profileInfo.accountId);
		
		req.OnRequestBegin += (obj) =>
		{
			DialogManager.Instance.ShowLoading(obj);
		};
		
		req.OnRequestEnd += (obj) =>
		{
			DialogManager.Instance.HideLoading(obj);
		};
		
		req.OnRequestFailed += (obj) =>
		{
			//no internet
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
		};
		
		req.OnRequestCompletion += onFlagUserSuccess;
		
		req.OnRequestInvalid += (obj) =>
		{
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], () =>{});
		};
		
		req.OnRequestError += onFlagUserFailure;
		
		req.ExternalData = new APILoadingData(true, true, false, LocalizationManager.Instance["API.Load.User.Flag"]);
		
		ValtelorAPI.FlagObject(req);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Flag_User);
	}
	/// <summary>
	/// A valid reply sets isFlagged so the options choice offers RemoveFlag next time.
	/// </summary>
	public void onFlagUserSuccess(APIRequest obj) {
		ValtelorResponse resp = obj.GetResponse<ValtelorResponse>();
		if (resp != null) {
			if (resp.valid) {
				this.resp.isFlagged = true;
				updateButtons();
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.FlagUser.Successful"], ()=>{});
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Flag_User_Success);
			}
			else {
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.FlagUser"], ()=>{});
				if (resp.message.Length > 0) {
					Debug.Log(resp.message.ToString());
				}
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Flag_User_Failed);
			}
		}
	}
	
	public void onFlagUserFailure(APIRequest obj) {
		DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.Issue.FlagUser"], ()=>{});
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Flag_User_Failed);
	}
	
	/// <summary>
	/// Flips the toggle without its shadow, so the next InformationWindow pass sees a change and
	/// runs the friend action as it would for a click.
	/// </summary>
	private void AddRemoveFriend(){
		friendSelected = !friendSelected;
	}
	
	/// <summary>
	/// Same as AddRemoveFriend for follow: the next pass reads the flip as a click.
	/// </summary>
	private void FollowUnfollowFriend(){
		followSelected = !followSelected;
	}

	
	/// <summary>
	/// Requests the profile with contact, app, stats and connection data. ConnectionAccountId is
	/// set only when accountId parses as a long, and otherwise the request goes without it.
	/// Loading-dialog hooks are attached only on a fresh visit.
	/// </summary>
	private void FetchProfile() {
		
		ProfileRequest req = new ProfileRequest();
		req.AddFilter(ProfileFilters.PROFILE);
		req.AddFilter(ProfileFilters.PROFILE_CONTACT);
		req.AddFilter(ProfileFilters.APPS);
		req.AddFilter(ProfileFilters.APPS_STATS);
		req.AddFilter(ProfileFilters.CONNECTIONS);
		req.AddFilter(ProfileFilters.CONNECTIONS_FRIENDS_GROUP);
		req.AddFilter(ProfileFilters.CONNECTIONS_PRIVATE_GROUP);
		
		long connectionId = 0L;
		if(long.TryParse(accountId, out connectionId)){
			req.ConnectionAccountId = connectionId;
		}
		
		if(!loadProfileInBackground){
			req.OnRequestBegin += (obj) =>
			{
				DialogManager.Instance.ShowLoading(obj);
			};
			
			req.OnRequestEnd += (obj) =>
			{
				DialogManager.Instance.HideLoading(obj);
			};
		}
		
		req.OnRequestCompletion += FetchProfileSuccess;
		
		req.OnRequestError += (obj) =>
		{
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Title"], LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
		};
		
		req.OnRequestFailed += (obj) =>
		{
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoInternet"], ()=>{});
		};
		
		req.OnRequestInvalid += (obj) =>
		{
			DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.NoAccountOrDeviceID"], () =>{});
		};
		
		req.ExternalData = new APILoadingData(true, true, true, LocalizationManager.Instance["API.Load.User.GetProfile"]);
		
		ValtelorAPI.GetUserProfile(req);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Profile_Get);
		
	}
	
	//Grabbed profile successfully:
	private void FetchProfileSuccess(APIRequest request){
		
		resp = request.GetResponse<ProfileResponse>();
		if (resp != null) {
			if (resp.valid) {
				//update the cached version
				MenuManager.Instance.profiles.UpdateProfile(new UserProfile(int.Parse(accountId), resp.profileInfo, resp.appInfo, resp.friendInfo));
				
				thisProfile = MenuManager.Instance.profiles.getProfile(accountId);
				profileInfo = thisProfile.profileInfo;
				friendInfo = thisProfile.friendInfo;
				
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Profile_Get_Success);
				updateButtons();
				
				thisProfile.communityPack.Levels.Clear();
				performGetLevels(0, SortFields.LEVEL_UPDATED);
				
			}else {
				ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Profile_Get_Failed);
				DialogManager.Instance.ShowTimedDialog(2.0f, LocalizationManager.Instance["Dialog.Timed.ProfileIssue"], ()=>{});
				if (resp.message.Length > 0) {
					Debug.Log(resp.message.ToString());
				}
			}
		}
		
	}
	
	/// <summary>
	/// Performs the get levels.
	/// </summary>
	private void performGetLevels(int page, SortFields sortField){
		
		// Recorded before sending, so DisplayEnd's next load and DisplayBegin's previous load
		// count from the page just asked for.
		lastPage = page;
		
		int pSize = getResultIncrement;
		
		FindLevelRequest req = new FindLevelRequest();
		
		//The sorts
		req.SortField = sortField;
		req.IncludeGameData = true;
		
        // Page is sent as an item offset, page times page size: page 2 with size 20 asks from item
        // 40.
        req.Page = page * pSize;
        req.PageSize = pSize;
		
		//level owner is the user associated with this profile
        req.OwnerId = long.Parse(accountId);
        req.SortField = sortField;
        req.ResultsInDescendingOrder = true;
        req.ReturnScores = true;
	 	req.AddOwnershipFilters(Ownership.FRIENDS, Ownership.PUBLIC);
 		req.ReturnGameObjectCount = true;
		
        //don't scope them or else you have to request an indefinite amount of levels
 		req.AddPackIds(-2);
		
        req.AddResponseGroups(ResponseGroup.MISSION_DEFAULT_LEVELS_COMMUNITY, 
			ResponseGroup.PROFILE);
        req.OnRequestCompletion += getLevelsSuccess;
		req.OnRequestError += ServerDown;
		// Begin shows the loading title; end sets the loaded title and the zero-state text that
		// DisplayLevels shows for an empty list.
		req.OnRequestBegin += (obj) =>
		{
			levelsListTitle = LocalizationManager.Instance["Menu.UserProfile.LevelListTitle.Loading"];
		};
		req.OnRequestEnd += (obj) =>
		{
			levelsListTitle = LocalizationManager.Instance["Menu.UserProfile.LevelsListTitle.Loaded"];
			zeroStateText = LocalizationManager.Instance["Menu.UserProfile.ZeroState"];
		};
		req.OnRequestFailed += (obj) =>
		{
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.NoInternet.Title"], LocalizationManager.Instance["Dialog.Alert.NoInternet.Message"]);
		};
		req.OnRequestInvalid += (obj) =>
		{
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.InvalidData.Title"], LocalizationManager.Instance["Dialog.Alert.InvalidIndentifier.Message"]);
		};
		
		
		ValtelorAPI.FindLevels(req);
	}
	
	//Grabbed levels for User Profile successfully:
	private void getLevelsSuccess(APIRequest request){
		
		AppResponse response = request.GetResponse<AppResponse>();
		
		if(response != null && response.valid){
			
			AppDataHelper helper = new AppDataHelper();
			MissionResponse missionResponse = helper.ParseAppResponse(thisProfile, response);
			helper.Clear();
			
			showResultCount += showResultIncrement;
			
			thisProfile = MenuManager.Instance.profiles.getProfile(accountId);
			
		}else{
			DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Title"], LocalizationManager.Instance["Dialog.Alert.ServerNoConnection.Message"]);
		}
	}

    /// <summary>
    /// Error handler for level requests only; profile and action requests use their own alerts.
    /// </summary>
    private void ServerDown(APIRequest request){

		DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Title"], LocalizationManager.Instance["Dialog.Alert.ServerUnavailable.Message"]);
    }
	
	/// <summary>
	/// Shown when MenuManager reports offline, before any request is built.
	/// </summary>
	private void showOfflineAlert() {
		DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Sorry.Title"], LocalizationManager.Instance["Dialog.Alert.Sorry.Message"]);
	}
}
