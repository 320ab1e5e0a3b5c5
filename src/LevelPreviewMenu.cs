/*
 * Draws the level preview screen with immediate-mode GUI for the level in
 * MenuManager.Instance.levelToPreview, which most methods read directly. The component starts
 * disabled, and each enable sends an analytic. For any missing cover or profile image it starts a
 * request: begin and end handlers toggle a loading indicator, and completion or error handlers
 * store the texture (or a default) on the requested level. If that level is still previewed, they
 * save its id and counts. OnGUI lays out banner, data and background windows on each GUI event,
 * and ShowResults handles favoriting, comments, flagging, profile, share and play.
 */
using UnityEngine;
using Valtelor;

public class LevelPreviewMenu : MonoBehaviour {		
	public ARRect windowRect;
	public Vector2 backButtonPosition;
	public Vector2 shareButtonPosition;
	public ARRect bannerARRect;
	public ARRect navButtonARRect;
	
	public ARRect containerARRect;
	public ARRect containerTop;
	public ARRect containerBottom;
	public ARRect profileImageRect;
	public ARRect levelTitleRect;
	public ARRect levelAuthorRect;
	public ARRect playCountRect;
	public ARRect likesCountRect;
	public Vector2 likesPos;
	public Vector2 dislikesPos;
	
	public ARRect ScreenshotLabelRect;
	public ARRect ScreenshotImageRect;
	public ARRect DescriptionRect;
	public ARRect previewButtonRect;
	public Vector2 favoritePos;
	public Vector2 commentsPos;
	public Vector2 flagPos;
	public Vector2 playPos;
	public ARRect favoriteRect;
	public ARRect commentArrowRect;
	public ARRect flagImageRect;
	public ARRect playLevelButtonARRect;
	public Texture2D playButtonTexture;
	public ARRect profileIndicatorRect;
	public ARRect screenshotIndicatorRect;
	
	public ScrollViewer viewer;
	
	public Color likeTextColor = new Color(0f, .44f, 0f);
	public Color dislikeTextColor = Color.red; 
	
	public Texture2D favoriteTexture;
	public Texture2D unfavoriteTexture;
	public Texture2D arrowTexture;
	public Texture2D flagTexture;
	
	private GUIStyle levelTitleStyle;
	private GUIStyle levelSubtitleStyle;
	private GUIStyle levelButtonStyle;
	private GUIStyle subtitleStyle;
	public Texture2D dividerTexture;
	private GUISkin skin;
	private Vector2 scrollPosition = Vector2.zero;
	
	public Texture2D defaultProfileTexture;
	public Texture2D defaultDisplayImage;
	public Texture2D indicatorTexture;
	private bool showProfileIndicator = false;
	private bool showScreenshotIndicator = false;
	private float currentRotation = 0f;
	public float rotationSpeed = 1f;
	
	/// <summary>
	/// Set only by the back button; OnDisable then clears levelToPreview, so leaving through
	/// comments or a profile keeps the same level for the return.
	/// </summary>
	private bool discardLevel = false;
	
	void Awake () {
		// Stays off until enabled elsewhere, so OnEnable's image requests and the OnGUI drawing
		// only start then.
		this.enabled = false;
	}
	
	// Use this for initialization
	void Start () {
		// Hangs the layout rects under containerARRect before any drawing; the viewer's
		// onRenderList hook is what makes viewer.Render draw RenderDescription.
		profileImageRect.parent = containerARRect;
		levelTitleRect.parent = containerARRect;
		levelAuthorRect.parent = containerARRect;
		likesCountRect.parent = containerARRect;
		ScreenshotLabelRect.parent = containerARRect;
		ScreenshotImageRect.parent = containerARRect;
		previewButtonRect.parent = containerARRect;
		
		viewer.scrollARRect.parent = containerARRect;
		viewer.onRenderList += RenderDescription;
	}
	
	void OnEnable () {
		// Every enable counts as a preview; images already on the level are reused, so a level
		// seen before makes no new requests.
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Level_Previewed, MenuManager.Instance.levelToPreview.gameLevelId);
		if (MenuManager.Instance.levelToPreview.displayImage == null)
		{
			GetLevelDetails();
		}
		
