/*
 * Base for an ad built from one server creative. Its identity and eCPM are fixed at construction.
 * It also holds the attribution ids and flags that the loader, the cache and AttributionManager
 * read and write, and subclasses supply the Init, Load, Display and Dispose steps.
 */
using System;
using CrossPromoSDK.API.Advertisement;
using CrossPromoSDK.Events;
using CrossPromoSDK.Configuration;

namespace CrossPromoSDK.Advertisement
{
	public abstract class AbstractAdvertisement : IDisposable
	{
		#region Events
		public event OnAdvertisementFailedToLoad OnAdvertisementFailedToLoad;
		public event OnAdvertisementBeginsToLoad OnAdvertisementBeginsToLoad;
		public event OnAdvertisementLoaded OnAdvertisementLoaded;
		public event OnAdvertisementClick OnAdvertisementClick;
		public event OnAdvertisementClose OnAdvertisementClose;
		public event OnAdvertisementFinish OnAdvertisementFinish;
		#endregion

		public abstract void Init();

		public abstract void Load();

		public abstract void Display();

		public abstract void Dispose();

		public abstract void SetCallbackListener(IAdvertisementCallbacks callbacks);

		#region Properties
		/// <summary>
		/// Get-only auto-properties, so Id, ECPM and Creative can be set only in the constructor
		/// below.
		/// </summary>
		public string Id { get; }

		public double ECPM { get; }

		public string FillID { get; set; }

		public string ViewID { get; set; }

		public string ClickID { get; set; }

		public long Timestamp { get; }

		public Creative Creative { get; }

		/// <summary>
		/// Type is what the creative maps to; RequestedType is the type the loader was asked for.
		/// </summary>
		public AdvertisementType Type { get; set; }

		public AdvertisementType RequestedType { get; set; }

		public bool IsFinished
		{
			get; set;
		}

		public bool IsLoadedFromCache
		{
			get; set;
		}
		#endregion

		#region Priority
		/// <summary>
		/// Priority is the creative's eCPM, unchanged.
		/// </summary>
		public double GetPriority()
		{
			return ECPM;
		}
		#endregion

		/// <summary>
		/// A null creative throws NullReferenceException when _id is read.
		/// </summary>
		protected AbstractAdvertisement(Creative creative)
		{
			Creative = creative;
			Id = creative._id;
			ECPM = creative.eCPM;
		}
	}
}
