// Stand-in for Xam.Plugins.Notifier: keeps the scheduled local notifications, as the phone's system
// does (in a file beside the app's databases, so they last across starts), for the device to list.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;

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
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "scheduled.txt");

        ConcurrentDictionary<int, ScheduledNotification> scheduled;

        public ConcurrentDictionary<int, ScheduledNotification> Scheduled => scheduled ??= new ConcurrentDictionary<int, ScheduledNotification>(
            (File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0]).Select(line => line.Split('\t')).Select(f =>
                new ScheduledNotification { Id = int.Parse(f[0]), NotifyTime = DateTime.Parse(f[1], CultureInfo.InvariantCulture), Title = f[2], Body = f[3] })
            .ToDictionary(n => n.Id));

        /// <summary>
        /// Show only records the notification in Scheduled and the file, whereas the plugin has the
        /// phone's system show it at notifyTime.
        /// </summary>
        public void Show(string title, string body, int id, DateTime notifyTime)
        {
            Scheduled[id] = new ScheduledNotification { Id = id, Title = title, Body = body, NotifyTime = notifyTime };
            Save();
        }

        public void Cancel(int id)
        {
            Scheduled.TryRemove(id, out _);
            Save();
        }

        void Save()
        {
            lock (this)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllLines(FilePath, Scheduled.Values.Select(n => $"{n.Id}\t{n.NotifyTime.ToString("o", CultureInfo.InvariantCulture)}\t{n.Title}\t{n.Body}"));
            }
        }
    }

    public static class CrossLocalNotifications
    {
        public static LocalNotifications Current { get; } = new LocalNotifications();
    }
}
