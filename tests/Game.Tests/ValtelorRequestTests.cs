/*
 * Tests the API request classes without a real backend. SentFields runs Initialize and then
 * PrepareRequest, and reads the fields back out of SignedURL's query string. Validation failures
 * are checked through MakeAPIRequest events, and response parsing by feeding bodies directly to
 * OnRequestCompletion. Transport outcomes come from a local HttpListener, whose address replaces
 * ApplicationSettings.HostMachine for the length of that test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Exceptions;
using Valtelor.Services.Responses;
using Xunit;

[Collection("Engine")]
public class ValtelorRequestTests
{
	static void Start()
	{
		EngineLoop.Reset();
		new GameObject("Menu").AddComponent<MenuManager>();
	}

	static Dictionary<string, string> SentFields(APIRequest request)
	{
		// SignedURL is only built after Initialize and then PrepareRequest.
		request.Initialize();
		request.PrepareRequest();
		string query = request.SignedURL.Substring(request.SignedURL.IndexOf('?') + 1);
		// Each name=value pair is unescaped into a dictionary; a repeated name would make
		// ToDictionary throw.
		return query.Split('&').Select(p => p.Split('=')).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));
	}

	[Fact]
	public void FieldsAreSentUnlessIgnoredWithDefaultsAndBaseFields()
	{
		Start();
		Dictionary<string, string> score = SentFields(new CreateScoreRequest("key-1", 0, 5, 0, 7, 3, 10) { AccountID = 9 });
		// Keys are sorted ordinally so the test can check the exact set of fields sent, including
		// the base fields, and that no others are sent.
		Assert.Equal(new[] { "accountId", "appId", "appKey", "deviceId", "gameId", "gameLevelId", "points", "timeTaken" }, score.Keys.OrderBy(k => k, StringComparer.Ordinal));
		Assert.Equal("key-1", score["appKey"]);
		Assert.Equal("9", score["accountId"]);
		Assert.Equal("7", score["gameLevelId"]);

		BlockAccountRequest block = new BlockAccountRequest(42);
		Dictionary<string, string> blockFields = SentFields(block);
		// Besides the account id, the block request sends these two flags with their default
		// values.
		Assert.Equal("true", blockFields["blockFlagValue"]);
		Assert.Equal("false", blockFields["removeFromGroupsIfBlocked"]);
		Assert.Equal("42", blockFields["accountIdBeingBlocked"]);
		Assert.StartsWith(ApplicationSettings.Instance.HostMachine + "/api/" + APIRequest.API_VERSION + "/block/account?", block.SignedURL);
	}

	[Fact]
	public void InvalidRequestsRaiseOnRequestInvalidAndSendNothing()
	{
		Start();
		APIRequest[] invalid =
		{
			new LoginRequestEncoded() { Password = "pw", AppName = "Game" },          // FieldRequiresValidation: empty username
			new CreateScoreRequest("key-1", 1, 1, 1, 1, 0, 0),                           // RequiresSecondarValidation: no points and no time
			new MissionStatusRequest(),                                                   // FieldRequiresValidation(0): no mission
		};
		foreach (APIRequest request in invalid)
		{
			// The counters are fresh for each request, so each one must raise OnRequestInvalid
			// exactly once and never begin.
			int invalidCount = 0, begun = 0;
			request.OnRequestInvalid += r => invalidCount++;
			request.OnRequestBegin += r => begun++;
			APIHandler.Instance.MakeAPIRequest(request);
			EngineLoop.Step(0.1f);
			Assert.Equal(1, invalidCount);
			Assert.Equal(0, begun);
		}
		// Unlike the invalid score request, which has 0 in both of its last two arguments, a
		// nonzero last argument is enough to pass validation.
		CreateScoreRequest timed = new CreateScoreRequest("key-1", 1, 1, 1, 1, 0, 12);
		timed.Initialize();
		Assert.True(timed.Validate());
	}

	[Fact]
	public void ScoreHandlerReportsHtmlUnknownAndInvalidAnswers()
	{
		Start();
		List<Exception> exceptions = new List<Exception>();
		List<ValtelorResponse> invalid = new List<ValtelorResponse>();
		Action<Exception> onException = exceptions.Add;
		Action<ValtelorResponse> onInvalid = invalid.Add;
		// The handlers are static, so the finally block removes them to keep them out of later
		// tests.
		ValtelorAPI.onCreateScoreException += onException;
		ValtelorAPI.onCreateScoreInvalid += onInvalid;
		try
		{
			CreateScoreRequest request = new CreateScoreRequest("key-1", 1, 1, 1, 1, 3, 12);
			// The request is prepared first so that SignedURL exists; the HTML exception must
			// carry it as Params.
			SentFields(request);
			// Three bodies take three paths: HTML raises ValtelorHTMLException, text that is not
			// JSON raises ValtelorUnknownResponseFormatException, and valid:false goes to the
			// invalid handler instead of raising.
			foreach (string body in new[] { "<html><body>Bad gateway</body></html>", "not json", "{\"valid\":false,\"message\":\"closed\"}" })
			{
				request.Response = body;
				request.OnRequestCompletion(request);
			}
			Assert.Equal(2, exceptions.Count);
			ValtelorHTMLException html = Assert.IsType<ValtelorHTMLException>(exceptions[0]);
			Assert.Equal(request.SignedURL, html.Params);
			Assert.IsType<ValtelorUnknownResponseFormatException>(exceptions[1]);
			Assert.Equal("closed", Assert.Single(invalid).message);
		}
		finally
		{
			ValtelorAPI.onCreateScoreException -= onException;
			ValtelorAPI.onCreateScoreInvalid -= onInvalid;
		}
	}

	[Fact]
	public void AnswersAreSortedIntoCompletionErrorAndFailed()
	{
		Start();
		// The local server answers every request with valid JSON. It returns status 500 for paths
		// ending in "logout" and 200 for all others, and keeps the last request body in form.
		HttpListener server = new HttpListener();
		int port = FreePort();
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		string form = null;
		Task.Run(() =>
		{
			while (server.IsListening)
			{
				HttpListenerContext context;
				// GetContext throws once the listener is stopped or closed, which ends the
				// background loop.
				try { context = server.GetContext(); } catch (Exception) { return; }
				form = new System.IO.StreamReader(context.Request.InputStream).ReadToEnd();
				context.Response.StatusCode = context.Request.Url.AbsolutePath.EndsWith("logout") ? 500 : 200;
				byte[] body = System.Text.Encoding.UTF8.GetBytes("{\"valid\":true,\"message\":\"ok\"}");
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		});
		// The real host is saved here and restored in finally.
		string host = ApplicationSettings.Instance.HostMachine;
		try
		{
			ApplicationSettings.Instance.HostMachine = "http://127.0.0.1:" + port;
			Assert.Equal("Completion:ok", Send(new BlockAccountRequest(42)));
			// The account id also appears in the posted body, not only in the signed URL.
			Assert.Contains("accountIdBeingBlocked=42", form);
			// A 500 answer goes to OnRequestError, which carries the server's body.
			Assert.StartsWith("Error:", Send(new LogoutRequest()));
			server.Stop();
			// With the server stopped, the connection fails, so OnRequestFailed is raised and the
			// handler records that it has no connection.
			Assert.Equal("Failed", Send(new LogoutRequest()));
			Assert.False(APIHandler.Instance.HasInternetConnection);
		}
		finally
		{
			ApplicationSettings.Instance.HostMachine = host;
			server.Close();
		}
	}

	static string Send(APIRequest request)
	{
		string outcome = null;
		bool ended = false;
		// Each handler overwrites outcome, so whichever of them runs last decides the result.
		request.OnRequestCompletion += r => outcome = "Completion:" + r.GetResponse<ValtelorResponse>().message;
		request.OnRequestError += r => outcome = "Error:" + r.Response;
		request.OnRequestFailed += r => outcome = "Failed";
		request.OnRequestEnd += r => ended = true;
		APIHandler.Instance.MakeAPIRequest(request);
		// The loop waits for OnRequestEnd for at most 500 steps of 0.01 with a 5 ms sleep each,
		// and returns null if no outcome handler ran.
		for (int i = 0; i < 500 && !ended; i++)
		{
			EngineLoop.Step(0.01f);
			System.Threading.Thread.Sleep(5);
		}
		return outcome;
	}

	static int FreePort()
	{
		// Port 0 lets the system pick a free loopback port, which is released again before it is
		// returned.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}
}
