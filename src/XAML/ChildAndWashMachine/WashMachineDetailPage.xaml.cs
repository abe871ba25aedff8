/*
 * A detail screen for one wash machine timer, where the user picks a reminder time and a repeat
 * interval of one, two or three days, then saves or deletes the timer. The interval buttons change
 * the timer object held by the page and recolor the buttons. Nothing is stored until Done or
 * Delete, which write to the database, rebuild all notifications and return to the root page.
 */
using Nortabex.Helper;
using Nortabex.Lang;
using Nortabex.Model;
using Nortabex.Model.Notifications;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Nortabex.XAML.ChildAndWashMachine
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WashMachineDetailPage : ContentPage
    {
        /// <summary>
        /// This is the same object the caller passed in, and the interval buttons modify it in
        /// place before it is saved.
        /// </summary>
        private readonly WashMachineTimer washMachineTimer;

        public WashMachineDetailPage(WashMachineTimer washMachineTimer)
        {
            InitializeComponent();
            this.washMachineTimer = washMachineTimer;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ChangeColors.ChangeNavbarColors();
            DisplayData();
        }

        private void DisplayData()
        {
            ReminderTimePicker.Time = washMachineTimer.Created.TimeOfDay;
            // Periodicity is a double of seconds, so each case compares within 0.1 s. For example,
            // 172800 matches only the second-day case, and a value that matches none calls
            // ChangeColorToButton for no button.
            if (Math.Abs(washMachineTimer.Periodicity - 24 * 3600) < .1)
                ChangeColorToButton(1);
            if (Math.Abs(washMachineTimer.Periodicity - 2 * 24 * 3600) < .1)
                ChangeColorToButton(2);
            if (Math.Abs(washMachineTimer.Periodicity - 3 * 24 * 3600) < .1)
                ChangeColorToButton(3);
        }

        /// <summary>
        /// Resets all three buttons to the unselected colors, then inverts the chosen one. Any
        /// number outside 1 to 3 leaves all three unselected.
        /// </summary>
        private void ChangeColorToButton(int buttonNumber)
        {
            EveryDayButton.BackgroundColor = Constants.BackgroundTurquoiseNortabex;
            EverySecondDayButton.BackgroundColor = Constants.BackgroundTurquoiseNortabex;
            EveryThirdDayButton.BackgroundColor = Constants.BackgroundTurquoiseNortabex;

            EveryDayButton.TextColor = Constants.TurquoiseNortabex;
            EverySecondDayButton.TextColor = Constants.TurquoiseNortabex;
            EveryThirdDayButton.TextColor = Constants.TurquoiseNortabex;

            switch (buttonNumber)
            {
                case 1:
                    EveryDayButton.BackgroundColor = Constants.TurquoiseNortabex;
                    EveryDayButton.TextColor = Color.White;
                    break;
                case 2:
                    EverySecondDayButton.BackgroundColor = Constants.TurquoiseNortabex;
                    EverySecondDayButton.TextColor = Color.White;
                    break;
                case 3:
                    EveryThirdDayButton.BackgroundColor = Constants.TurquoiseNortabex;
                    EveryThirdDayButton.TextColor = Color.White;
                    break;
                default:
                    break;
            }
        }

        void OneDayClicked(object sender, EventArgs e)
        {
            washMachineTimer.Periodicity = 24 * 3600;
            ChangeColorToButton(1);
        }

        void SecondDayClicked(object sender, EventArgs e)
        {
            washMachineTimer.Periodicity = 2 * 24 * 3600;
            ChangeColorToButton(2);
        }

        void ThirdDayClicked(object sender, EventArgs e)
        {
            washMachineTimer.Periodicity = 3 * 24 * 3600;
            ChangeColorToButton(3);
        }

        async void DoneClicked(object sender, EventArgs e)
        {
            // Keeps the day of Created and replaces only its time of day. For example, a picker
            // time of 21:30 with a periodicity of 172800 gives a completion two days later at
            // 21:30.
            washMachineTimer.Created = washMachineTimer.Created.Date + ReminderTimePicker.Time;
            washMachineTimer.EstimatedTimeOfCompletion = washMachineTimer.Created.AddSeconds(washMachineTimer.Periodicity);
            await DatabaseService.WashMachineTimersDatabase.SaveWashMachineTimerAsync(washMachineTimer);
            // This runs after the save so that the rebuild reads the updated timer from the
            // database.
            await NotificationService.RescheduleNotifications();
            await Navigation.PopToRootAsync();
        }

        async void DeleteClicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            // The button stays disabled while the confirmation is open so that repeated taps
            // cannot start a second delete, and it is re-enabled if the user declines.
            button.IsEnabled = false;

            bool answer = await DisplayAlert(Lang.Lang.deleteWarningTitleWashMachineDetailPage, Lang.Lang.deleteWarningMessageWashMachineDetailPage, Lang.Lang.removeWarningYesButtonChildDetailPage, Lang.Lang.removeWarningNoButtonChildDetailPage);
            if (!answer)
            {
                button.IsEnabled = true;
                return;
            }
            
            await DatabaseService.WashMachineTimersDatabase.DeleteWashMachineTimerAsync(washMachineTimer);
            // Rebuilding after the delete drops this timer's notification along with all the
            // others and recreates only those for timers still stored.
            await NotificationService.RescheduleNotifications();
            await Navigation.PopToRootAsync();
        }
    }
}
