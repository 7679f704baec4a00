/*
 * Keeps one persistent controller that chooses the banner position per scene. If FullVersion is
 * already bought at Start it removes itself; otherwise it survives scene loads, listens for
 * purchases and restores, handles sceneLoaded and starts a two-second polling loop. On each scene
 * load the scene name is looked up in the bottom list, then the top list, and the matching banner
 * is shown with that scene's placement after hiding the previous type; unlisted scenes hide the
 * banner. The polling loop asks AdsManager to show the current type again whenever it reports no
 * banner shown.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Services;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BannerAdsController : MonoBehaviour
{
    private bool _isShowed;

    /// <summary>
    /// Scene-name to placement pairs; a scene present in both lists gets a bottom banner because
    /// the bottom list is checked first.
    /// </summary>
    [SerializeField] private List<BannerSceneInfo> _bottomBannersScenes;
    [SerializeField] private List<BannerSceneInfo> _topBannersScenes;

    /// <summary>
    /// The banner type currently wanted; None until the first listed scene loads and after an
    /// unlisted one.
    /// </summary>
    private AdsType _adsType = AdsType.None;

    private string _placement = string.Empty;

    private void Start()
    {
        if (IAPController.Instance.IsProductPurchased("FullVersion"))
        {
            // Deactivating runs OnDisable, which hides the None type and removes listeners that
            // were never added.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
        else
        {
            // Keeps the object across scene loads so the sceneLoaded handler and the polling
            // coroutine keep running.
            DontDestroyOnLoad(this);
            StartCoroutine(CheckBanner());

            IAPController.Instance.AddOnPurchasedPassListener(OnProductPurchased);
            IAPController.Instance.AddOnRestoreListener(OnProductPurchased);

            // Unity raises sceneLoaded for the first scene before Start, so the scene open now is
            // not handled and the type stays None until the next load.
            SceneManager.sceneLoaded += SceneLoaded;

            _adsType = AdsType.None;
        }
    }

    private void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (IsInBottomBanners(scene.name))
        {
            // The placement is refreshed even when the type is already BannerBottom, so later
            // polling requests use this scene's placement while the show call itself is skipped.
            _placement = GetPlacementFromBottom(scene.name);

            if (_adsType != AdsType.BannerBottom)
            {
                 // The previous type is hidden before switching; on the first switch this hides
                 // None.
                 AdsManager.Instance.HideAds(_adsType);
                 _adsType = AdsType.BannerBottom;
                 _placement = GetPlacementFromBottom(scene.name);
                 AdsManager.Instance.ShowAds(_adsType, null, _placement);
            }
        }
        else if (IsInTopBanners(scene.name))
        {
            // For top banners the placement is updated only when the type changes.
            if (_adsType != AdsType.BannerTop)
            {
                 AdsManager.Instance.HideAds(_adsType);
                 _placement = GetPlacementFromTop(scene.name);
                 _adsType = AdsType.BannerTop;
                 AdsManager.Instance.ShowAds(_adsType, null, _placement);
            }
        }
        else
        {
            AdsManager.Instance.HideAds(_adsType);
            _adsType= AdsType.None;
        }
    }

    /// <summary>
    /// First matching entry wins; an unlisted scene gives an empty placement.
    /// </summary>
    private string GetPlacementFromBottom(string sceneName)
    {
        foreach (var sceneInfo in _bottomBannersScenes)
        {
            if(sceneInfo.SceneName.Equals(sceneName))
            {
                return sceneInfo.Placement;
            }
        }

        return string.Empty;
    }

    private string GetPlacementFromTop(string sceneName)
    {
        foreach (var sceneInfo in _topBannersScenes)
        {
            if (sceneInfo.SceneName.Equals(sceneName))
            {
                return sceneInfo.Placement;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Linear scan using string.Equals, an exact, case-sensitive comparison.
    /// </summary>
    private bool IsInTopBanners(string sceneName)
    {
        foreach (var sceneInfo in _topBannersScenes)
        {
            if (sceneInfo.SceneName.Equals(sceneName))
            {
                return true;
            }
        }

        return false;
    }

    private bool IsInBottomBanners(string sceneName)
    {
        foreach (var sceneInfo in _bottomBannersScenes)
        {
            if(sceneInfo.SceneName.Equals(sceneName))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The product id is ignored; the handler rechecks FullVersion, and deactivation triggers
    /// OnDisable and stops the polling coroutine.
    /// </summary>
    private void OnProductPurchased(string id)
    {
        if (IAPController.Instance.IsProductPurchased("FullVersion"))
        {
            gameObject.SetActive(false);
            AdsManager.Instance.HideAds(_adsType);
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so while Time.timeScale is 0, as the promo managers set
    /// it, the polling pauses.
    /// </summary>
    private IEnumerator CheckBanner()
    {
        while (true)
        {
            if(AdsManager.Instance.IsBannerShowed == false)
            {
                AdsManager.Instance.ShowAds(_adsType, null, _placement);
            }

            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Hides whatever type is current and detaches the purchase and restore listeners.
    /// </summary>
    private void OnDisable()
    {
        AdsManager.Instance.HideAds(_adsType);

        IAPController.Instance.RemoveOnPurchasedPassListener(OnProductPurchased);
        IAPController.Instance.RemoveOnRestorePassListener(OnProductPurchased);
    }
}
