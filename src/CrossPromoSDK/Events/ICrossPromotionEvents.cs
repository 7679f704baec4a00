/*
 * Listener for promotion outcomes reported to the app, with failures passed as message strings
 * rather than exceptions.
 */
using CrossPromoSDK.API.Advertisement;

namespace CrossPromoSDK.Events {
    public interface ICrossPromotionEvents {
        /// <summary>
        /// isCache tells whether the loaded promotion came from cache.
        /// </summary>
        void OnPromotionLoaded(AdvertisementType advertisementType, bool isCache);
        void OnPromotionFailedToLoad(string errorMessage);
        void OnPromotionError(string errorMessage);
        void OnPromotionShown();
        void OnPromotionClicked();
        void OnPromotionClosed(bool isFinished);
        void OnPromotionFinished();
    }
}
