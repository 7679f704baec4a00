/*
 * Coordinates the cross-promotion flow. Init authorizes the device and loads remote configuration;
 * Load asks the backend for creatives and fills the shared cache through a concurrent loader; Show
 * displays the top cached ad or waits for a load to finish. Calls made before initialization
 * completes are parked on _onInitialized and replayed afterwards. Loading state is shared through
 * _isLoading and _onFinishLoading, which lets Show attach to a load already in flight. Load and
 * Show both run under a timeout that reports "timeout" and hides the preloader, and each
 * successful display schedules an auto-load to refill the cache.
 */
using System;
using CrossPromoSDK.Advertisement;
using CrossPromoSDK.Advertisement.Cache;
using CrossPromoSDK.API.Advertisement;
using CrossPromoSDK.API.Auth;
using CrossPromoSDK.API.Click;
using CrossPromoSDK.Attribution;
using CrossPromoSDK.Auth;
using CrossPromoSDK.Configuration;
using CrossPromoSDK.Core;
using CrossPromoSDK.Events;
using CrossPromoSDK.Reflection;
using CrossPromoSDK.Unity;
using CrossPromoSDK.Util;
using UnityEngine;
using UnityFx.Async;
using UnityFx.Async.Promises;
using ExperimentSDK.Util;
using Log = CrossPromoSDK.Util.Log;
using Object = UnityEngine.Object;

namespace CrossPromoSDK.Manager {
	sealed class HybridCrossPromotionManager : ICrossPromotionManager {
		public bool IsInitialized { get; private set; }
		public bool IsLoading => _isLoading;

		const string FirstLaunchKey = "CPS_IS_FIRST_LAUNCH";
		
		public readonly bool IsFirstLaunch;

		readonly AutoLoad _autoLoad;
		readonly AdvertisementCache _advertisementCache;

		ICrossPromotionEvents _eventListener;
		bool _isLoading;
		Action<Exception> _onFinishLoading;

		Action _onInitialized;
		Preloader _preloader;

		public HybridCrossPromotionManager() {
			// PlayerPrefs.GetInt returns 0 for a missing key, so only the first run sees true; the
			// key is then set to 1 for every later run.
			IsFirstLaunch = PlayerPrefs.GetInt(FirstLaunchKey) == 0;
			PlayerPrefs.SetInt(FirstLaunchKey, 1);
			
			// AutoLoad's Update reads Manager.IsInitialized, so Manager is assigned right after
			// creation; the behaviour is kept across scene loads.
			_autoLoad = CrossPromoBehaviour<AutoLoad>.CreateInstance();
			_autoLoad.Manager = this;
			Object.DontDestroyOnLoad(_autoLoad);

			_advertisementCache = CrossPromoSingleton<AdvertisementCache>.GetInstance();
			// The MainThread singleton is requested and the result discarded; Preloader.Show and
			// Hide post through MainThread.
			ExperimentSDK.Scripts.SingletonBehaviour<ExperimentSDK.Scripts.MainThread>.GetInstance();
		}

		public IAsyncOperation Init(string appId) {
			// _preloader is only created here, so ShowAfterLoad, which calls it without a null
			// check, depends on Init having run first.
			_preloader = new Preloader();
			Log.Trace("Manager.Init()");

			var authParams = new AuthParams {
				sourceId = appId,
				hardware = Convert.ToBase64String(Fingerprint.GetHardwareFingerprint()),
				deviceId = Convert.ToBase64String(Fingerprint.GetDeviceFingerprint()),
				screenWidth = Screen.width,
				screenHeight = Screen.height,
				deviceInfo = new DeviceInfo {
					model = SystemInfo.deviceModel,
					os = SystemInfo.operatingSystem,
					type = DeviceInformation.DetermineDeviceType()
				},
				fo = IsFirstLaunch,
				languageCode = GetLanguageCode()
			};

			// Remote configuration loads only after authorization succeeds, chained through Then.
			var asyncOp = CrossPromoAuthorization.Authorize(authParams)
				.Then(RemoteConfiguration.Load);
			
			// IsInitialized becomes true even when authorization or configuration fails, so parked
			// Show and Load calls still run; the error is also reported to the listener.
			asyncOp.AddCompletionCallback(x => {
				IsInitialized = true;

				_onInitialized?.Invoke();

				if (x.Exception != null) {
					_eventListener?.OnPromotionError(x.Exception.ToString());
				}
			});

			return asyncOp;
		}

		static string GetLanguageCode() {
			return ReflectNativeLocale.GetLanguage();
		}

