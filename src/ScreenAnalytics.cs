/*
 * Reports a screen view and an optional open event at Start, then logs app quit and pause changes
 * under _category. The screen name becomes AnalyticsManager's root screen for popup tracking.
 */
using UnityEngine;

public class ScreenAnalytics : MonoBehaviour
{
    [SerializeField] private string _screenName;
    [SerializeField] private string _category;
    [SerializeField] private string _openEvent;

    // Start is called before the first frame update
    private void Start()
    {
        if (!string.IsNullOrEmpty(_screenName))
            AnalyticsManager.Instance.LogScreen(_screenName);

        // The open event uses the colon format, so it needs at least category and action to be
        // logged.
        if (!string.IsNullOrEmpty(_openEvent))
            AnalyticsManager.Instance.LogEvent(_openEvent);
    }

    private void OnApplicationQuit()
    {
        AnalyticsManager.Instance.LogEvent(_category, "exit_game");
    }

    private void OnApplicationPause(bool pause)
    {
        // pause true logs goto_background, false logs goto_foreground; an empty _category is still
        // forwarded, since the two-argument overload does not check it.
        AnalyticsManager.Instance.LogEvent(_category, pause == false ? "goto_foreground" : "goto_background");
    }
}
