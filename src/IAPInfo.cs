/*
 * Holds one in-app product's name and store IDs; storeProductId returns the Android ID on every
 * platform.
 */
using UnityEngine;

public class IAPInfo : ScriptableObject
{
    public string name;
    public string iOSStoreProductId;
    public string androidStoreProductId;

    public string storeProductId
    {
        get
        {
            string result = string.Empty;

            result = androidStoreProductId;

            return result;
        }
    }
}
