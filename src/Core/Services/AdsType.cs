/*
 * Ad kinds: two positioned banners, a plain banner, full-screen and reward kinds, and None.
 */
namespace Core.Services {
    public enum AdsType {
        BannerBottom,
        BannerTop,
        Intersitial,
        Reward,
        Banner,
        None
    }
}
