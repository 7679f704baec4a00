// The host's part of the "FeedingPie" scene, as Unity's loader would build it from the scene file,
// and the product and cap prefabs that ResourcesManager loads by item id from the project's assets
// (editor data, not written here): timer, bubble, shelf spots, the baking tray, the cutting board
// and screen, three prepare plates, the stove, the animal, the decoration and cap panels, the next
// step button and the gameplay with its recipes (an apple pie with cheese and jam, a banana pie).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Player.Make;

namespace Player
{
	/// <summary>
	/// Lays out the pie scene around fixed points: the tray at the origin, the feeding pivot at
	/// FeedingPlace, the animal at AnimalPlace. RegisterPrefabs turns the pie items of the settings
	/// asset into product and cap prefabs, reachable by resource path. Build then creates the
	/// scene's controllers, links them to each other and to the gameplay, and stores them in Last.
	/// Build looks its receipts' items up through GameplaySettings.Instance, so the settings must
	/// be installed there before it runs.
	/// </summary>
	public static class FeedingPieScene
	{
		/// <summary>
		/// Flour's and the jam jar's animation anchors are set one unit above TrayPlace, at (0, 1,
		/// 0). FeedingPlace becomes the world position of the tray's feeding pivot.
		/// </summary>
		public static readonly Vector3 TrayPlace = new Vector3(0, 0, 0), FeedingPlace = new Vector3(0, -3, 0), AnimalPlace = new Vector3(7, 3, 0);

		/// <summary>
		/// Holds the components that Build creates so callers can reach them afterwards. Build
		/// fills every field, and each call puts a new instance in Last.
		/// </summary>
		public sealed class Objects
		{
			public FeedPieGameplay Gameplay;
			public BakingTrayController Tray;
			/// <summary>
			/// Starts empty. Build adds the three prepare plates in order, Plate0 to Plate2, and
			/// hands a copy of the list to the gameplay.
			/// </summary>
			public List<PreparePlateController> Plates = new List<PreparePlateController>();
			public CuttingBoardController Board;
			public CuttingScreenController CutScreen;
			public StoveController Stove;
			public AnimalController Animal;
			public Button NextStep;
			/// <summary>
			/// The Content children of the decoration and cap panels, which Panel hands back
			/// through its out parameter.
			/// </summary>
			public GameObject DecoButtons, CapButtons;
		}

		/// <summary>The objects of the scene last built.</summary>
		public static Objects Last;

		/// <summary>
		/// Creates a named object under parent at a local position. Pass active false for parts
		/// that start hidden, such as the stove and ready caps.
		/// </summary>
		private static GameObject Child(GameObject parent, string name, Vector3 local, bool active = true) => Go(name, parent.transform, local, active);

