// Stand-in for UnityEngine's runtime services (Unity is the host and is not rebuilt): yield
// instructions, Time driven by the player loop, Debug written to the console and to
// Application.logMessageReceived, Application, PlayerPrefs kept in a file under
// persistentDataPath, JsonUtility over public and [SerializeField] fields, Resources read from the
// game's Resources folder, ScriptableObject and TextAsset, and the attributes the scripts carry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour Owner;
		internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
		internal readonly IEnumerator Root;
		internal readonly string MethodName;
		internal object Waiting;
		internal bool Done;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Owner = owner; Root = routine; Stack.Push(routine);
			var n = routine.GetType().Name;
			MethodName = n.StartsWith("<") ? n.Substring(1, n.IndexOf('>') - 1) : n;
		}
		internal void Stop() { Done = true; Owner._coroutines.Remove(this); }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		public float waitTime { get; set; }
		private float _due = -1;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (_due < 0) _due = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < _due) return true;
				_due = -1;
				return false;
			}
		}
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> _p;
		public WaitUntil(Func<bool> predicate) { _p = predicate; }
		public override bool keepWaiting => !_p();
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> _p;
		public WaitWhile(Func<bool> predicate) { _p = predicate; }
		public override bool keepWaiting => _p();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool _done;
		internal float _progress;
		public virtual bool isDone => _done;
		public virtual float progress => _progress;
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;
		internal void Complete() { _done = true; _progress = 1f; completed?.Invoke(this); }
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float smoothDeltaTime => deltaTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad => time - _levelLoadTime;
		public static int frameCount { get; private set; }
		private static float _levelLoadTime;
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
		}
		internal static void LevelLoaded() => _levelLoadTime = time;
		internal static void Reset() { time = deltaTime = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = _levelLoadTime = 0; frameCount = 0; timeScale = 1; }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static bool isDebugBuild => true;
		private static void Write(LogType type, object message, string stack = "")
		{
			var text = message?.ToString() ?? "Null";
			Console.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
			Application.RaiseLog(text, stack, type);
		}
		public static void Log(object message) => Write(LogType.Log, message);
		public static void Log(object message, Object context) => Write(LogType.Log, message);
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
		public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
		public static void LogError(object message) => Write(LogType.Error, message, Environment.StackTrace);
		public static void LogError(object message, Object context) => Write(LogType.Error, message, Environment.StackTrace);
		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), Environment.StackTrace);
		public static void LogException(Exception e) => Write(LogType.Exception, $"{e.GetType().Name}: {e.Message}", e.StackTrace ?? "");
		public static void LogException(Exception e, Object context) => LogException(e);
		public static void Assert(bool condition, string message = null) { if (!condition) Write(LogType.Assert, message ?? "Assertion failed"); }
		public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float d = 0) { }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English = 10, Russian = 30, German = 15, French = 14, Spanish = 34, Unknown = 42 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		internal static void RaiseLog(string c, string s, LogType t) { logMessageReceived?.Invoke(c, s, t); logMessageReceivedThreaded?.Invoke(c, s, t); }

		private static string _persistent;
		/// <summary>Folder of PlayerPrefs and saved files; the environment variable UNITY_PERSISTENT_DATA_PATH moves it.</summary>
		public static string persistentDataPath
		{
			get => _persistent ??= Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") is string p && p.Length > 0 ? p
				: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityPlayer");
			set { _persistent = value; PlayerPrefs.Reload(); }
		}
		public static string dataPath => AppContext.BaseDirectory;
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static string temporaryCachePath => Path.GetTempPath();
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isMobilePlatform => false;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string version { get; set; } = "1.0";
		public static string productName { get; set; } = "Game";
		public static string companyName { get; set; } = "Company";
		public static string identifier { get; set; } = "com.company.game";
		public static string bundleIdentifier => identifier;
		public static string unityVersion => "2019.4";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;
		public static int loadedLevel => SceneManagement.SceneManager.GetActiveScene().buildIndex;
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); Debug.Log("OpenURL: " + url); }
		public static bool Quitting { get; private set; }
		public static void Quit() { Quitting = true; Debug.Log("Application.Quit"); }
		public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
		public static AsyncOperation LoadLevelAsync(string name) => SceneManagement.SceneManager.LoadSceneAsync(name);
		public static AsyncOperation LoadLevelAsync(int index) => SceneManagement.SceneManager.LoadSceneAsync(index);
		public static AsyncOperation LoadLevelAdditiveAsync(string name) => SceneManagement.SceneManager.LoadSceneAsync(name, SceneManagement.LoadSceneMode.Additive);
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, object> _values;
		private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
		private static Dictionary<string, object> Values
		{
			get
			{
				if (_values != null) return _values;
				_values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var p in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)))
						_values[p.Key] = p.Value is long l ? (object)(int)l : p.Value is double d ? (float)d : p.Value;
				return _values;
			}
		}
		internal static void Reload() => _values = null;
		private static void Set(string key, object value) { Values[key] = value; Save(); }
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
		}
	}

	public static class JsonUtility
	{
		private sealed class UnityContract : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type t)
			{
				var list = new List<MemberInfo>();
				for (var b = t; b != null && b != typeof(object) && b != typeof(Object) && b != typeof(ScriptableObject); b = b.BaseType)
					list.InsertRange(0, b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => (f.IsPublic && !f.IsNotSerialized) || f.GetCustomAttribute<SerializeField>() != null)
						.Where(f => !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
				return list;
			}
			// Unity's serializer calls no constructor with parameters: a class without a parameterless one is made bare.
			protected override JsonObjectContract CreateObjectContract(Type t)
			{
				var c = base.CreateObjectContract(t);
				if (c.DefaultCreator == null && !t.IsAbstract) c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				return c;
			}
			protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization s)
			{
				var p = base.CreateProperty(m, s);
				p.Readable = p.Writable = true;
				return p;
			}
		}
		private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityContract(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			NullValueHandling = NullValueHandling.Include,
		};
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (typeof(ScriptableObject).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			return JsonConvert.DeserializeObject(json, type, Settings);
		}
		public static void FromJsonOverwrite(string json, object target) => JsonConvert.PopulateObject(json, target, Settings);
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type);
			Host.FindMethod(type, "Awake")?.Invoke(so, null);
			Host.FindMethod(type, "OnEnable")?.Invoke(so, null);
			return so;
		}
	}

	public class TextAsset : Object
	{
		private readonly byte[] _bytes;
		public TextAsset(string text) { _bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }
		public string text => System.Text.Encoding.UTF8.GetString(_bytes);
		public byte[] bytes => _bytes;
	}

	/// <summary>Assets are looked up first among those the host registered, then as files under the
	/// folder Resources beside the program: a TextAsset from any file of that name, a ScriptableObject
	/// from a .json file of its serialized fields (one that refers to another asset holds its path).</summary>
	public static class Resources
	{
		public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type type)
		{
			if (Host.ResourceRegistry.TryGetValue(path, out var asset) && type.IsInstanceOfType(asset)) return (Object)asset;
			var file = FindFile(path);
			if (file == null) return null;
			if (type.IsAssignableFrom(typeof(TextAsset)) && (type == typeof(TextAsset) || !file.EndsWith(".json")))
				return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
			if (typeof(ScriptableObject).IsAssignableFrom(type) && file.EndsWith(".json"))
			{
				var json = File.ReadAllText(file);
				var typeName = Newtonsoft.Json.Linq.JObject.Parse(json).Value<string>("$type");
				var actual = typeName == null ? type : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null) ?? type;
				if (actual.IsAbstract) return null;
				var so = ScriptableObject.CreateInstance(actual);
				JsonUtility.FromJsonOverwrite(json, so);
				foreach (var p in Newtonsoft.Json.Linq.JObject.Parse(json).Properties())
					if (p.Value.Type == Newtonsoft.Json.Linq.JTokenType.String && actual.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo f && typeof(Object).IsAssignableFrom(f.FieldType))
						f.SetValue(so, Load((string)p.Value, f.FieldType));
				so.name = Path.GetFileNameWithoutExtension(file);
				return so;
			}
			return null;
		}
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var list = Host.ResourceRegistry.Where(p => p.Key == path || p.Key.StartsWith(path.TrimEnd('/') + "/")).Select(p => p.Value).OfType<T>().ToList();
			var dir = Path.Combine(Root, path);
			if (Directory.Exists(dir))
				foreach (var f in Directory.GetFiles(dir).OrderBy(f => f))
					if (Load(Path.GetRelativePath(Root, Path.ChangeExtension(f, null)).Replace('\\', '/'), typeof(T)) is T t) list.Add(t);
			return list.ToArray();
		}
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
		public static void UnloadAsset(Object o) { }
		private static string FindFile(string path)
		{
			var full = Path.Combine(Root, path);
			var dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			return Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault();
		}
	}

	public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
	[AttributeUsage(AttributeTargets.Method)]
	public class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeLoadType loadType { get; }
		public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { loadType = t; }
	}
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int a, int b) { } }
	[AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int l) { } }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
	[AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
	[AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string name) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type t) { m_Type0 = t; }
		public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
		public RequireComponent(Type t, Type t1, Type t2) { m_Type0 = t; m_Type1 = t1; m_Type2 = t2; }
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string old) { } }
}