		if (MenuManager.Instance.levelToPreview.owner != null
			&& MenuManager.Instance.levelToPreview.owner.displayImage == null)
		{
			GetProfileDetails();
		}
		// Restarts the spinner angle for the new preview.
		currentRotation = 0f;
		subtitleStyle = new GUIStyle(MenuManager.Instance.menuSkin.FindStyle("Subtitle"));
		subtitleStyle.alignment = TextAnchor.MiddleLeft;
	}
	
	void OnDisable () {
		if (discardLevel) {
			MenuManager.Instance.levelToPreview = null;
			discardLevel = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		viewer.Update();
	}
	
	void OnGUI () {		
		// The skin is taken once; later windows call skin.FindStyle, so they depend on MenuManager
		// having a menuSkin by the first OnGUI call.
		if(skin == null) {
			skin = MenuManager.Instance.menuSkin;
		}
		if (skin != null) {
			GUI.skin = skin;
		}
		GUI.depth = 0;
		
		Rect bannerARRect = this.bannerARRect.GetRectAR();
		GUI.Window(0, bannerARRect, BannerWindow, LocalizationManager.Instance["Menu.LevelPreview.Banner.Title"], skin.FindStyle("BannerWindow"));

		Rect containerRect = containerARRect.GetRectAR();
		GUI.Window(1, containerRect, LevelDataWindow, string.Empty, skin.FindStyle("ContainerWindow"));
		
		// Window 1000 fills windowRect, and BackgroundWindow pushes itself behind the other
		// windows each time it is drawn, so it acts as the backdrop.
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
		
		GUIStyle navButtonStyle = skin.FindStyle("NavButton");
		if (GUI.Button(navButtonARRect.GetRectAR(backButtonPosition), LocalizationManager.Instance["Menu.Navigation.Back"], navButtonStyle)) {
			ValtelorAPI.SendAnalytic("Level_Preview_Back_Pressed");
			DialogManager.Instance.HideDialog("LoadingDialog");
			// Marks the level for clearing in OnDisable, and hides any loading dialog before going
			// back.
			discardLevel = true;
			MenuManager.Instance.onBack();
		}
		
		if (GUI.Button(navButtonARRect.GetRectAR(shareButtonPosition), LocalizationManager.Instance["Menu.LevelPreview.Button.Share"], navButtonStyle)) {
			ValtelorAPI.SendAnalytic("Level_Preview_Share_Pressed");
			// Sharing needs a connection; offline it shows the sorry alert and does nothing else.
			if (!MenuManager.Instance.Online) {
				showOfflineAlert();
			} else {
				ValtelorAPI.SendAnalytic("Level_Preview_Share_Pressed");
				ToggleSearchBar();
				onFacebookShare();
			}
		}
	}

	public void onFacebookShare()
	{
		DefaultGameLevel level=MenuManager.Instance.levelToPreview;
		// A level without an owner is shared with an empty author name.
		FacebookContainer.Instance.performShareLevelToWall(MenuManager.Instance.levelToPreview.gameLevelId, MenuManager.Instance.levelToPreview.image, level.levelName, level.owner != null ? level.owner.display : string.Empty, level.levelDescription);
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Level_Shared_FB, MenuManager.Instance.levelToPreview.gameLevelId);
	}

	private void completionHandler(string error, object result) {				
		// Runs the share only when error is null; any error string is logged.
		if (error != null) {
			Debug.LogError (error);
		} else {
			onFacebookShare ();
		}
	}
	
	void LevelDataWindow(int id)
	{
		GUI.depth--;

		ShowResults();
	}
	
	/// <summary>
	/// Runs inside window 1 on every GUI event, so GUI.Button returns true only on the event that
	/// completes a click, and each branch runs once per click.
	/// </summary>
	private void ShowResults() {
		DefaultGameLevel level = MenuManager.Instance.levelToPreview;
		if(level == null)
		{
			level = new DefaultGameLevel();
			level.owner.display = "Valtelor 5";
			level.DislikesCount = 32767;
			level.LevelDescription = "A big pile of love...";
			level.LevelDifficulty = "meh";
			level.GameLevelId = -1;
			level.LevelName = "Elephant Thoughts in 20/20 hindsight Elephant Thoughts in 20/20 hindsight";
			level.LikesCount = 99999999L;
		}
		
		GUIStyle titleStyle = skin.FindStyle("Title");
		GUIStyle subtitleStyle = skin.FindStyle("Subtitle");
		GUIStyle navButtonStyle = skin.FindStyle("NavButton");
		GUIStyle playButtonStyle = skin.FindStyle("PlayButton");
		GUIStyle favoriteImageStyle = skin.FindStyle("RightAlignedText");
		
		Rect profileImageRect = this.profileImageRect.GetRectAR();
		
		if (showProfileIndicator) {
		} else {
			if (level.owner != null) {
				GUI.DrawTexture(profileImageRect, level.owner.displayImage, ScaleMode.ScaleToFit);
			}
			
			if(GUI.Button(profileImageRect, string.Empty, GUIStyle.none)) {
				ViewUserProfile();
			}
		}
			
		// Each line is drawn twice: first a styled button only when there is an owner, then an
		// invisible button on the same rect. This keeps the area clickable without an owner, and
		// ViewUserProfile does nothing online when the owner is missing.
		if (level.owner != null && GUI.Button(levelTitleRect.GetRectAR(), LocalizationManager.Instance["App.LevelName.Formatted", level.levelName, level.owner.display],  titleStyle)) {
			ViewUserProfile();
		}
		if(GUI.Button(levelTitleRect.GetRectAR(), string.Empty, GUIStyle.none)){
			ViewUserProfile();
		}
		
		if (level.owner != null && GUI.Button(levelAuthorRect.GetRectAR(), LocalizationManager.Instance["App.User.OwnedBy.Formatted", level.levelName, level.owner.display],  subtitleStyle)) {
			ViewUserProfile();
		}
		if(GUI.Button(levelAuthorRect.GetRectAR(), string.Empty, GUIStyle.none)){
			ViewUserProfile();
		}
		
		// favoriteImageStyle comes from the shared skin, so its colour is saved and put back after
		// the two labels to keep other users of the style unchanged.
		Color resetValue = favoriteImageStyle.normal.textColor;
		
		// Singular only for exactly one: likesCount 1 picks App.Like, while 0 or 2 pick App.Likes.
		string likeLabel = level.likesCount == 1 ? LocalizationManager.Instance["App.Like"] : LocalizationManager.Instance["App.Likes"];
		string dislikeLabel = level.dislikesCount == 1 ? LocalizationManager.Instance["App.Dislike"] : LocalizationManager.Instance["App.Dislikes"];
		favoriteImageStyle.normal.textColor = likeTextColor;
		GUI.Label(likesCountRect.GetRectAR(likesPos), LocalizationManager.Instance["App.Likes.Display.Formatted", level.LikesCount, likeLabel], favoriteImageStyle);
		favoriteImageStyle.normal.textColor = dislikeTextColor;
		GUI.Label(likesCountRect.GetRectAR(dislikesPos), LocalizationManager.Instance["App.Dislikes.Display.Formatted", level.DislikesCount, dislikeLabel], favoriteImageStyle);
		favoriteImageStyle.normal.textColor = resetValue;
		
		containerBottom.parent = containerARRect;
		// containerBottom's rect is handed to the label rect on each call, before the label rect
		// is measured.
		ScreenshotLabelRect.parentRect = containerBottom.GetRectAR();
		Rect screenshotLabelRectAR = ScreenshotLabelRect.GetRectAR();
		GUI.Label(screenshotLabelRectAR, LocalizationManager.Instance["Menu.LevelPreview.Screenshot"],  titleStyle);
		
		Rect screenshotImageRect = ScreenshotImageRect.GetRectAR();
		if (showScreenshotIndicator) {
			Rect screenshotIndicatorARRect = screenshotIndicatorRect.GetRectAR();
			// Rotates the GUI matrix about the indicator's centre; currentRotation grows by
			// rotationSpeed each time this code runs, not once per frame, so the spin rate follows
			// the number of GUI events.
			GUIUtility.RotateAroundPivot(currentRotation, new Vector2(screenshotIndicatorARRect.x+screenshotIndicatorARRect.width/2, screenshotIndicatorARRect.y+screenshotIndicatorARRect.height/2));
			GUI.DrawTexture(screenshotIndicatorARRect, indicatorTexture);
			currentRotation += rotationSpeed;
			// Resetting to identity keeps the rotation off every control drawn after it.
			GUI.matrix = Matrix4x4.identity;
		} else if (level.displayImage != null) {
			GUI.DrawTexture(screenshotImageRect, level.displayImage);
		}
		
		// The empty-description text is written into the level itself before viewer.Render, whose
		// RenderDescription callback reads LevelDescription.
		if (string.IsNullOrEmpty(level.LevelDescription)) {
			level.LevelDescription = LocalizationManager.Instance["Menu.LevelPreview.Description.Empty"];
		}
		viewer.Render();
		
		if (level.hasLiked) {
			if (GUI.Button(previewButtonRect.GetRectAR(favoritePos), LocalizationManager.Instance["Menu.LevelPreview.Button.Unfavorite"], navButtonStyle)) {
				ValtelorAPI.SendAnalytic("Level_Preview_Unfavorite_Pressed");
				if (!MenuManager.Instance.Online) {
					showOfflineAlert();
				} else {
					// hasLiked flips as soon as the request is sent, not on its response, so the
					// next GUI pass already shows the opposite button.
					DeleteLikePostRequest dLpr = new DeleteLikePostRequest(FlagObjectType.GAME_LEVEL, level.GameLevelId);
					APIHandler.Instance.MakeAPIRequest(dLpr);
					level.hasLiked = false;
				}
			}
			GUI.DrawTexture(favoriteRect.GetRectAR(), favoriteTexture);
		} else {
			if (GUI.Button(previewButtonRect.GetRectAR(favoritePos), LocalizationManager.Instance["Menu.LevelPreview.Button.Favorite"], navButtonStyle)) {
				ValtelorAPI.SendAnalytic("Level_Preview_Favorite_Pressed");
				if (!MenuManager.Instance.Online) {
					showOfflineAlert();
				} else {
					LikePostRequest lPr = new LikePostRequest(FlagObjectType.GAME_LEVEL, level.GameLevelId);
					lPr.Like = true;
					APIHandler.Instance.MakeAPIRequest(lPr);
					level.hasLiked = true; 
				}
			}
			GUI.DrawTexture(favoriteRect.GetRectAR(), unfavoriteTexture);
		}
		
		// The comment count comes from levelToPreview.comments directly; 1 uses App.Comment, and
		// any other count uses App.Comments.
		int commentCount = MenuManager.Instance.levelToPreview.comments.Length;
		string commentLabel = commentCount == 1 ? LocalizationManager.Instance["App.Comment"] : LocalizationManager.Instance["App.Comments"];
		if(GUI.Button(previewButtonRect.GetRectAR(commentsPos), LocalizationManager.Instance["App.Comments.Display.Formatted", commentCount, commentLabel], navButtonStyle)) {
			ValtelorAPI.SendAnalytic("Level_Preview_Comment_Pressed");
			if (!MenuManager.Instance.Online) {
				showOfflineAlert();
			} else {
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CommentsMenu);
			}
		}
		GUI.DrawTexture(commentArrowRect.GetRectAR(), arrowTexture);
		
		if (level.hasFlagged) {
			if (GUI.Button(previewButtonRect.GetRectAR(flagPos), LocalizationManager.Instance["Menu.LevelPreview.Button.Unflag"], navButtonStyle)) {
				ValtelorAPI.SendAnalytic("Level_Preview_Unflag_Pressed");
				if (!MenuManager.Instance.Online) {
					showOfflineAlert();
				} else {
					DeleteFlagRequest dfr = new DeleteFlagRequest(FlagObjectType.GAME_LEVEL, level.GameLevelId);
					APIHandler.Instance.MakeAPIRequest(dfr);
					level.hasFlagged = false;
					ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Delete_Level_Flag, level.GameLevelId);
				}
			}
		} else {
			if (GUI.Button(previewButtonRect.GetRectAR(flagPos), LocalizationManager.Instance["Menu.LevelPreview.Button.Flag"], navButtonStyle)) {
				ValtelorAPI.SendAnalytic("Level_Preview_Flag_Pressed");
				if (!MenuManager.Instance.Online) {
					showOfflineAlert();
				} else {
					DialogManager.Instance.ShowFlagDialog(FlagObjectType.GAME_LEVEL, level.GameLevelId);
					// hasFlagged is set once the flag dialog is shown, without waiting for what
					// the dialog does.
					level.hasFlagged = true;
				}
			}
		}
		GUI.DrawTexture(flagImageRect.GetRectAR(), flagTexture);
		
		if (GUI.Button(previewButtonRect.GetRectAR(playPos), LocalizationManager.Instance["Menu.LevelPreview.Button.Play"], playButtonStyle)) {
			ValtelorAPI.SendAnalytic("Level_Preview_Play_Pressed");
			// startup level
			PlayLevel();
		}
	}
	
	void RenderDescription() {
		DefaultGameLevel level = MenuManager.Instance.levelToPreview;
		GUIStyle style = skin.FindStyle("Subtitle");
		GUILayout.Label(level.LevelDescription, style);
	}
	
	private void GetLevelDetails()
	{
		// A request is made only when the level has no display image, has an image object and a
		// non-empty coverURL; otherwise the default texture is set and the details are saved at
		// once.
		if ((MenuManager.Instance.levelToPreview.displayImage == null) && (MenuManager.Instance.levelToPreview.image != null) && (!string.IsNullOrEmpty(MenuManager.Instance.levelToPreview.image.coverURL)))
		{
			APIRequest request = new APIRequest();
			request.URL = MenuManager.Instance.levelToPreview.image.coverURL;
			request.expectsImage = true;
			// The request carries the level it was made for in InternalData, and the handlers
			// write the image to that level.
			request.InternalData = MenuManager.Instance.levelToPreview;
			request.OnRequestBegin += ShowScreenShotLoading;
			request.OnRequestCompletion += GetLevelImage;
			request.OnRequestError += ImageFail;
			request.OnRequestEnd += HideScreenShotLoading;
			request.IsPost = false;
			APIHandler.Instance.MakeAPIRequest(request);
		}
		else
		{
			MenuManager.Instance.levelToPreview.displayImage = defaultDisplayImage;
			ShowLevelDetails();
		}
	}
	
	private void GetProfileDetails()
	{
		// Called only when the level has an owner; an empty profileImage URL falls back to
		// defaultProfileTexture with no request.
		if (!string.IsNullOrEmpty(MenuManager.Instance.levelToPreview.owner.profileImage))
		{
			APIRequest request = new APIRequest();
			request.URL = MenuManager.Instance.levelToPreview.owner.profileImage;
			request.InternalData = MenuManager.Instance.levelToPreview;
			request.IsPost = false;
			request.expectsImage = true;
			request.OnRequestBegin += ShowProfileLoading;
			request.OnRequestCompletion += GetProfileImage;
			request.OnRequestError += ProfileImageFail;
			request.OnRequestEnd += HideProfileLoading;
			request.IsPost = false;
			APIHandler.Instance.MakeAPIRequest(request);
		} else {
			MenuManager.Instance.levelToPreview.owner.displayImage = defaultProfileTexture;
			ShowLevelDetails();
		}
	}
	
	private void GetLevelImage(APIRequest request)
	{
		DefaultGameLevel level = (DefaultGameLevel)request.InternalData;
		// A completed response with no texture gets the same default as a failed one.
		if (request.ResponseTexture != null) {
			level.displayImage = request.ResponseTexture;
		} else {
			level.displayImage = defaultDisplayImage;
		}
		// Reference check: if levelToPreview changed while the request ran, the image still lands
		// on the old level but PlayerPrefs is not touched.
		if (level == MenuManager.Instance.levelToPreview) {
			ShowLevelDetails();
		}
	}
	
	private void ImageFail(APIRequest request)
	{
		DefaultGameLevel level = (DefaultGameLevel)request.InternalData;
		level.displayImage = defaultDisplayImage;
		if (level == MenuManager.Instance.levelToPreview) {
			ShowLevelDetails();
		}
	}
	
	private void GetProfileImage(APIRequest request)
	{
		DefaultGameLevel level = (DefaultGameLevel)request.InternalData;
		if (request.ResponseTexture != null) {
			level.owner.displayImage = request.ResponseTexture;
		} else {
			level.owner.displayImage = defaultProfileTexture;
		}
		if (level == MenuManager.Instance.levelToPreview) {
			ShowLevelDetails();
		}
	}
	
	private void ProfileImageFail(APIRequest request)
	{
		DefaultGameLevel level = (DefaultGameLevel)request.InternalData;
		level.owner.displayImage = defaultProfileTexture;
		if (level == MenuManager.Instance.levelToPreview) {
			ShowLevelDetails();
		}
	}
	
	private void ShowLevelDetails()
	{
		// Stores the previewed level's id and counts under fixed PlayerPrefs keys; the long counts
		// are cast to int, which in C#'s default unchecked context keeps only the low 32 bits of
		// values above int.MaxValue.
		PlayerPrefs.SetInt("CurrentLevelId", MenuManager.Instance.levelToPreview.gameLevelId);
		PlayerPrefs.SetInt("CurrentLikesCount", (int)MenuManager.Instance.levelToPreview.likesCount);
		PlayerPrefs.SetInt("CurrentDislikesCount", (int)MenuManager.Instance.levelToPreview.dislikesCount);
	}
	
	private void ViewUserProfile()
	{
		ValtelorAPI.SendAnalytic("Level_Preview_Profile_Pressed");
		if (!MenuManager.Instance.Online) {
			showOfflineAlert();
		} else {
			DefaultGameLevel level = MenuManager.Instance.levelToPreview;
			if (level.owner == null) {
				return;
			}
			// userProfileId is set before navigating; matching the login account's id picks the
			// own-profile menu, and any other id picks the user profile menu.
			MenuManager.Instance.userProfileId = level.owner.accountId.ToString();
			if (MenuManager.Instance.userProfileId.Equals(MenuManager.Instance.LoginAccountId.ToString())) {
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ProfileMenu);
			} else {
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.UserProfileMenu);
			}
		}
	}
	
	private void PlayLevel()
	{
		long levelId = MenuManager.Instance.levelToPreview.gameLevelId;
		// PlayerPrefs.SetInt takes an int, so the id is cast down; the author key is written only
		// when there is an owner.
		PlayerPrefs.SetInt("ValtelorLevelId", (int) levelId);
		PlayerPrefs.SetString("ValtelorLevelName", MenuManager.Instance.levelToPreview.LevelName);
		if (MenuManager.Instance.levelToPreview.owner != null) {
			PlayerPrefs.SetString("ValtelorLevelAuthor", MenuManager.Instance.levelToPreview.owner.display);
		}
		PlayerPrefs.SetString("ValtelorLevelDescription", MenuManager.Instance.levelToPreview.LevelDescription);
		
		MenuManager.Instance.LevelId = (int) levelId;
		// editorMode and Editable are turned off and DeleteSearchCache on, all before
		// ShowLoadLevel is called.
		MenuManager.Instance["editorMode"] = false;
		MenuManager.Instance["Editable"] = false;

		MenuManager.Instance["DeleteSearchCache"] = true;
		DialogManager.Instance.ShowLoadLevel(MenuManager.Instance.levelToPreview.LevelName);
	}
	
	private void loadUserLevel(bool edit)
	{
		// Disables this menu, turns on editor mode and loads MenuManager.ActiveLevel, reading the
		// analytic id from the LevelID variable rather than from levelToPreview.
		this.enabled = false;
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Level_Previewed, MenuManager.Instance.GetVariable<int>("LevelID"));
		MenuManager.Instance["editorMode"] = true;
		DialogManager.Instance.ShowLoadLevel(MenuManager.Instance.ActiveLevel.levelName,delegate() {});
	}
	
	private void ToggleSearchBar()
	{
	}
	
	private void ShowScreenShotLoading(APIRequest request)
	{
		// Begin and end handlers pair up: the flag is true only while the request runs, and it
		// switches the screenshot area to the spinner.
		showScreenshotIndicator = true;
	}
	
	private void HideScreenShotLoading(APIRequest request)
	{
		showScreenshotIndicator = false;
	}
	
	private void ShowProfileLoading(APIRequest request)
	{
		// While true, ShowResults skips the profile picture and its button.
		showProfileIndicator = true;
	}
	
	private void HideProfileLoading(APIRequest request)
	{
		showProfileIndicator = false;
	}
	
	private void showOfflineAlert() {
		// Shown by each button handler here that checks Online.
		DialogManager.Instance.ShowAlert(LocalizationManager.Instance["Dialog.Alert.Sorry.Title"], LocalizationManager.Instance["Dialog.Alert.Sorry.Message"]);
	}
}