		// ---------- prefabs ----------
		public static void RegisterPrefabs(FeedGameplaySettings settings)
		{
			// First throws if the settings hold no item with this id, and the cast throws if the
			// item found is not a ProductSettings. GameAsset builds every pie id as one.
			ProductSettings Product(string id) => (ProductSettings)settings.products.First(p => p.ItemId == id);
			// This single piece prefab is built once and serves as the slice prefab of Apple,
			// Cheese and Banana alike.
			var piece = Host.Prefab("Piece", g => { Sprite(g); Box(g, 1, 1); g.AddComponent<ProductPieceController>(); });
			// Flour gets none of the prepare fields, only an animation anchor one unit above the
			// tray.
			ProductPrefab(Product(GameAsset.Flour), p => Host.SetField(p, "_animationAnchor", TrayPlace + Vector3.up));
			ProductPrefab(Product(GameAsset.Apple), p => Prepared(p, piece, CutPrefab(), "AppleLayer"));
			// Cheese is prepared on the grater and also carries a topping prefab, which matches
			// its place in the apple pie's decoration list.
			ProductPrefab(Product(GameAsset.Cheese), p =>
			{
				Prepared(p, piece, GratePrefab(), "CheeseLayer");
				Host.SetField(p, "_recipeDecoration", Host.Prefab("CheeseTopping", g => Sprite(g)));
			});
			// Banana has no prepare prefab, so Prepared leaves its complete-prepare prefab unset.
			ProductPrefab(Product(GameAsset.Banana), p => Prepared(p, piece, null, "BananaLayer"));
			// Jam skips Prepared and gets only a baking layer and a filling jar, as it appears
			// only in the receipts' filling lists.
			ProductPrefab(Product(GameAsset.Jam), p => Set(p, ("_bakingTrayPrefab", Host.Prefab("JamLayer", g => Sprite(g))), ("_fillingPrefab", Host.Prefab("JamJar", g =>
			{
				Sprite(g);
				Box(g, 1, 1);
				g.AddComponent<Animator>();
				// The jar reports the id "Jam" and uses the same anchor above the tray as Flour.
				Set(g.AddComponent<FillingItemController>(), ("_id", "Jam"), ("_animationAnchor", TrayPlace + Vector3.up));
			}))));
			// The lattice goes under the cap path, not the product path, with a blank panel icon.
			// Every receipt lists this item as its one cap decoration.
			Host.RegisterResource("Prefabs/PieCaps/" + GameAsset.Lattice, Host.Prefab(GameAsset.Lattice, g => Host.SetField(CapDecoration(g), "_panelIcon", Blank())));
		}

		/// <summary>
		/// Registers each product prefab at the products path plus its item id, so Apple is stored
		/// at "Prefabs/Products/Custom/Pie/Apple". It first builds the shared part (sprite, box, a
		/// ProductController with its settings, a blank bubble and an empty sound id), then passes
		/// that controller to more for the product's own fields.
		/// </summary>
		private static void ProductPrefab(ProductSettings info, System.Action<ProductController> more) =>
			Host.RegisterResource("Prefabs/Products/Custom/Pie/" + info.ItemId, Host.Prefab(info.ItemId, g =>
			{
				Sprite(g);
				Box(g, 1, 1);
				more(Set(g.AddComponent<ProductController>(), ("_productInfo", info), ("_bubbleSprite", Blank()), ("_productSoundId", "")));
			}));

		/// <summary>
		/// Fills the prepare fields shared by the prepared products. The baking layer prefab takes
		/// its name from layer, for example "AppleLayer".
		/// </summary>
		private static void Prepared(ProductController p, GameObject piece, GameObject prepare, string layer)
		{
			Set(p, ("_prepareSliceSprite", Blank()), ("_prepareCompleteSliceSprite", Blank()), ("_prepareSlicePrefab", piece), ("_preparePreparePrefab", prepare),
				("_bakingTrayPrefab", Host.Prefab(layer, g => Sprite(g))));
			// When there is a prepare prefab, the finished step also shows two pieces, 0.3 left
			// and 0.3 right of centre, in a prefab named from layer, for example
			// "AppleLayerPieces".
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
			// The stages are listed left to right, x −0.5 then 0.5, and the cutting item receives
			// them in that order.
			var stages = new[] { -0.5f, 0.5f }.Select(x => Set(Child(g, "Cut", new Vector3(x, 0, 0)).AddComponent<CuttingStage>(), ("_stageType", CutStageType.Vertical))).ToList();
			foreach (var stage in stages)
				Host.SetField(stage, "_pointsObjects", new[] { 1.5f, 0f, -1.5f }.Select(y => Child(stage.gameObject, "Point", new Vector3(0, y, 0)).transform).ToArray());
			// The final stage is an empty Slices child at the prefab's root.
			Set(g.AddComponent<CuttingItemController>(), ("_cuttingStages", stages), ("_finalStage", Child(g, "Slices", Vector3.zero)));
		});

