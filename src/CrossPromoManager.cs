/*
 * Wraps the CrossPromoSDK promotion as a persistent singleton that pauses the game while a
 * promotion runs. Awake registers this object as the event listener, turns on auto-loading and
 * initializes the SDK. Show records the completion callback, returns SHOWN at once if FullVersion
 * is bought, and otherwise sets Time.timeScale to 0 and shows the promotion. The result arrives
 * through OnPromotionClosed (SHOWN) or the promise's Catch (FAILED), and both restore time scale
 * to 1.
 */
using System;
using CrossPromoSDK;
using CrossPromoSDK.API.Advertisement;
using CrossPromoSDK.Events;
using UnityEngine;
using UnityFx.Async.Promises;
using NAnalyticsManager = AnalyticsManager;

public class CrossPromoManager : MonoBehaviour, ICrossPromotionEvents
{
    public string KeyAndroid;
    public string KeyIos;

    private static CrossPromoManager _instance;

    public static CrossPromoManager Instance => _instance;

	/// <summary>
	/// Assigned with = inside the class, so each Show replaces any earlier callback instead of
	/// adding to it.
	/// </summary>
	public event Action<AdsResult> _onComplete;

	private static Action dl;

    private void Awake()
    {
        DontDestroyOnLoad(this);
        _instance = this;

        Debug.Log("ADM: Crosspromo: init");
		
		CrossPromotion.SetEventListener(this);
		CrossPromotion.SetAutoLoad(AdvertisementType.DEFAULT, true);
		CrossPromotion.Init(KeyAndroid);
    }
	
	public void Show(Action<AdsResult> onComplete)
	{
        _onComplete = onComplete;

        if (_onComplete == null)
        {
            throw new Exception("CrossPromo: Not set callback");
        }

        if (IAPController.Instance.IsProductPurchased("FullVersion"))
        {
            Debug.Log("CrossPromo: fullversion is purchased");
            _onComplete.Invoke(AdsResult.SHOWN);
            return;
        }

		Debug.Log("CrossPromo: Show");
        // Only OnPromotionClosed and OnAdsFailedToShow set time scale back to 1.
        Time.timeScale = 0;

		// Then only logs; the success result is delivered through OnPromotionClosed.
		CrossPromotion.Show()
			.Then(() =>
			{
			    Debug.Log("CrossPromo promise Then");
			})
			.Catch(err =>
            {
                OnAdsFailedToShow(err);
            });
	}

    private void OnAdsFailedToShow(Exception err)
    {
        Debug.Log("CrossPromo were FAILED: " + err);

        Time.timeScale = 1;

        _onComplete.Invoke(AdsResult.FAILED);
    }

    public void OnPromotionClosed(bool isFinished)
    {
        Debug.Log("CrossPromo were shown");

        Time.timeScale = 1;

        // isFinished is not checked; closing always reports SHOWN.
        _onComplete.Invoke(AdsResult.SHOWN);
    }

    public void OnPromotionLoaded(AdvertisementType advertisementType, bool isCache)
    {
    }

    public void OnPromotionFailedToLoad(string errorMessage)
    {
    }

    public void OnPromotionError(string errorMessage)
    {
    }

    public void OnPromotionShown()
    {
        // The bottom banner is hidden when the promotion appears, and nothing in this class shows
        // it again.
        AdsManager.Instance.HideAds(Core.Services.AdsType.BannerBottom);
    }

    public void OnPromotionClicked()
    {
    }

    public void OnPromotionFinished()
    {
    }
}
