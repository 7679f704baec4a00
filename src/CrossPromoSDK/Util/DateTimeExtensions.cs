using System;

namespace CrossPromoSDK.Util {
	public static class DateTimeExtensions {
		/// <summary>Seconds since 1970-01-01 UTC to local time.</summary>
		public static DateTime ConvertFromUnixTimestamp(this long seconds) {
			return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
		}
	}
}