		/// <summary>The grater at the board's point, the cheese to its right; a stage is 2 units rubbed on the grater.</summary>
		private static GameObject GratePrefab() => Host.Prefab("CheeseGrate", g =>
		{
			var grater = Box(Child(g, "Grater", Vector3.zero), 2, 2, false);
			var cheese = Child(g, "Cheese", new Vector3(2.5f, 0, 0));
			Sprite(cheese);
			Box(cheese, 1, 1);
			// The cheese itself is the rubbed object: it knows the grater, holds three blank stage
			// sprites and carries the id CheeseGrater.
			var rub = Set(cheese.AddComponent<GraterObjectController>(), ("_grater", grater), ("_grateStages", new[] { Blank(), Blank(), Blank() }),
				("_id", "CheeseGrater"), ("_distanceToCompleteStage", 2f));
			// The item shows two grated stages and then a final grated object, all three at the
			// root's origin.
			Set(g.AddComponent<GrateItemController>(), ("_grater", grater), ("_grateObject", rub),
				("_grateStages", new List<GameObject> { Child(g, "Grated1", Vector3.zero), Child(g, "Grated2", Vector3.zero) }), ("_finalStage", Child(g, "Grated", Vector3.zero)));
		});

		/// <summary>
		/// Builds the cap parts shared by the lattice prefab and the tray's cap. The raw base and
		/// raw cap start active; the stove and ready caps start hidden.
		/// </summary>
		private static CapDecoration CapDecoration(GameObject g)
		{
			var ready = Child(g, "ReadyCap", Vector3.zero, false);
			Sprite(ready);
			return Set(g.AddComponent<CapDecoration>(), ("_rawBase", Child(g, "RawBase", Vector3.zero)), ("_rawCap", Child(g, "RawCap", Vector3.zero)),
				("_stoveCap", Child(g, "StoveCap", Vector3.zero, false)), ("_readyCap", ready));
		}

		/// <summary>
		/// Looks items up through GameAsset.Item, which reads the settings held by
		/// GameplaySettings.Instance. The settings must therefore be installed there, as Kept.Build
		/// does, before Build runs.
		/// </summary>
		private static PieReceipt Receipt(string name, string[] dough, string[] prepare, string[] filling, string[] decoration)
		{
			// An empty id array gives an empty list, as with the banana pie's dough and
			// decoration. An unknown id makes First throw.
			List<ProductSettings> Products(string[] ids) => ids.Select(GameAsset.Item<ProductSettings>).ToList();
			var r = Asset<PieReceipt>(name);
			r.DoughProducts = Products(dough);
			r.PrepareProducts = Products(prepare);
			r.FillingProducts = Products(filling);
			r.DecorationProducts = Products(decoration);
			r.CapDecorations = new List<ItemSettings> { GameAsset.Item<ItemSettings>(GameAsset.Lattice) };
			return r;
		}

