/*
 * Routes the player from gameplay scenes back to the main menu, and shows the lose screen when a
 * feeding result fails. Each back path chains a cross-promo display, then an experiment display,
 * then an optional interstitial ad. The menu scene loads only inside the innermost callback, so
 * the scene change waits until both displays call back. Update maps the Escape key to one of these
 * paths based on the active scene's name.
 */
using Core.Services;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameplayNavigationController : MonoBehaviour
{
    [SerializeField]
    GameObject LoseScreen;
    [SerializeField]
    GameObject WinScreen;
    [SerializeField]
    GameObject BgScreen;

	void Start()
	{
    }

    /// <summary>
    /// A failure switches on both the background and lose screens. A success changes nothing here,
    /// whatever the phase.
    /// </summary>
    private void OnFeedingFinished(string phase, bool success)
    {
        if(success)
        {
            if (phase == "feeding")
            {
            }
        }
        else
        {
            BgScreen.SetActive(true);
            LoseScreen.SetActive(true);
        }
    }

    public void GoBack()
    {
        Debug.Log("GoBack");
        // Unlike GoBackWithoutReset, this path clears loaded resources and the feeding context
        // before the menu is shown.
        ResourcesManager.Instance.UnloadAll();
        FeedGameplayContext.Reset();
        CrossPromoManager.Instance.Show((result) =>
        {
            ExperimentSDKManager.Instance.Show((adsResult) =>
            {
                if (AdsManager.IsAdsEnabled)
                {
                    AdsManager.Instance.ShowAds(AdsType.Intersitial);
                }
                // The interstitial request is not awaited; the menu scene starts loading right
                // after the call.
                Project.SceneLoader.LoadScene("MainMenu", "LevelLoader", "ScreenLoader");
            });
        });
    }

	public void GoBackWithoutReset()
	{
		Debug.Log("GoBack");
		CrossPromoManager.Instance.Show((result) =>
		{
			ExperimentSDKManager.Instance.Show((adsResult) =>
			{
				if (AdsManager.IsAdsEnabled)
				{
					AdsManager.Instance.ShowAds(AdsType.Intersitial);
				}
				Project.SceneLoader.LoadScene("MainMenu", "LevelLoader", "ScreenLoader");
			});
		});
	}

	public void GoToWash()
    {
		Debug.Log("PauseGame");
		Project.SceneLoader.LoadScene("MainMenu", "LevelLoader", "ScreenLoader");
	}

    public void PauseGame()
    {
        Debug.Log("PauseGame");
    }

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Washing goes back without the reset, while Feeding and FeedingPie take the resetting
			// path. Escape in any other scene does nothing here.
			if (SceneManager.GetActiveScene().name == "Washing")
			{
				GoBackWithoutReset();
			}
			else if(SceneManager.GetActiveScene().name == "Feeding" || SceneManager.GetActiveScene().name == "FeedingPie")
			{
				GoBack();
			}
		}
	}
}
