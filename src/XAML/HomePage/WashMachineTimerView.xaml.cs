/*
 * Shows one washing-machine timer as a label whose text comes from the timer's creation time,
 * periodicity and the current time, turning red once its estimated completion has passed. Marking
 * it done asks for confirmation through rootPage, then stamps and saves the current timer, saves a
 * follow-up timer and reschedules notifications before showing the new one. Callers refresh the
 * label through ReloadRemainingTime.
 */
using Nortabex.Helper;
using Nortabex.Lang;
using Nortabex.Model;
using Nortabex.Model.Notifications;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Nortabex.XAML.HomePage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WashMachineTimerView : StackLayout
    {
        private readonly ContentPage rootPage;
        private WashMachineTimer washMachineTimer;

        public WashMachineTimerView(WashMachineTimer washMachineTimer, ContentPage rootPage)
        {
            InitializeComponent();

            this.washMachineTimer = washMachineTimer;
            this.rootPage = rootPage;
            DisplayWashMachineTimer();
        }

        public void DisplayWashMachineTimer()
        {
            WashMachineTimerStackLayout.IsVisible = true;

            // The text is computed against DateTime.Now, so it only stays current when this method
            // is called again.
            WashMachineTimeLabel.Text = StringFormatter.FormatTimeToLaundry(washMachineTimer.Created, washMachineTimer.Periodicity, DateTime.Now);

            if (washMachineTimer.EstimatedTimeOfCompletion < DateTime.Now)
            {
                WashMachineTimeLabel.TextColor = Constants.RedNortabex;
            }
            else
            {
                WashMachineTimeLabel.TextColor = Constants.GrayNortabex;
            }
        }

        async void DoneWashMachineTimerClicked(object sender, EventArgs eventArgs)
        {
            var button = (Button)sender;
            // Disabling the button stops a second tap from starting another save while the dialog
            // and the awaits below are pending.
            button.IsEnabled = false;

            var result = await rootPage.DisplayAlert(Lang.Lang.warningWashMachine, "", Lang.Lang.warningYesWashMachine, Lang.Lang.warningNoWashMachine);

            if (!result)
            {
                button.IsEnabled = true;
                return;
            }

            washMachineTimer.Done = DateTime.Now;
            await DatabaseService.WashMachineTimersDatabase.SaveWashMachineTimerAsync(washMachineTimer);

            // The next timer keeps the same periodicity and the old creation time of day but takes
            // today's date, so a timer created at 08:30 on an earlier day gives one at 08:30
            // today.
            var nextWashMachineTimer = new WashMachineTimer(DateTime.Today + washMachineTimer.Created.TimeOfDay, washMachineTimer.Periodicity);
            await DatabaseService.WashMachineTimersDatabase.SaveWashMachineTimerAsync(nextWashMachineTimer);

            await NotificationService.RescheduleNotifications();

            // Later done taps and reloads now act on the new timer.
            this.washMachineTimer = nextWashMachineTimer;
            DisplayWashMachineTimer();
            button.IsEnabled = true;
        }

        public void ReloadRemainingTime()
        {
            DisplayWashMachineTimer();
        }
    }
}
