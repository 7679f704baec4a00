// The host's part of the scenes: Unity's loader would build these objects from the scene files,
// which are editor data and are not written here. Each builder makes the objects that the game's
// scripts expect and sets their serialized fields before Awake, as the loader does.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static class Scenes
	{
		public const string Splash = "Splash";
		public const string MainMenu = "MainMenu";
		public const string SplashRequest = "Splash";

		public static void Register()
		{
			Host.RegisterScene(Splash, () => BuildSplash());
			foreach (var name in new[] { MainMenu, "Feeding", "FeedingPie", "Washing" })
				Host.RegisterScene(name);
		}

		/// <summary>The splash scene: AppInitializer, a disabled AppLoader that asks for the menu, the
		/// progress bar, the background and the sound manager.</summary>
		public static AppInitializer BuildSplash(List<PermissionContainer> permissions = null)
		{
			var loader = new GameObject("AppLoader").AddComponent<AppLoader>();
			loader.enabled = false;
			Host.SetField(loader, "scenesToPreload", new[] { MainMenu });
			Host.SetField(loader, "requestTitle", SplashRequest);

			var progressBar = new GameObject("ProgressBar");
			progressBar.SetActive(false);
			var slider = progressBar.AddComponent<Slider>();
			var progress = progressBar.AddComponent<UiProgressController>();
			Host.SetField(progress, "_requestTitle", SplashRequest);
			Host.SetField(progress, "_slider", slider);

			var soundManager = new GameObject("SoundManager");
			soundManager.SetActive(false);
			var bg = new GameObject("Background");

			var app = new GameObject("AppInitializer").AddComponent<AppInitializer>();
			Host.SetField(app, "videoPath", "splash.mp4");
			Host.SetField(app, "videoDelay", 1.5f);
			Host.SetField(app, "staticSplashDelay", 0.5f);
			Host.SetField(app, "targetAppLoader", loader);
			Host.SetField(app, "progressBar", progressBar);
			Host.SetField(app, "soundManager", soundManager);
			Host.SetField(app, "bg", bg);
			Host.SetField(app, "_permissions", permissions ?? new List<PermissionContainer>());
			return app;
		}
	}
}
