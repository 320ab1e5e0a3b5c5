// Stand-in for Prime31's TwitterCombo and the game's TwitterContainer: sign-in as the name in env var GAME_SOCIAL_NAME.
using System;

public class TwitterContainer
{
	private static TwitterContainer instance;

	public static TwitterContainer Instance
	{
		get
		{
			if (instance == null)
				instance = new TwitterContainer();
			return instance;
		}
	}

	public Action<string> LogInSuccess;
	public Action<string> LogInFailure;
	public string Username;

	/// <summary>Succeeds with the user name; with no GAME_SOCIAL_NAME set it fails, as a cancelled sign-in does.</summary>
	public void Login()
	{
		string name = Environment.GetEnvironmentVariable("GAME_SOCIAL_NAME");
		if (string.IsNullOrEmpty(name))
		{
			if (LogInFailure != null)
				LogInFailure("Twitter sign-in cancelled");
			return;
		}
		Username = name;
		if (LogInSuccess != null)
			LogInSuccess(name);
	}
}

public static class TwitterCombo
{
	public static void logout()
	{
		TwitterContainer.Instance.Username = null;
	}
}
