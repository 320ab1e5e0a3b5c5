/*
 * Hooks into PlayfieldManager creation. On creation, the messenger, internet-route and network
 * singletons are initialized in that order. Then the network's session id, display name and mode
 * are copied from the assigned settings asset, if there is one; without it, the network keeps its
 * inspector defaults.
 */
using UnityEngine;

[AddComponentMenu("Factories/Markers/PlayfieldManagerFactoryScript")]
public class PlayfieldManagerFactoryScript : MonoBehaviour, IFactoryScript {
    
    public PlayfieldSettings settings;
	
	public void Register() {
        ValtelorManagementFactory.RegisterCreateMethod<PlayfieldManager>(ModifyCreation);
	}

    public void ModifyCreation(GameObject go) {
        
		SingletonScript<PFMessengerScript>.Instance.Init();
		SingletonScript<InternetRouteScript>.Instance.Init();
		SingletonScript<PFNetworkScript>.Instance.Init();
        
        if (settings.IsNotNull()){
            SingletonScript<PFNetworkScript>.Instance.sessionId = settings.Network_SessionId;
            SingletonScript<PFNetworkScript>.Instance.displayName = settings.Network_DisplayName;
            SingletonScript<PFNetworkScript>.Instance.mode = settings.Network_Mode;
        }
    }
}
