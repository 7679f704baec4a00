/*
 * Reads feature flags from Firebase Remote Config and falls back to built-in defaults until a
 * fetch has been activated. On Start the component persists across scene loads, asks Firebase to
 * resolve its dependencies and, if they are available, runs Fetch. Fetch registers the defaults,
 * starts a fetch and hands the result to FetchComplete. FetchComplete activates fetched values
 * only after a successful fetch and then removes this component. The static getters need no
 * instance: they choose Firebase values or local defaults by the shared _activated flag, and the
 * three Is helpers read fixed keys through GetBool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Firebase;
using Firebase.RemoteConfig;

public class RemoteConfig : MonoBehaviour
{
    DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

    /// <summary>
    /// Switches every static getter from local defaults to Firebase values; it is set only after a
    /// successful fetch has been activated.
    /// </summary>
    private static bool _activated = false;
    /// <summary>
    /// Static and set once the request starts, so a later Start or a second RemoteConfig object
    /// never fetches again, even if the first fetch failed.
    /// </summary>
    private static bool _fetched = false;

    /// <summary>
    /// Built lazily by InitDefaults; the same map is registered with Firebase and used as the local
    /// fallback.
    /// </summary>
    private static IDictionary<string, object> defaults;

    private const string PARENTAL_CONTROL = "parent_control";
    private const string YOUTUBE_BUTTON = "YoutubeButton";
    private const string YOUTUBE_BUTTON_CLICK = "YoutubeButtonClick";

    // Start is called before the first frame update
    void Start()
    {
        DontDestroyOnLoad(this);
        // On the main thread's scheduler, which the fetch's continuation inherits, so FetchComplete may Destroy.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available)
            {
                Fetch();
            }
            else
            {
                Debug.LogError(
                  "Could not resolve all Firebase dependencies: " + dependencyStatus);
            }
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    void Fetch()
    {
        if (_fetched) 
        {
            return;
        }
        
        // Defaults are built before SetDefaults so Firebase receives the same four keys the local
        // fallback uses.
        InitDefaults();
        FirebaseRemoteConfig.SetDefaults(defaults);        
        
        FirebaseRemoteConfig.FetchAsync().ContinueWith(FetchComplete);
        
        _fetched = true;
    }

    private static void InitDefaults()
    {
        // Rebuilds only when the map is missing or empty, so repeated calls from the getters reuse
        // one map; all four defaults are true.
        if (defaults == null || defaults.Count <= 0)
        {
            defaults = new Dictionary<string, object>();
            defaults.Add("show_ads", true);            
            defaults.Add(PARENTAL_CONTROL, true);
            defaults.Add(YOUTUBE_BUTTON, true);
            defaults.Add(YOUTUBE_BUTTON_CLICK, true);
        }
    }

    void FetchComplete(Task fetchTask)
    {
        // These branches only log; the decision below reads LastFetchStatus from Firebase's Info
        // instead of from the task.
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Fetch completed successfully!");
        }

        var info = FirebaseRemoteConfig.Info;

        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                // Only this branch sets _activated, so a failed or pending fetch leaves every
                // getter on the local defaults.
                FirebaseRemoteConfig.ActivateFetched();
                _activated = true;
                Debug.Log(String.Format("Remote data loaded and ready (last fetch time {0}).",
                   info.FetchTime));
                Debug.Log("Remote config fetched value = " + RemoteConfig.GetBool("show_ads") + " " + RemoteConfig.GetBool("lock_reward_items"));                
                break;
            case LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        Debug.Log("Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                Debug.Log("Latest Fetch call still pending.");
                break;
        }        
        
        // Destroys only this component, not its GameObject, whatever the result; the static
        // getters and flags keep working afterwards.
        Destroy(this);
    }

    /// <summary>
    /// Before activation, a key missing from the defaults yields true, and so does any exception.
    /// For example, GetBool("lock_reward_items") stays true until a fetch has been activated.
    /// </summary>
    public static bool GetBool(string paramName)
    {
        try
        {
            if (_activated)
            {
                return FirebaseRemoteConfig.GetValue(paramName).BooleanValue;
            }
            else
            {
                InitDefaults();
                if (defaults.ContainsKey(paramName))
                {
                    return (bool)defaults[paramName];
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogErrorFormat("Remote config: failed to get parent control state: {0} - " +
                "use true", ex);
        }

        return true;
    }

    /// <summary>
    /// Unlike GetBool, this has no exception guard. The defaults hold only boxed bools, so before
    /// activation unboxing one of those keys as long throws InvalidCastException; an unknown key
    /// yields 0.
    /// </summary>
    public static long GetInt(string paramName)
    {
        if (_activated)
        {
            return FirebaseRemoteConfig.GetValue(paramName).LongValue;
        }
        else
        {
            InitDefaults();
            if (defaults.ContainsKey(paramName))
            {
                return (long)defaults[paramName];
            }
        }

        return 0;
    }

    /// <summary>
    /// Before activation an unknown key gives an empty string, while a key holding a bool default
    /// fails the string cast with InvalidCastException.
    /// </summary>
    public static string GetString(string paramName)
    {
        if (_activated)
        {
            return FirebaseRemoteConfig.GetValue(paramName).StringValue;
        }
        else
        {
            InitDefaults();
            if (defaults.ContainsKey(paramName))
            {
                return (string)defaults[paramName];
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Before activation an unknown key gives 0, the same fallback as GetInt.
    /// </summary>
    public static double GetDouble(string paramName)
    {
        if (_activated)
        {
            return FirebaseRemoteConfig.GetValue(paramName).DoubleValue;
        }
        else
        {
            InitDefaults();
            if (defaults.ContainsKey(paramName))
            {
                return (double)defaults[paramName];
            }
        }

        return 0;
    }
    
    /// <summary>
    /// The default for this key is true, so the parental dialog is required unless a fetched value
    /// turns it off.
    /// </summary>
    public static bool IsParentalControl()
    {
        return GetBool(PARENTAL_CONTROL);
    }

    public static bool IsYoutubeButton()
    {
        return GetBool(YOUTUBE_BUTTON);
    }
    public static bool IsYoutubeButtonClick()
    {
        return GetBool(YOUTUBE_BUTTON_CLICK);
    }
}
