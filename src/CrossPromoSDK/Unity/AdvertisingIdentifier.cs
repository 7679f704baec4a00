/*
 * An advertising id held as raw bytes, paired with a limit-tracking flag.
 */
namespace CrossPromoSDK.Unity {
    public struct AdvertisingIdentifier {
        public byte[] AdvertisingId;
        public bool LimitAdTracking;
    }
}
