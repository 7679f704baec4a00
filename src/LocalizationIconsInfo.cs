/*
 * Asset that maps language codes to flag and logo sprites. Each getter returns the sprite from the
 * first entry whose code equals LocalizationController's current code, or null when none matches.
 */
using System;
using System.Linq;
using Project.Controllers;
using UnityEngine;

public class LocalizationIconsInfo : ScriptableObject
{
    public IconInfo[] IcosInfos;

    [Serializable]
    public class IconInfo
    {
        public Sprite FlagSprite;

        public Sprite LogoSprite;

        public string LanguageCode;
    }

    public Sprite GetCurrentFlagSprite()
    {
        // Order matters only when two entries share a code; the earlier entry wins.
        return IcosInfos.Where(info => LocalizationController.GetCurrentLanguageCode() == info.LanguageCode)
            .Select(info => info.FlagSprite).FirstOrDefault();
    }

    public Sprite GetCurrentLogoSprite()
    {
        return IcosInfos.Where(info => LocalizationController.GetCurrentLanguageCode() == info.LanguageCode)
            .Select(info => info.LogoSprite).FirstOrDefault();
    }
}
