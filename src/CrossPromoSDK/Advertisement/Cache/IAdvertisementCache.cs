/*
 * Contract for a store of advertisements keyed by string id, with lookups by format and a count of
 * what is held.
 */
using System.Collections.Generic;
using CrossPromoSDK.API.Advertisement;

namespace CrossPromoSDK.Advertisement.Cache {
    public interface IAdvertisementCache {
        void Put(string id, IAdvertisement advertisement);
        bool Has(string id);
        void Delete(string id);
        IAdvertisement Get(string id);
        IEnumerable<IAdvertisement> GetAll();
        bool HasAdvertisement(AdvertisementType adType);
        /// <summary>
        /// adType is a flags value, so a caller may pass combined formats such as All.
        /// </summary>
        IAdvertisement GetTopAdvertisement(AdvertisementType adType);
        int Count { get; }
    }
}
