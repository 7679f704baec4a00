/*
 * Public entry point where Init, Load and Show return UnityFx.Async operations that callers can
 * await or poll, while the setters return nothing.
 */
using CrossPromoSDK.API.Advertisement;
using CrossPromoSDK.Events;
using UnityFx.Async;

namespace CrossPromoSDK.Manager {
    public interface ICrossPromotionManager {
        IAsyncOperation Init(string appId);

        IAsyncOperation Show(AdvertisementType adType);

        IAsyncOperation Load(AdvertisementType adType);

        void SetAutoLoad(AdvertisementType adType, bool enable);

        void SetEventListener(ICrossPromotionEvents listener);

        void SetDebugMode(bool enabled);
    }
} // CrossPromoSDK.Manager
