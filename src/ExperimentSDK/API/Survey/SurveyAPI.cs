/*
 * A survey as the server creates it for this device: its id, its creation time (Unix seconds) and
 * the variants to choose from, each signed by the server (hmac over the variant with its salt) so
 * that a vote can be checked.
 */
using System;
using UnityFx.Async;

namespace ExperimentSDK.API.Survey
{
    [Serializable]
    public class Survey
    {
        public string id;
        public long timestamp;
        public Variant[] variants;
    }

    [Serializable]
    public class Variant
    {
        public string id;
        public string hmac;
        public string salt;
    }

    public static class SurveyAPI
    {
        /// <summary>Fails with "AuthorizationError: INVALID_TOKEN" when the server does not know the token.</summary>
        public static IAsyncOperation<Survey> CreateSurvey()
        {
            return ApiClient.HttpRequest<Survey>("/surveys", "{}");
        }
    }
}
