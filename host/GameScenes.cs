// Stand-in for the single-player scene files (AICoinToss, AIGamePlay), the match field they share with the multiplayer scenes, and the play menus of the entry scene.
using System;
using UnityEngine;
using Valtelor;

public static partial class Scenes
{
	static partial void RegisterGameScenes()
	{
		EngineLoop.RegisterScene(SceneLoader.MODE_HUMAN_VS_AI, AICoinTossScene);
		EngineLoop.RegisterScene(SceneLoader.SINGLEPLAYER_GAMESCENE, AIGamePlayScene);
	}

	/// <summary>
	/// The game-mode menu (CustomMenus[0]), the single-player set-up (CustomMenus[10]: Start is
	/// SceneLoader.StartGame), the play-again menu that GameController.ExitGame names, the how-to
	/// (CustomMenus[2]) and the NGUI leaderboard (CustomMenus[3]).
	/// </summary>
	static partial void AddPlayMenus()
	{
		GameObject modes = GameField.Menu<GameModeMenu>(0);
		GameModeActions actions = modes.AddComponent<GameModeActions>();
		GameField.Text(modes, "Choose a game");
		GameField.Button(modes, "Single Player", new EventDelegate(actions, "OnClickSinglePlayer"));
		GameField.Button(modes, "Quick Play", new EventDelegate(actions, "OnClickQuickPlay"));
		GameField.Button(modes, "Tournament", new EventDelegate(actions, "OnClickTournament"));
		GameField.Button(modes, "Challenge", new EventDelegate(actions, "OnClickChallenge"));
		GameField.Button(modes, "How To", new EventDelegate(() => MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[2])));
		GameField.Button(modes, "Leaderboard", new EventDelegate(() => MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[3])));
		GameField.Button(modes, "Back", new EventDelegate(actions, "OnClickBack"));

		GameObject help = GameField.Menu<HowToMenu>(2);
		help.SetActive(false);
		HowToActions howTo = help.AddComponent<HowToActions>();
		howTo.names = new[] { "overview.mp4", "shooting.mp4" };
		howTo.videoPlayer = GameField.Part(help, "Video").AddComponent<PlayVideo>();
		help.SetActive(true);
		GameField.Button(help, "Overview", new EventDelegate(() => howTo.OnClickVideo("0")));
		GameField.Button(help, "Shooting", new EventDelegate(() => howTo.OnClickVideo("1")));
		GameField.Button(help, "Rules", new EventDelegate(() => howTo.OnClickDocument("rules.html")));
		GameField.Button(help, "Back", new EventDelegate(howTo, "OnClickBack"));
		NguiLeaderboard(3);

		GameObject setup = GameField.Menu<SinglePlayerMenu>(10);
		GameField.Text(setup, "Single Player: you against the computer");
		GameField.Button(setup, "Start", new EventDelegate(setup.AddComponent<SceneLoader>(), "StartGame"));
		GameField.Button(setup, "Back", new EventDelegate(actions, "OnClickBack"));

		GameObject again = GameField.Menu<PlayAgainMenu>(AllenexMainMenuItemIdentifers.HOCKEY_HEADS_USER_MENU_ITEM_IDENTIFIER);
		GameField.Text(again, "Game over");
		GameField.Button(again, "Play Again", new EventDelegate(again.AddComponent<SceneLoader>(), "StartGame"));
		GameField.Button(again, "Main Menu", new EventDelegate(() => MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu)));
	}

	// The NGUI leaderboard (CustomMenus[index]): tabs, points, rank, message, the list of rank item rows.
	static void NguiLeaderboard(int index)
	{
		GameObject board = new GameObject("LeaderboardActions");
		board.SetActive(false);
		LeaderboardActions leaderboard = board.AddComponent<LeaderboardActions>();
		MenuManager.Navigation.CustomMenus[index].menuName = "LeaderboardActions";
		leaderboard.pointTab = Tab(leaderboard, "Points", "OnChangePointTab");
		leaderboard.challengeTab = Tab(leaderboard, "Challenge", "OnChangeChallengeTab");
		leaderboard.tournamentTab = Tab(leaderboard, "Tournament", "OnChangeTournamentTab");
		leaderboard.points = GameField.Text(board, string.Empty);
		leaderboard.rank = GameField.Text(board, string.Empty);
		leaderboard.message = GameField.Text(board, string.Empty);
		leaderboard.grid = GameField.Part(board, "Grid").AddComponent<UIGrid>();
		leaderboard.listItemPrefab = EngineLoop.NewPrefab("RankItem");
		SetupRankItem row = leaderboard.listItemPrefab.AddComponent<SetupRankItem>();
		row.rankLabel = GameField.Text(leaderboard.listItemPrefab, string.Empty);
		row.nameLabel = GameField.Text(leaderboard.listItemPrefab, string.Empty);
		row.pointsLabel = GameField.Text(leaderboard.listItemPrefab, string.Empty);
		GameField.Button(board, "Back", new EventDelegate(leaderboard, "OnClickBack"));
		board.SetActive(true);
	}

	static UIWidget Tab(LeaderboardActions leaderboard, string text, string method)
	{
		UIToggle tab = GameField.Part(leaderboard.gameObject, text).AddComponent<UIToggle>();
		tab.group = 3;
		tab.gameObject.AddComponent<UILabel>().text = text;
		tab.onChange.Add(new EventDelegate(leaderboard, method));
		return tab.gameObject.AddComponent<UIWidget>();
	}

	/// <summary>
	/// The coin toss against the computer (DialogsActions comes with the entry scene's DialogManager).
	/// </summary>
	static void AICoinTossScene()
	{
		GameObject go = new GameObject("CoinToss");
		go.SetActive(false);
		go.AddComponent<MessageListener>();
		Coin(go.AddComponent<AICoinToss>());
		go.SetActive(true);
	}

	// What either coin toss holds: the two teams, the coin (clip "idle") with its three materials and face textures, the dialogs.
	static void Coin(CoinToss toss)
	{
		toss.leftSide_Team = new GameObject("LeftSide_Team").AddComponent<Team>();
		toss.rightSide_Team = new GameObject("RightSide_Team").AddComponent<Team>();
		toss.coin = new GameObject("Coin");
		Animation spin = toss.coin.AddComponent<Animation>();
		spin.clip = new AnimationClip { name = "idle", length = 1 };
		spin.AddClip(spin.clip, "idle");
		toss.coinMesh = new GameObject("CoinMesh");
		toss.coinMesh.AddComponent<Renderer>().materials = new Material[] { new Material(null), new Material(null), new Material(null) };
		toss.texarray = new Texture2D[] { Resources.Load<Texture2D>("Heads"), Resources.Load<Texture2D>("Tails") };
		toss.ChoiceDialogPrefab = GameField.ChoiceDialog("ChoiceDialog");
		toss.InfoDialogPrefab = GameField.InfoDialog();
	}

	/// <summary>
	/// The match against the computer: the shared field with the AI striker and blocker. The
	/// computer shoots 3 to 5 s into its turn, so there is time to place the gloves.
	/// </summary>
	static void AIGamePlayScene()
	{
		AIGameController game = (AIGameController)GameField.Build(typeof(AIGameController), typeof(AiStrikerController), typeof(AIBlockerController));
		game.minAIStrikerWait = 3;
		game.gameObject.SetActive(true);
	}
}

