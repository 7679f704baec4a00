// Stand-in for Unity's Java bridge (UnityEngine.AndroidJavaClass): this host is not Android, so there is no
// Java class behind it; calls are logged and kept in Calls (cleared by Host.Reset()), and answer nothing
// (default value).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaClass
	{
		public static readonly List<string> Calls = new List<string>();
		private readonly string _className;

		static AndroidJavaClass() { Host.ResetHooks += () => Calls.Clear(); }

		public AndroidJavaClass(string className)
		{
			_className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Record(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			Record(methodName, args);
			return default(T);
		}

		private void Record(string methodName, object[] args)
		{
			string call = _className + "." + methodName + "(" + string.Join(", ", args) + ")";
			Calls.Add(call);
			Debug.Log("AndroidJavaClass (not on Android): " + call);
		}
	}
}
