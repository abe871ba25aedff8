using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Device;
using Nortabex.Globals;
using Nortabex.Model;
using Nortabex.Model.Enums;
using Nortabex.XAML.Guides;
using Plugin.LocalNotifications;
using StandIn;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Nortabex.Tests
{
    /// <summary>A fresh phone for each test: empty databases and settings, the app started as the device starts it.</summary>
    public abstract class AppTest
    {
        protected static readonly string Data = Directory.CreateTempSubdirectory("nortabex").FullName;
        protected static readonly TipsHost Site;
        protected readonly Queue<string> Answers = new Queue<string>();
        protected readonly StringWriter Output = new StringWriter();
        protected Phone Phone;
        protected string Screen;

        static AppTest()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Data);
            DependencyService.Register<IBaseUrl, BaseUrl>();
            Site = new TipsHost(Path.Combine(Data, "site"));
            Site.UseAsProxy();
        }

        protected AppTest()
        {
            DatabaseService.ChildrenDatabase.GetChildrenDB().DeleteAsync(c => true).Wait();
            DatabaseService.DiaperTimersDatabase.GetDiaperTimers().DeleteAsync(t => true).Wait();
            DatabaseService.WashMachineTimersDatabase.GetWashMachineTimers().DeleteAsync(t => true).Wait();
            DatabaseService.NotificationsDatabase.DeleteAllNotificationsAsync().Wait();
            CrossLocalNotifications.Current.Scheduled.Clear();
            File.Delete(Path.Combine(Data, "settings.txt"));
            TipsSingleton.Instance.Categories = null;
            SetTips(null);
        }

        /// <summary>Puts the tips list on the site, or takes it away (null).</summary>
        protected static void SetTips(string json)
        {
            string file = Path.Combine(Data, "site", "tips", "tips.json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (json == null)
                File.Delete(file);
            else
                File.WriteAllText(file, json);
        }

        protected void Start()
        {
            Phone = new Phone(() => Answers.Dequeue(), Output);
            Phone.Start();
            Screen = Phone.Screen();
        }

        protected void Do(string command)
        {
            Phone.Do(command);
            Screen = Phone.Screen();
        }

        /// <summary>Taps the control shown with this text (or the tappable frame around it), answering what the app asks.</summary>
        protected void Tap(string text, params string[] answers)
        {
            foreach (var answer in answers)
                Answers.Enqueue(answer);
            Do("tap " + Find(text));
            Assert.Empty(Answers);
        }

        protected int Find(string text)
        {
            var lines = Screen.Split('\n');
            int line = Array.FindLastIndex(lines, l => l.Contains(text));
            Assert.True(line >= 0, $"\"{text}\" is not on the screen:\n{Screen}");
            for (; line >= 0; line--)
            {
                var number = Regex.Match(lines[line], @"^\s*\[(\d+)\]");
                if (number.Success)
                    return int.Parse(number.Groups[1].Value);
            }
            throw new InvalidOperationException($"no control at \"{text}\"");
        }

        protected void Menu(string entry)
        {
            Do("menu");
            Tap(entry);
        }

        protected static Child AddChild(string name, DateTime birthdate, TypeOfDiaper diaperType = TypeOfDiaper.disposable)
        {
            var child = new Child { Name = name, Birthdate = birthdate, DiaperType = diaperType, DayInterval = 9000, NightInterval = 21600, PottyInterval = 2400 };
            DatabaseService.ChildrenDatabase.SaveChildAsync(child).Wait();
            return child;
        }

        protected static DiaperTimer AddTimer(Child child, TypeOfTimer type, DateTime created, double periodicity)
        {
            var timer = new DiaperTimer(child.ID, type, created, periodicity, child.DiaperType);
            timer.SaveTimer().Wait();
            return timer;
        }

        protected static List<DiaperTimer> Timers() => DatabaseService.DiaperTimersDatabase.GetDiaperTimers().ToListAsync().Result;

        protected static List<ScheduledNotification> Notifications() => CrossLocalNotifications.Current.Scheduled.Values.OrderBy(n => n.NotifyTime).ToList();

        /// <summary>Exactly one notification per running timer, at its due time.</summary>
        protected static void AssertNotificationsMatchRunningTimers()
        {
            var due = Timers().Where(t => t.Done == DateTime.MinValue && t.EstimatedTimeOfCompletion > DateTime.Now).Select(t => t.EstimatedTimeOfCompletion)
                .Concat(DatabaseService.WashMachineTimersDatabase.GetWashMachinesAsync().Result.Where(t => t.Done == DateTime.MinValue && t.EstimatedTimeOfCompletion > DateTime.Now).Select(t => t.EstimatedTimeOfCompletion));
            Assert.Equal(due.OrderBy(d => d), Notifications().Select(n => n.NotifyTime));
        }
    }
}
