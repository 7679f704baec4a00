/*
 * Receiver for the six advertisement lifecycle events, one method per IAdvertisement event; only
 * the failure callback carries the error.
 */
using System;

namespace CrossPromoSDK.Events {
    public interface IAdvertisementCallbacks {
        void OnAdvertisementLoadedCb();
        void OnAdvertisementBeginsToLoadCb();
        void OnAdvertisementFailedToLoadCb(Exception error);
        void OnAdvertisementClickedCb();
        void OnAdvertisementClosedCb();
        void OnAdvertisementFinishedCb();
    }
}
