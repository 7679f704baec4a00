using System.Linq;
using Core.Gameplay;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.MainMenuScene;

namespace Game.Tests
{
	public class MainMenuTests : HostTest
	{
		private static void Tap(AnimalButton tile) => tile.OnPointerClick(new PointerEventData(EventSystem.current));
		private static bool Active(AnimalButton tile, string part) => Part(tile, part).activeInHierarchy;

		[Theory]
		[InlineData("Feeding", "Pie", "FeedingPie")] // two porridges in a row: the next dish is a pie
		[InlineData("FeedingPie", "Porridge", "Feeding")]
		public void TilesShowTheirStateAndPlayLoadsTheHungryAnimalsDishScene(string twiceInARow, string bubble, string scene)
		{
			PlayerPrefs.SetInt(twiceInARow, 2);
			Timer.AddTimerFromNow(Resting, 300);
			Launch(Settings());

			var hungry = Tile(Hungry); var resting = Tile(Resting); var locked = Tile(Locked);
			Assert.True(hungry.IsReady);
			Assert.False(Active(hungry, "Locker") || Active(hungry, "Timer"));
			Assert.True(Active(hungry, "Hunger"));
			Assert.True(Active(hungry, bubble));
			Assert.False(Active(hungry, bubble == "Pie" ? "Porridge" : "Pie"));
			if (bubble == "Porridge") Assert.Equal(FeedPlayerProgress.Instance.GetAnimal(Hungry).GetPorridgeColor(), Part(hungry, "Porridge/Fill").GetComponent<UnityEngine.UI.Image>().color);
			Assert.False(resting.IsReady || resting.IsLocked);
			Assert.True(Active(resting, "Timer"));
			Assert.StartsWith("04:", Part(resting, "Timer").GetComponentInChildren<UnityEngine.UI.Text>().text);
			Assert.False(Active(resting, "Hunger") || Active(resting, "Locker"));
			Assert.True(locked.IsLocked);
			Assert.True(Active(locked, "Locker"));
			Assert.False(Active(locked, "Timer") || Active(locked, "Hunger"));
			Assert.Same(SimpleLocker, Part(locked, "Locker").GetComponent<UnityEngine.UI.Image>().sprite);
			Assert.Same(hungry, ScrollSnap.Instance.focusedButton);

			var play = Object.FindObjectOfType<PlayButton>();
			play.OnPointerClick(null);
			Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == scene, 10f));
			Assert.Equal(Hungry, FeedGameplayContext.Instance.AnimalId);
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>Answers the gate's sum as a grown-up would: taps the button with that number.</summary>
		private static void Answer(ParentalDialogController gate, int add)
		{
			var sum = gate.GetComponentInChildren<UnityEngine.UI.Text>().text.TrimEnd('=', '?').Split('+').Sum(int.Parse);
			Host.Call(gate.transform.Find("Answer" + (sum + add)).GetComponent<ParentalDialogButton>(), "OnClick");
		}

		[Fact]
		public void LockedAnimalTapPassesTheParentalGateToTheFullVersionPopup()
		{
			Launch(Settings());
			Tap(Tile(Locked));
			Host.RunFor(0.5f);
			var gate = Top<ParentalDialogController>();
			Assert.NotNull(gate);

			Answer(gate, gate.GetComponentInChildren<UnityEngine.UI.Text>().text == "1+1=?" ? 1 : -1);
			Host.RunFor(0.5f);
			Assert.True(gate);
			Assert.Null(Top<FullVersionPopupController>());

			Answer(gate, 0);
			Host.RunFor(0.5f);
			Assert.False(gate);
			Assert.NotNull(Top<FullVersionPopupController>());
			Assert.Empty(Host.Exceptions);
		}

		[Theory]
		[InlineData(Premium)] // locked, in the full version
		[InlineData(Resting)] // resting, no full version: an ad feeds it now
		public void TapOnAPremiumOrRestingAnimalOpensThePremiumPopupForIt(string id)
		{
			Timer.AddTimerFromNow(Resting, 300);
			Launch(Settings(withPremium: true));
			Assert.Same(PremiumLocker, Part(Tile(Premium), "Locker").GetComponent<UnityEngine.UI.Image>().sprite);

			Tap(Tile(id));
			Host.RunFor(0.5f);
			var popup = Top<RewardPopupController>();
			Assert.NotNull(popup);
			Assert.Equal(id, Host.GetField<string>(popup, "_animalId"));
			Assert.Null(Top<ParentalDialogController>());
			Assert.False(Object.FindObjectOfType<PlayButton>());
			Assert.Empty(Host.Exceptions);
		}
	}
}
