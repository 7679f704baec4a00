using System.Linq;
using Core.Gameplay;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.PieScene;

namespace Game.Tests
{
	public class PieTests : HostTest
	{
		/// <summary>A tap on a UI button a frame after the last change, as a user's would come.</summary>
		private static void Click(GameObject button)
		{
			Host.Step();
			button.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData(null));
		}

		/// <summary>Where an eased move back ends: the ease is sampled a frame's step past its end.</summary>
		private static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.1f;

		private static string[] Names(Transform parent) => Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i)).Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();

		[Fact]
		public void PieIsMadeStageByStageFedAndWashingIsAskedFor()
		{
			var pie = Boot();
			pie.Play("Cat", pie.ApplePie);
			var apple = pie.Product(pie.Apple);
			var cheese = pie.Product(pie.Cheese);
			var plate0 = pie.Plates[0].transform.position;
			var plate1 = pie.Plates[1].transform.position;
			Assert.Equal(new object[] { -2f, 2f, false }, new object[] { plate0.x, plate1.x, pie.Plates[2].gameObject.activeSelf });

			// Select: the products in the recipe's order; one out of turn goes back to its shelf.
			var shelf = cheese.transform.position;
			Drag(shelf, plate0);
			Host.RunFor(1);
			Assert.True(Near(shelf, cheese.transform.position));
			Drag(apple.transform.position, plate0);
			Drag(cheese.transform.position, plate1);
			Assert.False(apple.gameObject.activeSelf || cheese.gameObject.activeSelf);

			// Dough: the flour goes into the tray, which shows the dough.
			Assert.True(Host.RunUntil(() => pie.Product(pie.Flour).gameObject.activeInHierarchy, 2));
			Drag(pie.Product(pie.Flour).transform.position, TrayPlace);
			Assert.True(Host.RunUntil(() => pie.Stage == PieCookingStage.Prepare, 10));
			Assert.True(pie.Tray.transform.Find("Dough").gameObject.activeSelf);

			// Prepare: the apple is cut along both lines, the cheese rubbed on the grater.
			var board = pie.Board.transform.position;
			Drag(plate0, board);
			Assert.True(pie.CutScreen.gameObject.activeSelf);
			foreach (var x in new[] { -0.5f, 0.5f }) Swipe(new Vector3(x, 2.5f), new Vector3(x, 1f), new Vector3(x, -0.5f));
			Assert.True(Host.RunUntil(() => pie.Plates[0].PrepareComleted, 10));
			Assert.Null(Object.FindObjectOfType<CuttingItemController>());
			Drag(plate1, board);
			var grater = Object.FindObjectOfType<GraterObjectController>().transform.position;
			Swipe(new[] { grater }.Concat(Enumerable.Range(0, 8).Select(i => board + new Vector3(i % 2 == 0 ? 0.5f : -0.5f, 0))).ToArray());
			Assert.True(Host.RunUntil(() => pie.Stage == PieCookingStage.Filling, 10));

			// Filling: both plates and the jam go into the tray; the jam's clip calls its event.
			Drag(plate0, TrayPlace);
			Drag(plate1, TrayPlace);
			var jam = Object.FindObjectOfType<FillingItemController>();
			Drag(jam.transform.position, TrayPlace);
			Assert.True(Host.RunUntil(() => jam.GetComponent<Animator>().TriggersSet.Contains("Leak"), 5));
			Host.Call(jam, "FinishObject");
			Assert.Equal(new[] { "AppleLayer(Clone)", "CheeseLayer(Clone)", "JamLayer(Clone)" }, Names(pie.Tray.transform.Find("Inner")));

			// Cap, baking, decoration.
			Assert.True(Host.RunUntil(() => pie.Stage == PieCookingStage.CapSelect, 5));
			Click(pie.CapButtons.transform.GetChild(0).gameObject);
			Click(pie.NextStep.gameObject);
			Assert.True(Host.RunUntil(() => pie.Stage == PieCookingStage.Decorate, 15));
			Assert.Equal(new[] { "ReadyCap" }, Names(pie.Tray.transform.Find("Lattice(Clone)")));
			Click(pie.DecoButtons.transform.GetChild(0).gameObject);
			Click(pie.NextStep.gameObject);
			Assert.Contains("CheeseTopping(Clone)", Names(pie.Tray.transform));
			Assert.Equal(PieCookingStage.Feeding, pie.Stage);

			// Feeding: the tray dropped away goes back to its place, then the animal eats it.
			Assert.Equal(FeedingPlace, pie.Tray.transform.position);
			Drag(FeedingPlace, new Vector3(-5, -3));
			Assert.True(Host.RunUntil(() => Near(pie.Tray.transform.position, TrayPlace) && !pie.Tray.IsLocked, 5));
			Assert.Equal(PieCookingStage.Feeding, pie.Stage);
			Drag(TrayPlace, AnimalPlace);
			Assert.Equal(new[] { "Feed" }, pie.Animal.GetComponent<Animator>().TriggersSet);
			Assert.Equal("Dog", FeedGameplayContext.Instance.NewLevel.animal.AnimalId);
			Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Washing" && Project.SceneLoader.CurrentRequest.IsDone, 10));
			Assert.Equal(new[] { "Select", "Dough", "Prepare", "Filling", "CapSelect", "Baking", "Decorate", "Feeding", "Complete" }, pie.Stages);
			Assert.Empty(Host.Exceptions);

			// Saved: a later launch finds the cat to wash and resting, and the dog opened.
			Relaunch();
			Boot();
			Assert.Equal(new[] { "Cat" }, FeedPlayerProgress.Instance.animalsToFeed);
			Assert.Equal(new[] { "Cat", "Dog" }, FeedPlayerProgress.Instance.openedAnimals);
			Assert.InRange(Timer.TimeRemains("Cat").TotalSeconds, 100, 160);
		}

		[Fact]
		public void FillingDroppedAwayFromTheTrayIsStillToBeAdded()
		{
			var pie = Boot();
			pie.Play("Cat", pie.BananaPie);
			var plate = pie.Plates[0].transform.position;
			Drag(pie.Product(pie.Banana).transform.position, plate);
			Assert.True(Host.RunUntil(() => pie.Stage == PieCookingStage.Filling, 10));

			Drag(plate, new Vector3(-5, 0));
			var jam = Object.FindObjectOfType<FillingItemController>();
			Drag(jam.transform.position, TrayPlace);
			Assert.True(Host.RunUntil(() => jam.GetComponent<Animator>().TriggersSet.Contains("Leak"), 5));
			Host.Call(jam, "FinishObject");
			Host.RunFor(3);
			Assert.Equal(PieCookingStage.Filling, pie.Stage);

			Drag(plate, TrayPlace);
			Assert.True(Host.RunUntil(() => pie.Stage == PieCookingStage.CapSelect, 5));
			Assert.Equal(new[] { "JamLayer(Clone)", "BananaLayer(Clone)" }, Names(pie.Tray.transform.Find("Inner")));
			Assert.Empty(Host.Exceptions);
		}
	}
}
