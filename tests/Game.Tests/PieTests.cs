using System.Collections.Generic;
using System.Linq;
using Core.Gameplay;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static Player.FeedingPieScene;

namespace Game.Tests
{
	public class PieTests : HostTest
	{
		/// <summary>Stages as they come, one entry a change: the gameplay's stage, with Dough (the dough
		/// being made in Select) and Baking (the tray in the stove in CapSelect) told apart.</summary>
		private readonly List<string> _stages = new List<string>();
		private static Objects Pie => Last;
		private static PieCookingStage Stage => Host.GetField<PieCookingStage>(Pie.Gameplay, "_currentStage");
		private static ProductController Product(string id) => Host.GetField<List<ProductController>>(Pie.Gameplay, "_productInstances").Find(p => p.Id == id);

		/// <summary>The kept objects, beforeStart, then the pie scene with one recipe for the Cat, as the menu's play button loads it.</summary>
		private void Play(string recipe, System.Action beforeStart = null)
		{
			Host.RegisterScene(Scenes.FeedingPie, () => Build(recipe));
			FeedGameplayContext.Initialize(GameAsset.Cat);
			Launch(Scenes.FeedingPie, beforeStart);
			Host.AddFrameHook(() =>
			{
				var s = Stage.ToString();
				if (Stage == PieCookingStage.Select && Host.GetField<bool>(Pie.Gameplay, "_doughtStarted")) s = "Dough";
				if (Stage == PieCookingStage.CapSelect && Host.GetField<BakingTrayController>(Pie.Stove, "_bakingTrayController") != null) s = "Baking";
				if (_stages.LastOrDefault() != s) _stages.Add(s);
			});
		}

		/// <summary>A tap on a UI button a frame after the last change, as a user's would come.</summary>
		private static void Click(GameObject button)
		{
			Host.Step();
			button.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData(null));
		}

		/// <summary>Puts a finger down, moves it along the way in steps, holds it there and lifts it.</summary>
		private static void Drag(Vector3 from, Vector3 to)
		{
			Touch(from, TouchPhase.Began);
			for (var i = 1; i <= 8; i++) Touch(Vector3.Lerp(from, to, i / 8f), TouchPhase.Moved);
			Host.Step(15);
			Touch(to, TouchPhase.Ended);
		}

		/// <summary>A finger moved through the points, one a frame, then lifted.</summary>
		private static void Swipe(params Vector3[] points)
		{
			Touch(points[0], TouchPhase.Began);
			foreach (var p in points.Skip(1)) Touch(p, TouchPhase.Moved);
			Touch(points[points.Length - 1], TouchPhase.Ended);
		}

		/// <summary>Where an eased move back ends: the ease is sampled a frame's step past its end.</summary>
		private static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.1f;

