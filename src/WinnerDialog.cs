/*
 * Draws the end-of-level winner dialog with Unity's immediate-mode GUI. It shows the score and
 * tickets earned beside the best stored result, plus a row of textured buttons. showDialog stores
 * caller callbacks from a dictionary and calls setActive(true), which runs Init to read scores,
 * mark the active level and possibly its pack complete, unlock the next level, compute the ticket
 * ceiling and choose a next pack. Draw opens a GUI.Window whose DrawWindow lays out the labels and
 * buttons. A button press fires its one-shot callback, changes MenuManager selection or
 * navigation, and usually calls setActive(false), which clears every callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Valtelor;

public class WinnerDialog : MonoBehaviour, IDialogRenderer
{
	/// <summary>
	/// When true, DrawWindow swaps to the favorited background style while the level is favorited.
	/// </summary>
	public bool usesTwoDialogImages = false;
	
	/// <summary>
	/// overlayRect is the window area. InitRects parents dialogRect to it and parents all content
	/// rects to dialogRect.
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
	public ARRect bottomAreaRect;

	/// <summary>
	/// Slots that the Next and Rewards buttons move between, depending on whether a rewards button
	/// is shown.
	/// </summary>
	public Vector2 leftButtonPos;
	public Vector2 middleButtonPos;
	public Vector2 rightButtonPos;
	
	/// <summary>
	/// Fixed slots for buttons that are drawn on every frame, each passed to buttonRect.GetRectAR.
	/// </summary>
	public Vector2 playAgainButtonPos;
	public Vector2 mainMenuButtonPos;
	public Vector2 commentRateButtonPos;
	public Vector2 fB_ButtonPos;
	public Vector2 instantReplayButtonPos;
	public Vector2 favoriteButtonPos;
	
	/// <summary>
	/// When true, each button also draws a localized label through buttonLabelRect. The x of
	/// nextButtonLabelPos and rewardsButtonLabelPos is overwritten at draw time to follow their
	/// button's slot.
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
	
	/// <summary>
	/// Both scene names are overwritten from AppSettings in Init, so inspector values do not
	/// survive activation.
	/// </summary>
	public string mainMenuScene = string.Empty;
	public string gamePlayScene = string.Empty;
	
	public Texture2D nextButtonTexture;
	public Texture2D playAgainButtonTexture;
	public Texture2D mainMenuButtonTexture;
	public Texture2D commentRateButtonTexture;
	public Texture2D fBButtonTexture;
	public Texture2D instantReplayButtonTexture;
	public Texture2D favoriteButtonTexture;
	public Texture2D notfavoriteButtonTexture;
	public Texture2D rewardsButtonTexture;

	private int packId;
	private int levelId;

	private GUIStyle overlayStyle;
	private GUIStyle dialogStyle;
	private GUIStyle dialogFavoritedStyle;
	private GUIStyle dialogTitleStyle;

	private GUIStyle buttonStyle;

	private GUIStyle textLargeStyle;
	private GUIStyle textMediumStyle;
	private GUIStyle textSmallStyle;
	private GUIStyle textButtonLabelStyle;

	/// <summary>
	/// setActive resets titleDisplay to the localized title every time. GenerateCompletionText
	/// fills additionalDisplay, and DrawWindow combines the two through a formatted key.
	/// </summary>
	private string titleDisplay = "good job!";
	private string additionalDisplay = string.Empty;

	/// <summary>
	/// Init and deactivation both reset ForceShowNextLevel to false, so it only takes effect when
	/// set after showDialog has activated the dialog.
	/// </summary>
	public bool ForceShowNextLevel = false;
	public bool ForceShowReward = false;
	public bool ForceShowFB = false;
	
	/// <summary>
	/// Recomputed by GenerateMaxTickets only when Init finds an active level; otherwise the
	/// previous value stays.
	/// </summary>
	public long maxTickets = 0;
	private ScoringType scoringType;

	/// <summary>
	/// Set only when the finished level was the last of a completed pack and a later eligible pack
	/// exists. The Next button then switches pack instead of level.
	/// </summary>
	private DefaultGamePack nextPack = null;

	/// <summary>
	/// Callbacks are one-shot: each is nulled after it fires, and setActive(false) nulls all of
	/// them. showDialog adds to them with +=.
	/// </summary>
	public event System.Action onNextLevelPressed;
	public event System.Action onPlayAgainPressed;
	public event System.Action onMainMenuPressed;
	public event System.Action onCommentRatePressed;
	public event System.Action onInstantReplayPressed;

	public bool ShowInstantReplay
	{
		get;
		set;
	}
	public string OverallScore
	{
		get;
		set;
	}
	public long TicketsEarned
	{
		get;
		set;
	}
	public long PointsEarned
	{
		get;
		set;
	}
	public string CurrentRank
	{
		get;
		set;
	}
	/// <summary>
	/// Update mirrors this from ActiveLevel.hasLiked, and each setActive call resets it to false.
	/// </summary>
	private bool Favorited
	{
		get;
		set;
	}

	public bool debugButtonRects = false;
	/// <summary>
	/// Looked up lazily on the same GameObject. Ad toggling is skipped when there is no such
	/// component.
	/// </summary>
	private AdDisabler adDisabler;

	#region IDialogRenderer implementation
	/// <summary>
	/// Constant id passed as the GUI.Window id in Draw.
	/// </summary>
	public int getDialogId ()
	{
		return 212;
	}
	
	private bool dialogActive;

	public bool isActive ()
	{
		return dialogActive;
	}
	
	/// <summary>
	/// Both branches clear freezeGame. Activation reloads the localized title and runs Init.
	/// Deactivation resets display state and drops every subscriber, so callbacks from one showing
	/// cannot fire in the next. The cycling messages are posted in Immediate mode.
	/// </summary>
	public void setActive (bool active)
	{
		dialogActive = active;
		if (active)
		{
			DialogManager.Instance.freezeGame = false;
			CurrentRank = LocalizationManager.Instance["Core.Rank.Unknown"];
			titleDisplay = LocalizationManager.Instance["Dialog.Winner.Title"];
			Init ();
			MessengerService.Instance.PostMessage ("EnableCycling", MessageMode.Immediate);
		}
		else
		{
			DialogManager.Instance.freezeGame = false;
			ShowInstantReplay = false;
			titleDisplay = LocalizationManager.Instance["Dialog.Winner.Title"];
			additionalDisplay = string.Empty;
			ForceShowNextLevel = false;
			onPlayAgainPressed = null;
			onNextLevelPressed = null;
			onMainMenuPressed = null;
			onInstantReplayPressed = null;
			onCommentRatePressed = null;
			MessengerService.Instance.PostMessage ("DisableCycling", MessageMode.Immediate);
		}
		// Reset on both activation and deactivation. Update restores it from the level's like
		// state.
		Favorited = false;
		// disable ads for this dialog
		if(adDisabler == null)
		{
			adDisabler = GetComponent<AdDisabler>();
		}
		if(adDisabler != null)
		{
			if(active)
			{
				adDisabler.disableAds();
			}
			else
			{
				adDisabler.enableAds();
			}
		}
	}
	
	/// <summary>
	/// Fed into GUI.depth in Draw; showDialog sets it to -5.
	/// </summary>
	private int depth = 0;
	public int getDepth ()
	{
		return depth;
	}
	
	public void setDepth (int depth)
	{
		this.depth = depth;
	}
	#endregion
	
	#region Initialization
	void OnEnable ()
	{

	}
	
	/// <summary>
	/// InitRects and InitStyles must run before any Draw, since drawing reads the parented rects
	/// and the styles they set. The PROMPT message, carrying a Notification entry, and the second
	/// message are posted even when no level is active. The steps after the null check dereference
	/// ActiveLevel. MarkPackAsComplete runs before GenerateCompletionText and GenerateNextPack
	/// because both read ActivePack.completed.
	/// </summary>
	void Init ()
	{
		mainMenuScene = MenuManager.Instance.AppSettings.MainMenuScene;
		gamePlayScene = MenuManager.Instance.AppSettings.GameScene;
		
		ForceShowNextLevel = false;
		
		InitRects ();
		InitStyles ();
		
		PointsEarned = ScoreManager.Instance.GetAggregateScore();
		TicketsEarned = ScoreManager.Instance.GetAggregateTickets();
		// Format string "0" renders the points with no decimal places.
		OverallScore = MenuManager.Instance.profiles.currentProfile.appInfo.points.ToString("0");
		CurrentRank = MenuManager.Instance.profiles.currentProfile.appInfo.rank;

		MessageParams mParams = new MessageParams("PROMPT");
		mParams["Notification"] = "Winner Dialog";
		MessengerService.Instance.PostMessage(mParams);

        mParams = new MessageParams("Winner Dialog");
        MessengerService.Instance.PostMessage(mParams);

		if (MenuManager.Instance.ActiveLevel == null)
		{
			return;
		}
		
		MarkLevelAsComplete ();
		MarkPackAsComplete ();
		GenerateCompletionText ();
		GenerateMaxTickets ();
		GenerateNextPack ();

		MessengerService.Instance.PostMessage ("EnableCycling", MessageMode.Immediate);
	}
	
	/// <summary>
	/// Reports the completion to analytics with the current LevelId, then flags the active level as
	/// completed.
	/// </summary>
	void MarkLevelAsComplete ()
	{
		GameplayAnalyticsExtension.CompleteLevel (MenuManager.Instance.LevelId);
		MenuManager.Instance.ActiveLevel.Completed = true;
	}
	
	void MarkPackAsComplete ()
	{
		if (MenuManager.Instance.ActivePack != null)
		{
			// Example: a pack of 10 levels with 10 completed gives 0, so the pack is flagged. The
			// check uses <= 0, so a completed count above the level count also flags it. The
			// analytic is sent on every activation that finds the pack finished.
			int incompleteLevels = MenuManager.Instance.ActivePack.Levels.Count - MenuManager.Instance.ActivePack.getLevelCompletedCount ();
			if (incompleteLevels <= 0)
			{
				ValtelorAPI.SendAnalytic("Pack_Completed", MenuManager.Instance.PackId);
				MenuManager.Instance.ActivePack.completed = true;
			}
		}
	}
	
	/// <summary>
	/// Picks one of four texts. Completed pack and last level gives PackComplete. Completed pack
	/// and another level gives PlayAnother. Incomplete pack and last level gives PlayAnother.
	/// Incomplete pack and another level unlocks the following level and gives PlayNext. Without an
	/// active pack the text stays empty, as deactivation left it.
	/// </summary>
	void GenerateCompletionText ()
	{
		if (MenuManager.Instance.ActivePack != null)
		{
			if (MenuManager.Instance.ActivePack.completed)
			{
				if (IsCurrentLevelLastInPack ())
				{
					additionalDisplay = LocalizationManager.Instance["Dialog.Winner.AdditionalDisplay.PackComplete"];
				}
				else
				{
					additionalDisplay = LocalizationManager.Instance["Dialog.Winner.AdditionalDisplay.PlayAnother"];
				}
			}
			else
			{
				if (IsCurrentLevelLastInPack ())
				{
					additionalDisplay = LocalizationManager.Instance["Dialog.Winner.AdditionalDisplay.PlayAnother"];
				}
				else
				{
					DefaultGameLevel nextLevel = MenuManager.Instance.ActivePack.Levels[GetNextLevelIndex ()];
					// Unlocking happens here, at activation, not when Next is pressed.
					nextLevel.locked = false;
					additionalDisplay = LocalizationManager.Instance["Dialog.Winner.AdditionalDisplay.PlayNext"];
				}
			}
		}
	}
	
	/// <summary>
	/// Under GAME_OBJECT scoring, the per-object allotment from AppSettings is multiplied by the
	/// number of objects that earn tickets. Example: a level flag of false, with 3 of 5 objects
	/// flagged and an allotment of 20, gives 60. A level flag of true counts all 5 objects, giving
	/// 100. Other scoring types get the single allotment if the level allocates tickets, else 0.
	/// </summary>
	void GenerateMaxTickets ()
	{
		scoringType = MenuManager.Instance.AppSettings.scoringType;
		maxTickets = 0;
		
		if (scoringType == ScoringType.GAME_OBJECT)
		{
			int ticketAllocCount = 0;
			if (MenuManager.Instance.ActiveLevel.allocateTickets)
			{
				ticketAllocCount = MenuManager.Instance.ActiveLevel.GameObjects.Count;
			}
			else
			{
				//add when level ones are set to false
				foreach (DefaultGameLevelObject obj in MenuManager.Instance.ActiveLevel.GameObjects)
				{
					if (obj.allocateTickets)
					{
						ticketAllocCount++;
					}
				}
			}
			maxTickets = ticketAllocCount * MenuManager.Instance.AppSettings.maxTickets;
		}
		else
		{
			if (MenuManager.Instance.ActiveLevel.allocateTickets)
			{
				maxTickets = MenuManager.Instance.AppSettings.maxTickets;
			}
		}
	}
	
	/// <summary>
	/// Runs only when the pack is completed and the finished level sits at the last index. Packs
	/// are walked in list order. The walk skips packs with packId &lt;= 0, packs whose THEME-ness
	/// differs from the active pack's, and packs that are neither downloaded nor BUILTIN/NONE. The
	/// first eligible pack after the one matching PackId becomes nextPack. Example: eligible ids 4,
	/// 7 and 9 with current 7 gives 9, while current 9 gives null.
	/// </summary>
	void GenerateNextPack ()
	{
		nextPack = null;
		
		int currentLevelIndex = GetCurrentLevelIndex();
		if (MenuManager.Instance.ActiveGame != null &&
            MenuManager.Instance.ActiveGame.packs != null &&
		    MenuManager.Instance.ActiveGame.packs.Count > 0 &&
			MenuManager.Instance.ActivePack != null &&
			MenuManager.Instance.ActivePack.completed &&
			currentLevelIndex == MenuManager.Instance.ActivePack.Levels.Count - 1)
		{
			int totalGamePacks = MenuManager.Instance.ActiveGame.packs.Count;
			bool packTypeActive = MenuManager.Instance.ActivePack.PackType == PackType.THEME;
			
			bool isCurrentPack = false;
			for (int pack = 0; pack < totalGamePacks; pack++)
			{
				DefaultGamePack currentPack = MenuManager.Instance.ActiveGame.packs[pack];
				if (currentPack.packId <= 0)
				{
					continue;
				}
				
				bool currentPackTypeActive = currentPack.PackType == PackType.THEME;
				if (packTypeActive != currentPackTypeActive)
				{
					continue;
				}
				if (currentPack.downloaded || currentPack.PackType == PackType.BUILTIN || currentPack.PackType == PackType.NONE)
				{
					if (MenuManager.Instance.PackId != currentPack.packId)
					{
						if (isCurrentPack)
						{
							nextPack = currentPack;
							break;
						}
					}
					else
					{
						isCurrentPack = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Links the content rects to dialogRect and dialogRect to overlayRect. This matches how
	/// DrawWindow draws content inside a group at dialogRect.
	/// </summary>
	void InitRects ()
	{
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
		
		bottomAreaRect.parent = dialogRect;
		buttonRect.parent = dialogRect;
		buttonLabelRect.parent = dialogRect;
	}
	
	/// <summary>
	/// Text styles are copied with new GUIStyle before their color is changed, so the shared skin
	/// styles stay untouched. The dialog, title-source and button styles are used as found. The
	/// small-text and button-label styles start from the same skin style but are separate copies.
	/// </summary>
	void InitStyles ()
	{
		overlayStyle = DialogManager.Instance.dialogSkin.FindStyle("Overlay");
		dialogStyle = DialogManager.Instance.dialogSkin.FindStyle("WinnerDialog");
		dialogFavoritedStyle = DialogManager.Instance.dialogSkin.FindStyle("WinnerDialogFavorited");
		dialogTitleStyle = new GUIStyle (DialogManager.Instance.dialogSkin.FindStyle("WinnerDialogTitle"));
		
		buttonStyle = DialogManager.Instance.dialogSkin.FindStyle("WinnerDialogButton");
		
		textLargeStyle = new GUIStyle (DialogManager.Instance.dialogSkin.FindStyle("PrimaryTextLarge"));
		textLargeStyle.normal.textColor = Color.white;

		textMediumStyle = new GUIStyle (DialogManager.Instance.dialogSkin.FindStyle("PrimaryTextMedium"));
		textMediumStyle.normal.textColor = Color.white;
		
		textSmallStyle = new GUIStyle (DialogManager.Instance.dialogSkin.FindStyle("SecondaryTextSmall"));
		textSmallStyle.normal.textColor = Color.white;
		
		textButtonLabelStyle = new GUIStyle (DialogManager.Instance.dialogSkin.FindStyle("SecondaryTextSmall"));
		textButtonLabelStyle.normal.textColor = Color.white;
	}
	#endregion
	
	#region Updates
	/// <summary>
	/// Keeps Favorited in step with the level's like state so the favorite texture flips after a
	/// like. The last value is kept when no level is active.
	/// </summary>
	public void Update ()
	{
		if (MenuManager.Instance.ActiveLevel != null)
		{
			Favorited = MenuManager.Instance.ActiveLevel.hasLiked;
		}
	}
	#endregion
	
	#region Drawing
	/// <summary>
	/// Scores, points and rank are re-read on every call, so changes after activation appear
	/// without reactivating. The window has an empty title and uses the overlay style.
	/// </summary>
	public void Draw ()
	{
		PointsEarned = ScoreManager.Instance.GetAggregateScore();
		TicketsEarned = ScoreManager.Instance.GetAggregateTickets();
		OverallScore = MenuManager.Instance.profiles.currentProfile.appInfo.points.ToString("0");
		CurrentRank = MenuManager.Instance.profiles.currentProfile.appInfo.rank;

		GUI.depth = getDepth();
		GUI.Window(getDialogId(), overlayRect.GetRectAR (), DrawWindow, string.Empty, overlayStyle);
	}
	
	/// <summary>
	/// BeginGroup makes positions inside it relative to dialogRect. The instant replay button is
	/// drawn after EndGroup, so its slot is measured in window coordinates instead.
	/// </summary>
	void DrawWindow (int id)
	{
		if (usesTwoDialogImages && Favorited)
		{
			GUI.BeginGroup (dialogRect.GetRectAR (), string.Empty, dialogFavoritedStyle);
		}
		else
		{
			GUI.BeginGroup (dialogRect.GetRectAR (), string.Empty, dialogStyle);
		}
		
		GUI.Label (titleDisplayRect.GetRectAR (), LocalizationManager.Instance["Dialog.Winner.Title.Formatted", titleDisplay, additionalDisplay], dialogTitleStyle);
		DisplayFBShare ();
		DisplayNextLevel ();
		DisplayPlayAgain ();
		DisplayMainMenu ();
		DisplayCommentRate ();
		DisplayFavorite ();
		DisplayRewards ();
		DisplayStats ();
		
		GUI.EndGroup ();
		
		DisplayInstantReplay ();
	}
	
	/// <summary>
	/// Shown only when ShowInstantReplay is true. showDialog sets it from the data, and
	/// deactivation clears it.
	/// </summary>
	void DisplayInstantReplay ()
	{
		if (ShowInstantReplay)
		{
			if (GUI.Button (buttonRect.GetRectAR (instantReplayButtonPos), instantReplayButtonTexture, buttonStyle))
			{
				ValtelorAPI.SendAnalytic("Winner_Dialog_Instant_Replay_Pressed");
				
				if (onInstantReplayPressed != null)
				{
					onInstantReplayPressed ();
				}
				onInstantReplayPressed = null;
				setActive(false);
			}
			if (showButtonLabels)
			{
				GUI.Label (buttonLabelRect.GetRectAR (instantReplayButtonLabelPos), LocalizationManager.Instance["Dialog.Winner.InstantReplay.Text"], textButtonLabelStyle);
			}
		}
	}
	
	/// <summary>
	/// Offline presses only show the sorry alert; online presses share the active level.
	/// </summary>
	void DisplayFBShare ()
	{
		if (GUI.Button (buttonRect.GetRectAR (fB_ButtonPos), fBButtonTexture, buttonStyle))
		{
			ValtelorAPI.SendAnalytic("Winner_Dialog_FB_Share_Pressed");
			if(!MenuManager.Instance.Online)
			{
				showOfflineAlert ();
			}
			else
			{
				FBShare ();
			}
		}
		if (showButtonLabels)
		{
			GUI.Label (buttonLabelRect.GetRectAR (fB_ButtonLabelPos), LocalizationManager.Instance["Dialog.Winner.Share.Text"], textButtonLabelStyle);
		}
	}
	
	/// <summary>
	/// The author shown is authorOverride when it is non-empty, otherwise Author. Nothing is shared
	/// when no level is active.
	/// </summary>
	void FBShare ()
	{
		DefaultGameLevel level = MenuManager.Instance.ActiveLevel;
		if (level == null)
		{
			return;
		}
		
		// share a level to the users wall... requires a logged in FBFriend
		string thumbnailURL = level.image.thumbnailURL;
		int levelId = level.GameLevelId;
		string levelName = level.LevelName;
		string levelCreator = level.Author;
		if (!string.IsNullOrEmpty(level.authorOverride))
		{
			levelCreator = level.authorOverride;
		}
		string levelDescription = level.LevelDescription;
		FacebookContainer.Instance.performShareLevelToWall (levelId, thumbnailURL, levelName, levelCreator, levelDescription);
	}

	/// <summary>
	/// The first stored score entry for this level is treated as the best. Example: earning 800
	/// points with a stored first entry of 950 shows 950, while earning 1200 shows 1200. The ticket
	/// line passes the larger ticket count and maxTickets, such as 12 of 60.
	/// </summary>
	void DisplayStats ()
	{
		string stat = string.Empty;

		stat = LocalizationManager.Instance["Dialog.Winner.Score.Text"];
		GUI.Label (scoreLabelRect.GetRectAR (), stat, textMediumStyle);
		
        stat = PointsEarned.ToString();
        GUI.Label (scoreValueRect.GetRectAR (), stat, textLargeStyle);
        
		long bestPoints = 0;
		List<ScoreData> previousScores = new List<ScoreData>();

		// The level is looked up in the current profile by mission, game, pack and level ids. A
		// missing level or score list leaves the list empty, so the best values fall back to 0 and
		// the current results show.
		DefaultGameLevel previousLevel = MenuManager.Instance.profiles.currentProfile.getGameLevelById(MenuManager.Instance.MissionId, MenuManager.Instance.GameId, MenuManager.Instance.PackId, MenuManager.Instance.LevelId);
		if(previousLevel != null && previousLevel.scores != null)
		{
			previousScores = previousLevel.scores;
		}

		if (previousScores.Count > 0)
		{
			bestPoints = previousScores [0].points;
		}
		stat = LocalizationManager.Instance["Dialog.Winner.OverallScore", Mathf.Max (PointsEarned, bestPoints)];
		GUI.Label (scoreBestRect.GetRectAR (), stat, textSmallStyle);

		stat = LocalizationManager.Instance["Dialog.Winner.Tickets.Text", LocalizationManager.Instance["App.TicketCurrency"]];
		GUI.Label (ticketLabelRect.GetRectAR (), stat, textMediumStyle);
		
		stat = TicketsEarned.ToString();
		GUI.Label (ticketValueRect.GetRectAR (), stat, textLargeStyle);
		
		long bestTickets = 0;
		if (previousScores.Count > 0)
		{
			bestTickets = previousScores [0].ticketsEarned;
		}
		stat = LocalizationManager.Instance["Dialog.Winner.OverallTickets", Mathf.Max (bestTickets, TicketsEarned), maxTickets];
		GUI.Label (ticketBestRect.GetRectAR (), stat, textSmallStyle);
	}

	/// <summary>
	/// Hidden when there is no active game or pack, unless ForceShowNextLevel is set. With a
	/// rewards button shown, Next takes the right slot; otherwise it takes the middle slot. For
	/// PackId &gt; 0, or when forced, Next moves to the next level or to nextPack. Otherwise it
	/// calls GoBackToLevelSelection from the middle slot.
	/// </summary>
	void DisplayNextLevel ()
	{
		if (MenuManager.Instance.ActiveGame == null || MenuManager.Instance.ActivePack == null)
		{
			if (!ForceShowNextLevel)
			{
				return;
			}
		}
		
		bool showRewardButton = false;
		Vector2 nextButtonPosition = rightButtonPos;
		if (MenuManager.Instance.PackId > 0 || ForceShowNextLevel)
		{
			DefaultMission mission = MenuManager.Instance.ActiveMission;
			// && binds tighter than ||, so ForceShowReward alone is enough. DisplayRewards uses
			// the same condition so both buttons agree.
			if (mission != null && mission.rewards.Count > 0 && (mission.completed || mission.InviteStatus == MissionInviteStatus.COMPLETED) || ForceShowReward)
			{
				showRewardButton = true;
			}
			if (!showRewardButton)
			{
				nextButtonPosition = middleButtonPos;
			}
			
			if (nextPack == null)
			{
				// -1 means no later level exists in the pack, so no Next button is drawn unless it
				// is forced.
				int nextLevelIndex = GetNextLevelIndex();
				if (nextLevelIndex != -1)
				{
					if (GUI.Button (buttonRect.GetRectAR (nextButtonPosition), nextButtonTexture, buttonStyle))
					{
						ValtelorAPI.SendAnalytic("Winner_Dialog_Next_Pressed");
						GoToNextLevel (nextLevelIndex);
						if (onNextLevelPressed != null)
						{
							onNextLevelPressed ();
						}
						onNextLevelPressed = null;
						setActive(false);
					}
					if (showButtonLabels)
					{
						// The label's x is copied from the chosen slot so the label follows its
						// button.
						nextButtonLabelPos.x = nextButtonPosition.x;
						GUI.Label (buttonLabelRect.GetRectAR (nextButtonLabelPos), LocalizationManager.Instance["Dialog.Winner.Next.Text"], textButtonLabelStyle);
					}
				}
				else if (ForceShowNextLevel)
				{
					if (GUI.Button (buttonRect.GetRectAR (nextButtonPosition), nextButtonTexture, buttonStyle))
					{
					}
					if (showButtonLabels)
					{
						nextButtonLabelPos.x = nextButtonPosition.x;
						GUI.Label (buttonLabelRect.GetRectAR (nextButtonLabelPos), LocalizationManager.Instance["Dialog.Winner.Next.Text"], textButtonLabelStyle);
					}
				}
			}
			else
			{
				if (GUI.Button (buttonRect.GetRectAR (nextButtonPosition), nextButtonTexture, buttonStyle))
				{
					ValtelorAPI.SendAnalytic("Winner_Dialog_Next_Pressed");
					GoToNextPack (nextPack);
					
					if (onNextLevelPressed != null)
					{
						onNextLevelPressed ();
					}
					onNextLevelPressed = null;
					setActive(false);
				}
				if (showButtonLabels)
				{
					nextButtonLabelPos.x = nextButtonPosition.x;
					GUI.Label (buttonLabelRect.GetRectAR (nextButtonLabelPos), LocalizationManager.Instance["Dialog.Winner.Next.Text"], textButtonLabelStyle);
				}
			}
		}
		else
		{
			nextButtonPosition = middleButtonPos;
			if (GUI.Button (buttonRect.GetRectAR (nextButtonPosition), nextButtonTexture, buttonStyle))
			{
				ValtelorAPI.SendAnalytic("Winner_Dialog_Next_Pressed");
				GoBackToLevelSelection ();
			}
			if (showButtonLabels)
			{
				nextButtonLabelPos.x = nextButtonPosition.x;
				GUI.Label (buttonLabelRect.GetRectAR (nextButtonLabelPos), LocalizationManager.Instance["Dialog.Winner.Next.Text"], textButtonLabelStyle);
			}
		}
	}
	
	/// <summary>
	/// Sets the selected pack id, then sets the level id from the first entry of ActivePack.Levels.
	/// </summary>
	void GoToNextPack (DefaultGamePack nextPack)
	{
		MenuManager.Instance.PackId = nextPack.packId;
		MenuManager.Instance.LevelId = MenuManager.Instance.ActivePack.Levels[0].GameLevelId;
	}
	
	/// <summary>
	/// nextLevel is an index into ActivePack.Levels, as returned by GetNextLevelIndex.
	/// </summary>
	void GoToNextLevel (int nextLevel)
	{
		MenuManager.Instance.LevelId = MenuManager.Instance.ActivePack.Levels[nextLevel].GameLevelId;
	}
	
	/// <summary>
	/// The back stack is cleared before any navigation. PackId &gt; 0 opens the pack menu. PackId
	/// -2 advances to the next level, or opens the community menu when none follows. Other ids only
	/// clear the stack.
	/// </summary>
	void GoBackToLevelSelection ()
	{
		MenuManager.Navigation.ClearBackStack();
		if (MenuManager.Instance.PackId > 0)
		{
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.PackMenu, false, MenuManager.Navigation.MainMenu);
		}
		else if (MenuManager.Instance.PackId == -2)
		{
			int nextLevelId = GetNextLevelIndex();
			if (IsCurrentLevelLastInPack() || nextLevelId == -1)
			{
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CommunityMenu, false, MenuManager.Navigation.MainMenu);
				setActive(false);
			}
			else
			{
				GoToNextLevel (nextLevelId);
				if (onNextLevelPressed != null)
				{
					onNextLevelPressed ();
				}
				onNextLevelPressed = null;
				setActive(false);
			}
		}
	}

	/// <summary>
	/// The caller's callback decides what replaying means; the dialog itself only hides.
	/// </summary>
	void DisplayPlayAgain ()
	{
		if (GUI.Button (buttonRect.GetRectAR (playAgainButtonPos), playAgainButtonTexture, buttonStyle))
		{
			ValtelorAPI.SendAnalytic("Winner_Dialog_Play_Again_Pressed");
			if (onPlayAgainPressed != null)
			{
				onPlayAgainPressed ();
			}
			onPlayAgainPressed = null;
			setActive(false);
		}
		if (showButtonLabels)
		{
			GUI.Label (buttonLabelRect.GetRectAR (playAgainButtonLabelPos), LocalizationManager.Instance["Dialog.Winner.PlayAgain.Text"], textButtonLabelStyle);
		}
	}

	/// <summary>
	/// The editorMode and Editable flags are cleared after the callback and before navigating to
	/// the main menu.
	/// </summary>
	void DisplayMainMenu ()
	{
		if (GUI.Button (buttonRect.GetRectAR (mainMenuButtonPos), mainMenuButtonTexture, buttonStyle))
		{
			ValtelorAPI.SendAnalytic("Winner_Dialog_Main_Menu_Pressed");
			if (onMainMenuPressed != null)
			{
				onMainMenuPressed ();
			}			
			onMainMenuPressed = null;
			MenuManager.Instance["editorMode"] = false;
			MenuManager.Instance["Editable"] = false;
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu, false);
			setActive(false);
		}
		if (showButtonLabels)
		{
			GUI.Label (buttonLabelRect.GetRectAR (mainMenuButtonLabelPos), LocalizationManager.Instance["Dialog.Winner.Menu.Text"], textButtonLabelStyle);
		}
	}

	/// <summary>
	/// When online, the callback runs first and then a rate dialog opens at depth -10. This dialog
	/// stays active behind it.
	/// </summary>
	void DisplayCommentRate ()
	{
		if (GUI.Button (buttonRect.GetRectAR (commentRateButtonPos), commentRateButtonTexture, buttonStyle))
		{
			ValtelorAPI.SendAnalytic("Winner_Dialog_Comment_Pressed");
			if(!MenuManager.Instance.Online)
			{
				showOfflineAlert ();
			}
			else
			{
				if (onCommentRatePressed != null)
				{
					onCommentRatePressed ();
				}
				onCommentRatePressed = null;
				DialogManager.Instance.ShowDialog<RateDialog> (-10);				
			}
		}
		if (showButtonLabels)
		{
			GUI.Label (buttonLabelRect.GetRectAR (commentRateButtonLabelPos), LocalizationManager.Instance["Dialog.Winner.CommentRate.Text"], textButtonLabelStyle);
		}
	}
	
	/// <summary>
	/// Favorited is set right away so the favorited texture shows on the next repaint, before
	/// Update reads hasLiked.
	/// </summary>
	void DisplayFavorite ()
	{
		if (GUI.Button (buttonRect.GetRectAR (favoriteButtonPos), Favorited ? favoriteButtonTexture : notfavoriteButtonTexture, buttonStyle))
		{
			ValtelorAPI.SendAnalytic("Winner_Dialog_Favorite_Pressed");
			if(!MenuManager.Instance.Online)
			{
				showOfflineAlert ();
			}
			else
			{
				Favorited = true;
				FavoriteLevel ();
			}
		}
		if (showButtonLabels)
		{
			GUI.Label (buttonLabelRect.GetRectAR (favoriteButtonLabelPos), LocalizationManager.Instance["Dialog.Winner.Favorite.Text"], textButtonLabelStyle);
		}
	}
	
	/// <summary>
	/// Uses the same show condition as DisplayNextLevel. The alert shows the redemption code of the
	/// mission's first reward, or an empty code when there are no rewards.
	/// </summary>
	void DisplayRewards ()
	{
		// add the ability to view table of rewards if any exist for the mission with current user id
		DefaultMission mission = MenuManager.Instance.ActiveMission;
		if (mission != null && mission.rewards.Count > 0 && (mission.completed || mission.InviteStatus == MissionInviteStatus.COMPLETED) || ForceShowReward)
		{
			bool showNext = true;
			if (MenuManager.Instance.ActivePack != null)
			{
				bool isLastLevel = IsCurrentLevelLastInPack ();
				if (MenuManager.Instance.ActivePack != null && isLastLevel || ForceShowNextLevel)
				{
					showNext = true;
				}
			}
			
			Vector2 leftButtonPosition = leftButtonPos;
			if (!showNext)
			{
				leftButtonPosition = middleButtonPos;
			}
			
			if (GUI.Button (buttonRect.GetRectAR (leftButtonPosition), rewardsButtonTexture, buttonStyle))
			{
				string redemptionCode = string.Empty;
				if (mission.rewards != null && mission.rewards.Count > 0)
				{
					redemptionCode = mission.rewards[0].redemptionCode;
				}				
				DialogManager.Instance.ShowAlert (LocalizationManager.Instance["Dialog.Alert.Congratulations.Title"], LocalizationManager.Instance["Dialog.Alert.Congratulations.Message", redemptionCode]);
			}
			if (showButtonLabels)
			{
				rewardsButtonLabelPos.x = leftButtonPosition.x;
				GUI.Label (buttonLabelRect.GetRectAR (rewardsButtonLabelPos), LocalizationManager.Instance["Dialog.Winner.ViewRewards.Text"], textButtonLabelStyle);
			}
		}
	}
	
	/// <summary>
	/// Always sends Like = true, so repeated presses send repeated likes and never an unlike.
	/// hasLiked is set locally without waiting for the request.
	/// </summary>
	void FavoriteLevel ()
	{
		LikePostRequest likePost = new LikePostRequest ();
		likePost.LikableType = FlagObjectType.GAME_LEVEL;
		likePost.LikableId = MenuManager.Instance.LevelId;
		likePost.Like = true;
		
		APIHandler.Instance.MakeAPIRequest (likePost);
		AnalyticDefinedTags tag = AnalyticDefinedTags.Level_Liked;
		ValtelorAPI.SendAnalytic (tag, MenuManager.Instance.LevelId);

		if(MenuManager.Instance.ActiveLevel != null)
		{
			MenuManager.Instance.ActiveLevel.hasLiked = true;
		}
	}

	/// <summary>
	/// The showInstantReplay entry must hold a bool, because it is unboxed with a cast. Callbacks
	/// are read with as System.Action, so a value of another type adds nothing. They are subscribed
	/// before setActive(true), which does not clear them. The instant replay callback is kept only
	/// when replay is shown.
	/// </summary>
	public void showDialog(Dictionary<string, object> data)
	{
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

		ShowInstantReplay = (bool) showInstantReplay;
		if(onMainMenu != null) this.onMainMenuPressed += onMainMenu as System.Action;
		if(onPlayAgain != null) this.onPlayAgainPressed += onPlayAgain as System.Action;
		if(onNextLevel != null) this.onNextLevelPressed += onNextLevel as System.Action;
		if(onCommentRate != null) this.onCommentRatePressed += onCommentRate as System.Action;
		if(ShowInstantReplay && onInstantReplay != null) this.onInstantReplayPressed += onInstantReplay as System.Action;
		setDepth(-5);
		setActive(true);
	}
	#endregion
	
	#region Debugging
	/// <summary>
	/// In the editor, outlines each fixed button slot and the three shared slots in green.
	/// </summary>
	void OnDrawGizmos ()
	{
		if (debugButtonRects)
		{
			Draw (buttonRect, commentRateButtonPos, Color.green);
			Draw (buttonRect, favoriteButtonPos, Color.green);
			Draw (buttonRect, fB_ButtonPos, Color.green);
			Draw (buttonRect, mainMenuButtonPos, Color.green);
			Draw (buttonRect, playAgainButtonPos, Color.green);
			
			Draw (buttonRect, leftButtonPos, Color.green);
			Draw (buttonRect, middleButtonPos, Color.green);
			Draw (buttonRect, rightButtonPos, Color.green);
		}
	}

	/// <summary>
	/// GUI y grows downward and screen y grows upward, so y is flipped first. Each corner is
	/// projected to world space 5 units in front of the main camera. The lines last one frame with
	/// no depth test.
	/// </summary>
	public void Draw (ARRect rect, Vector2 position, Color drawColor)
	{
		Rect debugRect = rect.GetRectAR (position);
		debugRect.y = Screen.height - debugRect.y;
		Vector3 p1 = Camera.main.ScreenToWorldPoint (new Vector3 (debugRect.x, debugRect.y, 5));
		Vector3 p2 = Camera.main.ScreenToWorldPoint (new Vector3 (debugRect.x + debugRect.width, debugRect.y, 5));
		Vector3 p3 = Camera.main.ScreenToWorldPoint (new Vector3 (debugRect.x + debugRect.width, debugRect.y + debugRect.height, 5));
		Vector3 p4 = Camera.main.ScreenToWorldPoint (new Vector3 (debugRect.x, debugRect.y + debugRect.height, 5));
		
		Debug.DrawLine (p1, p2, drawColor, 0, false);
		Debug.DrawLine (p2, p3, drawColor, 0, false);
		Debug.DrawLine (p3, p4, drawColor, 0, false);
		Debug.DrawLine (p4, p1, drawColor, 0, false);
	}
	#endregion
	
	/// <summary>
	/// Shared by the share, comment/rate and favorite buttons when MenuManager reports being
	/// offline.
	/// </summary>
	private void showOfflineAlert()
	{
		DialogManager.Instance.ShowAlert (LocalizationManager.Instance["Dialog.Alert.Sorry.Title"],
			LocalizationManager.Instance["Dialog.Alert.Sorry.Message"]);
	}
	
	/// <summary>
	/// Returns false without a pack or level. Example: in a 5-level pack, index 4 is the last.
	/// </summary>
	private bool IsCurrentLevelLastInPack()
	{
		if (MenuManager.Instance.ActivePack == null || MenuManager.Instance.ActiveLevel == null)
		{
			return false;
		}
		return (GetCurrentLevelIndex () >= MenuManager.Instance.ActivePack.Levels.Count - 1);
	}
	
	/// <summary>
	/// Linear search for LevelId in the active pack; returns -1 when no level is active or the id
	/// is absent.
	/// </summary>
	private int GetCurrentLevelIndex()
	{
		int index = -1;
		if (MenuManager.Instance.ActiveLevel != null)
		{
			
			int currLevel = MenuManager.Instance.LevelId;

			int totalLevels = MenuManager.Instance.ActivePack.Levels.Count;
			for (int level = 0; level < totalLevels; level++)
			{
				DefaultGameLevel thisLevel = MenuManager.Instance.ActivePack.Levels[level];
				if (thisLevel.GameLevelId == currLevel)
				{
					index = level;
					break;
				}
			}
		}
		return index;
	}
	
	/// <summary>
	/// Returns the index of the first entry after the current one whose id differs. Example: ids
	/// [11, 12, 13] with current 12 give 2, and current 13 gives -1. An absent current id also
	/// gives -1.
	/// </summary>
	private int GetNextLevelIndex()
	{
		int index = -1;
		if (MenuManager.Instance.ActiveLevel != null)
		{
			int currLevel = MenuManager.Instance.LevelId;

			bool isCurrentLevel = false;
			int totalLevels = MenuManager.Instance.ActivePack.Levels.Count;
			for (int level = 0; level < totalLevels; level++)
			{
				DefaultGameLevel thisLevel = MenuManager.Instance.ActivePack.Levels[level];
				if (thisLevel.GameLevelId != currLevel)
				{
					if(isCurrentLevel)
					{
						index = level;
						break;
					}
				}
				else
				{
					isCurrentLevel = true;
				}
			}
		}
		return index;
	}
}
