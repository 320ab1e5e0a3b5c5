using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The account jobs from the start, as a player types them on the console.
[Collection("Engine")]
public class AccountTests
{
	// A clean device at the team-identity screen (the push question answered No).
	static void FirstStart()
	{
		Play.Start(true);
		Assert.True(Play.Until(() => Play.Shows("Would you like to receive notifications?")));
		Play.Do("click No");
		Assert.True(Play.Until(() => Play.Shows("Create Account")));
	}

	// Types into the text field that follows the label.
	static void Type(string label, string value)
	{
		int index = ScreenControls.Current().FindIndex(c => c.Kind == "label" && c.Text == label);
		Play.Do("type " + (index + 1) + " " + value);
	}

	static bool MainMenu()
	{
		return Play.Shows("Settings") && Play.Shows("Sync");
	}

	// Team identity and sign-up (create on the team screen), log out, log in with its checks, then the push question after the log-in.
	[Fact]
	public void SignUpLogOutAndLogInAgain()
	{
		string email = Guid.NewGuid().ToString("N") + "@example.com";
		FirstStart();
		Play.Do("click Create Account");
		Type("Team Name", "Ann");
		Type("Email", email);
		Type("Password", "secret1");
		Play.Do("click Save");
		Assert.True(Play.Until(MainMenu));
		Assert.True(MenuManager.Instance.LoginAccountId > 0);

		Play.Do("click Settings");
		Play.Do("click Logout");
		Assert.True(Play.Until(() => Play.Shows("Sign In") && Play.Shows(email)));
		Play.Do("click Sign In");
		Assert.True(Play.Until(() => Play.Shows("Please enter your email and password.")));
		Play.Do("type " + ScreenControls.Current().FindIndex(c => c.Kind == "password") + " wrong");
		Play.Do("click Sign In");
		Assert.True(Play.Until(() => Play.Shows("Wrong password")));
		Play.Do("type " + ScreenControls.Current().FindIndex(c => c.Kind == "password") + " secret1");
		Play.Do("click Sign In");
		Assert.True(Play.Until(() => Play.Shows("Would you like to receive notifications?")));
		Play.Do("click Yes");
		Assert.True(Play.Until(() => Play.Shows("Push Token done.")));
		Assert.True(Play.Until(MainMenu));
	}

	// Guest (Back on the sign-in screen), Facebook and Twitter log-in with the sign-in stand-in's name set.
	[Fact]
	public void GuestFacebookAndTwitter()
	{
		FirstStart();
		Play.Do("click Log In");
		Play.Do("click Cancel");
		Play.Do("click Skip");
		Assert.True(Play.Until(MainMenu));
		Environment.SetEnvironmentVariable("GAME_SOCIAL_NAME", "Bo" + Environment.TickCount);
		try
		{
			foreach (string button in new[] { "FBLoginButton", "TwitterLoginButton", "Back" })
			{
				Play.Do("click Settings");
				Play.Do("click Logout");
				Assert.True(Play.Until(() => Play.Shows("Sign In")));
				Play.Do("click " + button);
				Assert.True(Play.Until(() => Play.Shows("Would you like to receive notifications?") || MainMenu()));
				if (!MainMenu())
					Play.Do("click No");
				Assert.True(Play.Until(MainMenu));
			}
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SOCIAL_NAME", null);
		}

		// A device whose guest email another account holds: Skip ends at the sign-up alert, not in
		// endless log-in and sign-up requests.
		string device = "taken-" + Guid.NewGuid().ToString("N");
		Play.NewAccount(device + "@valtelor.example", "Taken");
		Environment.SetEnvironmentVariable("GAME_DEVICE_ID", device);
		try
		{
			FirstStart();
			Play.Do("click Skip");
			Assert.True(Play.Until(() => Play.Shows("Sign up was not successful.")));
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_DEVICE_ID", null);
		}
	}

	// Edit the display name (shown after a restart) and Sync (it ends its loading dialog).
	[Fact]
	public void EditNameThenRestartAndSync()
	{
		FirstStart();
		Play.Do("click Skip");
		Assert.True(Play.Until(MainMenu));
		Play.Do("click Profile");
		Assert.True(Play.Until(() => Play.Shows("Edit Profile")));
		Play.Do("click Edit Profile");
		Assert.True(Play.Until(() => Play.Shows("Submit Name")));
		Type("Submit Name", "Captain");
		Play.Do("click Save");
		Assert.True(Play.Until(() => Play.Shows("Success")));

		Play.Start();
		Assert.True(Play.Until(MainMenu));
		Play.Do("click Profile");
		Assert.True(Play.Until(() => Play.Shows("Captain")));
		Play.Do("click Back");
		Play.Do("click Sync");
		Assert.True(Play.Shows("Syncing..."));
		Assert.True(Play.Until(() => !Play.Shows("Syncing...")));
	}
}
