using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;


public static class FFUtility 
{
#region ProfileUtility
/// <summary>
/// Returns an empty list, never null, when nothing is stored; unparseable JSON makes
/// deserialization throw.
/// </summary>
public static List<UserProfileData> LoadProfilesFromStorage() 
{
    List<UserProfileData> profiles = null;
	string profileText = PlayerPrefs.GetString(FFConstants.USER_PROFILES_ARRAY);
	if(!string.IsNullOrEmpty(profileText))
		profiles = JsonConvert.DeserializeObject<List<UserProfileData>>(profileText);
	else
		profiles = new List<UserProfileData>();

	return profiles;
}

/// <summary>
/// Overwrites the whole stored array; PlayerPrefs is written to disk only on Save or normal exit.
/// </summary>
public static void SaveProfilesToStorage(List<UserProfileData> profiles) 
{
    string profileText = JsonConvert.SerializeObject(profiles);

	PlayerPrefs.SetString(FFConstants.USER_PROFILES_ARRAY, profileText);
}
#endregion

#region MultiplayerTypeUtility
// game mode related methods, called into when user has just selected game mode and when scene loads
    public static FFMPlayerType LoadMulitplayerTypeFromStorage() {
        var plT = FFMPlayerType.kFFNoGameMode;
        // With no stored mode the default is kFFNoGameMode; parsing ignores case and throws on an
        // unknown name.
        var val = PlayerPrefs.GetString(FFConstants.MP_GAME_MODE, FFMPlayerType.kFFNoGameMode.ToString());
        plT = (FFMPlayerType) System.Enum.Parse(typeof(FFMPlayerType), val, true);
        return plT;
    }

    //called onto just when creating game, before leaving multi player options screen
    public static void SaveMultiplayerTypeToStorage(FFMPlayerType playerType) 
    {
        // Stored as the enum name, so renaming an enum member breaks reading older saved values.
        PlayerPrefs.SetString(FFConstants.MP_GAME_MODE,playerType.ToString());
	}

	/// <summary>
	/// Same result as LoadMulitplayerTypeFromStorage.
	/// </summary>
	public static FFMPlayerType GetMultiplayerTypeFromStorage() {
        
        return (FFMPlayerType)System.Enum.Parse(typeof(FFMPlayerType), PlayerPrefs.GetString(FFConstants.MP_GAME_MODE, FFMPlayerType.kFFNoGameMode.ToString()), true);

	}
#endregion

// various util methods to access playerPrefs vars, based off of whether the user is the host or not of a channel.
// the original indirection set up was from when we supported multiple game types- BT, ONLINE, Local games (where admin is fully
// on local device). ONLIne game type is still in development.
#region PlayPrefsUtil
// game specific playerprefs methods
public static bool IsGamePlayHost() {
        // Stored as 1 or 0; any value other than 1, or none, means not host.
        return (PlayerPrefs.GetInt(FFConstants.L_USER_HOST,0)==1);
}

public static void SetGamePlayHost(bool isHost) {
		PlayerPrefs.SetInt(FFConstants.L_USER_HOST, (isHost ? 1 : 0));
}

public static void SetGamePlayStringVar(string key, string val) {
        PlayerPrefs.SetString(key,val);
	}

    public static int GetGamePlayVar(string key, int defaultVal) {
        return PlayerPrefs.GetInt(key,defaultVal);
}

    public static string GetGamePlayVar(string key, string defaultVal) {
        return PlayerPrefs.GetString(key,defaultVal);
	}

#endregion

}
