// The start: does what Unity does when the game is launched, on a device that has granted the
// storage permission, and no more. It runs the [RuntimeInitializeOnLoadMethod] methods, starts the
// stand-in servers and points the code's server addresses at them, loads the first scene (the
// consent scene, which goes on to the splash) and runs the player loop until the scene list that
// AppLoader asked for has loaded; then it prints what the menu shows, a line for each animal's tile.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			using var servers = Servers.StubServer.Start();
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("STUB_URL_MAP")))
				Environment.SetEnvironmentVariable("STUB_URL_MAP", servers.UrlMap);

			UniAndroidPermission.Granted.Add(AndroidPermission.WRITE_EXTERNAL_STORAGE); // this host: a device on which storage is granted
			var game = typeof(AppInitializer).Assembly;
			Scenes.Register();
			Host.RunInitializers(game, beforeSceneLoad: true);
			SceneManager.LoadScene(Scenes.Consent);
			Host.Step();
			Host.RunInitializers(game, beforeSceneLoad: false);

			var loaded = Host.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.MainMenu
				&& Project.SceneLoader.CurrentRequest.IsDone, 120f);
			Host.Step(2);
			foreach (var tile in UnityEngine.Object.FindObjectsOfType<AnimalButton>())
				Console.WriteLine($"{tile.AnimalId}: " + (tile.IsLocked ? "locked" : !tile.IsReady ? "resting"
					: "hungry, wants " + FeedPlayerProgress.Instance.GetAnimal(tile.AnimalId).dishType.ToString().ToLower()));
			Host.Quit();
			Console.WriteLine($"Loaded scene: {SceneManager.GetActiveScene().name}");
			return loaded ? 0 : 1;
		}
	}
}
