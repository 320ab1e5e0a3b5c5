// Stand-in for the game's Google Cloud Messaging wrapper: registration succeeds at once with a token made from the device id.
using UnityEngine;

public class GCMManager
{
	/// <summary>PlayerPrefs key of the stored GCM registration id.</summary>
	public const string PUSH_TOKEN = "GCM_PUSH_TOKEN";

	private static GCMManager instance;

	public static GCMManager Instance
	{
		get
		{
			if (instance == null)
				instance = new GCMManager();
			return instance;
		}
	}

	public void register()
	{
		string registrationId = "gcm-" + SystemInfo.deviceUniqueIdentifier;
		PlayerPrefs.SetString(PUSH_TOKEN, registrationId);
		GoogleCloudMessagingManager.RegistrationSucceeded(registrationId);
	}
}
