using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class NotificationManagerImpl : INotificationManager
{
    private const string NotificationListKey = "notification_list";
    
    private readonly List<int> _notificationIds = new List<int>();

    public void CancelAllNotifications()
    {
        LoadNotifications();
        
        LocalNotification.ClearNotifications();

        foreach (var i in _notificationIds)
        {
            LocalNotification.CancelNotification(i);    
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

        SaveNotifications();
    }

    private void SaveNotifications()
    {
        var builder = new StringBuilder();

        foreach (var i in _notificationIds)
        {
            builder.Append(i);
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

        foreach (var sp in notifications)
        {
            int val;
            if (int.TryParse(sp, out val))
            {
                _notificationIds.Add(val);
            }
        }
    }
    
    private TimeSpan CalculateTimeForNotification(int days)
    {
        DateTime now = DateTime.Now.ToLocalTime();
        
        int morihgHour = Mathf.Clamp(now.Hour, 10, 19);
        
        var nextDay = new DateTime(now.Year, now.Month, now.Day, morihgHour, now.Minute, 0);

        var next = nextDay + TimeSpan.FromDays(days) - now - TimeSpan.FromMinutes(10);
        return next;
    }
}