		public IAsyncOperation Show(AdvertisementType adType) {
			Log.Trace("$SHOW:Show");

			// Errors from the inner show are reported to the listener here, in addition to failing
			// the returned operation.
			return TimeoutAsync.Run(() => {
				var op = InternalShow(adType);
				op.AddCompletionCallback(x => {
					if (x.Exception != null) {
						_eventListener?.OnPromotionError(x.Exception.ToString());
					}
				});

				return op;
			}, 16 * 1000, () => {
				_eventListener?.OnPromotionError("timeout");
				_preloader?.Hide();
			});
		}

		IAsyncOperation InternalShow(AdvertisementType adType) {
			Log.Trace("$SHOW:InternalShow");

			// Before initialization, the request is parked on _onInitialized and re-run once Init
			// completes; its outcome is forwarded to the returned completion source.
			if (!IsInitialized) {
				var asyncOp = new AsyncCompletionSource();
				_onInitialized += () => {
					InternalShow(adType)
						.Then(() => asyncOp.TrySetCompleted())
						.Catch(err => asyncOp.TrySetException(err));
				};

				return asyncOp;
			}

			// Order of choice: show a cached ad at once; otherwise wait for a running load;
			// otherwise, if auto-load is on, start a load of this type and wait; otherwise fail
			// with "nothing to display".
			try {
				if (_advertisementCache.HasAdvertisement(adType)) {
					Log.Trace("Show: showing cached");
					return DisplayLoadedAdvertisement(adType);
				}

				if (_isLoading) {
					return ShowAfterLoad(adType);
				}

				if (_autoLoad.IsEnabled) {
					// Load clears _onFinishLoading when it starts, so the wait handler is attached
					// only after this call. Resetting the timer keeps AutoLoad from firing another
					// load right away.
					Load(adType);
					_autoLoad.ResetTimer();
					return ShowAfterLoad(adType);
				}

				return AsyncResult.FromException(new Exception("nothing to display"));
			} catch (Exception exception) {
				return AsyncResult.FromException(exception);
			}
		}

		/// <summary>
		/// The handler is added to a multicast delegate, so several shows waiting on one load each
		/// try to display an ad when it completes.
		/// </summary>
		IAsyncOperation ShowAfterLoad(AdvertisementType adType) {
			Log.Trace("$SHOW:ShowAfterLoad");

			var asyncOp = new AsyncCompletionSource();
			_preloader.Show();

			_onFinishLoading += loadingException => {
				Log.Trace("$SHOW:!!!_onFinishLoading!!!" + loadingException);

				// A null exception means the load succeeded. The preloader stays up until the
				// display attempt finishes, whether it succeeds or fails.
				if (loadingException == null) {
					DisplayLoadedAdvertisement(adType)
						.Then(() => asyncOp.TrySetCompleted())
						.Catch(showException => asyncOp.TrySetException(showException))
						.Finally(_preloader.Hide);
				} else {
					_preloader.Hide();
					asyncOp.TrySetException(loadingException);
				}
			};

			return asyncOp;
		}

		IAsyncOperation DisplayLoadedAdvertisement(AdvertisementType adType) {
			try {
				Log.Trace("$SHOW:DisplayLoadedAdvertisement");

				Log.Debug("{0} advertisements loaded", _advertisementCache.Count);

				IAdvertisement advertisement = _advertisementCache.GetTopAdvertisement(adType);
				if (advertisement == null) {
					return AsyncResult.FromException(new Exception("nothing to display"));
				}

				// The ad is removed from the cache before display, so a later Show cannot pick the
				// same creative.
				_advertisementCache.Delete(advertisement.Creative._id);
				advertisement.Display();
				_eventListener?.OnPromotionShown();
				// Click, close and finish handlers are attached after Display. View attribution
				// failures go to HandleError without failing this operation.
				advertisement.OnAdvertisementClick += () => OnAdvertisementClicked(advertisement);
				advertisement.OnAdvertisementClose += () => OnAdvertisementClosed(advertisement);
				advertisement.OnAdvertisementFinish += () => OnAdvertisementFinished(advertisement);
				AttributionManager.SendView(advertisement).Catch(HandleError);

				// After TimerDelayResult(333) completes, the cache is refilled through auto-load;
				// TriggerAutoLoad does nothing while a load is running.
				return new TimerDelayResult(333).Then(() => {
					if (_autoLoad.IsEnabled) {
						_autoLoad.TriggerAutoLoad();
					}
				});
			} catch (Exception exception) {
				return AsyncResult.FromException(exception);
			}
		}

