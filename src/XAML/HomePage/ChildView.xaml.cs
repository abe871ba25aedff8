/*
 * Code-behind for a home-page card that shows one child's name, photo and active diaper or potty
 * timer, and lets the user mark the timer done or delay it. The constructor starts asynchronous
 * loads of the child's image and active timers from the timers database. DisplayTimer fills the
 * single timer panel and rebuilds the delay options through InitPicker. The picker's selection
 * sets delayMinutes and enables the delay button, which DelayTimerClicked then uses. Each button's
 * StyleId carries the shown timer's ID, so the click handlers can reload that timer from the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Nortabex.Helper;
using Nortabex.Lang;
using Nortabex.Model;
using Nortabex.Model.Enums;
using static Nortabex.DatabaseService;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Nortabex.XAML.HomePage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChildView
    {
        readonly Child child;
        /// <summary>
        /// Delay choices in minutes, negative values shortening the timer; InitPicker filters them
        /// per timer.
        /// </summary>
        readonly List<int> constDelayMinutes = new List<int> { -12 * 60, -10 * 60, -8 * 60, -6 * 60, -4 * 60, -3 * 60, -2 * 60, -1 * 60, -30, 15, 30, 45, 60 };
        /// <summary>
        /// Kept index-aligned with delayTimesStrings so a picker index maps straight to a minute
        /// value.
        /// </summary>
        List<int> delayTimes = new List<int>();
        ObservableCollection<string> delayTimesStrings = new ObservableCollection<string>();

        int delayMinutes = 0;
        readonly ContentPage rootPage;

        public ChildView(Child child, ContentPage rootPage)
        {
            InitializeComponent();
            this.child = child;
            this.rootPage = rootPage;
            DisplayChild();
            LoadAndDisplayTimers();
            // The collection is observable, so options that InitPicker adds after the asynchronous
            // loads finish still show up in the picker.
            DelayPicker.ItemsSource = delayTimesStrings;
        }

        async void DisplayChild()
        {
            ChildName.Text = child.Name;
            var imageBytes = await ImageManipulation.LoadImageBytesAsync(child.PathToImage);
            if (imageBytes.Length > 0)
            {
                imageBytes = await ImageManipulation.LoadImageBytesAsync(child.PathToImage);
                ChildImage.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(imageBytes));
            }
        }

        void InitPicker(DiaperTimer diaperTimer)
        {
            if (diaperTimer == null)
            {
                return;
            }

            delayTimes.Clear();
            delayTimesStrings.Clear();
            // Minutes past the estimated completion time, negative while it is still ahead.
            var currentMinutes = Convert.ToInt32((DateTime.Now - diaperTimer.EstimatedTimeOfCompletion).TotalMinutes);
            foreach (var del in constDelayMinutes)
            {
                // Only options more than five minutes past the current overrun are offered.
                // Example: 20 minutes overdue gives 20, so only 30, 45 and 60 qualify; three hours
                // still to go gives -180, so -120 onwards qualifies.
                if (del - 5 > currentMinutes)
                {
                    delayTimes.Add(del);
                    delayTimesStrings.Add(StringFormatter.FormatInterval(del * 60));
                }
            }
        }

        async void LoadAndDisplayTimers()
        {
            var timers = await DiaperTimersDatabase.GetActiveDiaperTimersAsync(child.ID);
            foreach (var timer in timers)
            {
                DisplayTimer(timer);
                InitPicker(timer);
            }
            // Timer only becomes visible in DisplayTimer, so it stays hidden when no active timers
            // came back.
            if (!Timer.IsVisible)
                NoTimersToShowLabel.IsVisible = true;
        }

        void ChangeLabelColor(Label label, Color color)
        {
            label.TextColor = color;
        }

        void DisplayTimer(DiaperTimer diaperTimer)
        {
            Timer.IsVisible = true;

            TimerTimeLabel.Text = StringFormatter.FormatTimeToAction(child, diaperTimer);
            // The timer ID travels in StyleId; the click handlers parse it back with int.Parse.
            TimerDoneButton.StyleId = diaperTimer.ID.ToString();
            TimerDelayButton.StyleId = diaperTimer.ID.ToString();
            // Periodicity is in seconds from Created, so red marks a timer whose period has
            // elapsed.
            if (diaperTimer.Created.AddSeconds(diaperTimer.Periodicity) < DateTime.Now)
            {
                ChangeLabelColor(TimerTimeLabel, Constants.RedNortabex);
            }
            else
            {
                ChangeLabelColor(TimerTimeLabel, Constants.GrayNortabex);
            }

            // Delaying is allowed once per timer and not once it is more than an hour past its
            // estimate. The else branch leaves the delay button off until a picker selection
            // enables it.
            if (diaperTimer.WasDelayed || diaperTimer.EstimatedTimeOfCompletion.AddHours(1) < DateTime.Now)
            {
                TimerDelayButton.IsEnabled = false;
                DelayPicker.IsEnabled = false;
            }
            else
            {
                DelayPicker.IsEnabled = true;
            }
            switch (diaperTimer.TimerType)
            {
                case TypeOfTimer.potty:
                    TimerDoneButton.Text = Lang.Lang.donePottyButtonChild;
                    ActionNameLabel.Text = Lang.Lang.pottyTrainChild;
                    break;
                default:
                    ActionNameLabel.Text = Lang.Lang.diaperChangeChild;
                    break;
            }
            TimerCreatedTime.Text = StringFormatter.FormatTimeStartedAt(diaperTimer);
            InitPicker(diaperTimer);
        }

        double GetPeriodicity(TypeOfTimer typeOfTimer)
        {
            switch (typeOfTimer)
            {
                case TypeOfTimer.day:
                    // Day and night timers both take their interval from the current
                    // Settings.IsDay mode, not from the timer type.
                    if (Settings.IsDay)
                        return child.DayInterval;
                    else
                        return child.NightInterval;
                case TypeOfTimer.night:
                    if (Settings.IsDay)
                        return child.DayInterval;
                    else
                        return child.NightInterval;
                case TypeOfTimer.potty:
                    return child.PottyInterval;
                default:
                    return 0;
            }
        }
        async void DoneTimerClicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            button.IsEnabled = false;
            bool answer = await rootPage.DisplayAlert(Lang.Lang.diaperChangeWarningChild, "", Lang.Lang.diaperChangeWarningYesChild, Lang.Lang.diaperChangeWarningNoChild);
            if (!answer)
            {
                button.IsEnabled = true;
                return;
            }
            var doneTimer = await DiaperTimersDatabase.GetDiaperTimerAsync(int.Parse(button.StyleId));
            doneTimer.Done = DateTime.Now;
            // The finished timer is saved without rescheduling; the follow-up timer below is
            // created and saved in its place.
            await doneTimer.SaveTimerNoReschedule();

            var per = GetPeriodicity(doneTimer.TimerType);

            var nextTimer = new DiaperTimer(doneTimer.ChildId, doneTimer.TimerType, DateTime.Now, per, doneTimer.DiaperType);
            await nextTimer.SaveTimer();
            DisplayTimer(nextTimer);
            // The delay button stays off for the new timer until the user picks a delay again.
            TimerDelayButton.IsEnabled = false;
            button.IsEnabled = true;
        }
        async void DelayTimerClicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            button.IsEnabled = false;
            bool answer = await rootPage.DisplayAlert(string.Format(Lang.Lang.delayWarningTitleChild, delayMinutes), "", Lang.Lang.delayWarningYesChild, Lang.Lang.delayWarningNoChild);
            if (!answer)
            {
                button.IsEnabled = true;
                return;
            }

            var doneTimer = await DiaperTimersDatabase.GetDiaperTimerAsync(int.Parse(button.StyleId));
            doneTimer.WasDelayed = true;
            double toDelay = delayMinutes;
            // A negative delay that would take the child's interval in seconds below zero is
            // dropped. Example: interval 3600 and -120 minutes gives 3600 - 7200 < 0, so toDelay
            // becomes 0.
            if (GetPeriodicity(doneTimer.TimerType) + delayMinutes * 60 < 0)
                toDelay = 0;
            if (toDelay > 60)
                toDelay = 60;
            // toDelay is in minutes, converted to seconds to match Periodicity.
            doneTimer.Periodicity = doneTimer.Periodicity + toDelay * 60;
            await doneTimer.SaveTimer();
            // WasDelayed is now true, so DisplayTimer keeps the delay controls disabled.
            DisplayTimer(doneTimer);
        }

        public void ReloadRemainingTime()
        {
            LoadAndDisplayTimers();
        }

        void OnTimePickerSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var picker = (Picker)sender;
                // After the options are cleared SelectedIndex can be -1, which makes the indexer
                // throw; the catch then resets delayMinutes to zero.
                delayMinutes = delayTimes[picker.SelectedIndex];
                TimerDelayButton.IsEnabled = true;
            }
            catch (Exception)
            {
                delayMinutes = 0;
            }
        }
    }
}
