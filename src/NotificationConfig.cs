/*
 * Asset edited in the inspector that hands its list of notification descriptions to the scheduler
 * as is.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "CyteBex/Notification Config")]
public sealed class NotificationConfig : ScriptableObject, INotificationConfig
{
    [SerializeField] 
    private List<NotificationDesc> _notifications;
    
    public IEnumerable<NotificationDesc> GetNotifications()
    {
        return _notifications;
    }
}
