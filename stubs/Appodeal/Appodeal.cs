// Stand-in for the Appodeal ads plug-in (AppodealAds.Unity.Api.Appodeal): there are no ad networks; once
// initialized every ad type counts as loaded and an ad "plays" at once: show() posts the listener callbacks
// to the player loop, which raises them in order on its next frame, after show() has returned as the
// plug-in does (rewarded: shown, finished, closed; interstitial: shown, closed; banner: shown).
// Test hooks: Initialized, ChildDirected, Shown (every ad shown: type and placement), BannerVisible;
// all cleared by Host.Reset().
using System.Collections.Generic;
using AppodealAds.Unity.Common;
using static UnityEngine.PluginCallback;

namespace AppodealAds.Unity.Api
{
	public static class Appodeal
	{
		public const int INTERSTITIAL = 1;
		public const int BANNER = 4;
		public const int BANNER_BOTTOM = 8;
		public const int BANNER_TOP = 16;
		public const int REWARDED_VIDEO = 128;

		public static bool Initialized { get; private set; }
		public static int InitializedTypes { get; private set; }
		public static bool ChildDirected { get; private set; }
		public static bool BannerVisible { get; private set; }
		public static readonly List<(int Type, string Placement)> Shown = new List<(int Type, string Placement)>();

		private static IInterstitialAdListener _interstitial;
		private static IRewardedVideoAdListener _rewarded;
		private static IBannerAdListener _banner;

		static Appodeal()
		{
			UnityEngine.Host.ResetHooks += () =>
			{
				Initialized = ChildDirected = BannerVisible = false;
				InitializedTypes = 0;
				Shown.Clear();
				_interstitial = null;
				_rewarded = null;
				_banner = null;
			};
		}

		public static void setSmartBanners(bool value) { }
		public static void disableNetwork(string network) { }
		public static void disableLocationPermissionCheck() { }
		public static void disableWriteExternalStoragePermissionCheck() { }
		public static void setChildDirectedTreatment(bool value) { ChildDirected = value; }

		public static void initialize(string appKey, int adTypes, bool hasConsent)
		{
			Initialized = true;
			InitializedTypes = adTypes;
			UnityEngine.Debug.Log("Appodeal: initialized (consent " + hasConsent + ")");
		}

		public static void setInterstitialCallbacks(IInterstitialAdListener listener) { _interstitial = listener; }
		public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { _rewarded = listener; }
		public static void setBannerCallbacks(IBannerAdListener listener) { _banner = listener; }

		public static bool isLoaded(int adType)
		{
			int initType = (adType & (BANNER_BOTTOM | BANNER_TOP)) != 0 ? BANNER : adType;
			return Initialized && (InitializedTypes & initType) == initType;
		}

		public static bool show(int adType)
		{
			return show(adType, null);
		}

		public static bool show(int adType, string placement)
		{
			if (!isLoaded(adType))
				return false;
			Shown.Add((adType, placement));
			UnityEngine.Debug.Log("Appodeal: show " + adType + " " + placement);
			if (adType == INTERSTITIAL)
				Later(() => { _interstitial?.onInterstitialShown(); _interstitial?.onInterstitialClosed(); });
			else if (adType == REWARDED_VIDEO)
				Later(() => { _rewarded?.onRewardedVideoShown(); _rewarded?.onRewardedVideoFinished(1, "reward"); _rewarded?.onRewardedVideoClosed(true); });
			else
			{
				BannerVisible = true;
				Later(() => _banner?.onBannerShown());
			}
			return true;
		}

		public static void hide(int adType)
		{
			if ((adType & (BANNER | BANNER_BOTTOM | BANNER_TOP)) != 0)
				BannerVisible = false;
		}
	}
}
