/*
 * Persistent singleton around ExperimentManager that pauses the game while an experiment is
 * displayed. Awake initializes the SDK with callbacks that only log the outcome. Show stores the
 * completion callback, throws if it is null, reports SHOWN immediately when FullVersion is bought,
 * and otherwise sets Time.timeScale to 0 and calls Display. The display callback hides the bottom
 * banner; finish reports SHOWN and error reports FAILED, both restoring time scale to 1.
 */
using System;
using ExperimentSDK;
using UnityEngine;

public class ExperimentSDKManager : MonoBehaviour
{
    public string KeyAndroid;
    public string KeyIos;

    private static ExperimentSDKManager _instance;

    public static ExperimentSDKManager Instance => _instance;

	/// <summary>
	/// Assigned with = in Show, so only the latest caller's callback is kept.
	/// </summary>
	public event Action<AdsResult> _onComplete;

    private void Awake()
    {
        DontDestroyOnLoad(this);
        
        _instance = this;

        Debug.Log("Experiment: init");
        
        ExperimentManager.Initialize(KeyAndroid, OnInitError, OnInitialized);
    }
	
	public void Show(Action<AdsResult> onComplete)
	{
        _onComplete = onComplete;

        if (_onComplete == null)
        {
            throw new Exception("Experiment: Not set callback");
        }

        if (IAPController.Instance.IsProductPurchased("FullVersion"))
        {
            Debug.Log("Experiment: fullversion is purchased");
            _onComplete.Invoke(AdsResult.SHOWN);
            return;
        }

		Debug.Log("Experiment: Show");
		
        Time.timeScale = 0;
		
        ExperimentManager.Display(OnExperimentError, OnExperimentFinish, OnExperimentDisplay);
	}

    private void OnExperimentDisplay()
    {
        Debug.Log("Experiment SDK: display");
        AdsManager.Instance.HideAds(Core.Services.AdsType.BannerBottom);
    }

    private void OnExperimentFinish()
    {
        Debug.Log("Experiment SDK: finish");
        Time.timeScale = 1;
        _onComplete.Invoke(AdsResult.SHOWN);
    }

    private void OnExperimentError(string error)
    {
        Debug.LogFormat("Experiment SDK: error: {0}", error);
        Time.timeScale = 1;
        // Errors during display still restore time scale before reporting FAILED.
        _onComplete.Invoke(AdsResult.FAILED);
    }

    void OnInitialized()
    {
        Debug.Log("Experiment SDK: init successfull");
    }

    void OnInitError(string error)
    {
        Debug.LogFormat("Experiment SDK: init error: {0}", error);
    }
}
