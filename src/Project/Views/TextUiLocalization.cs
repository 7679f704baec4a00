/*
 * Translates a Text component, using the text set in the editor as the localization key. It
 * translates again on enable and on each language change.
 */
using Project.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Views
{
    public class TextUiLocalization : MonoBehaviour
    {
        private Text textField;
        private string defaultText;

        void Start() {
            if(defaultText == null)
                defaultText = textField.text;

            textField.text = LocalizationController.GetText (defaultText);
        }

        void OnEnable(){
            // Unity calls OnEnable before Start, so the key is captured here on first enable,
            // before the text is replaced. Later calls keep the original key.
            if(defaultText == null)
                defaultText = textField.text;
            
            textField.text = LocalizationController.GetText (defaultText);
        }

        void Awake () {
            // Set in Awake because OnEnable, which runs next, needs it.
            textField = GetComponent<Text>();
            LocalizationController.OnLanguageChanged += HandleEvent;
        }

        void OnDestroy()
        {
            LocalizationController.OnLanguageChanged -= HandleEvent;
        }

        public void HandleEvent() {
            textField.text = LocalizationController.GetText (defaultText);
        }

        private void OnValidate() {
            if(textField == null)
                textField = GetComponent<Text>();
        }
    }
}
