using System.Linq;
using Core.Gameplay;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static Player.GameAsset;

namespace Game.Tests
{
	public class MainMenuTests : HostTest
	{
		private static AnimalButton Tile(string id) => Object.FindObjectsOfType<AnimalButton>().First(b => b.AnimalId == id);
		private static GameObject Part(AnimalButton tile, string name) => tile.transform.Find(name)?.gameObject ?? tile.transform.Find("Hunger/" + name).gameObject;
		private static T Top<T>() where T : PopupController => PopupContainer.Instance.GetComponentsInChildren<T>().LastOrDefault();
		private static void Tap(AnimalButton tile) => tile.OnPointerClick(new PointerEventData(EventSystem.current));
		private static bool Active(AnimalButton tile, string part) => Part(tile, part).activeInHierarchy;
		private static Sprite Locker(AnimalButton tile) => Part(tile, "Locker").GetComponent<UnityEngine.UI.Image>().sprite;

		[Theory]
		[InlineData("Feeding", "Pie", "FeedingPie")] // two porridges in a row: the next dish is a pie
		[InlineData("FeedingPie", "Porridge", "Feeding")]
		public void TilesShowTheirStateAndPlayLoadsTheHungryAnimalsDishScene(string twiceInARow, string bubble, string scene)
		{
			PlayerPrefs.SetInt(twiceInARow, 2);
			Timer.AddTimerFromNow(Cat, 300);
			Launch();

			var hungry = Tile(Cow); var resting = Tile(Cat); var locked = Tile(Pig);
			Assert.True(hungry.IsReady);
			Assert.False(Active(hungry, "Locker") || Active(hungry, "Timer"));
			Assert.True(Active(hungry, "Hunger"));
			Assert.True(Active(hungry, bubble));
			Assert.False(Active(hungry, bubble == "Pie" ? "Porridge" : "Pie"));
			if (bubble == "Porridge") Assert.Equal(FeedPlayerProgress.Instance.GetAnimal(Cow).GetPorridgeColor(), Part(hungry, "Porridge/Fill").GetComponent<UnityEngine.UI.Image>().color);
			Assert.False(resting.IsReady || resting.IsLocked);
			Assert.True(Active(resting, "Timer"));
			Assert.StartsWith("04:", Part(resting, "Timer").GetComponentInChildren<UnityEngine.UI.Text>().text);
			Assert.False(Active(resting, "Hunger") || Active(resting, "Locker"));
			Assert.True(locked.IsLocked);
			Assert.True(Active(locked, "Locker"));
			Assert.False(Active(locked, "Timer") || Active(locked, "Hunger"));
			Assert.Same(Host.GetField<Sprite>(locked, "_simpleLockerSprite"), Locker(locked));
			Assert.Same(hungry, ScrollSnap.Instance.focusedButton);

			Object.FindObjectOfType<PlayButton>().OnPointerClick(null);
			Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == scene, 10f));
			Assert.Equal(Cow, FeedGameplayContext.Instance.AnimalId);
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>Taps the gate's answer button that is add off its sum (0: as a grown-up answers).</summary>
		private static void Answer(int add)
		{
			var (gate, sum) = Gate();
			Press(gate, "Answer" + (sum + add));
		}

		[Fact]
		public void LockedAnimalTapPassesTheParentalGateToTheFullVersionPopup()
		{
			Launch();
			Tap(Tile(Pig));
			Host.RunFor(0.5f);
			var gate = Top<ParentalDialogController>();
			Assert.NotNull(gate);

			Answer(gate.GetComponentInChildren<UnityEngine.UI.Text>().text == "1+1=?" ? 1 : -1);
			Host.RunFor(0.5f);
			Assert.True(gate);
			Assert.Null(Top<FullVersionPopupController>());

			Answer(0);
			Host.RunFor(0.5f);
			Assert.False(gate);
			Assert.NotNull(Top<FullVersionPopupController>());
			Assert.Empty(Host.Exceptions);
		}

