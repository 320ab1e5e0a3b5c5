// Stand-in for the game's wrapper around Prime31 Etcetera (movies, e-mail, iOS push): prints what the device would do.
using System;

public class EtceteraContainer
{
	/// <summary>PlayerPrefs key of the stored iOS push token.</summary>
	public const string PUSH_TOKEN = "APNS_PUSH_TOKEN";

	private static EtceteraContainer instance;

	public static EtceteraContainer Instance
	{
		get
		{
			if (instance == null)
				instance = new EtceteraContainer();
			return instance;
		}
	}

	/// <summary>Called with the device token when iOS push registration succeeds (never here: no push service).</summary>
	public Action<string> EnablePushNotificationSuccess;
	public Action<string> DisablePushNotificationSuccess;

	public void PlayMovie(string url, bool showControls, bool landscape, bool portrait, EtceteraAndroid.ScalingMode scalingMode, bool closeOnTouch)
	{
		Console.Out.WriteLine("PlayMovie: " + url);
	}

	public void SendEmail(string to, string subject, string body, bool isHTML)
	{
		Console.Out.WriteLine("SendEmail: to=" + to + " subject=" + subject + " body=" + body);
	}
}
