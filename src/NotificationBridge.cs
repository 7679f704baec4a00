/*
 * Links app pause and resume to local notifications, and persists across scenes. Notifications are
 * cancelled at launch and on resume, and the configured set is scheduled on pause. As a result,
 * notifications are pending only while the app is in the background.
 */
using UnityEngine;
using Project.Controllers;
using Random = UnityEngine.Random;

public sealed class NotificationBridge : MonoBehaviour
{
    [SerializeField]
    private NotificationConfig _config;

    private INotificationManager _manager = new NotificationManagerImpl();

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        
        Debug.Log("Notifications: cancel all old notifications at start");
        // Clears anything left from a previous session.
        _manager.CancelAllNotifications();
    }
    
    private void OnApplicationPause(bool pause)
    {
        if (_config == null)
        {
            Debug.LogError("Notifications: can't shedule notifications - config is null");
            return;
        }

        if (pause)
        {
            Debug.Log("Notifications: pause - shedule all notifications");
            foreach (NotificationDesc desc in _config.GetNotifications())
            {
                // A continuous entry is scheduled ten times at multiples of its interval.
                // ShowAfterDays 3 gives days 3, 6, and so on up to 30, each with its own randomly
                // picked message.
                if(desc.Continuous){
                    for (int i = 1; i <= 10; i++)
                    {
                        _manager.SheduleNotification(LocalizationController.GetText(SelectRandom(desc.MessageKeys)), "", desc.ShowAfterDays * i);
                    }
                }
                else
                    _manager.SheduleNotification(LocalizationController.GetText(SelectRandom(desc.MessageKeys)), "", desc.ShowAfterDays);
            }
        }
        else
        {
            Debug.Log("Notifications: unpause - cancel all notifications");
            _manager.CancelAllNotifications();
        }
        
    }

    private string SelectRandom(string[] keys)
    {
        if(keys == null || keys.Length == 0) return string.Empty;

        // Random.Range with ints excludes the upper bound, so the index stays within 0..Length-1.
        return keys[Random.Range(0, keys.Length)];
    }
}
