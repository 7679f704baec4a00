// Stand-in for UnityEngine.Events (Unity is the host and is not rebuilt): events whose listeners
// are added and removed at run time and called in order by Invoke.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		private List<System.Delegate> _listeners = new List<System.Delegate>();
		private protected void Add(System.Delegate d) => _listeners.Add(d);
		private protected void Remove(System.Delegate d) => _listeners.Remove(d);
		private protected System.Delegate[] Listeners => _listeners.ToArray();
		public void RemoveAllListeners() => _listeners.Clear();
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);
		public void Invoke() { foreach (UnityAction a in Listeners) a(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Listeners) a(arg0); }
	}
}
