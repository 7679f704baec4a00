using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Api;
using Core.Gameplay;
using Project;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class WashingTests : HostTest
	{
		private WashingScene.Objects S;
		private readonly List<string> _log = new List<string>();

		public WashingTests()
		{
			System.Environment.SetEnvironmentVariable("STUB_URL_MAP", WashingScene.ClosedServers);
			Application.logMessageReceived += OnLog;
		}
		public override void Dispose()
		{
			Application.logMessageReceived -= OnLog;
			UnityEngine.Purchasing.StoreBilling.PaidProductIds.Clear();
			base.Dispose();
		}
		private void OnLog(string text, string stack, LogType type) => _log.Add(text);

		/// <summary>The objects kept from the splash and menu scenes; the animals given their plate pictures.</summary>
		private static void Services()
		{
			WashingScene.BuildServices();
			Host.Step();
			foreach (var animal in GameplaySettings.Instance.feedGameplaySettings.animals)
				Host.SetField(animal, "_plateSprite", Sprite.Create(new Texture2D(10, 10), new Rect(0, 0, 10, 10), Vector2.zero));
			PorridgeScene.Register();
			WashingScene.Register();
		}

		/// <summary>What earlier feedings leave: the Cow fed (which opens the Pig), the Pig seen in the menu, then fed if asked.</summary>
		private static void Fed(bool pigToo)
		{
			FeedGameplayContext.Initiazile(PorridgeScene.Animal);
			FeedGameplayContext.Instance.CompleteFeeding(160);
			FeedPlayerProgress.Instance.RemoveJustOpenedAnimal(PorridgeScene.NextAnimal);
			if (!pigToo) return;
			FeedGameplayContext.Initiazile(PorridgeScene.NextAnimal);
			FeedGameplayContext.Instance.CompleteFeeding(160);
		}

		private void Load(string scene)
		{
			SceneLoader.LoadScene(scene, "LevelLoader", "ScreenLoader");
			Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == scene && SceneLoader.CurrentRequest.IsDone, 10));
		}

		private static WashableController[] Plates => Object.FindObjectsOfType<WashableController>();
		private static bool Near(Vector3 a, Vector3 b) => (a - b).magnitude < 0.05f;

		private static void Touch(Vector3 world, TouchPhase phase)
		{
			Input.SetTouches(new Touch { position = Camera.main.WorldToScreenPoint(world), phase = phase });
			Host.Step();
		}
		/// <summary>The finger moves from where it is to the point and rests there for the given time.</summary>
		private static void MoveTo(Vector3 from, Vector3 to, float rest = 0.5f)
		{
			for (var i = 1; i <= 10; i++) Touch(Vector3.Lerp(from, to, i / 10f), TouchPhase.Moved);
			Host.RunFor(rest);
		}

		/// <summary>The faucet pulled over the plate, resting over each spot till the plate is done, then let go.</summary>
		private void Rinse(WashableController plate, float rest, params float[] xs)
		{
			var handle = S.Faucet.transform.position;
			Touch(handle, TouchPhase.Began);
			var at = handle;
			foreach (var x in xs)
			{
				if (!S.Faucet.enabled || WashableController.Current != plate) break;
				var next = new Vector3(x, handle.y, 0);
				MoveTo(at, next, rest);
				at = next;
			}
			Touch(at, TouchPhase.Ended);
		}

		/// <summary>One plate: water, soap, sponge (scrub, lift off, back on), water again.</summary>
		private void Wash(WashableController plate)
		{
			Assert.True(Host.RunUntil(() => Near(plate.transform.position, WashingScene.Washer) && S.Faucet.enabled, 10));
			Assert.Same(plate, WashableController.Current);
			Rinse(plate, 0.3f, -0.45f, 0.45f);
			Assert.True(S.Water.isStopped);
			Assert.True(Host.RunUntil(() => Near(plate.transform.position, WashingScene.SoapPlace), 5));
			Assert.True(Near(S.Faucet.transform.position, WashingScene.FaucetPlace));

			Assert.True(S.Soap.gameObject.activeSelf);
			Touch(S.Soap.transform.position, TouchPhase.Began);
			MoveTo(S.Soap.transform.position, plate.transform.position);
			Touch(plate.transform.position, TouchPhase.Ended);
			Assert.True(Host.RunUntil(() => !S.Soap.gameObject.activeSelf && S.Sponge.gameObject.activeSelf, 5));
			Assert.All(plate.GetComponentsInChildren<SoapBubbleController>().Where(b => !b.CompareTag("WaterBubble")), b => Assert.True(b.IsShowed));

			var start = S.Sponge.transform.position;
			var over = plate.transform.position;
			Touch(start, TouchPhase.Began);
			MoveTo(start, over, 1.2f);
			MoveTo(over, over + new Vector3(0, 2, 0));
			MoveTo(over + new Vector3(0, 2, 0), over);
			Touch(over, TouchPhase.Ended);
			Assert.True(Host.RunUntil(() => !S.Sponge.gameObject.activeSelf, 5));
			Assert.All(plate.GetComponentsInChildren<SoapBubbleController>().Where(b => b.CompareTag("BigBubble")), b => Assert.False(b.IsShowed));

			Assert.True(Host.RunUntil(() => Near(plate.transform.position, WashingScene.Washer) && S.Faucet.enabled && !S.Faucet.IsLocked, 5));
			Rinse(plate, 1.2f, -0.45f, 0, 0.45f);
			Assert.True(Host.RunUntil(() => Near(plate.transform.position, WashingScene.Finish), 5));
			Assert.All(plate.GetComponentsInChildren<SoapBubbleController>(), b => Assert.False(b.IsShowed));
		}

		[Fact]
		public void TwoFedAnimalsGiveTwoPlatesWashedInTurnThenTheMenu()
		{
			Services();
			Fed(pigToo: true);
			Load(WashingScene.Scene);
			S = WashingScene.Last;
			var plates = Plates;
			Assert.Equal(2, plates.Length);
			var settings = GameplaySettings.Instance.feedGameplaySettings;
			var first = plates.Single(p => p.transform.Find("Animal").GetComponent<SpriteRenderer>().sprite == settings.GetAnimal(PorridgeScene.Animal).PlateSprite);
			var second = plates.Single(p => p != first);
			Assert.Same(settings.GetAnimal(PorridgeScene.NextAnimal).PlateSprite, second.transform.Find("Animal").GetComponent<SpriteRenderer>().sprite);

			Wash(first);
			Assert.Same(second, WashableController.Current);
			Assert.Equal(new[] { PorridgeScene.Animal, PorridgeScene.NextAnimal }, FeedPlayerProgress.Instance.animalsToFeed);
			Wash(second);

			Assert.Empty(FeedPlayerProgress.Instance.animalsToFeed);
			Assert.Equal(WashingScene.Scene, SceneManager.GetActiveScene().name);
			AssertLeftThroughPromoAndSurvey();
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>The way to the menu ran through the cross-promotion and then the survey step
		/// (both failed at once: no server), then the interstitial, then the menu.</summary>
		private void AssertLeftThroughPromoAndSurvey()
		{
			Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && SceneLoader.CurrentRequest.IsDone, 10));
			var promo = _log.FindIndex(l => l.StartsWith("CrossPromo were FAILED"));
			var survey = _log.FindIndex(l => l.StartsWith("Experiment SDK: error"));
			var ad = _log.FindIndex(l => l.StartsWith("Appodeal: show"));
			Assert.True(0 <= promo && promo < survey && survey < ad, string.Join("\n", _log));
			Assert.Equal(new[] { (Appodeal.INTERSTITIAL, (string)null) }, Appodeal.Shown);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void EscapeInFeedingResetsTheContextAndGoesToTheMenuThroughPromoAndSurvey()
		{
			Services();
			WashingScene.RegisterFeeding();
			FeedGameplayContext.Initiazile(PorridgeScene.Animal);
			Load(PorridgeScene.Scene);
			Host.RunFor(1f);
			Input.PressKey(KeyCode.Escape);
			Host.Step();
			Assert.Equal(string.Empty, FeedGameplayContext.Instance.AnimalId);
			AssertLeftThroughPromoAndSurvey();
			Assert.Empty(FeedPlayerProgress.Instance.animalsToFeed);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void EscapeInWashingKeepsTheUnwashedPlateForNextTime()
		{
			Services();
			Fed(pigToo: false);
			Load(WashingScene.Scene);
			// The Pig is opened but was not fed: only the Cow's plate comes.
			var plate = Assert.Single(Plates);
			Assert.Same(GameplaySettings.Instance.feedGameplaySettings.GetAnimal(PorridgeScene.Animal).PlateSprite, plate.transform.Find("Animal").GetComponent<SpriteRenderer>().sprite);
			Host.RunFor(1f);
			Input.PressKey(KeyCode.Escape);
			AssertLeftThroughPromoAndSurvey();
			Assert.Equal(PorridgeScene.Animal, FeedGameplayContext.Instance.AnimalId);
			Assert.Equal(new[] { PorridgeScene.Animal }, FeedPlayerProgress.Instance.animalsToFeed);

			Load(WashingScene.Scene);
			Assert.Single(Plates);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void FullVersionGoesToTheMenuWithoutPromoSurveyOrAd()
		{
			UnityEngine.Purchasing.StoreBilling.PaidProductIds.Add("FullVersion");
			Services();
			Fed(pigToo: false);
			Load(WashingScene.Scene);
			Host.RunFor(1f);
			Input.PressKey(KeyCode.Escape);
			Host.Step(2);
			Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && SceneLoader.CurrentRequest.IsDone, 10));
			Assert.Contains("CrossPromo: fullversion is purchased", _log);
			Assert.Contains("Experiment: fullversion is purchased", _log);
			Assert.DoesNotContain("CrossPromo: Show", _log);
			Assert.DoesNotContain("Experiment: Show", _log);
			Assert.Empty(Appodeal.Shown);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void FaucetLetGoMidRinseStopsTheWaterAndTheStepWaits()
		{
			Services();
			Fed(pigToo: false);
			Load(WashingScene.Scene);
			S = WashingScene.Last;
			var plate = Assert.Single(Plates);
			Assert.True(Host.RunUntil(() => Near(plate.transform.position, WashingScene.Washer) && S.Faucet.enabled, 10));
			Rinse(plate, 0.3f, -0.45f);
			Assert.False(S.Water.isPlaying);
			Assert.False(S.Stream.GetComponent<Collider2D>().enabled);
			Host.RunFor(1f);
			Assert.True(Near(plate.transform.position, WashingScene.Washer));
			Assert.True(S.Faucet.enabled);
			Assert.False(S.Soap.gameObject.activeSelf);

			Rinse(plate, 0.3f, 0.45f);
			Assert.True(Host.RunUntil(() => Near(plate.transform.position, WashingScene.SoapPlace) && S.Soap.gameObject.activeSelf, 5));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void IdleFaucetShakesThenItsHintSwingsAndATouchEndsIt()
		{
			Services();
			Fed(pigToo: false);
			Load(WashingScene.Scene);
			S = WashingScene.Last;
			Assert.True(Host.RunUntil(() => S.Faucet.IsLocked, 10));
			Assert.InRange(Time.timeSinceLevelLoad, 3f, 3.2f);
			Assert.True(TutorialController.CurrentTutorial == null);
			Assert.True(Host.RunUntil(() => TutorialController.CurrentTutorial != null, 10));
			Assert.InRange(Time.timeSinceLevelLoad, 5f, 5.2f);
			var hint = Assert.IsType<FaucetTutorial>(TutorialController.CurrentTutorial);
			Assert.Same(S.Faucet.spriteRenderer.sprite, hint.GetComponent<SpriteRenderer>().sprite);
			Assert.True(Host.RunUntil(() => Near(hint.transform.position, WashingScene.FaucetPlace + new Vector3(-3f, 0.72f, 0)), 3));

			Touch(S.Faucet.transform.position, TouchPhase.Began);
			Assert.True(TutorialController.CurrentTutorial == null);
			Assert.False(hint);
			Assert.True(S.Water.isPlaying);
			Assert.Empty(Host.Exceptions);
		}
	}
}
