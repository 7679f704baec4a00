/*
 * Defines the request and reply shapes of the remote-config call and posts the request, which
 * carries only the API version, to /remote-config. RemoteConfiguration.Load copies every reply
 * field into its static settings.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityFx.Async;


namespace CrossPromoSDK.API.RemoteConfig
{
	[System.Serializable]
	public class RemoteConfigParams
	{
		public string apiVersion = "v1";
	}

	[System.Serializable]
	public class RemoteConfigResult
	{
		/// <summary>
		/// These initial values match RemoteConfiguration's defaults.
		/// </summary>
		public int advertisementQueueConcurrency = 1;
		public int advertisementCacheMaxSize = 5;
		public int minLoadedCreativesToShowAdvertisement = 2;
		public bool useTransparentWebView = false;
		public float autoRefreshTimeout = 30.0f;
		public int connectionTimeout = 15;
		public string staticUrl;
		public string containerUrl;
	}

	internal static class RemoteConfigAPI
	{
		public static IAsyncOperation<RemoteConfigResult> LoadRemoteConfig(RemoteConfigParams remoteConfigParams)
		{
			return HttpApiClient.HttpRequest<RemoteConfigResult>("/remote-config", JsonUtility.ToJson(remoteConfigParams), "POST");
		}
	}
}
