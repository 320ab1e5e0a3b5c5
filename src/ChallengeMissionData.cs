/*
 * Stores three sets of mission, game, pack and level ids in an asset, one set per host mode, and
 * returns the set that matches the mode passed in. Each of the four getters maps PRODUCTION,
 * DEVELOPMENT and TEST to the field with that prefix, and returns 0 for any other mode value.
 */
using UnityEngine;

/// <summary>
/// As a ScriptableObject with public int fields, the twelve ids are serialized with the asset and
/// edited in the inspector rather than computed.
/// </summary>
public class ChallengeMissionData : ScriptableObject
{
    public int prodMissionId;
    public int prodGameId;
    public int prodPackId;
    public int prodLevelId;
    public int testMissionId;
    public int testGameId;
    public int testPackId;
    public int testLevelId;
    public int devMissionId;
    public int devGameId;
    public int devPackId;
    public int devLevelId;

    /// <summary>
    /// For example, passing TEST returns testMissionId and passing PRODUCTION returns
    /// prodMissionId; GetGameId, GetPackId and GetLevelId follow the same mapping.
    /// </summary>
    public int GetMissionId(ApplicationSettings.HOST_MODE mode)
    {
        switch (mode)
        {
            case ApplicationSettings.HOST_MODE.PRODUCTION:
                return prodMissionId;
            case ApplicationSettings.HOST_MODE.DEVELOPMENT:
                return devMissionId;
            case ApplicationSettings.HOST_MODE.TEST:
                return testMissionId;
        }

        // This is reached only by a mode with no matching case, so callers get 0 instead of an id.
        return 0;
    }

    public int GetGameId(ApplicationSettings.HOST_MODE mode)
    {
        switch (mode)
        {
            case ApplicationSettings.HOST_MODE.PRODUCTION:
                return prodGameId;
            case ApplicationSettings.HOST_MODE.DEVELOPMENT:
                return devGameId;
            case ApplicationSettings.HOST_MODE.TEST:
                return testGameId;
        }

        return 0;
    }

    public int GetPackId(ApplicationSettings.HOST_MODE mode)
    {
        switch (mode)
        {
            case ApplicationSettings.HOST_MODE.PRODUCTION:
                return prodPackId;
            case ApplicationSettings.HOST_MODE.DEVELOPMENT:
                return devPackId;
            case ApplicationSettings.HOST_MODE.TEST:
                return testPackId;
        }

        return 0;
    }

    public int GetLevelId(ApplicationSettings.HOST_MODE mode)
    {
        switch (mode)
        {
            case ApplicationSettings.HOST_MODE.PRODUCTION:
                return prodLevelId;
            case ApplicationSettings.HOST_MODE.DEVELOPMENT:
                return devLevelId;
            case ApplicationSettings.HOST_MODE.TEST:
                return testLevelId;
        }

        return 0;
    }
}
