using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

// Drives the program as the host does: its scene builders, frames, and console commands.
static class Play
{
	// cleanDevice: no PlayerPrefs, as on a new device (read again after the reset, whose OnDestroy calls may still write some).
	// The settings and the ad service (plain static singletons) are made again, as on a new start.
	public static void Start(bool cleanDevice = false)
	{
		EngineLoop.Reset();
		foreach (Type single in new[] { typeof(ApplicationSettings), typeof(Valtelor.ValtelorAdService) })
			single.GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		if (cleanDevice && File.Exists(Environment.GetEnvironmentVariable("GAME_PREFS")))
		{
			File.Delete(Environment.GetEnvironmentVariable("GAME_PREFS"));
			EngineLoop.Reset();
		}
		Scenes.Register();
		EngineLoop.LoadScene("EntryScene");
	}

	// Runs frames of 1/30 s; real time passes too, so that web requests can be answered.
	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			EngineLoop.Step(1f / 30f);
			Thread.Sleep(2);
		}
	}

	// Runs frames until the condition holds; false after the given seconds of simulated time.
	public static bool Until(Func<bool> condition, float seconds = 20)
	{
		for (int i = 0; i < seconds * 30; i++)
		{
			if (condition())
				return true;
			Frames(1);
		}
		return condition();
	}

	// A console command (click, type, key, touch, drag, wait), then the frames the host would run.
	public static void Do(string line)
	{
		string[] words = line.Split(' ', 2);
		double seconds = Program.Run(words[0], words.Length > 1 ? words[1] : string.Empty);
		Frames(8 + (int)(seconds * 30));
	}

	public static bool Shows(string text)
	{
		return ScreenControls.Current().Any(c => c.Text != null && c.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
	}

	// A new device, a new account made on the team screen (Create Account), then the main menu.
	public static void SignUp(string name)
	{
		Start(true);
		Xunit.Assert.True(Until(() => Shows("Would you like to receive notifications?")));
		Do("click No");
		Xunit.Assert.True(Until(() => Shows("Create Account")));
		Do("click Create Account");
		foreach (string[] field in new[] { new[] { "Team Name", name }, new[] { "Email", Guid.NewGuid().ToString("N") + "@example.com" }, new[] { "Password", "secret1" } })
			Do("type " + (ScreenControls.Current().FindIndex(c => c.Kind == "label" && c.Text == field[0]) + 1) + " " + field[1]);
		Do("click Save");
		Xunit.Assert.True(Until(() => Shows("Sync")));
	}

	// Clicks the control that stands offset places after the label.
	public static void Row(string label, int offset)
	{
		int index = ScreenControls.Current().FindIndex(c => c.Kind == "label" && c.Text == label);
		Xunit.Assert.True(index >= 0, label);
		Do("click " + (index + offset));
	}

	// What the program prints while the action runs (the device and social stand-ins print what they would do).
	public static string Printed(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try { action(); }
		finally { Console.SetOut(console); }
		return printed.ToString();
	}

	// Runs the action with the engine log (GAME_LOG) on: it logs no exception and no missing image cache.
	public static void LogsNoFault(Action action)
	{
		TextWriter error = Console.Error;
		StringWriter logged = new StringWriter();
		Environment.SetEnvironmentVariable("GAME_LOG", "1");
		Console.SetError(logged);
		try { action(); }
		finally { Console.SetError(error); Environment.SetEnvironmentVariable("GAME_LOG", null); }
		Xunit.Assert.DoesNotContain("[Exception]", logged.ToString());
		Xunit.Assert.DoesNotContain("does not exist!", logged.ToString());
	}

	// A form posted to the backend stand-in's web API; its answer.
	public static string Post(string path, params (string, string)[] fields)
	{
		using HttpClient http = new HttpClient();
		FormUrlEncodedContent form = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)));
		return http.PostAsync(TestSetup.Host + "/api/1-0-0/" + path, form).Result.Content.ReadAsStringAsync().Result;
	}

	// How often the backend stand-in was sent that analytic.
	public static int Sent(string tag)
	{
		Match count = Regex.Match(Post("analytics/count"), "\"" + tag + "\":(\\d+)");
		return count.Success ? int.Parse(count.Groups[1].Value) : 0;
	}

	// An account made on the backend directly, not through the program; its id.
	public static long NewAccount(string email, string name)
	{
		string reply = Post("consumer/signup", ("email", email), ("name", name), ("password", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("pw"))));
		return long.Parse(System.Text.RegularExpressions.Regex.Match(reply, "\"accountId\":(\\d+)").Groups[1].Value);
	}
}
