/*
 * Adapts a type looked up by the name "WebViewAdvertisement" to IAdvertisement. The constructor
 * instantiates that type with the Creative, then registers this wrapper as its callback listener.
 * The wrapped object reports progress through the Cb methods, which re-raise each callback as the
 * matching event. Properties and methods forward by name through the reflection helpers.
 */
using System;
using CrossPromoSDK.Advertisement;
using CrossPromoSDK.API.Advertisement;
using CrossPromoSDK.Events;

namespace CrossPromoSDK.Reflection {
	public class ReflectedAdvertisement :
		ReflectedClass<AbstractAdvertisement>,
		IAdvertisementCallbacks,
		IAdvertisement,
		IDisposable {
		public ReflectedAdvertisement(Creative creative) {
			// _type is set before Instantiate, which receives only the constructor's parameter
			// types and arguments.
			_type = ReflectionUtil.FindType("WebViewAdvertisement");

			Instantiate(new[] { typeof(Creative) }, new object[] { creative });
			ReflectionCall("SetCallbackListener", this);
		}

		/// <summary>
		/// Each Cb method does nothing when no handler is subscribed, because of the
		/// null-conditional invoke.
		/// </summary>
		public void OnAdvertisementBeginsToLoadCb() {
			OnAdvertisementBeginsToLoad?.Invoke();
		}

		public void OnAdvertisementLoadedCb() {
			OnAdvertisementLoaded?.Invoke();
		}

		public void OnAdvertisementFailedToLoadCb(Exception error) {
			OnAdvertisementFailedToLoad?.Invoke(error);
		}

		public void OnAdvertisementClickedCb() {
			OnAdvertisementClick?.Invoke();
		}

		public void OnAdvertisementClosedCb() {
			OnAdvertisementClose?.Invoke();
		}

		public void OnAdvertisementFinishedCb() {
			OnAdvertisementFinish?.Invoke();
		}

		public string Id => (string)ReflectionGetProp("Id");
		/// <summary>
		/// Value-type results are unboxed by cast, so a null or differently typed reflected value
		/// throws instead of yielding a default. ECPM, Timestamp, Type, the bool properties and
		/// GetPriority all behave this way.
		/// </summary>
		public double ECPM => (double)ReflectionGetProp("ECPM");

		public string FillID {
			get => (string)ReflectionGetProp("FillID");
			set => ReflectionSetProp("FillID", value);
		}

		public string ViewID {
			get => (string)ReflectionGetProp("ViewID");
			set => ReflectionSetProp("ViewID", value);
		}

		public string ClickID {
			get => (string)ReflectionGetProp("ClickID");
			set => ReflectionSetProp("ClickID", value);
		}

		public long Timestamp => (long)ReflectionGetProp("Timestamp");
		public Creative Creative => (Creative)ReflectionGetProp("Creative");

		public AdvertisementType Type {
			get => (AdvertisementType)ReflectionGetProp("Type");
			set => ReflectionSetProp("Type", value);
		}

		public AdvertisementType RequestedType {
			get => (AdvertisementType)ReflectionGetProp("RequestedType");
			set => ReflectionSetProp("RequestedType", value);
		}

		public bool IsFinished {
			get => (bool)ReflectionGetProp("IsFinished");
			set => ReflectionSetProp("IsFinished", value);
		}

		public bool IsLoadedFromCache {
			get => (bool)ReflectionGetProp("IsLoadedFromCache");
			set => ReflectionSetProp("IsLoadedFromCache", value);
		}

		public event OnAdvertisementFailedToLoad OnAdvertisementFailedToLoad;
		public event OnAdvertisementBeginsToLoad OnAdvertisementBeginsToLoad;
		public event OnAdvertisementLoaded OnAdvertisementLoaded;
		public event OnAdvertisementClick OnAdvertisementClick;
		public event OnAdvertisementClose OnAdvertisementClose;
		public event OnAdvertisementFinish OnAdvertisementFinish;

		/// <summary>
		/// Display, Dispose, Init and Load each call the wrapped object's method of the same name
		/// with no arguments.
		/// </summary>
		public void Display() {
			ReflectionCall("Display");
		}

		public void Dispose() {
			ReflectionCall("Dispose");
		}

		public double GetPriority() {
			return (double)ReflectionCall("GetPriority");
		}

		public void Init() {
			ReflectionCall("Init");
		}

		public void Load() {
			ReflectionCall("Load");
		}
	}
}
