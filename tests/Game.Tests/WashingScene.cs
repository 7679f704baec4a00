// The host's part of the washing job: what Unity's loader would build from the editor's data. The
// objects kept from the menu scene (cross-promotion and survey managers with their preloader
// prefabs), and the "Washing" scene: camera, touch input, the scenario (faucet wets the plate and
// sends it to the soap place, soap, sponge, faucet rinses it and sends it away), the plate prefab
// with its dirt and bubble layers, the sponge, the soap, the faucet with its water stream
// (FaucetCollider) and splashes (WaterTrigger), the hint prefabs and the back control.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Game.Tests
{
	public static class WashingScene
	{
		public const string Scene = "Washing";
		/// <summary>A map that sends the ad and survey servers' addresses to a closed port: they answer FAILED at once.</summary>
		public const string ClosedServers = "https://adserver.example:443=http://127.0.0.1:1;https://survey.example:443=http://127.0.0.1:1";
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

		public static Objects Last;

		/// <summary>SDK statics a new launch starts without.</summary>
		public static void ResetSdk()
		{
			const BindingFlags S = BindingFlags.Static | BindingFlags.NonPublic;
			CrossPromoScene.ColdStart();
			typeof(ExperimentSDK.ExperimentManager).GetField("_isInitialized", S).SetValue(null, false);
			typeof(ExperimentSDK.ExperimentManager).GetField("_preloader", S).SetValue(null, null);
		}

		/// <summary>The objects kept across scenes (PorridgeScene's), the washing sounds, and the cross-promotion
		/// and survey managers the menu scene leaves (DontDestroyOnLoad), with their preloaders.</summary>
		public static void BuildServices()
		{
			PorridgeScene.BuildServices();
			var sounds = ScriptableObject.CreateInstance<SceneSoundInfo>();
			sounds.name = Scene;
			sounds.MusicInScene = sounds.voiceIdle = sounds.sfxIdle = new int[0];
			sounds.Timer = 10f;
			sounds.Actions = new[] { new SceneActionSounds { ActionName = "wash", VoiceIds = new int[0], SfxVoice = new int[0], Sfx = new int[0] } };
			var soundManager = Object.FindObjectOfType<SoundManager>();
			soundManager.ScenesSoundInfo = soundManager.ScenesSoundInfo.Append(sounds).ToArray();
			ResetSdk();
			Host.RegisterResource("[CPS Preloader]", Host.Prefab("[CPS Preloader]", go => go.AddComponent<RotatePreloader>()));
			Host.RegisterResource("[EXP Preloader]", Host.Prefab("[EXP Preloader]", go => go.AddComponent<ExperimentSDK.RotatePreloader>()));
			Host.Build(() =>
			{
				new GameObject("CrossPromoManager").AddComponent<CrossPromoManager>().KeyAndroid = "cp-key";
				new GameObject("ExperimentSDKManager").AddComponent<ExperimentSDKManager>().KeyAndroid = "exp-key";
			});
		}

		public static void Register()
		{
			Host.RegisterScene(Scene, () => Last = Build());
			Host.RegisterScene("MainMenu");
		}

		/// <summary>The "Feeding" scene as PorridgeScene builds it, with its back control.</summary>
		public static void RegisterFeeding() => Host.RegisterScene(PorridgeScene.Scene, () =>
		{
			PorridgeScene.Last = PorridgeScene.Build();
			Go("Navigation", Vector3.zero).AddComponent<GameplayNavigationController>();
		});

		private static GameObject Go(string name, Vector3 pos, Transform parent = null, string tag = null) => PorridgeScene.Go(name, pos, parent, tag);
		private static GameObject Sprited(string name, Vector3 pos, Vector2 box, Transform parent = null, string tag = null)
		{
			var go = Go(name, pos, parent, tag);
			go.AddComponent<SpriteRenderer>().sprite = PorridgeScene.NewSprite();
			var col = go.AddComponent<BoxCollider2D>();
			col.size = box;
			col.isTrigger = true;
			return go;
		}
		private static GameObject Tutorial<T>(string name) where T : TutorialController => PorridgeScene.Tutorial<T>(name);

		private static GameObject Layer(GameObject plate, string name, string tag, Vector3[] spots)
		{
			var layer = Go(name, Vector3.zero, plate.transform);
			foreach (var spot in spots) Sprited("Bubble", spot, new Vector2(0.3f, 0.3f), layer.transform, tag).AddComponent<SoapBubbleController>();
			return layer;
		}

		/// <summary>The dirty plate: the animal's picture, the dirt and its splashes, three bubble layers.</summary>
		private static GameObject PlatePrefab() => Host.Prefab("Plate", go =>
		{
			go.AddComponent<SpriteRenderer>().sprite = PorridgeScene.NewSprite();
			var plate = go.AddComponent<WashableController>();
			Host.SetField(plate, "_animalSpriteRenderer", Go("Animal", Vector3.zero, go.transform).AddComponent<SpriteRenderer>());
			Host.SetField(plate, "_dirtRenderer", Go("Dirt", Vector3.zero, go.transform).AddComponent<SpriteRenderer>());
			var pieces = Go("DirtPieces", Vector3.zero, go.transform);
			for (var i = 0; i < 2; i++) Go("Splash", new Vector3(i - 0.5f, 0, 0), pieces.transform).AddComponent<SpriteRenderer>();
			Host.SetField(plate, "_dirtPieces", pieces);
			Host.SetField(plate, "_soapSmallLayers", Layer(go, "SmallBubbles", "Bubble", SmallSpots));
			Host.SetField(plate, "_soapBigLayers", Layer(go, "BigBubbles", "BigBubble", BigSpots));
			Host.SetField(plate, "_waterLayers", Layer(go, "WaterDrops", "WaterBubble", WaterSpots));
			Host.SetField(plate, "_stackPosition", Stack);
			Host.SetField(plate, "_washerPosition", Washer);
			Host.SetField(plate, "_soapPosition", SoapPlace);
			Host.SetField(plate, "_finishPosition", Finish);
		});

		private static WashingScenarioPhase Phase(string id, InteractableObjectController target)
		{
			// Serialized data: Unity fills it without running the copy constructor.
			var phase = (WashingScenarioPhase)RuntimeHelpers.GetUninitializedObject(typeof(WashingScenarioPhase));
			phase.id = id;
			phase.targetObject = target;
			return phase;
		}

		/// <summary>The "Washing" scene. Faucet above the washer in the middle, sponge and soap
		/// on the left above the soap place; plates come from the stack on the left and leave right.</summary>
		public static Objects Build()
		{
			var o = new Objects();
			var cam = Go("Main Camera", new Vector3(0, 0, -10), null, "MainCamera").AddComponent<Camera>();
			cam.orthographicSize = 5;
			Host.SetField(Go("TouchInput", Vector3.zero).AddComponent<TouchInputProcess>(), "_dragTreshold", 0.2f);
			Go("Navigation", Vector3.zero).AddComponent<GameplayNavigationController>();

			var faucet = Sprited("Faucet", FaucetPlace, new Vector2(1.5f, 1f));
			var stream = Sprited("Stream", new Vector3(0, -0.2f, 0), new Vector2(0.4f, 4f), faucet.transform, "Faucet");
			o.Water = Go("Water", stream.transform.position, stream.transform).AddComponent<ParticleSystem>();
			o.Stream = stream.AddComponent<FaucetCollider>();
			o.Faucet = faucet.AddComponent<FaucetController>();
			Host.SetField(o.Stream, "_faucet", o.Faucet);
			Host.SetField(o.Faucet, "_id", "Faucet");
			Host.SetField(o.Faucet, "_rootObject", faucet);
			Host.SetField(o.Faucet, "_faucetCollider", o.Stream);
			Host.SetField(o.Faucet, "_particleSystems", new List<ParticleSystemContainer> { new ParticleSystemContainer { id = "water", system = o.Water } });
			Host.SetField(o.Faucet, "_tutorial", Tutorial<FaucetTutorial>("FaucetTutorial"));
			var splashTrigger = Go("WaterTrigger", Washer).AddComponent<WaterTrigger>();
			Host.SetField(splashTrigger, "_waterSplashes", Go("Splashes", Washer).AddComponent<ParticleSystem>());
			Host.SetField(splashTrigger, "_waterFlow", o.Water);

			var spongeHint = Tutorial<SpongeTutorial>("SpongeTutorial");
			o.Sponge = Sprited("Sponge", new Vector3(-7, 2, 0), new Vector2(1, 1), null, "Sponge").AddComponent<SpongeController>();
			Host.SetField(o.Sponge, "_id", "Sponge");
			Host.SetField(o.Sponge, "_bubblesTags", new[] { "BigBubble" });
			Host.SetField(o.Sponge, "_tutorial", spongeHint);
			o.Soap = Sprited("Soap", new Vector3(-4, 3, 0), new Vector2(1.6f, 1.6f), null, "Soap").AddComponent<SoapController>();
			Host.SetField(o.Soap, "_id", "Soap");
			Host.SetField(o.Soap, "_bubblesTags", new[] { "Bubble", "BigBubble" });
			Host.SetField(o.Soap, "_tutorial", spongeHint);

			var gameplay = Go("WashGameplay", Vector3.zero).AddComponent<WashGameplay>();
			Host.SetField(gameplay, "_platePrefab", PlatePrefab());
			Host.SetField(gameplay, "_scenario", new List<WashingScenarioPhase> { Phase("water_1", o.Faucet), Phase("soap", o.Soap), Phase("sponge", o.Sponge), Phase("water_2", o.Faucet) });
			return o;
		}
	}
}
