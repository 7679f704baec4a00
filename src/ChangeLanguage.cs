/*
 * Shows the flag and logo sprites for the current language. It fills them once at Start and again
 * each time LocalizationController raises OnLanguageChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Controllers;

public class ChangeLanguage : MonoBehaviour {
    public LocalizationIconsInfo IconsInfo;
    public Image LanguageIcon;
    public Image Logo;

    void Awake () {
        LocalizationController.OnLanguageChanged += HandleEvent;
    }

    void OnDestroy () {
        LocalizationController.OnLanguageChanged -= HandleEvent;
    }

    void Start() {
        HandleEvent();
    }

    /// <summary>
    /// Either Image may be left unassigned. When no icon entry matches the current code, the getter
    /// returns null and the Image falls back to its own sprite.
    /// </summary>
    private void HandleEvent() {
        if(LanguageIcon != null)
        {
            LanguageIcon.overrideSprite = IconsInfo.GetCurrentFlagSprite();
        }

        if(Logo != null)
        {
            Logo.overrideSprite = IconsInfo.GetCurrentLogoSprite();
        }
    }

  
}