/// <summary>
/// The match field of AIGamePlay and MPGamePlay. World: the ball at (0, 0.5, 0), the goal mouth 7
/// wide and 2.5 high with its front at z = 11, the gloves in front of its centre, stands behind it;
/// the camera tagged MainCamera at (0, 1.5, -3) looks down +z (60° field of view). On the default
/// 1024x768 screen the ball is at (512, 120) and the goal mouth spans x 346..678, y 313..431 (its
/// centre, where the gloves wait, at 512, 372).
/// </summary>
public static class GameField
{
	/// <summary>
	/// Creates the field and returns its controller (a GameController of the given type, with
	/// MessageListener, ScoreHandler and HintExtension) on an object that is still inactive: set
	/// what else the scene needs, then SetActive(true). Striker and blocker are of the given
	/// types; everything else hangs off the controller's fields (teams LeftSide_Team and
	/// RightSide_Team, ruleController, touchListener, audioManager, cameras, HUD, dialog prefabs).
	/// </summary>
	public static GameController Build(Type controllerType, Type strikerType, Type blockerType)
	{
		GameObject go = new GameObject("GameController");
		go.SetActive(false);
		GameController game = (GameController)go.AddComponent(controllerType);
		go.AddComponent<ScoreHandler>();
		go.AddComponent<HintExtension>();

		game.shooterCamera = NewCamera("ShooterCamera", new Vector3(0, 1.5f, -3));
		game.goalieCamera = NewCamera("GoalieCamera", new Vector3(0, 1.5f, 20));
		game.goalieCamera.gameObject.AddComponent<CameraShake>();
		NewCamera("MainCamera", new Vector3(0, 1.5f, -3)).gameObject.tag = "MainCamera";

		GameObject ball = Box("Ball", new Vector3(0, 0.5f, 0), Vector3.one, false);
		ball.AddComponent<Renderer>();
		game.goalColliderObject = Box(BallController.GOAL_NAME, new Vector3(0, 1.25f, 11.5f), new Vector3(7, 2.5f, 1), true);
		GameObject gloves = Box(BallController.GLOVES_NAME, new Vector3(0, 1.25f, 11), new Vector3(1.5f, 1.2f, 0.6f), true);
		Box("Stands", new Vector3(0, 5, 16), new Vector3(60, 20, 1), false);

		game.ruleController = new GameObject("RuleController").AddComponent<RuleController>();
		game.ruleController.gameController = game;
		game.touchListener = new GameObject("TouchListener").AddComponent<iPhoneTouchListner>();
		game.touchListener.ruleController = game.ruleController;
		game.ruleController.touchListener = game.touchListener;

		GameObject sound = new GameObject("AudioManager");
		sound.AddComponent<AudioSource>();
		game.audioManager = sound.AddComponent<AudioManager>();
		game.audioManager.gameController = game;
		game.audioManager.goals = new AudioClip[] { Sound("Goal!_player_scores") };
		game.audioManager.blocks = new AudioClip[] { Sound("Saved!_The_keeper_stops_player") };
		game.audioManager.misses = new AudioClip[] { Sound("Wide!_player_misses_the_goal") };
		game.audioManager.endOfTheGame = Sound("End_of_the_game");
		game.audioManager.linesUpForPenaltyKick = Sound("player_lines_up_for_the_penalty_kick");
		game.ruleController.audioManager = game.audioManager;

		// The kicker: clip "animKick" calls TakeShot 0.2 s in, as the clip's event did.
		GameObject kicker = new GameObject("Striker");
		game.shooterAnimation = kicker.AddComponent<Animation>();
		game.shooterAnimation.AddClip(new AnimationClip { name = "idle", length = 1 }, "idle");
		AnimationClip kick = new AnimationClip { name = "animKick", length = 0.5f };
		kick.AddEvent(new AnimationEvent { functionName = "TakeShot", time = 0.2f });
		game.shooterAnimation.AddClip(kick, "animKick");
		StrikerController striker = game.strikerController = (StrikerController)kicker.AddComponent(strikerType);
		striker.gameController = game;
		striker.ruleController = game.ruleController;
		striker.animationTarget = game.shooterAnimation;
		striker.initialBallPlacement = ball.transform;
		striker.baseBallSpeed = 20;
		striker.standardShotBall = Ball("Ball", false);
		striker.unblockableShotBall = Ball("UnblockableBall", true);
		striker.colliderToStartAction = ball.GetComponent<Collider>();
		striker.identifier = new GameObject("Aim");
		striker.identifier.SetActive(false);
		striker.isTouchEnabled = true;
		game.ruleController.strikerController = striker;

		// The keeper: a touch on the goal mouth starts the move, the gloves (its identifier) jump there.
		BlockerController blocker = game.blockerController = (BlockerController)new GameObject("Keeper").AddComponent(blockerType);
		blocker.gameController = game;
		blocker.ruleController = game.ruleController;
		blocker.glovesTransform = gloves.transform;
		blocker.gloveColliders = new Collider[] { gloves.GetComponent<Collider>() };
		blocker.colliderToStartAction = game.goalColliderObject.GetComponent<Collider>();
		blocker.identifier = gloves;
		blocker.isTouchEnabled = true;

		game.touchListener.groups = new iPhoneTouchListner.ListenerGroup[]
		{
			new iPhoneTouchListner.ListenerGroup { mode = GameModes.Shooting, listeners = new Parent[] { striker } },
			new iPhoneTouchListner.ListenerGroup { mode = GameModes.Blocking, listeners = new Parent[] { blocker } },
		};

		GameObject hud = new GameObject("HUDTop");
		game.UIHUDTop = hud.AddComponent<UIPanel>();
		UILabel turns = Text(hud, string.Empty);
		game.leftSide_Team = NewTeam("LeftSide_Team", game, hud, turns, "Home");
		game.rightSide_Team = NewTeam("RightSide_Team", game, hud, turns, "Away");
		game.UILeftTeamLogo = Part(hud, "LeftLogo").AddComponent<UISprite>();
		game.UIRightTeamLogo = Part(hud, "RightLogo").AddComponent<UISprite>();
		game.UILeftTeamFootball = Part(hud, "LeftFootball").AddComponent<UISprite>();
		game.UIRightTeamFootball = Part(hud, "RightFootball").AddComponent<UISprite>();
		game.messageLabel = Text(hud, string.Empty);
		game.UIButtonPause = Button(hud, "Pause", new EventDelegate(game, "OnClickPause"));
		game.UIButtonCheat = Button(hud, "Unblockable Shot", new EventDelegate(game, "OnCheatButtonClicked"));

		game.ChoiceDialogPrefab = ChoiceDialog("ChoiceDialog");
		game.QuitDialogPrefab = ChoiceDialog("QuitDialog");
		game.InfoDialogPrefab = InfoDialog();
		game.EndQuarterDialogPrefab = EndQuarterDialog();
		return game;
	}

