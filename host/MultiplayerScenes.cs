// Stand-in for the multiplayer scene files (MPCoinToss, MPGamePlay) and the editor-made matchmaking and tournament menus of the entry scene.
using System.Linq;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses.Games;

public static partial class Scenes
{
	static partial void RegisterMultiplayerScenes()
	{
		EngineLoop.RegisterScene(SceneLoader.MODE_MULTI, MPCoinTossScene);
		EngineLoop.RegisterScene(SceneLoader.MULTIPLAYER_GAMESCENE, MPGamePlayScene);
	}

	static partial void AddMultiplayerMenus()
	{
		Inactive("QuickPlayMenu").AddComponent<QuickPlayMenu>().gameObject.SetActive(true);
		Inactive("TournamentMenu").AddComponent<TournamentMenu>().gameObject.SetActive(true);
		MenuManager.Navigation.CustomMenus[12].menuName = "QuickPlayMenu";
		MenuManager.Navigation.CustomMenus[14].menuName = "TournamentMenu";
		// The network singletons are made on first use; their factories (made with the first menu scene of a run) give them the session and the lost-connection dialog.
		if (GameObject.Find("NetworkFactories") != null)
			return;
		GameObject factories = new GameObject("NetworkFactories");
		Object.DontDestroyOnLoad(factories);
		PlayfieldSettings settings = ScriptableObject.CreateInstance<PlayfieldSettings>();
		factories.AddComponent<PlayfieldManagerFactoryScript>().settings = settings;
		FFPFControllerFactoryScript controller = factories.AddComponent<FFPFControllerFactoryScript>();
		controller.settings = settings;
		controller.connectionTimeout = 10;
		controller.lostConnectionPrefab = DialogPrefab("LostConnectionDialog", "OK");
		factories.GetComponent<PlayfieldManagerFactoryScript>().Register();
		controller.Register();
	}

	/// <summary>
	/// The networked coin toss: MPCoinToss with the two teams, the coin (clip "idle") and the choice
	/// dialog, and the MessageHandler (listener 0: the toss) and MPTeamController that carry it to
	/// the other device.
	/// </summary>
	static void MPCoinTossScene()
	{
		GameObject go = Inactive("CoinToss");
		MPCoinToss toss = go.AddComponent<MPCoinToss>();
		Coin(toss);
		toss.messageSender = Relay(go, toss);
		toss.teamController = TeamSides(go, toss.leftSide_Team, toss.rightSide_Team);
		go.SetActive(true);
	}

	/// <summary>
	/// The networked match: the shared field with MPGameController and MPStrikerController
	/// (listeners 0 and 1 of the MessageHandler), the pause dialog of GameplayMenuActions, and the
	/// wait, lost-connection and retry alerts of MultiplayerDialogActions.
	/// </summary>
	static void MPGamePlayScene()
	{
		MPGameController game = (MPGameController)GameField.Build(typeof(MPGameController), typeof(MPStrikerController), typeof(BlockerController));
		MPStrikerController striker = (MPStrikerController)game.strikerController;
		game.messageSender = striker.messageSender = Relay(game.gameObject, game, striker);
		game.teamController = striker.teamController = TeamSides(game.gameObject, game.leftSide_Team, game.rightSide_Team);
		game.touchListner = game.touchListener;

		GameObject menus = Inactive("GameplayMenus");
		GameObject pause = new GameObject("PauseDialog");
		PauseDialogActions dialog = pause.AddComponent<PauseDialogActions>();
		dialog.messageLabel = GameField.Text(pause, string.Empty);
		dialog.choiceOneButton = GameField.Button(pause, "ChoiceOne", new EventDelegate(dialog, "OnClickChoiceOne"));
		dialog.choiceOneLabel = dialog.choiceOneButton.GetComponent<UILabel>();
		dialog.choiceTwoButton = GameField.Button(pause, "ChoiceTwo", new EventDelegate(dialog, "OnClickChoiceTwo"));
		dialog.choiceTwoLabel = dialog.choiceTwoButton.GetComponent<UILabel>();
		menus.AddComponent<GameplayMenuActions>().pauseDialog = dialog;
		game.PauseDialogPrefab = pause;
		MultiplayerDialogActions alerts = menus.AddComponent<MultiplayerDialogActions>();
		alerts.waitAlert = Alert(FFMessageHandler.WAIT_FOR_OTHER_PLAYERS);
		alerts.lostConnAlert = Alert(FFMessageHandler.LOST_CONNECTION_WITH_PLAYER);
		alerts.retryConnAlert = (GameObject)Object.Instantiate(DialogPrefab("RetryConnectionDialog", "Quit", "Continue"));
		alerts.retryConnAlert.SetActive(false);
		menus.SetActive(true);
		game.gameObject.SetActive(true);
	}

	// The MessageHandler of a scene; both devices list the same listeners in the same order.
	static MessageHandler Relay(GameObject go, params Parent[] listeners)
	{
		MessageHandler handler = go.AddComponent<MessageHandler>();
		handler.messageListners = listeners;
		return handler;
	}

	static MPTeamController TeamSides(GameObject go, Team left, Team right)
	{
		MPTeamController teams = go.AddComponent<MPTeamController>();
		teams.leftSideTeam = left;
		teams.rightSideTeam = right;
		return teams;
	}

	static GameObject Alert(string text)
	{
		GameObject alert = new GameObject("Alert");
		GameField.Text(alert, text);
		alert.SetActive(false);
		return alert;
	}
}

/// <summary>
/// The quick-play matchmaking screen (CustomMenus[12]): the Playfield status of the quick-play
/// client that the game-mode menu started; Cancel takes the device off the network and goes back.
/// </summary>
[RequireComponent(typeof(MessageListener))]
public class QuickPlayMenu : MonoBehaviour
{
	private string status;

