// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityEngine.WWW (Unity is the host and is
// not rebuilt): requests are handed to HttpClient; the result is taken in on the player loop when
// the game polls isDone, so callbacks stay on the main thread. Base URLs are mapped to local ones
// by the environment variable STUB_URL_MAP ("from=to;from=to"), so no run calls the addresses that
// the code names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public static class UrlMap
	{
		public static string Map(string url)
		{
			var setting = Environment.GetEnvironmentVariable("STUB_URL_MAP");
			if (string.IsNullOrEmpty(setting) || url == null) return url;
			foreach (var pair in setting.Split(';', StringSplitOptions.RemoveEmptyEntries))
			{
				var i = pair.IndexOf('=');
				if (i > 0 && url.StartsWith(pair.Substring(0, i), StringComparison.OrdinalIgnoreCase))
					return pair.Substring(i + 1) + url.Substring(i);
			}
			return url;
		}

		/// <summary>Only this machine is reached: any other address fails as it would with no network,
		/// so no run calls the addresses that the code names.</summary>
		public static bool IsLocal(string url) => Uri.TryCreate(url, UriKind.Absolute, out var u) && u.IsLoopback;

		private static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };

		internal sealed class Response { public int Status; public byte[] Body; public string Error; }

		internal static Task<Response> Send(string method, string url, byte[] body, Dictionary<string, string> headers, int timeoutSeconds)
		{
			var endIO = Host.BeginIO();
			return Task.Run(async () =>
			{
				try
				{
					if (!IsLocal(Map(url))) return new Response { Body = new byte[0], Error = "Cannot resolve destination host" };
					using var cts = new CancellationTokenSource(timeoutSeconds > 0 ? TimeSpan.FromSeconds(timeoutSeconds) : Timeout.InfiniteTimeSpan);
					var req = new HttpRequestMessage(new HttpMethod(method ?? "GET"), Map(url));
					if (body != null) req.Content = new ByteArrayContent(body);
					foreach (var h in headers)
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { if (req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
						else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					using var res = await Client.SendAsync(req, cts.Token);
					var bytes = await res.Content.ReadAsByteArrayAsync(cts.Token);
					return new Response { Status = (int)res.StatusCode, Body = bytes, Error = res.IsSuccessStatusCode ? null : $"HTTP/1.1 {(int)res.StatusCode} {res.ReasonPhrase}" };
				}
				catch (OperationCanceledException) { return new Response { Body = new byte[0], Error = "Request timeout" }; }
				catch (Exception e) { return new Response { Body = new byte[0], Error = "Cannot connect to destination host: " + e.Message }; }
				finally { endIO(); }
			});
		}
	}

	public class DownloadHandler : IDisposable
	{
		internal byte[] _data;
		public byte[] data => _data ?? new byte[0];
		public string text => System.Text.Encoding.UTF8.GetString(data);
		public bool isDone { get; internal set; }
		public void Dispose() { }
	}
	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	public class UploadHandler : IDisposable
	{
		internal byte[] _data;
		public byte[] data => _data;
		public string contentType { get; set; }
		public void Dispose() { }
	}
	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { _data = data; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
		public override bool isDone => webRequest.isDone;
		/// <summary>
		/// While the request is pending, progress stays at 0.5 in this stub. Unity reports the real
		/// progress, rising from 0 to 1.
		/// </summary>
		public override float progress => webRequest.isDone ? 1f : 0.5f;
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";
		private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
		private Task<UrlMap.Response> _task;
		private bool _done;

		public UnityWebRequest() { }
		public UnityWebRequest(string url) { this.url = url; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{ this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

		public string url { get; set; }
		public string method { get; set; } = "GET";
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public string error { get; private set; }
		public long responseCode { get; private set; }
		public bool isNetworkError => _done && responseCode == 0 && error != null;
		public bool isHttpError => _done && responseCode >= 400;
		public bool isDone
		{
			get
			{
				if (_done || _task == null || !_task.IsCompleted) return _done;
				var r = _task.Result;
				responseCode = r.Status;
				error = r.Error;
				if (downloadHandler != null) { downloadHandler._data = r.Body; downloadHandler.isDone = true; }
				return _done = true;
			}
		}

		public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET", new DownloadHandlerBuffer(), null);

		public void SetRequestHeader(string name, string value) => _headers[name] = value;
		public string GetRequestHeader(string name) => _headers.TryGetValue(name, out var v) ? v : null;

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var body = uploadHandler?.data;
			if (uploadHandler?.contentType != null && !_headers.ContainsKey("Content-Type")) _headers["Content-Type"] = uploadHandler.contentType;
			_task = UrlMap.Send(method, url, body, _headers, timeout);
			return new UnityWebRequestAsyncOperation { webRequest = this };
		}
		public UnityWebRequestAsyncOperation Send() => SendWebRequest();
		/// <summary>
		/// Abort does nothing here, so the request still runs and completes. In Unity, Abort stops
		/// the request, which then ends with an error.
		/// </summary>
		public void Abort() { }
		public void Dispose() { }
	}
}

namespace UnityEngine
{
	using UnityEngine.Networking;

	/// <summary>Stand-in for the old WWW class: a GET (or a POST with data) through the same network layer.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly UnityWebRequest _request;
		public WWW(string url) : this(url, null) { }
		public WWW(string url, byte[] postData)
		{
			this.url = url;
			_request = new UnityWebRequest(url, postData == null ? "GET" : "POST", new DownloadHandlerBuffer(), postData == null ? null : new UploadHandlerRaw(postData));
			_request.SendWebRequest();
		}
		/// <summary>
		/// In this stub, version is ignored and nothing is cached, so each call downloads again.
		/// Unity keeps downloaded bundles in a cache keyed by version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
		public string url { get; }
		public bool isDone => _request.isDone;
		public float progress => isDone ? 1f : 0.5f;
		public string error => isDone ? _request.error : null;
		public string text => isDone ? _request.downloadHandler.text : "";
		public byte[] bytes => isDone ? _request.downloadHandler.data : new byte[0];
		/// <summary>
		/// Here, any download that finishes without an error gives a new, empty AssetBundle. Unity
		/// loads the bundle from the downloaded bytes.
		/// </summary>
		public AssetBundle assetBundle => isDone && error == null ? new AssetBundle() : null;
		public override bool keepWaiting => !isDone;
		public void Dispose() { }
	}
}
