/*
 * Loads advertisements for a list of creatives, a bounded number at a time, and completes as an
 * async operation once enough have loaded or every creative has been tried. Creatives already in
 * AdvertisementCache are served at once; the rest are built, wired to the handlers, then loaded
 * through MainThread.Post. Every finished job, loaded or failed, goes through
 * HandleOperationFinished, the only path that advances the counters. It either completes and
 * disposes the loader or starts the next creative. LoadAdvertisement must be called before Load.
 */
using System;
using System.Collections.Generic;
using CrossPromoSDK.Unity;
using CrossPromoSDK.Util;
using CrossPromoSDK.Advertisement.Cache;
using CrossPromoSDK.API.Advertisement;
using ExperimentSDK.Scripts;

namespace CrossPromoSDK.Advertisement
{
	public class ConcurrentAdvertisementLoader : UnityFx.Async.AsyncResult
	{
		#region Events
		public event Action<IAdvertisement, Exception> OnAdvertisementFailedToLoad;
		public event Action<IAdvertisement> OnAdvertisementBeginToLoad;
		public event Action<IAdvertisement, bool> OnAdvertisementLoaded;
		#endregion

		/// <summary>
		/// The type the caller asked for. HTML5 creatives take it, and every new advertisement
		/// records it as RequestedType.
		/// </summary>
		public AdvertisementType AdvertisementType;

		private int _numLoadedAdvertisements { get { return _loadedAdvertisements.Count; } }
		private readonly int _concurrency;
		private readonly int _minLoadedItemsToComplete;
		private readonly List<IAdvertisement> _loadedAdvertisements;
		private Creative[] _creatives;
		private int _activeJobs;
		private int _startedJobs;
		private int _finishedJobs;
		private bool _isDisposed;

		public ConcurrentAdvertisementLoader(int concurrency, int minLoadedItemsToComplete)
		{
			_concurrency = concurrency;
			_minLoadedItemsToComplete = minLoadedItemsToComplete;
			_loadedAdvertisements = new List<IAdvertisement>();
		}

		public void LoadAdvertisement(Creative[] creatives)
		{
			_creatives = creatives;
		}

		/// <summary>
		/// Starts jobs up to the concurrency limit. An empty array completes at once with nothing
		/// loaded.
		/// </summary>
		public ConcurrentAdvertisementLoader Load()
		{
			TrySetRunning();

			if (_creatives.Length == 0)
			{
				TrySetCompleted();

				return this;
			}

			while (ShouldLoadNextItem())
				LoadNextItem();

			return this;
		}

		private void HandleAdvertisementLoaded(IAdvertisement advertisement, bool isCache)
		{
			Log.Trace(string.Format("HandleAdvertisementLoaded {0}", advertisement));

			// A load that arrives after completion is still added, cached and announced;
			// HandleOperationFinished then ignores it.
			_loadedAdvertisements.Add(advertisement);

			// Cache hits are not written back, because Put disposes the entry it replaces and
			// would dispose this same instance.
			if(!isCache)
			{
				AdvertisementCache.GetInstance().Put(advertisement.Id, advertisement);
			}

			OnAdvertisementLoaded?.Invoke(advertisement, isCache);

			Log.Trace(string.Format("loaded {0} of min required {1} advertisements", _numLoadedAdvertisements, _minLoadedItemsToComplete));

			HandleOperationFinished();
		}

		private void HandleAdvertisementFailedToLoad(IAdvertisement advertisement, Exception err)
		{
			// A failure that arrives after completion or disposal is dropped without touching the
			// counters.
			if (_isDisposed || IsCompleted)
				return;

			Log.Warning(string.Format("HandleAdvertisementFailedToLoad {0}", err));

			OnAdvertisementFailedToLoad?.Invoke(advertisement, err);

			HandleOperationFinished();
		}

		private void HandleAdvertisementBeginToLoad(IAdvertisement advertisement)
		{
			Log.Trace(string.Format("OnAdvertisementBeginToLoad {0}", advertisement));
			OnAdvertisementBeginToLoad?.Invoke(advertisement);
		}

		private void HandleOperationFinished()
		{
			if (IsCompleted)
				return;

			--_activeJobs;
			++_finishedJobs;

			// Example with concurrency 1, minimum 2 and five creatives. Creative 0 loads (1
			// loaded, 1 finished), so creative 1 starts. When it loads, 2 reach the minimum and
			// the loader completes. If all five fail instead, finished reaches 5 and it completes
			// with none loaded.
			if (ShouldFinishLoading())
			{
				Log.Trace("Finish loading applications");

				TrySetCompleted();
				Dispose();
			}
			else if (ShouldLoadNextItem())
				LoadNextItem();

			Log.Trace("Finish {0} jobs. Active jobs: {1}", _finishedJobs, _activeJobs);
		}

		private void LoadNextItem()
		{
			// ShouldLoadNextItem keeps _startedJobs below the array length before this index is
			// taken.
			Creative creative = _creatives[_startedJobs++];
			++_activeJobs;

			LoadCreative(creative);
		}

		private void LoadCreative(Creative creative)
		{
			Log.Trace(string.Format("Loading creative {0}", creative));

			IAdvertisement advertisement;

			// A cache hit finishes inside this call, so HandleOperationFinished may start the next
			// item recursively before LoadNextItem returns.
			if (AdvertisementCache.GetInstance().Has(creative._id))
			{
				Log.Trace("Loading {0} from cache", creative._id);
				advertisement = AdvertisementCache.GetInstance().Get(creative._id);
				advertisement.IsLoadedFromCache = true;

				HandleAdvertisementBeginToLoad(advertisement);
				HandleAdvertisementLoaded(advertisement, true);
			}
			else
			{
				advertisement = new Reflection.ReflectedAdvertisement(creative);

				switch (creative.type)
				{
					case Core.CreativeType.Banner:
						advertisement.Type = AdvertisementType.Banner;
						break;
					case Core.CreativeType.HTML5:
						advertisement.Type = AdvertisementType;
						break;
					case Core.CreativeType.StaticInterstitial:
						advertisement.Type = AdvertisementType.Interstitial;
						break;
					case Core.CreativeType.Video:
						advertisement.Type = AdvertisementType.RewardedVideo;
						break;
				}

				advertisement.RequestedType = AdvertisementType;

				// WARNING! add event listeners before calling Load function to prevent race conditions
				advertisement.OnAdvertisementLoaded += () => HandleAdvertisementLoaded(advertisement, false);
				advertisement.OnAdvertisementFailedToLoad += (Exception err) => HandleAdvertisementFailedToLoad(advertisement, err);

				MainThread.Post(() =>
				{
					advertisement.Init();
					advertisement.Load();

					HandleAdvertisementBeginToLoad(advertisement);
				});

				Log.Trace("Loading advertisement #{0} (id {2}) in waterfall. Active jobs: {1}", _startedJobs, _activeJobs, creative._id);
			}
		}

		private bool ShouldLoadNextItem()
		{
			return !IsCompleted && _activeJobs < _concurrency && _startedJobs < _creatives.Length && _numLoadedAdvertisements < _minLoadedItemsToComplete;
		}

		private bool ShouldFinishLoading()
		{
			return _numLoadedAdvertisements >= _minLoadedItemsToComplete || !(_finishedJobs < _creatives.Length);
		}

		protected override void Dispose(bool disposing)
		{
			Log.Trace("* DISPOSING ADVERTISEMENT LOADER *");
			_isDisposed = disposing;
			base.Dispose(disposing);
		}
	}
}
