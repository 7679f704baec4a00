/*
 * Signs the device in to the survey server and keeps the token it hands out in PlayerPrefs, so that
 * later launches are already authorized. ApiClient sends the token with every request.
 */
using System;
using UnityEngine;
using UnityFx.Async;
using UnityFx.Async.Promises;

namespace ExperimentSDK.API.Auth
{
    [Serializable]
    public class AuthParams
    {
        public string applicationIdentifier;
        public string deviceIdentifier;
    }

    [Serializable]
    internal class AuthResult
    {
        public string token;
    }

    public static class AuthorizationManager
    {
        private const string TokenKey = "EXP_AUTH_TOKEN";

        internal static string Token => PlayerPrefs.GetString(TokenKey, "");

        public static bool IsAuthorized => !string.IsNullOrEmpty(Token);

        public static IAsyncOperation AuthorizeAsync(AuthParams authParams)
        {
            return ApiClient.HttpRequest<AuthResult>("/auth", JsonUtility.ToJson(authParams)).Then(result =>
            {
                PlayerPrefs.SetString(TokenKey, result.token);
                PlayerPrefs.Save();
            });
        }

        public static void ClearStoredToken()
        {
            PlayerPrefs.DeleteKey(TokenKey);
            PlayerPrefs.Save();
        }
    }
}
