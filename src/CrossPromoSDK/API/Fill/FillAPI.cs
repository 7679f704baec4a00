/*
 * Defines the two-step fill reporting shapes and posts them as JSON. /fill-request returns a
 * fillRequestId, and /fill must send that id back to get the viewId used for the view report.
 */
using CrossPromoSDK.API.Advertisement;
using CrossPromoSDK.Auth;
using UnityEngine;
using UnityEngine.Networking;
using UnityFx.Async;

namespace CrossPromoSDK.API.Fill
{
	[System.Serializable]
	public class FillRequestParams
	{
		public AdvertisementType adType;
		public string creativeId;
		public bool isCached;
	}

	[System.Serializable]
	public class FillRequestResult
	{
		public long timestamp;
		public string fillRequestId;
	}

	[System.Serializable]
	public class FillParams
	{
		public AdvertisementType adType;
		public string creativeId;
		/// <summary>
		/// Null unless CreateFillRequest completed first and its id was stored on the
		/// advertisement.
		/// </summary>
		public string fillRequestId;
		/// <summary>
		/// True when the advertisement came from the in-memory cache rather than a fresh load.
		/// </summary>
		public bool isCached;
	}

	[System.Serializable]
	public class FillResult
	{
		public long timestamp;
		public string viewId;
	}

	internal static class FillAPI
	{
		public static IAsyncOperation<FillRequestResult> CreateFillRequest(FillRequestParams fillRequestParams)
		{
			return HttpApiClient.HttpRequest<FillRequestResult>("/fill-request", JsonUtility.ToJson(fillRequestParams), "POST");
		}

		public static IAsyncOperation<FillResult> CreateFill(FillParams fillParams)
		{
			return HttpApiClient.HttpRequest<FillResult>("/fill", JsonUtility.ToJson(fillParams), "POST");
		}
	}
}
