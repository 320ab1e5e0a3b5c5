extern alias server;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

// Before any test: a private PlayerPrefs file and data folder, and the backend stand-in on a free loopback port,
// which the game's host setting points at.
static class TestSetup
{
	public static string Host;

	[ModuleInitializer]
	internal static void Init()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		Environment.SetEnvironmentVariable("GAME_PREFS", Path.Combine(dir, "prefs.json"));
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Host = "http://127.0.0.1:" + port;
		Environment.SetEnvironmentVariable("GAME_HOST", Host);
		// Started on a pool thread straight into the server's entry point: no code of this module runs there while it initializes.
		Action<string[]> main = (Action<string[]>)Delegate.CreateDelegate(typeof(Action<string[]>), typeof(server::Server.Api).Assembly.EntryPoint);
		ThreadPool.QueueUserWorkItem(main, new[] { "--urls", Host }, false);
		for (int i = 0; i < 100; i++)
		{
			try
			{
				using (TcpClient c = new TcpClient("127.0.0.1", port))
					return;
			}
			catch (SocketException)
			{
				Thread.Sleep(100);
			}
		}
	}
}
