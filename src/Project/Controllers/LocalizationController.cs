/*
 * Wraps SmartLocalization's LanguageManager. At start it loads the saved language code, or else
 * the supported system language. It switches languages with an English fallback, stores the choice
 * in PlayerPrefs and raises OnLanguageChanged so views refresh their text and icons.
 */
using System;
using SmartLocalization;
using UnityEngine;

namespace Project.Controllers
{
    public class LocalizationController : MonoBehaviour {
        /// <summary>
        /// Static, so subscribers must unsubscribe on destroy, as the views here do.
        /// </summary>
        public static event Action OnLanguageChanged;
        private void Awake() {
            DontDestroyOnLoad(gameObject);
            // для статичных классов
            LanguageManager.SetDontDestroyOnLoad();
        }

        void Start() {
            Debug.Log ("Loc contr START");
            string languageCode = PlayerPrefs.GetString(nameof(LocalizationController) + "_languageCode", string.Empty);
            if (string.IsNullOrEmpty(languageCode)) {
                languageCode = LanguageManager.Instance.GetSupportedSystemLanguageCode();
            }
            ChangeLanguage(languageCode, true);
        }

        /// <summary>
        /// Reads the saved code, not the loaded language, so a change made without saving does not
        /// show here.
        /// </summary>
        public static string GetCurrentLanguageCode() {
            string languageCode = PlayerPrefs.GetString(nameof(LocalizationController) + "_languageCode", string.Empty);
            if (string.IsNullOrEmpty(languageCode)) {
                languageCode = LanguageManager.Instance.GetSupportedSystemLanguageCode();
            }
            return languageCode;
        }

        public static string GetNextLanguageName() {
            return LanguageManager.Instance.GetTextValue("NEXT_LANGUAGE_NAME");
        }

        public static string GetLanguageName() {
            return LanguageManager.Instance.GetTextValue("LANGUAGE_NAME");
        }

        /// <summary>
        /// The next language's code comes from the current language's "NEXT_LANGUAGE" entry, so the
        /// cycling order lives in the language data.
        /// </summary>
        public static bool ChangeNext(bool saveIfSuccess) {
            return ChangeLanguage(LanguageManager.Instance.GetTextValue("NEXT_LANGUAGE"), saveIfSuccess);
        }

        public static bool ChangeLanguage(string languageCode, bool saveIfSuccess) {
            var isSupported = !string.IsNullOrEmpty(languageCode) && LanguageManager.Instance.IsLanguageSupported(languageCode);
            
            // Empty or unsupported codes fall back to "en".
            if (!isSupported) {
                languageCode = "en";
            }
            
                         Debug.Log ("LoadedLanguage - " + LanguageManager.Instance.LoadedLanguage + ", CurrentLanguageCode - " + GetCurrentLanguageCode());
            // If the language is already loaded, nothing is reloaded, no event is raised and the
            // method returns false.
            if(languageCode == LanguageManager.Instance.LoadedLanguage)
                return false;

            LanguageManager.Instance.ChangeLanguage(languageCode);
            if (saveIfSuccess) {
                PlayerPrefs.SetString(nameof(LocalizationController) + "_languageCode", languageCode);
            }

            if(OnLanguageChanged != null)
                OnLanguageChanged();

            // After an English fallback this returns false, even though the language changed and,
            // with saveIfSuccess, "en" was saved.
            return isSupported;
        }

        public static string GetText(string value) {
            var localizationValue = LanguageManager.Instance.GetTextValue(value);
            // A missing key returns the key itself.
            return localizationValue ?? value;
        }
    }
}
