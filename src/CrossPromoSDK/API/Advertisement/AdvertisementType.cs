/*
 * Ad formats as bit flags, so one value can combine several formats.
 */
using System;

namespace CrossPromoSDK.API.Advertisement {
    [Flags]
    public enum AdvertisementType {
        DEFAULT = Interstitial,
        /// <summary>
        /// All equals 7, with every format bit set.
        /// </summary>
        All = Interstitial | RewardedVideo | Banner,
        Interstitial = 1 << 0,
        RewardedVideo = 1 << 1,
        Banner = 1 << 2
    }
}
