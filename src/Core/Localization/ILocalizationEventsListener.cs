/*
 * Single-method listener contract for language changes; the callback gives no details about the
 * new language.
 */
namespace Core.Localization {
    public interface ILocalizationEventsListener {
        void OnLanguageChanged();
    }
}
