// Stand-in for Firebase Analytics (Firebase.Analytics): events are written with UnityEngine.Debug.Log
// and kept in FirebaseAnalytics.Logged (test hook) while collection is enabled; nothing is sent anywhere.
// Host.Reset() (a new launch) clears it.
using System.Collections.Generic;
using System.Linq;

namespace Firebase.Analytics
{
	public sealed class Parameter
	{
		public readonly string Name;
		public readonly object Value;

		public Parameter(string name, string value) { Name = name; Value = value; }
		public Parameter(string name, long value) { Name = name; Value = value; }

		public override string ToString() { return Name + "=" + Value; }
	}

	public static class FirebaseAnalytics
	{
		public const string ParameterItemCategory = "item_category";
		public const string ParameterContent = "content";
		public const string ParameterValue = "value";

		/// <summary>Test hook: every event logged while collection was enabled, in order.</summary>
		public static readonly List<LoggedEvent> Logged = new List<LoggedEvent>();
		public static bool CollectionEnabled { get; private set; } = true;
		public static string CurrentScreen { get; private set; }

		static FirebaseAnalytics()
		{
			UnityEngine.Host.ResetHooks += () => { Logged.Clear(); CollectionEnabled = true; CurrentScreen = null; };
		}

		public sealed class LoggedEvent
		{
			public string Name;
			public Parameter[] Parameters;
		}

		public static void SetAnalyticsCollectionEnabled(bool enabled)
		{
			CollectionEnabled = enabled;
		}

		public static void SetCurrentScreen(string screenName, string screenClass)
		{
			CurrentScreen = screenName;
			LogEvent("screen_view", new Parameter("screen_name", screenName));
		}

		public static void LogEvent(string name, params Parameter[] parameters)
		{
			if (!CollectionEnabled)
				return;
			Logged.Add(new LoggedEvent { Name = name, Parameters = parameters });
			UnityEngine.Debug.Log("Firebase event: " + name + (parameters.Length > 0 ? " " + string.Join(", ", parameters.Select(p => p.ToString())) : ""));
		}
	}
}
