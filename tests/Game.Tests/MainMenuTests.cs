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
		public override void Dispose() { base.Dispose(); ForgetStatics(); }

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

		[Fact]
		public void WithEveryAnimalRestingTheFedUpPopupShowsTheSoonestCountdown()
		{
			Timer.AddTimerFromNow(Hungry, 600);
			Timer.AddTimerFromNow(Resting, 300);
			Launch(Settings());
			Host.RunFor(0.5f);

			var popup = Top<PopupController>();
			Assert.NotNull(popup.GetComponentInChildren<AllFedUpTimerController>());
			Assert.StartsWith("04:", popup.GetComponentInChildren<UnityEngine.UI.Text>().text);
			Assert.True(PopupContainer.Instance.Shadow.gameObject.activeSelf);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void EscapeClosesOnlyTheTopPopup()
		{
			Timer.AddTimerFromNow(Hungry, 600);
			Timer.AddTimerFromNow(Resting, 300);
			Launch(Settings());
			Host.RunFor(0.5f);
			var fedUp = Top<PopupController>();
			Tap(Tile(Locked));
			Host.RunFor(0.5f);
			var gate = Top<ParentalDialogController>();
			Assert.NotNull(gate);

			Input.PressKey(KeyCode.Escape);
			Host.RunFor(0.5f);
			Assert.False(gate);
			Assert.Null(Top<FullVersionPopupController>());
			Assert.True(fedUp);
			Assert.True(PopupContainer.Instance.Shadow.gameObject.activeSelf);

			Input.PressKey(KeyCode.Escape);
			Host.Step(2);
			Assert.False(fedUp);
			Assert.False(PopupContainer.Instance.Shadow.gameObject.activeSelf);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void AfterAFeedingTheNewLevelPopupShowsTheAnimalItOpened()
		{
			Timer.AddTimerFromNow(Resting, 300);
			Launch(Settings());
			Object.FindObjectOfType<PlayButton>().OnPointerClick(null);
			Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name.StartsWith("Feeding"), 10f));

			FeedGameplayContext.Instance.CompleteFeeding(120); // as the feeding scene does at its end
			Project.SceneLoader.LoadScene("MainMenu", "LevelLoader", "ScreenLoader");
			Assert.True(Host.RunUntil(() => Top<LevelPopupController>() != null, 10f));

			var popup = Top<LevelPopupController>();
			Assert.Equal("3", popup.transform.Find("Level").GetComponent<UnityEngine.UI.Text>().text);
			Assert.True(popup.transform.Find("Products2").gameObject.activeSelf);
			Assert.Equal("berry", popup.transform.Find("Products2/Name0").GetComponent<UnityEngine.UI.Text>().text);
			Assert.False(FeedPlayerProgress.Instance.IsAnimalJustOpened(Locked));
			Assert.True(Tile(Locked).IsReady);
			Assert.True(Active(Tile(Hungry), "Timer"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void SettingsOpenBehindTheGateAndEscapeClosesThem()
		{
			Launch(Settings());
			var settings = Object.FindObjectOfType<MusicSoundSwitch>();
			settings.OpenSettings();
			Host.RunFor(0.5f);
			Assert.False(settings.SettingsPopup.activeSelf);
			Answer(Top<ParentalDialogController>(), 0);
			Assert.True(settings.SettingsPopup.activeSelf);
			Assert.False(settings.SwapButtons.activeSelf);

			settings.MusicButton.onClick.Invoke();
			Assert.Equal(1, PlayerPrefs.GetInt("music_mute"));
			Input.PressKey(KeyCode.Escape);
			Host.Step(2);
			Assert.False(settings.SettingsPopup.activeSelf);
			Assert.True(settings.SwapButtons.activeSelf);
			Assert.Empty(Host.Exceptions);
		}
	}
}
