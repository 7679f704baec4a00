/*
 * Moves this RectTransform's y between its authored position and _yPosition to match banner
 * visibility. Awake records the default y, applies the banner offset at once if a banner is
 * already shown, and subscribes to AdsManager's show and hide events; OnDestroy unsubscribes. Only
 * y changes; x is kept.
 */
using UnityEngine;

public class BannerAdsLayout : MonoBehaviour
{
    private float _yDefault;
    [SerializeField] private float _yPosition;

    void Awake()
    {
        _yDefault = GetComponent<RectTransform>().anchoredPosition.y;

        // With no manager the element keeps its authored position and subscribes to nothing.
        if (AdsManager.Instance == null)
        {
            return;
        }

        if (AdsManager.Instance.IsBannerShowed)
        {
            GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x, _yPosition);
        }
        AdsManager.Instance.OnBannerShow += BannerShow;
        AdsManager.Instance.OnBannerHide += BannerHide;
    }

    private void OnDestroy()
    {
        if (AdsManager.Instance == null)
        {
            return;
        }

        AdsManager.Instance.OnBannerShow -= BannerShow;
        AdsManager.Instance.OnBannerHide -= BannerHide;
    }

    private void BannerShow()
    {
        GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x, _yPosition);
    }

    private void BannerHide()
    {
        GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x, _yDefault);
    }
}
