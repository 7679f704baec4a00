/*
 * Fans each analytics call out to a list of AnalyticsService components set in the Inspector,
 * forwarding only to services whose IsInitialized is true at the moment of the call. A single
 * static instance is kept across scene loads; Instance creates a bare manager on demand if none
 * has woken yet. Screen tracking keeps one root screen: LogScreen stores it, OpenPopup reports a
 * popup as the current screen without changing it, and ClosePopup reports the stored root again. A
 * colon-separated string form of LogEvent is parsed and routed to the two-, three- or
 * four-argument overload.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class using Services. Consolidated access
/// Multiple different providers
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// Call order follows list order; when the list is null every public method returns before
    /// doing anything.
    /// </summary>
    [SerializeField] private List<AnalyticsService> _services;

    private static AnalyticsManager _instance;

    private string _rootScreenName;

    private void Awake()
    {
        // Each Awake overwrites the static reference, so the most recently woken manager becomes
        // the one Instance returns.
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public static AnalyticsManager Instance
    {
        get
        {
            // A manager made here has no services assigned by this code, so its calls forward to
            // nothing until services are added.
            if (_instance == null)
                _instance = new GameObject("#AnalyticsManager")
                    .AddComponent<AnalyticsManager>();
            return _instance;
        }
    }

    public void LogEvent(string category, string action)
    {
        if (_services == null)
            return;

        foreach (var item in _services)
        {
            // A service that is not yet initialized is skipped and the event is not kept for
            // later.
            if (item.IsInitialized)
                item.LogEvent(category, action);
        }
    }

    public void LogEvent(string category, string action, string label)
    {
        if (_services == null)
            return;

        foreach (var item in _services)
        {
            if (item.IsInitialized)
                item.LogEvent(category, action, label);
        }
    }

    public void LogEvent(string category, string action, string label, long value)
    {
        if (_services == null)
            return;

        foreach (var item in _services)
        {
            if (item.IsInitialized)
                item.LogEvent(category, action, label, value);
        }
    }

    public void LogScreen(string screenName)
    {
        if (_services == null)
            return;

        // The root is stored only when the list exists, and it must be set before ClosePopup has a
        // name to report.
        _rootScreenName = screenName;

        foreach (var item in _services)
        {
            if (item.IsInitialized)
                item.LogScreen(screenName);
        }
    }
    
    /// <summary>
    /// The popup is reported as a screen but the root is left alone, so closing any popup, even a
    /// nested one, returns the report to the root rather than to the previous popup.
    /// </summary>
    public void OpenPopup(string popupName)
    {
        if (_services == null)
            return;

        foreach (var item in _services)
        {
            if (item.IsInitialized)
                item.LogScreen(popupName);
        }
    }
    
    public void ClosePopup()
    {
        if (_services == null)
            return;

        foreach (var item in _services)
        {
            if (item.IsInitialized)
                item.LogScreen(_rootScreenName);
        }
    }

    /// <summary>
    /// Parses "CATEGORY:ACTION:LABEL:VALUE"; "shop:tap_price:gold:5" logs with value 5, "menu:open"
    /// uses the two-argument form, "menu" alone logs nothing, and fields after the fourth are
    /// ignored.
    /// </summary>
    public void LogEvent(string analyticsEvent)
    {
        var split = analyticsEvent.Split(':');

        var category = string.Empty;
        var action = string.Empty;
        var label = string.Empty;
        var hasValue = false;
        long value = 0;

        if (split.Length > 0)
            category = split[0];

        if (split.Length > 1)
            action = split[1];

        if (split.Length > 2)
            label = split[2];

        if (split.Length > 3)
        {
            // A non-numeric or out-of-range fourth field makes Convert.ToInt64 throw, and the
            // exception reaches the caller.
            value = System.Convert.ToInt64(split[3]);

            hasValue = true;
        }

        // Empty fields drop to a smaller overload: "a:b::3" has an empty label, so it logs as
        // category "a", action "b", and the value is lost.
        if (!string.IsNullOrEmpty(category) && !string.IsNullOrEmpty(action) && !string.IsNullOrEmpty(label) && hasValue)
            LogEvent(category, action, label, value);
        else if (!string.IsNullOrEmpty(category) && !string.IsNullOrEmpty(action) && !string.IsNullOrEmpty(label))
            LogEvent(category, action, label);
        else if (!string.IsNullOrEmpty(category) && !string.IsNullOrEmpty(action))
            LogEvent(category, action);
    }

    public void LogTransaction(string transactionId, string affiliation, string name, string SKU, string category, double price,
        int quantity,
        string currencyCode)
    {
        if (_services == null)
            return;

        foreach (var item in _services)
        {
            if (item.IsInitialized)
                item.LogTransaction(transactionId, affiliation, name, SKU, category, price, quantity, currencyCode);
        }
    }
}
