/*
 * Shared settings: an auto-update time of 30, and the backend API's host, port 443 and protocol.
 */
namespace CrossPromoSDK.Configuration {
	public static class Constants {
		public const float AutoUpdateTime = 30f;

		public const int APIPort = 443;
		public const string APIHost = "promo-backend.example";
		public static string APIProtocol = "https";
	}
}
