/*
 * Final step of adding a child: the user highlights at most one of three timers (day, night or
 * potty), or skips. Skip and Done both save the child and its image file. Done also saves a timer
 * for the chosen kind and then reschedules notifications. Both finish by replacing the app's main
 * page when firstStart is set, or by popping to the root page otherwise.
 */
using System;
using Nortabex.Helper;
using Nortabex.Model;
using Nortabex.Model.Enums;
using Nortabex.Model.Notifications;
using static Nortabex.DatabaseService;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Nortabex.XAML.ChildAndWashMachine
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddChildSelectTimerToStartPage : ContentPage
    {
        /// <summary>
        /// The child, its image and the firstStart flag come from the constructor and are only read
        /// afterwards.
        /// </summary>
        private readonly Child child;
        private readonly MediaFile imageFile;
        private readonly bool firstStart;

        /// <summary>
        /// At most one of these flags is true, because SetActiveTimer clears all three before
        /// setting one.
        /// </summary>
        private bool activateDayTimer = false;
        private bool activateNightTimer = false;
        private bool activatePottyTimer = false;

        public AddChildSelectTimerToStartPage(Child child, MediaFile imageFile, bool firstStart=false)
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
        /// Resets all three buttons to the unselected colours and clears every flag, then
        /// highlights one button and sets its flag. For example, 2 selects Night. A number outside
        /// 1 to 3 leaves nothing selected but still enables SubmitButton.
        /// </summary>
        private void SetActiveTimer(int buttonNumber)
        {
            SubmitButton.IsEnabled = true;
            
            DayButton.BackgroundColor = Constants.BackgroundTurquoiseNortabex;
            NightButton.BackgroundColor = Constants.BackgroundTurquoiseNortabex;
            PottyButton.BackgroundColor = Constants.BackgroundTurquoiseNortabex;
            
            DayButton.TextColor = Constants.TurquoiseNortabex;
            NightButton.TextColor = Constants.TurquoiseNortabex;
            PottyButton.TextColor = Constants.TurquoiseNortabex;
            
            activateDayTimer = false;
            activateNightTimer = false;
            activatePottyTimer = false;

            switch (buttonNumber)
            {
                case 1:
                    activateDayTimer = true;
                    DayButton.BackgroundColor = Constants.TurquoiseNortabex;
                    DayButton.TextColor = Color.White;
                    break;
                case 2:
                    activateNightTimer = true;
                    NightButton.BackgroundColor = Constants.TurquoiseNortabex;
                    NightButton.TextColor = Color.White;
                    break;
                case 3:
                    activatePottyTimer = true;
                    PottyButton.BackgroundColor = Constants.TurquoiseNortabex;
                    PottyButton.TextColor = Color.White;
                    break;
            }
        }

        /// <summary>
        /// Day, Night and Potty map to 1, 2 and 3 in SetActiveTimer.
        /// </summary>
        void DayTimerClicked(object sender, EventArgs e)
        {
            SetActiveTimer(1);
        }

        void NightTimerClicked(object sender, EventArgs e)
        {
            SetActiveTimer(2);
        }

        void PottyTimerClicked(object sender, EventArgs e)
        {
            SetActiveTimer(3);
        }

        /// <summary>
        /// Saves the child and image but creates no timer and does not reschedule notifications.
        /// </summary>
        async void SkipClicked(object sender, EventArgs e)
        {
            await ChildrenDatabase.SaveChildAsync(child);
            await ImageManipulation.SaveImageFile(imageFile, child);
            if (firstStart)
                Application.Current.MainPage = new MainPage();
            else
                await Navigation.PopToRootAsync();
        }
        async void DoneClicked(object sender, EventArgs e)
        {
            await ChildrenDatabase.SaveChildAsync(child);
            await ImageManipulation.SaveImageFile(imageFile, child);


            // Each timer starts now and takes its interval from the child's matching field, plus
            // the child's diaper type.
            if (activateDayTimer)
            {
                var dayTimer = new DiaperTimer(child.ID, TypeOfTimer.day, DateTime.Now, child.DayInterval,
                    child.DiaperType);
                // Rescheduling is left out here because it runs once, after any timer has been
                // saved.
                await dayTimer.SaveTimerNoReschedule();
            }

            if (activateNightTimer)
            {
                var nightTimer = new DiaperTimer(child.ID, TypeOfTimer.night, DateTime.Now, child.NightInterval,
                    child.DiaperType);
                await nightTimer.SaveTimerNoReschedule();
            }

            if (activatePottyTimer)
            {
                var pottyTimer = new DiaperTimer(child.ID, TypeOfTimer.potty, DateTime.Now, child.PottyInterval,
                    child.DiaperType);
                await pottyTimer.SaveTimerNoReschedule();
            }

            // Runs even when no timer was selected, so Done without a choice differs from Skip
            // only by this call.
            await NotificationService.RescheduleNotifications();
            if (firstStart)
                Application.Current.MainPage = new MainPage();
            else
                await Navigation.PopToRootAsync();
        }





    }
}
