// Stand-in for the cross-promo ad server (https://adserver.example:443, reached here as /ads).
// JSON POST endpoints, as the SDK's request/reply classes (src/CrossPromoSDK/API) shape them:
//   /auth/create    AuthParams -> { sessionId, consumerToken, expiresAt }   (no session needed)
//   /remote-config  { apiVersion } -> RemoteConfig (the eight RemoteConfigResult fields)
//   /advertisement  { adType } -> { creatives: [...], timestamp }   (creatives.json, matching adType)
//   /fill-request   { adType, creativeId, isCached } -> { timestamp, fillRequestId }
//   /fill           { adType, creativeId, fillRequestId, isCached } -> { timestamp, viewId }
//   /view           { adType, creativeId, viewId, ... } -> { timestamp, clickId }
//   /click          { adType, creativeId, clickId, timestamp } -> { redirectUrl }
// Every call but /auth/create needs "Authorization: <sessionId>" with a session it issued. Each id
// must be one this server issued for the same creative at the step before. Failures answer
// { name, message, code, type } with an ...Error name, as the SDK expects.
// GET <containerUrl>/<html5|image|video>/<assetUrl> serves the creative's page; its links send the
// web-view messages uniwebview://click and uniwebview://close.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Servers
{
	/// <summary>
	/// Answers the ad routes: a GET returns an HTML page for the creative whose type folder and
	/// assetUrl match the path under containerUrl, while a POST body is parsed as JSON.
	/// /auth/create opens a session and reuses a sent consumer token that is known and not expired;
	/// every other POST route needs a known session in Authorization. The chain /fill-request,
	/// /fill, /view, /click accepts at each later step only an id the step before issued for the
	/// same creative. Ids share one counter, so if the third id is a /fill reply it reads "view-3".
	/// </summary>
	public sealed class AdServer : IRouteHandler
	{
		public sealed record AuthRequest(string ConsumerToken, string SourceId, bool FirstOpen, string SessionId, string Body);
		/// <summary>One attribution call: the id it sent and the id (for /click, the URL) it got back.</summary>
		public sealed record Report(string CreativeId, int AdType, string SentId, string Reply);

		public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
		public readonly ConcurrentQueue<AuthRequest> AuthRequests = new ConcurrentQueue<AuthRequest>();
		public readonly ConcurrentQueue<Report> FillRequests = new ConcurrentQueue<Report>();
		public readonly ConcurrentQueue<Report> Fills = new ConcurrentQueue<Report>();
		public readonly ConcurrentQueue<Report> Views = new ConcurrentQueue<Report>();
		public readonly ConcurrentQueue<Report> Clicks = new ConcurrentQueue<Report>();
		public readonly ConcurrentQueue<string> PagesServed = new ConcurrentQueue<string>();

		/// <summary>Where /click sends the user; null: the creative's storeUrl from creatives.json.</summary>
		public string RedirectUrl { get; set; }

		public readonly JsonObject RemoteConfig = new JsonObject
		{
			["advertisementQueueConcurrency"] = 2,
			["advertisementCacheMaxSize"] = 5,
			["minLoadedCreativesToShowAdvertisement"] = 2,
			["useTransparentWebView"] = false,
			["autoRefreshTimeout"] = 30.0,
			["connectionTimeout"] = 10,
			["staticUrl"] = "/static",
			["containerUrl"] = "/containers",
		};

		public static readonly TimeSpan ConsumerTokenLifetime = TimeSpan.FromDays(30);

		readonly JsonArray _creatives;
		readonly ConcurrentDictionary<string, long> _consumerTokens = new ConcurrentDictionary<string, long>();
		readonly ConcurrentDictionary<string, string> _sessions = new ConcurrentDictionary<string, string>();
		// id -> creative id, one map per step of the chain
		readonly ConcurrentDictionary<string, string> _fillRequestIds = new ConcurrentDictionary<string, string>();
		readonly ConcurrentDictionary<string, string> _viewIds = new ConcurrentDictionary<string, string>();
		readonly ConcurrentDictionary<string, string> _clickIds = new ConcurrentDictionary<string, string>();
		int _nextId;

		static readonly string[] ContainerFolders = { "html5", "image", "video" };
		static readonly int[] ContainerTypes = { 1, 2, 4 };

		public AdServer(string creativesPath = null)
		{
			_creatives = JsonNode.Parse(File.ReadAllText(creativesPath ?? Path.Combine(AppContext.BaseDirectory, "creatives.json"))).AsArray();
		}

		public void Handle(HttpListenerContext ctx, string path, string body)
		{
			Requests.Enqueue(path);
			if (ctx.Request.HttpMethod == "GET")
			{
				ServePage(ctx, path);
				return;
			}
			JsonElement req;
			try { req = JsonDocument.Parse(string.IsNullOrWhiteSpace(body) ? "{}" : body).RootElement; }
			catch (JsonException e) { Fail(ctx, 400, "ValidationError", "invalid JSON: " + e.Message); return; }

			if (path == "/auth/create")
			{
				CreateSession(ctx, req, body);
				return;
			}
			var session = ctx.Request.Headers["Authorization"];
			if (string.IsNullOrEmpty(session) || !_sessions.ContainsKey(session))
			{
				Fail(ctx, 401, "AuthorizationError", "no valid session");
				return;
			}
			var creativeId = Str(req, "creativeId");
			var adType = Int(req, "adType");
			switch (path)
			{
				case "/remote-config":
					lock (RemoteConfig) Ok(ctx, RemoteConfig.ToJsonString());
					break;
				case "/advertisement":
					var list = new JsonArray(_creatives.Where(c => Matches(c["type"].GetValue<int>(), adType)).Select(ForClient).ToArray());
					Ok(ctx, new JsonObject { ["creatives"] = list, ["timestamp"] = Now() }.ToJsonString());
					break;
				case "/fill-request":
					if (Creative(creativeId) == null) { Fail(ctx, 404, "NotFoundError", "unknown creative " + creativeId); break; }
					Step(ctx, FillRequests, creativeId, adType, null, _fillRequestIds, "fillRequestId");
					break;
				case "/fill":
					Chain(ctx, Fills, creativeId, adType, Str(req, "fillRequestId"), _fillRequestIds, _viewIds, "viewId");
					break;
				case "/view":
					Chain(ctx, Views, creativeId, adType, Str(req, "viewId"), _viewIds, _clickIds, "clickId");
					break;
				case "/click":
					var clickId = Str(req, "clickId");
					if (!Issued(_clickIds, clickId, creativeId)) { Fail(ctx, 400, "ValidationError", "unknown clickId " + clickId); break; }
					var url = RedirectUrl ?? (string)Creative(creativeId)["storeUrl"];
					Clicks.Enqueue(new Report(creativeId, adType, clickId, url));
					Ok(ctx, new JsonObject { ["redirectUrl"] = url }.ToJsonString());
					break;
				default:
					Fail(ctx, 404, "NotFoundError", "no route " + path);
					break;
			}
		}

		void CreateSession(HttpListenerContext ctx, JsonElement req, string body)
		{
			var sent = Str(req, "consumerToken");
			long expiresAt;
			var token = sent;
			if (sent == null || !_consumerTokens.TryGetValue(sent, out expiresAt) || expiresAt <= Now())
			{
				token = "ct-" + Guid.NewGuid().ToString("N");
				expiresAt = Now() + (long)ConsumerTokenLifetime.TotalSeconds;
				_consumerTokens[token] = expiresAt;
			}
			var sessionId = "s-" + Guid.NewGuid().ToString("N");
			_sessions[sessionId] = token;
			AuthRequests.Enqueue(new AuthRequest(sent, Str(req, "sourceId"),
				req.TryGetProperty("fo", out var fo) && fo.ValueKind == JsonValueKind.True, sessionId, body));
			Ok(ctx, new JsonObject { ["sessionId"] = sessionId, ["consumerToken"] = token, ["expiresAt"] = expiresAt }.ToJsonString());
		}

		void Chain(HttpListenerContext ctx, ConcurrentQueue<Report> log, string creativeId, int adType, string sentId,
			ConcurrentDictionary<string, string> from, ConcurrentDictionary<string, string> to, string replyName)
		{
			if (!Issued(from, sentId, creativeId))
				Fail(ctx, 400, "ValidationError", "unknown id " + (sentId ?? "(none)") + " for creative " + creativeId);
			else
				Step(ctx, log, creativeId, adType, sentId, to, replyName);
		}

		void Step(HttpListenerContext ctx, ConcurrentQueue<Report> log, string creativeId, int adType, string sentId,
			ConcurrentDictionary<string, string> to, string replyName)
		{
			var id = replyName.Substring(0, replyName.Length - 2) + "-" + Interlocked.Increment(ref _nextId);
			to[id] = creativeId;
			log.Enqueue(new Report(creativeId, adType, sentId, id));
			Ok(ctx, new JsonObject { ["timestamp"] = Now(), [replyName] = id }.ToJsonString());
		}

		void ServePage(HttpListenerContext ctx, string path)
		{
			// <containerUrl>/<folder>/<assetUrl>
			var prefix = ((string)RemoteConfig["containerUrl"]).TrimEnd('/') + "/";
			var creative = path.StartsWith(prefix, StringComparison.Ordinal)
				? _creatives.FirstOrDefault(c =>
				{
					var folder = Array.IndexOf(ContainerTypes, c["type"].GetValue<int>());
					return folder >= 0 && path == prefix + ContainerFolders[folder] + "/" + (string)c["assetUrl"];
				})
				: null;
			if (creative == null)
			{
				StubServer.Reply(ctx, 404, "<html><body>not found</body></html>", "text/html");
				return;
			}
			PagesServed.Enqueue(path);
			var title = WebUtility.HtmlEncode((string)creative["title"]);
			var image = WebUtility.HtmlEncode((string)creative["assets"]?["portrait"]?[0]?["url"] ?? "");
			StubServer.Reply(ctx, 200,
				"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + title + "</title></head><body>" +
				"<a id=\"ad\" href=\"uniwebview://click\"><img src=\"" + image + "\" alt=\"" + title + "\"><h1>" + title + "</h1></a>" +
				"<a id=\"close\" href=\"uniwebview://close\">close</a></body></html>", "text/html; charset=utf-8");
		}

		static bool Matches(int creativeType, int adType)
		{
			// HTML5 takes any requested type; image -> Interstitial, video -> RewardedVideo, banner -> Banner.
			var allowed = creativeType switch { 1 => 7, 2 => 1, 4 => 2, 8 => 4, _ => 0 };
			return (allowed & adType) != 0;
		}

		static JsonNode ForClient(JsonNode creative)
		{
			var copy = creative.DeepClone().AsObject();
			copy.Remove("title");
			copy.Remove("storeUrl");
			return copy;
		}

		JsonNode Creative(string id) => id == null ? null : _creatives.FirstOrDefault(c => (string)c["_id"] == id);

		static bool Issued(ConcurrentDictionary<string, string> ids, string id, string creativeId) =>
			id != null && ids.TryGetValue(id, out var owner) && owner == creativeId;

		static string Str(JsonElement e, string name) =>
			e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String && v.GetString() != ""
				? v.GetString() : null;

		static int Int(JsonElement e, string name) =>
			e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0;

		static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		static void Ok(HttpListenerContext ctx, string json) => StubServer.Reply(ctx, 200, json);

		static void Fail(HttpListenerContext ctx, int status, string name, string message) =>
			StubServer.Reply(ctx, status, new JsonObject { ["name"] = name, ["message"] = message, ["code"] = status, ["type"] = name }.ToJsonString());
	}
}