	/// <summary>
	/// A menu of the entry scene as CustomMenus[index] (named after T, which MenuNavigation shows
	/// and hides as a whole).
	/// </summary>
	public static GameObject Menu<T>(int index) where T : ScenePanel
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.AddComponent<T>();
		MenuManager.Navigation.CustomMenus[index].menuName = typeof(T).Name;
		return go;
	}

	/// <summary>
	/// A message and two buttons for PauseDialogActions (coin toss calls, pause, quit); a button
	/// closes the dialog and posts its choice.
	/// </summary>
	public static GameObject ChoiceDialog(string name)
	{
		GameObject prefab = EngineLoop.NewPrefab(name);
		PauseDialogActions choice = prefab.AddComponent<PauseDialogActions>();
		choice.messageLabel = Text(prefab, string.Empty);
		choice.choiceOneButton = Button(prefab, "ChoiceOne", prefab, "OnClickChoiceOne", true);
		choice.choiceOneLabel = choice.choiceOneButton.GetComponent<UILabel>();
		choice.choiceTwoButton = Button(prefab, "ChoiceTwo", prefab, "OnClickChoiceTwo", true);
		choice.choiceTwoLabel = choice.choiceTwoButton.GetComponent<UILabel>();
		return prefab;
	}

	public static GameObject InfoDialog()
	{
		GameObject prefab = EngineLoop.NewPrefab("InfoDialog");
		InfoDialogActions info = prefab.AddComponent<InfoDialogActions>();
		info.messageLabel = Text(prefab, string.Empty);
		info.button = Button(prefab, "OK", prefab, "OnDismissed", false);
		info.buttonLabel = info.button.GetComponent<UILabel>();
		return prefab;
	}

	// The stats table: a caption, then the left and right values, per row.
	static GameObject EndQuarterDialog()
	{
		GameObject prefab = EngineLoop.NewPrefab("EndQuarterDialog");
		EndQuarterDialogActions stats = prefab.AddComponent<EndQuarterDialogActions>();
		stats.Title = Text(prefab, string.Empty);
		stats.LTeamName = Text(prefab, string.Empty);
		stats.RTeamName = Text(prefab, string.Empty);
		stats.LTeamLogo = Part(prefab, "LeftLogo").AddComponent<UISprite>();
		stats.RTeamLogo = Part(prefab, "RightLogo").AddComponent<UISprite>();
		Text(prefab, "Shots");
		stats.LShots = Text(prefab, string.Empty);
		stats.RShots = Text(prefab, string.Empty);
		Text(prefab, "Blocks");
		stats.LBlocks = Text(prefab, string.Empty);
		stats.RBlocks = Text(prefab, string.Empty);
		Text(prefab, "Block %");
		stats.LBlocksAcc = Text(prefab, string.Empty);
		stats.RBlocksAcc = Text(prefab, string.Empty);
		Text(prefab, "Goals");
		stats.LGoals = Text(prefab, string.Empty);
		stats.RGoals = Text(prefab, string.Empty);
		Text(prefab, "Goal %");
		stats.LGoalAcc = Text(prefab, string.Empty);
		stats.RGoalAcc = Text(prefab, string.Empty);
		stats.BackButton = Button(prefab, "Back", prefab, "OnClickBack", false);
		stats.BackButtonLabel = stats.BackButton.GetComponent<UILabel>();
		return prefab;
	}

	static Team NewTeam(string name, GameController game, GameObject hud, UILabel turns, string caption)
	{
		Team team = new GameObject(name).AddComponent<Team>();
		team.gameController = game;
		Text(hud, caption);
		team.UITeamScore = Text(hud, "0");
		team.UIGameTurns = turns;
		return team;
	}

	static Camera NewCamera(string name, Vector3 position)
	{
		Camera camera = new GameObject(name).AddComponent<Camera>();
		camera.transform.position = position;
		return camera;
	}

	static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	// A shot's ball: it reports the goal, the gloves (unless unblockable) or leaving the field.
	static GameObject Ball(string name, bool unblockable)
	{
		GameObject prefab = EngineLoop.NewPrefab(name);
		prefab.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
		prefab.AddComponent<Rigidbody>();
		prefab.AddComponent<BallController>().unblockable = unblockable;
		return prefab;
	}

	// The clip's name is what AudioManager flashes ("player" becomes the shooter's name).
	static AudioClip Sound(string name)
	{
		return new AudioClip { name = name, length = 2 };
	}

	public static GameObject Part(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static UILabel Text(GameObject parent, string text)
	{
		UILabel label = Part(parent, "Label").AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	public static UIButton Button(GameObject parent, string text, EventDelegate onClick)
	{
		UIButton button = Part(parent, text).AddComponent<UIButton>();
		button.gameObject.AddComponent<UILabel>().text = text;
		button.onClick.Add(onClick);
		return button;
	}

	// A prefab's button: its target is part of the prefab, so a copy calls the copy.
	static UIButton Button(GameObject prefab, string text, GameObject target, string method, bool closes)
	{
		UIButton button = Part(prefab, text).AddComponent<UIButton>();
		button.gameObject.AddComponent<UILabel>().text = text;
		ButtonMessage message = button.gameObject.AddComponent<ButtonMessage>();
		message.target = target;
		message.functionName = method;
		message.closes = closes;
		return button;
	}
}

/// <summary>
/// NGUI's button message as the prefabs use it: on click, sends functionName to target (closing
/// target first when the button closes its dialog).
/// </summary>
public class ButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public bool closes;

	void OnClick()
	{
		if (closes)
			Destroy(target);
		target.SendMessage(functionName);
	}
}

/// <summary>
/// A menu panel of the scene, shown and hidden as a whole by MenuNavigation.
/// </summary>
public class ScenePanel : MonoBehaviour, IMenuVisibilty
{
	public virtual void OnShow()
	{
	}

	public void OnHide()
	{
	}
}

public class GameModeMenu : ScenePanel
{
}

public class PlayAgainMenu : ScenePanel
{
}

public class HowToMenu : ScenePanel
{
}

/// <summary>
/// The single-player set-up: the player (their team name, league and logo, or the account's display name)
/// on the left, the computer on the right.
/// </summary>
public class SinglePlayerMenu : ScenePanel
{
	public override void OnShow()
	{
		string name = PlayerPrefs.GetString("name");
		UserProfile profile = MenuManager.Instance.profiles.currentProfile;
		PlayerPrefs.SetString("L_USER_NAME", name != string.Empty || profile == null ? name : profile.profileInfo.display);
		PlayerPrefs.SetString("L_USER_LEAGUE", PlayerPrefs.GetString("leagueIndex"));
		PlayerPrefs.SetString("L_USER_LOGO", PlayerPrefs.GetString("teamLogo"));
		PlayerPrefs.SetString("R_USER_NAME", "Computer");
	}
}
