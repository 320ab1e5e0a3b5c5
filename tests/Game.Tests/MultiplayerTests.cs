using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

// Two copies of the program over loopback: this process, and the host program started as a second process with its
// own settings and fed console commands (one kick each per period).
[Collection("Engine")]
public class MultiplayerTests
{
	const string Goal = "drag 512 120 400 350", Saved = "drag 512 120 512 372";

	// Quick play: both find each other through Quick Play, play the toss and the match, see the same score; the scorer's copy sends
	// the win and the other the loss; quitting one shows the other the disconnect.
	[Fact]
	public void QuickPlayMatchBetweenTwoCopies()
	{
		using Copy other = StartBoth();
		Play.Do("click Quick Play");
		other.Do("click Quick Play");
		int won = Play.Sent("Win_Game_User"), lost = Play.Sent("Lose_Game_User");
		PlayMatch(other);
		Assert.True(Both(() => Play.Sent("Win_Game_User") == won + 1 && Play.Sent("Lose_Game_User") == lost + 1, 20));
		other.Do("quit");
		Assert.True(Both(() => Play.Shows("You have been disconnected from the other player"), 20));
		Play.Do("click OK");
		Assert.True(Both(() => Play.Shows("Sync"), 20));
	}

	// A tournament match: two accounts join a tournament and play its first match; the score is recorded by the backend.
	[Fact]
	public void TournamentMatchScoreIsRecorded()
	{
		using Copy other = StartBoth();
		foreach (Action<string> act in new Action<string>[] { c => Play.Do(c), other.Do })
		{
			act("click Tournament");
			Assert.True(act == other.Do ? other.Shows("Spring Cup") : Both(() => Play.Shows("Spring Cup"), 20));
			act("click Spring Cup");
			act("click Join");
			Assert.True(act == other.Do ? other.Shows("You joined") : Both(() => Play.Shows("You joined"), 20));
		}
		Play.Do("click Round 1 Match 1");
		other.Do("click Round 1 Match 1");
		PlayMatch(other);
		long tournament = TournamentSingleton.Instance.CurrentSettings.TournamentId, me = MenuManager.Instance.profiles.currentProfile.accountId;
		int goals = GameObject.Find(PlayerPrefs.GetInt("L_USER_HOST") == 1 ? "LeftSide_Team" : "RightSide_Team").GetComponent<Team>().goals;
		Assert.Contains("\"points\":" + goals + ",", Play.Post("score/get", ("accountId", me.ToString()), ("missionId", tournament.ToString())));
		// Both copies send both scores; one stays per player and match.
		Assert.Contains("\"scoreValue\":1,", Play.Post("ranking", ("rankType", "ACTIONS"), ("withinAccountIds", me.ToString())));
	}

