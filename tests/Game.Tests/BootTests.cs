using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class BootTests : HostTest
	{
		private static bool MenuLoaded() => SceneManager.GetActiveScene().name == Scenes.MainMenu && Project.SceneLoader.CurrentRequest.IsDone;

		[Fact]
		public void SplashLoadsTheMenuWithATileForEachAnimalTheOpenOnesHungry()
		{
			SceneManager.LoadScene(Scenes.Splash);

			Assert.True(Host.RunUntil(MenuLoaded, 30f));
			Assert.Equal(Scenes.SplashRequest, Project.SceneLoader.CurrentRequest.Title);
			Assert.Equal(1f, Project.SceneLoader.CurrentRequest.Progress);
			Host.Step();
			var tiles = Object.FindObjectsOfType<AnimalButton>();
			Assert.Equal(GameplaySettings.Instance.feedGameplaySettings.animals.Select(a => a.AnimalId), tiles.Select(t => t.AnimalId));
			Assert.Equal(new[] { GameAsset.Cow, GameAsset.Cat }, tiles.Where(t => t.IsReady).Select(t => t.AnimalId));
			Assert.Equal(new[] { GameAsset.Pig, GameAsset.Lion }, tiles.Where(t => t.IsLocked).Select(t => t.AnimalId));
			Assert.Single(Object.FindObjectsOfType<SoundManager>());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void MissingPermissionIsExplainedAskedAgainOnRetryAndNeverAfterNeverAsk()
		{
			UniAndroidPermission.Granted.Clear();
			UniAndroidPermission.NeverAsk.Clear();
			UniAndroidPermission.Requested.Clear();
			SceneManager.LoadScene(Scenes.Splash);

			Host.RunFor(5f);
			Assert.False(MenuLoaded());
			Assert.Equal("The game needs storage access to save your progress.", MobileNativeMessage.Last.Message);
			MobileNativeMessage.Last.Close();
			Assert.Equal("Try again", MobileNativeDialog.Last.Yes);
			UniAndroidPermission.NeverAsk.Add(AndroidPermission.WRITE_EXTERNAL_STORAGE); // denied for good this time
			MobileNativeDialog.Last.Answer(MNDialogResult.YES);
			Assert.Equal(2, UniAndroidPermission.Requested.Count);
			Assert.Equal("You can allow storage access in the phone settings.", MobileNativeMessage.Last.Message);
			Host.RunFor(2f);
			Assert.False(MenuLoaded());
			MobileNativeMessage.Last.Close();
			Assert.True(Host.RunUntil(MenuLoaded, 30f));

			Relaunch();
			SceneManager.LoadScene(Scenes.Splash);
			Assert.True(Host.RunUntil(MenuLoaded, 30f));
			Assert.Null(MobileNativeMessage.Last);
			Assert.Equal(2, UniAndroidPermission.Requested.Count);
		}
	}
}
