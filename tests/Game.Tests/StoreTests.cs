/*
 * Drives purchase, restore and ad flows through the running game and checks what each one leaves
 * behind: the listener callbacks, saved keys, opened animals, banner layout and recorded ad shows.
 * Every test calls Launch, which registers the pass and restore listeners into _passed and
 * _restored before the store initializes, so results reported at start-up are captured too. The
 * constructor collects Unity log messages into _log, and Dispose removes that handler and puts the
 * platform and network reachability back. Popups are found by polling the popup container, and the
 * parental gate has to be answered before a buy, restore or ad goes ahead.
 */
using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Api;
using Core.Services;
using Player;
using Project;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class StoreTests : HostTest
	{
		/// <summary>
		/// The animal these tests expect to stay locked until it is bought or earned through a
		/// rewarded ad.
		/// </summary>
		private const string Premium = GameAsset.Lion;
		/// <summary>
		/// _log holds each log message received during the test; _passed and _restored hold, in
		/// order of arrival, what the IAP controller hands to its pass and restore listeners.
		/// </summary>
		private readonly List<string> _log = new List<string>(), _passed = new List<string>(), _restored = new List<string>();

		/// <summary>
		/// Subscribing here captures messages logged during Launch; xUnit builds a new instance for
		/// each test, so the lists start empty every time.
		/// </summary>
		public StoreTests() { Application.logMessageReceived += OnLog; }
		private void OnLog(string message, string stack, LogType type) => _log.Add(message);

		public override void Dispose()
		{
			Application.logMessageReceived -= OnLog;
			// Some tests switch to iPhone or go offline; these two lines restore the Linux player
			// and LAN reachability before the base teardown runs.
			Application.platform = RuntimePlatform.LinuxPlayer;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			base.Dispose();
		}

		/// <summary>
		/// Records the plug-in's callbacks as "started &lt;state&gt;" or the bare state, so the
		/// interstitial test can check the order in which they arrive.
		/// </summary>
		private sealed class AdsListener : IAdsListener
		{
			public readonly List<string> States = new List<string>();
			public void OnAdsStarted(AdsType adsType, string adsState) => States.Add("started " + adsState);
			public void OnAdsCompleted(AdsType adsType, string adsState) => States.Add(adsState);
		}

		/// <summary>The kept objects, listening to the purchase events before their Start runs (the store
		/// initializes); then the menu when asked for.</summary>
		private void Launch(bool menu = true) => Launch(menu ? Scenes.MainMenu : null, () =>
		{
			// Because the listeners exist before the store initializes, _restored already holds
			// the start-up restore result before any button is pressed.
			IAPController.Instance.AddOnPurchasedPassListener(_passed.Add);
			IAPController.Instance.AddOnRestoreListener(_restored.Add);
		});

		/// <summary>
		/// The anchored Y of the BannerAdsLayout rect. It equals MainMenuScene.PanelBannerY while a
		/// banner takes room and MainMenuScene.PanelY when there is none.
		/// </summary>
		private static float PanelY => ((RectTransform)Object.FindObjectOfType<BannerAdsLayout>().transform).anchoredPosition.y;

		private static T Popup<T>() where T : Component
		{
			T popup = null;
			// Polls for up to 2 seconds. The assignment inside the predicate keeps the instance it
			// found, and the assertion fails the test if none appears.
			Assert.True(Host.RunUntil(() => (popup = PopupContainer.Instance.GetComponentInChildren<T>()) != null, 2));
			return popup;
		}

		private static FullVersionPopupController OpenShop()
		{
			// Queues the FullVersion popup and then waits for its controller to appear in the
			// container.
			PopupManager.Instance.AddPopupToQueue(PopupManager.TPopupType.FullVersion, null, true);
			return Popup<FullVersionPopupController>();
		}

		private static bool Opened(string animal) => FeedPlayerProgress.Instance.IsAnimalOpened(animal);

		[Fact]
		public void BuyingAsShippedFailsBehindTheGateAndNothingOpens()
		{
			Launch();
			var shop = OpenShop();
			Press(shop, "Buy");
			var (gate, answer) = Gate();
			// A wrong answer leaves the gate open. Unity objects convert to false once destroyed,
			// so Assert.True(gate) checks that the gate still exists.
			gate.ProcessParental(answer + 1);
			Host.RunFor(1);
			Assert.True(gate);
			Assert.DoesNotContain(_log, l => l.StartsWith("Purchasing product"));

			// The right answer closes the gate and starts a purchase. No paid id was added, so the
			// purchase fails: nothing is passed, saved or opened, and the shop stays up.
			gate.ProcessParental(answer);
			Assert.False(gate);
			Assert.Contains("Purchasing product asychronously: 'FullVersion'", _log);
			Assert.Contains(_log, l => l.StartsWith("OnPurchaseFailed: FAIL. Product: 'FullVersion'"));
			Assert.Empty(_passed);
			Assert.False(IAPController.Instance.IsProductPurchased("FullVersion"));
			Assert.False(PlayerPrefs.HasKey("IAPFullVersion"));
			Assert.False(Opened(Premium));
			Assert.True(shop);

			// Restore: this platform (like Google Play) has no restore call; it answers "fail" as at start, and nothing is owned.
			Press(shop, "Restore");
			Assert.Equal(new[] { "fail", "fail" }, _restored);
			Assert.False(IAPController.Instance.IsProductPurchased("FullVersion"));
			// Nothing is owned, so interstitials are still allowed.
			Assert.True(AdsManager.Instance.ShowAds(AdsType.Intersitial));

			Assert.True(Host.RunUntil(() => shop.transform.Find("Close").gameObject.activeSelf, 5)); // shown after its delay
			Press(shop, "Close");
			Assert.False(shop);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void PayingClosesTheShopAndRemovesTheBanner()
		{
			Launch();
			Assert.Equal(MainMenuScene.PanelBannerY, PanelY);
			var shop = OpenShop();
			// Listing the id before the press lets this purchase complete after the correct gate
			// answer.
			StoreBilling.PaidProductIds.Add("FullVersion");
			Press(shop, "Buy");
			var (gate, answer) = Gate();
			gate.ProcessParental(answer);

			Assert.Equal(new[] { "FullVersion" }, _passed);
			Assert.Equal(1, PlayerPrefs.GetInt("IAPFullVersion"));
			Assert.False(shop);
			Assert.False(Appodeal.BannerVisible);
			// The panel moves from its banner offset to PanelY once the banner is hidden.
			Assert.Equal(MainMenuScene.PanelY, PanelY);
			Assert.True(Opened(Premium));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void WithTheFullVersionOwnedEveryAnimalIsOpenAndNoAdShows()
		{
			// The id is paid before launch, so the start-up checks already see the full version.
			StoreBilling.PaidProductIds.Add("FullVersion");
			Launch();
			Assert.All(GameplaySettings.Instance.feedGameplaySettings.animals, a => Assert.True(Opened(a.AnimalId)));
			Assert.True(FeedPlayerProgress.Instance.IsProductOpened(GameAsset.Honey));
			Assert.Null(Object.FindObjectOfType<BannerAdsController>());
			Assert.Equal(MainMenuScene.PanelY, PanelY);
			// Each of the four ad types is refused, and the plug-in records no show.
			foreach (var type in new[] { AdsType.Intersitial, AdsType.Reward, AdsType.BannerBottom, AdsType.BannerTop })
				Assert.False(AdsManager.Instance.ShowAds(type));
			Assert.Empty(Appodeal.Shown);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void RestoreOnAppleAsksTheStoreAgain()
		{
			Application.platform = RuntimePlatform.IPhonePlayer;
			Launch();
			Assert.Equal(new[] { "success" }, _restored); // at start: the store finds nothing
			Assert.Empty(_passed);
			Assert.False(IAPController.Instance.IsProductPurchased("FullVersion"));

			StoreBilling.PaidProductIds.Add("FullVersion"); // bought on another device
			// On iPhone the restore queries the store again, which now reports the owned id to the
			// pass listener and saves the pref.
			Press(OpenShop(), "Restore");
			Assert.Equal(new[] { "FullVersion" }, _passed);
			Assert.Equal(new[] { "success", "success" }, _restored);
			Assert.Equal(1, PlayerPrefs.GetInt("IAPFullVersion"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void RewardedAdOpensThePremiumAnimalUntilTheMenuRelocksIt()
		{
			Launch();
			// Clicking the locked premium animal brings up the reward popup.
			Object.FindObjectsOfType<AnimalButton>().First(t => t.AnimalId == Premium).OnPointerClick(null);
			Press(Popup<RewardPopupController>(), "WatchAd");
			var (gate, answer) = Gate();
			gate.ProcessParental(answer);
			// Exactly one rewarded-video show is recorded, with a null second field.
			Assert.Equal(new[] { (Appodeal.REWARDED_VIDEO, (string)null) }, Appodeal.Shown.Where(s => s.Type == Appodeal.REWARDED_VIDEO));

			Assert.True(Loaded(Scenes.Feeding));
			Assert.Equal(Premium, FeedGameplayContext.Instance.AnimalId);
			Assert.True(Opened(Premium));
			// The unlock is marked OpenedForAds rather than bought, and returning to the menu
			// locks the animal again.
			Assert.Equal(AnimalProgress.UnlockType.OpenedForAds, FeedPlayerProgress.Instance.GetAnimal(Premium).unlockType);

			Assert.True(Load(Scenes.MainMenu));
			Assert.False(Opened(Premium));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void YouTubeOpensItsPageBehindTheGateAfterTheFinishedAd()
		{
			Launch();
			GameObject.Find("YouTube").GetComponent<YouTubeButton>().OnPointerClick(null);
			var (gate, answer) = Gate();
			gate.ProcessParental(answer);
			// Right after the gate no page has opened. The page opens only once the rewarded ad
			// completes, which the plug-in reports on the next frame; hence the single Host.Step.
			Assert.Empty(Host.OpenedUrls);
			Host.Step();
			Assert.Contains((Appodeal.REWARDED_VIDEO, (string)null), Appodeal.Shown);
			Assert.Equal(new[] { "https://video.example/en" }, Host.OpenedUrls);
		}

		[Fact]
		public void OfflineTheRewardPopupGivesWayToNoAdsAndTheAnimalStaysLocked()
		{
			Launch();
			// Set after Launch so start-up runs online and only the ad attempt sees no network.
			Application.internetReachability = NetworkReachability.NotReachable;
			Object.FindObjectsOfType<AnimalButton>().First(t => t.AnimalId == Premium).OnPointerClick(null);
			var reward = Popup<RewardPopupController>();
			Press(reward, "WatchAd");
			var (gate, answer) = Gate();
			gate.ProcessParental(answer);
			Assert.False(reward);
			// The no-ads popup uses the base PopupController type, so it is identified by its
			// clone name.
			var noAds = Popup<PopupController>();
			Assert.Equal("NoAdsPopup(Clone)", noAds.name);
			Assert.DoesNotContain(Appodeal.Shown, s => s.Type == Appodeal.REWARDED_VIDEO);
			Assert.False(Opened(Premium));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void SecondInterstitialWithin180SecondsIsRefused()
		{
			// Skips the menu, so no banner scene adds entries to Appodeal.Shown.
			Launch(menu: false);
			var listener = new AdsListener();
			Assert.True(AdsManager.Instance.ShowAds(AdsType.Intersitial, listener));
			Assert.Empty(listener.States); // the plug-in answers on the next frame
			Host.Step();
			Assert.Equal(new[] { "shown", "closed" }, listener.States);

			// At 170 s after the first interstitial the next one is refused, while a rewarded ad
			// is accepted. After 10 s more, 180 in all, an interstitial is accepted, giving two
			// recorded interstitial shows.
			Host.RunFor(170);
			Assert.False(AdsManager.Instance.ShowAds(AdsType.Intersitial));
			Assert.True(AdsManager.Instance.ShowAds(AdsType.Reward)); // only interstitials wait
			Host.RunFor(10);
			Assert.True(AdsManager.Instance.ShowAds(AdsType.Intersitial));
			Assert.Equal(2, Appodeal.Shown.Count(s => s.Type == Appodeal.INTERSTITIAL));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void BannerSceneShowsTheBottomBannerAndTheLayoutMakesRoom()
		{
			Launch(menu: false);
			Host.RunFor(3);
			Assert.False(Appodeal.BannerVisible); // the start scene is not among the banner scenes

			// The scene is loaded directly and followed by a single step, so the banner must be
			// shown within the menu's first frame.
			SceneManager.LoadScene(Scenes.MainMenu);
			Host.Step();
			Assert.True(Appodeal.BannerVisible);
			Assert.Equal(new[] { (Appodeal.BANNER_BOTTOM, (string)null) }, Appodeal.Shown);
			Assert.Equal(MainMenuScene.PanelBannerY, PanelY);

			// Leaving for Feeding hides the banner without a new show, so Shown keeps only the
			// first entry.
			Assert.True(Load(Scenes.Feeding));
			Host.RunFor(3);
			Assert.False(Appodeal.BannerVisible);
			Assert.Single(Appodeal.Shown);
			Assert.Empty(Host.Exceptions);
		}
	}
}
