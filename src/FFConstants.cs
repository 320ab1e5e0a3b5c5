/// <summary>
/// String keys for PlayerPrefs and message fields; changing a persisted key's text orphans values
/// already stored on devices.
/// </summary>
public class FFConstants
{
    /// <summary>
    /// PlayerPrefs key holding all profiles as one JSON array.
    /// </summary>
    public const string USER_PROFILES_ARRAY = "FF PROFILES ARRAY";
    /// <summary>
    /// Limits used elsewhere for profile and team logo counts.
    /// </summary>
    public const int MAX_PROFILES = 4;
    public const int MAX_TEAM_LOGOS = 6;

    /// <summary>
    /// Format string; for example index 3 gives "team_logo3".
    /// </summary>
    public const string TEAM_LOGO_STRING = "team_logo{0}";

    //the different network parameters we send across to other players in online or bluetooth mode of play.
    // names are straightforward
    public const string USER_NAME = "name";
    /// <summary>
    /// Each value is the field name in messages between players, so both sides must use the same
    /// text.
    /// </summary>
    public const string USER_LEAGUE_INDEX = "leagueIndex";
    public const string USER_TEAM_LOGO = "teamLogo";

    // - Indicate whether user status should be checked for (possible values 0,1,2. are itemized in
    // Network Controllers). If 0 then the normal logo message is send. IF 1 or 2 then special message regarding
    // status change (ready / notReady) is sent across
    public const string USER_STATUS = "status";
    //persisted game mode. Possible values are FFMP_BLUETOOTH and FFMP_ONLINE
    public const string MP_GAME_MODE = "MP_GAME_MODE";

    //Playerprefs key under which we store the network connectivity of the device as found when entering
    //player options screen.
    public const string NETWORK_CON = "NETWORK_CON";

    // these are the keys under which properties of the other player is persisted on my local device
    // while playing against them online as well as AI based off of their values.
    public const string PEER_NAME = "PEER_NAME";
    /// <summary>
    /// Persisted opponent values, also used to drive AI play.
    /// </summary>
    public const string PEER_LEAGUE= "PEER_LEAGUE";
    public const string PEER_LOGO = "PEER_LOGO";
    //The unique uniqueid_advertisingid of the opponent player.
    public const string PEER_HASH_KEY = "PEER_HASH_KEY";
    //If the local user has initated creation of new game flow or not.
    public const string L_USER_HOST = "L_USER_HOST";
    //If the user can skip plays with a replay request. Set to 0 on create game, depends on message received in tournament,
    //set to 1 when locked in tournament
    public const string REPLAY_REQUEST = "REPLAY_REQUEST";
    // these are the playerprefs keys under which properties of the local player is stored, to be passed to the opponent
    //player. ie local user
    public const string L_USER_NAME = "L_USER_NAME";
    /// <summary>
    /// Local player values kept in PlayerPrefs and passed to the opponent.
    /// </summary>
    public const string L_USER_LEAGUE = "L_USER_LEAGUE";
    public const string L_USER_LOGO = "L_USER_LOGO";
    public const string L_USER_TOTAL_PLAY = "L_USER_TOTAL_PLAY";
    public const string L_USER_ACCURACY = "L_USER_ACCURACY";
    public const string L_USER_POINTS= "L_USER_POINTS";
    public const string L_USER_TURNOVERS= "L_USER_TURNOVERS";
    public const string L_USER_PUNTS = "L_USER_PUNTS";
    public const string L_USER_FIELD_GOALS= "L_USER_FIELD_GOALS";
    public const string L_USER_CONVERSIONS = "L_USER_CONVERSIONS";
    public const string L_USER_ID = "L_USER_ID";

    //keys under which properties persisted on local device of the player onn the remote opponent device
    //But while playing against online user this info is fetched as a message from platform.

