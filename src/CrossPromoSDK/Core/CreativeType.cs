/*
 * Creative kinds with power-of-two values; unlike AdvertisementType, the enum has no Flags
 * attribute.
 */
namespace CrossPromoSDK.Core {
    public enum CreativeType {
        HTML5 = 1,
        StaticInterstitial = 2,
        Video = 4,
        Banner = 8
    }
}
