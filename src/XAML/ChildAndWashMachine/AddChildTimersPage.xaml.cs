/*
 * Lets the user adjust three intervals for a child (day, night and potty) with plus and minus
 * buttons, and shows each one on a label. Each click moves a value by a fixed step and then
 * disables the button that would pass that interval's bound. This keeps the values within their
 * ranges only through the enabled state of the buttons. When Next is pressed, the chosen values
 * are written onto the child, and the child, the image file and the first-start flag go to the
 * next page.
 */
using System;
using Nortabex.Helper;
using Nortabex.Lang;
using Nortabex.Model;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Nortabex.XAML.ChildAndWashMachine
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddChildTimersPage : ContentPage
    {
        /// <summary>
        /// Intervals are held in seconds, as the 30 * 60 and 3600 arithmetic below shows. They
        /// start from the shared base values and reach the child only when Next is pressed.
        /// </summary>
        double dayInterval = Constants.BaseDayInterval;
        double nightInterval = Constants.BaseNightInterval;
        double pottyInterval = Constants.BasePottyInterval;

        Child child;

        /// <summary>
        /// Not read on this page; it is passed unchanged to the next page along with the image
        /// file.
        /// </summary>
        bool firstStart;
        MediaFile imageFile;

        public AddChildTimersPage(Child child, MediaFile imageFile, bool firstStart=false)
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
            // Labels are rebuilt from the fields on every appearance, so values chosen before
            // navigating away and back stay on screen.
            SecondaryTextLabel.Text = String.Format(Lang.Lang.addChildTimersPageSecondaryText, child.Name);
            DayIntervalLabel.Text = StringFormatter.FormatInterval(dayInterval, false);
            NightIntervalLabel.Text = StringFormatter.FormatInterval(nightInterval, false);
            PottyIntervalLabel.Text = StringFormatter.FormatInterval(pottyInterval, true);
        }

        void PlusDayTimerClicked(System.Object sender, System.EventArgs e)
        {
            // Re-enables minus before adding, so the value can step down again after sitting at
            // the lower bound. For example, 9000 s plus 1800 gives 10800, the 3-hour cap, which
            // disables plus.
            DayMinusButton.IsEnabled = true;
            dayInterval += 30 * 60;
            DayIntervalLabel.Text = StringFormatter.FormatInterval(dayInterval, false);
            if(dayInterval >= 3*3600)
            {
                DayPlusButton.IsEnabled = false;
            }
        }

        void MinusDayTimerClicked(System.Object sender, System.EventArgs e)
        {
            DayPlusButton.IsEnabled = true;
            dayInterval -= 30 * 60;
            DayIntervalLabel.Text = StringFormatter.FormatInterval(dayInterval, false);
            // The check runs after subtracting, so the value can reach 1.5 hours (5400 s) through
            // the buttons but cannot go below it.
            if(dayInterval <= 1.5*3600)
            {
                DayMinusButton.IsEnabled = false;
            }
        }

        void PlusNightTimerClicked(System.Object sender, System.EventArgs e)
        {
            NightMinusButton.IsEnabled = true;
            nightInterval += 30 * 60;
            NightIntervalLabel.Text = StringFormatter.FormatInterval(nightInterval, false);
            if (nightInterval >= 12*3600)
            {
                NightPlusButton.IsEnabled = false;
            }
        }

        void MinusNightTimerClicked(System.Object sender, System.EventArgs e)
        {
            NightPlusButton.IsEnabled = true;
            nightInterval -= 30 * 60;
            NightIntervalLabel.Text = StringFormatter.FormatInterval(nightInterval, false);
            if (nightInterval <= 3*3600)
            {
                NightMinusButton.IsEnabled = false;
            }
        }

        void PlusPottyTimerClicked(System.Object sender, System.EventArgs e)
        {
            PottyMinusButton.IsEnabled = true;
            // Potty moves in 10-minute steps between 30 and 90 minutes. Unlike day and night, it
            // passes true to the formatter.
            pottyInterval += 10 * 60;
            PottyIntervalLabel.Text = StringFormatter.FormatInterval(pottyInterval, true);
            if (pottyInterval >= 1.5 * 3600)
            {
                PottyPlusButton.IsEnabled = false;
            }
        }

        void MinusPottyTimerClicked(System.Object sender, System.EventArgs e)
        {
            PottyPlusButton.IsEnabled = true;
            pottyInterval -= 10 * 60;
            PottyIntervalLabel.Text = StringFormatter.FormatInterval(pottyInterval, true);
            if (pottyInterval <= 30 * 60)
            {
                PottyMinusButton.IsEnabled = false;
            }
        }

        void NextClicked(System.Object sender, System.EventArgs e)
        {
            // All three intervals are copied onto the child before the next page is pushed.
            // PushAsync is not awaited.
            child.DayInterval = dayInterval;
            child.NightInterval = nightInterval;
            child.PottyInterval = pottyInterval;
            Navigation.PushAsync(new AddChildSelectTimerToStartPage(child, imageFile, firstStart));
        }
    }
}
