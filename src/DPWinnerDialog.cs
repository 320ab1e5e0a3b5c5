/*
 * Shows the level-complete dialog using Unity's immediate-mode GUI. It reports the run's score and
 * tickets from PlayerPrefs, marks the active level (and possibly its pack) completed, unlocks the
 * next level, and offers buttons for next level, play again, main menu, rating, sharing,
 * favoriting, rewards and instant replay. showDialog subscribes caller callbacks taken from a
 * dictionary and then calls setActive(true), which runs Init to prepare rects, styles, the ticket
 * maximum and the next pack. Draw opens a window that DrawWindow fills. Most buttons fire their
 * callback once, clear it and close the dialog, and closing resets the title text and every
 * callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Valtelor;

public class DPWinnerDialog : MonoBehaviour, IDialogRenderer {
	/// <summary>
	/// Root rect of the layout: InitRects parents the dialog, button and button-label rects to it,
	/// so their positions are relative to it.
	/// </summary>
	public ARRect overlayRect;
	public ARRect dialogRect;
	public ARRect titleDisplayRect;
	
	public ARRect scoreLabelRect;
	public ARRect scoreValueRect;
	public ARRect scoreBestRect;
	public ARRect scoreBestValueRect;
	
	public ARRect ticketLabelRect;
	public ARRect ticketValueRect;
	public ARRect ticketBestRect;
	public ARRect ticketBestValueRect;
	
	public ARRect buttonRect;
	public ARRect buttonLabelRect;
	public Vector2 middleButtonPos;
	public Vector2 rightButtonPos;
	
	public Vector2 playAgainButtonPos;
	public Vector2 mainMenuButtonPos;
	public Vector2 commentRateButtonPos;
	public Vector2 fB_ButtonPos;
	public Vector2 instantReplayButtonPos;
	public Vector2 favoriteButtonPos;
	public Vector2 leftButtonPos;
	/// <summary>
	/// When true, DisplayFBShare draws a "share" caption under its button.
	/// </summary>
	public bool showButtonLabels = false;
	public Vector2 nextButtonLabelPos;
	public Vector2 playAgainButtonLabelPos;
	public Vector2 mainMenuButtonLabelPos;
	public Vector2 commentRateButtonLabelPos;
	public Vector2 fB_ButtonLabelPos;
	public Vector2 instantReplayButtonLabelPos;
	public Vector2 favoriteButtonLabelPos;
	public Vector2 rewardsButtonLabelPos;
	
	public Texture2D nextButtonTexture;
	public Texture2D rewardsButtonTexture;
	
	/// <summary>
	/// Init overwrites both scene names from the app settings each time the dialog opens, so values
	/// set in the inspector are replaced.
	/// </summary>
	public string mainMenuScene = string.Empty;
	public string gamePlayScene = string.Empty;
	
	int packId;
	int levelId;
	
	/// <summary>
	/// Shown as titleDisplay followed by additionalDisplay; Init picks the suffix, and closing the
	/// dialog restores both defaults.
	/// </summary>
	string titleDisplay = "good job!";
	string additionalDisplay = string.Empty;
	
	GUIStyle overlayStyle;
	GUIStyle dialogStyle;
	GUIStyle dialogFavoritedStyle;
	GUIStyle dialogTitleStyle;
	GUIStyle buttonStyle;
	
	GUIStyle textLargeStyle;
	GUIStyle textMediumStyle;
	GUIStyle textSmallStyle;
	
	GUIStyle textButtonLabelStyle;
	
	public event Action onNextLevelPressed;
	
	public event Action onPlayAgainPressed;
	
	public event Action onMainMenuPressed;
	
	public event Action onCommentRatePressed;
	
	public event Action onInstantReplayPressed;
	
	public bool ShowInstantReplay {
		get;
		set;
	}
	
	/// <summary>
	/// Static, so the value is shared by every instance; Init sets it to true and closing the
	/// dialog sets it back to false.
	/// </summary>
	public static bool ForceShowNextLevel {
		get;
		set;
	}
	
	public string OverallScore {
		get;
		set;
	}
	
	public long TicketsEarned {
		get;
		set;
	}
	
	public long PointsEarned {
		get;
		set;
	}
	
	public string CurrentRank {
		get;
		set;
	}
	
	//Score
	public long maxTickets = 0;
	/// <summary>
	/// Copied from the app settings in Init; decides whether maxTickets counts per game object or
	/// per level.
	/// </summary>
	ScoringType scoringType;

	/// <summary>
	/// First later pack that can be moved to, as found by Init; null when none qualifies.
	/// </summary>
	DefaultGamePack nextPack;
	
	/// <summary>
	/// Picks the favorited background style in DrawWindow; reset to false on every open and close.
	/// </summary>
	bool Favorited {
		get;
		set;
	}
	
	#region IDialogRenderer implementation
	
	bool dialogActive = false;
	int depth;
	
	/// <summary>
	/// Passed to GUI.Window as the window id, so the same window is tracked from one GUI pass to
	/// the next.
	/// </summary>
	public int getDialogId() {
		return 212;
	}
	
	public bool isActive() {
		return dialogActive;
	}
	
	/// <summary>
	/// Opening sets the rank to "unknown" before Init reads the real one; closing clears all five
	/// events so callbacks from one showing never fire in the next. Both branches clear freezeGame.
	/// </summary>
	public void setActive(bool active) {
		dialogActive = active;
		if(dialogActive)
		{
			DialogManager.Instance.freezeGame = false;
			CurrentRank = "unknown";
			Init();
		}
		else
		{
			DialogManager.Instance.freezeGame = false;
			ShowInstantReplay = false;
			titleDisplay = "good job!";
			additionalDisplay = string.Empty;
			ForceShowNextLevel = false;
			onPlayAgainPressed = null;
			onNextLevelPressed = null;
			onMainMenuPressed = null;
			onInstantReplayPressed = null;
			onCommentRatePressed = null;
		}
		
		Favorited = false;
	}
	
	public int getDepth() {
		return depth;
	}
	
	public void setDepth(int depth) {
		this.depth = depth;
	}
	
	#endregion
	
	#region MonoBehavior
	
	void OnEnable () {
	}
	
	/// <summary>
	/// Runs on every open. It returns early when there is no active level, in which case maxTickets
	/// and nextPack keep the values from the previous showing and no completion analytic is sent.
	/// </summary>
	void Init() {
		
		mainMenuScene = MenuManager.Instance.AppSettings.MainMenuScene;
		gamePlayScene = MenuManager.Instance.AppSettings.GameScene;
		ForceShowNextLevel = true;
		InitRects();
		InitStyles();
		
		// PlayerPrefs.GetInt returns 0 when the key was never written, so a missing score shows as
		// 0.
		PointsEarned = PlayerPrefs.GetInt("CurrentScore");
		TicketsEarned = PlayerPrefs.GetInt("TicketsEarned", 0);
		
		OverallScore = MenuManager.Instance.profiles.currentProfile.appInfo.points.ToString("0");
		CurrentRank = MenuManager.Instance.profiles.currentProfile.appInfo.rank;
		
		if(MenuManager.Instance.ActiveLevel == null)
			return;
		
		// analytic tag level completed.
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Level_Completed, MenuManager.Instance.LevelId);
		
		// Set before the pack's completed count is taken below.
		MenuManager.Instance.ActiveLevel.Completed = true;
		if(MenuManager.Instance.ActivePack != null)
		{
			// Number of pack levels not yet completed; zero or less means the whole pack is done.
			// For example, 5 levels with 3 completed gives 2.
			int diff = MenuManager.Instance.ActivePack.Levels.Count - MenuManager.Instance.ActivePack.getLevelCompletedCount();
			if(diff <= 0)
			{
				MenuManager.Instance.ActivePack.completed = true;
				// Only packs whose sequence type is not ALL_AVAILABLE get the pack-completed
				// message.
				if(MenuManager.Instance.ActivePack.sequenceType != SequenceType.ALL_AVAILABLE) {
					additionalDisplay = " you've completed this pack!";
				}
				else {
					additionalDisplay = " go play another level!";
				}
			}
			else
			{
				// Position of the level after the active one. IndexOf returns -1 when the active
				// level is not in the pack, giving 0, so the first level is the one unlocked. For
				// a 5-level pack at index 2, Levels[3] is unlocked.
				int indexOfLevel = MenuManager.Instance.ActivePack.Levels.IndexOf(MenuManager.Instance.ActiveLevel) + 1;
				if(indexOfLevel >= MenuManager.Instance.ActivePack.Levels.Count) {
					additionalDisplay = " go play another level!";
				}
				else {
					DefaultGameLevel nextLevel = MenuManager.Instance.ActivePack.Levels[indexOfLevel];
							
					nextLevel.locked = false;
					additionalDisplay = " play the next level!";
				}
			}
		}
		
		scoringType = MenuManager.Instance.AppSettings.scoringType;
		maxTickets = 0;
		// Per-object scoring: every object counts when the level allocates tickets, otherwise only
		// objects that allocate their own. For example, 3 such objects at a setting of 10 give 30.
		// Per-level scoring uses the setting only when the level allocates tickets, else 0.
		if(scoringType == ScoringType.GAME_OBJECT) {
			int totalGameObjects = 0;
			if(MenuManager.Instance.ActiveLevel.allocateTickets) {
				totalGameObjects = MenuManager.Instance.ActiveLevel.GameObjects.Count;
			}
			else {
				foreach(DefaultGameLevelObject dglo in MenuManager.Instance.ActiveLevel.GameObjects) {
					if(dglo.allocateTickets) {
						totalGameObjects++;
					}
				}
			}
			maxTickets = totalGameObjects * MenuManager.Instance.AppSettings.maxTickets;
		}
		else {
			if(MenuManager.Instance.ActiveLevel.allocateTickets) {
				maxTickets = MenuManager.Instance.AppSettings.maxTickets;
			}
		}

		nextPack = null;
		if(MenuManager.Instance.ActiveGame != null 
		   && MenuManager.Instance.ActiveGame.packs != null && MenuManager.Instance.ActiveGame.packs.Count > 0
		   && MenuManager.Instance.ActivePack != null) {
			// The search starts after the current pack. If the current pack is not in the list,
			// IndexOf gives -1 and the search starts at the first pack.
			int curPackNum = MenuManager.Instance.ActiveGame.packs.IndexOf(MenuManager.Instance.ActivePack) + 1;
			int totalPacks = MenuManager.Instance.ActiveGame.packs.Count;
			bool isTheme = MenuManager.Instance.ActivePack.PackType == PackType.THEME;
			for(int i = curPackNum; i < totalPacks; i++) {
				DefaultGamePack testPack = MenuManager.Instance.ActiveGame.packs[i];
				// Packs with a non-positive id are skipped.
				if(testPack.packId <= 0) {
					continue;
				}
				bool testIsTheme = (testPack.PackType == PackType.THEME);
				// A theme pack only leads to another theme pack, and a non-theme pack only to a
				// non-theme one.
				if(isTheme != testIsTheme) {
					continue;
				}
				
				// The first downloaded, BUILTIN or ALL pack that passes the filters wins.
				if(testPack.downloaded == true || testPack.PackType == PackType.BUILTIN || testPack.PackType == PackType.ALL) {
					nextPack = testPack;
					break;
				}
			}
		}
	}
	
	void InitRects() {
		dialogRect.parent = overlayRect;
		titleDisplayRect.parent = dialogRect;
	
		scoreLabelRect.parent = dialogRect;
		scoreValueRect.parent = dialogRect;
		scoreBestRect.parent = dialogRect;
		scoreBestValueRect.parent = dialogRect;
		
		ticketLabelRect.parent = dialogRect;
		ticketValueRect.parent = dialogRect;
		ticketBestRect.parent = dialogRect;
		ticketBestValueRect.parent = dialogRect;
		
		buttonRect.parent = overlayRect;
		buttonLabelRect.parent = overlayRect;
	}
	
	/// <summary>
	/// Each style is copied from the shared dialog skin, so setting the text colour to white leaves
	/// the skin's own styles unchanged.
	/// </summary>
	void InitStyles() {		
		overlayStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("Overlay"));		
		dialogStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("WinnerDialog"));
		dialogFavoritedStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("WinnerDialogFavorited"));
		dialogTitleStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("PrimaryTextMedium"));
			dialogTitleStyle.normal.textColor = Color.white;
		buttonStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("WinnerDialogButton"));
		
		textLargeStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("PrimaryTextLarge"));
			textLargeStyle.normal.textColor = Color.white;
		textMediumStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("PrimaryTextMedium"));
			textMediumStyle.normal.textColor = Color.white;
		textSmallStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("SecondaryTextSmall"));
			textSmallStyle.normal.textColor = Color.white;
		
		textButtonLabelStyle = new GUIStyle(DialogManager.Instance.dialogSkin.FindStyle("SecondaryTextSmall"));
		textButtonLabelStyle.normal.textColor = Color.white;
	}
	
	/// <summary>
	/// Re-reads score, tickets, points and rank on every call, so values written after the dialog
	/// opened are still shown.
	/// </summary>
	public void Draw() {
		
		PointsEarned = PlayerPrefs.GetInt("CurrentScore");
		TicketsEarned = PlayerPrefs.GetInt("TicketsEarned", 0);
		
		OverallScore = MenuManager.Instance.profiles.currentProfile.appInfo.points.ToString("0");
		CurrentRank = MenuManager.Instance.profiles.currentProfile.appInfo.rank;
		
		GUI.depth = getDepth();
		GUI.Window(
			getDialogId(),
			overlayRect.GetRectAR(),
			DrawWindow,
			string.Empty, 
			overlayStyle);
	}
	
	void DrawWindow(int id) {
		// Labels inside the group use dialog-relative coordinates; the buttons drawn after
		// EndGroup are placed relative to the window instead.
		GUI.BeginGroup(dialogRect.GetRectAR(), string.Empty, Favorited ? dialogFavoritedStyle : dialogStyle);
			GUI.Label(titleDisplayRect.GetRectAR(), string.Format("{0}{1}", titleDisplay, additionalDisplay), dialogTitleStyle);
			DisplayStats();
		GUI.EndGroup();
		
		DisplayInstantReplay();
		DisplayFBShare();
		DisplayNextLevel();
		DisplayPlayAgain();
		DisplayMainMenu();
		DisplayCommentRate();
		
		DisplayFavorite();
		DisplayRewards();
	}
	
	void DisplayInstantReplay() {
		if(ShowInstantReplay == true) {
			// GUI.Button returns true only in the GUI pass that handles the click, so the handler
			// runs once per click.
			if(GUI.Button( buttonRect.GetRectAR(instantReplayButtonPos), string.Empty, buttonStyle)) {
				if(onInstantReplayPressed != null) {
					onInstantReplayPressed();
				}
				// Cleared right after firing so a later click cannot call the caller's callback
				// again.
				onInstantReplayPressed = null;
				
				
				setActive(false);
			}
		}
	}
	
	void DisplayFBShare() {
		if(GUI.Button( buttonRect.GetRectAR(fB_ButtonPos), string.Empty, buttonStyle)) {
			FBShare();
		}
		if(showButtonLabels)
			GUI.Label(buttonLabelRect.GetRectAR(fB_ButtonLabelPos), "share", textButtonLabelStyle);
	}
	
	void FBShare()
	{
		DefaultGameLevel level = MenuManager.Instance.ActiveLevel;
		if(level == null)
			return;
		
		string thumbnailUrl = level.image.thumbnailURL;
		int levelId = level.GameLevelId;
		string levelDescription = level.LevelName;
		string author = level.Author;
		// A non-empty authorOverride replaces the level's author in the share.
		if(!string.IsNullOrEmpty(level.authorOverride)){
				author = level.authorOverride;
		}
		string levelTitle = level.LevelDescription;
		
		FacebookContainer.Instance.performShareLevelToWall(levelId, thumbnailUrl, levelDescription, author, levelTitle);
		
	}
	
	void DisplayStats() {
		string str = string.Empty;

		str = "score:";	
		GUI.Label(scoreLabelRect.GetRectAR(), str, textMediumStyle);
		str = PointsEarned.ToString();
		GUI.Label(scoreValueRect.GetRectAR(), str, textLargeStyle);
		
		// Both "overall" values come from the first entry of the level's scores list, or 0 when
		// the list is missing or empty.
		long bestScore = 0;
		List<ScoreData> scores = new List<ScoreData>();
		if(MenuManager.Instance.ActiveLevel != null && MenuManager.Instance.ActiveLevel.scores != null)
			scores = MenuManager.Instance.ActiveLevel.scores;
		
		if(scores.Count > 0)
			bestScore = MenuManager.Instance.ActiveLevel.scores[0].points;
		
		str = "overall:";
		GUI.Label(scoreBestRect.GetRectAR(), str, textSmallStyle);
		str = string.Format("{0}", bestScore);
		GUI.Label(scoreBestValueRect.GetRectAR(), str, textSmallStyle);
		
		str = string.Format("{0}:", MenuManager.Instance.AppSettings.TicketCurrencyString.ToLower());
		GUI.Label(ticketLabelRect.GetRectAR(), str, textMediumStyle);
		str = TicketsEarned.ToString();
		GUI.Label(ticketValueRect.GetRectAR(), str, textLargeStyle);
		
		long bestTickets = 0;
		if(scores.Count > 0)
			bestTickets = MenuManager.Instance.ActiveLevel.scores[0].ticketsEarned;
		
		str = "overall:";
		GUI.Label(ticketBestRect.GetRectAR(), str, textSmallStyle);
		// Shown as the best tickets against maxTickets, for example "7 of 30".
		str = string.Format("{0} of {1}", bestTickets, maxTickets);
		GUI.Label(ticketBestValueRect.GetRectAR(), str, textSmallStyle);
	}
	
	/// <summary>
	/// Draws nothing without an active game and pack. With a positive PackId, a click moves to the
	/// next level in the pack, or else to nextPack. If neither applies, it returns and the dialog
	/// stays open. Otherwise the callback fires, the gameplay scene loads, the level messages are
	/// posted and the dialog closes. With PackId 0 or less, the button only loads the main menu.
	/// </summary>
	void DisplayNextLevel() {
		if(MenuManager.Instance.ActiveGame == null)
			return;
		
		if(MenuManager.Instance.ActivePack == null) 
			return;
		
		Vector2 theButton = middleButtonPos;
		
		if(MenuManager.Instance.PackId > 0) {
			DefaultMission mission = MenuManager.Instance.ActiveMission;
			if(mission != null && mission.rewards.Count > 0) {
				// A completed mission with rewards moves this button to the right position.
				if(mission.completed == true || mission.InviteStatus == MissionInviteStatus.COMPLETED) {
					theButton = rightButtonPos;
				}				
			}
			
			int indexOfLevel = MenuManager.Instance.ActivePack.Levels.IndexOf(MenuManager.Instance.ActiveLevel) + 1;
			int pckLvlCount = MenuManager.Instance.ActivePack.Levels.Count;
			
			if(GUI.Button( buttonRect.GetRectAR( theButton), nextButtonTexture, buttonStyle)) {
				
				// Example: in a 5-level pack at index 4, indexOfLevel is 5, which is not below 5,
				// so the nextPack branch is tried.
				if(indexOfLevel < pckLvlCount) {
					MenuManager.Instance.LevelId = MenuManager.Instance.ActivePack.Levels[indexOfLevel].GameLevelId;
				}
				else if (nextPack != null) {
					MenuManager.Instance.PackId = nextPack.packId;
					MenuManager.Instance.LevelId = MenuManager.Instance.ActivePack.Levels[0].GameLevelId;
				}
				else {
					// No more levels to play and no additional pack. User should not have seen the
					// "next" button, but they did so they want to play again, this covers that
					return;
				}
				if(onNextLevelPressed != null) {
					onNextLevelPressed();
				}
				onNextLevelPressed = null;
				

				Application.LoadLevel(gamePlayScene);
				
				// ClearLevel is delivered immediately, while initLevel is queued for the update
				// cycle, so clearing happens first.
				MessengerService.Instance.PostMessage("ClearLevel", MessageMode.Immediate);
				MessengerService.Instance.PostMessage("initLevel", MessageMode.Update);
				
				setActive(false);
			}
		}
		else {
			if(GUI.Button( buttonRect.GetRectAR(theButton), nextButtonTexture, buttonStyle)) {
				Application.LoadLevel(mainMenuScene);
				setActive(false);
			}
		}
	}
	
	void DisplayPlayAgain() {
		if(GUI.Button( buttonRect.GetRectAR(playAgainButtonPos), string.Empty, buttonStyle)) {
			if(onPlayAgainPressed != null) {
				onPlayAgainPressed();
			}
			onPlayAgainPressed = null;
			
			
			
			// DontRequireReceiver keeps SendMessage from reporting an error when nothing on this
			// object handles LevelPlayed.
			gameObject.SendMessage("LevelPlayed", MenuManager.Instance.LevelId, SendMessageOptions.DontRequireReceiver);
			
			setActive(false);
		}
	}
	
	void DisplayMainMenu() {
		if(GUI.Button( buttonRect.GetRectAR(mainMenuButtonPos), string.Empty, buttonStyle)) {
			if(onMainMenuPressed != null) {
				onMainMenuPressed();
			}
			onMainMenuPressed = null;
			Application.LoadLevel(mainMenuScene);
			setActive(false);
		}
	}

	void DisplayCommentRate() {
		if(GUI.Button( buttonRect.GetRectAR(commentRateButtonPos), string.Empty, buttonStyle)) {
			if(onCommentRatePressed != null) {
				onCommentRatePressed();
			}
			onCommentRatePressed = null;
			// Unlike the other buttons, this one leaves the winner dialog open beneath the rating
			// dialog.
			DialogManager.Instance.ShowDialog<RateDialog>(-10);
		}
	}
	
	/// <summary>
	/// Every click sends another like request and analytic event; nothing stops repeats.
	/// </summary>
	void DisplayFavorite() {
		if(GUI.Button( buttonRect.GetRectAR(favoriteButtonPos), string.Empty, buttonStyle)) {
			Favorited = true;
			FavoriteLevel();
		}
	}
	
	void DisplayRewards() {
		DefaultMission mission = MenuManager.Instance.ActiveMission;
		// The rewards button appears only for a mission that has rewards and is completed or has a
		// COMPLETED invite status. A click only shows an alert.
		if(mission != null && mission.rewards.Count > 0) {
			if(mission.completed == true || mission.InviteStatus == MissionInviteStatus.COMPLETED) {
				bool isNextLevel = true;
				if(MenuManager.Instance.ActivePack != null) {
					int indexOfLevel = MenuManager.Instance.ActivePack.Levels.IndexOf(MenuManager.Instance.ActiveLevel) + 1;
					int pckLvlCount = MenuManager.Instance.ActivePack.Levels.Count;
					if((MenuManager.Instance.ActivePack != null && indexOfLevel < pckLvlCount) || ForceShowNextLevel == true) {
						isNextLevel = true;
					}
				}
				
				Vector2 buttonPos = middleButtonPos;
				if(isNextLevel) {
					buttonPos = leftButtonPos;
				}
				
				if(GUI.Button( buttonRect.GetRectAR(buttonPos), rewardsButtonTexture, buttonStyle)) {
					DialogManager.Instance.ShowAlert("Congratulations!", "Open the Valtelor app, login with your credentials, go to your profile, and select \"Rewards\" to view your reward!");
				}
			}
		}
	}
	
	void FavoriteLevel() {
		// Builds a like request for the current level id and hands it to APIHandler, then sends
		// the Level_Liked analytic.
		LikePostRequest request = new LikePostRequest();
		request.LikableType = FlagObjectType.GAME_LEVEL;
		request.LikableId = MenuManager.Instance.LevelId;
		request.Like = true;
		
		APIHandler.Instance.MakeAPIRequest(request);
		
		AnalyticDefinedTags tag = AnalyticDefinedTags.Level_Liked;
		ValtelorAPI.SendAnalytic(tag, MenuManager.Instance.LevelId);
	}
	
	void DisplayButtonLabels() {
		if(showButtonLabels == false)
			return;
		
		int indexOfLevel = MenuManager.Instance.ActivePack.Levels.IndexOf(MenuManager.Instance.ActiveLevel) + 1;
		int pckLvlCount = MenuManager.Instance.ActivePack.Levels.Count;
		if((MenuManager.Instance.ActivePack != null && indexOfLevel < pckLvlCount) || ForceShowNextLevel == true) {
			GUI.Label(buttonLabelRect.GetRectAR(nextButtonLabelPos), "next level", textButtonLabelStyle);
		}
	}
	
	#endregion

	/// <summary>
	/// Every key is optional. TryGetValue sets its out value to null for a missing key.
	/// showInstantReplay counts only when it is a boxed true. Callbacks of a type other than Action
	/// become null through "as", and adding null to an event changes nothing. The instant-replay
	/// callback is kept only when replay is shown. Depth is set before activation, which runs Init.
	/// </summary>
	public void showDialog(Dictionary<string, object> data) {
		object showInstantReplay = false;
		data.TryGetValue("showInstantReplay", out showInstantReplay);
		object onMainMenu = null;
		data.TryGetValue("onMainMenu", out onMainMenu);
		object onPlayAgain = null;
		data.TryGetValue("onPlayAgain", out onPlayAgain);
		object onNextLevel = null;
		data.TryGetValue("onNextLevel", out onNextLevel);
		
		object onCommentRate = null;
		data.TryGetValue("onCommentRate", out onCommentRate);
		object onInstantReplay = null;
		data.TryGetValue("onInstantReplay", out onInstantReplay);
		
		ShowInstantReplay = showInstantReplay is bool && (bool)showInstantReplay;
		if(onMainMenu != null) {
			onMainMenuPressed += onMainMenu as Action;
		}
		if(onPlayAgain != null) {
			onPlayAgainPressed += onPlayAgain as Action;
		}
		if(onNextLevel != null) {
			onNextLevelPressed += onNextLevel as Action;
		}
		if(onCommentRate != null) {
			onCommentRatePressed += onCommentRate as Action;
		}
		if(ShowInstantReplay && onInstantReplay != null) {
			onInstantReplayPressed += onInstantReplay as Action;
		}
		
		setDepth(-5);
		this.setActive(true);
	}
}