	// Both copies signed up (Ann here, Bob there), at the game-mode menu, with one kick each per period.
	static Copy StartBoth()
	{
		string peers = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId, "peers-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_PF_DIR", peers);
		Environment.SetEnvironmentVariable("GAME_DEVICE_ID", "device-ann");
		Copy other = new Copy(peers);
		// A match that ended frozen (stats, lost connection) leaves the time scale at 0.
		Time.timeScale = 1;
		Play.Start(true);
		// Side by side: a text both copies show, then what each does.
		foreach (string[] step in new[] { new[] { "Would you like to receive notifications?", "click No" }, new[] { "Create Account", "click Create Account" }, new[] { "Team Name", "click Save" }, new[] { "Sync", "click Play" }, new[] { "Quick Play" } })
		{
			Assert.True(other.Shows(step[0]));
			Assert.True(Both(() => Play.Shows(step[0]), 20));
			foreach (Action<string> act in new Action<string>[] { c => Play.Do(c), other.Do })
			{
				string name = act == other.Do ? "Bob" : "Ann", screen = act == other.Do ? other.Screen() : string.Join("\n", ScreenControls.Current().Select((c, i) => "[" + i + "] " + c.Kind + " \"" + c.Text + "\""));
				if (step[0] == "Team Name")
					foreach (string[] field in new[] { new[] { "Team Name", name }, new[] { "Email", Guid.NewGuid().ToString("N") + "@example.com" }, new[] { "Password", "secret1" } })
						act("type " + (int.Parse(Regex.Match(screen, "\\[(\\d+)\\] label \"" + field[0] + "\"").Groups[1].Value) + 1) + " " + field[1]);
				if (step.Length > 1)
					act(step[1]);
			}
		}
		PlayerPrefs.SetInt("PLAYS_PER_PERIOD", 1);
		return other;
	}

	// The toss (heads; the winner shoots first), then one kick each: the first a goal, the second into the gloves.
	static void PlayMatch(Copy other)
	{
		Assert.True(Both(() => Play.Shows("Call the coin toss") || Play.Shows("Waiting for"), 30));
		bool host = Play.Shows("Call the coin toss");
		if (host)
			Play.Do("click Heads");
		else
			Assert.True(other.Shows("Call the coin toss"));
		if (!host)
			other.Do("click Heads");
		// The winner chooses once both show the result (a choice sent earlier finds the other copy without a winner).
		Assert.True(Both(() => Play.Shows(" wins!"), 30));
		Assert.True(other.Shows(" wins!"));
		if (Play.Shows("Shoot"))
			Play.Do("click Shoot");
		else
			other.Do("click Shoot");
		Assert.True(Both(() => Application.loadedLevelName == "MPGamePlay" && Devices().Any(), 30));
		// This copy shoots first when its side took offense.
		bool first = (PlayerPrefs.GetString("Offense") == "Left") == (PlayerPrefs.GetInt("L_USER_HOST") == 1);
		for (int kick = 0; kick < 2; kick++)
		{
			string shot = kick == 0 ? Goal : Saved;
			bool mine = (kick == 0) == first;
			// The other copy shows the turn too: it has left the toss, whose scene would drop the shot's message.
			Assert.True(other.Shows(mine ? new[] { "Drag on the gloves to block the ball!", "Take your shot Ann" } : new[] { "Drag on the ball to shoot!", "Take your shot Bob" }), other.Screen());
			if (mine)
			{
				Assert.True(Both(() => Mine() && PlayerPrefs.GetInt("GAME_TURNS") > kick, 30));
				Play.Do(shot);
			}
			else
			{
				// Its touch comes on 2/3 s after the prompt (a player takes a moment).
				other.Do("wait 1");
				other.Do(shot);
			}
			Assert.True(Both(() => Turns() > kick, 30));
		}
		Assert.True(Both(() => Play.Shows("End of Game"), 30));
		Assert.True(other.Shows("End of Game"));
		string home = GameObject.Find("LeftSide_Team").GetComponent<Team>().goals.ToString(), away = GameObject.Find("RightSide_Team").GetComponent<Team>().goals.ToString();
		Assert.Equal("1", (int.Parse(home) + int.Parse(away)).ToString());
		Assert.Matches("label \"Home\"\n\\[\\d+\\] label \"" + home + "\"\n\\[\\d+\\] label \"Away\"\n\\[\\d+\\] label \"" + away + "\"", other.Screen());
	}

	static IEnumerable<MPTeamController> Devices()
	{
		return EngineLoop.All<MPTeamController>();
	}

	// This copy's side on turn, with the touch on (the turn itself starts when GAME_TURNS counts it).
	static bool Mine()
	{
		return Devices().Any(d => d.getIsActiveTeamOnDevice()) && EngineLoop.All<iPhoneTouchListner>().Any(t => t.enableTouchInput);
	}

	static int Turns()
	{
		return EngineLoop.All<Team>().Sum(t => t.shots);
	}

	// Runs this copy's frames in real time (the other copy runs in real time too) until the condition holds.
	static bool Both(Func<bool> condition, float seconds)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < seconds)
		{
			if (condition())
				return true;
			Play.Frames(1);
			Thread.Sleep(30);
		}
		return condition();
	}

	// The second copy: Host.dll with its own PlayerPrefs, data and device id, the same backend and peer folder.
	sealed class Copy : IDisposable
	{
		readonly Process process;
		readonly List<string> lines = new List<string>();
		int mark;

		public Copy(string peers)
		{
			string dir = Path.Combine(Path.GetDirectoryName(peers), "copy-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "prefs.json"), "{\"ints\":{\"PLAYS_PER_PERIOD\":1}}");
			ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = dir };
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
			info.Environment["GAME_PREFS"] = Path.Combine(dir, "prefs.json");
			info.Environment["GAME_DEVICE_ID"] = "device-bob";
			info.Environment["GAME_PF_DIR"] = peers;
			info.Environment.Remove("GAME_LOG");
			process = Process.Start(info);
			process.OutputDataReceived += (s, e) => { lock (lines) if (e.Data != null) lines.Add(e.Data); };
			process.BeginOutputReadLine();
		}

		public void Do(string command)
		{
			lock (lines)
				mark = lines.Count;
			process.StandardInput.WriteLine(command);
		}

		// The last screen printed since the last command.
		public string Screen()
		{
			lock (lines)
			{
				int start = lines.FindLastIndex(l => l.StartsWith("--- screen"));
				return start < mark ? string.Empty : string.Join("\n", lines.Skip(start));
			}
		}

		// Runs both copies until this one shows one of the texts (it is asked to look every half second).
		public bool Shows(params string[] texts)
		{
			Stopwatch asked = Stopwatch.StartNew();
			return Both(() =>
			{
				if (asked.ElapsedMilliseconds > 500)
				{
					process.StandardInput.WriteLine("look");
					asked.Restart();
				}
				return texts.Any(Screen().Contains);
			}, 30);
		}

		public void Dispose()
		{
			if (!process.HasExited)
				process.Kill(true);
			process.Dispose();
			// This copy leaves the network, as the next test starts the engine afresh.
			SingletonScript<FFPFController>.Instance.deactivateNetwork();
			Time.timeScale = 1;
			Environment.SetEnvironmentVariable("GAME_DEVICE_ID", null);
			Environment.SetEnvironmentVariable("GAME_PF_DIR", null);
		}
	}
}
