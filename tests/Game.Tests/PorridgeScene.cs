// The host's part of the porridge job: what Unity's loader would build from the editor's data. The
// objects that live across scenes (settings, sound, purchases, ads; made by the splash and menu
// scenes and kept with DontDestroyOnLoad) and the "Feeding" scene: camera, touch input, the scenario
// (two products into the pan = the "cooking" phase, then the spoon and the plate, both live in one phase
// as the spoon needs the plate's trigger), the products,
// pan, steam, spoon, plate, animal with their colliders, the bubble, tutorial prefabs and FX.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Core.Gameplay;
using UnityEngine;

namespace Game.Tests
{
	public static class PorridgeScene
	{
		public const string Animal = "Cow", NextAnimal = "Pig", NextProduct = "Honey", Scene = "Feeding";

		public sealed class Objects
		{
			public PanController Pan;
			public SteamController Steam;
			public ProductController Milk, Oats;
			public SpoonController Spoon;
			public PlateController Plate;
			public AnimalController Animal;
			public SpriteRenderer Bubble;
			public ParticleSystem Fireworks, SteamParticles;
		}

		public static Objects Last;

		/// <summary>Game statics that a new launch starts without (the saved data stays).</summary>
		public static void ResetStatics()
		{
			typeof(FeedPlayerProgress).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			((Dictionary<string, System.DateTime>)typeof(Timer).GetField("_cachedTimers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
			AppodealAds.Unity.Api.Appodeal.Shown.Clear();
			foreach (var (t, f) in new[] { (typeof(IAPController), "m_StoreController"), (typeof(IAPController), "m_StoreExtensionProvider"), (typeof(IAPSettings), "_instance") })
				t.GetField(f, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}

		private static T Asset<T>(string name, params (string field, object value)[] fields) where T : ScriptableObject
		{
			var a = ScriptableObject.CreateInstance<T>();
			a.name = name;
			foreach (var (f, v) in fields) Host.SetField(a, f, v);
			return a;
		}
		private static ItemSettings Item(string id, bool open) => Asset<ProductSettings>(id, ("_itemId", id), ("_isOpenedOnStart", open));
		private static AnimalSettings AnimalAsset(string id, bool open) => Asset<AnimalSettings>(id, ("_animalId", id), ("_isOpenedOnStart", open));
		internal static Sprite NewSprite() => Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
		private static SceneSoundInfo Sounds(string name) => Asset<SceneSoundInfo>(name, ("MusicInScene", new int[0]), ("voiceIdle", new int[0]), ("sfxIdle", new int[0]),
			("Actions", new SceneActionSounds[0]), ("Timer", 10f));

		/// <summary>The objects kept across scenes, as the splash and menu leave them: the settings
		/// (Cow opened; feeding it opens Pig with Honey), sound, purchases (unpaid) and ads.</summary>
		public static void BuildServices()
		{
			ResetStatics();
			var cow = AnimalAsset(Animal, true);
			var pig = AnimalAsset(NextAnimal, false);
			var milk = Item("Milk", true);
			var oats = Item("Oats", true);
			var honey = Item(NextProduct, false);
			var feed = Asset<FeedGameplaySettings>("FeedGameplaySettings",
				("products", new List<ItemSettings> { milk, oats, honey, Item("Spoon", true), Item("Plate", true) }),
				("animals", new List<AnimalSettings> { cow, pig }),
				("levelsOpenLogic", new List<OpenStep> { new OpenStep { name = "1", animal = cow, products = new List<ItemSettings> { milk, oats } },
					new OpenStep { name = "2", animal = pig, products = new List<ItemSettings> { honey } } }),
				("fullVersionSteps", new List<OpenStep>()), ("itemsOpenLogicPie", new List<PieOpenStep>()), ("itemsPremium", new List<ItemSettings>()),
				("bonuses", new List<Bonus>()), ("porridgeColors", new List<Color> { new Color(1f, 0.9f, 0.6f, 1f) }));
			Host.Build(() =>
			{
				new GameObject("GameplaySettings").AddComponent<GameplaySettings>().feedGameplaySettings = feed;
				var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
				sound.GameSoundsKeys = new List<string>();
				sound.MusicSource = sound.gameObject.AddComponent<AudioSource>();
				sound.SfxSource = sound.gameObject.AddComponent<AudioSource>();
				sound.LoopSource = sound.gameObject.AddComponent<AudioSource>();
				sound.VoiceSource = sound.gameObject.AddComponent<AudioSource>();
				sound.IdleSource = sound.gameObject.AddComponent<AudioSource>();
				sound.ScenesSoundInfo = new[] { Sounds(Scene) };
				sound.DefaultSoundsInfo = Sounds("Default");
				var iap = new GameObject("IAPController").AddComponent<IAPController>();
				iap.PurchasePass = new IAPEvent();
				iap.Restore = new IAPEvent();
				iap.PurchaseFail = new IAPEvent();
				var ads = new GameObject("AdsManager");
				var appodeal = ads.AddComponent<AppodealAdsService>();
				Host.SetField(appodeal, "_androidKey", "app-key");
				Host.SetField(ads.AddComponent<AdsManager>(), "_adsServices", new Core.Services.AdsService[] { appodeal });
			});
			// What the consent scene does for a player outside the EU.
			RalroLix.Consent.Agree(true);
		}

		public static void Register()
		{
			Host.RegisterScene(Scene, () => Last = Build());
			Host.RegisterScene("LevelLoader");
			Host.RegisterScene("Washing");
		}

		internal static GameObject Go(string name, Vector3 pos, Transform parent = null, string tag = null)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.position = pos;
			if (tag != null) go.tag = tag;
			return go;
		}
		private static T Sprited<T>(string name, Vector3 pos, Vector2 box, string tag = null) where T : Component
		{
			var go = Go(name, pos, null, tag);
			go.AddComponent<SpriteRenderer>().sprite = NewSprite();
			var col = go.AddComponent<BoxCollider2D>();
			col.size = box;
			col.isTrigger = true;
			return go.AddComponent<T>();
		}
		private static GameObject Child(GameObject parent, string name)
		{
			var go = Go(name, parent.transform.position, parent.transform);
			go.AddComponent<SpriteRenderer>().sprite = NewSprite();
			return go;
		}
		internal static GameObject Tutorial<T>(string name) where T : TutorialController => Host.Prefab(name, go =>
		{
			go.AddComponent<SpriteRenderer>();
			var hand = new GameObject("Hand");
			hand.transform.SetParent(go.transform, false);
			Host.SetField(go.AddComponent<T>(), "_hand", hand);
		});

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

		private static ProductController Product(string id, Vector3 pos, GameObject tutorial)
		{
			var p = Sprited<ProductController>(id, pos, new Vector2(1.2f, 1.2f));
			Host.SetField(p, "_productInfo", GameplaySettings.Instance.feedGameplaySettings.products.First(i => i.ItemId == id));
			Host.SetField(p, "_bubbleSprite", NewSprite());
			Host.SetField(p, "_productSoundId", id.ToLower());
			Host.SetField(p, "_animationAnchor", new Vector3(0, 1.5f, 0));
			Host.SetField(p, "_endPointDelta", -2f);
			Host.SetField(p, "_tutorial", tutorial);
			return p;
		}

		/// <summary>The "Feeding" scene. Pan in the middle, products on the left, spoon and plate
		/// on the right, the animal at the far right.</summary>
		public static Objects Build()
		{
			var o = new Objects();
			var cam = Go("Main Camera", new Vector3(0, 0, -10), null, "MainCamera").AddComponent<Camera>();
			cam.orthographicSize = 5;
			Host.SetField(Go("TouchInput", Vector3.zero).AddComponent<TouchInputProcess>(), "_dragTreshold", 0.2f);

			var fx = Go("FXManager", Vector3.zero);
			o.Fireworks = Go("Fireworks", Vector3.zero, fx.transform).AddComponent<ParticleSystem>();
			Host.SetField(fx.AddComponent<FXManager>(), "_fxItems", new[] { new FXContainer { id = "fireworks", particleSystem = o.Fireworks } });

			var selector = Go("Scenarios", Vector3.zero).AddComponent<ScenarioSelector>();
			var gameplay = Go("FeedGameplay", Vector3.zero, selector.transform).AddComponent<FeedGameplay>();
			var pigGameplay = Go("FeedGameplayPig", Vector3.zero, selector.transform).AddComponent<FeedGameplay>();
			Host.SetField(selector, "_defaultScenario", gameplay);
			Host.SetField(selector, "_customScenarios", new[] { new GameplayContainer { animalInfo = GameplaySettings.Instance.feedGameplaySettings.GetAnimal(NextAnimal), gameplay = pigGameplay } });

			var pan = Go("Pan", new Vector3(0, -1, 0));
			var panBox = pan.AddComponent<BoxCollider2D>();
			panBox.size = new Vector2(3, 2);
			panBox.isTrigger = true;
			pan.AddComponent<Animator>();
			var steam = Go("Steam", pan.transform.position + Vector3.up, pan.transform);
			o.SteamParticles = steam.AddComponent<ParticleSystem>();
			steam.SetActive(false);
			o.Steam = Go("SteamEvents", pan.transform.position, pan.transform).AddComponent<SteamController>();
			o.Pan = pan.AddComponent<PanController>();
			Host.SetField(o.Pan, "_id", "Pan");
			Host.SetField(o.Pan, "_porridge", Child(pan, "Porridge"));
			Host.SetField(o.Pan, "_steamParticles", o.SteamParticles);
			Host.SetField(o.Pan, "_waterParticles", Go("Water", pan.transform.position, pan.transform).AddComponent<ParticleSystem>());
			Host.SetField(o.Pan, "_spoonColliderSize", new Vector2(2.5f, 1.5f));
			Host.SetField(o.Pan, "_spoonColliderOffset", new Vector2(0, 0.5f));

			var productTutorial = Tutorial<ProductTutorial>("ProductTutorial");
			o.Milk = Product("Milk", new Vector3(-6, 2, 0), productTutorial);
			o.Oats = Product("Oats", new Vector3(-6, -2, 0), productTutorial);

			o.Plate = Sprited<PlateController>("Plate", new Vector3(5, -3, 0), new Vector2(1.5f, 1f), "Plate");
			Host.SetField(o.Plate, "_id", "Plate");
			Host.SetField(o.Plate, "_porridge", Child(o.Plate.gameObject, "Porridge"));
			Host.SetField(o.Plate, "_tutorial", Tutorial<PlateTutorial>("PlateTutorial"));
			o.Spoon = Sprited<SpoonController>("Spoon", new Vector3(5, 3, 0), new Vector2(1, 1), "Spoon");
			Host.SetField(o.Spoon, "_id", "Spoon");
			Host.SetField(o.Spoon, "_porridge", Child(o.Spoon.gameObject, "Porridge"));
			Host.SetField(o.Spoon, "_plate", o.Plate);
			Host.SetField(o.Spoon, "_pan", o.Pan);
			Host.SetField(o.Spoon, "_tutorial", Tutorial<SpoonTutorial>("SpoonTutorial"));

			var animal = Go("Animal", new Vector3(7.5f, 1, 0));
			var animalBox = animal.AddComponent<BoxCollider2D>();
			animalBox.size = new Vector2(2, 3);
			animalBox.isTrigger = true;
			animal.AddComponent<Animator>();
			o.Animal = animal.AddComponent<AnimalController>();
			Host.SetField(o.Animal, "_emissionPosition", new Vector2(7.5f, 2));
			Host.SetField(o.Animal, "_emissionLen", 1f);
			Host.SetField(Go("Fireworks", new Vector3(0, 3, 0)).AddComponent<FireworksController>(), "_emissionLen", 2f);

			var bubble = Go("Bubble", new Vector3(-3, 3, 0));
			o.Bubble = Go("Product", bubble.transform.position, bubble.transform).AddComponent<SpriteRenderer>();
			var bubbleController = bubble.AddComponent<BubbleController>();
			Host.SetField(bubbleController, "productSpriteRenderer", o.Bubble);

			foreach (var g in new[] { gameplay, pigGameplay })
			{
				Host.SetField(g, "_panController", o.Pan);
				Host.SetField(g, "_bubbleController", bubbleController);
			}
			Host.SetField(gameplay, "_scenario", new List<ScenarioPhase> { Phase("cooking", o.Milk, o.Oats), Phase("serving", o.Spoon, o.Plate) });
			return o;
		}
	}
}