	void Awake()
	{
		enabled = false;
		GetComponent<MessageListener>().AddMessageAction("Playfield Status", mp => status = StatusText(mp));
	}

	void OnEnable()
	{
		status = StatusText(null);
	}

	/// <summary>
	/// The "Playfield Status" codes that FFClientPeer posts, in words.
	/// </summary>
	public static string StatusText(MessageParams mp)
	{
		int code = mp == null ? 0 : mp.GetParameter<int>("status");
		string peer = mp == null ? null : mp.GetParameter<string>("peerId");
		string name = peer == null ? string.Empty : SingletonScript<FFPFController>.Instance.getPeerName(peer);
		switch (code)
		{
		case 1:
			return "Playfield Status 1: connecting to " + name;
		case 2:
			return "Playfield Status 2: " + name + " is connecting";
		case 3:
			return "Playfield Status 3: sending the match settings to " + name;
		case 4:
			return "Playfield Status 4: match found, starting the game";
		case 255:
			return "Playfield Status 255: looking again";
		default:
			return "Playfield Status 0: looking for a player nearby";
		}
	}

	void OnGUI()
	{
		GUI.Label(new Rect(20, 20, 440, 30), "Quick Play");
		GUI.Label(new Rect(20, 60, 440, 30), status);
		if (GUI.Button(new Rect(20, 100, 140, 40), "Cancel"))
		{
			SingletonScript<FFPFController>.Instance.deactivateNetwork();
			MenuManager.Navigation.NavigateBack();
		}
	}
}

/// <summary>
/// The tournament screen (CustomMenus[14]): TournamentSingleton's tournaments of the chosen filter;
/// a tournament shows the player's record, Join (an invite) while the player has none, and its
/// rounds' matches; a match starts TournamentSingleton.PlayMatch, which finds the opponent and
/// looks for that player on the network.
/// </summary>
[RequireComponent(typeof(MessageListener))]
public class TournamentMenu : MonoBehaviour
{
	private static readonly string[] FILTERS = { "UPCOMING", "ACTIVE", "PAST" };
	private string filter = FILTERS[0];
	private MissionResponse selected;
	private string status;
	private bool searching;

	void Awake()
	{
		enabled = false;
		GetComponent<MessageListener>().AddMessageAction("Playfield Status", mp => status = searching ? QuickPlayMenu.StatusText(mp) : status);
	}

	void OnEnable()
	{
		TournamentSingleton.Instance.Updated += OnUpdated;
		ValtelorAPI.onCreateMissionInviteSuccess += OnJoined;
		selected = null;
		searching = false;
		status = "Loading...";
		Refresh();
	}

	void OnDisable()
	{
		if (TournamentSingleton.InstanceExists())
			TournamentSingleton.Instance.Updated -= OnUpdated;
		ValtelorAPI.onCreateMissionInviteSuccess -= OnJoined;
	}

	void Refresh()
	{
		TournamentSingleton.Instance.FindTournaments(filter);
		TournamentSingleton.Instance.FindRounds();
	}

	void OnUpdated(string error)
	{
		FFTournamentSettings match = TournamentSingleton.Instance.CurrentSettings as FFTournamentSettings;
		if (error != null)
			status = error;
		else if (searching && match != null)
			status = "Your opponent is " + match.OpponentName + ": looking for them nearby";
		else
			status = string.Empty;
	}

	void OnJoined(MissionResponse tournament)
	{
		selected = tournament;
		status = "You joined " + tournament.title;
	}

	void OnGUI()
	{
		TournamentSingleton tournaments = TournamentSingleton.Instance;
		GUI.Label(new Rect(20, 20, 440, 30), "Tournaments");
		for (int i = 0; i < FILTERS.Length; i++)
		{
			if (GUI.Button(new Rect(20 + i * 150, 60, 140, 30), FILTERS[i].Substring(0, 1) + FILTERS[i].Substring(1).ToLower()))
			{
				filter = FILTERS[i];
				selected = null;
				Refresh();
			}
		}
		float y = 100;
		if (selected == null)
		{
			foreach (MissionResponse tournament in tournaments.Tournaments)
			{
				if (GUI.Button(new Rect(20, y, 440, 30), tournament.title))
					selected = tournament;
				y += 40;
			}
		}
		else
		{
			int[] record = tournaments.GetRecord(selected.missionId, 0);
			GUI.Label(new Rect(20, y, 440, 30), selected.title + ": " + selected.description);
			GUI.Label(new Rect(20, y + 40, 440, 30), string.Format("Won {0}, lost {1}, tied {2}", record[0], record[1], record[2]));
			y += 80;
			if (string.IsNullOrEmpty(selected.inviteStatus) && GUI.Button(new Rect(20, y, 140, 30), "Join"))
				APIHandler.Instance.MakeAPIRequest(new CreateMissionInviteRequest(selected.missionId));
			y += 40;
			foreach (TournamentSingleton.TournamentRound round in tournaments.Rounds.Where(r => r.missionId == selected.missionId))
			{
				for (int i = 0; i < round.matchIds.Count; i++)
				{
					if (GUI.Button(new Rect(20, y, 440, 30), round.title + " Match " + (i + 1)))
					{
						searching = true;
						status = "Finding your opponent...";
						tournaments.PlayMatch(selected, round, round.matchIds[i]);
					}
					y += 40;
				}
			}
		}
		GUI.Label(new Rect(20, y, 440, 30), status);
		if (GUI.Button(new Rect(20, y + 40, 140, 40), "Back"))
		{
			SingletonScript<FFPFController>.Instance.deactivateNetwork();
			searching = false;
			if (selected != null)
				selected = null;
			else
				MenuManager.Navigation.NavigateBack();
		}
	}
}
