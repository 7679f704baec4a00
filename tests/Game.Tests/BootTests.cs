using System.Collections.Generic;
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
		public void MissingPermissionShowsItsExplanationAndLoadingGoesOnOnceAnswered()
		{
			UniAndroidPermission.Granted.Clear();
			MobileNativeMessage.Last = null;
			UniAndroidPermission.Requested.Clear();
			var storage = new PermissionContainer { Permission = AndroidPermission.WRITE_EXTERNAL_STORAGE, Explanation = "PERMISSION_STORAGE_EXPLANATION", Instruction = "PERMISSION_STORAGE_INSTRUCTION" };
			Host.RegisterScene(Scenes.Splash, () => Scenes.BuildSplash(new List<PermissionContainer> { storage }));
			SceneManager.LoadScene(Scenes.Splash);

			Host.RunFor(5f);
			Assert.False(MenuLoaded());
			var popup = MobileNativeMessage.Last;
			Assert.Equal("The game needs storage access to save your progress.", popup.Message);

			popup.Close();
			Assert.Contains(AndroidPermission.WRITE_EXTERNAL_STORAGE, UniAndroidPermission.Requested);
			MobileNativeDialog.Last.Answer(MNDialogResult.NO);
			Assert.True(Host.RunUntil(MenuLoaded, 30f));
		}
	}
}
