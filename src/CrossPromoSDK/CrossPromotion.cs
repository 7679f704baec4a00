/*
 * The SDK's public front: one HybridCrossPromotionManager, made on first use (it creates Unity
 * objects, so call from the main loop), to which every call is handed on.
 */
using CrossPromoSDK.API.Advertisement;
using CrossPromoSDK.Events;
using CrossPromoSDK.Manager;
using UnityFx.Async;

namespace CrossPromoSDK {
	public static class CrossPromotion {
		static HybridCrossPromotionManager _manager;

		static HybridCrossPromotionManager Manager => _manager ?? (_manager = new HybridCrossPromotionManager());

		public static void SetEventListener(ICrossPromotionEvents listener) => Manager.SetEventListener(listener);

		public static void SetAutoLoad(AdvertisementType adType, bool enable) => Manager.SetAutoLoad(adType, enable);

		public static void SetDebugMode(bool enabled) => Manager.SetDebugMode(enabled);

		public static IAsyncOperation Init(string appKey) => Manager.Init(appKey);

		public static IAsyncOperation Load(AdvertisementType adType) => Manager.Load(adType);

		public static IAsyncOperation Show() => Show(AdvertisementType.DEFAULT);

		public static IAsyncOperation Show(AdvertisementType adType) => Manager.Show(adType);
	}
}
