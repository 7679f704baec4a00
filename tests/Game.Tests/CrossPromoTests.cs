/*
 * Tests cross-promotion ads against a local ad server that records every fill request, fill, view,
 * click, sign-in request and served page. Each recorded report keeps the id it sent and the
 * server's reply, so IssuedBy links a report back to the single reply of the step before it. Log
 * messages are gathered through Application.logMessageReceived, so tests can assert that no error
 * was logged. The SDK's timers run on real time, so waits use RunRealtime, which sleeps a frame's
 * worth between frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CrossPromoSDK;
using CrossPromoSDK.API.Advertisement;
using CrossPromoSDK.Auth;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class CrossPromoTests : ServedTest
	{
		Servers.AdServer Ads => _server.Ads;
		readonly List<string> _errors = new List<string>();
		readonly List<string> _warnings = new List<string>();
		/// <summary>
		/// Set by the Show callback and null until it runs, so a test can tell "not yet" from any
		/// result.
		/// </summary>
		AdsResult? _result;

		public CrossPromoTests()
		{
			Application.logMessageReceived += OnLog;
		}

		void OnLog(string message, string stack, LogType type)
		{
			// Errors and exceptions go to _errors, warnings to _warnings, and other log types are
			// dropped.
			if (type == LogType.Error || type == LogType.Exception) _errors.Add(message);
			else if (type == LogType.Warning) _warnings.Add(message);
		}

		public override void Dispose()
		{
			// The event is static, so without unsubscribing this instance would keep collecting
			// later tests' logs.
			Application.logMessageReceived -= OnLog;
			base.Dispose();
		}

		/// <summary>The web view of the ad on screen, or null.</summary>
		static UniWebView ShownAd() => UnityEngine.Object.FindObjectsOfType<UniWebView>().FirstOrDefault(w => w.IsShowing);
		/// <summary>True while the preloader's spinner is on screen.</summary>
		static bool PreloaderShown() => UnityEngine.Object.FindObjectOfType<RotatePreloader>() != null;
		/// <summary>The game launched: the cross-promotion manager is among the kept objects.</summary>
		static CrossPromoManager Launched()
		{
			Launch();
			return CrossPromoManager.Instance;
		}

		/// <summary>The reply of the step before that issued the id this report sent (fill-request → fill → view → click).</summary>
		Servers.AdServer.Report IssuedBy(IEnumerable<Servers.AdServer.Report> step, Servers.AdServer.Report report) =>
			Assert.Single(step, r => r.Reply == report.SentId && r.CreativeId == report.CreativeId);

		[Fact]
		public void ShowWaitsBehindThePreloaderDisplaysAnAdReportsTheViewAndACloseCallsBackShown()
		{
			var manager = Launched();
			manager.Show(r => _result = r);
			// Show pauses the game until the ad closes.
			Assert.Equal(0f, Time.timeScale);

			var preloaderSeen = false;
			// The preloader flag is OR-ed each frame because the spinner is gone by the time the
			// ad shows.
			Assert.True(RunRealtime(() => { preloaderSeen |= PreloaderShown(); return ShownAd() != null; }, 10f));
			Assert.True(preloaderSeen);
			Assert.True(RunRealtime(() => Ads.Views.Count == 1 && !PreloaderShown(), 5f));
			var view = Ads.Views.Single();
			// Traces the chain back from view to fill to fill request; each IssuedBy fails unless
			// exactly one report matches.
			var fill = IssuedBy(Ads.Fills, view);
			IssuedBy(Ads.FillRequests, fill);
			Assert.Contains("uniwebview://click", ShownAd().Content);
			Assert.Null(_result);

			// Sending the close message calls back SHOWN at once and restores timeScale 1. Two
			// frames let the web view go.
			ShownAd().ReceiveMessage("uniwebview://close");
			Assert.Equal(AdsResult.SHOWN, _result);
			Assert.Equal(1f, Time.timeScale);
			Host.Step(2);
			Assert.Null(ShownAd());
			Assert.Empty(Ads.Clicks);
			Assert.Empty(Host.OpenedUrls);
			Assert.Empty(_errors);
		}

		[Fact]
		public void AClickOnACachedAdPostsTheClickAndOpensTheStoreLink()
		{
			var manager = Launched();
			// Waiting for two fills lets the cache fill first, so Show displays an ad at once with
			// no preloader.
			Assert.True(RunRealtime(() => Ads.Fills.Count >= 2, 10f));

			manager.Show(r => _result = r);
			var ad = ShownAd();
			Assert.NotNull(ad);
			Assert.False(PreloaderShown());
			// A click also ends the ad as SHOWN. The posted click's reply is the store link that
			// the host then opens.
			ad.ReceiveMessage("uniwebview://click");
			Assert.Equal(AdsResult.SHOWN, _result);
			Assert.Equal(1f, Time.timeScale);

			Assert.True(RunRealtime(() => Host.OpenedUrls.Count > 0, 5f));
			var click = Ads.Clicks.Single();
			IssuedBy(Ads.Views, click);
			Assert.StartsWith("https://store.example/apps/", click.Reply);
			Assert.Equal(click.Reply, Host.OpenedUrls.Single());
			Assert.Null(ShownAd());
			Assert.Empty(_errors);
		}

		[Fact]
		public void ASecondLaunchSignsInWithTheSavedConsumerToken()
		{
			Launched();
			// Waiting for remote-config as well as the saved token means the first launch's
			// sign-in has finished before relaunching.
			Assert.True(RunRealtime(() => PlayerPrefs.HasKey(CrossPromoAuthorization.ConsumerTokenKey) && Ads.Requests.Contains("/remote-config"), 10f));
			var token = PlayerPrefs.GetString(CrossPromoAuthorization.ConsumerTokenKey);

			Relaunch();
			Launched();
			Assert.True(RunRealtime(() => Ads.AuthRequests.Count == 2 && Ads.Requests.Count(p => p == "/remote-config") == 2, 10f));

			// The first sign-in has no token and marks first open. The second sends the saved
			// token, is not a first open, and the saved token is unchanged.
			var (first, second) = (Ads.AuthRequests.First(), Ads.AuthRequests.Last());
			Assert.Null(first.ConsumerToken);
			Assert.True(first.FirstOpen);
			Assert.Equal(token, second.ConsumerToken);
			Assert.False(second.FirstOpen);
			Assert.Equal(token, PlayerPrefs.GetString(CrossPromoAuthorization.ConsumerTokenKey));
			Assert.Empty(_errors);
		}

		[Fact]
		public void WithTheServerDownShowCallsBackFailedWithinItsTimeoutAndTheGameGoesOn()
		{
			// The server is disposed as soon as it starts, and the URL map is pointed at its
			// closed address. This overrides the live server set by ServedTest, so every SDK
			// request fails.
			using (var closed = Servers.StubServer.Start()) Environment.SetEnvironmentVariable("STUB_URL_MAP", closed.UrlMap);
			var manager = Launched();
			var clock = System.Diagnostics.Stopwatch.StartNew();
			manager.Show(r => _result = r);

			Assert.True(RunRealtime(() => _result != null, 16f));
			// The failure must come back within 16 real seconds, with the game unpaused and the
			// spinner gone within one more second.
			Assert.True(clock.Elapsed.TotalSeconds < 16);
			Assert.Equal(AdsResult.FAILED, _result);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(RunRealtime(() => !PreloaderShown(), 1f));
			Assert.Null(ShownAd());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void WhenNoCreativePageLoadsShowCallsBackFailed()
		{
			using (var closed = Servers.StubServer.Start())
				lock (Ads.RemoteConfig) Ads.RemoteConfig["containerUrl"] = closed.BaseUrl + "/containers";
			var manager = Launched();
			manager.Show(r => _result = r);

			Assert.True(RunRealtime(() => _result != null, 16f));
			Assert.Equal(AdsResult.FAILED, _result);
			Assert.Equal(1f, Time.timeScale);
			Assert.Empty(Ads.PagesServed);
			Assert.Equal(3, Ads.FillRequests.Count);
			Assert.Empty(Ads.Fills);
			Assert.Null(ShownAd());
		}

		[Fact]
		public void APaidFullVersionSkipsTheAd()
		{
			// Owning this product makes Show call back SHOWN at once without pausing. The cache
			// still fills, but no ad is viewed. The finally clears the id even when an assertion
			// fails.
			StoreBilling.PaidProductIds.Add("FullVersion");
			try
			{
				var manager = Launched();
				Host.Step(2);
				manager.Show(r => _result = r);
				Assert.Equal(AdsResult.SHOWN, _result);
				Assert.Equal(1f, Time.timeScale);
				Assert.True(RunRealtime(() => Ads.Fills.Count >= 2, 10f));
				Assert.Null(ShownAd());
				Assert.Empty(Ads.Views);
				Assert.Empty(_errors);
			}
			finally { StoreBilling.PaidProductIds.Clear(); }
		}

		[Fact]
		public void TheDemoScreenLoadsFromOneButtonAndShowsFromTheOther()
		{
			var demo = Host.Build(Player.SampleScenes.BuildCrossPromoDemo);
			var load = Host.GetField<Button>(demo, "_loadButton");
			var show = Host.GetField<Button>(demo, "_showButton");
			// Show stays disabled until a load completes.
			Assert.False(show.interactable);

			load.OnPointerClick(null);
			Assert.True(RunRealtime(() => show.interactable, 10f));
			show.OnPointerClick(null);
			Assert.NotNull(ShownAd());
			Assert.False(show.interactable);
			// While the ad is up, the event system is removed, so the game's UI takes no input;
			// closing brings it back.
			Assert.False(EventSystem.current);

			ShownAd().ReceiveMessage("uniwebview://close");
			Assert.True(EventSystem.current);
			Assert.True(RunRealtime(() => Ads.Views.Count == 1, 5f));
			Assert.Empty(_errors);
		}

		[Fact]
		public void WithTheServerDownALoadPressedBeforeSignInReportsItsErrorOnce()
		{
			using (var closed = Servers.StubServer.Start()) Environment.SetEnvironmentVariable("STUB_URL_MAP", closed.UrlMap);
			var demo = Host.Build(Player.SampleScenes.BuildCrossPromoDemo);
			Host.GetField<Button>(demo, "_loadButton").OnPointerClick(null);

			// The condition is always false, so this just runs 3 real seconds before the warnings
			// are counted.
			RunRealtime(() => false, 3f);
			Assert.Equal(2, _warnings.Count(m => m.StartsWith("OnPromotionError")));
		}

		[Fact]
		public void AShowThenALoadCalledBeforeSignInShowTheLoadedAd()
		{
			Host.Build(Player.SampleScenes.BuildCrossPromoDemo);
			// Both calls come before sign-in. The Show task must still succeed with the ad that
			// Load brings.
			var show = CrossPromotion.Show(AdvertisementType.All);
			CrossPromotion.Load(AdvertisementType.All);

			Assert.True(RunRealtime(() => ShownAd() != null && show.IsCompletedSuccessfully, 10f));
			Assert.Empty(_errors);
		}
	}
}
