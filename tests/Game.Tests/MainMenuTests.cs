/*
 * Drives the main menu scene through the test host and checks how animal tiles show hungry,
 * resting and locked states, which popup a tap opens, and how the parental gate, popups, settings
 * and sounds behave. Each test seeds state first, such as PlayerPrefs counters or rest timers,
 * then calls Launch, then acts through the same pointer-click handlers and key presses a user
 * would fire, advancing frames with RunFor, RunUntil or Step before asserting. The helpers find a
 * tile by animal id and a tile's part by child name, and Answer solves the gate from the sum it
 * reads. Most tests end by checking that the host caught no exceptions.
 */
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
		/// <summary>
		/// First throws when no tile carries the id, so a test that names an animal missing from
		/// the menu fails here.
		/// </summary>
		private static AnimalButton Tile(string id) => Object.FindObjectsOfType<AnimalButton>().First(b => b.AnimalId == id);
		/// <summary>
		/// A direct child is tried first, then the same name under Hunger, so the Pie and Porridge
		/// bubbles inside the Hunger part are reached by plain name; when neither exists, the
		/// second Find returns null and reading gameObject throws.
		/// </summary>
		private static GameObject Part(AnimalButton tile, string name) => tile.transform.Find(name)?.gameObject ?? tile.transform.Find("Hunger/" + name).gameObject;
		/// <summary>
		/// The last component in hierarchy order is taken as the topmost popup; the result is null
		/// while no popup of type T is open.
		/// </summary>
		private static T Top<T>() where T : PopupController => PopupContainer.Instance.GetComponentsInChildren<T>().LastOrDefault();
		/// <summary>
		/// A fresh pointer event on the current event system stands for a real tap.
		/// </summary>
		private static void Tap(AnimalButton tile) => tile.OnPointerClick(new PointerEventData(EventSystem.current));
		private static bool Active(AnimalButton tile, string part) => Part(tile, part).activeInHierarchy;
		/// <summary>
		/// The Locker image's sprite is compared by reference with the tile's _simpleLockerSprite
		/// field to tell a plain lock from a premium one.
		/// </summary>
		private static Sprite Locker(AnimalButton tile) => Part(tile, "Locker").GetComponent<UnityEngine.UI.Image>().sprite;

		/// <summary>
		/// A count of 2 under one dish's key makes the next dish the other one: with Feeding at 2
		/// the Cow's bubble shows a pie and Play loads FeedingPie, and with FeedingPie at 2 it
		/// shows porridge and loads Feeding.
		/// </summary>
		[Theory]
		[InlineData("Feeding", "Pie", "FeedingPie")] // two porridges in a row: the next dish is a pie
		[InlineData("FeedingPie", "Porridge", "Feeding")]
		public void TilesShowTheirStateAndPlayLoadsTheHungryAnimalsDishScene(string twiceInARow, string bubble, string scene)
		{
			// Written before Launch so that the menu reads it when it builds the tiles.
			PlayerPrefs.SetInt(twiceInARow, 2);
			// A 300 s rest reads 05:00 only at the very start; after any frames have passed it is
			// below that, so the countdown text starts with 04.
			Timer.AddTimerFromNow(Cat, 300);
			Launch();

			// At a fresh launch the Cow is hungry, the Cat rests on the timer set above and the
			// Pig is locked.
			var hungry = Tile(Cow); var resting = Tile(Cat); var locked = Tile(Pig);
			Assert.True(hungry.IsReady);
			Assert.False(Active(hungry, "Locker") || Active(hungry, "Timer"));
			Assert.True(Active(hungry, "Hunger"));
			Assert.True(Active(hungry, bubble));
			Assert.False(Active(hungry, bubble == "Pie" ? "Porridge" : "Pie"));
			// Only the porridge bubble has a Fill image, and its colour must be the one the Cow's
			// progress gives for porridge.
			if (bubble == "Porridge") Assert.Equal(FeedPlayerProgress.Instance.GetAnimal(Cow).GetPorridgeColor(), Part(hungry, "Porridge/Fill").GetComponent<UnityEngine.UI.Image>().color);
			Assert.False(resting.IsReady || resting.IsLocked);
			Assert.True(Active(resting, "Timer"));
			Assert.StartsWith("04:", Part(resting, "Timer").GetComponentInChildren<UnityEngine.UI.Text>().text);
			Assert.False(Active(resting, "Hunger") || Active(resting, "Locker"));
			Assert.True(locked.IsLocked);
			Assert.True(Active(locked, "Locker"));
			Assert.False(Active(locked, "Timer") || Active(locked, "Hunger"));
			// The same sprite reference means the Pig carries the plain lock, not the premium one.
			Assert.Same(Host.GetField<Sprite>(locked, "_simpleLockerSprite"), Locker(locked));
			// The first hungry tile takes the focus, and the play button acts on the focused tile.
			Assert.Same(hungry, ScrollSnap.Instance.focusedButton);

			Object.FindObjectOfType<PlayButton>().OnPointerClick(null);
			// Scene loading takes several frames, so the test steps until the expected dish scene
			// is active, with a limit of 10.
			Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == scene, 10f));
			// The feeding context must name the focused Cow, not any other animal.
			Assert.Equal(Cow, FeedGameplayContext.Instance.AnimalId);
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>Taps the gate's answer button that is add off its sum (0: as a grown-up answers).</summary>
		private static void Answer(int add)
		{
			// Gate and Press come from the base test: Gate gives the open gate and its sum, and
			// the button name is Answer plus the chosen number, e.g. sum 2 with add 0 presses
			// Answer2.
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

			// A wrong answer: one above the sum when the question is 1+1, one below for any other
			// question.
			Answer(gate.GetComponentInChildren<UnityEngine.UI.Text>().text == "1+1=?" ? 1 : -1);
			Host.RunFor(0.5f);
			// Unity's bool conversion is false for a destroyed object, so this checks that the
			// gate is still alive after the wrong answer.
			Assert.True(gate);
			Assert.Null(Top<FullVersionPopupController>());

			// The right answer destroys the gate and only then opens the full version popup.
			Answer(0);
			Host.RunFor(0.5f);
			Assert.False(gate);
			Assert.NotNull(Top<FullVersionPopupController>());
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>
		/// The Lion is locked behind the full version, while the Cat is only resting; both taps
		/// must open the reward popup for the tapped animal and not the gate.
		/// </summary>
		[Theory]
		[InlineData(Lion)] // locked, in the full version
		[InlineData(Cat)] // resting, no full version: an ad feeds it now
		public void TapOnAPremiumOrRestingAnimalOpensThePremiumPopupForIt(string id)
		{
			Timer.AddTimerFromNow(Cat, 300);
			Launch();
			// A locker sprite that differs from the tile's plain one marks the Lion's lock as
			// premium.
			Assert.NotSame(Host.GetField<Sprite>(Tile(Lion), "_simpleLockerSprite"), Locker(Tile(Lion)));

			Tap(Tile(id));
			Host.RunFor(0.5f);
			var popup = Top<RewardPopupController>();
			Assert.NotNull(popup);
			Assert.Equal(id, Host.GetField<string>(popup, "_animalId"));
			Assert.Null(Top<ParentalDialogController>());
			// FindObjectOfType skips inactive objects, so a false result means the play button is
			// hidden or destroyed while the popup is open.
			Assert.False(Object.FindObjectOfType<PlayButton>());
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>
		/// The Cow rests 600 s and the Cat 300 s, and the Pig is locked, so no tile is playable and
		/// the fed-up popup opens; in both cases the soonest countdown is the Cat's, below 300 s,
		/// so it reads 04, even when the Cow's timer has already run out.
		/// </summary>
		[Theory]
		[InlineData(600)]
		[InlineData(-1)] // the Cow, first in the list, ends its rest before the popup opens
		public void WithEveryAnimalRestingTheFedUpPopupShowsTheSoonestCountdown(int cowSecondsAtOpen)
		{
			Timer.AddTimerFromNow(Cow, 600);
			Timer.AddTimerFromNow(Cat, 300);
			Launch();
			// Set again after Launch but before the popup opens, which happens within the half
			// second run next.
			Timer.AddTimerFromNow(Cow, cowSecondsAtOpen);
			Host.RunFor(0.5f);

			var popup = Top<PopupController>();
			Assert.NotNull(popup.GetComponentInChildren<AllFedUpTimerController>());
			Assert.StartsWith("04:", popup.GetComponentInChildren<UnityEngine.UI.Text>().text);
			// The shadow behind popups stays on while the popup is open.
			Assert.True(PopupContainer.Instance.Shadow.gameObject.activeSelf);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void WithNoTileInFocusThePlayButtonHides()
		{
			Launch();
			// Clearing the focus hides the play button at once, without stepping a frame.
			ScrollSnap.Instance.focusedButton = null;
			Assert.False(Object.FindObjectOfType<PlayButton>());
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>A tap on the popups' background, and the popups that logged a close, in order.</summary>
		private static void TapBackground() => PopupContainer.Instance.GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
		/// <summary>
		/// Only logged events named close are kept, and each one's second parameter becomes a
		/// string such as content=FedUpPopup.
		/// </summary>
		private static string[] Closed() => Firebase.Analytics.FirebaseAnalytics.Logged.Where(e => e.Name == "close").Select(e => e.Parameters[1].ToString()).ToArray();

		[Fact]
		public void ABackgroundTapClosesOnlyThePopupsStillOpen()
		{
			// With both animals resting, the fed-up popup opens on launch.
			Timer.AddTimerFromNow(Cow, 600);
			Timer.AddTimerFromNow(Cat, 300);
			Launch();
			Host.RunFor(0.5f);
			var fedUp = Top<PopupController>();
			TapBackground();
			Assert.False(fedUp);

			// Each background tap must close only the shop then open, so the close log gains one
			// entry per popup and never repeats the fed-up popup already gone.
			for (var i = 0; i < 2; i++) // the shop button, behind the gate, twice
			{
				GameObject.Find("FullVersion").GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
				Answer(0);
				var shop = Top<FullVersionPopupController>();
				Assert.NotNull(shop);
				TapBackground();
				Assert.False(shop);
			}
			Assert.Equal(new[] { "content=FedUpPopup", "content=FullVersionPopup", "content=FullVersionPopup" }, Closed());
			// With every popup closed the shadow is turned off.
			Assert.False(PopupContainer.Instance.Shadow.gameObject.activeSelf);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void EscapeClosesOnlyTheTopPopup()
		{
			// Both animals rest, so the fed-up popup opens first, and the Pig tap then puts the
			// gate on top of it.
			Timer.AddTimerFromNow(Cow, 600);
			Timer.AddTimerFromNow(Cat, 300);
			Launch();
			Host.RunFor(0.5f);
			var fedUp = Top<PopupController>();
			Tap(Tile(Pig));
			Host.RunFor(0.5f);
			var gate = Top<ParentalDialogController>();
			Assert.NotNull(gate);

			// Escape removes only the gate and does not count as an answer, so no full version
			// popup follows.
			Input.PressKey(KeyCode.Escape);
			Host.RunFor(0.5f);
			Assert.False(gate);
			Assert.Null(Top<FullVersionPopupController>());
			Assert.True(fedUp);
			Assert.True(PopupContainer.Instance.Shadow.gameObject.activeSelf);

			Input.PressKey(KeyCode.Escape);
			// Two frames are enough for the second Escape to close the fed-up popup and the
			// shadow.
			Host.Step(2);
			Assert.False(fedUp);
			Assert.False(PopupContainer.Instance.Shadow.gameObject.activeSelf);
			Assert.Empty(Host.Exceptions);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)] // the Pig was fed once for an ad, and the menu locked it again
		public void AfterAFeedingTheNewLevelPopupShowsTheAnimalItOpened(bool pigOpenedForAnAdBefore)
		{
			Timer.AddTimerFromNow(Cat, 300);
			Launch();
			if (pigOpenedForAnAdBefore)
			{
				// Opening the Pig for an ad and loading its feeding then the menu must leave the
				// Pig locked again, as the assert after the two loads shows.
				FeedPlayerProgress.Instance.OpenAnimalForAds(Pig); // as a finished rewarded ad does, and it loads the Pig's feeding
				FeedGameplayContext.Initialize(Pig);
				Assert.True(Load(Player.Scenes.Feeding));
				Assert.True(Load(Player.Scenes.MainMenu));
				Assert.False(FeedPlayerProgress.Instance.IsAnimalOpened(Pig));
			}
			Object.FindObjectOfType<PlayButton>().OnPointerClick(null);
			// The dish may be porridge or pie, so only the start of the scene name is checked.
			Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name.StartsWith("Feeding"), 10f));

			FeedGameplayContext.Instance.CompleteFeeding(120); // as the feeding scene does at its end
			// Feeding the last hungry animal marks the Pig as just opened and unlocked.
			Assert.True(FeedPlayerProgress.Instance.IsAnimalJustOpened(Pig));
			Assert.Equal(AnimalProgress.UnlockType.Unlocked, FeedPlayerProgress.Instance.GetAnimal(Pig).unlockType);
			// The menu is loaded through the level loader, which is where the level popup is
			// shown.
			Project.SceneLoader.LoadScene(Player.Scenes.MainMenu, Player.Scenes.LevelLoader, "ScreenLoader");
			Assert.True(Host.RunUntil(() => Top<LevelPopupController>() != null, 10f));

			var popup = Top<LevelPopupController>();
			// The popup shows level 3, the Pig's, with Honey as the first new product.
			Assert.Equal("3", popup.transform.Find("Level").GetComponent<UnityEngine.UI.Text>().text);
			Assert.True(popup.transform.Find("Products1").gameObject.activeSelf);
			Assert.Equal(Honey, popup.transform.Find("Products1/Name0").GetComponent<UnityEngine.UI.Text>().text);
			// The just-opened flag is cleared once the popup has shown it, so the popup appears a
			// single time.
			Assert.False(FeedPlayerProgress.Instance.IsAnimalJustOpened(Pig));
			Assert.True(Tile(Pig).IsReady);
			// The fed Cow now rests and shows its timer.
			Assert.True(Active(Tile(Cow), "Timer"));
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>The settings button pressed: the settings show once the gate is answered.</summary>
		private static MusicSoundSwitch OpenSettings()
		{
			var settings = Object.FindObjectOfType<MusicSoundSwitch>();
			settings.GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
			Host.RunFor(0.5f);
			// The settings button only opens the gate; the settings stay hidden until the gate is
			// answered.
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
			// Rate closes the settings and raises the gate again, and the store page opens only
			// after the answer.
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
			// Star children count from zero, so Star1 is two stars: the vote popup closes with no
			// gate, while Star3, four stars, leads to the gate and then the store.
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
			// The swap buttons are hidden while the settings show, and come back once Escape
			// closes them.
			Assert.False(settings.SwapButtons.activeSelf);

			settings.MusicButton.onClick.Invoke();
			// The music button stores its mute as 1 under music_mute.
			Assert.Equal(1, PlayerPrefs.GetInt("music_mute"));
			Input.PressKey(KeyCode.Escape);
			Host.Step(2);
			Assert.False(settings.SettingsPopup.activeSelf);
			Assert.True(settings.SwapButtons.activeSelf);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void MutingSoundInTheSettingsSilencesTheIdleVoiceThatPlays()
		{
			Launch();
			var settings = OpenSettings();
			var idle = SoundManager.Instance.IdleSource;
			// The menu starts its idle voice only after a delay, hence the wait of up to 5.
			Assert.True(Host.RunUntil(() => idle.isPlaying, 5f)); // the menu's idle voice, after its delay
			settings.SoundButton.onClick.Invoke();
			Assert.Equal(1, PlayerPrefs.GetInt("sound_mute"));
			Assert.True(idle.mute);
			Assert.Empty(Host.Exceptions);
		}

		/// <summary>The launch with the sound manager's editor data changed by edit before its Start.</summary>
		private static SoundManager LaunchWithSounds(System.Action<SoundManager> edit)
		{
			// The hook runs on the scene's SoundManager before its Start, so Start reads the
			// edited data.
			Launch(Player.Scenes.MainMenu, () => edit(Object.FindObjectOfType<SoundManager>()));
			return SoundManager.Instance;
		}

		[Fact]
		public void AnActionWithOnlyAnSfxVoicePlaysThatVoice()
		{
			// An action with no sfx and no voice ids but one sfx voice, id 2, must play the clip
			// named 00002_en on the voice source.
			var sound = LaunchWithSounds(s => s.DefaultSoundsInfo.Actions = s.DefaultSoundsInfo.Actions
				.Append(new SceneActionSounds { ActionName = "moo", Sfx = new int[0], VoiceIds = new int[0], SfxVoice = new[] { 2 } }).ToArray());
			sound.PlaySound("moo");
			Assert.Equal("00002_en", sound.VoiceSource.clip.name);
			Assert.True(sound.VoiceSource.isPlaying);
		}

		[Fact]
		public void MenuMusicStartsWhenTheFirstSceneSoundEntryHasNoMusic()
		{
			// A Splash entry with no music is put first in the scene list; the menu's own music,
			// clip 00001, must still start after one frame.
			var sound = LaunchWithSounds(s => s.ScenesSoundInfo = s.ScenesSoundInfo.Prepend(Player.Make.Asset<SceneSoundInfo>("Splash",
				("MusicInScene", new int[0]), ("voiceIdle", new int[0]), ("sfxIdle", new int[0]), ("Actions", new SceneActionSounds[0]), ("Timer", 10f))).ToArray());
			Host.Step();
			Assert.True(sound.MusicSource.isPlaying);
			Assert.Equal("00001", sound.MusicSource.clip.name);
			Assert.Empty(Host.Exceptions);
		}
	}
}
