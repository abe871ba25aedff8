/*
 * Drives the app through the AppTest harness to check the settings and statistics screens.
 * Children, diaper timers and laundry runs are either seeded in the database or entered through
 * taps. Each test then reads the rendered Screen text, the Output log, the visible page and the
 * stored timers. Localized Lang strings serve both as tap targets and as expected text.
 */
using System;
using System.Linq;
using Nortabex.Model;
using Nortabex.Model.Enums;
using Nortabex.XAML.ChildAndWashMachine;
using Xunit;

namespace Nortabex.Tests
{
    public class SettingsTests : AppTest
    {
        [Fact]
        public void SettingsListsChildrenLaundryAndOpensTheLinks()
        {
            AddChild("Emma", new DateTime(2024, 3, 5));
            Start();
            Menu(Lang.Lang.masterSettings);

            Assert.Contains("Emma", Screen);
            // The birth date 2024-03-05 is expected to render day first, as "05. 03. 2024".
            Assert.Contains("05. 03. 2024", Screen);
            Assert.Contains(Lang.Lang.noWashMachineTimerToShow, Screen);
            Tap(Lang.Lang.settingsNortabexSiteText);
            // Output is split on "\n====" and [^2] takes the next-to-last chunk, which must end
            // with the open request for the tapped link.
            Assert.EndsWith("open: " + Lang.Lang.settingsNortabexSiteLink, Output.ToString().Split("\n====")[^2].Trim());
            Tap(Lang.Lang.settingsNortabexPolicyText);
            Assert.EndsWith("open: " + Lang.Lang.settingsNortabexPolicyLink, Output.ToString().Split("\n====")[^2].Trim());
        }

        [Fact]
        public void LaundryReminderIsCreatedEditedAndDeleted()
        {
            // The child is created with cloth diapers, and the taps below are expected to reach
            // the MakeWashMachineTimer page.
            AddChild("Emma", new DateTime(2024, 3, 5), TypeOfDiaper.cloth);
            Start();
            Menu(Lang.Lang.masterSettings);
            Tap("Emma");
            Tap("<" + Lang.Lang.doneButtonAddChildSelectTimerPage + ">");

            Assert.IsType<MakeWashMachineTimer>(Phone.VisiblePage);
            // Pressing done before any period is chosen raises a warning, answered OK, which the
            // log records as a line starting with "? " and the warning title.
            Tap("<" + Lang.Lang.doneButtonWashMachine + ">", "OK");
            Assert.Contains("? " + Lang.Lang.warningTitleMakeWashMachineTimer, Output.ToString());
            Tap("<" + Lang.Lang.everyDayButtonMakeWashMachineTimer + ">");
            Do($"time {Find("time:")} 23:50");
            Tap("<" + Lang.Lang.doneButtonWashMachine + ">");
            Assert.IsType<SettingsPage>(Phone.VisiblePage);
            var created = DatabaseService.WashMachineTimersDatabase.GetActiveWashMachineTimerAsync().Result;
            // With the every-day period at 23:50, the first completion falls on the next day: a
            // run on day D expects D+1 23:50.
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(23).AddMinutes(50), created.EstimatedTimeOfCompletion);

            Tap(Lang.Lang.laundryReminderSettings);
            Tap("<" + Lang.Lang.everyThirdDayButtonMakeWashMachineTimer + ">");
            Do($"time {Find("time:")} 07:15");
            Tap("<" + Lang.Lang.doneButtonAddChildSelectTimerPage + ">");
            var edited = DatabaseService.WashMachineTimersDatabase.GetActiveWashMachineTimerAsync().Result;
            // Every third day at 07:15 stores a periodicity of 3 * 86400 = 259200 seconds and a
            // completion three days ahead at 7.25 h, that is 07:15.
            Assert.Equal((3 * 86400.0, DateTime.Today.AddDays(3).AddHours(7.25)), (edited.Periodicity, edited.EstimatedTimeOfCompletion));
            AssertNotificationsMatchRunningTimers();

            Tap(Lang.Lang.laundryReminderSettings);
            // Answering No to the delete confirmation keeps the detail page; Yes removes the timer
            // and its notifications, and settings falls back to the no-timer text.
            Tap("<" + Lang.Lang.deleteButtonWashMachineDetailPage + ">", "No");
            Assert.IsType<WashMachineDetailPage>(Phone.VisiblePage);
            Tap("<" + Lang.Lang.deleteButtonWashMachineDetailPage + ">", "Yes");
            Assert.Empty(DatabaseService.WashMachineTimersDatabase.GetWashMachinesAsync().Result);
            Assert.Empty(Notifications());
            Assert.Contains(Lang.Lang.noWashMachineTimerToShow, Screen);
        }

