/*
 * Reward popup that offers a rewarded ad for a given animal. Show stores the animal id from the
 * show info. ShowAds runs the parental gate and then requests a rewarded ad with this popup as the
 * listener. When the ad reports finished, the animal is opened, the feeding context is set up for
 * it and the Feeding scene loads. If no ad is available, a no-ads popup opens and this popup
 * closes.
 */
using Core.Services;
using Project.Dialogs;
using System;
using UnityEngine;

public class RewardPopupController : PopupController, IAdsListener
{

    public class RewardShowInfo : PopupController.ShowInfo
    {
        public string AnimalId;
    }

    string _animalId;

    public override void Show(ShowInfo info)
    {
        base.Show(info);
        // If the show info is of another type, the default is kept and the animal id stays null,
        // which ShowAds treats as nothing to do.
        var showInfo = new RewardShowInfo();
        if (info is RewardShowInfo)
        {
            showInfo = info as RewardShowInfo;
        }
        SoundManager.Instance.PlaySound("lvlup_appear");
        // The parent object is activated too, so the popup appears even if its container was
        // hidden.
        transform.parent.gameObject.SetActive(true);
        _animalId = showInfo.AnimalId;
    }

    public void ShowAds()
    {
        ParentalGateManager.Show(() =>
        {
            if (!string.IsNullOrEmpty(_animalId))
            {
                AnalyticsManager.Instance.LogEvent("main_menu", "tap_watch_ads", _animalId);

                if (!AdsManager.Instance.ShowAds(AdsType.Reward, this))
                {
                    Debug.Log("No Reward Ads available");
                    PopupManager.Instance.AddPopupToQueue(PopupManager.TPopupType.Noads);
                    PopupManager.Instance.OpenNextPopup();
                    Close();
                }
            }
        });
    }

    public void OnAdsCompleted(AdsType adsType, string adsState)
    {
        // Only a reward ad whose state is exactly "finished" grants the animal; any other state
        // leaves progress unchanged.
        if (adsType.Equals(AdsType.Reward) && adsState.Equals("finished"))
        {
            FeedPlayerProgress.Instance.OpenAnimalForAds(_animalId);
            FeedGameplayContext.Initialize(_animalId);
            AnalyticsManager.Instance.LogEvent("main_menu", "start_premium_animal", _animalId);
            Project.SceneLoader.LoadScene("Feeding", "LevelLoader", "Feeding");
        }
    }

    public void OnAdsStarted(AdsType adsType, string adsState)
    {
        
    }
}
