/*
 * Posts one vote: the chosen variant of a survey with the signature the server gave it.
 */
using System;
using UnityEngine;

namespace ExperimentSDK.API.Vote
{
    [Serializable]
    public class VoteParams
    {
        public string surveyId;
        public string variantId;
        public string hmac;
        public string salt;
        public long timestamp;
    }

    public static class VoteAPI
    {
        public static void PostVote(VoteParams voteParams, Callback onResult, Callback<string> onError)
        {
            ApiClient.HttpRequest<object>("/votes", JsonUtility.ToJson(voteParams)).AddCompletionCallback(op =>
            {
                if (op.Exception != null)
                    onError?.Invoke(op.Exception.Message);
                else
                    onResult?.Invoke();
            });
        }
    }
}