		// ---------- the scene ----------
		/// <summary>The scene; recipe, where given, keeps only that recipe of the two.</summary>
		public static Objects Build(string recipe = null)
		{
			// Each call builds a fresh scene and overwrites Last.
			var o = Last = new Objects();
			// Basics adds the camera, navigation and touch input and returns the input, which gets
			// the cut trail below.
			var input = FeedingScene.Basics();
			// ApplePie: flour dough, apple and cheese prepared, jam filling, cheese decoration.
			// BananaPie: no dough, banana prepared, jam filling, no decoration.
			var receipts = new List<PieReceipt> {
				Receipt("ApplePie", new[] { GameAsset.Flour }, new[] { GameAsset.Apple, GameAsset.Cheese }, new[] { GameAsset.Jam }, new[] { GameAsset.Cheese }),
				Receipt("BananaPie", new string[0], new[] { GameAsset.Banana }, new[] { GameAsset.Jam }, new string[0]) };
			Host.SetField(input, "_cutTrail", Go("Trail").AddComponent<TrailRenderer>());
			var timer = new GameObject("IngameTimer").AddComponent<IngameTimerController>();
			Set(timer, ("_timerFace", Child(timer.gameObject, "Face", Vector3.zero).AddComponent<Image>()), ("_timerArrow", Child(timer.gameObject, "Arrow", Vector3.zero).AddComponent<RawImage>()));
			var bubble = new GameObject("Bubble").AddComponent<BubbleController>();
			Host.SetField(bubble, "productSpriteRenderer", Sprite(Child(bubble.gameObject, "Product", Vector3.zero)));

			var spots = new GameObject("Spots");
			// x runs −6, −3, 0, 3, 6, giving five shelf spots at height 3.5.
			for (var x = -6; x <= 6; x += 3)
				Set(Child(spots, "Spot", new Vector3(x, 3.5f, 0)).AddComponent<SpotController>(), ("_productSize", ProductSize.Medium), ("_productLocation", ProductLocation.Shelf));

			var feedingPivot = Go("FeedingPivot", null, FeedingPlace);
			// The tray is tagged BakingPot. Its thin stage starts shown, while its dough and cap
			// children start hidden.
			var tray = Go("BakingTray", null, TrayPlace, true, "BakingPot");
			Sprite(tray);
			Box(tray, 2, 1.5f, false);
			o.Tray = Set(tray.AddComponent<BakingTrayController>(), ("_thinStage", Sprite(Child(tray, "Thin", Vector3.zero)).gameObject),
				("_dough", Sprite(Child(tray, "Dough", Vector3.zero, false)).gameObject), ("_cap", CapDecoration(Child(tray, "Cap", Vector3.zero, false))),
				("_innerParent", Child(tray, "Inner", Vector3.zero)), ("_feedingPivot", feedingPivot), ("_feedingScale", Vector3.one), ("_id", "BakingTray"));

			// The board and the cutting screen start inactive. The board's grate point sits at the
			// board's centre, and the screen's cut point one unit above the screen.
			var board = Go("CuttingBoard", null, new Vector3(0, 1, 0), false, "CuttingBoard");
			Box(board, 3, 2, false);
			o.Board = Set(board.AddComponent<CuttingBoardController>(), ("_gratePoint", Child(board, "GratePoint", Vector3.zero)));
			o.CutScreen = Go("CuttingScreen", null, default, false).AddComponent<CuttingScreenController>();
			Host.SetField(o.CutScreen, "_cutPoint", Child(o.CutScreen.gameObject, "CutPoint", new Vector3(0, 1, 0)));
			// The prepare controller holds the board, the screen and its own background.
			var prepare = new GameObject("Prepare").AddComponent<PrepareController>();
			Set(prepare, ("_boardController", o.Board), ("_screenController", o.CutScreen), ("_bg", Child(prepare.gameObject, "Bg", Vector3.zero)));

			// Creates three plates, all placed at (0, −2.5, 0), with ids Plate0 to Plate2. Each
			// links to the board and the tray, and the gameplay below gets the x range −4 to 4 for
			// them.
			for (var i = 0; i < 3; i++)
			{
				var plate = Go("Plate" + i, null, new Vector3(0, -2.5f, 0));
				Sprite(plate);
				Box(plate, 1.5f, 1.5f, false);
				o.Plates.Add(Set(plate.AddComponent<PreparePlateController>(), ("_innerObject", Sprite(Child(plate, "Inner", Vector3.zero))),
					("_cuttingBoard", o.Board), ("_backingPot", o.Tray), ("_id", "Plate" + i)));
			}

			// The stove starts inactive with its door closed. The bake point and the pie point
			// share the local spot (3, 0, 0).
			var stove = Go("Stove", null, default, false);
			o.Stove = Set(stove.AddComponent<StoveController>(), ("_openedDoor", Child(stove, "Opened", Vector3.zero, false)), ("_closedDoor", Sprite(Child(stove, "Closed", Vector3.zero)).gameObject),
				("_bakePoint", Child(stove, "BakePoint", new Vector3(3, 0, 0))), ("_piePoint", Child(stove, "PiePoint", new Vector3(3, 0, 0))));

			// The animal stands at AnimalPlace, (7, 3, 0).
			var animal = Box(Go("Animal", null, AnimalPlace), 3, 3);
			animal.AddComponent<Animator>();
			o.Animal = animal.AddComponent<AnimalController>();

			var tableSmall = new GameObject("TableSmall");
			Sprite(tableSmall);
			// Each panel hands back its Content object, which is stored on the Objects for
			// callers.
			var decoPanel = Panel<ProductObjectsPanelController, DecoPanelButtonController>("DecoPanel", out o.DecoButtons);
			var capsPanel = Panel<CapsObjectsPanelController, CapsPanelButtonController>("CapsPanel", out o.CapButtons);
			o.NextStep = new GameObject("NextStep").AddComponent<Button>();

			o.Gameplay = new GameObject("Gameplay").AddComponent<FeedPieGameplay>();
			// Clicking NextStep calls the gameplay's NextStep method.
			Host.Bind(o.NextStep.onClick, o.Gameplay, "NextStep");
			// A null recipe keeps both receipts. A name keeps only the receipt whose name matches,
			// so "BananaPie" keeps one and an unknown name leaves the list empty. The two filling
			// positions sit at (5, −2.5) and (6.5, −2.5).
			Set(o.Gameplay, ("_bubbleController", bubble), ("_decoPanel", decoPanel), ("_capsPanel", capsPanel), ("_spotsParent", spots), ("_bigTableSpotsParent", new GameObject("BigTableSpots")),
				("_stove", o.Stove), ("_tableBig", new GameObject("TableBig")), ("_tableSmall", tableSmall), ("_tableDeco", new GameObject("TableDeco")),
				("_commonBackground", new GameObject("Background")), ("_bakingPotObject", o.Tray), ("_preparePlates", o.Plates.ToList()), ("_prepareController", prepare),
				("_nextStepButton", o.NextStep.gameObject), ("_allProducts", GameAsset.PieProducts.Select(GameAsset.Item<ProductSettings>).ToList()),
				("_fillingProductsPosition", new List<Transform> { Child(o.Gameplay.gameObject, "Filling1", new Vector3(5, -2.5f, 0)).transform, Child(o.Gameplay.gameObject, "Filling2", new Vector3(6.5f, -2.5f, 0)).transform }),
				("_receipts", receipts.Where(r => recipe == null || r.name == recipe).ToList()), ("_platesXMin", -4f), ("_platesXMax", 4f));
			return o;
		}

		/// <summary>A scroll panel of buttons (inactive until shown) and its button prefab.</summary>
		private static TPanel Panel<TPanel, TButton>(string name, out GameObject content) where TPanel : MonoBehaviour where TButton : MonoBehaviour
		{
			// The panel object starts inactive. Its RectTransform doubles as the scroll rect, and
			// Content gets the size fitter and the horizontal layout.
			var go = Go(name, null, default, false);
			var viewport = go.AddComponent<RectTransform>();
			content = Child(go, "Content", Vector3.zero);
			// The item prefab field holds the prefab's button component rather than its
			// GameObject. Each button has an Icon image.
			return Set(go.AddComponent<TPanel>(), ("_itemPrefab", Host.Prefab(name + "Button", g =>
			{
				g.AddComponent<RectTransform>();
				Host.SetField(g.AddComponent<TButton>(), "_iconImage", Child(g, "Icon", Vector3.zero).AddComponent<Image>());
			}).GetComponent<TButton>()), ("_rootObject", content), ("_scrollRect", viewport),
				("_sizeFitter", content.AddComponent<ContentSizeFitter>()), ("_horizontalLayout", content.AddComponent<HorizontalLayoutGroup>()));
		}
	}
}
