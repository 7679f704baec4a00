/*
 * Tests behaviour that depends on the device: the language picked from the system language and
 * kept once chosen, which sound sources play and whether mutes are kept, reminders scheduled on
 * pause, a bonus tied to the device model, log copying with four fingers, and progress across
 * restarts. Each test sets the device properties before Launch. Relaunch between launches resets
 * statics while PlayerPrefs and saved files stay, which stands for the game being killed and
 * started again.
 */
using System;
using System.Linq;
using Core.Gameplay;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Player.GameAsset;

namespace Game.Tests
{
	public class DeviceTests : HostTest
	{
		/// <summary>
		/// First component of type T whose object has the given name; First throws when none
		/// matches.
		/// </summary>
		private static T Named<T>(string name) where T : Component => UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
		/// <summary>
		/// Unity's GetComponentsInChildren skips inactive objects by default, so only popups active
		/// under the container count.
		/// </summary>
		private static T[] Shown<T>() where T : PopupController => PopupContainer.Instance.GetComponentsInChildren<T>();

		public override void Dispose()
		{
			// The platform is static, and one test switches it to Android; resetting it keeps the
			// next test off Android.
			Application.platform = RuntimePlatform.LinuxPlayer;
			base.Dispose();
		}

		// ---------- language ----------
		private static void AssertLanguage(string code, string name, string next)
		{
			var language = UnityEngine.Object.FindObjectOfType<ChangeLanguage>();
			Assert.Equal(code, LanguageManager.Instance.LoadedLanguage);
			Assert.Equal(name, Named<Text>("LANGUAGE_NAME").text);
			Assert.Equal(next, Named<Text>("NEXT_LANGUAGE_NAME").text);
			// The flag must be the sprite of the single icon entry whose code matches the loaded
			// language.
			Assert.Same(language.IconsInfo.IcosInfos.Single(i => i.LanguageCode == code).FlagSprite, language.LanguageIcon.overrideSprite);
		}

