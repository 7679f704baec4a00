/*
 * Defines the JSON shapes for recording an ad view and posts them to /view. The returned clickId
 * is what a later click report must send. JsonUtility uses the public field names as the wire
 * names.
 */
using CrossPromoSDK.API.Advertisement;
using CrossPromoSDK.Auth;
using UnityEngine;
using UnityEngine.Networking;
using UnityFx.Async;

namespace CrossPromoSDK.API.View
{
	[System.Serializable]
	public class ViewParams
	{
		public AdvertisementType adType;
		public string creativeId;
		public string hmac;
		public string salt;
		public long timestamp;
		public string viewId;
	}

	[System.Serializable]
	public class ViewResult
	{
		public long timestamp;
		public string clickId;
	}

	internal static class ViewAPI
	{
		public static IAsyncOperation<ViewResult> CreateView(ViewParams viewParams)
		{
			return HttpApiClient.HttpRequest<ViewResult>("/view", JsonUtility.ToJson(viewParams), "POST");
		}
	}
}
