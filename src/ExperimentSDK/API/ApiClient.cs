/*
 * Sends JSON POST requests to the survey server in the manner of CrossPromoSDK's HttpApiClient: one
 * hidden, persistent MonoBehaviour runs a coroutine for each call, started through MainThread.
 * HttpRequest returns a completion source at once. Each request carries the stored sign-in token in
 * the Authorization header. A body that contains the word Error is read as an APIError and fails
 * the call with "type: message"; an empty successful body completes with default(TResult).
 */
using System;
using System.Collections;
using System.Text;
using ExperimentSDK.API.Auth;
using ExperimentSDK.Scripts;
using UnityEngine;
using UnityEngine.Networking;
using UnityFx.Async;
using APIError = CrossPromoSDK.API.APIError;

namespace ExperimentSDK.API
{
    internal class ApiClient : MonoBehaviour
    {
        public const string BaseUrl = "https://survey.example:443";

        private static ApiClient _instance;

        public static AsyncResult<TResult> HttpRequest<TResult>(string path, string jsonBody)
        {
            if (!_instance)
            {
                var go = new GameObject
                {
                    name = "[ Experiment SDK API Client ]",
                    hideFlags = HideFlags.HideAndDontSave,
                };

                DontDestroyOnLoad(go);
                _instance = go.AddComponent<ApiClient>();
            }

            var asyncCompletionSource = new AsyncCompletionSource<TResult>();

            MainThread.Post(() => _instance.StartCoroutine(HttpRequestCoroutine(path, jsonBody, asyncCompletionSource)));

            return asyncCompletionSource;
        }

        private static IEnumerator HttpRequestCoroutine<TResult>(string path, string jsonBody, AsyncCompletionSource<TResult> asyncCompletionSource)
        {
            var dh = new DownloadHandlerBuffer();

            var www = new UnityWebRequest
            {
                url = BaseUrl + path,
                method = "POST",
                downloadHandler = dh,
                uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jsonBody)),
            };

            www.SetRequestHeader("Content-Type", "application/json");

            if (AuthorizationManager.IsAuthorized)
                www.SetRequestHeader("Authorization", AuthorizationManager.Token);

            yield return www.SendWebRequest();

            var res = dh.data == null ? "" : Encoding.UTF8.GetString(dh.data);

            try
            {
                if (res.Contains("Error"))
                {
                    var error = JsonUtility.FromJson<APIError>(res);
                    asyncCompletionSource.TrySetException(new Exception(error.type + ": " + error.message));
                }
                else if (!string.IsNullOrEmpty(www.error))
                {
                    asyncCompletionSource.TrySetException(new Exception(www.error));
                }
                else
                {
                    asyncCompletionSource.TrySetResult(string.IsNullOrEmpty(res) ? default(TResult) : JsonUtility.FromJson<TResult>(res));
                }
            }
            catch (Exception e)
            {
                asyncCompletionSource.TrySetException(e);
            }

            www.Dispose();
        }
    }
}
