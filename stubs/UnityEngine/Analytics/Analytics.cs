// Stand-in for Unity Analytics (UnityEngine.Analytics: Analytics, DataPrivacy): nothing is collected or sent.
// The opt-out status and the privacy page address come from the host or a test (DataPrivacy.OptedOut,
// DataPrivacy.PrivacyUrl); with no address set the fetch fails, as it would with no privacy service.
using System;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static bool enabled { get; set; } = true;
	}

	public static class DataPrivacy
	{
		public static bool OptedOut;
		public static string PrivacyUrl;

		public static void FetchOptOutStatus(Action<bool> optOutAction)
		{
			optOutAction(OptedOut);
		}

		public static void FetchPrivacyUrl(Action<string> success)
		{
			if (string.IsNullOrEmpty(PrivacyUrl))
				Debug.LogWarning("DataPrivacy: no privacy page address");
			else
				success(PrivacyUrl);
		}
	}
}
