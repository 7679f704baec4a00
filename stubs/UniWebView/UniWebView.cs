// Stand-in for UniWebView (a plug-in, not rebuilt): a web view that loads a page over HTTP and keeps
// its body; nothing is drawn or run. Page messages (uniwebview://path?key=value) and the close
// button are passed in by whoever plays the user (ReceiveMessage, Close). Its enums are in the two
// files beside it (UniWebViewTransitionEdge.cs, UniWebViewToolbarPosition.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

public struct UniWebViewMessage
{
	public string RawMessage;
	public string Scheme;
	public string Path;
	public Dictionary<string, string> Args;
}

public class UniWebView : MonoBehaviour
{
	public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
	public event PageFinishedDelegate OnPageFinished;

	public delegate void PageErrorReceivedDelegate(UniWebView webView, int errorCode, string errorMessage);
	public event PageErrorReceivedDelegate OnPageErrorReceived;

	public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
	public event MessageReceivedDelegate OnMessageReceived;

	public delegate bool ShouldCloseDelegate(UniWebView webView);
	public event ShouldCloseDelegate OnShouldClose;

	static readonly HttpClient Http = new HttpClient();

	public Rect Frame { get; set; }

	/// <summary>Host side: the body of the last page loaded.</summary>
	public string Content { get; private set; }

	/// <summary>Host side: true between Show and Hide.</summary>
	public bool IsShowing { get; private set; }

	Color _backgroundColor = Color.white;

	public void Load(string url)
	{
		StartCoroutine(LoadPage(url));
	}

	IEnumerator LoadPage(string url)
	{
		var endIO = Host.BeginIO();
		var task = Fetch(UrlMap.Map(url));
		task.ContinueWith(_ => endIO());
		yield return null; // like a real web view, it reports on a later frame, never inside Load
		yield return new WaitUntil(() => task.IsCompleted);
		if (task.IsFaulted)
		{
			OnPageErrorReceived?.Invoke(this, -1, task.Exception.GetBaseException().Message);
			yield break;
		}
		Content = task.Result.Value;
		OnPageFinished?.Invoke(this, task.Result.Key, url);
	}

	static async Task<KeyValuePair<int, string>> Fetch(string url)
	{
		if (!UrlMap.IsLocal(url)) throw new HttpRequestException("Cannot resolve destination host");
		using (var response = await Http.GetAsync(url))
			return new KeyValuePair<int, string>((int)response.StatusCode, await response.Content.ReadAsStringAsync());
	}

	public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
	{
		IsShowing = true;
		completionHandler?.Invoke();
		return true;
	}

	public bool Hide(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
	{
		IsShowing = false;
		completionHandler?.Invoke();
		return true;
	}

	public void SetBackgroundColor(Color color)
	{
		_backgroundColor = color;
	}

	/// <summary>Host side: a message the page sends, e.g. "uniwebview://close?reason=done".</summary>
	public void ReceiveMessage(string rawMessage)
	{
		var message = new UniWebViewMessage { RawMessage = rawMessage, Args = new Dictionary<string, string>() };
		var schemeEnd = rawMessage.IndexOf("://", StringComparison.Ordinal);
		message.Scheme = schemeEnd < 0 ? "" : rawMessage.Substring(0, schemeEnd);
		var rest = schemeEnd < 0 ? rawMessage : rawMessage.Substring(schemeEnd + 3);
		var query = rest.IndexOf('?');
		message.Path = Uri.UnescapeDataString(query < 0 ? rest : rest.Substring(0, query));
		if (query >= 0)
		{
			foreach (var pair in rest.Substring(query + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				var eq = pair.IndexOf('=');
				message.Args[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] =
					eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
			}
		}
		OnMessageReceived?.Invoke(this, message);
	}

	/// <summary>Host side: the user's close button. Closes unless OnShouldClose answers false.</summary>
	public bool Close()
	{
		if (OnShouldClose != null && !OnShouldClose(this))
			return false;
		IsShowing = false;
		Destroy(gameObject);
		return true;
	}
}
