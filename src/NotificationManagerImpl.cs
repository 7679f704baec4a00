/*
 * Schedules local notifications and keeps their ids in PlayerPrefs under one key. A later session
 * can then cancel notifications scheduled by an earlier one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class NotificationManagerImpl : INotificationManager
{
    /// <summary>
    /// The ids are stored as a string with a semicolon after each one, for example "12;15;".
    /// </summary>
    private const string NotificationListKey = "notification_list";
    
    private readonly List<int> _notificationIds = new List<int>();

    /// <summary>
    /// The saved ids are loaded first because the in-memory list starts empty in a new session.
    /// After cancelling, both the list and the saved key are cleared.
    /// </summary>
    public void CancelAllNotifications()
    {
        LoadNotifications();
        
        LocalNotification.ClearNotifications();

        foreach (var id in _notificationIds)
        {
            LocalNotification.CancelNotification(id);    
        }
        
        _notificationIds.Clear();
        
        PlayerPrefs.DeleteKey(NotificationListKey);
    }
    
    public void SheduleNotification(string title, string message, int days)
    {
        TimeSpan delay = CalculateTimeForNotification(days);

        int id = LocalNotification.SendNotification(delay, title, message, new Color32(0xff, 0xff, 0xff, 255), true, true,
            true, "app_icon");

        _notificationIds.Add(id);

        // The whole list is rewritten after each scheduling, so the stored ids stay current.
        SaveNotifications();
    }

    private void SaveNotifications()
    {
        var builder = new StringBuilder();

        foreach (var id in _notificationIds)
        {
            builder.Append(id);
            builder.Append(';');
        }

        PlayerPrefs.SetString(NotificationListKey, builder.ToString());
        PlayerPrefs.Save();
    }
    
    private void LoadNotifications()
    {
        string str = PlayerPrefs.GetString(NotificationListKey);
        
        var notifications = str.Split(';');
        _notificationIds.Clear();

        // "12;15;" splits into "12", "15" and an empty piece. The empty piece fails TryParse and
        // is skipped, as is any other non-number.
        foreach (var idText in notifications)
        {
            int id;
            if (int.TryParse(idText, out id))
            {
                _notificationIds.Add(id);
            }
        }
    }
    
    /// <summary>
    /// Targets the current minute of the hour, with the hour clamped to 10..19, the given number of
    /// days ahead, then fires ten minutes earlier. At 23:30 with days 1, the target is tomorrow
    /// 19:30 and the delay is 19h50m. At 08:15 with days 2, it fires at 10:05 two days later.
    /// </summary>
    private TimeSpan CalculateTimeForNotification(int days)
    {
        DateTime now = DateTime.Now.ToLocalTime();
        
        int daytimeHour = Mathf.Clamp(now.Hour, 10, 19);
        
        var todayAtHour = new DateTime(now.Year, now.Month, now.Day, daytimeHour, now.Minute, 0);

        return todayAtHour + TimeSpan.FromDays(days) - now - TimeSpan.FromMinutes(10);
    }
}
