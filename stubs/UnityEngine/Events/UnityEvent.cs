// Stand-in for UnityEngine.Events (Unity is the host and is not rebuilt): events whose listeners
// are added and removed at run time and called in order by Invoke, after the bindings made in the
// editor (an object and a method by name, set through Host.Bind). As in Unity, RemoveAllListeners
// leaves those bindings, and Instantiate points a binding inside the cloned tree at the clone.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		private sealed class PersistentCall { public Object Target; public string Method; public object[] Args; }
		private List<PersistentCall> _persistent = new List<PersistentCall>();
		private List<System.Delegate> _listeners = new List<System.Delegate>();
		internal void AddPersistent(Object target, string method, object[] args) => _persistent.Add(new PersistentCall { Target = target, Method = method, Args = args });
		private protected void InvokePersistent() { foreach (var c in _persistent.ToArray()) if (c.Target) Host.Call(c.Target, c.Method, c.Args); }
		private protected void Add(System.Delegate d) => _listeners.Add(d);
		private protected void Remove(System.Delegate d) => _listeners.Remove(d);
		private protected System.Delegate[] Listeners => _listeners.ToArray();
		public void RemoveAllListeners() => _listeners.Clear();
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);
		public void Invoke() { InvokePersistent(); foreach (UnityAction a in Listeners) a(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);
		public void Invoke(T0 arg0) { InvokePersistent(); foreach (UnityAction<T0> a in Listeners) a(arg0); }
	}
}
