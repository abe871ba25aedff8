using System;
using System.IO;
using System.Linq;
using Nortabex.Model.Enums;
using Nortabex.XAML.ChildAndWashMachine;
using StandIn;
using Xunit;

namespace Nortabex.Tests
{
    public class ChildTests : AppTest
    {
        static string Photo(byte content)
        {
            string path = Path.Combine(Data, "photo" + content + ".jpg");
            File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, content });
            return path;
        }

        [Fact]
        public void AddChildWalksTheWizardAndSavesChildTimerAndLaundry()
        {
            AddChild("Emma", new DateTime(2024, 3, 5));
            Start();
            Menu(Lang.Lang.masterSettings);
            Tap("<" + Lang.Lang.addChildButtonSettings + ">");

            Tap("<Next>", "OK");
            Assert.Contains("? " + Lang.Lang.warningTitleAddChildNamePage, Output.ToString());
            Assert.IsType<AddChildNamePage>(Phone.VisiblePage);

            Do($"type {Find("entry:")} Tom");
            Do($"date {Find("date:")} 2025-01-20");
            string photo = Photo(7);
            Tap("<" + Lang.Lang.photoChooserAddChildNamePage + ">", photo);
            Tap("<Next>");
            Tap("<" + Lang.Lang.clothAddChildTypeOfDiaperPage + ">");

            Tap("<Next>", "OK");
            Assert.IsType<MakeWashMachineTimer>(Phone.VisiblePage);
            Tap("<" + Lang.Lang.everySecondDayButtonMakeWashMachineTimer + ">");
            Do($"time {Find("time:")} 08:00");
            Tap("<Next>");

            Assert.IsType<AddChildTimersPage>(Phone.VisiblePage);
            Do("tap 2");
            Do("tap 2");
            Assert.Contains("[2] <+> (disabled)", Screen);
            Do("tap 6");
            Tap("<Next>");
            Tap("<" + Lang.Lang.pottyAddChildSelectTimerPage + ">");
            Tap("<" + Lang.Lang.doneButtonAddChildSelectTimerPage + ">");

            Assert.IsType<SettingsPage>(Phone.VisiblePage);
            Assert.Contains("20. 01. 2025", Screen);
            var tom = DatabaseService.ChildrenDatabase.GetChildrenAsync().Result.Single(c => c.Name == "Tom");
            Assert.Equal(new DateTime(2025, 1, 20), tom.Birthdate);
            Assert.Equal(TypeOfDiaper.cloth, tom.DiaperType);
            Assert.Equal((3 * 3600, 6 * 3600, 50 * 60), (tom.DayInterval, tom.NightInterval, tom.PottyInterval));
            Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(tom.PathToImage));
            var timer = Assert.Single(Timers());
            Assert.Equal((tom.ID, TypeOfTimer.potty, 3000.0), (timer.ChildId, timer.TimerType, timer.Periodicity));
            var laundry = DatabaseService.WashMachineTimersDatabase.GetActiveWashMachineTimerAsync().Result;
            Assert.Equal((DateTime.Today.AddHours(8), 2 * 24 * 3600.0), (laundry.Created, laundry.Periodicity));
            AssertNotificationsMatchRunningTimers();
            Assert.Contains(Notifications(), n => n.Body.Contains("Tom") && n.Title == Lang.Lang.pottyTitleNotification);
        }

        [Fact]
        public void ChildDetailEditsAndSavesTheChild()
        {
            var emma = AddChild("Emma", new DateTime(2024, 3, 5), TypeOfDiaper.cloth);
            DatabaseService.WashMachineTimersDatabase.SaveWashMachineTimerAsync(new Model.WashMachineTimer(DateTime.Today.AddHours(9), 86400)).Wait();
            var day = AddTimer(emma, TypeOfTimer.day, DateTime.Now, emma.DayInterval);
            Start();
            Menu(Lang.Lang.masterSettings);
            Tap("Emma");
            Assert.IsType<ChildDetailPage>(Phone.VisiblePage);

            Tap("<" + Lang.Lang.changePhotoTextChildDetailPage + ">", Photo(9));
            Assert.True(File.Exists(DatabaseService.ChildrenDatabase.GetChildAsync(emma.ID).Result.PathToImage));
            Tap("<" + Lang.Lang.removePhotoButton + ">", "Yes");
            Assert.Equal("", DatabaseService.ChildrenDatabase.GetChildAsync(emma.ID).Result.PathToImage);
            Do($"type {Find("entry:")} Emma Rose");
            Do($"date {Find("date:")} 2024-04-06");
            Tap("<" + Lang.Lang.onetimeAddChildTypeOfDiaperPage + ">");
            Do("tap " + System.Text.RegularExpressions.Regex.Match(Screen, @"\[(\d+)\] <->").Groups[1].Value);
            Tap("<" + Lang.Lang.nightAddChildSelectTimerPage + ">");
            UiThread.Current.Run(() => Phone.VisiblePage.SendAppearing()); // as on coming back from the photo picker
            Tap("<" + Lang.Lang.doneButtonAddChildSelectTimerPage + ">");

            Assert.IsType<SettingsPage>(Phone.VisiblePage);
            var saved = DatabaseService.ChildrenDatabase.GetChildAsync(emma.ID).Result;
            Assert.Equal(("Emma Rose", new DateTime(2024, 4, 6), TypeOfDiaper.disposable), (saved.Name, saved.Birthdate, saved.DiaperType));
            Assert.Equal(7200 + 21600, saved.DayInterval + saved.NightInterval);
            Assert.NotEqual(DateTime.MinValue, Timers().Single(t => t.ID == day.ID).Done);
            var night = Timers().Single(t => t.Done == DateTime.MinValue);
            Assert.Equal((TypeOfTimer.night, 21600.0), (night.TimerType, night.Periodicity));
            AssertNotificationsMatchRunningTimers();
            Assert.Contains(Notifications(), n => n.Body.Contains("Emma Rose") && n.Title == Lang.Lang.diaperTitleNotification);
        }

        [Fact]
        public void RemovingAChildIsConfirmedFirst()
        {
            var emma = AddChild("Emma", new DateTime(2024, 3, 5));
            AddTimer(emma, TypeOfTimer.day, DateTime.Now, emma.DayInterval);
            Start();
            Menu(Lang.Lang.masterSettings);
            Tap("Emma");

            Tap("<" + Lang.Lang.removeButtonChildDetailPage + ">", "No");
            Assert.NotNull(DatabaseService.ChildrenDatabase.GetChildAsync(emma.ID).Result);
            Assert.Single(Notifications());

            Tap("<" + Lang.Lang.removeButtonChildDetailPage + ">", "Yes");
            Assert.Null(DatabaseService.ChildrenDatabase.GetChildAsync(emma.ID).Result);
            Assert.All(Timers(), t => Assert.NotEqual(DateTime.MinValue, t.Done));
            Assert.Empty(Notifications());
            Assert.IsType<SettingsPage>(Phone.VisiblePage);
            Assert.DoesNotContain("Emma", Screen);
        }
    }
}
