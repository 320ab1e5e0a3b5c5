// Stand-in for the Playfield logger: writes to standard error only when env GAME_LOG is set, and t() only for the tags given to SetTags (all when none).
using System;
using System.Linq;

namespace Playfield
{
	public static class Log
	{
		public enum Level
		{
			ALL
		}

		static string[] tags;

		public static Level LoggingLevel { get; set; }

		public static void SetTags(string[] newTags)
		{
			tags = newTags;
		}

		public static void t(string tag, string format, params object[] args)
		{
			if (tags == null || tags.Length == 0 || tags.Contains(tag))
				Write(tag, format, args);
		}

		public static void d(string format, params object[] args)
		{
			Write("D", format, args);
		}

		public static void i(string format, params object[] args)
		{
			Write("I", format, args);
		}

		public static void e(string message)
		{
			Write("E", message, null);
		}

		public static void e(string message, Exception exception)
		{
			Write("E", message + " " + exception, null);
		}

		static void Write(string tag, string format, object[] args)
		{
			if (Environment.GetEnvironmentVariable("GAME_LOG") == null)
				return;
			string text = format;
			if (args != null && args.Length > 0)
			{
				try
				{
					text = string.Format(format, args);
				}
				catch (FormatException)
				{
				}
			}
			Console.Error.WriteLine("[" + tag + "] " + text);
		}
	}
}
