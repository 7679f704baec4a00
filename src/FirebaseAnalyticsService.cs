/*
 * Firebase Analytics provider gated by consent. It subscribes to consent in Start; agreement runs
 * Init, which enables collection unless COPPA applies and then unsubscribes, while a decline
 * disables collection. Events use the action as the Firebase event name, with the category, label
 * and value attached as item-category, content and value parameters. Every call catches exceptions
 * and logs them, and transactions are not sent.
 */
using System;
using Firebase.Analytics;
using UnityEngine;

public class FirebaseAnalyticsService : AnalyticsService, RalroLix.IConsentListener
{
    /// <summary>
    /// Always true, so AnalyticsManager forwards every call here whatever the consent state.
    /// </summary>
    public override bool IsInitialized => true;

    private void Start()
    {
        RalroLix.Consent.Subscribe(this);
    }

    private void OnDestroy()
    {
        RalroLix.Consent.Unsubscribe(this);
    }

    public void OnAgree(bool useCOPPA)
    {
        Init(useCOPPA);
    }

    public void OnRewoke()
    {
    }

    public void OnDecline(bool useCOPPA)
    {
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(false);
    }

    public override void Init(bool useCOPPA)
    {
        // Nothing changes unless IsPlayerAgree reports agreement.
        if (RalroLix.Consent.IsPlayerAgree())
        {
            // Example: useCOPPA true passes false and turns collection off; false turns it on.
            FirebaseAnalytics.SetAnalyticsCollectionEnabled(!useCOPPA);

            Debug.Log("Firebase analytics");

            // After agreement is handled, later consent changes no longer reach this object; on
            // the decline path it stays subscribed.
            RalroLix.Consent.Unsubscribe(this);
        }
    }

    public override void LogScreen(string screenName)
    {
        try
        {
            // Sets the screen name with an empty screen class.
            FirebaseAnalytics.SetCurrentScreen(screenName, string.Empty);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public override void LogEvent(string category, string action)
    {
        try
        {
            // Only the category parameter is attached in the two-argument form.
            FirebaseAnalytics.LogEvent(action,
                new Parameter(FirebaseAnalytics.ParameterItemCategory, category));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public override void LogEvent(string category, string action, string label)
    {
        try
        {
            FirebaseAnalytics.LogEvent(action,
                new Parameter(FirebaseAnalytics.ParameterItemCategory, category),
                new Parameter(FirebaseAnalytics.ParameterContent, label));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public override void LogEvent(string category, string action, string label, long value)
    {
        try
        {
            FirebaseAnalytics.LogEvent(action,
                new Parameter(FirebaseAnalytics.ParameterItemCategory, category),
                new Parameter(FirebaseAnalytics.ParameterContent, label),
                new Parameter(FirebaseAnalytics.ParameterValue, value));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Transactions are accepted and ignored.
    /// </summary>
    public override void LogTransaction(string transactionId, string affiliation, string name, string sku, 
                                        string category, double price, int quantity, string currencyCode)
    {
    }
}
