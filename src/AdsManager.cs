/*
 * Singleton that fronts a set of ad providers. Awake records the instance and initializes each
 * provider, and ShowAds hands a request to the first provider that reports the type available.
 * Interstitials are throttled by a timer of accumulated frame time, and banner show/hide
 * notifications from providers are re-raised through this object's own events.
 */
using System;
using Core.Services;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
	private static AdsManager _instance;
	public static AdsManager Instance => _instance;
	
	[SerializeField] private AdsService[] _adsServices;

    /// <summary>
    /// Seconds since the last interstitial; starting at 180 lets the first interstitial pass the
    /// throttle at once.
    /// </summary>
    private float _timer = 180f;

    public event Action OnBannerShow;
    public event Action OnBannerHide;
    
    public static bool		IsAdsEnabled {
	    get{ return true; }
    }

    public bool IsBannerShowed
    {       
        get
        {
            // True if any provider reports a visible banner; with an empty provider array it stays
            // false.
            bool result = false;
            foreach (AdsService service in _adsServices)
                if (service.IsBannerShowed())
                {
                    result = true;
                    break;
                }
            return result;
        }
    }
    
    private void Awake()
    {
        // Instance points to whichever AdsManager woke last, and the object persists across scene
        // loads along with its provider references.
        DontDestroyOnLoad(this);
        _instance = this;
        foreach (var adsService in _adsServices)
        {
            adsService.Init();
        } 
    }

    private void Update()
    {
        // Time.deltaTime is scaled, so the throttle does not advance while timeScale is zero.
        _timer += Time.deltaTime;
    }

    public bool ShowAds(AdsType adsType, IAdsListener listener = null, string placement = null)
    {
	    Debug.LogFormat(">>>>> Show ads {0}", adsType);
	    
        // Checks run in order (purchase, throttle, network), and a purchased "FullVersion" product
        // suppresses every ad type.
        if (IAPController.Instance.IsProductPurchased("FullVersion"))
            return false;
        // Only interstitials are throttled; for example, 100 seconds after the last one this
        // returns false.
        if (adsType == AdsType.Intersitial && _timer < 180)
            return false;
      
        Debug.Log("Prepare for show ads " + adsType);
        if (Application.internetReachability == NetworkReachability.NotReachable)
	        return false;
		
        // Providers are tried in array order, so their inspector order sets the priority.
        foreach (var adsService in _adsServices)
            if (adsService.IsAdsAvailable(adsType))
            {
	            if (adsType == AdsType.Banner
	                || adsType == AdsType.BannerBottom
	                || adsType == AdsType.BannerTop)
	            {
		            // Removing before adding leaves exactly one subscription per provider on
		            // repeated shows; this is needed because AdsService clears its handlers after
		            // each invoke.
		            adsService.OnBannerShow -= BannerShow;
		            adsService.OnBannerShow += BannerShow;
		            adsService.OnBannerHide -= BannerHide;
		            adsService.OnBannerHide += BannerHide;
	            }
	            adsService.ShowAds(adsType, listener, placement);
                // The timer resets only once an interstitial has actually been handed to a
                // provider.
                if (adsType == AdsType.Intersitial) _timer = 0f;
	            return true;
            }
            else
                Debug.Log("Ads " + adsType + " is not available for " + adsService.name);

        return false;
    }

    public void HideAds(AdsType adsType)
	{
		foreach (var adsService in _adsServices)
	    {
		    // The hide request goes to every provider, not only the one that showed the ad;
		    // detaching the banner handlers stops their later notifications from reaching this
		    // manager.
		    adsService.HideAds(adsType);
		    if (adsType == AdsType.Banner
		        || adsType == AdsType.BannerBottom
		        || adsType == AdsType.BannerTop)
	        {
			    adsService.OnBannerShow -= BannerShow;
			    adsService.OnBannerHide -= BannerHide;
		    }
	    }
    }
    
    #region AdsService Handlers

    private void BannerShow()
    {
	    OnBannerShow?.Invoke();
    }
    
    private void BannerHide()
    {
	    OnBannerHide?.Invoke();
    }
    
    #endregion
}
