/*
 * Button that opens a YouTube URL after the parental gate: the Russian one for code "ru" and the
 * English one otherwise. Remote config can hide the button, or require a rewarded ad to finish
 * before the link opens.
 */
using Core.Services;
using Project.Controllers;
using Project.Dialogs;
using UnityEngine;

public class YouTubeButton : ButtonBase, IAdsListener
{
    [SerializeField] 
    private string _urlRu;

    [SerializeField] 
    private string _urlEn;
    
    private void Start()
    {
        if (!RemoteConfig.IsYoutubeButton())
        {
            gameObject.SetActive(false);
        }
    }

    private void OpenUrl()
    {
        if (RemoteConfig.IsYoutubeButtonClick())
        {
            AdsManager.Instance.ShowAds(AdsType.Reward, this);
        }
        else
        {
            Application.OpenURL(LocalizationController.GetCurrentLanguageCode() == "ru" ? _urlRu : _urlEn);
        }
    }
    
    public override void OnClick()
    {
        ParentalGateManager.Show(OpenUrl);
    }

    public void OnAdsCompleted(AdsType adsType, string adsState)
    {
        // Only a finished rewarded ad opens the link; other states do nothing.
        if (adsType.Equals(AdsType.Reward) && adsState.Equals("finished"))
        {
            Application.OpenURL(LocalizationController.GetCurrentLanguageCode() == "ru" ? _urlRu : _urlEn);
        }
    }

    public void OnAdsStarted(AdsType adsType, string adsState)
    {
        
    }
}
