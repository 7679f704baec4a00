// The host's part of the "FeedingPie" scene: Unity's loader would build these objects from the
// scene file, and the product and cap prefabs from the project's assets (editor data, not written
// here). Boot makes what the earlier scenes leave behind (the gameplay settings; the store, whose
// products come from the IAPs data file; the ads and sound managers), registers the prefabs where
// ResourcesManager loads them by item id, and the scenes; the scene builder makes the pie scene's
// objects with their serialized fields before Awake. The helpers play the user: touches at the
// screen points of world positions.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Gameplay;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.Tests
{
	public sealed class PieScene
	{
		public const string Scene = "FeedingPie";
		public static readonly Vector3 TrayPlace = new Vector3(0, 0, 0), FeedingPlace = new Vector3(0, -3, 0), AnimalPlace = new Vector3(7, 3, 0);

		public ProductSettings Flour, Apple, Cheese, Banana, Jam;
		public ItemSettings Lattice;
		public PieReceipt ApplePie, BananaPie;
		public PieReceipt Recipe;
		public FeedPieGameplay Gameplay;
		public BakingTrayController Tray;
		public List<PreparePlateController> Plates = new List<PreparePlateController>();
		public CuttingBoardController Board;
		public CuttingScreenController CutScreen;
		public StoveController Stove;
		public AnimalController Animal;
		public Button NextStep;
		public GameObject DecoButtons, CapButtons;
		/// <summary>Stages as they come, one entry a change: the gameplay's stage, with Dough (the
		/// dough being made in Select) and Baking (the tray in the stove in CapSelect) told apart.</summary>
		public readonly List<string> Stages = new List<string>();

		public PieCookingStage Stage => Host.GetField<PieCookingStage>(Gameplay, "_currentStage");
		public ProductController Product(ItemSettings item) => Host.GetField<List<ProductController>>(Gameplay, "_productInstances").Find(p => p.Id == item.ItemId);

		/// <summary>A fresh launch (none of the game's statics that a process starts without are
		/// kept): the objects the earlier scenes leave, the settings, the prefabs and the scenes.</summary>
		public static PieScene Boot()
		{
			foreach (var type in new[] { typeof(FeedPlayerProgress), typeof(FeedGameplayContext), typeof(IAPSettings) })
				type.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			((Dictionary<string, System.DateTime>)typeof(Timer).GetField("_cachedTimers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
			var pie = new PieScene();
			pie.Build();
			return pie;
		}

		/// <summary>Picks the animal as the menu's play button does and loads the pie scene with the recipe.</summary>
		public PieScene Play(string animalId, PieReceipt recipe)
		{
			Recipe = recipe;
			FeedGameplayContext.Initiazile(animalId);
			SceneManager.LoadScene(Scene);
			Host.Step(2);
			Host.AddFrameHook(Record);
			return this;
		}

		private void Record()
		{
			var s = Stage.ToString();
			if (Stage == PieCookingStage.Select && Host.GetField<bool>(Gameplay, "_doughtStarted")) s = "Dough";
			if (Stage == PieCookingStage.CapSelect && Host.GetField<BakingTrayController>(Stove, "_bakingTrayController") != null) s = "Baking";
			if (Stages.LastOrDefault() != s) Stages.Add(s);
		}

		// ---------- what the earlier scenes leave, the settings, the prefabs ----------
		private void Build()
		{
			Flour = Item<ProductSettings>("Flour");
			Apple = Item<ProductSettings>("Apple");
			Cheese = Item<ProductSettings>("Cheese");
			Banana = Item<ProductSettings>("Banana");
			Jam = Item<ProductSettings>("Jam");
			Lattice = Item<ItemSettings>("Lattice");
			ApplePie = Receipt("ApplePie", new[] { Flour }, new[] { Apple, Cheese }, new[] { Jam }, new[] { Cheese });
			BananaPie = Receipt("BananaPie", new ProductSettings[0], new[] { Banana }, new[] { Jam }, new ProductSettings[0]);

			var cat = AnimalSetting("Cat", true);
			var dog = AnimalSetting("Dog", false);
			var settings = ScriptableObject.CreateInstance<FeedGameplaySettings>();
			settings.products = new List<ItemSettings> { Flour, Apple, Cheese, Banana, Jam, Lattice };
			settings.animals = new List<AnimalSettings> { cat, dog };
			settings.levelsOpenLogic = new List<OpenStep> { new OpenStep { name = "1", animal = cat, products = new List<ItemSettings>() }, new OpenStep { name = "2", animal = dog, products = new List<ItemSettings>() } };
			settings.fullVersionSteps = new List<OpenStep>();
			settings.itemsOpenLogicPie = new List<PieOpenStep>();
			settings.itemsPremium = new List<ItemSettings>();
			settings.porridgeColors = new List<Color> { Color.white };

			Host.Build(() =>
			{
				new GameObject("GameplaySettings").AddComponent<GameplaySettings>().feedGameplaySettings = settings;
				var store = new GameObject("IAPController").AddComponent<IAPController>();
				store.PurchasePass = new IAPEvent();
				store.Restore = new IAPEvent();
				store.PurchaseFail = new IAPEvent();
				var ads = new GameObject("AdsManager").AddComponent<AdsManager>();
				Host.SetField(ads, "_adsServices", new Core.Services.AdsService[0]);
				var go = new GameObject("SoundManager");
				var sound = go.AddComponent<SoundManager>();
				sound.GameSoundsKeys = new List<string>();
				sound.MusicSource = go.AddComponent<AudioSource>();
				sound.SfxSource = go.AddComponent<AudioSource>();
				sound.LoopSource = go.AddComponent<AudioSource>();
				sound.VoiceSource = go.AddComponent<AudioSource>();
				sound.IdleSource = go.AddComponent<AudioSource>();
				sound.ScenesSoundInfo = new[] { SoundInfo(Scene) };
				sound.DefaultSoundsInfo = SoundInfo("Default");
			});
			Host.Step();

			var piece = Host.Prefab("Piece", g => { Sprite(g); Box(g, 1, 1, true); g.AddComponent<ProductPieceController>(); });
			ProductPrefab(Flour, p => Host.SetField(p, "_animationAnchor", TrayPlace + Vector3.up));
			ProductPrefab(Apple, p => Prepared(p, piece, CutPrefab(), "AppleLayer"));
			ProductPrefab(Cheese, p =>
			{
				Prepared(p, piece, GratePrefab(), "CheeseLayer");
				Host.SetField(p, "_recipeDecoration", Host.Prefab("CheeseTopping", g => Sprite(g)));
			});
			ProductPrefab(Banana, p => Prepared(p, piece, null, "BananaLayer"));
			ProductPrefab(Jam, p =>
			{
				Host.SetField(p, "_bakingTrayPrefab", Host.Prefab("JamLayer", g => Sprite(g)));
				Host.SetField(p, "_fillingPrefab", Host.Prefab("JamJar", g =>
				{
					Sprite(g);
					Box(g, 1, 1, true);
					g.AddComponent<Animator>();
					var f = g.AddComponent<FillingItemController>();
					Host.SetField(f, "_id", "Jam");
					Host.SetField(f, "_animationAnchor", TrayPlace + Vector3.up);
				}));
			});
			Host.RegisterResource("Prefabs/PieCaps/" + Lattice.ItemId, Host.Prefab("Lattice", g =>
			{
				var cap = CapDecoration(g);
				Host.SetField(cap, "_panelIcon", Blank());
			}));

			foreach (var name in new[] { "LevelLoader", "Washing" }) Host.RegisterScene(name);
			Host.RegisterScene(Scene, BuildScene);
		}

		private static T Item<T>(string id) where T : ItemSettings
		{
			var item = ScriptableObject.CreateInstance<T>();
			item.name = id;
			Host.SetField(item, "_itemId", id);
			Host.SetField(item, "_isOpenedOnStart", true);
			if (item is ProductSettings) { Host.SetField(item, "_size", ProductSize.Medium); Host.SetField(item, "_location", ProductLocation.Shelf); }
			return item;
		}

		private PieReceipt Receipt(string name, ProductSettings[] dough, ProductSettings[] prepare, ProductSettings[] filling, ProductSettings[] decoration)
		{
			var r = ScriptableObject.CreateInstance<PieReceipt>();
			r.name = name;
			r.DoughProducts = dough.ToList();
			r.PrepareProducts = prepare.ToList();
			r.FillingProducts = filling.ToList();
			r.DecorationProducts = decoration.ToList();
			r.CapDecorations = new List<ItemSettings> { Lattice };
			return r;
		}

		private static AnimalSettings AnimalSetting(string id, bool opened)
		{
			var a = ScriptableObject.CreateInstance<AnimalSettings>();
			Host.SetField(a, "_animalId", id);
			Host.SetField(a, "_isOpenedOnStart", opened);
			return a;
		}

		private static SceneSoundInfo SoundInfo(string name)
		{
			var info = ScriptableObject.CreateInstance<SceneSoundInfo>();
			info.name = info.sceneName = name;
			info.MusicInScene = info.voiceIdle = info.sfxIdle = new int[0];
			info.Actions = new SceneActionSounds[0];
			info.Timer = 10;
			return info;
		}

		private static void ProductPrefab(ProductSettings info, System.Action<ProductController> more)
		{
			Host.RegisterResource("Prefabs/Products/Custom/Pie/" + info.ItemId, Host.Prefab(info.ItemId, g =>
			{
				Sprite(g);
				Box(g, 1, 1, true);
				var p = g.AddComponent<ProductController>();
				Host.SetField(p, "_productInfo", info);
				Host.SetField(p, "_bubbleSprite", Blank());
				Host.SetField(p, "_productSoundId", "");
				more(p);
			}));
		}

		private static void Prepared(ProductController p, GameObject piece, GameObject prepare, string layer)
		{
			Host.SetField(p, "_prepareSliceSprite", Blank());
			Host.SetField(p, "_prepareCompleteSliceSprite", Blank());
			Host.SetField(p, "_prepareSlicePrefab", piece);
			Host.SetField(p, "_preparePreparePrefab", prepare);
			Host.SetField(p, "_bakingTrayPrefab", Host.Prefab(layer, g => Sprite(g)));
			if (prepare != null)
				Host.SetField(p, "_prepareCompletePreparePrefab", Host.Prefab(layer + "Pieces", g =>
				{
					Sprite(Child(g, "Piece1", Vector3.left * 0.3f));
					Sprite(Child(g, "Piece2", Vector3.right * 0.3f));
					g.AddComponent<CutCompleteController>();
				}));
		}

		/// <summary>Two vertical cuts, each three points 1.5 apart from top to bottom.</summary>
		private static GameObject CutPrefab() => Host.Prefab("AppleCut", g =>
		{
			var stages = new List<CuttingStage>();
			foreach (var x in new[] { -0.5f, 0.5f })
			{
				var stage = Child(g, "Cut", new Vector3(x, 0, 0)).AddComponent<CuttingStage>();
				Host.SetField(stage, "_stageType", CutStageType.Vertical);
				Host.SetField(stage, "_pointsObjects", new[] { 1.5f, 0f, -1.5f }.Select(y => Child(stage.gameObject, "Point", new Vector3(0, y, 0)).transform).ToArray());
				stages.Add(stage);
			}
			var cut = g.AddComponent<CuttingItemController>();
			Host.SetField(cut, "_cuttingStages", stages);
			Host.SetField(cut, "_finalStage", Child(g, "Slices", Vector3.zero));
		});

		/// <summary>The grater at the board's point, the cheese to its right; a stage is 2 units rubbed on the grater.</summary>
		private static GameObject GratePrefab() => Host.Prefab("CheeseGrate", g =>
		{
			var grater = Child(g, "Grater", Vector3.zero);
			Box(grater, 2, 2, false);
			var cheese = Child(g, "Cheese", new Vector3(2.5f, 0, 0));
			Sprite(cheese);
			Box(cheese, 1, 1, true);
			var rub = cheese.AddComponent<GraterObjectController>();
			Host.SetField(rub, "_grater", grater);
			Host.SetField(rub, "_grateStages", new[] { Blank(), Blank(), Blank() });
			Host.SetField(rub, "_id", "CheeseGrater");
			Host.SetField(rub, "_distanceToCompleteStage", 2f);
			var item = g.AddComponent<GrateItemController>();
			Host.SetField(item, "_grater", grater);
			Host.SetField(item, "_grateObject", rub);
			Host.SetField(item, "_grateStages", new List<GameObject> { Child(g, "Grated1", Vector3.zero), Child(g, "Grated2", Vector3.zero) });
			Host.SetField(item, "_finalStage", Child(g, "Grated", Vector3.zero));
		});

		private static CapDecoration CapDecoration(GameObject g)
		{
			var cap = g.AddComponent<CapDecoration>();
			Host.SetField(cap, "_rawBase", Child(g, "RawBase", Vector3.zero));
			Host.SetField(cap, "_rawCap", Child(g, "RawCap", Vector3.zero));
			Host.SetField(cap, "_stoveCap", Child(g, "StoveCap", Vector3.zero, false));
			var ready = Child(g, "ReadyCap", Vector3.zero, false);
			Sprite(ready);
			Host.SetField(cap, "_readyCap", ready);
			return cap;
		}

		// ---------- the scene ----------
		private void BuildScene()
		{
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.transform.position = new Vector3(0, 0, -10);
			camera.AddComponent<Camera>();
			var input = new GameObject("Input").AddComponent<TouchInputProcess>();
			Host.SetField(input, "_dragTreshold", 0.1f);
			Host.SetField(input, "_cutTrail", Child(input.gameObject, "Trail", Vector3.zero).AddComponent<TrailRenderer>());
			var timer = new GameObject("IngameTimer").AddComponent<IngameTimerController>();
			Host.SetField(timer, "_timerFace", Child(timer.gameObject, "Face", Vector3.zero).AddComponent<Image>());
			Host.SetField(timer, "_timerArrow", Child(timer.gameObject, "Arrow", Vector3.zero).AddComponent<RawImage>());
			var bubble = new GameObject("Bubble").AddComponent<BubbleController>();
			Host.SetField(bubble, "productSpriteRenderer", Sprite(Child(bubble.gameObject, "Product", Vector3.zero)));

			var spots = new GameObject("Spots");
			for (var x = -6; x <= 6; x += 3)
			{
				var spot = Child(spots, "Spot", new Vector3(x, 3.5f, 0)).AddComponent<SpotController>();
				Host.SetField(spot, "_productSize", ProductSize.Medium);
				Host.SetField(spot, "_productLocation", ProductLocation.Shelf);
			}

			var feedingPivot = new GameObject("FeedingPivot");
			feedingPivot.transform.position = FeedingPlace;
			var tray = new GameObject("BakingTray") { tag = "BakingPot" };
			tray.transform.position = TrayPlace;
			Sprite(tray);
			Box(tray, 2, 1.5f, false);
			Tray = tray.AddComponent<BakingTrayController>();
			Host.SetField(Tray, "_thinStage", Sprite(Child(tray, "Thin", Vector3.zero)).gameObject);
			Host.SetField(Tray, "_dough", Sprite(Child(tray, "Dough", Vector3.zero, false)).gameObject);
			var cap = Child(tray, "Cap", Vector3.zero, false);
			Host.SetField(Tray, "_cap", CapDecoration(cap));
			Host.SetField(Tray, "_innerParent", Child(tray, "Inner", Vector3.zero));
			Host.SetField(Tray, "_feedingPivot", feedingPivot);
			Host.SetField(Tray, "_feedingScale", Vector3.one);
			Host.SetField(Tray, "_id", "BakingTray");

			var board = new GameObject("CuttingBoard") { tag = "CuttingBoard" };
			board.transform.position = new Vector3(0, 1, 0);
			board.SetActive(false);
			Box(board, 3, 2, false);
			Board = board.AddComponent<CuttingBoardController>();
			Host.SetField(Board, "_gratePoint", Child(board, "GratePoint", Vector3.zero));
			CutScreen = new GameObject("CuttingScreen").AddComponent<CuttingScreenController>();
			CutScreen.gameObject.SetActive(false);
			Host.SetField(CutScreen, "_cutPoint", Child(CutScreen.gameObject, "CutPoint", new Vector3(0, 1, 0)));
			var prepare = new GameObject("Prepare").AddComponent<PrepareController>();
			Host.SetField(prepare, "_boardController", Board);
			Host.SetField(prepare, "_screenController", CutScreen);
			Host.SetField(prepare, "_bg", Child(prepare.gameObject, "Bg", Vector3.zero));

			for (var i = 0; i < 3; i++)
			{
				var plate = new GameObject("Plate" + i);
				plate.transform.position = new Vector3(0, -2.5f, 0);
				Sprite(plate);
				Box(plate, 1.5f, 1.5f, false);
				var p = plate.AddComponent<PreparePlateController>();
				Host.SetField(p, "_innerObject", Sprite(Child(plate, "Inner", Vector3.zero)));
				Host.SetField(p, "_cuttingBoard", Board);
				Host.SetField(p, "_backingPot", Tray);
				Host.SetField(p, "_id", "Plate" + i);
				Plates.Add(p);
			}

			var stove = new GameObject("Stove");
			stove.SetActive(false);
			Stove = stove.AddComponent<StoveController>();
			Host.SetField(Stove, "_openedDoor", Child(stove, "Opened", Vector3.zero, false));
			Host.SetField(Stove, "_closedDoor", Sprite(Child(stove, "Closed", Vector3.zero)).gameObject);
			Host.SetField(Stove, "_bakePoint", Child(stove, "BakePoint", new Vector3(3, 0, 0)));
			Host.SetField(Stove, "_piePoint", Child(stove, "PiePoint", new Vector3(3, 0, 0)));

			var animal = new GameObject("Animal");
			animal.transform.position = AnimalPlace;
			Box(animal, 3, 3, true);
			animal.AddComponent<Animator>();
			Animal = animal.AddComponent<AnimalController>();

			var tableSmall = new GameObject("TableSmall");
			Sprite(tableSmall);
			var decoPanel = Panel<ProductObjectsPanelController, DecoPanelButtonController>("DecoPanel", out DecoButtons);
			var capsPanel = Panel<CapsObjectsPanelController, CapsPanelButtonController>("CapsPanel", out CapButtons);
			NextStep = new GameObject("NextStep").AddComponent<Button>();

			Gameplay = new GameObject("Gameplay").AddComponent<FeedPieGameplay>();
			NextStep.onClick.AddListener(Gameplay.NextStep);
			Host.SetField(Gameplay, "_bubbleController", bubble);
			Host.SetField(Gameplay, "_decoPanel", decoPanel);
			Host.SetField(Gameplay, "_capsPanel", capsPanel);
			Host.SetField(Gameplay, "_spotsParent", spots);
			Host.SetField(Gameplay, "_bigTableSpotsParent", new GameObject("BigTableSpots"));
			Host.SetField(Gameplay, "_stove", Stove);
			Host.SetField(Gameplay, "_tableBig", new GameObject("TableBig"));
			Host.SetField(Gameplay, "_tableSmall", tableSmall);
			Host.SetField(Gameplay, "_tableDeco", new GameObject("TableDeco"));
			Host.SetField(Gameplay, "_commonBackground", new GameObject("Background"));
			Host.SetField(Gameplay, "_bakingPotObject", Tray);
			Host.SetField(Gameplay, "_preparePlates", Plates.ToList());
			Host.SetField(Gameplay, "_prepareController", prepare);
			Host.SetField(Gameplay, "_nextStepButton", NextStep.gameObject);
			Host.SetField(Gameplay, "_fillingProductsPosition", new List<Transform> { Child(Gameplay.gameObject, "Filling1", new Vector3(5, -2.5f, 0)).transform, Child(Gameplay.gameObject, "Filling2", new Vector3(6.5f, -2.5f, 0)).transform });
			Host.SetField(Gameplay, "_allProducts", new List<ProductSettings> { Flour, Apple, Cheese, Banana, Jam });
			Host.SetField(Gameplay, "_receipts", new List<PieReceipt> { Recipe });
			Host.SetField(Gameplay, "_platesXMin", -4f);
			Host.SetField(Gameplay, "_platesXMax", 4f);
		}

		/// <summary>A scroll panel of buttons (inactive until shown) and its button prefab.</summary>
		private static TPanel Panel<TPanel, TButton>(string name, out GameObject content) where TPanel : MonoBehaviour where TButton : MonoBehaviour
		{
			var go = new GameObject(name);
			go.SetActive(false);
			var viewport = go.AddComponent<RectTransform>();
			var panel = go.AddComponent<TPanel>();
			content = Child(go, "Content", Vector3.zero);
			Host.SetField(panel, "_itemPrefab", Host.Prefab(name + "Button", g =>
			{
				g.AddComponent<RectTransform>();
				var icon = Child(g, "Icon", Vector3.zero).AddComponent<Image>();
				Host.SetField(g.AddComponent<TButton>(), "_iconImage", icon);
			}).GetComponent<TButton>());
			Host.SetField(panel, "_rootObject", content);
			Host.SetField(panel, "_scrollRect", viewport);
			Host.SetField(panel, "_sizeFitter", content.AddComponent<ContentSizeFitter>());
			Host.SetField(panel, "_horizontalLayout", content.AddComponent<HorizontalLayoutGroup>());
			return panel;
		}

		private static GameObject Child(GameObject parent, string name, Vector3 local, bool active = true)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = local;
			go.SetActive(active);
			return go;
		}

		private static Sprite Blank() => UnityEngine.Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100f);

		private static SpriteRenderer Sprite(GameObject go)
		{
			var r = go.AddComponent<SpriteRenderer>();
			r.sprite = Blank();
			return r;
		}

		private static void Box(GameObject go, float width, float height, bool trigger)
		{
			var box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(width, height);
			box.isTrigger = trigger;
		}

		// ---------- the user ----------
		/// <summary>One frame with one finger at the screen point of a world position.</summary>
		public static void Touch(Vector3 world, TouchPhase phase)
		{
			Input.SetTouches(new Touch { position = Camera.main.WorldToScreenPoint(world), phase = phase });
			Host.Step();
		}

		/// <summary>Puts a finger down, moves it along the way in steps, holds it there and lifts it.</summary>
		public static void Drag(Vector3 from, Vector3 to, int moves = 8, int hold = 15)
		{
			Touch(from, TouchPhase.Began);
			for (var i = 1; i <= moves; i++) Touch(Vector3.Lerp(from, to, i / (float)moves), TouchPhase.Moved);
			Host.Step(hold);
			Touch(to, TouchPhase.Ended);
		}

		/// <summary>A finger moved through the points, one a frame, then lifted.</summary>
		public static void Swipe(params Vector3[] points)
		{
			Touch(points[0], TouchPhase.Began);
			foreach (var p in points.Skip(1)) Touch(p, TouchPhase.Moved);
			Touch(points[points.Length - 1], TouchPhase.Ended);
		}
	}
}
