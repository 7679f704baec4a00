/*
 * Supplies a set of NotificationDesc reminders through GetNotifications.
 */
using System.Collections.Generic;

public interface INotificationConfig
{
    IEnumerable<NotificationDesc> GetNotifications();
}
