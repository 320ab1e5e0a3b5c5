/*
 * Quick-play client for tournaments. It builds FFTournamentPeer objects with the stored settings
 * and viewing flag, and appends _kFFTournamentPlayer to peer ids, which
 * FFReConnectionMgr.getGameStatusFromPeerId reads back as the player type.
 */
using UnityEngine;
using Playfield;

public class FFTournamentClient : FFQuickPlayClient 
{
  protected BaseTournamentSettings m_Settings;
  protected bool m_IsViewing;
  //Constructor
  public FFTournamentClient(BaseTournamentSettings settings): this(settings, false){
  }
  
  public FFTournamentClient( BaseTournamentSettings settings, bool isViewing)
  {
    m_Settings = settings;
    m_IsViewing = isViewing;
  }

  protected override FFPeer GeneratePeer()
  {
    return new FFTournamentPeer(m_Settings, m_IsViewing);
  }

  protected override string ModifyPeerID (string peerId)
  {
    peerId = peerId + "_" + FFMPlayerType.kFFTournamentPlayer;
    return peerId;
  }
}
