// Stand-in for Xam.Plugins.Notifier: keeps the scheduled local notifications (the phone would show
// each at its time) so the device stand-in can list them.
using System;
using System.Collections.Concurrent;

namespace Plugin.LocalNotifications
{
    public class ScheduledNotification
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public DateTime NotifyTime { get; set; }
    }

    public class LocalNotifications
    {
        public ConcurrentDictionary<int, ScheduledNotification> Scheduled { get; } = new ConcurrentDictionary<int, ScheduledNotification>();

        public void Show(string title, string body, int id, DateTime notifyTime)
        {
            Scheduled[id] = new ScheduledNotification { Id = id, Title = title, Body = body, NotifyTime = notifyTime };
        }

        public void Cancel(int id)
        {
            Scheduled.TryRemove(id, out _);
        }
    }

    public static class CrossLocalNotifications
    {
        public static LocalNotifications Current { get; } = new LocalNotifications();
    }
}
