// Stands in for the game's backend web API: a loopback service answering /api/{version}/... from memory.
using System.Globalization;
using System.Text.Json;
using Server;

// Sends every GET or POST under /api/{version}/ to Api.Handle with the path trimmed of slashes and
// lowercased, and the version segment is never read. A null answer becomes a 404 JSON failure.
// /media/{id} serves stored bytes, and Req.Read lets form fields override query fields of the same
// name.
WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? Environment.GetEnvironmentVariable("GAME_SERVER_URLS") ?? "http://127.0.0.1:5080");
builder.Logging.SetMinimumLevel(LogLevel.Warning);
WebApplication app = builder.Build();
Api api = new Api();
JsonSerializerOptions json = new JsonSerializerOptions { PropertyNamingPolicy = null };

app.MapMethods("/api/{version}/{**path}", new[] { "GET", "POST" }, async (HttpContext ctx, string path) =>
{
	Req req = await Req.Read(ctx);
	object answer = api.Handle((path ?? "").Trim('/').ToLowerInvariant(), req);
	return answer == null
		? Results.Json(Api.Fail("Unknown API path " + path), json, statusCode: 404)
		: Results.Json(answer, json);
});

app.MapGet("/media/{id:long}", (long id) =>
{
	Media media = api.FindMedia(id);
	return media == null ? Results.NotFound() : Results.Bytes(media.Data, media.ContentType);
});

app.Run();

namespace Server
{
	// The sent fields (query string and form), the uploaded file, and the base URL of this service.
	public class Req
	{
		public Dictionary<string, string> F = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public IFormFile File;
		public string BaseUrl;

		public static async Task<Req> Read(HttpContext ctx)
		{
			Req r = new Req { BaseUrl = ctx.Request.Scheme + "://" + ctx.Request.Host };
			foreach (var kv in ctx.Request.Query)
				r.F[kv.Key] = kv.Value.ToString();
			if (ctx.Request.HasFormContentType)
			{
				IFormCollection form = await ctx.Request.ReadFormAsync();
				foreach (var kv in form)
					r.F[kv.Key] = kv.Value.ToString();
				r.File = form.Files.GetFile("media") ?? form.Files.FirstOrDefault();
			}
			return r;
		}

		public bool Has(string k) { return F.ContainsKey(k); }
		public string S(string k, string d = "") { string v; return F.TryGetValue(k, out v) ? v : d; }
		public long L(string k) { double v; return double.TryParse(S(k), NumberStyles.Any, CultureInfo.InvariantCulture, out v) ? (long)v : 0; }
		public double D(string k) { double v; return double.TryParse(S(k), NumberStyles.Any, CultureInfo.InvariantCulture, out v) ? v : 0; }
		public bool B(string k, bool d = false) { return Has(k) ? S(k).Equals("true", StringComparison.OrdinalIgnoreCase) || S(k) == "1" : d; }
		public List<long> Ids(string k) { return S(k).Split(',', '|').Select(x => { long v; return long.TryParse(x.Trim(), out v) ? v : 0; }).Where(v => v != 0).ToList(); }
	}
}
