/*
 * Wraps one loading-indicator object created from the "[CPS Preloader]" resource. It starts
 * inactive and is kept across scene loads; Show and Hide toggle it until Dispose destroys it.
 */
using System;
using CrossPromoSDK.Unity;
using UnityEngine;
using ExperimentSDK.Scripts;

namespace CrossPromoSDK.Core {
	sealed class Preloader : IDisposable {
		readonly GameObject _preloaderInstance;

		public Preloader() {
			var preloaderResource = Resources.Load<GameObject>("[CPS Preloader]");
			_preloaderInstance = UnityEngine.Object.Instantiate(preloaderResource);
			_preloaderInstance.SetActive(false);
			// HideAndDontSave keeps the object out of the hierarchy and out of saved scenes.
			_preloaderInstance.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(_preloaderInstance);
		}

		public void Show() {
			MainThread.Post(() => _preloaderInstance.SetActive(true));
		}

		public void Hide() {
			MainThread.Post(() => _preloaderInstance.SetActive(false));
		}

		public void Dispose() {
			UnityEngine.Object.Destroy(_preloaderInstance);
		}
	}
}
