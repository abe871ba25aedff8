using System;
using System.Linq;
using System.Threading.Tasks;
using Nortabex.Helper;
using Nortabex.Model;
using Nortabex.Model.Enums;
using Nortabex.Model.Notifications;
using Plugin.LocalNotifications;
using StandIn;
using Xunit;

namespace Nortabex.Tests
{
    public class RulesTests : AppTest
    {
        [Fact]
        public void IntervalsAreShownInMinutesOrHours()
        {
            Assert.Equal("40 min", StringFormatter.FormatInterval(2400));
            Assert.Equal("90 min", StringFormatter.FormatInterval(5400, true));
            Assert.Equal("1 h 30 min", StringFormatter.FormatInterval(5400));
            Assert.Equal("6 h", StringFormatter.FormatInterval(21600));
            Assert.Equal("-2 h", StringFormatter.FormatInterval(-7200));
        }

        [Fact]
        public void TimeToActionSaysInBeforeItIsDueAndAgoAfter()
        {
            var child = new Child { Name = "Emma" };
            var potty = new DiaperTimer(1, TypeOfTimer.potty, DateTime.Now.AddMinutes(-50), 2400, TypeOfDiaper.cloth);
            var diaper = new DiaperTimer(1, TypeOfTimer.day, DateTime.Now.AddSeconds(-30), 3600, TypeOfDiaper.cloth);

            Assert.Equal(string.Format(Lang.Lang.pottyFormatTimeBefore, "Emma", "10 min"), StringFormatter.FormatTimeToAction(child, potty));
            Assert.Equal(string.Format(Lang.Lang.diaperFormatTimeIn, "Emma", "59 min"), StringFormatter.FormatTimeToAction(child, diaper));
            var now = new DateTime(2026, 1, 1, 12, 0, 0);
            Assert.Equal(string.Format(Lang.Lang.laundryFormatTimeIn, "2 h"), StringFormatter.FormatTimeToLaundry(now, 3 * 3600, now.AddHours(1)));
            Assert.Equal(string.Format(Lang.Lang.laundryFormatTimeBefore, "1 h"), StringFormatter.FormatTimeToLaundry(now, 3600, now.AddHours(2)));
        }

        [Fact]
        public void SavingATimerComputesItsDueTime()
        {
            var child = AddChild("Emma", new DateTime(2024, 3, 5));
            var timer = AddTimer(child, TypeOfTimer.day, new DateTime(2030, 1, 1, 8, 0, 0), 9000);
            timer.Periodicity = 10800;
            timer.SaveTimerNoReschedule().Wait();

            Assert.Equal(new DateTime(2030, 1, 1, 11, 0, 0), DatabaseService.DiaperTimersDatabase.GetDiaperTimerAsync(timer.ID).Result.EstimatedTimeOfCompletion);
        }

        [Fact]
        public void QueriesTellActiveToBeNotifiedAndDoneTimers()
        {
            var emma = AddChild("Emma", new DateTime(2024, 3, 5));
            var tom = AddChild("Tom", new DateTime(2023, 1, 2));
            var running = AddTimer(emma, TypeOfTimer.day, DateTime.Now, 9000);
            var overdue = AddTimer(emma, TypeOfTimer.potty, DateTime.Now.AddHours(-2), 2400);
            var done = AddTimer(tom, TypeOfTimer.night, DateTime.Now.AddHours(-8), 21600);
            done.Done = DateTime.Now;
            done.SaveTimerNoReschedule().Wait();
            var db = DatabaseService.DiaperTimersDatabase;

            Assert.Equal(new[] { running.ID, overdue.ID }, db.GetActiveDiaperTimersAsync(emma.ID).Result.Select(t => t.ID).OrderBy(id => id));
            Assert.Empty(db.GetActiveDiaperTimersAsync(tom.ID).Result);
            Assert.Equal(running.ID, Assert.Single(db.GetDiaperTimersToBeNotifiedAsync().Result).ID);
            Assert.Equal((1, 1, 0), (db.GetDoneDipersCount().Result, db.GetDoneDipersCount(tom.ID).Result, db.GetDoneDipersCount(emma.ID).Result));
        }

        [Fact]
        public void RescheduleCancelsTheOldAndSchedulesOnePerRunningTimer()
        {
            var old = new Notification(DateTime.Now.AddHours(1));
            DatabaseService.NotificationsDatabase.SaveNotificationAsync(old).Wait();
            CrossLocalNotifications.Current.Show("old", "old", old.ID, old.ArriveTime);
            var emma = AddChild("Emma", new DateTime(2024, 3, 5));
            AddTimer(emma, TypeOfTimer.potty, DateTime.Now, 2400);
            AddTimer(emma, TypeOfTimer.night, DateTime.Now, 21600);
            DatabaseService.WashMachineTimersDatabase.SaveWashMachineTimerAsync(new WashMachineTimer(DateTime.Now, 86400)).Wait();

            NotificationService.RescheduleNotifications().Wait();

            Assert.DoesNotContain(Notifications(), n => n.Title == "old");
            Assert.Equal(new[] { Lang.Lang.pottyTitleNotification, Lang.Lang.diaperTitleNotification, Lang.Lang.laundryTitleNotification }, Notifications().Select(n => n.Title));
            Assert.Equal(string.Format(Lang.Lang.diaperMessageNotification, "Emma"), Notifications()[1].Body);
            AssertNotificationsMatchRunningTimers();

            var ui = new UiThread();
            var both = new TaskCompletionSource<Task>();
            ui.Post(_ => both.SetResult(Task.WhenAll(NotificationService.RescheduleNotifications(), NotificationService.RescheduleNotifications())), null);
            Assert.True(both.Task.Wait(5000) && both.Task.Result.Wait(5000), "two reschedules on the UI thread wait for each other forever");
            AssertNotificationsMatchRunningTimers();

            DatabaseService.ChildrenDatabase.GetChildrenDB().DeleteAsync(c => c.ID == emma.ID).Wait();
            Assert.ThrowsAny<Exception>(() => NotificationService.RescheduleNotifications().Wait());
            Timers().ForEach(t => { t.Done = DateTime.Now; t.SaveTimerNoReschedule().Wait(); });
            Assert.True(Task.Run(NotificationService.RescheduleNotifications).Wait(5000), "a failed reschedule holds up the next one");
            Assert.Equal(new[] { Lang.Lang.laundryTitleNotification }, Notifications().Select(n => n.Title));
        }
    }
}
