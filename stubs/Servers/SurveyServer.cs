// Stand-in for the survey server of the ExperimentSDK (https://survey.example:443, reached here as
// /survey). JSON POST endpoints; every reply is JSON:
//   /auth     { applicationIdentifier, deviceIdentifier } -> { token }   (counts SignIns)
//   /surveys  {} -> { id, timestamp, variants: [{ id, hmac, salt }] }
//   /votes    { surveyId, variantId, hmac, salt, timestamp } -> empty 200 body (recorded in Votes)
// /surveys and /votes need "Authorization: <token>" with a token this server handed out, else they
// answer 401 { name, message: "INVALID_TOKEN", code, type: "AuthorizationError" }; ForgetTokens()
// drops every token. A variant's hmac is HMAC-SHA256 (a key of this server) over
// "surveyId|variantId|salt|timestamp", in hex; a vote must carry it unchanged. Failures answer
// { name, message, code, type } with an ...Error name, like the ad server.
// GET /page?survey=<id> serves the survey page: one button a variant, a close button. Its script sends
// the web-view messages uniwebview://message?text=LOAD when loaded, ...?text=VOTE<variant id> on a
// choice and ...?text=CLOSE on close.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Servers
{
	public sealed class SurveyServer : IRouteHandler
	{
		public sealed record Vote(string SurveyId, string VariantId, string DeviceIdentifier);

		/// <summary>The question and its variants (id, label) of every survey.</summary>
		public const string Question = "How do you like the game?";
		public static readonly KeyValuePair<string, string>[] Variants =
		{
			new KeyValuePair<string, string>("1", "Love it"),
			new KeyValuePair<string, string>("2", "It is fine"),
			new KeyValuePair<string, string>("3", "Not for us"),
		};

		readonly List<Vote> _votes = new List<Vote>();
		readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>(); // token -> device
		readonly ConcurrentDictionary<string, long> _surveys = new ConcurrentDictionary<string, long>(); // id -> timestamp
		readonly byte[] _key = RandomNumberGenerator.GetBytes(32);
		int _signIns;

		/// <summary>A snapshot of the votes recorded so far, in order.</summary>
		public IReadOnlyList<Vote> Votes { get { lock (_votes) return _votes.ToArray(); } }
		public int SignIns => _signIns;

		/// <summary>Makes the server reject every token it handed out (INVALID_TOKEN).</summary>
		public void ForgetTokens() => _tokens.Clear();

		public void Handle(HttpListenerContext ctx, string path, string body)
		{
			if (ctx.Request.HttpMethod == "GET")
			{
				ServePage(ctx, path, ctx.Request.QueryString["survey"]);
				return;
			}
			JsonElement req;
			try { req = JsonDocument.Parse(string.IsNullOrWhiteSpace(body) ? "{}" : body).RootElement; }
			catch (JsonException e) { Fail(ctx, 400, "ValidationError", "invalid JSON: " + e.Message); return; }

			if (path == "/auth")
			{
				var device = Str(req, "deviceIdentifier");
				if (device == null || Str(req, "applicationIdentifier") == null)
				{
					Fail(ctx, 400, "ValidationError", "applicationIdentifier and deviceIdentifier are needed");
					return;
				}
				var token = "t-" + Guid.NewGuid().ToString("N");
				_tokens[token] = device;
				Interlocked.Increment(ref _signIns);
				StubServer.Reply(ctx, 200, new JsonObject { ["token"] = token }.ToJsonString());
				return;
			}
			var sent = ctx.Request.Headers["Authorization"];
			if (string.IsNullOrEmpty(sent) || !_tokens.TryGetValue(sent, out var deviceId))
			{
				Fail(ctx, 401, "AuthorizationError", "INVALID_TOKEN");
				return;
			}
			switch (path)
			{
				case "/surveys":
					var id = "s-" + Guid.NewGuid().ToString("N");
					var timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					_surveys[id] = timestamp;
					var variants = new JsonArray();
					foreach (var variant in Variants)
					{
						var salt = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
						variants.Add(new JsonObject { ["id"] = variant.Key, ["hmac"] = Sign(id, variant.Key, salt, timestamp), ["salt"] = salt });
					}
					StubServer.Reply(ctx, 200, new JsonObject { ["id"] = id, ["timestamp"] = timestamp, ["variants"] = variants }.ToJsonString());
					break;
				case "/votes":
					var surveyId = Str(req, "surveyId");
					var variantId = Str(req, "variantId");
					var stamp = req.TryGetProperty("timestamp", out var t) && t.ValueKind == JsonValueKind.Number ? t.GetInt64() : 0;
					if (surveyId == null || !_surveys.TryGetValue(surveyId, out var created) || created != stamp)
						Fail(ctx, 404, "NotFoundError", "unknown survey " + surveyId);
					else if (variantId == null || Str(req, "salt") == null || Str(req, "hmac") != Sign(surveyId, variantId, Str(req, "salt"), stamp))
						Fail(ctx, 400, "ValidationError", "INVALID_SIGNATURE");
					else
					{
						lock (_votes) _votes.Add(new Vote(surveyId, variantId, deviceId));
						StubServer.Reply(ctx, 200, "");
					}
					break;
				default:
					Fail(ctx, 404, "NotFoundError", "no route " + path);
					break;
			}
		}

		void ServePage(HttpListenerContext ctx, string path, string surveyId)
		{
			if (path != "/page" || surveyId == null || !_surveys.ContainsKey(surveyId))
			{
				StubServer.Reply(ctx, 404, "<html><body>no such survey</body></html>", "text/html");
				return;
			}
			var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Survey</title>" +
				"<script>function send(t){location.href='uniwebview://message?text='+encodeURIComponent(t);}</script></head>" +
				"<body onload=\"send('LOAD')\"><h1>" + WebUtility.HtmlEncode(Question) + "</h1>");
			foreach (var variant in Variants)
				html.Append("<button id=\"vote-" + WebUtility.HtmlEncode(variant.Key) + "\" onclick=\"send('VOTE" +
					WebUtility.HtmlEncode(variant.Key) + "');document.getElementById('thanks').hidden=false\">" +
					WebUtility.HtmlEncode(variant.Value) + "</button>");
			html.Append("<p id=\"thanks\" hidden>Thank you!</p><button id=\"close\" onclick=\"send('CLOSE')\">Close</button></body></html>");
			StubServer.Reply(ctx, 200, html.ToString(), "text/html; charset=utf-8");
		}

		string Sign(string surveyId, string variantId, string salt, long timestamp) =>
			Convert.ToHexString(HMACSHA256.HashData(_key, Encoding.UTF8.GetBytes(surveyId + "|" + variantId + "|" + salt + "|" + timestamp))).ToLowerInvariant();

		static string Str(JsonElement e, string name) =>
			e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String && v.GetString() != ""
				? v.GetString() : null;

		static void Fail(HttpListenerContext ctx, int status, string name, string message) =>
			StubServer.Reply(ctx, status, new JsonObject { ["name"] = name, ["message"] = message, ["code"] = status, ["type"] = name }.ToJsonString());
	}
}
