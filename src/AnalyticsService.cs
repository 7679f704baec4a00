/*
 * Abstract base for one analytics provider; AnalyticsManager checks IsInitialized before
 * forwarding each screen, event or transaction call to a subclass.
 */
using UnityEngine;

public abstract class AnalyticsService : MonoBehaviour
{
    /// <summary>
    /// Backing flag that subclasses may use to implement IsInitialized.
    /// </summary>
    protected bool _isInitialized;

    public abstract bool IsInitialized { get; }

    public abstract void Init(bool useCOPPA);

    public abstract void LogScreen(string screenName);

    public abstract void LogEvent(string category, string action);

    public abstract void LogEvent(string category, string action, string label);

    public abstract void LogEvent(string category, string action, string label, long value);

    public abstract void LogTransaction(string transactionId, string affiliation, string name, string sku,
        string category, double price,
        int quantity,
        string currencyCode);
}
