/// <summary>
/// Cancels all notifications, or schedules one from a title, a message and a count of days.
/// </summary>
public interface INotificationManager
{
    void CancelAllNotifications();
    void SheduleNotification(string title, string message, int days);
}
