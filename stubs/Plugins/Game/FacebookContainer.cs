// Stand-in for the game's Facebook SDK wrapper: sign-in as the name in env var GAME_SOCIAL_NAME; shares are printed.
using System;
using Valtelor;
using Valtelor.Services.Responses.Games;

public class FacebookContainer
{
	private static FacebookContainer instance;

	public static FacebookContainer Instance
	{
		get
		{
			if (instance == null)
				instance = new FacebookContainer();
			return instance;
		}
	}

	public string AccessToken;
	public bool webTokenSet;
	/// <summary>Text put before a shared level's description.</summary>
	public string prependDescription = "";

	public bool IsSessionValid
	{
		get { return !string.IsNullOrEmpty(AccessToken); }
	}

	/// <summary>Succeeds with token "fbtoken-" + name; with no GAME_SOCIAL_NAME set it fails, as a cancelled sign-in does.</summary>
	public void performFacebookLogIn(Action onSuccess, Action onFailure)
	{
		string name = Environment.GetEnvironmentVariable("GAME_SOCIAL_NAME");
		if (string.IsNullOrEmpty(name))
		{
			if (onFailure != null)
				onFailure();
			return;
		}
		AccessToken = "fbtoken-" + name;
		webTokenSet = true;
		if (onSuccess != null)
			onSuccess();
	}

	public void performFacebookLogout(Action onComplete)
	{
		AccessToken = null;
		webTokenSet = false;
		if (onComplete != null)
			onComplete();
	}

	public void performShareLevelToWall(long levelId, string thumbnailUrl, string levelName, string author, string description)
	{
		Console.Out.WriteLine("FacebookShare: level " + levelId + " \"" + levelName + "\" by " + author + ": " + description + " [" + thumbnailUrl + "]");
	}

	public void performShareLevelToWall(long levelId, AssetData image, string levelName, string author, string description)
	{
		performShareLevelToWall(levelId, image != null ? image.thumbnailURL : null, levelName, author, description);
	}

	public void performShareToWall(string link, string picture, string name, string caption, string description)
	{
		Console.Out.WriteLine("FacebookShare: " + name + " - " + caption + ": " + description + " " + link + " [" + picture + "]");
	}
}
