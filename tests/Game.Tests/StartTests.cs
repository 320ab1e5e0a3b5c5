using Xunit;

[Collection("Engine")]
public class StartTests
{
	// A first start on a clean device: progress, the push question, the team-identity screen, then (as a guest) the main menu;
	// the device's back key at the push question leads to the logged-out main menu. Nothing throws on the way.
	[Fact]
	public void FirstStartReachesTheMainMenu()
	{
		Play.LogsNoFault(() =>
		{
			Play.Start(true);
			Assert.True(Play.Until(() => Play.Shows("Initializing...")));
			Assert.True(Play.Until(() => Play.Shows("Would you like to receive notifications?")));
			Play.Do("click No");
			Assert.True(Play.Until(() => Play.Shows("Create Account")));
			Play.Do("click Skip");
			Assert.True(Play.Until(() => Play.Shows("Settings") && Play.Shows("Sync")));
			Play.Start(true);
			Assert.True(Play.Until(() => Play.Shows("Would you like to receive notifications?")));
			Play.Do("key Escape");
			Assert.True(Play.Until(() => Play.Shows("Sign In") && Play.Shows("Terms of Service")));
		});
	}
}
