/*
 * Defines the ad request, which names only the ad type, and the reply listing candidate creatives;
 * the request is posted to /advertisement. The concurrent loader loads each Creative and caches it
 * by _id, and its eCPM becomes the advertisement's priority.
 */
using CrossPromoSDK.Auth;
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityFx.Async;

namespace CrossPromoSDK.API.Advertisement
{
	[Serializable]
	public class AdvertisementParams
	{
		public AdvertisementType adType;
	}

	[Serializable]
	public class AdvertisementResult
	{
		public Creative[] creatives;
		public long timestamp;
	}

	[Serializable]
	public class Creative
	{
		[Serializable]
		public class AssetCollection
		{
			public Asset[] landscape;
			public Asset[] portrait;
			public Asset[] landscapeTablet;
			public Asset[] portraitTablet;
		}

		[Serializable]
		public class Asset
		{
			[Serializable]
			public class Dimensions
			{
				public int width;
				public int height;
			}

			public string url;
			public bool available;
		}

		public string _id;
		public string appId;
		public AssetCollection assets;
		public string assetUrl;
		/// <summary>
		/// Chooses the advertisement type in the loader: HTML5 takes the requested type, and the
		/// other types map to a fixed one.
		/// </summary>
		public Core.CreativeType type;
		public double eCPM;
	}

	internal static class AdvertisementAPI
	{
		public static IAsyncOperation<AdvertisementResult> RequestAdvertisement(AdvertisementParams advertisementParams)
		{
			return HttpApiClient.HttpRequest<AdvertisementResult>("/advertisement", JsonUtility.ToJson(advertisementParams), "POST");
		}
	}
}
