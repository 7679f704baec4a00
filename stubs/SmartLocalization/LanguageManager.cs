// Stand-in for the SmartLocalization plug-in (LanguageManager, SmartCultureInfo): languages are the game's
// own files in Resources/Localization: Languages.json lists the codes (the first is the default),
// Language.<code>.json holds key -> text; both are read with Resources.Load<TextAsset>. The system
// language is Application.systemLanguage, which the host sets as a device would. Host.Reset()
// (a new launch) drops the manager, so the next one starts on the default language.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
	public class SmartCultureInfo
	{
		public string languageCode;
	}

	public class LanguageManager
	{
		private static LanguageManager _instance;
		public static LanguageManager Instance => _instance ?? (_instance = new LanguageManager());

		static LanguageManager() { Host.ResetHooks += () => _instance = null; }

		private readonly List<SmartCultureInfo> _languages = new List<SmartCultureInfo>();
		private Dictionary<string, string> _texts = new Dictionary<string, string>();

		public string LoadedLanguage { get; private set; }

		private LanguageManager()
		{
			foreach (var code in JsonSerializer.Deserialize<string[]>(Load("Localization/Languages") ?? "[]"))
				_languages.Add(new SmartCultureInfo { languageCode = code });
			if (_languages.Count > 0)
				ChangeLanguage(_languages[0].languageCode);
		}

		/// <summary>The manager is a plain object, not on a scene, so it already outlives scene loads.</summary>
		public static void SetDontDestroyOnLoad() { }

		public List<SmartCultureInfo> GetSupportedLanguages()
		{
			return new List<SmartCultureInfo>(_languages);
		}

		public bool IsLanguageSupported(string languageCode)
		{
			return _languages.Exists(c => c.languageCode == languageCode);
		}

		private static readonly Dictionary<SystemLanguage, string> SystemLanguageCodes = new Dictionary<SystemLanguage, string> {
			{ SystemLanguage.English, "en" }, { SystemLanguage.Russian, "ru" }, { SystemLanguage.German, "de" }, { SystemLanguage.French, "fr" }, { SystemLanguage.Spanish, "es" } };

		public string GetSupportedSystemLanguageCode()
		{
			string code = SystemLanguageCodes.TryGetValue(Application.systemLanguage, out var c) ? c : string.Empty;
			return IsLanguageSupported(code) ? code : _languages.Count > 0 ? _languages[0].languageCode : string.Empty;
		}

		public void ChangeLanguage(string languageCode)
		{
			string json = Load("Localization/Language." + languageCode);
			if (json == null)
			{
				Debug.LogError("SmartLocalization: no language file for " + languageCode);
				return;
			}
			_texts = JsonSerializer.Deserialize<Dictionary<string, string>>(json);
			LoadedLanguage = languageCode;
		}

		public string GetTextValue(string key)
		{
			return key != null && _texts.TryGetValue(key, out var text) ? text : null;
		}

		private static string Load(string path)
		{
			var asset = Resources.Load<TextAsset>(path);
			return asset != null ? asset.text : null;
		}
	}
}
