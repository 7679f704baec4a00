/*
 * Switches the app language to the serialized code when this object's button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Controllers;

public class ChangeLanguageButton : MonoBehaviour
{
    [SerializeField]
    private string _languageCode;

    private void Start()
    {
        Button b = GetComponent<Button>();
        if (b == null)
        {
            // Objects without a Button get one added, so the click listener always has something
            // to attach to.
            b = gameObject.AddComponent<Button>();
        }
        b.onClick.AddListener(Change);
    }

    private void Change()
    {
        LocalizationController.ChangeLanguage(_languageCode, true);
    }

}
