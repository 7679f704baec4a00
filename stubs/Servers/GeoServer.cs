// Stand-in for the geo lookup (http://203.0.113.10:3080/, reached here as /geo) and the consent-
// analytics endpoint (http://203.0.113.10:3092/, reached here as /consent).
//   GET /geo/...     -> text/plain "<country code>,<caller's address>", e.g. "US,127.0.0.1"; the first
//                       field is what RalroLix.ConsentInitializer reads, and InternetChecker needs a
//                       second one. The code is Country (from STUB_GEO_COUNTRY, default "US").
//                       While Down is set it answers 503 instead.
//   GET /consent/... -> 200 "OK"; each request's path and query (e.g. "/consent/consent?project=X&answer=YES")
//                       is kept in ConsentReports.
using System;
using System.Collections.Generic;
using System.Net;

namespace Servers
{
	public sealed class GeoServer : IRouteHandler
	{
		public string Country { get; set; } = Environment.GetEnvironmentVariable("STUB_GEO_COUNTRY") is { Length: > 0 } c ? c : "US";

		/// <summary>While true the geo lookup fails (503).</summary>
		public bool Down { get; set; }

		readonly List<string> _consentReports = new List<string>();

		/// <summary>A snapshot of the consent-analytics requests so far, in order.</summary>
		public IReadOnlyList<string> ConsentReports { get { lock (_consentReports) return _consentReports.ToArray(); } }

		public void Handle(HttpListenerContext ctx, string path, string body)
		{
			if (path.StartsWith("/consent", StringComparison.Ordinal))
			{
				lock (_consentReports) _consentReports.Add(path + ctx.Request.Url.Query);
				StubServer.Reply(ctx, 200, "OK", "text/plain");
			}
			else if (Down)
				StubServer.Reply(ctx, 503, "geo lookup is down", "text/plain");
			else
				StubServer.Reply(ctx, 200, Country + "," + ctx.Request.RemoteEndPoint.Address, "text/plain");
		}
	}
}
