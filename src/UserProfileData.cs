/*
 * Stores one profile's name, league and logo, which are never null after construction, plus game
 * counters and flags. Json.NET serialization skips isUsedByFriend.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

public class UserProfileData {
	public UserProfileData():this(null, null, null) {
	}
	public UserProfileData(string in_userName, string in_leagueId, string in_teamLogo) {
		initUserProfileData(in_userName, in_leagueId, in_teamLogo);
	}
	
	public string pUserName{ get; set; }
	public string pTeamLeague{ get; set; }
	public string pTeamLogo{ get; set; }
	public int totalGamesPlayed{ get; set; }
	public int totalWins{ get; set; }
	public int totalLosses{ get; set; }
	public int totalTies{ get; set; }

	public bool isUsersDefaultProfile{ get; set; }
  [JsonIgnore]
	public bool isUsedByFriend{ get; set; }
	
	/// <summary>
	/// Null arguments become empty strings. It returns this so a call can be chained.
	/// </summary>
	public UserProfileData initUserProfileData(string in_userName, string in_teamLeague, string in_teamLogo = null) {
		if (in_userName.IsNull ()) {
			pUserName = string.Empty;
		}
		else {
			pUserName = string.Copy(in_userName);
		}
		if (in_teamLeague.IsNull()) {
			pTeamLeague = string.Empty;
		}
		else {
      pTeamLeague = string.Copy(in_teamLeague);
		}
		if (in_teamLogo.IsNull ()) {
			pTeamLogo = string.Empty;
		}
		else {
			pTeamLogo = string.Copy(in_teamLogo);
		}
		return this;
	}
	public void initUserProfileData(IUserProfileData in_userProfile) {
		if (in_userProfile.IsNull ()) {
			return;
		}
		// The league is passed as null, so this overload always sets pTeamLeague to empty. A null
		// profile leaves everything unchanged.
		initUserProfileData (in_userProfile.pUserNameStr, null, in_userProfile.pTeamLogoStr);
	}
	
	public void profileUserName(string in_userName) {
		// A null name leaves the current one in place.
		if (in_userName.IsNull ()) {
			return;
		}
		pUserName = String.Copy (in_userName);
	}
	
	public static UserProfileData createProfileWithName(string name) {
        UserProfileData currentUser = UserData.sharedUser().GetActiveProfile();
        string currentLogo = currentUser == null ? string.Empty : currentUser.pTeamLogo;
        // The league is chosen first so the mascot is drawn from it. Draws repeat until the logo
        // differs from the active profile's logo, so a new profile never shares that logo.
        string randomLeague = SingletonScript<MascotAtlasHelper>.Instance.GetRandomLeagueIndex();

        string logo = string.Empty;
        do {
            logo = SingletonScript<MascotAtlasHelper>.Instance.GetRandomMascotName(randomLeague);
        } while (currentLogo.Equals(logo));


        return new UserProfileData(name, randomLeague, logo);
	}
	
	public void incTotalGamesPlayed() {
        totalGamesPlayed++;
	}
	
	public void intTotalWins() {
        totalWins++;
	}
	
	public void incTotalLosses() {
        totalLosses++;
	}
	
	public void incTotalTies() {
        totalTies++;
	}
}
