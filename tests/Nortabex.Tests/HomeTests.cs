using System;
using System.Linq;
using Nortabex.Helper;
using Nortabex.Model;
using Nortabex.Model.Enums;
using StandIn;
using Xunit;

namespace Nortabex.Tests
{
    public class HomeTests : AppTest
    {
        static WashMachineTimer AddLaundry(DateTime created, double periodicity)
        {
            var laundry = new WashMachineTimer(created, periodicity);
            DatabaseService.WashMachineTimersDatabase.SaveWashMachineTimerAsync(laundry).Wait();
            return laundry;
        }

        [Fact]
        public void HomeShowsEachChildsTimerAndTheLaundry()
        {
            var emma = AddChild("Emma", new DateTime(2024, 3, 5));
            var tom = AddChild("Tom", new DateTime(2023, 1, 2));
            AddChild("Ann", new DateTime(2022, 7, 8));
            AddTimer(emma, TypeOfTimer.day, DateTime.Now, 9000);
            AddTimer(tom, TypeOfTimer.potty, DateTime.Now.AddMinutes(-61), 2400);
            AddLaundry(DateTime.Now.AddHours(-1), 86400);
            Start();

            Assert.Contains(string.Format(Lang.Lang.diaperFormatTimeIn, "Emma", "2 h 29 min"), Screen);
            Assert.Contains(string.Format(Lang.Lang.pottyFormatTimeBefore, "Tom", "21 min"), Screen);
            Assert.Contains(string.Format(Lang.Lang.startedAt, DateTime.Now.AddMinutes(-61).ToString("HH:mm")), Screen);
            Assert.Contains(Lang.Lang.noTimersToShowChild, Screen.Substring(Screen.IndexOf("Ann")));
            Assert.Contains(string.Format(Lang.Lang.laundryFormatTimeIn, "22 h 59 min"), Screen);

            long timers = System.Threading.Timer.ActiveCount;
            for (int i = 0; i < 3; i++)
                UiThread.Current.Run(() => Phone.VisiblePage.SendAppearing());
            Assert.True(System.Threading.Timer.ActiveCount < timers + 3, "each appearance of Home starts one more reload timer");
        }

        [Fact]
        public void DoneStartsTheNextTimerWithTheIntervalOfTheMode()
        {
            Settings.IsDay = false;
            var emma = AddChild("Emma", new DateTime(2024, 3, 5));
            var tom = AddChild("Tom", new DateTime(2023, 1, 2));
            var diaper = AddTimer(emma, TypeOfTimer.night, DateTime.Now.AddHours(-1), 21600);
            var potty = AddTimer(tom, TypeOfTimer.potty, DateTime.Now.AddMinutes(-10), 2400);
            Start();

            Tap("<" + Lang.Lang.doneDiaperButtonChild + ">", "No");
            Assert.Equal(2, Timers().Count(t => t.Done == DateTime.MinValue));

            Tap("<" + Lang.Lang.doneDiaperButtonChild + ">", "Yes");
            Tap("<" + Lang.Lang.donePottyButtonChild + ">", "Yes");

            var running = Timers().Where(t => t.Done == DateTime.MinValue).OrderBy(t => t.ChildId).ToList();
            Assert.DoesNotContain(running, t => t.ID == diaper.ID || t.ID == potty.ID);
            Assert.Equal((emma.ID, TypeOfTimer.night, emma.NightInterval), (running[0].ChildId, running[0].TimerType, running[0].Periodicity));
            Assert.Equal((tom.ID, TypeOfTimer.potty, tom.PottyInterval), (running[1].ChildId, running[1].TimerType, running[1].Periodicity));
            Assert.Contains(string.Format(Lang.Lang.diaperFormatTimeIn, "Emma", "5 h 59 min"), Screen);
            AssertNotificationsMatchRunningTimers();
            Assert.Equal(new[] { "Tom", "Emma" }, Notifications().Select(n => n.Body.Contains("Tom") ? "Tom" : "Emma"));
        }

        [Fact]
        public void DelayLengthensTheTimerOnce()
        {
            var emma = AddChild("Emma", new DateTime(2024, 3, 5));
            var timer = AddTimer(emma, TypeOfTimer.day, DateTime.Now.AddMinutes(-100), 9000);
            Start();

            Assert.Contains("<" + Lang.Lang.delayButtonChild + "> (disabled)", Screen);
            Assert.Contains("0) -30 min  1) 15 min  2) 30 min  3) 45 min  4) 1 h", Screen);
            Do($"pick {Find(Lang.Lang.delayPickerChild)} 2");
            Tap("<" + Lang.Lang.delayButtonChild + ">", "Yes");
            Assert.Contains("? " + string.Format(Lang.Lang.delayWarningTitleChild, 30), Output.ToString());

            var delayed = Timers().Single();
            Assert.Equal((9000.0 + 1800, true), (delayed.Periodicity, delayed.WasDelayed));
            Assert.Equal(timer.Created.AddSeconds(10800), delayed.EstimatedTimeOfCompletion);
            Assert.Contains("<" + Lang.Lang.delayButtonChild + "> (disabled)", Screen);
            Assert.Contains("(disabled)", Screen.Substring(Screen.IndexOf(Lang.Lang.delayPickerChild)).Split('\n')[0]);
            AssertNotificationsMatchRunningTimers();
        }

