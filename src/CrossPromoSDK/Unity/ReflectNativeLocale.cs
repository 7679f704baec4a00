using System.Globalization;

namespace CrossPromoSDK.Unity {
	public static class ReflectNativeLocale {
		/// <summary>The two-letter code of the system's UI language, "en" when it has none.</summary>
		public static string GetLanguage() {
			string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			return string.IsNullOrEmpty(code) || code == "iv" ? "en" : code;
		}
	}
}
