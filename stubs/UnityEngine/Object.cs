// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour (Unity is the
// host and is not rebuilt): the object model with active state, components found by type or
// interface, Instantiate that clones serialized fields and remaps references inside the tree,
// deferred Destroy, Unity's fake null, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		private static int _nextId;
		internal bool _destroyed;
		internal bool _destroyPending;
		private readonly int _id = ++_nextId;
		private string _name;

		public virtual string name { get => _name ?? ""; set => _name = value; }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() => _id;

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o._destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a._destroyed, bn = ReferenceEquals(b, null) || b._destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object other ? this == other : (o == null && _destroyed);
		public override int GetHashCode() => _id;
		public override string ToString() => $"{name} ({GetType().Name})";

		public static void Destroy(Object obj) => Host.Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) => Host.Destroy(obj, t);
		public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject._scene = Host.DontDestroyScene;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var go in Host.Objects)
			{
				if (!go || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (var c in go._components)
					if (c && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) list.Add(c);
			}
			return list.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, null, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Host.Clone(original, parent, null, null);
		/// <summary>
		/// worldPositionStays is ignored in this stub. In Unity, it decides whether the clone keeps
		/// its world position or its local one under parent.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Host.Clone(original, parent, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Host.Clone(original, null, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Host.Clone(original, parent, position, rotation);
		public static Object Instantiate(Object original) => Host.Clone(original, null, null, null);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _isAsset;
		internal Scene _scene;
		private Transform _transform;

		public GameObject() : this(null) { }
		public GameObject(string name) : this(name, Type.EmptyTypes) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name ?? "New Game Object";
			_scene = Host.BuildingAsset ? default : SceneManagement.SceneManager.GetActiveScene();
			_isAsset = Host.BuildingAsset;
			_transform = new Transform();
			Attach(_transform);
			Host.Register(this);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform => _transform;
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Scene scene => _scene;
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => !_destroyed && !_isAsset && _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);
		public bool CompareTag(string t) => tag == t;

		internal void Attach(Component c)
		{
			c._gameObject = this;
			_components.Add(c);
		}

		internal void ReplaceTransform(Transform t)
		{
			var old = _transform;
			t.CopyFrom(old);
			if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = t;
			foreach (var child in t._children) child._parent = t;
			_components[_components.IndexOf(old)] = t;
			t._gameObject = this;
			_transform = t;
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			var before = activeInHierarchy;
			_activeSelf = value;
			var after = activeInHierarchy;
			if (before != after) Host.ActivationChanged(this, after);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type) && _transform.GetType() != type)
			{
				var rt = (Transform)Activator.CreateInstance(type);
				ReplaceTransform(rt);
				return rt;
			}
			foreach (var req in type.GetCustomAttributes<RequireComponent>(true))
				foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (r != null && GetComponent(r) == null) AddComponent(r);
			var c = (Component)Activator.CreateInstance(type);
			Attach(c);
			Host.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
		public Component GetComponent(string type) => _components.FirstOrDefault(c => !c._destroyed && c.GetType().Name == type);
		public T[] GetComponents<T>() => _components.Where(c => !c._destroyed && c is T).Cast<T>().ToArray();
		public bool TryGetComponent<T>(out T c) { c = GetComponent<T>(); return c != null && !(c is Object o && !o); }
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren<Component>(includeInactive).FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}
		private static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents<T>());
			foreach (var child in go._transform._children.ToArray()) Collect(child.gameObject, list, includeInactive);
		}
		public T GetComponentInParent<T>()
		{
			for (var t = _transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null && !(c is Object o && !o)) return c;
			}
			return default;
		}
		/// <summary>
		/// includeInactive is ignored here, so components on inactive objects are always returned.
		/// Unity leaves them out unless includeInactive is true.
		/// </summary>
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (var t = _transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		/// <summary>
		/// options is not used in this stub. In Unity, RequireReceiver makes it an error when no
		/// component handles the message.
		/// </summary>
		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (var c in _components.OfType<MonoBehaviour>().ToArray()) Host.CallMessage(c, method, value == null ? null : new[] { value });
		}
		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (var c in GetComponentsInChildren<MonoBehaviour>()) Host.CallMessage(c, method, value == null ? null : new[] { value });
		}

		/// <summary>
		/// This stub compares only whole names. Unity also accepts a path such as parent/child.
		/// </summary>
		public static GameObject Find(string name) => Host.Objects.FirstOrDefault(g => g && g.activeInHierarchy && g.name == name);
		public static GameObject FindWithTag(string tag) => Host.Objects.FirstOrDefault(g => g && g.activeInHierarchy && g.tag == tag);
		public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Host.Objects.Where(g => g && g.activeInHierarchy && g.tag == tag).ToArray();
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		internal GameObject _gameObject;
		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject?.transform;
		public override string name { get => _gameObject?.name; set { if (_gameObject != null) _gameObject.name = value; } }
		public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
		public bool CompareTag(string t) => _gameObject.CompareTag(t);
		public T GetComponent<T>() => _gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => _gameObject.GetComponent(type);
		public Component GetComponent(string type) => _gameObject.GetComponent(type);
		public bool TryGetComponent<T>(out T c) => _gameObject.TryGetComponent(out c);
		public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type t, bool includeInactive = false) => _gameObject.GetComponentInChildren(t, includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => _gameObject.GetComponentsInParent<T>(includeInactive);
		public void SendMessage(string method, object value = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => _gameObject.SendMessage(method, value, o);
		public void BroadcastMessage(string method, object value = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => _gameObject.BroadcastMessage(method, value, o);
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (_gameObject != null && _gameObject.activeInHierarchy) Host.EnabledChanged(this, value);
			}
		}
		public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy && !_destroyed;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started;
		internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
		internal readonly List<Host.InvokeEntry> _invokes = new List<Host.InvokeEntry>();

		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Host.FindMethod(GetType(), methodName).Invoke(this, null));
		public Coroutine StartCoroutine(string methodName, object value) => StartCoroutine((IEnumerator)Host.FindMethod(GetType(), methodName).Invoke(this, new[] { value }));
		public void StopCoroutine(Coroutine c) { if (c != null) c.Stop(); }
		public void StopCoroutine(IEnumerator routine) { foreach (var c in _coroutines.ToArray()) if (c.Root == routine) c.Stop(); }
		public void StopCoroutine(string methodName) { foreach (var c in _coroutines.ToArray()) if (c.MethodName == methodName) c.Stop(); }
		public void StopAllCoroutines() { foreach (var c in _coroutines.ToArray()) c.Stop(); }

		public void Invoke(string methodName, float time) => _invokes.Add(new Host.InvokeEntry { Method = methodName, Due = Time.time + time, Repeat = -1 });
		public void InvokeRepeating(string methodName, float time, float repeatRate) => _invokes.Add(new Host.InvokeEntry { Method = methodName, Due = Time.time + time, Repeat = repeatRate });
		public void CancelInvoke() => _invokes.Clear();
		public void CancelInvoke(string methodName) => _invokes.RemoveAll(i => i.Method == methodName);
		public bool IsInvoking() => _invokes.Count > 0;
		public bool IsInvoking(string methodName) => _invokes.Any(i => i.Method == methodName);

		public static void print(object message) => Debug.Log(message);
	}
}