        [Fact]
        public void LaundryDoneStartsTheNextAtTheSameTimeOfDay()
        {
            AddChild("Emma", new DateTime(2024, 3, 5));
            var laundry = AddLaundry(DateTime.Today.AddDays(-2).AddHours(9.5), 2 * 86400);
            Start();

            Tap("<" + Lang.Lang.doneButtonWashMachine + ">", "Yes");

            var timers = DatabaseService.WashMachineTimersDatabase.GetWashMachinesAsync().Result;
            Assert.NotEqual(DateTime.MinValue, timers.Single(t => t.ID == laundry.ID).Done);
            var next = timers.Single(t => t.Done == DateTime.MinValue);
            Assert.Equal(DateTime.Today.AddDays(2).AddHours(9.5), next.EstimatedTimeOfCompletion);
            AssertNotificationsMatchRunningTimers();
        }

        [Fact]
        public void EveningOffersTheSwitchToNight()
        {
            var zone = Environment.GetEnvironmentVariable("TZ");
            int offset = (21 - DateTime.UtcNow.Hour + 24) % 24;
            offset = offset > 14 ? offset - 24 : offset;
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" + offset : offset < 0 ? "+" + -offset : ""));
            TimeZoneInfo.ClearCachedData();
            try
            {
                var emma = AddChild("Emma", new DateTime(2024, 3, 5));
                var tom = AddChild("Tom", new DateTime(2023, 1, 2));
                AddTimer(emma, TypeOfTimer.day, DateTime.Now.AddHours(-1), 9000);
                AddTimer(tom, TypeOfTimer.potty, DateTime.Now, 2400);
                Start();
                Assert.Contains(Lang.Lang.itsGettingLateHomePage, Screen);

                Tap("<" + Lang.Lang.changeToNightButtonHomePage + ">", "Yes");

                Assert.False(Settings.IsDay);
                var running = Timers().Where(t => t.Done == DateTime.MinValue).OrderBy(t => t.ChildId).ToList();
                Assert.Equal((TypeOfTimer.night, emma.NightInterval), (running[0].TimerType, running[0].Periodicity));
                Assert.Equal(DateTime.Today.AddDays(1).AddHours(6), running[1].EstimatedTimeOfCompletion, TimeSpan.FromSeconds(1));
                Assert.DoesNotContain(Lang.Lang.itsGettingLateHomePage, Screen);
                AssertNotificationsMatchRunningTimers();
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void BirthdayBannerNamesTheChildren()
        {
            AddChild("Emma", DateTime.Today.AddYears(-2));
            AddChild("Tom", DateTime.Today.AddYears(-1));
            AddChild("Ann", DateTime.Today.AddDays(-1).AddYears(-1));
            Start();

            Assert.Contains(string.Format(Lang.Lang.birthdayPluralText, "Emma" + Lang.Lang.birthdayAnd + "Tom"), Screen);
        }

        [Fact]
        public void MilestoneBannerSharesTheCount()
        {
            var emma = AddChild("Emma", new DateTime(2024, 3, 5));
            for (int i = 0; i < 99; i++)
                DatabaseService.DiaperTimersDatabase.SaveDiaperTimerAsync(new DiaperTimer(emma.ID, TypeOfTimer.day, DateTime.Now.AddDays(-i - 1), 9000, emma.DiaperType) { Done = DateTime.Now.AddDays(-i - 1) }).Wait();
            AddTimer(emma, TypeOfTimer.day, DateTime.Now, 9000);
            Start();
            Assert.DoesNotContain(Lang.Lang.sharePromptLabel, Screen);

            Tap("<" + Lang.Lang.doneDiaperButtonChild + ">", "Yes");
            string banner = string.Format(Lang.Lang.diaperChangerOfTheYearString, 100);
            Assert.Contains(banner, Screen);

            string text = string.Format(Lang.Lang.diaperChangerOfTheYearStringToShare, 100);
            Tap(banner, Lang.Lang.shareThroughFacebook);
            Assert.Contains("open: " + string.Format(Lang.Lang.shareDiaperChangerOfTheYearUrl, System.Web.HttpUtility.UrlEncode(text)), Output.ToString());
            Tap(banner, Lang.Lang.shareThroughOthers);
            Assert.Contains(text, Output.ToString().Split("open: ").Last());
        }
    }
}
