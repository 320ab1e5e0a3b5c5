/*
 * Holds the user's profile slots, at least four after loading, with unused slots marked by an
 * empty pUserName. setActiveProfile and setActiveFriendProfile clear their flag on every other
 * slot, so each leaves at most one slot flagged. sharedUser creates the instance lazily, status
 * changes go through changeStatusTo so the observer is told, and saveProfiles writes the list
 * back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
 UserData:
 This class can store user profiles "on disk", provide accessor for the values, or close access to the values.
 **/
public class UserData {
    private const int NUM_PROFILES = 4;

    private static UserData instance;
    public UserData() {
        loadProfiles();
        status = UserStatus.NONE;
    }
    
    public UserStatusDelegator statusObserver { get; set; }

    public string userName { get; set; }
    public List<UserProfileData> profiles { get; private set; }

    public UserStatus status { get; private set; }
    
    public static UserData sharedUser(){
        if(instance == null) {
            instance = new UserData();
        }
        return instance;
    }
    
    public void loadProfiles() {
        profiles = FFUtility.LoadProfilesFromStorage();
        // Pads with blank profiles up to NUM_PROFILES. With one stored profile, three blanks are
        // added, and a longer stored list is kept as is.
        for(int count = profiles.Count; count < NUM_PROFILES; ++count) {
            UserProfileData profile = new UserProfileData();
            profile.isUsedByFriend = false;
            profile.isUsersDefaultProfile = false;
            profile.totalGamesPlayed = 0;
            profile.totalWins = 0;
            profile.totalLosses = 0;
            profile.totalTies = 0;
            profiles.Add(profile);
        }
    }
    public void saveProfiles() { FFUtility.SaveProfilesToStorage(profiles); }
    
    public int profileCount() {
        int retVal = 0;
        // Counts named slots, not list entries: four slots with two names give 2.
        for(int index = 0; index < profiles.Count; index++) {
            UserProfileData currentProfile = profiles[index];
            if(!String.IsNullOrEmpty(currentProfile.pUserName)) {
                ++retVal;
            }
        }

        return retVal;
    }

    public GAME_TYPE playingGame { get; set; }
    public string computerLogo { get; set; }

    public void changeStatusTo(UserStatus newStatus) {
        // Repeating the current status notifies nobody.
        if(newStatus == status) {
            return;
        }

        if(statusObserver.IsNotNull()) {
            // The observer runs before the field changes, so status still reads the old value
            // during the callback.
            statusObserver.userChangedStatusFromTo(status, newStatus);
        }
        status = newStatus;
    }

    /**
     Sets the user's default profile, profiles are defined by their index into the array returned by loadProfiles.
     **/
    public bool setActiveProfile(int profileindex) {
        bool retVal = false;
        for (int count = 0; count < profiles.Count; count++) {
            UserProfileData currentProfile = profiles[count];
            // An out-of-range or unnamed index still clears every flag and returns false, leaving
            // no default profile.
            if (profileindex == count
              && !string.IsNullOrEmpty(currentProfile.pUserName)) {
                currentProfile.isUsersDefaultProfile = true;
                retVal = true;
            } else {
                currentProfile.isUsersDefaultProfile = false;
            }
        }
        return retVal;
    }
    
    public bool removeProfileAtIndex(int profileIndex) {
        // Checks run in order. With one named profile the call is refused whatever the index, and
        // after that, indexes outside 0..3 are rejected.
        if (profileCount() == 1) {
            Debug.Log("There is only one profile and it cannot be removed until there are 2 or more!");
            return false;
        } else if (profileIndex >= NUM_PROFILES || profileIndex < 0) {
            Debug.LogError("The parameter 'profileIndex' passed to UserProfileData::removeProfileAtIndex was out of range with the value: " + profileIndex);
            return false;
        } else {

            UserProfileData profileToBeRemoved = profiles[profileIndex];
            bool isDefaultProfile = profileToBeRemoved.isUsersDefaultProfile;

            //List won't let us clear properly so remove and add profiles so count stays correct.
            profiles.Remove(profileToBeRemoved);
            profileToBeRemoved = null;
            // A blank profile takes the same index, so the list keeps its length and other indexes
            // stay valid.
            profiles.Insert(profileIndex, new UserProfileData());
            if (isDefaultProfile){
                int count = 0;
                // Tries slots 0, 1, 2 and 3 in order until a named one accepts. Removing default
                // slot 0 with names in slots 2 and 3 makes slot 2 the default, and if no slot is
                // named, no default remains.
                while (!setActiveProfile(count) && ++count < NUM_PROFILES) { }
            }

        }
        return true;
    }

    /**
     Returns the index into the array returned by loadProfiles for the user's default profile. -1 if one  doesn't exist.
     **/
    public int getActiveProfileIndex() {
        int retVal = -1;
        for (int index = 0; index < profiles.Count; index++) {
            if (profiles[index].isUsersDefaultProfile) {
                retVal = index;
                break;
            }
        }
        return retVal;
    }

    public UserProfileData GetActiveProfile() {
        // Stays null when no slot carries the default flag, which queryStatusData checks for.
        UserProfileData retVal = null;
        foreach (UserProfileData currentProfile in profiles) {
            if (currentProfile.isUsersDefaultProfile) {
                retVal = currentProfile;
                break;
            }
        }
        return retVal;
    }

    /**
     Friend APIs: We are currently only supporting a single level of friend profiles.
     **/
    public bool setActiveFriendProfile(int profileIndex) {
        // Same pattern as setActiveProfile but for the friend flag, which is independent of the
        // default flag, so one slot can hold both.
        bool retVal = false;
        for (int index = 0; index < profiles.Count; index++) {
            UserProfileData currentProfile = profiles[index];
            if (profileIndex == index && !string.IsNullOrEmpty(currentProfile.pUserName)) {
                currentProfile.isUsedByFriend = true;
                retVal = true;
            } else {
                currentProfile.isUsedByFriend = false;
            }
        }
        return retVal;
    }
    
    public int getActiveFriendProfileIndex() {
        int retVal = -1;
        for (int index = 0; index < profiles.Count; index++) {
            if (profiles[index].isUsedByFriend) {
                retVal = index;
                break;
            }
        }
        return retVal;
    }
    
    public UserProfileData GetActiveFriendProfile() {
        UserProfileData retVal = null;
        for (int index = 0; index < profiles.Count; index++) {
            UserProfileData currentProfile = profiles[index];
            if (currentProfile.isUsedByFriend) {
                retVal = currentProfile;
                break;
            }
        }
        return retVal;
    }

    public Dictionary<string, object> queryStatusData() {
        // Returns null when no default profile exists. The status is sent as its enum name.
        Dictionary<string, object> retVal = null;
        UserProfileData activeProfile = GetActiveProfile();
        if(activeProfile.IsNotNull()) {
            retVal = new Dictionary<string, object>();
            retVal["name"] = activeProfile.pUserName;
            retVal["leagueIndex"] = activeProfile.pTeamLeague;
            retVal["teamLogo"] = activeProfile.pTeamLogo;
            retVal["status"] = status.ToString();
        }

        return retVal;
    }
}
