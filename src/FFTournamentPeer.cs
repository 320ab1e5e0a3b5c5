/*
 * Matches two tournament players over the peer network. Each side sends its tournament and match
 * ids, participant flag, own account id and team details. The receiver disconnects peers whose
 * mode, tournament or match differ, and accepts a participant only when the sent account id equals
 * its configured opponent. It then stores both players' details as left and right gameplay
 * variables, with the higher account id hosting, and hands the peer to FFReConnectionMgr before
 * running peerStartedGame as a coroutine.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Playfield;

public sealed class FFTournamentPeer : FFClientPeer
{
  /// <summary>
  /// Keys shared by sending and matching, so both sides must use the same strings.
  /// </summary>
  private const string TOURNAMENT_ID = "Tournament ID";
  private const string MATCH_ID = "Match ID";
  private const string OPPONENT_ID = "Opponent ID";
  private const string PARTICIPANT = "Participant";

  private BaseTournamentSettings m_Settings;
  private bool m_IsViewing;
  
  public FFTournamentPeer( BaseTournamentSettings settings, bool viewing)
  {
    m_Settings = settings;
    m_IsViewing = viewing;
  }
  
  //Set game mode in Init()
  protected override void initAction() {
    base.initAction();
    FFUtility.SaveMultiplayerTypeToStorage(FFMPlayerType.kFFTournamentPlayer);
  }
  
  protected override void activatePeerAction() {
    SingletonScript<FFPFController>.Instance.activateTournament(m_Settings);
  }


  /// <summary>
  /// Ids arrive as strings from sendSettingsToHost and are parsed back with Convert.ToInt64. A
  /// missing key makes the dictionary indexer throw KeyNotFoundException rather than return false.
  /// </summary>
  protected override bool matchSettings(Dictionary<string, object> gameSettings) {
    if(gameSettings.IsNull()) {
      return false;
    }
    if(m_Settings.IsNull()) {
      Playfield.Log.t("FFTournamentPeer", "Settings are not set while trying to matchmake.");
      return false;
    }

    FFMPlayerType gameMode = (FFMPlayerType)Convert.ToInt32(gameSettings["MP_GAME_MODE"]);
    if(gameMode != FFMPlayerType.kFFTournamentPlayer) {
      Playfield.Log.t("FFTournamentPeer", "Can not match with any player type other than tournament player");
      return false;
    }
    
    long tournamentId = Convert.ToInt64(gameSettings[TOURNAMENT_ID]);
    if(m_Settings.TournamentId != tournamentId) {
      return false;
    }

    long matchId = Convert.ToInt64(gameSettings[MATCH_ID]);
    if(m_Settings.MatchId != matchId) {
      return false;
    }

    return true;
  }

  protected override void sendSettingsToHost(string peerId) {
    Dictionary<string, object> gameSettings = new Dictionary<string, object>();
    gameSettings[TOURNAMENT_ID] = m_Settings.TournamentId.ToString();
    gameSettings[MATCH_ID] = m_Settings.MatchId.ToString();
    // 1 marks a player and 0 a viewer. Only players add OPPONENT_ID, holding their own account id,
    // which the receiver compares with its configured OpponentId.
    gameSettings[PARTICIPANT] = (m_IsViewing ? 0 : 1);
    if(!m_IsViewing) {
      Valtelor.UserProfile profile = MenuManager.Instance.profiles.currentProfile;
      gameSettings[OPPONENT_ID] = profile.accountId.ToString();
    }
    gameSettings["PEER_NAME"] = GetDisplayName();
    gameSettings["PEER_LEAGUE"] = GetLeague();
    gameSettings["PEER_LOGO"] = GetLogo();
    // Sent as an int to match the Convert.ToInt32 cast in matchSettings.
    gameSettings["MP_GAME_MODE"] = (int)FFMPlayerType.kFFTournamentPlayer;

    PFPortableData portableData = PFPortableData.PortableData();
    portableData.AddItem(gameSettings);

    FFMessage msg = new FFMessage();
    msg.messageData = portableData;
    msg.peerID = peerId;
    // The selector names matchSettingMsg, the handler that reads the dictionary back from
    // Items[0].
    msg.selector = "matchSettingMsg";
    SingletonScript<FFPFController>.Instance.sendMessage(msg);
  }

  protected override void matchSettingMsg(PFPortableData data, string peerId) {

    Dictionary<string, object> gameSettings = data.Items[0] as Dictionary<string, object>;

    bool validSetting = matchSettings(gameSettings);
    if(!validSetting) {
      Debug.LogWarning("Disconnecting peer - Tournament Settings do not match with peer: " + peerId);
      SingletonScript<FFPFController>.Instance.disconnectWithPeer(peerId);
      // Marks the network available again so searching continues. The peer goes on rejectedPeers
      // only if it had already connected.
      SingletonScript<PFNetworkScript>.Instance.Available = true;
      if(peerState == Playfield.PFPeerState.kPFPeerStateConnected) {
        rejectedPeers.Add(peerId);
      }
      return;
    }

    // Convert.ToBoolean turns 1 into true and 0 into false, and viewers fall through to the empty
    // branch where nothing happens.
    bool isUserParticitpant = Convert.ToBoolean(gameSettings[PARTICIPANT]);
    if(isUserParticitpant) {
      long opponentId = Convert.ToInt64(gameSettings[OPPONENT_ID]);
      if(opponentId == m_Settings.OpponentId) {
        // Only the first accepted opponent proceeds. Once FFReConnectionMgr holds a peer id, later
        // matches are logged and ignored.
        if(SingletonScript<FFReConnectionMgr>.Instance.connectedPeerId == null) {
          string username = GetDisplayName();
          string league = GetLeague();
          string logo = GetLogo();
          
          string peerUsername = (string)gameSettings["PEER_NAME"];

          string peerLeague;
          if(gameSettings.ContainsKey("PEER_LEAGUE")) {
            peerLeague = (string)gameSettings["PEER_LEAGUE"];
          }
          else {
            // PEER_LEAGUE is optional, and a random league is used when it is absent.
            peerLeague = SingletonScript<MascotAtlasHelper>.Instance.GetRandomLeagueIndex();
          }
          string peerLogo = (string)gameSettings["PEER_LOGO"];
          
          long peerAccountId = opponentId;
          long myId = MenuManager.Instance.profiles.currentProfile.accountId;
          UserProfileData peerProfile = new UserProfileData(peerUsername, peerLeague, peerLogo);

          // Both sides compare the same two ids, so host choice needs no extra message. With ids
          // 500 and 200, the 500 side hosts and stores itself under L_, while the 200 side becomes
          // client and stores itself under R_. Equal ids put both sides in the client branch.
          if(myId > peerAccountId) {
            Log.t("FFTournamentPeer", "Starting as host");
            FFUtility.SetGamePlayHost(true);
            FFUtility.SetGamePlayStringVar("L_USER_NAME", username);
            FFUtility.SetGamePlayStringVar("L_USER_LEAGUE", league);
            FFUtility.SetGamePlayStringVar("L_USER_LOGO", logo);
            FFUtility.SetGamePlayStringVar("L_USER_ID", myId.ToString());
            FFUtility.SetGamePlayStringVar("R_USER_NAME", peerUsername);
            FFUtility.SetGamePlayStringVar("R_USER_LEAGUE", peerLeague);
            FFUtility.SetGamePlayStringVar("R_USER_LOGO", peerLogo);
            FFUtility.SetGamePlayStringVar("R_USER_ID", peerAccountId.ToString());
          }
          else {
            Log.t("FFTournamentPeer", "Starting as client");
            FFUtility.SetGamePlayHost(false);
            FFUtility.SetGamePlayStringVar("R_USER_NAME", username);
            FFUtility.SetGamePlayStringVar("R_USER_LEAGUE", league);
            FFUtility.SetGamePlayStringVar("R_USER_LOGO", logo);
            FFUtility.SetGamePlayStringVar("R_USER_ID", myId.ToString());
            FFUtility.SetGamePlayStringVar("L_USER_NAME", peerUsername);
            FFUtility.SetGamePlayStringVar("L_USER_LEAGUE", peerLeague);
            FFUtility.SetGamePlayStringVar("L_USER_LOGO", peerLogo);
            FFUtility.SetGamePlayStringVar("L_USER_ID", peerAccountId.ToString());
          }


          if(delegator.IsNotNull()) {
            delegator.activeProfile(peerProfile);
          }
          else {
            Log.t("FFTournamentPeer", "No delegator set");
          }

          FFReConnectionMgr reConnectMgr = SingletonScript<FFReConnectionMgr>.Instance;
          // Storing the peer here makes the check above reject later matches. The coroutine runs
          // through the manager's own StartCoroutine.
          reConnectMgr.startReconnectionMgrWithPeer(peerId);    
          SingletonScript<FFReConnectionMgr>.Instance.StartCoroutine(peerStartedGame(peerId));  
        }
        else {
          Log.t("FFTournamentPeer", "Couldn't make match because a user is already set.");
        }
      }
      else {
        Log.t("FFTournamentPeer", "User ({0}) claimed they were a participant but their id does not match", (string)gameSettings["PEER_NAME"]);
      }
    }
    else {
    }
  }

  
  private string GetDisplayName() {
    return MenuManager.Instance.profiles.currentProfile.profileInfo.getDisplay();
  }

  /// <summary>
  /// League and logo come from FFPFController's active profile, while the display name comes from
  /// MenuManager's current profile.
  /// </summary>
  private string GetLeague() {
    UserProfileData myProfileData = SingletonScript<FFPFController>.Instance.GetActiveProfile();
    return myProfileData.pTeamLeague;
  }

  private string GetLogo() {
    UserProfileData myProfileData = SingletonScript<FFPFController>.Instance.GetActiveProfile();
    return myProfileData.pTeamLogo;
  }
}