		private static string[] Names(Transform parent) => Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i)).Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();

		[Fact]
		public void PieIsMadeStageByStageFedAndWashingIsAskedFor()
		{
			Timer.AddTimerFromNow(GameAsset.Cow, 600); // fed earlier: the Cat is the last one hungry, so feeding it opens the next level
			Play("ApplePie");
			var apple = Product(GameAsset.Apple);
			var cheese = Product(GameAsset.Cheese);
			var plate0 = Pie.Plates[0].transform.position;
			var plate1 = Pie.Plates[1].transform.position;
			Assert.Equal(new object[] { -2f, 2f, false }, new object[] { plate0.x, plate1.x, Pie.Plates[2].gameObject.activeSelf });

			// Select: the products in the recipe's order; one out of turn goes back to its shelf.
			var shelf = cheese.transform.position;
			Drag(shelf, plate0);
			Host.RunFor(1);
			Assert.True(Near(shelf, cheese.transform.position));
			Drag(apple.transform.position, plate0);
			Drag(cheese.transform.position, plate1);
			Assert.False(apple.gameObject.activeSelf || cheese.gameObject.activeSelf);

			// Dough: the flour goes into the tray, which shows the dough.
			Assert.True(Host.RunUntil(() => Product(GameAsset.Flour).gameObject.activeInHierarchy, 2));
			Drag(Product(GameAsset.Flour).transform.position, TrayPlace);
			Assert.True(Host.RunUntil(() => Stage == PieCookingStage.Prepare, 10));
			Assert.True(Pie.Tray.transform.Find("Dough").gameObject.activeSelf);

			// Prepare: the apple is cut along both lines, the cheese rubbed on the grater.
			var board = Pie.Board.transform.position;
			Drag(plate0, board);
			Assert.True(Pie.CutScreen.gameObject.activeSelf);
			foreach (var x in new[] { -0.5f, 0.5f }) Swipe(new Vector3(x, 2.5f), new Vector3(x, 1f), new Vector3(x, -0.5f));
			Assert.True(Host.RunUntil(() => Pie.Plates[0].PrepareComleted, 10));
			Assert.Null(Object.FindObjectOfType<CuttingItemController>());
			Drag(plate1, board);
			var grater = Object.FindObjectOfType<GraterObjectController>().transform.position;
			Swipe(new[] { grater }.Concat(Enumerable.Range(0, 8).Select(i => board + new Vector3(i % 2 == 0 ? 0.5f : -0.5f, 0))).ToArray());
			Assert.True(Host.RunUntil(() => Stage == PieCookingStage.Filling, 10));

			// Filling: both plates and the jam go into the tray; the jam's clip calls its event.
			Drag(plate0, TrayPlace);
			Drag(plate1, TrayPlace);
			var jam = Object.FindObjectOfType<FillingItemController>();
			Drag(jam.transform.position, TrayPlace);
			Assert.True(Host.RunUntil(() => jam.GetComponent<Animator>().TriggersSet.Contains("Leak"), 5));
			Host.Call(jam, "FinishObject");
			Assert.Equal(new[] { "AppleLayer(Clone)", "CheeseLayer(Clone)", "JamLayer(Clone)" }, Names(Pie.Tray.transform.Find("Inner")));

			// Cap, baking, decoration.
			Assert.True(Host.RunUntil(() => Stage == PieCookingStage.CapSelect, 5));
			Click(Pie.CapButtons.transform.GetChild(0).gameObject);
			Click(Pie.NextStep.gameObject);
			Assert.True(Host.RunUntil(() => Stage == PieCookingStage.Decorate, 15));
			Assert.Equal(new[] { "ReadyCap" }, Names(Pie.Tray.transform.Find("Lattice(Clone)")));
			Click(Pie.DecoButtons.transform.GetChild(0).gameObject);
			Click(Pie.NextStep.gameObject);
			Assert.Contains("CheeseTopping(Clone)", Names(Pie.Tray.transform));
			Assert.Equal(PieCookingStage.Feeding, Stage);

			// Feeding: the tray dropped away goes back to its place, then the animal eats it.
			Assert.Equal(FeedingPlace, Pie.Tray.transform.position);
			Drag(FeedingPlace, new Vector3(-5, -3));
			Assert.True(Host.RunUntil(() => Near(Pie.Tray.transform.position, TrayPlace) && !Pie.Tray.IsLocked, 5));
			Assert.Equal(PieCookingStage.Feeding, Stage);
			Drag(TrayPlace, AnimalPlace);
			Assert.Equal(new[] { "Feed" }, Pie.Animal.GetComponent<Animator>().TriggersSet);
			Assert.Equal(GameAsset.Pig, FeedGameplayContext.Instance.NewLevel.animal.AnimalId);
			Assert.True(Loaded(Scenes.Washing));
			Assert.Equal(new[] { "Select", "Dough", "Prepare", "Filling", "CapSelect", "Baking", "Decorate", "Feeding", "Complete" }, _stages);
			Assert.Empty(Host.Exceptions);

			// Saved: a later launch finds the cat to wash and resting, and the pig opened.
			Relaunch();
			Launch();
			Assert.Equal(new[] { GameAsset.Cat }, FeedPlayerProgress.Instance.animalsToFeed);
			Assert.Equal(new[] { GameAsset.Cow, GameAsset.Cat, GameAsset.Pig }, FeedPlayerProgress.Instance.openedAnimals);
			Assert.InRange(Timer.TimeRemains(GameAsset.Cat).TotalSeconds, 260, 320);
		}

		[Fact]
		public void FillingDroppedAwayFromTheTrayIsStillToBeAdded()
		{
			Play("BananaPie");
			var plate = Pie.Plates[0].transform.position;
			Drag(Product(GameAsset.Banana).transform.position, plate);
			Assert.True(Host.RunUntil(() => Stage == PieCookingStage.Filling, 10));

			Drag(plate, new Vector3(-5, 0));
			var jam = Object.FindObjectOfType<FillingItemController>();
			Drag(jam.transform.position, TrayPlace);
			Assert.True(Host.RunUntil(() => jam.GetComponent<Animator>().TriggersSet.Contains("Leak"), 5));
			Host.Call(jam, "FinishObject");
			Host.RunFor(3);
			Assert.Equal(PieCookingStage.Filling, Stage);

			Drag(plate, TrayPlace);
			Assert.True(Host.RunUntil(() => Stage == PieCookingStage.CapSelect, 5));
			Assert.Equal(new[] { "JamLayer(Clone)", "BananaLayer(Clone)" }, Names(Pie.Tray.transform.Find("Inner")));
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>The flour as a product that is dragged as a piece: its piece (a child, hidden until touched) has a
		/// sprite selector with no sprites given, which Unity serializes as an empty list, and there is no bubble sprite.</summary>
		private static void FlourAsPiece()
		{
			const string path = "Prefabs/Products/Custom/Pie/" + GameAsset.Flour;
			var info = Resources.Load<GameObject>(path).GetComponent<ProductController>().ProductInfo;
			Host.RegisterResource(path, Host.Prefab(GameAsset.Flour, g =>
			{
				Make.Sprite(g);
				Make.Box(g, 1, 1);
				var piece = Make.Go("Piece", g.transform, default, false);
				Make.Set(piece.AddComponent<PieceSpriteSelector>(), ("_sprites", new Sprite[0]), ("_renderer", Make.Sprite(piece)));
				Make.Set(g.AddComponent<ProductController>(), ("_productInfo", info), ("_usePiece", true), ("_piece", piece), ("_productSoundId", ""), ("_animationAnchor", TrayPlace + Vector3.up));
			}));
		}

		[Fact]
		public void PieceProductIsShownInTheBubbleAndDroppedIntoTheTray()
		{
			Play("ApplePie", FlourAsPiece);
			Drag(Product(GameAsset.Apple).transform.position, Pie.Plates[0].transform.position);
			Drag(Product(GameAsset.Cheese).transform.position, Pie.Plates[1].transform.position);
			var flour = Product(GameAsset.Flour);
			Assert.True(Host.RunUntil(() => flour.gameObject.activeInHierarchy, 2));
			var piece = Host.GetField<GameObject>(flour, "_piece");
			Assert.Same(piece.GetComponent<SpriteRenderer>().sprite, Host.GetField<SpriteRenderer>(Object.FindObjectOfType<BubbleController>(), "productSpriteRenderer").sprite);

			// The piece is dragged onto the tray; its box, which Unity counts to the product's body, enters the tray's.
			Touch(flour.transform.position, TouchPhase.Began);
			for (var i = 1; i <= 8; i++) Touch(Vector3.Lerp(flour.transform.position, TrayPlace, i / 8f), TouchPhase.Moved);
			Host.Call(flour, "OnTriggerEnter2D", Pie.Tray.GetComponent<Collider2D>());
			Touch(TrayPlace, TouchPhase.Ended);
			Assert.True(Host.RunUntil(() => Stage == PieCookingStage.Prepare, 10));
			Assert.False(piece.activeSelf || flour.IsLocked);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void RecipeListsItsFillingAmongAllItsProducts()
		{
			Play("ApplePie");
			var recipe = Host.GetField<PieReceipt>(Pie.Gameplay, "_currentReceipt");
			Assert.Equal(new[] { GameAsset.Flour, GameAsset.Apple, GameAsset.Cheese, GameAsset.Jam }, recipe.AllProducts.Select(p => p.ItemId));
		}

		[Fact]
		public void DecorationPanelFitsItsButtonsAgainWhenMoreComeThanTheViewportHolds()
		{
			Play("ApplePie");
			var panel = Host.GetField<ProductObjectsPanelController>(Pie.Gameplay, "_decoPanel");
			var fitter = Pie.DecoButtons.GetComponent<UnityEngine.UI.ContentSizeFitter>();
			panel.GetComponent<RectTransform>().sizeDelta = new Vector2(250, 100); // a 100-wide button fits, three do not
			panel.SetItems(new List<ProductController> { Product(GameAsset.Cheese) });
			Assert.Equal(new object[] { UnityEngine.UI.ContentSizeFitter.FitMode.Unconstrained, 250f }, new object[] { fitter.horizontalFit, Pie.DecoButtons.GetComponent<RectTransform>().sizeDelta.x });
			panel.SetItems(new[] { GameAsset.Cheese, GameAsset.Apple, GameAsset.Flour }.Select(Product).ToList());
			Assert.Equal(UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize, fitter.horizontalFit);
		}
	}
}
