using System.Collections.Generic;
using Player;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class BootTests : HostTest
	{
		private static void LoadSplash()
		{
			Scenes.Register();
			SceneManager.LoadScene(Scenes.Splash);
			Host.Step();
		}

		[Fact]
		public void SplashLoadsTheMenuAndTheBarReachesTheEnd()
		{
			LoadSplash();
			var slider = Object.FindObjectOfType<AppInitializer>() != null ? null : (Slider)null;

			Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.MainMenu && Project.SceneLoader.CurrentRequest.IsDone, 30f));
			Assert.Equal(Scenes.SplashRequest, Project.SceneLoader.CurrentRequest.Title);
			Assert.Equal(1f, Project.SceneLoader.CurrentRequest.Progress);
			Assert.Empty(Host.Exceptions);
		}
	}
}
