// The host's part of the "Washing" scene, as Unity's loader would build it from the editor's data:
// camera, touch input, navigation, the scenario (faucet wets the plate and sends it to the soap
// place, soap, sponge, faucet rinses it and sends it away), the plate prefab with its dirt and
// bubble layers, the sponge, the soap, the faucet with its water stream (FaucetCollider) and
// splashes (WaterTrigger) and the hint prefabs. Faucet above the washer in the middle, sponge and
// soap on the left above the soap place; plates come from the stack on the left and leave right.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using static Player.FeedingScene;

namespace Player
{
	public static class WashingScene
	{
		public static readonly Vector3 Stack = new Vector3(-7, -3, 0), Washer = new Vector3(0, -2, 0), SoapPlace = new Vector3(-4, -2, 0), Finish = new Vector3(7, -3, 0), FaucetPlace = new Vector3(0, 3, 0);
		// Bubbles on the plate (local): small soap bubbles, big ones the sponge takes, water drops.
		private static readonly Vector3[] SmallSpots = { new Vector3(-0.45f, 0.3f, 0), new Vector3(0, 0.3f, 0), new Vector3(0.45f, 0.3f, 0) },
			BigSpots = { new Vector3(-0.3f, -0.3f, 0), new Vector3(0.3f, -0.3f, 0) },
			WaterSpots = { new Vector3(-0.45f, 0, 0), new Vector3(0.45f, 0, 0) };

		public sealed class Objects
		{
			public FaucetController Faucet;
			public FaucetCollider Stream;
			public ParticleSystem Water;
			public SpongeController Sponge;
			public SoapController Soap;
		}

		/// <summary>The objects of the scene last built.</summary>
		public static Objects Last;

		private static GameObject Layer(GameObject plate, string name, string tag, Vector3[] spots)
		{
			var layer = Make.Go(name, plate.transform);
			foreach (var spot in spots) Make.Sprited("Bubble", spot, 0.3f, 0.3f, layer.transform, tag).AddComponent<SoapBubbleController>();
			return layer;
		}

		/// <summary>The dirty plate: the animal's picture, the dirt and its splashes, three bubble layers.</summary>
		private static GameObject PlatePrefab() => Host.Prefab("Plate", go =>
		{
			Make.Sprite(go);
			var pieces = Make.Go("DirtPieces", go.transform);
			for (var i = 0; i < 2; i++) Make.Go("Splash", pieces.transform, new Vector3(i - 0.5f, 0, 0)).AddComponent<SpriteRenderer>();
			Make.Set(go.AddComponent<WashableController>(), ("_animalSpriteRenderer", Make.Go("Animal", go.transform).AddComponent<SpriteRenderer>()),
				("_dirtRenderer", Make.Go("Dirt", go.transform).AddComponent<SpriteRenderer>()), ("_dirtPieces", pieces),
				("_soapSmallLayers", Layer(go, "SmallBubbles", "Bubble", SmallSpots)), ("_soapBigLayers", Layer(go, "BigBubbles", "BigBubble", BigSpots)),
				("_waterLayers", Layer(go, "WaterDrops", "WaterBubble", WaterSpots)),
				("_stackPosition", Stack), ("_washerPosition", Washer), ("_soapPosition", SoapPlace), ("_finishPosition", Finish));
		});

		private static WashingScenarioPhase Phase(string id, InteractableObjectController target)
		{
			// Serialized data: Unity fills it without running the copy constructor.
			var phase = (WashingScenarioPhase)RuntimeHelpers.GetUninitializedObject(typeof(WashingScenarioPhase));
			phase.id = id;
			phase.targetObject = target;
			return phase;
		}

		public static Objects Build()
		{
			var o = Last = new Objects();
			Basics();
			var faucet = Make.Sprited("Faucet", FaucetPlace, 1.5f, 1f);
			var stream = Make.Sprited("Stream", new Vector3(0, -0.2f, 0), 0.4f, 4f, faucet.transform, "Faucet");
			o.Water = At("Water", stream.transform.position, stream.transform).AddComponent<ParticleSystem>();
			o.Stream = stream.AddComponent<FaucetCollider>();
			o.Faucet = faucet.AddComponent<FaucetController>();
			Host.SetField(o.Stream, "_faucet", o.Faucet);
			Make.Set(o.Faucet, ("_id", "Faucet"), ("_rootObject", faucet), ("_faucetCollider", o.Stream), ("_tutorial", Tutorial<FaucetTutorial>("FaucetTutorial")),
				("_particleSystems", new List<ParticleSystemContainer> { new ParticleSystemContainer { id = "water", system = o.Water } }));
			Make.Set(At("WaterTrigger", Washer).AddComponent<WaterTrigger>(), ("_waterSplashes", At("Splashes", Washer).AddComponent<ParticleSystem>()), ("_waterFlow", o.Water));

			var spongeHint = Tutorial<SpongeTutorial>("SpongeTutorial");
			o.Sponge = Make.Set(Make.Sprited("Sponge", new Vector3(-7, 2, 0), 1, 1, null, "Sponge").AddComponent<SpongeController>(),
				("_id", "Sponge"), ("_bubblesTags", new[] { "BigBubble" }), ("_tutorial", spongeHint));
			o.Soap = Make.Set(Make.Sprited("Soap", new Vector3(-4, 3, 0), 1.6f, 1.6f, null, "Soap").AddComponent<SoapController>(),
				("_id", "Soap"), ("_bubblesTags", new[] { "Bubble", "BigBubble" }), ("_tutorial", spongeHint));

			Make.Set(Make.Go("WashGameplay").AddComponent<WashGameplay>(), ("_platePrefab", PlatePrefab()),
				("_scenario", new List<WashingScenarioPhase> { Phase("water_1", o.Faucet), Phase("soap", o.Soap), Phase("sponge", o.Sponge), Phase("water_2", o.Faucet) }));
			return o;
		}
	}
}