		[Theory]
		[InlineData(Lion)] // locked, in the full version
		[InlineData(Cat)] // resting, no full version: an ad feeds it now
		public void TapOnAPremiumOrRestingAnimalOpensThePremiumPopupForIt(string id)
		{
			Timer.AddTimerFromNow(Cat, 300);
			Launch();
			Assert.NotSame(Host.GetField<Sprite>(Tile(Lion), "_simpleLockerSprite"), Locker(Tile(Lion)));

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
			Timer.AddTimerFromNow(Cow, 600);
			Timer.AddTimerFromNow(Cat, 300);
			Launch();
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
			Timer.AddTimerFromNow(Cow, 600);
			Timer.AddTimerFromNow(Cat, 300);
			Launch();
			Host.RunFor(0.5f);
			var fedUp = Top<PopupController>();
			Tap(Tile(Pig));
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
			Timer.AddTimerFromNow(Cat, 300);
			Launch();
			Object.FindObjectOfType<PlayButton>().OnPointerClick(null);
			Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name.StartsWith("Feeding"), 10f));

			FeedGameplayContext.Instance.CompleteFeeding(120); // as the feeding scene does at its end
			Project.SceneLoader.LoadScene(Player.Scenes.MainMenu, Player.Scenes.LevelLoader, "ScreenLoader");
			Assert.True(Host.RunUntil(() => Top<LevelPopupController>() != null, 10f));

			var popup = Top<LevelPopupController>();
			Assert.Equal("3", popup.transform.Find("Level").GetComponent<UnityEngine.UI.Text>().text);
			Assert.True(popup.transform.Find("Products1").gameObject.activeSelf);
			Assert.Equal(Honey, popup.transform.Find("Products1/Name0").GetComponent<UnityEngine.UI.Text>().text);
			Assert.False(FeedPlayerProgress.Instance.IsAnimalJustOpened(Pig));
			Assert.True(Tile(Pig).IsReady);
			Assert.True(Active(Tile(Cow), "Timer"));
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>The settings button pressed: the settings show once the gate is answered.</summary>
		private static MusicSoundSwitch OpenSettings()
		{
			var settings = Object.FindObjectOfType<MusicSoundSwitch>();
			settings.GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
			Host.RunFor(0.5f);
			Assert.False(settings.SettingsPopup.activeSelf);
			Answer(0);
			Assert.True(settings.SettingsPopup.activeSelf);
			return settings;
		}

		[Fact]
		public void RateInSettingsOpensTheStorePageBehindTheGate()
		{
			Launch();
			var settings = OpenSettings();
			Press(settings.SettingsPopup.transform, "Rate");
			Assert.False(settings.SettingsPopup.activeSelf);
			Host.RunFor(0.5f);
			Assert.Empty(Host.OpenedUrls);
			Answer(0);
			Assert.Equal(new[] { "https://store.example/app" }, Host.OpenedUrls);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void VoteWithTwoStarsClosesWithFourOpensTheStoreBehindTheGate()
		{
			Launch();
			PopupManager.Instance.AddPopupToQueue(PopupManager.TPopupType.Vote, null, true);
			Host.RunFor(0.5f);
			var vote = Top<VotingController>();
			Press(vote, "Star1");
			Assert.False(vote);
			Assert.Null(Top<ParentalDialogController>());

			PopupManager.Instance.AddPopupToQueue(PopupManager.TPopupType.Vote, null, true);
			Host.RunFor(0.5f);
			vote = Top<VotingController>();
			Press(vote, "Star3");
			Host.RunFor(0.5f);
			Assert.Empty(Host.OpenedUrls);
			Answer(0);
			Assert.Equal(new[] { "https://store.example/app" }, Host.OpenedUrls);
			Assert.True(vote.OkEnabled.activeSelf);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void SettingsOpenBehindTheGateAndEscapeClosesThem()
		{
			Launch();
			var settings = OpenSettings();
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
