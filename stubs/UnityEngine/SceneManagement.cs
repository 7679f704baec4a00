// Stand-in for UnityEngine.SceneManagement (Unity is the host and is not rebuilt): scenes are
// loaded at the start of the next frame, as Unity does; a single load destroys the objects of the
// scenes before it, except those kept with DontDestroyOnLoad. A scene's contents are built by the
// builder that the host registered under its name (Host.RegisterScene); a scene with none loads empty.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Serializable]
	public struct Scene
	{
		internal Scene(int handle, string name, int buildIndex) { this.handle = handle; this.name = name; this.buildIndex = buildIndex; }
		public int handle { get; }
		public string name { get; }
		public int buildIndex { get; }
		public bool isLoaded { get { var h = handle; return h != 0 && SceneManagement.SceneManager.Loaded.Any(s => s.handle == h); } }
		public bool IsValid() => handle != 0;
		public int rootCount => GetRootGameObjects().Length;
		public GameObject[] GetRootGameObjects()
		{
			var h = handle;
			return Host.Objects.Where(g => g && g.transform.parent == null && g.scene.handle == h).ToArray();
		}
		public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
		public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
		public override bool Equals(object o) => o is Scene s && s.handle == handle;
		public override int GetHashCode() => handle;
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		private sealed class Pending { public string Name; public LoadSceneMode Mode; public AsyncOperation Op; }
		private static readonly List<Pending> Queue = new List<Pending>();
		internal static readonly List<Scene> Loaded = new List<Scene>();
		private static Scene _active;
		private static Scene? _building;
		private static int _nextHandle;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		public static int sceneCount => Loaded.Count;
		public static int sceneCountInBuildSettings => Host.SceneNames.Count;
		public static Scene GetActiveScene() => _building ?? _active;
		/// <summary>
		/// Always returns true and switches the scene, even to one that is not loaded; Unity
		/// returns false for such a scene.
		/// </summary>
		public static bool SetActiveScene(Scene s) { var old = _active; _active = s; activeSceneChanged?.Invoke(old, s); return true; }
		public static Scene GetSceneAt(int i) => Loaded[i];
		public static Scene GetSceneByName(string name) => Loaded.FirstOrDefault(s => s.name == name);

		public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
		public static void LoadScene(string name, LoadSceneMode mode) => Queue.Add(new Pending { Name = name, Mode = mode });
		public static void LoadScene(int index) => LoadScene(Host.SceneNames[index]);
		public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(int index) => LoadSceneAsync(Host.SceneNames[index]);
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			Queue.Add(new Pending { Name = name, Mode = mode, Op = op });
			return op;
		}
		/// <summary>
		/// The scene is unloaded inside this call, and the operation comes back already complete;
		/// Unity unloads it over later frames.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(string name)
		{
			var s = GetSceneByName(name);
			foreach (var go in s.GetRootGameObjects()) Host.DestroyNow(go);
			Loaded.Remove(s);
			sceneUnloaded?.Invoke(s);
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}

		internal static void Reset()
		{
			Queue.Clear(); Loaded.Clear(); _building = null;
			sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
			_active = new Scene(++_nextHandle, "Boot", -1);
			Loaded.Add(_active);
		}

		static SceneManager() => Reset();

		/// <summary>Called by the loop at the start of a frame. An async load takes a frame to reach
		/// 0.9, then waits for allowSceneActivation, holding back the loads queued after it.</summary>
		internal static void ProcessLoads()
		{
			while (Queue.Count > 0)
			{
				var p = Queue[0];
				if (p.Op != null && p.Op._progress < 0.9f) { p.Op._progress = 0.9f; return; }
				if (p.Op != null && !p.Op.allowSceneActivation) return;
				Queue.RemoveAt(0);
				Load(p.Name, p.Mode);
				p.Op?.Complete();
			}
		}

		private static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (var s in Loaded.ToArray())
				{
					foreach (var go in s.GetRootGameObjects()) Host.DestroyNow(go);
					sceneUnloaded?.Invoke(s);
				}
				Loaded.Clear();
			}
			var scene = new Scene(++_nextHandle, name, Host.SceneNames.IndexOf(name));
			Loaded.Add(scene);
			if (mode == LoadSceneMode.Single) { var old = _active; _active = scene; activeSceneChanged?.Invoke(old, scene); }
			var builder = Host.SceneBuilder(name);
			if (builder == null) Debug.Log($"Scene '{name}' loaded (no contents on this host)");
			_building = scene;
			try { Host.Build(() => builder?.Invoke()); }
			finally { _building = null; }
			Time.LevelLoaded();
			sceneLoaded?.Invoke(scene, mode);
			Host.SendToAll("OnLevelWasLoaded", scene.buildIndex);
		}
	}
}
