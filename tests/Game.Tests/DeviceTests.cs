using System;
using System.Collections.Generic;
using System.Linq;
using Core.Gameplay;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.DeviceScene;

namespace Game.Tests
{
	public class DeviceTests : HostTest
	{
		public DeviceTests()
		{
			LocalNotification.Scheduled.Clear();
			LocalNotification.Cancelled.Clear();
		}

		public override void Dispose()
		{
			base.Dispose();
			MainMenuScene.ForgetStatics();
			Application.systemLanguage = SystemLanguage.English;
		}

		// ---------- language ----------
		[Fact]
		public void LanguageStartsAsTheDeviceAndTheChosenOneIsKept()
		{
			Application.systemLanguage = SystemLanguage.Russian;
			Launch();
			Assert.Equal("ru", LanguageManager.Instance.LoadedLanguage);
			Assert.Equal("Русский", Last.Name.text);
			Assert.Equal("English", Last.NextName.text);
			Assert.Same(RuFlag, Last.Flag.overrideSprite);

			Last.English.OnPointerClick(null);
			Assert.Equal("English", Last.Name.text);
			Assert.Equal("Русский", Last.NextName.text);
			Assert.Same(EnFlag, Last.Flag.overrideSprite);

			Relaunch();
			Launch();
			Assert.Equal("en", LanguageManager.Instance.LoadedLanguage);
			Assert.Equal("English", Last.Name.text);
			Assert.Same(EnFlag, Last.Flag.overrideSprite);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ADeviceLanguageWithNoFilesStartsOnTheFirstListed()
		{
			Application.systemLanguage = SystemLanguage.German;
			Launch();
			Assert.Equal("en", LanguageManager.Instance.LoadedLanguage);
			Assert.Equal("English", Last.Name.text);
			Assert.Same(EnFlag, Last.Flag.overrideSprite);
		}

		// ---------- sound ----------
		private static SoundManager Sound => SoundManager.Instance;

		private static void SoundLaunch() => Launch(() =>
		{
			var sm = UnityEngine.Object.FindObjectOfType<SoundManager>();
			sm.ScenesSoundInfo = new[] { Sounds(Menu, new[] { 1 }, new[] { 4 }, 3f, Action("tap", new[] { 3 }, new[] { 2 })), Sounds("Feeding", new[] { 5 }, new int[0], 10f) };
			sm.DefaultSoundsInfo = Sounds("Default", new int[0], new int[0], 10f, Action("on_enter_first", new[] { 3 }, new int[0]));
		});

		[Fact]
		public void SoundPlaysSceneMusicActionsVoiceAndIdleAndTheMuteChoiceIsKept()
		{
			Application.systemLanguage = SystemLanguage.Russian;
			Host.RegisterScene("Feeding");
			RegisterClips(("00001", 2f), ("00002_en", 1f), ("00002_ru", 1f), ("00003", 0.5f), ("00004_en", 1f), ("00005", 2f));
			SoundLaunch();
			Assert.Equal("00001", Sound.MusicSource.clip.name);
			Assert.True(Sound.MusicSource.isPlaying);
			// MusicSoundSwitch greets with the default list's action.
			Assert.Equal(new[] { "00003" }, Sound.SfxSource.PlayedOneShots.Select(c => c.name));

			Last.Tap.OnPointerClick(null);
			Assert.Equal(2, Sound.SfxSource.PlayedOneShots.Count);
			Assert.Equal("00002_ru", Sound.VoiceSource.clip.name);
			Assert.True(Sound.VoiceSource.isPlaying);
			// Idle: no Russian clip, so the English one.
			Assert.True(Host.RunUntil(() => Sound.IdleSource.isPlaying, 4));
			Assert.Equal("00004_en", Sound.IdleSource.clip.name);

			SceneManager.LoadScene("Feeding");
			Host.Step(2);
			Assert.Equal("00005", Sound.MusicSource.clip.name);
			Assert.True(Sound.MusicSource.isPlaying);
			SceneManager.LoadScene(Menu);
			Host.Step(2);

			Last.Switch.SoundButton.OnPointerClick(null);
			Last.Switch.MusicButton.OnPointerClick(null);
			Assert.Same(Off, Last.Switch.SoundImage.overrideSprite);
			Assert.True(Sound.MusicSource.mute);
			var played = Sound.SfxSource.PlayedOneShots.Count;
			Last.Tap.OnPointerClick(null);
			Assert.Equal(played, Sound.SfxSource.PlayedOneShots.Count);
			Assert.Equal(1, PlayerPrefs.GetInt("sound_mute"));
			Assert.Equal(1, PlayerPrefs.GetInt("music_mute"));

			Relaunch();
			RegisterClips(("00001", 2f), ("00003", 0.5f));
			SoundLaunch();
			Assert.True(Sound.SoundMute && Sound.MusicMute && Sound.SfxSource.mute && Sound.MusicSource.mute);
			Assert.False(Sound.MusicSource.isPlaying);
			Assert.Empty(Sound.SfxSource.PlayedOneShots);
			Assert.Same(Off, Last.Switch.MusicImage.overrideSprite);
			Assert.Empty(Host.Exceptions);
		}

		// ---------- notifications ----------
		private static void NotificationLaunch() => Launch(() =>
		{
			var bridge = new GameObject("Notifications").AddComponent<NotificationBridge>();
			Host.SetField(bridge, "_config", Reminders(
				new NotificationDesc { Continuous = true, MessageKeys = new[] { "NOTIFICATION_HUNGRY" }, ShowAfterDays = 2 },
				new NotificationDesc { MessageKeys = new[] { "NOTIFICATION_COME_BACK" }, ShowAfterDays = 7 }));
		});

		[Fact]
		public void RemindersAreScheduledInTheGamesLanguageOnPauseAndCancelledOnResumeAndStart()
		{
			Application.systemLanguage = SystemLanguage.Russian;
			NotificationLaunch();
			Host.Pause(true);
			var hungry = "Зверята проголодались! Приходи их покормить.";
			Assert.Equal(Enumerable.Range(1, 10).Select(i => (hungry, 2 * i)).Append(("Мы соскучились! Заходи поиграть.", 7)),
				LocalNotification.Scheduled.Select(n => (n.Title, (int)Math.Round(n.Delay.TotalDays))));

			Host.Pause(false);
			Assert.Empty(LocalNotification.Scheduled);
			Host.Pause(true);
			var left = LocalNotification.Scheduled.Select(n => n.Id).ToList();
			Assert.Equal(11, left.Count);

			// The game is killed in the background; the next start cancels what it left.
			Relaunch();
			LocalNotification.Cancelled.Clear();
			NotificationLaunch();
			Assert.Empty(LocalNotification.Scheduled);
			Assert.Equal(left, LocalNotification.Cancelled);
			Assert.Empty(Host.Exceptions);
		}

		// ---------- device bonus ----------
		private const string BonusFlag = "bonus_tablet";

		private static void BonusLaunch() => Launch(menu: canvas =>
		{
			var bonus = new GameObject("DeviceBonus").AddComponent<DeviceBonus>();
			var settings = GameplaySettings.Instance.feedGameplaySettings;
			Host.SetField(bonus, "_bonusId", BonusFlag);
			Host.SetField(bonus, "_deviceNames", new List<DeviceBonus.DeviceInfo> { Device("KT-1", "KidTab One"), Device("KT-2", "KidTab Two") });
			Host.SetField(bonus, "_animalsToOpen", new List<AnimalSettings> { settings.GetAnimal(PorridgeScene.NextAnimal) });
			Host.SetField(bonus, "_productsToOpen", settings.products.Where(p => p.ItemId == PorridgeScene.NextProduct).ToList());
		});

		[Fact]
		public void AMatchingDeviceUnlocksTheBonusOnceWithItsPopup()
		{
			SystemInfo.deviceModel = "Acme KT-200";
			BonusLaunch();
			Assert.True(Host.RunUntil(() => Shown<BonusAnimalPopupController>().Length > 0, 2));
			var popup = Shown<BonusAnimalPopupController>().Single();
			Assert.True(popup.gameObject.activeInHierarchy);
			Assert.Equal("A gift for KidTab Two owners!", Host.GetField<UnityEngine.UI.Text>(popup, "_text").text);
			Assert.True(FeedPlayerProgress.Instance.IsAnimalOpened(PorridgeScene.NextAnimal));
			Assert.True(FeedPlayerProgress.Instance.IsProductOpened(PorridgeScene.NextProduct));
			Assert.False(FeedPlayerProgress.Instance.IsAnimalJustOpened(PorridgeScene.NextAnimal));
			Assert.Equal(1, PlayerPrefs.GetInt(BonusFlag));

			Relaunch();
			SystemInfo.deviceModel = "Acme KT-200";
			BonusLaunch();
			Host.RunFor(1);
			Assert.Empty(Shown<BonusAnimalPopupController>());
			Assert.True(FeedPlayerProgress.Instance.IsAnimalOpened(PorridgeScene.NextAnimal));
			Assert.True(FeedPlayerProgress.Instance.IsProductOpened(PorridgeScene.NextProduct));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void AnOtherDeviceGetsNoBonus()
		{
			SystemInfo.deviceModel = "Acme KT";
			BonusLaunch();
			Host.RunFor(1);
			Assert.Empty(Shown<BonusAnimalPopupController>());
			Assert.False(FeedPlayerProgress.Instance.IsAnimalOpened(PorridgeScene.NextAnimal));
			Assert.False(PlayerPrefs.HasKey(BonusFlag));
		}

		// ---------- log capture ----------
		private static string[] Copies() => AndroidJavaClass.Calls.Where(c => c.StartsWith("jp.ne.donuts.uniclipboard.Clipboard.setText(")).ToArray();

		private static void Fingers(int count)
		{
			Input.SetTouches(Enumerable.Range(0, count).Select(i => new Touch { position = new Vector2(100 * i, 100), phase = TouchPhase.Began }).ToArray());
			Host.Step();
		}

		[Fact]
		public void FourFingersCopyTheLogAtMostOnceInFourSeconds()
		{
			Host.RunInitializers(typeof(Galsavel.LogCapture.LogCapture).Assembly, true);
			Host.Step();
			Debug.Log("feeding started");
			Debug.LogError("plate lost");
			Fingers(3);
			Host.Step(10);
			Assert.Empty(Copies());

			Fingers(4);
			var copy = Assert.Single(Copies());
			Assert.Contains("---- Dump log from: ", copy);
			Assert.Matches(@"\[Log \d+\D\d\d \(\d+\)\]: feeding started\n\[Error [^\n]*\]: plate lost\n------ Stack trace: -----\n", copy);
			Host.RunFor(3.9f);
			Assert.Single(Copies());
			Host.RunFor(0.2f);
			Assert.Equal(2, Copies().Length);

			Input.SetTouches();
			Host.RunFor(5);
			Assert.Equal(2, Copies().Length);
		}

		// ---------- saved progress ----------
		[Fact]
		public void ProgressOutlivesARestartAndTheSecondLaunchOffersTheFullVersionOnce()
		{
			Launch();
			Assert.Equal(1, PlayerPrefs.GetInt("RunCount"));
			// A feeding of the Cow ends (it opens the Pig), then its plate is washed.
			FeedGameplayContext.Initiazile(PorridgeScene.Animal);
			FeedGameplayContext.Instance.CompleteFeeding(600);
			Assert.True(FeedPlayerProgress.Instance.IsAnimalNeedWashing(PorridgeScene.Animal));
			FeedPlayerProgress.Instance.ResetAnimalsToWash();
			Host.RunFor(1);
			Assert.Empty(Shown<FullVersionPopupController>());
			Host.Quit();

			Relaunch();
			Launch();
			Assert.Equal(2, PlayerPrefs.GetInt("RunCount"));
			Assert.True(FeedPlayerProgress.Instance.IsAnimalOpened(PorridgeScene.NextAnimal));
			Assert.False(FeedPlayerProgress.Instance.IsAnimalNeedWashing(PorridgeScene.Animal));
			Assert.InRange(Timer.TimeRemains(PorridgeScene.Animal).TotalSeconds, 560, 600);
			Assert.True(Host.RunUntil(() => Shown<FullVersionPopupController>().Length > 0, 2));
			Host.Quit();

			Relaunch();
			Launch();
			Assert.Equal(3, PlayerPrefs.GetInt("RunCount"));
			Host.RunFor(1);
			Assert.Empty(Shown<FullVersionPopupController>());
			Assert.Empty(Host.Exceptions);
		}
	}
}