		public IAsyncOperation Load(AdvertisementType adType) {
			return TimeoutAsync.Run(() => {
				// Clearing _onFinishLoading means handlers from a previous load are not invoked
				// again for this one.
				_isLoading = true;
				_onFinishLoading = null;

				var op = InternalLoad(adType);
				
				op.AddCompletionCallback(x => {
					// _isLoading is cleared before the handlers run, so a handler that starts
					// another load sees the manager as idle. The exception passed is null on
					// success.
					_isLoading = false;
					_onFinishLoading?.Invoke(x.Exception);

					if (x.Exception != null) {
						_eventListener?.OnPromotionError(x.Exception.ToString());
					}
				});

				return op;
			}, 16 * 1000, () => {
				_eventListener?.OnPromotionError("timeout");
				_preloader?.Hide();
			});
		}

		IAsyncOperation InternalLoad(AdvertisementType adType) {
			if (!IsInitialized) {
				var asyncOp = new AsyncCompletionSource();
				_onInitialized += () => {
					InternalLoad(adType)
						.Then(() => asyncOp.TrySetCompleted())
						.Catch(err => asyncOp.TrySetException(err));
				};

				return asyncOp;
			}

			Log.Trace("InternalLoad()");

			// Queue concurrency and the minimum number of loaded creatives needed to show come
			// from remote configuration.
			var loader = new ConcurrentAdvertisementLoader(
				RemoteConfiguration.AdvertisementQueueConcurrency,
				RemoteConfiguration.MinLoadedCreativesToShowAdvertisement);

			loader.AdvertisementType = adType;
			loader.OnAdvertisementLoaded += OnAdvertisementLoaded;
			loader.OnAdvertisementBeginToLoad += OnAdvertisementBeginToLoad;
			loader.OnAdvertisementFailedToLoad += OnAdvertisementFailedToLoad;

			var advertisementParams = new AdvertisementParams {
				adType = adType
			};

			// The returned operation completes when loader.Load() does, after the backend's
			// creatives are handed to the loader.
			return AdvertisementAPI.RequestAdvertisement(advertisementParams)
				.Then(advertisementResult => {
					Log.Trace("Load(): {0} creatives", advertisementResult.creatives.Length);
					loader.LoadAdvertisement(advertisementResult.creatives);
					return loader.Load();
				});
		}

		public void SetAutoLoad(AdvertisementType adType, bool enable) {
			_autoLoad.Set(adType, enable);
		}

		public void SetEventListener(ICrossPromotionEvents listener) {
			_eventListener = listener;
		}

		/// <summary>
		/// Debug mode switches logging to Trace; turning it off sets Info.
		/// </summary>
		public void SetDebugMode(bool enabled) {
			if (!enabled) {
				Log.Level = Log.LogLevel.Info;
			} else {
				Log.Level = Log.LogLevel.Trace;
			}
		}

		void OnAdvertisementBeginToLoad(IAdvertisement advertisement) {
			AttributionManager.SendFillRequest(advertisement).Catch(HandleError);
		}

		void OnAdvertisementLoaded(IAdvertisement advertisement, bool isCache) {
			Log.Trace("OnAdvertisementLoaded");
			_eventListener?.OnPromotionLoaded(advertisement.RequestedType, isCache);
			AttributionManager.SendFill(advertisement).Catch(HandleError);
		}

		void OnAdvertisementFailedToLoad(IAdvertisement advertisement, Exception err) {
			Log.Trace("OnAdvertisementFailedToLoad");
			_eventListener?.OnPromotionFailedToLoad(err?.Message);
		}

		/// <summary>
		/// The listener learns whether the ad was watched to the end, then the ad is disposed.
		/// </summary>
		void OnAdvertisementClosed(IAdvertisement advertisement) {
			_eventListener?.OnPromotionClosed(advertisement.IsFinished);
			advertisement.Dispose();
		}

		/// <summary>
		/// A click also closes and disposes the ad before click attribution is sent; on success,
		/// the redirect URL from the response is opened.
		/// </summary>
		void OnAdvertisementClicked(IAdvertisement advertisement) {
			_eventListener?.OnPromotionClicked();
			OnAdvertisementClosed(advertisement);

			AttributionManager.SendClick(advertisement)
				.Then(clickResult => {
					Application.OpenURL(clickResult.redirectUrl);
				})
				.Catch(HandleError);
		}

		/// <summary>
		/// The full exception is logged, but the listener receives only its message.
		/// </summary>
		void HandleError(Exception exception) {
			Log.Error(exception);

			_eventListener?.OnPromotionError(exception.Message);
		}

		void OnAdvertisementFinished(IAdvertisement advertisement) {
			_eventListener?.OnPromotionFinished();
		}
	}
}
