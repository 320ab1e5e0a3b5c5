using Playfield;

/// <summary>
/// The kind of multiplayer game a device is looking for. Its name is the part after "_" of a peer
/// id, and its number travels as MP_GAME_MODE in the match settings.
/// </summary>
public enum FFMPlayerType
{
	kFFNoGameMode,
	kFFQuickPlayer,
	kFFHostPlayer,
	kFFJoinPlayer,
	kFFTournamentPlayer
}

public enum FFMessageType
{
}

/// <summary>
/// Marks the receiver of queued peer messages (FFMessageHandler).
/// </summary>
public interface FFMessageQueueDelegator
{
}

public interface FFReConnectionMgrDelegator
{
	void reconnectionWithPeerFailed(string peerID);
	void reconnectionWithPeerSucceeded(string peerID);
	void displayAlertForPeerDisconnedted();
	void againStartTheSameGame();
}

/// <summary>
/// Told about the match a peer made: the opponent's profile, then that the game can start.
/// </summary>
public interface FFPeerDelegator
{
	void activeProfile(UserProfileData peerProfile);
	void peerCompletedTask();
}
