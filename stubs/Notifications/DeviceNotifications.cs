// Stand-in for the device's local notification service (the OS scheduler behind the game's push notices): keeps the scheduled notices and logs them.
using System;
using System.Collections.Generic;

namespace Notifications
{
	public class ScheduledNotice
	{
		public int id;
		public string title;
		public string text;
		public TimeSpan delay;
	}

	public static class DeviceNotifications
	{
		static readonly List<ScheduledNotice> scheduled = new List<ScheduledNotice>();

		public static IReadOnlyList<ScheduledNotice> pending => scheduled;

		public static void Schedule(int id, string title, string text, TimeSpan delay)
		{
			scheduled.RemoveAll(n => n.id == id);
			scheduled.Add(new ScheduledNotice { id = id, title = title, text = text, delay = delay });
			UnityEngine.Debug.Log("[notifications] #" + id + " in " + delay + ": " + title + " - " + text);
		}

		public static void CancelAll()
		{
			scheduled.Clear();
		}
	}
}
