/*
 * An asset holding the default network session id, display name and mode for PFNetworkScript.
 */
using UnityEngine;
using Playfield;

public class PlayfieldSettings : ScriptableObject {
    
    public string Network_SessionId = "com.playfield.test";
    public string Network_DisplayName = "GUEST";
    public PFNetworkMode Network_Mode = PFNetworkMode.kPFNetworkModePeer;
}
