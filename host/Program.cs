// Stand-in for the engine's player: loads the entry scene, runs frames in real time and takes console commands (each prints the screen).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
	static void Main()
	{
		BlockingCollection<string> commands = new BlockingCollection<string>();
		// Commands are read on a background thread and queued, so the frame loop never blocks on
		// the console. At end of input "quit" is queued, so the loop still stops.
		new Thread(() => { string line; while ((line = Console.ReadLine()) != null) commands.Add(line); commands.Add("quit"); }) { IsBackground = true }.Start();
		Scenes.Register();
		EngineLoop.LoadScene("EntryScene");
		Stopwatch clock = Stopwatch.StartNew();
		// printAt below zero means no screen print is pending. last is the clock reading at the
		// previous step.
		double last = 0, printAt = -1;
		int frames = 0;
		while (true)
		{
			double now = clock.Elapsed.TotalSeconds;
			// Each step advances the engine by the wall-clock seconds since the previous step.
			EngineLoop.Step((float)(now - last));
			last = now;
			if (frames > 0)
				frames--;
			// A pending print waits for the command's seconds and for at least 8 further frames.
			// For example, "wait 2" taken at t=10 prints at the first step with t≥12, once 8
			// frames have run.
			if (printAt >= 0 && frames <= 0 && now >= printAt)
			{
				Look();
				printAt = -1;
			}
			string line;
			// A new command is taken only while no print is pending, so each command's screen is
			// printed before the next command runs.
			if (printAt < 0 && commands.TryTake(out line))
			{
				// Splits off the command word, and the rest of the line, spaces included, goes to
				// Run as one string.
				string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
					continue;
				if (words[0] == "quit")
					break;
				double seconds = 0;
				frames = 8;
				try
				{
					seconds = Run(words[0], words.Length > 1 ? words[1] : string.Empty);
				}
				catch (Exception e)
				{
					Console.WriteLine("? " + e.Message);
				}
				// A command that threw still schedules a print, with zero seconds, after its
				// message.
				printAt = now + seconds;
			}
			// Sleeps out the rest of a 33 ms slot, about 30 steps a second. A step that took 40 ms
			// sleeps 0.
			Thread.Sleep(Math.Max(0, 33 - (int)((clock.Elapsed.TotalSeconds - now) * 1000)));
		}
	}

	// Carries out one command; returns how long (seconds) to run before printing the screen.
	public static double Run(string command, string rest)
	{
		// A missing argument makes a[...] throw, which Main catches and prints like any other
		// error.
		string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (command)
		{
		case "look":
			return 0;
		case "click":
			Find(rest, c => c.Click != null).Click();
			return 0;
		case "type":
			// A quoted target runs through its closing quote, so "Name box" Bob types Bob into the
			// control whose text is Name box. Unquoted, the target is the first word.
			string target = rest.StartsWith("\"") ? rest.Substring(0, rest.IndexOf('"', 1) + 1) : a[0];
			Find(target, c => c.Type != null).Type(rest.Substring(target.Length).Trim());
			return 0;
		case "key":
			// Key names match without regard to case, so escape and Escape both work.
			Input.SimulateKey((KeyCode)Enum.Parse(typeof(KeyCode), a[0], true));
			return 0;
		case "touch":
			Input.SimulateTouch(Num(a[0]), Num(a[1]));
			return 0;
		case "drag":
			Input.SimulateDrag(Num(a[0]), Num(a[1]), Num(a[2]), Num(a[3]), 10);
			// Unlike the other input commands, a drag lets half a second of frames run before the
			// print.
			return 0.5;
		case "wait":
			// wait only runs frames. Numbers parse with the invariant culture, so decimals take a
			// dot, as in wait 1.5.
			return Num(a[0]);
		}
		// Any unknown command word ends here, and Main prints this list.
		throw new ArgumentException("commands: look, click <index or text>, type <index or text> <value>, key <KeyCode>, touch <x> <y>, drag <x1> <y1> <x2> <y2>, wait <seconds>, quit");
	}

	static float Num(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	// By index in the screen list, else by text (exact, then contained), among the controls that can do it.
	static ScreenControl Find(string target, Predicate<ScreenControl> can)
	{
		List<ScreenControl> screen = ScreenControls.Current();
		int index;
		// A number picks that list position only when it is in range and that control can act.
		// Otherwise the number is tried as text.
		if (int.TryParse(target, out index) && index >= 0 && index < screen.Count && can(screen[index]))
			return screen[index];
		// Quotes are removed so a quoted label also matches by text, and both text matches ignore
		// case.
		target = target.Trim('"');
		return screen.Find(c => can(c) && string.Equals(c.Text, target, StringComparison.OrdinalIgnoreCase))
			?? screen.Find(c => can(c) && c.Text.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0)
			?? throw new ArgumentException("no such control: " + target);
	}

	static void Look()
	{
		List<ScreenControl> screen = ScreenControls.Current();
		Console.WriteLine("--- screen (" + screen.Count + ")");
		for (int i = 0; i < screen.Count; i++)
		{
			ScreenControl c = screen[i];
			// Toggles and choices show [x] when on and [ ] when off. Other kinds show no state.
			string state = c.Kind == "toggle" || c.Kind == "choice" ? (c.On ? " [x]" : " [ ]") : string.Empty;
			Console.WriteLine("[" + i + "] " + c.Kind + state + " \"" + c.Text + "\"");
		}
	}
}
