// Stand-in for Prime31's Google Cloud Messaging event manager: reports a registration made by GCMManager.
using System;

public static class GoogleCloudMessagingManager
{
	public static event Action<string> registrationSucceededEvent;

	internal static void RegistrationSucceeded(string registrationId)
	{
		if (registrationSucceededEvent != null)
			registrationSucceededEvent(registrationId);
	}
}
