/*
 * Listener contract that takes an ad kind and a free-form state string when an ad starts and
 * completes.
 */
namespace Core.Services {
    public interface IAdsListener {
        void OnAdsStarted(AdsType adsType, string adsState);
        void OnAdsCompleted(AdsType adsType, string adsState);
    }
}
