// Stand-in for Unity Analytics (UnityEngine.Analytics: Analytics, DataPrivacy): nothing is collected or sent.
// The opt-out status and the privacy page address come from the host or a test (DataPrivacy.OptedOut,
// DataPrivacy.PrivacyUrl); with no address set the fetch fails, as it would with no privacy service.
// Answers come on the player loop's next frame, after the fetch call has returned, as from a web request.
using System;
using static UnityEngine.PluginCallback;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static bool enabled { get; set; } = true;

		static Analytics() { Host.ResetHooks += () => enabled = true; }
	}

	public static class DataPrivacy
	{
		public static bool OptedOut;
		public static string PrivacyUrl;

		public static void FetchOptOutStatus(Action<bool> optOutAction)
		{
			Later(() => optOutAction(OptedOut));
		}

		public static void FetchPrivacyUrl(Action<string> success)
		{
			if (string.IsNullOrEmpty(PrivacyUrl))
				Debug.LogWarning("DataPrivacy: no privacy page address");
			else
				Later(() => success(PrivacyUrl));
		}
	}
}
