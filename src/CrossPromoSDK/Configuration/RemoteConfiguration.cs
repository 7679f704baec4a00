/*
 * Holds process-wide advertising settings. They start with built-in defaults, and Load replaces
 * all of them at once when its POST to the remote-config endpoint succeeds. If the request fails,
 * the defaults stay and StaticUrl and ContainerUrl stay null, so ContainerUrl.GetUrlForType needs
 * a successful Load first.
 */
using CrossPromoSDK.API.RemoteConfig;
using CrossPromoSDK.Configuration;
using UnityFx.Async;
using UnityFx.Async.Promises;


namespace CrossPromoSDK.Configuration
{
	public static class RemoteConfiguration
	{
		public static int AdvertisementQueueConcurrency = 1;
		public static int AdvertisementCacheMaxSize = 5;
		public static int MinLoadedCreativesToShowAdvertisement = 2;
		public static bool UseTransparentWebView = false;
		public static float AutoRefreshTimeout = 30.0f;
		/// <summary>
		/// Seconds. Every request copies this into UnityWebRequest.timeout, so the remote-config
		/// request itself runs with this default.
		/// </summary>
		public static int ConnectionTimeout = 15;

		public static string StaticUrl;
		public static string ContainerUrl;

		public static IAsyncOperation Load()
		{
			RemoteConfigParams remoteConfigParams = new RemoteConfigParams();

			return RemoteConfigAPI.LoadRemoteConfig(remoteConfigParams).Then(remoteConfigResult =>
			{
				AdvertisementQueueConcurrency = remoteConfigResult.advertisementQueueConcurrency;
				AdvertisementCacheMaxSize = remoteConfigResult.advertisementCacheMaxSize;
				MinLoadedCreativesToShowAdvertisement = remoteConfigResult.minLoadedCreativesToShowAdvertisement;
				UseTransparentWebView = remoteConfigResult.useTransparentWebView;
				AutoRefreshTimeout = remoteConfigResult.autoRefreshTimeout;
				ConnectionTimeout = remoteConfigResult.connectionTimeout;
				StaticUrl = remoteConfigResult.staticUrl;
				ContainerUrl = remoteConfigResult.containerUrl;
			});
		}
	}
}