        [Fact]
        public void StatsCountChangesLaundryAndIntervalsPerPeriodAndChild()
        {
            var emma = AddChild("Emma", new DateTime(2024, 3, 5));
            var tom = AddChild("Tom", new DateTime(2023, 1, 2));
            // Saves a finished diaper timer that started hours before done, lasting hours * 3600
            // seconds, with the child's diaper type.
            void Done(Child child, TypeOfTimer type, DateTime done, double hours) =>
                DatabaseService.DiaperTimersDatabase.SaveDiaperTimerAsync(new DiaperTimer(child.ID, type, done.AddHours(-hours), hours * 3600, child.DiaperType) { Done = done }).Wait();
            // Seed: Emma has two day changes just now (2 h and 3 h) and one two days ago (2 h);
            // Tom has one 6 h night change three days ago; one laundry run finished just now.
            Done(emma, TypeOfTimer.day, DateTime.Now.AddSeconds(-1), 2);
            Done(emma, TypeOfTimer.day, DateTime.Now.AddSeconds(-2), 3);
            Done(emma, TypeOfTimer.day, DateTime.Now.AddDays(-2), 2);
            Done(tom, TypeOfTimer.night, DateTime.Now.AddDays(-3), 6);
            DatabaseService.WashMachineTimersDatabase.SaveWashMachineTimerAsync(new WashMachineTimer(DateTime.Now.AddDays(-1), 86400) { Done = DateTime.Now.AddSeconds(-3) }).Wait();
            Start();
            Menu(Lang.Lang.masterStats);

            // Returns the trimmed line after the first line starting with label; SkipWhile leaves
            // the label line at index 0, hence ElementAt(1).
            string Stat(string label) => Screen.Split('\n').SkipWhile(l => !l.StartsWith(label)).ElementAt(1).Trim();
            // The default period counts only today: two changes, one laundry run, (2 h + 3 h) / 2
            // = 2 h 30 min between day changes, and no night change.
            Assert.Equal(("2", "1", "2 h 30 min", "0 min"), (Stat(Lang.Lang.diaperChangeCountLabel), Stat(Lang.Lang.washmachineCountLabel), Stat(Lang.Lang.ppiDailyLabel), Stat(Lang.Lang.ppiNightlyLabel)));
            Assert.Contains(Lang.Lang.dayPeriodPlotTitle, Screen);
            // The day plot lists one line per date, oldest first, holding 1, 0 and 2 changes.
            Assert.Contains($"  {DateTime.Today.AddDays(-2):d/M/yyyy}: 1\n  {DateTime.Today.AddDays(-1):d/M/yyyy}: 0\n  {DateTime.Today:d/M/yyyy}: 2\n", Screen);

            Tap("<" + Lang.Lang.weekPeriodLabel + ">");
            // Over the week all four changes count; day intervals average (2 + 3 + 2) / 3 = 2 h 20
            // min, and Tom's night change gives 6 h. The last indented plot line must report all
            // four.
            Assert.Equal(("4", "2 h 20 min", "6 h"), (Stat(Lang.Lang.diaperChangeCountLabel), Stat(Lang.Lang.ppiDailyLabel), Stat(Lang.Lang.ppiNightlyLabel)));
            Assert.EndsWith(": 4", Screen.Split('\n').Last(l => l.StartsWith("  ")).TrimEnd());

            // Picker index 2 restricts the figures to Tom's single night change.
            Do($"pick {Find(Lang.Lang.childPickerDefaultText)} 2");
            Assert.Equal(("1", "0 min", "6 h"), (Stat(Lang.Lang.diaperChangeCountLabel), Stat(Lang.Lang.ppiDailyLabel), Stat(Lang.Lang.ppiNightlyLabel)));

            Tap("<" + Lang.Lang.monthPeriodLabel + ">");
            Assert.Contains(Lang.Lang.monthPeriodPlotTitle, Screen);
            // Tom is still selected, so the month and year plots show one change in the bucket for
            // the month and year of three days ago.
            Assert.Contains($"  {DateTime.Today.AddDays(-3):MMMM}: 1", Screen);
            Tap("<" + Lang.Lang.yearPeriodLabel + ">");
            Assert.Contains(Lang.Lang.yearPeriodPlotTitle, Screen);
            Assert.Contains($"  {DateTime.Today.AddDays(-3):yyyy}: 1", Screen);
        }
    }
}
