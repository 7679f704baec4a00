// Stand-in for the local-notification plug-in (LocalNotification): nothing reaches the system; scheduled
// notifications are logged and kept in Scheduled until cancelled or cleared, and Cancelled records the ids
// cancelled one by one. These are the device's state: they outlive Host.Reset() (a relaunch); a test
// clears them itself.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
	public sealed class Notification
	{
		public int Id;
		public TimeSpan Delay;
		public string Title, Message;
	}

	public static readonly List<Notification> Scheduled = new List<Notification>();
	public static readonly List<int> Cancelled = new List<int>();
	private static int _nextId = 1;

	public static int SendNotification(TimeSpan delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon)
	{
		var n = new Notification { Id = _nextId++, Delay = delay, Title = title, Message = message };
		Scheduled.Add(n);
		Debug.Log("Local notification " + n.Id + " in " + delay + ": " + title + " " + message);
		return n.Id;
	}

	public static void CancelNotification(int id)
	{
		Cancelled.Add(id);
		Scheduled.RemoveAll(n => n.Id == id);
	}

	public static void ClearNotifications()
	{
		Scheduled.Clear();
	}
}
