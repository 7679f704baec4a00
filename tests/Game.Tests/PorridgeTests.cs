/*
 * Plays the porridge feeding scene through simulated touches: Open sets the feeding context and
 * loads the scene, Cook drags each shown product into the pan and fires the animation events the
 * clips would raise, Scoop carries the spoon from the pan to the plate, and the tests finish by
 * dragging the plate to the animal. The checks cover what a finished feeding saves for the next
 * launch, Honey appearing only once the Pig's level opens, a wrong product flying back, idle
 * shakes and hints, and a plate dropped away from the animal. Drag, Cook and Scoop are internal so
 * other tests in the assembly can reuse them.
 */
using System.Linq;
using AppodealAds.Unity.Api;
using Core.Gameplay;
using Player;
using Project;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class PorridgeTests : HostTest
	{
		/// <summary>
		/// The objects of the most recently built feeding scene, read again after each load so a
		/// reload's new objects are used.
		/// </summary>
		private static FeedingScene.Objects S => FeedingScene.Last;
		private static Vector3 PanPos => S.Pan.transform.position;

		/// <summary>The menu's play button for the Cow: the feeding context, then the scene through the loader.</summary>
		private void Open()
		{
			Launch();
			// The context is set before the load, since the scene reads from it which animal is
			// fed.
			FeedGameplayContext.Initialize(GameAsset.Cow);
			Assert.True(Load(Scenes.Feeding));
		}

		/// <summary>A finger put down at the first point, moved through the others (resting at each), then lifted.</summary>
		internal static void Drag(params Vector3[] points)
		{
			Touch(points[0], TouchPhase.Began);
			for (var p = 1; p < points.Length; p++)
			{
				// Each leg gets ten interpolated moves and then a 30-frame rest, so a drag through
				// the pan lingers there before going on to the plate.
				for (var i = 1; i <= 10; i++) Touch(Vector3.Lerp(points[p - 1], points[p], i / 10f), TouchPhase.Moved);
				Host.Step(30);
			}
			Touch(points[points.Length - 1], TouchPhase.Ended);
		}

		/// <summary>
		/// Objects that fly back end near, not exactly on, their start, hence a 0.2 tolerance.
		/// </summary>
		private static bool Near(Vector3 a, Vector3 b) => (a - b).magnitude < 0.2f;

		/// <summary>The shown products into the pan in turn; the pan's clips call their events (steam, porridge ready).</summary>
		internal static void Cook()
		{
			// The active products are copied first because each one turns inactive once it enters
			// the pan; Honey is skipped while it is hidden.
			foreach (var product in new[] { S.Milk, S.Oats, S.Honey }.Where(p => p.gameObject.activeSelf).ToArray())
			{
				Drag(product.transform.position, PanPos);
				Assert.True(Host.RunUntil(() => !product.gameObject.activeSelf, 5));
			}
			var pan = S.Pan.GetComponent<Animator>();
			// The Boil trigger is set once the last product is in.
			Assert.Contains("Boil", pan.TriggersSet);
			// These clip events are raised by hand: StartSteam, then PorridgeReady once the pan's
			// Show trigger is set.
			Host.Call(S.Steam, "StartSteam");
			Assert.True(Host.RunUntil(() => pan.TriggersSet.Contains("Show"), 5));
			Host.Call(S.Pan, "PorridgeReady");
		}

		/// <summary>The spoon into the pan, then over the plate; it fills the plate and goes away.</summary>
		internal static void Scoop()
		{
			// The spoon goes to a point just above the pan's centre, then to the plate.
			Drag(S.Spoon.transform.position, PanPos + new Vector3(0, 0.5f, 0), S.Plate.transform.position);
			Assert.True(Host.RunUntil(() => !S.Spoon.gameObject.activeSelf, 5));
		}

		[Fact]
		public void RightOrderFeedsTheAnimalSavesProgressAndAsksForWashing()
		{
			Open();
			// With the Cat resting too, the Cow is the last hungry animal, so its feeding opens
			// the Pig.
			Timer.AddTimerFromNow(GameAsset.Cat, 320); // the Cat rests too, so the Cow's feeding opens the next animal
			Cook();
			Assert.True(S.SteamParticles.gameObject.activeSelf);
			Scoop();
			Assert.True(S.Plate.transform.Find("Porridge").gameObject.activeSelf);
			// Nothing is finished until the plate reaches the animal.
			Assert.False(PlayerPrefs.HasKey("Timer_" + GameAsset.Cow));
			Assert.True(S.Plate.gameObject.activeSelf);

			Drag(S.Plate.transform.position, S.Animal.transform.position);
			Assert.False(S.Plate.gameObject.activeSelf);
			Assert.Equal(new[] { "Feed" }, S.Animal.GetComponent<Animator>().TriggersSet);
			Assert.True(PlayerPrefs.HasKey("Timer_" + GameAsset.Cow));
			Assert.Equal(GameAsset.Pig, FeedGameplayContext.Instance.NewLevel.animal.AnimalId);

			Assert.True(Loaded(Scenes.Washing));
			Assert.True(S.Fireworks.EmittedCount > 0);
			// Exactly one interstitial ad is shown for the finished feeding.
			Assert.Single(Appodeal.Shown, ad => ad.Type == Appodeal.INTERSTITIAL);
			Assert.Equal("ScreenLoader", SceneLoader.CurrentRequest.Title);

			// What the next launch reads back.
			Relaunch();
			var progress = FeedPlayerProgress.Instance;
			Assert.Equal(new[] { GameAsset.Cow }, progress.animalsToFeed);
			Assert.True(progress.IsAnimalOpened(GameAsset.Pig));
			Assert.True(progress.IsAnimalJustOpened(GameAsset.Pig));
			Assert.True(progress.IsProductJustOpened(GameAsset.Honey));
			var rest = Timer.TimeRemains(GameAsset.Cow).TotalSeconds;
			Assert.InRange(rest, 300, 320); // 160 s for each of the two animals open when fed, less the seconds played since
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void HoneyHiddenUntilThePigsLevelOpensItThenShownOnceWithFireworksAndWantedInTheCooking()
		{
			Open();
			Timer.AddTimerFromNow(GameAsset.Cat, 320);
			// Honey stays hidden until the Pig's level has been opened.
			Assert.False(S.Honey.gameObject.activeSelf);
			Cook(); // Milk then Oats end the cooking
			Scoop();
			Drag(S.Plate.transform.position, S.Animal.transform.position); // opens the Pig's level, with Honey
			Assert.True(Loaded(Scenes.Washing));

			FeedGameplayContext.Initialize(GameAsset.Pig);
			Assert.True(Load(Scenes.Feeding));
			// The first feeding after Honey opens shows it with 10 fireworks fired at its place.
			Assert.True(S.Honey.gameObject.activeSelf);
			Assert.Equal(10, S.Fireworks.EmittedCount);
			Assert.True(Near(S.Fireworks.transform.position, S.Honey.transform.position));
			Cook(); // Honey too before the pan boils
			Scoop();
			Drag(S.Plate.transform.position, S.Animal.transform.position);
			Assert.True(PlayerPrefs.HasKey("Timer_" + GameAsset.Pig));
			Assert.True(Loaded(Scenes.Washing));

			// A third load shows Honey with no fireworks, so the fireworks play only once.
			Assert.True(Load(Scenes.Feeding));
			Assert.True(S.Honey.gameObject.activeSelf);
			Assert.Equal(0, S.Fireworks.EmittedCount);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void WrongProductFliesBackAndTheStepStays()
		{
			Open();
			// The bubble first asks for milk.
			var milkBubble = S.Bubble.sprite;
			var start = S.Oats.transform.position;
			Drag(start, PanPos);
			// Oats out of turn fly back to their start and stay active, and the wanted product
			// does not change.
			Assert.True(Host.RunUntil(() => !S.Oats.IsLocked && Near(S.Oats.transform.position, start), 5));
			Assert.True(S.Oats.gameObject.activeSelf);
			Assert.Same(milkBubble, S.Bubble.sprite);

			Drag(S.Milk.transform.position, PanPos);
			Assert.True(Host.RunUntil(() => !S.Milk.gameObject.activeSelf, 5));
			// Once the milk is in, the bubble moves on to the next product.
			Assert.NotSame(milkBubble, S.Bubble.sprite);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void IdleTimeShakesTheWantedObjectThenShowsTheHint()
		{
			Open();
			// After about 3 s idle the wanted milk becomes locked while it shakes, and the oats
			// are left alone.
			Assert.True(Host.RunUntil(() => S.Milk.IsLocked, 10));
			Assert.InRange(Time.timeSinceLevelLoad, 3f, 3.2f);
			Assert.False(S.Oats.IsLocked);
			Assert.True(TutorialController.CurrentTutorial == null);

			// At about 5 s the hint appears, showing the milk's sprite and moving to the pan.
			Assert.True(Host.RunUntil(() => TutorialController.CurrentTutorial != null, 10));
			Assert.InRange(Time.timeSinceLevelLoad, 5f, 5.2f);
			var hint = Assert.IsType<ProductTutorial>(TutorialController.CurrentTutorial);
			Assert.Same(S.Milk.spriteRenderer.sprite, hint.GetComponent<SpriteRenderer>().sprite);
			Assert.True(Host.RunUntil(() => Near(hint.transform.position, PanPos), 5));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void FirstTimeHintShowsTheWantedProductASecondAfterItIsWantedOnTheFirstPlayOnly()
		{
			Open();
			// The first-time flag brings the hint about 1 s after the milk is wanted.
			Host.SetField(S.Milk, "_showTutorialFistTime", true); // the editor's tick for a first-time hint
			Assert.True(Host.RunUntil(() => TutorialController.CurrentTutorial != null, 3));
			Assert.InRange(Time.timeSinceLevelLoad, 1f, 1.2f);
			Assert.Same(S.Milk.spriteRenderer.sprite, Assert.IsType<ProductTutorial>(TutorialController.CurrentTutorial).GetComponent<SpriteRenderer>().sprite);

			// On the second play the same flag shows no hint within 2.5 s.
			Assert.True(Load(Scenes.Feeding));
			Host.SetField(S.Milk, "_showTutorialFistTime", true);
			Host.RunFor(2.5f);
			Assert.True(TutorialController.CurrentTutorial == null);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void PlateReleasedAwayFromTheAnimalGoesBackAndFeedsNothing()
		{
			Open();
			Cook();
			Scoop();
			var start = S.Plate.transform.position;
			// Released away from the animal, the plate flies back to where it started.
			Drag(start, new Vector3(2, -3, 0));
			Assert.True(Host.RunUntil(() => !S.Plate.IsLocked && Near(S.Plate.transform.position, start), 5));
			// Three more seconds pass with nothing fed, no rest timer saved and the feeding scene
			// still active.
			Host.RunFor(3f);
			Assert.True(S.Plate.gameObject.activeSelf);
			Assert.Empty(S.Animal.GetComponent<Animator>().TriggersSet);
			Assert.False(PlayerPrefs.HasKey("Timer_" + GameAsset.Cow));
			Assert.Equal(Scenes.Feeding, SceneManager.GetActiveScene().name);
			Assert.Empty(Host.Exceptions);
		}
	}
}
