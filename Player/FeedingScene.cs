// The host's part of the "Feeding" scene (porridge), as Unity's loader would build it from the
// editor's data: camera, touch input, navigation, FX, the scenario (the products into the pan =
// the "cooking" phase, then the spoon and the plate, both live in one phase as the spoon needs the
// plate's trigger), the products (Milk, Oats, and Honey, hidden until its level opens it), pan,
// steam, spoon, plate and animal with their colliders, the bubble and the tutorial prefabs. Pan in
// the middle, products on the left, spoon and plate on the right, the animal at the far right.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Player
{
	public static class FeedingScene
	{
		public sealed class Objects
		{
			public PanController Pan;
			public SteamController Steam;
			public ProductController Milk, Oats, Honey;
			public SpoonController Spoon;
			public PlateController Plate;
			public AnimalController Animal;
			public SpriteRenderer Bubble;
			public ParticleSystem Fireworks, SteamParticles;
		}

		/// <summary>The objects of the scene last built.</summary>
		public static Objects Last;

		internal static GameObject At(string name, Vector3 position, Transform parent = null, string tag = null)
		{
			var go = Make.Go(name, parent, default, true, tag);
			go.transform.position = position;
			return go;
		}
		private static GameObject Child(GameObject parent, string name)
		{
			var go = At(name, parent.transform.position, parent.transform);
			Make.Sprite(go);
			return go;
		}
		internal static GameObject Tutorial<T>(string name) where T : TutorialController => Host.Prefab(name, go =>
		{
			go.AddComponent<SpriteRenderer>();
			Host.SetField(go.AddComponent<T>(), "_hand", Make.Go("Hand", go.transform));
		});
		/// <summary>The scene's camera and touch input, and the way back to the menu.</summary>
		internal static TouchInputProcess Basics()
		{
			At("Main Camera", new Vector3(0, 0, -10), null, "MainCamera").AddComponent<Camera>().orthographicSize = 5;
			Make.Go("Navigation").AddComponent<GameplayNavigationController>();
			return Make.Set(Make.Go("TouchInput").AddComponent<TouchInputProcess>(), ("_dragTreshold", 0.2f));
		}

		private static ScenarioPhase Phase(string id, params InteractableObjectController[] objects)
		{
			// Serialized data: Unity fills these without running the copy constructors.
			var step = (PhaseStep)RuntimeHelpers.GetUninitializedObject(typeof(PhaseStep));
			step.stepType = StepType.Linear;
			step.partMultiplier = 1;
			step.activateAllObjects = true;
			step.products = objects.ToList();
			var phase = (ScenarioPhase)RuntimeHelpers.GetUninitializedObject(typeof(ScenarioPhase));
			phase.id = id;
			phase.activateAllSteps = true;
			phase.steps = new List<PhaseStep> { step };
			return phase;
		}

		private static ProductController Product(string id, Vector3 position, GameObject tutorial) =>
			Make.Set(Make.Sprited(id, position, 1.2f, 1.2f).AddComponent<ProductController>(), ("_productInfo", GameAsset.Item<ItemSettings>(id)), ("_bubbleSprite", Make.Blank()),
				("_productSoundId", id.ToLower()), ("_animationAnchor", new Vector3(0, 1.5f, 0)), ("_endPointDelta", -2f), ("_tutorial", tutorial));

		public static Objects Build()
		{
			var o = Last = new Objects();
			Basics();
			var fx = Make.Go("FXManager");
			o.Fireworks = Make.Go("Fireworks", fx.transform).AddComponent<ParticleSystem>();
			Host.SetField(fx.AddComponent<FXManager>(), "_fxItems", new[] { new FXContainer { id = "fireworks", particleSystem = o.Fireworks } });

			var selector = Make.Go("Scenarios").AddComponent<ScenarioSelector>();
			var gameplay = Make.Go("FeedGameplay", selector.transform).AddComponent<FeedGameplay>();
			Make.Set(selector, ("_defaultScenario", gameplay), ("_customScenarios", new GameplayContainer[0]));

			var pan = Make.Box(At("Pan", new Vector3(0, -1, 0)), 3, 2);
			pan.AddComponent<Animator>();
			var steam = At("Steam", pan.transform.position + Vector3.up, pan.transform);
			o.SteamParticles = steam.AddComponent<ParticleSystem>();
			steam.SetActive(false);
			o.Steam = At("SteamEvents", pan.transform.position, pan.transform).AddComponent<SteamController>();
			o.Pan = Make.Set(pan.AddComponent<PanController>(), ("_id", "Pan"), ("_porridge", Child(pan, "Porridge")), ("_steamParticles", o.SteamParticles),
				("_waterParticles", At("Water", pan.transform.position, pan.transform).AddComponent<ParticleSystem>()),
				("_spoonColliderSize", new Vector2(2.5f, 1.5f)), ("_spoonColliderOffset", new Vector2(0, 0.5f)));

			var productTutorial = Tutorial<ProductTutorial>("ProductTutorial");
			o.Milk = Product(GameAsset.Milk, new Vector3(-6, 2, 0), productTutorial);
			o.Oats = Product(GameAsset.Oats, new Vector3(-6, -2, 0), productTutorial);
			o.Honey = Product(GameAsset.Honey, new Vector3(-6, 0, 0), productTutorial);

			o.Plate = Make.Set(Make.Sprited("Plate", new Vector3(5, -3, 0), 1.5f, 1f, null, "Plate").AddComponent<PlateController>(),
				("_id", "Plate"), ("_tutorial", Tutorial<PlateTutorial>("PlateTutorial")));
			Host.SetField(o.Plate, "_porridge", Child(o.Plate.gameObject, "Porridge"));
			o.Spoon = Make.Set(Make.Sprited("Spoon", new Vector3(5, 3, 0), 1, 1, null, "Spoon").AddComponent<SpoonController>(),
				("_id", "Spoon"), ("_plate", o.Plate), ("_pan", o.Pan), ("_tutorial", Tutorial<SpoonTutorial>("SpoonTutorial")));
			Host.SetField(o.Spoon, "_porridge", Child(o.Spoon.gameObject, "Porridge"));

			var animal = Make.Box(At("Animal", new Vector3(7.5f, 1, 0)), 2, 3);
			animal.AddComponent<Animator>();
			o.Animal = Make.Set(animal.AddComponent<AnimalController>(), ("_emissionPosition", new Vector2(7.5f, 2)), ("_emissionLen", 1f));
			Host.SetField(At("Fireworks", new Vector3(0, 3, 0)).AddComponent<FireworksController>(), "_emissionLen", 2f);

			var bubble = At("Bubble", new Vector3(-3, 3, 0));
			o.Bubble = At("Product", bubble.transform.position, bubble.transform).AddComponent<SpriteRenderer>();
			var bubbleController = Make.Set(bubble.AddComponent<BubbleController>(), ("productSpriteRenderer", o.Bubble));

			Make.Set(gameplay, ("_panController", o.Pan), ("_bubbleController", bubbleController),
				("_scenario", new List<ScenarioPhase> { Phase("cooking", o.Milk, o.Oats, o.Honey), Phase("serving", o.Spoon, o.Plate) }));
			return o;
		}
	}
}
