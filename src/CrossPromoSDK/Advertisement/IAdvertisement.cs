/*
 * Contract for one advertisement: the lifecycle calls Init, Load and Display, events built on the
 * delegates declared here, and tracking ids and metadata that callers read or set.
 */
using System;
using CrossPromoSDK.API.Advertisement;

namespace CrossPromoSDK.Advertisement {
    /// <summary>
    /// The failure delegate carries the exception; the other five take no arguments.
    /// </summary>
    public delegate void OnAdvertisementFailedToLoad(Exception err);
    public delegate void OnAdvertisementLoaded();
    public delegate void OnAdvertisementBeginsToLoad();
    public delegate void OnAdvertisementClose();
    public delegate void OnAdvertisementClick();
    public delegate void OnAdvertisementFinish();

    /// <summary>
    /// It extends IDisposable, so whoever holds an advertisement can release it through Dispose.
    /// </summary>
    public interface IAdvertisement : IDisposable {
        event OnAdvertisementFailedToLoad OnAdvertisementFailedToLoad;
        event OnAdvertisementBeginsToLoad OnAdvertisementBeginsToLoad;
        event OnAdvertisementLoaded OnAdvertisementLoaded;
        event OnAdvertisementClick OnAdvertisementClick;
        event OnAdvertisementClose OnAdvertisementClose;
        event OnAdvertisementFinish OnAdvertisementFinish;

        void Init();

        void Load();

        void Display();

        double GetPriority();

        string Id { get; }
        double ECPM { get; }

        string FillID { get; set; }
        string ViewID { get; set; }
        string ClickID { get; set; }
        /// <summary>
        /// Timestamp is read-only, unlike the settable fill, view and click ids.
        /// </summary>
        long Timestamp { get; }

        Creative Creative { get; }
        /// <summary>
        /// Type and RequestedType are separate settable values, so the format asked for can differ
        /// from the format recorded.
        /// </summary>
        AdvertisementType Type { get; set; }
        AdvertisementType RequestedType { get; set; }

        bool IsFinished { get; set; }
        bool IsLoadedFromCache { get; set; }
    }
}
