/*
 * Periodically requests ads for every type switched on through Set. On each Update, once the
 * manager is initialized and the scheduled time has passed, it starts a load of all enabled types
 * unless one is already running. It then schedules the next load a remote-configured interval
 * later.
 */
using CrossPromoSDK.API.Advertisement;
using CrossPromoSDK.Configuration;
using CrossPromoSDK.Manager;
using CrossPromoSDK.Unity;
using CrossPromoSDK.Util;
using UnityEngine;

namespace CrossPromoSDK.Core {
	class AutoLoad : CrossPromoBehaviour<AutoLoad> {
		public HybridCrossPromotionManager Manager { get; set; }

		AdvertisementType _autoLoadTypes = default;
		float _nextUpdateTime;

		public bool IsEnabled => _autoLoadTypes != default;

		public void Set(AdvertisementType adType, bool enable) {
			if (enable) {
				_autoLoadTypes |= adType;
			} else {
				// Clearing uses the complement mask, so disabling one type leaves the other
				// enabled types untouched.
				_autoLoadTypes &= ~adType;
			}
		}

		public void Update() {
			if (!IsEnabled || !Manager.IsInitialized) {
				return;
			}

			// _nextUpdateTime starts at 0, so the first Update after initialization loads at once.
			if (Time.realtimeSinceStartup >= _nextUpdateTime) {
				TriggerAutoLoad();
				ResetTimer();
			}
		}

		public void TriggerAutoLoad() {
			if (!Manager.IsLoading) {
				Log.Debug("AUTO LOADING AD");
				Manager.Load(_autoLoadTypes);
			}
		}

		public void ResetTimer() {
			_nextUpdateTime = Time.realtimeSinceStartup + RemoteConfiguration.AutoRefreshTimeout;
		}
	}
}