		[Fact]
		public void LanguageStartsAsTheDeviceAndTheChosenOneIsKept()
		{
			Application.systemLanguage = SystemLanguage.Russian;
			Launch();
			AssertLanguage("ru", "Русский", "English");

			// After the switch, a relaunch on a Russian device still starts in English: the saved
			// choice wins over the device.
			Named<Button>("en").OnPointerClick(null);
			AssertLanguage("en", "English", "Русский");

			Relaunch();
			Application.systemLanguage = SystemLanguage.Russian;
			Launch();
			AssertLanguage("en", "English", "Русский");
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ADeviceLanguageWithNoFilesStartsOnTheFirstListed()
		{
			// German has no language files, so the game falls back to English, the first listed
			// language.
			Application.systemLanguage = SystemLanguage.German;
			Launch();
			AssertLanguage("en", "English", "Русский");
		}

		// ---------- sound ----------
		private static SoundManager Sound => SoundManager.Instance;

		[Fact]
		public void SoundPlaysSceneMusicActionsVoiceAndIdleAndTheMuteChoiceIsKept()
		{
			Application.systemLanguage = SystemLanguage.Russian;
			Launch();
			Assert.Equal("00001", Sound.MusicSource.clip.name);
			Assert.True(Sound.MusicSource.isPlaying);
			// MusicSoundSwitch greets with the default list's action.
			Assert.Equal(new[] { "00003" }, Sound.SfxSource.PlayedOneShots.Select(c => c.name));

			Named<Button>("Settings").OnPointerClick(null);
			// The settings click plays one more one-shot, making two, and starts the Russian voice
			// clip.
			Assert.Equal(2, Sound.SfxSource.PlayedOneShots.Count);
			Assert.Equal("00002_ru", Sound.VoiceSource.clip.name);
			Assert.True(Sound.VoiceSource.isPlaying);
			// Idle: no Russian clip, so the English one.
			Assert.True(Host.RunUntil(() => Sound.IdleSource.isPlaying, 4));
			Assert.Equal("00004_en", Sound.IdleSource.clip.name);

			// Two steps let the new scene load and its music start.
			SceneManager.LoadScene(Player.Scenes.Feeding);
			Host.Step(2);
			Assert.Equal("00005", Sound.MusicSource.clip.name);
			Assert.True(Sound.MusicSource.isPlaying);
			SceneManager.LoadScene(Player.Scenes.MainMenu);
			Host.Step(2);

			var settings = UnityEngine.Object.FindObjectOfType<MusicSoundSwitch>();
			// Invoking the listeners directly mutes sound and music. After that a settings click
			// plays no one-shot, and both prefs store 1.
			settings.SoundButton.onClick.Invoke();
			settings.MusicButton.onClick.Invoke();
			Assert.Same(settings.SoundOff, settings.SoundImage.overrideSprite);
			Assert.True(Sound.MusicSource.mute);
			var played = Sound.SfxSource.PlayedOneShots.Count;
			Named<Button>("Settings").OnPointerClick(null);
			Assert.Equal(played, Sound.SfxSource.PlayedOneShots.Count);
			Assert.Equal(1, PlayerPrefs.GetInt("sound_mute"));
			Assert.Equal(1, PlayerPrefs.GetInt("music_mute"));

			Relaunch();
			Launch();
			// The kept mutes are applied at start: music does not play and no greeting one-shot is
			// heard.
			Assert.True(Sound.SoundMute && Sound.MusicMute && Sound.SfxSource.mute && Sound.MusicSource.mute);
			Assert.False(Sound.MusicSource.isPlaying);
			Assert.Empty(Sound.SfxSource.PlayedOneShots);
			settings = UnityEngine.Object.FindObjectOfType<MusicSoundSwitch>();
			Assert.Same(settings.MusicOff, settings.MusicImage.overrideSprite);
			Assert.Empty(Host.Exceptions);
		}

		// ---------- notifications ----------
		[Fact]
		public void RemindersAreScheduledInTheGamesLanguageOnPauseAndCancelledOnResumeAndStart()
		{
			Application.systemLanguage = SystemLanguage.Russian;
			Launch();
			// Pausing schedules ten reminders at 2, 4 … 20 days (i = 1 gives 2, i = 10 gives 20)
			// plus one at 7 days, titled in the game's language. Delays are rounded to whole days.
			Host.Pause(true);
			var hungry = "Зверята проголодались! Приходи их покормить.";
			Assert.Equal(Enumerable.Range(1, 10).Select(i => (hungry, 2 * i)).Append(("Мы соскучились! Заходи поиграть.", 7)),
				LocalNotification.Scheduled.Select(n => (n.Title, (int)Math.Round(n.Delay.TotalDays))));

			// Resuming cancels them all. Pausing again schedules the same 11, and their ids are
			// kept for comparison.
			Host.Pause(false);
			Assert.Empty(LocalNotification.Scheduled);
			Host.Pause(true);
			var left = LocalNotification.Scheduled.Select(n => n.Id).ToList();
			Assert.Equal(11, left.Count);

			// The game is killed in the background; the next start cancels what it left.
			Relaunch();
			Launch();
			Assert.Empty(LocalNotification.Scheduled);
			// The new start cancels exactly the ids left behind, in the same order.
			Assert.Equal(left, LocalNotification.Cancelled);
			Assert.Empty(Host.Exceptions);
		}

		// ---------- device bonus ----------
		[Fact]
		public void AMatchingDeviceUnlocksTheBonusOnceWithItsPopup()
		{
			// This model earns the bonus: the popup shows within 2 seconds, the Pig and Honey open
			// without the Pig marked as newly opened, and BonusId is saved as 1.
			SystemInfo.deviceModel = "Acme KT-200";
			Launch();
			Assert.True(Host.RunUntil(() => Shown<BonusAnimalPopupController>().Length > 0, 2));
			var popup = Shown<BonusAnimalPopupController>().Single();
			Assert.True(popup.gameObject.activeInHierarchy);
			Assert.Equal("A gift for KidTab Two owners!", Host.GetField<Text>(popup, "_text").text);
			Assert.True(FeedPlayerProgress.Instance.IsAnimalOpened(Pig));
			Assert.True(FeedPlayerProgress.Instance.IsProductOpened(Honey));
			Assert.False(FeedPlayerProgress.Instance.IsAnimalJustOpened(Pig));
			Assert.Equal(1, PlayerPrefs.GetInt(Player.Kept.BonusId));

			Relaunch();
			SystemInfo.deviceModel = "Acme KT-200";
			Launch();
			Host.RunFor(1);
			// On the same device a second launch shows no popup, and the bonus stays unlocked.
			Assert.Empty(Shown<BonusAnimalPopupController>());
			Assert.True(FeedPlayerProgress.Instance.IsAnimalOpened(Pig));
			Assert.True(FeedPlayerProgress.Instance.IsProductOpened(Honey));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void AnOtherDeviceGetsNoBonus()
		{
			// A model without the matching suffix gets no popup and no saved key.
			SystemInfo.deviceModel = "Acme KT";
			Launch();
			Host.RunFor(1);
			Assert.Empty(Shown<BonusAnimalPopupController>());
			Assert.False(FeedPlayerProgress.Instance.IsAnimalOpened(Pig));
			Assert.False(PlayerPrefs.HasKey(Player.Kept.BonusId));
		}

		// ---------- log capture ----------
		private static string[] Copies() => AndroidJavaClass.Calls.Where(c => c.StartsWith("jp.ne.donuts.uniclipboard.Clipboard.setText(")).ToArray();

		private static void Fingers(int count)
		{
			// Touches are spaced 100 pixels apart along x, all in the Began phase, and held for
			// one frame.
			Input.SetTouches(Enumerable.Range(0, count).Select(i => new Touch { position = new Vector2(100 * i, 100), phase = TouchPhase.Began }).ToArray());
			Host.Step();
		}

		[Fact]
		public void FourFingersCopyTheLogAtMostOnceInFourSeconds()
		{
			Application.platform = RuntimePlatform.Android;
			// On Android the copy goes through the native clipboard call recorded by
			// AndroidJavaClass.Calls.
			Host.RunInitializers(typeof(Galsavel.LogCapture.LogCapture).Assembly, true);
			Host.Step();
			Debug.Log("feeding started");
			Debug.LogError("plate lost");
			Fingers(3);
			// Three fingers copy nothing, even after ten more frames.
			Host.Step(10);
			Assert.Empty(Copies());

			Fingers(4);
			var copy = Assert.Single(Copies());
			Assert.Contains("---- Dump log from: ", copy);
			// The dump lists each message in order with its type, followed by the stack trace
			// header.
			Assert.Matches(@"\[Log \d+\D\d\d \(\d+\)\]: feeding started\n\[Error [^\n]*\]: plate lost\n------ Stack trace: -----\n", copy);
			// With four fingers held, the next copy waits 4 seconds: none yet at 3.9 seconds, a
			// second by 4.1.
			Host.RunFor(3.9f);
			Assert.Single(Copies());
			Host.RunFor(0.2f);
			Assert.Equal(2, Copies().Length);

			// With the fingers lifted, no more copies come.
			Input.SetTouches();
			Host.RunFor(5);
			Assert.Equal(2, Copies().Length);
		}

		[Fact]
		public void OffAndroidFourFingersCopyTheLogToTheSystemClipboard()
		{
			// Emptied first, so the Contains check proves a fresh copy went to the system
			// clipboard.
			GUIUtility.systemCopyBuffer = "";
			Host.RunInitializers(typeof(Galsavel.LogCapture.LogCapture).Assembly, true);
			Host.Step();
			Debug.Log("feeding started");
			Fingers(4);
			Assert.Contains("]: feeding started\n", GUIUtility.systemCopyBuffer);
			Assert.Empty(Copies());
		}

		// ---------- saved progress ----------
		[Fact]
		public void ProgressOutlivesARestartAndTheSecondLaunchOffersTheFullVersionOnce()
		{
			Launch();
			Assert.Equal(1, PlayerPrefs.GetInt("RunCount"));
			// The Cat rests; a feeding of the Cow ends (it opens the Pig), then its plate is washed.
			Timer.AddTimerFromNow(Cat, 300);
			FeedGameplayContext.Initialize(Cow);
			FeedGameplayContext.Instance.CompleteFeeding(600);
			Assert.True(FeedPlayerProgress.Instance.IsAnimalNeedWashing(Cow));
			FeedPlayerProgress.Instance.ResetAnimalsToWash();
			Host.RunFor(1);
			// No full-version offer on the first run.
			Assert.Empty(Shown<FullVersionPopupController>());
			Host.Quit();

			Relaunch();
			Launch();
			Assert.Equal(2, PlayerPrefs.GetInt("RunCount"));
			Assert.True(FeedPlayerProgress.Instance.IsAnimalOpened(Pig));
			Assert.False(FeedPlayerProgress.Instance.IsAnimalNeedWashing(Cow));
			// The Cow's 600-second timer survives the restart; 560 allows for time spent running.
			Assert.InRange(Timer.TimeRemains(Cow).TotalSeconds, 560, 600);
			// The offer shows on the second run only; the third run shows none.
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
