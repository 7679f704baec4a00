/*
 * Plays the Washing scene with simulated touches and checks the plates, tools, hints and the way
 * back to the menu. The constructor maps the ad and survey servers to a closed port, so leaving a
 * scene passes through the failing cross-promotion and survey before the interstitial, and it also
 * records the log so that order can be checked. Open rebuilds the progress a finished feeding
 * leaves, loads the scene and keeps its objects in S. Wash then takes one plate through water,
 * soap, sponge and water again, using Rinse for faucet drags and MoveTo for finger moves. Most
 * waits use Host.RunUntil on plate positions such as Washer, SoapPlace and Finish.
 */
using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Api;
using Core.Gameplay;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class WashingTests : HostTest
	{
		/// <summary>A map that sends the ad and survey servers' addresses to a closed port: they answer FAILED at once.</summary>
		private const string ClosedServers = "https://adserver.example:443=http://127.0.0.1:1;https://survey.example:443=http://127.0.0.1:1";
		/// <summary>
		/// Set by Open or after a Washing load. Rinse and Wash read the faucet, water, soap and
		/// sponge from it, so it must be assigned before they run.
		/// </summary>
		private WashingScene.Objects S;
		private readonly List<string> _log = new List<string>();

		public WashingTests()
		{
			// Set before any launch so the map is in place when the services first connect.
			System.Environment.SetEnvironmentVariable("STUB_URL_MAP", ClosedServers);
			Application.logMessageReceived += OnLog;
		}
		public override void Dispose()
		{
			Application.logMessageReceived -= OnLog;
			base.Dispose();
		}
		private void OnLog(string text, string stack, LogType type) => _log.Add(text);

		/// <summary>The kept objects, then what earlier feedings leave: the Cow fed while the Cat rests (which opens the Pig),
		/// the Pig seen in the menu, then fed if asked; then the Washing scene as the game loads it.</summary>
		private void Open(bool pigToo)
		{
			Launch(Scenes.LevelLoader);
			// Gives the Cat a 320 s timer before the Cow's feeding completes.
			Timer.AddTimerFromNow(GameAsset.Cat, 320);
			FeedGameplayContext.Initialize(GameAsset.Cow);
			FeedGameplayContext.Instance.CompleteFeeding(160);
			FeedPlayerProgress.Instance.RemoveJustOpenedAnimal(GameAsset.Pig);
			if (pigToo)
			{
				FeedGameplayContext.Initialize(GameAsset.Pig);
				FeedGameplayContext.Instance.CompleteFeeding(160);
			}
			// Each completed feeding adds its animal to animalsToFeed, which decides how many
			// plates the scene brings.
			Assert.True(Load(Scenes.Washing));
			S = WashingScene.Last;
		}

		private static WashableController[] Plates => Object.FindObjectsOfType<WashableController>();
		/// <summary>
		/// Moving objects count as arrived once they are within 0.05 units of a target.
		/// </summary>
		private static bool Near(Vector3 a, Vector3 b) => (a - b).magnitude < 0.05f;
		private static Sprite PlateSprite(string animal) => GameplaySettings.Instance.feedGameplaySettings.GetAnimal(animal).PlateSprite;
		private static Sprite AnimalOn(WashableController plate) => plate.transform.Find("Animal").GetComponent<SpriteRenderer>().sprite;

		/// <summary>The finger moves from where it is to the point and rests there for the given time.</summary>
		private static void MoveTo(Vector3 from, Vector3 to, float rest = 0.5f)
		{
			// Sends ten Moved touches at evenly spaced points; for i = 1 to 10 that is 10%, 20%
			// and so on up to the end point itself. The start point is not sent again, because the
			// caller already touched there.
			for (var i = 1; i <= 10; i++) Touch(Vector3.Lerp(from, to, i / 10f), TouchPhase.Moved);
			Host.RunFor(rest);
		}

		/// <summary>The faucet pulled over the plate, resting over each spot till the plate is done, then let go.</summary>
		private void Rinse(WashableController plate, float rest, params float[] xs)
		{
			// The touch begins on the faucet handle, then slides along the handle's height to each
			// x in turn.
			var handle = S.Faucet.transform.position;
			Touch(handle, TouchPhase.Began);
			var at = handle;
			foreach (var x in xs)
			{
				// Stops once the faucet is disabled or another plate becomes current, meaning the
				// rinse step has ended. The touch is still released where it stopped.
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
			// Waits up to 10 s for the plate to reach the washer with the faucet enabled.
			Assert.True(Host.RunUntil(() => Near(plate.transform.position, WashingScene.Washer) && S.Faucet.enabled, 10));
			Assert.Same(plate, WashableController.Current);
			// Held still over the middle first, where only an unshown soap bubble lies: it must stay for the soap.
			Rinse(plate, 1.5f, 0, -0.45f, 0.45f);
			Assert.True(S.Water.isStopped);
			Assert.True(Host.RunUntil(() => Near(plate.transform.position, WashingScene.SoapPlace), 5));
			Assert.True(Near(S.Faucet.transform.position, WashingScene.FaucetPlace));

			Assert.True(S.Soap.gameObject.activeSelf);
			// Drags the soap onto the plate. Once released, the soap hides, the sponge appears and
			// every bubble not tagged WaterBubble is showing.
			Touch(S.Soap.transform.position, TouchPhase.Began);
			MoveTo(S.Soap.transform.position, plate.transform.position);
			Touch(plate.transform.position, TouchPhase.Ended);
			Assert.True(Host.RunUntil(() => !S.Soap.gameObject.activeSelf && S.Sponge.gameObject.activeSelf, 5));
			Assert.All(plate.GetComponentsInChildren<SoapBubbleController>().Where(b => !b.CompareTag("WaterBubble")), b => Assert.True(b.IsShowed));

			// The sponge rests 1.2 s over the plate, is lifted 2 units up and comes back down.
			// Afterwards every BigBubble must be hidden.
			var start = S.Sponge.transform.position;
			var over = plate.transform.position;
			Touch(start, TouchPhase.Began);
			MoveTo(start, over, 1.2f);
			MoveTo(over, over + new Vector3(0, 2, 0));
			MoveTo(over + new Vector3(0, 2, 0), over);
			Touch(over, TouchPhase.Ended);
			Assert.True(Host.RunUntil(() => !S.Sponge.gameObject.activeSelf, 5));
			Assert.All(plate.GetComponentsInChildren<SoapBubbleController>().Where(b => b.CompareTag("BigBubble")), b => Assert.False(b.IsShowed));

			// The faucet must also be unlocked before the second rinse, which runs left, middle,
			// then right.
			Assert.True(Host.RunUntil(() => Near(plate.transform.position, WashingScene.Washer) && S.Faucet.enabled && !S.Faucet.IsLocked, 5));
			Rinse(plate, 1.2f, -0.45f, 0, 0.45f);
			Assert.True(Host.RunUntil(() => Near(plate.transform.position, WashingScene.Finish), 5));
			Assert.All(plate.GetComponentsInChildren<SoapBubbleController>(), b => Assert.False(b.IsShowed));
		}

		[Fact]
		public void TwoFedAnimalsGiveTwoPlatesWashedInTurnThenTheMenu()
		{
			Open(pigToo: true);
			var plates = Plates;
			Assert.Equal(2, plates.Length);
			// Plates are matched by the sprite on their Animal child, not by their order in
			// FindObjectsOfType, which Unity does not guarantee.
			var first = plates.Single(p => AnimalOn(p) == PlateSprite(GameAsset.Cow));
			var second = plates.Single(p => p != first);
			Assert.Same(PlateSprite(GameAsset.Pig), AnimalOn(second));

			Wash(first);
			Assert.Same(second, WashableController.Current);
			// After the first plate both animals are still queued; the list empties only after the
			// last plate.
			Assert.Equal(new[] { GameAsset.Cow, GameAsset.Pig }, FeedPlayerProgress.Instance.animalsToFeed);
			Wash(second);

			Assert.Empty(FeedPlayerProgress.Instance.animalsToFeed);
			// Right after the last plate the scene is still Washing; the menu loads only after
			// promo, survey and interstitial.
			Assert.Equal(Scenes.Washing, SceneManager.GetActiveScene().name);
			AssertLeftThroughPromoAndSurvey();
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void PlayOnAHungryPorridgeAnimalFeedsItAndAfterWashingTheMenuShowsItRestingAndTheNewLevel()
		{
			PlayerPrefs.SetInt("FeedingPie", 2); // two pies in a row: the next dish is porridge
			Timer.AddTimerFromNow(GameAsset.Cat, 320);
			Launch();
			Object.FindObjectOfType<PlayButton>().OnPointerClick(null);
			Assert.True(Loaded(Scenes.Feeding));
			// Cooks and scoops the porridge, then drags the plate onto the animal, which feeds it
			// and loads Washing.
			PorridgeTests.Cook();
			PorridgeTests.Scoop();
			PorridgeTests.Drag(FeedingScene.Last.Plate.transform.position, FeedingScene.Last.Animal.transform.position);
			Assert.True(Loaded(Scenes.Washing));
			S = WashingScene.Last;
			Wash(Assert.Single(Plates));

			Assert.True(Loaded(Scenes.MainMenu));
			var cow = Object.FindObjectsOfType<AnimalButton>().Single(t => t.AnimalId == GameAsset.Cow);
			// The fed Cow is neither ready nor locked, which the menu shows as resting.
			Assert.False(cow.IsReady || cow.IsLocked);
			LevelPopupController level = null;
			Assert.True(Host.RunUntil(() => (level = PopupContainer.Instance.GetComponentInChildren<LevelPopupController>()) != null, 5));
			// The level popup shows the Pig's image.
			Assert.Same(GameplaySettings.Instance.feedGameplaySettings.GetAnimal(GameAsset.Pig).Image, level.transform.Find("Animal").GetComponent<UnityEngine.UI.Image>().sprite);
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>The way to the menu ran through the cross-promotion and then the survey step
		/// (both failed at once: no server), then the interstitial, then the menu.</summary>
		private void AssertLeftThroughPromoAndSurvey()
		{
			Assert.True(Loaded(Scenes.MainMenu));
			var promo = _log.FindIndex(l => l.StartsWith("CrossPromo were FAILED"));
			var survey = _log.FindIndex(l => l.StartsWith("Experiment SDK: error"));
			var ad = _log.FindIndex(l => l.StartsWith("Appodeal: show " + Appodeal.INTERSTITIAL));
			// The log indices must rise strictly in this order. A found promo (index 0 or more)
			// then forces the other two to be found as well. On failure the whole log is printed.
			Assert.True(0 <= promo && promo < survey && survey < ad, string.Join("\n", _log));
			Assert.Single(Appodeal.Shown, ad => ad.Type == Appodeal.INTERSTITIAL);
			// Time is back at 1 after the survey step's pause.
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void EscapeInFeedingResetsTheContextAndGoesToTheMenuThroughPromoAndSurvey()
		{
			Launch();
			FeedGameplayContext.Initialize(GameAsset.Cow);
			Assert.True(Load(Scenes.Feeding));
			Host.RunFor(1f);
			// Escape is pressed 1 s into Feeding; one step later the context's animal is cleared
			// and nothing is queued for washing.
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
			Open(pigToo: false);
			// The Pig is opened but was not fed: only the Cow's plate comes.
			var plate = Assert.Single(Plates);
			Assert.Same(PlateSprite(GameAsset.Cow), AnimalOn(plate));
			Host.RunFor(1f);
			Input.PressKey(KeyCode.Escape);
			AssertLeftThroughPromoAndSurvey();
			// The Cow stays in the context and in animalsToFeed, so loading Washing again brings
			// its plate back.
			Assert.Equal(GameAsset.Cow, FeedGameplayContext.Instance.AnimalId);
			Assert.Equal(new[] { GameAsset.Cow }, FeedPlayerProgress.Instance.animalsToFeed);

			Assert.True(Load(Scenes.Washing));
			Assert.Single(Plates);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void FullVersionGoesToTheMenuWithoutPromoSurveyOrAd()
		{
			// Paid before Open, so the services see the full version from launch.
			UnityEngine.Purchasing.StoreBilling.PaidProductIds.Add("FullVersion");
			Open(pigToo: false);
			Host.RunFor(1f);
			Input.PressKey(KeyCode.Escape);
			Host.Step(2);
			Assert.True(Loaded(Scenes.MainMenu));
			// Both services log that the full version is bought, neither logs a show, and no ad is
			// recorded.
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
			Open(pigToo: false);
			var plate = Assert.Single(Plates);
			Assert.True(Host.RunUntil(() => Near(plate.transform.position, WashingScene.Washer) && S.Faucet.enabled, 10));
			// One spot with a 0.3 s rest lets go before the plate is done. The water stops, the
			// stream's collider turns off, and a second later the plate is still at the washer
			// with the soap hidden.
			Rinse(plate, 0.3f, -0.45f);
			Assert.False(S.Water.isPlaying);
			Assert.False(S.Stream.GetComponent<Collider2D>().enabled);
			Host.RunFor(1f);
			Assert.True(Near(plate.transform.position, WashingScene.Washer));
			Assert.True(S.Faucet.enabled);
			Assert.False(S.Soap.gameObject.activeSelf);

			// Rinsing the other side completes the step and brings the soap.
			Rinse(plate, 0.3f, 0.45f);
			Assert.True(Host.RunUntil(() => Near(plate.transform.position, WashingScene.SoapPlace) && S.Soap.gameObject.activeSelf, 5));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void SoapLetGoWhileItShakesLetsTheHintsComeAgain()
		{
			Open(pigToo: false);
			var plate = Assert.Single(Plates);
			Assert.True(Host.RunUntil(() => Near(plate.transform.position, WashingScene.Washer) && S.Faucet.enabled, 10));
			Rinse(plate, 1.5f, 0, -0.45f, 0.45f);
			Assert.True(Host.RunUntil(() => Near(plate.transform.position, WashingScene.SoapPlace) && S.Soap.gameObject.activeSelf, 5));
			var gameplay = Object.FindObjectOfType<WashGameplay>();
			Assert.True(Host.RunUntil(() => Host.GetField<bool>(gameplay, "shaked"), 10)); // left idle, the soap starts to shake
			Touch(S.Soap.transform.position, TouchPhase.Began);
			// Touching the soap locks it; it is released while still shaking.
			Assert.True(S.Soap.IsLocked);
			Touch(S.Soap.transform.position, TouchPhase.Ended); // let go while it still shakes

			Assert.True(Host.RunUntil(() => TutorialController.CurrentTutorial != null, 10));
			Assert.IsType<SpongeTutorial>(TutorialController.CurrentTutorial);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void IdleFaucetShakesThenItsHintSwingsAndATouchEndsIt()
		{
			Open(pigToo: false);
			// Left untouched, the faucet locks between 3 and 3.2 s after the level loads, and its
			// hint appears between 5 and 5.2 s.
			Assert.True(Host.RunUntil(() => S.Faucet.IsLocked, 10));
			Assert.InRange(Time.timeSinceLevelLoad, 3f, 3.2f);
			Assert.True(TutorialController.CurrentTutorial == null);
			Assert.True(Host.RunUntil(() => TutorialController.CurrentTutorial != null, 10));
			Assert.InRange(Time.timeSinceLevelLoad, 5f, 5.2f);
			var hint = Assert.IsType<FaucetTutorial>(TutorialController.CurrentTutorial);
			// The hint reuses the faucet's sprite and moves to FaucetPlace offset by (-3, 0.72).
			Assert.Same(S.Faucet.spriteRenderer.sprite, hint.GetComponent<SpriteRenderer>().sprite);
			Assert.True(Host.RunUntil(() => Near(hint.transform.position, WashingScene.FaucetPlace + new Vector3(-3f, 0.72f, 0)), 3));

			// Touching the faucet removes the hint at once and starts the water.
			Touch(S.Faucet.transform.position, TouchPhase.Began);
			Assert.True(TutorialController.CurrentTutorial == null);
			Assert.False(hint);
			Assert.True(S.Water.isPlaying);
			Assert.Empty(Host.Exceptions);
		}
	}
}
