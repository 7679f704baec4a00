/*
 * The SDK's log, written through UnityEngine.Debug. Messages below Level are dropped. A format is
 * filled only when arguments are given, so text with braces passes as it is.
 */
using System;

namespace CrossPromoSDK.Util {
	public static class Log {
		public enum LogLevel { Trace, Debug, Info, Warning, Error }

		public static LogLevel Level = LogLevel.Info;

		const string Tag = "[CPS] ";

		static string Text(string format, object[] args) {
			return Tag + (args == null || args.Length == 0 ? format : string.Format(format, args));
		}

		public static void Trace(string format, params object[] args) {
			if (Level <= LogLevel.Trace) UnityEngine.Debug.Log(Text(format, args));
		}

		public static void Debug(string format, params object[] args) {
			if (Level <= LogLevel.Debug) UnityEngine.Debug.Log(Text(format, args));
		}

		public static void Warning(string message) {
			if (Level <= LogLevel.Warning) UnityEngine.Debug.LogWarning(Tag + message);
		}

		public static void Error(string message) {
			UnityEngine.Debug.LogError(Tag + message);
		}

		public static void Error(Exception exception) {
			UnityEngine.Debug.LogError(Tag + exception);
		}
	}
}
