using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class BootTests : ServedTest
	{
		/// <summary>A launch as the Player's: the consent scene, which goes on to the splash.</summary>
		private static void Start() => SceneManager.LoadScene(Scenes.Consent);

		/// <summary>
		/// The active scene's name alone is not enough, because the loader's current request must
		/// also report done before the menu counts as loaded.
		/// </summary>
		private static bool MenuLoaded() => SceneManager.GetActiveScene().name == Scenes.MainMenu && Project.SceneLoader.CurrentRequest.IsDone;

		[Fact]
		public void SplashLoadsTheMenuWithATileForEachAnimalTheOpenOnesHungry()
		{
			Start();

			Assert.True(Host.RunUntil(MenuLoaded, 30f));
			Assert.Equal(Scenes.SplashRequest, Project.SceneLoader.CurrentRequest.Title);
			Assert.Equal(1f, Project.SceneLoader.CurrentRequest.Progress);
			// One more frame runs so that the menu's scripts have had a frame before the tiles are
			// read.
			Host.Step();
			var tiles = Object.FindObjectsOfType<AnimalButton>();
			// The tiles must come back in the settings' animal order, because the two sequences
			// are compared element by element.
			Assert.Equal(GameplaySettings.Instance.feedGameplaySettings.animals.Select(a => a.AnimalId), tiles.Select(t => t.AnimalId));
			Assert.Equal(new[] { GameAsset.Cow, GameAsset.Cat }, tiles.Where(t => t.IsReady).Select(t => t.AnimalId));
			Assert.Equal(new[] { GameAsset.Pig, GameAsset.Lion }, tiles.Where(t => t.IsLocked).Select(t => t.AnimalId));
			Assert.Single(Object.FindObjectsOfType<SoundManager>());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void AListOfScenesLoadsThemAllInPlaceOfTheOldOne()
		{
			// The host starts with no scene, so the two scenes come only from this one request,
			// and the first of them must end up active.
			Launch(scene: null);
			var request = Project.SceneLoader.LoadScenes(new[] { Scenes.MainMenu, Scenes.LevelLoader });

			Assert.True(Host.RunUntil(() => request.IsDone, 10f));
			Assert.Equal(new[] { Scenes.MainMenu, Scenes.LevelLoader }, Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
			Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void BuildVersionUpdateStepsTheBuildAndDatesItsCode()
		{
			// The date is taken before the update, and the build code is then expected to begin
			// with it in yyMMdd form.
			var today = System.DateTime.UtcNow.ToString("yyMMdd");
			var info = ScriptableObject.CreateInstance<MGProjectBuildInfo>();
			info.UpdateBuildVersion();

			Assert.Equal("1.0.1", info.GetVersionString());
			Assert.StartsWith(today, info.BuildVersionCode.ToString());
		}

		/// <summary>A phone that has not granted storage, on the splash: the explanation shows, the menu waits; it is closed and the phone prompts.</summary>
		private static void SplashOnAPhoneWithoutStorage()
		{
			// The lists are static, so they are emptied to give a phone with nothing granted,
			// nothing marked never-ask and no request recorded.
			UniAndroidPermission.Granted.Clear();
			UniAndroidPermission.NeverAsk.Clear();
			UniAndroidPermission.Requested.Clear();
			Start();

			// Five seconds pass, yet the menu must still wait, because the splash is held by the
			// explanation message.
			Host.RunFor(5f);
			Assert.False(MenuLoaded());
			Assert.Equal("The game needs storage access to save your progress.", MobileNativeMessage.Last.Message);
			MobileNativeMessage.Last.Close();
			Assert.Equal(AndroidPermission.WRITE_EXTERNAL_STORAGE, UniAndroidPermission.Prompt);
		}

		[Fact]
		public void PermissionAllowedAtThePromptPlaysTheVideoAndLoadsTheMenuAndIsNotAskedAgain()
		{
			var video = false;
			// The handler flags playback when a log line starts with the movie call, and the
			// finally removes it from the static event so that later tests do not call it.
			Application.LogCallback listen = (text, _, _) => video |= text.StartsWith("Handheld.PlayFullScreenMovie");
			Application.logMessageReceived += listen;
			try
			{
				SplashOnAPhoneWithoutStorage();
				Host.RunFor(2f);
				Assert.False(video || MenuLoaded());
				UniAndroidPermission.Allow();
				Assert.True(Host.RunUntil(MenuLoaded, 30f));
				Assert.True(video);
			}
			finally { Application.logMessageReceived -= listen; }

			// On the second launch no message shows, and Requested still holds one entry, so the
			// granted permission is remembered and not asked for again.
			Relaunch();
			Start();
			Assert.True(Host.RunUntil(MenuLoaded, 30f));
			Assert.Null(MobileNativeMessage.Last);
			Assert.Single(UniAndroidPermission.Requested);
		}

		[Fact]
		public void MissingPermissionIsExplainedAskedAgainOnRetryAndNeverAfterNeverAsk()
		{
			SplashOnAPhoneWithoutStorage();
			// A plain denial brings the retry dialog, and answering yes requests again, which is
			// the second entry in Requested.
			UniAndroidPermission.Deny(false);
			Assert.Equal("Try again", MobileNativeDialog.Last.Yes);
			MobileNativeDialog.Last.Answer(MNDialogResult.YES);
			Assert.Equal(2, UniAndroidPermission.Requested.Count);
			// Denying with never-ask shows the settings message, and the menu loads only after
			// that message is closed.
			UniAndroidPermission.Deny(true);
			Assert.Equal("You can allow storage access in the phone settings.", MobileNativeMessage.Last.Message);
			Host.RunFor(2f);
			Assert.False(MenuLoaded());
			MobileNativeMessage.Last.Close();
			Assert.True(Host.RunUntil(MenuLoaded, 30f));

			Relaunch();
			Start();
			Assert.True(Host.RunUntil(MenuLoaded, 30f));
			Assert.Null(MobileNativeMessage.Last);
			// Still two requests after the relaunch, so a permission marked never-ask is not
			// requested again.
			Assert.Equal(2, UniAndroidPermission.Requested.Count);
		}
	}
}
