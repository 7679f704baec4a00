/*
 * Device classes as plain values, not flags; Both is its own value, 2.
 */
namespace CrossPromoSDK.API.Auth {
    public enum DeviceType {
        Phone = 0,
        Tablet = 1,
        Both = 2
    }
}
