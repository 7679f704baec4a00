/*
 * Holds one animal's configuration as a ScriptableObject asset: its id, sprites, start-open flag
 * and level popup height, plus a one-time ad skip that is remembered in PlayerPrefs.
 */
using UnityEngine;

public class AnimalSettings : ScriptableObject
{
    [SerializeField] private string _animalId;
    [SerializeField] private Sprite _image;
    [SerializeField] private Sprite _plateSprite;
    [SerializeField] private bool _isOpenedOnStart;
    [SerializeField] private bool _dontShowAdsFirstTime;

    /// <summary>
    /// Defaults to 185 for new assets; assets can override it.
    /// </summary>
    [SerializeField] private float _levelPopupYpos = 185f;
    
    public string AnimalId { get { return _animalId; } }
    public float LevelPopupYpos { get { return _levelPopupYpos; } }

    public Sprite Image { get { return _image; } }

    public bool IsOpenedOnStart { get { return _isOpenedOnStart; } }
    public Sprite PlateSprite { get => _plateSprite; }
    /// <summary>
    /// Reading this property has a side effect. When _dontShowAdsFirstTime is set, the first read
    /// returns false and stores 0 under a key built from AnimalId. Every later read returns true,
    /// in this session and later ones, because the stored 0 no longer matches the default of 1.
    /// </summary>
    public bool NeedToShowAds
    {
        get
        {
            bool needToShowAds = true;
            if(_dontShowAdsFirstTime && PlayerPrefs.GetInt(AnimalId + "Ads_Animal_FirstTime", 1)==1)
            {
                PlayerPrefs.SetInt(AnimalId + "Ads_Animal_FirstTime", 0);
                needToShowAds = false;
            }
            return needToShowAds;
        }
    }
}
