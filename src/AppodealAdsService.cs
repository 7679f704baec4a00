/*
 * Appodeal-backed ad service that waits for a consent decision before starting the SDK. Awake
 * subscribes to consent; either OnAgree or OnDecline runs InternalInit, which applies settings,
 * initializes interstitial, rewarded and banner ads, and registers this object for SDK callbacks.
 * ShowAds shows full-screen ads only when loaded and then remembers the caller's listener, which
 * the rewarded and interstitial callbacks report to. Banner requests set a local shown flag and
 * raise the base class's show or hide notification, and full-screen ads mute sound through
 * SoundManager while they are on screen.
 */
using System;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using Core.Services;
using UnityEngine;

public class AppodealAdsService : AdsService, IBannerAdListener, IRewardedVideoAdListener, IInterstitialAdListener,
    IPermissionGrantedListener, RalroLix.IConsentListener {
    /// <summary>
    /// The listener from the most recently shown interstitial or rewarded ad; it is replaced on
    /// each show and not cleared afterwards, so callbacks reach the last one stored.
    /// </summary>
    private IAdsListener _listener;


    [SerializeField] private string _iosKey;
    /// <summary>
    /// Passed as the app key to Appodeal.initialize in InternalInit.
    /// </summary>
    [SerializeField] private string _androidKey;

    /// <summary>
    /// Set on every banner show request whether or not a banner was loaded, and cleared on every
    /// banner hide; IsBannerShowed returns it.
    /// </summary>
    private bool _isBannerShowed;

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        Init();
    }

    public override void Init()
    {
        // Subscribing only registers for the consent decision; SDK setup happens in the OnAgree or
        // OnDecline callback.
        RalroLix.Consent.Subscribe(this);
    }

    private void InternalInit(bool useCOPPA)
    {
        // The settings calls run before Appodeal.initialize so the SDK starts with them applied.
        Appodeal.setSmartBanners(false);
        //Для COPPA compliance.
        Appodeal.disableNetwork("amazon_ads");
        Appodeal.disableNetwork("mopub");
        Appodeal.disableNetwork("ogury");
        Appodeal.disableNetwork("mobvista");

        // useCOPPA comes from the consent callback; true marks the app's ad traffic as
        // child-directed.
        Appodeal.setChildDirectedTreatment(useCOPPA);

        Appodeal.disableLocationPermissionCheck();

        Appodeal.disableWriteExternalStoragePermissionCheck();

        // Both consent outcomes initialize the SDK; the consent flag given to it is whatever
        // IsPlayerAgree reports at this moment.
        Appodeal.initialize(_androidKey,
            Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO | Appodeal.BANNER, RalroLix.Consent.IsPlayerAgree());

        // From here on the SDK calls the on... methods below on this object.
        Appodeal.setRewardedVideoCallbacks(this);
        Appodeal.setInterstitialCallbacks(this);
        Appodeal.setBannerCallbacks(this);
    }

    /// <summary>
    /// Full-screen types show only when already loaded; otherwise nothing is shown, the listener is
    /// not stored and the caller gets no callback. Any exception from the SDK is caught and ignored
    /// here.
    /// </summary>
    public override void ShowAds(AdsType adsType, IAdsListener listener, string placement)
    {
        try
        {
            switch (adsType)
            {
                case AdsType.Intersitial:
                    if (Appodeal.isLoaded(Appodeal.INTERSTITIAL))
                    {
                        if (string.IsNullOrEmpty(placement))
                            Appodeal.show(Appodeal.INTERSTITIAL);
                        else
                            Appodeal.show(Appodeal.INTERSTITIAL, placement);

                        // Stored after the show call so the rewarded or interstitial callbacks can
                        // report back to this caller.
                        this._listener = listener;
                    }

                    break;
                case AdsType.Reward:
                    if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
                    {
                        if (string.IsNullOrEmpty(placement))
                            Appodeal.show(Appodeal.REWARDED_VIDEO);
                        else
                            Appodeal.show(Appodeal.REWARDED_VIDEO, placement);

                        this._listener = listener;
                    }

                    break;
                case AdsType.BannerBottom:
                // Banner and BannerBottom both show at the bottom position, with no loaded check
                // and without the placement argument.
                case AdsType.Banner:
                    Debug.Log($"Try to show ads {Appodeal.BANNER_BOTTOM}");
                    Appodeal.show(Appodeal.BANNER_BOTTOM);
                    _isBannerShowed = true;
                    // Notifies through the AdsService base that a banner is now up.
                    InvokeBannerShow();
                    break;
                case AdsType.BannerTop:
                    Debug.Log($"Try to show ads {Appodeal.BANNER_TOP}");
                    Appodeal.show(Appodeal.BANNER_TOP);
                    _isBannerShowed = true;
                    InvokeBannerShow();
                    break;
            }
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Every banner type hides through the single Appodeal.BANNER flag; Intersitial, Reward and
    /// None leave the state unchanged.
    /// </summary>
    public override void HideAds(AdsType adsType)
    {
        try
        {
            switch (adsType)
            {
                case AdsType.Banner:
                case AdsType.BannerBottom:
                    Debug.Log($"Try to hide ads {adsType.ToString()}");

                    Appodeal.hide(Appodeal.BANNER);

                    _isBannerShowed = false;

                    InvokeBannerHide();
                    break;
                case AdsType.BannerTop:
                    Debug.Log($"Try to hide ads {adsType.ToString()}");

                    Appodeal.hide(Appodeal.BANNER);

                    _isBannerShowed = false;

                    InvokeBannerHide();
                    break;
            }
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Unlike HideAds, each banner type checks its own flag; None and any other value return false.
    /// </summary>
    public override bool IsAdsAvailable(AdsType adsType)
    {
        switch (adsType)
        {
            case AdsType.Intersitial:
                return Appodeal.isLoaded(Appodeal.INTERSTITIAL);
            case AdsType.Reward:
                return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
            case AdsType.Banner:
                return Appodeal.isLoaded(Appodeal.BANNER);
            case AdsType.BannerBottom:
                return Appodeal.isLoaded(Appodeal.BANNER_BOTTOM);
            case AdsType.BannerTop:
                return Appodeal.isLoaded(Appodeal.BANNER_TOP);
        }

        return false;
    }

    public override bool IsBannerShowed()
    {
        return _isBannerShowed;
    }

    public void onRewardedVideoLoaded(bool isPrecache)
    {
    }

    public void onRewardedVideoFailedToLoad()
    {
    }

    /// <summary>
    /// Sound is muted for the rewarded video and restored in onRewardedVideoClosed.
    /// </summary>
    public void onRewardedVideoShown()
    {
        SoundManager.Instance.MuteOnAds(true);
        Debug.Log("onRewardedVideoShown");
    }

    /// <summary>
    /// Completion is reported only when the video finishes; a video closed early reaches
    /// onRewardedVideoClosed, which unmutes but sends no callback. The amount and name are not
    /// used.
    /// </summary>
    public void onRewardedVideoFinished(double amount, string name)
    {
        if (this._listener != null)
        {
            this._listener.OnAdsCompleted(AdsType.Reward, "finished");
        }

        Debug.Log("onRewardedVideoFinished");
    }

    public void onRewardedVideoClosed(bool finished)
    {
        SoundManager.Instance.MuteOnAds(false);
        Debug.Log("onRewardedVideoClosed");
    }

    public void onRewardedVideoExpired()
    {
    }

    public void onInterstitialLoaded()
    {
    }

    public void onInterstitialLoaded(bool isPrecache)
    {
    }

    public void onInterstitialFailedToLoad()
    {
    }

    /// <summary>
    /// An interstitial reports twice to the same listener: "shown" here and "closed" in
    /// onInterstitialClosed.
    /// </summary>
    public void onInterstitialShown()
    {
        if (this._listener != null)
        {
            this._listener.OnAdsCompleted(AdsType.Intersitial, "shown");
        }

        SoundManager.Instance.MuteOnAds(true);
    }

    public void onInterstitialClosed()
    {
        if (this._listener != null)
            this._listener.OnAdsCompleted(AdsType.Intersitial, "closed");

        SoundManager.Instance.MuteOnAds(false);
    }

    public void onInterstitialClicked()
    {
    }

    public void onInterstitialExpired()
    {
    }

    /// <summary>
    /// A result of 0 counts as granted; any other value turns the permission check off.
    /// </summary>
    public void writeExternalStorageResponse(int result)
    {
        if (result == 0)
        {
            Debug.Log("WRITE_EXTERNAL_STORAGE permission granted");
        }
        else
        {
            Appodeal.disableWriteExternalStoragePermissionCheck();
            Debug.Log("WRITE_EXTERNAL_STORAGE permission grant refused");
        }
    }

    public void accessCoarseLocationResponse(int result)
    {
        if (result == 0)
        {
            Debug.Log("ACCESS_COARSE_LOCATION permission granted");
        }
        else
        {
            Appodeal.disableLocationPermissionCheck();
            Debug.Log("ACCESS_COARSE_LOCATION permission grant refused");
        }
    }

    public void onBannerLoaded()
    {
    }

    public void onBannerLoaded(bool isPrecache)
    {
    }

    public void onBannerFailedToLoad()
    {
    }

    public void onBannerShown()
    {
    }

    public void onBannerClicked()
    {
    }

    public void onBannerExpired()
    {
    }

    /// <summary>
    /// OnAgree and OnDecline both start the SDK, differing only in the consent state it reads;
    /// OnRewoke does nothing.
    /// </summary>
    public void OnAgree(bool useCOPPA)
    {
        InternalInit(useCOPPA);
    }

    public void OnRewoke()
    {
    }

    public void OnDecline(bool useCOPPA)
    {
        InternalInit(useCOPPA);
    }
}
