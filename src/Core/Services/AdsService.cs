/*
 * Abstract base for one ad provider: subclasses implement init, show, hide and availability, and
 * call InvokeBannerShow or InvokeBannerHide when their banner changes. Each invoke runs the
 * current subscribers once and then clears the event, so a listener must resubscribe before the
 * next banner.
 */
using System;

namespace Core.Services
{
    public abstract class AdsService : UnityEngine.MonoBehaviour
    {
        public event Action OnBannerShow;
        public event Action OnBannerHide;
        public abstract void Init();

        public abstract void ShowAds(AdsType adsType, IAdsListener listener, string placement);
        public abstract void HideAds(AdsType adsType);

        public abstract bool IsAdsAvailable(AdsType adsType);

        public abstract bool IsBannerShowed();
        
        public void InvokeBannerShow()
        {
            if (OnBannerShow != null)
            {
                OnBannerShow();
                OnBannerShow = null;
            }
        }
        
        public void InvokeBannerHide()
        {
            if (OnBannerHide != null)
            {
                OnBannerHide();
                OnBannerHide = null;
            }
        }
    }
}
