/*
 * Turns off Unity Analytics when this object starts.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class UnityAnalyticsDisabler : MonoBehaviour
{
    private void Start()
    {
        Analytics.enabled = false;
    }
}
