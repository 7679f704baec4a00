/*
 * Defines the click report, which carries the clickId from the view step, and posts it to /click.
 * The reply holds the URL to redirect to, which AttributionManager passes back to its caller
 * unchanged.
 */
using CrossPromoSDK.API.Advertisement;
using CrossPromoSDK.Util;
using UnityEngine;
using UnityEngine.Networking;
using UnityFx.Async;

namespace CrossPromoSDK.API.Click
{
	[System.Serializable]
	public class ClickParams
	{
		public AdvertisementType adType;
		public string creativeId;
		public long timestamp;
		public string clickId;
	}

	[System.Serializable]
	public class ClickResult
	{
		public string redirectUrl;
	}

	internal static class ClickAPI
	{
		public static IAsyncOperation<ClickResult> CreateClick(ClickParams clickParams)
		{
			return HttpApiClient.HttpRequest<ClickResult>("/click", JsonUtility.ToJson(clickParams), "POST");
		}
	}
}