    public const string R_USER_NAME = "R_USER_NAME";
    /// <summary>
    /// Remote player values stored on this device.
    /// </summary>
    public const string R_USER_LEAGUE = "R_USER_LEAGUE";
    public const string R_USER_LOGO = "R_USER_LOGO";
    public const string R_USER_TOTAL_PLAY = "R_USER_TOTAL_PLAY";
    public const string R_USER_ACCURACY = "R_USER_ACCURACY";
    public const string R_USER_POINTS= "R_USER_POINTS";
    public const string R_USER_TURNOVERS= "R_USER_TURNOVERS";
    public const string R_USER_PUNTS = "R_USER_PUNTS";
    public const string R_USER_FIELD_GOALS= "R_USER_FIELD_GOALS";
    public const string R_USER_CONVERSIONS = "R_USER_CONVERSIONS";
    public const string R_USER_ID = "R_USER_ID";

    //the number of players on a team could be pros (11 or 12), lite 5, youth 7
    public const string NO_OF_PLAYERS = "NO_OF_PLAYERS";
    //if in endless mode the number of plays per period defaults to PLAYS_PER_QUARTER_DEFAULT or a trial timeout.
    //It may also be what is set by brand admin server side in config of lite or pro,
    //and be available if present on server side config. Currently we are defaulting it to 5.
    public const string PLAYS_PER_PERIOD= "PLAYS_PER_PERIOD";
    //the play damper for lite mode set by brand admin on side
    public const int PLAYS_PER_QUARTER_DEFAULT_LITE = 5;
    //the play damper for pro mode set by brand admin in server side
    public const int PLAYS_PER_QUARTER_DEFAULT_PRO = 5;

    //scene management and game play state and game data transferent constants
    public const string PLAY_CALL = "PLAY_CALL";

    /// <summary>
    /// Values of these constants are matched as strings by dice and choice scene code, so they must
    /// stay in step with it.
    /// </summary>
    public const string OFFENSE = "Offense";
    public const string DEFENSE = "Defense";

    //sound and music values of check of persisted values for these. This is set in a different menu where in user
    //changes options for sound on the options screen.
    public const string SOUND_VALUE = "SOUND_VALUE";
    public const string MUSIC_VALUE = "MUSIC_VALUE";

    //set by user to increase or lower amplitude of movement for the mike on Y, X axis
    public const string X_DEVIATION = "X_RANGE";
    public const string Y_DEVIATION = "Y_RANGE";

    //the various skill levels that brand admin can set or the user on options screen as well as skill info passed 
    //across during online channel creation if in MP1 mode.
    public const string PLAYER_SKILL_LEVEL = "PLAYER_SKILL_LEVEL";
    /// <summary>
    /// Separate skill settings per mode, kept as independent PlayerPrefs keys.
    /// </summary>
    public const string AI_SKILL_LEVEL = "AI_SKILL_LEVEL";
    public const string MP_DIFFICULTY_LEVEL = "MP_DIFFICULTY_LEVEL";
    public const string CHALL_DIFFICULTY_LEVEL = "CHALL_DIFFICULTY_LEVEL";
    public const string TOURN_DIFFICULTY_LEVEL = "TOURN_DIFFICULTY_LEVEL";

    //dice scene values
    public const string DICE_VALUE = "diceValue";
    public const string LEFT = "Left";
    public const string RIGHT = "Right";
    public const string AREAS = "areas";
    public const string PLAY = "play";
    public const string ZONE = "zone";
    public const string TD = "TD";
    public const string PUNT = "Punt";
    public const string DICE_1_TOP_FACE_VAL = "dice1TopFaceVal";
    public const string DICE_2_TOP_FACE_VAL = "dice2TopFaceVal";


    //choice scene values
    public const string CHOICE = "Choice";
    /// <summary>
    /// Choice values join a zone number with a play type, for example "2Pass".
    /// </summary>
    public const string ONE_PASS = "1Pass";
    public const string ONE_RUN = "1Run";
    public const string TWO_PASS = "2Pass";
    public const string TWO_RUN = "2Run";
    public const string THREE_PASS = "3Pass";
    public const string THREE_RUN = "3Run";
    public const string ENDZONE_ONE = "Endzone1";
    public const string ENDZONE_TWO = "Endzone2";
    public const string MIDDLE = "Middle";
    public const string ZONE_ONE = "1";
    public const string ZONE_TWO = "2";
    public const string ZONE_THREE = "3";
    public const string RUN = "Run";
    public const string PASS = "Pass";
}
