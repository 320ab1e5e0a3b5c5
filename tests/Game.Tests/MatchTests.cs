/*
 * Plays full single-player matches through the real menus, using Play's console commands (click,
 * drag, touch, key) and polling with Play.Until. StartMatch sets the kicks per period to 1, can
 * log in a new account that has 20 tickets, goes through the game-mode menu and the coin toss, and
 * sets the computer's skill to 0. PlayPair then plays one kick each. The static acted field
 * carries the left team's turn count from one PlayPair call to the next, and StartMatch resets it,
 * so every match must begin with StartMatch.
 */
using System;
using System.Linq;
using UnityEngine;
using Valtelor;
using Xunit;

// A single-player match against the computer, played from the game-mode menu as the console does (one kick each per period).
[Collection("Engine")]
public class MatchTests
{
	/// <summary>
	/// The tests expect Goal to score and Miss not to; both are sent to Play.Do as the player's
	/// shot.
	/// </summary>
	const string Goal = "drag 512 120 393 408", Miss = "drag 512 120 150 600";

	[Fact]
	public void WholeMatchFromMenuToPlayAgain()
	{
		// The count is taken first so the later wait looks for exactly one new Submit_Score.
		int submitted = Play.Sent("Submit_Score");
		// A unique address on each run makes NewAccount create a fresh account.
		long account = Play.NewAccount("player" + Guid.NewGuid().ToString("N") + "@example.com", "Winner");
		StartMatch(account);
		PlayPair(Goal);
		// With one kick each per period, a single pair where the player scores is enough to end
		// the game at 1–0.
		Assert.True(Play.Until(() => Play.Shows("End of Game")));
		Assert.Equal(1, Team("LeftSide_Team").goals);
		Assert.Equal(0, Team("RightSide_Team").goals);
		Assert.True(Play.Until(() => Play.Sent("Submit_Score") == submitted + 1, 10));
		// The win's score counts to the player's points (the leaderboard's Points).
		Assert.Matches("\"points\":[1-9]", Play.Post("consumer/profile/get", ("accountId", account.ToString())));
		Play.Do("click DONE");
		Assert.True(Play.Until(() => Play.Shows("Play Again")));
		Play.Do("click Play Again");
		Assert.True(Play.Until(() => Play.Shows("Call the coin toss")));
	}

	[Fact]
	public void StatsAfterTheTieBreak()
	{
		StartMatch();
		// Both sides miss, so it stays 0–0 and the game goes on into a further pair.
		PlayPair(Miss);
		Assert.False(Play.Shows("End of Game"));
		// A tap on the ball that does not move takes no shot.
		Play.Do("touch 512 120");
		PlayPair(Goal);
		Assert.True(Play.Until(() => Play.Shows("End of Game")));
		// The screen's control texts are read in order, and 15 of them are taken from "Shots"
		// onward.
		string[] screen = ScreenControls.Current().Select(c => c.Text).ToArray();
		int shots = Array.IndexOf(screen, "Shots");
		// Worked numbers: the left side shot twice (one miss, one goal), which gives 1/2 = 50.00%
		// Goal %, and it blocked both of the computer's shots, which gives 100.00% Block %.
		Assert.Equal(new[] { "Shots", "2", "2", "Blocks", "2", "0", "Block %", "100.00%", "0.00%", "Goals", "1", "0", "Goal %", "50.00%", "0.00%" }, screen.Skip(shots).Take(15));
	}

	[Fact]
	public void PauseResumeThenQuitToMainMenu()
	{
		StartMatch();
		Play.Do("click Pause");
		Assert.True(Play.Shows("Paused"));
		Play.Do("click BACK");
		Assert.False(Play.Shows("Paused"));
		// The Escape key opens the same pause screen as the Pause button.
		Play.Do("key Escape");
		Assert.True(Play.Shows("Paused"));
		Play.Do("click QUIT");
		Assert.True(Play.Shows("Are you sure you want to quit"));
		Play.Do("click YES");
		// The menu counts as reached once any FFMainMenu component is enabled.
		Assert.True(Play.Until(() => EngineLoop.All<FFMainMenu>().Any(m => m.enabled)));
	}

