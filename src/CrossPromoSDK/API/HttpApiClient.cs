/*
 * Sends JSON requests to the ad server through one hidden, persistent MonoBehaviour that runs a
 * coroutine for each call. HttpRequest returns a completion source at once, and the coroutine
 * completes it with the parsed body or an exception. Each request picks up the session token and
 * the configured timeout at the moment it is sent.
 */
using CrossPromoSDK.Auth;
using CrossPromoSDK.Configuration;
using CrossPromoSDK.Unity;
using CrossPromoSDK.Util;
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityFx.Async;
using UnityEngine.Analytics;
using ExperimentSDK.Scripts;

namespace CrossPromoSDK.API
{
	[Serializable]
	internal class APIError
	{
		public string name;
		public string message;
		public int code;
		public string type;
	}

	internal class HttpApiClient : MonoBehaviour
	{
		public static readonly string BaseUrl =
			$"{Constants.APIProtocol}://adserver.example:{Constants.APIPort}";


		private static HttpApiClient _instance;

		/// <summary>
		/// Safe to call more than once. The object is hidden, not saved, and kept across scene
		/// loads, so one client serves the whole run.
		/// </summary>
		public static void CreateInstance()
		{
			if (_instance)
				return;

			var go = new GameObject
			{
				name = "[ Subscription SDK API Client ]",
				hideFlags = HideFlags.HideAndDontSave,
			};

			DontDestroyOnLoad(go);
			_instance = go.AddComponent<HttpApiClient>();
		}


		public static AsyncResult<TResult> HttpRequest<TResult>(string path, string jsonBody = null, string method = "GET")
		{
			if (!_instance)
				CreateInstance();

			var asyncCompletionSource = new AsyncCompletionSource<TResult>();

			// Starting the coroutine is deferred through MainThread.Post, because StartCoroutine
			// is a Unity API bound to the main thread.
			MainThread.Post(() => _instance.StartCoroutine(_httpRequestCoroutine(path, jsonBody, asyncCompletionSource, method)));

			return asyncCompletionSource;
		}

		private static IEnumerator _httpRequestCoroutine<TResult>(string path, string jsonBody, IAsyncCompletionSource<TResult> asyncCompletionSource, string method)
		{
			var dh = new DownloadHandlerBuffer();

			var www = new UnityWebRequest
			{
				url = BaseUrl + path,
				downloadHandler = dh,
				method = method,
			};

			if (!string.IsNullOrEmpty(jsonBody))
			{
				var bodyBuffer = Encoding.UTF8.GetBytes(jsonBody);

				www.uploadHandler = new UploadHandlerRaw(bodyBuffer);
				www.SetRequestHeader("Content-Type", "application/json");
			}

			Log.Trace("send request to {0}", www.url);

			CrossPromoAuthorization.AuthorizeRequest(www);

			www.timeout = RemoteConfiguration.ConnectionTimeout;

			yield return www.Send();

			var res = Encoding.UTF8.GetString(dh.data);

			Log.Trace("receive response from {0}", www.url);

			// Only a transport error with an empty body fails here. An error that still carries a
			// body falls through and is parsed.
			if (string.IsNullOrEmpty(res) && !string.IsNullOrEmpty(www.error))
			{
				asyncCompletionSource.TrySetException(new Exception(www.error));
			}
			else
			{
				try
				{
					// Any body that contains the text Error anywhere is read as an APIError and
					// reported as "type: message".
					if (res.Contains("Error"))
					{
						// server returned error
						var error = JsonUtility.FromJson<APIError>(res);
						asyncCompletionSource.TrySetException(new Exception(error.type + ": " + error.message));
					}
					else
					{
						// An empty successful body completes with default(TResult), which is null
						// for the result classes.
						TResult result = default(TResult);

						if (!string.IsNullOrEmpty(res))
						{
							// parse and complete on main thread
							result = JsonUtility.FromJson<TResult>(res);
						}

						asyncCompletionSource.TrySetResult(result);
					}
				}
				catch (Exception e)
				{
					asyncCompletionSource.TrySetException(e);
				}
			}
		}
	}
}
