// Stand-in for the servers that can't be had here: the cross-promo ad server (/ads), the survey
// server (/survey), the geo lookup (/geo) and the consent-analytics endpoint (/consent), all on one
// HttpListener on 127.0.0.1. Tests start it in-process; `dotnet run --project stubs/Servers` runs it alone.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Servers
{
	public interface IRouteHandler
	{
		/// <summary>path is the part after the handler's prefix, e.g. "/auth/create".</summary>
		void Handle(HttpListenerContext ctx, string path, string body);
	}

	public sealed class StubServer : IDisposable
	{
		private readonly HttpListener _listener = new HttpListener();
		public int Port { get; private set; }
		public string BaseUrl => $"http://127.0.0.1:{Port}";

		public readonly AdServer Ads = new AdServer();
		public readonly SurveyServer Surveys = new SurveyServer();
		public readonly GeoServer Geo = new GeoServer();

		/// <summary>The value for STUB_URL_MAP that points the code's server addresses here.</summary>
		public string UrlMap =>
			$"https://adserver.example:443={BaseUrl}/ads;https://survey.example:443={BaseUrl}/survey;" +
			$"http://203.0.113.10:3080={BaseUrl}/geo;http://203.0.113.10:3092={BaseUrl}/consent";

		public static StubServer Start(int port = 0)
		{
			var server = new StubServer();
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			server.Port = port;
			server._listener.Prefixes.Add($"http://127.0.0.1:{port}/");
			server._listener.Start();
			new Thread(server.Serve) { IsBackground = true }.Start();
			return server;
		}

		private void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = _listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Dispatch(ctx));
			}
		}

		private void Dispatch(HttpListenerContext ctx)
		{
			try
			{
				var path = ctx.Request.Url.AbsolutePath;
				var body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
				var slash = path.IndexOf('/', 1);
				var prefix = slash < 0 ? path : path.Substring(0, slash);
				var rest = slash < 0 ? "/" : path.Substring(slash);
				IRouteHandler handler = prefix switch
				{
					"/ads" => Ads,
					"/survey" => Surveys,
					"/geo" => Geo,
					"/consent" => Geo,
					_ => null
				};
				if (handler == null)
					Reply(ctx, 404, "not found");
				else
					handler.Handle(ctx, prefix == "/consent" ? "/consent" + rest : rest, body);
			}
			catch (Exception e)
			{
				try { Reply(ctx, 500, e.Message); } catch (Exception) { }
			}
		}

		public static void Reply(HttpListenerContext ctx, int status, string body, string contentType = "application/json")
		{
			var bytes = Encoding.UTF8.GetBytes(body ?? "");
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = contentType;
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		public void Dispose()
		{
			_listener.Stop();
			_listener.Close();
		}

		public static void Main(string[] args)
		{
			var server = Start(args.Length > 0 ? int.Parse(args[0]) : 0);
			Console.WriteLine($"Stand-in servers on {server.BaseUrl}");
			Console.WriteLine($"STUB_URL_MAP={server.UrlMap}");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