	[Fact]
	public void UnblockableShotSpendsCoinsThenOffersPurchase()
	{
		StartMatch(Play.NewAccount("player" + Guid.NewGuid().ToString("N") + "@example.com", "Alice"));
		// The unblockable-shot button must become enabled before it can be clicked; this wait is
		// allowed 30 instead of the default.
		Assert.True(Play.Until(() => Game().UIButtonCheat.isEnabled, 30));
		// Four purchases cost 5 each: spent runs 5, 10, 15, 20, so the tickets fall from 20 to 15,
		// 10, 5 and 0.
		for (int spent = 5; spent <= 20; spent += 5)
		{
			Play.Do("click Unblockable Shot");
			Assert.True(Play.Shows("spend 5 coins on an unblockable shot"));
			Play.Do("click PURCHASE");
			Assert.True(Play.Until(() => Play.Shows("Your next shot will be unblockable.")));
			Play.Do("click OK");
			// Closing the confirmation gives touch input back to the player.
			Assert.True(Game().touchListener.enableTouchInput);
			Assert.Equal(20 - spent, MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable);
		}
		// A fifth purchase, made with 0 tickets, is refused and leads to an offer to buy more.
		Play.Do("click Unblockable Shot");
		Play.Do("click PURCHASE");
		Assert.True(Play.Until(() => Play.Shows("Not enough tickets")));
		Play.Do("click OK");
		Assert.True(Play.Until(() => Play.Shows("purchase more coins now?")));
		Play.Do("click BUY");
		Assert.True(Play.Until(() => Game().touchListener.enableTouchInput));
		// After BUY, the test expects this drag to score for the left side.
		Play.Do("drag 512 120 512 372");
		Assert.True(Play.Until(() => Team("LeftSide_Team").goals == 1));
	}

	// A clean device's entry scene, then Play's game-mode menu, Single Player, Start, the coin toss (heads), into the match.
	static void StartMatch(long account = 0)
	{
		Play.Start(true);
		Play.Frames(5);
		// This is set before the match loads so that each period holds one kick per side.
		PlayerPrefs.SetInt("PLAYS_PER_PERIOD", 1);
		// An account of 0 means no login; otherwise the long id is narrowed to int and a profile
		// with 20 tickets is made current.
		if (account > 0)
		{
			MenuManager.Instance.LoginAccountId = (int)account;
			UserProfile profile = new UserProfile { accountId = (int)account };
			profile.appInfo.ticketsAvailable = 20;
			MenuManager.Instance.profiles.UpdateProfile(profile);
			MenuManager.Instance.profiles.currentProfile = profile;
		}
		// CustomMenus[0] is the game-mode menu reached from Play.
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[0]);
		Assert.True(Play.Until(() => Play.Shows("Single Player")));
		Play.Do("click Single Player");
		Play.Do("click Start");
		Assert.True(Play.Until(() => Play.Shows("Call the coin toss")));
		Play.Do("click Heads");
		// After the toss, either a Shoot or an OK prompt appears, and the test clicks whichever
		// one is shown.
		Assert.True(Play.Until(() => Play.Shows("Shoot") || Play.Shows("OK")));
		Play.Do(Play.Shows("Shoot") ? "click Shoot" : "click OK");
		Assert.True(Play.Until(() => Application.loadedLevelName == "AIGamePlay"));
		Play.Frames(2);
		// The turn counter starts over in a new match, so PlayPair's first wait compares against
		// 0.
		acted = 0;
		// The computer aims at the middle of the goal, where the gloves wait.
		((AiStrikerController)Game().strikerController).skill = 0;
	}

	/// <summary>
	/// This is the left team's turn count as last handled by PlayPair.
	/// </summary>
	static int acted;

	// One kick each: the player's shot (given as a console drag), the computer's into the waiting gloves.
	static void PlayPair(string shot)
	{
		// Each pass waits for the turn count to go up. The first two passes act: the drag is sent
		// only in Shooting mode, and the other turn is left to the computer. The third pass
		// returns without acting, so the test goes on once the pair is over.
		for (int i = 0; i < 3; i++)
		{
			Assert.True(Play.Until(() => Team("LeftSide_Team").GetGameTurns() > acted || Play.Shows("End of Game"), 30));
			// The loop stops early if the game ends partway through the pair.
			if (i == 2 || Play.Shows("End of Game"))
				return;
			acted = Team("LeftSide_Team").GetGameTurns();
			if (Rules().getGameMode() == GameModes.Shooting)
				Play.Do(shot);
		}
	}

	static GameController Game()
	{
		// First throws if no GameController exists yet.
		return EngineLoop.All<GameController>().First();
	}

	static RuleController Rules()
	{
		return EngineLoop.All<RuleController>().First();
	}

	static Team Team(string name)
	{
		return GameObject.Find(name).GetComponent<Team>();
	}
}
