/*
 * Keeps advertisements in memory by creative id, so a creative loaded once is served to later
 * loaders without being loaded again.
 */
using System.Collections.Generic;
using System.Linq;
using CrossPromoSDK.API.Advertisement;
using CrossPromoSDK.Unity;
using CrossPromoSDK.Util;

namespace CrossPromoSDK.Advertisement.Cache
{
	public class AdvertisementCache : CrossPromoSingleton<AdvertisementCache>, IAdvertisementCache
	{
		public int Count { get => _dictionary.Count; }

		private readonly Dictionary<string, IAdvertisement> _dictionary;

		#region Constructor
		public AdvertisementCache()
		{
			_dictionary = new Dictionary<string, IAdvertisement>();
		}
		#endregion

		#region IAdvertisementCache methods
		/// <summary>
		/// Replacing an id disposes the previous advertisement before the new one is stored.
		/// </summary>
		public void Put(string id, IAdvertisement advertisement)
		{
			if (_dictionary.ContainsKey(id))
			{
				_dictionary[id]?.Dispose();
				_dictionary.Remove(id);
			}

			_dictionary.Add(id, advertisement);

			Log.Debug("Put ad of type {0} to cache ({2}). now have {1} ads in cache", advertisement.RequestedType, _dictionary.Count, id);
		}

		public bool Has(string id)
		{
			return _dictionary.ContainsKey(id);
		}

		/// <summary>
		/// Removes the entry without disposing it.
		/// </summary>
		public void Delete(string id)
		{
			_dictionary.Remove(id);
		}

		public bool HasAdvertisement(AdvertisementType adType)
		{
			// Type is tested as bit flags, so an ad matches when it shares any bit with adType.
			return GetAll().Any(ad => (ad.Type & adType) != 0);
		}

		public IAdvertisement GetTopAdvertisement(AdvertisementType adType)
		{
			return GetAll().OrderByDescending(a => a.GetPriority()).FirstOrDefault(ad => (ad.Type & adType) != 0);
		}

		public IAdvertisement Get(string id)
		{
			// Throws KeyNotFoundException for an unknown id, so call Has first.
			return _dictionary[id];
		}

		public IEnumerable<IAdvertisement> GetAll()
		{
			return _dictionary.Values;
		}
		#endregion
	}
}
