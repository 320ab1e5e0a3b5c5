/*
 * Registers a hook with ValtelorManagementFactory that runs when an FFPFController is created. The
 * hook turns on full logging, applies any log tags, initializes the playfield manager and message
 * handler singletons, and then copies the inspector-set session id, timeout and lost-connection
 * prefab onto the controller and reconnection manager.
 */
using Playfield;
using Valtelor;
using UnityEngine;

public class FFPFControllerFactoryScript
    : MonoBehaviour
    , IFactoryScript
{
    public PlayfieldSettings settings;
    public float connectionTimeout;

    #region GameObject References
    public GameObject waitDialogForMessageHandler;
    public GameObject lostConnectionPrefab;
    #endregion

    public string[] logTags;

    #region Construction
    public void Register()
    {
        ValtelorManagementFactory.RegisterCreateMethod<FFPFController>(this.ModifyCreation);
    }

    public void ModifyCreation(GameObject go)
    {
        Log.LoggingLevel = Log.Level.ALL;

        // If logTags is null, SetTags is skipped and the logger keeps whatever tags it already
        // had.
        if (logTags.IsNotNull<string[]>())
        {
            Log.SetTags(logTags);
        }

        // Both Init calls run before the controller and reconnection manager receive their
        // settings.
        PlayfieldManager.Instance.Init();
        FFMessageHandler.Instance.Init();
        FFPFController.Instance.sessionId = settings.Network_SessionId;
        FFPFController.Instance.connectionTimeout = connectionTimeout;
        FFReConnectionMgr.Instance.lostConnectionPrefab = lostConnectionPrefab;
    }
    #endregion

}
