/*
 * Lets the user choose a wash-machine reminder every one, two or three days at a picked time of
 * day, then saves it as a timer and reschedules notifications. The three day buttons store the
 * interval in seconds in a shared field and highlight themselves, and NextClicked reads that field
 * together with the time picker. If an active timer already exists, nothing is saved and the flow
 * moves straight to the child timers page. After a save, the page continues to that page when a
 * child was passed in, otherwise it returns to the root page.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Nortabex.Lang;
using Nortabex.Model;
using Nortabex.Model.Notifications;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Nortabex.Helper;

namespace Nortabex.XAML.ChildAndWashMachine
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MakeWashMachineTimer : ContentPage
    {
        /// <summary>
        /// Stays null with the parameterless constructor, which makes NextClicked pop to root
        /// instead of opening the child timers page.
        /// </summary>
        private readonly Child child;
        private readonly MediaFile imageFile;
        private readonly bool firstStart;
        /// <summary>
        /// Seconds between reminders; it stays 0 until a day button is clicked.
        /// </summary>
        private double interval;

        public MakeWashMachineTimer()
        {
            InitializeComponent();
            child = null;
            // Only this constructor relabels the next button, since only this path ends by
            // returning to root.
            Device.BeginInvokeOnMainThread(() =>
            {
                NextButton.Text = Lang.Lang.doneButtonWashMachine;
            });
        }

        public MakeWashMachineTimer(Child child, MediaFile imageFile, bool firstStart = false)
        {
            InitializeComponent();
            this.child = child;
            this.imageFile = imageFile;
            this.firstStart = firstStart;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ChangeColors.ChangeNavbarColors();
        }
        
        /// <summary>
        /// Resets all three buttons to the unselected colours, then inverts the chosen one; any
        /// number other than 1 to 3 leaves all three unselected.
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
            }
        }

        private void OneDayClicked(object sender, EventArgs e)
        {
            // One day is 86400 seconds, so two days give 172800 and three give 259200.
            interval = 1 * 24 * 3600;
            ChangeColorToButton(1);
        }

        private void SecondDayClicked(object sender, EventArgs e)
        {
            interval = 2 * 24 * 3600;
            ChangeColorToButton(2);
        }

        private void ThirdDayClicked(object sender, EventArgs e)
        {
            interval = 3 * 24 * 3600;
            ChangeColorToButton(3);
        }

        private async void NextClicked(object sender, EventArgs e)
        {
            // The interval is a double that stays 0 while no day is chosen, so it is checked
            // against a small threshold rather than for equality.
            if (Math.Abs(interval) < 0.1)
            {
                await DisplayAlert(Lang.Lang.warningTitleMakeWashMachineTimer, "", "OK");
                return;
            }

            var workingTimer = await DatabaseService.WashMachineTimersDatabase.GetActiveWashMachineTimerAsync();

            // With a timer already active, the new choice is discarded and the flow still
            // continues, passing child even when it is null.
            if (workingTimer != null)
            {
                await Navigation.PushAsync(new AddChildTimersPage(child, imageFile, firstStart));
                return;
            }

            var today = DateTime.Today;
            // The first reminder falls on today's midnight plus the picked time, for example 08:30
            // today, even if that moment has already passed.
            var washMachineTimer = new WashMachineTimer(today + ReminderTimePicker.Time, interval);

            await DatabaseService.WashMachineTimersDatabase.SaveWashMachineTimerAsync(washMachineTimer);
            // Rescheduling runs after the save so the new timer is included.
            await NotificationService.RescheduleNotifications();

            if (child != null)
            {
                await Navigation.PushAsync(new AddChildTimersPage(child, imageFile, firstStart));
            }
            else
            {
                await Navigation.PopToRootAsync();
            }
        }
    }
}
