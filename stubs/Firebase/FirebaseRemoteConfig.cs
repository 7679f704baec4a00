// Stand-in for Firebase Remote Config (Firebase.RemoteConfig): there is no server, so a fetch completes
// at once with success and fetches the defaults the code set, overlaid by ServerValues (what the
// console holds; set by the host or a test); activation makes them the values answered.
// Host.Reset() (a new launch) forgets the fetched and active values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
	public enum LastFetchStatus { Success, Failure, Pending }
	public enum FetchFailureReason { Error, Throttled }

	public sealed class ConfigInfo
	{
		public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
		public FetchFailureReason LastFetchFailureReason { get; internal set; }
		public DateTime FetchTime { get; internal set; }
		public DateTime ThrottledEndTime { get; internal set; }
	}

	public struct ConfigValue
	{
		private readonly object _value;

		internal ConfigValue(object value) { _value = value; }

		public string StringValue => _value is bool b ? (b ? "true" : "false") : Convert.ToString(_value, CultureInfo.InvariantCulture) ?? "";
		public bool BooleanValue => StringValue == "true" || StringValue == "1";
		public long LongValue => long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : 0;
		public double DoubleValue => double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0;
	}

	public static class FirebaseRemoteConfig
	{
		private static readonly Dictionary<string, object> _defaults = new Dictionary<string, object>();
		private static Dictionary<string, object> _fetched;
		private static Dictionary<string, object> _active = new Dictionary<string, object>();

		public static ConfigInfo Info { get; private set; } = new ConfigInfo();
		public static readonly Dictionary<string, object> ServerValues = new Dictionary<string, object>();

		static FirebaseRemoteConfig()
		{
			UnityEngine.Host.ResetHooks += () => { _defaults.Clear(); _fetched = null; _active = new Dictionary<string, object>(); Info = new ConfigInfo(); };
		}

		public static void SetDefaults(IDictionary<string, object> defaults)
		{
			_defaults.Clear();
			foreach (var pair in defaults)
				_defaults[pair.Key] = pair.Value;
		}

		public static Task FetchAsync()
		{
			_fetched = new Dictionary<string, object>(_defaults);
			foreach (var pair in ServerValues)
				_fetched[pair.Key] = pair.Value;
			Info.LastFetchStatus = LastFetchStatus.Success;
			Info.FetchTime = DateTime.Now;
			return Task.CompletedTask;
		}

		public static bool ActivateFetched()
		{
			if (_fetched == null)
				return false;
			_active = _fetched;
			_fetched = null;
			return true;
		}

		public static ConfigValue GetValue(string key)
		{
			return new ConfigValue(_active.TryGetValue(key, out var v) ? v : _defaults.TryGetValue(key, out v) ? v : null);
		}
	}
}
